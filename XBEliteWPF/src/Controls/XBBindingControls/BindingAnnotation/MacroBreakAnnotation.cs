/*
 * Gives the break entry of the Combo menu its icon from the KeyComboBreak application resource and
 * an empty description.
 */
using System.Windows;
using System.Windows.Media;

namespace XBEliteWPF.Controls.XBBindingControls.BindingAnnotation
{
    /// <summary>
    /// Объект кнопки break в меню Комбо
    /// </summary>
    public class MacroBreakAnnotation : BaseMacroAnnotation
    {
        /// <inheritdoc/>
        protected override Drawing GetIconUri()
        {
            // The as-cast turns a missing or non-Drawing resource into a null icon.
            return Application.Current.TryFindResource("KeyComboBreak") as Drawing;
        }

        protected override string GetDescription()
        {
            return string.Empty;
        }
    }
}
