using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Unity;
using XBEliteWPF.DataModels.GamepadActiveProfiles;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.Controller;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Services;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.XBUtil;
using XBEliteWPF.ViewModels;
using Xunit;

namespace XBEliteWPF.Tests
{
    /// <summary>
    /// The main content with the game profiles, as the start joins them; the games folder holds
    /// the game "Race" with the profiles "b" (empty) and "a" (BUTTON_1 mapped to A).
    /// </summary>
    [Collection("ServiceStandIn")]
    public class ScreensProfileTests : ConnectedAppTest
    {
        private static readonly KeyScanCodeV2 A = KeyScanCodeV2.FindKeyScanCodeByKey(Key.A);

        private readonly string _savedDataFolder = App.PROGRAMM_DATA_DIRECTORY_PATH;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ScreensProfileTests-" + Guid.NewGuid().ToString("N"));
        private readonly MainContentVM _vm;

        private class KeyPollerDouble : IKeyPressedPollerService
        {
            public bool IsPollingAllowedViaSettings { get; set; }
            public void Subscribe(IKeyPressedEventHandler listener) { }
            public void Unsubscribe(IKeyPressedEventHandler listener) { }
            public void StartPolling(bool onlyInCurrentApp = true) { }
            public void StopPolling() { }
            public void SuspendPollingUntilStarted() { }
        }

        public ScreensProfileTests(ServiceStandInFixture standIn)
            : base(standIn)
        {
            App.PROGRAMM_DATA_DIRECTORY_PATH = _folder;
            string game = Path.Combine(GameProfilesService.GAMES_DIRECTORY_PATH, "Race");
            Directory.CreateDirectory(game);
            IConfigFileService configFileService = new ConfigFileService();
            File.WriteAllText(Path.Combine(game, "b.rewasd"), configFileService.GetDefaultProfile());
            File.WriteAllText(Path.Combine(game, "notes.txt"), "");
            var wrappers = XBUtils.CreateDefaultCollectionXBBindingWrappers();
            var shifts = XBUtils.CreateDefaultShiftModificatorsCollection();
            wrappers.FindGamepadCollection(0).MainXBBindingCollection[GamepadButton.BUTTON_1].SingleActivator.MappedKey = A;
            configFileService.SaveConfigFile(Path.Combine(game, "a.rewasd"), ref wrappers, ref shifts);

            IUnityContainer container = new UnityContainer();
            container.RegisterInstance<ILicensingService>(new ValidLicenceDouble());
            container.RegisterSingleton<IGamepadService, GamepadService>();
            container.RegisterInstance<IKeyPressedPollerService>(new KeyPollerDouble());
            container.RegisterSingleton<IConfigFileService, ConfigFileService>();
            container.RegisterSingleton<IGameProfilesService, GameProfilesService>();
            _vm = container.Resolve<MainContentVM>();
        }

        public override void Dispose()
        {
            App.PROGRAMM_DATA_DIRECTORY_PATH = _savedDataFolder;
            base.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void TheProfileSelectorShowsTheGamesProfilesByNameAndTheFirstIsRead()
        {
            GameVM game = _vm.GameProfilesService.CurrentGame;

            Assert.Equal("Race", game.Name);
            Assert.Equal(new[] { "a", "b" }, game.ProfileCollection.Select(x => x.Name));
            Assert.Same(game.ProfileCollection[0], game.CurrentProfile);
            Assert.True(game.CurrentProfile.IsAnyButtonMapped);
            Assert.Equal("Race", game.CurrentProfile.BindingCollection.AppName);
        }

        [Fact]
        public void APressedButtonShowsItsBindingInTheCurrentProfile()
        {
            _vm.OnControllerKeyDown(new List<GamepadButtonDescription> { GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BUTTON_1) });

            Assert.Same(_vm.GameProfilesService.CurrentGame.CurrentProfile.BindingCollection[GamepadButton.BUTTON_1], _vm.CurrentXBBinding);
            Assert.Same(A, _vm.CurrentXBBinding.SingleActivator.MappedKey);
        }

        [Fact]
        public void WhileAShiftIsEditedThePressedButtonBecomesItsButtonTheEditEndsAndTheProfileCanBeSaved()
        {
            ShiftModificatorDictionary shifts = _vm.GameProfilesService.CurrentGame.CurrentProfile.BindingCollection.ShiftModificators;
            ShiftModificator shift = shifts[ShiftModificatorNum.Shift2];
            shift.EditCommand.Execute();

            _vm.OnControllerKeyDown(new List<GamepadButtonDescription> { GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BUTTON_6) });

            Assert.Equal(GamepadButton.BUTTON_6, shift.GamepadButton);
            Assert.Null(shifts.CurrentEditItem);
            Assert.False(shift.IsEditMode);
            Assert.Null(_vm.CurrentXBBinding);
            Assert.True(_vm.GameProfilesService.CurrentGame.CurrentProfile.SaveProfileCommand.CanExecute());
        }

        [Fact]
        public void AutodetectIsOnForTheProfileInASlotOfTheCurrentController()
        {
            GameVM game = _vm.GameProfilesService.CurrentGame;
            Assert.False(game.CurrentProfile.IsAutodetectEnabledForAnySlot);
            _vm.GamepadService.CurrentGamepad = new ControllerVM(1234567, ControllerTypeEnum.XboxOne, 0x045E, 0x02EA);
            var profiles = new GamepadProfiles();
            profiles.SlotProfiles[Slot.Slot2] = new GamepadProfile { ProfileName = "b" };
            _vm.GamepadService.AutoGamesDetectionGamepadProfileRelations["Race"] = new Dictionary<ulong, GamepadProfiles> { { 1234567, profiles } };

            Assert.False(game.ProfileCollection[0].IsAutodetectEnabledForAnySlot);
            Assert.True(game.ProfileCollection[1].IsAutodetectEnabledForAnySlot);
        }
    }
}
