/*
 * Copies a profile's saved config file to a path the user picks in a save dialog, then closes the
 * share window. ShareCommand runs Share. Window is used as the dialog's owner and is closed after
 * a copy.
 */
using System.IO;
using JalraLia.NET.Common.ViewModel.BindableBase;
using Microsoft.Win32;
using Prism.Commands;
using XBEliteWPF.DataModels;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Views.SecondaryWindows;

namespace XBEliteWPF.ViewModels
{
    /// <summary>
    /// Shares a profile: its saved config file is copied to a file the user picks.
    /// </summary>
    public class ShareVM : ZBindableBase
    {
        private readonly IConfigFileService _configFileService;
        private readonly IGameProfilesService _gameProfilesService;
        private readonly ILicensingService _licensingService;
        private DelegateCommand _shareCommand;

        public ProfileVM Profile { get; }

        public ShareWindow Window { get; set; }

        public ShareVM(ProfileVM profile, IConfigFileService configFileService, IGameProfilesService gameProfilesService, ILicensingService licensingService)
        {
            Profile = profile;
            _configFileService = configFileService;
            _gameProfilesService = gameProfilesService;
            _licensingService = licensingService;
        }

        public DelegateCommand ShareCommand
        {
            get { return _shareCommand ?? (_shareCommand = new DelegateCommand(Share)); }
        }

        private void Share()
        {
            // The dialog suggests the profile file's own name and filters on its extension; for a
            // path ending in ".json" the filter is "*.json|*.json", whose display text and pattern
            // are the same.
            SaveFileDialog dialog = new SaveFileDialog
            {
                FileName = Path.GetFileName(Profile.ProfilePath),
                Filter = "*" + Path.GetExtension(Profile.ProfilePath) + "|*" + Path.GetExtension(Profile.ProfilePath)
            };
            // ShowDialog returns a nullable bool; only true, when the user confirms, leads to the
            // copy, and false or null leaves the window open.
            if (dialog.ShowDialog(Window) == true)
            {
                // Overwrite is on, so a file already at the chosen path is replaced.
                File.Copy(Profile.ProfilePath, dialog.FileName, true);
                // When Window is null, the copy still happens and nothing is closed.
                Window?.Close();
            }
        }
    }
}
