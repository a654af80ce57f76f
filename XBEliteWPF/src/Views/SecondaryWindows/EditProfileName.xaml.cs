using System.Windows;
using XBEliteWPF.DataModels;

namespace XBEliteWPF.Views.SecondaryWindows
{
    /// <summary>
    /// Edits a profile's name; WindowResult tells how it was closed.
    /// </summary>
    public partial class EditProfileName : Window
    {
        public MessageBoxResult WindowResult { get; private set; } = MessageBoxResult.Cancel;

        public EditProfileName(ProfileVM profile)
        {
            InitializeComponent();
            DataContext = profile;
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            WindowResult = MessageBoxResult.OK;
            Close();
        }
    }
}
