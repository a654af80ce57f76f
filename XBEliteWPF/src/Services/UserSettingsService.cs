using System;
using JalraLia.NET.Common.Utils;
using XBEliteWPF.Services.Interfaces;

namespace XBEliteWPF.Services
{
    /// <summary>
    /// The user's settings, kept in the program's registry key "Config".
    /// </summary>
    public class UserSettingsService : IUserSettingsService
    {
        public string ScreenshotsFolderPath { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

        public bool TurnOffControllerOption { get; set; }

        /// <summary>
        /// The controller's power-down timeout when the option is on (the profile keeps it in a
        /// byte).
        /// </summary>
        public int TurnOffControllerTimeout { get; set; } = 15;

        public void Save()
        {
            RegistryHelper.SetString("Config", "ScreenshotsFolderPath", ScreenshotsFolderPath);
            RegistryHelper.SetString("Config", "TurnOffControllerOption", TurnOffControllerOption ? "1" : "0");
            RegistryHelper.SetString("Config", "TurnOffControllerTimeout", TurnOffControllerTimeout.ToString());
        }

        public void Load()
        {
            ScreenshotsFolderPath = RegistryHelper.GetString("Config", "ScreenshotsFolderPath", ScreenshotsFolderPath, false);
            TurnOffControllerOption = RegistryHelper.GetValue("Config", "TurnOffControllerOption", TurnOffControllerOption ? 1 : 0) == 1;
            TurnOffControllerTimeout = RegistryHelper.GetValue("Config", "TurnOffControllerTimeout", TurnOffControllerTimeout);
        }
    }
}
