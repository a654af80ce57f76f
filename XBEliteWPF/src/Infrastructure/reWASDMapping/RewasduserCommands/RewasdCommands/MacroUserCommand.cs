/*
 * Turns a list of mappings into a one-shot macro that presses each key in turn, pausing after each
 * press, and then releases the keys in reverse order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings.MacroBinding;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.RewasdCommands
{
    [Serializable]
    public class MacroUserCommand : BaseRewasdUserCommand
    {
        public MacroSequence MacroSequence { get; set; }

        public MacroUserCommand(int id, string displayName, int displayNameStrId, string drawingResourcename,
            IEnumerable<BaseRewasdMapping> mappings, ushort pauseBetween = 10)
            : base(id, displayName, displayNameStrId, drawingResourcename)
        {
            MacroSequence = new MacroSequence(GamepadButton.BTN_EMPTY, MacroSequenceType.Onetime, ActivatorType.Single);
            Stack<BaseMacro> keyUpStack = new Stack<BaseMacro>();
            foreach(BaseRewasdMapping mapping in mappings)
            {
                // Mappings that are not KeyScanCodeV2 are skipped without error.
                if(mapping is KeyScanCodeV2 keyScanCode)
                {
                    MacroSequence.Add(new MacroKeyBinding(MacroSequence, keyScanCode, MacroKeyType.Down));
                    MacroSequence.Add(new MacroPause(MacroSequence, pauseBetween));
                    keyUpStack.Push(new MacroKeyBinding(MacroSequence, keyScanCode, MacroKeyType.Up));
                }
            }
            // A Stack enumerates newest first, so with LWin, D and VolumeMute the result is Down
            // LWin, pause, Down D, pause, Down VolumeMute, pause, then Up VolumeMute, Up D and Up
            // LWin.
            foreach(BaseMacro macro in keyUpStack)
            {
                MacroSequence.Add(macro);
            }
        }

        protected MacroUserCommand()
        {
        }

        /// <summary>
        /// Deserialization does not rebuild the macro, so MacroSequence stays null.
        /// </summary>
        protected MacroUserCommand(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
