using System.Linq;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.ViewModel.BindableBase;
using XBEliteWPF.DataModels;

namespace XBEliteWPF.ViewModels
{
    /// <summary>
    /// One game: a folder whose config files are the game's profiles, one of them current.
    /// </summary>
    public class GameVM : ZBindableBase
    {
        private ProfileVM _currentProfile;

        public string Name { get; }

        public string GameFolderPath { get; }

        public SortableObservableCollection<ProfileVM> ProfileCollection { get; } = new SortableObservableCollection<ProfileVM>();

        /// <summary>
        /// A profile is read from its file when it becomes current, before the change is announced:
        /// a read replaces its binding collection.
        /// </summary>
        public ProfileVM CurrentProfile
        {
            get { return _currentProfile; }
            set
            {
                if (!ReferenceEquals(_currentProfile, value))
                {
                    value?.ReadProfileFromXML();
                }
                SetProperty(ref _currentProfile, value);
            }
        }

        public GameVM(string name, string gameFolderPath)
        {
            Name = name;
            GameFolderPath = gameFolderPath;
        }

        /// <summary>
        /// Takes a deleted profile out of the list; when it was current, the first one left becomes
        /// current.
        /// </summary>
        public void DeleteProfile(ProfileVM profile)
        {
            ProfileCollection.Remove(profile);
            if (CurrentProfile == profile)
            {
                CurrentProfile = ProfileCollection.FirstOrDefault();
            }
        }
    }
}
