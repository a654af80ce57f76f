// Stand-in for the maker's shared library (JalraLia.NET.Common): file opening with retries, and the
// Windows key-code mapping call.
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace JalraLia.NET.Common.Utils
{
    public static class DSUtils
    {
        public enum MapType : uint
        {
            VirtualKeyToScancode = 0,
            ScancodeToVirtualKey = 1,
            VirtualKeyToChar = 2,
            ScancodeToVirtualKeyNoNlsSource = 3
        }

        [DllImport("user32.dll")]
        private static extern uint MapVirtualKeyW(uint code, MapType mapType);

        public static uint MapVirtualKey(uint code, MapType mapType)
        {
            return MapVirtualKeyW(code, mapType);
        }

        /// <summary>
        /// Opens the file, retrying while another process holds it; null when every try failed.
        /// </summary>
        public static FileStream WaitForFile(string path, FileMode mode, FileAccess access, FileShare share, int tries, int delayMs)
        {
            for (int i = 0; i < tries; i++)
            {
                try
                {
                    return new FileStream(path, mode, access, share);
                }
                catch (IOException) when (i < tries - 1)
                {
                    Thread.Sleep(delayMs);
                }
                catch (IOException)
                {
                }
            }
            return null;
        }
    }
}
