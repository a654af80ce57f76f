/*
 * Tests for the program's saved binary data. They round-trip ControllerProfileInfo collections
 * through BinaryFormatter and save and load the initialized and peripheral device lists with their
 * event messages. They also load damaged or foreign files and check the slot hotkey dictionary's
 * defaults, registry settings, cloning, change events and saving. The constructor points
 * App.PROGRAMM_DATA_DIRECTORY_PATH at a folder unique to the test. Dispose restores the earlier
 * path and removes that folder. Message counts come from subscribers added to App.EventAggregator
 * events before the save or load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using Microsoft.Win32;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.DataModels.GamepadSlotHotkeyCollection;
using XBEliteWPF.DataModels.InitializedDevicesCollection;
using XBEliteWPF.DataModels.PeripheralDevicesCollection;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.Controller;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Services;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils;
using Xunit;

namespace XBEliteWPF.Tests
{
    /// <summary>
    /// Shares its xUnit collection with the config tests, so neither runs alongside the other while
    /// App.PROGRAMM_DATA_DIRECTORY_PATH is switched.
    /// </summary>
    [Collection("ServiceStandIn")]
    public class SavedDataTests : ConnectedAppTest
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this keeps the path that was in
        /// force before the constructor overwrites it.
        /// </summary>
        private readonly string _savedDataFolder = App.PROGRAMM_DATA_DIRECTORY_PATH;
        /// <summary>
        /// The N format gives 32 hex digits without hyphens, and a new GUID is made for each test
        /// instance.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "SavedDataTests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Each test saves into a folder of its own, which Save creates.
        /// </summary>
        public SavedDataTests(ServiceStandInFixture standIn)
            : base(standIn)
        {
            App.PROGRAMM_DATA_DIRECTORY_PATH = _folder;
        }

        /// <summary>
        /// The path is restored before base.Dispose runs. The folder is deleted recursively, and
        /// only when it exists, since Directory.Delete throws on a missing directory and a test
        /// that saves nothing creates none.
        /// </summary>
        public override void Dispose()
        {
            App.PROGRAMM_DATA_DIRECTORY_PATH = _savedDataFolder;
            base.Dispose();
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        /// <summary>
        /// Writes each ControllerProfileInfo with an entry that this version has no property for,
        /// ahead of its own entries, as a file from another version would hold it.
        /// </summary>
        private class UnknownEntrySurrogate : ISerializationSurrogate
        {
            /// <summary>
            /// Relies on ControllerProfileInfo being ISerializable. Its own GetObjectData then
            /// appends its entries to the same info after the extra one.
            /// </summary>
            public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
            {
                info.AddValue("RemovedProperty", 7);
                ((ISerializable)obj).GetObjectData(info, context);
            }

            /// <summary>
            /// Never reached, because only the writer carries the selector; the reader in
            /// WriteAndRead is a new BinaryFormatter without one.
            /// </summary>
            public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Round-trips a value through a memory stream. With withUnknownEntry, the writer uses the
        /// surrogate for every ControllerProfileInfo in the graph. Reading always goes through the
        /// types' own deserialization.
        /// </summary>
        private static T WriteAndRead<T>(T value, bool withUnknownEntry)
        {
            var writer = new BinaryFormatter();
            if (withUnknownEntry)
            {
                var selector = new SurrogateSelector();
                // The All context is the one a default BinaryFormatter serializes with, so the
                // selector matches when Serialize looks the type up.
                selector.AddSurrogate(typeof(ControllerProfileInfo), new StreamingContext(StreamingContextStates.All), new UnknownEntrySurrogate());
                writer.SurrogateSelector = selector;
            }
            using (var stream = new MemoryStream())
            {
                writer.Serialize(stream, value);
                // Rewinds to the start so the reader sees what was just written.
                stream.Position = 0;
                return (T)new BinaryFormatter().Deserialize(stream);
            }
        }

        [Fact]
        public void ControllerProfileInfoReadsBackPastAnUnknownEntry()
        {
            var collection = new ControllerProfileInfoCollection { ControllerFamily = ControllerFamily.Gamepad };
            // Only slot 3 is changed, and the checks below read those same fields back.
            collection.ControllerProfileInfos[3].ControllerType = ControllerTypeEnum.XboxElite2;
            collection.ControllerProfileInfos[3].Id = 42;
            collection.ControllerProfileInfos[3].TouchpadPresent = true;
            collection.UpdateControllerTypeEnumItemsCount();
            var container = new ControllerProfileInfoCollectionContainer { ControllerProfileInfoCollections = new[] { collection } };

            // Written with the extra entry, so each ControllerProfileInfo in the container is read
            // past a name it does not know.
            var read = WriteAndRead(container, true).ControllerProfileInfoCollections[0];

            Assert.Equal(ControllerFamily.Gamepad, read.ControllerFamily);
            Assert.Equal(ControllerTypeEnum.XboxElite2, read.ControllerProfileInfos[3].ControllerType);
            Assert.Equal(42ul, read.ControllerProfileInfos[3].Id);
            Assert.True(read.ControllerProfileInfos[3].TouchpadPresent);
            // A loaded profile is expected to be unchanged and the collection not to need a
            // refresh, unlike the padded case in the next test.
            Assert.False(read.ControllerProfileInfos[3].IsChanged);
            Assert.False(read.ShouldRefreshControllerProfileInfos());
        }

        [Fact]
        public void ProfileInfoCollectionSavedWithFewerSlotsIsPaddedOnLoad()
        {
            var collection = new ControllerProfileInfoCollection();
            // One slot instead of the full set.
            collection.ControllerProfileInfos = new[] { new ControllerProfileInfo() };

            var read = WriteAndRead(collection, false);

            // Loading is expected to pad the collection to 15 slots, none of them null, and to
            // flag it for refresh.
            Assert.Equal(15, read.ControllerProfileInfos.Length);
            Assert.All(read.ControllerProfileInfos, info => Assert.NotNull(info));
            Assert.True(read.ShouldRefreshControllerProfileInfos());
        }

        [Fact]
        public void InitializedDevicesSaveAndLoadFindTheCompositeOfASimpleController()
        {
            // The controller's ID is the key of the initialized device added below.
            var elite2 = new ControllerVM(1234567, ControllerTypeEnum.XboxElite2, 0x045E, 0x0B00);
            var service = new GamepadService { CurrentGamepad = elite2 };
            int messages = 0;
            // Counts GamepadChanged messages over the save and the load together; exactly one is
            // expected.
            App.EventAggregator.GetEvent<GamepadChanged>().Subscribe(e => messages++);

            service.InitializedDevices.Add(new InitializedDevice(elite2.ID));
            Assert.True(service.SaveInitializedDevicesCollection());

            // A second GamepadService is expected to load the list that the first one saved.
            InitializedDevices read = new GamepadService().InitializedDevices;
            Assert.True(read.IsLoadSucess);
            // The saved simple controller finds a composite with its own ID, while an ID that was
            // never saved finds null.
            Assert.Equal(elite2.ID, read.FindCompositeForSimple(elite2).ID);
            Assert.Null(read.FindCompositeForSimple(7654321));
            Assert.Equal(1, messages);
        }

        [Fact]
        public void PeripheralDevicesSaveAndLoadAndSendThePeripheralMessage()
        {
            int peripheralMessages = 0;
            int compositeMessages = 0;
            App.EventAggregator.GetEvent<InitializedPeripheralDevicesChanged>().Subscribe(e => peripheralMessages++);
            App.EventAggregator.GetEvent<GamepadChanged>().Subscribe(e => compositeMessages++);
            // The device is made from the string "42" and found below by the number 42.
            var devices = new PeripheralDevices { new PeripheralDevice("42", PeripheralPhysicalType.Mouse) };

            Assert.True(devices.Save());

            PeripheralDevices read = PeripheralDevices.Load();
            Assert.True(read.IsLoadSucess);
            Assert.Equal(PeripheralPhysicalType.Mouse, read.FindCompositeForSimple(42).PeripheralPhysicalType);
            // Saving and loading the peripheral list are expected to send one
            // InitializedPeripheralDevicesChanged message and no GamepadChanged message.
            Assert.Equal(1, peripheralMessages);
            Assert.Equal(0, compositeMessages);
        }

        [Fact]
        public void AMissingOrDamagedFileLoadsEmpty()
        {
            // The folder is made here because nothing has been saved before the text is written.
            Directory.CreateDirectory(_folder);
            File.WriteAllText(GamepadService.USER_IMPERSONATED_PERIPHERAL_DEVICES_COLLECTION_FULL_SAVE_FILE_PATH, "not saved data");

            // Text that is not serialized data is expected to load as an empty list with
            // IsLoadSucess false.
            PeripheralDevices damaged = PeripheralDevices.Load();

            Assert.False(damaged.IsLoadSucess);
            Assert.Empty(damaged);
            // No initialized devices file exists yet, so that list loads empty. A hotkey file that
            // does not exist loads without success.
            Assert.Empty(InitializedDevices.Load());
            Assert.False(GamepadsSlotHotkeyDictionary.Load(Path.Combine(_folder, "none.bin")).IsLoadSucess);

            // A file holding a type that saved data never holds builds nothing.
            string foreign = Path.Combine(_folder, "foreign.bin");
            // The foreign object goes both to the initialized devices path and to a separate
            // hotkey file.
            foreach (string path in new[] { GamepadService.USER_IMPERSONATED_INITIALIZED_DEVICES_COLLECTION_FULL_SAVE_FILE_PATH, foreign })
            {
                using (var stream = File.Create(path))
                {
                    new BinaryFormatter().Serialize(stream, new NotSavedData());
                }
            }
            Assert.Empty(InitializedDevices.Load());
            Assert.False(GamepadsSlotHotkeyDictionary.Load(foreign).IsLoadSucess);
            // Built counts OnDeserialized calls, so 0 means neither load finished building the
            // foreign object.
            Assert.Equal(0, NotSavedData.Built);
        }

        /// <summary>
        /// Serializable so BinaryFormatter can write it. Its static counter rises each time
        /// deserialization finishes an instance.
        /// </summary>
        [Serializable]
        private class NotSavedData
        {
            public static int Built;

            [OnDeserialized]
            private void OnBuilt(StreamingContext context)
            {
                Built++;
            }
        }

        /// <summary>
        /// Turns a slot's buttons into an array so their order can be compared with Assert.Equal.
        /// </summary>
        private static GamepadButton[] Buttons(ObservableCollection<AssociatedControllerButton> collection)
        {
            return collection.Select(b => b.GamepadButton).ToArray();
        }

        [Fact]
        public void DefaultSlotHotkeysFollowTheController()
        {
            var hotkeys = new GamepadsSlotHotkeyDictionary();

            // Defaults for a gamepad, a keyboard, a composite of two JoyCons and a composite
            // mixing a gamepad with a keyboard. The last call reuses the key "pad" with another
            // display name.
            hotkeys.AddDefaultEntryIfNotPresent("pad", new List<ControllerTypeEnum> { ControllerTypeEnum.XboxOne }, ControllerFamily.Gamepad, "Pad");
            hotkeys.AddDefaultEntryIfNotPresent("keys", new List<ControllerTypeEnum> { ControllerTypeEnum.Keyboard }, ControllerFamily.Keyboard, "Keys");
            hotkeys.AddDefaultEntryIfNotPresent("joycons", new List<ControllerTypeEnum> { ControllerTypeEnum.NintendoSwitchJoyConL, ControllerTypeEnum.NintendoSwitchJoyConR }, ControllerFamily.Composite, "JoyCons");
            hotkeys.AddDefaultEntryIfNotPresent("mixed", new List<ControllerTypeEnum> { ControllerTypeEnum.XboxOne, ControllerTypeEnum.Keyboard }, ControllerFamily.Composite, "Mixed");
            hotkeys.AddDefaultEntryIfNotPresent("pad", new List<ControllerTypeEnum> { ControllerTypeEnum.XboxOne }, ControllerFamily.Gamepad, "Renamed");

            Assert.True(hotkeys["pad"].IsSlot4Enabled);
            Assert.Equal(new[] { GamepadButton.BUTTON_5, GamepadButton.BUTTON_7, GamepadButton.BUTTON_2 }, Buttons(hotkeys["pad"].Slot2AssociatedButtonCollection));
            // After the repeated "pad" call, the display name is expected to be the new one.
            Assert.Equal("Renamed", hotkeys["pad"].DisplayName);
            // Left Ctrl, left Shift and F3 by their scan codes.
            Assert.Equal(new[] { 0x1D, 0x2A, 0x3D }, hotkeys["keys"].Slot3AssociatedButtonCollection.Select(b => KeyScanCodeV2.GetIndex(b.KeyScanCode)));
            Assert.True(hotkeys["joycons"].IsSlot1Enabled);
            Assert.Equal(new[] { GamepadButton.BUTTON_5, GamepadButton.BUTTON_7, GamepadButton.BUTTON_4 }, Buttons(hotkeys["joycons"].Slot4AssociatedButtonCollection));
            // The mixed composite gets slot 1 turned off with every button unset, unlike the
            // JoyCons composite.
            Assert.False(hotkeys["mixed"].IsSlot1Enabled);
            Assert.All(hotkeys["mixed"].Slot1AssociatedButtonCollection, b => Assert.False(b.IsSet));
        }

        [Fact]
        public void SlotHotkeysTurnedOffInTheSettingsTakeTheSettingsButtons()
        {
            // Turns slot switching by hotkey off and sets slot 1 to two button names joined by a
            // semicolon.
            RegistryHelper.SetString("Config", "UseHotkeyToSwitchSlots", "0");
            RegistryHelper.SetString("Config", "Slot1Hotkey", "BUTTON_6;BUTTON_3");
            var hotkeys = new GamepadsSlotHotkeyDictionary();
            try
            {
                hotkeys.AddDefaultEntryIfNotPresent("pad", new List<ControllerTypeEnum> { ControllerTypeEnum.XboxOne }, ControllerFamily.Gamepad, "Pad");
            }
            finally
            {
                // The finally removes both values even when adding fails, so no later test sees
                // them. DeleteValue throws for an absent value, so this relies on SetString having
                // written both under the current user's RootKeyPath\Config.
                using (RegistryKey config = Registry.CurrentUser.OpenSubKey(RegistryHelper.RootKeyPath + "\\Config", true))
                {
                    config.DeleteValue("UseHotkeyToSwitchSlots");
                    config.DeleteValue("Slot1Hotkey");
                }
            }

            // With switching off, slot 1 is expected to be disabled yet hold the buttons from the
            // setting, and slot 2 to be empty.
            Assert.False(hotkeys["pad"].IsSlot1Enabled);
            Assert.Equal(new[] { GamepadButton.BUTTON_6, GamepadButton.BUTTON_3 }, Buttons(hotkeys["pad"].Slot1AssociatedButtonCollection));
            Assert.Empty(hotkeys["pad"].Slot2AssociatedButtonCollection);
        }

        [Fact]
        public void SlotHotkeysCloneIsIndependent()
        {
            var hotkeys = new GamepadsSlotHotkeyDictionary();
            hotkeys.AddDefaultEntryIfNotPresent("pad", new List<ControllerTypeEnum> { ControllerTypeEnum.XboxOne }, ControllerFamily.Gamepad, "Pad");

            // Each change below touches the clone's buttons, collections, flags or controller
            // types. The original must keep its defaults: button 1 at slot 1 index 2, three slot 2
            // buttons, slot 3 on and a single controller type.
            GamepadsSlotHotkeyDictionary clone = hotkeys.Clone();
            clone["pad"].Slot1AssociatedButtonCollection[2].GamepadButton = GamepadButton.BUTTON_8;
            clone["pad"].Slot2AssociatedButtonCollection.Clear();
            clone["pad"].IsSlot3Enabled = false;
            clone["pad"].ControllerTypes.Add(ControllerTypeEnum.Keyboard);

            Assert.Equal(GamepadButton.BUTTON_1, hotkeys["pad"].Slot1AssociatedButtonCollection[2].GamepadButton);
            Assert.Equal(3, hotkeys["pad"].Slot2AssociatedButtonCollection.Count);
            Assert.True(hotkeys["pad"].IsSlot3Enabled);
            Assert.Single(hotkeys["pad"].ControllerTypes);
        }

        [Fact]
        public void SlotHotkeyButtonChangesAreReportedWhileSubscribed()
        {
            var hotkeys = new GamepadsSlotHotkeyDictionary();
            hotkeys.AddDefaultEntryIfNotPresent("pad", new List<ControllerTypeEnum> { ControllerTypeEnum.XboxOne }, ControllerFamily.Gamepad, "Pad");
            var changes = new List<PropertyChangedExtendedEventArgs>();
            hotkeys.ControllerButtonChanged += (s, e) => changes.Add(e);

            // Changes are reported only between subscribing and unsubscribing, so the later change
            // to button 8 must add no entry.
            hotkeys.SubscribeChangeElementEvents();
            hotkeys["pad"].Slot4AssociatedButtonCollection[0].GamepadButton = GamepadButton.BUTTON_6;
            hotkeys.UnsubscribeChangeElementEvents();
            hotkeys["pad"].Slot4AssociatedButtonCollection[0].GamepadButton = GamepadButton.BUTTON_8;

            PropertyChangedExtendedEventArgs change = Assert.Single(changes);
            // The old value is the default first slot 4 button of a gamepad entry, button 5.
            Assert.Equal(GamepadButton.BUTTON_5, change.OldValue);
            Assert.Equal(GamepadButton.BUTTON_6, change.NewValue);
        }

        [Fact]
        public void SlotHotkeysSaveAndLoad()
        {
            // The file lies in this test's folder, which Save creates.
            string path = Path.Combine(_folder, "slots.bin");
            var hotkeys = new GamepadsSlotHotkeyDictionary();
            hotkeys.AddDefaultEntryIfNotPresent("pad", new List<ControllerTypeEnum> { ControllerTypeEnum.XboxOne }, ControllerFamily.Gamepad, "Pad");
            hotkeys["pad"].IsSlot2Enabled = false;
            hotkeys["pad"].Slot3AssociatedButtonCollection[2].GamepadButton = GamepadButton.BUTTON_8;
            hotkeys.AddDefaultEntryIfNotPresent("keys", new List<ControllerTypeEnum> { ControllerTypeEnum.Keyboard }, ControllerFamily.Keyboard, "Keys");
            int messages = 0;
            App.EventAggregator.GetEvent<SlotHotkeysChanged>().Subscribe(e => messages++);

            // One SlotHotkeysChanged message is expected over the save and the load together.
            Assert.True(hotkeys.Save(path));

            GamepadsSlotHotkeyDictionary read = GamepadsSlotHotkeyDictionary.Load(path);
            Assert.True(read.IsLoadSucess);
            Assert.Equal("Pad", read["pad"].DisplayName);
            Assert.False(read["pad"].IsSlot2Enabled);
            Assert.True(read["pad"].IsSlot3Enabled);
            Assert.Equal(new[] { GamepadButton.BUTTON_5, GamepadButton.BUTTON_7, GamepadButton.BUTTON_8 }, Buttons(read["pad"].Slot3AssociatedButtonCollection));
            // A loaded entry is expected to be unchanged even though it was edited before saving.
            Assert.False(read["pad"].IsChanged);
            Assert.Equal(new[] { 0x1D, 0x2A, 0x3D }, read["keys"].Slot3AssociatedButtonCollection.Select(b => KeyScanCodeV2.GetIndex(b.KeyScanCode)));
            Assert.Equal(1, messages);
        }
    }
}
