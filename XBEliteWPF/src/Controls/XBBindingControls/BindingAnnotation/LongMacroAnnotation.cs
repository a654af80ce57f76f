/*
 * Gives the long-macro Combo menu entry its icon from the MacrosMapping application resource and
 * an empty description.
 */
using System.Windows;
using System.Windows.Media;

namespace XBEliteWPF.Controls.XBBindingControls.BindingAnnotation
{
    /// <summary>
    /// Объект длинного макроса в меню Комбо
    /// </summary>
    public class LongMacroAnnotation : BaseMacroAnnotation
    {
        /// <inheritdoc/>
        protected override Drawing GetIconUri()
        {
            // A missing resource, or one that is not a Drawing, gives a null icon because of the
            // as-cast.
            return Application.Current.TryFindResource("MacrosMapping") as Drawing;
        }

        protected override string GetDescription()
        {
            return string.Empty;
        }
    }
}
