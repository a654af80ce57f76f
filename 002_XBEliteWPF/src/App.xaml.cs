using System;
using System.IO;
using JalraLia.NET.Common.DSBaseApp;

namespace XBEliteWPF
{
    /// <summary>
    /// The program's start, and the services and messages that the rest of the program reaches
    /// through it.
    /// </summary>
    public partial class App : DSBaseApplication
    {
        /// <summary>
        /// Where the program keeps its saved data (devices, slot hotkeys, profile info).
        /// </summary>
        public static string PROGRAMM_DATA_DIRECTORY_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "XBEliteWPF");
    }
}
