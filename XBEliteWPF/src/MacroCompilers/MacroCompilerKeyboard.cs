/*
 * Builds byte-code macros that turn a keyboard key into analog stick or trigger output for the
 * controllers in a bitmask. CompileKeyboardAnalogBytes is the entry point. It rejects a disabled
 * repeat rate or a non-keyboard key byte, patches the first horizontal deflection point, then
 * picks the plain or the shift-mode template. Each template joins three blocks: a prefix, a fixed
 * body patched per axis direction, and a three-byte m_jmp footer. The prefix is the deflection
 * block from MacroCompiler.InitDeflection plus eight bytes. The footer's signed 16-bit offset
 * loops back to the start of the body. Rejected input yields null rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.MacroCompilers
{
    /// <summary>
    /// Stateless helper: every member is static and no fields are shared between calls.
    /// </summary>
    public static class MacroCompilerKeyboard
    {
        /// <summary>
        /// Returns the unshifted macro, or null. keyScanCode must lie in 1 through
        /// SCAN_CODE_TABLE.Length - 1, so both 0 and values past the end of the table are rejected.
        /// </summary>
        private static byte[] KeyboardMacroAnalogTemplate(ushort controllerIndexBitmask,
            byte keyScanCode, KeyboardData keyboardData, JALRALIA_GAMEPAD_STICK_DEFLECTION keyboardStickDeflection,
            GamepadButton gamepadButton)
        {
            if (keyboardData.VirtualKeyboardRepeatRate == KeyboardRepeatType.Disabled
                || keyScanCode == 0 || keyScanCode > KeyScanCodeV2.SCAN_CODE_TABLE.Length - 1)
            {
                return null;
            }

            REWASD_MACRO_COMMAND stickAction;
            // Both directions of an axis share one read command, and the direction is set later by
            // patching the body. Any button that is not a stick direction or a trigger yields
            // null.
            switch (gamepadButton)
            {
                case GamepadButton.BTN_LEFT_THUMBSTICK_LEFT:
                case GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT:
                    stickAction = REWASD_MACRO_COMMAND.m_get_left_stick_x;
                    break;
                case GamepadButton.BTN_LEFT_THUMBSTICK_UP:
                case GamepadButton.BTN_LEFT_THUMBSTICK_DOWN:
                    stickAction = REWASD_MACRO_COMMAND.m_get_left_stick_y;
                    break;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT:
                    stickAction = REWASD_MACRO_COMMAND.m_get_right_stick_x;
                    break;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_UP:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN:
                    stickAction = REWASD_MACRO_COMMAND.m_get_right_stick_y;
                    break;
                case GamepadButton.BTN_LEFT_TRIGGER:
                    stickAction = REWASD_MACRO_COMMAND.m_get_left_trigger;
                    break;
                case GamepadButton.BTN_RIGHT_TRIGGER:
                    stickAction = REWASD_MACRO_COMMAND.m_get_right_trigger;
                    break;
                default:
                    return null;
            }

            List<byte[]> compiledMacro = new List<byte[]>();
            byte[] ctrlSettingsTemplate =
            {
                0x71, 0x87, 0, 0, 0x71, 0x8D, 0, 0
            };

            // Order matters here: the deflection block and the eight-byte block together form the
            // prefix, and its length becomes the jump target.
            compiledMacro.Add(MacroCompiler.InitDeflection(ref keyboardStickDeflection));
            compiledMacro.Add(ctrlSettingsTemplate);
            // Measured before the body is added, so this is the position of the body's first byte
            // in the final array.
            int macroTotalSize = compiledMacro.SelectMany(x => x).ToArray().Length;
            // The key byte appears at several positions in the body. Bytes 1 and 2 hold the
            // controller bitmask low byte then high byte, so 0x0102 gives 0x02, 0x01.
            byte[] ctrlSettingsTemplateStick =
            {
                (byte)stickAction, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x85,
                0x8D, 0x85,
                0x13, 0x0, 0x71, 0x87, 0, 0, 0x7F,
                0x8D, 0, 0, 0x6, 0x0, 0x3, keyScanCode, 0x71, 0x8D, 0, 0, 0x0B, 0x67, 0, 0x8A, 0x85,
                0x81, 0x88, 0x85, 0xB4,
                0x81, 0x86, 0x88, 0xA9, 0x86, 0x04, 0x32, 0x7F, 0x86, 0, 0, 0xD4, 0xFF, 0x84, 0x85, 0x86, 0x85,
                0x85, 0x88, 0x7F, 0x85, 0, 0,
                0xC8, 0xFF, 0x71, 0x89, 0x00, 0x80, 0x83, 0x89, 0x86, 0x73, 0x89, 0x01, 0x00, 0x71, 0x8A, 0x00,
                0x80, 0x77, 0x8A, 0x0A, 0x00,
                0x79, 0x8A, 0x1E, 0x00, 0x81, 0x8B, 0x86, 0x77, 0x8B, 0x0A, 0x00, 0x85, 0x8B, 0x8A, 0x73, 0x8B,
                0x0F, 0x00, 0x81, 0x8C, 0x89,
                0x77, 0x8C, 0x0A, 0x00, 0x85, 0x8C, 0x8A, 0x73, 0x8C, 0x01, 0x00, 0x86, 0x8B, 0x87, 0x14, 0x00,
                0x7F, 0x8D, 0, 0, 0x02, 0x00,
                0x03, keyScanCode, 0x06, 0x8C, 0x02, keyScanCode, 0x71, 0x8D, 0x01, 0x0, 0x71, 0x87, 0, 0, 0x04, 0x0A,
                0x00, 0x73, 0x87, 0x0A, 0x0
            };

            // Right, up and both triggers change byte 4 from 0x8D to 0x8C and raise byte 6 from
            // 0x13 to 0x15. Left and down keep the body exactly as written.
            if (gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT ||
                gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_UP ||
                gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT ||
                gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_UP ||
                gamepadButton == GamepadButton.BTN_LEFT_TRIGGER ||
                gamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
            {
                ctrlSettingsTemplateStick[4] = 0x8C;
                ctrlSettingsTemplateStick[6] += 2; // need to adjust the jump
            }

            compiledMacro.Add(ctrlSettingsTemplateStick);
            // Size of the prefix plus the body, as reported by XBUtils; the footer goes right
            // after it.
            var compiledMacroSize =
                XBUtils.GetListRangeElementsTotalSize(ref compiledMacro, 0, compiledMacro.Count);

            // The offset runs from the end of the three-byte footer back to the body's start, so
            // it is negative. With prefix P and body B, it is P - (P + B + 3) = -(B + 3).
            var jmpOffsetToCompiledMacroBeginning =
                macroTotalSize - (compiledMacroSize + 3);
            // Stored as 16-bit two's complement, low byte first. For example, -153 is 0xFF67, so
            // resultL is 0x67 and resultM is 0xFF.
            var resultL = (byte)(jmpOffsetToCompiledMacroBeginning & byte.MaxValue);
            var resultM = (byte)((jmpOffsetToCompiledMacroBeginning >> 8) & byte.MaxValue);

            byte[] ctrlSettingsTemplateFooter =
            {
                (byte)REWASD_MACRO_COMMAND.m_jmp,
                resultL,
                resultM
            };

            compiledMacro.Add(ctrlSettingsTemplateFooter);

            // Flattens the blocks in the order they were added: prefix, body, footer.
            return compiledMacro.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Same layout as KeyboardMacroAnalogTemplate, with a shift-mode check at the end of the
        /// body. shiftNumber must be 1 to 4, otherwise null is returned.
        /// </summary>
        private static byte[] KeyboardMacroAnalogShiftTemplate(ushort controllerIndexBitmask, byte shiftNumber,
            byte keyScanCode, KeyboardData keyboardData, JALRALIA_GAMEPAD_STICK_DEFLECTION keyboardStickDeflection,
            GamepadButton gamepadButton)
        {
            if (keyboardData.VirtualKeyboardRepeatRate == KeyboardRepeatType.Disabled ||
                keyScanCode == 0 || keyScanCode > KeyScanCodeV2.SCAN_CODE_TABLE.Length - 1)
                return null;

            if (shiftNumber < 1 || shiftNumber > 4)
                return null;

            // Starts as shift mode 1, so an in-range shiftNumber that matches none of the cases
            // keeps this tag.
            var shiftModeTag = REWASD_MACRO_COMMAND.m_if_shift_mode_1;
            switch (shiftNumber)
            {
                case (int)HID_BUTTON_SHIFT_TYPE.HidButtonShiftType1:
                    shiftModeTag = REWASD_MACRO_COMMAND.m_if_shift_mode_1;
                    break;
                case (int)HID_BUTTON_SHIFT_TYPE.HidButtonShiftType2:
                    shiftModeTag = REWASD_MACRO_COMMAND.m_if_shift_mode_2;
                    break;
                case (int)HID_BUTTON_SHIFT_TYPE.HidButtonShiftType3:
                    shiftModeTag = REWASD_MACRO_COMMAND.m_if_shift_mode_3;
                    break;
                case (int)HID_BUTTON_SHIFT_TYPE.HidButtonShiftType4:
                    shiftModeTag = REWASD_MACRO_COMMAND.m_if_shift_mode_4;
                    break;
            }

            REWASD_MACRO_COMMAND stickAction;
            switch (gamepadButton)
            {
                case GamepadButton.BTN_LEFT_THUMBSTICK_LEFT:
                case GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT:
                    stickAction = REWASD_MACRO_COMMAND.m_get_left_stick_x;
                    break;
                case GamepadButton.BTN_LEFT_THUMBSTICK_UP:
                case GamepadButton.BTN_LEFT_THUMBSTICK_DOWN:
                    stickAction = REWASD_MACRO_COMMAND.m_get_left_stick_y;
                    break;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT:
                    stickAction = REWASD_MACRO_COMMAND.m_get_right_stick_x;
                    break;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_UP:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN:
                    stickAction = REWASD_MACRO_COMMAND.m_get_right_stick_y;
                    break;
                case GamepadButton.BTN_LEFT_TRIGGER:
                    stickAction = REWASD_MACRO_COMMAND.m_get_left_trigger;
                    break;
                case GamepadButton.BTN_RIGHT_TRIGGER:
                    stickAction = REWASD_MACRO_COMMAND.m_get_right_trigger;
                    break;
                default:
                    return null;
            }

            List<byte[]> compiledMacro = new List<byte[]>();
            byte[] ctrlSettingsTemplate =
            {
                0x71, 0x87, 0, 0, 0x71, 0x8D, 0, 0
            };

            compiledMacro.Add(MacroCompiler.InitDeflection(ref keyboardStickDeflection));
            compiledMacro.Add(ctrlSettingsTemplate);
            int macroTotalSize = compiledMacro.SelectMany(x => x).ToArray().Length;
            // Identical to the unshifted body except the tail, where the shift-mode tag and its
            // operands follow the final 0x0 byte.
            byte[] ctrlSettingsTemplateStick =
            {
                (byte)stickAction, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x85,
                0x8D, 0x85,
                0x13, 0x0, 0x71, 0x87, 0, 0, 0x7F,
                0x8D, 0, 0, 0x6, 0x0, 0x3, keyScanCode, 0x71, 0x8D, 0, 0, 0x0B, 0x67, 0, 0x8A, 0x85,
                0x81, 0x88, 0x85, 0xB4,
                0x81, 0x86, 0x88, 0xA9, 0x86, 0x04, 0x32, 0x7F, 0x86, 0, 0, 0xD4, 0xFF, 0x84, 0x85, 0x86, 0x85,
                0x85, 0x88, 0x7F, 0x85, 0, 0,
                0xC8, 0xFF, 0x71, 0x89, 0x00, 0x80, 0x83, 0x89, 0x86, 0x73, 0x89, 0x01, 0x00, 0x71, 0x8A, 0x00,
                0x80, 0x77, 0x8A, 0x0A, 0x00,
                0x79, 0x8A, 0x1E, 0x00, 0x81, 0x8B, 0x86, 0x77, 0x8B, 0x0A, 0x00, 0x85, 0x8B, 0x8A, 0x73, 0x8B,
                0x0F, 0x00, 0x81, 0x8C, 0x89,
                0x77, 0x8C, 0x0A, 0x00, 0x85, 0x8C, 0x8A, 0x73, 0x8C, 0x01, 0x00, 0x86, 0x8B, 0x87, 0x14, 0x00,
                0x7F, 0x8D, 0, 0, 0x02, 0x00,
                0x03, keyScanCode, 0x06, 0x8C, 0x02, keyScanCode, 0x71, 0x8D, 0x01, 0x0, 0x71, 0x87, 0, 0, 0x04, 0x0A,
                0x00, 0x73, 0x87, 0x0A, 0x0, (byte)shiftModeTag, 0x01, 0x00, 0x00
            };

            if (gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT ||
                gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_UP ||
                gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT ||
                gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_UP ||
                gamepadButton == GamepadButton.BTN_LEFT_TRIGGER ||
                gamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
            {
                // Same direction patch as in the unshifted template. Indices 4 and 6 come before
                // the shift tail, so the extra bytes don't move them.
                ctrlSettingsTemplateStick[4] = 0x8C;
                ctrlSettingsTemplateStick[6] += 2; // need to adjust the jump
            }

            compiledMacro.Add(ctrlSettingsTemplateStick);
            var compiledMacroSize =
                XBUtils.GetListRangeElementsTotalSize(ref compiledMacro, 0, compiledMacro.Count);

            // The shift body is four bytes longer, so the backward jump grows by four: -(B + 7),
            // where B is the unshifted body length.
            var jmpOffsetToCompiledMacroBeginning =
                macroTotalSize - (compiledMacroSize + 3);
            var resultL = (byte)(jmpOffsetToCompiledMacroBeginning & byte.MaxValue);
            var resultM = (byte)((jmpOffsetToCompiledMacroBeginning >> 8) & byte.MaxValue);

            byte[] ctrlSettingsTemplateFooter =
            {
                (byte)REWASD_MACRO_COMMAND.m_jmp,
                resultL,
                resultM
            };

            compiledMacro.Add(ctrlSettingsTemplateFooter);

            return compiledMacro.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Public entry point. mappedKeysByte must pass KeyScanCodeV2.IsMappedKeyByteKeyboard and
        /// is then used as the scan code. shiftNumber 0 selects the unshifted template; any other
        /// value selects the shift template, which itself rejects values above 4.
        /// </summary>
        public static byte[] CompileKeyboardAnalogBytes(ushort controllerIndexBitmask, KeyboardData keyboardData,
            byte mappedKeysByte, GamepadButton gamepadButton,
            JALRALIA_GAMEPAD_STICK_DEFLECTION keyboardStickDeflection, byte shiftNumber = 0)
        {
            if (keyboardData.VirtualKeyboardRepeatRate == KeyboardRepeatType.Disabled ||
                !KeyScanCodeV2.IsMappedKeyByteKeyboard(mappedKeysByte))
                return null;

            // correct in cases when customer set default value (example for default value (EaseIn, EaseOut, AntiDeadZone))
            if (keyboardStickDeflection.HorizontalPoint[0].NewValue == 0)
            {
                // Only when point 0's NewValue is 0, both its TravelDistance and its NewValue are
                // taken from point 1, so HorizontalPoint needs at least two entries.
                keyboardStickDeflection.HorizontalPoint[0].TravelDistance =
                    keyboardStickDeflection.HorizontalPoint[1].TravelDistance;
                keyboardStickDeflection.HorizontalPoint[0].NewValue =
                    keyboardStickDeflection.HorizontalPoint[1].NewValue;
            }

            if (shiftNumber != 0)
            {
                return KeyboardMacroAnalogShiftTemplate(controllerIndexBitmask, shiftNumber, mappedKeysByte,
                    keyboardData,
                    keyboardStickDeflection, gamepadButton);
            }

            return KeyboardMacroAnalogTemplate(controllerIndexBitmask, mappedKeysByte, keyboardData,
                keyboardStickDeflection,
                gamepadButton);
        }
    }
}
