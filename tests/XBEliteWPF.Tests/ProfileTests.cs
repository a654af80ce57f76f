/*
 * Checks saving and reading profiles on disk. ConfigFileService writes and parses a config
 * directly, and ProfileVM reads, saves, resets and deletes a profile, including when its save
 * command is enabled. xUnit creates a new instance for each test, so each test gets its own
 * temporary folder with Race.rewasd in it, created in the constructor and deleted with its
 * contents in Dispose. The ServiceStandIn collection attribute and the ConnectedAppTest base share
 * a ServiceStandInFixture across that collection's tests, which xUnit does not run in parallel.
 * SaveMappedConfig writes a config mapping BUTTON_1 to A, and NewProfile wraps a path in a
 * ProfileVM over a ConfigFileService.
 */
using System;
using System.IO;
using System.Windows.Input;
using XBEliteWPF.DataModels;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.MacroBinding;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Services;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.XBUtil;
using XBEliteWPF.ViewModels;
using Xunit;

namespace XBEliteWPF.Tests
{
    [Collection("ServiceStandIn")]
    public class ProfileTests : ConnectedAppTest
    {
        private static readonly KeyScanCodeV2 A = KeyScanCodeV2.FindKeyScanCodeByKey(Key.A);

        private readonly IConfigFileService _configFileService = new ConfigFileService();
        /// <summary>
        /// A new GUID in the name gives every test instance a folder of its own.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ProfileTests-" + Guid.NewGuid().ToString("N"));
        private readonly string _file;

        public ProfileTests(ServiceStandInFixture standIn)
            : base(standIn)
        {
            Directory.CreateDirectory(_folder);
            _file = Path.Combine(_folder, "Race.rewasd");
        }

        /// <summary>
        /// The base is disposed first, then the folder is deleted recursively with every file in
        /// it.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Directory.Delete(_folder, true);
        }

        private ProfileVM NewProfile(string path, GameVM game = null)
        {
            // Only the path, the config service and the optional game are given; the three nulls
            // leave the profile's other collaborators unset.
            return new ProfileVM(path, _configFileService, null, null, null, game);
        }

        /// <summary>
        /// Saves a config whose first gamepad maps BUTTON_1 to the key A.
        /// </summary>
        private void SaveMappedConfig(string path, string appName = null)
        {
            // AppName stays null unless a name is passed.
            var wrappers = XBUtils.CreateDefaultCollectionXBBindingWrappers();
            var shifts = XBUtils.CreateDefaultShiftModificatorsCollection();
            wrappers.FindGamepadCollection(0).MainXBBindingCollection.AppName = appName;
            wrappers.FindGamepadCollection(0).MainXBBindingCollection[GamepadButton.BUTTON_1].SingleActivator.MappedKey = A;
            // The helper asserts that the save succeeded, so a failed write stops the calling test
            // here.
            Assert.True(_configFileService.SaveConfigFile(path, ref wrappers, ref shifts));
        }

        [Fact]
        public void TheConfigFileServiceSavesAConfigAndParsesItBack()
        {
            var wrappers = XBUtils.CreateDefaultCollectionXBBindingWrappers();
            var shifts = XBUtils.CreateDefaultShiftModificatorsCollection();
            // Saving the untouched defaults returns false. The same call succeeds once a remap, a
            // shift modifier and a shift-layer mapping have been added.
            Assert.False(_configFileService.SaveConfigFile(_file, ref wrappers, ref shifts));
            wrappers.FindGamepadCollection(0).MainXBBindingCollection[GamepadButton.BUTTON_2].RemapedTo = GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BUTTON_3);
            shifts[ShiftModificatorNum.Shift1].GamepadButton = GamepadButton.BUTTON_5;
            // Layer 0 of ShiftXBBindingCollections gets the mapping, and Shift1 gets BUTTON_5.
            wrappers.FindGamepadCollection(0).MainXBBindingCollection.ShiftXBBindingCollections[0][GamepadButton.BUTTON_1].SingleActivator.MappedKey = A;
            Assert.True(_configFileService.SaveConfigFile(_file, ref wrappers, ref shifts));

            var read = XBUtils.CreateDefaultCollectionXBBindingWrappers();
            var readShifts = XBUtils.CreateDefaultShiftModificatorsCollection();
            var jsonInfo = new JsonInfo();
            // Parsing fills fresh default collections passed by ref, and jsonInfo records that a
            // mapping was found.
            Assert.True(_configFileService.ParseConfigFile(_file, ref read, ref readShifts, out bool readWasUpdated, false, jsonInfo));

            Assert.False(readWasUpdated);
            Assert.True(jsonInfo.IsMappingExist);
            var gamepad = read.FindGamepadCollection(0).MainXBBindingCollection;
            Assert.Equal(GamepadButton.BUTTON_3, gamepad[GamepadButton.BUTTON_2].RemapedTo.Button);
            // Assert.Same requires the parsed key to be the very KeyScanCodeV2 instance held in A,
            // not merely an equal one.
            Assert.Same(A, gamepad.ShiftXBBindingCollections[0][GamepadButton.BUTTON_1].SingleActivator.MappedKey);
            Assert.Equal(GamepadButton.BUTTON_5, readShifts[ShiftModificatorNum.Shift1].GamepadButton);
        }

        [Fact]
        public void AProfileReadsItsBindingsAndTakesItsGamesName()
        {
            // The file is saved with AppName "file", yet after the read AppName is the profile's
            // GameName, Race.
            SaveMappedConfig(_file, "file");
            ProfileVM profile = NewProfile(_file);
            profile.GameName = "Race";

            Assert.True(profile.ReadProfileFromXML(false));

            Assert.True(profile.IsAnyButtonMapped);
            Assert.Same(A, profile.BindingCollection[GamepadButton.BUTTON_1].SingleActivator.MappedKey);
            Assert.Equal("Race", profile.BindingCollection.AppName);
            // A freshly read profile has no pending changes, so saving is disabled.
            Assert.False(profile.SaveProfileCommand.CanExecute());
        }

        [Fact]
        public void EditingABindingOfAReadProfileEnablesItsSaveAgainAfterASave()
        {
            SaveMappedConfig(_file);
            ProfileVM profile = NewProfile(_file);
            Assert.True(profile.ReadProfileFromXML(false));
            bool canExecuteChanged = false;
            // The handler records whether the command announced a change in its ability to run.
            profile.SaveProfileCommand.CanExecuteChanged += (s, e) => canExecuteChanged = true;

            var activator = profile.BindingCollection[GamepadButton.BUTTON_1].SingleActivator;
            // Changing the mapped key both raises CanExecuteChanged and enables saving.
            activator.MappedKey = KeyScanCodeV2.FindKeyScanCodeByKey(Key.B);
            Assert.True(canExecuteChanged);
            Assert.True(profile.SaveProfileCommand.CanExecute());

            Assert.True(profile.SaveProfileToXML());
            // After a save, the command stays disabled until the next edit. Adding an item to the
            // activator's macro sequence also counts as an edit.
            Assert.False(profile.SaveProfileCommand.CanExecute());
            activator.MacroSequence.Add(new MacroKeyBinding(activator.MacroSequence, A, MacroKeyType.Down));
            Assert.True(profile.SaveProfileCommand.CanExecute());
        }

        [Fact]
        public void AProfileThatCannotBeReadReadsFalse()
        {
            // Text that is not a config reads false, and so does a path with no file.
            File.WriteAllText(_file, "not a config");

            Assert.False(NewProfile(_file).ReadProfileFromXML(false));
            Assert.False(NewProfile(Path.Combine(_folder, "missing.rewasd")).ReadProfileFromXML(false));
        }

        [Fact]
        public void AChangedProfileCanBeSavedAndSavesItsBindingsAndShiftModifiers()
        {
            // The service's default profile text, which later assertions also compare whole files
            // against.
            File.WriteAllText(_file, _configFileService.GetDefaultProfile());
            ProfileVM profile = NewProfile(_file);
            Assert.True(profile.ReadProfileFromXML(false));
            Assert.False(profile.IsAnyButtonMapped);
            bool canExecuteChanged = false;
            profile.SaveProfileCommand.CanExecuteChanged += (s, e) => canExecuteChanged = true;

            // Shift1 gets BUTTON_5, and layer 0 maps BUTTON_1 to A.
            profile.BindingCollection.ShiftModificators[ShiftModificatorNum.Shift1].GamepadButton = GamepadButton.BUTTON_5;
            profile.BindingCollection.ShiftXBBindingCollections[0][GamepadButton.BUTTON_1].SingleActivator.MappedKey = A;
            Assert.True(canExecuteChanged);
            Assert.True(profile.SaveProfileCommand.CanExecute());

            // The save with confirmations succeeds here, unlike the next test, where no modifier
            // is set. IsAnyButtonMapped then counts the shift-layer mapping.
            Assert.True(profile.SaveProfileToXML(true));
            Assert.True(profile.IsAnyButtonMapped);
            Assert.False(profile.SaveProfileCommand.CanExecute());
            // A second profile over the same file confirms that both edits reached disk.
            ProfileVM read = NewProfile(_file);
            Assert.True(read.ReadProfileFromXML(false));
            Assert.Same(A, read.BindingCollection.ShiftXBBindingCollections[0][GamepadButton.BUTTON_1].SingleActivator.MappedKey);
            Assert.Equal(GamepadButton.BUTTON_5, read.BindingCollection.ShiftModificators[ShiftModificatorNum.Shift1].GamepadButton);
        }

        /// <summary>
        /// The user is asked whether to save a shift layer that no button reaches; nobody answers
        /// in a test run, which is no.
        /// </summary>
        [Fact]
        public void ASaveWithConfirmationsStopsAtAShiftLayerWithoutAModifier()
        {
            File.WriteAllText(_file, _configFileService.GetDefaultProfile());
            ProfileVM profile = NewProfile(_file);
            // Only the shift layer is mapped, no shift modifier is set, and the profile is never
            // read first.
            profile.BindingCollection.ShiftXBBindingCollections[0][GamepadButton.BUTTON_1].SingleActivator.MappedKey = A;

            // The save returns false, and the file still holds exactly the default text.
            Assert.False(profile.SaveProfileToXML(true));
            Assert.Equal(_configFileService.GetDefaultProfile(), File.ReadAllText(_file));
        }

        [Fact]
        public void ASaveThatCannotWriteIsFalse()
        {
            // The "missing" directory is never created, so the write has nowhere to land.
            string path = Path.Combine(_folder, "missing", "Race.rewasd");
            ProfileVM profile = NewProfile(path);
            profile.BindingCollection[GamepadButton.BUTTON_1].SingleActivator.MappedKey = A;

            // The save returns false and leaves no file behind.
            Assert.False(profile.SaveProfileToXML());
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void SetToDefaultEmptiesTheFileAndTheProfileAndMakesItCurrentAgain()
        {
            SaveMappedConfig(_file);
            // The profile belongs to a game and is that game's current profile before the reset.
            GameVM game = new GameVM("Race", _folder);
            ProfileVM profile = NewProfile(_file, game);
            game.ProfileCollection.Add(profile);
            game.CurrentProfile = profile;
            Assert.True(profile.IsAnyButtonMapped);
            int currentProfileChanges = 0;
            // Counts only PropertyChanged events raised for CurrentProfile.
            game.PropertyChanged += (s, e) => currentProfileChanges += e.PropertyName == nameof(GameVM.CurrentProfile) ? 1 : 0;

            // SetToDefault rewrites the file with the default text and clears the bindings. The
            // game's current profile ends as the same object, yet two CurrentProfile changes are
            // raised on the way.
            profile.SetToDefault();

            Assert.Equal(_configFileService.GetDefaultProfile(), File.ReadAllText(_file));
            Assert.False(profile.IsAnyButtonMapped);
            Assert.False(profile.BindingCollection[GamepadButton.BUTTON_1].IsAnyActivatorVirtualMappingPresent);
            Assert.Same(profile, game.CurrentProfile);
            Assert.Equal(2, currentProfileChanges);
        }

        /// <summary>
        /// Only a Yes deletes; nobody answers in a test run.
        /// </summary>
        [Fact]
        public void DeleteWithoutAYesKeepsTheFileAndTheProfile()
        {
            SaveMappedConfig(_file);
            GameVM game = new GameVM("Race", _folder);
            ProfileVM profile = NewProfile(_file, game);
            game.ProfileCollection.Add(profile);

            // The command runs with no confirmation given; afterwards the file still exists and
            // the game still lists exactly this one profile.
            profile.DeleteProfileCommand.Execute();

            Assert.True(File.Exists(_file));
            Assert.Same(profile, Assert.Single(game.ProfileCollection));
        }
    }
}
