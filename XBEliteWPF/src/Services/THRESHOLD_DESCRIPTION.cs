/*
 * Plain value type that bundles a uint offset, a 16-bit maximum and a description string, all set
 * by its three-argument constructor.
 */
namespace XBEliteWPF.Services
{
    public struct THRESHOLD_DESCRIPTION
    {
        public uint Offset;
        public ushort MaxValue;
        public string Description;
        public THRESHOLD_DESCRIPTION(uint offset, ushort maxValue, string description)
        {
            Offset = offset;
            MaxValue = maxValue;
            Description = description;
        }
    }
}
