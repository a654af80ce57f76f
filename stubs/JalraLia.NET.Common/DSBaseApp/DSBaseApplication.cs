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

        /// <summary>
        /// The main window is watched once the subclass's start has made it: the queued call runs
        /// before the window first draws.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (MainWindow != null)
                {
                    MainWindow.ContentRendered += MainWindowContentRendered;
                }
            }));
        }

        private void MainWindowContentRendered(object sender, EventArgs e)
        {
            MainWindow.ContentRendered -= MainWindowContentRendered;
            OnMainWindowContentRendered?.Invoke(this, e);
        }
    }
}
