using System;

namespace XBEliteWPF.Infrastructure.KeyBindings.MacroBinding
{
    /// <summary>
    /// A wait between two items, in milliseconds.
    /// </summary>
    [Serializable]
    public class MacroPause : BaseMacro
    {
        public uint Duration { get; set; }

        public MacroPause(MacroSequence hostMacroSequence, uint duration) : base(hostMacroSequence)
        {
            Duration = duration;
        }
    }
}
