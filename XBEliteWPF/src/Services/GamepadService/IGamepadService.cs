using System.Collections.Generic;
using System.Threading.Tasks;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.DataModels.GamepadActiveProfiles;
using XBEliteWPF.DataModels.InitializedDevicesCollection;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.Controller;

namespace XBEliteWPF.Services.Interfaces
{
    public interface IGamepadService
    {
        BaseControllerVM CurrentGamepad { get; set; }

        InitializedDevices InitializedDevices { get; }

        bool SaveInitializedDevicesCollection();

        Task<ushort> ApplyConfigToSlot(IConfigFileService configFileService, string configPath, Slot slot,
            ControllerProfileInfoCollection[] controllerInfos, bool showGuiMessages = true);

        /// <summary>
        /// For each game (by name), the profiles each controller (by ControllerId) uses for it when
        /// the game is detected.
        /// </summary>
        Dictionary<string, Dictionary<ulong, GamepadProfiles>> AutoGamesDetectionGamepadProfileRelations { get; }
    }
}
