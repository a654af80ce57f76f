using System;
using System.Collections.ObjectModel;
using XBEliteWPF.Enums;

namespace XBEliteWPF.Infrastructure.KeyBindings.MacroBinding
{
    /// <summary>
    /// The macro of one activator of one button: its items in play order and how it plays.
    /// </summary>
    [Serializable]
    public class MacroSequence : ObservableCollection<BaseMacro>
    {
        public GamepadButton GamepadButton { get; set; }

        public MacroSequenceType MacroSequenceType { get; set; }

        public ActivatorType ActivatorType { get; set; }

        public MacroSequence(GamepadButton gamepadButton, MacroSequenceType macroSequenceType, ActivatorType activatorType)
        {
            GamepadButton = gamepadButton;
            MacroSequenceType = macroSequenceType;
            ActivatorType = activatorType;
        }
    }
}
