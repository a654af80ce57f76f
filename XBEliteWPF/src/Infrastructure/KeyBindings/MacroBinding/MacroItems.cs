using System;
using XBEliteWPF.Enums;

namespace XBEliteWPF.Infrastructure.KeyBindings.MacroBinding
{
    /// <summary>
    /// A virtual gamepad button going down or up; GamepadIndex is the virtual gamepad's number.
    /// </summary>
    [Serializable]
    public class MacroGamepadBinding : BaseMacro
    {
        public GamepadButtonDescription GamepadButtonDescription { get; set; }

        public MacroKeyType MacroKeyType { get; set; }

        public int GamepadIndex { get; set; }

        public MacroGamepadBinding(MacroSequence hostMacroSequence, GamepadButtonDescription gamepadButtonDescription, MacroKeyType macroKeyType, int gamepadIndex = 0)
            : base(hostMacroSequence)
        {
            GamepadButtonDescription = gamepadButtonDescription;
            MacroKeyType = macroKeyType;
            GamepadIndex = gamepadIndex;
        }
    }

    /// <summary>
    /// A virtual stick direction held at a deflection, in percent of full travel; a negative
    /// deflection points the other way. Relative moves the stick from where it is.
    /// </summary>
    [Serializable]
    public class MacroGamepadStick : BaseMacro
    {
        public GamepadButtonDescription GamepadButtonDescription { get; set; }

        public short DeflectionPercentage { get; set; }

        public bool Relative { get; set; }

        public int GamepadIndex { get; set; }

        public MacroGamepadStick(MacroSequence hostMacroSequence, GamepadButtonDescription gamepadButtonDescription, short deflectionPercentage, bool relative = false, int gamepadIndex = 0)
            : base(hostMacroSequence)
        {
            GamepadButtonDescription = gamepadButtonDescription;
            DeflectionPercentage = deflectionPercentage;
            Relative = relative;
            GamepadIndex = gamepadIndex;
        }
    }

    /// <summary>
    /// Stick offsets added to the virtual sticks; zero leaves an axis alone.
    /// </summary>
    [Serializable]
    public class MacroGamepadStickCompensation : BaseMacro
    {
        public short LeftStickX { get; set; }

        public short LeftStickY { get; set; }

        public short RightStickX { get; set; }

        public short RightStickY { get; set; }

        public int GamepadIndex { get; set; }

        public GamepadButtonDescription GamepadButtonDescription { get; set; }

        public MacroGamepadStickCompensation(MacroSequence hostMacroSequence, short leftStickX, short leftStickY, short rightStickX, short rightStickY, int gamepadIndex = 0)
            : base(hostMacroSequence)
        {
            LeftStickX = leftStickX;
            LeftStickY = leftStickY;
            RightStickX = rightStickX;
            RightStickY = rightStickY;
            GamepadIndex = gamepadIndex;
        }
    }

    /// <summary>
    /// A swipe on the virtual touchpad lasting Duration milliseconds.
    /// </summary>
    [Serializable]
    public class MacroTouchSwipe : BaseMacro
    {
        public GamepadButton GamepadButton { get; set; }

        public long Duration { get; set; }

        public int GamepadIndex { get; set; }

        public MacroTouchSwipe(MacroSequence hostMacroSequence, GamepadButton gamepadButton, long duration, int gamepadIndex = 0)
            : base(hostMacroSequence)
        {
            GamepadButton = gamepadButton;
            Duration = duration;
            GamepadIndex = gamepadIndex;
        }
    }

    /// <summary>
    /// A two-finger zoom on the virtual touchpad lasting Duration milliseconds.
    /// </summary>
    [Serializable]
    public class MacroTouchZoom : BaseMacro
    {
        public GamepadButton GamepadButton { get; set; }

        public GamepadButtonDescription GamepadButtonDescription
        {
            get { return GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(GamepadButton); }
        }

        public long Duration { get; set; }

        public short DeflectionPercentage { get; set; }

        public int GamepadIndex { get; set; }

        public MacroTouchZoom(MacroSequence hostMacroSequence, GamepadButton gamepadButton, long duration, short deflectionPercentage = 100, int gamepadIndex = 0)
            : base(hostMacroSequence)
        {
            GamepadButton = gamepadButton;
            Duration = duration;
            DeflectionPercentage = deflectionPercentage;
            GamepadIndex = gamepadIndex;
        }
    }

    /// <summary>
    /// Rumble for Duration milliseconds; each motor's strength is in percent, 0 for off.
    /// </summary>
    [Serializable]
    public class MacroRumble : BaseMacro
    {
        public long Duration { get; set; }

        public int MotorLeft { get; set; }

        public int MotorRight { get; set; }

        public int TriggerLeft { get; set; }

        public int TriggerRight { get; set; }

        public MacroRumble(MacroSequence hostMacroSequence, long duration, int motorLeft, int motorRight, int triggerLeft, int triggerRight)
            : base(hostMacroSequence)
        {
            Duration = duration;
            MotorLeft = motorLeft;
            MotorRight = motorRight;
            TriggerLeft = triggerLeft;
            TriggerRight = triggerRight;
        }
    }

    /// <summary>
    /// Ends a hold-until-release macro's press part: what follows plays on release.
    /// </summary>
    [Serializable]
    public class MacroBreak : BaseMacro
    {
        public MacroBreak(MacroSequence hostMacroSequence) : base(hostMacroSequence)
        {
        }
    }
}
