/*
 * Pauses the main content's key poller while this control is loaded and restarts it on unload,
 * using the MainContent view model found above it in the visual tree.
 */
using System.Windows;
using System.Windows.Controls;
using JalraLia.NET.Common.Utils;
using XBEliteWPF.ViewModels;

namespace XBEliteWPF.Views.ContentZoneGamepad
{
  /// <summary>
  /// Interaction logic for AdvancedStickSettings.xaml
  /// </summary>
  public partial class AdvancedStickSettings : UserControl
  {
    #region Private fields

    private MainContentVM _mainContentVM;

    #endregion

    #region Ctor

    public AdvancedStickSettings()
    {
      InitializeComponent();

      Loaded += (sender, args) =>
      {
        var parent = this.FindParent<MainContent>();
        // If the DataContext is not a MainContentVM, this stays null and both the suspend and the
        // restart are skipped.
        _mainContentVM = parent.DataContext as MainContentVM;

        _mainContentVM?.SuspendKeyPoller();
      };

      Unloaded += (sender, args) =>
      {
        _mainContentVM?.StartKeyPoller();
      };
    }

    #endregion
  }
}
