/*
 * Serializable records of a chosen controller input (a gamepad button or a scan code, with an
 * optional frame mode), and of a shift modifier, which adds its number, description and toggle
 * flag to that input.
 */
using System;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel
{
    /// <summary>
    /// The plain stored state of a chosen controller input, without change notification.
    /// </summary>
    [Serializable]
    public class AssociatedControllerButton
    {
        public GamepadButton GamepadButton { get; set; } = GamepadButton.BTN_NOT_SELECTED;

        public KeyScanCodeV2 KeyScanCode { get; set; } = KeyScanCodeV2.NoMap;

        /// <summary>
        /// Null when no additional frame mode is chosen.
        /// </summary>
        public ControllerBindingFrameAdditionalModes? ControllerBindingFrameMode { get; set; }
    }

    [Serializable]
    public class ShiftModificator : AssociatedControllerButton
    {
        public string Description { get; set; }

        public ShiftModificatorNum ShiftModificatorNum { get; set; }

        public bool IsToggle { get; set; }
    }
}
