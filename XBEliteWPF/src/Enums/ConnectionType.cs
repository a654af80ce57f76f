/*
 * Connection kinds Wired, Wireless, Virtual and Unknown, numbered explicitly 0 to 3.
 */
namespace XBEliteWPF.Enums
{
    public enum ConnectionType
    {
        Wired = 0,
        Wireless = 1,
        Virtual = 2,
        Unknown = 3
    }
}
