/*
 * Translates the program's gamepad inputs into controller button codes and back. It also checks
 * which inputs a controller type or a virtual gamepad has, compares activator mappings and mask
 * conditions, and builds default shift-modifier and device sets. GetGamepadButtonIndex is the
 * center: it first asks IsGamepadButtonPresent whether the type has the input, then maps the input
 * to a code. The validity checks, the reverse lookup GetGamepadButton and the virtual gamepad
 * codes are all built on GetGamepadButtonIndex, while the remaining methods are independent
 * helpers that share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindings.MacroBinding;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.Utils.XBUtil
{
    public static partial class XBUtils
    {
        /// <summary>
        /// The controller's button code (a JALRALIA_GAMEPAD_BUTTON value) for an input, or -1 when
        /// the controller type has no such input. Gyro inputs take the tilt codes in tilt mode and
        /// the gyro codes otherwise; triggers take the digital trigger codes when asked.
        /// </summary>
        public static int GetGamepadButtonIndex(GamepadButton gamepadButton, ControllerTypeEnum controllerType, bool isTiltMode = false, bool useDigitalTriggers = false)
        {
            // The presence check runs before the switch, so an input the controller type lacks
            // gives -1 whatever the flags are.
            if (!IsGamepadButtonPresent(gamepadButton, controllerType))
            {
                return -1;
            }
            switch (gamepadButton)
            {
                // The thirteen numbered buttons map by offset; for example, BUTTON_3 gives the
                // code of JalraLiaGamepadButton1 plus 2. This relies on both enums keeping these
                // buttons in consecutive order.
                case GamepadButton.BUTTON_1:
                case GamepadButton.BUTTON_2:
                case GamepadButton.BUTTON_3:
                case GamepadButton.BUTTON_4:
                case GamepadButton.BUTTON_5:
                case GamepadButton.BUTTON_6:
                case GamepadButton.BUTTON_7:
                case GamepadButton.BUTTON_8:
                case GamepadButton.BUTTON_9:
                case GamepadButton.BUTTON_10:
                case GamepadButton.BUTTON_11:
                case GamepadButton.BUTTON_12:
                case GamepadButton.BUTTON_13:
                    return (int)gamepadButton - (int)GamepadButton.BUTTON_1 + (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadButton1;
                // Each paddle has a fixed code, and IsGamepadButtonPresent lets paddles through
                // only on Elite pads.
                case GamepadButton.BTN_LEFT_UPPER_PADDLE:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaXboxButtonLUP;
                case GamepadButton.BTN_RIGHT_UPPER_PADDLE:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaXboxButtonRUP;
                case GamepadButton.BTN_LEFT_LOWER_PADDLE:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaXboxButtonLLP;
                case GamepadButton.BTN_RIGHT_LOWER_PADDLE:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaXboxButtonRLP;
                case GamepadButton.BTN_DPAD_UP:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadDpadUp;
                case GamepadButton.BTN_DPAD_DOWN:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadDpadDown;
                case GamepadButton.BTN_DPAD_LEFT:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadDpadLeft;
                case GamepadButton.BTN_DPAD_RIGHT:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadDpadRight;
                // Each mouse direction and zone shares the code of the matching left-stick input,
                // so a mouse's motion is coded the same way as left-stick motion.
                case GamepadButton.BTN_LEFT_THUMBSTICK_LOW:
                case GamepadButton.BTN_MOUSE_LOW:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickLow;
                case GamepadButton.BTN_LEFT_THUMBSTICK_MED:
                case GamepadButton.BTN_MOUSE_MED:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickMed;
                case GamepadButton.BTN_LEFT_THUMBSTICK_HIGH:
                case GamepadButton.BTN_MOUSE_HIGH:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickHigh;
                case GamepadButton.BTN_LEFT_THUMBSTICK_UP:
                case GamepadButton.BTN_MOUSE_UP:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickUp;
                case GamepadButton.BTN_LEFT_THUMBSTICK_DOWN:
                case GamepadButton.BTN_MOUSE_DOWN:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickDown;
                case GamepadButton.BTN_LEFT_THUMBSTICK_LEFT:
                case GamepadButton.BTN_MOUSE_LEFT:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickLeft;
                case GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT:
                case GamepadButton.BTN_MOUSE_RIGHT:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftStickRight;
                // The right stick has codes of its own and no mouse counterpart.
                case GamepadButton.BTN_RIGHT_THUMBSTICK_LOW:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickLow;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_MED:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickMed;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickHigh;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_UP:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickUp;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickDown;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickLeft;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightStickRight;
                // Only the whole-trigger inputs depend on useDigitalTriggers; the low, medium and
                // high zones below keep the same code either way.
                case GamepadButton.BTN_LEFT_TRIGGER:
                    return (int)(useDigitalTriggers ? JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftTriggerDigital : JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftTrigger);
                case GamepadButton.BTN_LEFT_TRIGGER_LOW:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftTriggerLow;
                case GamepadButton.BTN_LEFT_TRIGGER_MED:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftTriggerMed;
                case GamepadButton.BTN_LEFT_TRIGGER_HIGH:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadLeftTriggerHigh;
                case GamepadButton.BTN_RIGHT_TRIGGER:
                    return (int)(useDigitalTriggers ? JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightTriggerDigital : JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightTrigger);
                case GamepadButton.BTN_RIGHT_TRIGGER_LOW:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightTriggerLow;
                case GamepadButton.BTN_RIGHT_TRIGGER_MED:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightTriggerMed;
                case GamepadButton.BTN_RIGHT_TRIGGER_HIGH:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadRightTriggerHigh;
                // Each gyro input has two codes, chosen by isTiltMode: the tilt code when it is
                // true, and the gyro motion code otherwise.
                case GamepadButton.BTN_GYRO_TILT_UP:
                    return (int)(isTiltMode ? JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadTiltUp : JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadGyroXPlus);
                case GamepadButton.BTN_GYRO_TILT_DOWN:
                    return (int)(isTiltMode ? JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadTiltDown : JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadGyroXMinus);
                case GamepadButton.BTN_GYRO_TILT_LEFT:
                    return (int)(isTiltMode ? JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadTiltLeft : JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadGyroYZMinus);
                case GamepadButton.BTN_GYRO_TILT_RIGHT:
                    return (int)(isTiltMode ? JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadTiltRight : JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadGyroYZPlus);
                // Leaning has no tilt code: it exists only as gyro motion.
                case GamepadButton.BTN_GYRO_TILT_LEAN_LEFT:
                    // Because leaning gives -1 in tilt mode, IsGamepadButtonIndexValid reports it
                    // as missing there, even on a pad with a gyro.
                    return isTiltMode ? -1 : (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadGyroYMinus;
                case GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT:
                    return isTiltMode ? -1 : (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadGyroYPlus;
                case GamepadButton.BTN_GYRO_TILT_LOW:
                    return (int)(isTiltMode ? JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadTiltLow : JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadGyroLow);
                case GamepadButton.BTN_GYRO_TILT_MED:
                    return (int)(isTiltMode ? JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadTiltMed : JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadGyroMed);
                case GamepadButton.BTN_GYRO_TILT_HIGH:
                    return (int)(isTiltMode ? JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadTiltHigh : JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadGyroHigh);
                // Like the gyro inputs, the touchpad taps pass the presence check only on pad
                // types that have the sensor.
                case GamepadButton.BTN_DS4_TOUCHPAD_TAP_ONE_FINGER:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadTouchOneFinger;
                case GamepadButton.BTN_DS4_TOUCHPAD_TAP_TWO_FINGERS:
                    return (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadTouchTwoFingers;
                // Any input not listed here has no code, even if the presence check let it
                // through.
                default:
                    return -1;
            }
        }

        public static bool IsGamepadButtonIndexValid(GamepadButton gamepadButton, ControllerTypeEnum controllerType, bool isTiltMode = false, bool useDigitalTriggers = false)
        {
            // The flags matter: an input can be valid with one tilt or trigger setting and not
            // with another, as leaning is.
            return GetGamepadButtonIndex(gamepadButton, controllerType, isTiltMode, useDigitalTriggers) != -1;
        }

        /// <summary>
        /// Whether the controller type has the input at all: paddles only on Elite pads, the
        /// twelfth button on pads that have one, gyro and touchpad on pads with those sensors, the
        /// mouse directions only on a mouse.
        /// </summary>
        private static bool IsGamepadButtonPresent(GamepadButton gamepadButton, ControllerTypeEnum controllerType)
        {
            // Mouse directions are decided only by whether the type is a mouse, before the gamepad
            // test, so they never reach the rules below; any other input on a type that is not a
            // gamepad is then refused.
            if (gamepadButton.IsMouseStick())
            {
                return controllerType.IsMouse();
            }
            if (!controllerType.IsGamepad())
            {
                return false;
            }
            if (gamepadButton.IsAnyPaddle())
            {
                return controllerType.IsXboxElite();
            }
            // The twelfth and thirteenth buttons are checked against separate lists: Google and
            // Steam pads have both, while Sony and Switch pads have only the twelfth.
            if (gamepadButton == GamepadButton.BUTTON_12)
            {
                return controllerType.IsSony() || controllerType.IsNintendoSwitch() || controllerType.IsGoogle() || controllerType.IsSteam();
            }
            if (gamepadButton == GamepadButton.BUTTON_13)
            {
                return controllerType.IsGoogle() || controllerType.IsSteam();
            }
            // Gyro directions and gyro zones share one rule; the touchpad below has a narrower
            // rule that leaves out Switch pads.
            if (gamepadButton.IsAnyGyroTiltDirection() || gamepadButton.IsGyroTiltZone())
            {
                return controllerType.IsSonyDS4() || controllerType.IsNintendoSwitch() || controllerType.IsSteam();
            }
            if (gamepadButton.IsAnyPhysicalTouchpad())
            {
                return controllerType.IsSonyDS4() || controllerType.IsSteam();
            }
            // Any other input is taken as present on every gamepad type.
            return true;
        }

        /// <summary>
        /// The input behind a controller button code on this controller type, or null when the code
        /// means no input there.
        /// </summary>
        public static GamepadButtonDescription GetGamepadButton(JALRALIA_GAMEPAD_BUTTON button, ControllerTypeEnum controllerType)
        {
            // The code is compared as an int with the results of GetGamepadButtonIndex, where -1
            // stands for no input.
            int code = (int)button;
            // The code is looked up in all three code spaces (plain, tilt and digital triggers).
            // Array.Find returns the first match in table order, so when two inputs give the same
            // code, the earlier table entry wins.
            return Array.Find(GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS, item =>
                GetGamepadButtonIndex(item.Button, controllerType) == code ||
                GetGamepadButtonIndex(item.Button, controllerType, true) == code ||
                GetGamepadButtonIndex(item.Button, controllerType, false, true) == code);
        }

        /// <summary>
        /// The display name of the input; null when the table has no entry for it.
        /// </summary>
        public static string GetGamepadButtonDescription(GamepadButton gamepadButton)
        {
            return GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(gamepadButton)?.Description;
        }

        private static ControllerTypeEnum GetVirtualControllerType(VirtualGamepadType virtualGamepadType)
        {
            // Only the DualShock 4 virtual type maps to a Sony controller type; every other
            // virtual type is checked as an Xbox 360 pad.
            return virtualGamepadType == VirtualGamepadType.SonyDualshock4 ? ControllerTypeEnum.SonyDualshock4USB : ControllerTypeEnum.Xbox360;
        }

        /// <summary>
        /// A virtual gamepad has the buttons of the scan-code table's gamepad entries that its
        /// controller type has.
        /// </summary>
        public static bool IsVirtualGamepadButtonValid(GamepadButton gamepadButton, VirtualGamepadType virtualGamepadType)
        {
            // Both tests must pass: the scan-code table must mark the input as a gamepad input,
            // and the virtual pad's controller type must have a code for it.
            return KeyScanCodeV2.FindKeyScanCodeByGamepadButton(gamepadButton).IsGamepad &&
                   IsGamepadButtonIndexValid(gamepadButton, GetVirtualControllerType(virtualGamepadType));
        }

        /// <summary>
        /// The virtual gamepad's button code; 0xFF, which no virtual button has, when it lacks the
        /// button.
        /// </summary>
        public static byte GetVirtualGamepadButton(GamepadButton gamepadButton, VirtualGamepadType virtualGamepadType)
        {
            if (!IsVirtualGamepadButtonValid(gamepadButton, virtualGamepadType))
            {
                return byte.MaxValue;
            }
            // Validity was checked just above, so GetGamepadButtonIndex does not return -1 here.
            return (byte)GetGamepadButtonIndex(gamepadButton, GetVirtualControllerType(virtualGamepadType));
        }

        public static bool IsPaddle(GamepadButtonDescription gamepadButtonDescription)
        {
            // A null description is not a paddle.
            return gamepadButtonDescription != null && gamepadButtonDescription.Button.IsAnyPaddle();
        }

        /// <summary>
        /// A paddle counts as remapped when it sends anything but itself, unmapped included.
        /// </summary>
        public static bool IsPaddleRemaped(GamepadButton paddle, GamepadButton remapedTo)
        {
            // For example, the left upper paddle mapped to itself is not remapped, and mapped to
            // BUTTON_1 it is; an input that is not a paddle never counts as remapped.
            return paddle.IsAnyPaddle() && paddle != remapedTo;
        }

        public static bool IsPaddleRemaped(GamepadButtonDescription paddle, GamepadButtonDescription remapedTo)
        {
            // A missing description on either side means not remapped.
            return paddle != null && remapedTo != null && IsPaddleRemaped(paddle.Button, remapedTo.Button);
        }

        /// <summary>
        /// Both dictionaries have the same activators, each with the same mapped key and a macro of
        /// the same items.
        /// </summary>
        public static bool IsActivatorDictionaryMappingsEqual(ActivatorXBBindingDictionary first, ActivatorXBBindingDictionary second)
        {
            if (first == null || second == null)
            {
                // Two null dictionaries are equal, and one null with one not null are different.
                return first == second;
            }
            if (first.Count != second.Count)
            {
                return false;
            }
            // With equal counts and unique keys, finding every key of the first dictionary in the
            // second proves that both hold the same activators.
            foreach (var pair in first)
            {
                // Mapped keys are compared by reference, so two separate key objects with the same
                // contents count as different; the macros must match item by item, in the same
                // order and with the same length.
                if (!second.TryGetValue(pair.Key, out ActivatorXBBinding other) ||
                    !ReferenceEquals(pair.Value.MappedKey, other.MappedKey) ||
                    !pair.Value.MacroSequence.SequenceEqual(other.MacroSequence, MacroItemComparer.Instance))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compares macro items by content, so separate item objects of the same key, pause or
        /// button still match.
        /// </summary>
        private class MacroItemComparer : IEqualityComparer<BaseMacro>
        {
            public static readonly MacroItemComparer Instance = new MacroItemComparer();

            public bool Equals(BaseMacro x, BaseMacro y)
            {
                // Key items match when they have the same scan-code instance and the same key
                // type.
                if (x is MacroKeyBinding xKey && y is MacroKeyBinding yKey)
                {
                    return ReferenceEquals(xKey.KeyScanCode, yKey.KeyScanCode) && xKey.MacroKeyType == yKey.MacroKeyType;
                }
                if (x is MacroPause xPause && y is MacroPause yPause)
                {
                    // Pauses match on their duration alone.
                    return xPause.Duration == yPause.Duration;
                }
                if (x is MacroGamepadBinding xPad && y is MacroGamepadBinding yPad)
                {
                    // The null-conditional makes two items with no button description equal, and
                    // an item with a description different from one without.
                    return xPad.GamepadButtonDescription?.Button == yPad.GamepadButtonDescription?.Button && xPad.MacroKeyType == yPad.MacroKeyType;
                }
                // Items of different kinds, or of kinds not handled above, match only when they
                // are the same object.
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(BaseMacro obj)
            {
                // SequenceEqual calls only Equals; the hash just groups items by their runtime
                // type.
                return obj.GetType().GetHashCode();
            }
        }

        /// <summary>
        /// The conditions can all be read: each has its controller's type and bit at the same place
        /// in the lists, and names a button that controller has, or a key or mouse button.
        /// </summary>
        public static bool IsMaskItemConditionsValid(List<MaskItemCondition> maskItemConditions, List<ControllerTypeEnum> controllerTypeList, List<int> controllerBitmaskList)
        {
            // Any null list fails, and so does a type or bitmask list shorter than the conditions;
            // longer lists are accepted and their extra entries are ignored. An empty condition
            // list with both other lists present is valid.
            if (maskItemConditions == null || controllerTypeList == null || controllerBitmaskList == null ||
                controllerTypeList.Count < maskItemConditions.Count || controllerBitmaskList.Count < maskItemConditions.Count)
            {
                return false;
            }
            for (int i = 0; i < maskItemConditions.Count; i++)
            {
                MaskItemCondition condition = maskItemConditions[i];
                // A gamepad condition is checked against the controller type at its own index,
                // with its own tilt mode and the analog trigger codes.
                bool isGamepadValid = condition.ControllerFamily.IsGamepad() && IsGamepadButtonIndexValid(condition.GamepadButton, controllerTypeList[i], condition.IsTiltMode);
                bool isPeripheralValid = condition.ControllerFamily.IsKeyboardOrMouse() && KeyScanCodeV2.IsPeripheralValid(condition.KeyScanCode);
                // A condition fails only when neither the gamepad test nor the keyboard-or-mouse
                // test passes.
                if (!isGamepadValid && !isPeripheralValid)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The four shift modifiers, none set yet.
        /// </summary>
        public static ShiftModificatorDictionary CreateDefaultShiftModificatorsCollection()
        {
            ShiftModificatorDictionary shiftModificators = new ShiftModificatorDictionary();
            // One modifier is added for each value of ShiftModificatorNum, and each is given the
            // dictionary it belongs to.
            foreach (ShiftModificatorNum shiftModificatorNum in Enum.GetValues(typeof(ShiftModificatorNum)))
            {
                shiftModificators.Add(shiftModificatorNum, new ShiftModificator(shiftModificators, shiftModificatorNum));
            }
            return shiftModificators;
        }

        /// <summary>
        /// A config's device set holding its first gamepad.
        /// </summary>
        public static MainXBBindingCollectionWrapperCollection CreateDefaultCollectionXBBindingWrappers()
        {
            MainXBBindingCollectionWrapperCollection wrappers = new MainXBBindingCollectionWrapperCollection();
            // This call is made for its effect on the new set; its return value is not used.
            wrappers.FindGamepadCollection(0, true);
            return wrappers;
        }

        /// <summary>
        /// The total length of count byte blocks of the list from index on: a macro's size in bytes
        /// up to a point, for its jump offsets.
        /// </summary>
        public static int GetListRangeElementsTotalSize(ref List<byte[]> list, int index, int count)
        {
            int totalSize = 0;
            // For example, blocks of lengths 3, 5, 2 and 4 with index 1 and count 2 give 5 + 2 =
            // 7. A count of 0 gives 0, and the range must lie within the list or the indexer
            // throws.
            for (int i = index; i < index + count; i++)
            {
                totalSize += list[i].Length;
            }
            return totalSize;
        }
    }
}
