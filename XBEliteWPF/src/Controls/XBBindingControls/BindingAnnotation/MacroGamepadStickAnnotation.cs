/*
 * Represents a gamepad stick direction with a deflection percentage in the Combo menu. The icon
 * depends on the deflection: zero selects an axis drawing from application resources by the key's
 * description, and any other value goes to the shared mapping-drawing helper, the same one key and
 * gamepad annotations use. Two instances are equal only when both the key and the deflection
 * match, so one direction at two deflections is tracked as two separate annotations.
 */
using System.Windows;
using System.Windows.Media;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBUtil = XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.Controls.XBBindingControls.BindingAnnotation
{
    /// <summary>
    /// Объект клавиши отклонения стика геймпада в меню Комбо
    /// </summary>
    public class MacroGamepadStickAnnotation : BaseMacroAnnotation
    {
        /// <summary>
        /// Название клавиши
        /// </summary>
        public KeyScanCodeV2 Key { get; set; }

        /// <summary>
        /// Процент отклонения стика
        /// </summary>
        public short _deflectionPercentage;

        /// <summary>
        /// Конструктор
        /// </summary>
        public MacroGamepadStickAnnotation(KeyScanCodeV2 key, short deflectionPercentage)
        {
            Key = key;
            _deflectionPercentage = deflectionPercentage;
        }

        /// <summary>
        /// Получить иконку аннотации
        /// </summary>
        /// <returns>Ссылка на иконку</returns>
        protected override Drawing GetIconUri()
        {
            // Only an exact 0 takes the axis branch; any non-zero deflection, negative values
            // included, uses the helper below.
            if (_deflectionPercentage == 0)
            {
                return GetIconForZeroDeflectionPercentage();
            }

            return XBUtil.XBUtils.GetAnnotationDrawingForBaseRewasdMapping(Key, true);
        }

        /// <summary>
        /// Иконка если отклонения стика равно 0
        /// </summary>
        private Drawing GetIconForZeroDeflectionPercentage()
        {
            Drawing annotationDrawing = null;
            // Up and down share the Y-axis drawing and left and right share the X-axis drawing,
            // for each stick. For example, BTN_LEFT_THUMBSTICK_DOWN at 0 shows
            // IcoXBLStickYaxisZero.
            switch (Key.Description)
            {
                case "BTN_LEFT_THUMBSTICK_UP":
                case "BTN_LEFT_THUMBSTICK_DOWN":
                    annotationDrawing = Application.Current.TryFindResource("IcoXBLStickYaxisZero") as Drawing;
                    break;
                case "BTN_LEFT_THUMBSTICK_LEFT":
                case "BTN_LEFT_THUMBSTICK_RIGHT":
                    annotationDrawing = Application.Current.TryFindResource(
                        "IcoXBLStickXaxisZero") as Drawing;
                    break;
                case "BTN_RIGHT_THUMBSTICK_UP":
                case "BTN_RIGHT_THUMBSTICK_DOWN":
                    annotationDrawing = Application.Current.TryFindResource(
                        "IcoXBRStickYaxisZero") as Drawing;
                    break;
                case "BTN_RIGHT_THUMBSTICK_LEFT":
                case "BTN_RIGHT_THUMBSTICK_RIGHT":
                    annotationDrawing = Application.Current.TryFindResource(
                        "IcoXBRStickXaxisZero") as Drawing;
                    break;
            }

            // A description that matches no case, or a failed resource lookup, returns null, so
            // the annotation has no icon.
            return annotationDrawing;
        }

        /// <summary>
        /// Получить описание аннотации
        /// </summary>
        protected override string GetDescription()
        {
            return string.Empty;
        }

        /// <inheritdoc/>
        public override bool Equals(BaseMacroAnnotation macroAnnotation)
        {
            if (GetType() != macroAnnotation.GetType()) return false;

            // Comparing the deflection as well means that left stick up at 50 and at 100 are not
            // equal.
            return Key == ((MacroGamepadStickAnnotation)macroAnnotation).Key && _deflectionPercentage == ((MacroGamepadStickAnnotation)macroAnnotation)._deflectionPercentage;
        }
    }
}
