/*
 * Builds byte-code macros for a virtual gamepad touchpad and for mouse-stick virtual global
 * buttons, each as a list of byte blocks that is flattened into one array. Jump operands are
 * patched once the lengths of the blocks they skip are known, and are stored as little-endian low
 * and high bytes. Backward loop jumps are negative, computed from the finished size. The mouse
 * manager registers virtual global buttons in a shared dictionary, emits one macro for five mode
 * levels through AddCustomMacrosToList, then registers zone buttons and compiles a zone macro for
 * each spring-mode level that has zone mappings.
 */
using System;
using JalraLia.NET.Common.Utils;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Infrastructure.KeyBindings.XBBindingDirectionalGroups;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.MacroCompilers;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtil;
using XBEliteWPF.ViewModels.Base;

namespace XBEliteWPF.MacroCompilers
{
    public static partial class MacroCompiler
    {

        /// <summary>
        /// Emits a two-finger pinch as one macro: release, two-finger touch-down and a per-step
        /// wait, then a repeating swipe block. After the swipe come optional mask-release checks, a
        /// remap block and an exit block whose jump goes back to the swipe. Zoom out swaps the
        /// finger registers and start positions. The ref lists are only read, and
        /// maskItemConditions, controllerTypeList and controllerBitmaskList are indexed in step, so
        /// the second and third need at least as many entries as the first.
        /// </summary>
        public static byte[] CompileVirtualGamepadTouchpadZoom(
        bool breakOnMaskRelease,
        ref List<MaskItemCondition> maskItemConditions,
        ref List<ControllerTypeEnum> controllerTypeList,
        ref List<Int32> controllerBitmaskList,
        GamepadButton gamepadButton,
        UInt64 swipeDurationInMs = 250,
        bool addReturn = false)
        {
            // Collects the macro as separate blocks so that sizes can be summed before the jump
            // operands are patched.
            List<byte[]> macroByteList = new List<byte[]>();

            // The swipe is split into 4 steps. With the default of 250 ms, each step is 62 ms. A
            // duration below 4 still gives one step.
            UInt16 durationPerStepMs = (UInt16)Math.Max(1UL, swipeDurationInMs / 4);

            //touch begin / move / release

            byte finger0X, finger0H, finger1X, finger1H, finger1Z, finger0Z;

            // Zoom out counts as the reversed gesture; every other button, zoom in included, takes
            // the forward layout.
            bool isGestureReversed = gamepadButton == GamepadButton.BTN_TOUCHPAD_ZOOM_OUT;

            // Gives the same result as isGestureReversed; the two fingers' X registers simply
            // trade places between directions.
            byte finger0XReg = (gamepadButton == GamepadButton.BTN_TOUCHPAD_ZOOM_OUT) ? (byte)115 : (byte)117;
            byte finger1XReg = isGestureReversed ? (byte)117 : (byte)115;

            // The start coordinates and second-finger values are fixed per direction; each pair is
            // written straight into the touch-down and remap blocks below.
            if (isGestureReversed)
            {
                finger0X = 192; finger0H = 0; finger1X = 0;
                finger1H = 3; finger1Z = 192; finger0Z = 6;

            }
            else
            {
                finger0X = 0; finger0H = 3; finger1X = 192;
                finger1H = 0; finger1Z = 128; finger0Z = 4;
            }

            //magic bias for 4 steps of swipe
            UInt16 stepSizeX = (UInt16)(576 / durationPerStepMs);
            // The second finger's Y register also depends on direction and is used only by the
            // remap block.
            byte finger1YReg = isGestureReversed ? (byte)125 : (byte)123;

            // Kept as one shared array because it is appended after every mask check and once more
            // at the very end; its length feeds the mask-jump operand.
            byte[] touch2FingersReleaseByteArray = CompileVirtualGamepadTouchpadTwoFingersRelease();

            // finger0X/finger0H and finger1Z/finger0Z are spliced in here, so the block is always
            // 28 bytes whatever the direction, which the backward-jump arithmetic depends on.
            byte[] touch_2_fingers_down = new byte[] {
                    0x71, 0x8F, 0xD7, 0x01, 0x71, 0x8E, finger0X, finger0H, 0x6D, 0x0, 0x80, 0x8E,
                    0x6E, 0x0, 0x80, 0x8F, 0x71, 0x90, finger1Z, finger0Z,
                    0x6F, 0x0, 0x80, 0x90, 0x70, 0x0, 0x80, 0x8F
                    };

            // A separate call, rather than the shared array, leads the macro, so that any touch
            // already active is released before the new press.
            macroByteList.Add(CompileVirtualGamepadTouchpadTwoFingersRelease());
            macroByteList.Add(touch_2_fingers_down);

            // The wait is stored low byte first, so 62 ms becomes 0x3E, 0x00. Because
            // durationPerStepMs is a UInt16 cast, per-step values above 65535 keep only their low
            // 16 bits.
            macroByteList.Add(new byte[] { 0x71, 0x92, (byte)(durationPerStepMs % 256), (byte)(durationPerStepMs / 256) });

            //jump macro size to waitMs()
            int touch_2_fingers_down_OffsetSize = macroByteList.SelectMany(x => x).ToArray().Length;

            // Starts at the offset computed just above, which is the target of the backward jump
            // in the exit block. Both fingers move by stepSizeX: with 250 ms it is 576 / 62 = 9,
            // with a 4 ms total it is 576, and once the step exceeds 576 ms the integer division
            // gives 0.
            byte[] swipe_x = new byte[]
            {
                    finger0XReg, 0x8E, (byte)(stepSizeX % 256), (byte)(stepSizeX / 256),
                    0x6D, 0x0, 0x80, 0x8E,
                    0x6E, 0x0, 0x80, 0x8F,

                    finger1XReg, 0x90, (byte)(stepSizeX % 256), (byte)(stepSizeX / 256),
                    0x6F, 0x0, 0x80, 0x90,
                    0x70, 0x0, 0x80, 0x8F
            };
            macroByteList.Add(swipe_x);

            ///mask - jump bit
            bool isValidMask = maskItemConditions.Count > 0 && XBUtils.IsMaskItemConditionsValid(maskItemConditions, controllerTypeList, controllerBitmaskList);
            // Mask checks are emitted only when asked for and when XBUtils accepts the whole
            // condition set; otherwise the swipe runs straight into the remap block.
            if (breakOnMaskRelease && isValidMask)
            {
                // Indexes controllerTypeList and controllerBitmaskList in parallel with the
                // conditions, so it advances for skipped conditions too.
                int controllerIndex = 0;
                foreach (MaskItemCondition maskItemCondition in maskItemConditions)
                {
                    int scanCodeIndex = -1;
                    // Gamepad conditions take their index from the button, tilt mode and this
                    // condition's controller type; keyboard and mouse conditions take it from the
                    // scan code, shifted down by one.
                    if (maskItemCondition.ControllerFamily.IsGamepad() && XBUtils.IsGamepadButtonIndexValid(maskItemCondition.GamepadButton, controllerTypeList[controllerIndex], maskItemCondition.IsTiltMode))
                    {
                        scanCodeIndex = (byte)XBUtils.GetGamepadButtonIndex(maskItemCondition.GamepadButton, controllerTypeList[controllerIndex], maskItemCondition.IsTiltMode);
                    }
                    else if (maskItemCondition.ControllerFamily.IsKeyboardOrMouse() && KeyScanCodeV2.IsPeripheralValid(maskItemCondition.KeyScanCode))
                    {
                        scanCodeIndex = (byte)(KeyScanCodeV2.GetIndex(maskItemCondition.KeyScanCode) - 1);
                    }

                    // A condition that matches neither branch emits no bytes, but the index still
                    // advances so the next condition reads the right list entries.
                    if (scanCodeIndex == -1)
                    {
                        ++controllerIndex;
                        continue;
                    }
                    // The controller bitmask goes in as two bytes, so only its low 16 bits count.
                    // The final operand is the release length plus one, so that a taken jump skips
                    // both the release block and the single 0x00 appended after it.
                    byte[] jump_if_mask = new byte[] { 0x13, (byte)(controllerBitmaskList[controllerIndex] % 256),
                    (byte)(controllerBitmaskList[controllerIndex] / 256), (byte)scanCodeIndex, 0x00, (byte)((touch2FingersReleaseByteArray.Length + 1) % 256),
                    (byte)((touch2FingersReleaseByteArray.Length + 1) / 256)};
                    ++controllerIndex;

                    // Each valid condition adds three blocks in this order: check, release,
                    // terminator. The jump operand assumes they stay adjacent.
                    macroByteList.Add(jump_if_mask);
                    macroByteList.Add(touch2FingersReleaseByteArray);
                    macroByteList.Add(new byte[] { 0x00 });
                }
            }

            // The last two bytes are placeholders for the jump over endArray and the exit block,
            // and are filled in below.
            byte[] remap_2_fingers_touch = new byte[] {
                    finger1YReg, 0x8E, finger1X, finger1H,
                    0x03, 0, 0x0B, 0, 0
                };
            byte[] endArray = new byte[] { 0x04, 0x04, 0x00 };
            // The last two bytes are overwritten with the backward jump once the total size is
            // known; the other 11 bytes are fixed.
            byte[] exit_remap_2_fingers_touch = new byte[] {
                    0x7D, 0x92, 0x01, 0x00, 0x07, 0x00,
                    0x75, 0x92, 0x01, 0x00, 0x0B, 0, 0
            };
            // endArray (3) plus exit block (13) gives 16, so the remap jump operand is 0x10, 0x00
            // and lands just past the exit block on the final release.
            remap_2_fingers_touch[remap_2_fingers_touch.Length - 2] = (byte)(
                (endArray.Length + exit_remap_2_fingers_touch.Length) % 256);
            remap_2_fingers_touch[remap_2_fingers_touch.Length - 1] = (byte)(
                (endArray.Length + exit_remap_2_fingers_touch.Length) / 256);

            macroByteList.Add(remap_2_fingers_touch);
            macroByteList.Add(endArray);

            // Measured before the exit block is appended, so the exit block's own length is added
            // separately on the next line.
            int macroSize = XBUtils.GetListRangeElementsTotalSize(ref macroByteList, 0, macroByteList.Count);

            // Yields a negative offset from the end of the exit block back to the start of
            // swipe_x. With no mask checks and release length R: offset R+32, size R+68, so R+32 −
            // (R+68+13) = −49, whatever R is.
            int jumpMacroSizeTotal = touch_2_fingers_down_OffsetSize - (macroSize + exit_remap_2_fingers_touch.Length);

            // Two's-complement bytes of the offset, so −49 becomes 0xCF, 0xFF.
            byte byteValueSizeLow = (byte)(jumpMacroSizeTotal & 0xFF);
            byte byteValueSizeHigh = (byte)((jumpMacroSizeTotal >> 8) & 0xFF);


            exit_remap_2_fingers_touch[exit_remap_2_fingers_touch.Length - 2] = byteValueSizeLow;
            exit_remap_2_fingers_touch[exit_remap_2_fingers_touch.Length - 1] = byteValueSizeHigh;

            // Must be appended only after its operand is patched, since the list holds the array
            // by reference and the final flatten copies its bytes.
            macroByteList.Add(exit_remap_2_fingers_touch);
            // The closing release follows the exit block, and the remap jump lands on it.
            macroByteList.Add(touch2FingersReleaseByteArray);

            // A trailing 0x00 is added only on request.
            if (addReturn)
            {
                macroByteList.Add(new byte[] { 0x00 });
            }

            return macroByteList.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Builds a looping one-finger press: eight bytes of setup run once, then a 30-byte body
        /// and endArray repeat through a backward jump to the end of the setup. The bitmask is
        /// written as two bytes, so only the low 16 bits count.
        /// </summary>
        private static byte[] VirtualOneFingerPress(UInt16 controllerIndexBitmask)
        {
            var macroByteList = new List<byte[]>()
            {
                new byte[] { 0x71, 0x93, 0x00, 0x00, 0x71, 0x95, 0x00, 0x00 }
            };
            // Length of the setup block, 8, which is where the loop jumps back to.
            var macroSize = macroByteList.SelectMany(x => x).ToArray().Length;

            var byteArray = new byte[]
            {
                0x26 , (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x94, 0x96, 0x9B,
                0x88, 0x94, 0x93, 0x07, 0x00, 0x81, 0x93, 0x94, 0x6D, 0x00, 0x80, 0x94,
                0x88, 0x96, 0x95, 0x07, 0x00, 0x81, 0x95, 0x96, 0x6E, 0x00, 0x80, 0x96
            };
            macroByteList.Add(byteArray);

            byte[] endArray = new byte[] { 0x04, 0x04, 0x00 };
            macroByteList.Add(endArray);

            // The +3 covers returnArray, which is not in the list yet. Worked: 8 − (8 + 30 + 3 +
            // 3) = −36, encoded as 0xDC, 0xFF.
            int jumpMacroSizeTotal = macroSize - (
                XBUtils.GetListRangeElementsTotalSize(ref macroByteList, 0, macroByteList.Count) + 3);
            byte byteValueSizeLow = (byte)(jumpMacroSizeTotal & 0xFF);
            byte byteValueSizeHigh = (byte)((jumpMacroSizeTotal >> 8) & 0xFF);

            byte[] returnArray = new byte[] { 0x0B, byteValueSizeLow, byteValueSizeHigh };
            macroByteList.Add(returnArray);

            return macroByteList.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Fixed 16-byte release sequence; only the two bitmask bytes vary with the caller.
        /// </summary>
        private static byte[] VirtualOneFingerRelease(UInt16 controllerIndexBitmask)
        {
            return new byte[]
            {
                0x07 , 0x26 , (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x94, 0x96, 0x9B, 0x6D, 0x00,
                0x80, 0x94, 0x6E, 0x00, 0x80, 0x96, 0x01
            };
        }

        /// <summary>
        /// Same layout as the one-finger press, with a 16-byte setup and a second 30-byte body for
        /// the other finger; both bodies sit inside the loop.
        /// </summary>
        private static byte[] VirtualTwoFingersPress(UInt16 controllerIndexBitmask)
        {
            var macroByteList = new List<byte[]>()
            {
                new byte[] { 0x71, 0x93, 0x00, 0x00, 0x71, 0x95, 0x00, 0x00, 0x71, 0x97, 0x00, 0x00, 0x71, 0x99,
                    0x00, 0x00 }
            };
            // The 16-byte setup length is the loop target.
            var macroSize = macroByteList.SelectMany(x => x).ToArray().Length;

            var byteArray1 = new byte[]
            {
                0x26 , (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x94, 0x96, 0x9B, 0x88, 0x94, 0x93,
                0x07, 0x00, 0x81, 0x93, 0x94, 0x6D, 0x00, 0x80, 0x94, 0x88, 0x96, 0x95, 0x07, 0x00, 0x81, 0x95,
                0x96, 0x6E, 0x00, 0x80, 0x96
            };
            var byteArray2 = new byte[]
            {
                0x28 , (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x98, 0x9A, 0x9C, 0x88, 0x98, 0x97,
                0x07, 0x00, 0x81, 0x97, 0x98, 0x6F, 0x00, 0x80, 0x98, 0x88, 0x9A, 0x99, 0x07, 0x00, 0x81, 0x99,
                0x9A, 0x70, 0x00, 0x80, 0x9A
            };
            // The two bodies are appended in this order, and the backward jump counts both.
            macroByteList.Add(byteArray1);
            macroByteList.Add(byteArray2);

            byte[] endArray = new byte[] { 0x04, 0x04, 0x00 };
            macroByteList.Add(endArray);

            // Worked: 16 − (16 + 30 + 30 + 3 + 3) = −66, encoded as 0xBE, 0xFF; inserting a block
            // anywhere changes this value.
            int jumpMacroSizeTotal = macroSize -
                (XBUtils.GetListRangeElementsTotalSize(ref macroByteList, 0, macroByteList.Count) + 3);
            byte byteValueSizeLow = (byte)(jumpMacroSizeTotal & 0xFF);
            byte byteValueSizeHigh = (byte)((jumpMacroSizeTotal >> 8) & 0xFF);

            byte[] returnArray = new byte[] { 0x0B, byteValueSizeLow, byteValueSizeHigh };
            macroByteList.Add(returnArray);

            return macroByteList.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Fixed release sequence in which the bitmask's low and high bytes appear three times;
        /// every occurrence has to come from the same value.
        /// </summary>
        private static byte[] VirtualTwoFingersRelease(UInt16 controllerIndexBitmask)
        {
            return new byte[]
            {
                0x07, 0x26, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x94, 0x96, 0x9D,
                0x88, 0x9B, 0x9D, 0x0E, 0x00, 0x71, 0x94, 0x00, 0x00, 0x6D, 0x00,
                0x80, 0x94, 0x26, (byte)(controllerIndexBitmask % 256), (byte)(
                (byte)(controllerIndexBitmask / 256)), 0x94, 0x96, 0x9B, 0x28, (byte)(
                (byte)(controllerIndexBitmask % 256)), (byte)(
                (byte)(controllerIndexBitmask / 256)), 0x98, 0x9A, 0x9C, 0x6D, 0x00,
                0x80, 0x94, 0x6E, 0x00, 0x80, 0x96, 0x6F, 0x00, 0x80, 0x98, 0x70, 0x00, 0x80, 0x9A, 0x01
            };
        }

        /// <summary>
        /// Represents a holder for a virtual global button/state position in virtual state array, for using in conditions.
        /// Virtual state index = ButtonIndex. Controller number = ControllerIndex
        /// </summary>
        private partial class VirtualGlobalButton : ZBindable
        {
            /// <summary>
            /// Later written into macros as two bytes (low, then high), so only values below 65536
            /// keep their meaning there.
            /// </summary>
            public UInt32 ButtonIndex { get; }
            public Byte ControllerIndex { get; }
            public VirtualGlobalButtonEnum VirtualGlobalButtonType { get; }
        }
        /// <summary>
        /// Registers the single Mouse activation button for this controller and returns false as
        /// soon as the dictionary rejects it.
        /// </summary>
        private static bool InitMouseStickVirtualGlobalButtons(ref VirtualGlobalButtonsDictionary virtualGlobalButtonsDictionary, byte controllerIndex)
        {
            //Activation pressed/released check
            //mouse_stick_active
            if (!virtualGlobalButtonsDictionary.InitVirtualGlobalButton(controllerIndex, VirtualGlobalButtonEnum.Mouse))
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Registers the five high-zone buttons in a fixed order and stops at the first one the
        /// dictionary rejects; the ones after it are not attempted.
        /// </summary>
        private static bool InitMouseStickZonesVirtualGlobalButtons(ref VirtualGlobalButtonsDictionary virtualGlobalButtonsDictionary, byte controllerIndex)
        {
            //__SpringMode ZONED movements__
            //mouse stick zone high
            if (!virtualGlobalButtonsDictionary.InitVirtualGlobalButton(controllerIndex, VirtualGlobalButtonEnum.MouseZoneHigh))
            {
                return false;
            }
            //mouse stick zone high right/left/up/down
            if (!virtualGlobalButtonsDictionary.InitVirtualGlobalButton(controllerIndex, VirtualGlobalButtonEnum.MouseZoneHighUp))
            {
                return false;
            }
            if (!virtualGlobalButtonsDictionary.InitVirtualGlobalButton(controllerIndex, VirtualGlobalButtonEnum.MouseZoneHighDown))
            {
                return false;
            }
            if (!virtualGlobalButtonsDictionary.InitVirtualGlobalButton(controllerIndex, VirtualGlobalButtonEnum.MouseZoneHighLeft))
            {
                return false;
            }
            if (!virtualGlobalButtonsDictionary.InitVirtualGlobalButton(controllerIndex, VirtualGlobalButtonEnum.MouseZoneHighRight))
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Compiles mouse Stick Virtual Global buttons ON reset.
        /// </summary>
        /// <param name="resetVirtualGlobalButtonList">List to use for compilation.</param>
        /// <returns>Reset macro bytes, or null if any button is invalid.</returns>
        private static byte[] CompileMouseVirtualGlobalButtonReset(ref List<VirtualGlobalButton> resetVirtualGlobalButtonList)
        {
            // A single invalid button makes the whole reset null, so callers check validity before
            // building the list; an empty list yields an empty array.
            if (resetVirtualGlobalButtonList.Any(x => !x.IsValid()))
            {
                return null;
            }

            // Each button becomes a five-byte record whose last two bytes are its index, low byte
            // first, and records keep the list's order.
            var returnMacroArrayOfArray = resetVirtualGlobalButtonList.Select(virtualGlobalButton => new byte[]
                {
                    0x40 , 0x00 , 0x00 , (byte)(virtualGlobalButton.ButtonIndex % 256),
                    (byte)(virtualGlobalButton.ButtonIndex / 256),
                }).ToList();
            return returnMacroArrayOfArray.SelectMany(x => x).ToArray();
        }


        /// <summary>
        /// Compiles mouse virtual global buttons data for each virtual state level.
        /// </summary>
        /// <param name="bindingCollection">Bindings collection.</param>
        /// <param name="virtualGlobalButtonsDictionary">virtualGlobalButtonsDictionary ref.</param>
        /// <param name="controllerType">Controller type for compilation.</param>
        /// <param name="controllerIndex">Controller index for compilation.</param>
        /// <param name="controllerProfile">Controller profile data ref.</param>
        /// <param name="macroCounter">MacroCounter ref.</param>
        /// <param name="totalMacroSizeError">TotalMacroSizeError ref.</param>
        /// <returns>Returns true on all ok.</returns>
        private static bool CompileMouseStickVirtualGlobalButtonManager(ref MainXBBindingCollection bindingCollection, ref VirtualGlobalButtonsDictionary virtualGlobalButtonsDictionary, ControllerTypeEnum controllerType, byte controllerIndex, ref BelsaZo.REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex)
        {
            // Anything but the Mouse controller type fails at once, before any button is
            // registered.
            if (controllerType != ControllerTypeEnum.Mouse)
            {
                return false;
            }

            List<byte[]> macroByteList = new List<byte[]>();

            // The Mouse buttons for all levels have to be registered before GetVirtualGlobalButton
            // is called below.
            if (!InitMouseStickVirtualGlobalButtons(ref virtualGlobalButtonsDictionary, controllerIndex))
            {
                Tracer.TraceWrite("CompileMouseStickVirtualGlobalButtonManager: InitMouseStickVirtualGlobalButtons failed");
                return false;
            }

            //Create Assist buttons lst for invalidate
            List<VirtualGlobalButton> invalidateVGBtnList = new List<VirtualGlobalButton>();

            // Builds five levels, 0 to 4, each a 23-byte group: 5-byte jmp, 5-byte jnz, 8-byte
            // reset and 5-byte indicate.
            for (byte i = 0; i <= 4; i++)
            {
                // The list is reused, so it is cleared and holds only this level's active button
                // when the reset is compiled.
                invalidateVGBtnList.Clear();

                VirtualGlobalButton active_vgb = virtualGlobalButtonsDictionary.GetVirtualGlobalButton(controllerIndex, VirtualGlobalButtonEnum.Mouse, i);
                // A missing or invalid button for any level stops the whole compile with no macro
                // added.
                if (active_vgb == null || !active_vgb.IsValid())
                {
                    return false;
                }

                invalidateVGBtnList.Add(active_vgb);

                //          [JNZ if mouse_settings == @_{0,1,2,...,7}]        
                //          [RESET        @_{0,1,2,...,7,8}]

                byte[] jmpLineArray = new byte[] { 0xB3,  0x03 , 0x00, 0x00, 0x00 };
                // The level number goes in the third byte; the jump operands stay zero until the
                // block lengths are known.
                byte[] jnzLineArray = new byte[] { 0xB3, 0x01, i, 0x00, 0x00 };

                var resetMacroByteList = new List<byte[]>();
                resetMacroByteList.Add(CompileMouseVirtualGlobalButtonReset(ref invalidateVGBtnList));
                // Appended to the reset records as a trailing jump whose operand is patched below.
                resetMacroByteList.Add(new byte[] { 0x0B, 0x00, 0x00});
                byte[] resetMacroByteArray = resetMacroByteList.SelectMany(x => x).ToArray();

                var indicateMacroByteList = new List<byte[]>();
                indicateMacroByteList.Add(new byte[] { 0x3F, 0x00, 0x00, (byte)(active_vgb.ButtonIndex % 256),
                    (byte)(active_vgb.ButtonIndex / 256), });
                byte[] indicateMacroByteListArray = indicateMacroByteList.SelectMany(x => x).ToArray();

                // The three patches chain the group: the jmp operand is the jnz length (5), the
                // jnz operand is the reset length (8), and the reset jump operand is the indicate
                // length (5).
                int macroSizeReady = jnzLineArray.Length;
                int macroResetSizeReady = resetMacroByteArray.Length;


                jmpLineArray[jmpLineArray.Length - 2] = (byte)(macroSizeReady % 256);
                jmpLineArray[jmpLineArray.Length - 1] = (byte)(macroSizeReady / 256);
                jnzLineArray[jnzLineArray.Length - 2] = (byte)(macroResetSizeReady % 256);
                jnzLineArray[jnzLineArray.Length - 1] = (byte)(macroResetSizeReady / 256);
                resetMacroByteArray[resetMacroByteArray.Length - 2] = (byte)(indicateMacroByteListArray.Length % 256);
                resetMacroByteArray[resetMacroByteArray.Length - 1] = (byte)(indicateMacroByteListArray.Length / 256);

                macroByteList.Add(jmpLineArray);
                macroByteList.Add(jnzLineArray);
                macroByteList.Add(resetMacroByteArray);
                macroByteList.Add(indicateMacroByteListArray);
            }

            //memory 
            byte[] returnArray = new byte[] { 0x04, 0x02, 0x00 };
            // The block between the last level group and the looping jump.
            macroByteList.Add(returnArray);

            //jump to end of MacroSize
            int gsc_macro_size = XBUtils.GetListRangeElementsTotalSize(ref macroByteList, 0, macroByteList.Count);
            // Loops back to offset zero from the end of the closing jump: 5 × 23 + 3 = 118 bytes
            // so far, so −(118 + 3) = −121, encoded as 0x87, 0xFF.
            int gsc_jumpMacroSizeTotal = 0 - (gsc_macro_size + 3);

            byte gsc_byteValueSizeLow = (byte)(gsc_jumpMacroSizeTotal & 0xFF);
            byte gsc_byteValueSizeHigh = (byte)((gsc_jumpMacroSizeTotal >> 8) & 0xFF);

            byte[] returnEndArray = new byte[] { 0x0B, gsc_byteValueSizeLow, gsc_byteValueSizeHigh };
            macroByteList.Add(returnEndArray);

            ///... Write macro ...
            ///Macro All
            byte[] macroArray = macroByteList.SelectMany(x => x).ToArray();


            // The list always holds the level groups and the return block, so this check always
            // passes here.
            if (macroArray.Length != 0)
            {
                byte[] filler_ar = new byte[1] { 0x00 };

                // A false result is treated as a size-limit failure; it is traced and the compile
                // is aborted.
                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref macroArray, ref filler_ar, ref slotMacroList,
                    ref currentMacroIndex, ref totalMacroSizeError, 0, 0, 0, 0, 0, 0, 0, 0, 161, 0, 0, 0, true, "skip"))
                {
                    JalraLia.NET.Common.Utils.Tracer.TraceWrite("CompileMouseStickVirtualGlobalButtonManager: TotalMacroSizeError!");
                    return false;
                }
            }

            // Zone buttons are registered only after the activation macro is added, and must exist
            // before any zone compile below looks them up by mode index.
            if (!InitMouseStickZonesVirtualGlobalButtons(ref virtualGlobalButtonsDictionary, controllerIndex))
            {
                Tracer.TraceWrite("CompileMouseStickVirtualGlobalButtonManager: InitMouseStickVirtualGlobalButtons failed");
                return false;
            }

            // Level 0 reads the base mouse group and levels 1 to 4 read
            // ShiftXBBindingCollections[0] to [3], so that list needs at least four entries.
            for (int i = 0; i <= 4; i++)
            {
                var mouseGroup = i == 0 ? bindingCollection.MouseDirectionalGroup :
                    bindingCollection.ShiftXBBindingCollections[i - 1].MouseDirectionalGroup;
                // A zone macro is built only for spring-mode groups that have some zone mapping;
                // other levels add nothing.
                if (mouseGroup.SpringMode)
                {
                    if (mouseGroup.IsAnyZoneAllowedVirtualMappingPresent || mouseGroup.IsAnyZoneDirectionalVirtualMappingPresent)
                    {
                        // A failure at any level aborts the rest, and macros already added for
                        // earlier levels stay in the profile lists.
                        if (!CompileMouseStickZonesVirtualGlobalButtonManager(ref mouseGroup, ref virtualGlobalButtonsDictionary, controllerType,
                            controllerIndex, ref controllerProfile, ref macroCounter, i, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex))
                        {
                            Tracer.TraceWrite("CompilePeripheral: CompileMouseStickVirtualGlobalButtonManager failed");
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Emits one zone-tracking macro for a single mode level: a one-time clear and init block,
        /// then a looping body. The body computes and smooths mouse deltas and sets the five
        /// high-zone buttons from comparisons with XHigh, then jumps back to the start of the loop.
        /// </summary>
        private static bool CompileMouseStickZonesVirtualGlobalButtonManager(ref MouseDirectionalGroup mouseGroup, ref VirtualGlobalButtonsDictionary virtualGlobalButtonsDictionary, ControllerTypeEnum controllerType, byte controllerIndex, ref BelsaZo.REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter, int modeIndex, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex)
        {
            // The controller's bit; for controllerIndex 3 it is 8, written as 0x08, 0x00.
            UInt16 controllerIndexBitmask = (UInt16)(1 << controllerIndex);
            if (controllerType != ControllerTypeEnum.Mouse)
            {
                return false;
            }

            //CHECK Ready for compile
            if (mouseGroup.XHigh == 0)
            {
                // A zero threshold counts as not ready; the caller treats this as a failure for
                // the whole compile.
                return false;
            }

            List<byte[]> macroByteList = new List<byte[]>();

            // These values are written into the macro as two bytes each, so only their low 16 bits
            // count.
            UInt32 noiseFilter = mouseGroup.NoiseFilter;
            UInt32 scaleFactorX = mouseGroup.ScaleFactorX;
            UInt32 scaleFactorY = mouseGroup.ScaleFactorY;
            UInt16 xHigh = mouseGroup.XHigh;

            // Runs once per macro start; its 40-byte length is the loop target used by the final
            // jump.
            byte[] mouse_high_touch_down_mouse_set_clear1 = new byte[] {
                //host console: clear 10ms timer 1
                0xB5,0x00,0x0A,0x00,
                //host console: clear 10ms timer 2
                0xB5,0x01,0x0A,0x00,
                //send to console:  mouse_set_clear = 1;
                0x9D ,(byte)((byte)controllerIndexBitmask % 256),((byte)((UInt32)controllerIndexBitmask / 256)),
                //call rx delegate to forced events
                0x8F,
                //save X
                0x9E ,(byte)((byte)controllerIndexBitmask % 256),((byte)((UInt32)controllerIndexBitmask / 256)),
                //move to finger capacity
                0x92,
                //INIT: mouse_xr = 0;
                0x71 ,0x90 ,0x00 ,0x00 ,
                //INIT: mouse_y = 0;
                0x71 ,0x96 ,0x00 ,0x00 ,
                //INIT: mouse_x = 0;
                0x71 ,0x93 ,0x00 ,0x00 ,
                //INIT: mouse_yr = 0;
                0x71 ,0x99 ,0x00 ,0x00 ,
                //INIT: mouse_wheel = 0;
                0x71 ,0x9D ,0x00 ,0x00 ,
                //INIT: mouse_hwheel = 0;
                0x71 ,0x9E ,0x00 ,0x00
            };
            macroByteList.Add(mouse_high_touch_down_mouse_set_clear1);

            // Equals the 40 bytes above and marks where each loop pass starts again.
            int macroSizeLayer2 = macroByteList.SelectMany(x => x).ToArray().Length;

            // The hard-coded jumps match the bytes after them: 0x0A skips the 10-byte conditional
            // block that follows, and 0x04 skips the 4-byte assignment. Resizing either block
            // means changing these constants. noiseFilter + 1 is stored as two bytes.
            byte[] mouse_high_touch_down_mouse_set_clear2 = new byte[] {
                0x9D ,(byte)((byte)controllerIndexBitmask % 256),((byte)((UInt32)controllerIndexBitmask / 256)), //send to console:  mouse_set_clear = 1;
                0x8E ,                                                  //save y
                0x9E ,(byte)((byte)controllerIndexBitmask % 256),((byte)((UInt32)controllerIndexBitmask / 256)), //save X
                0x91,                                                   //move to A64 size mapping
                0x81 , 0x90 , 0x8E , 0x83 , 0x90 , 0x8F , 0x7F , 0x90 , //mouse_xr =abs( (mouse_yr - mouse_y)) (*how less dy=mouse_yr - mouse_y, more scale factor of dx=mouse_xr - mouse_x)
                0x00 , 0x00 , //ignore next line jump line        
                0x07, 0x00 ,0x71 , 0x9D , 0x00 , 0x00 ,//mouse_wheel = 0;
                0x0B , 0x0A         , 0x00 , //goto continue next line below       

                0x7B , 0x9D ,
                (byte)((noiseFilter + 1) % 256), (byte)((noiseFilter + 1) / 256), //if mouse_wheel > (mouse_xr + 2)
                0x04 , 0x00 ,
                0x73 , 0x9D , 0x01 , 0x00 , //mouse_wheel = 1
                0x81 , 0x93 , 0x92 , 0x83 , 0x93 , 0x91 , 0x7F , 0x93 , //mouse_x =abs( (mouse_xr - mouse_x)) (*how less dy=mouse_xr - mouse_x, more scale factor of dx=mouse_xr - mouse_x)
                0x00 , 0x00 , //ignore next line jump line 
                0x07, 0x00 , 0x71 , 0x9E , 0x00 , 0x00 ,//mouse_hwheel = 0;
                0x0B , 0x0A         , 0x00 , //goto continue next line below   

                0x7B , 0x9E ,
                (byte)((noiseFilter + 1) % 256), (byte)((noiseFilter + 1) / 256), //if mouse_hwheel > (mouse_x + 2)
                0x04 , 0x00 ,
                0x73 , 0x9E , 0x01 , 0x00 //mouse_hwheel = 1
            };
            macroByteList.Add(mouse_high_touch_down_mouse_set_clear2);

            // The two SmoothingDelta blocks are added in this order, with false and then true;
            // their lengths are not fixed here, but the final backward jump absorbs them.
            byte[] smoothing_templateHead = SmoothingDelta(false, 10, noiseFilter);
            macroByteList.Add(smoothing_templateHead);

            byte[] smoothing_templateHead2 = SmoothingDelta(true, 10, noiseFilter);
            macroByteList.Add(smoothing_templateHead2);

            // The 0x02 operand skips exactly the next two bytes; the scale factor fills the last
            // two bytes, low byte first.
            byte[] smoothing_template2 = new byte[] {
                0x81 , 0x95 , 0x94 , 0x8C , 0x94 , 0x02 , 0x00 ,
                0x8A , 0x95 , 0x77 , 0x95 , (byte)(scaleFactorX % 256), (byte)(scaleFactorX / 256)

            };
            macroByteList.Add(smoothing_template2); ///template End

            // Same layout as the X template, with the Y registers and scaleFactorY.
            byte[] smoothing_template3 = new byte[] {
                0x81 , 0x98 , 0x97 , 0x8C , 0x97 , 0x02 , 0x00 ,   ///template Start
                0x8A , 0x98 , 0x77 , 0x98 , (byte)(scaleFactorY % 256), (byte)(scaleFactorY / 256), ///template End
            };
            macroByteList.Add(smoothing_template3);

           
            //high mode stick Zone: * zone_high, zone_high_up, zone_high_down, zone_high_left, zone_high_right
            List<VirtualGlobalButton> invalidateVGBtnList = new List<VirtualGlobalButton>();

            // The list is freshly created here, so the Clear has no effect.
            invalidateVGBtnList.Clear();

            // All five buttons are looked up for this mode level; they exist only if
            // InitMouseStickZonesVirtualGlobalButtons ran earlier.
            VirtualGlobalButton active_vgb = virtualGlobalButtonsDictionary.GetVirtualGlobalButton(controllerIndex, VirtualGlobalButtonEnum.MouseZoneHigh, (byte)modeIndex);
            VirtualGlobalButton up_vgb = virtualGlobalButtonsDictionary.GetVirtualGlobalButton(controllerIndex, VirtualGlobalButtonEnum.MouseZoneHighUp, (byte)modeIndex);
            VirtualGlobalButton down_vgb = virtualGlobalButtonsDictionary.GetVirtualGlobalButton(controllerIndex, VirtualGlobalButtonEnum.MouseZoneHighDown, (byte)modeIndex);
            VirtualGlobalButton left_vgb = virtualGlobalButtonsDictionary.GetVirtualGlobalButton(controllerIndex, VirtualGlobalButtonEnum.MouseZoneHighLeft, (byte)modeIndex);
            VirtualGlobalButton right_vgb = virtualGlobalButtonsDictionary.GetVirtualGlobalButton(controllerIndex, VirtualGlobalButtonEnum.MouseZoneHighRight, (byte)modeIndex);

            if (active_vgb == null || !active_vgb.IsValid() || up_vgb == null || !up_vgb.IsValid() ||
                down_vgb == null || !down_vgb.IsValid() ||
                left_vgb == null || !left_vgb.IsValid() ||
                right_vgb == null || !right_vgb.IsValid())
            {
                JalraLia.NET.Common.Utils.Tracer.TraceWrite("CompileMouseStickZonesVirtualGlobalButtonManager: GetVirtualGlobalButton failed");
                return false;
            }

            // Added in the order active, up, down, left, right, which is also the order of the
            // reset records.
            invalidateVGBtnList.Add(active_vgb);
            invalidateVGBtnList.Add(up_vgb);
            invalidateVGBtnList.Add(down_vgb);
            invalidateVGBtnList.Add(left_vgb);
            invalidateVGBtnList.Add(right_vgb);

            //Not proximity - > reset mouse vars
            byte[] jmpLineArray = new byte[] { 0xB3,  0x03 , 0x00, 0x00, 0x00 };
            // Carries the mode level, as in the activation macro; the zeros are patched below.
            byte[] jnzLineArray = new byte[] { 0xB3, 0x01, (byte)modeIndex, 0x00, 0x00 };

            var resetMacroByteList = new List<byte[]>();
            resetMacroByteList.Add(CompileMouseVirtualGlobalButtonReset(ref invalidateVGBtnList));
            resetMacroByteList.Add(new byte[] { 0x0B, 0x00, 0x00 });
            byte[] resetMacroByteArray = resetMacroByteList.SelectMany(x => x).ToArray();

            List<byte[]> macroHighZoneByteList = new List<byte[]>();
           

            //assigned macro
            byte[] highZoneGreaterX = new byte[]
                {
                    0x7B , 0x95 , (byte)(xHigh % 256), (byte)(xHigh / 256),
                    0x22 , 0x00 ,                                                           //if (mouse_x > xHigh)     //goto line jump strict                               
                    0x7B , 0x98 , (byte)(xHigh % 256), (byte)(xHigh / 256),
                    0x1C , 0x00 ,                                                           //if (mouse_y > xHigh) 

                    //deactivate
                    0x40 , 0x00 , 0x00 , (byte)(active_vgb.ButtonIndex % 256), (byte)(active_vgb.ButtonIndex / 256),
                    0x40 , 0x00 , 0x00 , (byte)(up_vgb.ButtonIndex % 256), (byte)(up_vgb.ButtonIndex / 256),
                    0x40 , 0x00 , 0x00 , (byte)(down_vgb.ButtonIndex % 256), (byte)(down_vgb.ButtonIndex / 256),
                    0x40 , 0x00 , 0x00 , (byte)(left_vgb.ButtonIndex % 256), (byte)(left_vgb.ButtonIndex / 256),
                    0x40 , 0x00 , 0x00 , (byte)(right_vgb.ButtonIndex % 256), (byte)(right_vgb.ButtonIndex / 256),
                    0x0B , 0x00, 0x00           //goto exit
                };
            // In highZoneGreaterX above, the fixed operands match the byte counts: 0x22 (34)
            // covers the second compare (6), five reset records (25) and the jump (3), and 0x1C
            // (28) covers the records plus the jump. Its trailing jump is patched to 5, the length
            // of this block.
            byte[] highZoneGreaterXFunction
                = new byte[] {
                    0x3F , 0x00 , 0x00 , (byte)(active_vgb.ButtonIndex % 256), (byte)(active_vgb.ButtonIndex / 256),
                };

            // The fixed 0x0D (13) skips the two reset records (10) and the jump (3); the jump
            // operand becomes 27, the length of the X function.
            byte[] highZoneGreaterLogicX = new byte[]
                {
                    0x7B , 0x95 , (byte)(xHigh % 256), (byte)(xHigh / 256),
                    0x0D , 0x00 ,                                                           //if (mouse_x > xHigh)                     
                    0x40 , 0x00 , 0x00 , (byte)(left_vgb.ButtonIndex % 256), (byte)(left_vgb.ButtonIndex / 256),
                    0x40 , 0x00 , 0x00 , (byte)(right_vgb.ButtonIndex % 256), (byte)(right_vgb.ButtonIndex / 256),
                    0x0B , 0x00, 0x00                                           //goto line jump continue   
                };
            // 27 bytes: 0x0D skips one five-byte pair plus the jump, and 0x0A skips the opposite
            // pair, so only one of left or right is set on each pass.
            byte[] highZoneGreaterLogicXFunction = new byte[]
                {
                    0x8C , 0x94 , 0x0D , 0x00 ,                                      //if ((mouse_X - xHigh))
                    0x3F , 0x00 , 0x00 , (byte)(left_vgb.ButtonIndex % 256), (byte)(left_vgb.ButtonIndex / 256),
                    0x40 , 0x00 , 0x00 , (byte)(right_vgb.ButtonIndex % 256), (byte)(right_vgb.ButtonIndex / 256),
                    0x0B , 0x0A , 0x00 ,                                         //goto line continue
                    0x40 , 0x00 , 0x00 , (byte)(left_vgb.ButtonIndex % 256), (byte)(left_vgb.ButtonIndex / 256),
                    0x3F , 0x00 , 0x00 , (byte)(right_vgb.ButtonIndex % 256), (byte)(right_vgb.ButtonIndex / 256)
                };

            // The same layout as the X logic on the Y register, with the up and down buttons.
            byte[] highZoneGreaterLogicY = new byte[] {
                  0x7B , 0x98 , (byte)(xHigh % 256), (byte)(xHigh / 256),
                  0x0D , 0x00 ,                                                           //if (mouse_y > xHigh)                     
                  0x40 , 0x00 , 0x00 , (byte)(up_vgb.ButtonIndex % 256), (byte)(up_vgb.ButtonIndex / 256),
                  0x40 , 0x00 , 0x00 , (byte)(down_vgb.ButtonIndex % 256), (byte)(down_vgb.ButtonIndex / 256),
                  0x0B , 0x00, 0x00                                           //goto line jump continue                 
                };
            // Mirrors the X function, with down taking the place of left and up the place of
            // right; the fixed offsets are the same.
            byte[] highZoneGreaterLogicYFunction = new byte[] {
                  0x8C , 0x97 , 0x0D , 0x00 ,                                      //if ((mouse_Y - xHigh))
                  0x3F , 0x00 , 0x00 , (byte)(down_vgb.ButtonIndex % 256), (byte)(down_vgb.ButtonIndex / 256),
                  0x40 , 0x00 , 0x00 , (byte)(up_vgb.ButtonIndex % 256), (byte)(up_vgb.ButtonIndex / 256),
                  0x0B , 0x0A , 0x00 ,                                         //goto line continue
                  0x40 , 0x00 , 0x00 , (byte)(down_vgb.ButtonIndex % 256), (byte)(down_vgb.ButtonIndex / 256),
                  0x3F , 0x00 , 0x00 , (byte)(up_vgb.ButtonIndex % 256), (byte)(up_vgb.ButtonIndex / 256)
                };

            // Done before flattening, since SelectMany copies bytes and later changes would be
            // lost.
            highZoneGreaterX[highZoneGreaterX.Length - 2] = (byte)(highZoneGreaterXFunction.Length % 256);
            highZoneGreaterX[highZoneGreaterX.Length - 1] = (byte)(highZoneGreaterXFunction.Length / 256);

            highZoneGreaterLogicX[highZoneGreaterLogicX.Length - 2] = (byte)(highZoneGreaterLogicXFunction.Length % 256);
            highZoneGreaterLogicX[highZoneGreaterLogicX.Length - 1] = (byte)(highZoneGreaterLogicXFunction.Length / 256);

            highZoneGreaterLogicY[highZoneGreaterLogicY.Length - 2] = (byte)(highZoneGreaterLogicYFunction.Length % 256);
            highZoneGreaterLogicY[highZoneGreaterLogicY.Length - 1] = (byte)(highZoneGreaterLogicYFunction.Length / 256);

            // Lengths 40 + 5 + 19 + 27 + 19 + 27 give a 137-byte zone block.
            byte[] jnzLineJumpMacro = new List<byte[]> { highZoneGreaterX,
                highZoneGreaterXFunction,
                highZoneGreaterLogicX, highZoneGreaterLogicXFunction,
                highZoneGreaterLogicY, highZoneGreaterLogicYFunction
            }.SelectMany(x => x).ToArray();

            macroHighZoneByteList.Add(jnzLineJumpMacro);
            // The list holds only the zone block, so this is a copy of it.
            byte[] jnzLineJumpMacroOut = macroHighZoneByteList.SelectMany(x => x).ToArray();

            // The same chaining as in the activation macro: jmp 5, jnz 28 (the reset length), and
            // the reset jump 137, which skips the whole zone block.
            jmpLineArray[jmpLineArray.Length - 2] = (byte)(jnzLineArray.Length % 256);
            jmpLineArray[jmpLineArray.Length - 1] = (byte)(jnzLineArray.Length / 256);
            jnzLineArray[jnzLineArray.Length - 2] = (byte)(resetMacroByteArray.Length % 256);
            jnzLineArray[jnzLineArray.Length - 1] = (byte)(resetMacroByteArray.Length / 256);
            resetMacroByteArray[resetMacroByteArray.Length - 2] = (byte)(
                jnzLineJumpMacroOut.Length % 256);
            resetMacroByteArray[resetMacroByteArray.Length - 1] = (byte)(
                jnzLineJumpMacroOut.Length / 256);

            macroByteList.Add(jmpLineArray);
            macroByteList.Add(jnzLineArray);
            macroByteList.Add(resetMacroByteArray);
            macroByteList.Add(jnzLineJumpMacroOut);

            //memory 
            byte[] mouse_memory2 = new byte[] {
                0x81 , 0x8F , 0x8E , 0x81 , 0x92 , 0x91
            };
            // The block that closes the loop body, just before the return block.
            macroByteList.Add(mouse_memory2);

            //return array
            byte[] returnArray = new byte[] { 0x04, 0x02, 0x00 };
            macroByteList.Add(returnArray);


            //jump to end of MacroSize
            int macroSize = XBUtils.GetListRangeElementsTotalSize(ref macroByteList, 0, macroByteList.Count);
            // The offset to the start of the loop body (byte 40), measured from the end of the
            // closing jump, which the +3 counts.
            int jumpMacroSizeTotal = macroSizeLayer2 - (macroSize + 3);

            // Two's-complement low and high bytes of the negative offset.
            byte byteValueSizeLow = (byte)(jumpMacroSizeTotal & 0xFF);
            byte byteValueSizeHigh = (byte)((jumpMacroSizeTotal >> 8) & 0xFF);

            byte[] returnEndArray = new byte[] { 0x0B, byteValueSizeLow, byteValueSizeHigh };
            macroByteList.Add(returnEndArray);


            ///... Write macro ...
            ///Macro All
            byte[] macroArray = macroByteList.SelectMany(x => x).ToArray();
            // The array always contains the fixed blocks, so this check always passes.
            if (macroArray.Length != 0)
            {
                byte[] filler_ar = new byte[1] { 0x00 };

                // The same argument pattern as the activation macro; a false result is traced and
                // the compile for this level stops.
                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref macroArray, ref filler_ar, ref slotMacroList,
                    ref currentMacroIndex, ref totalMacroSizeError, 0, 0, 0, 0, 0, 0, 0, 0, 161, 0, 0, 0, true, "skip"))
                {
                    JalraLia.NET.Common.Utils.Tracer.TraceWrite("CompileMouseStickZonesVirtualGlobalButtonManager: TotalMacroSizeError!");
                    return false;
                }
            }

            return true;
        }
    }
}
