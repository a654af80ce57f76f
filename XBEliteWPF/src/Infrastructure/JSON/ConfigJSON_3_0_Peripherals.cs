/*
 * Turns one peripheral button binding into a mapping entry in the config JSON, as part of
 * ConfigJSON_3_0. It first finds or creates the mask for the device's button, and resolves the
 * optional shift. It then builds a Mapping whose condition points at that mask and shift, and sets
 * the activator mode and timing parameters from the binding's macro settings. Finally it
 * translates the virtual mapping and each macro step into RewasdJso entries. State is shared
 * through the JSON tree from JsonGet, the shift, mapping, user-command and mask lists taken from
 * it by reference, and _maskItemConditionDictionary, whose count seeds new mask ids. The mapping
 * is appended only at the very end, so every early return leaves it unsaved.
 */
using System;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings.ControllerBindings;
using XBEliteWPF.Infrastructure.KeyBindings.MacroBinding;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.Infrastructure.JSON
{
    public partial class ConfigJSON_3_0
    {
        /// <summary>
        /// Writes a single mapping for binding on the peripheral at deviceIndex. When isShift is
        /// true, the mapping is tied to the one-based shift layer derived from shiftNum. When
        /// complexMask is true, complexMaskCounter names an existing mask instead of a per-button
        /// one. saveMacros and saveDescription decide whether the macro list and description are
        /// written.
        /// </summary>
        private void WritePeripheralMappedButton(
            ControllerFamily controllerFamily,
            byte deviceIndex,
            ControllerBinding binding,
            bool isShift,
            ShiftModificatorNum shiftNum = ShiftModificatorNum.Shift1,
            bool complexMask = false, uint complexMaskCounter = 0,
            bool saveMacros = true, bool saveDescription = true)
        {
            // Only single activators are handled here, so a binding without one produces no output
            // at all.
            var activator = binding.XBBinding.SingleActivator;
            if (activator == null)
                return;

            // With force false, a missing JSON tree yields null and the method writes nothing,
            // rather than creating one.
            var json = JsonGet(force: false);
            if (json == null)
                return;

            reWASDConfigJSON_3_0.ShiftShift shift = null;
            if (isShift)
            {
                // The list is fetched by reference with force true, and the shift object found in
                // it is later mutated directly when inheritance blocking is written.
                var shifts = JsonGetShiftList(json: ref json, force: true);
                if (shifts == null)
                    return;

                // Shift ids in the JSON are one-based, so Shift1 in the enum maps to id 1 and so
                // on. Find returns null when no entry matches, and that case is caught by the
                // null check below.
                shift = shifts.Find(x => x.ShiftShift.Id == (long)shiftNum + 1)?.ShiftShift;
                if (shift == null)
                    return;
            }

            // Both lists may still be null after these calls. The mapping list is only used
            // through a null-conditional add at the end, and the command list is null-checked
            // before user commands are resolved.
            var mappings = JsonGetMappingList(json: ref json, force: true);
            var commands = JsonGetUserCommandsList(json: ref json, force: true);

            uint maskCounter;
            if (!complexMask)
            {
                // A nonzero result means this device and key already have a mask, which is then
                // reused so that one button never gets two single-button masks; zero is treated as
                // none found.
                maskCounter = GetSingleButtonMaskCounter(deviceIndex, binding.XBBinding.KeyScanCode);
                if (maskCounter == 0)
                {
                    // A new mask id is one more than the number of entries currently in
                    // _maskItemConditionDictionary, e.g. 4 entries give id 5. This keeps new ids
                    // nonzero and one-based.
                    maskCounter = (uint)(_maskItemConditionDictionary.Count + 1);
                    var masks = JsonGetMaskList(json: ref json, force: true);
                    // If the mask cannot be added, no mapping is written, because the condition
                    // would point at a mask id that does not exist.
                    if (!JsonAddPeripheralSingleButtonMask(controllerFamily, deviceIndex, masks: ref masks, counter: maskCounter, keyScanCode: binding.XBBinding.KeyScanCode))
                        return;
                }
            }
            else
                maskCounter = complexMaskCounter;
            // This also catches a complex mask call that left complexMaskCounter at its default of
            // 0, so callers using complexMask must pass a nonzero id.
            if (maskCounter == 0)
                return;

            // This check comes after the mask step, so a mask created above stays in the mask list
            // even when the binding has nothing to map and the method returns here.
            if (activator.MacroSequence.Count == 0 && !activator.IsVirtualMappingPresent && !activator.IsDescriptionPresent)
                return;

            var mapping = new reWASDConfigJSON_3_0.Mapping();

            // The Condition, Mask and Activator objects are created on demand. Later blocks can
            // then fill them in any order without overwriting each other.
            if (mapping.Condition == null)
                mapping.Condition = new reWASDConfigJSON_3_0.Condition();

            // Uses the same one-based id as the shift lookup above, e.g. Shift1 becomes ShiftId 1.
            if (isShift)
                mapping.Condition.ShiftId = (long)shiftNum + 1;

            if (mapping.Condition.Mask == null)
                mapping.Condition.Mask = new reWASDConfigJSON_3_0.ConditionMask();

            mapping.Condition.Mask.Id = maskCounter;

            if (activator.MacroSequence.Count > 0)
            {
                // This runs before any of the sequence's properties are read below, so every later
                // step sees the adjusted sequence.
                activator.MacroSequence.FixMacroSequenceKeys();
            }

            // A virtual mapping or a description starts the activator as Single and Onetime. The
            // macro block below, or the virtual-only block further down, may then replace the
            // mode.
            if (activator.IsVirtualMappingPresent || !string.IsNullOrEmpty(activator.Description))
            {
                if (mapping.Condition.Mask.Activator == null)
                    mapping.Condition.Mask.Activator = new reWASDConfigJSON_3_0.Activator() { Type = reWASDConfigJSON_3_0.ActivatorType.Single };

                mapping.Condition.Mask.Activator.Type = reWASDConfigJSON_3_0.ActivatorType.Single;
                mapping.Condition.Mask.Activator.Mode = reWASDConfigJSON_3_0.Mode.Onetime;
            }

            if (activator.MacroSequence.Count > 0)
            {
                if (mapping.Condition.Mask.Activator == null)
                    mapping.Condition.Mask.Activator = new reWASDConfigJSON_3_0.Activator() { Type = reWASDConfigJSON_3_0.ActivatorType.Single };

                // The mode is taken from the sequence type, turbo and toggle flags, and repeat
                // count. When the conversion returns false, whatever Mode was set before stays as
                // it is.
                if (ConvertMacroSequenceType(activatorType: ActivatorType.Single, macroSequenceType: activator.MacroSequence.MacroSequenceType, mode: out var mode, isTurbo: activator.turboFlagForCompiler, isToggle: activator.toggleFlagForCompiler, repeatCount: activator.MacroSequence.RepeatCount))
                {
                    mapping.Condition.Mask.Activator.Mode = mode;
                    if (mapping.Condition.Mask.Activator.Mode == reWASDConfigJSON_3_0.Mode.Onetime)
                    {
                        if (mapping.Condition.Mask.Activator.Params == null)
                            mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();

                        // The expert flag is set whenever the converted mode is Onetime, and it
                        // shares the Params object with the times, pause and delay values filled
                        // in below.
                        mapping.Condition.Mask.Activator.Params.expert = true;
                    }
                }

                // Plain sequences take their repeat count and interval from the macro itself,
                // while turbo or toggle sequences take a pause only from TurboDelay.
                if (!activator.turboFlagForCompiler && !activator.toggleFlagForCompiler)
                {
                    if (activator.MacroSequence.IsOnetime && activator.MacroSequence.RepeatCount > 1)
                    {
                        if (mapping.Condition.Mask.Activator.Params == null)
                            mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();

                        // The repeat count is capped at 9999, e.g. 12000 is written as 9999, while
                        // 3 stays 3. A count of 1 writes no times value.
                        mapping.Condition.Mask.Activator.Params.times = activator.MacroSequence.RepeatCount <= 9999 ? activator.MacroSequence.RepeatCount : 9999;
                    }
                    if (activator.MacroSequence.IsOnetime && activator.MacroSequence.RepeatInterval > 0)
                    {
                        if (mapping.Condition.Mask.Activator.Params == null)
                            mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();

                        // The interval is stored in tenths with integer division, e.g. 2550 gives
                        // 255 and 1234 gives 123. Anything above 2550 is written as the cap of
                        // 255.
                        if (activator.MacroSequence.RepeatInterval <= 2550)
                        {
                            var pauseConvertedValue = activator.MacroSequence.RepeatInterval / 10;
                            mapping.Condition.Mask.Activator.Params.pause = pauseConvertedValue;
                        }
                        else
                        {
                            mapping.Condition.Mask.Activator.Params.pause = 255;
                        }
                    }
                }
                else
                {
                    // A turbo pause is written only for a delay from 1 to 2550, e.g. 35 becomes 3.
                    // A delay outside that range writes no pause.
                    if (activator.turboFlagForCompiler && activator.TurboDelay > 0 && activator.TurboDelay <= 2550)
                    {
                        if (mapping.Condition.Mask.Activator.Params == null)
                            mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();

                        var pauseConvertedValue = activator.TurboDelay / 10;
                        mapping.Condition.Mask.Activator.Params.pause = pauseConvertedValue;
                    }
                }

                if (activator.MacroSequence.Count == 0 && activator.IsVirtualMappingPresent && activator.MappedKey != KeyScanCodeV2.NoInheritance)
                {
                }
                else
                {
                    // Hold-until-release sequences get no key delay, so the delay below applies
                    // only to the other sequence types.
                    if (activator.MacroSequence.Count > 0 && activator.MacroSequence.IsHoldUntilRelease)
                    {
                    }
                    else
                    {
                        // Key delays from 0 to 500 are written, except exactly 10, which writes
                        // nothing. The value is stored in tenths with truncation, e.g. 250 gives
                        // 25 and 7 gives 0.
                        if (activator.MacroSequence.KeyDelay >= 0 && activator.MacroSequence.KeyDelay <= 500 && activator.MacroSequence.KeyDelay != 10)
                        {
                            if (mapping.Condition.Mask.Activator.Params == null)
                                mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();

                            var temp = activator.MacroSequence.KeyDelay / 10;
                            mapping.Condition.Mask.Activator.Params.delay = temp;
                        }
                    }
                }
            }

            if (saveDescription && !string.IsNullOrEmpty(activator.Description))
            {
                mapping.Description = activator.Description;

                // The Activator object is sure to exist here, because a non-empty description
                // already created it in the block above. This only fills in a mode if none has
                // been set.
                if (mapping.Condition.Mask.Activator.Mode == null)
                    mapping.Condition.Mask.Activator.Mode = reWASDConfigJSON_3_0.Mode.Onetime;
            }

            if (saveMacros)
            {
                // The list is created only when there is something to fill it with. The macro loop
                // below runs only when the sequence has items, so it never adds to a null list.
                if (activator.MacroSequence.Count > 0 || activator.MacroSequence.Count == 0 && activator.IsVirtualMappingPresent)
                {
                    if (mapping.Macros == null)
                        mapping.Macros = new System.Collections.Generic.List<reWASDConfigJSON_3_0.RewasdJso>();
                }

                // A binding with a virtual mapping and no macro steps is written as hold until
                // release with a repeat count of 1. Its turbo pause uses the same 1 to 2550 range
                // and tenths conversion as above.
                if (activator.MacroSequence.Count == 0 && activator.IsVirtualMappingPresent)
                {
                    if (ConvertMacroSequenceType(activatorType: ActivatorType.Single, macroSequenceType: MacroSequenceType.HoldUntilRelease, mode: out var mode, isTurbo: activator.turboFlagForCompiler, isToggle: activator.toggleFlagForCompiler, repeatCount: 1))
                    {
                        mapping.Condition.Mask.Activator.Mode = mode;
                    }

                    if (activator.turboFlagForCompiler && activator.TurboDelay > 0 && activator.TurboDelay <= 2550)
                    {
                        if (mapping.Condition.Mask.Activator.Params == null)
                            mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();

                        var pauseConvertedValue = activator.TurboDelay / 10;
                        mapping.Condition.Mask.Activator.Params.pause = pauseConvertedValue;
                    }

                    // Blocking inheritance only works inside a shift layer. Without a shift, the
                    // method returns here and no mapping is added, even though the mask may
                    // already exist.
                    if (activator.MappedKey == KeyScanCodeV2.NoInheritance)
                    {
                        if (shift == null)
                            return;

                        if (shift.UnheritableMasks == null)
                            shift.UnheritableMasks = new System.Collections.Generic.List<long>();

                        // The mask id is recorded on the shift itself, not on the mapping, so this
                        // part of the output lands in the shift list even if the mapping ends up
                        // empty.
                        shift.UnheritableMasks.Add(maskCounter);
                    }
                    else
                    {
                        // Valid scan codes are written as gamepad, keyboard or mouse entries. Any
                        // other MappedKey is tried as a user command, and only when the command
                        // list exists.
                        if (activator.MappedKey is KeyScanCodeV2 mappedKeyScanCode && KeyScanCodeV2.IsValid(mappedKeyScanCode))
                        {
                            var index = (byte)KeyScanCodeV2.GetIndex(mappedKeyScanCode);

                            // The gamepad check and the keyboard-or-mouse check below run
                            // independently, so a key that reports both kinds would add two macro
                            // entries.
                            if (activator.MappedKey.IsGamepad)
                            {
                                var gamepadButton = KeyScanCodeV2.FindGamepadButtonByKeyScanCode(mappedKeyScanCode);
                                // A key that maps to no gamepad button, or to a button with no
                                // description entry, is skipped without output.
                                if (gamepadButton != GamepadButton.BTN_EMPTY && GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(gamepadButton) != null)
                                {
                                    var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
                                    if (rewasdJson.Gamepad == null)
                                        rewasdJson.Gamepad = new reWASDConfigJSON_3_0.Gamepad();

                                    rewasdJson.Gamepad.Id = 1; // peripherals have id=1
                                    rewasdJson.Gamepad.ButtonId = (int)gamepadButton;

                                    if (gamepadButton.IsAnyStickDirection())
                                    {
                                        // Stick directions from a plain key are written at full
                                        // deflection, 32767, the largest short value, as an
                                        // absolute position.
                                        rewasdJson.Gamepad.Value = 32767;
                                        rewasdJson.Gamepad.Absolute = true;
                                    }
                                    if (gamepadButton.IsTouchpadSwipeOrZoom())
                                    {
                                        rewasdJson.Gamepad.Value = 25; // 25 - 25*10 = 250 (submotion duration)
                                    }
                                    var gamepadButtonDescription = XBUtils.GetGamepadButtonDescription(gamepadButton);
                                    if (!string.IsNullOrEmpty(gamepadButtonDescription))
                                        rewasdJson.Gamepad.Description = gamepadButtonDescription;

                                    mapping.Macros.Add(rewasdJson);
                                }
                            }
                            if (activator.MappedKey.IsKeyboard || activator.MappedKey.IsMouse)
                            {
                                var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();

                                // Keyboard and mouse data go into the same RewasdJso, and the
                                // keyboard button id is the scan code's table index, which also
                                // supplies its description.
                                if (activator.MappedKey.IsKeyboard)
                                {
                                    if (rewasdJson.Keyboard == null)
                                        rewasdJson.Keyboard = new reWASDConfigJSON_3_0.MacroKeyboard();

                                    rewasdJson.Keyboard.ButtonId = index;
                                    rewasdJson.Keyboard.Description = KeyScanCodeV2.SCAN_CODE_TABLE[index].Description;
                                }
                                if (activator.MappedKey.IsMouse)
                                {
                                    if (rewasdJson.Mouse == null)
                                        rewasdJson.Mouse = new reWASDConfigJSON_3_0.MacroMouse();

                                    if (activator.MappedKey.IsMouseDigital)
                                        rewasdJson.Mouse.ButtonId = (uint)(index - 248 + 1); // from 1 to 5

                                    // The direction is parsed from the key's description, and it
                                    // is set only when GetMouseDirection succeeds. The wheel below
                                    // works the same way.
                                    if (activator.MappedKey.IsMouseDirection && GetMouseDirection(activator.MappedKey.Description, out var direction))
                                        rewasdJson.Mouse.Direction = direction;

                                    if (activator.MappedKey.IsMouseWheel && GetMouseWheelDirection(activator.MappedKey.Description, out var wheelDirection))
                                        rewasdJson.Mouse.Wheel = wheelDirection;
                                }

                                mapping.Macros.Add(rewasdJson);
                            }
                        }
                        else
                        {
                            if (activator.MappedKey is BaseRewasdUserCommand rewasdUserCommand && commands != null)
                            {
                                // A command id of 0 means the command could not be resolved, and
                                // then no user command entry is written.
                                var commandId = GetUserCommandId(json: ref json, rewasdUserCommand, force: true);
                                if (commandId != 0)
                                {
                                    var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
                                    if (rewasdJson.UserCommand == null)
                                        rewasdJson.UserCommand = new reWASDConfigJSON_3_0.UserCommand();

                                    rewasdJson.UserCommand.Id = commandId;
                                    mapping.Macros.Add(rewasdJson);
                                }
                            }
                        }
                    }
                }

                // Only the first stick compensation item in a sequence is written. This flag makes
                // every later one be ignored.
                var isGamepadStickCompensationAdded = false;

                // macro commands
                for (var i = 0; i < activator.MacroSequence.Count; i++)
                {
                    // touch swipe
                    if (activator.MacroSequence[i].IsTouchSwipe)
                    {
                        // The cast depends on the IsTouchSwipe flag matching the item's real type.
                        // Swipes with zero duration, or whose button is not a touchpad swipe, are
                        // dropped.
                        var macro = (MacroTouchSwipe)activator.MacroSequence[i];
                        if (macro.GamepadButton.IsTouchpadSwipe() && macro.Duration > 0)
                        {
                            var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
                            if (rewasdJson.Gamepad == null)
                                rewasdJson.Gamepad = new reWASDConfigJSON_3_0.Gamepad();

                            var gamepadButton = macro.GamepadButton;

                            // Gamepad ids in macro steps are the step's zero-based GamepadIndex
                            // plus one, e.g. index 0 is written as id 1. Key-based gamepad entries
                            // use a fixed id of 1 instead.
                            rewasdJson.Gamepad.Id = macro.GamepadIndex + 1;
                            rewasdJson.Gamepad.ButtonId = (int)gamepadButton;
                            // Durations are stored in tenths with truncation, e.g. 505 becomes 50.
                            // This step sets no upper cap.
                            var duration = macro.Duration / 10;
                            rewasdJson.Gamepad.Value = duration;

                            var gamepadButtonDescription = XBUtils.GetGamepadButtonDescription(gamepadButton);
                            if (gamepadButtonDescription != "")
                                rewasdJson.Gamepad.Description = gamepadButtonDescription;

                            mapping.Macros.Add(rewasdJson);
                        }
                    }

                    // touch zoom
                    if (activator.MacroSequence[i].IsTouchZoom)
                    {
                        var macro = (MacroTouchZoom)activator.MacroSequence[i];
                        if (macro.GamepadButton.IsTouchpadZoom() && macro.Duration > 0)
                        {
                            var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
                            if (rewasdJson.Gamepad == null)
                                rewasdJson.Gamepad = new reWASDConfigJSON_3_0.Gamepad();

                            var gamepadButton = macro.GamepadButton;

                            rewasdJson.Gamepad.Id = macro.GamepadIndex + 1;
                            rewasdJson.Gamepad.ButtonId = (int)gamepadButton;
                            var duration = macro.Duration / 10;
                            rewasdJson.Gamepad.Value = duration;

                            var gamepadButtonDescription = XBUtils.GetGamepadButtonDescription(gamepadButton);
                            if (gamepadButtonDescription != "")
                                rewasdJson.Gamepad.Description = gamepadButtonDescription;

                            mapping.Macros.Add(rewasdJson);
                        }
                    }

                    // gamepad stick
                    if (activator.MacroSequence[i].IsGamepadStick)
                    {
                        var macro = (MacroGamepadStick)activator.MacroSequence[i];
                        if (macro.GamepadButtonDescription.Button.IsAnyStickDirection())
                        {
                            var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
                            if (rewasdJson.Gamepad == null)
                                rewasdJson.Gamepad = new reWASDConfigJSON_3_0.Gamepad();

                            var deflectionPercentage = macro.DeflectionPercentage;
                            var gamepadButton = macro.GamepadButtonDescription.Button;
                            // A negative deflection is written as its magnitude on the axis that
                            // RevertStickAxis returns. For example, -40 becomes 40 on the reverted
                            // button, with a value of 32767 * 40 / 100 = 13106.
                            if (deflectionPercentage < 0)
                            {
                                deflectionPercentage = (short)Math.Abs(deflectionPercentage);
                                gamepadButton = gamepadButton.RevertStickAxis();
                            }

                            rewasdJson.Gamepad.Id = macro.GamepadIndex + 1;
                            rewasdJson.Gamepad.ButtonId = (int)gamepadButton;
                            rewasdJson.Gamepad.Value = 32767 * deflectionPercentage / 100;
                            rewasdJson.Gamepad.Absolute = true;
                            // Relative sticks override the absolute flag set just above, so only
                            // this line decides the final value for relative steps.
                            if (macro.Relative)
                                rewasdJson.Gamepad.Absolute = false;

                            var gamepadButtonDescription = XBUtils.GetGamepadButtonDescription(gamepadButton);
                            if (gamepadButtonDescription != "")
                                rewasdJson.Gamepad.Description = gamepadButtonDescription;

                            mapping.Macros.Add(rewasdJson);
                        }
                    }

                    // gamepad stick compensation
                    if (activator.MacroSequence[i].IsGamepadStickCompensation &&
                        activator.MacroSequence.MacroSequenceType == MacroSequenceType.Onetime &&
                        isGamepadStickCompensationAdded == false)
                    {
                        var macroCompensation = (MacroGamepadStickCompensation)activator.MacroSequence[i];
                        if (macroCompensation.LeftStickX != 0)
                        {
                            mapping.Macros.Add(CreateVirtualStickCompensation(macroCompensation.GamepadIndex, GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT, macroCompensation.LeftStickX));
                        }
                        if (macroCompensation.LeftStickY != 0)
                        {
                            mapping.Macros.Add(CreateVirtualStickCompensation(macroCompensation.GamepadIndex, GamepadButton.BTN_LEFT_THUMBSTICK_UP, macroCompensation.LeftStickY));
                        }
                        if (macroCompensation.RightStickX != 0)
                        {
                            mapping.Macros.Add(CreateVirtualStickCompensation(macroCompensation.GamepadIndex, GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT, macroCompensation.RightStickX));
                        }
                        if (macroCompensation.RightStickY != 0)
                        {
                            mapping.Macros.Add(CreateVirtualStickCompensation(macroCompensation.GamepadIndex, GamepadButton.BTN_RIGHT_THUMBSTICK_UP, macroCompensation.RightStickY));
                        }
                        isGamepadStickCompensationAdded = true;
                    }

                    // gamepad binding
                    if (activator.MacroSequence[i].IsGamepadBinding)
                    {
                        var macro = (MacroGamepadBinding)activator.MacroSequence[i];
                        var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
                        if (rewasdJson.Gamepad == null)
                            rewasdJson.Gamepad = new reWASDConfigJSON_3_0.Gamepad();

                        rewasdJson.Gamepad.Id = macro.GamepadIndex + 1;
                        rewasdJson.Gamepad.ButtonId = (int)macro.GamepadButtonDescription.Button;

                        var gamepadButtonDescription = XBUtils.GetGamepadButtonDescription(macro.GamepadButtonDescription.Button);
                        if (gamepadButtonDescription != "")
                            rewasdJson.Gamepad.Description = gamepadButtonDescription;

                        // In Sequence mode no Action is written, so the entry carries only the
                        // button. Otherwise down, single down and up are copied across, and any
                        // other key type leaves Action unset.
                        if (activator.MacroSequence.MacroSequenceType != MacroSequenceType.Sequence)
                        {
                            if (macro.MacroKeyType == MacroKeyType.Down)
                                rewasdJson.Gamepad.Action = reWASDConfigJSON_3_0.Action.Down;
                            else if (macro.MacroKeyType == MacroKeyType.SingleDown)
                                rewasdJson.Gamepad.Action = reWASDConfigJSON_3_0.Action.SingleDown;
                            else if (macro.MacroKeyType == MacroKeyType.Up)
                                rewasdJson.Gamepad.Action = reWASDConfigJSON_3_0.Action.Up;
                        }

                        mapping.Macros.Add(rewasdJson);
                    }

                    // key binding
                    if (activator.MacroSequence[i].IsKeyBinding)
                    {
                        var macro = (MacroKeyBinding)activator.MacroSequence[i];

                        // Invalid scan codes in a key step are skipped silently, so the rest of
                        // the sequence is still written.
                        if (KeyScanCodeV2.IsValid(macro.KeyScanCode))
                        {
                            var index = (byte)KeyScanCodeV2.GetIndex(macro.KeyScanCode);
                            if (macro.KeyScanCode == KeyScanCodeV2.NoInheritance)
                            {
                                // This return leaves the whole method, so on the base layer a
                                // NoInheritance step throws away every macro gathered so far, and
                                // the mapping is never added.
                                if (shift == null)
                                    return;

                                if (shift.UnheritableMasks == null)
                                    shift.UnheritableMasks = new System.Collections.Generic.List<long>();

                                shift.UnheritableMasks.Add(maskCounter);
                            }
                            else
                            {
                                if (macro.KeyScanCode.IsGamepad)
                                {
                                    var gamepadButton = KeyScanCodeV2.FindGamepadButtonByKeyScanCode(macro.KeyScanCode);
                                    if (gamepadButton != GamepadButton.BTN_EMPTY && GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(gamepadButton) != null)
                                    {
                                        var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
                                        if (rewasdJson.Gamepad == null)
                                            rewasdJson.Gamepad = new reWASDConfigJSON_3_0.Gamepad();

                                        // Gamepad buttons reached through a key step always use id
                                        // 1, unlike gamepad binding steps, which carry their own
                                        // index.
                                        rewasdJson.Gamepad.Id = 1; // peripherals have id=1
                                        rewasdJson.Gamepad.ButtonId = (int)gamepadButton;

                                        if (gamepadButton.IsAnyStickDirection())
                                        {
                                            rewasdJson.Gamepad.Value = 32767;
                                            rewasdJson.Gamepad.Absolute = true;
                                        }
                                        if (gamepadButton.IsTouchpadSwipeOrZoom())
                                        {
                                            rewasdJson.Gamepad.Value = 25; // 25 - 25*10 = 250 (submotion duration)
                                        }
                                        var gamepadButtonDescription = XBUtils.GetGamepadButtonDescription(gamepadButton);
                                        if (!string.IsNullOrEmpty(gamepadButtonDescription))
                                            rewasdJson.Gamepad.Description = gamepadButtonDescription;

                                        if (activator.MacroSequence.MacroSequenceType != MacroSequenceType.Sequence)
                                        {
                                            if (macro.MacroKeyType == MacroKeyType.Down)
                                                rewasdJson.Gamepad.Action = reWASDConfigJSON_3_0.Action.Down;
                                            else if (macro.MacroKeyType == MacroKeyType.SingleDown)
                                                rewasdJson.Gamepad.Action = reWASDConfigJSON_3_0.Action.SingleDown;
                                            else if (macro.MacroKeyType == MacroKeyType.Up)
                                                rewasdJson.Gamepad.Action = reWASDConfigJSON_3_0.Action.Up;
                                        }

                                        mapping.Macros.Add(rewasdJson);
                                    }
                                }
                                if (macro.KeyScanCode.IsKeyboard || macro.KeyScanCode.IsMouse)
                                {
                                    var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();

                                    if (macro.KeyScanCode.IsKeyboard)
                                    {
                                        if (rewasdJson.Keyboard == null)
                                            rewasdJson.Keyboard = new reWASDConfigJSON_3_0.MacroKeyboard();

                                        rewasdJson.Keyboard.ButtonId = index;
                                        rewasdJson.Keyboard.Description = KeyScanCodeV2.SCAN_CODE_TABLE[index].Description;


                                        // Keyboard actions follow the same rule as gamepad steps:
                                        // no Action in Sequence mode, and otherwise one of down,
                                        // single down or up.
                                        if (activator.MacroSequence.MacroSequenceType != MacroSequenceType.Sequence)
                                        {
                                            if (macro.MacroKeyType == MacroKeyType.Down)
                                                rewasdJson.Keyboard.Action = reWASDConfigJSON_3_0.Action.Down;
                                            else if (macro.MacroKeyType == MacroKeyType.SingleDown)
                                                rewasdJson.Keyboard.Action = reWASDConfigJSON_3_0.Action.SingleDown;
                                            else if (macro.MacroKeyType == MacroKeyType.Up)
                                                rewasdJson.Keyboard.Action = reWASDConfigJSON_3_0.Action.Up;
                                        }

                                    }
                                    if (macro.KeyScanCode.IsMouse)
                                    {
                                        if (rewasdJson.Mouse == null)
                                            rewasdJson.Mouse = new reWASDConfigJSON_3_0.MacroMouse();

                                        if (macro.KeyScanCode.IsMouseDigital)
                                        {
                                            // Only digital mouse buttons carry an action.
                                            // Direction and wheel entries below are written
                                            // without one.
                                            rewasdJson.Mouse.ButtonId = (uint)(index - 248 + 1); // from 1 to 5

                                            if (activator.MacroSequence.MacroSequenceType != MacroSequenceType.Sequence)
                                            {
                                                if (macro.MacroKeyType == MacroKeyType.Down)
                                                    rewasdJson.Mouse.Action = reWASDConfigJSON_3_0.Action.Down;
                                                else if (macro.MacroKeyType == MacroKeyType.SingleDown)
                                                    rewasdJson.Mouse.Action = reWASDConfigJSON_3_0.Action.SingleDown;
                                                else if (macro.MacroKeyType == MacroKeyType.Up)
                                                    rewasdJson.Mouse.Action = reWASDConfigJSON_3_0.Action.Up;
                                            }
                                        }

                                        if (macro.KeyScanCode.IsMouseDirection && GetMouseDirection(macro.KeyScanCode.Description, out var direction))
                                            rewasdJson.Mouse.Direction = direction;

                                        if (macro.KeyScanCode.IsMouseWheel && GetMouseWheelDirection(macro.KeyScanCode.Description, out var wheelDirection))
                                            rewasdJson.Mouse.Wheel = wheelDirection;
                                    }

                                    mapping.Macros.Add(rewasdJson);
                                }
                            }
                        }
                    }

                    // pause
                    if (activator.MacroSequence[i].IsPause)
                    {
                        var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
                        if (rewasdJson.Pause == null)
                            rewasdJson.Pause = new reWASDConfigJSON_3_0.Pause();

                        var macro = (MacroPause)activator.MacroSequence[i];
                        // Zero-length pauses are dropped. Longer ones are stored in tenths, e.g.
                        // 250 becomes 25.
                        if (macro.Duration > 0)
                        {
                            var pauseConvertedValue = macro.Duration / 10;

                            rewasdJson.Pause.Value = pauseConvertedValue;


                            // increase duration of the previous pause command
                            if (i > 0 && activator.MacroSequence[i - 1].IsPause && mapping.Macros.Count > 0 && mapping.Macros[mapping.Macros.Count - 1].Pause != null)
                            {
                                var json_Pause = mapping.Macros[mapping.Macros.Count - 1].Pause;
                                if (json_Pause != null)
                                {
                                    // Consecutive pauses merge into the last written pause entry
                                    // instead of adding a new one, e.g. 100 followed by 250 writes
                                    // a single pause of 10 + 25 = 35.
                                    var previous = Convert.ToUInt32(json_Pause.Value);
                                    previous += pauseConvertedValue;
                                    json_Pause.Value = previous;
                                }
                            }
                            else
                                mapping.Macros.Add(rewasdJson);
                        }
                    }

                    // break
                    if (activator.MacroSequence[i].IsBreak)
                    {
                        // For sequence types other than Onetime and Sequence, a break item ends
                        // the loop, so no step after it is written. For those two types, a Break
                        // entry is added instead.
                        if (activator.MacroSequence.MacroSequenceType != MacroSequenceType.Onetime &&
                            activator.MacroSequence.MacroSequenceType != MacroSequenceType.Sequence)
                            break;

                        var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
                        if (rewasdJson.Break == null)
                            rewasdJson.Break = new reWASDConfigJSON_3_0.Break();

                        mapping.Macros.Add(rewasdJson);
                    }

                    // rumble
                    if (i == 0 && !activator.IsRumble && activator.MacroSequence[0].IsRumble || i > 0 && activator.MacroSequence[i].IsRumble)
                    {
                        var rewasdJson = new reWASDConfigJSON_3_0.RewasdJso();
                        if (rewasdJson.Rumble == null)
                            rewasdJson.Rumble = new reWASDConfigJSON_3_0.Rumble();

                        var macro = (MacroRumble)activator.MacroSequence[i];
                        if (macro.Duration > 0)
                        {
                            var duration = macro.Duration / 10;
                            // The duration is kept in tenths and capped at 255, e.g. 3000 gives
                            // 300, which is then cut to 255.
                            if (duration > 255)
                                duration = 255;
                            rewasdJson.Rumble.Duration = duration;
                            // Each trigger and motor amplitude is written only when it lies from 1
                            // to 100, and its containers are created on demand. A rumble with
                            // every amplitude at 0 carries only its duration.
                            if (macro.TriggerLeft > 0 && macro.TriggerLeft <= 100)
                            {
                                if (rewasdJson.Rumble.Amplitude == null)
                                    rewasdJson.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude();
                                if (rewasdJson.Rumble.Amplitude.Trigger == null)
                                    rewasdJson.Rumble.Amplitude.Trigger = new reWASDConfigJSON_3_0.Trigger();

                                rewasdJson.Rumble.Amplitude.Trigger.Left = macro.TriggerLeft;
                            }
                            if (macro.TriggerRight > 0 && macro.TriggerRight <= 100)
                            {
                                if (rewasdJson.Rumble.Amplitude == null)
                                    rewasdJson.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude();
                                if (rewasdJson.Rumble.Amplitude.Trigger == null)
                                    rewasdJson.Rumble.Amplitude.Trigger = new reWASDConfigJSON_3_0.Trigger();

                                rewasdJson.Rumble.Amplitude.Trigger.Right = macro.TriggerRight;
                            }
                            if (macro.MotorLeft > 0 && macro.MotorLeft <= 100)
                            {
                                if (rewasdJson.Rumble.Amplitude == null)
                                    rewasdJson.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude();
                                if (rewasdJson.Rumble.Amplitude.Motor == null)
                                    rewasdJson.Rumble.Amplitude.Motor = new reWASDConfigJSON_3_0.Motor();

                                rewasdJson.Rumble.Amplitude.Motor.Left = macro.MotorLeft;
                            }
                            if (macro.MotorRight > 0 && macro.MotorRight <= 100)
                            {
                                if (rewasdJson.Rumble.Amplitude == null)
                                    rewasdJson.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude();
                                if (rewasdJson.Rumble.Amplitude.Motor == null)
                                    rewasdJson.Rumble.Amplitude.Motor = new reWASDConfigJSON_3_0.Motor();

                                rewasdJson.Rumble.Amplitude.Motor.Right = macro.MotorRight;
                            }

                            mapping.Macros.Add(rewasdJson);
                        }
                    }
                }
            }

            // An empty list is set to null so that it does not count as content in the check
            // below, and no empty macro array is stored.
            if (mapping.Macros != null && mapping.Macros.Count == 0)
                mapping.Macros = null;

            // The mapping is kept only when it has content. When the mapping list could not be
            // obtained, the null-conditional add drops it without an error.
            if (mapping.Macros != null || mapping.Hardware != null || mapping.MouseRegion != null || !string.IsNullOrEmpty(mapping.Description))
                mappings?.Add(mapping);
        }
    }
}
