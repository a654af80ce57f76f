/*
 * Round-trip tests for ConfigJSON_3_0. Each test builds the default binding wrappers and shift
 * modificators, changes a few entries, and writes them to a JSON file through Write. It then reads
 * them into fresh empty collections and checks what comes back. Other tests cover writing twice,
 * schema validation, reading the version and app name, macro pauses, the rumble duration limit, an
 * empty or missing file name, and ConfigFileService refusing a file with no device. Every test
 * works on its own path in _file, which Dispose deletes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.JSON;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.ControllerBindings;
using XBEliteWPF.Infrastructure.KeyBindings.MacroBinding;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Services;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.XBUtil;
using Xunit;

namespace XBEliteWPF.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel with each other, and all of them receive
    /// the same ServiceStandInFixture through the constructor.
    /// </summary>
    [Collection("ServiceStandIn")]
    public class ConfigJSONTests : ConnectedAppTest
    {
        /// <summary>
        /// Looked up once for the class. The read-back checks use Assert.Same, so they pass only
        /// when reading resolves keys to the very instances these lookups return.
        /// </summary>
        private static readonly KeyScanCodeV2 A = KeyScanCodeV2.FindKeyScanCodeByKey(Key.A);
        private static readonly KeyScanCodeV2 B = KeyScanCodeV2.FindKeyScanCodeByKey(Key.B);
        private static readonly KeyScanCodeV2 C = KeyScanCodeV2.FindKeyScanCodeByKey(Key.C);

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own file name, and the
        /// GUID keeps it apart from other runs.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "config-" + Guid.NewGuid() + ".json");

        public ConfigJSONTests(ServiceStandInFixture standIn)
            : base(standIn)
        {
        }

        /// <summary>
        /// File.Delete does not throw when the file was never written, as in the test that only
        /// reads a missing path.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            File.Delete(_file);
        }

        /// <summary>
        /// Gives the layer one binding for the key. The caller sets what that binding sends through
        /// the returned binding's XBBinding.
        /// </summary>
        private static ControllerBinding AddKey(BaseXBBindingCollection layer, KeyScanCodeV2 key)
        {
            var binding = new ControllerBinding(new XBBinding(layer) { KeyScanCode = key }, layer.ControllerBindings);
            layer.ControllerBindings.Add(binding);
            return binding;
        }

        /// <summary>
        /// Both collections are passed by ref, as the write call demands. A failed write fails the
        /// test with the exception text as its message. Passing a config lets a test write twice
        /// through the same object.
        /// </summary>
        private void Write(MainXBBindingCollectionWrapperCollection wrappers, ShiftModificatorDictionary shifts, ConfigJSON_3_0 config = null)
        {
            Assert.True((config ?? new ConfigJSON_3_0()).WriteBindingsToFile(_file, ref wrappers, ref shifts, out Exception exception), exception?.ToString());
        }

        [Fact]
        public void ASavedConfigLoadsBackWithItsBindingsShiftAndMask()
        {
            var wrappers = XBUtils.CreateDefaultCollectionXBBindingWrappers();
            var shifts = XBUtils.CreateDefaultShiftModificatorsCollection();
            var gamepad = wrappers.FindGamepadCollection(0).MainXBBindingCollection;
            gamepad.AppName = "game";
            gamepad[GamepadButton.BUTTON_1].SingleActivator.MappedKey = A;
            gamepad[GamepadButton.BUTTON_2].RemapedTo = GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BUTTON_3);
            // A key down, a pause of 100 and the key up. The read-back expects the two key entries
            // in Down-then-Up order and the pause at index 1.
            var macro = gamepad[GamepadButton.BUTTON_4].SingleActivator.MacroSequence;
            macro.Add(new MacroKeyBinding(macro, B, MacroKeyType.Down));
            macro.Add(new MacroPause(macro, 100));
            macro.Add(new MacroKeyBinding(macro, B, MacroKeyType.Up));
            // A long press with key C and a description. After reading, the test expects the
            // description back and a macro holding C in two key entries.
            gamepad[GamepadButton.BUTTON_6].ActivatorXBBindingDictionary[ActivatorType.Long] =
                new Infrastructure.KeyBindings.ActivatorXB.ActivatorXBBinding(GamepadButton.BUTTON_6, ActivatorType.Long, null, C, "long");
            // A double press with neither macro nor key, only a description, which must still come
            // back after reading.
            gamepad[GamepadButton.BUTTON_7].ActivatorXBBindingDictionary[ActivatorType.Double] =
                new Infrastructure.KeyBindings.ActivatorXB.ActivatorXBBinding(GamepadButton.BUTTON_7, ActivatorType.Double, null, null, "note");
            // Shift 1 is held on button 5. In the first shift layer, button 1 maps to C, apart
            // from its A on the main layer.
            shifts[ShiftModificatorNum.Shift1].GamepadButton = GamepadButton.BUTTON_5;
            gamepad.ShiftXBBindingCollections[0][GamepadButton.BUTTON_1].SingleActivator.MappedKey = C;
            // Keyboard and mouse layers each get one binding: key A sends gamepad button 1, and
            // the left mouse button sends B.
            var keyboard = wrappers.FindKeyboardCollection(0, true).MainXBBindingCollection;
            AddKey(keyboard, A).XBBinding.SingleActivator.MappedKey = KeyScanCodeV2.FindKeyScanCodeByGamepadButton(GamepadButton.BUTTON_1);
            var mouse = wrappers.FindMouseCollection(0, true).MainXBBindingCollection;
            AddKey(mouse, KeyScanCodeV2.MouseButtonLeft).XBBinding.SingleActivator.MappedKey = B;
            // A mask whose two conditions are gamepad button 1 and keyboard key C, and whose
            // binding sends B.
            var mask = new MaskItem(wrappers.MainMaskBindingCollection, null);
            mask.MaskConditions[0].ControllerFamily = ControllerFamily.Gamepad;
            mask.MaskConditions[0].GamepadButton = GamepadButton.BUTTON_1;
            mask.MaskConditions[1].ControllerFamily = ControllerFamily.Keyboard;
            mask.MaskConditions[1].KeyScanCode = C;
            mask.XBBinding.SingleActivator.MappedKey = B;
            wrappers.MainMaskBindingCollection.Add(mask);

            Write(wrappers, shifts);
            // Reading fills fresh, empty collections, so every value checked below must have come
            // from the file.
            var read = new MainXBBindingCollectionWrapperCollection();
            var readShifts = new ShiftModificatorDictionary();
            var jsonInfo = new JsonInfo();
            // jsonInfo is filled by the read, and the last assertion checks its mask and mapping
            // flags.
            Assert.True(new ConfigJSON_3_0().ReadBindingsFromFile(_file, ref read, ref readShifts, false, jsonInfo));

            var readGamepad = read.FindGamepadCollection(0).MainXBBindingCollection;
            Assert.Equal("game", readGamepad.AppName);
            Assert.Same(A, readGamepad[GamepadButton.BUTTON_1].SingleActivator.MappedKey);
            Assert.Equal(GamepadButton.BUTTON_3, readGamepad[GamepadButton.BUTTON_2].RemapedTo.Button);
            var readMacro = readGamepad[GamepadButton.BUTTON_4].SingleActivator.MacroSequence;
            Assert.Equal(new[] { true, false }, readMacro.OfType<MacroKeyBinding>().Select(x => x.MacroKeyType == MacroKeyType.Down));
            Assert.Equal(100u, ((MacroPause)readMacro[1]).Duration);
            var readLong = readGamepad[GamepadButton.BUTTON_6].ActivatorXBBindingDictionary[ActivatorType.Long];
            Assert.Equal("long", readLong.Description);
            Assert.Equal(new[] { C, C }, readLong.MacroSequence.OfType<MacroKeyBinding>().Select(x => x.KeyScanCode));
            Assert.Equal("note", readGamepad[GamepadButton.BUTTON_7].ActivatorXBBindingDictionary[ActivatorType.Double].Description);
            Assert.Equal(GamepadButton.BUTTON_5, readShifts[ShiftModificatorNum.Shift1].GamepadButton);
            Assert.Same(C, readGamepad.ShiftXBBindingCollections[0][GamepadButton.BUTTON_1].SingleActivator.MappedKey);
            var readKey = read.FindKeyboardCollection(0).MainXBBindingCollection.ControllerBindings.Single();
            Assert.Same(A, readKey.XBBinding.KeyScanCode);
            Assert.Same(KeyScanCodeV2.FindKeyScanCodeByGamepadButton(GamepadButton.BUTTON_1), readKey.XBBinding.SingleActivator.MappedKey);
            var readClick = read.FindMouseCollection(0).MainXBBindingCollection.ControllerBindings.Single();
            Assert.Same(KeyScanCodeV2.MouseButtonLeft, readClick.XBBinding.KeyScanCode);
            Assert.Same(B, readClick.XBBinding.SingleActivator.MappedKey);
            var readMask = read.MainMaskBindingCollection.Single();
            Assert.Equal(GamepadButton.BUTTON_1, readMask.MaskConditions[0].GamepadButton);
            Assert.Same(C, readMask.MaskConditions[1].KeyScanCode);
            Assert.Same(B, readMask.XBBinding.SingleActivator.MappedKey);
            Assert.True(jsonInfo.IsMaskExist && jsonInfo.IsMappingExist);
        }

        [Fact]
        public void AWrittenConfigIsValidAndGivesItsVersionAndAppNameAlsoWhenWrittenAgain()
        {
            var wrappers = XBUtils.CreateDefaultCollectionXBBindingWrappers();
            var shifts = XBUtils.CreateDefaultShiftModificatorsCollection();
            wrappers.FindGamepadCollection(0).MainXBBindingCollection.AppName = "game";
            wrappers.FindGamepadCollection(0).MainXBBindingCollection[GamepadButton.BUTTON_1].SingleActivator.MappedKey = A;
            shifts[ShiftModificatorNum.Shift1].GamepadButton = GamepadButton.BUTTON_5;
            var config = new ConfigJSON_3_0();
            Write(wrappers, shifts, config);
            string first = File.ReadAllText(_file);
            Write(wrappers, shifts, config);

            // Writing the same data twice through one ConfigJSON_3_0 is expected to give the same
            // text both times.
            Assert.Equal(first, File.ReadAllText(_file));
            Assert.True(config.SchemaValidateConfig(_file));
            // The version is expected to read as 3.0 and the app name as the gamepad layer's
            // AppName.
            Assert.Equal(3.0, config.GetVersionFromFile(_file));
            Assert.Equal("game", config.GetAppNameFromFile(_file));
        }

        [Fact]
        public void APauseAfterAZeroPauseIsSavedOnSingleAndLongPress()
        {
            var wrappers = XBUtils.CreateDefaultCollectionXBBindingWrappers();
            var shifts = XBUtils.CreateDefaultShiftModificatorsCollection();
            var gamepad = wrappers.FindGamepadCollection(0).MainXBBindingCollection;
            var longPress = new Infrastructure.KeyBindings.ActivatorXB.ActivatorXBBinding(GamepadButton.BUTTON_2, ActivatorType.Long, null, null, "");
            gamepad[GamepadButton.BUTTON_2].ActivatorXBBindingDictionary[ActivatorType.Long] = longPress;
            foreach (var macro in new[] { gamepad[GamepadButton.BUTTON_1].SingleActivator.MacroSequence, longPress.MacroSequence })
            {
                // A zero pause first, then a pause of 100 and a press of B. This is done on both
                // the single press of button 1 and a long press of button 2.
                macro.Add(new MacroPause(macro, 0));
                macro.Add(new MacroPause(macro, 100));
                macro.Add(new MacroKeyBinding(macro, B, MacroKeyType.Down));
                macro.Add(new MacroKeyBinding(macro, B, MacroKeyType.Up));
            }

            Write(wrappers, shifts);
            var read = new MainXBBindingCollectionWrapperCollection();
            var readShifts = new ShiftModificatorDictionary();
            Assert.True(new ConfigJSON_3_0().ReadBindingsFromFile(_file, ref read, ref readShifts, false));

            var readGamepad = read.FindGamepadCollection(0).MainXBBindingCollection;
            // The first entry read back is expected to be the pause of 100, so the zero pause does
            // not come back ahead of it.
            Assert.Equal(100u, ((MacroPause)readGamepad[GamepadButton.BUTTON_1].SingleActivator.MacroSequence[0]).Duration);
            Assert.Equal(100u, ((MacroPause)readGamepad[GamepadButton.BUTTON_2].ActivatorXBBindingDictionary[ActivatorType.Long].MacroSequence[0]).Duration);
        }

        [Fact]
        public void ARumbleLongerThanTheLimitReadsAsTheLimit()
        {
            var wrappers = XBUtils.CreateDefaultCollectionXBBindingWrappers();
            var shifts = XBUtils.CreateDefaultShiftModificatorsCollection();
            var rumble = wrappers.FindGamepadCollection(0).MainXBBindingCollection[GamepadButton.BUTTON_1].SingleActivator;
            rumble.SetIsRumbleLocal(true, false, false, false);
            rumble.RumbleLeftMotorSpeed = 50;
            rumble.RumbleDuration = 2000;
            Write(wrappers, shifts);
            string written = File.ReadAllText(_file);
            // The written file is checked for this duration text, which is then edited to a larger
            // number before reading.
            Assert.Contains("\"duration\": 200", written);
            File.WriteAllText(_file, written.Replace("\"duration\": 200", "\"duration\": 300"));

            var read = new MainXBBindingCollectionWrapperCollection();
            var readShifts = new ShiftModificatorDictionary();
            Assert.True(new ConfigJSON_3_0().ReadBindingsFromFile(_file, ref read, ref readShifts, false));

            // After the edit, the read duration is expected to come out at 2550, the limit the
            // test name refers to.
            Assert.Equal(2550u, read.FindGamepadCollection(0).MainXBBindingCollection[GamepadButton.BUTTON_1].SingleActivator.RumbleDuration);
        }

        [Fact]
        public void ABrokenConfigIsInvalid()
        {
            // A version and one mapping holding only an empty macros list, which the schema is
            // expected to reject.
            File.WriteAllText(_file, "{ \"schemaVersion\": \"3.0\", \"mappings\": [ { \"macros\": [] } ] }");

            Assert.False(new ConfigJSON_3_0().SchemaValidateConfig(_file));
        }

        [Fact]
        public void AnEmptyFileNameReadsNothingAndAMissingFileThrowsOnlyWhenBindingsAreRead()
        {
            var config = new ConfigJSON_3_0();
            var wrappers = new MainXBBindingCollectionWrapperCollection();
            var shifts = new ShiftModificatorDictionary();

            // With an empty name, nothing is read and the version is 0. The file at _file was
            // never written, so its version is 0 and its app name empty. Reading bindings from
            // that missing file is expected to throw FileNotFoundException instead.
            Assert.False(config.ReadBindingsFromFile("", ref wrappers, ref shifts, false, new JsonInfo()));
            Assert.Equal(0, config.GetVersionFromFile(""));
            Assert.Equal(0, config.GetVersionFromFile(_file));
            Assert.Equal("", config.GetAppNameFromFile(_file));
            Assert.Throws<FileNotFoundException>(() => config.ReadBindingsFromFile(_file, ref wrappers, ref shifts, false));
        }

        [Fact]
        public void AFileWithNoDeviceIsNoConfigToTheFileService()
        {
            // Called through IConfigFileService. The file has a schema version and an app version
            // but no mappings or devices, and parsing is expected to return false.
            IConfigFileService service = new ConfigFileService();
            var wrappers = XBUtils.CreateDefaultCollectionXBBindingWrappers();
            var shifts = XBUtils.CreateDefaultShiftModificatorsCollection();
            File.WriteAllText(_file, "{ \"schemaVersion\": 3.0, \"appVersion\": \"5.4.0\" }");

            Assert.False(service.ParseConfigFile(_file, ref wrappers, ref shifts, out _, false));
        }
    }
}
