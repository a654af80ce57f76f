/*
 * Declares the private list of virtual button kinds used inside the partial MacroCompiler class.
 * The values follow one another from Invalid through LastIndex, so each kind is a small integer
 * and Default shares zero with Invalid. The mouse kinds come first, then a gyro block and an
 * accelerometer block built the same way: axis, axis pair, low/medium/high levels, and plus/minus
 * directions with levels.
 */
using BelsaZo;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Mouse is 1, and the values rise by one per member. The Gyro block runs 11 to 44 and the
        /// Accel block 45 to 78, so each Accel member is its Gyro counterpart plus 34.
        /// </summary>
        private enum VirtualGlobalButtonEnum
        {
            Invalid = 0,
            /// <summary>
            /// A button with no type given yet: the same value as Invalid.
            /// </summary>
            Default = Invalid,
            /// <summary>
            /// Holds value 1, because Default equals Invalid (0) and the automatic numbering
            /// continues from there.
            /// </summary>
            Mouse,
            MouseUp,
            MouseDown,
            MouseLeft,
            MouseRight,
            MouseZoneHigh,
            MouseZoneHighUp,
            MouseZoneHighDown,
            MouseZoneHighLeft,
            MouseZoneHighRight,
            Gyro,
            GyroX,
            GyroY,
            GyroZ,
            GyroYZ,
            GyroLow,
            GyroMed,
            GyroHigh,
            GyroXPlus,
            GyroXMinus,
            GyroXPlusLow,
            GyroXPlusMed,
            GyroXPlusHigh,
            GyroXMinusLow,
            GyroXMinusMed,
            GyroXMinusHigh,
            GyroYPlus,
            GyroYMinus,
            GyroYPlusLow,
            GyroYPlusMed,
            GyroYPlusHigh,
            GyroYMinusLow,
            GyroYMinusMed,
            GyroYMinusHigh,
            GyroZPlus,
            GyroZMinus,
            GyroZPlusLow,
            GyroZPlusMed,
            GyroZPlusHigh,
            GyroZMinusLow,
            GyroZMinusMed,
            GyroZMinusHigh,
            GyroYZPlus,
            GyroYZMinus,
            Accel,
            AccelX,
            AccelY,
            AccelZ,
            AccelYZ,
            AccelLow,
            AccelMed,
            AccelHigh,
            AccelXPlus,
            AccelXMinus,
            AccelXPlusLow,
            AccelXPlusMed,
            AccelXPlusHigh,
            AccelXMinusLow,
            AccelXMinusMed,
            AccelXMinusHigh,
            AccelYPlus,
            AccelYMinus,
            AccelYPlusLow,
            AccelYPlusMed,
            AccelYPlusHigh,
            AccelYMinusLow,
            AccelYMinusMed,
            AccelYMinusHigh,
            AccelZPlus,
            AccelZMinus,
            AccelZPlusLow,
            AccelZPlusMed,
            AccelZPlusHigh,
            AccelZMinusLow,
            AccelZMinusMed,
            AccelZMinusHigh,
            AccelYZPlus,
            AccelYZMinus,
            /// <summary>
            /// Equals 79, one above AccelYZMinus, so it can serve as a count or upper bound for a
            /// table indexed by these values.
            /// </summary>
            LastIndex,
        };
    }
}
