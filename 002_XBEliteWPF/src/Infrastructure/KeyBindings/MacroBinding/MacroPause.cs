using System;

namespace XBEliteWPF.Infrastructure.KeyBindings.MacroBinding
{
    /// <summary>
    /// A wait between two items, in milliseconds.
    /// </summary>
    [Serializable]
    public class MacroPause : BaseMacro
    {
        public ulong PauseDuration { get; set; }

        public MacroPause(MacroSequence hostMacroSequence, ulong pauseDuration) : base(hostMacroSequence)
        {
            PauseDuration = pauseDuration;
        }
    }
}
