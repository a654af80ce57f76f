/*
 * Gives the repeat entry of the Combo menu its icon from the Cycle application resource and an
 * empty description.
 */
using System.Windows;
using System.Windows.Media;

namespace XBEliteWPF.Controls.XBBindingControls.BindingAnnotation
{
    /// <summary>
    /// Объект кнопки повторения в меню Комбо
    /// </summary>
    public class MacroRepeatAnnotation : BaseMacroAnnotation
    {
        /// <inheritdoc/>
        protected override Drawing GetIconUri()
        {
            // A missing or non-Drawing resource gives a null icon through the as-cast.
            return Application.Current.TryFindResource("Cycle") as Drawing;
        }

        protected override string GetDescription()
        {
            return string.Empty;
        }
    }
}
