using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.ExtensionMethods;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using MiraRen;
using Prism.Commands;
using XBEliteWPF.DataModels.GamepadActiveProfiles;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;
using XBEliteWPF.Utils.XBUtil;
using BelsaZo;
using XBEliteWPF.ViewModels;
using XBEliteWPF.ViewModels.Base;
using XBEliteWPF.Views.SecondaryWindows;

namespace XBEliteWPF.DataModels
{
    /// <summary>
    /// View model for one profile file of a game. IComparable orders profiles by Name, which is how
    /// the game's profile list gets sorted after a rename.
    /// </summary>
    public class ProfileVM : ZBindable, IComparable
    {
        #region Properties

        /// <summary>
        /// Lazy, so the gamepad service is resolved only when Value is first read, not when the
        /// profile is built.
        /// </summary>
        public Lazy<IGamepadService> GamepadServiceLazy
        {
            get;
            set;
        }

        public IGameProfilesService GameProfilesService { get; set; }
        public ILicensingService LicensingService { get; set; }

        private string _name;
        private string _gameName;
        private string _profilePath;
        private MainXBBindingCollectionWrapperCollection _bindingsCollections;
        private ShiftModificatorDictionary _shiftModificators;
        private IConfigFileService _configFileService;
        private bool _isAnyButtonMapped;
        private bool _isInEditMode;

        public MainXBBindingCollection BindingCollection { get; set; }

        public string ProfilePath
        {
            get { return _profilePath; }
            set { SetProperty(ref _profilePath, value); }
        }

        public GameVM ParentGame { get; set; }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string GameName
        {
            get { return _gameName; }
            set { SetProperty(ref _gameName, value); }
        }

        public bool IsAnyButtonMapped
        {
            get { return _isAnyButtonMapped; }
            set { SetProperty(ref _isAnyButtonMapped, value); }
        }

        public bool IsInEditMode
        {
            get { return _isInEditMode; }
            set { SetProperty(ref _isInEditMode, value); }
        }


        /// <summary>
        /// True when, for the current controller, some slot's auto-detection entry for the parent
        /// game names this profile. It is false when no gamepad is connected or the game or
        /// controller has no entry.
        /// </summary>
        public bool IsAutodetectEnabledForAnySlot
        {
            get
            {
                bool isAutodetectEnabled = false;
                var profileRelations = GamepadServiceLazy.Value.AutoGamesDetectionGamepadProfileRelations;

                if (GamepadServiceLazy.Value.CurrentGamepad != null && profileRelations.ContainsKey(ParentGame.Name) &&
                    profileRelations[ParentGame.Name].ContainsKey(GamepadServiceLazy.Value.CurrentGamepad.ControllerId))
                {

                    foreach (var slotKeyValue in profileRelations[ParentGame.Name][GamepadServiceLazy.Value.CurrentGamepad.ControllerId].SlotProfiles)
                    {

                        // Slot3 and Slot4 count only when the slot feature is unlocked. Empty slot
                        // entries are skipped. The name match is ordinal and case-sensitive.
                        if ((LicensingService.IsSlotFeatureUnlocked || (slotKeyValue.Key != Enums.Slot.Slot3 && slotKeyValue.Key != Enums.Slot.Slot4))
                            && slotKeyValue.Value != null && slotKeyValue.Value.ProfileName == Name)
                        {
                            isAutodetectEnabled = true;
                            break;
                        }
                    }
                }
                return isAutodetectEnabled;
            }
        }


        /// <summary>
        /// The property above is computed and has no setter that notifies, so callers must raise
        /// this after the detection relations or the licence change.
        /// </summary>
        public void AutodetectForProfileChanged() => OnPropertyChanged(nameof(IsAutodetectEnabledForAnySlot));
        #endregion

        #region Clean profile methods

        /// <summary>
        /// Name is the file name without extension, e.g. "C:\P\Race.rewasd" gives "Race". It is set
        /// on the field, so no change notification fires during construction.
        /// </summary>
        public ProfileVM(string profilePath, IConfigFileService ifs, IGameProfilesService gps, Lazy<IGamepadService> gsLazy, ILicensingService ls, GameVM parentGame)
        {
            GameProfilesService = gps;
            GamepadServiceLazy = gsLazy;
            LicensingService = ls;

            _configFileService = ifs;
            ParentGame = parentGame;
            ProfilePath = profilePath;
            _name = Path.GetFileNameWithoutExtension(ProfilePath);

            CreateBindingCollection();
        }

        /// <summary>
        /// Replaces the collection on every call: the profile edits the first gamepad's bindings of
        /// a new device set, which a read fills. The handlers are attached to the new instance and
        /// its shift modifiers so the Save command's enabled state follows edits made to them.
        /// </summary>
        private void CreateBindingCollection()
        {
            _bindingsCollections = XBUtils.CreateDefaultCollectionXBBindingWrappers();
            _shiftModificators = XBUtils.CreateDefaultShiftModificatorsCollection();
            BindingCollection = _bindingsCollections.FindGamepadCollection(0, true).MainXBBindingCollection;
            BindingCollection.ShiftModificators = _shiftModificators;
            // A shift modifier's button or toggle is part of the config: its change is one to save.
            foreach (ShiftModificator shift in _shiftModificators.Values)
            {
                shift.ControllerButtonChanged += (s, e) => { BindingCollection.IsChanged = true; };
            }
            BindingCollection.OnMainOrShiftCollectionItemPropertyChangedExtended += (s, e) => { SaveProfileCommand.RaiseCanExecuteChanged(); };
            BindingCollection.IsChangedModifiedEvent += () => { SaveProfileCommand.RaiseCanExecuteChanged(); };
        }

        //Reads profile from xml also applies
        public bool ReadProfileFromXML(bool verbose = true)
        {
            // A fresh collection for each read, so nothing from an earlier read survives. If
            // parsing fails, false is returned before any name is touched.
            CreateBindingCollection();
            bool isSuccess = false;
            bool readWasUpdated = false;
            bool doesReadProfileHaveAnyMapping = false;

            // The device set and shift modifiers read here are kept: SaveProfileToXML writes them
            // back. The thresholds are read into the collection itself.
            if (!_configFileService.ParseConfigFile(ProfilePath, ref _bindingsCollections, ref _shiftModificators,
                out readWasUpdated, verbose))
            {
                return false;
            }
            doesReadProfileHaveAnyMapping = BindingCollection.Any(x => x.Value.IsRemapedOrUnmapped || x.Value.IsAnyActivatorVirtualMappingPresent);

            // A known GameName overrides the app name stored in the file. Otherwise the file's
            // value stays.
            if (!(string.IsNullOrEmpty(GameName)))
            {
                BindingCollection.AppName = GameName;
            }
            IsAnyButtonMapped = doesReadProfileHaveAnyMapping;

            bool isChangewIndiEditStarted = false;
            try
            {
                // When the parse reports an upgraded .ini, later saves go to the .rewasd name
                // beside it, e.g. "Race.ini" becomes "Race.rewasd". The .ini itself is left in
                // place.
                if (ProfilePath.EndsWith(".ini") & readWasUpdated)
                {
                    ProfilePath = Path.GetDirectoryName(ProfilePath) + "\\" + Path.GetFileNameWithoutExtension(ProfilePath) + ".rewasd";
                }
                BindingCollection.SaveChanges(verbose, ref isChangewIndiEditStarted);
                isSuccess = true;
            }
            catch (Exception ex)
            {
                if (verbose)
                {
                    DTMessageBox.Show(string.Format(DTLocalization.GetString(11134), ProfilePath, ex.Message)
                    , MessageBoxButton.OK, MessageBoxImage.Error);
                }
                Tracer.TraceException(ex);
            }

            // ApplyChanges and the second SaveChanges run even after the first one failed. An
            // exception from either of these is not caught here.
            ApplyChanges();
            BindingCollection.SaveChanges(verbose, ref isChangewIndiEditStarted);
            return isSuccess;
        }

        /// <summary>
        /// With allowUserConfirmations the collection may ask before saving shift layers that have
        /// no modifier. A refusal returns false without writing. True is returned only when the
        /// final SaveChanges succeeds.
        /// </summary>
        public bool SaveProfileToXML(bool allowUserConfirmations = false)
        {
            if(allowUserConfirmations && !BindingCollection.CheckIfAllowedToSaveAnyShiftCollectionWithoutModifier())
                return false;
            bool isSuccess = false;
            try
            {
                BindingCollection.PrepareForSave();
                // The mapped flag comes from what was just written, so it tracks the file rather
                // than the earlier read.
                IsAnyButtonMapped = _configFileService.SaveConfigFile(ProfilePath, ref _bindingsCollections, ref _shiftModificators);

                bool isChangewIndiEditStarted = false;

                isSuccess = BindingCollection.SaveChanges(true, ref isChangewIndiEditStarted);
            }
            catch (Exception ex)
            {
                DTMessageBox.Show(string.Format(DTLocalization.GetString(11135), ProfilePath, ex.Message)
                    , MessageBoxButton.OK, MessageBoxImage.Error);
                Tracer.TraceException(ex);
            }
            ApplyChanges();

            return isSuccess;
        }

#if OLD_CONFIG_COMPILE
        // Out of the build: it calls the older IConfigFileService that parsed and compiled a
        // profile in one call; a profile is now compiled by MacroCompiler.CompileConfigToControllerProfileSlot
        // (README, "Files out of the build"). Nothing calls it.
        /// <summary>
        /// Parses the profile file into a separate collection for the service, leaving
        /// BindingCollection alone. On an exception every out value is set to an empty or zero
        /// value and null is returned. The error dialog is always shown here.
        /// </summary>
        public REWASD_CONTROLLER_PROFILE? GetXBEliteProfile(out MainXBBindingCollection xmlBindingCollection, out bool needMacroFeature, out bool needAdvancedMappingFeature,
            out bool needRapidFireFeature, out XBEliteWPF.Services.GamepadService.MacroInfo macroInfo, out uint totalMacroSizeError, out bool isCheatsExist, out List<byte[]> slotMacroList, uint slotMacroIndex, bool patchOnFly = false,
            ControllerTypeEnum controllerType = ControllerTypeEnum.Unknown, bool isMacroFeatureUnlocked = false,
            bool isAdvancedMappingFeatureUnlocked = false, bool isTurboFeatureUnlocked = false, bool isToggleFeatureUnlocked = false)
        {

            try
            {
                bool readWasUpdated;

                return _configFileService.ParseConfigFile(ProfilePath, out xmlBindingCollection, out readWasUpdated, out needMacroFeature,
                   out needAdvancedMappingFeature, out needRapidFireFeature, out macroInfo, out totalMacroSizeError, out isCheatsExist, out slotMacroList, slotMacroIndex, patchOnFly, controllerType,
                    isMacroFeatureUnlocked, isAdvancedMappingFeatureUnlocked, isTurboFeatureUnlocked, isToggleFeatureUnlocked);
            }
            catch (Exception ex)
            {
                xmlBindingCollection = null;
                needMacroFeature = false;
                needAdvancedMappingFeature = false;
                needRapidFireFeature = false;
                macroInfo = new XBEliteWPF.Services.GamepadService.MacroInfo();
                totalMacroSizeError = 0;
                isCheatsExist = false;
                slotMacroList = new List<byte[]>();

                DTMessageBox.Show(string.Format(DTLocalization.GetString(11134), ProfilePath, ex.Message)
                    , MessageBoxButton.OK, MessageBoxImage.Error);
                Tracer.TraceException(ex);
            }

            return null;
        }

#endif

        /// <summary>
        /// Overwrites the file on disk with the default profile text, then reloads it.
        /// </summary>
        public void SetToDefault()
        {
            File.WriteAllText(ProfilePath, _configFileService.GetDefaultProfile());
            ReadProfileFromXML();

            // Clearing and resetting CurrentProfile makes listeners see a change even when this
            // profile was already current.
            ParentGame.CurrentProfile = null;
            ParentGame.CurrentProfile = this;
        }
        #endregion

        #region DeleteProfile

        private DelegateCommand _DeleteProfile;
        public DelegateCommand DeleteProfileCommand
        {
            get
            {
                return _DeleteProfile ?? (_DeleteProfile = new DelegateCommand(DeleteProfile));
            }
        }

        private void DeleteProfile()
        {
            // Only Yes proceeds. The dialog's do-not-show choice is stored under the key
            // "RemoveGameOrConfig".
            if (JalraLia.NET.Common.View.SecondaryWindows.MessageBoxWithDoNotShowLogic.Show(Application.Current.MainWindow, DTLocalization.GetString(11074), MessageBoxButton.YesNo, MessageBoxImage.Question, "RemoveGameOrConfig") == MessageBoxResult.Yes)
            {
                //To prevent showing edit changes message if any
                BindingCollection.IsChanged = false;
                BindingCollection.ShiftXBBindingCollections.ForEach(col => { col.IsChanged = false; });

                // Only ProfilePath is deleted. Backup files with the same name stay on disk. If
                // Delete throws, the profile is not removed from the game.
                File.Delete(ProfilePath);
                ParentGame.DeleteProfile(this);

                // Sent only after the file and the list entry are gone.
                App.SendUpdateProfilesMessage();
            }
        }
        #endregion

        #region ShareProfile

        private DelegateCommand _ShareConfig;
        public DelegateCommand ShareConfigCommand
        {
            get
            {
                return _ShareConfig ?? (_ShareConfig = new DelegateCommand(ShareConfig));
            }
        }

        private void ShareConfig()
        {
            // Unsaved edits are written first so sharing works from the file on disk. The share
            // window opens whatever the save result.
            if (BindingCollection.IsChangedIncludingShiftCollections)
            {
                SaveProfileToXML();
            }
            ShareVM shareVM = new ShareVM(this, _configFileService, GameProfilesService, App.LicensingService);
            ShareWindow shareWindow = new ShareWindow(shareVM);
            shareVM.Window = shareWindow;
            shareWindow.ShowDialog();
        }


        #endregion

        #region RenameProfile

        private DelegateCommand _RenameProfile;
        public DelegateCommand RenameProfileCommand
        {
            get
            {
                return _RenameProfile ?? (_RenameProfile = new DelegateCommand(RenameProfile));
            }
        }

        /// <summary>
        /// The edit window works on this object, so Name may already hold the new text when it
        /// closes. Every path that does not finish the rename restores oldName.
        /// </summary>
        private void RenameProfile()
        {
            var oldName = Name;

            if (GameProfilesService.CheckCanCloseApplication() != GameChangedResult.Cancel)
                if (ShowEditWindow())
                {
                    // A name that is empty after trimming, or unchanged, renames nothing.
                    Name = Name.Trim();
                    if (oldName != Name && !string.IsNullOrEmpty(Name))
                        try
                        {
                            var dir = Path.GetDirectoryName(ProfilePath);
                            var name = Path.GetFileNameWithoutExtension(ProfilePath);
                            var path_ini = dir + "\\" + name + ".ini";
                            var path_ini_bak = dir + "\\" + name + ".ini.bak";
                            var path_rewasd_bak = dir + "\\" + name + ".rewasd.bak";
                            var path_rewasd = dir + "\\" + name + ".rewasd";

                            List<string> l = new List<string> { ".rewasd", ".rewasd.bak", ".ini.bak", ".ini" };
                            // Picks the longest suffix, ".rewasd.bak" (11 characters), so the
                            // trimmed name fits the path limit with any of the four suffixes.
                            var ending = l.OrderByDescending(x => x.Length).First();
                            
                            // Name may be shortened here, and the files below take the shortened
                            // name.
                            Name = XBUtils.NormalizeToMaxPathTrimFilename(dir, Name, ending);

                            // Each companion file is moved only if it exists, and its attributes
                            // are reset to Normal. The .ini move updates an .ini ProfilePath, and the
                            // .rewasd move updates ProfilePath whatever it was.
                            if (File.Exists(path_ini))
                            {
                                File.Move(path_ini, dir + "\\" + Name + ".ini");
                                File.SetAttributes(dir + "\\" + Name + ".ini", FileAttributes.Normal);
                                if (ProfilePath.EndsWith(".ini"))
                                    ProfilePath = dir + "\\" + Name + ".ini";
                            }
                            if (File.Exists(path_ini_bak))
                            {
                                File.Move(path_ini_bak, dir + "\\" + Name + ".ini.bak");
                                File.SetAttributes(dir + "\\" + Name + ".ini.bak", FileAttributes.Normal);
                            }
                            if (File.Exists(path_rewasd_bak))
                            {
                                File.Move(path_rewasd_bak, dir + "\\" + Name + ".rewasd.bak");
                                File.SetAttributes(dir + "\\" + Name + ".rewasd.bak", FileAttributes.Normal);
                            }
                            if (File.Exists(path_rewasd))
                            {
                                var newName = dir + "\\" + Name + ".rewasd";
                                File.Move(path_rewasd, newName);
                                File.SetAttributes(newName, FileAttributes.Normal);
                                ProfilePath = newName;
                            }

                            // CompareTo orders by Name, so the list is re-sorted. This profile is
                            // then reselected by its new index. Clearing first makes the selection
                            // change notify. An index of -1 falls back to the first profile.
                            XBUtils.SortObservableCollection(GameProfilesService.CurrentGame.ProfileCollection);
                            OnPropertyChanged(nameof(GameProfilesService.CurrentGame.ProfileCollection));
                            int profileIndex = GameProfilesService.CurrentGame.ProfileCollection.IndexOf(this);
                            GameProfilesService.CurrentGame.CurrentProfile = null;

                            if (profileIndex < 0)
                                profileIndex = 0;

                            GameProfilesService.CurrentGame.CurrentProfile = GameProfilesService.CurrentGame.ProfileCollection[profileIndex];
                            App.SendUpdateProfilesMessage();
                            return;
                        }
                        catch (IOException)
                        {
                            DTMessageBox.Show(DTLocalization.GetString(11093)
                            , MessageBoxButton.OK, MessageBoxImage.Error);
                            Name = oldName;
                            return;
                        }
                        catch
                        {
                            DTMessageBox.Show(DTLocalization.GetString(11076)
                                , MessageBoxButton.OK, MessageBoxImage.Error);
                            Name = oldName;
                            return;
                        }
                }
            Name = oldName;
        }

        private bool ShowEditWindow()
        {
            EditProfileName wnd = new EditProfileName(this);
            wnd.ShowDialog();
            // Both OK and Yes count as confirming the new name.
            return wnd.WindowResult == MessageBoxResult.OK || wnd.WindowResult == MessageBoxResult.Yes;
        }
        #endregion

        #region SaveProfile

        private DelegateCommand _saveProfile;
        public DelegateCommand SaveProfileCommand => _saveProfile ??
                                                     (_saveProfile = new DelegateCommand(SaveProfile, SaveProfileCanExecute));

        private bool SaveProfileCanExecute()
        {

            // Enabled only while the main or any shift collection has unsaved edits. The handlers
            // set in CreateBindingCollection re-query this.
            return BindingCollection.IsChangedIncludingShiftCollections;
        }

        private void SaveProfile()
        {
            bool isChangewIndiEditStarted = false;
            // CanSave may prompt the user and can veto the save.
            if (!BindingCollection.CanSave(true, ref isChangewIndiEditStarted))
                return;

            SaveProfileToXML(true);

            // Re-queried so the button disables once the edits are saved.
            _saveProfile.RaiseCanExecuteChanged();
        }
        
        #endregion

        #region Comparing
        /// <summary>
        /// Culture-sensitive order by Name, used when the profile list is sorted. A non-ProfileVM
        /// argument throws InvalidCastException, and null throws on reading Name.
        /// </summary>
        public int CompareTo(object obj)
        {
            var pvm = this;
            var o = (ProfileVM)obj;

            return String.Compare(pvm.Name, o.Name, StringComparison.CurrentCulture);
        }
        #endregion
    }
}
