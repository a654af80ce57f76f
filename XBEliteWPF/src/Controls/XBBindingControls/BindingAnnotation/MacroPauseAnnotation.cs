/*
 * Gives the pause entry of the Combo menu an empty description and its icon from the KeyComboPause
 * resource. It keeps the base type-only equality.
 */
using System.Windows;
using System.Windows.Media;

namespace XBEliteWPF.Controls.XBBindingControls.BindingAnnotation
{
    /// <summary>
    /// Объект кнопки паузы в меню Комбо
    /// </summary>
    public class MacroPauseAnnotation : BaseMacroAnnotation
    {
        protected override string GetDescription()
        {
            return string.Empty;
        }

        /// <inheritdoc/>
        protected override Drawing GetIconUri()
        {
            // Null if the resource is missing or is not a Drawing.
            return Application.Current.TryFindResource("KeyComboPause") as Drawing;
        }
    }
}
