using System.Windows.Controls;

namespace XBEliteWPF.Controls.XBBindingControls.BindingFrame.BindingFrameViews
{
    /// <summary>
    /// Base of the binding frame's views: each shows one kind of binding of the button being edited,
    /// bound to the view model the frame is given as its DataContext.
    /// </summary>
    public class BaseBFView : UserControl
    {
    }
}
