using System;

namespace XBEliteWPF.Infrastructure.KeyBindings.MacroBinding
{
    /// <summary>
    /// One item of a macro sequence.
    /// </summary>
    [Serializable]
    public abstract class BaseMacro
    {
        public MacroSequence HostMacroSequence { get; set; }

        protected BaseMacro(MacroSequence hostMacroSequence)
        {
            HostMacroSequence = hostMacroSequence;
        }
    }
}
