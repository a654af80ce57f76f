/*
 * Converts a version-2 key scan code to a virtual key and decides whether a code can take a Shift
 * modifier.
 */
using JalraLia.NET.Common.Utils;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Utils.Extensions
{
    public static class KeyScanCodeExtensions
    {
        public static uint ConvertToVirtualKey(this KeyScanCodeV2 ksc)
        {
            // Passes the index from KeyScanCodeV2.GetIndex as the scan code to MapVirtualKey in
            // scan-code-to-virtual-key mode.
            return DSUtils.MapVirtualKey((uint)KeyScanCodeV2.GetIndex(ksc), DSUtils.MapType.ScancodeToVirtualKeyNoNlsSource);
        }

        public static bool IsShiftModifierable(this KeyScanCodeV2 ksc)
        {
            // Every code except those in the analog mouse category can take Shift.
            return !ksc.IsCategoryMouseAnalog;
        }
    }
}
