/*
 * Lists the controller and input-device models the program knows, each with a Description text
 * that gives its display name; ControllerVM builds its info string from that text.
 */
using System.ComponentModel;

namespace XBEliteWPF.Enums
{
    /// <summary>
    /// The controller models the program knows. Unknown is 0, so a default value reads as Unknown.
    /// </summary>
    public enum ControllerTypeEnum
    {
        [Description("Unknown")] Unknown = 0,
        /// <summary>
        /// The members after Unknown take the next numbers in turn, from Xbox360 = 1 up to HID =
        /// 21, so inserting or reordering a member changes the value of every member after it.
        /// </summary>
        [Description("Xbox 360")] Xbox360,
        [Description("Xbox One")] XboxOne,
        [Description("Xbox Elite")] XboxElite,
        [Description("Xbox Elite Series 2")] XboxElite2,
        [Description("DualShock 4 (USB)")] SonyDualshock4USB,
        [Description("DualShock 4 (Bluetooth)")] SonyDualshock4BT,
        [Description("DualShock 3")] SonyDualshock3,
        [Description("DualShock 3 (adapter)")] SonyDualshock3Adapter,
        [Description("PS3 Navigation")] SonyPs3Navigation,
        [Description("Switch Pro")] NintendoSwitchPro,
        [Description("Switch wired")] NintendoSwitchWired,
        [Description("Joy-Con (L)")] NintendoSwitchJoyConL,
        [Description("Joy-Con (R)")] NintendoSwitchJoyConR,
        [Description("Stadia")] GoogleStadia,
        [Description("Logitech")] Logitech,
        [Description("Steam")] Steam,
        [Description("Keyboard")] Keyboard,
        [Description("Consumer control")] Consumer,
        [Description("System control")] System,
        [Description("Mouse")] Mouse,
        [Description("HID")] HID
    }
}
