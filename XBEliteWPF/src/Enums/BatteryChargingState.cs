/*
 * Charging states Inactive, Active, Error and Unknown; Inactive is 0, the default.
 */
namespace XBEliteWPF.Enums
{
    public enum BatteryChargingState
    {
        Inactive,
        Active,
        Error,
        Unknown
    }
}
