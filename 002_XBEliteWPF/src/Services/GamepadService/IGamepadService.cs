using System.Collections.Generic;
using XBEliteWPF.DataModels.GamepadActiveProfiles;
using XBEliteWPF.DataModels.InitializedDevicesCollection;
using XBEliteWPF.Infrastructure.Controller;

namespace XBEliteWPF.Services.Interfaces
{
    public interface IGamepadService
    {
        BaseControllerVM CurrentGamepad { get; set; }

        InitializedDevices InitializedDevices { get; }

        bool SaveInitializedDevicesCollection();

        /// <summary>
        /// For each game (by name), the profiles each controller (by ControllerId) uses for it when
        /// the game is detected.
        /// </summary>
        Dictionary<string, Dictionary<ulong, GamepadProfiles>> AutoGamesDetectionGamepadProfileRelations { get; }
    }
}
