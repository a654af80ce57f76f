// Test-run stand-in for WPF's PresentationFramework, which Mono does not have. It holds only the
// types and members that the code under test names, so that Mono can load that code; no window is
// ever shown, and the current application is a plain one unless a test makes its own.
using System;

namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4
    }

    public enum MessageBoxImage
    {
        None = 0,
        Error = 16,
        Question = 32,
        Exclamation = 48,
        Information = 64
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }

    public class StartupEventArgs : EventArgs
    {
    }

    /// <summary>
    /// No window is shown in a test run, so nobody answers a message box.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBoxResult.None;
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBoxResult.None;
        }
    }

    public class Window
    {
        public event EventHandler ContentRendered;
    }

    public class Application
    {
        private static Application _current;

        /// <summary>
        /// As in WPF, the application made last. A test run has no start of its own, so a plain
        /// application stands in until one is made.
        /// </summary>
        public static Application Current
        {
            get { return _current ?? (_current = new Application()); }
        }

        public Application()
        {
            _current = this;
        }

        /// <summary>
        /// The stand-in holds no resources.
        /// </summary>
        public object TryFindResource(object resourceKey)
        {
            return null;
        }

        public Window MainWindow { get; set; }

        protected virtual void OnStartup(StartupEventArgs e)
        {
        }

        public void Shutdown()
        {
        }
    }
}
