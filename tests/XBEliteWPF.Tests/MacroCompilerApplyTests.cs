using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BelsaZo;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.ControllerBindings;
using XBEliteWPF.Infrastructure.KeyBindings.MacroBinding;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.MacroCompilers;
using XBEliteWPF.Services;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.XBUtil;
using Xunit;

namespace XBEliteWPF.Tests
{
    /// <summary>
    /// A config compiled into a controller profile for a slot of one Xbox One controller, and
    /// applied to the service stand-in.
    /// </summary>
    [Collection("ServiceStandIn")]
    public class MacroCompilerApplyTests : ConnectedAppTest
    {
        /// <summary>
        /// These IDs go into the controller infos. The applied profile is expected to carry XBOX_ID
        /// as its first Id.
        /// </summary>
        private const ulong XBOX_ID = 4660;
        private const ulong KEYBOARD_ID = 4665;
        private static readonly KeyScanCodeV2 A = KeyScanCodeV2.FindKeyScanCodeByKey(Key.A);
        private static readonly KeyScanCodeV2 B = KeyScanCodeV2.FindKeyScanCodeByKey(Key.B);
        private static readonly KeyScanCodeV2 C = KeyScanCodeV2.FindKeyScanCodeByKey(Key.C);
        /// <summary>
        /// LicenseData with every flag true. With it the compile keeps the macro, unlike with a
        /// default LicenseData.
        /// </summary>
        private static readonly LicenseData Unlocked = new LicenseData(true, true, true, true, true);

        private readonly XBServiceCommunicator _connectedCommunicator;

        /// <summary>
        /// Captured at construction so that Dispose can restore whatever a test assigns to
        /// App.LicensingService.
        /// </summary>
        private readonly ILicensingService _licensingService = App.LicensingService;
        /// <summary>
        /// Not readonly, because the compiler takes it by ref.
        /// </summary>
        private IConfigFileService _configFileService = new ConfigFileService();
        /// <summary>
        /// A fresh Guid gives each test instance its own file, which Dispose deletes.
        /// </summary>
        private readonly string _configPath = Path.Combine(Path.GetTempPath(), "MacroCompilerApplyTests-" + Guid.NewGuid().ToString("N") + ".rewasd");

        public MacroCompilerApplyTests(ServiceStandInFixture standIn)
            : base(standIn)
        {
            _connectedCommunicator = standIn.Communicator;
        }

        /// <summary>
        /// File.Delete does not throw when the file is absent, so a test that never saved a config
        /// still disposes cleanly.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            App.LicensingService = _licensingService;
            File.Delete(_configPath);
        }

        /// <summary>
        /// Codes are taken for the Xbox One. Remap and entry values store the code plus 1.
        /// </summary>
        private static int Index(GamepadButton button)
        {
            return XBUtils.GetGamepadButtonIndex(button, ControllerTypeEnum.XboxOne);
        }

        /// <summary>
        /// The Xbox One controller at position 0, a keyboard at position 1.
        /// </summary>
        private static ControllerProfileInfoCollection[] Xbox()
        {
            // Each controller is at index 0 of its own collection. The keyboard's position 1
            // appears as bit 1 (value 2) of a controller mask.
            var collection = new ControllerProfileInfoCollection { ControllerFamily = ControllerFamily.Gamepad };
            collection.ControllerProfileInfos[0].ControllerType = ControllerTypeEnum.XboxOne;
            collection.ControllerProfileInfos[0].Id = XBOX_ID;
            var keyboard = new ControllerProfileInfoCollection { ControllerFamily = ControllerFamily.Keyboard };
            keyboard.ControllerProfileInfos[0].ControllerType = ControllerTypeEnum.Keyboard;
            keyboard.ControllerProfileInfos[0].Id = KEYBOARD_ID;
            return new[] { collection, keyboard };
        }

        /// <summary>
        /// B remapped to X, A to the key A, Y to a macro (B down, 100 ms, B up), LB as shift 1
        /// whose A gives C, the left stick's directions to the mouse; the keyboard's C gives A. It
        /// is saved as a config file, which the compiler reads.
        /// </summary>
        private void Config()
        {
            var wrappers = XBUtils.CreateDefaultCollectionXBBindingWrappers();
            var shifts = XBUtils.CreateDefaultShiftModificatorsCollection();
            var gamepad = wrappers.FindGamepadCollection(0).MainXBBindingCollection;
            // The keyboard's C key is not in the collection yet, so it is created as a binding and
            // added as a ControllerBinding.
            var keyboard = wrappers.FindKeyboardCollection(0, true).MainXBBindingCollection;
            var keyC = new XBBinding(keyboard) { KeyScanCode = C };
            keyC.SingleActivator.MappedKey = A;
            keyboard.ControllerBindings.Add(new ControllerBinding(keyC, keyboard.ControllerBindings));
            gamepad[GamepadButton.BUTTON_2].RemapedTo = GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BUTTON_3);
            gamepad[GamepadButton.BUTTON_1].SingleActivator.MappedKey = A;
            var macro = gamepad[GamepadButton.BUTTON_4].SingleActivator.MacroSequence;
            macro.Add(new MacroKeyBinding(macro, B, MacroKeyType.Down));
            macro.Add(new MacroPause(macro, 100));
            macro.Add(new MacroKeyBinding(macro, B, MacroKeyType.Up));
            // Shift 1 is held on BUTTON_5. The first of ShiftXBBindingCollections holds shift 1's
            // bindings, which compile as mode 1.
            shifts[ShiftModificatorNum.Shift1].GamepadButton = GamepadButton.BUTTON_5;
            gamepad.ShiftXBBindingCollections[0][GamepadButton.BUTTON_1].SingleActivator.MappedKey = C;
            // Each of the left stick's four directions gets its own mouse axis entry.
            gamepad[GamepadButton.BTN_LEFT_THUMBSTICK_LEFT].SingleActivator.MappedKey = KeyScanCodeV2.MouseXLeft;
            gamepad[GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT].SingleActivator.MappedKey = KeyScanCodeV2.MouseXRight;
            gamepad[GamepadButton.BTN_LEFT_THUMBSTICK_UP].SingleActivator.MappedKey = KeyScanCodeV2.MouseYUp;
            gamepad[GamepadButton.BTN_LEFT_THUMBSTICK_DOWN].SingleActivator.MappedKey = KeyScanCodeV2.MouseYDown;
            Assert.True(_configFileService.SaveConfigFile(_configPath, ref wrappers, ref shifts));
        }

        private bool Compile(LicenseData licenseData, out REWASD_CONTROLLER_PROFILE profile, out bool needMacroFeature, out uint totalMacroSizeError)
        {
            // Each call starts from a blank profile and a macro counter of 0. The 0 passed as the
            // tenth argument is where the overflow test passes the macro table size less 20.
            profile = REWASD_CONTROLLER_PROFILE.CreateBlankInstance();
            uint macroCounter = 0;
            return MacroCompiler.CompileConfigToControllerProfileSlot(ref _configFileService, ref profile, ref macroCounter, Slot.Slot1, _configPath,
                out needMacroFeature, out _, out _, out totalMacroSizeError, out _, 0, licenseData, out _, out _, false, Xbox(), null, false);
        }

        /// <summary>
        /// The macro entry of a button (its code + 1; the main pass marks an activator's with bit
        /// 15) in a mode.
        /// </summary>
        private static REWASD_BUTTON_MACRO Entry(REWASD_CONTROLLER_PROFILE profile, GamepadButton button, int mode)
        {
            // The low 15 bits of KeyCode[0] hold the code plus 1. Entries with no KeyCode are
            // skipped, and so are entries whose press part is exactly one byte long. The first
            // match is returned.
            return profile.Buttons.First(x => x.KeyCode != null && (x.KeyCode[0] & 0x7FFF) == Index(button) + 1 && x.Mode == mode && x.PressMacro != x.ReleaseMacro - 1);
        }

        private static byte[] Press(REWASD_CONTROLLER_PROFILE profile, REWASD_BUTTON_MACRO entry)
        {
            // The press part ends where the release part starts, so its length is ReleaseMacro -
            // PressMacro.
            return profile.Macros.Skip((int)entry.PressMacro).Take((int)(entry.ReleaseMacro - entry.PressMacro)).ToArray();
        }

        private static byte[] Release(REWASD_CONTROLLER_PROFILE profile, REWASD_BUTTON_MACRO entry, int length)
        {
            // The entry does not record where its release part ends, so the caller gives the
            // length.
            return profile.Macros.Skip((int)entry.ReleaseMacro).Take(length).ToArray();
        }

        /// <summary>
        /// Key A has index 0x1E, so Step(m_key_down, A) is the command byte followed by 0x1E.
        /// </summary>
        private static byte[] Step(REWASD_MACRO_COMMAND command, KeyScanCodeV2 key)
        {
            return new[] { (byte)command, (byte)KeyScanCodeV2.GetIndex(key) };
        }

        [Fact]
        public void AConfigCompilesToRemapsShiftsAndMacros()
        {
            Config();

            Assert.True(Compile(Unlocked, out REWASD_CONTROLLER_PROFILE profile, out _, out _));

            // B remapped to X shows as X's code + 1 stored at B's code.
            Assert.Equal(Index(GamepadButton.BUTTON_3) + 1, profile.Remap[0, 0].Gamepad.Buttons[Index(GamepadButton.BUTTON_2)]);
            // The shift button's code + 1 with no flag bits added.
            Assert.Equal(Index(GamepadButton.BUTTON_5) + 1, profile.ShiftTypeMask[0, 0].ButtonAndFlags);
            // Shift 1's mode bit stays set while shift 1 is on: the mode test skips the reset.
            byte[] shift1Bit = { (byte)REWASD_MACRO_COMMAND.m_profile_bit_set, 1, 1, (byte)REWASD_MACRO_COMMAND.m_if_shift_mode_1, 3, 0,
                (byte)REWASD_MACRO_COMMAND.m_profile_bit_reset, 1, 1 };
            // Wrapping both joined strings in commas makes Contains match whole bytes in sequence,
            // so "1" cannot match inside "11".
            Assert.Contains("," + string.Join(",", shift1Bit) + ",", "," + string.Join(",", profile.Macros) + ",");

            REWASD_BUTTON_MACRO key = Entry(profile, GamepadButton.BUTTON_1, 0);
            Assert.Equal(Step(REWASD_MACRO_COMMAND.m_key_down, A), Press(profile, key));
            Assert.Equal(Step(REWASD_MACRO_COMMAND.m_key_up, A), Release(profile, key, 2));
            // Bit 0 of the mask is the gamepad at position 0.
            Assert.Equal(1, key.ControllerMask[0]);

            REWASD_BUTTON_MACRO macro = Entry(profile, GamepadButton.BUTTON_4, 0);
            // The 100 ms pause is expected as m_pause_ushort followed by the ushort 10, low byte
            // first.
            Assert.Equal(Step(REWASD_MACRO_COMMAND.m_key_down, B).Concat(new byte[] { (byte)REWASD_MACRO_COMMAND.m_pause_ushort, 10, 0 })
                .Concat(Step(REWASD_MACRO_COMMAND.m_key_up, B)), Press(profile, macro));
            Assert.True(profile.CheatsEnabled);

            // In mode 1 (shift 1), BUTTON_1 presses C instead of A.
            Assert.Equal(Step(REWASD_MACRO_COMMAND.m_key_down, C), Press(profile, Entry(profile, GamepadButton.BUTTON_1, 1)));

            REWASD_BUTTON_MACRO mouse = Entry(profile, GamepadButton.BTN_LEFT_THUMBSTICK_LEFT, 0);
            var curve = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
            XBUtils.SetStickCurveDeflectionDefault(ref curve);
            // The expected bytes come from the compiler's own mouse routine, using the default
            // stick curve and the linear curve type.
            Assert.Equal(MacroCompilerVirtualMouse.CompileMouseAnalogBytes(1, false, (byte)KeyScanCodeV2.GetIndex(KeyScanCodeV2.MouseXLeft),
                GamepadButton.BTN_LEFT_THUMBSTICK_LEFT, curve, 4, 13, REWASD_CURVE_TYPE.XBEliteCurveLinear), Press(profile, mouse));
            Assert.Equal(4, mouse.ActivatorFlags);

            // Keyboard entries hold the scan code index itself, without the +1. They are told
            // apart from gamepad entries by mask 1 << 1 for position 1.
            REWASD_BUTTON_MACRO keyboardKey = profile.Buttons.First(x => x.KeyCode != null && x.KeyCode[0] == KeyScanCodeV2.GetIndex(C) && x.ControllerMask[0] == 1 << 1);
            Assert.Equal(Step(REWASD_MACRO_COMMAND.m_key_down, A), Press(profile, keyboardKey));
        }

        /// <summary>
        /// The tests' own double of a licence with every feature locked, whose activation fails.
        /// </summary>
        private class LockedLicenceDouble : ValidLicenceDouble, ILicensingService
        {
            /// <summary>
            /// ILicensingService is listed again, so these explicit members answer calls made
            /// through the interface. All other members come from ValidLicenceDouble.
            /// </summary>
            bool ILicensingService.IsMacroFeatureUnlocked => false;
            bool ILicensingService.IsAdvancedMappingFeatureUnlocked => false;
            bool ILicensingService.IsTurboFeatureUnlocked => false;
            bool ILicensingService.IsToggleFeatureUnlocked => false;
            Task<bool> ILicensingService.TryActivateFeatureOnApplyConfig(bool needMacroFeature, bool needAdvancedMappingFeature, bool needRapidFireFeature) => Task.FromResult(false);
        }

        private static void UseStandIn(ILicensingService licensingService)
        {
            // Dispose puts back the service captured at construction.
            App.LicensingService = licensingService;
        }

        [Fact]
        public async Task AnAppliedConfigIsAddedEnabledAndReadsBack()
        {
            Config();
            UseStandIn(new ValidLicenceDouble());

            // ApplyConfigToSlot returns the new profile's id, or 0 when nothing was applied.
            ushort id = await new GamepadService().ApplyConfigToSlot(_configFileService, _configPath, Slot.Slot2, Xbox(), false);

            Assert.NotEqual(0, id);
            var read = await _connectedCommunicator.GetProfile(id);
            REWASD_CONTROLLER_PROFILE profile = read.ServiceResponse.Profile;
            Assert.Equal(XBOX_ID, profile.Id[0]);
            Assert.Equal(Slot.Slot2, await _connectedCommunicator.GetProfileSlot(id));
            Assert.Equal(Index(GamepadButton.BUTTON_3) + 1, profile.Remap[0, 0].Gamepad.Buttons[Index(GamepadButton.BUTTON_2)]);
            Assert.Equal(Step(REWASD_MACRO_COMMAND.m_key_down, A), Press(profile, Entry(profile, GamepadButton.BUTTON_1, 0)));
            Assert.True((await _connectedCommunicator.GetProfileState(id)).ServiceResponse.Enabled);
            await _connectedCommunicator.DeleteProfile(id);
        }

        [Fact]
        public async Task AConfigNeedingALockedFeatureIsFlaggedAndNotApplied()
        {
            Config();

            // Without an unlocked licence the compile still succeeds but raises needMacroFeature.
            // The plain key mapping survives, while the macro button gets no entry at all.
            Assert.True(Compile(new LicenseData(), out REWASD_CONTROLLER_PROFILE profile, out bool needMacroFeature, out _));
            Assert.True(needMacroFeature);
            Assert.False(profile.CheatsEnabled);
            Assert.Equal(Step(REWASD_MACRO_COMMAND.m_key_down, A), Press(profile, Entry(profile, GamepadButton.BUTTON_1, 0)));
            Assert.DoesNotContain(profile.Buttons, x => x.KeyCode != null && (x.KeyCode[0] & 0x7FFF) == Index(GamepadButton.BUTTON_4) + 1);

            UseStandIn(new LockedLicenceDouble());
            int profiles = (await _connectedCommunicator.GetProfilesList()).Count;
            Assert.Equal(0, await new GamepadService().ApplyConfigToSlot(_configFileService, _configPath, Slot.Slot1, Xbox(), false));
            Assert.Equal(profiles, (await _connectedCommunicator.GetProfilesList()).Count);
        }

        [Fact]
        public void MacrosPastTheMacroTableFailTheCompileWithTheirSize()
        {
            Config();
            var profile = REWASD_CONTROLLER_PROFILE.CreateBlankInstance();
            uint macroCounter = 0;

            Assert.False(MacroCompiler.CompileConfigToControllerProfileSlot(ref _configFileService, ref profile, ref macroCounter, Slot.Slot1, _configPath,
                out _, out _, out _, out uint totalMacroSizeError, out _, (uint)Constants.MaxRewasdMacroTableSize - 20, Unlocked, out _, out _, false, Xbox(), null, false));
            Assert.True(totalMacroSizeError > 20);
            // A failed compile leaves the caller's macro counter at 0.
            Assert.Equal(0u, macroCounter);
        }
    }
}
