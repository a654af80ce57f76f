/*
 * Names controller inputs for display and finds those names by button. A static table pairs each
 * bindable input with its text, and lookups scan it with Array.Find. The named shortcut fields
 * below the table are taken from it once, when the type is first initialized, so they are the very
 * instances held in the table. Unmapped is a separate instance that no lookup returns.
 * GetPressedButtons turns a 64-bit state word into descriptions by passing each set bit's code to
 * XBUtils.GetGamepadButton with the controller type. Instances have no setters and do not override
 * Equals, so two compare equal only when they are the same object.
 */
using System;
using System.Collections.Generic;
using BelsaZo;
using XBEliteWPF.Enums;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.Infrastructure
{
    /// <summary>
    /// A controller input with its display name. GAMEPAD_BUTTON_DESCRIPTIONS holds one entry per
    /// input that a binding can be made for; Unmapped stands for "remapped to nothing" and is not in
    /// the table.
    /// </summary>
    public class GamepadButtonDescription
    {
        /// <summary>
        /// Set only by the constructor. Nothing checks that the button is a real input, so any enum
        /// value can be wrapped, BTN_EMPTY included.
        /// </summary>
        public GamepadButton Button { get; }

        /// <summary>
        /// Display text, also returned by ToString. The constructor takes it unchecked, so it may
        /// be null or empty; ToString would then hand that value on as is.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// The id config files store for the input: the button's own value.
        /// </summary>
        public long JsonButtonId
        {
            // The enum value widened to long, which matches what
            // AssociatedControllerButton.GetButtonId returns for a gamepad button. It depends only
            // on Button, so two different instances for one button give the same id, even though
            // they are not equal as objects.
            get { return (long)Button; }
        }

        /// <summary>
        /// No lookup is done here. A description made with new is a separate object from the table
        /// entry for the same button, even when button and text match, so reference checks against
        /// table entries fail for it.
        /// </summary>
        public GamepadButtonDescription(GamepadButton button, string description)
        {
            Button = button;
            Description = description;
        }

        /// <summary>
        /// Lets lists and text displays that show the object directly use its name, for example
        /// "Left Trigger" rather than the type name.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }

        /// <summary>
        /// BTN_EMPTY has no entry in GAMEPAD_BUTTON_DESCRIPTIONS, so
        /// FindGamepadButtonDescriptionByGamepadButton(BTN_EMPTY) returns null rather than this
        /// object, and code that needs it must use the field itself. A binding read for BTN_EMPTY
        /// through a collection indexer gets a fresh description named after the enum member
        /// instead.
        /// </summary>
        public static readonly GamepadButtonDescription Unmapped = new GamepadButtonDescription(GamepadButton.BTN_EMPTY, "Unmapped");

        /// <summary>
        /// Searched from the start, and the first entry for a button wins, so a later duplicate
        /// would never be found. An input gets its proper name only once it is listed here;
        /// otherwise the collection indexer falls back to the enum name. The field is readonly but
        /// the array is not, so assigning an element replaces that entry for every later lookup,
        /// including that fallback path. Stick, trigger, mouse and gyro zones and directions sit in
        /// one flat list next to the touchpad gestures.
        /// </summary>
        public static readonly GamepadButtonDescription[] GAMEPAD_BUTTON_DESCRIPTIONS = new GamepadButtonDescription[]
        {
            new GamepadButtonDescription(GamepadButton.BUTTON_1, "A"),
            new GamepadButtonDescription(GamepadButton.BUTTON_2, "B"),
            new GamepadButtonDescription(GamepadButton.BUTTON_3, "X"),
            new GamepadButtonDescription(GamepadButton.BUTTON_4, "Y"),
            new GamepadButtonDescription(GamepadButton.BUTTON_5, "LB"),
            new GamepadButtonDescription(GamepadButton.BUTTON_6, "RB"),
            new GamepadButtonDescription(GamepadButton.BUTTON_7, "Back"),
            new GamepadButtonDescription(GamepadButton.BUTTON_8, "Start"),
            new GamepadButtonDescription(GamepadButton.BUTTON_9, "LS"),
            new GamepadButtonDescription(GamepadButton.BUTTON_10, "RS"),
            new GamepadButtonDescription(GamepadButton.BUTTON_11, "Guide"),
            new GamepadButtonDescription(GamepadButton.BUTTON_12, "Share"),
            new GamepadButtonDescription(GamepadButton.BUTTON_13, "Button 13"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_UPPER_PADDLE, "Left Upper Paddle"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_UPPER_PADDLE, "Right Upper Paddle"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_LOWER_PADDLE, "Left Lower Paddle"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_LOWER_PADDLE, "Right Lower Paddle"),
            new GamepadButtonDescription(GamepadButton.BTN_DPAD_UP, "DPad Up"),
            new GamepadButtonDescription(GamepadButton.BTN_DPAD_DOWN, "DPad Down"),
            new GamepadButtonDescription(GamepadButton.BTN_DPAD_LEFT, "DPad Left"),
            new GamepadButtonDescription(GamepadButton.BTN_DPAD_RIGHT, "DPad Right"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_THUMBSTICK_LOW, "Left Stick Low"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_THUMBSTICK_MED, "Left Stick Med"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_THUMBSTICK_HIGH, "Left Stick High"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_THUMBSTICK_UP, "Left Stick Up"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_THUMBSTICK_DOWN, "Left Stick Down"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_THUMBSTICK_LEFT, "Left Stick Left"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT, "Left Stick Right"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_THUMBSTICK_LOW, "Right Stick Low"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_THUMBSTICK_MED, "Right Stick Med"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH, "Right Stick High"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_THUMBSTICK_UP, "Right Stick Up"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN, "Right Stick Down"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT, "Right Stick Left"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT, "Right Stick Right"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_TRIGGER, "Left Trigger"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_TRIGGER_LOW, "Left Trigger Low"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_TRIGGER_MED, "Left Trigger Med"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_TRIGGER_HIGH, "Left Trigger High"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_TRIGGER, "Right Trigger"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_TRIGGER_LOW, "Right Trigger Low"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_TRIGGER_MED, "Right Trigger Med"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_TRIGGER_HIGH, "Right Trigger High"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_TRIGGER_ANALOG, "Left Trigger Analog"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_TRIGGER_ANALOG, "Right Trigger Analog"),
            new GamepadButtonDescription(GamepadButton.BTN_MOUSE_LOW, "Mouse Low"),
            new GamepadButtonDescription(GamepadButton.BTN_MOUSE_MED, "Mouse Med"),
            new GamepadButtonDescription(GamepadButton.BTN_MOUSE_HIGH, "Mouse High"),
            new GamepadButtonDescription(GamepadButton.BTN_MOUSE_UP, "Mouse Up"),
            new GamepadButtonDescription(GamepadButton.BTN_MOUSE_DOWN, "Mouse Down"),
            new GamepadButtonDescription(GamepadButton.BTN_MOUSE_LEFT, "Mouse Left"),
            new GamepadButtonDescription(GamepadButton.BTN_MOUSE_RIGHT, "Mouse Right"),
            new GamepadButtonDescription(GamepadButton.BTN_GYRO_TILT_UP, "Gyro Tilt Up"),
            new GamepadButtonDescription(GamepadButton.BTN_GYRO_TILT_DOWN, "Gyro Tilt Down"),
            new GamepadButtonDescription(GamepadButton.BTN_GYRO_TILT_LEFT, "Gyro Tilt Left"),
            new GamepadButtonDescription(GamepadButton.BTN_GYRO_TILT_RIGHT, "Gyro Tilt Right"),
            new GamepadButtonDescription(GamepadButton.BTN_GYRO_TILT_LEAN_LEFT, "Gyro Tilt Lean Left"),
            new GamepadButtonDescription(GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT, "Gyro Tilt Lean Right"),
            new GamepadButtonDescription(GamepadButton.BTN_GYRO_TILT_LOW, "Gyro Tilt Low"),
            new GamepadButtonDescription(GamepadButton.BTN_GYRO_TILT_MED, "Gyro Tilt Med"),
            new GamepadButtonDescription(GamepadButton.BTN_GYRO_TILT_HIGH, "Gyro Tilt High"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_TAP_LEFT, "Touchpad Tap Left"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_TAP_RIGHT, "Touchpad Tap Right"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_TAP_CENTER, "Touchpad Tap Center"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_MULTI_TAP, "Touchpad Multi Tap"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_ZOOM_IN, "Touchpad Zoom In"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_ZOOM_OUT, "Touchpad Zoom Out"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_UP, "Touchpad Swipe One Finger Up"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_DOWN, "Touchpad Swipe One Finger Down"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_LEFT, "Touchpad Swipe One Finger Left"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_RIGHT, "Touchpad Swipe One Finger Right"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_UP, "Touchpad Swipe Two Fingers Up"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_DOWN, "Touchpad Swipe Two Fingers Down"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_LEFT, "Touchpad Swipe Two Fingers Left"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_RIGHT, "Touchpad Swipe Two Fingers Right"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_1_UP, "Touchpad 1 Up"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_1_DOWN, "Touchpad 1 Down"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_1_LEFT, "Touchpad 1 Left"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_1_RIGHT, "Touchpad 1 Right"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_1_UP_LEFT, "Touchpad 1 Up Left"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_1_UP_RIGHT, "Touchpad 1 Up Right"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_1_DOWN_LEFT, "Touchpad 1 Down Left"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_1_DOWN_RIGHT, "Touchpad 1 Down Right"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_1_CLICK, "Touchpad 1 Click"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_2_UP, "Touchpad 2 Up"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_2_DOWN, "Touchpad 2 Down"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_2_LEFT, "Touchpad 2 Left"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_2_RIGHT, "Touchpad 2 Right"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_2_UP_LEFT, "Touchpad 2 Up Left"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_2_UP_RIGHT, "Touchpad 2 Up Right"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_2_DOWN_LEFT, "Touchpad 2 Down Left"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_2_DOWN_RIGHT, "Touchpad 2 Down Right"),
            new GamepadButtonDescription(GamepadButton.BTN_TOUCHPAD_2_CLICK, "Touchpad 2 Click"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_THUMBSTICK_LOW_UP, "Left Stick Low Up"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_THUMBSTICK_LOW_DOWN, "Left Stick Low Down"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_THUMBSTICK_LOW_LEFT, "Left Stick Low Left"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_THUMBSTICK_LOW_RIGHT, "Left Stick Low Right"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_THUMBSTICK_MED_UP, "Left Stick Med Up"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_THUMBSTICK_MED_DOWN, "Left Stick Med Down"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_THUMBSTICK_MED_LEFT, "Left Stick Med Left"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_THUMBSTICK_MED_RIGHT, "Left Stick Med Right"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_THUMBSTICK_HIGH_UP, "Left Stick High Up"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_THUMBSTICK_HIGH_DOWN, "Left Stick High Down"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_THUMBSTICK_HIGH_LEFT, "Left Stick High Left"),
            new GamepadButtonDescription(GamepadButton.BTN_LEFT_THUMBSTICK_HIGH_RIGHT, "Left Stick High Right"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_UP, "Right Stick Low Up"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_DOWN, "Right Stick Low Down"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_LEFT, "Right Stick Low Left"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_RIGHT, "Right Stick Low Right"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_THUMBSTICK_MED_UP, "Right Stick Med Up"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_THUMBSTICK_MED_DOWN, "Right Stick Med Down"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_THUMBSTICK_MED_LEFT, "Right Stick Med Left"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_THUMBSTICK_MED_RIGHT, "Right Stick Med Right"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_UP, "Right Stick High Up"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_DOWN, "Right Stick High Down"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_LEFT, "Right Stick High Left"),
            new GamepadButtonDescription(GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_RIGHT, "Right Stick High Right"),
            new GamepadButtonDescription(GamepadButton.BTN_MOUSE_LOW_UP, "Mouse Low Up"),
            new GamepadButtonDescription(GamepadButton.BTN_MOUSE_LOW_DOWN, "Mouse Low Down"),
            new GamepadButtonDescription(GamepadButton.BTN_MOUSE_LOW_LEFT, "Mouse Low Left"),
            new GamepadButtonDescription(GamepadButton.BTN_MOUSE_LOW_RIGHT, "Mouse Low Right"),
            new GamepadButtonDescription(GamepadButton.BTN_MOUSE_MED_UP, "Mouse Med Up"),
            new GamepadButtonDescription(GamepadButton.BTN_MOUSE_MED_DOWN, "Mouse Med Down"),
            new GamepadButtonDescription(GamepadButton.BTN_MOUSE_MED_LEFT, "Mouse Med Left"),
            new GamepadButtonDescription(GamepadButton.BTN_MOUSE_MED_RIGHT, "Mouse Med Right"),
            new GamepadButtonDescription(GamepadButton.BTN_MOUSE_HIGH_UP, "Mouse High Up"),
            new GamepadButtonDescription(GamepadButton.BTN_MOUSE_HIGH_DOWN, "Mouse High Down"),
            new GamepadButtonDescription(GamepadButton.BTN_MOUSE_HIGH_LEFT, "Mouse High Left"),
            new GamepadButtonDescription(GamepadButton.BTN_MOUSE_HIGH_RIGHT, "Mouse High Right"),
            new GamepadButtonDescription(GamepadButton.BTN_GYRO_TILT_LOW_UP, "Gyro Tilt Low Up"),
            new GamepadButtonDescription(GamepadButton.BTN_GYRO_TILT_LOW_DOWN, "Gyro Tilt Low Down"),
            new GamepadButtonDescription(GamepadButton.BTN_GYRO_TILT_LOW_LEFT, "Gyro Tilt Low Left"),
            new GamepadButtonDescription(GamepadButton.BTN_GYRO_TILT_LOW_RIGHT, "Gyro Tilt Low Right"),
            new GamepadButtonDescription(GamepadButton.BTN_GYRO_TILT_MED_UP, "Gyro Tilt Med Up"),
            new GamepadButtonDescription(GamepadButton.BTN_GYRO_TILT_MED_DOWN, "Gyro Tilt Med Down"),
            new GamepadButtonDescription(GamepadButton.BTN_GYRO_TILT_MED_LEFT, "Gyro Tilt Med Left"),
            new GamepadButtonDescription(GamepadButton.BTN_GYRO_TILT_MED_RIGHT, "Gyro Tilt Med Right"),
            new GamepadButtonDescription(GamepadButton.BTN_GYRO_TILT_HIGH_UP, "Gyro Tilt High Up"),
            new GamepadButtonDescription(GamepadButton.BTN_GYRO_TILT_HIGH_DOWN, "Gyro Tilt High Down"),
            new GamepadButtonDescription(GamepadButton.BTN_GYRO_TILT_HIGH_LEFT, "Gyro Tilt High Left"),
            new GamepadButtonDescription(GamepadButton.BTN_GYRO_TILT_HIGH_RIGHT, "Gyro Tilt High Right"),
            new GamepadButtonDescription(GamepadButton.BTN_DS4_TOUCHPAD_TAP_LEFT, "DS4 Touchpad Tap Left"),
            new GamepadButtonDescription(GamepadButton.BTN_DS4_TOUCHPAD_TAP_RIGHT, "DS4 Touchpad Tap Right"),
            new GamepadButtonDescription(GamepadButton.BTN_DS4_TOUCHPAD_TAP_ONE_FINGER, "DS4 Touchpad Tap One Finger"),
            new GamepadButtonDescription(GamepadButton.BTN_DS4_TOUCHPAD_SWIPE_ONE_FINGER_LEFT, "DS4 Touchpad Swipe One Finger Left"),
            new GamepadButtonDescription(GamepadButton.BTN_DS4_TOUCHPAD_SWIPE_ONE_FINGER_RIGHT, "DS4 Touchpad Swipe One Finger Right"),
            new GamepadButtonDescription(GamepadButton.BTN_DS4_TOUCHPAD_SWIPE_ONE_FINGER_UP, "DS4 Touchpad Swipe One Finger Up"),
            new GamepadButtonDescription(GamepadButton.BTN_DS4_TOUCHPAD_SWIPE_ONE_FINGER_DOWN, "DS4 Touchpad Swipe One Finger Down"),
            new GamepadButtonDescription(GamepadButton.BTN_DS4_TOUCHPAD_MULTI_TAP, "DS4 Touchpad Multi Tap"),
            new GamepadButtonDescription(GamepadButton.BTN_DS4_TOUCHPAD_TAP_TWO_FINGERS, "DS4 Touchpad Tap Two Fingers"),
            new GamepadButtonDescription(GamepadButton.BTN_DS4_TOUCHPAD2_TAP_LEFT, "DS4 Touchpad 2 Tap Left"),
            new GamepadButtonDescription(GamepadButton.BTN_DS4_TOUCHPAD2_TAP_RIGHT, "DS4 Touchpad 2 Tap Right"),
            new GamepadButtonDescription(GamepadButton.BTN_DS4_TOUCHPAD2_TAP_ONE_FINGER, "DS4 Touchpad 2 Tap One Finger"),
            new GamepadButtonDescription(GamepadButton.BTN_DS4_TOUCHPAD2_SWIPE_ONE_FINGER_LEFT, "DS4 Touchpad 2 Swipe One Finger Left"),
            new GamepadButtonDescription(GamepadButton.BTN_DS4_TOUCHPAD2_SWIPE_ONE_FINGER_RIGHT, "DS4 Touchpad 2 Swipe One Finger Right"),
            new GamepadButtonDescription(GamepadButton.BTN_DS4_TOUCHPAD2_SWIPE_ONE_FINGER_UP, "DS4 Touchpad 2 Swipe One Finger Up"),
            new GamepadButtonDescription(GamepadButton.BTN_DS4_TOUCHPAD2_SWIPE_ONE_FINGER_DOWN, "DS4 Touchpad 2 Swipe One Finger Down"),
            new GamepadButtonDescription(GamepadButton.BTN_DS4_TOUCHPAD2_MULTI_TAP, "DS4 Touchpad 2 Multi Tap"),
            new GamepadButtonDescription(GamepadButton.BTN_DS4_TOUCHPAD2_TAP_TWO_FINGERS, "DS4 Touchpad 2 Tap Two Fingers"),
        };

        /// <summary>
        /// Static initializers run in source order, so this line and the ones below must stay after
        /// the table. Moved above it, they would call Array.Find on a still-null array, which
        /// throws ArgumentNullException and fails the type's whole initialization. Each field holds
        /// the same instance as the table, so comparing it with a lookup result by reference works.
        /// </summary>
        public static readonly GamepadButtonDescription LeftStickClick = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BUTTON_9);
        public static readonly GamepadButtonDescription RightStickClick = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BUTTON_10);
        /// <summary>
        /// These four left-stick directions are the same buttons that BaseXBBindingCollection
        /// passes to its left stick directional group.
        /// </summary>
        public static readonly GamepadButtonDescription LeftStickUp = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BTN_LEFT_THUMBSTICK_UP);
        public static readonly GamepadButtonDescription LeftStickDown = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BTN_LEFT_THUMBSTICK_DOWN);
        public static readonly GamepadButtonDescription LeftStickLeft = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BTN_LEFT_THUMBSTICK_LEFT);
        public static readonly GamepadButtonDescription LeftStickRight = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT);
        /// <summary>
        /// Likewise, the right-stick directions match the buttons of the right stick directional
        /// group.
        /// </summary>
        public static readonly GamepadButtonDescription RightStickUp = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BTN_RIGHT_THUMBSTICK_UP);
        public static readonly GamepadButtonDescription RightStickDown = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN);
        public static readonly GamepadButtonDescription RightStickLeft = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT);
        public static readonly GamepadButtonDescription RightStickRight = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT);

        /// <summary>
        /// Null when the table has no entry for the button.
        /// </summary>
        public static GamepadButtonDescription FindGamepadButtonDescriptionByGamepadButton(GamepadButton button)
        {
            // Linear scan of the table by Button. For example, BUTTON_1 returns the "A" entry,
            // while BTN_EMPTY or BTN_NOT_SELECTED, having no entry, give null. Callers therefore
            // need a fallback, as BaseXBBindingCollection's indexer has.
            return Array.Find(GAMEPAD_BUTTON_DESCRIPTIONS, item => item.Button == button);
        }

        /// <summary>
        /// Decodes a controller state word: bit n set means the controller's button of code n is
        /// down. Each pressed input comes once, in bit order; bits with no input on this controller
        /// type are skipped.
        /// </summary>
        public static List<GamepadButtonDescription> GetPressedButtons(ulong pressedButtons, ControllerTypeEnum controllerType)
        {
            // A new list on each call; a word of 0 returns it empty, since the loop skips every
            // bit.
            List<GamepadButtonDescription> ret = new List<GamepadButtonDescription>();
            // Sixty-four passes cover each bit of the ulong, and the bit's position i is taken as
            // the controller code.
            for (int i = 0; i < 64; i++)
            {
                // The shifted value is 1UL, so bits 32 to 63 are tested too; with an int 1, C#
                // would use only the low five bits of the shift count, and 1 << 32 would test bit
                // 0 again. For example, pressedButtons = 5 passes only i = 0 and i = 2.
                if ((pressedButtons & (1UL << i)) == 0)
                {
                    continue;
                }
                // The bit's position is cast to the controller code enum and resolved by XBUtils
                // for the given controller type; a null result means the bit is dropped.
                GamepadButtonDescription description = XBUtils.GetGamepadButton((JALRALIA_GAMEPAD_BUTTON)i, controllerType);
                // Contains compares references, because Equals is not overridden, so this check
                // removes repeats only when XBUtils hands back the same instance for two codes. It
                // costs one scan of the list per set bit.
                if (description != null && !ret.Contains(description))
                {
                    ret.Add(description);
                }
            }
            // Entries follow ascending bit order, because the loop runs from bit 0 upward and only
            // appends.
            return ret;
        }
    }
}
