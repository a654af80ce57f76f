using System.Windows.Controls;

namespace XBEliteWPF.Views
{
    /// <summary>
    /// The main window's content, with MainContentVM as its DataContext.
    /// </summary>
    public partial class MainContent : UserControl
    {
        public MainContent()
        {
            InitializeComponent();
        }
    }
}
