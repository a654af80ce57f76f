/*
 * Turns one keyboard key bound to a stick direction or trigger into a byte array of macro
 * commands, returning null when the input can't be compiled. CompileKeyboardAnalogBytes is the
 * public entry: it checks the key and repeat setting, may fill the first horizontal deflection
 * point from the second, then picks the plain template or, for a nonzero mode index, the shift
 * template. Both templates lay out the same sequence: the InitDeflection output, a fixed 8-byte
 * block, a large fixed command body with the scan code and controller bitmask written into it, and
 * a closing 3-byte jump. The jump's offset is computed from the lengths of the pieces before it.
 */
using System;
using System.Linq;
using BelsaZo;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.MacroCompilers
{
    public static class MacroCompilerVirtualKeyboard
    {
        /// <summary>
        /// Builds the full command array for the plain (mode index 0) case, or returns null when
        /// repeat is disabled, the scan code is 0 or beyond the last index of SCAN_CODE_TABLE, or
        /// the button is neither a stick direction nor a trigger.
        /// </summary>
        private static byte[] KeyboardMacroAnalogTemplate(ushort controllerIndexBitmask, byte keyScanCode,
            KeyboardData keyboardData, JALRALIA_GAMEPAD_STICK_DEFLECTION keyboardStickDeflection,
            GamepadButton gamepadButton)
        {
            if (keyboardData.VirtualKeyboardRepeatRate == KeyboardRepeatType.Disabled ||
                keyScanCode == 0 || keyScanCode > KeyScanCodeV2.SCAN_CODE_TABLE.Length - 1)
                return null;

            REWASD_MACRO_COMMAND getGamepadStickFunc;
            // Both directions of one stick axis share one read command; only the byte patch
            // further down tells them apart.
            switch (gamepadButton)
            {
                case GamepadButton.BTN_LEFT_THUMBSTICK_LEFT:
                case GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT:
                    getGamepadStickFunc =
                        REWASD_MACRO_COMMAND.m_get_left_stick_x;
                    break;
                case GamepadButton.BTN_LEFT_THUMBSTICK_UP:
                case GamepadButton.BTN_LEFT_THUMBSTICK_DOWN:
                    getGamepadStickFunc =
                        REWASD_MACRO_COMMAND.m_get_left_stick_y;
                    break;
            
                case GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT:
                    getGamepadStickFunc =
                        REWASD_MACRO_COMMAND.m_get_right_stick_x;
                    break;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_UP:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN:
                    getGamepadStickFunc =
                        REWASD_MACRO_COMMAND.m_get_right_stick_y;
                    break;

                case GamepadButton.BTN_LEFT_TRIGGER:
                    getGamepadStickFunc =
                        REWASD_MACRO_COMMAND.m_get_left_trigger;
                    break;
                case GamepadButton.BTN_RIGHT_TRIGGER:
                    getGamepadStickFunc =
                        REWASD_MACRO_COMMAND.m_get_right_trigger;
                    break;
                // Any other button, such as a face button or a stick click, has no analog value to
                // read, so nothing is compiled.
                default:
                    return null;
            }

            var list = new System.Collections.Generic.List<byte[]>();

            // Copied unchanged between the deflection setup and the body; its 8 bytes count toward
            // the prefix length used for the jump offset.
            byte[] gotStickBytes = new byte[]
            {
                113,
                0x87,
                0,
                0,
                113,
                0x8D,
                0,
                0
            };

            // InitDeflection's output must come first, since the prefix length below is measured
            // from the start of the list.
            list.Add(MacroCompiler.InitDeflection(ref keyboardStickDeflection));
            list.Add(gotStickBytes);

            const int macroPrefixKeyboardKeyProcessed = 3;
            // Length of everything before the body, InitDeflection output plus 8, which is the
            // point the closing jump is aimed at.
            int  macroPrefixKeyboardKeyProcessedAppended = list.SelectMany(x => x).ToArray().Length;

            // The first byte is the chosen read command, and the next two are the controller
            // bitmask in low-then-high order, so 0x0102 becomes 2, 1. The key scan code is written
            // into five places further down; all other bytes are fixed, and the patch below relies
            // on their exact positions.
            byte[] bytes = new byte[]
            {
                (byte)getGamepadStickFunc,
                (byte)( controllerIndexBitmask % 256 ),
                (byte)( controllerIndexBitmask / 256 ),
                133,
                0x8D,
                133,
                19,
                0,
                113,
                0x87,
                0,
                0,
                127,
                0x8D,
                0,
                0,
                6,
                0,
                3,
                keyScanCode,
                113,
                0x8D,
                0,
                0,
                11,
                103,
                0,

                138,
                133,
                129,
                136,
                133, 184,
                129,
                134,
                136,
                170,
                134,
                4, 50,
                127,
                134,
                0, 0,
                212, 255,
                132,
                133,
                134,
                133,
                133,
                136,
                127,
                133,
                0, 0, 200, 255,

                113,
                137,
                0, 128,
                131,
                137,
                134,
                115,
                137,

                1, 0,

                113,
                138,
                0,
                128,
                119,
                138, 
                10,
                0,
                121,
                138,
                30,
                0,
                129,
                139,
                134,
                119,
                139,
                10,
                0,
                133,
                139,
                138,
                115,
                139,
                15,
                0,
                129,
                140,
                137,
                119,
                140,
                10,
                0,
                133,
                140,
                138,
                115,
                140,
                1, 0,

                134,
                139,

                135,
                20,
                0,
                127,
                0x8D,
                0,
                0,
                2,
                0,
                3,
                keyScanCode,
                6,
                140,
                2,
                keyScanCode,
                113,
                0x8D,
                1,
                0,

                113,
                135,
                0, 0,
                4,
                10,
                0,
                115,
                135,
                10,
                0
            };
            
            // For right, up and both triggers, byte 4 becomes 140 and byte 6 goes from 19 to 21.
            // Left and down keep the values as written.
            if(gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT ||
               gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_UP ||
               gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT ||
               gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_UP ||
               gamepadButton == GamepadButton.BTN_LEFT_TRIGGER ||
               gamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
            {
                bytes[4] = 140;
                bytes[6]+=2;
            }
            
            list.Add(bytes);

            // s0 is taken from XBUtils over every entry in the list, so it must run after the body
            // is added and before the jump is added.
            int s0 = XBUtils.GetListRangeElementsTotalSize(ref list, 0, list.Count);
            // The 3 matches the length of the jump array built below. For example, with a 20-byte
            // prefix and s0 of 200, the offset is 20 − (200 + 3) = −183.
            int newS1Decrement = (macroPrefixKeyboardKeyProcessedAppended - (s0 + macroPrefixKeyboardKeyProcessed));
            // The offset is split into two's-complement bytes, low first, so −183 (0xFF49) becomes
            // 0x49 then 0xFF.
            byte newS1DecrementLowByte = (byte)(newS1Decrement & 0x00FF);
            byte newS1DecrementHighByte = (byte)((newS1Decrement >> 8) & 0x00FF);

            byte[] decrementS1Bytes = new byte[] { (byte)REWASD_MACRO_COMMAND.m_jmp, newS1DecrementLowByte , newS1DecrementHighByte };
            list.Add(decrementS1Bytes);

            // The pieces are joined in the order they were added: deflection setup, fixed block,
            // body, jump.
            return list.SelectMany(x => x).ToArray();
        }

        #region Analogs
        /// <summary>
        /// Same as the plain template, but it also rejects a mode index outside 1 to 4. It writes
        /// that index into a tail added after the shared body.
        /// </summary>
        private static byte[] KeyboardMacroAnalogShiftTemplate(ushort controllerIndexBitmask, byte modeIndex, byte keyScanCode,
            KeyboardData keyboardData, JALRALIA_GAMEPAD_STICK_DEFLECTION keyboardStickDeflection,
            GamepadButton gamepadButton)
        {
            if (keyboardData.VirtualKeyboardRepeatRate == KeyboardRepeatType.Disabled ||
                keyScanCode == 0 || keyScanCode > KeyScanCodeV2.SCAN_CODE_TABLE.Length - 1)
            {
                return null;
            }

            // A mode index of 0 reaches this method only from outside CompileKeyboardAnalogBytes,
            // which routes 0 to the plain template.
            if (modeIndex < 1 || modeIndex > 4)
            {
                return null;
            }

            REWASD_MACRO_COMMAND getGamepadStickFunc;
            switch (gamepadButton)
            {
                case GamepadButton.BTN_LEFT_THUMBSTICK_LEFT:
                case GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT:
                    getGamepadStickFunc =
                        REWASD_MACRO_COMMAND.m_get_left_stick_x;
                    break;
                case GamepadButton.BTN_LEFT_THUMBSTICK_UP:
                case GamepadButton.BTN_LEFT_THUMBSTICK_DOWN:
                    getGamepadStickFunc =
                        REWASD_MACRO_COMMAND.m_get_left_stick_y;
                    break;
            
                case GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT:
                    getGamepadStickFunc =
                        REWASD_MACRO_COMMAND.m_get_right_stick_x;
                    break;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_UP:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN:
                    getGamepadStickFunc =
                        REWASD_MACRO_COMMAND.m_get_right_stick_y;
                    break;

                case GamepadButton.BTN_LEFT_TRIGGER:
                    getGamepadStickFunc =
                        REWASD_MACRO_COMMAND.m_get_left_trigger;
                    break;
                case GamepadButton.BTN_RIGHT_TRIGGER:
                    getGamepadStickFunc =
                        REWASD_MACRO_COMMAND.m_get_right_trigger;
                    break;
                default:
                    return null;
            }

            var list = new System.Collections.Generic.List<byte[]>();

            byte[] gotStickBytes = new byte[]
            {
                113,
                0x87,
                0,
                0,
                113,
                0x8D,
                0,
                0
            };

            list.Add(MacroCompiler.InitDeflection(ref keyboardStickDeflection));
            list.Add(gotStickBytes);

            const int macroPrefixKeyboardKeyProcessed = 3;
            int  macroPrefixKeyboardKeyProcessedAppended = list.SelectMany(x => x).ToArray().Length;

            // Byte for byte the same as the plain body, so indexes 4 and 6 patched below mean the
            // same here. The difference is 6 extra bytes at the end, which carry modeIndex and add
            // 6 to the length the jump has to cover.
            byte[] bytes = new byte[]
            {
                (byte)getGamepadStickFunc,
                (byte)(controllerIndexBitmask % 256),
                (byte)(controllerIndexBitmask / 256),
                133,
                0x8D,
                133,
                19,
                0,
                113,
                0x87,
                0,
                0,
                127,
                0x8D,
                0,
                0,
                6,
                0,
                3,
                keyScanCode,
                113,
                0x8D,
                0,
                0,
                11,
                103,
                0,

                138,
                133,
                129,
                136,
                133, 184,
                129,
                134,
                136,
                170,
                134,
                4, 50,
                127,
                134,
                0, 0,
                212, 255,
                132,
                133,
                134,
                133,
                133,
                136,
                127,
                133,
                0, 0, 200, 255,

                113,
                137,
                0, 128,
                131,
                137,
                134,
                115,
                137,

                1, 0,

                113,
                138,
                0,
                128,
                119,
                138, 
                10,
                0,
                121,
                138,
                30,
                0,
                129,
                139,
                134,
                119,
                139,
                10,
                0,
                133,
                139,
                138,
                115,
                139,
                15,
                0,
                129,
                140,
                137,
                119,
                140,
                10,
                0,
                133,
                140,
                138,
                115,
                140,
                1, 0,

                134,
                139,

                135,
                20,
                0,
                127,
                0x8D,
                0,
                0,
                2,
                0,
                3,
                keyScanCode,
                6,
                140,
                2,
                keyScanCode,
                113,
                0x8D,
                1,
                0,

                113,
                135,
                0, 0,
                4,
                10,
                0,
                115,
                135,
                10,


                0,
                179,
                1,
                modeIndex,
                1,
                0,
                0
            };
            // Same direction rule and same byte positions as in the plain template.
            if(gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT ||
               gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_UP ||
               gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT ||
               gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_UP ||
               gamepadButton == GamepadButton.BTN_LEFT_TRIGGER ||
               gamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
            {
                bytes[4] = 140;
                bytes[6]+=2;
            }
            
            list.Add(bytes);

            // Because the tail makes s0 6 bytes larger than in the plain case, the jump offset
            // here is 6 more negative.
            int s0 = XBUtils.GetListRangeElementsTotalSize(ref list, 0, list.Count);
            int newS1Decrement = (macroPrefixKeyboardKeyProcessedAppended - (s0 + macroPrefixKeyboardKeyProcessed));
            byte newS1DecrementLowByte = (byte)(newS1Decrement & 0x00FF);
            byte newS1DecrementHighByte = (byte)((newS1Decrement >> 8) & 0x00FF);

            byte[] decrementS1Bytes = new byte[] { (byte)REWASD_MACRO_COMMAND.m_jmp, newS1DecrementLowByte , newS1DecrementHighByte };
            list.Add(decrementS1Bytes);

            return list.SelectMany(x => x).ToArray();
        }
        #endregion Analogs
        
        /// <summary>
        /// Returns null if the key byte isn't a keyboard key or repeat is disabled; otherwise
        /// returns whatever the chosen template returns, which may also be null. The default
        /// modeIndex of 0 selects the plain template.
        /// </summary>
        public static byte[] CompileKeyboardAnalogBytes(ushort controllerIndexBitmask, KeyboardData keyboardData,
            byte mappedKeysByte, GamepadButton gamepadButton, JALRALIA_GAMEPAD_STICK_DEFLECTION keyboardStickDeflection, byte modeIndex = 0)
        {
            // Here the key is checked with IsMappedKeyByteKeyboard; the templates then also check
            // it against the scan-code table bounds.
            if (keyboardData.VirtualKeyboardRepeatRate == KeyboardRepeatType.Disabled ||
                !KeyScanCodeV2.IsMappedKeyByteKeyboard(mappedKeysByte))
                return null;

            // A zero NewValue in the first horizontal point is replaced by both values from the
            // second point before the deflection reaches InitDeflection.
            if (keyboardStickDeflection.HorizontalPoint[0].NewValue == 0)
            {
                keyboardStickDeflection.HorizontalPoint[0].TravelDistance =
                    keyboardStickDeflection.HorizontalPoint[1].TravelDistance;
                keyboardStickDeflection.HorizontalPoint[0].NewValue =
                    keyboardStickDeflection.HorizontalPoint[1].NewValue;
            }
            // Any nonzero value goes to the shift template, and values 5 to 255 come back as null
            // from there.
            if (modeIndex != 0)
            {
                return KeyboardMacroAnalogShiftTemplate(controllerIndexBitmask, modeIndex, mappedKeysByte, keyboardData, keyboardStickDeflection, gamepadButton);
            }
            else
            {
                return KeyboardMacroAnalogTemplate(controllerIndexBitmask, mappedKeysByte, keyboardData,
                    keyboardStickDeflection, gamepadButton);
            }
        }
    }
}
