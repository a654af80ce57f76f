/*
 * Lets an implementer hold a settable Prism IRegionManager instance.
 */
using Prism.Regions;

namespace XBEliteWPF.Services.Interfaces
{
    public interface IRegionManagerAware
    {
        IRegionManager RegionManager { get; set; }

    }
}
