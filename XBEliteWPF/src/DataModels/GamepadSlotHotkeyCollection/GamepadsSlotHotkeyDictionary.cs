/*
 * Keeps a per-device table of slot-switching hotkeys, keyed by a string ID, with one
 * SlotsHotkeyCollection of four button combinations per device. AddDefaultEntryIfNotPresent builds
 * an entry from registry settings, then overrides it according to controller type and controller
 * family. Save writes the whole table with BinaryFormatter, and Load reads it back. GetObjectData
 * and the protected constructor carry the AdditionalParameters map along with the base dictionary
 * data. SubscribeChangeElementEvents and UnsubscribeChangeElementEvents forward each button's
 * change event to one ControllerButtonChanged event on the dictionary.
 */
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Input;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.DataModels.GamepadSlotHotkeyCollection
{
    /// <summary>
    /// Serializable together with the ISerializable-style constructor and the GetObjectData
    /// override, so BinaryFormatter goes through those two members rather than copying fields
    /// automatically.
    /// </summary>
    [Serializable]
    public class GamepadsSlotHotkeyDictionary : ObservableDictionary<string, SlotsHotkeyCollection>
    {
        /// <summary>
        /// Only Load sets this to true, after a successful deserialize. A new instance, or the
        /// empty fallback that Load returns when the file is missing or fails to read, leaves it
        /// false.
        /// </summary>
        public bool IsLoadSucess { get; private set; }
        /// <summary>
        /// Written and read under the name "AdditionalParameters". The initializer leaves an empty
        /// map when serialized data has no such entry.
        /// </summary>
        public readonly Dictionary<string, string> AdditionalParameters = new Dictionary<string, string>();

        public GamepadsSlotHotkeyDictionary()
        {

        }

        /// <summary>
        /// Adds each pair as given without calling Clone on the values, unlike Clone below.
        /// AdditionalParameters is not copied and stays empty.
        /// </summary>
        public GamepadsSlotHotkeyDictionary(ObservableDictionary<string, SlotsHotkeyCollection> dictionary)
        {
            foreach (KeyValuePair<string, SlotsHotkeyCollection> pair in dictionary)
            {
                this.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Converts raw physical type codes to enum values, using Unknown for codes that don't map,
        /// then delegates. The list from ToList is new, so the caller's array is not changed.
        /// </summary>
        public void AddDefaultEntryIfNotPresent(string ID, uint[] controllerTypes, ControllerFamily controllerFamily, string displayName)
        {
            AddDefaultEntryIfNotPresent(ID, ControllerTypeExtensions.ConvertPhysicalTypesToEnums(ControllerTypeEnum.Unknown, controllerTypes).ToList(), controllerFamily, displayName);
        }

        /// <summary>
        /// Builds the default entry in stages, and each later stage overwrites the button lists set
        /// by earlier ones. The order is: registry or built-in combos, then JoyCon/PS3 Navigation
        /// overrides, then keyboard keys, then the Mouse/Composite reset. Reordering these blocks
        /// changes which defaults win.
        /// </summary>
        public void AddDefaultEntryIfNotPresent(string ID, List<ControllerTypeEnum> controllerTypes, ControllerFamily controllerFamily, string displayName)
        {
            // An existing entry keeps all of its hotkeys. Only its display name is refreshed, so
            // user edits survive repeated calls.
            if (this.ContainsKey(ID))
            {
                this[ID].DisplayName = displayName;
                return;
            }

            // RemoveAll modifies the list passed in, so a caller using this overload sees its list
            // without Unknown afterwards.
            controllerTypes.RemoveAll(ct => ct == ControllerTypeEnum.Unknown);        

            SlotsHotkeyCollection slotsHotkeyCollection = new SlotsHotkeyCollection(controllerTypes, controllerFamily, displayName);

            // A missing value yields -1, so a fresh install takes the built-in combos below.
            int UseHotkeyToSwitchSlots = RegistryHelper.GetValue("Config", "UseHotkeyToSwitchSlots", -1);  //0 - don't use, 1 - use, -1 use default to use

            // Both 1 and -1, and any other nonzero value, enable all four slots. Only 0 leaves
            // them at the collection's own initial state.
            if (UseHotkeyToSwitchSlots != 0)
            {
                slotsHotkeyCollection.IsSlot1Enabled = true;
                slotsHotkeyCollection.IsSlot2Enabled = true;
                slotsHotkeyCollection.IsSlot3Enabled = true;
                slotsHotkeyCollection.IsSlot4Enabled = true;
            }

            // With 0 or 1 stored, the combos come from the registry even when switching is
            // disabled, so stored combos are kept either way.
            if (UseHotkeyToSwitchSlots != -1)
            {
                var specSlot1AssociatedButtonCollection = XBUtils.GetSlotHotkeyCollectionFromRegistry(Slot.Slot1);
                var specSlot2AssociatedButtonCollection = XBUtils.GetSlotHotkeyCollectionFromRegistry(Slot.Slot2);
                var specSlot3AssociatedButtonCollection = XBUtils.GetSlotHotkeyCollectionFromRegistry(Slot.Slot3);
                var specSlot4AssociatedButtonCollection = XBUtils.GetSlotHotkeyCollectionFromRegistry(Slot.Slot4);

                // Each sequence from the registry is copied into a new ObservableCollection, which
                // the UI and event subscription work with.
                slotsHotkeyCollection.Slot1AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>(specSlot1AssociatedButtonCollection);
                slotsHotkeyCollection.Slot2AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>(specSlot2AssociatedButtonCollection);
                slotsHotkeyCollection.Slot3AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>(specSlot3AssociatedButtonCollection);
                slotsHotkeyCollection.Slot4AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>(specSlot4AssociatedButtonCollection);
            }

            // Built-in combos use BUTTON_5 and BUTTON_7 as a shared prefix, and the third button
            // selects the slot: BUTTON_1 for slot 1 through BUTTON_4 for slot 4.
            if (UseHotkeyToSwitchSlots == -1)
            {
                slotsHotkeyCollection.Slot1AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_5 },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_7 },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_1 }
                };

                slotsHotkeyCollection.Slot2AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_5 },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_7 },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_2 },
                };

                slotsHotkeyCollection.Slot3AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_5 },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_7 },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_3 },
                };

                slotsHotkeyCollection.Slot4AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_5 },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_7 },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_4 },
                };
            }

            // A lone left JoyCon (L present, R absent) gets trigger plus BUTTON_5 plus a D-pad
            // direction. The order is down, right, left, up for slots 1 to 4. This replaces the
            // registry or built-in combos.
            if (controllerTypes.Contains(ControllerTypeEnum.NintendoSwitchJoyConL) && !controllerTypes.Contains(ControllerTypeEnum.NintendoSwitchJoyConR))
            {
                slotsHotkeyCollection.Slot1AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_LEFT_TRIGGER },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_5 },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_DPAD_DOWN },
                };

                slotsHotkeyCollection.Slot2AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_LEFT_TRIGGER },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_5 },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_DPAD_RIGHT },
                };

                slotsHotkeyCollection.Slot3AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_LEFT_TRIGGER },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_5 },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_DPAD_LEFT },
                };

                slotsHotkeyCollection.Slot4AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_LEFT_TRIGGER },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_5 },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_DPAD_UP },
                };
            }
            else if (controllerTypes.Contains(ControllerTypeEnum.NintendoSwitchJoyConR) && !controllerTypes.Contains(ControllerTypeEnum.NintendoSwitchJoyConL))
            {
                // A lone right JoyCon mirrors the left case with RIGHT_TRIGGER and BUTTON_6, and
                // uses BUTTON_1 to BUTTON_4 as the slot selector. A pair with both L and R matches
                // neither branch and keeps the earlier combos.
                slotsHotkeyCollection.Slot1AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_RIGHT_TRIGGER },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_6 },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_1 },
                };

                slotsHotkeyCollection.Slot2AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_RIGHT_TRIGGER },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_6 },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_2 },
                };

                slotsHotkeyCollection.Slot3AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_RIGHT_TRIGGER },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_6 },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_3 },
                };

                slotsHotkeyCollection.Slot4AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_RIGHT_TRIGGER },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_6 },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_4 },
                };
            }
            else if (controllerTypes.All(ct => ct == ControllerTypeEnum.SonyPs3Navigation))
            {
                // All returns true on an empty list, so a device whose types were all Unknown
                // (removed above) also gets these PS3 Navigation combos.
                slotsHotkeyCollection.Slot1AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_5 },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_LEFT_TRIGGER },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_DPAD_DOWN },
                };

                slotsHotkeyCollection.Slot2AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_5 },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_LEFT_TRIGGER },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_DPAD_RIGHT },
                };

                slotsHotkeyCollection.Slot3AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_5 },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_LEFT_TRIGGER },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_DPAD_LEFT },
                };

                slotsHotkeyCollection.Slot4AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BUTTON_5 },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_LEFT_TRIGGER },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_DPAD_UP },
                };
            }

            // Keyboard devices get Ctrl+Shift+F1 to F4 as key scan codes instead of gamepad
            // buttons. This overrides the registry values as well.
            if (controllerFamily == ControllerFamily.Keyboard)
            {
                slotsHotkeyCollection.Slot1AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton()
                    {
                        // The slot-selecting key is the only difference between the four keyboard
                        // lists. The first two entries are always LeftCtrl and LeftShift.
                        KeyScanCode = KeyScanCodeV2.FindKeyScanCodeByKey(Key.LeftCtrl)
                    },
                    new AssociatedControllerButton()
                    {
                        KeyScanCode = KeyScanCodeV2.FindKeyScanCodeByKey(Key.LeftShift)
                    },
                    new AssociatedControllerButton()
                    {
                        KeyScanCode = KeyScanCodeV2.FindKeyScanCodeByKey(Key.F1)
                    }
                };

                slotsHotkeyCollection.Slot2AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton()
                    {
                        KeyScanCode = KeyScanCodeV2.FindKeyScanCodeByKey(Key.LeftCtrl)
                    },
                    new AssociatedControllerButton()
                    {
                        KeyScanCode = KeyScanCodeV2.FindKeyScanCodeByKey(Key.LeftShift)
                    },
                    new AssociatedControllerButton()
                    {
                        KeyScanCode = KeyScanCodeV2.FindKeyScanCodeByKey(Key.F2)
                    }
                };

                slotsHotkeyCollection.Slot3AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton()
                    {
                        KeyScanCode = KeyScanCodeV2.FindKeyScanCodeByKey(Key.LeftCtrl)
                    },
                    new AssociatedControllerButton()
                    {
                        KeyScanCode = KeyScanCodeV2.FindKeyScanCodeByKey(Key.LeftShift)
                    },
                    new AssociatedControllerButton()
                    {
                        KeyScanCode = KeyScanCodeV2.FindKeyScanCodeByKey(Key.F3)
                    }
                };

                slotsHotkeyCollection.Slot4AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton()
                    {
                        KeyScanCode = KeyScanCodeV2.FindKeyScanCodeByKey(Key.LeftCtrl)
                    },
                    new AssociatedControllerButton()
                    {
                        KeyScanCode = KeyScanCodeV2.FindKeyScanCodeByKey(Key.LeftShift)
                    },
                    new AssociatedControllerButton()
                    {
                        KeyScanCode = KeyScanCodeV2.FindKeyScanCodeByKey(Key.F4)
                    }
                };
            }

            // && binds tighter than ||, so this reads as Mouse, or Composite without both JoyCons.
            // For example, Composite with L and R skips it and keeps its combos, while Composite
            // with only L is reset here.
            if (controllerFamily == ControllerFamily.Mouse || controllerFamily == ControllerFamily.Composite
                 && (!controllerTypes.Contains(ControllerTypeEnum.NintendoSwitchJoyConL) || !controllerTypes.Contains(ControllerTypeEnum.NintendoSwitchJoyConR)))
            {
                // Runs last so it wins over the enabling done earlier when the registry value was
                // nonzero.
                slotsHotkeyCollection.IsSlot1Enabled = false;
                slotsHotkeyCollection.IsSlot2Enabled = false;
                slotsHotkeyCollection.IsSlot3Enabled = false;
                slotsHotkeyCollection.IsSlot4Enabled = false;

                // Three BTN_NOT_SELECTED placeholders per slot keep the same three-entry shape as
                // the other defaults, with no button assigned.
                slotsHotkeyCollection.Slot1AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_NOT_SELECTED },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_NOT_SELECTED },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_NOT_SELECTED }
                };

                slotsHotkeyCollection.Slot2AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_NOT_SELECTED },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_NOT_SELECTED },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_NOT_SELECTED }
                };

                slotsHotkeyCollection.Slot3AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_NOT_SELECTED },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_NOT_SELECTED },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_NOT_SELECTED }
                };

                slotsHotkeyCollection.Slot4AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>
                {
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_NOT_SELECTED },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_NOT_SELECTED },
                    new AssociatedControllerButton{ GamepadButton = GamepadButton.BTN_NOT_SELECTED }
                };
            }

            // Add runs only after every override, so observers of the dictionary see the finished
            // entry once.
            this.Add(ID, slotsHotkeyCollection);
        }

        /// <summary>
        /// BinaryFormatter calls this while deserializing. Field initializers run before the base
        /// constructor, so AdditionalParameters already holds an empty map if the stream has no
        /// entry for it.
        /// </summary>
        protected GamepadsSlotHotkeyDictionary(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
            // Scanning the entries, instead of calling GetValue directly, avoids the exception
            // GetValue throws for a name that is absent, as in data saved without this map.
            foreach (var entry in info)
            {
                switch (entry.Name)
                {
                    case "AdditionalParameters":
                        // The name must match the one written in GetObjectData, or the map
                        // silently loads as empty.
                        AdditionalParameters = (Dictionary<string, string>)info.GetValue("AdditionalParameters", typeof(Dictionary<string, string>));
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The base class writes the dictionary contents first, then the extra map is added under
        /// the name the constructor looks for.
        /// </summary>
        public override void GetObjectData(SerializationInfo info,
        StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("AdditionalParameters", AdditionalParameters);
        }

        /// <summary>
        /// Forwards the change event of every button in all four slots of every entry. Buttons or
        /// collections added or replaced later are not covered until this runs again. Calling it
        /// twice attaches the handler twice, so each change is reported twice.
        /// </summary>
        public void SubscribeChangeElementEvents()
        {
            foreach (KeyValuePair<string, SlotsHotkeyCollection> pair in this)
            {
                SubscribeEvents(pair.Value.Slot1AssociatedButtonCollection);
                SubscribeEvents(pair.Value.Slot2AssociatedButtonCollection);
                SubscribeEvents(pair.Value.Slot3AssociatedButtonCollection);
                SubscribeEvents(pair.Value.Slot4AssociatedButtonCollection);
            }
        }

        /// <summary>
        /// Raised with the changed button as sender, not the dictionary, so handlers can tell which
        /// button changed.
        /// </summary>
        public event PropertyChangedExtendedEventHandler ControllerButtonChanged;

        void OnControllerButtonChanged(object sender, PropertyChangedExtendedEventArgs e)
        {
            // With no subscribers the null-conditional call does nothing.
            ControllerButtonChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Iterates a snapshot-free live collection, so it must not run while that collection is
        /// being modified.
        /// </summary>
        void SubscribeEvents(ObservableCollection<AssociatedControllerButton> collection)
        {
            foreach (var item in collection)
            {
                item.ControllerButtonChanged += OnControllerButtonChanged;
            }
        }

        /// <summary>
        /// Each call removes one attachment per button, matching one earlier
        /// SubscribeChangeElementEvents call. It should run before collections are replaced, or the
        /// old buttons keep raising into this dictionary.
        /// </summary>
        public void UnsubscribeChangeElementEvents()
        {
            foreach (KeyValuePair<string, SlotsHotkeyCollection> pair in this)
            {
                UnubscribeEvents(pair.Value.Slot1AssociatedButtonCollection);
                UnubscribeEvents(pair.Value.Slot2AssociatedButtonCollection);
                UnubscribeEvents(pair.Value.Slot3AssociatedButtonCollection);
                UnubscribeEvents(pair.Value.Slot4AssociatedButtonCollection);
            }
        }

        /// <summary>
        /// Removing a handler that was never attached is a no-op for C# events, so calling this on
        /// unsubscribed buttons is harmless.
        /// </summary>
        void UnubscribeEvents(ObservableCollection<AssociatedControllerButton> collection)
        {
            foreach (var item in collection)
            {
                item.ControllerButtonChanged -= OnControllerButtonChanged;
            }
        }

        /// <summary>
        /// Produces a copy whose entries are cloned through SlotsHotkeyCollection.Clone. Neither
        /// AdditionalParameters nor the event subscriptions carry over, and IsLoadSucess starts
        /// false.
        /// </summary>
        public GamepadsSlotHotkeyDictionary Clone()
        {
            GamepadsSlotHotkeyDictionary clone = new GamepadsSlotHotkeyDictionary();

            foreach (KeyValuePair<string, SlotsHotkeyCollection> pair in this)
            {
                clone.Add(pair.Key, pair.Value.Clone());
            }

            return clone;
        }

        /// <summary>
        /// Returns false when the file cannot be opened or any step throws.
        /// App.SendSlotHotkeysChanged is then not called, so listeners are notified only after a
        /// complete write.
        /// </summary>
        public bool Save(string binFilePath)
        {
            Tracer.TraceWrite("GamepadsSlotHotkeyDictionary.Save");

            try
            {
                // Only the program data directory is created here, so binFilePath is expected to
                // lie inside it or in an existing folder.
                if (!System.IO.Directory.Exists(App.PROGRAMM_DATA_DIRECTORY_PATH))
                {
                    Tracer.TraceWrite("Creating " + App.PROGRAMM_DATA_DIRECTORY_PATH);
                    System.IO.Directory.CreateDirectory(App.PROGRAMM_DATA_DIRECTORY_PATH);
                }

                // FileMode.Create truncates an existing file. FileShare.None keeps other readers
                // out while it is written.
                using (System.IO.FileStream stream = DSUtils.WaitForFile(binFilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None, 50, 100))
                {
                    // A null stream means the file could not be obtained. Returning here still
                    // leaves the using block cleanly and skips the access change and notification.
                    if (stream == null)
                    {
                        return false;
                    }

                    Tracer.TraceWrite("Opened " + binFilePath + " for writing");

                    // Serializing this instance goes through GetObjectData above, so both the
                    // entries and AdditionalParameters are written.
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(stream, this);

                    stream.Close();
                }

                // Access rights are changed only after the using block has released the file.
                App.XBServiceCommunicator.SetFileUsersFullAccess(binFilePath);
            }
            catch (Exception e)
            {
                // The exception is only traced. The caller gets false and must decide how to
                // react.
                Tracer.TraceException(e);
                return false;
            }

            // Outside the try, so it runs only on the success path.
            App.SendSlotHotkeysChanged();

            return true;
        }

        /// <summary>
        /// Never returns null. A missing, locked or unreadable file yields an empty dictionary with
        /// IsLoadSucess false, which is how callers can tell the two cases apart. Loaded buttons
        /// raise no forwarded events until SubscribeChangeElementEvents is called.
        /// </summary>
        public static GamepadsSlotHotkeyDictionary Load(string binFilePath)
        {
            Tracer.TraceWrite("GamepadsSlotHotkeyDictionary.Load");

            // Created up front so that a failed read still returns a usable empty instance.
            GamepadsSlotHotkeyDictionary profileSettings = new GamepadsSlotHotkeyDictionary();

            try
            {
                // A missing file is not an error and is not traced. The empty instance is returned
                // as is.
                if (System.IO.File.Exists(binFilePath))
                {
                    // FileShare.None makes the read fail, with the exception caught below, if
                    // another handle has the file open.
                    using (System.IO.FileStream stream = new System.IO.FileStream(binFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None))
                    {
                        // The SerializationBinder decides which type each stored type name
                        // resolves to during deserialization.
                        BinaryFormatter formatter = new BinaryFormatter { Binder = new SavedDataBinder() };
                        profileSettings = (GamepadsSlotHotkeyDictionary)formatter.Deserialize(stream);
                        // If Deserialize or the cast throws, this assignment never happens and the
                        // earlier empty instance is kept.
                        profileSettings.IsLoadSucess = true;
                    }
                }
            }
            catch (Exception e)
            {
                // The failure is only traced and the empty fallback is returned with IsLoadSucess
                // false.
                Tracer.TraceException(e);
            }

            return profileSettings;
        }
    }
}
