using System;
using System.IO;
using JalraLia.NET.Common.DSBaseApp;
using XBEliteWPF.Services.Interfaces;
using JalraLia.NET.Common.Utils.Clases;
using Prism.Events;
using XBEliteWPF.Infrastructure;
using System.Windows;
using reWASDUACHelper;
using Unity;
using XBEliteWPF.Services;
using XBEliteWPF.Utils;
using XBEliteWPF.ViewModels;
using XBEliteWPF.Views;

namespace XBEliteWPF
{
    /// <summary>
    /// The program's start, and the services and messages that the rest of the program reaches
    /// through it.
    /// </summary>
    public partial class App : DSBaseApplication
    {
        /// <summary>
        /// Where the program keeps its saved data (devices, slot hotkeys, profile info).
        /// </summary>
        public static string PROGRAMM_DATA_DIRECTORY_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "XBEliteWPF");

        /// <summary>
        /// The licence check that every service call waits behind.
        /// </summary>
        public static ILicensingService LicensingService { get; set; }

        /// <summary>
        /// The start: the services are registered in the Unity container and created, and the main
        /// window shows the program's main content.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            UserSettingsService.Load();

            IUnityContainer container = new UnityContainer();
            container.RegisterSingleton<IAdminOperations, AdminOperationsDecider>();
            container.RegisterSingleton<ILicensingCommunicator, LicensingCommunicator>();
            container.RegisterSingleton<ILicensingService, LicensingService>();
            LicensingService = container.Resolve<ILicensingService>();
            container.RegisterSingleton<IXBServiceCommunicator, XBServiceCommunicator>();
            XBServiceCommunicator = container.Resolve<IXBServiceCommunicator>();
            container.RegisterSingleton<IGamepadService, GamepadService>();
            container.RegisterSingleton<IKeyPressedPollerService, KeyPressedPollerService>();
            container.RegisterSingleton<IConfigFileService, ConfigFileService>();
            container.RegisterSingleton<IGameProfilesService, GameProfilesService>();

            MainWindow = new Window { Content = new MainContent { DataContext = container.Resolve<MainContentVM>() } };
            container.RegisterSingleton<IWindowsMessageProcessor, WindowsMessageProcessor>();
            container.Resolve<IWindowsMessageProcessor>().Attach(MainWindow);
            MainWindow.Show();
        }

        /// <summary>
        /// The user's settings (the controller power-down option the compiler writes into a profile).
        /// </summary>
        public static IUserSettingsService UserSettingsService { get; set; } = new UserSettingsService();

        /// <summary>
        /// The client of the background service's pipe.
        /// </summary>
        public static IXBServiceCommunicator XBServiceCommunicator { get; set; }

        /// <summary>
        /// How long a compiled shortcut (mask) holds its virtual button pressed.
        /// </summary>
        public static ushort ShortcutPressTimeInMs { get; set; } = Constants.ShortcutPressTimeDefaultInMs;

        /// <summary>
        /// Closes the program's agent before the background service is started. The agent program
        /// is not part of this source, so there is none to close.
        /// </summary>
        public static void ShutdownAgent()
        {
        }

        /// <summary>
        /// The program's event aggregator: the saved-data messages below are published through it,
        /// and whoever needs them subscribes to their event types (Infrastructure/Events.cs).
        /// </summary>
        public static readonly IEventAggregator EventAggregator = new Prism.Events.EventAggregator();

        /// <summary>
        /// The composite (initialized) devices changed: the devices shown change with them.
        /// </summary>
        public static void SendCompositeDevicesChanged()
        {
            EventAggregator.GetEvent<GamepadChanged>().Publish(new WindowMessageEvent());
        }

        public static void SendInitializedPeripheralDevicesChanged()
        {
            EventAggregator.GetEvent<InitializedPeripheralDevicesChanged>().Publish(new WindowMessageEvent());
        }

        public static void SendSlotHotkeysChanged()
        {
            EventAggregator.GetEvent<SlotHotkeysChanged>().Publish(new WindowMessageEvent());
        }

        /// <summary>
        /// A profile file was renamed or deleted: the profile lists are read again.
        /// </summary>
        public static void SendUpdateProfilesMessage()
        {
            EventAggregator.GetEvent<ServiceProfilesCollectionChanged>().Publish(null);
        }
    }
}
