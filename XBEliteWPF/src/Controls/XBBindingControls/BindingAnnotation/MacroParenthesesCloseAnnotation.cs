using System.Windows;
using System.Windows.Media;

namespace XBEliteWPF.Controls.XBBindingControls.BindingAnnotation
{
    /// <summary>
    /// Объект кружочка закрывающей скобки в меню Комбо
    /// </summary>
    public class MacroParenthesesCloseAnnotation : BaseMacroAnnotation
    {
        /// <inheritdoc/>
        protected override Drawing GetIconUri()
        {
            // Has no icon. The bracket is shown only as the text ")".
            return null;
        }

        protected override string GetDescription()
        {
            // Closes a group opened by MacroParenthesesOpenAnnotation.
            return ")";
        }
    }
}
