// Stand-in for Prism (Prism.Regions.IRegionManager): the type of IRegionManagerAware's property.
namespace Prism.Regions
{
    public interface IRegionManager
    {
    }
}
