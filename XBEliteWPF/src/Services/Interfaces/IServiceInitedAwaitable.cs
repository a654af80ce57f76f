/*
 * Exposes a settable init flag and an awaitable Task<bool> for initialization.
 */
using System.Threading.Tasks;

namespace XBEliteWPF.Services.Interfaces
{
    public interface IServiceInitedAwaitable
    {
        bool IsServiceInited { get; set; }
        Task<bool> WaitForServiceInited();
    }
}
