using System;

namespace XBEliteWPF.Infrastructure.KeyBindings.MacroBinding
{
    /// <summary>
    /// A wait between two items, in milliseconds.
    /// </summary>
    [Serializable]
    public class MacroPause : BaseMacro
    {
        public long Duration { get; set; }

        public MacroPause(MacroSequence hostMacroSequence, long duration) : base(hostMacroSequence)
        {
            Duration = duration;
        }
    }
}
