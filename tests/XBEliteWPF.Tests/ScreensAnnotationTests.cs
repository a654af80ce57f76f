using System.Linq;
using System.Windows.Input;
using XBEliteWPF.Controls.XBBindingControls.BindingAnnotation;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings.MacroBinding;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using Xunit;
using static XBEliteWPF.Tests.MacroSequenceTests;

namespace XBEliteWPF.Tests
{
    public class ScreensAnnotationTests
    {
        private static readonly KeyScanCodeV2 Ctrl = KeyScanCodeV2.FindKeyScanCodeByKey(Key.LeftCtrl);
        private static readonly KeyScanCodeV2 Alt = KeyScanCodeV2.FindKeyScanCodeByKey(Key.LeftAlt);
        private static readonly KeyScanCodeV2 A = KeyScanCodeV2.FindKeyScanCodeByKey(Key.A);

        private static MacroKeyBinding Press(KeyScanCodeV2 key, MacroKeyType type)
        {
            // No owning sequence is needed here; Sequence, imported from MacroSequenceTests by the
            // using static, builds the sequence.
            return new MacroKeyBinding(null, key, type);
        }

        private static string Describe(MacroSequence sequence)
        {
            // Other annotations are named by their type without "Macro" and "Annotation"; a type
            // named MacroPlusAnnotation would read Plus.
            return string.Join(" ", MacroAnnotationsListBuilder.Build(sequence, ControllerTypeEnum.XboxOne).Select(x =>
                x is MacroKeyAnnotation key ? key._key.Description : x.GetType().Name.Replace("Macro", "").Replace("Annotation", "")));
        }

        [Fact]
        public void HeldKeysAreJoinedAndStepsParted()
        {
            // Ctrl pressed again while held adds nothing: held keys read as one step joined by
            // Plus, and each full press of A is a step of its own.
            MacroSequence sequence = Sequence(Press(Ctrl, MacroKeyType.Down), Press(Alt, MacroKeyType.Down), Press(Ctrl, MacroKeyType.Down),
                Press(Alt, MacroKeyType.Up), Press(Ctrl, MacroKeyType.Up), new MacroPause(null, 100), Press(A, MacroKeyType.Down), Press(A, MacroKeyType.Up),
                Press(A, MacroKeyType.Down), Press(A, MacroKeyType.Up));

            Assert.Equal($"{Ctrl.Description} Plus {Alt.Description} Separator Pause Separator {A.Description} Separator {A.Description}", Describe(sequence));
        }

        [Fact]
        public void RepeatedMacroIsBracketedWithRepeatAndTimerMarks()
        {
            MacroSequence sequence = Sequence(Press(A, MacroKeyType.Down), Press(A, MacroKeyType.Up));
            sequence.RepeatCount = 3;
            sequence.RepeatInterval = 50;

            Assert.Equal($"ParenthesesOpen {A.Description} ParenthesesClose Repeat Timer", Describe(sequence));
        }

        [Fact]
        public void TooLongMacroIsOneAnnotation()
        {
            // One item over MAX_ANNOTATED_MACRO_ITEMS collapses the whole macro into one
            // LongMacroAnnotation; the cast makes the array one of BaseMacro.
            MacroSequence sequence = Sequence(Enumerable.Range(0, MacroAnnotationsListBuilder.MAX_ANNOTATED_MACRO_ITEMS + 1).Select(i => (BaseMacro)new MacroPause(null, (uint)i)).ToArray());

            Assert.IsType<LongMacroAnnotation>(Assert.Single(MacroAnnotationsListBuilder.Build(sequence, ControllerTypeEnum.XboxOne)));
        }
    }
}
