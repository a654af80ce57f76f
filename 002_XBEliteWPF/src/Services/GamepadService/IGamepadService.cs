using XBEliteWPF.DataModels.InitializedDevicesCollection;
using XBEliteWPF.Infrastructure.Controller;

namespace XBEliteWPF.Services.Interfaces
{
    public interface IGamepadService
    {
        BaseControllerVM CurrentGamepad { get; set; }

        InitializedDevices InitializedDevices { get; }

        bool SaveInitializedDevicesCollection();
    }
}
