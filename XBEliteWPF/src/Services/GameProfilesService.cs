/*
 * Builds the game list once, when the service is constructed, from the folders under
 * GAMES_DIRECTORY_PATH. Each folder becomes a GameVM named after it, and each .rewasd file in it
 * becomes a ProfileVM that shares the injected services. The first game starts out current, and so
 * does the first profile of each game after sorting. When the program closes,
 * CheckCanCloseApplication asks the current profile to save only if its bindings, shift layers
 * included, have changed.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using JalraLia.NET.Common.ViewModel.BindableBase;
using XBEliteWPF.DataModels;
using XBEliteWPF.Enums;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.ViewModels;

namespace XBEliteWPF.Services
{
    /// <summary>
    /// The games and their profiles: each folder under the games folder is a game, each config file
    /// in it one of its profiles.
    /// </summary>
    public class GameProfilesService : ZBindableBase, IGameProfilesService
    {
        public const string PROFILE_FILE_EXTENSION = ".rewasd";

        private GameVM _currentGame;

        public static string GAMES_DIRECTORY_PATH
        {
            get { return Path.Combine(App.PROGRAMM_DATA_DIRECTORY_PATH, "Games"); }
        }

        public ObservableCollection<GameVM> GamesCollection { get; } = new ObservableCollection<GameVM>();

        public GameVM CurrentGame
        {
            get { return _currentGame; }
            set { SetProperty(ref _currentGame, value); }
        }

        public GameProfilesService(IConfigFileService configFileService, Lazy<IGamepadService> gamepadServiceLazy, ILicensingService licensingService)
        {
            // Without the games folder the collection stays empty and CurrentGame ends up null.
            if (Directory.Exists(GAMES_DIRECTORY_PATH))
            {
                // Paths are ordered with the default string comparison. They all share one parent,
                // so this orders them by folder name.
                foreach (string gameFolderPath in Directory.GetDirectories(GAMES_DIRECTORY_PATH).OrderBy(x => x))
                {
                    GameVM game = new GameVM(Path.GetFileName(gameFolderPath), gameFolderPath);
                    foreach (string profilePath in Directory.GetFiles(gameFolderPath, "*" + PROFILE_FILE_EXTENSION))
                    {
                        game.ProfileCollection.Add(new ProfileVM(profilePath, configFileService, this, gamepadServiceLazy, licensingService, game) { GameName = game.Name });
                    }
                    // Profiles are sorted before the first one is taken, so CurrentProfile is the
                    // first in sorted order, or null for a folder with no profile files.
                    Utils.XBUtil.XBUtils.SortObservableCollection(game.ProfileCollection);
                    game.CurrentProfile = game.ProfileCollection.FirstOrDefault();
                    GamesCollection.Add(game);
                }
            }
            CurrentGame = GamesCollection.FirstOrDefault();
        }

        /// <summary>
        /// Unsaved changes of the current profile are saved before it is left.
        /// </summary>
        public GameChangedResult CheckCanCloseApplication()
        {
            ProfileVM profile = CurrentGame?.CurrentProfile;
            if (profile == null || !profile.BindingCollection.IsChangedIncludingShiftCollections)
            {
                return GameChangedResult.None;
            }
            // The profile's save result decides the answer: true gives Save and false gives
            // Cancel.
            return profile.SaveProfileToXML(true) ? GameChangedResult.Save : GameChangedResult.Cancel;
        }
    }
}
