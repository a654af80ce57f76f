/*
 * Gives the rumble entry of the Combo menu an empty description and its icon from the UriRumble
 * application resource.
 */
using System.Windows;
using System.Windows.Media;

namespace XBEliteWPF.Controls.XBBindingControls.BindingAnnotation
{
    /// <summary>
    /// Объект кнопки вибрации в меню Комбо
    /// </summary>
    public class MacroRumbleAnnotation : BaseMacroAnnotation
    {
        protected override string GetDescription()
        {
            return string.Empty;
        }

        /// <inheritdoc/>
        protected override Drawing GetIconUri()
        {
            // The as-cast makes the icon null when the resource is missing or is not a Drawing.
            return Application.Current.TryFindResource("UriRumble") as Drawing;
        }

    }
}
