/*
 * Writes one gamepad's binding collection into the version 3.0 config JSON object for the device
 * at deviceIndex. It fetches the JSON root and that device's hardware entry. It then writes
 * keyboard, mouse, stick, deflection, zone and trigger dead-zone settings in a fixed sequence, and
 * most of these are written only when their check reports a change from defaults. Next it appends
 * one button mask for each base or shift-layer button that has a mapping, a zero-rumble entry or
 * an activator description, advancing the caller's maskCounter for each mask. It finishes by
 * writing the base bindings, each shift layer's bindings (with flags that compare its activators
 * to the base layer's), and then the hardware bindings for the base and each shift layer. Any
 * failing step writes a trace line and returns false at once, skipping every step after it.
 */
using System.Collections.Generic;
using System.Linq;

namespace XBEliteWPF.Infrastructure.JSON
{
    public partial class ConfigJSON_3_0
    {
        /// <summary>
        /// Returns true only after every step below succeeds. maskCounter is read and advanced
        /// across both mask loops, so the caller gets back the next unused value. For example,
        /// starting at 5 with three masked base buttons and one newly masked shift button, it ends
        /// at 9. shiftModificators is passed by reference to every
        /// WriteBaseGamepadBindingCollection call, both for the base layer and for each shift
        /// layer.
        /// </summary>
        private bool WriteGamepadBindingsToFile(byte deviceIndex, ref uint maskCounter,
            XBEliteWPF.Infrastructure.KeyBindings.MainXBBindingCollection bindings,
            ref XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators.ShiftModificatorDictionary shiftModificators)
        {
            // A null collection stops the write before the JSON object is even requested.
            if (bindings == null)
            {
                JalraLia.NET.Common.Utils.Tracer
                    .TraceWrite(
                        "reWASDconfigWrapperJSON_3.0_write: gamepad binding is NULL (error, skip saving config file)",
                        false);
                return false;
            }

            // rewasd is later passed by reference to GetGamepadHardware and JsonGetMaskList, so
            // the hardware entry and the mask list are both looked up in this same root object.
            reWASDConfigJSON_3_0.RewasdJson rewasd = JsonGet(true);
            if (rewasd == null)
            {
                JalraLia.NET.Common.Utils.Tracer
                    .TraceWrite(
                        "reWASDconfigWrapperJSON_3.0_write: json object is NULL (error, skip saving config file)",
                        false);
                return false;
            }

            // This hardware entry for deviceIndex is the target of the ConvertToVirtual, keyboard,
            // mouse, deflection and trigger dead-zone writes below. Stick settings, stick zones
            // and trigger zones are written through deviceIndex instead.
            reWASDConfigJSON_3_0.HardwareDevice hardwareDevice = GetGamepadHardware(ref rewasd, deviceIndex, true);
            if (hardwareDevice == null)
            {
                JalraLia.NET.Common.Utils.Tracer
                    .TraceWrite(
                        "reWASDconfigWrapperJSON_3.0_write: WriteGamepadHardware return NULL (error, skip saving config file)",
                        false);
                return false;
            }

            // The null-conditional guards both HostWrapper and HostCollection. This method only
            // ever sets ConvertToVirtual to true, so when the collection is not bound to a gamepad
            // the entry's existing value is left as it is.
            if (bindings.HostWrapper?.HostCollection != null && bindings.HostWrapper.HostCollection.IsBoundToGamepad)
            {
                hardwareDevice.ConvertToVirtual = true;
            }

            // Keyboard settings are written only for a repeat rate other than Native. With Native,
            // nothing keyboard-related is added to the hardware entry.
            if (bindings.VirtualKeyboardRepeatRate != XBEliteWPF.Enums.KeyboardRepeatType.Native)
            {
                if (!WriteKeyboardSettings(ref hardwareDevice, ref bindings))
                {
                    JalraLia.NET.Common.Utils.Tracer
                        .TraceWrite(
                            "reWASDconfigWrapperJSON_3.0_write: writing keyboard settings failed", false);
                    return false;
                }
            }

            // Mouse settings are skipped while IsMouseSettingsDefaults judges them to be defaults.
            // Otherwise a write failure aborts the whole method.
            if (!IsMouseSettingsDefaults(ref bindings))
            {
                if (!WriteMouseSettings(ref hardwareDevice, ref bindings))
                {
                    JalraLia.NET.Common.Utils.Tracer.TraceWrite(
                        "reWASDconfigWrapperJSON_3.0_write: writing mouse settings failed", false);
                    return false;
                }
            }

            // Unlike the mouse block, stick settings are written through deviceIndex rather than
            // through the hardware entry.
            if (!IsStickSettingsDefault(ref bindings))
            {
                if (!WriteStickSettings(deviceIndex, ref bindings))
                {
                    JalraLia.NET.Common.Utils.Tracer.TraceWrite(
                        "reWASDconfigWrapperJSON_3.0_write: writing sticks settings failed", false);
                    return false;
                }
            }

            // Stick deflections have no default check and are written on every call. A false
            // result aborts before any zone is written.
            if (!WriteStickDeflections(bindings, ref hardwareDevice))
            {
                JalraLia.NET.Common.Utils.Tracer.TraceWrite(
                    "reWASDconfigWrapperJSON_3.0_write: writing sticks deflections failed", false);
                return false;
            }

            // Each directional group (left stick, right stick, gyro tilt) has its zones written
            // only when IsZoneChangesPresent reports a change. Each group is passed with its own
            // StickEnum value.
            if (bindings.LeftStickDirectionalGroup.IsZoneChangesPresent())
            {
                if (!FillAnalogGroupZones(deviceIndex, reWASDConfigJSON_3_0.StickEnum.Left,
                    bindings.LeftStickDirectionalGroup))
                {
                    JalraLia.NET.Common.Utils.Tracer.TraceWrite(
                        "reWASDconfigWrapperJSON_3.0_write: writing left stick zones failed", false);
                    return false;
                }
            }

            if (bindings.RightStickDirectionalGroup.IsZoneChangesPresent())
            {
                if (!FillAnalogGroupZones(deviceIndex, reWASDConfigJSON_3_0.StickEnum.Right,
                    bindings.RightStickDirectionalGroup))
                {
                    JalraLia.NET.Common.Utils.Tracer.TraceWrite(
                        "reWASDconfigWrapperJSON_3.0_write: writing right stick zones failed", false);
                    return false;
                }
            }

            if (bindings.GyroTiltDirectionalGroup.IsZoneChangesPresent())
            {
                if (!FillAnalogGroupZones(deviceIndex, reWASDConfigJSON_3_0.StickEnum.Gyro,
                    bindings.GyroTiltDirectionalGroup))
                {
                    JalraLia.NET.Common.Utils.Tracer.TraceWrite(
                        "reWASDconfigWrapperJSON_3.0_write: writing gyro zones failed", false);
                    return false;
                }
            }

            // Trigger zones follow the same pattern as the stick zones, with both the check and
            // the write taking the collection by reference.
            if (IsLeftTriggerZonesChanged(ref bindings))
            {
                if (!FillLeftTriggerZones(deviceIndex, ref bindings))
                {
                    JalraLia.NET.Common.Utils.Tracer.TraceWrite(
                        "reWASDconfigWrapperJSON_3.0_write: writing left trigger zones failed", false);
                    return false;
                }
            }

            if (IsRightTriggerZonesChanged(ref bindings))
            {
                if (!FillRightTriggerZones(deviceIndex, ref bindings))
                {
                    JalraLia.NET.Common.Utils.Tracer.TraceWrite(
                        "reWASDconfigWrapperJSON_3.0_write: writing right trigger zones failed", false);
                    return false;
                }
            }

            // The hardware dead-zone flags only set AffectHardware on the trigger element. The
            // default section and the trigger element are fetched with true as the last argument,
            // and a null trigger element ends the method with false.
            if (bindings.IsHardwareDeadzoneLeftTrigger)
            {
                reWASDConfigJSON_3_0.HardwareDeviceDefault deviceHardwareDefault =
                    JsonGetDeviceHardwareDefault(ref hardwareDevice, true);
                reWASDConfigJSON_3_0.TriggerElement triggerElement = JsonGetDeviceHardwareTrigger(
                    ref deviceHardwareDefault, reWASDConfigJSON_3_0.LeftRightEnum.Left, true);
                if (triggerElement == null)
                {
                    JalraLia.NET.Common.Utils.Tracer
                        .TraceWrite(
                            "reWASDconfigWrapperJSON_3.0_write: writing left trigger deadzone failed", false);
                    return false;
                }

                triggerElement.AffectHardware = true;
            }

            // This block mirrors the left-trigger block with LeftRightEnum.Right. When both flags
            // are set, the default section is fetched twice from the same hardware entry.
            if (bindings.IsHardwareDeadzoneRightTrigger)
            {
                reWASDConfigJSON_3_0.HardwareDeviceDefault deviceHardwareDefault =
                    JsonGetDeviceHardwareDefault(ref hardwareDevice, true);
                reWASDConfigJSON_3_0.TriggerElement triggerElement = JsonGetDeviceHardwareTrigger(
                    ref deviceHardwareDefault, reWASDConfigJSON_3_0.LeftRightEnum.Right, true);
                if (triggerElement == null)
                {
                    JalraLia.NET.Common.Utils.Tracer
                        .TraceWrite(
                            "reWASDconfigWrapperJSON_3.0_write: writing right trigger deadzone failed",
                            false);
                    return false;
                }

                triggerElement.AffectHardware = true;
            }

            // Only values from 1 to 32767 are copied into HighZoneMax; 0 and anything from 32768
            // up leave the element untouched. For example, 20000 is written, while 32768 is
            // skipped without an error.
            if (bindings.LeftTriggerRightDeadZone > 0 && bindings.LeftTriggerRightDeadZone < 32768)
            {
                reWASDConfigJSON_3_0.HardwareDeviceDefault deviceHardwareDefault =
                    JsonGetDeviceHardwareDefault(ref hardwareDevice, true);
                reWASDConfigJSON_3_0.TriggerElement triggerElement = JsonGetDeviceHardwareTrigger(
                    ref deviceHardwareDefault, reWASDConfigJSON_3_0.LeftRightEnum.Left, true);
                if (triggerElement == null)
                {
                    JalraLia.NET.Common.Utils.Tracer
                        .TraceWrite(
                            "reWASDconfigWrapperJSON_3.0_write: writing left trigger RightDeadzone failed",
                            false);
                    return false;
                }

                triggerElement.HighZoneMax = bindings.LeftTriggerRightDeadZone;
            }

            // This is the right-trigger counterpart, with the same 1 to 32767 range check before
            // HighZoneMax is set.
            if (bindings.RightTriggerRightDeadZone > 0 && bindings.RightTriggerRightDeadZone < 32768)
            {
                reWASDConfigJSON_3_0.HardwareDeviceDefault deviceHardwareDefault =
                    JsonGetDeviceHardwareDefault(ref hardwareDevice, true);
                reWASDConfigJSON_3_0.TriggerElement triggerElement = JsonGetDeviceHardwareTrigger(
                    ref deviceHardwareDefault, reWASDConfigJSON_3_0.LeftRightEnum.Right, true);
                if (triggerElement == null)
                {
                    JalraLia.NET.Common.Utils.Tracer
                        .TraceWrite(
                            "reWASDconfigWrapperJSON_3.0_write: writing right trigger deadzone failed",
                            false);
                    return false;
                }

                triggerElement.HighZoneMax = bindings.RightTriggerRightDeadZone;
            }

            // The mask list is taken from the root object. Both loops below append to it through
            // JsonAddGamepadSingleButtonMask, each call using the current maskCounter value.
            List<reWASDConfigJSON_3_0.Mask> maskList = JsonGetMaskList(ref rewasd, true);
            if (maskList == null)
            {
                JalraLia.NET.Common.Utils.Tracer.TraceWrite(
                    "reWASDconfigWrapperJSON_3.0_write: writing masks failed", false);
                return false;
            }

            // These are the base-layer masks. Each qualifying button takes the current counter
            // value, and the counter is bumped after it.
            foreach (
                KeyValuePair<XBEliteWPF.Enums.GamepadButton, XBEliteWPF.Infrastructure.KeyBindings.XB.XBBinding>
                    xbBinding in bindings)
            {
                // UNDEFINED entries get no mask and do not advance the counter.
                if (xbBinding.Value.GamepadButton == XBEliteWPF.Enums.GamepadButton.UNDEFINED)
                {
                    continue;
                }

                // A button needs a mask when it has a mapping (IsMappingExist with true), a
                // zero-rumble entry, or any activator description. A button with none of these is
                // left out.
                if (!IsMappingExist(xbBinding, true) && !IsZeroRumbleExist(xbBinding) &&
                    !xbBinding.Value.IsAnyActivatorDescriptionPresent)
                {
                    continue;
                }

                // The counter is passed by value here and advanced only after a successful add. A
                // failure therefore returns with maskCounter still holding the value used for the
                // failed mask.
                if (!JsonAddGamepadSingleButtonMask(deviceIndex, ref maskList, maskCounter,
                    xbBinding.Value.GamepadButton))
                {
                    JalraLia.NET.Common.Utils.Tracer
                        .TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing mask failed", false);
                    return false;
                }

                maskCounter++;
            }

            // This collection is read once and reused by the shift mask loop, the shift bindings
            // loop and the shift hardware loop below.
            JalraLia.NET.Common.Utils.Clases.SortableObservableCollection<XBEliteWPF.Infrastructure.KeyBindings.ShiftXBBindingCollection> shiftXbBindingCollections =
                bindings.ShiftXBBindingCollections;
            if (shiftXbBindingCollections.Count > 0)
            {
                // One condition object is reused for every shift button; only its GamepadButton
                // changes. The BTN_CONNECT value set here is a placeholder that is
                // overwritten before the object is used.
                XBEliteWPF.Infrastructure.KeyBindings.Mask.MaskItemCondition tempItem =
                    new XBEliteWPF.Infrastructure.KeyBindings.Mask.MaskItemCondition()
                    {
                        ControllerFamilyIndex = deviceIndex,
                        GamepadButton = XBEliteWPF.Enums.GamepadButton.BTN_CONNECT,
                        ControllerFamily = XBEliteWPF.Enums.ControllerFamily.Gamepad
                    };
                // A shift layer adds a mask only for a button that has no entry in
                // _maskItemConditionDictionary for this device index.
                foreach (XBEliteWPF.Infrastructure.KeyBindings.ShiftXBBindingCollection shiftXbBindingCollection in
                    shiftXbBindingCollections)
                {
                    foreach (
                        KeyValuePair<XBEliteWPF.Enums.GamepadButton, XBEliteWPF.Infrastructure.KeyBindings.XB.XBBinding>
                            xbBinding in shiftXbBindingCollection)
                    {
                        // This is the same UNDEFINED and mapping/rumble/activator filter as in the
                        // base loop, written as nested ifs with the conditions inverted.
                        if (xbBinding.Value.GamepadButton != XBEliteWPF.Enums.GamepadButton.UNDEFINED)
                        {
                            if (IsMappingExist(xbBinding, true) || IsZeroRumbleExist(xbBinding) ||
                                xbBinding.Value.IsAnyActivatorDescriptionPresent)
                            {
                                // The lambda below reads tempItem, so this assignment must happen
                                // before the Count call, or the match would use the previous
                                // button.
                                tempItem.GamepadButton = xbBinding.Value.GamepadButton;
                                // Count scans every value in the dictionary for a match on both
                                // button and ControllerFamilyIndex. Zero matches means a new mask
                                // is appended.
                                if (_maskItemConditionDictionary.Values.Count(x =>
                                    x.GamepadButton == tempItem.GamepadButton &&
                                    x.ControllerFamilyIndex == tempItem.ControllerFamilyIndex) == 0)
                                {
                                    if (!JsonAddGamepadSingleButtonMask(deviceIndex, ref maskList, maskCounter,
                                        xbBinding.Value.GamepadButton))
                                    {
                                        JalraLia.NET.Common.Utils.Tracer
                                            .TraceWrite(
                                                "reWASDconfigWrapperJSON_3.0_write: writing shift mask failed",
                                                false);
                                        return false;
                                    }

                                    // The counter grows only for masks that were actually added.
                                    maskCounter++;
                                }
                            }
                        }
                    }
                }
            }

            // The base layer is written with all six activator-comparison flags set to false.
            if (!WriteBaseGamepadBindingCollection(deviceIndex, bindings, ref shiftModificators,
                false, false, false, false, false, false))
            {
                JalraLia.NET.Common.Utils.Tracer.TraceWrite(
                    "reWASDconfigWrapperJSON_3.0_write: writing bindings failed", false);
                return false;
            }

            // Each shift layer is written after the base layer, with six flags that compare its
            // activator mappings against the base collection.
            if (shiftXbBindingCollections.Count > 0)
            {
                foreach (XBEliteWPF.Infrastructure.KeyBindings.ShiftXBBindingCollection xbCollection in
                    shiftXbBindingCollections)
                {
                    // Each flag is true when IsActivatorDictionaryMappingsEqual reports the base
                    // and shift activator dictionaries for that control as equal. BUTTON_9 alone
                    // feeds the first flag.
                    bool isActivatorChangesForAllValues = XBEliteWPF.Utils.XBUtil.XBUtils
                        .IsActivatorDictionaryMappingsEqual(
                            bindings[XBEliteWPF.Enums.GamepadButton.BUTTON_9].ActivatorXBBindingDictionary,
                            xbCollection[XBEliteWPF.Enums.GamepadButton.BUTTON_9].ActivatorXBBindingDictionary);
                    bool isActivatorChangesForStickLowValue = XBEliteWPF.Utils.XBUtil.XBUtils
                        .IsActivatorDictionaryMappingsEqual(
                            bindings[XBEliteWPF.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_LOW]
                                .ActivatorXBBindingDictionary,
                            xbCollection[XBEliteWPF.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_LOW]
                                .ActivatorXBBindingDictionary);
                    bool isActivatorChangesForStickMedValue = XBEliteWPF.Utils.XBUtil.XBUtils
                        .IsActivatorDictionaryMappingsEqual(
                            bindings[XBEliteWPF.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_MED]
                                .ActivatorXBBindingDictionary,
                            xbCollection[XBEliteWPF.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_MED]
                                .ActivatorXBBindingDictionary);
                    bool isActivatorChangesForStickHighValue = XBEliteWPF.Utils.XBUtil.XBUtils
                        .IsActivatorDictionaryMappingsEqual(
                            bindings[XBEliteWPF.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_HIGH]
                                .ActivatorXBBindingDictionary,
                            xbCollection[XBEliteWPF.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_HIGH]
                                .ActivatorXBBindingDictionary);
                    bool isActivatorChangesForLeftStickVirtualLeftButton = XBEliteWPF.Utils.XBUtil.XBUtils
                        .IsActivatorDictionaryMappingsEqual(
                            bindings.LeftStickDirectionalGroup.LeftDirectionValue.ActivatorXBBindingDictionary,
                            xbCollection.LeftStickDirectionalGroup.LeftDirectionValue
                                .ActivatorXBBindingDictionary);
                    bool isActivatorChangesForLeftStickVirtualUpButton = XBEliteWPF.Utils.XBUtil.XBUtils
                        .IsActivatorDictionaryMappingsEqual(
                            bindings.LeftStickDirectionalGroup.UpDirectionValue.ActivatorXBBindingDictionary,
                            xbCollection.LeftStickDirectionalGroup.UpDirectionValue.ActivatorXBBindingDictionary);
                    bool isActivatorChangesForLeftStickVirtualRightButton = XBEliteWPF.Utils.XBUtil.XBUtils
                        .IsActivatorDictionaryMappingsEqual(
                            bindings.LeftStickDirectionalGroup.RightDirectionValue.ActivatorXBBindingDictionary,
                            xbCollection.LeftStickDirectionalGroup.RightDirectionValue
                                .ActivatorXBBindingDictionary);
                    bool isActivatorChangesForLeftStickVirtualDownButton = XBEliteWPF.Utils.XBUtil.XBUtils
                        .IsActivatorDictionaryMappingsEqual(
                            bindings.LeftStickDirectionalGroup.DownDirectionValue.ActivatorXBBindingDictionary,
                            xbCollection.LeftStickDirectionalGroup.DownDirectionValue.ActivatorXBBindingDictionary);
                    // The combined left-stick level flag is true only if low, medium and high all
                    // compare equal. One differing level makes it false.
                    bool isActivatorChangesForAnySticks = isActivatorChangesForStickLowValue &&
                                                          isActivatorChangesForStickMedValue &&
                                                          isActivatorChangesForStickHighValue;
                    // The left-stick direction flag needs all four virtual directions to compare
                    // equal. For example, equal left, up and right with a different down gives
                    // false.
                    bool isActivatorChangesForLeftStick = isActivatorChangesForLeftStickVirtualLeftButton &&
                                                          isActivatorChangesForLeftStickVirtualUpButton &&
                                                          isActivatorChangesForLeftStickVirtualRightButton &&
                                                          isActivatorChangesForLeftStickVirtualDownButton;
                    // BUTTON_10 is compared alone and passed as the fourth flag.
                    bool isActivatorChangesForButtonHomeValue = XBEliteWPF.Utils.XBUtil.XBUtils
                        .IsActivatorDictionaryMappingsEqual(
                            bindings[XBEliteWPF.Enums.GamepadButton.BUTTON_10].ActivatorXBBindingDictionary,
                            xbCollection[XBEliteWPF.Enums.GamepadButton.BUTTON_10].ActivatorXBBindingDictionary);
                    bool isActivatorChangesForStickLowValue2 = XBEliteWPF.Utils.XBUtil.XBUtils
                        .IsActivatorDictionaryMappingsEqual(
                            bindings[XBEliteWPF.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_LOW]
                                .ActivatorXBBindingDictionary,
                            xbCollection[XBEliteWPF.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_LOW]
                                .ActivatorXBBindingDictionary);
                    bool isActivatorChangesForStickMedValue2 = XBEliteWPF.Utils.XBUtil.XBUtils
                        .IsActivatorDictionaryMappingsEqual(
                            bindings[XBEliteWPF.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_MED]
                                .ActivatorXBBindingDictionary,
                            xbCollection[XBEliteWPF.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_MED]
                                .ActivatorXBBindingDictionary);
                    bool isActivatorChangesForStickHighValue2 = XBEliteWPF.Utils.XBUtil.XBUtils
                        .IsActivatorDictionaryMappingsEqual(
                            bindings[XBEliteWPF.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH]
                                .ActivatorXBBindingDictionary,
                            xbCollection[XBEliteWPF.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH]
                                .ActivatorXBBindingDictionary);
                    bool isActivatorChangesForRightStickVirtualLeftButton = XBEliteWPF.Utils.XBUtil.XBUtils
                        .IsActivatorDictionaryMappingsEqual(
                            bindings.RightStickDirectionalGroup.LeftDirectionValue.ActivatorXBBindingDictionary,
                            xbCollection.RightStickDirectionalGroup.LeftDirectionValue
                                .ActivatorXBBindingDictionary);
                    bool isActivatorChangesForRightStickVirtualUpButton = XBEliteWPF.Utils.XBUtil.XBUtils
                        .IsActivatorDictionaryMappingsEqual(
                            bindings.RightStickDirectionalGroup.UpDirectionValue.ActivatorXBBindingDictionary,
                            xbCollection.RightStickDirectionalGroup.UpDirectionValue.ActivatorXBBindingDictionary);
                    bool isActivatorChangesForRightStickVirtualRightButton = XBEliteWPF.Utils.XBUtil.XBUtils
                        .IsActivatorDictionaryMappingsEqual(
                            bindings.RightStickDirectionalGroup.RightDirectionValue.ActivatorXBBindingDictionary,
                            xbCollection.RightStickDirectionalGroup.RightDirectionValue
                                .ActivatorXBBindingDictionary);
                    bool isActivatorChangesForRightStickVirtualDownButton = XBEliteWPF.Utils.XBUtil.XBUtils
                        .IsActivatorDictionaryMappingsEqual(
                            bindings.RightStickDirectionalGroup.DownDirectionValue.ActivatorXBBindingDictionary,
                            xbCollection.RightStickDirectionalGroup.DownDirectionValue
                                .ActivatorXBBindingDictionary);
                    // The right-stick level and direction flags are combined the same way as the
                    // left ones.
                    bool isActivatorChangesForAnySticks2 = isActivatorChangesForStickLowValue2 &&
                                                           isActivatorChangesForStickMedValue2 &&
                                                           isActivatorChangesForStickHighValue2;
                    bool isActivatorChangesForRightStick = isActivatorChangesForRightStickVirtualLeftButton &&
                                                           isActivatorChangesForRightStickVirtualUpButton &&
                                                           isActivatorChangesForRightStickVirtualRightButton &&
                                                           isActivatorChangesForRightStickVirtualDownButton;
                    // The flags are passed in this order: BUTTON_9, left stick levels, left stick
                    // directions, BUTTON_10, right stick levels, right stick directions. A failure
                    // on any layer stops before the later layers and before any hardware bindings
                    // are written.
                    if (
                        !WriteBaseGamepadBindingCollection(deviceIndex, xbCollection,
                            ref shiftModificators, isActivatorChangesForAllValues, isActivatorChangesForAnySticks,
                            isActivatorChangesForLeftStick, isActivatorChangesForButtonHomeValue,
                            isActivatorChangesForAnySticks2, isActivatorChangesForRightStick))
                    {
                        JalraLia.NET.Common.Utils.Tracer.TraceWrite(
                            "reWASDconfigWrapperJSON_3.0_write: writing shift bindings failed", false);
                        return false;
                    }
                }
            }

            // Hardware bindings are written only after all binding layers, starting with the base
            // collection.
            if (!WriteHardware(deviceIndex, bindings))
            {
                JalraLia.NET.Common.Utils.Tracer.TraceWrite(
                    "reWASDconfigWrapperJSON_3.0_write: writing HW bindings failed", false);
                return false;
            }

            if (shiftXbBindingCollections.Count > 0)
            {
                foreach (XBEliteWPF.Infrastructure.KeyBindings.ShiftXBBindingCollection xbCollection in
                    shiftXbBindingCollections)
                {
                    // Each shift layer then gets its own hardware write, in collection order, and
                    // the first failure ends the method.
                    if (!WriteHardware(deviceIndex, xbCollection))
                    {
                        JalraLia.NET.Common.Utils.Tracer
                            .TraceWrite(
                                "reWASDconfigWrapperJSON_3.0_write: writing shift HW bindings failed",
                                false);
                        return false;
                    }
                }
            }

            // This line is reached only when every settings section, mask, binding layer and
            // hardware layer was written successfully.
            return true;
        }
    }
}
