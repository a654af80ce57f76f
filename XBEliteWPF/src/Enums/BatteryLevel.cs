/*
 * Battery levels rise from Critical to High, so Unknown compares above High.
 */
namespace XBEliteWPF.Enums
{
    public enum BatteryLevel
    {
        Critical,
        Low,
        Medium,
        High,
        Unknown,
    }
}
