/*
 * Calls the static byte builders of MacroCompilerVirtualMouse, MacroCompilerVirtualKeyboard and
 * MacroCompiler directly, and checks slices of the programs they return rather than whole arrays.
 * Curve builds a fixed four-point horizontal curve, so the bytes that load it are known in
 * advance. IndexOf finds a byte run anywhere in a program, for checks that only need a part to be
 * present. The tests cover the curve set-up and shift-mode exit of a stick-to-mouse program, the
 * shift-mode exit of a stick-to-keyboard program, the gyro mode reads, and how relative stick
 * moves handle large, negative, zero and non-stick input.
 */
using System;
using System.Linq;
using BelsaZo;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.MacroCompilers;
using Xunit;

namespace XBEliteWPF.Tests
{
    public class MacroCompilerTests
    {
        /// <summary>
        /// Only the four horizontal points are filled: point i gets TravelDistance 1000 × (i + 1)
        /// and NewValue 300 + 8000 × i. So i = 0 gives 1000 and 300, and i = 3 gives 4000 and
        /// 24300, all within ushort range. The vertical points stay as CreateBlankInstance left
        /// them.
        /// </summary>
        private static JALRALIA_GAMEPAD_STICK_DEFLECTION Curve()
        {
            var curve = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
            for (int i = 0; i < 4; i++)
            {
                curve.HorizontalPoint[i].TravelDistance = (ushort)(1000 * (i + 1));
                curve.HorizontalPoint[i].NewValue = (ushort)(300 + 8000 * i);
            }
            return curve;
        }

        /// <summary>
        /// Returns the first offset at which part occurs as a contiguous run in program, or -1 if
        /// it never does. The loop stops once fewer than part.Length bytes remain, and an empty
        /// part matches at 0.
        /// </summary>
        private static int IndexOf(byte[] program, byte[] part)
        {
            for (int i = 0; i + part.Length <= program.Length; i++)
            {
                if (program.Skip(i).Take(part.Length).SequenceEqual(part))
                {
                    return i;
                }
            }
            return -1;
        }

        [Fact]
        public void StickToMouseLoadsTheCurveOnceAndLeavesWhenTheShiftModeChanges()
        {
            // Mouse right (0xF1) on the left stick, in shift 2.
            byte[] program = MacroCompilerVirtualMouse.CompileMouseAnalogBytes(1, false, 0xF1, GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT, Curve(), modeIndex: 2);

            // The curve's four points go into the variables m_scale_deflection reads (50..57).
            byte[] curveSetup = { 113, 50, 0xE8, 0x03, 113, 51, 0x2C, 0x01, 113, 52, 0xD0, 0x07, 113, 53, 0x6C, 0x20,
                                  113, 54, 0xB8, 0x0B, 113, 55, 0xAC, 0x3F, 113, 56, 0xA0, 0x0F, 113, 57, 0xEC, 0x5E };
            Assert.Equal(curveSetup, program.Take(curveSetup.Length).ToArray());

            // It ends in a jump back into the program, past the curve set-up.
            Assert.Equal((byte)REWASD_MACRO_COMMAND.m_goto_rel, program[program.Length - 3]);
            // The last two bytes are the goto's signed 16-bit operand, read by
            // BitConverter.ToInt16 in the platform's byte order and counted from the end of the
            // program, so a negative operand jumps backwards. For example, a 100-byte program
            // ending in -60 jumps to 40.
            int target = program.Length + BitConverter.ToInt16(program, program.Length - 2);
            // The 32-byte set-up makes 33 the lowest allowed target. The goto starts three bytes
            // from the end, so the target must land before it.
            Assert.InRange(target, curveSetup.Length + 1, program.Length - 4);

            // Just before it: in shift mode 2 skip the one-byte return, else return.
            Assert.Equal(new byte[] { (byte)REWASD_MACRO_COMMAND.m_is_profile_bit_set, 1, 2, 1, 0, (byte)REWASD_MACRO_COMMAND.m_ret },
                program.Skip(program.Length - 9).Take(6).ToArray());
            // A mouse code of 0x10 instead of 0xF1 makes the builder return null; this call also
            // leaves modeIndex at its default.
            Assert.Null(MacroCompilerVirtualMouse.CompileMouseAnalogBytes(1, false, 0x10, GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT, Curve()));
        }

        [Fact]
        public void StickToKeyboardInAShiftModeAddsItsFullOperandBeforeTheModeTest()
        {
            // The key's position is taken straight from SCAN_CODE_TABLE with Array.IndexOf and
            // narrowed to a byte.
            byte a = (byte)Array.IndexOf(KeyScanCodeV2.SCAN_CODE_TABLE, KeyScanCodeV2.FindKeyScanCodeByKey(System.Windows.Input.Key.A));
            // The trailing 2 is the shift mode that the expected mode test below checks. The
            // compared ten bytes end three bytes before the program's end, the same place the
            // mouse test finds its mode test.
            byte[] program = MacroCompilerVirtualKeyboard.CompileKeyboardAnalogBytes(1, new KeyboardData(), a, GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT, Curve(), 2);

            // Variable 135 += 10, then: in shift mode 2 skip the one-byte return, else return.
            Assert.Equal(new byte[] { (byte)REWASD_MACRO_COMMAND.m_var_add_ushort, 135, 10, 0, (byte)REWASD_MACRO_COMMAND.m_is_profile_bit_set, 1, 2, 1, 0, (byte)REWASD_MACRO_COMMAND.m_ret },
                program.Skip(program.Length - 13).Take(10).ToArray());
        }

        [Fact]
        public void GyroToMouseReadsTheGyroModeBitOfItsOwnController()
        {
            // The third controller (bit 2) of the bitmask.
            byte[] program = MacroCompilerVirtualMouse.CompileMouseAnalogBytes(0b100, false, 0xF1, GamepadButton.BTN_GYRO_TILT_LEFT, Curve());

            // Local 142 = bit 2 of global 22 (gyro mode YZ), then tested for zero.
            byte[] readBit = { 113, 142, 0, 0, (byte)REWASD_MACRO_COMMAND.m_is_profile_bit_not_set, 22, 2, 4, 0, 113, 142, 1, 0, 127, 142, 0, 0 };
            // IndexOf > 0 only requires the run to appear somewhere after the first byte; its
            // exact position is not fixed.
            Assert.True(IndexOf(program, readBit) > 0);
            // Global 23 (gyro tilt disabled) bit 2 to local 143.
            Assert.True(IndexOf(program, new byte[] { 113, 143, 0, 0, (byte)REWASD_MACRO_COMMAND.m_is_profile_bit_not_set, 23, 2, 4, 0, 113, 143, 1, 0 }) > 0);
        }

        [Fact]
        public void RelativeStickMovesAreClampedAndInvertedOnlyWhenNegative()
        {
            // The left stick's right direction, as the gamepad-button byte the builder takes.
            byte leftStickRight = (byte)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickRight;

            // 40000 is above short.MaxValue (32767), and -5 is below zero, so the two calls
            // exercise clamping and sign handling.
            byte[] positive = MacroCompiler.CompileVirtualGamepadStickRelativeDirection(leftStickRight, 40000);
            byte[] negative = MacroCompiler.CompileVirtualGamepadStickRelativeDirection(leftStickRight, -5);

            // After the first two bytes, the positive program holds the clamped value rather than
            // 40000. The negative one holds the magnitude 5 followed by m_var_invert, so the
            // inversion is added only for a negative move.
            Assert.Equal(new byte[] { 0xFF, 0x7F, 0, 0, 0xB8, 0xB8 }, positive.Skip(2).Take(6).ToArray());
            Assert.Equal(new byte[] { 5, 0, 0, 0, (byte)REWASD_MACRO_COMMAND.m_var_invert }, negative.Skip(2).Take(5).ToArray());
            // A zero move and a button that is not a stick direction both give null.
            Assert.Null(MacroCompiler.CompileVirtualGamepadStickRelativeDirection(leftStickRight, 0));
            Assert.Null(MacroCompiler.CompileVirtualGamepadStickRelativeDirection((byte)JALRALIA_GAMEPAD_BUTTON.JalraLiaXboxButtonA, 100));
        }
    }
}
