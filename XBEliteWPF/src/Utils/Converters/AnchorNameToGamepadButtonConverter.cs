/*
 * Converts between the anchor-name strings used in XAML and GamepadButton values for WPF data
 * binding. ProvideValue creates one converter instance on first use and then hands out that same
 * instance, so the converter can be written as a markup extension inside binding expressions. The
 * forward direction runs through a public static lookup that other code can also call directly.
 * The reverse direction accepts either a binding object or a bare button and passes the work to
 * the opposite converter's static method, so the button-to-name table lives in that class.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.XB;

namespace XBEliteWPF.Utils.Converters
{
    [ValueConversion(typeof(GamepadButton), typeof(String))]
    public class AnchorNameToGamepadButtonConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Shared instance returned for every markup use; it stays null until the first
        /// ProvideValue call.
        /// </summary>
        private static AnchorNameToGamepadButtonConverter _converter;
        /// <summary>
        /// Creates the instance on the first call and returns the cached one afterwards, so
        /// repeated XAML usages reuse one object; the class has no instance fields, so every
        /// binding gets the same behaviour.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new AnchorNameToGamepadButtonConverter());
        }

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Only string inputs are mapped; any other type, including null, yields null rather
            // than BTN_NOT_SELECTED, so the binding target can tell the two cases apart.
            if (value is string anchorName)
            {
                return ConvertAnchorStringToGamepadButton(anchorName);
            }
            return null;
        }


        
        /// <summary>
        /// Static so that callers outside WPF bindings can map names too. Matching is exact and
        /// case-sensitive, as with any C# string switch; for example "lb" falls through to
        /// BTN_NOT_SELECTED while "LB" gives BUTTON_5.
        /// </summary>
        public static GamepadButton ConvertAnchorStringToGamepadButton(string anchorName)
        {
            // Result for any name not listed below, including null, because a switch on a null
            // string matches no case label.
            GamepadButton btn = GamepadButton.BTN_NOT_SELECTED;
            
            switch (anchorName)
            {
                case "Btn1":
                    btn = GamepadButton.BUTTON_1;
                    break;
                case "Btn2":
                    btn = GamepadButton.BUTTON_2;
                    break;
                case "Btn3":
                    btn = GamepadButton.BUTTON_3;
                    break;
                case "Btn4":
                    btn = GamepadButton.BUTTON_4;
                    break;
                // Shoulder buttons and View/Menu continue the numbered range: LB is 5, RB is 6,
                // View is 7 and Menu is 8.
                case "LB":
                    btn = GamepadButton.BUTTON_5;
                    break;
                case "RB":
                    btn = GamepadButton.BUTTON_6;
                    break;
                case "View":
                    btn = GamepadButton.BUTTON_7;
                    break;
                case "Menu":
                    btn = GamepadButton.BUTTON_8;
                    break;

                // Two anchor names share each stick-click button, so "Lstick" and "LstickClick"
                // both give BUTTON_9. The reverse lookup returns one string per button, so a round
                // trip cannot restore both spellings.
                case "LstickClick":
                case "Lstick":
                    btn = GamepadButton.BUTTON_9;
                    break;
                case "RstickClick":
                case "Rstick":
                    btn = GamepadButton.BUTTON_10;
                    break;
                case "Connect":
                    btn = GamepadButton.BUTTON_11;
                    break;
                case "DpadUp":
                    btn = GamepadButton.BTN_DPAD_UP;
                    break;
                case "DpadDown":
                    btn = GamepadButton.BTN_DPAD_DOWN;
                    break;
                case "DpadLeft":
                    btn = GamepadButton.BTN_DPAD_LEFT;
                    break;
                case "DpadRight":
                    btn = GamepadButton.BTN_DPAD_RIGHT;
                    break;
                case "LeftPaddleTop":
                    btn = GamepadButton.BTN_LEFT_UPPER_PADDLE;
                    break;
                case "RightPaddleTop":
                    btn = GamepadButton.BTN_RIGHT_UPPER_PADDLE;
                    break;
                case "LeftPaddleBottom":
                    btn = GamepadButton.BTN_LEFT_LOWER_PADDLE;
                    break;
                case "RightPaddleBottom":
                    btn = GamepadButton.BTN_RIGHT_LOWER_PADDLE;
                    break;
                // Each stick direction maps to its own button, with a separate value per side and
                // direction.
                case "RstickUp":
                    btn = GamepadButton.BTN_RIGHT_THUMBSTICK_UP;
                    break;
                case "LstickUp":
                    btn = GamepadButton.BTN_LEFT_THUMBSTICK_UP;
                    break;
                case "RstickDown":
                    btn = GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN;
                    break;
                case "LstickDown":
                    btn = GamepadButton.BTN_LEFT_THUMBSTICK_DOWN;
                    break;
                case "RstickLeft":
                    btn = GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT;
                    break;
                case "LstickLeft":
                    btn = GamepadButton.BTN_LEFT_THUMBSTICK_LEFT;
                    break;
                case "RstickRight":
                    btn = GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT;
                    break;
                case "LstickRight":
                    btn = GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT;
                    break;
                // Zone anchors split a stick's travel into Low, Med and High buttons; the trigger
                // zones further down follow the same pattern.
                case "LstickZoneLow":
                    btn = GamepadButton.BTN_LEFT_THUMBSTICK_LOW;
                    break;
                case "LstickZoneMed":
                    btn = GamepadButton.BTN_LEFT_THUMBSTICK_MED;
                    break;
                case "LstickZoneHigh":
                    btn = GamepadButton.BTN_LEFT_THUMBSTICK_HIGH;
                    break;
                case "RstickZoneLow":
                    btn = GamepadButton.BTN_RIGHT_THUMBSTICK_LOW;
                    break;
                case "RstickZoneMed":
                    btn = GamepadButton.BTN_RIGHT_THUMBSTICK_MED;
                    break;
                case "RstickZoneHigh":
                    btn = GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH;
                    break;
                // LT and RT are the whole-trigger buttons, distinct from the per-zone trigger
                // buttons that follow.
                case "LT":
                    btn = GamepadButton.BTN_LEFT_TRIGGER;
                    break;
                case "RT":
                    btn = GamepadButton.BTN_RIGHT_TRIGGER;
                    break;
                case "LtriggerZoneLow":
                    btn = GamepadButton.BTN_LEFT_TRIGGER_LOW;
                    break;
                case "LtriggerZoneMed":
                    btn = GamepadButton.BTN_LEFT_TRIGGER_MED;
                    break;
                case "LtriggerZoneHigh":
                    btn = GamepadButton.BTN_LEFT_TRIGGER_HIGH;
                    break;
                case "RtriggerZoneLow":
                    btn = GamepadButton.BTN_RIGHT_TRIGGER_LOW;
                    break;
                case "RtriggerZoneMed":
                    btn = GamepadButton.BTN_RIGHT_TRIGGER_MED;
                    break;
                case "RtriggerZoneHigh":
                    btn = GamepadButton.BTN_RIGHT_TRIGGER_HIGH;
                    break;
            }
            return btn;
        }

        /// <summary>
        /// An XBBinding contributes its GamepadButton, a bare GamepadButton is used as is, and any
        /// other value returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, 
            object parameter, System.Globalization.CultureInfo culture)      
        {
            GamepadButton gb;
            if (value is XBBinding xbBinding)
            {
                gb = xbBinding.GamepadButton;
            }
            else if (value is GamepadButton button)
            {
                gb = button;
            }
            else
            {
                return null;
            }

            // Delegates to the opposite converter so that the button-to-name table is defined in
            // one place.
            return GamepadButtonToAnchorNameConverter.ConvertGamepadButtonToAnchorString(gb);
        }
    }
}
