/*
 * Declares screenshot path and controller turn-off settings, persisted through Save and Load.
 */
namespace XBEliteWPF.Services.Interfaces
{
    public interface IUserSettingsService
    {
        string ScreenshotsFolderPath { get; set; }
        bool TurnOffControllerOption { get; set; }
        int TurnOffControllerTimeout { get; set; }

        void Save();
        void Load();
    }
}
