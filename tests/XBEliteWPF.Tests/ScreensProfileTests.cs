using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using BelsaZo;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using Microsoft.Win32;
using Unity;
using XBEliteWPF.DataModels.GamepadActiveProfiles;
using XBEliteWPF.DataModels.InitializedDevicesCollection;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.Controller;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Services;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtil;
using XBEliteWPF.ViewModels;
using Xunit;

namespace XBEliteWPF.Tests
{
    /// <summary>
    /// The main content with the game profiles and the current controller, read by the gamepad
    /// service from the service stand-in, as the start joins them; the games folder holds the
    /// game "Race" with the profiles "b" (empty) and "a" (BUTTON_1 mapped to A).
    /// </summary>
    [Collection("ServiceStandIn")]
    public class ScreensProfileTests : ConnectedAppTest
    {
        /// <summary>
        /// XBOX_ID is the first controller the ServiceStandIn lists; ELITE2_ID is the one a test
        /// writes into the list.
        /// </summary>
        private const ulong XBOX_ID = 4660;
        private const ulong ELITE2_ID = 4670;
        private static readonly KeyScanCodeV2 A = KeyScanCodeV2.FindKeyScanCodeByKey(Key.A);

        private readonly ServiceStandInFixture _standIn;
        private readonly string _controllers;
        /// <summary>
        /// App-wide statics, kept so that Dispose can put them back.
        /// </summary>
        private readonly ILicensingService _licensingService = App.LicensingService;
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
            _standIn = standIn;
            // Tests rewrite the controllers file, so its text is kept for Dispose.
            _controllers = File.ReadAllText(standIn.ControllersFile);
            // Switched before any path below is read or any service is built.
            App.PROGRAMM_DATA_DIRECTORY_PATH = _folder;
            App.LicensingService = new ValidLicenceDouble();
            // The first controller's statistics marker is cleared, so that its report is seen.
            Registry.CurrentUser.DeleteSubKeyTree(RegistryHelper.RootKeyPath + "\\Controllers\\" + XBOX_ID, false);
            string game = Path.Combine(GameProfilesService.GAMES_DIRECTORY_PATH, "Race");
            Directory.CreateDirectory(game);
            IConfigFileService configFileService = new ConfigFileService();
            // "b" is written first and left empty; the selector still lists "a" first, by name.
            File.WriteAllText(Path.Combine(game, "b.rewasd"), configFileService.GetDefaultProfile());
            // Not a profile, so the selector must skip it.
            File.WriteAllText(Path.Combine(game, "notes.txt"), "");
            var wrappers = XBUtils.CreateDefaultCollectionXBBindingWrappers();
            var shifts = XBUtils.CreateDefaultShiftModificatorsCollection();
            wrappers.FindGamepadCollection(0).MainXBBindingCollection[GamepadButton.BUTTON_1].SingleActivator.MappedKey = A;
            configFileService.SaveConfigFile(Path.Combine(game, "a.rewasd"), ref wrappers, ref shifts);

            // Singletons, so MainContentVM and the services it receives share one GamepadService
            // and one GameProfilesService.
            IUnityContainer container = new UnityContainer();
            container.RegisterInstance<ILicensingService>(new ValidLicenceDouble());
            container.RegisterSingleton<IGamepadService, GamepadService>();
            container.RegisterInstance<IKeyPressedPollerService>(new KeyPollerDouble());
            container.RegisterSingleton<IConfigFileService, ConfigFileService>();
            container.RegisterSingleton<IGameProfilesService, GameProfilesService>();
            // Resolved last, once the games folder exists, because the first profile is read when
            // the content starts.
            _vm = container.Resolve<MainContentVM>();
        }

        public override void Dispose()
        {
            // Put back first, so the next test starts from the ServiceStandIn's own list.
            WriteControllers(_controllers);
            App.PROGRAMM_DATA_DIRECTORY_PATH = _savedDataFolder;
            App.LicensingService = _licensingService;
            base.Dispose();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// The stand-in's controllers file takes the text at once (a rename), never half written.
        /// </summary>
        private void WriteControllers(string text)
        {
            File.WriteAllText(_standIn.ControllersFile + ".next", text);
            // File.Replace needs the controllers file to exist already, and it uses up the .next
            // file.
            File.Replace(_standIn.ControllersFile + ".next", _standIn.ControllersFile, null);
        }

        /// <summary>
        /// The value once it holds, within 10 s: the program reads and applies in the background.
        /// </summary>
        private static T Eventually<T>(Func<T> value, Func<T, bool> holds)
        {
            for (int i = 0; i < 200; i++)
            {
                T v = value();
                if (holds(v))
                {
                    return v;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("The value never came");
        }

        private ControllerVM Current(ulong id)
        {
            // A null current gamepad, or one that is not a ControllerVM, counts as not there yet.
            return Eventually(() => _vm.GamepadService.CurrentGamepad as ControllerVM, x => x?.ControllerId == id);
        }

        private REWASD_CONTROLLER_PROFILE_INFO[] Profiles()
        {
            // Blocks on the task, since Eventually polls plain values.
            return _standIn.Communicator.GetProfileInfo().Result.ServiceResponse.Info;
        }

        [Fact]
        public void TheProfileSelectorShowsTheGamesProfilesByNameAndTheFirstIsRead()
        {
            GameVM game = _vm.GameProfilesService.CurrentGame;

            Assert.Equal("Race", game.Name);
            // Sorted by name although "b" was written first, and notes.txt is left out.
            Assert.Equal(new[] { "a", "b" }, game.ProfileCollection.Select(x => x.Name));
            Assert.Same(game.ProfileCollection[0], game.CurrentProfile);
            Assert.True(game.CurrentProfile.IsAnyButtonMapped);
            // The profile's AppName is the game's name.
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
            // In edit mode the next pressed button goes to the shift instead of selecting a
            // binding.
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
            // Waited for, so the relation below is keyed by the controller that is actually
            // current.
            Current(XBOX_ID);
            var profiles = new GamepadProfiles();
            profiles.SlotProfiles[Slot.Slot2] = new GamepadProfile { ProfileName = "b" };
            // Race's relation puts profile "b" in slot 2 of this controller and nothing in its
            // other slots.
            _vm.GamepadService.AutoGamesDetectionGamepadProfileRelations["Race"] = new Dictionary<ulong, GamepadProfiles> { { XBOX_ID, profiles } };

            // Index 0 is "a" and index 1 is "b", in the name order shown above.
            Assert.False(game.ProfileCollection[0].IsAutodetectEnabledForAnySlot);
            Assert.True(game.ProfileCollection[1].IsAutodetectEnabledForAnySlot);
        }

        [Fact]
        public void TheFirstControllerTheServiceListsIsCurrentAndReported()
        {
            ControllerVM current = Current(XBOX_ID);

            Assert.Equal(ControllerTypeEnum.XboxOne, current.ControllerType);
            Assert.Equal(0x045E, current.VendorId);
            Assert.Equal(0x02E0, current.ProductId);
            // The report leaves a registry key under Controllers, which the constructor cleared.
            Assert.True(RegistryHelper.KeyExists("Controllers", XBOX_ID.ToString()));
        }

        /// <summary>
        /// The list is read again when GamepadChanged is published (here with an Elite 2 first).
        /// </summary>
        [Fact]
        public void SubmitSavesTheCurrentControllerOnlyWhenItIsAnElite2()
        {
            Current(XBOX_ID);
            _vm.InitializeElite2VM.SubmitCommand.Execute();
            // With an Xbox One current, Submit saves nothing.
            Assert.Empty(InitializedDevices.Load());

            // One controller with ELITE2_ID, which the service must take as an Elite 2.
            WriteControllers("{ \"Controllers\": [ { \"Id\": " + ELITE2_ID + ", \"Type\": 4, \"VendorId\": 1118, \"ProductId\": 2816 } ] }");
            // Publishing GamepadChanged makes the service read the list again.
            App.EventAggregator.GetEvent<GamepadChanged>().Publish(new WindowMessageEvent());
            Assert.True(Current(ELITE2_ID).IsXboxElite2);
            _vm.InitializeElite2VM.SubmitCommand.Execute();

            // Saved by its ID as a string.
            Assert.Equal(ELITE2_ID.ToString(), Assert.Single(InitializedDevices.Load()).ID);
        }

        /// <summary>
        /// Without a controller, Apply cannot run, and it is told when that changes.
        /// </summary>
        [Fact]
        public async Task ApplyLeavesTheCurrentProfileEnabledOnTheCurrentControllersFirstSlot()
        {
            Current(XBOX_ID);
            // The highest ProfileId before Apply; the applied profile must be newer than this.
            ushort last = Profiles().Max(x => x.ProfileId);
            Assert.True(_vm.ApplyCommand.CanExecute());

            _vm.ApplyCommand.Execute();

            // Polled until an enabled profile newer than last is listed; a ProfileId of 0 counts
            // as none yet.
            REWASD_CONTROLLER_PROFILE_INFO applied = Eventually(() => Profiles().FirstOrDefault(x => x.ProfileId > last && x.Enabled), x => x.ProfileId != 0);
            Assert.Equal(XBOX_ID, applied.Id[0]);
            Assert.Equal(ControllerTypeEnum.XboxOne.ConvertEnumToPhysicalType(), applied.Type[0]);
            Assert.Equal(Slot.Slot1, await _standIn.Communicator.GetProfileSlot(applied.ProfileId));
            // Deleted so the shared ServiceStandIn does not carry it into later tests.
            await _standIn.Communicator.DeleteProfile(applied.ProfileId);

            bool changed = false;
            // Subscribed before the controllers go away, so the change is seen.
            _vm.ApplyCommand.CanExecuteChanged += (s, e) => changed = true;
            // An empty list leaves no current controller.
            WriteControllers("{ \"Controllers\": [] }");
            App.EventAggregator.GetEvent<GamepadChanged>().Publish(new WindowMessageEvent());
            Eventually(() => _vm.GamepadService.CurrentGamepad, x => x == null);
            Assert.True(changed);
            Assert.False(_vm.ApplyCommand.CanExecute());
        }
    }
}
