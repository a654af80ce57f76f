/*
 * Maps a virtual gamepad type to the controller type value the rest of the code works with.
 */
using XBEliteWPF.Enums;

namespace XBEliteWPF.Utils.Extensions
{
    public static class VirtualControllerTypeExtensions
    {
        public static ControllerTypeEnum GetControllerType(this VirtualGamepadType vgt)
        {
            // Only DualShock4 maps to the USB DualShock 4; every other value becomes Xbox360.
            if (vgt == VirtualGamepadType.SonyDualshock4)
            {
                return ControllerTypeEnum.SonyDualshock4USB;
            }

            return ControllerTypeEnum.Xbox360;
        }
    }
}
