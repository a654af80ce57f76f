/*
 * Declares an asynchronous contract for reading a version, sending a raw license-control buffer
 * with given input and output sizes, reinitializing, and raising an event once inited.
 */
using System.Threading.Tasks;

using BelsaZo;

namespace XBEliteWPF.Services.Interfaces
{
    public interface ILicensingCommunicator
    {
        Task<ServiceResponseWrapper<REWASD_GET_VERSION_RESPONSE>> GetVersion();
        Task<ServiceLicensingResponseWrapper<REWASD_LICENSE_CONTROL_RESPONSE>> LicenseControl(byte[] buffer, uint inputBufferSize, uint outputBufferSize);
        Task ReinitService(bool checkServices = true);
        event LicensingCommunicator.LicensingCommunicatorInitedDelegate LicensingCommunicatorInited;
    }
}
