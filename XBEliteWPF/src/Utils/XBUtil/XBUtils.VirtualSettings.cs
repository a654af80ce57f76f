using XBEliteWPF.Infrastructure.KeyBindings;

namespace XBEliteWPF.Utils.XBUtil
{
    public static partial class XBUtils
    {
        /// <summary>
        /// Copies the settings of the virtual keyboard and mouse a config drives (key repeat, mouse
        /// speed and wheel) from one device's collection to another's.
        /// </summary>
        public static void CopyVirtualSettings(MainXBBindingCollection source, MainXBBindingCollection target)
        {
            target.VirtualKeyboardRepeatRate = source.VirtualKeyboardRepeatRate;
            target.VirtualKeyboardRepeatValue = source.VirtualKeyboardRepeatValue;
            target.MouseSensitivity = source.MouseSensitivity;
            target.MouseDeflection = source.MouseDeflection;
            target.MouseAcceleration = source.MouseAcceleration;
            target.WheelDeflection = source.WheelDeflection;
        }
    }
}
