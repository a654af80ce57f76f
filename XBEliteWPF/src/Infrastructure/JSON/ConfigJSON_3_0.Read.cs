/*
 * Turns the parsed JSON config into the in-memory binding collections: the virtual gamepad and
 * emulated sticks, each device's settings and zones, and the mappings of gamepad, keyboard and
 * mouse devices. Device mappings are found through masks. GetDeviceSingleButtonMasks picks the
 * masks of exactly one button on the device, and each reader then makes three passes over the
 * file: mask mappings grouped by shift and mask, hardware mappings for remaps or unmaps, and each
 * shift's unheritable masks. Activator content goes through ReadOtherActivators, which builds a
 * macro sequence and fills it through ReadSingleActivatorContent. Time values in the file are
 * multiplied by 10 when read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindings.ControllerBindings;
using XBEliteWPF.Infrastructure.KeyBindings.MacroBinding;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using XBEliteWPF.Utils.Extensions;
using reWASDConfigJSON_3_0;
using ActivatorType = XBEliteWPF.Enums.ActivatorType;
using Axis = reWASDConfigJSON_3_0.Axis;

namespace XBEliteWPF.Infrastructure.JSON
{
    /// <summary>
    /// The readers ReadBindingsFromFile calls: settings, then the mappings of each device's
    /// single-button masks, hardware remaps and the masks a shift does not inherit.
    /// </summary>
    public partial class ConfigJSON_3_0
    {
        private void ReadVirtualDeviceSettings(ref RewasdJson rewasdJson, ref MainXBBindingCollectionWrapperCollection bindingsCollections)
        {
            // The config may be null, so every later use of it is null-conditional; a missing
            // config leaves the gamepad type and all sticks unchanged.
            var config = JsonGetConfig(ref rewasdJson, false);
            if (config?.VirtualGamepad != null)
            {
                // Any value other than Ds4 becomes Xbox360; when VirtualGamepad is absent, the
                // current type is kept.
                bindingsCollections.VirtualGamepadType = config.VirtualGamepad == GamepadType.Ds4 ? VirtualGamepadType.SonyDualshock4 : VirtualGamepadType.Xbox360;
            }
            // Main-layer stick entries carry no ShiftId, so null selects them; shifts 1 to 4 match
            // their own ShiftId. ReadVirtualSticks returns at once on a null list.
            ReadVirtualSticks(config?.VirtualSticks, null, bindingsCollections.MainVirtualSticks);
            ReadVirtualSticks(config?.VirtualSticks, 1, bindingsCollections.Shift1VirtualSticks);
            ReadVirtualSticks(config?.VirtualSticks, 2, bindingsCollections.Shift2VirtualSticks);
            ReadVirtualSticks(config?.VirtualSticks, 3, bindingsCollections.Shift3VirtualSticks);
            ReadVirtualSticks(config?.VirtualSticks, 4, bindingsCollections.Shift4VirtualSticks);
            var hardwareList = JsonGetDevicesHardwareList(ref rewasdJson, false);
            // This only ever sets the flag to true; a file without a converting gamepad leaves the
            // previous value as it was.
            if (hardwareList != null && hardwareList.Exists(x => x.Name == "gamepad" && x.ConvertToVirtual == true))
            {
                bindingsCollections.IsBoundToGamepad = true;
            }
        }

        /// <summary>
        /// Copies each entry whose ShiftId equals shiftId into settings; a null shiftId matches
        /// only entries with no shift. Any name other than Left goes to the right stick, and a
        /// later entry for the same stick overwrites an earlier one. The uint casts keep the low 32
        /// bits of each long value.
        /// </summary>
        private void ReadVirtualSticks(List<VirtualStick> virtualSticks, long? shiftId, KeyBindings.VirtualSticks settings)
        {
            if (virtualSticks == null)
            {
                return;
            }
            foreach (var virtualStick in virtualSticks.Where(x => x.ShiftId == shiftId))
            {
                var stick = virtualStick.Name == StickEnum.Left ? settings.VirtualLeftStick : settings.VirtualRightStick;
                stick.IsRadial = virtualStick.Radial;
                stick.InitialDeflection = (uint)virtualStick.InitialDeflection;
                stick.InitialDeflectionY = (uint)virtualStick.InitialDeflectionY;
                stick.MaxDeflection = (uint)virtualStick.MaxDeflection;
                stick.MaxDeflectionY = (uint)virtualStick.MaxDeflectionY;
                stick.InitialSpeed = (uint)virtualStick.InitialSpeed;
                stick.InitialSpeedY = (uint)virtualStick.InitialSpeedY;
                stick.Acceleration = (uint)virtualStick.Acceleration;
                stick.AccelerationY = (uint)virtualStick.AccelerationY;
                stick.MultiplierX = (uint)virtualStick.MultiplierX;
                stick.MultiplierY = (uint)virtualStick.MultiplierY;
            }
        }

        private void ReadConfigSettings(ref RewasdJson rewasdJson, ref MainXBBindingCollection bindings)
        {
            // Without a config, the name, comment, author and process list keep their current
            // values.
            var config = JsonGetConfig(ref rewasdJson, false);
            if (config == null)
            {
                return;
            }
            bindings.AppName = config.AppName;
            bindings.Comment = config.Comment;
            bindings.Author = config.Author;
            // The names are copied into a new list, so the bindings never share the file's list; a
            // null list becomes an empty one.
            bindings.ProcessNames = config.ProcessNames != null ? new List<string>(config.ProcessNames) : new List<string>();
        }

        /// <summary>
        /// The config's own settings, then those of the device: virtual keyboard and mouse,
        /// emulated sticks and, for a gamepad, its sticks' and triggers' zones and flags.
        /// </summary>
        private void ReadSettings(byte deviceIndex, ref RewasdJson rewasdJson, ref MainXBBindingCollection bindings)
        {
            ReadConfigSettings(ref rewasdJson, ref bindings);
            var hardwareList = JsonGetDevicesHardwareList(ref rewasdJson, false);
            // The device is looked up by its index in the hardware list. Without it, only the
            // config settings above have been read.
            var hardwareDevice = JsonGetDeviceHardware(deviceIndex, ref hardwareList);
            if (hardwareDevice == null)
            {
                return;
            }
            if (hardwareDevice.Keyboard != null)
            {
                bindings.VirtualKeyboardRepeatRate = hardwareDevice.Keyboard.RepeatRate;
                // A missing RepeatValue is read as 0.
                bindings.VirtualKeyboardRepeatValue = (ushort)(hardwareDevice.Keyboard.RepeatValue ?? 0);
            }
            if (hardwareDevice.Mouse != null)
            {
                bindings.MouseSensitivity = (ushort)hardwareDevice.Mouse.Sensitivity;
                bindings.MouseDeflection = (ushort)hardwareDevice.Mouse.Deflection;
                bindings.MouseAcceleration = (ushort)hardwareDevice.Mouse.Acceleration;
                bindings.WheelDeflection = (ushort)hardwareDevice.Mouse.WheelDeflection;
                var mouseStick = hardwareDevice.Mouse.Stick;
                // The mouse's stick zones go into MouseDirectionalGroup; the stick is held in a
                // local because the helper takes it by ref.
                GetStickClassZones(bindings.MouseDirectionalGroup, ref mouseStick);
            }
            ReadVirtualSticks(hardwareDevice.VirtualSticks, null, bindings.VirtualSticks);
            // Only a device named "gamepad" goes on to have its stick and trigger zones,
            // inversions, swaps and trigger dead zones read.
            if (hardwareDevice.Name != "gamepad")
            {
                return;
            }

            GetAnalogGroupZones(deviceIndex, ref rewasdJson, StickEnum.Left, bindings.LeftStickDirectionalGroup);
            GetAnalogGroupZones(deviceIndex, ref rewasdJson, StickEnum.Right, bindings.RightStickDirectionalGroup);
            GetAnalogGroupZones(deviceIndex, ref rewasdJson, StickEnum.Gyro, bindings.GyroTiltDirectionalGroup);
            GetTriggerZones(deviceIndex, ref rewasdJson, ref bindings);

            // Reads with Shift1 and false, the same Shift1 that WriteStickSettings writes with, so
            // the element read is the one the writer fills.
            var leftStick = GetStickHardware(deviceIndex, ref rewasdJson, StickEnum.Left, false, ShiftModificatorNum.Shift1);
            // Comparing with true turns every null into false: a missing stick, Invert list or
            // axis all mean not inverted.
            bindings.IsLeftStickXInverted = leftStick?.Invert?.Contains(Axis.X) == true;
            bindings.IsLeftStickYInverted = leftStick?.Invert?.Contains(Axis.Y) == true;
            bindings.IsLeftStickSwapped = leftStick?.Swap == true;
            var rightStick = GetStickHardware(deviceIndex, ref rewasdJson, StickEnum.Right, false, ShiftModificatorNum.Shift1);
            bindings.IsRightStickXInverted = rightStick?.Invert?.Contains(Axis.X) == true;
            bindings.IsRightStickYInverted = rightStick?.Invert?.Contains(Axis.Y) == true;
            bindings.IsRightStickSwapped = rightStick?.Swap == true;

            var leftTrigger = GetTriggerHardware(deviceIndex, ref rewasdJson, LeftRightEnum.Left, false, ShiftModificatorNum.Shift1);
            // A missing trigger or a null AffectHardware both give false.
            bindings.IsHardwareDeadzoneLeftTrigger = leftTrigger?.AffectHardware == true;
            // HighZoneMax overwrites the dead zone only when present; otherwise the collection
            // keeps its value.
            if (leftTrigger?.HighZoneMax != null)
            {
                bindings.LeftTriggerRightDeadZone = (ushort)leftTrigger.HighZoneMax;
            }
            var rightTrigger = GetTriggerHardware(deviceIndex, ref rewasdJson, LeftRightEnum.Right, false, ShiftModificatorNum.Shift1);
            bindings.IsHardwareDeadzoneRightTrigger = rightTrigger?.AffectHardware == true;
            if (rightTrigger?.HighZoneMax != null)
            {
                bindings.RightTriggerRightDeadZone = (ushort)rightTrigger.HighZoneMax;
            }
        }

        /// <summary>
        /// The layer a mapping belongs to: the main one, or shift 1 to 4; null for any other id.
        /// </summary>
        private BaseXBBindingCollection GetLayer(MainXBBindingCollection bindings, long? shiftId)
        {
            if (shiftId == null)
            {
                // A mapping without a shift id belongs to the main layer.
                return bindings;
            }
            // Shift ids 1 to the number of shift collections map to index id - 1, e.g. shift id 3
            // gives ShiftXBBindingCollections[2]. Zero, negative or larger ids give null, and
            // every caller skips such mappings.
            return shiftId >= 1 && shiftId <= bindings.ShiftXBBindingCollections.Count ? bindings.ShiftXBBindingCollections[(int)shiftId - 1] : null;
        }

        /// <summary>
        /// The buttons of this device's single-button masks, by mask id.
        /// </summary>
        private Dictionary<long, long> GetDeviceSingleButtonMasks(ref RewasdJson rewasdJson, byte deviceIndex)
        {
            var masks = new Dictionary<long, long>();
            var maskList = JsonGetMaskList(ref rewasdJson, false);
            if (maskList != null)
            {
                // A mask qualifies only if its Set holds exactly one entry and that entry's
                // DeviceId is deviceIndex + 1; e.g. device index 0 matches DeviceId 1. Masks of
                // several buttons are left out.
                foreach (var mask in maskList.Where(x => x.MaskMask?.Set?.Count == 1 && x.MaskMask.Set[0].DeviceId == deviceIndex + 1))
                {
                    // When two masks share an id, the later one wins.
                    masks[mask.MaskMask.Id] = mask.MaskMask.Set[0].ButtonId;
                }
            }
            return masks;
        }

        /// <summary>
        /// Reads one gamepad's mappings into its layers. Returns true once the device is read.
        /// </summary>
        private bool ReadGamepadBindingsFromFile(ref RewasdJson rewasdJson, byte deviceIndex, ref MainXBBindingCollection bindings, ref ShiftModificatorDictionary shiftModificators)
        {
            // A null mapping list is treated as empty, so the three passes below still run and the
            // method still returns true.
            var mappingList = JsonGetMappingList(ref rewasdJson) ?? new List<Mapping>();
            var buttonMasks = GetDeviceSingleButtonMasks(ref rewasdJson, deviceIndex);

            // Grouping by shift and mask handles each button of each layer once, with all its
            // activators together.
            foreach (var buttonMappings in mappingList.Where(x => x.Condition?.Mask != null && buttonMasks.ContainsKey(x.Condition.Mask.Id))
                         .GroupBy(x => new { x.Condition.ShiftId, x.Condition.Mask.Id }))
            {
                // The mask's stored button id is cast straight to GamepadButton.
                var button = (GamepadButton)buttonMasks[buttonMappings.Key.Id];
                var buttonDescription = GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(button);
                var layer = GetLayer(bindings, buttonMappings.Key.ShiftId);
                // Buttons without a description, and mappings whose shift id has no layer, are
                // skipped.
                if (buttonDescription == null || layer == null)
                {
                    continue;
                }
                // The single activator is the first mapping with no activator or with a Single
                // one; later such mappings in the group are not read here.
                var singleMapping = buttonMappings.FirstOrDefault(x => x.Condition.Mask.Activator == null || x.Condition.Mask.Activator.Type == reWASDConfigJSON_3_0.ActivatorType.Single);
                if (singleMapping != null)
                {
                    ReadGemapadButtonSingleActivator(ref rewasdJson, ref layer, singleMapping, button, buttonDescription, singleMapping.Description);
                    // The rumble is read after the single activator has been filled, through the
                    // layer's binding for the button.
                    ReadActivatorRumble(layer[button].SingleActivator, singleMapping);
                }
                // The whole group is passed, the single mapping included.
                ReadGamepadButtonOtherActivators(ref rewasdJson, ref layer, buttonMappings.ToList(), button, buttonDescription);
            }

            // Second pass: mappings whose hardware condition names this device and that carry a
            // Hardware part.
            foreach (var hardwareMapping in mappingList.Where(x => x.Condition?.Hardware?.DeviceId == deviceIndex + 1 && x.Hardware != null))
            {
                var layer = GetLayer(bindings, hardwareMapping.Condition.ShiftId);
                var button = (GamepadButton)hardwareMapping.Condition.Hardware.ButtonId;
                var buttonDescription = GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(button);
                if (layer == null || buttonDescription == null)
                {
                    continue;
                }
                var remappedTo = ReadButtonHardwareRemap(buttonDescription, hardwareMapping);
                // The remap is stored only when it was read and IsHardwareRemap accepts it for
                // this button.
                if (remappedTo != null && IsHardwareRemap(buttonDescription, remappedTo))
                {
                    layer[button].RemapedTo = remappedTo;
                }
            }

            // Third pass: a null shift list is treated as empty.
            foreach (var shift in JsonGetShiftList(ref rewasdJson, false) ?? new List<Shift>())
            {
                var layer = GetLayer(bindings, shift.ShiftShift?.Id);
                if (layer == null || shift.ShiftShift.UnheritableMasks == null)
                {
                    continue;
                }
                // Only masks that are this device's single-button masks are applied; other ids
                // belong to other devices or to masks of several buttons.
                foreach (var maskId in shift.ShiftShift.UnheritableMasks.Where(buttonMasks.ContainsKey))
                {
                    // The button in that shift layer gets NoInheritance as its mapped key.
                    layer[(GamepadButton)buttonMasks[maskId]].SingleActivator.MappedKey = KeyScanCodeV2.NoInheritance;
                }
            }
            return true;
        }

        /// <summary>
        /// The key a keyboard or mouse device's button id stands for, null if none.
        /// </summary>
        private KeyScanCodeV2 GetPeripheralKeyScanCode(long buttonId, bool isMouse)
        {
            // A mouse button id is moved past KEYBOARD_MOUSE_SEPARATOR; if S is the separator,
            // button 1 gives index S and button 2 gives S + 1. Keyboard ids are used as they are.
            // GetPeripheralButtonId does the reverse.
            long index = isMouse ? buttonId + (long)KeyboardGamepadSeparators.KEYBOARD_MOUSE_SEPARATOR - 1 : buttonId;
            // Indexes beyond the int range give null instead of going through the int cast.
            return index > int.MaxValue ? null : KeyScanCodeV2.GetKeyScanCodeByIndex((int)index);
        }

        /// <summary>
        /// The layer's binding of a keyboard or mouse key, added when it has none.
        /// </summary>
        private XBBinding GetPeripheralBinding(BaseXBBindingCollection layer, KeyScanCodeV2 keyScanCode)
        {
            // Bindings are matched by reference identity of the scan code object, as returned by
            // the KeyScanCodeV2 lookups.
            var controllerBinding = layer.ControllerBindings.FirstOrDefault(x => ReferenceEquals(x.XBBinding?.KeyScanCode, keyScanCode));
            if (controllerBinding == null)
            {
                // A new binding is owned by the layer and added to its ControllerBindings, so
                // later calls for the same key return this same XBBinding.
                controllerBinding = new ControllerBinding(new XBBinding(layer) { KeyScanCode = keyScanCode }, layer.ControllerBindings);
                layer.ControllerBindings.Add(controllerBinding);
            }
            return controllerBinding.XBBinding;
        }

        /// <summary>
        /// Reads one keyboard or mouse device's mappings, unmaps and uninherited keys into the
        /// bindings of its layers. Returns true once the device is read.
        /// </summary>
        private bool ReadPeripheralBindingsFromFile(ref RewasdJson rewasdJson, byte groupId, byte deviceIndex, bool isMouse, ref MainXBBindingCollection bindings, ref ShiftModificatorDictionary shiftModificators)
        {
            // Follows the gamepad reader's three passes, but with keys in place of gamepad
            // buttons.
            var mappingList = JsonGetMappingList(ref rewasdJson) ?? new List<Mapping>();
            var buttonMasks = GetDeviceSingleButtonMasks(ref rewasdJson, deviceIndex);

            foreach (var keyMappings in mappingList.Where(x => x.Condition?.Mask != null && buttonMasks.ContainsKey(x.Condition.Mask.Id))
                         .GroupBy(x => new { x.Condition.ShiftId, x.Condition.Mask.Id }))
            {
                // The mask's button id goes through the keyboard or mouse numbering chosen by
                // isMouse.
                var keyScanCode = GetPeripheralKeyScanCode(buttonMasks[keyMappings.Key.Id], isMouse);
                var layer = GetLayer(bindings, keyMappings.Key.ShiftId);
                // Keys with no valid scan code, and mappings whose shift id has no layer, are
                // skipped.
                if (!KeyScanCodeV2.IsValid(keyScanCode) || layer == null)
                {
                    continue;
                }
                // One binding per key and layer, shared by all activators in the group.
                var xbBinding = GetPeripheralBinding(layer, keyScanCode);
                foreach (var mapping in keyMappings)
                {
                    var activatorType = ActivatorType.Single;
                    // A missing or Single activator means Single. Other types are parsed by their
                    // name, so the file's enum and ActivatorType must share member names;
                    // Enum.Parse throws ArgumentException on a name it does not know.
                    if (mapping.Condition.Mask.Activator != null && mapping.Condition.Mask.Activator.Type != reWASDConfigJSON_3_0.ActivatorType.Single)
                    {
                        activatorType = (ActivatorType)Enum.Parse(typeof(ActivatorType), mapping.Condition.Mask.Activator.Type.ToString());
                    }
                    BaseRewasdMapping rewasdMapping = null;
                    MacroSequence macroSequence = null;
                    bool turboFlag = false, toggleFlag = false;
                    string description = "";
                    // ReadOtherActivators always assigns macroSequence, so the calls on it below
                    // have an object to work on.
                    ReadOtherActivators(ref rewasdJson, activatorType, mapping, xbBinding.GamepadButton, ref macroSequence, ref rewasdMapping, ref turboFlag, ref toggleFlag, ref description);
                    macroSequence.FixMacroSequenceKeys();
                    // A mapping that yields no mapped key, no valid macro and no description is
                    // dropped.
                    if (rewasdMapping == null && !macroSequence.IsMacroSequenceValid(false) && string.IsNullOrEmpty(description))
                    {
                        continue;
                    }
                    var activator = new ActivatorXBBinding(xbBinding.GamepadButton, activatorType, macroSequence, rewasdMapping, description);
                    // A lone mapped key with an empty macro is set to HoldUntilRelease.
                    if (rewasdMapping != null && macroSequence.Count == 0)
                    {
                        activator.MacroSequence.MacroSequenceType = MacroSequenceType.HoldUntilRelease;
                    }
                    activator.SetIsTurboLocal(turboFlag);
                    activator.SetIsToggleLocal(toggleFlag);
                    activator.turboFlagForCompiler = turboFlag;
                    activator.toggleFlagForCompiler = toggleFlag;
                    // Turbo or toggle forces one repeat with no interval. The turbo delay is the
                    // one ReadSingleActivatorContent set: a file interval of 5 gives a TurboDelay
                    // of 50.
                    if (turboFlag | toggleFlag)
                    {
                        if (turboFlag)
                        {
                            activator.TurboDelay = (uint)macroSequence.TurboDelay;
                        }
                        activator.MacroSequence.RepeatCount = 1;
                        activator.MacroSequence.RepeatInterval = 0;
                    }
                    // The indexer replaces any activator of the same type that an earlier mapping
                    // in the group wrote for this key.
                    xbBinding.ActivatorXBBindingDictionary[activatorType] = activator;
                    if (activatorType == ActivatorType.Single)
                    {
                        // Only the single activator gets its rumble from the mapping.
                        ReadActivatorRumble(activator, mapping);
                    }
                }
            }

            // Only unmaps are read for keyboard and mouse; other hardware mappings of these
            // devices are ignored.
            foreach (var hardwareMapping in mappingList.Where(x => x.Condition?.Hardware?.DeviceId == deviceIndex + 1 && x.Hardware?.Unmap == true))
            {
                var keyScanCode = GetPeripheralKeyScanCode(hardwareMapping.Condition.Hardware.ButtonId, isMouse);
                var layer = GetLayer(bindings, hardwareMapping.Condition.ShiftId);
                if (KeyScanCodeV2.IsValid(keyScanCode) && layer != null)
                {
                    // GetPeripheralBinding may add a binding just to hold the unmap.
                    GetPeripheralBinding(layer, keyScanCode).RemapedTo = GamepadButtonDescription.Unmapped;
                }
            }

            // Same unheritable-mask pass as for gamepads, but through the key's peripheral
            // binding.
            foreach (var shift in JsonGetShiftList(ref rewasdJson, false) ?? new List<Shift>())
            {
                var layer = GetLayer(bindings, shift.ShiftShift?.Id);
                if (layer == null || shift.ShiftShift.UnheritableMasks == null)
                {
                    continue;
                }
                foreach (var maskId in shift.ShiftShift.UnheritableMasks.Where(buttonMasks.ContainsKey))
                {
                    var keyScanCode = GetPeripheralKeyScanCode(buttonMasks[maskId], isMouse);
                    if (KeyScanCodeV2.IsValid(keyScanCode))
                    {
                        GetPeripheralBinding(layer, keyScanCode).SingleActivator.MappedKey = KeyScanCodeV2.NoInheritance;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A rumble as the first macro is the activator's own rumble (durations are stored in
        /// tens of milliseconds).
        /// </summary>
        private void ReadActivatorRumble(ActivatorXBBinding activator, Mapping mapping)
        {
            // The negated Count > 0 test also covers a null Macros list. Only a rumble in the
            // first macro counts.
            if (!(mapping.Macros?.Count > 0) || mapping.Macros[0].Rumble == null)
            {
                return;
            }
            // rumbleExist starts true; ReadGamepadRumble can clear it, and then nothing is
            // changed.
            bool rumbleExist = true;
            uint rumbleDuration = 0;
            byte leftMotorSpeed = 0, rightMotorSpeed = 0, leftTriggerSpeed = 0, rightTriggerSpeed = 0;
            ReadGamepadRumble(mapping.Macros[0].Rumble, ref rumbleExist, ref rumbleDuration, ref leftMotorSpeed, ref rightMotorSpeed, ref leftTriggerSpeed, ref rightTriggerSpeed);
            if (!rumbleExist)
            {
                return;
            }
            // Each motor or trigger counts as rumbling only when its speed is nonzero.
            activator.SetIsRumbleLocal(leftMotorSpeed > 0, rightMotorSpeed > 0, leftTriggerSpeed > 0, rightTriggerSpeed > 0);
            // A stored duration of 25 becomes 250.
            activator.RumbleDuration = rumbleDuration * 10;
            activator.RumbleLeftMotorSpeed = leftMotorSpeed;
            activator.RumbleRightMotorSpeed = rightMotorSpeed;
            activator.RumbleLeftTriggerSpeed = leftTriggerSpeed;
            activator.RumbleRightTriggerSpeed = rightTriggerSpeed;
        }

        private void ReadSingleActivator(ref RewasdJson rewasdJson, Mapping mapping, GamepadButton button, ref MacroSequence macroSequence, ref BaseRewasdMapping rewasdMapping,
            ref bool turboFlag, ref bool toggleFlag, ref string description)
        {
            // Passes ActivatorType.Single to the general reader.
            ReadOtherActivators(ref rewasdJson, ActivatorType.Single, mapping, button, ref macroSequence, ref rewasdMapping, ref turboFlag, ref toggleFlag, ref description);
        }

        /// <summary>
        /// Makes the activator's macro sequence and reads the mapping into it.
        /// </summary>
        private void ReadOtherActivators(ref RewasdJson rewasdJson, ActivatorType activatorType, Mapping mapping, GamepadButton button, ref MacroSequence macroSequence,
            ref BaseRewasdMapping rewasdMapping, ref bool turboFlag, ref bool toggleFlag, ref string description)
        {
            // Change notification is suppressed while the items are added and switched back on
            // afterwards.
            macroSequence = new MacroSequence(button, MacroSequenceType.Onetime, activatorType) { SupressOnCollectionChanged = true };
            ReadSingleActivatorContent(ref rewasdJson, mapping, macroSequence, ref rewasdMapping, ref turboFlag, ref toggleFlag, ref description);
            macroSequence.SupressOnCollectionChanged = false;
        }

        /// <summary>
        /// Reads a mapping's mode, times and description, and its macros: a lone key without an
        /// action is the activator's mapped key, anything else the items of the macro sequence. A
        /// rumble as the first macro is the activator's own and is left to the caller.
        /// </summary>
        private void ReadSingleActivatorContent(ref RewasdJson rewasdJson, Mapping mapping, MacroSequence macroSequence, ref BaseRewasdMapping rewasdMapping,
            ref bool turboFlag, ref bool toggleFlag, ref string description)
        {
            // A null mapping or sequence leaves every ref output as the caller passed it.
            if (mapping == null || macroSequence == null)
            {
                return;
            }
            // An empty description keeps the caller's value, which starts as "" in
            // ReadPeripheralBindingsFromFile.
            if (!string.IsNullOrEmpty(mapping.Description))
            {
                description = mapping.Description;
            }
            var activator = mapping.Condition?.Mask?.Activator;
            // These defaults stand when the converter leaves them alone: one repeat, no interval,
            // and a key delay of 1, which becomes 10.
            int repeatCount = 1, repeatInterval = 0, keyDelay = 1;
            macroSequence.MacroSequenceType = ConvertToMacroSequenceType(activator?.Mode, activator?.Params?.times, activator?.Params?.pause, activator?.Params?.delay,
                ref turboFlag, ref toggleFlag, ref repeatCount, ref repeatInterval, ref keyDelay);
            macroSequence.RepeatCount = repeatCount;
            // File times are in tens of units: an interval of 3 becomes 30 and a key delay of 2
            // becomes 20.
            macroSequence.RepeatInterval = repeatInterval * 10;
            macroSequence.KeyDelay = keyDelay * 10;
            if (turboFlag)
            {
                macroSequence.TurboDelay = repeatInterval * 10;
            }

            // ToList makes a new list, so removing the leading rumble does not change
            // mapping.Macros.
            var macros = (mapping.Macros ?? new List<RewasdJso>()).ToList();
            // The leading rumble is the activator's own and is read by ReadActivatorRumble, so it
            // must not become a macro item.
            if (macros.Count > 0 && macros[0].Rumble != null)
            {
                macros.RemoveAt(0);
            }
            // A single macro with no pause, break, rumble, action or compensation is tried as a
            // plain mapped key. If ReadMappedKey finds nothing, it is read below as a macro item
            // instead.
            if (macros.Count == 1 && macros[0].Pause == null && macros[0].Break == null && macros[0].Rumble == null &&
                GetMacroAction(macros[0]) == null && macros[0].Gamepad?.Compensation != true)
            {
                rewasdMapping = ReadMappedKey(macros[0]);
                if (rewasdMapping != null)
                {
                    return;
                }
            }

            MacroGamepadStickCompensation compensation = null;
            foreach (var macro in macros)
            {
                // The key type comes from the macro's action together with the sequence type the
                // activator's mode gave.
                var keyType = ConvertActivatorKeyAction(GetMacroAction(macro), macroSequence.MacroSequenceType);
                if (macro.Gamepad?.Compensation == true)
                {
                    // All compensation macros share one compensation item, added at the first one;
                    // its gamepad index comes from that first macro.
                    if (compensation == null)
                    {
                        compensation = new MacroGamepadStickCompensation(macroSequence, 0, 0, 0, 0, (int)macro.Gamepad.Id - 1);
                        macroSequence.Add(compensation);
                    }
                    // Each compensation macro sets one axis of the shared item.
                    ReadStickCompensation(compensation, (GamepadButton)macro.Gamepad.ButtonId, ToPercentage(macro.Gamepad.Value));
                    continue;
                }
                if (macro.Gamepad != null)
                {
                    var gamepadButton = (GamepadButton)macro.Gamepad.ButtonId;
                    // File gamepad ids start at 1; the item holds a 0-based index.
                    var gamepadIndex = (int)macro.Gamepad.Id - 1;
                    // A stick direction with a value and no action is a stick deflection. It is
                    // relative only when Absolute is explicitly false; a null Absolute counts as
                    // absolute.
                    if (macro.Gamepad.Action == null && macro.Gamepad.Value != null && gamepadButton.IsAnyStickDirection())
                    {
                        macroSequence.Add(new MacroGamepadStick(macroSequence, GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(gamepadButton),
                            ToPercentage(macro.Gamepad.Value), macro.Gamepad.Absolute == false, gamepadIndex));
                    }
                    else if (macro.Gamepad.Action == null && macro.Gamepad.Value != null && gamepadButton.IsTouchpadSwipe())
                    {
                        // The swipe value is multiplied by 10, like the other file values.
                        macroSequence.Add(new MacroTouchSwipe(macroSequence, gamepadButton, macro.Gamepad.Value.Value * 10, gamepadIndex));
                    }
                    else if (macro.Gamepad.Action == null && macro.Gamepad.Value != null && gamepadButton.IsTouchpadZoom())
                    {
                        macroSequence.Add(new MacroTouchZoom(macroSequence, gamepadButton, macro.Gamepad.Value.Value * 10, 100, gamepadIndex));
                    }
                    else if (GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(gamepadButton) is GamepadButtonDescription gamepadButtonDescription)
                    {
                        macroSequence.Add(new MacroGamepadBinding(macroSequence, gamepadButtonDescription, keyType, gamepadIndex));
                    }
                }
                else if (macro.Keyboard != null || macro.Mouse != null)
                {
                    // Gamepad macros are handled above, so ReadMappedKey sees a keyboard or mouse
                    // macro here; results that are not KeyScanCodeV2 become null and fail IsValid.
                    var keyScanCode = ReadMappedKey(macro) as KeyScanCodeV2;
                    if (KeyScanCodeV2.IsValid(keyScanCode))
                    {
                        macroSequence.Add(new MacroKeyBinding(macroSequence, keyScanCode, keyType));
                    }
                }
                else if (macro.Pause?.Value != null)
                {
                    // A pause of 15 becomes 150.
                    macroSequence.Add(new MacroPause(macroSequence, (uint)macro.Pause.Value * 10));
                }
                else if (macro.Break != null)
                {
                    macroSequence.Add(new MacroBreak(macroSequence));
                }
                else if (macro.Rumble != null)
                {
                    // A rumble that is not the first macro becomes a macro item. Missing
                    // amplitudes count as 0, and a missing duration also counts as 0.
                    macroSequence.Add(new MacroRumble(macroSequence, (macro.Rumble.Duration ?? 0) * 10,
                        (int)(macro.Rumble.Amplitude?.Motor?.Left ?? 0), (int)(macro.Rumble.Amplitude?.Motor?.Right ?? 0),
                        (int)(macro.Rumble.Amplitude?.Trigger?.Left ?? 0), (int)(macro.Rumble.Amplitude?.Trigger?.Right ?? 0)));
                }
            }
        }

        private reWASDConfigJSON_3_0.Action? GetMacroAction(RewasdJso macro)
        {
            // Returns the first action present, looking at gamepad, then keyboard, then mouse.
            return macro.Gamepad?.Action ?? macro.Keyboard?.Action ?? macro.Mouse?.Action;
        }

        /// <summary>
        /// A stick value (0 to 0x7FFF) as the percentage it was written from.
        /// </summary>
        private short ToPercentage(long? value)
        {
            // Scales 0 to 0x7FFF onto 0 to 100: 0x7FFF gives 100 and 16384 gives 50.0015, rounded
            // to 50. A null value gives 0, and Math.Round sends exact halves to the even number.
            return (short)Math.Round((value ?? 0) * 100.0 / 0x7FFF);
        }

        /// <summary>
        /// One axis of a compensation: right and up are positive, left and down negative.
        /// </summary>
        private void ReadStickCompensation(MacroGamepadStickCompensation compensation, GamepadButton button, short percentage)
        {
            // Buttons other than the eight stick directions leave the compensation unchanged.
            switch (button)
            {
                case GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT: compensation.LeftStickX = percentage; break;
                case GamepadButton.BTN_LEFT_THUMBSTICK_LEFT: compensation.LeftStickX = (short)-percentage; break;
                case GamepadButton.BTN_LEFT_THUMBSTICK_UP: compensation.LeftStickY = percentage; break;
                case GamepadButton.BTN_LEFT_THUMBSTICK_DOWN: compensation.LeftStickY = (short)-percentage; break;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT: compensation.RightStickX = percentage; break;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT: compensation.RightStickX = (short)-percentage; break;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_UP: compensation.RightStickY = percentage; break;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN: compensation.RightStickY = (short)-percentage; break;
            }
        }

        /// <summary>
        /// The key, gamepad button, mouse button, move or wheel, or user command a macro names;
        /// null if it names none.
        /// </summary>
        private BaseRewasdMapping ReadMappedKey(RewasdJso macro)
        {
            // The checks run in this order, so a macro with both a gamepad part and a keyboard
            // part is read as the gamepad button.
            if (macro.Gamepad != null)
            {
                return KeyScanCodeV2.FindKeyScanCodeByGamepadButton((GamepadButton)macro.Gamepad.ButtonId);
            }
            if (macro.Keyboard != null)
            {
                return GetPeripheralKeyScanCode(macro.Keyboard.ButtonId, false);
            }
            if (macro.Mouse?.ButtonId != null)
            {
                // The mouse button must pass ConvertMouseButtonId, whose out value is not needed
                // here, before it is mapped to a key.
                return ConvertMouseButtonId(macro.Mouse.ButtonId.Value, out _) ? GetPeripheralKeyScanCode(macro.Mouse.ButtonId.Value, true) : null;
            }
            if (macro.Mouse?.Direction != null)
            {
                return FindKeyScanCodeByMouseDirection(macro.Mouse.Direction.Value);
            }
            if (macro.Mouse?.Wheel != null)
            {
                return FindKeyScanCodeByWheelDirection(macro.Mouse.Wheel.Value);
            }
            if (macro.UserCommand != null)
            {
                // An unknown command id gives null.
                return BaseRewasdUserCommand.REWASD_USER_COMMAND_TABLE.FirstOrDefault(x => x.CommandId == macro.UserCommand.Id);
            }
            return null;
        }
    }
}
