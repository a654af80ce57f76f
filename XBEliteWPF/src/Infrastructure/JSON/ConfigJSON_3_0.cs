/*
 * Converts complex multi-key mask bindings between the in-app mask collections and the reWASD 3.0
 * JSON model, in both directions. On read, ReadMasksBindingsFromFile fetches the JSON mask and
 * mapping lists and splits the mappings by shift id: null for the main layer, 1 to 4 for the shift
 * layers. ReadBaseMasksBindingCollection then rebuilds one MaskItem per complex mask by resolving
 * each set entry through the device and group hardware lists, and fills its single activator from
 * the matching mapping. On write, WriteMasks emits JSON mask entries for the main and four shift
 * collections, all sharing one mask counter, and WriteMasksBinding emits their mappings. The
 * remaining helpers translate mouse button ids, direction names and macro sequence types into JSON
 * enums.
 */
using System;
using System.Xml.Schema;
using System.Windows.Input;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.MacroBinding;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;
using XBEliteWPF.Enums;
using Manatee.Json.Schema;
using Manatee.Json.Serialization;
using reWASDConfigJSON_3_0;
using System.Collections.Generic;
using System.Linq;
using ActivatorType = XBEliteWPF.Enums.ActivatorType;
using Direction = reWASDConfigJSON_3_0.Direction;

namespace XBEliteWPF.Infrastructure.JSON
{
    public partial class ConfigJSON_3_0 
    {
        /// <summary>
        /// Built by JsonCreate in the constructor; it stays null if that call throws.
        /// </summary>
        reWASDConfigJSON_3_0.RewasdJson _reWASDconfigJson;
        private JsonSchema _jsonSchema;
        private bool _jsonSchemaInit = false;
        private bool JsonSchemaInit => _jsonSchemaInit;

        ObservableDictionary<uint, MaskItemCondition> _maskItemConditionDictionary = new ObservableDictionary<uint, MaskItemCondition>() { };
        ObservableDictionary<uint, MaskItemConditionCollection> _maskItemConditionCollectionDictionary = new ObservableDictionary<uint, MaskItemConditionCollection>() { };

        /// <summary>
        /// Exceptions from JsonCreate are traced and swallowed, so construction always completes,
        /// possibly with a null JSON model.
        /// </summary>
        public ConfigJSON_3_0()
        {
            try
            {
                _reWASDconfigJson = JsonCreate();
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, ".ctor");
            }
        }

        /// <summary>
        /// Reports a change when either value differs from its listed value. For example,
        /// LeftTriggerLow 960 with dead zone 30000 counts as changed, because only both values
        /// together count as unchanged.
        /// </summary>
        private bool IsLeftTriggerZonesChanged(ref MainXBBindingCollection bindings)
        {
            return ((bindings.LeftTriggerLow != 960) || (bindings.LeftTriggerRightDeadZone != 32768));
        }
        private bool IsRightTriggerZonesChanged(ref MainXBBindingCollection bindings)
        {
            return ((bindings.RightTriggerLow != 960) || (bindings.RightTriggerRightDeadZone != 32768));
        }

        /// <summary>
        /// Maps JSON ids 1..5 to Left, Right, Middle, XButton1 and XButton2 in that order, so 4
        /// gives XButton1. Any other id returns false and leaves mouse as Left, so callers must
        /// check the result before using mouse.
        /// </summary>
        private bool ConvertMouseButtonId(Int64 mouseButtonId, out MouseButton mouse)
        {
            mouse = MouseButton.Left;
            if ((mouseButtonId >= 1) && (mouseButtonId <= 5))
            {
                switch (mouseButtonId)
                {
                    case 1:
                        mouse = MouseButton.Left;
                        return true;
                    case 2:
                        mouse = MouseButton.Right;
                        return true;
                    case 3:
                        mouse = MouseButton.Middle;
                        return true;
                    case 4:
                        mouse = MouseButton.XButton1;
                        return true;
                    case 5:
                        mouse = MouseButton.XButton2;
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds MaskItems for one layer from JSON masks whose set count exceeds
        /// COMPLEX_MASK_VALID_SUBKEYS_NUMBER, pairing each with the first Single-activator mapping
        /// that has the same mask id. Returns true only when some added item has a virtual mapping.
        /// Missing hardware, no masks or no complex masks all return false, so false does not tell
        /// an error apart from having nothing to read.
        /// </summary>
        private bool ReadBaseMasksBindingCollection(MaskItemCollection maskItemCollection, ref ShiftModificatorDictionary shiftModificators, ref RewasdJson rewasdJson, ref List<Mask> maskList, ref List<Mapping> mappingList)
        {
            byte minMouseId = 0;
            // trying to detect min mouse id in json
            // expected: mouse group may have id=0 or id=1 (old autoupgraded configs from version 3.0)
            var groupHardwareList = JsonGetGroupsHardwareList(ref rewasdJson, true);
            if (groupHardwareList != null)
            {
                byte mouseCount = (byte)groupHardwareList.Count(x => x.Name == "mouse");
                if (mouseCount > 0)
                {
                    minMouseId = (byte)groupHardwareList.Where(x => (x.Name == "mouse")).Min(id => id.Id);
                    if (minMouseId > 0)
                    {
                        minMouseId--;
                    }
                }
            }
            var deviceHardwareList = JsonGetDevicesHardwareList(ref rewasdJson, true);
            if (deviceHardwareList == null)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_read: json hardware is NULL (error, skip saving config file)", false);
                return false;
            }
            if (maskList.Count <= 0)
            {
                return false;
            }
            // Returns before suppressing notifications when no mask qualifies, so the collection
            // is left untouched.
            if (!(maskList.Exists(x => (x.MaskMask.Set.Count > (int)DefinedValues.COMPLEX_MASK_VALID_SUBKEYS_NUMBER))))
            {
                // not an error, all binding for base mask only 
                return false;
            }
            bool SomeUnitHasVirtualMapping = false;
            maskItemCollection.SuppressNotification = true;
            foreach (var maskItem in maskList.Where(x => x.MaskMask.Set.Count > (int)DefinedValues.COMPLEX_MASK_VALID_SUBKEYS_NUMBER))
            {
                Mapping maskItemMapping = null;

                if (maskItem.MaskMask != null)
                {
                    if (maskItem.MaskMask.Id > 0)
                    {
                        if (mappingList.Count > 0)
                        {
                            // Only mappings already filtered to this layer by the caller are
                            // searched, and only a Single activator on the same mask id matches. A
                            // mask without such a mapping produces no item.
                            maskItemMapping = mappingList.Find(x => ((x.Condition?.Mask?.Id == maskItem.MaskMask.Id) && (x.Condition.Mask.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Single)));
                        }
                        if (maskItemMapping != null)
                        {
                            var newMaskItem = new MaskItem(maskItemCollection, null);
                            int itemConditionSlotnum = 0;
                            foreach (Set maskItemSet in maskItem.MaskMask.Set)
                            {
                                var maskSetDevice = deviceHardwareList.Find(x => x.Id == maskItemSet.DeviceId);
                                if (maskSetDevice == null)
                                {
                                    continue;
                                }
                                string deviceName = maskSetDevice.Name.ToString();
                                // Entries with device id 0 are skipped, as are devices whose name
                                // is neither gamepad, keyboard nor mouse.
                                if (maskItemSet.DeviceId > 0)
                                {
                                    // Gamepad
                                    if ((deviceName == "gamepad") &&
                                        (maskItemSet.ButtonId != (long)GamepadButton.NoMap) && 
                                        (maskItemSet.ButtonId != (long)GamepadButton.LTRT_Zone) && 
                                        (maskItemSet.ButtonId != (long)GamepadButton.RTLT_Zone))
                                    {
                                        newMaskItem.MaskConditions[itemConditionSlotnum].GamepadButton = (GamepadButton)maskItemSet.ButtonId;
                                        newMaskItem.MaskConditions[itemConditionSlotnum].ControllerFamily = ControllerFamily.Gamepad;
                                        // JSON device ids are 1-based and gamepad indexes 0-based:
                                        // device 1 gives index 0.
                                        newMaskItem.MaskConditions[itemConditionSlotnum].ControllerFamilyIndex = (byte)(maskItemSet.DeviceId-1);
                                        itemConditionSlotnum++;
                                    }

                                    // Keyboard and mouse
                                    if ((deviceName == "keyboard") || (deviceName == "mouse"))
                                    {
                                        if (groupHardwareList != null)
                                        {
                                            // Resolves the device's group, and only a keyboard or
                                            // mouse group is accepted. The group id then sets the
                                            // keyboard or mouse index below.
                                            var maskSetGroup = groupHardwareList.Find(x => ((x.Id == maskSetDevice.GroupId) && ((x.Name == "keyboard") || (x.Name == "mouse"))));
                                            if (maskSetGroup != null)
                                            {
                                                long scanNumber = maskItemSet.ButtonId;
                                                if (deviceName == "mouse")
                                                {
                                                    // Mouse button ids are moved into the mouse region
                                                    // of the shared scan code table. With separator S,
                                                    // button 1 becomes S and button 2 becomes S+1.
                                                    // Keyboard ids index the table directly.
                                                    scanNumber = scanNumber + (byte)KeyboardGamepadSeparators.KEYBOARD_MOUSE_SEPARATOR - 1;
                                                }
                                                if ((maskSetGroup.Name == "keyboard") || (maskSetGroup.Name == "mouse"))
                                                {
                                                    // mouse scan codes is hardcoded as 'keyboard + 248' in our engine 
                                                    if (scanNumber <= KeyScanCodeV2.SCAN_CODE_TABLE.Length - 1) // reverse compatibility
                                                    {
                                                        if ((maskSetGroup.Name == "keyboard") || (maskSetGroup.Name == "mouse"))
                                                        {
                                                            // A group id of 0 sets no family or index, yet the
                                                            // scan code is still stored and the slot is still
                                                            // counted.
                                                            if ((maskSetGroup.Name == "keyboard") && (maskSetGroup.Id > 0))
                                                            {
                                                                newMaskItem.MaskConditions[itemConditionSlotnum].ControllerFamily = ControllerFamily.Keyboard;
                                                                newMaskItem.MaskConditions[itemConditionSlotnum].ControllerFamilyIndex = (byte)(maskSetGroup.Id - 1);
                                                            }
                                                            if ((maskSetGroup.Name == "mouse") && (maskSetGroup.Id > 0))
                                                            {
                                                                newMaskItem.MaskConditions[itemConditionSlotnum].ControllerFamily = ControllerFamily.Mouse;
                                                                newMaskItem.MaskConditions[itemConditionSlotnum].ControllerFamilyIndex = (byte)(maskSetGroup.Id - minMouseId - 1);
                                                            }
                                                            newMaskItem.MaskConditions[itemConditionSlotnum].KeyScanCode = KeyScanCodeV2.SCAN_CODE_TABLE[scanNumber];
                                                            itemConditionSlotnum++;
                                                        }
                                                    }                                                 
                                                }
                                            }
                                        }
                                    }
                                }                                                               
                            }
                            // An item whose accepted conditions do not exceed the threshold is
                            // silently dropped. Its mapping is never read and nothing is added.
                            if (itemConditionSlotnum > (int)DefinedValues.COMPLEX_MASK_VALID_SUBKEYS_NUMBER)
                            {
                                BaseRewasdMapping maskItemMappedKey = null;
                                bool turboFlagFromFile = false;
                                bool toggleFlagFromFile = false;
                                string description = "";

                                // single activator "mode" 
                                if (maskItemMapping.Condition?.Mask?.Activator?.Mode != null)
                                {
                                    // Only HoldUntilRelease changes the macro type here. Other
                                    // modes leave the sequence as created, and a null sequence is
                                    // left alone.
                                    switch (maskItemMapping.Condition?.Mask?.Activator?.Mode.GetValueOrDefault())
                                    {
                                        case Mode.HoldUntilRelease:
                                            {
                                                if (newMaskItem.XBBinding.SingleActivator.MacroSequence != null)
                                                {
                                                    newMaskItem.XBBinding.SingleActivator.MacroSequence.MacroSequenceType = MacroSequenceType.HoldUntilRelease;
                                                }
                                            }
                                            break;

                                    }
                                }
                                // Rumble is read only from the first macro of the mapping.
                                if (maskItemMapping.Macros?.Count > 0)
                                {
                                    if (maskItemMapping.Macros[0].Rumble != null)
                                    {
                                        bool gamepadRumbleExist = true;
                                        uint gamepadRumbleDuration = 0;
                                        byte gamepadRumbleLeftSpeed = 0;
                                        byte gamepadRumbleLeftTriggerSpeed = 0;
                                        byte gamepadRumbleRightSpeed = 0;
                                        byte gamepadRumbleRightTriggerSpeed = 0;

                                        // ReadGamepadRumble fills the locals by reference.
                                        // gamepadRumbleExist starts true, so the block below runs
                                        // unless that call clears it.
                                        ReadGamepadRumble(maskItemMapping.Macros[0].Rumble, ref gamepadRumbleExist, ref gamepadRumbleDuration, ref gamepadRumbleLeftSpeed,
                                            ref gamepadRumbleRightSpeed, ref gamepadRumbleLeftTriggerSpeed, ref gamepadRumbleRightTriggerSpeed);

                                        if (gamepadRumbleExist)
                                        {
                                            // Each motor counts as locally enabled only when its
                                            // speed lies in 1..100. A speed of 0 or above 100
                                            // leaves that motor's flag off.
                                            newMaskItem.XBBinding.SingleActivator.SetIsRumbleLocal((gamepadRumbleLeftSpeed > 0) && (gamepadRumbleLeftSpeed <= 100), (gamepadRumbleRightSpeed > 0) && (gamepadRumbleRightSpeed <= 100),(gamepadRumbleLeftTriggerSpeed > 0) && (gamepadRumbleLeftTriggerSpeed <= 100), (gamepadRumbleRightTriggerSpeed > 0) && (gamepadRumbleRightTriggerSpeed <= 100));

                                            // The stored duration is scaled by 10 and truncated to
                                            // ushort. A stored 50 becomes 500, and 7000 becomes
                                            // 70000, which wraps to 4464.
                                            newMaskItem.XBBinding.SingleActivator.RumbleDuration = (ushort)(gamepadRumbleDuration * 10);

                                            // Zero speeds are not written, so those motors keep
                                            // whatever values the activator already holds.
                                            if (gamepadRumbleLeftSpeed > 0)
                                            {
                                                newMaskItem.XBBinding.SingleActivator.RumbleLeftMotorSpeed = gamepadRumbleLeftSpeed;
                                            }
                                            if (gamepadRumbleRightSpeed > 0)
                                            {
                                                newMaskItem.XBBinding.SingleActivator.RumbleRightMotorSpeed = gamepadRumbleRightSpeed;
                                            }
                                            if (gamepadRumbleLeftTriggerSpeed > 0)
                                            {
                                                newMaskItem.XBBinding.SingleActivator.RumbleLeftTriggerSpeed = gamepadRumbleLeftTriggerSpeed;
                                            }
                                            if (gamepadRumbleRightTriggerSpeed > 0)
                                            {
                                                newMaskItem.XBBinding.SingleActivator.RumbleRightTriggerSpeed = gamepadRumbleRightTriggerSpeed;
                                            }
                                        }
                                    }
                                }


                                // fixing macro sequence... SuppreseOnCollectionChanged will help us
                                if (newMaskItem.XBBinding.SingleActivator.MacroSequence != null)
                                {
                                    // Collection-changed handling stays off while
                                    // ReadSingleActivatorContent fills the sequence. It is
                                    // restored before FixMacroSequenceKeys runs on the complete
                                    // list.
                                    newMaskItem.XBBinding.SingleActivator.MacroSequence.SupressOnCollectionChanged = true;
                                }
                                ReadSingleActivatorContent(ref rewasdJson,
                                                        maskItemMapping,
                                                        newMaskItem.XBBinding.SingleActivator.MacroSequence,
                                                        ref maskItemMappedKey,
                                                        ref turboFlagFromFile,
                                                        ref toggleFlagFromFile,
                                                        ref description);
                                if (newMaskItem.XBBinding.SingleActivator.MacroSequence != null)
                                {
                                    newMaskItem.XBBinding.SingleActivator.MacroSequence.SupressOnCollectionChanged = false;
                                }
                                if (newMaskItem.XBBinding.SingleActivator.MacroSequence != null)
                                {
                                    newMaskItem.XBBinding.SingleActivator.MacroSequence.FixMacroSequenceKeys();
                                }

                                // Turbo, toggle and mapped key are applied only when the mapping
                                // gave a key or a valid macro. A description and the item itself
                                // are kept either way.
                                if ((maskItemMappedKey != null) || ((newMaskItem.XBBinding.SingleActivator.MacroSequence != null) && (newMaskItem.XBBinding.SingleActivator.MacroSequence.IsMacroSequenceValid(false))))
                                {
                                    if (maskItemMappedKey != null)
                                    {
                                        // The key is used only when the sequence exists and is
                                        // empty. `?.Count == 0` is false for a null sequence, and
                                        // a non-empty macro takes precedence over the key.
                                        if (newMaskItem.XBBinding.SingleActivator.MacroSequence?.Count == 0)
                                        {
                                            newMaskItem.XBBinding.SingleActivator.MappedKey = maskItemMappedKey;
                                            newMaskItem.XBBinding.SingleActivator.MacroSequence.MacroSequenceType = MacroSequenceType.HoldUntilRelease;
                                        }
                                    }

                                    newMaskItem.XBBinding.SingleActivator.SetIsTurboLocal(turboFlagFromFile); 
                                    newMaskItem.XBBinding.SingleActivator.SetIsToggleLocal(toggleFlagFromFile);
                                    // The flags are stored twice: through the local setters and in
                                    // the separate compiler fields read elsewhere.
                                    newMaskItem.XBBinding.SingleActivator.turboFlagForCompiler = turboFlagFromFile;
                                    newMaskItem.XBBinding.SingleActivator.toggleFlagForCompiler = toggleFlagFromFile;
                                    if (turboFlagFromFile || toggleFlagFromFile)
                                    {
                                        if (turboFlagFromFile)
                                        {
                                            // Turbo delay is taken from the sequence just filled
                                            // from JSON and cast to uint.
                                            newMaskItem.XBBinding.SingleActivator.TurboDelay = (uint)newMaskItem.XBBinding.SingleActivator.MacroSequence.TurboDelay;
                                        }
                                        // Hack for compiler bug
                                        newMaskItem.XBBinding.SingleActivator.MacroSequence.RepeatCount = 1;
                                        newMaskItem.XBBinding.SingleActivator.MacroSequence.RepeatInterval = 0;
                                    }
                                }
                                if (!string.IsNullOrEmpty(description))
                                {
                                    newMaskItem.XBBinding.SingleActivator.Description = description;
                                }
                                // Conditions are validated before the add, so the collection only
                                // receives items that have been checked.
                                newMaskItem.ValidateInternalConditions();

                                maskItemCollection.Add(newMaskItem);
                                if (newMaskItem.XBBinding.SingleActivator.IsVirtualMappingPresent)
                                {
                                    SomeUnitHasVirtualMapping = true;
                                }
                            }
                        }
                    }
                }
            }
            // Duplicates are checked once for the whole collection, after every item is in place
            // and before notifications resume.
            maskItemCollection.ValidateIsDuplicateToAnotherForChildren();
            maskItemCollection.SuppressNotification = false;
         
            return SomeUnitHasVirtualMapping;
        }


        /// <summary>
        /// Reads all mask layers and returns true when any layer reported a virtual mapping. A null
        /// mask or mapping list is traced and returns false before any layer is touched.
        /// </summary>
        private bool ReadMasksBindingsFromFile(ref RewasdJson rewasdJson, ref MainXBBindingCollectionWrapperCollection bindingsCollections, ref ShiftModificatorDictionary shiftModificators)
        {
            bool SomeUnitHasVirtualMapping = false;
            var maskList = JsonGetMaskList(ref rewasdJson, true);
            if (maskList == null)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_read: reading masks failed", false);
                return false;
            }
            var allMappingList = JsonGetMappingList(ref rewasdJson, true);
            if (allMappingList == null)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_read: reading mappings failed", false);
                return false;
            }

            // Main-layer mappings are exactly those with no shift id.
            var mainMaskMappingList = allMappingList.FindAll(x => x.Condition.ShiftId == null);
            if (ReadBaseMasksBindingCollection(bindingsCollections.MainMaskBindingCollection, ref shiftModificators, ref rewasdJson, ref maskList, ref mainMaskMappingList))
            {
                SomeUnitHasVirtualMapping = true;
            }

            // The 0-based loop index selects JSON ShiftId index+1 and ShiftModificatorNum index.
            // For example, index 2 reads mappings with ShiftId 3 into the collection for
            // (ShiftModificatorNum)2. The loop stops at once if the JSON declares no shifts.
            for (byte shiftId = 0; shiftId < 4; shiftId++)
            {
                if ((rewasdJson.Shifts == null) || (rewasdJson.Shifts.Count <= 0))
                {
                    break;
                }
                var shiftIdMappingList = allMappingList.FindAll(x => x.Condition.ShiftId == (shiftId + 1));
                // A shift with no mappings is skipped, so its mask collection is not modified.
                if (shiftIdMappingList.Count <= 0)
                {
                    continue;
                }
                if (ReadBaseMasksBindingCollection(bindingsCollections.GetShiftMaskBindingCollection((ShiftModificatorNum)shiftId), ref shiftModificators, ref rewasdJson, ref maskList, ref shiftIdMappingList))
                {
                    SomeUnitHasVirtualMapping = true;
                }
            }
            return SomeUnitHasVirtualMapping;
        }

        /// <summary>
        /// Writes the mapping of every valid complex mask item in one layer. Each mapping is keyed
        /// by the counter that was assigned to its condition bit mask when the masks were written.
        /// </summary>
        private void WriteMasksBindingInternal(MaskItemCollection maskItemCollection, ref ShiftModificatorDictionary shiftModificators, bool isShift, ShiftModificatorNum shiftNum = ShiftModificatorNum.Shift1)
        {
            foreach (var item in maskItemCollection)
            {
                // Only items with valid conditions whose relevant count exceeds the complex
                // threshold are written, matching the threshold used when reading.
                if (item.IsMaskConditionsValid && (item.MaskConditions.RelevantItemsCount > (int)DefinedValues.COMPLEX_MASK_VALID_SUBKEYS_NUMBER))
                {
                    uint currentBitMask = GetComplexMaskCounter(item.MaskConditions.MaskItemBitMaskWrapper);
                    // A zero counter means the bit mask has no mask entry, and the item is
                    // skipped.
                    if (currentBitMask > 0)
                    {
                        // additional logic: ignore shift mastbecause of involving shift mask 
                        if (isShift)
                        {
                            // In a shift layer, items whose conditions include the shift's own
                            // activating gamepad button or scan code are skipped and produce no
                            // mapping.
                            if (shiftModificators[shiftNum].IsGamepad && item.MaskConditions.IsGamepadButtonPresent(shiftModificators[shiftNum].GamepadButton))
                            {
                                continue;
                            }
                            if (shiftModificators[shiftNum].IsKeyScanCode && item.MaskConditions.IsKeyScanCodePresent(shiftModificators[shiftNum].KeyScanCode))
                            {
                                continue;
                            }
                        }
                        // Written at index 0 with the mask counter as its condition.
                        WriteGamepadMappedButton(0, item.XBBinding, isShift, shiftNum, true, currentBitMask, true, true, true);
                    }
                }
            }
        }

        /// <summary>
        /// Appends one JSON mask per distinct condition bit mask in the collection and returns
        /// false on the first failed add. maskCounter is shared by reference, so ids continue
        /// across calls. For example, if the main layer uses 1 and 2, Shift1 starts at 3.
        /// </summary>
        private bool WriteMasksInternal(ref List<Mask> jsonMaskList, MaskItemCollection maskItemCollection, ref uint maskCounter, 
            byte keyboardDeviceIndexStart, byte mouseDeviceIndexStart)
        {
            if (jsonMaskList == null)
            {
                return false;
            }
            
            // Local to this call, so identical bit masks are merged within one collection but not
            // across collections.
            List<MaskItemBitMaskWrapper> processedItemMasks = new List<MaskItemBitMaskWrapper>();
            foreach (MaskItem maskItem in maskItemCollection)
            {
                // Is something interesting for masting here for this maskItem as at each enabled slot?
                if (maskItem.IsMaskConditionsValid)
                {
                    // An item yields a mask only when it has something to write: a complex
                    // mapping, a zero rumble or a description.
                    if ((IsComplexMaskMappingExist(maskItem.XBBinding)) || (IsZeroRumbleExist(maskItem.XBBinding)) || (IsComplexMaskDescriptionExist(maskItem.XBBinding)))
                    {
                        // The bit mask is recalculated before the duplicate test, so the
                        // comparison sees the current conditions.
                        maskItem.MaskConditions.RecalculateBitMask();
                        if ((maskItem.MaskConditions.MaskItemBitMaskWrapper.MaskItemBitMaskList.Count > 0) && 
                            (!processedItemMasks.Exists(x => x.Equals(maskItem.MaskConditions.MaskItemBitMaskWrapper))))
                        {
                            // On failure the counter is not advanced and the remaining items in
                            // this collection are not written.
                            if (!JsonAddComplexMask(ref jsonMaskList, maskItem.MaskConditions, maskCounter, keyboardDeviceIndexStart, mouseDeviceIndexStart))
                            {
                                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing complex mask failed", false);
                                return false;
                            }
                            processedItemMasks.Add(maskItem.MaskConditions.MaskItemBitMaskWrapper);
                            maskCounter++;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes mappings for the main layer, then Shift1 to Shift4. Each shift is checked against
        /// its own modificator entry.
        /// </summary>
        private void WriteMasksBinding(ref MainXBBindingCollectionWrapperCollection bindingsCollections, ref ShiftModificatorDictionary shiftModificators)
        {
            WriteMasksBindingInternal(bindingsCollections.MainMaskBindingCollection, ref shiftModificators, false);
            WriteMasksBindingInternal(bindingsCollections.Shift1MaskBindingCollection, ref shiftModificators, true, ShiftModificatorNum.Shift1);
            WriteMasksBindingInternal(bindingsCollections.Shift2MaskBindingCollection, ref shiftModificators, true, ShiftModificatorNum.Shift2);
            WriteMasksBindingInternal(bindingsCollections.Shift3MaskBindingCollection, ref shiftModificators, true, ShiftModificatorNum.Shift3);
            WriteMasksBindingInternal(bindingsCollections.Shift4MaskBindingCollection, ref shiftModificators, true, ShiftModificatorNum.Shift4);
         }

        /// <summary>
        /// Runs WriteMasksInternal over the main and four shift collections in order, returning
        /// false at the first failure. Masks appended before that failure stay in jsonMaskList.
        /// </summary>
        private bool WriteMasks(ref List<Mask> jsonMaskList, ref MainXBBindingCollectionWrapperCollection bindingsCollections, ref uint maskCounter, 
            byte keyboardDeviceIndexStart, byte mouseDeviceIndexStart)
        {
            if (jsonMaskList == null)
            {
                return false;
            }

            if (!WriteMasksInternal(ref jsonMaskList, bindingsCollections.MainMaskBindingCollection, ref maskCounter, keyboardDeviceIndexStart, mouseDeviceIndexStart))
            {
                return false;
            }

            if (!WriteMasksInternal(ref jsonMaskList, bindingsCollections.Shift1MaskBindingCollection, ref maskCounter, keyboardDeviceIndexStart, mouseDeviceIndexStart))
            {
                return false;
            }

            if (!WriteMasksInternal(ref jsonMaskList, bindingsCollections.Shift2MaskBindingCollection, ref maskCounter, keyboardDeviceIndexStart, mouseDeviceIndexStart))
            {
                return false;
            }

            if (!WriteMasksInternal(ref jsonMaskList, bindingsCollections.Shift3MaskBindingCollection, ref maskCounter, keyboardDeviceIndexStart, mouseDeviceIndexStart))
            {
                return false;
            }

            if (!WriteMasksInternal(ref jsonMaskList, bindingsCollections.Shift4MaskBindingCollection, ref maskCounter, keyboardDeviceIndexStart, mouseDeviceIndexStart))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any direction other than the four listed maps to NoMap.
        /// </summary>
        private KeyScanCodeV2 FindKeyScanCodeByMouseDirection(Direction mouseDirection)
        {
            switch (mouseDirection)
            {
                case Direction.Left: return KeyScanCodeV2.MouseXLeft; 
                case Direction.Right: return KeyScanCodeV2.MouseXRight;
                case Direction.Up: return KeyScanCodeV2.MouseYUp;
                case Direction.Down: return KeyScanCodeV2.MouseYDown;
            }
            return KeyScanCodeV2.NoMap;
        }

        /// <summary>
        /// Same mapping as the mouse version but onto wheel scan codes. Unlisted directions give
        /// NoMap.
        /// </summary>
        private KeyScanCodeV2 FindKeyScanCodeByWheelDirection(Direction wheelDirection)
        {
            switch (wheelDirection)
            {
                case Direction.Left: return KeyScanCodeV2.MouseWheelLeft;
                case Direction.Right: return KeyScanCodeV2.MouseWheelRight;
                case Direction.Up: return KeyScanCodeV2.MouseWheelUp;
                case Direction.Down: return KeyScanCodeV2.MouseWheelDown;
            }
            return KeyScanCodeV2.NoMap;
        }

        /// <summary>
        /// Accepts only the four exact, case-sensitive MOUSE_X/MOUSE_Y names. On false, direction
        /// is left as Left and must not be used.
        /// </summary>
        private bool GetMouseDirection(string decription, out Direction direction)
        {
            direction = Direction.Left;
            switch (decription)
            {
                case "MOUSE_X_LEFT": direction = Direction.Left;
                    return true;
                case "MOUSE_X_RIGHT": direction = Direction.Right;
                    return true;
                case "MOUSE_Y_UP": direction = Direction.Up;
                    return true;
                case "MOUSE_Y_DOWN": direction = Direction.Down;
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts only the four exact MOUSE_WHEEL names. On false, direction is left as Left.
        /// </summary>
        private bool GetMouseWheelDirection(string decription, out Direction direction)
        {
            direction = Direction.Left;
            switch (decription)
            {
                case "MOUSE_WHEEL_LEFT": direction = Direction.Left;
                    return true;
                case "MOUSE_WHEEL_RIGHT": direction = Direction.Right;
                    return true;
                case "MOUSE_WHEEL_UP": direction = Direction.Up;
                    return true;
                case "MOUSE_WHEEL_DOWN": direction = Direction.Down;
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Picks a JSON mode for activators outside Single, Long, Double and Triple. Those four,
        /// and any turbo, give Onetime. Start and Release ignore toggle. A Onetime sequence then
        /// gives Repeat when repeatCount &gt; 1, a remaining toggle gives Toggle, and anything else
        /// falls back to Onetime. For example, a Start activator with Onetime, toggle set and
        /// repeat 3 gives Repeat, because the toggle is cleared first.
        /// </summary>
        Mode ConvertMacroSequenceTypeActivator(ActivatorType activatorType, MacroSequenceType macroSequenceType, bool isTurbo, bool isToggle, int repeatCount = 1)
        {
            if ( (activatorType == ActivatorType.Single) || (activatorType == ActivatorType.Long) || (activatorType == ActivatorType.Double) || (activatorType == ActivatorType.Triple) || (isTurbo == true) )
            {
                return Mode.Onetime;
            }
            if ((activatorType == ActivatorType.Start) || (activatorType == ActivatorType.Release))
            {
                isToggle = false;
            }
            if ( (!isTurbo) && (!isToggle) && (macroSequenceType == MacroSequenceType.Onetime) )
            {
                if (repeatCount > 1)
                {
                    return Mode.Repeat;
                }
                return Mode.Onetime;
            }
            if (isToggle)
            {
                return Mode.Toggle;
            }

            return Mode.Onetime;
        }
        bool ConvertMacroSequenceType(ActivatorType activatorType, MacroSequenceType macroSequenceType, out Mode mode, bool isTurbo, bool isToggle, int repeatCount = 1)
        {
            mode = Mode.Onetime;
           
            // Fails when an activator outside Single, Long, Double and Triple asks for
            // HoldUntilRelease or turbo. For example, Start with turbo returns false, while Single
            // with turbo reaches the Turbo case below.
            if ( (activatorType != ActivatorType.Single) && (activatorType != ActivatorType.Long) && (activatorType != ActivatorType.Double) && (activatorType != ActivatorType.Triple) && ( (macroSequenceType == MacroSequenceType.HoldUntilRelease) || (isTurbo == true) ) )
            {
                return false;
            }
            // Without turbo or toggle, HoldUntilRelease maps directly, and Onetime becomes Repeat
            // only when repeatCount > 1. Other sequence types fall through and end as Onetime with
            // true.
            if ((!isTurbo) && (!isToggle))
            {
                switch (macroSequenceType)
                {
                    case MacroSequenceType.HoldUntilRelease:
                        mode = Mode.HoldUntilRelease;
                        return true;

                    case MacroSequenceType.Onetime:
                        if (repeatCount > 1)
                        {
                            mode = Mode.Repeat;
                            return true;
                        }
                        mode = Mode.Onetime;
                        return true;
                }
            }
            // Turbo is tested before toggle, so when both are set the result is Turbo.
            if (isTurbo)
            {
                mode = Mode.Turbo;
                return true;
            }
            if (isToggle)
            {
                mode = Mode.Toggle;
                return true;
            }

            return true;
        }
    }
}
