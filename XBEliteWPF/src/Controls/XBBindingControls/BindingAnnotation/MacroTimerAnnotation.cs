/*
 * Gives the timer entry of the Combo menu its icon from the KeyComboTimer resource and an empty
 * description.
 */
using System.Windows;
using System.Windows.Media;

namespace XBEliteWPF.Controls.XBBindingControls.BindingAnnotation
{
    /// <summary>
    /// Объект кнопки таймера в меню Комбо
    /// </summary>
    public class MacroTimerAnnotation : BaseMacroAnnotation
    {
        /// <inheritdoc/>
        protected override Drawing GetIconUri()
        {
            // Null if the resource is missing or is not a Drawing; all timer annotations compare
            // equal by type.
            return Application.Current.TryFindResource("KeyComboTimer") as Drawing;
        }

        protected override string GetDescription()
        {
            return string.Empty;
        }
    }
}
