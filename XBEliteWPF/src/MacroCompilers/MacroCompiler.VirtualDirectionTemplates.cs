/*
 * Builds byte-code macro programs that drive a virtual gamepad stick: a fixed value, an
 * accelerating deflection, or a source axis scaled by a radius, plus release programs that zero
 * the axes and stop. Each builder collects instruction chunks in a list of byte arrays. It
 * measures chunk lengths to fill in forward skip distances and backward goto offsets, then
 * flattens the list. Most builders end with a goto whose offset, counted from just past its own
 * three bytes, lands on a start offset, so the bytes before that point run once and the rest
 * repeats. Optional mask conditions add one conditional block per usable condition, reading three
 * lists that are aligned by index.
 */
using BelsaZo;
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.MacroCompilers
{
    //
    // Summary:
    //     Class for hardcoded macros
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Compile MacroDescription from VirtualStickSettings and maxDeflectionData for Left and Right virtual stick Absolute movement
        /// </summary>
        public static byte[] VirtualGamepadStickAnalogDirectionTemplateWithMask(ref List<MaskItemCondition> maskItemConditions, ref List<ControllerTypeEnum> controllerTypeList, ref List<int> controllerBitmaskList, MaxDeflectionData maxDeflectionData, VirtualStickSettings virtualStickSettings, byte virtualStickCommand, bool breakOnShiftChange = false, byte modeIndex = 0, bool isMaskItem = false)
        {
            // Chunks stay separate until the end so their lengths can be summed when the closing
            // goto offset is computed.
            var result = new List<byte[]>();

            // These defaults apply when no settings are given, or when the command is none of the
            // eight stick directions handled by the switch below.
            uint initialDeflection = 7000;
            uint initialSpeed = 8;
            uint acceleration = 1;

            var virtualStickByCommand = (JALRALIA_GAMEPAD_BUTTON)virtualStickCommand;

            // Left and right directions take the X settings and up and down take the Y variants;
            // any other command keeps the defaults.
            if (virtualStickSettings != null)
            {
                switch (virtualStickByCommand)
                {
                    case JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickLeft:
                    case JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickRight:
                    case JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickLeft:
                    case JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickRight:
                        initialDeflection = virtualStickSettings.InitialDeflection;
                        initialSpeed = virtualStickSettings.InitialSpeed;
                        acceleration = virtualStickSettings.Acceleration;
                        break;
                    case JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickUp:
                    case JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickDown:
                    case JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickUp:
                    case JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickDown:
                        initialDeflection = virtualStickSettings.InitialDeflectionY;
                        initialSpeed = virtualStickSettings.InitialSpeedY;
                        acceleration = virtualStickSettings.AccelerationY;
                        break;
                }
            }

            // Up and right count as positive. For down and left, a negate chunk is inserted after
            // the deflection limits.
            var isPositiveDirection = virtualStickByCommand == JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickUp ||
                virtualStickByCommand == JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickRight ||
                virtualStickByCommand == JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickUp ||
                virtualStickByCommand == JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickRight;

            // Any command other than the four left-stick directions, including non-stick commands,
            // selects the right-stick limits.
            var isLeftStick = virtualStickByCommand == JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickUp ||
                virtualStickByCommand == JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickDown ||
                virtualStickByCommand == JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickLeft ||
                virtualStickByCommand == JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickRight;

            // One limit per mode, the main mode plus four shifts, matching mode numbers 0 to 4 in
            // the limit loop below.
            ushort maxDeflectionMain = isLeftStick ? maxDeflectionData.VirtualLeftStickMaxDeflectionMain : maxDeflectionData.VirtualRightStickMaxDeflectionMain;
            ushort maxDeflectionShift1 = isLeftStick ? maxDeflectionData.VirtualLeftStickMaxDeflectionShift1 : maxDeflectionData.VirtualRightStickMaxDeflectionShift1;
            ushort maxDeflectionShift2 = isLeftStick ? maxDeflectionData.VirtualLeftStickMaxDeflectionShift2 : maxDeflectionData.VirtualRightStickMaxDeflectionShift2;
            ushort maxDeflectionShift3 = isLeftStick ? maxDeflectionData.VirtualLeftStickMaxDeflectionShift3 : maxDeflectionData.VirtualRightStickMaxDeflectionShift3;
            ushort maxDeflectionShift4 = isLeftStick ? maxDeflectionData.VirtualLeftStickMaxDeflectionShift4 : maxDeflectionData.VirtualRightStickMaxDeflectionShift4;

            // The helper lookups map the direction to the variable numbers and the absolute stick
            // command used in the chunks below.
            byte stickVar = GetVirtualStickVar(virtualStickByCommand);
            byte stickAxisVar = GetVirtualStickAxisVar(virtualStickByCommand);
            byte stickAbsoluteCommand = GetVirtualStickAbsoluteCommand(virtualStickByCommand);
            byte varGlobalRelativeAxis = GetVarGlobalVirtualStickRelativeAxis(virtualStickByCommand);
            byte varLocalRelativeAxis = GetVarLocalVirtualStickRelativeAxis(virtualStickByCommand);

            // The (byte) casts keep only the low 8 bits of speed and acceleration, and the second
            // byte of each value is always 0.
            var CRStart = new byte[] {
                113, 143, (byte)initialSpeed, 0,
                113, 144, (byte)acceleration, 0,
                17, 145,
            }; result.Add(CRStart);

            // startLength is 10, so the closing goto returns to the byte just after CRStart and
            // this initialisation runs only once.
            var startLength = CRStart.Length;

            // First chunk of the repeating body. Everything from here on is covered by the
            // backward goto.
            var CRNext = new byte[] {
                17, 142, 131, 142, 145,
            }; result.Add(CRNext);

            // The 3 in the 127 instruction equals the length of the 3-byte 132 instruction after
            // it. The initial deflection is split low byte first: 7000 gives 88 and 27, since 27 ×
            // 256 + 88 = 7000.
            var CREnd = new byte[] {
                129, stickVar, 142, 127, 144, 0, 0, 3, 0,
                132, stickVar, 144,
                132, stickVar, 143,
                119, stickVar, 32, 0,
                115, stickVar, (byte)(initialDeflection % 256u), (byte)(initialDeflection / 256u), // initial deflection
            }; result.Add(CREnd);

            // deflection limit for the main mode and each shift
            ushort[] maxDeflections = { maxDeflectionMain, maxDeflectionShift1, maxDeflectionShift2, maxDeflectionShift3, maxDeflectionShift4 };
            // Each mode gets four 5-byte checks against the other modes, then a 13-byte limit
            // block, for 33 bytes per mode.
            var limitDeflection = new List<byte>();
            for (var mode = 0; mode < maxDeflections.Length; mode++)
            {
                // skipLength goes 28, 23, 18, 13 across the four checks. Each value equals the
                // bytes left in this mode's section after that check: 28 = 3 × 5 + 13, and the
                // last check's 13 is just the limit block.
                var skipLength = 28;
                for (var otherMode = 0; otherMode < maxDeflections.Length; otherMode++)
                {
                    if (otherMode == mode)
                        continue;

                    // Same 179, 1, mode layout as the mode checks elsewhere in this file, with the
                    // skip distance in the fourth and fifth bytes.
                    limitDeflection.AddRange(new byte[] { 179, 1, (byte)otherMode, (byte)skipLength, 0 });
                    skipLength -= 5;
                }

                // For a limit of 1000, limit + 1 is written as 233, 3 and the limit as 232, 3. The
                // 3 in the 123 instruction equals the 3-byte goto after it, and that goto's 4
                // equals the 4-byte 113 assignment it jumps over.
                var limit = maxDeflections[mode];
                limitDeflection.AddRange(new byte[] {
                    123, stickVar, (byte)((limit + 1) % 256), (byte)((limit + 1) / 256), 3, 0,
                    11, 4, 0,
                    113, stickVar, (byte)(limit % 256), (byte)(limit / 256),
                });
            }
            // The five mode sections add 5 × 33 = 165 bytes.
            result.Add(limitDeflection.ToArray());

            // Byte 139 with a variable is the same form the press builders use for their negation
            // pairs.
            if (!isPositiveDirection)
            {
                var negate = new byte[] {
                    139, stickVar,
                }; result.Add(negate);
            }

            // The 155/130/128 sequence has the same shape as the axis-write sequence in the press
            // and release builders. The trailing 113 uses CRStart's form to store 1 in the axis
            // variable.
            var applyDeflection = new byte[] {
                155, varGlobalRelativeAxis, varLocalRelativeAxis, 9,
                130, stickVar, varLocalRelativeAxis, stickAbsoluteCommand, 0,
                128, stickVar,
                113, stickAxisVar, 1, 0,
            }; result.Add(applyDeflection);

            // FLOW CONTROL
            if (maskItemConditions.Count > 0 && XBUtils.IsMaskItemConditionsValid(maskItemConditions, controllerTypeList, controllerBitmaskList))
            {
                // i indexes controllerTypeList and controllerBitmaskList in step with
                // maskItemConditions. It must advance once per condition, including skipped ones.
                var i = 0;
                foreach (var maskItemCondition in maskItemConditions)
                {
                    // buttonIndex keeps -1 only when neither branch applies. A value that passes
                    // either branch goes through a byte cast, so it is never negative.
                    var buttonIndex = -1;
                    if (maskItemCondition.ControllerFamily.IsGamepad() && XBUtils.IsGamepadButtonIndexValid(maskItemCondition.GamepadButton, controllerTypeList[i], maskItemCondition.IsTiltMode, false))
                    {
                        buttonIndex = (byte)(XBUtils.GetGamepadButtonIndex(maskItemCondition.GamepadButton, controllerTypeList[i], maskItemCondition.IsTiltMode, false));
                    }
                    else if (maskItemCondition.ControllerFamily.IsKeyboardOrMouse() && KeyScanCodeV2.IsPeripheralValid(maskItemCondition.KeyScanCode))
                    {
                        // The stored index is one less than the value GetIndex returns.
                        buttonIndex = (byte)((KeyScanCodeV2.GetIndex(
                            maskItemCondition.KeyScanCode)) - 1);
                    }

                    // Advancing i before skipping keeps the next condition paired with its own
                    // controller type and bitmask.
                    if (buttonIndex == -1)
                    {
                        i++;
                        continue;
                    }

                    // Only shift modes 1 to 4 get this exit check. Its skip of 3 equals the length
                    // of the 11, 7, 0 goto that follows.
                    if (breakOnShiftChange && modeIndex >= 1 && modeIndex <= 4)
                    {
                        var ExitOnShiftChange = new byte[] { // BreakOnShift
                            179, 1, modeIndex, 3, 0, 11, 7, 0,
                        }; result.Add(ExitOnShiftChange);
                    }

                    // The length comes from a call with placeholder arguments. It relies on that
                    // call producing the same length as the hold command added below. The + 3 + 1
                    // matches the three Caddr bytes after the address and the one-byte nop.
                    var target_block_address = CompileVirtualGamepadStickAbsoluteDirection(0, 0, true).Length + 3 + 1;
                    var target_block_address_l = (byte)(target_block_address & 0xFF);
                    var target_block_address_h = (byte)((target_block_address >> 8) & 0xFF);

                    // Bitmask and address are stored low byte first. A bitmask of 258 becomes 2,
                    // 1.
                    var Caddr = new byte[] { // load cond
                        19, (byte)(controllerBitmaskList[i] % 256), (byte)(controllerBitmaskList[i] / 256), (byte)buttonIndex, 0, target_block_address_l, target_block_address_h, 4, 20, 0
                    }; i++;

                    result.Add(Caddr);

                    // The hold command uses a stick value of 0 for the same command as the
                    // template.
                    var deflectionHoldCommand = CompileVirtualGamepadStickAbsoluteDirection(virtualStickCommand, 0, false);

                    if (deflectionHoldCommand != null) { result.Add(deflectionHoldCommand); }

                    // A single zero byte closes each condition block and is counted in
                    // target_block_address.
                    result.Add(new byte[1]);    // add nop
                }
            }

            // Same 4, 4, 0 chunk the other builders in this file place before their closing goto
            // or mode blocks.
            var compilationEnd = new byte[] {
                4, 4, 0,
            }; result.Add(compilationEnd);

            // This total covers every chunk, CRStart included, so the goto below lands back at
            // offset startLength.
            var lengthToGoto = XBUtils.GetListRangeElementsTotalSize(ref result, 0, result.Count);
            // For a total of 300 bytes, the offset is 10 - 303 = -293. That encodes as 219, 254
            // (0xFEDB), and 303 - 293 = 10.
            var eof_jump_length = startLength - (lengthToGoto + 3);
            var eof_jump_length_lo = (byte)(eof_jump_length & 0xFF);
            var eof_jump_length_hi = (byte)((eof_jump_length >> 8) & 0xFF);

            var jumpToEOFcommand = new byte[] {
                11, eof_jump_length_lo, eof_jump_length_hi
            }; result.Add(jumpToEOFcommand);

            // Chunks are concatenated in the order they were added.
            return result.SelectMany(x => x).ToArray();
        }



        /// <summary>
        /// Compile MacroDescription from VirtualStickSettings and maxDeflectionData for Left and Right virtual stick Absolute movement
        /// </summary>
        public static byte[] VirtualGamepadStickDirectionTemplateWithMask(ref List<MaskItemCondition> maskItemConditions, ref List<ControllerTypeEnum> controllerTypeList, ref List<int> controllerBitmaskList, byte virtualStickCommand, int stickValue, bool breakOnShiftChange = false, byte modeIndex = 0)
        {
            // The same array is added twice, after the main command and again after the mask
            // blocks.
            var endOfMacroConditionFlowMarker = new byte[] {
                4, 4, 0,
            };
            var result = new List<byte[]>();

            // Clamped to the signed 16-bit range, so 40000 becomes 32767 and -50000 becomes
            // -32768.
            if (stickValue > 32767)
                stickValue = 32767;
            else if (stickValue < -32768)
                stickValue = -32768;

            // A null command makes the whole template return null, so callers must handle null.
            var mainDeflectionCommand = CompileVirtualGamepadStickAbsoluteDirection(virtualStickCommand, stickValue, false);  // MAIN PART
            if (mainDeflectionCommand == null)
                return null;

            result.Add(mainDeflectionCommand);
            // Unlike the analog template, nothing precedes the main command, so the closing goto
            // loops over the whole program.
            result.Add(endOfMacroConditionFlowMarker);

            // FLOW CONTROL
            if (maskItemConditions.Count > 0 && XBUtils.IsMaskItemConditionsValid(maskItemConditions, controllerTypeList, controllerBitmaskList))
            {
                // Same condition handling as the analog template: i stays aligned with the two
                // controller lists, and skipped conditions still advance it.
                var i = 0;
                foreach (var maskItemCondition in maskItemConditions)
                {
                    var buttonIndex = -1;
                    if (maskItemCondition.ControllerFamily.IsGamepad() && XBUtils.IsGamepadButtonIndexValid(maskItemCondition.GamepadButton, controllerTypeList[i], maskItemCondition.IsTiltMode, false))
                    {
                        buttonIndex = (byte)(XBUtils.GetGamepadButtonIndex(maskItemCondition.GamepadButton, controllerTypeList[i], maskItemCondition.IsTiltMode, false));
                    }
                    else if (maskItemCondition.ControllerFamily.IsKeyboardOrMouse() && KeyScanCodeV2.IsPeripheralValid(maskItemCondition.KeyScanCode))
                    {
                        buttonIndex = (byte)((KeyScanCodeV2.GetIndex(
                            maskItemCondition.KeyScanCode)) - 1);
                    }

                    if (buttonIndex == -1)
                    {
                        i++;
                        continue;
                    }

                    if (breakOnShiftChange && modeIndex >= 1 && modeIndex <= 4)
                    {
                        var ExitOnShiftChange = new byte[] { // BreakOnShift
                            179, 1, modeIndex, 3, 0, 11, 7, 0,
                        }; result.Add(ExitOnShiftChange);
                    }

                    // Same placeholder-length rule as in the analog template: the hold command
                    // must match the length of the placeholder call.
                    var target_block_address = CompileVirtualGamepadStickAbsoluteDirection(0, 0, true).Length + 3 + 1;
                    var target_block_address_l = (byte)(target_block_address & 0xFF);
                    var target_block_address_h = (byte)((target_block_address >> 8) & 0xFF);

                    var Caddr = new byte[] { // load cond
                        19, (byte)(controllerBitmaskList[i] % 256), (byte)(controllerBitmaskList[i] / 256), (byte)buttonIndex, 0, target_block_address_l, target_block_address_h, 4, 20, 0
                    }; i++;

                    result.Add(Caddr);

                    var deflectionHoldCommand = CompileVirtualGamepadStickAbsoluteDirection(virtualStickCommand, 0, false);

                    if (deflectionHoldCommand != null) { result.Add(deflectionHoldCommand); }

                    result.Add(new byte[1]);    // add nop
                }
            }

            // Second copy of the marker, placed after the condition blocks.
            result.Add(endOfMacroConditionFlowMarker);

            // This total covers every chunk added so far, and the goto is appended after it.
            var lengthToGoto = XBUtils.GetListRangeElementsTotalSize(ref result, 0, result.Count);

            // The offset returns to byte 0. A 60-byte body gives -63, encoded as 193, 255.
            var eof_jump_length = 0 - (lengthToGoto + 3);
            var eof_jump_length_lo = (byte)(eof_jump_length & 0xFF);
            var eof_jump_length_hi = (byte)((eof_jump_length >> 8) & 0xFF);

            var jumpToEOFcommand = new byte[] {
                11, eof_jump_length_lo, eof_jump_length_hi
            }; result.Add(jumpToEOFcommand);

            return result.SelectMany(x => x).ToArray();
        }



        /// <summary>
        /// Builds a looping two-axis program. It reads source X and Y, scales each through the
        /// radius bytes, writes the results to two destination stick commands and, for shift modes,
        /// appends an exit block.
        /// </summary>
        static byte[] VirtualStickPress(
            byte[] srcRadius,
            byte[] srcAxisX,
            byte[] srcAxisY,
            byte dstStickX,
            byte dstStickY,
            byte varGlobalX,
            byte varLocalX,
            byte varGlobalY,
            byte varLocalY,
            JALRALIA_GAMEPAD_STICK_DEFLECTION dstStickCurve,
            bool invertX,
            bool invertY,
            byte varVirtualStickDeflection,
            byte modeIndex = 0
        )
        {
            var result = new List<byte[]>();

            // Scratch variable numbers. A deflection variable of 7 selects a second set offset by
            // 6, so each value of varVirtualStickDeflection uses its own scratch set.
            byte RS0 = 71;
            byte RS1 = 72;
            byte RS8 = 76;
            if (varVirtualStickDeflection == 7)
            {
                RS0 = 77;
                RS1 = 78;
                RS8 = 82;
            }
            // With inversion, each pair is 139 followed by the deflection variable. Without it,
            // the pair is 184, 184. Both forms are two bytes, so the skip distances 35 and 23
            // below stay valid either way.
            byte negative = 139;
            var virtDeflectionX = varVirtualStickDeflection;
            byte negativeY = 139;
            var virtDeflectionY = varVirtualStickDeflection;
            if (!invertX)
            {
                negative = 184;
                virtDeflectionX = 184;
            }
            if (!invertY)
            {
                negativeY = 184;
                virtDeflectionY = 184;
            }

            // Global and local variable numbers for the absolute axis of each destination command.
            var dstStickAxisXVar = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
            var dstStickAxisXVarLocal = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
            var dstStickAxisYVar = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);
            var dstStickAxisYVarLocal = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);

            // The extra locals block is emitted only when all four lookups return nonzero; any
            // zero disables it.
            var needLocalsCalculation = false;
            var preferredVirtualRelativeStickXLocal = GetVarGlobalLockedVirtualRelativeAxis(varGlobalX);
            var preferredVirtualRelativeStickYLocal = GetVarGlobalLockedVirtualRelativeAxis(varGlobalY);

            var preferredVirtualRelativeStickXLocalLocal = GetVarLocalLockedVirtualRelativeAxis(preferredVirtualRelativeStickXLocal);
            var preferredVirtualRelativeStickYLocalLocal = GetVarLocalLockedVirtualRelativeAxis(preferredVirtualRelativeStickYLocal);

            if (preferredVirtualRelativeStickXLocal != 0 && preferredVirtualRelativeStickXLocalLocal != 0 && preferredVirtualRelativeStickYLocal != 0 && preferredVirtualRelativeStickYLocalLocal != 0) { needLocalsCalculation = true; };

            // InitDeflection runs once. startLength records its size so the closing goto returns
            // just past it.
            result.Add(InitDeflection(ref dstStickCurve));
            var startLength = result.SelectMany(x => x).ToArray().Length;

            // The X block is the source axis bytes, a fixed prefix, the radius bytes and a fixed
            // suffix.
            var calc_x_radius = new List<byte[]>();
            calc_x_radius.Add(srcAxisX);
            calc_x_radius.Add(new byte[] {
                varVirtualStickDeflection, negative, virtDeflectionX,
                129, RS0, varVirtualStickDeflection,
                140, varVirtualStickDeflection, 2, 0,
                138, RS0,
            });
            calc_x_radius.Add(srcRadius);
            // The 35 in the first 127 instruction equals the bytes remaining in this suffix after
            // it: 3+3+6+4+2+3+3+4+5+2. The 23 equals what remains after the second 127. Both jump
            // to the end of the block, so any edit to the suffix must update them.
            calc_x_radius.Add(new byte[] {
                RS8, 129, RS1, RS8,
                170, RS1, 4, 50,
                127, RS1, 0, 0, 35, 0,
                132, RS0, RS1,
                133, RS0, RS8,
                127, RS0, 0, 0, 23, 0,
                140, varVirtualStickDeflection, 2, 0,
                139, RS0,
                129, dstStickAxisXVarLocal, RS0,
                156, dstStickAxisXVar, dstStickAxisXVarLocal,
                155, varGlobalX, varLocalX, 9,
                130, RS0, varLocalX, dstStickX, 0,
                128, RS0,
            });
            // Flattened now so its length is known for the locals check.
            var calc_x_actual = calc_x_radius.SelectMany(x => x).ToArray();

            // Identical layout for Y, using invertY, the Y destination and the Y variables.
            var calc_y_radius = new List<byte[]>();
            calc_y_radius.Add(srcAxisY);
            calc_y_radius.Add(new byte[] {
                varVirtualStickDeflection, negativeY, virtDeflectionY,
                129, RS0, varVirtualStickDeflection,
                140, varVirtualStickDeflection, 2, 0,
                138, RS0,
            });
            calc_y_radius.Add(srcRadius);
            calc_y_radius.Add(new byte[] {
                RS8, 129, RS1, RS8,
                170, RS1, 4, 50,
                127, RS1, 0, 0, 35, 0,
                132, RS0, RS1,
                133, RS0, RS8,
                127, RS0, 0, 0, 23, 0,
                140, varVirtualStickDeflection, 2, 0,
                139, RS0,
                129, dstStickAxisYVarLocal, RS0,
                156, dstStickAxisYVar, dstStickAxisYVarLocal,
                155, varGlobalY, varLocalY, 9,
                130, RS0, varLocalY, dstStickY, 0,
                128, RS0,
            });
            var calc_y_actual = calc_y_radius.SelectMany(x => x).ToArray();

            // Copies both locked relative axes into locals. The 123 instruction then skips
            // calcLength bytes, which is both axis blocks.
            if (needLocalsCalculation)
            {
                result.Add(SetVarGlobalToLocal(preferredVirtualRelativeStickXLocal, preferredVirtualRelativeStickXLocalLocal, 9));
                result.Add(SetVarGlobalToLocal(preferredVirtualRelativeStickYLocal, preferredVirtualRelativeStickYLocalLocal, 9));

                // For two 80-byte blocks, calcLength is 160, encoded as 160, 0.
                var calcLength = calc_x_actual.Length + calc_y_actual.Length;
                result.Add(new byte[] {
                    130, preferredVirtualRelativeStickXLocalLocal, preferredVirtualRelativeStickYLocalLocal,
                    123, preferredVirtualRelativeStickXLocalLocal, 1, 0, (byte)(calcLength % 256), (byte)(calcLength / 256),
                });
            }

            // X is always computed before Y.
            result.Add(calc_x_actual);
            result.Add(calc_y_actual);

            var minimacroEnd = new byte[] {
                4, 4, 0,
            };
            result.Add(minimacroEnd);

            // Only shift modes 1 to 4 get the mode block. For mode 0, the 4, 4, 0 chunk is
            // followed directly by the goto.
            if (modeIndex >= 1 && modeIndex <= 4)
            {
                var macroOff_SetMode = new byte[] {
                   179, 1, modeIndex, 0, 0, // my mode index = modeIndex
                };

                // Stores 0 in the deflection variable, then pushes it through the same axis-write
                // sequence for X and then Y.
                var macroOff_DoSomethingA = new byte[] {
                   10,
                   113, varVirtualStickDeflection, 0, 0,
                   129, dstStickAxisXVarLocal, varVirtualStickDeflection, 156, dstStickAxisXVar, dstStickAxisXVarLocal, 155, varGlobalX, varLocalX, 9, 130, varVirtualStickDeflection, varLocalX, dstStickX, 0,
                   128, varVirtualStickDeflection,
                   113, varVirtualStickDeflection, 0, 0,
                   129, dstStickAxisYVarLocal, varVirtualStickDeflection, 156, dstStickAxisYVar, dstStickAxisYVarLocal, 155, varGlobalY, varLocalY, 9, 130, varVirtualStickDeflection, varLocalY, dstStickY, 0,
                   128, varVirtualStickDeflection,
                   4, 1, 0, 0,
                };

                // The last two bytes of the mode check are filled with this block's length, 47
                // bytes here, so the check skips exactly over it.
                macroOff_SetMode[macroOff_SetMode.Length - 2] = (byte)(macroOff_DoSomethingA.Length % 256);
                macroOff_SetMode[macroOff_SetMode.Length - 1] = (byte)(macroOff_DoSomethingA.Length / 256);

                result.Add(macroOff_SetMode);
                result.Add(macroOff_DoSomethingA);
            }

            var size = XBUtils.GetListRangeElementsTotalSize(ref result, 0, result.Count);

            // The offset is counted from the byte after the 3-byte goto and lands on startLength,
            // so InitDeflection is not repeated.
            var lengthToGoto = startLength - (size + 3);
            var lengthToGo_l = (byte)(lengthToGoto & 0xFF);
            var lengthToGo_h = (byte)((lengthToGoto >> 8) & 0xFF);

            result.Add(new byte[] {
                11, // CMD_GOTO
                lengthToGo_l, lengthToGo_h,
            });

            return result.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Builds the two-axis release. If locked relative axes exist, a loop runs first. Then both
        /// destination axes are written as 0 and the macro stops.
        /// </summary>
        static byte[] VirtualStickRelease(
            byte dstStickX,
            byte dstStickY,
            byte varGlobalX,
            byte varLocalX,
            byte varGlobalY,
            byte varLocalY,
            byte varVirtual
        )
        {
            // Same variable lookups and four-way nonzero condition as VirtualStickPress.
            var result = new List<byte[]>();

            var dstStickAxisXVar = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
            var dstStickAxisXVarLocal = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
            var dstStickAxisYVar = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);
            var dstStickAxisYVarLocal = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);

            var needLocalsCalculation = false;
            var preferredVirtualRelativeStickXLocal = GetVarGlobalLockedVirtualRelativeAxis(varGlobalX);
            var preferredVirtualRelativeStickYLocal = GetVarGlobalLockedVirtualRelativeAxis(varGlobalY);
            var preferredVirtualRelativeStickXLocalLocal = GetVarLocalLockedVirtualRelativeAxis(preferredVirtualRelativeStickXLocal);
            var preferredVirtualRelativeStickYLocalLocal = GetVarLocalLockedVirtualRelativeAxis(preferredVirtualRelativeStickYLocal);

            if (preferredVirtualRelativeStickXLocal != 0 && preferredVirtualRelativeStickXLocalLocal != 0 && preferredVirtualRelativeStickYLocal != 0 && preferredVirtualRelativeStickYLocalLocal != 0) { needLocalsCalculation = true; };

            var minimacroStart = new byte[] {
                7,
            }; result.Add(minimacroStart);

            // startLength is 1, so the loop below returns to the byte just after the leading 7.
            var startLength = minimacroStart.Length;
            if (needLocalsCalculation)
            {
                result.Add(SetVarGlobalToLocal(preferredVirtualRelativeStickXLocal, preferredVirtualRelativeStickXLocalLocal, 9));
                result.Add(SetVarGlobalToLocal(preferredVirtualRelativeStickYLocal, preferredVirtualRelativeStickYLocalLocal, 9));

                // The 6 in the 127 instruction equals the 3-byte 4, 1, 0 plus the 3-byte goto.
                // When that branch is taken, it lands on the zeroing block and leaves the loop.
                var returnModeCommand = new byte[]
                {
                    130, preferredVirtualRelativeStickXLocalLocal, preferredVirtualRelativeStickYLocalLocal,
                    127, preferredVirtualRelativeStickXLocalLocal, 0, 0, (byte)(6), (byte)(0),
                    4, 1, 0,
                }; result.Add(returnModeCommand);

                // This total includes the leading 7 but not the goto appended below.
                var macroOff_GotoLength = XBUtils.GetListRangeElementsTotalSize(ref result, 0, result.Count);

                var lengthToGoto = startLength - (macroOff_GotoLength + 3);
                var lengthToGo_l = (byte)(lengthToGoto & 0xFF);
                var lengthToGo_h = (byte)((lengthToGoto >> 8) & 0xFF);

                result.Add(new byte[] {
                    11, // CMD_GOTO
                    lengthToGo_l, lengthToGo_h,
                });
            }

            // Same axis-write sequence as the press builders, here writing 0 through varVirtual to
            // X and then Y.
            var doSomethingA = new byte[] {
                113, varVirtual, 0, 0,
                129, dstStickAxisXVarLocal, varVirtual, 156, dstStickAxisXVar, dstStickAxisXVarLocal, 155, varGlobalX, varLocalX, 9, 130, varVirtual, varLocalX, dstStickX, 0,
                128, varVirtual,

                113, varVirtual, 0, 0,
                129, dstStickAxisYVarLocal, varVirtual, 156, dstStickAxisYVar, dstStickAxisYVarLocal, 155, varGlobalY, varLocalY, 9, 130, varVirtual, varLocalY, dstStickY, 0,
                128, varVirtual,

                4, 1, 0,
             }; result.Add(doSomethingA);
            // Always the last byte of the release program.
            const byte CMD_STOP = 1;
            result.Add(new byte[] { CMD_STOP }); // stop macro

            return result.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Single-axis version of VirtualStickPress. The source and destination directions each
        /// decide whether a two-byte negation pair is a 139 form or 184, 184.
        /// </summary>
        public static byte[] VirtualDirectionPress(byte[] srcRadius, byte[] srcAxis, bool srcDirectionNegavite, byte dstStickAxis, bool dstDirectionNegavite, byte varGlobalAxis, byte varLocalAxis, JALRALIA_GAMEPAD_STICK_DEFLECTION dstStickCurve,
            byte varVirtualStickDeflection, byte modeIndex)
        {
            var result = new List<byte[]>();

            byte RS0 = 71;
            byte RS1 = 72;
            byte RS8 = 76;
            if (varVirtualStickDeflection == 7)
            {
                RS0 = 77;
                RS1 = 78;
                RS8 = 82;
            }

            byte negative = 139;
            var virtDeflection = varVirtualStickDeflection;
            byte negativeX = 139;
            // The destination pair negates RS0 rather than the deflection variable.
            var virtDeflectionX = RS0;
            if (!srcDirectionNegavite)
            {
                negative = 184;
                virtDeflection = 184;
            }
            if (!dstDirectionNegavite)
            {
                negativeX = 184;
                virtDeflectionX = 184;
            }

            var dstStickAxisVar = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickAxis);
            var dstStickAxisVarLocal = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickAxis);

            var needLocalsCalculation = false;
            var preferredVirtualRelativeStickXLocal = GetVarGlobalLockedVirtualRelativeAxis(varGlobalAxis);
            var preferredVirtualRelativeStickXLocalLocal = GetVarLocalLockedVirtualRelativeAxis(preferredVirtualRelativeStickXLocal);

            // The condition differs from the two-axis version: it checks varGlobalAxis and the
            // first lookup, not the local-local result.
            if ((varGlobalAxis != 0) && (preferredVirtualRelativeStickXLocal != 0)) { needLocalsCalculation = true; };

            result.Add(InitDeflection(ref dstStickCurve));
            var startLength = result.SelectMany(x => x).ToArray().Length;

            var calc_x_radius = new List<byte[]>();
            calc_x_radius.Add(srcAxis);
            calc_x_radius.Add(new byte[] {
                varVirtualStickDeflection, negative, virtDeflection,
                129, RS0, varVirtualStickDeflection,
                140, varVirtualStickDeflection, 2, 0,
                139, RS0,
            });
            calc_x_radius.Add(srcRadius);
            // The 37 and 25 exceed the two-axis 35 and 23 by 2. They also cover the destination
            // negation pair, which is 2 bytes in both forms.
            calc_x_radius.Add(new byte[] {
                RS8, 129, RS1, RS8,
                170, RS1, 4, 50,
                127, RS1, 0, 0, 37, 0,
                132, RS0, RS1,
                133, RS0, RS8,
                127, RS0, 0, 0, 25, 0,
                140, varVirtualStickDeflection, 2, 0,
                139, RS0,
                negativeX, virtDeflectionX,
                129, dstStickAxisVarLocal, RS0,
                156, dstStickAxisVar, dstStickAxisVarLocal,
                155, varGlobalAxis, varLocalAxis, 9,
                130, RS0, varLocalAxis, dstStickAxis, 0,
                128, RS0,
            });
            var calc_x_actual = calc_x_radius.SelectMany(x => x).ToArray();

            if (needLocalsCalculation)
            {
                result.Add(SetVarGlobalToLocal(preferredVirtualRelativeStickXLocal, preferredVirtualRelativeStickXLocalLocal, 9));
                // The 127 instruction skips calc_x_actual's length, the single axis block that
                // follows.
                result.Add(new byte[] {
                    127, preferredVirtualRelativeStickXLocalLocal, 1, 0, (byte)(calc_x_actual.Length % 256), (byte)(calc_x_actual.Length / 256),
                });
            }

            result.Add(calc_x_actual);

            var minimacroEnd = new byte[] {
                4, 4, 0,
            }; result.Add(minimacroEnd);

            // For shift modes 1 to 4, the patched length is 26 bytes: 1 + 4 + 15 + 2 + 4.
            if (modeIndex >= 1 && modeIndex <= 4)
            {
                var macroOff_SetMode = new byte[] {
                   179, 1, modeIndex, 0, 0, // my mode index = modeIndex
                };

                var macroOff_DoSomethingA = new byte[] {
                   10,
                   113, varVirtualStickDeflection, 0, 0,
                   129, dstStickAxisVarLocal, varVirtualStickDeflection, 156, dstStickAxisVar, dstStickAxisVarLocal, 155, varGlobalAxis, varLocalAxis, 9, 130, varVirtualStickDeflection, varLocalAxis, dstStickAxis, 0,
                   128, varVirtualStickDeflection,
                   4, 1, 0, 0,
                };

                macroOff_SetMode[macroOff_SetMode.Length - 2] = (byte)(macroOff_DoSomethingA.Length % 256);
                macroOff_SetMode[macroOff_SetMode.Length - 1] = (byte)(macroOff_DoSomethingA.Length / 256);

                result.Add(macroOff_SetMode);
                result.Add(macroOff_DoSomethingA);
            }

            var size = XBUtils.GetListRangeElementsTotalSize(ref result, 0, result.Count);

            // Returns to just past InitDeflection, as in the two-axis version.
            var lengthToGoto = startLength - (size + 3);
            var lengthToGo_l = (byte)(lengthToGoto & 0xFF);
            var lengthToGo_h = (byte)((lengthToGoto >> 8) & 0xFF);

            result.Add(new byte[] {
                11, // CMD_GOTO
                lengthToGo_l, lengthToGo_h,
            });

            return result.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Single-axis release. An optional loop exits through a 6-byte skip, then the axis is
        /// written as 0 and the macro stops.
        /// </summary>
        public static byte[] VirtualDirectionRelease(byte dstStickAxis, byte varGlobalAxis, byte varLocalAxis, byte varVirtual)
        {
            var result = new List<byte[]>();

            var dstStickAxisVar = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickAxis);
            var dstStickAxisVarLocal = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickAxis);

            var needLocalsCalculation = false;
            var preferredVirtualRelativeStickXLocal = GetVarGlobalLockedVirtualRelativeAxis(varGlobalAxis);
            var preferredVirtualRelativeStickXLocalLocal = GetVarLocalLockedVirtualRelativeAxis(preferredVirtualRelativeStickXLocal);

            // Both lookups must be nonzero for the loop to be emitted.
            if ((preferredVirtualRelativeStickXLocal != 0) && (preferredVirtualRelativeStickXLocalLocal != 0)) { needLocalsCalculation = true; };

            var minimacroStart = new byte[] { 7, }; result.Add(minimacroStart);

            var startLength = minimacroStart.Length;
            if (needLocalsCalculation)
            {
                result.Add(SetVarGlobalToLocal(preferredVirtualRelativeStickXLocal, preferredVirtualRelativeStickXLocalLocal, 9));

                // The 6 skips the 4, 1, 0 chunk and the 3-byte goto, landing on the zeroing block.
                var returnModeCommand = new byte[]
                {
                    127, preferredVirtualRelativeStickXLocalLocal, 0, 0, (byte)(6), (byte)(0),
                    4, 1, 0,
                }; result.Add(returnModeCommand);

                var macroOff_GotoLength = XBUtils.GetListRangeElementsTotalSize(ref result, 0, result.Count);

                // The goto returns to offset 1, just after the leading 7.
                var lengthToGoto = startLength - (macroOff_GotoLength + 3);
                var lengthToGo_l = (byte)(lengthToGoto & 0xFF);
                var lengthToGo_h = (byte)((lengthToGoto >> 8) & 0xFF);

                result.Add(new byte[] {
                    11, // CMD_GOTO
                    lengthToGo_l, lengthToGo_h,
                });
            }

            // Writes 0 through varVirtual to the destination axis using the same sequence as the
            // press builder.
            var doSomethingA = new byte[] {
                113, varVirtual, 0, 0,
                129, dstStickAxisVarLocal, varVirtual, 156, dstStickAxisVar, dstStickAxisVarLocal, 155, varGlobalAxis, varLocalAxis, 9, 130, varVirtual, varLocalAxis, dstStickAxis, 0,
                128, varVirtual,

                4, 1, 0,
             }; result.Add(doSomethingA);
            // Final byte of the release program.
            const byte CMD_STOP = 1;
            result.Add(new byte[] { CMD_STOP }); // stop macro

            return result.SelectMany(x => x).ToArray();
        }
    }
}
