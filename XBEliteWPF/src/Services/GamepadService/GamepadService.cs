/*
 * Holds the current controller and the list of initialized devices. That list is loaded from the
 * program data folder when the service is built and is written back only by
 * SaveInitializedDevicesCollection. The constructor loads the list before it starts reading
 * controllers, so the list is in place before the first controller read begins.
 */
using System.Collections.Generic;
using System.IO;
using JalraLia.NET.Common.ViewModel.BindableBase;
using XBEliteWPF.DataModels.GamepadActiveProfiles;
using XBEliteWPF.DataModels.InitializedDevicesCollection;
using XBEliteWPF.Infrastructure.Controller;
using XBEliteWPF.Services.Interfaces;

namespace XBEliteWPF.Services
{
    /// <summary>
    /// The controllers the program works with: the current one, the first the service lists, and
    /// the saved list of initialized devices, kept in the program's data folder.
    /// </summary>
    public partial class GamepadService : ZBindableBase, IGamepadService
    {
        public static string USER_IMPERSONATED_INITIALIZED_DEVICES_COLLECTION_FULL_SAVE_FILE_PATH
        {
            get { return Path.Combine(App.PROGRAMM_DATA_DIRECTORY_PATH, "InitializedDevices.bin"); }
        }

        public static string USER_IMPERSONATED_PERIPHERAL_DEVICES_COLLECTION_FULL_SAVE_FILE_PATH
        {
            get { return Path.Combine(App.PROGRAMM_DATA_DIRECTORY_PATH, "PeripheralDevices.bin"); }
        }

        private BaseControllerVM _currentGamepad;

        public BaseControllerVM CurrentGamepad
        {
            get { return _currentGamepad; }
            // ReadControllers sets this after each read, to null when the service lists no
            // controller.
            set { SetProperty(ref _currentGamepad, value); }
        }

        public InitializedDevices InitializedDevices { get; private set; }

        public Dictionary<string, Dictionary<ulong, GamepadProfiles>> AutoGamesDetectionGamepadProfileRelations { get; } = new Dictionary<string, Dictionary<ulong, GamepadProfiles>>();

        public GamepadService()
        {
            InitializedDevices = InitializedDevices.Load();
            StartReadingControllers();
        }

        public bool SaveInitializedDevicesCollection()
        {
            // Returns whatever InitializedDevices.Save reports; nothing here retries or reloads on
            // failure.
            return InitializedDevices.Save();
        }
    }
}
