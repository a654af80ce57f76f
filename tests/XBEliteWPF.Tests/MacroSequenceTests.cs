/*
 * Checks MacroSequence: the macro carried by the command table's only MacroUserCommand, the rules
 * that make a sequence valid, and how FixMacroSequenceKeys repairs unbalanced key presses.
 * Sequence builds a one-time BUTTON_1 sequence from the given items. Describe renders a sequence
 * as one string, so an entire order of presses, releases and pauses can be compared in a single
 * assertion.
 */
using System.Linq;
using System.Windows.Input;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings.MacroBinding;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.RewasdCommands;
using Xunit;

namespace XBEliteWPF.Tests
{
    public class MacroSequenceTests
    {
        private static readonly KeyScanCodeV2 A = KeyScanCodeV2.FindKeyScanCodeByKey(Key.A);
        private static readonly KeyScanCodeV2 B = KeyScanCodeV2.FindKeyScanCodeByKey(Key.B);

        /// <summary>
        /// A one-time sequence of BUTTON_1 holding the items.
        /// </summary>
        internal static MacroSequence Sequence(params BaseMacro[] items)
        {
            // The items are built with a null host, so each one is pointed at this sequence before
            // it is added, in the order given.
            MacroSequence sequence = new MacroSequence(GamepadButton.BUTTON_1, MacroSequenceType.Onetime, ActivatorType.Single);
            foreach (BaseMacro item in items)
            {
                item.HostMacroSequence = sequence;
                sequence.Add(item);
            }
            return sequence;
        }

        private static string Describe(MacroSequence sequence)
        {
            // A key becomes its description plus v for Down or ^ for any other key type. Every
            // other item is cast to MacroPause and shown as p with its duration, so an item of any
            // other type would throw InvalidCastException.
            return string.Join(" ", sequence.Select(x => x is MacroKeyBinding key
                ? key.KeyScanCode.Description + (key.MacroKeyType == MacroKeyType.Down ? "v" : "^")
                : "p" + ((MacroPause)x).Duration));
        }

        [Fact]
        public void AntiBossCommandPressesItsKeysInOrderAndReleasesThemInReverse()
        {

            // Single throws unless the table holds exactly one MacroUserCommand, so the test fails
            // on none or more than one.
            MacroUserCommand command = BaseRewasdUserCommand.REWASD_USER_COMMAND_TABLE.OfType<MacroUserCommand>().Single();

            Assert.Equal(10, command.CommandId);
            Assert.True(command.MacroSequence.IsOnetime);
            // Each press and the first release are separated by a 10 pause, and the releases after
            // that follow one another with no pause.
            Assert.Equal("Left Winv p10 Dv p10 Mutev p10 Mute^ D^ Left Win^", Describe(command.MacroSequence));
            Assert.True(command.MacroSequence.IsMacroSequenceValid(false));
        }

        [Fact]
        public void ValidityNeedsEveryPressedKeyReleasedAndSomethingToDo()
        {
            // An empty sequence fails with the argument false and passes with true. A lone pause
            // fails, which shows a pause alone does not count as something to do.
            Assert.False(Sequence().IsMacroSequenceValid(false));
            Assert.True(Sequence().IsMacroSequenceValid(true));
            Assert.False(Sequence(new MacroPause(null, 50)).IsMacroSequenceValid(false));
            // An unreleased press fails, a release that comes before its press fails, and a press
            // followed by its release passes.
            Assert.False(Sequence(new MacroKeyBinding(null, A, MacroKeyType.Down)).IsMacroSequenceValid(false));
            Assert.False(Sequence(new MacroKeyBinding(null, A, MacroKeyType.Up), new MacroKeyBinding(null, A, MacroKeyType.Down)).IsMacroSequenceValid(false));
            Assert.True(Sequence(new MacroKeyBinding(null, A, MacroKeyType.Down), new MacroKeyBinding(null, A, MacroKeyType.Up)).IsMacroSequenceValid(false));
        }

        [Fact]
        public void FixingKeysDropsStrayReleasesAndReleasesWhatIsStillDown()
        {
            // B is released before it was ever pressed, and both keys are still down at the end.
            MacroSequence sequence = Sequence(
                new MacroKeyBinding(null, B, MacroKeyType.Up),
                new MacroKeyBinding(null, A, MacroKeyType.Down),
                new MacroPause(null, 20),
                new MacroKeyBinding(null, B, MacroKeyType.Down));

            // The fix drops the leading B release and appends releases for the held keys, latest
            // press first: B^ then A^. The pause stays where it was.
            sequence.FixMacroSequenceKeys();

            Assert.Equal("Av p20 Bv B^ A^", Describe(sequence));
            Assert.True(sequence.IsMacroSequenceValid(false));
        }
    }
}
