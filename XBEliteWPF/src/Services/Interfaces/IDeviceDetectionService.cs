/*
 * Declares a service contract whose only member is a read-write IsEnabled flag.
 */
namespace XBEliteWPF.Services.Interfaces
{
    public interface IDeviceDetectionService
    {
        bool IsEnabled { get; set; }
    }
}
