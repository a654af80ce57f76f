using System.Windows;
using System.Windows.Media;

namespace XBEliteWPF.Controls.XBBindingControls.BindingAnnotation
{
    /// <summary>
    /// Объект кнопки разделителя в меню Комбо (иконка пустая)
    /// </summary>
    public class MacroSeparatorAnnotation : BaseMacroAnnotation
    {
        /// <inheritdoc/>
        protected override Drawing GetIconUri()
        {
            // A separator has no icon and is drawn only as the comma text.
            return null;
        }

        protected override string GetDescription()
        {
            // A comma separates the steps of a sequence.
            return ",";
        }
    }
}
