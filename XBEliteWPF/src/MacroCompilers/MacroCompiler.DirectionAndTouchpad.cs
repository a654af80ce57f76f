/*
 * Compiles input remappings into macro byte sequences: stick, gyro-tilt and trigger directions
 * become virtual-direction press and release blocks, and touchpad taps and swipes become fixed
 * byte blocks with computed lengths and offsets. Each public direction method checks the source
 * button and mapped target, then hands off to a private template. The template picks the axis
 * family and command code and delegates to press/release builders defined elsewhere in the partial
 * class. Touchpad methods start from the two-finger release block. Swipe methods collect chunks in
 * a list, patch length and offset fields once the sizes are known, and flatten the list into one
 * array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtil;
using BelsaZo;

namespace XBEliteWPF.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Builds the press block for a stick or gyro-tilt source mapped to a virtual stick
        /// direction or trigger, or returns null if any check fails. Axis bytes and sign come from
        /// the source button; the command code and the global flag come from the target scan code.
        /// </summary>
        private static byte[] DirectionToVirtualDirectionPressTemplate(ushort controllerIndexBitmask,
            bool isTiltMode,
            ushort keyScanCodeByte,
            JALRALIA_GAMEPAD_STICK_DEFLECTION gamepadStickDeflection,
            GamepadButton gamepadButton,
            byte modeIndex)
        {
            // Unlike the public caller, this also checks that the index is valid before it is
            // looked up.
            if (!(gamepadButton.IsAnyStickOrGyroTiltDirection()
                && KeyScanCodeV2.IsValidIndex(keyScanCodeByte)
                && KeyScanCodeV2.IsMappedVirtualGamepadDirection(keyScanCodeByte)))
            {
                return null;
            }

            // Each of these stays at its default when no branch below matches. Gyro-tilt sources
            // leave the stick axis bytes null and family 0.
            var isNegativeAxVar = false;
            var isVarGlobal = false;
            byte[] gsrvAxVar = null;
            byte varCmd = 0;
            byte axisVarFamily = 0;
            byte[] lsrvAxVar = null;

            // Resolves the mapped target. It is compared by Equals against each known virtual
            // direction and trigger below.
            var keyScanCodeTest = KeyScanCodeV2.GetKeyScanCodeByIndex(keyScanCodeByte);

            if (gamepadButton.IsLeftStickDirection())
            {
                axisVarFamily = 0x06;
                // The controller bitmask is split little-endian: 258 gives 2 (258 % 256) then 1
                // (258 / 256).
                lsrvAxVar = new byte[] { 0x19, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256) };
                if (gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT || gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT)
                {
                    gsrvAxVar = new byte[] { 0x17, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256) };
                }

                if (gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_UP || gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN)
                {
                    gsrvAxVar = new byte[] { 0x18, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256) };
                }

                // Left and down source directions are marked negative, while right and up keep the
                // default positive sign.
                if (gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT || gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN)
                {
                    isNegativeAxVar = true;
                }
            }

            // Same scheme as the left stick, with the right stick's own leading bytes and family
            // 0x07.
            if (gamepadButton.IsRightStickDirection())
            {
                axisVarFamily = 0x07;
                lsrvAxVar = new byte[] { 0x1C, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256) };
                if (gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT || gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT)
                {
                    gsrvAxVar = new byte[] { 0x1A, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256) };
                }

                if (gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_UP || gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN)
                {
                    gsrvAxVar = new byte[] { 0x1B, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256) };
                }

                if (gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT || gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN)
                {
                    isNegativeAxVar = true;
                }
            }

            // Gyro-tilt sources pass here without axis bytes. Stick sources pass only if one of
            // the four direction branches filled in the second axis array.
            if (!(gamepadButton.IsAnyGyroTiltDirection() || gsrvAxVar != null))
            {
                return null;
            }

            // Each target is handled by only one of the command-code branches, so their order does
            // not matter. For example, left-stick-left gives 99 and, from the next branch, sets
            // the global flag.
            if (Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonLeftStickUp) || Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonLeftStickDown))
            {
                varCmd = 100;
            }

            if (Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonLeftStickLeft) || Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonLeftStickRight))
            {
                varCmd = 99;
            }

            // The global flag depends on the target direction, so left and down targets set it no
            // matter which source button is used.
            if (Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonLeftStickLeft) || Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonLeftStickDown))
            {
                isVarGlobal = true;
            }

            if (Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonRightStickUp) || Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonRightStickDown))
            {
                varCmd = 102;
            }

            if (Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonRightStickLeft) || Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonRightStickRight))
            {
                varCmd = 101;
            }

            if (Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonRightStickLeft) || Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonRightStickDown))
            {
                isVarGlobal = true;
            }

            // Trigger targets get their own codes (97 and 98) and never set the global flag.
            if (Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonTriggerLeft))
            {
                varCmd = 97;
            }

            if (Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonTriggerRight))
            {
                varCmd = 98;
            }
            // A target that is none of the six known axes leaves the code at 0, and no block is
            // built.
            if (varCmd == 0)
            {
                return null;
            }

            // Both axis indices are looked up from the command code, while the release template
            // writes the same kind of indices as literals.
            var cmdIndex = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)varCmd);
            var relativeAxisIndexLocal = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)varCmd);

            // Gyro tilt takes a separate builder that uses the tilt mode, button and bitmask
            // instead of the stick axis bytes and family.
            if (XBEliteWPF.Utils.Extensions.GamepadButtonExtensions.IsAnyGyroTiltDirection(gamepadButton))
            {
                return GyroTiltVirtualDirectionPress(isTiltMode,
                    gamepadButton,
                    controllerIndexBitmask,
                    varCmd,
                    isVarGlobal,
                    cmdIndex,
                    relativeAxisIndexLocal,
                    gamepadStickDeflection,
                    modeIndex);
            }

            // Stick sources pass the axis bytes, sign and family picked above, along with the
            // command code, indices, deflection and mode index.
            return VirtualDirectionPress(lsrvAxVar,
                gsrvAxVar,
                isNegativeAxVar,
                varCmd,
                isVarGlobal,
                cmdIndex,
                relativeAxisIndexLocal,
                gamepadStickDeflection,
                axisVarFamily,
                modeIndex);
        }

        /// <summary>
        /// Builds the matching release block. It uses the same validation and command codes as the
        /// press template, plus literal axis indices and a family byte of 6, 7 or 8.
        /// </summary>
        private static byte[] DirectionToVirtualDirectionReleaseTemplate(
            bool isTiltMode,
            ushort keyScanCodeByte,
            GamepadButton gamepadButton)
        {
            if (!(gamepadButton.IsAnyStickOrGyroTiltDirection()
                && KeyScanCodeV2.IsValidIndex(keyScanCodeByte)
                && KeyScanCodeV2.IsMappedVirtualGamepadDirection(keyScanCodeByte)))
            {
                return null;
            }

            // All four stay 0 unless a branch below sets them. A 0 family or a 0 command makes the
            // method return null.
            byte varCmd = 0;
            byte relativeAxisIndex = 0;
            byte relativeAxisIndexLocal = 0;
            byte varFamily = 0;

            var keyScanCodeTest = KeyScanCodeV2.GetKeyScanCodeByIndex(keyScanCodeByte);

            // These checks run in order, so a gyro-tilt match sets 0x08 last and wins over a stick
            // family set earlier.
            if (gamepadButton.IsLeftStickDirection())
                varFamily = 0x06;

            if (gamepadButton.IsRightStickDirection())
                varFamily = 0x07;

            if (gamepadButton.IsAnyGyroTiltDirection())
                varFamily = 0x08;

            if (varFamily == 0)
                return null;

            // Each target sets three values together; for example, left-stick up/down gives
            // command 100, global index 11 and local index 96.
            if (Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonLeftStickUp) || Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonLeftStickDown))
            {
                varCmd = 100;
                relativeAxisIndex = 11;
                relativeAxisIndexLocal = 96;
            }

            if (Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonLeftStickLeft) || Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonLeftStickRight))
            {
                varCmd = 99;
                relativeAxisIndex = 10;
                relativeAxisIndexLocal = 91;
            }

            if (Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonRightStickUp) || Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonRightStickDown))
            {
                varCmd = 102;
                relativeAxisIndex = 13;
                relativeAxisIndexLocal = 106;
            }

            if (Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonRightStickLeft) || Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonRightStickRight))
            {
                varCmd = 101;
                relativeAxisIndex = 12;
                relativeAxisIndexLocal = 101;
            }

            if (Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonTriggerLeft))
            {
                varCmd = 97;
                relativeAxisIndex = 14;
                relativeAxisIndexLocal = 111;
            }

            if (Equals(keyScanCodeTest, KeyScanCodeV2.GamepadButtonTriggerRight))
            {
                varCmd = 98;
                relativeAxisIndex = 15;
                relativeAxisIndexLocal = 116;
            }

            // Returns null when the target is not a stick direction or trigger.
            if (varCmd == 0)
                return null;

            // Gyro tilt releases ignore the family byte; stick releases pass it through.
            if (gamepadButton.IsAnyGyroTiltDirection())
            {
                return GyroTiltVirtualDirectionRelease(isTiltMode, varCmd, relativeAxisIndex, relativeAxisIndexLocal);
            }

            return VirtualDirectionRelease(varCmd, relativeAxisIndex, relativeAxisIndexLocal, varFamily);
        }

        /// <summary>
        /// Public entry for direction presses. Besides the template's null cases, it returns null
        /// when the source is not a stick or tilt direction or the target is not a mapped virtual
        /// direction.
        /// </summary>
        public static byte[] CompileDirectionToVirtualDirectionPressBytes(ushort controllerIndexBitmask,
            bool isTiltMode,
            ushort mappedKeysByte,
            GamepadButton gamepadButton,
            JALRALIA_GAMEPAD_STICK_DEFLECTION gamepadStickDeflection,
            byte modeIndex = 0)
        {
            if (!gamepadButton.IsAnyStickOrGyroTiltDirection() || !KeyScanCodeV2.IsMappedVirtualGamepadDirection(mappedKeysByte))
            {
                return null;
            }

            // When the first horizontal point has a zero new value, both of its fields are copied
            // from the second point. This changes the deflection object passed in before it is
            // compiled.
            if (gamepadStickDeflection.HorizontalPoint[0].NewValue == 0)
            {
                gamepadStickDeflection.HorizontalPoint[0].TravelDistance = gamepadStickDeflection.HorizontalPoint[1].TravelDistance;
                gamepadStickDeflection.HorizontalPoint[0].NewValue = gamepadStickDeflection.HorizontalPoint[1].NewValue;
            }
            
            return DirectionToVirtualDirectionPressTemplate(controllerIndexBitmask, isTiltMode, mappedKeysByte, gamepadStickDeflection, gamepadButton, modeIndex);
        }

        /// <summary>
        /// Public entry for direction releases, with the same source and target checks as the press
        /// entry.
        /// </summary>
        public static byte[] CompileDirectionToVirtualDirectionReleaseBytes(bool isTiltMode,
            ushort mappedKeysByte,
            GamepadButton gamepadButton)
        {
            if (!gamepadButton.IsAnyStickOrGyroTiltDirection() || !KeyScanCodeV2.IsMappedVirtualGamepadDirection(mappedKeysByte))
            {
                return null;
            }

            return DirectionToVirtualDirectionReleaseTemplate(isTiltMode, mappedKeysByte, gamepadButton);
        }

        /// <summary>
        /// Returns the two-finger release block followed by a 16-byte tap block at a fixed position
        /// for the left, right or center tap. Any other button returns null.
        /// </summary>
        public static byte[] CompileVirtualGamepadTouchpadOneFingerPress(GamepadButton gamepadButton)
        {
            var ret = new List<byte[]>();
            //We don't have constant variable for the bytes for now so:
            byte fingerPositionX;
            byte fingerPositionY;
            switch (gamepadButton)
            {
                case GamepadButton.BTN_TOUCHPAD_TAP_LEFT:
                    fingerPositionX = 0x80;
                    fingerPositionY = 0x02;
                    break;
                case GamepadButton.BTN_TOUCHPAD_TAP_RIGHT:
                    fingerPositionX = 0;
                    fingerPositionY = 0x05;
                    break;
                case GamepadButton.BTN_TOUCHPAD_TAP_CENTER:
                    fingerPositionX = 0xC0;
                    fingerPositionY = 0x3;
                    break;
                default:
                    return null;
            }
            // The chosen X and Y bytes fill the third and fourth slots; every other byte in the
            // block is fixed. The result is 20 + 16 = 36 bytes.
            var touchpad = new byte[] {
                0x71, 0x8E, fingerPositionX, fingerPositionY,
                0x6D, 0x00, 0x80, 0x8E,
                0x71, 0x8F, 0xD7, 0x01,
                0x6E, 0x00, 0x80, 0x8F
            };
            // The release block goes first so that earlier touch state is cleared before the tap.
            ret.Add(CompileVirtualGamepadTouchpadTwoFingersRelease());
            ret.Add(touchpad);
            return ret.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Two-finger press: the 20-byte release block followed by a fixed 32-byte block, for 52
        /// bytes in all.
        /// </summary>
        public static byte[] CompileVirtualGamepadTouchpadTwoFingersPress()
        {
            var ret = new List<byte[]>();
            var touchpad = new byte[]
            {
                0x71, 0x8E, 0x80, 0x02,
                0x6D, 0x00, 0x80, 0x8E,
                0x71, 0x8F, 0xD7, 0x01,
                0x6E, 0x00, 0x80, 0x8F,
                0x71, 0x90, 0x00, 0x05,
                0x6F, 0x00, 0x80, 0x90,
                0x71, 0x91, 0xD7, 0x01,
                0x70, 0x00, 0x80, 0x91
            };
            ret.Add(CompileVirtualGamepadTouchpadTwoFingersRelease());
            ret.Add(touchpad);
            return ret.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Fixed 20-byte block that every touchpad press and swipe here emits before its own bytes.
        /// The swipe methods also reuse it as a bridge.
        /// </summary>
        public static byte[] CompileVirtualGamepadTouchpadTwoFingersRelease()
        {
            return new byte[] {
                0x71, 0x8E, 0x00, 0x00,
                0x6D, 0x00, 0x80, 0x8E,
                0x6E, 0x00, 0x80, 0x8E,
                0x6F, 0x00, 0x80, 0x8E,
                0x70, 0x00, 0x80, 0x8E,
            };
        }
        
        /// <summary>
        /// Builds a one-finger swipe from a start position to an end position over a stepped
        /// duration. Fields that hold lengths and a backward offset are patched in after the chunk
        /// sizes are known. When mask conditions apply, it inserts per-condition checks that run
        /// the release bridge.
        /// </summary>
        public static byte[] CompileVirtualGamepadTouchpadSwipeOneFinger(bool breakOnMaskRelease,
            ref List<MaskItemCondition> maskItemConditions,
            ref List<ControllerTypeEnum> controllerTypeList,
            ref List<int> controllerBitmaskList,
            GamepadButton gamepadButton,
            ulong swipeDurationInMs = 250,
            bool addReturn = false)
        {
            var ret = new List<byte[]>();

            byte fingerPositionX1 = 0;
            byte fingerPositionY1 = 0;
            byte fingerPositionX2 = 0;
            byte fingerPositionY2 = 0;
            bool useLeftTapVar = false; 
            ushort doubleMosLength = 0;
            byte fingerDown = 0;
            byte fingerUp = 0;
            // The duration is counted in units of 4 ms: 250 ms gives 62, and anything under 4 ms
            // is raised to 1 so the divisions below never divide by zero.
            ushort swipeDuration = (ushort)Math.Max(1UL, swipeDurationInMs / 4);

            Direction swipeDirection = Direction.Right;

            // There is no default case, so a button that is not a one-finger swipe falls back to
            // the initial Right direction.
            switch (gamepadButton)
            {
                case GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_UP:
                    swipeDirection = Direction.Up;
                    break;
                case GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_DOWN:
                    swipeDirection = Direction.Down;
                    break;
                case GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_LEFT:
                    swipeDirection = Direction.Left;
                    break;
                case GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_RIGHT:
                    swipeDirection = Direction.Right;
                    break;
            }

            // Each X/Y pair is used as a little-endian 16-bit value: Up runs from 0x02F2 to
            // 0x00BC. The per-step length is the distance divided by the steps.
            switch (swipeDirection)
            {
                case Direction.Up:
                    fingerPositionX1 = 0xF2;
                    fingerPositionY1 = 0x02;
                    fingerPositionX2 = 0xBC;
                    fingerPositionY2 = 0;
                    // With 62 steps, Up/Down gives (754 − 188) / 62 = 9 and Left/Right gives (1536
                    // − 384) / 62 = 18, using integer division.
                    doubleMosLength = (ushort)((0x2F2 - 0xBC) / swipeDuration);
                    useLeftTapVar = true;
                    break;
                case Direction.Down:
                    fingerPositionX1 = 0xBC;
                    fingerPositionY1 = 0;
                    fingerPositionX2 = 0xF2;
                    fingerPositionY2 = 0x02;
                    doubleMosLength = (ushort)((0x2F2 - 0xBC) / swipeDuration);
                    break;
                case Direction.Left:
                    fingerPositionX1 = 0;
                    fingerPositionY1 = 0x06;
                    fingerPositionX2 = 0x80;
                    fingerPositionY2 = 0x01;
                    doubleMosLength = (ushort)((0x600 - 0x180) / swipeDuration);
                    useLeftTapVar = true;
                    break;
                case Direction.Right:
                    fingerPositionX1 = 0x80;
                    fingerPositionY1 = 0x01;
                    fingerPositionX2 = 0;
                    fingerPositionY2 = 0x06;
                    doubleMosLength = (ushort)((0x600 - 0x180) / swipeDuration);
                    break;
            }
            // Up and Left use the first byte of each pair; Down and Right use the second.
            byte varGlobal = useLeftTapVar ? (byte)0x75 : (byte)0x73;
            byte varLocal = useLeftTapVar ? (byte)0x7B : (byte)0x7D;
            // Kept for reuse: it is the bridge after each mask check and the final chunk.
            byte[] prepareBridge = CompileVirtualGamepadTouchpadTwoFingersRelease();
            byte[] initCmds;

            // Vertical swipes place the moving finger in the second slot (0x8F) and horizontal
            // swipes in the first (0x8E). The other slot gets a fixed position.
            if (swipeDirection == Direction.Up || swipeDirection == Direction.Down)
            {
                fingerDown = 0x8F;
                fingerUp = 0x8E;

                initCmds = new byte[] {
                    0x71, fingerUp, 0xC0, 0x03,
                    0x6D, 0x00, 0x80, fingerUp,
                    0x71, fingerDown, fingerPositionX1, fingerPositionY1,
                    0x6E, 0x00, 0x80, fingerDown
                };
            }
            else
            {
                fingerDown = 0x8E;
                fingerUp = 0x8F;

                initCmds = new byte[] {
                    0x71, fingerDown, fingerPositionX1, fingerPositionY1,
                    0x6D, 0x00, 0x80, fingerDown,
                    0x71, fingerUp, 0xD7, 0x01,
                    0x6E, 0x00, 0x80, fingerUp
                };
            }

            // These first three chunks are 20 + 16 + 4 = 40 bytes in every direction. That size is
            // captured below as the loop anchor.
            ret.Add(CompileVirtualGamepadTouchpadTwoFingersRelease());
            ret.Add(initCmds);
            // The step count is written little-endian, so 62 gives 0x3E, 0x00.
            ret.Add(new byte[] { 0x71, 0x92, (byte)(swipeDuration % 256), (byte)(swipeDuration / 256) });

            // Flattened only to measure the size so far. The chunks themselves stay in the list.
            var randomCompiled = ret.SelectMany(x => x).ToArray();
            var swipeCtrlScriptTotalSize = randomCompiled.Length;

            byte[] c;

            // The repeated 12-byte section starts right after the 40-byte prefix. The step length
            // is written little-endian after the selected global byte.
            if (swipeDirection == Direction.Up || swipeDirection == Direction.Down)
            {
                c = new byte[] {
                    0x6D, 0x00, 0x80, fingerUp,
                    varGlobal, fingerDown, (byte)(doubleMosLength % 256), (byte)(doubleMosLength / 256),
                    0x6E, 0x00, 0x80, fingerDown,
                };
            }
            else
            {
                c = new byte[] {
                    varGlobal, fingerDown, (byte)(doubleMosLength % 256), (byte)(doubleMosLength / 256),
                    0x6D, 0x00, 0x80, fingerDown,
                    0x6E, 0x00, 0x80, fingerUp,
                };
            }

            ret.Add(c);

            // Mask checks are added only when a break is requested, at least one condition exists
            // and the helper accepts the conditions together with the parallel lists.
            var isMaskConditions = maskItemConditions.Count > 0 && XBUtils.IsMaskItemConditionsValid(maskItemConditions, controllerTypeList, controllerBitmaskList);

            if (breakOnMaskRelease && isMaskConditions)
            {
                // This index keeps the condition in step with the controller-type and bitmask
                // lists. Those lists need an entry for each condition, and the index moves forward
                // on both paths.
                int index = 0;
                foreach (var item in maskItemConditions)
                {
                    int keyIndex = -1;
                    // Both assignments cast to byte, so keyIndex can stay −1 only when neither
                    // branch applies.
                    if (item.ControllerFamily.IsGamepad() && XBUtils.IsGamepadButtonIndexValid(item.GamepadButton, controllerTypeList[index], item.IsTiltMode))
                    {
                        keyIndex = (byte)XBUtils.GetGamepadButtonIndex(item.GamepadButton, controllerTypeList[index], item.IsTiltMode);
                    }
                    else if (item.ControllerFamily.IsKeyboardOrMouse() && KeyScanCodeV2.IsPeripheralValid(item.KeyScanCode))
                    {
                        // The scan code's index is shifted down by one before the cast.
                        keyIndex = (byte)(KeyScanCodeV2.GetIndex(item.KeyScanCode) - 1);
                    }

                    // A condition with no usable key adds no bytes but still moves the index
                    // forward.
                    if (keyIndex == -1)
                    {
                        index++;
                        continue;
                    }

                    // The 7-byte check holds the controller bitmask, the key index and,
                    // little-endian, the bridge length plus one (21, so 0x15, 0x00). That covers
                    // the 20-byte bridge and the 0x00 that follows it. Each matched condition adds
                    // 28 bytes.
                    var ja = new byte[] {
                        0x13, (byte)(controllerBitmaskList[index] % 256), (byte)(controllerBitmaskList[index] / 256), (byte)keyIndex, 0x00, (byte)((prepareBridge.Length + 1) % 256), (byte)((prepareBridge.Length + 1) / 256)
                    };
                    index++;

                    ret.Add(ja);
                    ret.Add(prepareBridge);
                    ret.Add(new byte[] { 0x00 });
                }
            }

            // The last two bytes are placeholders, filled in with a length just below.
            var touchpad = new byte[] {
                varLocal, fingerDown, fingerPositionX2, fingerPositionY2, 0x03, 0x00, 0x0B, 0x00, 0x00
            };
            var restOfTheCommand = new byte[] {
                0x04, 0x04, 0x00
            };
            var endCmds = new byte[] {
                0x7D, 0x92, 0x01, 0x00, 0x07, 0x00,
                0x75, 0x92, 0x01, 0x00, 0x0B, 0x00,
                0x00
            };

            // Set to the sizes of the two following chunks, 3 + 13 = 16, so 0x10, 0x00.
            touchpad[touchpad.Length - 2] = (byte)((restOfTheCommand.Length + endCmds.Length) % 256);
            touchpad[touchpad.Length - 1] = (byte)((restOfTheCommand.Length + endCmds.Length) / 256);

            ret.Add(touchpad);
            ret.Add(restOfTheCommand);

            // The size of every chunk gathered so far, as returned by the helper. It includes any
            // mask-check chunks.
            var invalidateStartEndTestRangeCommandLen = XBUtils.GetListRangeElementsTotalSize(ref ret, 0, ret.Count);
            // A negative backward offset from the end of the closing chunk to the start of the
            // repeated section. Without mask checks: 40 − (64 + 13) = −37, and 77 − 37 = 40. Each
            // mask check moves it back 28 more.
            var mosLen = (swipeCtrlScriptTotalSize - (invalidateStartEndTestRangeCommandLen + endCmds.Length));

            // Written as 16-bit two's complement little-endian: −37 becomes 0xDB, 0xFF because the
            // shift is arithmetic.
            var a = (byte)(mosLen & 0xff);
            var b = (byte)((mosLen >> 8) & 0xff);

            endCmds[endCmds.Length - 2] = a;
            endCmds[endCmds.Length - 1] = b;

            // With no mask checks and no return byte, the result is 77 + 20 = 97 bytes.
            ret.Add(endCmds);
            ret.Add(prepareBridge);
            // The extra 0x00 is added only on request and is not counted in any offset above.
            if (addReturn)
            {
                ret.Add(new byte[] { 0x00 });
            }

            // All chunks are joined in the order they were added.
            var retArray = ret.SelectMany(x => x).ToArray();

            return retArray;
        }

        /// <summary>
        /// Two-finger version of the one-finger swipe, built with the same chunk order, step math,
        /// mask checks and offset patching. It drives a second finger slot (0x90 or 0x91) alongside
        /// the moving one.
        /// </summary>
        public static byte[] CompileVirtualGamepadTouchpadSwipeTwoFingers(bool breakOnMaskRelease,
            ref List<MaskItemCondition> maskItemConditions,
            ref List<ControllerTypeEnum> controllerTypeList,
            ref List<int> controllerBitmaskList,
            GamepadButton gamepadButton,
            ulong swipeDurationInMs = 250,
            bool addReturn = false)
        {
            var ret = new List<byte[]>();

            byte fingerPositionX1 = 0;
            byte fingerPositionY1 = 0;
            byte fingerPositionX2 = 0;
            byte fingerPositionY2 = 0;
            bool useLeftTapVar = false;
            ushort doubleMosLength = 0;
            byte fingerDown = 0;
            byte fingerUp = 0;
            byte fingerThreeDown = 0;
            // Same 4 ms units and minimum of 1 as the one-finger swipe; non-swipe buttons again
            // default to Right.
            ushort swipeDuration = (ushort)Math.Max(1UL, swipeDurationInMs / 4);

            Direction swipeDirection = Direction.Right;

            switch (gamepadButton)
            {
                case GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_UP:
                    swipeDirection = Direction.Up;
                    break;
                case GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_DOWN:
                    swipeDirection = Direction.Down;
                    break;
                case GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_LEFT:
                    swipeDirection = Direction.Left;
                    break;
                case GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_RIGHT:
                    swipeDirection = Direction.Right;
                    break;
            }

            switch (swipeDirection)
            {
                case Direction.Up:
                    fingerPositionX1 = 0xF2;
                    fingerPositionY1 = 0x02;
                    fingerPositionX2 = 0xBC;
                    fingerPositionY2 = 0;
                    doubleMosLength = (ushort)((0x2F2 - 0xBC) / swipeDuration);
                    useLeftTapVar = true;
                    break;
                case Direction.Down:
                    fingerPositionX1 = 0xBC;
                    fingerPositionY1 = 0;
                    fingerPositionX2 = 0xF2;
                    fingerPositionY2 = 0x02;
                    doubleMosLength = (ushort)((0x2F2 - 0xBC) / swipeDuration);
                    break;
                case Direction.Left:
                    fingerPositionX1 = 0;
                    fingerPositionY1 = 0x06;
                    fingerPositionX2 = 0x80;
                    fingerPositionY2 = 0x01;
                    doubleMosLength = (ushort)((0x600 - 0x180) / swipeDuration);
                    useLeftTapVar = true;
                    break;
                case Direction.Right:
                    fingerPositionX1 = 0x80;
                    fingerPositionY1 = 0x01;
                    fingerPositionX2 = 0;
                    fingerPositionY2 = 0x06;
                    doubleMosLength = (ushort)((0x600 - 0x180) / swipeDuration);
                    break;
            }
            byte varGlobal = useLeftTapVar ? (byte)0x75 : (byte)0x73;
            byte varLocal = useLeftTapVar ? (byte)0x7B : (byte)0x7D;
            byte[] prepareBridge = CompileVirtualGamepadTouchpadTwoFingersRelease();
            byte[] initCmds;
            // Both init blocks are 28 bytes, so the prefix measured below is 20 + 28 + 4 = 52
            // bytes.
            if (swipeDirection == Direction.Up || swipeDirection == Direction.Down)
            {
                fingerDown = 0x8F;
                fingerUp = 0x8E;
                fingerThreeDown = 0x90;
                initCmds = new byte[] {
                    0x71, fingerDown, fingerPositionX1, fingerPositionY1,
                    0x71, fingerUp, 0x80, 0x02,
                    0x6D, 0x00, 0x80, fingerUp,
                    0x6E, 0x00, 0x80, fingerDown,
                    0x71, fingerThreeDown, 0x00, 0x05,
                    0x6F, 0x00, 0x80, fingerThreeDown,
                    0x70, 0x00, 0x80, fingerDown
                };
            }
            else
            {
                fingerDown = 0x8E;
                fingerUp = 0x8F;
                fingerThreeDown = 0x91;
                initCmds = new byte[] {
                    0x71, fingerDown, fingerPositionX1, fingerPositionY1,
                    0x6D, 0x00, 0x80, fingerDown,
                    0x71, fingerUp, 0x3A, 0x01,
                    0x6E, 0x00, 0x80, fingerUp,
                    0x6F, 0x00, 0x80, fingerDown,
                    0x71, fingerThreeDown, 0x74, 0x02,
                    0x70, 0x00, 0x80, fingerThreeDown
                };
            }

            // Same order as the one-finger swipe: release block, init block, then the step count
            // little-endian.
            ret.Add(CompileVirtualGamepadTouchpadTwoFingersRelease());
            ret.Add(initCmds);
            ret.Add(new byte[] { 0x71, 0x92, (byte)(swipeDuration % 256), (byte)(swipeDuration / 256) });

            // The 52-byte prefix size is where the repeated section starts.
            var randomCompiled = ret.SelectMany(x => x).ToArray();
            var swipeCtrlScriptTotalSize = randomCompiled.Length;

            byte[] c;

            // The repeated section is 20 bytes here, against 12 for one finger, because both extra
            // finger slots are included.
            if (swipeDirection == Direction.Up || swipeDirection == Direction.Down)
            {
                c = new byte[] {
                    varGlobal, fingerDown, (byte)(doubleMosLength % 256), (byte)(doubleMosLength / 256),
                    0x6D, 0x00, 0x80, fingerUp,
                    0x6E, 0x00, 0x80, fingerDown,
                    0x6F, 0x00, 0x80, fingerThreeDown,
                    0x70, 0x00, 0x80, fingerDown,
                };
            }
            else
            {
                c = new byte[] {
                    varGlobal, fingerDown, (byte)(doubleMosLength % 256), (byte)(doubleMosLength / 256),
                    0x6D, 0x00, 0x80, fingerDown,
                    0x6E, 0x00, 0x80, fingerUp,
                    0x6F, 0x00, 0x80, fingerDown,
                    0x70, 0x00, 0x80, fingerThreeDown,
                };
            }

            ret.Add(c);

            // Same mask condition test, loop and 28-byte-per-item layout as the one-finger swipe.
            var isMaskConditions = maskItemConditions.Count > 0 && XBUtils.IsMaskItemConditionsValid(maskItemConditions, controllerTypeList, controllerBitmaskList);

            // The three lists are indexed together here too, so they need matching lengths.
            if (breakOnMaskRelease && isMaskConditions)
            {
                int index = 0;
                foreach (var item in maskItemConditions)
                {
                    int keyIndex = -1;
                    if (item.ControllerFamily.IsGamepad() && XBUtils.IsGamepadButtonIndexValid(item.GamepadButton, controllerTypeList[index], item.IsTiltMode))
                    {
                        keyIndex = (byte)XBUtils.GetGamepadButtonIndex(item.GamepadButton, controllerTypeList[index], item.IsTiltMode);
                    }
                    else if (item.ControllerFamily.IsKeyboardOrMouse() && KeyScanCodeV2.IsPeripheralValid(item.KeyScanCode))
                    {
                        keyIndex = (byte)(KeyScanCodeV2.GetIndex(item.KeyScanCode) - 1);
                    }

                    if (keyIndex == -1)
                    {
                        index++;
                        continue;
                    }

                    var ja = new byte[] {
                        0x13, (byte)(controllerBitmaskList[index] % 256), (byte)(controllerBitmaskList[index] / 256), (byte)keyIndex, 0x00, (byte)((prepareBridge.Length + 1) % 256), (byte)((prepareBridge.Length + 1) / 256)
                    };
                    index++;

                    ret.Add(ja);
                    ret.Add(prepareBridge);
                    ret.Add(new byte[] { 0x00 });
                }
            }

            // Same 9-byte layout as the one-finger swipe; its trailing pair is patched to 16.
            var touchpad = new byte[] {
                varLocal, fingerDown, fingerPositionX2,fingerPositionY2, 0x03, 0x00, 0x0B, 0x00, 0x00
            };
            var restOfTheCommand = new byte[] {
                0x04, 0x04, 0x00
            };
            var endCmds = new byte[] {
                    0x7D, 0x92, 0x01, 0x00, 0x07, 0x00,
                    0x75, 0x92, 0x01, 0x00, 0x0B, 0x00, 0x00
            };

            // Patched before the chunk is added, so the size sum below counts its final length.
            touchpad[touchpad.Length - 2] = (byte)((restOfTheCommand.Length + endCmds.Length) % 256);
            touchpad[touchpad.Length - 1] = (byte)((restOfTheCommand.Length + endCmds.Length) / 256);

            ret.Add(touchpad);
            ret.Add(restOfTheCommand);

            // Without mask checks this gives 52 + 20 + 9 + 3 = 84.
            var invalidateStartEndTestRangeCommandLen = XBUtils.GetListRangeElementsTotalSize(ref ret, 0, ret.Count);
            // Without mask checks: 52 − (84 + 13) = −45, written as 0xD3, 0xFF. From the end at 97
            // it points back to offset 52.
            var mosLen = (swipeCtrlScriptTotalSize - (invalidateStartEndTestRangeCommandLen + endCmds.Length));

            var a = (byte)(mosLen & 0xff);
            var b = (byte)((mosLen >> 8) & 0xff);

            endCmds[endCmds.Length - 2] = a;
            endCmds[endCmds.Length - 1] = b;

            // The bridge closes the swipe, making 117 bytes without mask checks or the return
            // byte.
            ret.Add(endCmds);
            ret.Add(prepareBridge);
            if (addReturn)
            {
                ret.Add(new byte[] { 0x00 });
            }

            var retArray = ret.SelectMany(x => x).ToArray();

            return retArray;
        }
    }
}
