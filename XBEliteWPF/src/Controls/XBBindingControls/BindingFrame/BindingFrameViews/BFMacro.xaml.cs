/*
 * Code-behind for a macro view derived from BaseBFView; its constructor only loads its XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using XBEliteWPF.Infrastructure.KeyBindings;

namespace XBEliteWPF.Controls.XBBindingControls.BindingFrame.BindingFrameViews
{
    public partial class BFMacro : BaseBFView
    {
        public BFMacro()
        {
            InitializeComponent();
        }
    }
}
