// Stand-in for the maker's shared library (JalraLia.NET.Common): the program's settings under
// HKEY_CURRENT_USER\Software\XBEliteWPF, read and written through Microsoft.Win32.Registry.
using Microsoft.Win32;

namespace JalraLia.NET.Common.Utils
{
    public static class RegistryHelper
    {
        public static string RootKeyPath = @"Software\XBEliteWPF";

        private static string KeyPath(string key)
        {
            return string.IsNullOrEmpty(key) ? RootKeyPath : RootKeyPath + "\\" + key;
        }

        public static int GetValue(string key, string name, int defaultValue)
        {
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(KeyPath(key)))
            {
                object value = rk?.GetValue(name);
                return value is int i ? i : int.TryParse(value?.ToString(), out int parsed) ? parsed : defaultValue;
            }
        }

        public static string GetString(string key, string name, string defaultValue, bool createIfMissing)
        {
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(KeyPath(key)))
            {
                string value = rk?.GetValue(name) as string;
                if (value != null)
                {
                    return value;
                }
            }
            if (createIfMissing)
            {
                SetString(key, name, defaultValue);
            }
            return defaultValue;
        }

        public static void SetString(string key, string name, string value)
        {
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(KeyPath(key)))
            {
                rk.SetValue(name, value ?? "");
            }
        }

        public static bool KeyExists(string key, string subKey)
        {
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(KeyPath(key) + "\\" + subKey))
            {
                return rk != null;
            }
        }

        public static bool ValueExists(string key, string name)
        {
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(KeyPath(key)))
            {
                return rk?.GetValue(name) != null;
            }
        }
    }
}
