/*
 * A window whose bindings read from the ShareVM it is given as DataContext.
 */
using System.Windows;
using XBEliteWPF.ViewModels;

namespace XBEliteWPF.Views.SecondaryWindows
{
    public partial class ShareWindow : Window
    {
        public ShareWindow(ShareVM shareVM)
        {
            InitializeComponent();
            DataContext = shareVM;
        }
    }
}
