using System.Windows;
using System.Windows.Media;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBUtil = XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.Controls.XBBindingControls.BindingAnnotation
{
    /// <summary>
    /// Объект клавиши геймпада в меню Комбо
    /// </summary>
    public class MacroGamepadAnnotation : BaseMacroAnnotation
    {
        /// <summary>
        /// Название клавиши
        /// </summary>
        public KeyScanCodeV2 Key { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        public MacroGamepadAnnotation(KeyScanCodeV2 key)
        {
            Key = key;
        }

        /// <summary>
        /// Получить иконку аннотации
        /// </summary>
        /// <returns>Ссылка на иконку</returns>
        protected override Drawing GetIconUri()
        {
            // The icon comes from the shared mapping lookup. The second argument is passed the
            // same way as for keyboard keys.
            return XBUtil.XBUtils.GetAnnotationDrawingForBaseRewasdMapping(Key, true);
        }

        /// <summary>
        /// Получить описание аннотации
        /// </summary>
        protected override string GetDescription()
        {
            // Gamepad buttons are shown only by their icon.
            return string.Empty;
        }

        /// <inheritdoc/>
        public override bool Equals(BaseMacroAnnotation macroAnnotation)
        {
            if (GetType() != macroAnnotation.GetType()) return false;

            // Equality compares only the key, so the same button added twice counts as one
            // annotation.
            return Key == ((MacroGamepadAnnotation)macroAnnotation).Key;
        }
    }
}
