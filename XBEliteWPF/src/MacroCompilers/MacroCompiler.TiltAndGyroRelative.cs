/*
 * Compiles gyro-tilt bindings that drive virtual stick or trigger axes into flat bytecode for the
 * macro interpreter. There are press and release builders for a two-axis stick and for a single
 * axis. Each press builder appends byte blocks to a List<byte[]> and records in bytesPointSet the
 * byte count after its setup prologue. It ends with a 0xB skip whose negative offset brings
 * execution back to that point. Forward skips are little-endian 16-bit lengths of the blocks they
 * jump over, so resizing any block changes offsets computed from it. Release builders emit a short
 * framed block that clears locks, resets the direction and rewrites the same user-variable block
 * the press side ends with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Utils.XBUtil;
using BelsaZo;
using XBEliteWPF.Enums;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Builds the press bytecode for a two-axis tilt binding: a prologue, one gyro script per
        /// axis behind a shared condition, optional lock and mode blocks, a release section, and a
        /// final backward skip. dstStickX must be a left or right x abs command and dstStickY a
        /// left or right y abs command, otherwise null is returned. The invert flags pick the
        /// rest-value pair in each script's first block. modeIndex outside 1..4 omits the mode
        /// group.
        /// </summary>
        private static byte[] TiltVirtualStickRelativePress(ushort controllerIndexBitmask, byte dstStickX, byte dstStickY, byte varGlobalX, byte varLocalX, byte varGlobalY, byte varLocalY, JALRALIA_GAMEPAD_STICK_DEFLECTION dstStickCurve, bool invertX, bool invertY, byte modeIndex = 0)
        {
            // Blocks are appended in emission order and every offset below is a sum of their
            // lengths, so the order of Add calls is the final byte layout.
            List<byte[]> result = new List<byte[]>();

            // The controller bitmask is always written low byte first: 0x0102 gives 0x02, 0x01.
            // This 4-byte block is embedded in both the X and Y scripts, so its size counts toward
            // both script lengths.
            byte[] setGyroSkipBitGlobal = new byte[]
            {
                0x25, // set global u8 directly
                (byte) (controllerIndexBitmask % 0x100),
                (byte) (controllerIndexBitmask / 0x100),
                76
            };

            // Emitted once, after the 23/143 bit copy and before the skip-detection block; 4
            // bytes.
            byte[] setGyroSkipBitLocal = new byte[]
            {
                0x23, // set local u8 directly
                (byte) (controllerIndexBitmask % 0x100),
                (byte) (controllerIndexBitmask / 0x100),
                0x91, // current controller state flags
            };

            byte[] setGyroSkipDetectionLocal = new byte[]
            {
                0x24, // set local u8 from global binary value
                (byte) (controllerIndexBitmask % 0x100),
                (byte) (controllerIndexBitmask / 0x100),
                0x92, // current controller state flags
                0x8B, // local flags
                0x92, // current controller state flags
            };

            // The pair becomes the last two bytes of the X or Y script's first block. Inverted
            // axes keep 0x8B, 0x8; otherwise both bytes become 0xB8.
            byte invert1ByteX = 0x8B;
            byte invert2ByteX = 0x8;
            byte invert1ByteY = 0x8B;
            byte invert2ByteY = 0x8;

            if (invertX == false)
            {
                invert1ByteX = 0xB8;
                invert2ByteX = 0xB8;
            }

            if (invertY == false)
            {
                invert1ByteY = 0xB8;
                invert2ByteY = 0xB8;
            }

            // Absolute-axis slots for each target stick axis; they feed only setUserVar.
            byte varGlobalStickX = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND) dstStickX);
            byte varLocalStickX = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND) dstStickX);

            byte varGlobalStickY = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND) dstStickY);
            byte varLocalStickY = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND) dstStickY);            

            // Set only when all four lock lookups are nonzero; if any one is zero, no lock set or
            // clear blocks are emitted for either axis.
            bool anyDirectionLocked = false;
            byte varGlobalLockedX = GetVarGlobalLockedVirtualRelativeAxis(varGlobalX);
            byte varGlobalLockedY = GetVarGlobalLockedVirtualRelativeAxis(varGlobalY);

            byte varLocalLockedX = GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedX);
            byte varLocalLockedY = GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedY);

            if (varGlobalLockedX != 0 && varLocalLockedX != 0 && varGlobalLockedY != 0 && varLocalLockedY != 0)
            {
                anyDirectionLocked = true;
            }

            // Prologue reset of locals 74, 73, 80 and 79, four 4-byte blocks (16 bytes). 74/73 are
            // compared in actualDirectionsX and 80/79 in actualDirectionsY.
            byte[] releaseDirectionsCommand = new byte[]
            {
                0x71, // cmp_u8_u8
                74, 0x00, 0x00, // local x direction - local u8
                0x71, // cmp_u8_u8
                73, 0x00, 0x00, // local y direction - local u8
                0x71, // cmp_u8_u8
                80, 0x00, 0x00, // stick x - local u8
                0x71, // cmp_u8_u8
                79, 0x00, 0x00, // stick y - local u8
            };

            // Prologue: curve init, direction reset, then global bit 23 copied into local 144 for
            // the bit index GetFirstNonZeroBitFromBitmask returns. It runs once, before the loop
            // point.
            result.Add(InitDeflection(ref dstStickCurve));
            result.Add(releaseDirectionsCommand);
            result.Add(SetVarGlobalBitToLocal(23, 144, GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)));

            // Byte offset just past the prologue; the final skip jumps back here. Example: a
            // 30-byte prologue makes bytesPointSet 30.
            int bytesPointSet = result.SelectMany(x => x).ToArray().Length;

            // Lock set sits after the loop point, so it is re-emitted each pass; the matching
            // clear follows the scripts.
            if (anyDirectionLocked)
            {
                result.Add(SetVarGlobalTrue(varGlobalLockedX, varLocalLockedX));
                result.Add(SetVarGlobalTrue(varGlobalLockedY, varLocalLockedY));
            }

            // Local 143 (0x8F) is the value tested at the head of the script skip and in
            // releaseVariables.
            result.Add(SetVarGlobalBitToLocal(23, 143, GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)));

            result.Add(setGyroSkipBitLocal);
            result.Add(setGyroSkipDetectionLocal);

            // Positive-direction virtual button codes for the target sticks, passed to the
            // direction-assignment compiler.
            byte virtualGamepadButtonXPositive = 0;
            byte virtualGamepadButtonYPositive = 0;

            // Any other command returns null and discards the partly built result list.
            switch ((REWASD_MACRO_COMMAND) dstStickX)
            {
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs:
                    virtualGamepadButtonXPositive = XBUtils.GetVirtualGamepadButton(GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT, VirtualGamepadType.Xbox360);
                    break;
                case REWASD_MACRO_COMMAND.m_virtual_right_stick_x_abs:
                    virtualGamepadButtonXPositive = XBUtils.GetVirtualGamepadButton(GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT, VirtualGamepadType.Xbox360);
                    break;
                default:
                    return null;
            }

            // Direction assignment for X; the flags are false, false here, while the single-axis
            // builder passes true for the third.
            byte[] assignDirectionX = GyroTiltCompileVirtualGamepadStickRelativeDirection(virtualGamepadButtonXPositive, 0x47, false, false);

            // 14 bytes. Its length enters both jump counts in callGyroScriptSetX, so the constants
            // there need no change when it grows.
            byte[] actualDirectionsX = new byte[]
            {
                0x81, 74, 0x47, // equal cmp_u16_u16
                0x83, 0x47, 73, // less cmp_u16_u16
                0x81, 73, 74, // equal cmp_u16_u16
                0x81, 75, 0x47, // equal cmp_u16_u16
                0x8A, 75, // and cmp_bool
            };

            // Block sizes in order are 5, 9, 4, 13, 3, 9, 6, then actualDirectionsX and
            // assignDirectionX. Each jump count is the number of bytes after its own block: 18 = 3
            // + 9 + 6 for the constant-point block, and 6 is the rest-position block for the call
            // block. Resizing any fixed block requires changing these constants.
            List<byte[]> callGyroScriptSetX = new List<byte[]>()
            {
                // Set local virtual stick to rest position
                new byte[] { 0x81, 0x8, 0x91, invert1ByteX, invert2ByteX },

                // Set global cmp_u8_u8 from local u8 - is gyro relative stick when non-zero u8
                new byte[] { 0x81, 0x47, 0x8, 0x8C, 0x8, 2, 0, 0x8A, 0x47 },

                // Push gyro skip flags bit
                setGyroSkipBitGlobal,

                // Constant point 10 - push gyro Active boolean
                new byte[] { 0x81, 0x48, 0x4C, 0xAA, 0x48, 4, 0x32, 0x7F, 0x48, 0x00, 0x00, (byte) ((18 + actualDirectionsX.Length + assignDirectionX.Length) % 0x100), (byte) ((18 + actualDirectionsX.Length + assignDirectionX.Length) / 0x100) },

                // Push gyro Active boolean - cmp_bool
                new byte[] { 0x84, 0x47, 0x48 },

                // call on cmp_bool
                new byte[] { 0x85, 0x47, 0x4C, 0x7F, 0x47, 0x00, 0x00, (byte) ((6 + actualDirectionsX.Length + assignDirectionX.Length) % 0x100), (byte) ((6 + actualDirectionsX.Length + assignDirectionX.Length) / 0x100) },

                // Set virtual stick to rest position
                new byte[] { 0x8C, 8, 2, 0, 0x8B, 0x47 },

                // Compile actual direction check
                actualDirectionsX,

                // Compile direction assignment in the new address space
                assignDirectionX
            };

            // Flattened X script length, used in the skip count that guards both scripts.
            int bytesToCallGyroScriptX = callGyroScriptSetX.SelectMany(x => x).ToArray().Length;

            // Y validation happens after the X script is built; a non-y command still returns
            // null.
            switch ((REWASD_MACRO_COMMAND) dstStickY)
            {
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs:
                    virtualGamepadButtonYPositive = XBUtils.GetVirtualGamepadButton(GamepadButton.BTN_LEFT_THUMBSTICK_UP, VirtualGamepadType.Xbox360);
                    break;
                case REWASD_MACRO_COMMAND.m_virtual_right_stick_y_abs:
                    virtualGamepadButtonYPositive = XBUtils.GetVirtualGamepadButton(GamepadButton.BTN_RIGHT_THUMBSTICK_UP, VirtualGamepadType.Xbox360);
                    break;
                default:
                    return null;
            }

            byte[] assignDirectionY = GyroTiltCompileVirtualGamepadStickRelativeDirection(virtualGamepadButtonYPositive, 0x47, false, false);

            // Same 14-byte shape as the X check, using locals 80/79 instead of 74/73.
            byte[] actualDirectionsY = new byte[]
            {
                0x81, 80, 0x47, // equal cmp_u16_u16
                0x83, 0x47, 79, // less cmp_u16_u16
                0x81, 79, 80, // equal cmp_u16_u16
                0x81, 75, 0x47, // equal cmp_u16_u16
                0x8A, 75, // and cmp_bool
            };

            // Identical to the X list except 0x92 in the first block and the Y inversion pair. The
            // jump constants 18 and 6 follow the same arithmetic.
            List<byte[]> callGyroScriptSetY = new List<byte[]>()
            {
                // Set local virtual stick to rest position
                new byte[] { 0x81, 0x8, 0x92, invert1ByteY, invert2ByteY },

                // Set global cmp_u8_u8 from local u8 - is gyro relative stick when non-zero u8
                new byte[] { 0x81, 0x47, 0x8, 0x8C, 0x8, 2, 0, 0x8A, 0x47 },

                // Push gyro skip flags bit
                setGyroSkipBitGlobal,

                // Constant point 10 - push gyro Active boolean
                new byte[] { 0x81, 0x48, 0x4C, 0xAA, 0x48, 4, 0x32, 0x7F, 0x48, 0x00, 0x00, (byte) ((18 + actualDirectionsY.Length + assignDirectionY.Length) % 0x100), (byte) ((18 + actualDirectionsY.Length + assignDirectionY.Length) / 0x100) },

                // Push gyro Active boolean - cmp_bool
                new byte[] { 0x84, 0x47, 0x48 },

                // call on cmp_bool
                new byte[] { 0x85, 0x47, 0x4C, 0x7F, 0x47, 0x00, 0x00, (byte) ((6 + actualDirectionsY.Length + assignDirectionY.Length) % 0x100), (byte) ((6 + actualDirectionsY.Length + assignDirectionY.Length) / 0x100) },

                // Set virtual stick to rest position
                new byte[] { 0x8C, 8, 2, 0, 0x8B, 0x47 },

                // Compile actual direction check
                actualDirectionsY,

                // Compile direction assignment in the new address space
                assignDirectionY
            };

            // Flattened Y script length.
            int bytesToCallGyroScriptY = callGyroScriptSetY.SelectMany(x => x).ToArray().Length;

            // Condition on 0x8F (143) with a skip count covering both scripts emitted right after
            // it. Example: X 60 bytes + Y 58 bytes gives 118, written 0x76, 0x00.
            result.Add(new byte[] { 0x7F, 0x8F, 0x1, 0x0, (byte) ((bytesToCallGyroScriptX + bytesToCallGyroScriptY) % 0x100), (byte) ((bytesToCallGyroScriptX + bytesToCallGyroScriptY) / 0x100) });
            result.Add(callGyroScriptSetX.SelectMany(x => x).ToArray());
            result.Add(callGyroScriptSetY.SelectMany(x => x).ToArray());

            // Clears the locks set before the scripts, keeping set and clear paired within one
            // pass.
            if (anyDirectionLocked)
            {
                result.Add(SetVarGlobalFalse(varGlobalLockedX, varLocalLockedX));
                result.Add(SetVarGlobalFalse(varGlobalLockedY, varLocalLockedY));
            }

            // 3-byte block appended after the scripts on every pass.
            byte[] resetXYCurveIndex = { 0x4, 0x4, 0x0 };

            result.Add(resetXYCurveIndex);

            // 47 bytes: a 22-byte half per axis (absolute slot, user slot, then the stick
            // command), then 0x4, 0x1, 0x0. It is byte-identical to the block the release builder
            // writes for the same inputs.
            byte[] setUserVar = { 0x71, 0x8, 0x0, 0x0, 0x9B, varGlobalStickX, varLocalStickX, 0x9, 0x82, 0x8, varLocalStickX, 0x9B, varGlobalX, varLocalX, 0x9, 0x82, 0x8, varLocalX, dstStickX, 0x00, 0x80, 0x8, 0x71, 0x8, 0x0, 0x0, 0x9B, varGlobalStickY, varLocalStickY, 0x9, 0x82, 0x8, varLocalStickY, 0x9B, varGlobalY, varLocalY, 0x9, 0x82, 0x8, varLocalY, dstStickY, 0x00, 0x80, 0x8, 0x4, 0x1, 0x0 };

            // Built once and emitted in two places: inside the mode group and after
            // releaseVariables.
            byte[] resetActualDirection = ResetVirtualGamepadStickRelativeDirection(0xFF);

            // Only mode indices 1 to 4 emit a mode group; the default 0 and larger values emit
            // nothing here.
            if (modeIndex >= 1 && modeIndex <= 4)
            {
                byte[] checkModeCommand = CompileModeCheck(modeIndex);
                List<byte[]> modeGroup = new List<byte[]>();
                // The group is framed by 0xA and 0, the same shape as the release builders' 7 … 1
                // frame.
                modeGroup.Add(new byte[] { 0xA });

                if (anyDirectionLocked)
                {
                    modeGroup.Add(SetVarGlobalFalse(varGlobalLockedX, varLocalLockedX));
                    modeGroup.Add(SetVarGlobalFalse(varGlobalLockedY, varLocalLockedY));
                }

                modeGroup.Add(resetActualDirection);
                modeGroup.Add(setUserVar);
                modeGroup.Add(new byte[] { 0 });

                byte[] resultGroup = modeGroup.SelectMany(x => x).ToArray();

                // The last two bytes of the mode check take the group length, low byte first. A
                // 70-byte group gives 0x46, 0x00, so the check can skip the whole group.
                checkModeCommand[checkModeCommand.Length - 2] = (byte)(resultGroup.Length % 0x100);
                checkModeCommand[checkModeCommand.Length - 1] = (byte)(resultGroup.Length / 0x100);

                result.Add(checkModeCommand);
                result.Add(resultGroup);
            }

            // 14 bytes that test locals 0x8F (143) and 144, both set in the prologue. They end
            // with a 0xB skip whose two zero bytes are patched just below.
            byte[] releaseVariables = { 0x88, 0x8F, 144, 6, 0, 0x81, 144, 0x8F, 11, 3, 0, 0xB, 0, 0 };

            byte[] deflectionResetCommand = new byte[] { 0x71, 74, 0, 0, 0x71, 73, 0, 0, 0x71, 80, 0, 0, 0x71, 79, 0, 0 };

            // Exactly the three blocks appended right after releaseVariables. With a 10-byte reset
            // this is 10 + 47 + 16 = 73, giving the patched bytes 0x49, 0x00.
            int totalBytesToSkipModeFour = resetActualDirection.Length + setUserVar.Length + deflectionResetCommand.Length;

            releaseVariables[releaseVariables.Length - 2] = (byte) (totalBytesToSkipModeFour % 0x100);
            releaseVariables[releaseVariables.Length - 1] = (byte) (totalBytesToSkipModeFour / 0x100);

            result.Add(releaseVariables);
            result.Add(resetActualDirection);
            result.Add(setUserVar);
            result.Add(deflectionResetCommand);

            // Size of everything emitted so far, prologue included; the final skip command is not
            // yet counted.
            int totalBytesForGroup = XBUtils.GetListRangeElementsTotalSize(ref result, 0, result.Count);

            // Negative offset from the end of the 3-byte skip back to bytesPointSet. Example:
            // bytesPointSet 40 and total 300 give 40 − 303 = −263, 16-bit 0xFEF9. high takes 0xF9
            // and low takes 0xFE, so the pair goes out low-order byte first like other offsets.
            int skipLast = bytesPointSet - (totalBytesForGroup + 3);
            byte high = (byte) (skipLast & 0xFF);
            byte low = (byte) ((skipLast >> 8) & 0xFF);

            // Same 0xB opcode and 2-byte operand layout as the skip at the end of
            // releaseVariables.
            byte[] skipDownCommand = new byte[] { 0xB, high, low };

            result.Add(skipDownCommand);

            // Flattens all blocks into the returned program.
            return result.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Builds the release bytecode for a two-axis tilt binding from the same slot lookups as
        /// the press side. Unlike the press builder, it does not validate dstStickX or dstStickY.
        /// </summary>
        private static byte[] TiltVirtualStickRelativeRelease(byte dstStickX, byte dstStickY, byte varGlobalX, byte varLocalX, byte varGlobalY, byte varLocalY)
        {
            byte varGlobalStickX = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND) dstStickX);
            byte varLocalStickX = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND) dstStickX);

            byte varGlobalStickY = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND) dstStickY);
            byte varLocalStickY = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND) dstStickY);

            // Same all-four-nonzero rule as the press builder, so lock clears appear here only if
            // the press side set them.
            bool anyDirectionLocked = false;
            byte varGlobalLockedX = GetVarGlobalLockedVirtualRelativeAxis(varGlobalX);
            byte varGlobalLockedY = GetVarGlobalLockedVirtualRelativeAxis(varGlobalY);

            byte varLocalLockedX = GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedX);
            byte varLocalLockedY = GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedY);

            if (varGlobalLockedX != 0 && varLocalLockedX != 0 && varGlobalLockedY != 0 && varLocalLockedY != 0)
            {
                anyDirectionLocked = true;
            }

            // Must match the press builder's setUserVar so both paths write the same user
            // variables.
            byte[] setUserVar = { 0x71, 0x8, 0x0, 0x0, 0x9B, varGlobalStickX, varLocalStickX, 0x9, 0x82, 0x8, varLocalStickX, 0x9B, varGlobalX, varLocalX, 0x9, 0x82, 0x8, varLocalX, dstStickX, 0x00, 0x80, 0x8, 0x71, 0x8, 0x0, 0x0, 0x9B, varGlobalStickY, varLocalStickY, 0x9, 0x82, 0x8, varLocalStickY, 0x9B, varGlobalY, varLocalY, 0x9, 0x82, 0x8, varLocalY, dstStickY, 0x00, 0x80, 0x8, 0x4, 0x1, 0x0 };

            // Framed by 7 … 1. Inside: lock clears, then the direction reset, then the
            // user-variable block, in the same order as the press mode group.
            List<byte[]> result = new List<byte[]>()
            {
                new byte[] { 7 }
            };

            if (anyDirectionLocked)
            {
                result.Add(SetVarGlobalFalse(varGlobalLockedX, varLocalLockedX));
                result.Add(SetVarGlobalFalse(varGlobalLockedY, varLocalLockedY));
            }

            result.Add(ResetVirtualGamepadStickRelativeDirection(0xFF));
            result.Add(setUserVar);
            result.Add(new byte[] { 1 });

            // Flattens the release program.
            return result.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Builds press bytecode for one gyro direction mapped to a single stick axis or a trigger.
        /// gamepadButton selects the call opcode, the inversion pair and, for Y/Z directions, which
        /// accelerometer source fills which local. dstDirectionNegavite selects the rest-position
        /// operands. scaleFactor is written little-endian into the 0x77 command. An unsupported
        /// dstAxis returns null.
        /// </summary>
        private static byte[] GyroVirtualDirectionRelativePress(GamepadButton gamepadButton, ushort controllerIndexBitmask, byte dstAxis, byte varGlobal, byte varLocal, JALRALIA_GAMEPAD_STICK_DEFLECTION dstStickCurve, bool dstDirectionNegavite, byte modeIndex = 0, ushort scaleFactor = 15)
        {
            List<byte[]> result = new List<byte[]>();

            // Left, lean-left and down tilts set isUp and switch the call opcode from 0x8D to
            // 0x8C; every other button keeps the defaults.
            bool isUp = false;
            byte callGyroOp = 0x8D;

            switch (gamepadButton)
            {
                case GamepadButton.BTN_GYRO_TILT_LEFT:
                case GamepadButton.BTN_GYRO_TILT_LEAN_LEFT:
                case GamepadButton.BTN_GYRO_TILT_DOWN:
                    isUp = true;
                    callGyroOp = 0x8C;
                    break;
            }

            byte varGlobalStick = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND) dstAxis);
            byte varLocalStick = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND) dstAxis);

            bool anyDirectionLocked = false;
            byte varGlobalLocked = GetVarGlobalLockedVirtualRelativeAxis(varGlobal);
            byte varLocalLocked = GetVarLocalLockedVirtualRelativeAxis(varGlobalLocked);

            // Requires both lock lookups to be nonzero.
            if (varGlobalLocked != 0 && varLocalLocked != 0)
            {
                anyDirectionLocked = true;
            }

            // The inversion pair follows isUp, and directionOp/axisOp follow dstDirectionNegavite.
            // Non-up directions and non-negative targets both replace their pair with 0xB8, 0xB8.
            byte invert1Byte = 0x8B;
            byte invert2Byte = 0x8;

            byte directionOp = 0x8B;
            byte axisOp = 0x47;

            if (isUp == false)
            {
                invert1Byte = 0xB8;
                invert2Byte = 0xB8;
            }

            if (dstDirectionNegavite == false)
            {
                directionOp = 0xB8;
                axisOp = 0xB8;
            }

            // 5-byte state check on local 0x4C placed before the constant-point block, so it is
            // not part of either jump count.
            byte[] gyroStateCheck = new byte[] { 0x81, 0x4C, 0x91, 0x8A, 0x4C };

            // Same bytes as actualDeflectionReset, but emitted at the end as the last block
            // skipped by releaseVariables.
            byte[] releaseDirectionsCommand = new byte[] { 0x71, 74, 0, 0, 0x71, 73, 0, 0 };

            byte[] updateCurrentAxisCommand;

            if (gamepadButton.IsGyroYZDirection())
            {
                if (!gamepadButton.IsGyroLean())
                {
                    updateCurrentAxisCommand = new byte[]
                    {
                        0x7F, 142, 0, 0,

                        // Update the Z axis - the current axis if gyro is tilted forward. -- a.k.a -- tilt up
                        0x7, // set u8 using get 16bits value command
                            0x00,
                                0x1F, // gyro gravity z-axis accelerometer value
                                    (byte) (controllerIndexBitmask % 0x100), (byte) (controllerIndexBitmask / 0x100), // <- current controller evaluated
                                        0x91, // <- provide only onset of bit data (the direction only)

                        // Update the Y axis - the other axis will be rest position
                        0xB, // get u8 using u16 return command
                            0x4, // sets one of local allocated u8 vars
                                0x0, // which var gonna be set, depending on the tilt, start with 0x0, the directions variable
                                    0x1E, // gyro gravity y-axis accelerometer value
                                        (byte) (controllerIndexBitmask % 0x100), (byte) (controllerIndexBitmask / 0x100), // <- current controller evaluated
                                            0x91, // <- provide only onset of bit data (the direction only)

                        // prepare Gyro to be used for remapping
                        0x77, // gyro is tilted
                            0x91, // receive gyro state from the
                                (byte) (controllerIndexBitmask % 0x100), (byte) (controllerIndexBitmask / 0x100), // <- current controller evaluated            
                                    (byte) (scaleFactor % 0x100), (byte) (scaleFactor / 0x100)
                    };
                }
                else
                {
                    // Lean directions swap the two sources, reading 0x1E first and 0x1F second;
                    // the rest of the bytes match the other branch. scaleFactor 15 is written
                    // 0x0F, 0x00.
                    updateCurrentAxisCommand = new byte[]
                    {
                        0x7F, 142, 0, 0,

                        // Update the Z axis - the current axis if gyro is tilted forward. -- a.k.a -- tilt up
                        0x7, // set u8 using get 16bits value command
                            0x00,
                                0x1E, // gyro gravity y-axis accelerometer value
                                    (byte) (controllerIndexBitmask % 0x100), (byte) (controllerIndexBitmask / 0x100), // <- current controller evaluated
                                        0x91, // <- provide only onset of bit data (the direction only)

                        // Update the Y axis - the other axis will be rest position
                        0xB, // get u8 using u16 return command
                            0x4, // sets one of local allocated u8 vars
                                0x0, // which var gonna be set, depending on the tilt, start with 0x0, the directions variable
                                    0x1F, // gyro gravity z-axis accelerometer value
                                        (byte) (controllerIndexBitmask % 0x100), (byte) (controllerIndexBitmask / 0x100), // <- current controller evaluated
                                            0x91, // <- provide only onset of bit data (the direction only)

                        // prepare Gyro to be used for remapping
                        0x77, // gyro is tilted
                            0x91, // receive gyro state from the
                                (byte) (controllerIndexBitmask % 0x100), (byte) (controllerIndexBitmask / 0x100), // <- current controller evaluated            
                                    (byte) (scaleFactor % 0x100), (byte) (scaleFactor / 0x100)
                    }; 
                }
            }
            else
            {
                // prepare Gyro to be used for remapping
                updateCurrentAxisCommand = new byte[] {
                    0x1D,
                        (byte) (controllerIndexBitmask % 0x100), (byte) (controllerIndexBitmask / 0x100), // <- current controller evaluated
                            0x91,
                    0x77, // gyro is tilted
                        0x91,
                            (byte) (scaleFactor % 0x100), (byte) (scaleFactor / 0x100)
                }; 
            }

            // 8-byte prologue reset of locals 74 and 73.
            byte[] actualDeflectionReset = new byte[] { 0x71, 74, 0, 0, 0x71, 73, 0, 0 };

            // Prologue before the loop point, same as the two-axis builder but resetting two
            // locals instead of four.
            result.Add(InitDeflection(ref dstStickCurve));
            result.Add(actualDeflectionReset);
            result.Add(SetVarGlobalBitToLocal(23, 144, GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)));

            // Loop target for the final backward skip.
            int bytesPointSet = result.SelectMany(x => x).ToArray().Length;

            if (anyDirectionLocked)
            {
                result.Add(SetVarGlobalTrue(varGlobalLocked, varLocalLocked));
            }

            result.Add(SetVarGlobalBitToLocal(23, 143, GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)));

            if (gamepadButton.IsGyroYZDirection())
            {
                // Only Y/Z directions copy global bit 22 into local 142, matching the 0x7F, 142
                // head of their update command.
                result.Add(SetVarGlobalBitToLocal(22, 142, GetFirstNonZeroBitFromBitmask(controllerIndexBitmask)));
            }

            result.Add(updateCurrentAxisCommand);
            
            byte virtualGamepadButtonDirectionPositive = 0;

            // Stick axes get looked-up positive button codes, while the two triggers use fixed
            // codes 56 and 60. Anything else returns null.
            switch ((REWASD_MACRO_COMMAND) dstAxis)
            {
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs:
                    virtualGamepadButtonDirectionPositive = XBUtils.GetVirtualGamepadButton(GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT, VirtualGamepadType.Xbox360);
                    break;
                case REWASD_MACRO_COMMAND.m_virtual_right_stick_x_abs:
                    virtualGamepadButtonDirectionPositive = XBUtils.GetVirtualGamepadButton(GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT, VirtualGamepadType.Xbox360);
                    break;
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs:
                    virtualGamepadButtonDirectionPositive = XBUtils.GetVirtualGamepadButton(GamepadButton.BTN_LEFT_THUMBSTICK_UP, VirtualGamepadType.Xbox360);
                    break;
                case REWASD_MACRO_COMMAND.m_virtual_right_stick_y_abs:
                    virtualGamepadButtonDirectionPositive = XBUtils.GetVirtualGamepadButton(GamepadButton.BTN_RIGHT_THUMBSTICK_UP, VirtualGamepadType.Xbox360);
                    break;
                case REWASD_MACRO_COMMAND.m_virtual_left_trigger_abs:
                    virtualGamepadButtonDirectionPositive = 56;
                    break;
                case REWASD_MACRO_COMMAND.m_virtual_right_trigger_abs:
                    virtualGamepadButtonDirectionPositive = 60;
                    break;
                default:
                    return null;
            }

            // The third flag is true here, unlike the two-axis builder.
            byte[] assignDirection = GyroTiltCompileVirtualGamepadStickRelativeDirection(virtualGamepadButtonDirectionPositive, 0x47, true, false);

            // 20 bytes: the 14-byte check from the two-axis builder plus an inversion of 75 and a
            // 0x64 skip. That skip jumps over assignDirection when the check fails, so its operand
            // must equal assignDirection's length.
            byte[] actualDirections = new byte[]
            {
                0x81, 74, 0x47, // equal cmp_u16_u16
                0x83, 0x47, 73, // less cmp_u16_u16
                0x81, 73, 74, // equal cmp_u16_u16
                0x81, 75, 0x47, // equal cmp_u16_u16
                0x8A, 75, // and cmp_bool

                0x7D, 75, // invert cmp_bool value
                0x64, 0x00, (byte) (assignDirection.Length % 0x100), (byte) (assignDirection.Length / 0x100) // if false, skip assigning the direction
            };

            // Block sizes are 5, 9, 5, 13, 3, 9, 8, then actualDirections and assignDirection. The
            // jump constants 20 = 3 + 9 + 8 and 8 (the rest block with directionOp and axisOp)
            // count the bytes after each block. Adding bytes to a fixed block means updating them.
            List<byte[]> callGyroScriptSet = new List<byte[]>()
            {
                // Energize the current axis with values
                new byte[] { 0x81, 0x8, 0x91, invert1Byte, invert2Byte },

                // Set global cmp_u8_u8 from local u8 - is gyro relative stick when non-zero u8
                new byte[] { 0x81, 0x47, 0x8, 0x8C, 0x8, 2, 0, 0x8A, 0x47 },

                // Check gyro state flags
                gyroStateCheck,

                // Constant point 10 - push gyro Active boolean
                new byte[] { 0x81, 0x48, 0x4C, 0xAA, 0x48, 4, 0x32, 0x7F, 0x48, 0x00, 0x00, (byte) ((20 + actualDirections.Length + assignDirection.Length) % 0x100), (byte) ((20 + actualDirections.Length + assignDirection.Length) / 0x100) },

                // Push gyro Active boolean - cmp_bool
                new byte[] { 0x84, 0x47, 0x48 },

                // call on cmp_bool
                new byte[] { 0x85, 0x47, 0x4C, 0x7F, 0x47, 0x00, 0x00, (byte) ((8 + actualDirections.Length + assignDirection.Length) % 0x100), (byte) ((8 + actualDirections.Length + assignDirection.Length) / 0x100) },

                // Set virtual stick to rest position
                new byte[] { 0x8C, 8, 2, 0, 0x8B, 0x47, directionOp, axisOp },

                // Compile actual direction check
                actualDirections,

                // Compile direction assignment in the new address space
                assignDirection
            };

            // The flattened script's length goes little-endian into initCallGyroCommand, led by
            // callGyroOp and 0x91.
            byte[] callGyroScript = callGyroScriptSet.SelectMany(x => x).ToArray();

            // Call the gyro script for the current controller
            byte[] initCallGyroCommand = new byte[]
            {
                callGyroOp, 0x91, (byte) (callGyroScript.Length % 0x100), (byte) (callGyroScript.Length / 0x100)
            };

            // Condition on 0x8F (143) that skips the 4-byte call header plus the script.
            result.Add(new byte[] { 0x7F, 0x8F, 0x1, 0x0, (byte) ((initCallGyroCommand.Length + callGyroScript.Length) % 0x100), (byte) ((initCallGyroCommand.Length + callGyroScript.Length) / 0x100) });
            result.Add(initCallGyroCommand);
            result.Add(callGyroScript);
            
            // Lock clear paired with the set after the loop point.
            if (anyDirectionLocked)
            {
                result.Add(SetVarGlobalFalse(varGlobalLocked, varLocalLocked));
            }

            byte[] resetXYCurveIndex = { 0x4, 0x4, 0x0 };

            result.Add(resetXYCurveIndex);

            // 25 bytes: one 22-byte axis half, then 0x4, 0x1, 0x0. It must match
            // GyroVirtualDirectionRelativeRelease's block.
            byte[] setUserVar = { 0x71, 0x8, 0x0, 0x0, 0x9B, varGlobalStick, varLocalStick, 0x9, 0x82, 0x8, varLocalStick, 0x9B, varGlobal, varLocal, 0x9, 0x82, 0x8, varLocal, dstAxis, 0x00, 0x80, 0x8, 0x4, 0x1, 0x0 };

            byte[] resetActualDirection = ResetVirtualGamepadStickRelativeDirection(0xFF);

            // Mode group as in the two-axis builder, framed 0xA … 0 with its length patched into
            // the check.
            if (modeIndex >= 1 && modeIndex <= 4)
            {
                byte[] checkModeCommand = CompileModeCheck(modeIndex);
                List<byte[]> modeGroup = new List<byte[]>();
                modeGroup.Add(new byte[] { 0xA });

                if (anyDirectionLocked)
                {
                    modeGroup.Add(SetVarGlobalFalse(varGlobalLocked, varLocalLocked));
                }

                modeGroup.Add(resetActualDirection);
                modeGroup.Add(setUserVar);
                modeGroup.Add(new byte[] { 0 });

                byte[] resultGroup = modeGroup.SelectMany(x => x).ToArray();

                checkModeCommand[checkModeCommand.Length - 2] = (byte)(resultGroup.Length % 0x100);
                checkModeCommand[checkModeCommand.Length - 1] = (byte)(resultGroup.Length / 0x100);

                result.Add(checkModeCommand);
                result.Add(resultGroup);
            }

            // Same 14-byte block as the two-axis builder; its trailing skip is patched below.
            byte[] releaseVariables = { 0x88, 0x8F, 144, 6, 0, 0x81, 144, 0x8F, 11, 3, 0, 0xB, 0, 0 };

            // Covers the reset, the 25-byte user-variable block and the 8-byte release. With a
            // 10-byte reset that is 43, written 0x2B, 0x00.
            int totalBytesToSkipModeFour = resetActualDirection.Length + setUserVar.Length + releaseDirectionsCommand.Length;

            releaseVariables[releaseVariables.Length - 2] = (byte)(totalBytesToSkipModeFour % 0x100);
            releaseVariables[releaseVariables.Length - 1] = (byte)(totalBytesToSkipModeFour / 0x100);

            result.Add(releaseVariables);
            result.Add(resetActualDirection);
            result.Add(setUserVar);
            result.Add(releaseDirectionsCommand);

            // Total emitted so far, excluding the 3-byte skip about to be added.
            int totalBytesForGroup = XBUtils.GetListRangeElementsTotalSize(ref result, 0, result.Count);

            // Same backward-offset arithmetic as the two-axis builder: from the end of the skip
            // back to bytesPointSet.
            int skipLast = bytesPointSet - (totalBytesForGroup + 3);
            byte high = (byte)(skipLast & 0xFF);
            byte low = (byte)((skipLast >> 8) & 0xFF);

            byte[] skipDownCommand = new byte[] { 0xB, high, low };

            result.Add(skipDownCommand);

            return result.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Single-axis release counterpart; it does not validate dstAxis before the lookups.
        /// </summary>
        private static byte[] GyroVirtualDirectionRelativeRelease(byte dstAxis, byte varGlobal, byte varLocal)
        {
            byte varGlobalStick = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND) dstAxis);
            byte varLocalStick = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND) dstAxis);

            bool anyDirectionLocked = false;
            byte varGlobalLocked = GetVarGlobalLockedVirtualRelativeAxis(varGlobal);
            byte varLocalLocked = GetVarLocalLockedVirtualRelativeAxis(varGlobalLocked);

            // Same both-nonzero rule as the press side.
            if (varGlobalLocked != 0 && varLocalLocked != 0)
            {
                anyDirectionLocked = true;
            }

            byte[] setUserVar = { 0x71, 0x8, 0x0, 0x0, 0x9B, varGlobalStick, varLocalStick, 0x9, 0x82, 0x8, varLocalStick, 0x9B, varGlobal, varLocal, 0x9, 0x82, 0x8, varLocal, dstAxis, 0x00, 0x80, 0x8, 0x4, 0x1, 0x0 };

            // Framed 7 … 1 with lock clear, direction reset and user-variable block inside, in the
            // same order as the press mode group.
            List<byte[]> result = new List<byte[]>()
            {
                new byte[] { 7 }
            };

            if (anyDirectionLocked)
            {
                result.Add(SetVarGlobalFalse(varGlobalLocked, varLocalLocked));
            }

            result.Add(ResetVirtualGamepadStickRelativeDirection(0xFF));
            result.Add(setUserVar);
            result.Add(new byte[] { 1 });

            return result.SelectMany(x => x).ToArray();
        }
    }
}
