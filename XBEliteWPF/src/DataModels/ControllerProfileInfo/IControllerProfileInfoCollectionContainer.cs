/*
 * Implementers expose a settable array of ControllerProfileInfoCollection objects.
 */
namespace XBEliteWPF.DataModels.ControllerProfileInfo
{
    public interface IControllerProfileInfoCollectionContainer
    {
        ControllerProfileInfoCollection[] ControllerProfileInfoCollections { get; set; }
    }
}
