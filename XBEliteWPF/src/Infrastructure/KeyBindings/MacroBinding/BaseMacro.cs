/*
 * Base of every macro item. The constructor ties each item to the MacroSequence that holds it. The
 * Is flags test the item's runtime type, so a view or the sequence's validity check can tell items
 * apart without casting.
 */
using System;

namespace XBEliteWPF.Infrastructure.KeyBindings.MacroBinding
{
    /// <summary>
    /// One item of a macro sequence. Each kind of item answers true to its own flag.
    /// </summary>
    [Serializable]
    public abstract class BaseMacro
    {
        public MacroSequence HostMacroSequence { get; set; }

        protected BaseMacro(MacroSequence hostMacroSequence)
        {
            HostMacroSequence = hostMacroSequence;
        }

        /// <summary>
        /// Each flag is a type test, so it also answers true for any class derived from the named
        /// one. An item of a kind not listed here answers false to every flag.
        /// </summary>
        public bool IsKeyBinding
        {
            get { return this is MacroKeyBinding; }
        }

        public bool IsGamepadBinding
        {
            get { return this is MacroGamepadBinding; }
        }

        public bool IsGamepadStick
        {
            get { return this is MacroGamepadStick; }
        }

        public bool IsGamepadStickCompensation
        {
            get { return this is MacroGamepadStickCompensation; }
        }

        public bool IsTouchSwipe
        {
            get { return this is MacroTouchSwipe; }
        }

        public bool IsTouchZoom
        {
            get { return this is MacroTouchZoom; }
        }

        public bool IsPause
        {
            get { return this is MacroPause; }
        }

        public bool IsRumble
        {
            get { return this is MacroRumble; }
        }

        public bool IsBreak
        {
            get { return this is MacroBreak; }
        }
    }
}
