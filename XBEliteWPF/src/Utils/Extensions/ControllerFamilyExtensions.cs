/*
 * Small predicates on ControllerFamily. IsKeyboardOrMouse is true for Keyboard or Mouse and false
 * for every other value, Gamepad included.
 */
using XBEliteWPF.Enums;

namespace XBEliteWPF.Utils.Extensions
{
    public static class ControllerFamilyExtensions
    {
        public static bool IsGamepad(this ControllerFamily cf)
        {
            return cf == ControllerFamily.Gamepad;
        }

        public static bool IsKeyboard(this ControllerFamily cf)
        {
            return cf == ControllerFamily.Keyboard;
        }

        public static bool IsMouse(this ControllerFamily cf)
        {
            return cf == ControllerFamily.Mouse;
        }

        public static bool IsKeyboardOrMouse(this ControllerFamily cf)
        {
            return cf.IsKeyboard() || cf.IsMouse();
        }
    }
}
