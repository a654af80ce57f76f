/*
 * Gives the plus entry of the Combo menu its icon from the KeyComboSeparator resource and an empty
 * description.
 */
using System.Windows;
using System.Windows.Media;

namespace XBEliteWPF.Controls.XBBindingControls.BindingAnnotation
{
    /// <summary>
    /// Объект разделителя в меню Комбо
    /// </summary>
    public class MacroPlusAnnotation : BaseMacroAnnotation
    {
        /// <inheritdoc/>
        protected override Drawing GetIconUri()
        {
            // Because equality is by type only, any two plus annotations are equal.
            return Application.Current.TryFindResource("KeyComboSeparator") as Drawing;
        }

        protected override string GetDescription()
        {
            return string.Empty;
        }
    }
}
