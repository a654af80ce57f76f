using System;
using System.IO;
using JalraLia.NET.Common.DSBaseApp;
using XBEliteWPF.Services.Interfaces;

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

        /// <summary>
        /// The licence check that every service call waits behind.
        /// </summary>
        public static ILicensingService LicensingService { get; set; }

        /// <summary>
        /// Closes the program's agent before the background service is started. The agent program
        /// is not part of this source, so there is none to close.
        /// </summary>
        public static void ShutdownAgent()
        {
        }
    }
}
