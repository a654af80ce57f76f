/*
 * Builds the JSON config from the binding collections: hardware devices and groups, masks of one
 * or several buttons, mappings, hardware remaps and unmaps, and the virtual stick, keyboard,
 * mouse, stick and trigger settings. Masks are numbered by a caller-owned counter and recorded in
 * _maskItemConditionDictionary or _maskItemConditionCollectionDictionary.
 * GetSingleButtonMaskCounter and GetComplexMaskCounter search these records, so a button or key
 * combination gets one mask that all its mappings reuse. Because those lookups return 0 for "not
 * written", written mask ids must be above 0. Each writer takes the JSON through JsonGet(true) and
 * the list getters with true, and returns false when a part it needs is missing.
 */
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.ControllerBindings;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Infrastructure.KeyBindings.XBBindingDirectionalGroups;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using XBEliteWPF.Utils.XBUtil;
using reWASDConfigJSON_3_0;
using Axis = reWASDConfigJSON_3_0.Axis;

namespace XBEliteWPF.Infrastructure.JSON
{
    /// <summary>
    /// The writers WriteBindingsToFile and WriteGamepadBindingsToFile call: devices, masks, hardware
    /// remaps and settings. Device ids in the file are the 0-based device index plus one.
    /// </summary>
    public partial class ConfigJSON_3_0
    {
        /// <summary>
        /// A keyboard key is stored by its scan code index; a mouse button from 1 up (index 248 is
        /// button 1).
        /// </summary>
        private long GetPeripheralButtonId(KeyScanCodeV2 keyScanCode, bool isMouse)
        {
            long index = KeyScanCodeV2.GetIndex(keyScanCode);
            // This reverses GetPeripheralKeyScanCode: the separator index becomes button 1 and the
            // next index becomes button 2. Keyboard indexes are stored unchanged.
            return isMouse ? index - (long)KeyboardGamepadSeparators.KEYBOARD_MOUSE_SEPARATOR + 1 : index;
        }

        /// <summary>
        /// The id of the single-button mask already written for this gamepad button, 0 if none.
        /// </summary>
        private uint GetSingleButtonMaskCounter(byte deviceIndex, GamepadButton gamepadButton)
        {
            // When nothing matches, FirstOrDefault returns the default pair, whose Key is 0.
            // deviceIndex is the gamepad's index within its family.
            return _maskItemConditionDictionary.FirstOrDefault(x => x.Value.ControllerFamily == ControllerFamily.Gamepad &&
                x.Value.ControllerFamilyIndex == deviceIndex && x.Value.GamepadButton == gamepadButton).Key;
        }

        /// <summary>
        /// The id of the single-button mask already written for this peripheral key, 0 if none.
        /// </summary>
        private uint GetSingleButtonMaskCounter(byte deviceIndex, KeyScanCodeV2 keyScanCode)
        {
            // Any family other than Gamepad matches, and the key is matched by reference identity
            // of the scan code.
            return _maskItemConditionDictionary.FirstOrDefault(x => x.Value.ControllerFamily != ControllerFamily.Gamepad &&
                x.Value.ControllerFamilyIndex == deviceIndex && ReferenceEquals(x.Value.KeyScanCode, keyScanCode)).Key;
        }

        /// <summary>
        /// The id of the complex mask already written with these keys, 0 if none.
        /// </summary>
        private uint GetComplexMaskCounter(MaskItemBitMaskWrapper bitMaskWrapper)
        {
            // Masks match when their bit mask wrappers are equal by that type's Equals.
            return _maskItemConditionCollectionDictionary.FirstOrDefault(x => x.Value.MaskItemBitMaskWrapper.Equals(bitMaskWrapper)).Key;
        }

        /// <summary>
        /// Appends a mask holding a single Set and records it under counter so that
        /// GetSingleButtonMaskCounter finds it later. It does not advance counter; the caller must
        /// do that.
        /// </summary>
        private bool JsonAddGamepadSingleButtonMask(byte deviceIndex, ref List<Mask> masks, uint counter, GamepadButton gamepadButton)
        {
            if (masks == null)
            {
                return false;
            }
            var set = new Set { DeviceId = deviceIndex + 1, ButtonId = (long)gamepadButton, Description = XBUtils.GetGamepadButtonDescription(gamepadButton) };
            masks.Add(new Mask { MaskMask = new MaskMask { Id = counter, Set = new List<Set> { set } } });
            // The indexer overwrites any record already held under the same counter.
            _maskItemConditionDictionary[counter] = new MaskItemCondition { ControllerFamily = ControllerFamily.Gamepad, ControllerFamilyIndex = deviceIndex, GamepadButton = gamepadButton };
            return true;
        }

        private bool JsonAddPeripheralSingleButtonMask(ControllerFamily controllerFamily, byte deviceIndex, ref List<Mask> masks, uint counter, KeyScanCodeV2 keyScanCode)
        {
            // An invalid key adds nothing and returns false.
            if (masks == null || !KeyScanCodeV2.IsValid(keyScanCode))
            {
                return false;
            }
            // The mouse family picks the mouse numbering for the stored button id.
            var set = new Set { DeviceId = deviceIndex + 1, ButtonId = GetPeripheralButtonId(keyScanCode, controllerFamily == ControllerFamily.Mouse), Description = keyScanCode.Description };
            masks.Add(new Mask { MaskMask = new MaskMask { Id = counter, Set = new List<Set> { set } } });
            _maskItemConditionDictionary[counter] = new MaskItemCondition { ControllerFamily = controllerFamily, ControllerFamilyIndex = deviceIndex, KeyScanCode = keyScanCode };
            return true;
        }

        /// <summary>
        /// A mask of several keys: gamepad keys name their gamepad, keyboard and mouse keys the
        /// device that WriteMaskDevices or the peripheral writer made for their keyboard or mouse.
        /// </summary>
        private bool JsonAddComplexMask(ref List<Mask> masks, MaskItemConditionCollection maskConditions, uint counter, byte keyboardDeviceIndexStart, byte mouseDeviceIndexStart)
        {
            if (masks == null || maskConditions == null)
            {
                return false;
            }
            var maskSet = new List<Set>();
            // Only the collection's relevant items go into the mask's Set.
            foreach (MaskItemCondition condition in maskConditions.GetRelevantItemsCollection())
            {
                if (condition.IsGamepadCondition)
                {
                    // Gamepad entries use their family index + 1 with no offset.
                    maskSet.Add(new Set { DeviceId = condition.ControllerFamilyIndex + 1, ButtonId = (long)condition.GamepadButton, Description = XBUtils.GetGamepadButtonDescription(condition.GamepadButton) });
                }
                else
                {
                    bool isMouse = condition.ControllerFamily == ControllerFamily.Mouse;
                    byte deviceIndexStart = isMouse ? mouseDeviceIndexStart : keyboardDeviceIndexStart;
                    // Keyboard and mouse ids add the family's start offset: with
                    // keyboardDeviceIndexStart 2, keyboard index 0 gets DeviceId 3.
                    maskSet.Add(new Set { DeviceId = deviceIndexStart + condition.ControllerFamilyIndex + 1, ButtonId = GetPeripheralButtonId(condition.KeyScanCode, isMouse), Description = condition.KeyScanCode.Description });
                }
            }
            masks.Add(new Mask { MaskMask = new MaskMask { Id = counter, Set = maskSet } });
            // Recording the conditions lets GetComplexMaskCounter hand back this id for the same
            // combination.
            _maskItemConditionCollectionDictionary[counter] = maskConditions;
            return true;
        }

        /// <summary>
        /// Adds the devices of the given family that written complex masks name but that no
        /// collection wrote: device n of the family gets id deviceIndexStart + n + 1 (a keyboard or
        /// mouse also its group, id peripheralIndexStart + n + 1). counter, the family's device count,
        /// grows to cover them.
        /// </summary>
        private bool WriteMaskDevices(ref MainXBBindingCollectionWrapperCollection bindingsCollections, byte peripheralIndexStart, byte deviceIndexStart, ControllerFamily controllerFamily, ref byte counter)
        {
            var json = JsonGet(true);
            var hardwareList = JsonGetDevicesHardwareList(ref json, true);
            var groupList = JsonGetGroupsHardwareList(ref json, true);
            if (hardwareList == null || groupList == null)
            {
                return false;
            }
            // The main layer and the four shift layers are scanned.
            var maskCollections = new[]
            {
                bindingsCollections.MainMaskBindingCollection, bindingsCollections.Shift1MaskBindingCollection, bindingsCollections.Shift2MaskBindingCollection,
                bindingsCollections.Shift3MaskBindingCollection, bindingsCollections.Shift4MaskBindingCollection
            };
            // Collects the distinct family indexes used by valid masks that have something to
            // write (a mapping, a zero rumble or a description), limited to controllerFamily.
            var familyIndexes = maskCollections.SelectMany(x => x)
                .Where(x => x.IsMaskConditionsValid && (IsComplexMaskMappingExist(x.XBBinding) || IsZeroRumbleExist(x.XBBinding) || IsComplexMaskDescriptionExist(x.XBBinding)))
                .SelectMany(x => x.MaskConditions.GetRelevantItemsCollection())
                .Where(x => x.ControllerFamily == controllerFamily)
                .Select(x => x.ControllerFamilyIndex).Distinct().ToList();
            foreach (byte familyIndex in familyIndexes)
            {
                // With deviceIndexStart 1 and family index 0, the device id is 2.
                long deviceId = deviceIndexStart + familyIndex + 1;
                if (controllerFamily == ControllerFamily.Gamepad)
                {
                    // Gamepads are created through GetGamepadHardware with the 0-based index
                    // deviceId - 1 and force true.
                    GetGamepadHardware(ref json, (byte)(deviceId - 1), true);
                }
                else if (!hardwareList.Exists(x => x.Id == deviceId))
                {
                    string name = controllerFamily == ControllerFamily.Mouse ? "mouse" : "keyboard";
                    long groupId = peripheralIndexStart + familyIndex + 1;
                    // A group is added once per id.
                    if (!groupList.Exists(x => x.Id == groupId))
                    {
                        groupList.Add(new HardwareGroup { Id = groupId, Name = name });
                    }
                    hardwareList.Add(new HardwareDevice
                    {
                        Id = deviceId,
                        Name = name,
                        GroupId = groupId,
                        Type = controllerFamily == ControllerFamily.Mouse ? (HardwareDeviceType?)null : HardwareDeviceType.Standard
                    });
                }
                // counter only grows, up to the highest index used + 1: with counter 1 and family
                // index 2 it becomes 3.
                if (familyIndex >= counter)
                {
                    counter = (byte)(familyIndex + 1);
                }
            }
            return true;
        }

        /// <summary>
        /// Writes one keyboard or mouse: its device in its group, its settings, a single-button
        /// mask per bound key of every layer, then each key's mappings and unmaps.
        /// </summary>
        private bool WritePeripheralBindingsToFile(byte peripheralIndex, byte deviceIndex, bool isMouse, ref uint maskCounter, ControllerFamily controllerFamily,
            MainXBBindingCollection bindings, ref ShiftModificatorDictionary shiftModificators)
        {
            if (bindings == null)
            {
                return false;
            }
            var json = JsonGet(true);
            var hardwareList = JsonGetDevicesHardwareList(ref json, true);
            var maskList = JsonGetMaskList(ref json, true);
            var mappingList = JsonGetMappingList(ref json, true);
            if (hardwareList == null || maskList == null || mappingList == null)
            {
                return false;
            }
            // The device id comes from deviceIndex and the group id from peripheralIndex, both
            // 1-based in the file.
            var hardwareDevice = new HardwareDevice
            {
                Id = deviceIndex + 1,
                Name = isMouse ? "mouse" : "keyboard",
                GroupId = peripheralIndex + 1,
                Type = isMouse ? (HardwareDeviceType?)null : HardwareDeviceType.Standard
            };
            // The device is listed before its settings are filled; the writers below fill this
            // same object.
            hardwareList.Add(hardwareDevice);
            // Keyboard settings are written only when the repeat rate is not Native, and mouse
            // settings only when they differ from the defaults. Both checks run whether the device
            // is a keyboard or a mouse.
            if (bindings.VirtualKeyboardRepeatRate != KeyboardRepeatType.Native && !WriteKeyboardSettings(ref hardwareDevice, ref bindings))
            {
                return false;
            }
            if (!IsMouseSettingsDefaults(ref bindings) && !WriteMouseSettings(ref hardwareDevice, ref bindings))
            {
                return false;
            }
            if (!WriteStickDeflections(bindings, ref hardwareDevice))
            {
                return false;
            }

            // The main layer comes first, then the shift layers in their list order.
            var layers = new List<BaseXBBindingCollection> { bindings };
            layers.AddRange(bindings.ShiftXBBindingCollections);
            // First pass: masks are made before any mapping so that the mapping writers in the
            // second pass find their ids.
            foreach (BaseXBBindingCollection layer in layers)
            {
                foreach (ControllerBinding binding in layer.ControllerBindings.Where(x => x.XBBinding != null))
                {
                    // Keys with no mapping, zero rumble or activator description get no mask.
                    if (!IsPeripheralMappingExist(binding) && !IsZeroRumbleExist(binding.XBBinding) && !binding.XBBinding.IsAnyActivatorDescriptionPresent)
                    {
                        continue;
                    }
                    // A key already bound in an earlier layer reuses that layer's mask.
                    if (GetSingleButtonMaskCounter(deviceIndex, binding.XBBinding.KeyScanCode) != 0)
                    {
                        continue;
                    }
                    if (!JsonAddPeripheralSingleButtonMask(controllerFamily, deviceIndex, ref maskList, maskCounter, binding.XBBinding.KeyScanCode))
                    {
                        return false;
                    }
                    // counter is advanced only when a mask was added. Being ref, it keeps mask ids
                    // unique across devices.
                    maskCounter++;
                }
            }
            foreach (BaseXBBindingCollection layer in layers)
            {
                bool isShift = layer.IsShiftCollection;
                // For the main layer, isShift is false and shiftNum falls back to Shift1.
                ShiftModificatorNum shiftNum = (layer as ShiftXBBindingCollection)?.ShiftModificatorNum ?? ShiftModificatorNum.Shift1;
                // The loop runs over a copy of the list.
                foreach (ControllerBinding binding in layer.ControllerBindings.Where(x => x.XBBinding != null).ToList())
                {
                    WritePeripheralMappedButton(controllerFamily, deviceIndex, binding, isShift, shiftNum);
                    WritePeripheralMappedButtonActivators(controllerFamily, deviceIndex, binding, isShift, shiftNum);
                    // For keyboard and mouse keys, only an unmap is written as a hardware mapping,
                    // which is the only kind the peripheral reader takes back.
                    if (IsPeripheralHWMappingExist(binding))
                    {
                        var mapping = new Mapping
                        {
                            Condition = new Condition { Hardware = new Set { DeviceId = deviceIndex + 1, ButtonId = GetPeripheralButtonId(binding.XBBinding.KeyScanCode, isMouse) } },
                            Hardware = new MappingHardware { Unmap = true }
                        };
                        if (isShift)
                        {
                            // The shift id is the layer's ShiftModificatorNum value plus one.
                            mapping.Condition.ShiftId = (long)shiftNum + 1;
                        }
                        mappingList.Add(mapping);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the mappings of one layer of a gamepad. In a shift layer, the stick clicks, stick
        /// zones and stick directions whose activators equal the main layer's (the flags) are left
        /// to the main layer, which the shift inherits.
        /// </summary>
        private bool WriteBaseGamepadBindingCollection(byte deviceIndex, BaseXBBindingCollection bindings, ref ShiftModificatorDictionary shiftModificators,
            bool isActivatorChangesForAllValues, bool isActivatorChangesForAnySticks, bool isActivatorChangesForLeftStick,
            bool isActivatorChangesForButtonHomeValue, bool isActivatorChangesForAnySticks2, bool isActivatorChangesForRightStick)
        {
            if (bindings == null)
            {
                return false;
            }
            // The inherited buttons matter only for shift layers; see the check in the loop.
            var inherited = new List<GamepadButton>();
            if (isActivatorChangesForAllValues)
            {
                inherited.Add(GamepadButton.BUTTON_9);
            }
            if (isActivatorChangesForButtonHomeValue)
            {
                inherited.Add(GamepadButton.BUTTON_10);
            }
            if (isActivatorChangesForAnySticks)
            {
                inherited.AddRange(new[] { GamepadButton.BTN_LEFT_THUMBSTICK_LOW, GamepadButton.BTN_LEFT_THUMBSTICK_MED, GamepadButton.BTN_LEFT_THUMBSTICK_HIGH });
            }
            if (isActivatorChangesForAnySticks2)
            {
                inherited.AddRange(new[] { GamepadButton.BTN_RIGHT_THUMBSTICK_LOW, GamepadButton.BTN_RIGHT_THUMBSTICK_MED, GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH });
            }
            if (isActivatorChangesForLeftStick)
            {
                // The four directions come from this layer's own directional group.
                var group = bindings.LeftStickDirectionalGroup;
                inherited.AddRange(new[] { group.UpButton, group.DownButton, group.LeftButton, group.RightButton });
            }
            if (isActivatorChangesForRightStick)
            {
                var group = bindings.RightStickDirectionalGroup;
                inherited.AddRange(new[] { group.UpButton, group.DownButton, group.LeftButton, group.RightButton });
            }

            bool isShift = bindings.IsShiftCollection;
            ShiftModificatorNum shiftNum = (bindings as ShiftXBBindingCollection)?.ShiftModificatorNum ?? ShiftModificatorNum.Shift1;
            foreach (KeyValuePair<GamepadButton, XBBinding> binding in bindings.ToList())
            {
                // Undefined buttons are never written. In a shift layer, inherited buttons are
                // left to the main layer.
                if (binding.Value.GamepadButton == GamepadButton.UNDEFINED || (isShift && inherited.Contains(binding.Key)))
                {
                    continue;
                }
                // Buttons with no mapping, zero rumble or activator description are skipped.
                if (!IsMappingExist(binding, false) && !IsZeroRumbleExist(binding) && !binding.Value.IsAnyActivatorDescriptionPresent)
                {
                    continue;
                }
                // The mapped button is written before its activators.
                WriteGamepadMappedButton(deviceIndex, binding.Value, isShift, shiftNum);
                WriteGamepadMappedButtonActivators(deviceIndex, binding, isShift, shiftNum);
            }
            return true;
        }

        /// <summary>
        /// Writes a mapping per gamepad button of the layer that is remapped to another button or
        /// unmapped.
        /// </summary>
        private bool WriteHardware(byte deviceIndex, BaseXBBindingCollection bindings)
        {
            var json = JsonGet(true);
            var mappingList = JsonGetMappingList(ref json, true);
            if (bindings == null || mappingList == null)
            {
                return false;
            }
            foreach (KeyValuePair<GamepadButton, XBBinding> binding in bindings.ToList())
            {
                // Only defined buttons with a hardware mapping get an entry.
                if (binding.Value.GamepadButton == GamepadButton.UNDEFINED || !IsHWMappingExist(binding))
                {
                    continue;
                }
                var mapping = new Mapping
                {
                    Condition = new Condition
                    {
                        Hardware = new Set { DeviceId = deviceIndex + 1, ButtonId = (long)binding.Value.GamepadButton, Description = XBUtils.GetGamepadButtonDescription(binding.Value.GamepadButton) }
                    },
                    Hardware = Equals(binding.Value.RemapedTo, GamepadButtonDescription.Unmapped)
                        ? new MappingHardware { Unmap = true }
                        : new MappingHardware { ButtonId = (long)binding.Value.RemapedTo.Button }
                };
                // Shift layers tag the condition with their ShiftModificatorNum value plus one.
                if (bindings is ShiftXBBindingCollection shiftBindings)
                {
                    mapping.Condition.ShiftId = (long)shiftBindings.ShiftModificatorNum + 1;
                }
                mappingList.Add(mapping);
            }
            return true;
        }

        /// <summary>
        /// The config's virtual gamepad type and the emulated sticks of its main and shift layers.
        /// </summary>
        private bool WriteVirtualDeviceSettings(ref MainXBBindingCollectionWrapperCollection bindingsCollections)
        {
            var json = JsonGet(true);
            var config = JsonGetConfig(ref json, true);
            if (config == null)
            {
                return false;
            }
            // Any type other than DualShock 4 is written as The360, which the reader turns back
            // into Xbox360.
            config.VirtualGamepad = bindingsCollections.VirtualGamepadType == VirtualGamepadType.SonyDualshock4 ? GamepadType.Ds4 : GamepadType.The360;
            var virtualSticks = new List<VirtualStick>();
            AddVirtualSticks(virtualSticks, bindingsCollections.MainVirtualSticks, null);
            AddVirtualSticks(virtualSticks, bindingsCollections.Shift1VirtualSticks, 1);
            AddVirtualSticks(virtualSticks, bindingsCollections.Shift2VirtualSticks, 2);
            AddVirtualSticks(virtualSticks, bindingsCollections.Shift3VirtualSticks, 3);
            AddVirtualSticks(virtualSticks, bindingsCollections.Shift4VirtualSticks, 4);
            // With no non-default stick, the list is set to null rather than to an empty list.
            config.VirtualSticks = virtualSticks.Count > 0 ? virtualSticks : null;
            return true;
        }

        /// <summary>
        /// The emulated sticks of a device's collection that differ from the defaults.
        /// </summary>
        private bool WriteStickDeflections(MainXBBindingCollection bindings, ref HardwareDevice hardwareDevice)
        {
            if (bindings == null || hardwareDevice == null)
            {
                return false;
            }
            var virtualSticks = new List<VirtualStick>();
            AddVirtualSticks(virtualSticks, bindings.VirtualSticks, null);
            // Same rule as the config's sticks: no non-default stick gives null.
            hardwareDevice.VirtualSticks = virtualSticks.Count > 0 ? virtualSticks : null;
            return true;
        }

        private void AddVirtualSticks(List<VirtualStick> virtualSticks, KeyBindings.VirtualSticks settings, long? shiftId)
        {
            // Only sticks whose settings differ from the defaults are written; the entry's name
            // comes from the stick itself.
            foreach (var stick in new[] { settings.VirtualLeftStick, settings.VirtualRightStick })
            {
                if (!stick.IsVirtualStickSettingsNonDefault())
                {
                    continue;
                }
                virtualSticks.Add(new VirtualStick
                {
                    ShiftId = shiftId,
                    Name = stick.Stick == Stick.Left ? StickEnum.Left : StickEnum.Right,
                    Radial = stick.IsRadial,
                    InitialDeflection = stick.InitialDeflection,
                    InitialDeflectionY = stick.InitialDeflectionY,
                    MaxDeflection = stick.MaxDeflection,
                    MaxDeflectionY = stick.MaxDeflectionY,
                    InitialSpeed = stick.InitialSpeed,
                    InitialSpeedY = stick.InitialSpeedY,
                    Acceleration = stick.Acceleration,
                    AccelerationY = stick.AccelerationY,
                    MultiplierX = stick.MultiplierX,
                    MultiplierY = stick.MultiplierY
                });
            }
        }

        private bool WriteKeyboardSettings(ref HardwareDevice hardwareDevice, ref MainXBBindingCollection bindings)
        {
            if (hardwareDevice == null)
            {
                return false;
            }
            // Both the rate and the value are written; the reader treats a missing value as 0.
            hardwareDevice.Keyboard = new HardwareDeviceKeyboard { RepeatRate = bindings.VirtualKeyboardRepeatRate, RepeatValue = bindings.VirtualKeyboardRepeatValue };
            return true;
        }

        /// <summary>
        /// The defaults are those of a new collection.
        /// </summary>
        private bool IsMouseSettingsDefaults(ref MainXBBindingCollection bindings)
        {
            // Any difference from these values, zone changes included, makes
            // WritePeripheralBindingsToFile call WriteMouseSettings.
            return bindings.MouseSensitivity == 4 && bindings.MouseDeflection == 0 && bindings.MouseAcceleration == 0 && bindings.WheelDeflection == 13 &&
                   !bindings.MouseDirectionalGroup.IsZoneChangesPresent();
        }

        private bool WriteMouseSettings(ref HardwareDevice hardwareDevice, ref MainXBBindingCollection bindings)
        {
            if (hardwareDevice == null)
            {
                return false;
            }
            hardwareDevice.Mouse = new HardwareDeviceMouse
            {
                Sensitivity = bindings.MouseSensitivity,
                Deflection = bindings.MouseDeflection,
                Acceleration = bindings.MouseAcceleration,
                WheelDeflection = bindings.WheelDeflection
            };
            // The stick and its three zones are written only when the mouse group has zone
            // changes.
            if (bindings.MouseDirectionalGroup.IsZoneChangesPresent())
            {
                hardwareDevice.Mouse.Stick = new StickClass { Zones = new List<ZoneElement>() };
                var group = bindings.MouseDirectionalGroup;
                FillZone(GetStickZone(hardwareDevice.Mouse.Stick, ZoneName.Low), group.XLow, group.YLow, group.IsEllipticZoning);
                FillZone(GetStickZone(hardwareDevice.Mouse.Stick, ZoneName.Med), group.XMed, group.YMed, group.IsEllipticZoning);
                FillZone(GetStickZone(hardwareDevice.Mouse.Stick, ZoneName.High), group.XHigh, group.YHigh, group.IsEllipticZoning);
            }
            return true;
        }

        private bool IsStickSettingsDefault(ref MainXBBindingCollection bindings)
        {
            // True only when neither stick has an inverted axis or a swap.
            return !bindings.IsLeftStickXInverted && !bindings.IsLeftStickYInverted && !bindings.IsLeftStickSwapped &&
                   !bindings.IsRightStickXInverted && !bindings.IsRightStickYInverted && !bindings.IsRightStickSwapped;
        }

        /// <summary>
        /// The inverted axes and the swap of each stick that has any.
        /// </summary>
        private bool WriteStickSettings(byte deviceIndex, ref MainXBBindingCollection bindings)
        {
            var json = JsonGet(true);
            var sticks = new[]
            {
                new { Name = StickEnum.Left, X = bindings.IsLeftStickXInverted, Y = bindings.IsLeftStickYInverted, Swap = bindings.IsLeftStickSwapped },
                new { Name = StickEnum.Right, X = bindings.IsRightStickXInverted, Y = bindings.IsRightStickYInverted, Swap = bindings.IsRightStickSwapped }
            };
            // Sticks with no inversion and no swap are not touched, so their hardware element is
            // never forced into being.
            foreach (var stick in sticks.Where(x => x.X || x.Y || x.Swap))
            {
                var stickElement = GetStickHardware(deviceIndex, ref json, stick.Name, true, ShiftModificatorNum.Shift1);
                if (stickElement == null)
                {
                    return false;
                }
                // A new Invert list replaces any existing one, listing only the inverted axes.
                stickElement.Invert = new List<Axis>();
                if (stick.X)
                {
                    stickElement.Invert.Add(Axis.X);
                }
                if (stick.Y)
                {
                    stickElement.Invert.Add(Axis.Y);
                }
                // A false swap is written as null; the reader compares with true, so null reads
                // back as not swapped.
                stickElement.Swap = stick.Swap ? true : (bool?)null;
            }
            return true;
        }

        /// <summary>
        /// Y is written only for elliptic zones; round zones take Y from X when read.
        /// </summary>
        private void FillZone(ZoneElement zone, ushort x, ushort y, bool isElliptic)
        {
            zone.X = x;
            // With isElliptic false, x 30 and y 40, the zone gets X 30 and no Y.
            zone.Y = isElliptic ? y : (long?)null;
        }

        private bool FillAnalogGroupZones(byte deviceIndex, StickEnum stickType, BaseDirectionalAnalogGroup analogGroup)
        {
            var json = JsonGet(true);
            // The element is fetched with force true and Shift1, the same arguments ReadSettings
            // reads with, apart from the force flag.
            var stick = GetStickHardware(deviceIndex, ref json, stickType, true, ShiftModificatorNum.Shift1);
            if (stick == null)
            {
                return false;
            }
            FillZone(GetStickZone(stick, ZoneName.Low), analogGroup.XLow, analogGroup.YLow, analogGroup.IsEllipticZoning);
            FillZone(GetStickZone(stick, ZoneName.Med), analogGroup.XMed, analogGroup.YMed, analogGroup.IsEllipticZoning);
            FillZone(GetStickZone(stick, ZoneName.High), analogGroup.XHigh, analogGroup.YHigh, analogGroup.IsEllipticZoning);
            return true;
        }

        /// <summary>
        /// The trigger's low zone, the one GetTriggerZones reads back.
        /// </summary>
        private bool FillLeftTriggerZones(byte deviceIndex, ref MainXBBindingCollection bindings)
        {
            var json = JsonGet(true);
            var trigger = GetTriggerHardware(deviceIndex, ref json, LeftRightEnum.Left, true, ShiftModificatorNum.Shift1);
            if (trigger == null)
            {
                return false;
            }
            // Only the X of the low zone is written.
            GetTriggerZone(trigger, ZoneName.Low).X = bindings.LeftTriggerLow;
            return true;
        }

        private bool FillRightTriggerZones(byte deviceIndex, ref MainXBBindingCollection bindings)
        {
            var json = JsonGet(true);
            var trigger = GetTriggerHardware(deviceIndex, ref json, LeftRightEnum.Right, true, ShiftModificatorNum.Shift1);
            if (trigger == null)
            {
                return false;
            }
            // Same as the left trigger: only the low zone's X.
            GetTriggerZone(trigger, ZoneName.Low).X = bindings.RightTriggerLow;
            return true;
        }

        /// <summary>
        /// A user command is stored by its command id in the file's list of user commands; 0 when
        /// there is no list to add it to.
        /// </summary>
        private long GetUserCommandId(ref RewasdJson json, BaseRewasdUserCommand command, bool force)
        {
            var userCommands = JsonGetUserCommandsList(ref json, force);
            // A missing list, a null command or an id of 0 or less gives 0.
            if (userCommands == null || command == null || command.CommandId <= 0)
            {
                return 0;
            }
            // Each id is added once, however many mappings use the command.
            if (!userCommands.Exists(x => x.Id == command.CommandId))
            {
                userCommands.Add(new UserCommand { Id = command.CommandId });
            }
            return command.CommandId;
        }
    }
}
