using System.Collections.ObjectModel;
using System.Linq;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings.MacroBinding;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Controls.XBBindingControls.BindingAnnotation
{
    /// <summary>
    /// Builds the annotations that show a binding's macro sequence in the combo menu: presses held
    /// together are joined with a plus, the steps of the macro are parted by separators, and a
    /// repeated macro is put in parentheses followed by the repeat mark (and the timer mark when it
    /// waits between plays). A sequence too long to show step by step is one long-macro annotation.
    /// </summary>
    public static class MacroAnnotationsListBuilder
    {
        public const int MAX_ANNOTATED_MACRO_ITEMS = 32;

        public static ObservableCollection<BaseMacroAnnotation> Build(MacroSequence macroSequence, ControllerTypeEnum controllerType)
        {
            var annotations = new ObservableCollection<BaseMacroAnnotation>();
            if (macroSequence == null || macroSequence.Count == 0)
            {
                return annotations;
            }
            if (macroSequence.Count > MAX_ANNOTATED_MACRO_ITEMS)
            {
                annotations.Add(new LongMacroAnnotation());
                return annotations;
            }

            // The presses made since the last release: they are held together.
            var heldPresses = new Collection<BaseMacroAnnotation>();
            foreach (BaseMacro macro in macroSequence)
            {
                BaseMacroAnnotation annotation = null;
                bool isPress = false;
                if (macro is MacroKeyBinding keyBinding)
                {
                    isPress = keyBinding.MacroKeyType != MacroKeyType.Up;
                    annotation = isPress ? new MacroKeyAnnotation(keyBinding.KeyScanCode) : null;
                }
                else if (macro is MacroGamepadBinding gamepadBinding)
                {
                    isPress = gamepadBinding.MacroKeyType != MacroKeyType.Up;
                    annotation = isPress ? new MacroGamepadAnnotation(KeyScanCodeV2.FindKeyScanCodeByGamepadButton(gamepadBinding.GamepadButtonDescription.Button)) : null;
                }
                else if (macro is MacroGamepadStick gamepadStick)
                {
                    annotation = new MacroGamepadStickAnnotation(KeyScanCodeV2.FindKeyScanCodeByGamepadButton(gamepadStick.GamepadButtonDescription.Button), gamepadStick.DeflectionPercentage);
                }
                else if (macro is MacroTouchSwipe touchSwipe)
                {
                    annotation = new MacroGamepadSwipeOrZoomAnnotation(KeyScanCodeV2.FindKeyScanCodeByGamepadButton(touchSwipe.GamepadButton), controllerType);
                }
                else if (macro is MacroTouchZoom touchZoom)
                {
                    annotation = new MacroGamepadSwipeOrZoomAnnotation(KeyScanCodeV2.FindKeyScanCodeByGamepadButton(touchZoom.GamepadButton), controllerType);
                }
                else if (macro is MacroPause)
                {
                    annotation = new MacroPauseAnnotation();
                }
                else if (macro is MacroBreak)
                {
                    annotation = new MacroBreakAnnotation();
                }
                else if (macro is MacroRumble)
                {
                    annotation = new MacroRumbleAnnotation();
                }

                if (annotation == null)
                {
                    // A release ends the presses held together.
                    if (!isPress)
                    {
                        heldPresses.Clear();
                    }
                    continue;
                }
                // A key pressed again while it is still held adds nothing.
                if (isPress && heldPresses.Any(held => held.Equals(annotation)))
                {
                    continue;
                }
                if (annotations.Count > 0)
                {
                    annotations.Add(isPress && heldPresses.Count > 0 ? (BaseMacroAnnotation)new MacroPlusAnnotation() : new MacroSeparatorAnnotation());
                }
                annotations.Add(annotation);
                if (isPress)
                {
                    heldPresses.Add(annotation);
                }
                else
                {
                    heldPresses.Clear();
                }
            }

            if (annotations.Count > 0 && (macroSequence.IsHoldUntilRelease || macroSequence.RepeatCount > 1))
            {
                annotations.Insert(0, new MacroParenthesesOpenAnnotation());
                annotations.Add(new MacroParenthesesCloseAnnotation());
                annotations.Add(new MacroRepeatAnnotation());
                if (macroSequence.RepeatInterval > 0)
                {
                    annotations.Add(new MacroTimerAnnotation());
                }
            }
            return annotations;
        }
    }
}
