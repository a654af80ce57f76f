/*
 * Groups of keys and buttons, starting with NotSelected at 0, each with an English Description and
 * a LocalizedDescription naming a StringsEnum member.
 */
using JalraLia.NET.Common.Utils.Attributes;
using System.ComponentModel;

namespace XBEliteWPF.Enums
{
    public enum ControllerButtonTag
    {
        /// <summary>
        /// NotSelected is first, so a default-valued tag reads as not selected.
        /// </summary>
        [Description("Not selected")]
        [LocalizedDescription(StringsEnum.NotSelected)]
        NotSelected,
        [Description("Standard keyboard")]
        [LocalizedDescription(StringsEnum.StandardKeyboard)]
        StandardKeyboard,
        /// <summary>
        /// The StringsEnum key need not match the member name: MediaKeyboard uses MediaKeys, and
        /// Mouse uses MouseButtons.
        /// </summary>
        [Description("Media keys")]
        [LocalizedDescription(StringsEnum.MediaKeys)]
        MediaKeyboard,
        [Description("Mouse buttons")]
        [LocalizedDescription(StringsEnum.MouseButtons)]
        Mouse,
        [Description("Control keys")]
        [LocalizedDescription(StringsEnum.ControlKeys)]
        Control,
        [Description("Function keys")]
        [LocalizedDescription(StringsEnum.FunctionKeys)]
        Function,
        [Description("System keys")]
        [LocalizedDescription(StringsEnum.SystemKeys)]
        System,
        [Description("Typing keys")]
        [LocalizedDescription(StringsEnum.TypingKeys)]
        Typing,
        [Description("Navigation keys")]
        [LocalizedDescription(StringsEnum.NavigationKeys)]
        Navigation,
        /// <summary>
        /// Numeric takes the StringsEnum member NumericKeypad, which matches its description text
        /// rather than its own name.
        /// </summary>
        [Description("Numeric keypad")]
        [LocalizedDescription(StringsEnum.NumericKeypad)]
        Numeric,
        [Description("Gaming keys")]
        [LocalizedDescription(StringsEnum.GamingKeys)]
        Gaming,
    }
}
