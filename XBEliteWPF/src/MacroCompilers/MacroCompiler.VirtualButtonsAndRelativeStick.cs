/*
 * Builds byte sequences for macro programs: virtual gamepad button down and up records, a
 * button-press template guarded by mask conditions, virtual trigger press and release, motor
 * passthrough records, and relative stick movement with its reset routines. Most methods collect
 * small byte arrays in a List<byte[]>, patch length or offset fields once the sizes are known, and
 * flatten the list with SelectMany. Backward offsets come from
 * XBUtils.GetListRangeElementsTotalSize over everything emitted so far, so blocks must be added in
 * their final order before the closing block is computed. The per-axis variable slot numbers
 * returned by the lookup methods at the end also appear as literals in the reset routines, so the
 * two must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.MacroCompilers
{
    public static partial class MacroCompiler
    {
        #region Virtual Gamepad Button

        /// <summary>
        /// Emits a 5-byte button-down record: a fixed first byte, the low two bytes of the
        /// controller bitmask, the button, and a zero. Button values of 113 or more give null
        /// rather than a record.
        /// </summary>
        public static byte[] CompileVirtualGamepadButtonDown(byte virtualButton, byte controllerIndex = 15)
        {
            // Callers that read .Length on the result without a null check depend on virtualButton
            // staying below 113.
            if (virtualButton >= 113)
            {
                return null;
            }

            // Only bits 0..15 reach the record, because just the two low bytes are copied.
            // Example: controllerIndex 2 gives 4, written as 0x04,0x00; controllerIndex 15 gives
            // 32768 (the same value as 1 << 15), written as 0x00,0x80; an index of 16 or more
            // leaves both bytes zero.
            Int32 virtualGamepadButtonBitmask = 1 << controllerIndex;
            if (controllerIndex == 15)
            {
                virtualGamepadButtonBitmask = 32768;
            }

            // Layout: [0] record code, [1..2] bitmask, little-endian, [3] button, [4] zero. The
            // fixed length of 5 feeds the jump-length arithmetic in
            // VirtualDigitalButtonPressTemplateWithMask.
            byte[] macroBytes = new byte[5];
            macroBytes[0] = (byte)63;
            // BitConverter follows the host byte order, so index 0 is the low byte on
            // little-endian machines.
            var bitmaskBytes = BitConverter.GetBytes(virtualGamepadButtonBitmask);
            macroBytes[1] = bitmaskBytes[0];
            macroBytes[2] = bitmaskBytes[1];
            macroBytes[3] = virtualButton;
            macroBytes[4] = (byte) 0;

            return macroBytes;
        }

        /// <summary>
        /// Same 5-byte layout as CompileVirtualGamepadButtonDown, with a different record code.
        /// skipValidation lets button values of 113 or more through instead of returning null.
        /// </summary>
        public static byte[] CompileVirtualGamepadButtonUp(byte virtualButton, bool skipValidation = false, byte controllerIndex = 15)
        {
            if (!skipValidation && virtualButton >= 113)
            {
                return null;
            }

            Int32 virtualGamepadButtonBitmask = 1 << controllerIndex;
            if (controllerIndex == 15)
            {
                virtualGamepadButtonBitmask = 32768;
            }

            byte[] macroBytes = new byte[5];
            // This first byte is the only one that differs from the down record, so a release for
            // the same button and controller always has the same length as its press.
            macroBytes[0] = (byte)64;
            var bitmaskBytes = BitConverter.GetBytes(virtualGamepadButtonBitmask);
            macroBytes[1] = bitmaskBytes[0];
            macroBytes[2] = bitmaskBytes[1];
            macroBytes[3] = virtualButton;
            macroBytes[4] = (byte) 0;

            return macroBytes;
        }

        /// <summary>
        /// Layout: press record, begin block, then one entry per usable mask condition (optional
        /// shift-change guard, condition header, release record, zero terminator), a second begin
        /// block, and a closing block whose offset points back to the first begin block. The three
        /// ref lists are read, not modified, and are indexed in step with maskItemConditions.
        /// </summary>
        public static byte[] VirtualDigitalButtonPressTemplateWithMask(ref List<MaskItemCondition> maskItemConditions, ref List<ControllerTypeEnum> controllerTypeList, ref List<int> controllerBitmaskList, byte virtualButton, bool isMaskItem = false, bool breakOnShiftChange = false, byte modeIndex = 0)
        {
            // This 3-byte group is added twice, right after the press record and again before the
            // closing block. Both copies count toward the offset computed at the end.
            byte[] beginBlock = {
                (byte)4,
                (byte)4,
                (byte)0
            };

            List<byte[]> macroBytes = new List<byte[]>();

            // Called with the default controller index, so the press always targets bitmask 32768.
            // A virtualButton of 113 or more makes this null, and the following Length read has no
            // null check.
            byte[] gamepadPressCommand = CompileVirtualGamepadButtonDown(virtualButton);
            macroBytes.Add(gamepadPressCommand);
            macroBytes.Add(beginBlock);

            // Saved so the closing offset can land just past the press record instead of at byte
            // 0.
            Int32 gamepadPressCommandLength = gamepadPressCommand.Length;

            // When there are no conditions, or XBUtils rejects them as a set, only press, begin,
            // begin and the closing block are emitted.
            if (maskItemConditions.Count > 0 && XBUtils.IsMaskItemConditionsValid(maskItemConditions, controllerTypeList, controllerBitmaskList))
            {
                // controllerNumber indexes controllerTypeList and controllerBitmaskList in
                // parallel with the conditions, so both lists need at least as many entries as
                // maskItemConditions.
                int controllerNumber = 0;
                foreach (var maskCondition in maskItemConditions)
                {
                    // Stays at -1 only if neither the gamepad branch nor the keyboard/mouse branch
                    // accepts the condition. Both branches cast to byte, so an assigned index
                    // always falls in 0..255.
                    int gamepadButtonIndex = -1;
                    if (maskCondition.ControllerFamily.IsGamepad() && XBUtils.IsGamepadButtonIndexValid(maskCondition.GamepadButton, controllerTypeList[controllerNumber], maskCondition.IsTiltMode, false))
                    {
                        gamepadButtonIndex = (byte) XBUtils.GetGamepadButtonIndex(maskCondition.GamepadButton, controllerTypeList[controllerNumber], maskCondition.IsTiltMode, false);
                    }
                    else if (maskCondition.ControllerFamily.IsKeyboardOrMouse() && KeyScanCodeV2.IsPeripheralValid(maskCondition.KeyScanCode))
                    {
                        gamepadButtonIndex = (byte) (KeyScanCodeV2.GetIndex(maskCondition.KeyScanCode) - 1);
                    }

                    // Skipped conditions still advance controllerNumber, which keeps later
                    // conditions paired with their own controller type and bitmask.
                    if (gamepadButtonIndex == -1)
                    {
                        controllerNumber++;
                        continue;
                    }

                    // The guard is added only when both the flag is set and modeIndex is in 1..4.
                    // It is emitted once before each accepted condition, not once per macro.
                    if (breakOnShiftChange && modeIndex >= 1 && modeIndex <= 4)
                    {
                        // Fixed 8-byte group. Only the third byte varies, carrying modeIndex.
                        byte[] breakOnShiftChangeBytes = {
                            (byte)179,
                            (byte)1,
                            modeIndex,
                            (byte)3,
                            (byte)0,
                            (byte)11,
                            (byte)7,
                            (byte)0
                        };
                        macroBytes.Add(breakOnShiftChangeBytes);
                    }

                    byte[] maskTriggerConditionBytes;
                    // The longer header variant is used for mask items when
                    // App.ShortcutPressTimeInMs is above 100. Otherwise the short variant further
                    // down is used.
                    if (isMaskItem && App.ShortcutPressTimeInMs > 100)
                    {
                        // Counts the bytes after the 7-byte header through the entry's zero
                        // terminator: 14 trailing header bytes, the 5-byte release record and 1
                        // terminator, so 5 + 14 + 1 = 20.
                        int triggerMaskConditionLength = CompileVirtualGamepadButtonUp(virtualButton).Length + 14 + 1;
                        // Split into little-endian bytes. For 20 this gives low 20 and high 0.
                        byte getJumpLinesCountLow = (byte) (triggerMaskConditionLength & 0xFF);
                        byte getJumpLinesCountHigh = (byte) (triggerMaskConditionLength >> 8);

                        // Bytes 1..2 are the low 16 bits of this condition's controller bitmask,
                        // byte 3 the button or key index, and bytes 5..6 the length computed
                        // above. The 14 bytes after them are the ones counted by the + 14.
                        maskTriggerConditionBytes = new byte[]
                        {
                            (byte)19,
                            (byte)BitConverter.GetBytes(controllerBitmaskList[controllerNumber])[0],
                            (byte)BitConverter.GetBytes(controllerBitmaskList[controllerNumber])[1],
                            (byte)gamepadButtonIndex,
                            (byte)0,

                            getJumpLinesCountLow,
                            getJumpLinesCountHigh,

                            (byte)17,
                            (byte)48,
                            (byte)123,
                            (byte)48,

                            (byte)10,
                            (byte)0,
                            (byte)3,
                            (byte)0,

                            (byte)4,
                            (byte)70,
                            (byte)0,

                            (byte)4,
                            (byte)20,
                            (byte)0
                        };
                    }
                    else
                    {
                        // Same count for the short header, which has 3 trailing bytes: 5 + 3 + 1 =
                        // 9, encoded as 9,0.
                        int triggerMaskConditionLength = CompileVirtualGamepadButtonUp(virtualButton).Length + 3 + 1;
                        byte getJumpLinesCountLow = (byte) (triggerMaskConditionLength & 0xFF);
                        byte getJumpLinesCountHigh = (byte) (triggerMaskConditionLength >> 8);

                        maskTriggerConditionBytes = new byte[]
                        {
                            (byte)19,
                            (byte)BitConverter.GetBytes(controllerBitmaskList[controllerNumber])[0],
                            (byte)BitConverter.GetBytes(controllerBitmaskList[controllerNumber])[1],
                            (byte)gamepadButtonIndex,
                            (byte)0,

                            getJumpLinesCountLow,
                            getJumpLinesCountHigh,

                            (byte)4,
                            (byte)20,
                            (byte)0x0
                        };
                    }
                    // Advanced only here for accepted conditions, after both header variants have
                    // read the bitmask at the current index.
                    controllerNumber++;

                    macroBytes.Add(maskTriggerConditionBytes);

                    // Built again with the default controller index, so the release targets the
                    // same bitmask as the press record at the start.
                    byte[] gamepadReleaseCommand = CompileVirtualGamepadButtonUp(virtualButton);
                    if (gamepadReleaseCommand != null)
                    {
                        macroBytes.Add(gamepadReleaseCommand);
                    }
                    // Terminator for each condition entry, counted by the + 1 in the header
                    // length.
                    macroBytes.Add(new byte[] { 0x0 });
                    
                }
            }

            // The second begin block closes the condition section. It is included in the size
            // total below.
            macroBytes.Add(beginBlock);

            // Total bytes emitted so far, press record included. The closing block's own 3 bytes
            // are added separately below.
            Int32 listRangeElementsTotalSize = XBUtils.GetListRangeElementsTotalSize(ref macroBytes, 0, macroBytes.Count);
            // Worked case with no conditions: 5 + 3 + 3 = 11 bytes, so offset = 5 - (11 + 3) = -9.
            // Counted from the end of the 14-byte output, that lands at index 5, the first begin
            // block.
            int offset = gamepadPressCommandLength - (listRangeElementsTotalSize + 3);
            byte low = (byte)(offset & 0xFF);
            // The arithmetic shift keeps the sign, so -9 encodes as 0xF7,0xFF (16-bit two's
            // complement). Offsets beyond that range would be truncated.
            byte high = (byte)(offset >> 8 & 0xFF);

            byte[] endBlock = { (byte)11, low, high };
            macroBytes.Add(endBlock);

            // Flattens the pieces in list order, so their order is the order of the emitted
            // program.
            return macroBytes.SelectMany(x => x).ToArray();
        }

        #endregion
        #region Virtual Trigger

        /// <summary>
        /// Layout: optional locked-axis prefix, a 21-byte press value, a begin block, one 28-byte
        /// entry per usable mask condition, and a closing block whose offset points to byte 0 of
        /// the returned array, prefix included. The destination-axis variable slots all come from
        /// dstTrigger.
        /// </summary>
        public static byte[] VirtualTriggerPressWithMask(UInt16 controllerIndexBitmask, ref List<MaskItemCondition> maskItemConditions, ref List<ControllerTypeEnum> controllerTypeList, ref List<int> controllerBitmaskList, byte srcTrigger, byte dstTrigger, byte varVirtual)
        {
            List<byte[]> macroBytes = new List<byte[]>();

            // The two absolute-axis lookups return 0 for any command other than the six virtual
            // *_abs commands, and the zeros are written into the bytes unchanged.
            byte virtualLocalAbsoluteAxis = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstTrigger);
            byte virtualGlobalAbsoluteAxis = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstTrigger);
            byte virtualGlobalRelativeAxis = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstTrigger);
            byte virtualLocalRelativeAxis = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstTrigger);
            bool preservePreviousOutputValue = false;
            // The locked slot is derived from the global relative slot, and its local copy from
            // the locked slot. A zero from either lookup means no locked axis.
            byte lockedVirtualRelativeAxis = GetVarGlobalLockedVirtualRelativeAxis(virtualGlobalRelativeAxis);
            byte localLockedVirtualRelativeAxis = GetVarLocalLockedVirtualRelativeAxis(lockedVirtualRelativeAxis);

            // The prefix is emitted only when both the relative axis and its locked slot resolve
            // to nonzero values.
            if (virtualGlobalRelativeAxis != 0 && lockedVirtualRelativeAxis != 0)
            {
                preservePreviousOutputValue = true;
            }

            // Exactly 21 bytes. That length is written into the prefix below and must match if
            // bytes are added or removed. srcTrigger leads, followed by the controller bitmask.
            byte[] virtualTriggerPressValue = new byte[] {
                srcTrigger,
                BitConverter.GetBytes(controllerIndexBitmask)[0],
                BitConverter.GetBytes(controllerIndexBitmask)[1],
                varVirtual,
                (byte)129,
                virtualLocalAbsoluteAxis,
                varVirtual,
                (byte)156,
                virtualGlobalAbsoluteAxis,
                virtualLocalAbsoluteAxis,
                (byte)155,
                virtualGlobalRelativeAxis,
                virtualLocalRelativeAxis,
                (byte)9,
                (byte)130,
                varVirtual,
                virtualLocalRelativeAxis,
                dstTrigger,
                (byte)0,
                (byte)128,
                varVirtual
            };

            // The prefix copies the locked global slot into its local slot, then adds a 6-byte
            // group whose last two bytes carry the press value's length (21,0).
            if (preservePreviousOutputValue)
            {
                macroBytes.Add(SetVarGlobalToLocal(lockedVirtualRelativeAxis, localLockedVirtualRelativeAxis, 9));
                macroBytes.Add(new byte[]
                {
                    (byte)127,
                    localLockedVirtualRelativeAxis,
                    (byte)1,
                    (byte)0x0,
                    BitConverter.GetBytes(virtualTriggerPressValue.Length)[0],
                    BitConverter.GetBytes(virtualTriggerPressValue.Length)[1],
                });
            }

            // Added after the optional prefix, so the prefix's length field refers to this array.
            macroBytes.Add(virtualTriggerPressValue);

            // Same 3-byte begin group as in the button template. It separates the press value from
            // the condition entries.
            byte[] beginBlock = {
                (byte)4,
                (byte)4,
                (byte)0
            };
            macroBytes.Add(beginBlock);

            // Conditions are accepted and skipped exactly as in
            // VirtualDigitalButtonPressTemplateWithMask, with controllerNumber advancing on skips
            // as well.
            if (maskItemConditions.Count > 0 && XBUtils.IsMaskItemConditionsValid(maskItemConditions, controllerTypeList, controllerBitmaskList))
            {
                int controllerNumber = 0;
                foreach (var maskCondition in maskItemConditions)
                {
                    int gamepadButtonIndex = -1;
                    if (maskCondition.ControllerFamily.IsGamepad() && XBUtils.IsGamepadButtonIndexValid(maskCondition.GamepadButton, controllerTypeList[controllerNumber], maskCondition.IsTiltMode, false))
                    {
                        gamepadButtonIndex = (byte) XBUtils.GetGamepadButtonIndex(maskCondition.GamepadButton, controllerTypeList[controllerNumber], maskCondition.IsTiltMode, false);
                    }
                    else if (maskCondition.ControllerFamily.IsKeyboardOrMouse() && KeyScanCodeV2.IsPeripheralValid(maskCondition.KeyScanCode))
                    {
                        gamepadButtonIndex = (byte) (KeyScanCodeV2.GetIndex(maskCondition.KeyScanCode) - 1);
                    }

                    if (gamepadButtonIndex == -1)
                    {
                        controllerNumber++;
                        continue;
                    }

                    // 7-byte header. Bytes 1..2 hold the condition's controller bitmask and byte 3
                    // its index. The last two bytes start at zero and are patched with the body
                    // length below.
                    byte[] ifMaskStartBytes = {
                        (byte)19,
                        BitConverter.GetBytes(controllerBitmaskList[controllerNumber])[0],
                        BitConverter.GetBytes(controllerBitmaskList[controllerNumber])[1],
                        (byte)gamepadButtonIndex,
                        (byte)0,
                        (byte)0,
                        (byte)0
                    };

                    // Body of 21 bytes for each condition. It reads the virtual variable and
                    // writes the absolute axis, then dstTrigger, but does not touch the
                    // relative-axis slots the way the unconditional press value does.
                    byte[] mainBlockyBytes = {
                        (byte)4,
                        (byte)20,
                        (byte)0,
                        (byte)113,
                        varVirtual,
                        (byte)0,
                        (byte)0,
                        (byte)129,
                        virtualLocalAbsoluteAxis,
                        varVirtual,
                        (byte)156,
                        virtualGlobalAbsoluteAxis,
                        virtualLocalAbsoluteAxis,
                        dstTrigger,
                        (byte)0,
                        (byte)128,
                        varVirtual,
                        (byte)4,
                        (byte)1,
                        (byte)0,
                        (byte)0
                    };

                    // Fills the header's length field with the body size, 21,0, after the body
                    // array is built. If the body changes size, this stays correct on its own.
                    ifMaskStartBytes[ifMaskStartBytes.Length - 2] = BitConverter.GetBytes(mainBlockyBytes.Length)[0];
                    ifMaskStartBytes[ifMaskStartBytes.Length - 1] = BitConverter.GetBytes(mainBlockyBytes.Length)[1];

                    macroBytes.Add(ifMaskStartBytes);
                    macroBytes.Add(mainBlockyBytes);
                    controllerNumber++;
                }
            }

            // Covers the prefix, the press value, the begin block and every header/body pair.
            Int32 listRangeElementsTotalSize = XBUtils.GetListRangeElementsTotalSize(ref macroBytes, 0, macroBytes.Count);
            // Target is byte 0. Example with no prefix and no conditions: 21 + 3 = 24, offset =
            // -27 (0xE5,0xFF), and the output end at 27 minus 27 is 0.
            int offset = 0 - (listRangeElementsTotalSize + 3);
            byte low = (byte)(offset & 0xFF);
            byte high = (byte)(offset >> 8 & 0xFF);

            byte[] endBlock = { (byte)11, low, high };
            macroBytes.Add(endBlock);

            return macroBytes.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Layout: a one-byte lead, an optional locked-axis section ending in its own backward
        /// offset, a 24-byte value block, and a final single byte. Slot lookups match
        /// VirtualTriggerPressWithMask for the same dstTrigger.
        /// </summary>
        public static byte[] VirtualTriggerRelease(byte dstTrigger, byte varVirtual)
        {
            List<byte[]> macroBytes = new List<byte[]>();

            byte virtualLocalAbsoluteAxis = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstTrigger);
            byte virtualGlobalAbsoluteAxis = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstTrigger);
            byte virtualGlobalRelativeAxis = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstTrigger);
            byte virtualLocalRelativeAxis = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstTrigger);
            bool preservePreviousOutputValue = false;
            byte lockedVirtualRelativeAxis = GetVarGlobalLockedVirtualRelativeAxis(virtualGlobalRelativeAxis);
            byte localLockedVirtualRelativeAxis = GetVarLocalLockedVirtualRelativeAxis(lockedVirtualRelativeAxis);

            // This condition differs from the press method: it requires the locked slot and its
            // local copy to be nonzero, and does not check the global relative slot.
            if (lockedVirtualRelativeAxis != 0 && localLockedVirtualRelativeAxis != 0)
            {
                preservePreviousOutputValue = true;
            }

            // The lead byte's length is saved, so the locked section's offset can point just after
            // it.
            byte[] macroReleaseBytes = { (byte)7 };
            macroBytes.Add(macroReleaseBytes);
            int macroReleaseBytesLength = macroReleaseBytes.Length;

            // The locked section runs: copy the locked global slot to local, then a 9-byte group,
            // then a closing block pointing back to index 1.
            if (preservePreviousOutputValue)
            {
                macroBytes.Add(SetVarGlobalToLocal(lockedVirtualRelativeAxis, localLockedVirtualRelativeAxis, 9));
                // The 6,0 pair equals the 3-byte 4,1,0 group in this array plus the 3-byte closing
                // block that follows it.
                macroBytes.Add(new byte[]
                {
                    (byte)127,
                    localLockedVirtualRelativeAxis,
                    (byte)0,
                    (byte)0,
                    (byte)6,
                    (byte)0,
                    (byte)4,
                    (byte)1,
                    (byte)0
                });
                // Taken inside the branch, so the total covers only the lead byte, the copy block
                // and the 9-byte group.
                Int32 listRangeElementsTotalSize = XBUtils.GetListRangeElementsTotalSize(ref macroBytes, 0, macroBytes.Count);
                // offset = 1 - (total + 3). The end of the closing block minus that value is index
                // 1, the first byte after the lead.
                int offset = macroReleaseBytesLength - (listRangeElementsTotalSize + 3);
                byte low = (byte)(offset & 0xFF);
                byte high = (byte)(offset >> 8 & 0xFF);

                byte[] secondEndBlock = { (byte)11, low, high };
                macroBytes.Add(secondEndBlock);
            }

            // 24 bytes. Unlike the press value it sets the virtual variable from a literal instead
            // of reading srcTrigger, and it ends with a 4,1,0 group.
            byte[] virtualTriggerPressValue = new byte[] {
                (byte)113,
                varVirtual,
                (byte)0,
                (byte)0,
                (byte)129,
                virtualLocalAbsoluteAxis,
                varVirtual,
                (byte)156,
                virtualGlobalAbsoluteAxis,
                virtualLocalAbsoluteAxis,
                (byte)155,
                virtualGlobalRelativeAxis,
                virtualLocalRelativeAxis,
                (byte)9,
                (byte)130,
                varVirtual,
                virtualLocalRelativeAxis,
                dstTrigger,
                (byte)0,
                (byte)128,
                varVirtual,
                (byte)4,
                (byte)1,
                (byte)0
            };

            macroBytes.Add(virtualTriggerPressValue);

            // The closing single byte is added unconditionally after the value block.
            macroBytes.Add(new byte[] { (byte)1 });
            return macroBytes.SelectMany(x => x).ToArray();
        }

        #endregion

        #region Virtual Motor

        /// <summary>
        /// Fixed 27-byte record that reads srcMotor into one variable, compares it with the
        /// previous value, and writes dstMotor with a constant 0x7FFF mask. It ends with a begin
        /// block and an 11-plus-two-byte group whose offset bytes are literals, not computed.
        /// </summary>
        private static byte[] VirtualMotorPress(byte srcMotor, byte dstMotor, byte varVirtualPrev, byte varVirtualCur)
        {
            // The trailing 0xE9,0xFF pair is not derived from this array's length, so any change
            // to the array's size has to be matched by hand.
            byte[] virtualMotorPressValue = new byte[] {
                (byte)113,
                varVirtualPrev,
                (byte)0,
                (byte)0,
                srcMotor,
                0, (byte)128,
                varVirtualCur,
                (byte)136,
                varVirtualCur,
                varVirtualPrev,
                (byte)8,
                (byte)0,
                (byte)129,
                varVirtualPrev,
                varVirtualCur,
                dstMotor,
                (byte)0xff,
                (byte)0x7f,
                (byte)1,
                varVirtualCur,
                (byte)4,
                (byte)4,
                (byte)0,
                (byte)11,
                (byte)0xe9,
                (byte)0xff
            };

            return virtualMotorPressValue;
        }

        /// <summary>
        /// Seven bytes that write dstMotor with the same constant 0x7FFF mask as the press and a
        /// single 1 byte around a zero.
        /// </summary>
        private static byte[] VirtualMotorRelease(byte dstMotor)
        {
            byte[] virtualMotorReleaseValue = new byte[] {

                (byte)7,
                dstMotor,
                (byte)0xff,
                (byte)0x7f,
                (byte)1,
                0,
                (byte)0x1
            };

            return virtualMotorReleaseValue;
        }

        /// <summary>
        /// Same layout as VirtualMotorPress, except that bytes 17..18 carry the caller's 16-bit
        /// bitmask instead of 0x7FFF. Returns null for controller types that fail IsXboxEliteOrOne,
        /// so callers must handle null.
        /// </summary>
        private static byte[] VirtualTriggerMotorPress(ControllerTypeEnum controllerType, UInt16 bitmask, byte srcTriggerMotor, byte dstTriggerMotor, byte varVirtualPrev, byte varVirtualCur)
        {
            // The type check runs before anything is built, so no partial record is returned for
            // other controllers.
            if (!controllerType.IsXboxEliteOrOne())
            {
                return null;
            }

            // Also 27 bytes with the same fixed trailing offset pair, so the same size-locking
            // applies as in VirtualMotorPress.
            byte[] virtualTriggerMotorPressValue = new byte[] {
                (byte)113,
                varVirtualPrev,
                (byte)0,
                (byte)0,
                srcTriggerMotor,
                (byte)0,
                (byte)128,
                varVirtualCur,
                (byte)136,
                varVirtualCur,
                varVirtualPrev,
                (byte)8,
                (byte)0,
                (byte)129,
                varVirtualPrev,
                varVirtualCur,
                dstTriggerMotor,
                BitConverter.GetBytes(bitmask)[0],
                BitConverter.GetBytes(bitmask)[1],
                (byte)1,
                varVirtualCur,
                (byte)4,
                (byte)4,
                (byte)0,
                (byte)11,
                (byte)0xe9,
                (byte)0xff
            };

            return virtualTriggerMotorPressValue;
        }

        /// <summary>
        /// Release counterpart of VirtualTriggerMotorPress, with the bitmask in bytes 2..3. Returns
        /// null under the same controller-type check.
        /// </summary>
        private static byte[] VirtualTriggerMotorRelease(ControllerTypeEnum controllerType, UInt16 bitmask, byte dstTriggerMotor)
        {
            if (!controllerType.IsXboxEliteOrOne())
            {
                return null;
            }

            byte[] virtualTriggerMotorPressValue = new byte[] {
                (byte)7,
                dstTriggerMotor,
                BitConverter.GetBytes(bitmask)[0],
                BitConverter.GetBytes(bitmask)[1],
                (byte)1,
                (byte)0,
                (byte)0x1
            };

            return virtualTriggerMotorPressValue;
        }

        #endregion

        #region VirtualGamepadAxis

        /// <summary>
        /// Builds a relative move of one virtual stick axis or trigger by a signed amount. The
        /// steps are: add the amount to a temp slot, filter the result, compute overflow, clear
        /// small residue, then either write the trigger directly or rebalance both axes of a stick,
        /// and finally clear the restore, overflow and global error slots.
        /// </summary>
        public static byte[] CompileVirtualGamepadStickRelativeDirection(byte virtualStickCommand, int stickDirectionValue, bool skipCutStickDirectionValue = false, bool skipValidation = false)
        {
            // The cast is unchecked, so any byte value becomes a command. Validation below, or the
            // caller when skipValidation is set, is what keeps it meaningful.
            JALRALIA_GAMEPAD_BUTTON command = (JALRALIA_GAMEPAD_BUTTON)virtualStickCommand;
            if (!skipValidation)
            {
                if (virtualStickCommand >= 113)
                {
                    return null;
                }

                if (!IsVirtualStickDirection(command))
                {
                    return null;
                }
            }
            // A zero amount returns null even when validation is skipped, so callers must handle
            // null here.
            if (stickDirectionValue == 0)
            {
                return null;
            }
            // Clamping keeps the magnitude within 16 bits. Example: 40000 becomes 32767 and -50000
            // becomes -32768. When clamping is skipped, int.MinValue makes Math.Abs below throw
            // OverflowException.
            if (!skipCutStickDirectionValue)
            {
                if (stickDirectionValue > 32767)
                {
                    stickDirectionValue = 32767;
                }
                else if (stickDirectionValue < -32768)
                {
                    stickDirectionValue = -32768;
                }
            }
            // The sign is saved separately because only the magnitude is encoded. It later selects
            // the opcode pair at indexes 6..7.
            bool isStickDirectionPositive = stickDirectionValue >= 0;
            stickDirectionValue = Math.Abs(stickDirectionValue);

            // Four little-endian bytes of the magnitude. Example: -1000 gives a magnitude of 1000,
            // encoded as 0xE8,0x03,0x00,0x00.
            byte signedStickDirectionValue0 = (byte)(stickDirectionValue & 0xFF);
            byte signedStickDirectionValue1 = (byte)(stickDirectionValue >> 8 & 0xFF);
            byte signedStickDirectionValue2 = (byte)(stickDirectionValue >> 16 & 0xFF);
            byte signedStickDirectionValue3 = (byte)(stickDirectionValue >> 24 & 0xFF);

            // The slot lookups below are keyed by the m_get_* axis command. If StickGetAxisCommand
            // returns anything else, they yield 0.
            REWASD_MACRO_COMMAND stickAxis = StickGetAxisCommand(command);
            byte stickAbsoluteCommand = GetVirtualStickAbsoluteCommand(command);
            byte stickVar = GetVirtualStickVar(command);

            byte varGlobalDirection = GetVarGlobalVirtualStickRelativeAxis(command);
            byte varLocalDirection = GetVarLocalVirtualStickRelativeAxis(command);

            // Restore, overflow and temp slots for this axis. Left stick X, for example, uses 92,
            // 93 and 95, the same numbers hard-coded in ResetVirtualGamepadStickRelativeDirection.
            byte varRestore = GetVarVirtualStickRelativeAxisRestore(stickAxis);
            byte varOverflow = GetVarVirtualStickRelativeAxisOverflow(stickAxis);
            byte varLack = GetVarVirtualStickRelativeAxisLack(stickAxis);
            byte varTemp = GetVarVirtualStickRelativeAxisTemp(stickAxis);

            // Slots of the paired axis on the same stick. setVarTemp uses them so that moving one
            // axis also rebalances the other.
            REWASD_MACRO_COMMAND secondStickAxis = StickGetSecondAxisCommand(stickAxis);
            byte varOverflow2 = GetVarVirtualStickRelativeAxisOverflow(secondStickAxis);
            byte varLack2 = GetVarVirtualStickRelativeAxisLack(secondStickAxis);
            byte varTemp2 = GetVarVirtualStickRelativeAxisTemp(secondStickAxis);

            // Triggers have no second axis, so they take the shorter path at the end and skip the
            // two-axis overflow handling.
            bool isTriggerStick = command == JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftTrigger || command == JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightTrigger;

            // 61-byte main step: load the magnitude into varTemp, combine it with the global/local
            // relative slots, read the live axis into stickVar, fold in overflow, and zero
            // varOverflow. Indexes 6 and 7 are the only bytes rewritten afterwards.
            byte[] addDirectionRelativeVarTemp = {
                (byte)114,
                varTemp,
                signedStickDirectionValue0,
                signedStickDirectionValue1,
                signedStickDirectionValue2,
                signedStickDirectionValue3,
                (byte)139,
                varTemp,
                (byte)155,
                varGlobalDirection,
                varLocalDirection,
                (byte)9,
                (byte)130,
                varLocalDirection,
                varTemp,
                (byte)130,
                varRestore,
                varTemp,
                (byte)stickAxis,
                (byte)0,
                (byte)128,
                stickVar,
                (byte)130,
                stickVar,
                varTemp,
                (byte)129,
                varTemp,
                stickVar,
                (byte)129,
                varTemp2,
                varOverflow,
                (byte)140,
                varTemp,
                (byte)2,
                (byte)0,
                (byte)139,
                varTemp,
                (byte)140,
                varTemp2,
                (byte)2,
                (byte)0,
                (byte)139,
                varTemp2,
                (byte)130,
                varTemp,
                varTemp2,
                (byte)123,
                varTemp,
                (byte)255,
                (byte)128,
                (byte)6,
                (byte)0,
                (byte)114,
                varOverflow,
                (byte)0,
                (byte)0,
                (byte)0,
                (byte)0,
                (byte)130,
                stickVar,
                varOverflow,
            };

            // Positive amounts replace the 139,varTemp pair at indexes 6..7 with 0xB8,0xB8.
            // Negative amounts keep the original pair.
            if (isStickDirectionPositive)
            {
                addDirectionRelativeVarTemp[6] = (byte)0xB8;
                addDirectionRelativeVarTemp[7] = (byte)0xB8;
            }

            // initial phase
            List<byte[]> macroBytes = new List<byte[]>()
            {
                addDirectionRelativeVarTemp,
                FilterStickPosition(stickVar, varTemp),
                CalculateStickOverflow(stickVar, varOverflow, varTemp),
                ResetLocalVirtualGamepadStickRelativeErrorInternal(stickVar), //reset virtual stick relative error
                FilterStickPosition(stickVar, varTemp)
            };

            // Writes stickVar through the absolute command for this axis and stores back into the
            // global/local relative pair. It is used on both the trigger and stick paths.
            byte[] indentVarTempBytes = {
                stickAbsoluteCommand,
                (byte)0,
                (byte)128,
                stickVar,
                (byte)156,
                varGlobalDirection,
                varLocalDirection,
                (byte)4,
                (byte)2,
                (byte)0
            };

            // Stick path only. It runs before the absolute write, loading varLack from stickVar
            // and reading the second axis into varLack2.
            byte[] potentialRestoreNotOverflow = {
                (byte)129,
                varLack,
                stickVar,
                (byte)secondStickAxis,
                (byte)0,
                (byte)128,
                varLack2
            };

            // Stick path only. It runs after the absolute write and recomputes the lack/overflow
            // slots for this axis and then for the second axis, in that order.
            byte[] setVarTemp = {
                (byte)stickAxis,
                (byte)0,
                (byte)128,
                varTemp,
                (byte)131,
                varLack,
                varTemp,
                (byte)130,
                varOverflow,
                varLack,
                (byte)secondStickAxis,
                (byte)0,
                (byte)128,
                varTemp2,
                (byte)131,
                varLack2,
                varTemp2,
                (byte)130,
                varOverflow2,
                varLack2
            };

            // The order inside the stick branch matters: potentialRestoreNotOverflow must run
            // before indentVarTempBytes, because the write happens in between.
            if (isTriggerStick)
            {
                macroBytes.Add(indentVarTempBytes);
            }
            else
            {
                macroBytes.Add(potentialRestoreNotOverflow);
                macroBytes.Add(indentVarTempBytes);
                macroBytes.Add(setVarTemp);
            }

            // finish
            macroBytes.Add(ResetLocalVirtualGamepadStickRelativeErrorInternal(varRestore)); //reset virtual stick relative error
            // The restore slot is cleared on the line above, then the overflow slot here, both
            // with the default deadzone of 255. After that, every axis's global error is reset,
            // not only this one's.
            macroBytes.Add(ResetLocalVirtualGamepadStickRelativeErrorInternal(varOverflow)); //reset virtual stick relative error
            macroBytes.Add(ResetGlobalVirtualDirectionRelativeError()); //reset virtual stick relative error

            return macroBytes.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// 28-byte filter on stickVar using varTemp as scratch. The 13,0 after the 125 compare
        /// equals the 13 bytes that follow that group, and each 2,0 equals the two-byte 139,varTemp
        /// after it.
        /// </summary>
        private static byte[] FilterStickPosition(byte stickVar, byte varTemp)
        {
            byte[] filterLeftStickStandBy = new byte[] {
                (byte)129,
                varTemp,
                stickVar,
                (byte)140,
                stickVar,
                (byte)2,
                (byte)0,
                (byte)139,
                varTemp,
                (byte)125,
                varTemp,
                (byte)0,
                (byte)128,
                (byte)13,
                (byte)0,
                (byte)113,
                varTemp,
                (byte)255,
                (byte)0x7f,
                (byte)140,
                stickVar,
                (byte)2,
                (byte)0,
                (byte)139,
                varTemp,
                (byte)129,
                stickVar,
                varTemp,
            };

            List<byte[]> macroBytes = new List<byte[]>()
            {
                filterLeftStickStandBy
            };

            return macroBytes.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// 37-byte overflow step. It either zeroes varOverflow or stores the stick's excess in it.
        /// The 9,0 matches the 6-byte zeroing plus the 3-byte 11,13,0 group, and that 13 matches
        /// the bytes after it.
        /// </summary>
        private static byte[] CalculateStickOverflow(byte stickVar, byte varOverflow, byte varTemp)
        {
            byte[] filterLeftStickStandBy = new byte[] {
                (byte)129,
                varTemp,
                stickVar,
                (byte)140,
                stickVar,
                (byte)2,
                (byte)0,
                (byte)139,
                varTemp,
                (byte)123,
                varTemp,
                (byte)0,
                (byte)128,
                (byte)9,
                (byte)0,
                (byte)114,
                varOverflow,
                (byte)0,
                (byte)0,
                (byte)0,
                (byte)0,
                (byte)11,
                (byte)13,
                (byte)0,
                (byte)117,
                varTemp,
                (byte)255,
                (byte)0x7f,
                (byte)140,
                stickVar,
                (byte)2,
                (byte)0,
                (byte)139,
                varTemp,
                (byte)129,
                varOverflow,
                varTemp,
            };

            List<byte[]> macroBytes = new List<byte[]>()
            {
                filterLeftStickStandBy
            };

            return macroBytes.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// 46-byte routine that clears a slot once its magnitude is within the deadzone. The length
        /// fields are patched from the sizes of the sibling arrays, so editing any piece keeps the
        /// fields consistent.
        /// </summary>
        private static byte[] ResetLocalVirtualGamepadStickRelativeErrorInternal(byte varLocal, ushort deadzone = 255)
        {
            List<byte[]> macroBytes = new List<byte[]>();

            // Little-endian deadzone. The default 255 becomes 0xFF,0x00.
            byte deadzoneLow = (byte)(deadzone & 0xFF);
            byte deadzonetHigh = (byte)(deadzone >> 8 & 0xFF);

            byte[] resetVirtualStickRelativeVarReset = new byte[]
            {
                (byte)128,
                varLocal,
                (byte)0,
                (byte)0,
                (byte)0,
                (byte)0,
                (byte)0,
                (byte)0,
            };
            byte[] resetVirtualStickRelativeIfLess = new byte[]
            {
                (byte)140,
                varLocal,
                (byte)0,
                (byte)0,
            };
            byte[] resetVirtualStickRelativeSkipJump = new byte[]
            {
                (byte)138,
                varLocal,
                (byte)123,
                varLocal,
                deadzoneLow,
                deadzonetHigh,
                (byte)9,
                (byte)0,
                (byte)114,
                varLocal,
                (byte)0,
                (byte)0,
                (byte)0,
                (byte)0,
                (byte)11,
                (byte)2,
                (byte)0,
                (byte)137,
                varLocal,
                (byte)0xb,
                (byte)0,
                (byte)0,
            };
            byte[] resetVirtualStickRelativeEnd = new byte[]
            {
                (byte)123, varLocal,
                deadzoneLow,
                deadzonetHigh,
                (byte)6,
                (byte)0,
                (byte)114,
                varLocal,
                (byte)0,
                (byte)0,
                (byte)0,
                (byte)0
            };

            // Patched lengths: 4 + 22 + 12 = 38 at index 6 of the first piece, 22 at index 2 of
            // the second, and 12 at index 20 of the third. These are single bytes, so the pieces
            // together must stay under 256.
            resetVirtualStickRelativeVarReset[resetVirtualStickRelativeVarReset.Length - 2] = (byte)(resetVirtualStickRelativeIfLess.Length + resetVirtualStickRelativeSkipJump.Length + resetVirtualStickRelativeEnd.Length);
            resetVirtualStickRelativeIfLess[resetVirtualStickRelativeIfLess.Length - 2] = (byte)(resetVirtualStickRelativeSkipJump.Length);
            resetVirtualStickRelativeSkipJump[resetVirtualStickRelativeSkipJump.Length - 2] = (byte)(resetVirtualStickRelativeEnd.Length);

            macroBytes.Add(resetVirtualStickRelativeVarReset);
            macroBytes.Add(resetVirtualStickRelativeIfLess);
            macroBytes.Add(resetVirtualStickRelativeSkipJump);
            macroBytes.Add(resetVirtualStickRelativeEnd);

            return macroBytes.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Reads varGlobal into varTemp. If the value is within the deadzone it zeroes varTemp,
        /// then writes the value back to varGlobal. The 17,0 equals the 17 bytes that follow it,
        /// and the 9,0 covers the 6-byte zeroing plus the 3-byte store.
        /// </summary>
        private static byte[] ResetGlobalVirtualAxisRelativeErrorInternal(byte varGlobal, byte varTemp, ushort deadzone = 255)
        {
            List<byte[]> macroBytes = new List<byte[]>();

            byte deadzoneLow = (byte)(deadzone & 0xFF);
            byte deadzonetHigh = (byte)(deadzone >> 8 & 0xFF);

            byte[] resetGlobalVirtualAxis = new byte[]
            {
                (byte)155,
                varGlobal,
                varTemp,
                (byte)9,
                (byte)128,
                varTemp,
                (byte)0,
                (byte)0,
                (byte)0,
                (byte)0,
                (byte)17,
                (byte)0,
                (byte)138,
                varTemp,
                (byte)123,
                varTemp,
                deadzoneLow,
                deadzonetHigh,
                (byte)9,
                (byte)0,
                (byte)114,
                varTemp,
                (byte)0,
                (byte)0,
                (byte)0,
                (byte)0,
                (byte)156,
                varGlobal,
                varTemp
            };

            macroBytes.Add(resetGlobalVirtualAxis);

            return macroBytes.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Applies the global error reset to globals 10..15, each paired with the temp slot of the
        /// matching axis from GetVarVirtualStickRelativeAxisTemp (95, 100, 105, 110, 115, 120).
        /// </summary>
        private static byte[] ResetGlobalVirtualDirectionRelativeError(ushort virtualStickRelativeDeadzone = 255)
        {
            List<byte[]> macroBytes = new List<byte[]>();

            // Only the four stick axes receive the caller's deadzone.
            byte[] resetVirtualStickRelativeLeftX = ResetGlobalVirtualAxisRelativeErrorInternal(10, 95, virtualStickRelativeDeadzone);
            byte[] resetVirtualStickRelativeLeftY = ResetGlobalVirtualAxisRelativeErrorInternal(11, 100, virtualStickRelativeDeadzone);
            byte[] resetVirtualStickRelativeRightX = ResetGlobalVirtualAxisRelativeErrorInternal(12, 105, virtualStickRelativeDeadzone);
            byte[] resetVirtualStickRelativeRightY = ResetGlobalVirtualAxisRelativeErrorInternal(13, 110, virtualStickRelativeDeadzone);
            // The two trigger resets use the default 255 whatever virtualStickRelativeDeadzone is.
            byte[] resetVirtualStickRelativeLeftTrigger = ResetGlobalVirtualAxisRelativeErrorInternal(14, 115);
            byte[] resetVirtualStickRelativeRightTrigger = ResetGlobalVirtualAxisRelativeErrorInternal(15, 120);

            macroBytes.Add(resetVirtualStickRelativeLeftX);
            macroBytes.Add(resetVirtualStickRelativeLeftY);
            macroBytes.Add(resetVirtualStickRelativeRightX);
            macroBytes.Add(resetVirtualStickRelativeRightY);
            macroBytes.Add(resetVirtualStickRelativeLeftTrigger);
            macroBytes.Add(resetVirtualStickRelativeRightTrigger);

            return macroBytes.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// 90 bytes per axis: 8 + 10 + 46 + 26. A guarded block reads the axis, applies restore and
        /// overflow, clears small residue, then writes the axis and folds the local value back into
        /// the global before zeroing restore and overflow.
        /// </summary>
        private static byte[] ResetVirtualDirectionRelativeInternal(byte globalVar, byte localVar, byte restoreVar, byte overflowVar, byte tempVar, byte getStickCommand, byte setStickCommand, ushort deadzone = 255)
        {
            // Bytes 6..7 are filled below with the combined length of the three pieces that
            // follow.
            byte[] unknownCommandReset = {
                (byte)128,
                restoreVar,
                (byte)0,
                (byte)0,
                (byte)0,
                (byte)0,
                (byte)0,
                (byte)0
            };

            // Reads the axis into tempVar, then combines tempVar with overflowVar and restoreVar.
            byte[] fakeUnknownValuePress = {
                getStickCommand,
                (byte)0,
                (byte)128,
                tempVar,
                (byte)130,
                tempVar,
                overflowVar,
                (byte)131,
                tempVar,
                restoreVar,
            };

            // Placed between the read and the write in the list, so residue in tempVar is cleared
            // before the axis is written back.
            byte[] fakeUnknownValueRelease = ResetLocalVirtualGamepadStickRelativeErrorInternal(tempVar, deadzone);

            byte[] unknownCommandResetAfterMovement = {
                setStickCommand,
                (byte)0,
                (byte)128,
                tempVar,
                (byte)155,
                globalVar,
                localVar,
                (byte)9,
                (byte)131,
                localVar,
                restoreVar,
                (byte)156,
                globalVar,
                localVar,
                (byte)114,
                restoreVar,
                (byte)0,
                (byte)0,
                (byte)0,
                (byte)0,
                (byte)114,
                overflowVar,
                (byte)0,
                (byte)0,
                (byte)0,
                (byte)0
            };

            // 46 + 10 + 26 = 82, written as 0x52,0x00. This sum must cover exactly the pieces that
            // follow in the list.
            unknownCommandReset[6] = BitConverter.GetBytes(fakeUnknownValueRelease.Length + fakeUnknownValuePress.Length + unknownCommandResetAfterMovement.Length)[0];
            unknownCommandReset[7] = BitConverter.GetBytes(fakeUnknownValueRelease.Length + fakeUnknownValuePress.Length + unknownCommandResetAfterMovement.Length)[1];


            // The list order must match the program order assumed by the length in
            // unknownCommandReset.
            List<byte[]> macroBytes = new List<byte[]>()
            {
                unknownCommandReset,
                fakeUnknownValuePress,
                fakeUnknownValueRelease,
                unknownCommandResetAfterMovement
            };

            return macroBytes.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Runs the per-axis reset for all six axes, then the global error reset. Only the final
        /// global step uses virtualStickRelativeDeadzone; each per-axis call passes 255.
        /// </summary>
        public static byte[] ResetVirtualGamepadStickRelativeDirection(ushort virtualStickRelativeDeadzone = 255)
        {
            List<byte[]> macroBytes = new List<byte[]>();

            //                                                      globalVar  localVar  restoreVar  overflowVar  tempVar getStickCommand      setStickCommand
            byte[] resetVirtualStickRelativeDirectionLeftX =    ResetVirtualDirectionRelativeInternal(10,        91,        92,        93,          95,         23,                 99, 255);
            // The restore, overflow and temp columns must match the lookup tables below for the
            // same axis (97, 98 and 100 for left stick Y), because
            // CompileVirtualGamepadStickRelativeDirection writes to those slots.
            byte[] resetVirtualStickRelativeDirectionLeftY =    ResetVirtualDirectionRelativeInternal(11,        96,        97,        98,          100,        24,                 100, 255);
            byte[] resetVirtualStickRelativeDirectionRightX =   ResetVirtualDirectionRelativeInternal(12,        101,       102,       103,         105,        26,                 101, 255);
            byte[] resetVirtualStickRelativeDirectionRightY =   ResetVirtualDirectionRelativeInternal(13,        106,       107,       108,         110,        27,                 102, 255);
            byte[] resetVirtualStickRelativeDirectionLeftTrig = ResetVirtualDirectionRelativeInternal(14,        111,       112,       113,         115,        21,                  97, 255);
            byte[] resetVirtualStickRelativeDirectionRightTrig = ResetVirtualDirectionRelativeInternal(15,        116,       117,       118,         120,        22,                  98, 255);
            // Runs after all six per-axis resets, so it sees the globals they have just rewritten.
            byte[] resetVirtualStickRelativeErrorAbsolute = ResetGlobalVirtualDirectionRelativeError(virtualStickRelativeDeadzone);

            macroBytes.Add(resetVirtualStickRelativeDirectionLeftX);
            macroBytes.Add(resetVirtualStickRelativeDirectionLeftY);
            macroBytes.Add(resetVirtualStickRelativeDirectionRightX);
            macroBytes.Add(resetVirtualStickRelativeDirectionRightY);
            macroBytes.Add(resetVirtualStickRelativeDirectionLeftTrig);
            macroBytes.Add(resetVirtualStickRelativeDirectionRightTrig);
            macroBytes.Add(resetVirtualStickRelativeErrorAbsolute);

            return macroBytes.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Global slots 4..9 for the six absolute virtual axis commands. Any other command maps to
        /// 0, and callers write that 0 into the program unchanged.
        /// </summary>
        private static byte GetVarGlobalVirtualStickAbsoluteAxisByCommand(REWASD_MACRO_COMMAND command)
        {
            switch (command)
            {
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs:
                    return 4;
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs:
                    return 5;
                case REWASD_MACRO_COMMAND.m_virtual_right_stick_x_abs:
                    return 6;
                case REWASD_MACRO_COMMAND.m_virtual_right_stick_y_abs:
                    return 7;
                case REWASD_MACRO_COMMAND.m_virtual_left_trigger_abs:
                    return 8;
                case REWASD_MACRO_COMMAND.m_virtual_right_trigger_abs:
                    return 9;
                default:
                    return (byte)0;
            }
        }
        
        /// <summary>
        /// Local slots 127..132, in the same axis order as the global table. Unmatched commands map
        /// to 0.
        /// </summary>
        private static byte GetVarLocalVirtualStickAbsoluteAxisByCommand(REWASD_MACRO_COMMAND command)
        {
            switch (command)
            {
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs:
                    return 127;
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs:
                    return 128;
                case REWASD_MACRO_COMMAND.m_virtual_right_stick_x_abs:
                    return 129;
                case REWASD_MACRO_COMMAND.m_virtual_right_stick_y_abs:
                    return 130;
                case REWASD_MACRO_COMMAND.m_virtual_left_trigger_abs:
                    return 131;
                case REWASD_MACRO_COMMAND.m_virtual_right_trigger_abs:
                    return 132;
                default:
                    return (byte)0;
            }
        }

        /// <summary>
        /// Temp slots spaced five apart per axis, starting at 95. The same numbers are used as
        /// tempVar in the reset routines and as the partner of the global slots 10..15.
        /// </summary>
        private static byte GetVarVirtualStickRelativeAxisTemp(REWASD_MACRO_COMMAND virtualStickAxis)
        {
            switch (virtualStickAxis)
            {
                case REWASD_MACRO_COMMAND.m_get_left_stick_x:
                    return 95;
                case REWASD_MACRO_COMMAND.m_get_left_stick_y:
                    return 100;
                case REWASD_MACRO_COMMAND.m_get_right_stick_x:
                    return 105;
                case REWASD_MACRO_COMMAND.m_get_right_stick_y:
                    return 110;
                case REWASD_MACRO_COMMAND.m_get_left_trigger:
                    return 115;
                case REWASD_MACRO_COMMAND.m_get_right_trigger:
                    return 120;
                default:
                    return (byte)0;
            }
        }

        /// <summary>
        /// Restore slots start at 92 and step by 5, so each sits three below its axis's temp slot.
        /// The triggers use 112 and 117.
        /// </summary>
        private static byte GetVarVirtualStickRelativeAxisRestore(REWASD_MACRO_COMMAND virtualStickAxis)
        {
            switch (virtualStickAxis)
            {
                case REWASD_MACRO_COMMAND.m_get_left_stick_x:
                    return 92;
                case REWASD_MACRO_COMMAND.m_get_left_stick_y:
                    return 97;
                case REWASD_MACRO_COMMAND.m_get_right_stick_x:
                    return 102;
                case REWASD_MACRO_COMMAND.m_get_right_stick_y:
                    return 107;
                case REWASD_MACRO_COMMAND.m_get_left_trigger:
                    return 112;
                case REWASD_MACRO_COMMAND.m_get_right_trigger:
                    return 117;
                default:
                    return (byte)0;
            }
        }

        /// <summary>
        /// Overflow slots sit one above restore, from 93 to 118. Left trigger uses 113, the same
        /// number the button compilers use as their upper limit, though nothing in this code ties
        /// the two.
        /// </summary>
        private static byte GetVarVirtualStickRelativeAxisOverflow(REWASD_MACRO_COMMAND virtualStickAxis)
        {
            switch (virtualStickAxis)
            {
                case REWASD_MACRO_COMMAND.m_get_left_stick_x:
                    return 93;
                case REWASD_MACRO_COMMAND.m_get_left_stick_y:
                    return 98;
                case REWASD_MACRO_COMMAND.m_get_right_stick_x:
                    return 103;
                case REWASD_MACRO_COMMAND.m_get_right_stick_y:
                    return 108;
                case REWASD_MACRO_COMMAND.m_get_left_trigger:
                    return 113;
                case REWASD_MACRO_COMMAND.m_get_right_trigger:
                    return 118;
                default:
                    return (byte)0;
            }
        }

        #endregion
    }
}
