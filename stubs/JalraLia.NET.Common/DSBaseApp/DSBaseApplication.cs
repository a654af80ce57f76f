// Stand-in for the maker's shared library (JalraLia.NET.Common): the WPF application base class.
// It raises OnMainWindowContentRendered once the main window has drawn its content.
using System;
using System.Windows;

namespace JalraLia.NET.Common.DSBaseApp
{
    public class DSBaseApplication : Application
    {
        public static bool IsRebootRequired { get; set; }

        public event EventHandler OnMainWindowContentRendered;

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (MainWindow != null)
            {
                MainWindow.ContentRendered -= MainWindowContentRendered;
                MainWindow.ContentRendered += MainWindowContentRendered;
            }
        }

        private void MainWindowContentRendered(object sender, EventArgs e)
        {
            MainWindow.ContentRendered -= MainWindowContentRendered;
            OnMainWindowContentRendered?.Invoke(this, e);
        }
    }
}
