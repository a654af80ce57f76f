/*
 * Gives the display text for each keyboard repeat setting, for use wherever the setting is shown
 * by name.
 */
using XBEliteWPF.Enums;

namespace XBEliteWPF.Utils.Extensions
{
    public static class KeyboardRepeatTypeExtensions
    {
        public static string GetDescription(this KeyboardRepeatType krt)
        {
            // Disabled reads as "Do not repeat" and Native as "Keyboard native"; any value without
            // a case gets an empty string.
            switch (krt)
            {
                case KeyboardRepeatType.Disabled:
                    return "Do not repeat";
                case KeyboardRepeatType.Fast:
                    return "Fast";
                case KeyboardRepeatType.Native:
                    return "Keyboard native";
                case KeyboardRepeatType.Slow:
                    return "Slow";
                default:
                    return "";
            }
        }
    }
}
