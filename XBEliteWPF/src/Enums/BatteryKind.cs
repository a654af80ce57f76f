/*
 * Battery kinds, with None as 0, the default, and Unknown last.
 */
namespace XBEliteWPF.Enums
{
    public enum BatteryKind
    {
        None,
        Standard, 
        Rechargeable, 
        Unknown
    }
}
