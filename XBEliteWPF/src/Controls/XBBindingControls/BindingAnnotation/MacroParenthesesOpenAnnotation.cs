using System.Windows;
using System.Windows.Media;

namespace XBEliteWPF.Controls.XBBindingControls.BindingAnnotation
{
    /// <summary>
    /// Объект кружочка открывающей скобки в меню Комбо
    /// </summary>
    public class MacroParenthesesOpenAnnotation : BaseMacroAnnotation
    {
        /// <inheritdoc/>
        protected override Drawing GetIconUri()
        {
            // Has no icon. The bracket is shown only as the text "(".
            return null;
        }

        protected override string GetDescription()
        {
            // Opens a group of steps and is expected to pair with a closing bracket annotation.
            return "(";
        }
    }
}
