using System;
using System.Collections.Generic;
using System.IO;
using Unity;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;
using XBEliteWPF.Services;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.ViewModels;
using Xunit;

namespace XBEliteWPF.Tests
{
    /// <summary>
    /// A shift modifier's edit mode in the main content, as the start joins it; the games folder
    /// holds one game with one empty profile.
    /// </summary>
    [Collection("ServiceStandIn")]
    public class ShiftEditModeTests : ConnectedAppTest
    {
        private readonly string _savedDataFolder = App.PROGRAMM_DATA_DIRECTORY_PATH;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ShiftEditModeTests-" + Guid.NewGuid().ToString("N"));

        private class KeyPollerDouble : IKeyPressedPollerService
        {
            public bool IsPollingAllowedViaSettings { get; set; }
            public void Subscribe(IKeyPressedEventHandler listener) { }
            public void Unsubscribe(IKeyPressedEventHandler listener) { }
            public void StartPolling(bool onlyInCurrentApp = true) { }
            public void StopPolling() { }
            public void SuspendPollingUntilStarted() { }
        }

        public ShiftEditModeTests(ServiceStandInFixture standIn)
            : base(standIn)
        {
            App.PROGRAMM_DATA_DIRECTORY_PATH = _folder;
        }

        public override void Dispose()
        {
            App.PROGRAMM_DATA_DIRECTORY_PATH = _savedDataFolder;
            base.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ThePressedButtonBecomesTheEditedShiftsButtonAndTheEditEnds()
        {
            string game = Path.Combine(GameProfilesService.GAMES_DIRECTORY_PATH, "Race");
            Directory.CreateDirectory(game);
            File.WriteAllText(Path.Combine(game, "a.rewasd"), new ConfigFileService().GetDefaultProfile());
            IUnityContainer container = new UnityContainer();
            container.RegisterInstance<ILicensingService>(new ValidLicenceDouble());
            container.RegisterSingleton<IGamepadService, GamepadService>();
            container.RegisterInstance<IKeyPressedPollerService>(new KeyPollerDouble());
            container.RegisterSingleton<IConfigFileService, ConfigFileService>();
            container.RegisterSingleton<IGameProfilesService, GameProfilesService>();
            MainContentVM vm = container.Resolve<MainContentVM>();
            ShiftModificatorDictionary shifts = vm.GameProfilesService.CurrentGame.CurrentProfile.BindingCollection.ShiftModificators;
            ShiftModificator shift = shifts[ShiftModificatorNum.Shift2];
            shift.EditCommand.Execute();

            vm.OnControllerKeyDown(new List<GamepadButtonDescription> { GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BUTTON_6) });

            Assert.Equal(GamepadButton.BUTTON_6, shift.GamepadButton);
            Assert.Null(shifts.CurrentEditItem);
            Assert.False(shift.IsEditMode);
            Assert.Null(vm.CurrentXBBinding);
        }
    }
}
