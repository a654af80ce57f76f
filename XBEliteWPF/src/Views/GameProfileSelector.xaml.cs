using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalraLia.NET.Common.Utils;

namespace XBEliteWPF.Views
{
  /// <summary>
  /// Interaction logic for GameProfileSelector.xaml
  /// </summary>
  public partial class GameProfileSelector : UserControl
  {
    #region Private fields

    /// <summary>
    /// Indicates whether mouse button is pressed certain time or not.
    /// Used to prevent list item switching when used does mouse double-click.
    /// </summary>
    private bool _isMousePressed = false;

    #endregion

    #region Ctor

    public GameProfileSelector()
    {
      InitializeComponent();
    }

    #endregion

    #region Private methods

    private void ProfilesList_OnPreviewMouseMove(object sender, MouseEventArgs e)
    {
      // While a button is held, capture is dropped on every move so the list does not follow the
      // drag.
      if (_isMousePressed)
      {
        (sender as ListBox)?.ReleaseMouseCapture();
      }
    }

    private void ProfilesList_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      // A second press before any mouse-up is swallowed, so a double-click cannot switch the
      // selected item.
      if (_isMousePressed)
      {
        e.Handled = true;
        return;
      }

      _isMousePressed = true;
    }

    private void ProfilesList_OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
      _isMousePressed = false;
    }

    private void ProfilesList_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      var scrollViewer = (sender as ListBox)?.FindChildren<ScrollViewer>().FirstOrDefault();

      // Wheel up (positive delta) scrolls one line left; zero or negative scrolls right.
      if (e.Delta > 0)
      {
        scrollViewer?.LineLeft();
      }
      else
      {
        scrollViewer?.LineRight();
      }

      // Prevent to propate event to main window
      e.Handled = true;
    }

    private void ProfilesList_OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Prevent right button click action
      e.Handled = true;
    }

    #endregion
  }
}
