/*
 * Two config types: New, which is 0 and the default, and Import.
 */
namespace XBEliteWPF.Enums
{
    public enum ConfigType
    {
        New,
        Import
    }
}
