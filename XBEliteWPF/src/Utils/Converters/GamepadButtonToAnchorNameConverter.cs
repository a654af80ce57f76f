/*
 * Translates in both directions between controller buttons and the string anchor names used to
 * locate them in a layout, for WPF bindings. Convert accepts either a bare GamepadButton or an
 * XBBinding, reduces it to one button and looks it up in the static button-to-name table.
 * ConvertBack hands strings to the name-to-button table of the companion converter. ProvideValue
 * lets markup use the class directly and hands out one shared static instance. The two tables are
 * not exact inverses: several zone buttons collapse into one name and some names have aliases, so
 * a round trip can change the value.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using XBEliteWPF.Enums;

namespace XBEliteWPF.Utils.Converters
{

    /// <summary>
    /// The attribute declares only GamepadButton as the source type, although Convert also accepts
    /// an XBBinding and reduces it to its button.
    /// </summary>
    [ValueConversion(typeof(GamepadButton), typeof(String))]
    public class GamepadButtonToAnchorNameConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// A single instance is created on first use and shared by every markup use. The converter
        /// holds no per-use state.
        /// </summary>
        private static GamepadButtonToAnchorNameConverter _converter;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new GamepadButtonToAnchorNameConverter());
        }

        /// <summary>
        /// For example, BUTTON_5 and an XBBinding whose GamepadButton is BUTTON_5 both come out as
        /// "LB". BTN_NOT_SELECTED comes out as null because the table has no case for it.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            GamepadButton gb;
            // A binding is reduced to the button it holds, so a binding and its bare button give
            // the same anchor name.
            if (value is XBEliteWPF.Infrastructure.KeyBindings.XB.XBBinding binding)
            {
                gb = binding.GamepadButton;
            }
            else if(value is GamepadButton button)
            {
                gb = button;
            }
            else
            {
                // Values of other types, including null, yield null.
                return null;
            }

            return ConvertGamepadButtonToAnchorString(gb);
        }

        /// <summary>
        /// The result is a boxed GamepadButton, or null for non-strings. For example, "Lstick"
        /// gives BUTTON_9, and converting that forward again gives "LstickClick", not the original
        /// name.
        /// </summary>
        public object ConvertBack(object value, Type targetType, 
            object parameter, System.Globalization.CultureInfo culture)      
        {
            // Non-string values yield null. Names that are unknown to the other table come back as
            // BTN_NOT_SELECTED.
            if (value is string anchorName)
            {
                // ConvertBack here returns a GamepadButton while Convert returns a string, so this
                // class mirrors AnchorNameToGamepadButtonConverter with the directions swapped.
                return AnchorNameToGamepadButtonConverter.ConvertAnchorStringToGamepadButton(anchorName);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Names returned here must match the anchor names in the layout and in the name-to-button
        /// table. Unlisted buttons, such as BTN_NOT_SELECTED, return null.
        /// </summary>
        public static string ConvertGamepadButtonToAnchorString(GamepadButton gb)
        {
            string anchorName = null;
            // The switch has no default branch, so an enum member added without a case here yields
            // null. A new entry also needs a matching case in the name-to-button table, or
            // ConvertBack will turn its name into BTN_NOT_SELECTED.
            switch (gb)
            {
                case GamepadButton.BUTTON_1:
                    anchorName = "Btn1";
                    break;
                case GamepadButton.BUTTON_2:
                    anchorName = "Btn2";
                    break;
                case GamepadButton.BUTTON_3:
                    anchorName = "Btn3";
                    break;
                case GamepadButton.BUTTON_4:
                    anchorName = "Btn4";
                    break;
                case GamepadButton.BUTTON_5:
                    anchorName = "LB";
                    break;
                case GamepadButton.BUTTON_6:
                    anchorName = "RB";
                    break;
                case GamepadButton.BUTTON_7:
                    anchorName = "View";
                    break;
                case GamepadButton.BUTTON_8:
                    anchorName = "Menu";
                    break;
                // Only "LstickClick" is produced, although the reverse table also accepts
                // "Lstick".
                case GamepadButton.BUTTON_9:
                    anchorName = "LstickClick";
                    break;
                case GamepadButton.BUTTON_10:
                    anchorName = "RstickClick";
                    break;
                case GamepadButton.BUTTON_11:
                    anchorName = "Connect";
                    break;
                case GamepadButton.BTN_DPAD_UP:
                    anchorName = "DpadUp";
                    break;
                case GamepadButton.BTN_DPAD_DOWN:
                    anchorName = "DpadDown";
                    break;
                case GamepadButton.BTN_DPAD_LEFT:
                    anchorName = "DpadLeft";
                    break;
                case GamepadButton.BTN_DPAD_RIGHT:
                    anchorName = "DpadRight";
                    break;
                case GamepadButton.BTN_LEFT_UPPER_PADDLE:
                    anchorName = "LeftPaddleTop";
                    break;
                case GamepadButton.BTN_RIGHT_UPPER_PADDLE:
                    anchorName = "RightPaddleTop";
                    break;
                case GamepadButton.BTN_LEFT_LOWER_PADDLE:
                    anchorName = "LeftPaddleBottom";
                    break;
                case GamepadButton.BTN_RIGHT_LOWER_PADDLE:
                    anchorName = "RightPaddleBottom";
                    break;
                // Each thumbstick direction has its own name and maps back to the same button, so
                // these round-trip exactly: for example, BTN_LEFT_THUMBSTICK_UP becomes "LstickUp"
                // and converts back to BTN_LEFT_THUMBSTICK_UP.
                case GamepadButton.BTN_RIGHT_THUMBSTICK_UP:
                    anchorName = "RstickUp";
                    break;
                case GamepadButton.BTN_LEFT_THUMBSTICK_UP:
                    anchorName = "LstickUp";
                    break;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN:
                    anchorName = "RstickDown";
                    break;
                case GamepadButton.BTN_LEFT_THUMBSTICK_DOWN:
                    anchorName = "LstickDown";
                    break;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT:
                    anchorName = "RstickLeft";
                    break;
                case GamepadButton.BTN_LEFT_THUMBSTICK_LEFT:
                    anchorName = "LstickLeft";
                    break;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT:
                    anchorName = "RstickRight";
                    break;
                case GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT:
                    anchorName = "LstickRight";
                    break;
                // All stick and trigger zones share "BindingFrame", so the zone cannot be
                // recovered from the name. Converting "BindingFrame" back gives BTN_NOT_SELECTED.
                case GamepadButton.BTN_LEFT_THUMBSTICK_LOW:
                case GamepadButton.BTN_LEFT_THUMBSTICK_MED:
                case GamepadButton.BTN_LEFT_THUMBSTICK_HIGH:
                    anchorName = "BindingFrame";
                    break;
                // The right-stick zones give the same name as the left-stick ones, so neither the
                // side nor the level survives the conversion to a name.
                case GamepadButton.BTN_RIGHT_THUMBSTICK_LOW:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_MED:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH:
                    anchorName = "BindingFrame";
                    break;
                // Unlike their zones, the whole triggers have distinct names, so BTN_LEFT_TRIGGER
                // becomes "LT" and converts back to BTN_LEFT_TRIGGER.
                case GamepadButton.BTN_LEFT_TRIGGER:
                    anchorName = "LT";
                    break;
                case GamepadButton.BTN_RIGHT_TRIGGER:
                    anchorName = "RT";
                    break;
                case GamepadButton.BTN_LEFT_TRIGGER_LOW:
                case GamepadButton.BTN_LEFT_TRIGGER_MED:
                case GamepadButton.BTN_LEFT_TRIGGER_HIGH:
                    anchorName = "BindingFrame";
                    break;
                case GamepadButton.BTN_RIGHT_TRIGGER_LOW:
                case GamepadButton.BTN_RIGHT_TRIGGER_MED:
                case GamepadButton.BTN_RIGHT_TRIGGER_HIGH:
                    anchorName = "BindingFrame";
                    break;
            }
            // Callers of this static method, including the other converter's ConvertBack, receive
            // null whenever no case matched.
            return anchorName;
        }
    }
}
