// Stand-in for the maker's shared library (JalraLia.NET.Common): its message boxes, shown as plain
// WPF message boxes. The "do not show again" and "remember my choice" boxes keep the user's answer
// in the registry under the key they are given.
using System.Windows;
using JalraLia.NET.Common.Utils;

namespace JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox
{
    public static class DTMessageBox
    {
        public static MessageBoxResult Show(string text)
        {
            return MessageBox.Show(text);
        }

        public static MessageBoxResult Show(string text, MessageBoxButton button, MessageBoxImage image)
        {
            return MessageBox.Show(text, "", button, image);
        }

        public static MessageBoxResult Show(string text, MessageBoxButton button, MessageBoxImage image, string okButtonText, bool isTopmost)
        {
            return MessageBox.Show(text, "", button, image);
        }
    }
}

namespace JalraLia.NET.Common.View.SecondaryWindows
{
    public static class MessageBoxWithDoNotShowLogic
    {
        /// <summary>
        /// Returns the default result without asking once the user chose not to be asked again
        /// (a "DoNotShow" registry value under the given key).
        /// </summary>
        public static MessageBoxResult Show(Window owner, string text, MessageBoxButton button, MessageBoxImage image, string key,
            MessageBoxResult defaultResult = MessageBoxResult.OK, bool isTopmost = false, int timeoutMs = 0, string doNotShowText = null,
            string cancelButtonText = null, string yesButtonText = null, string noButtonText = null, string uuid = null, string okButtonText = null)
        {
            if (RegistryHelper.GetValue(@"DoNotShow", key, 0) == 1)
            {
                return defaultResult;
            }
            return owner == null ? MessageBox.Show(text, "", button, image) : MessageBox.Show(owner, text, "", button, image);
        }
    }

    public static class MessageBoxWithRememberMyChoiceLogic
    {
        /// <summary>
        /// Returns the remembered answer, kept under registryNamespace\registryName, when there is one.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string text, MessageBoxButton button, MessageBoxImage image, string key,
            string registryNamespace, string registryName, bool isTopmost = false, int timeoutMs = 0, string rememberText = null,
            string cancelButtonText = null, string yesButtonText = null, string noButtonText = null, string uuid = null)
        {
            int remembered = RegistryHelper.GetValue(registryNamespace, registryName, (int)MessageBoxResult.None);
            if (remembered != (int)MessageBoxResult.None)
            {
                return (MessageBoxResult)remembered;
            }
            return owner == null ? MessageBox.Show(text, "", button, image) : MessageBox.Show(owner, text, "", button, image);
        }
    }
}
