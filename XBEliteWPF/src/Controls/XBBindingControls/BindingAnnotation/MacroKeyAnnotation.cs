/*
 * Represents one scan-code key in the Combo menu. Its icon comes from the shared mapping-drawing
 * helper, and text is shown only where the icon does not stand in for the key.
 */
using System.Windows;
using System.Windows.Media;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBUtil = XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.Controls.XBBindingControls.BindingAnnotation
{
    /// <summary>
    /// Объект клавиши в меню Комбо
    /// </summary>
    public class MacroKeyAnnotation : BaseMacroAnnotation
    {
        /// <summary>
        /// Название клавиши
        /// </summary>
        public KeyScanCodeV2 _key;

        public MacroKeyAnnotation(KeyScanCodeV2 key)
        {
            _key = key;
        }

        /// <summary>
        /// Получить иконку клавиши
        /// </summary>
        /// <returns>Ссылка на иконку</returns>
        protected override Drawing GetIconUri()
        {
            return XBUtil.XBUtils.GetAnnotationDrawingForBaseRewasdMapping(_key, true);
        }

        /// <summary>
        /// Получить описание аннотации
        /// </summary>
        protected override string GetDescription()
        {
            // Returns ShortFriendlyName for keys mapped to a num key, and for mapped keys whose
            // icon lookup gives null. This check calls GetIconUri a second time.
            if (_key.IsMappedToNumKey || (!_key.IsNotMapped && GetIconUri() == null))
            {
                return _key.ShortFriendlyName;
            }

            // Returns null here, not the empty string that other annotations give, when the icon
            // alone represents the key.
            return null;
        }

        /// <inheritdoc/>
        public override bool Equals(BaseMacroAnnotation macroAnnotation)
        {
            if (GetType() != macroAnnotation.GetType()) return false;

            // Two key annotations are equal only when their _key values compare equal with ==.
            return _key == ((MacroKeyAnnotation)macroAnnotation)._key;
        }
    }
}
