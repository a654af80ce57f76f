/*
 * Loads a saved configuration document from disk and fills the caller's binding collections and
 * four shift-layer modifiers from it. It also has small readers that return only the schema
 * validity, version or app name. ReadBindingsFromFile drives the flow: it pads the shift
 * dictionary to four slots, parses the file through LoadFromFile, and assigns shift trigger
 * buttons. It then walks gamepads, keyboard groups and mouse groups in that order, feeding each to
 * ReadSettings and a per-device binding reader, and reads masks across all collections last. The
 * parsed document and the shift dictionary are shared by reference with every reader. The gamepad
 * activator and rumble helpers turn JSON mappings into activator bindings and clamped rumble
 * values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalraLia.NET.Common.Utils;
using Manatee.Json;
using Manatee.Json.Schema;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindings.MacroBinding;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtil;
using RewasdJson = reWASDConfigJSON_3_0.RewasdJson;
using Mapping = reWASDConfigJSON_3_0.Mapping;
using Rumble = reWASDConfigJSON_3_0.Rumble;
using ShiftType = reWASDConfigJSON_3_0.ShiftType;

namespace XBEliteWPF.Infrastructure.JSON
{
    public partial class ConfigJSON_3_0
    {
        /// <summary>
        /// Returns true only when at least one gamepad, peripheral or mask reader reports true.
        /// With loadOnlyMetadata set, none of those readers run, so the result stays false even
        /// though virtual settings, per-device settings and shift modifiers are still applied. A
        /// load failure carrying an exception is traced and rethrown. A missing wrapper or binding
        /// collection aborts with false, leaving any devices already read in place.
        /// </summary>
        public bool ReadBindingsFromFile(string fileName, ref MainXBBindingCollectionWrapperCollection bindingsCollections, ref ShiftModificatorDictionary shiftModificators
            , bool loadOnlyMetadata, JsonInfo jsonInfo = null)
        {
            bool result = false;
            // Pads the dictionary up to four shift slots, numbering new ones from the current
            // count; with two entries present, slots 2 and 3 are added. A dictionary already
            // holding more than four entries fails the check below, and the read returns false
            // before the file is opened.
            if (shiftModificators.Count < 4)
            {
                var lastCount = shiftModificators.Count;
                for (var i = 0; i < 4 - lastCount; i++)
                {
                    var shiftModificatorNum = (ShiftModificatorNum) (lastCount + i);
                    shiftModificators.Add(shiftModificatorNum, new ShiftModificator(shiftModificators, shiftModificatorNum));
                }
            }
            if (shiftModificators.Count != 4)
            {
                return false;
            }
            RewasdJson rewasdJson;
            // LoadFromFile has three outcomes: a parsed document; a thrown error, which is traced
            // and rethrown here; or an empty file name, which returns false with no exception, so
            // execution continues with a null document.
            if (!LoadFromFile(fileName, out rewasdJson, out var exception) && exception != null)
            {
                Tracer.TraceException(exception, "ReadBindingsFromFile");
                throw exception;
            }
            if (jsonInfo != null)
            {
                // When the document or a list is missing, the null-conditional count is null and
                // the comparison is false, so the flag keeps the caller's value; flags are only
                // ever raised here, never cleared.
                if (rewasdJson?.Masks?.Count > 0) jsonInfo.IsMaskExist = true;
                if (rewasdJson?.Mappings?.Count > 0) jsonInfo.IsMappingExist = true;
                if (rewasdJson?.UserCommands?.Count > 0) jsonInfo.IsUserCommandExist = true;
            }
            // If the devices section is absent, nothing below runs and the method returns the
            // initial false.
            if (JsonGetDevices(ref rewasdJson, false) != null)
            {
                ReadVirtualDeviceSettings(ref rewasdJson, ref bindingsCollections);
                var deviceList = JsonGetDevicesHardwareList(ref rewasdJson, false);
                var groupsList = JsonGetGroupsHardwareList(ref rewasdJson, false);
                // With an empty or missing hardware device list, only the else branch runs,
                // applying config-wide settings to the first gamepad collection; no bindings or
                // masks are read.
                if (deviceList?.Count > 0)
                {
                    var shiftsList = JsonGetShiftList(ref rewasdJson, true);
                    if (shiftsList?.Count > 0)
                    {
                        // Walks the four shift slots. Only a shift whose trigger set holds exactly
                        // one button is applied, and the trigger's device kind decides whether it
                        // becomes a gamepad button or a scan code. A slot with no matching JSON
                        // shift keeps whatever modifier values it already had.
                        for (int shiftId = 0; shiftId < 4; shiftId++)
                        {
                            // JSON shift ids are 1-based while layer slots are 0-based: layer 0 is
                            // Id 1. The writer leaves unused shifts out, so an id may be absent.
                            var itemShift = shiftsList.Find(u => u.ShiftShift.Id == shiftId + 1)?.ShiftShift;
                            if (itemShift != null)
                            {
                                if (itemShift.Set?.Count == 1)
                                {
                                    var jsonHardwareDev = deviceList.Find(u => u.Id == itemShift.Set[0].DeviceId);
                                    if (jsonHardwareDev != null)
                                    {
                                        // The three name checks are independent string
                                        // comparisons, so a device whose name matches none of them
                                        // leaves the slot unchanged.
                                        if (jsonHardwareDev.Name.ToString() == "gamepad")
                                        {
                                            // Finds the description whose JSON button id equals
                                            // the stored id. The button is assigned only if
                                            // IsShiftModifierable accepts it.
                                            var gamepadButtonDescription = Array.Find(
                                                GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS,
                                                u => u.JsonButtonId == itemShift.Set[0].ButtonId);
                                            if (gamepadButtonDescription.Button.IsShiftModifierable())
                                            {
                                                shiftModificators[(ShiftModificatorNum) shiftId].GamepadButton = gamepadButtonDescription.Button;
                                                // IsToggle is only ever set to true; a non-toggle
                                                // shift does not clear a toggle flag the slot
                                                // already carries.
                                                if (itemShift.Type == ShiftType.Toggle)
                                                    shiftModificators[(ShiftModificatorNum) shiftId].IsToggle = true;
                                            }
                                        }
                                        if (jsonHardwareDev.Name.ToString() == "keyboard")
                                        {
                                            // Keyboard button ids index the scan-code table
                                            // directly; the bound check against the last index
                                            // makes an out-of-range id leave the slot untouched.
                                            if (itemShift.Set[0].ButtonId <= KeyScanCodeV2.SCAN_CODE_TABLE.Length - 1)
                                            {
                                                var keyScanCode = KeyScanCodeV2.SCAN_CODE_TABLE[itemShift.Set[0].ButtonId];
                                                if (keyScanCode.IsShiftModifierable())
                                                {
                                                    shiftModificators[(ShiftModificatorNum) shiftId].KeyScanCode = keyScanCode;
                                                    if (itemShift.Type == ShiftType.Toggle)
                                                        shiftModificators[(ShiftModificatorNum) shiftId].IsToggle = true;
                                                }
                                            }
                                        }
                                        if (jsonHardwareDev.Name.ToString() == "mouse")
                                        {
                                            var scanIdx = itemShift.Set[0].ButtonId;
                                            // Mouse button ids are shifted into the same table by
                                            // 247: id 1 lands at index 248 and id 5 at 252. The
                                            // bound check below then drops ids that would run past
                                            // the table's end.
                                            scanIdx = scanIdx + 248 - 1;
                                            if (scanIdx <= KeyScanCodeV2.SCAN_CODE_TABLE.Length - 1)
                                            {
                                                var keyScanCode = KeyScanCodeV2.SCAN_CODE_TABLE[scanIdx];
                                                if (keyScanCode.IsShiftModifierable())
                                                {
                                                    shiftModificators[(ShiftModificatorNum) shiftId].KeyScanCode = keyScanCode;
                                                    if (itemShift.Type == ShiftType.Toggle)
                                                        shiftModificators[(ShiftModificatorNum) shiftId].IsToggle = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Gamepads are numbered by their order in the device list, not by their JSON
                    // id, so the second "gamepad" entry fills collection 1 whatever its Id.
                    byte gCurrentGamepadNum = 0;
                    foreach (var jsonHardwareDevGamepadExt in deviceList.Where(u => u.Name.ToString() == "gamepad"))
                    {
                        // A null wrapper or a wrapper without a binding collection stops the whole
                        // read with false; collections filled for earlier devices are not rolled
                        // back.
                        var mainXBBindingCollectionWrapper = bindingsCollections.FindGamepadCollection(gCurrentGamepadNum, true);
                        if (mainXBBindingCollectionWrapper == null)
                        {
                            Tracer.TraceWrite("reWASDconfigWrapper_3.0_read: Error. Gamepad wrapper is NULL.", false);
                            return false;
                        }
                        if (mainXBBindingCollectionWrapper.MainXBBindingCollection == null)
                        {
                            Tracer.TraceWrite("reWASDconfigWrapper_3.0_read: Error. Gamepad collection return NULL bindings.", false);
                            return false;
                        }
                        var currentBindings = mainXBBindingCollectionWrapper.MainXBBindingCollection;
                        // JSON device ids are 1-based, so a device with Id 1 is read as device
                        // index 0.
                        ReadSettings((byte) (jsonHardwareDevGamepadExt.Id - 1), ref rewasdJson, ref currentBindings);
                        // ReadSettings runs on every load; binding reading is added only when full
                        // data, not just metadata, is requested.
                        if (!loadOnlyMetadata)
                        {
                            var gamepadPresetResult = ReadGamepadBindingsFromFile(ref rewasdJson, (byte) (jsonHardwareDevGamepadExt.Id - 1), ref currentBindings, ref shiftModificators);
                            // Results are OR-ed, so one device returning true is enough for the
                            // method to report true.
                            result |= gamepadPresetResult;
                        }
                        gCurrentGamepadNum++;
                    }
                    if (groupsList != null)
                    {
                        // Counts only keyboard groups that contain devices; empty groups are
                        // skipped before any collection is claimed, so they never consume a
                        // collection number.
                        byte currentKeyboardNum = 0;
                        foreach (var jsonKeyboardGroupsHardware in groupsList.Where(u => u.Name.ToString() == "keyboard"))
                        {
                            // Every device whose GroupId matches this group is read into the same
                            // collection, so several keyboards in one group merge their bindings.
                            var devicesList = deviceList.Where(u => u.GroupId == jsonKeyboardGroupsHardware.Id).ToList();
                            if (devicesList.Count <= 0) continue;
                            var mainXBBindingCollectionWrapper = bindingsCollections.FindKeyboardCollection(currentKeyboardNum, true);
                            if (mainXBBindingCollectionWrapper == null)
                            {
                                Tracer.TraceWrite("reWASDconfigWrapper_3.0_read: Error. Keyboard wrapper is NULL.", false);
                                return false;
                            }
                            if (mainXBBindingCollectionWrapper.MainXBBindingCollection == null)
                            {
                                Tracer.TraceWrite("reWASDconfigWrapper_3.0_read: Error. Keyboard collection return NULL bindings.", false);
                                return false;
                            }
                            foreach (var jsonHardwareDev in devicesList)
                            {
                                var currentBindings = mainXBBindingCollectionWrapper.MainXBBindingCollection;
                                ReadSettings((byte) (jsonHardwareDev.Id - 1), ref rewasdJson, ref currentBindings);
                                if (!loadOnlyMetadata)
                                {
                                    // The group's Id is passed unchanged while the device Id is
                                    // converted to a 0-based index; false selects the keyboard
                                    // path, and the mouse loop below passes true.
                                    var peripheralResult = ReadPeripheralBindingsFromFile(ref rewasdJson, (byte) jsonKeyboardGroupsHardware.Id
                                        , (byte) (jsonHardwareDev.Id - 1), false, ref currentBindings, ref shiftModificators);
                                    result |= peripheralResult;
                                }
                            }
                            currentKeyboardNum++;
                        }
                        // When no keyboard group had devices, CopyVirtualSettings runs between
                        // gamepad collection 0 and keyboard collection 0, and only if both already
                        // exist, since these lookups pass false.
                        if (currentKeyboardNum == 0)
                        {
                            var gamepadKeyboardMixingCollection = bindingsCollections.FindGamepadCollection(0, false);
                            if (gamepadKeyboardMixingCollection?.MainXBBindingCollection != null)
                            {
                                var keyboardKeyboardMixingCollection = bindingsCollections.FindKeyboardCollection(0, false);
                                if (keyboardKeyboardMixingCollection?.MainXBBindingCollection != null)
                                    XBUtils.CopyVirtualSettings(gamepadKeyboardMixingCollection.MainXBBindingCollection, keyboardKeyboardMixingCollection.MainXBBindingCollection);
                            }
                        }
                        byte currentMouseNum = 0;
                        // Mirrors the keyboard pass: mouse groups without devices are skipped, and
                        // each populated group claims the next mouse collection number.
                        foreach (var jsonMouseGroupsHardware in groupsList.Where(u => u.Name.ToString() == "mouse"))
                        {
                            var devicesList = deviceList.Where(u => u.GroupId == jsonMouseGroupsHardware.Id).ToList();
                            if (devicesList.Count <= 0) continue;
                            var mainXBBindingCollectionWrapper = bindingsCollections.FindMouseCollection(currentMouseNum, true);
                            if (mainXBBindingCollectionWrapper == null)
                            {
                                Tracer.TraceWrite("reWASDconfigWrapper_3.0_read: Error. Mouse wrapper is NULL.", false);
                                return false;
                            }
                            if (mainXBBindingCollectionWrapper.MainXBBindingCollection == null)
                            {
                                Tracer.TraceWrite("reWASDconfigWrapper_3.0_read: Error. Mouse collection return NULL bindings.", false);
                                return false;
                            }
                            foreach (var jsonHardwareDev in devicesList)
                            {
                                var currentBindings = mainXBBindingCollectionWrapper.MainXBBindingCollection;
                                ReadSettings((byte) (jsonHardwareDev.Id - 1), ref rewasdJson, ref currentBindings);
                                if (!loadOnlyMetadata)
                                {
                                    var peripheralResult = ReadPeripheralBindingsFromFile(ref rewasdJson, (byte) jsonMouseGroupsHardware.Id
                                        , (byte) (jsonHardwareDev.Id - 1), true, ref currentBindings, ref shiftModificators);
                                    result |= peripheralResult;
                                }
                            }
                            currentMouseNum++;
                        }
                        // When no mouse group had devices, the same virtual-settings copy runs
                        // between gamepad collection 0 and mouse collection 0.
                        if (currentMouseNum == 0)
                        {
                            var gamepadMixingCollection = bindingsCollections.FindGamepadCollection(0, false);
                            if (gamepadMixingCollection?.MainXBBindingCollection != null)
                            {
                                var mouseMixingCollection = bindingsCollections.FindMouseCollection(0, false);
                                if (mouseMixingCollection?.MainXBBindingCollection != null)
                                    XBUtils.CopyVirtualSettings(gamepadMixingCollection.MainXBBindingCollection, mouseMixingCollection.MainXBBindingCollection);
                            }
                        }
                    }
                    else
                    {
                        // Without a groups section, no keyboard or mouse bindings are read;
                        // keyboard and mouse collection 0 each get CopyVirtualSettings from
                        // gamepad collection 0 if they exist.
                        var gamepadKeyboardMixingCollection = bindingsCollections.FindGamepadCollection(0, false);
                        if (gamepadKeyboardMixingCollection?.MainXBBindingCollection != null)
                        {
                            var keyboardKeyboardMixingCollection = bindingsCollections.FindKeyboardCollection(0, false);
                            if (keyboardKeyboardMixingCollection?.MainXBBindingCollection != null)
                                XBUtils.CopyVirtualSettings(gamepadKeyboardMixingCollection.MainXBBindingCollection, keyboardKeyboardMixingCollection.MainXBBindingCollection);
                            var mouseMixingCollection = bindingsCollections.FindMouseCollection(0, false);
                            if (mouseMixingCollection?.MainXBBindingCollection != null)
                                XBUtils.CopyVirtualSettings(gamepadKeyboardMixingCollection.MainXBBindingCollection, mouseMixingCollection.MainXBBindingCollection);
                        }
                    }
                    if (!loadOnlyMetadata)
                    {
                        // Masks are read after every per-device collection is in place and receive
                        // the whole wrapper collection rather than a single device's bindings.
                        var maskResult = ReadMasksBindingsFromFile(ref rewasdJson, ref bindingsCollections, ref shiftModificators);
                        result |= maskResult;
                    }
                }
                else
                {
                    // Reached only when the device list is empty; ReadConfigSettings is applied to
                    // gamepad collection 0 alone.
                    var gamepadMixingCollection = bindingsCollections.FindGamepadCollection(0, true)?.MainXBBindingCollection;
                    if (gamepadMixingCollection != null)
                        ReadConfigSettings(ref rewasdJson, ref gamepadMixingCollection);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true only when the schema initializes, the file parses as JSON and validation
        /// reports valid. File and parse errors are not caught here and reach the caller.
        /// </summary>
        public bool SchemaValidateConfig(string fileName)
        {
            InitJsonSchema(false);
            if(!JsonSchemaInit) return false;
            FileStream fs = null;
            StreamReader reader = null;
            try
            {
                // Closing the reader and stream, then disposing them again in finally, is harmless
                // for streams; the finally block releases them when opening or reading throws.
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                reader = new StreamReader(fs);
                var input = reader.ReadToEnd();
                reader.Close();
                fs.Close();
                
                var json = JsonValue.Parse(input);
                if (json != null)
                {
                    var validRes = _jsonSchema.Validate(json);
                    // A null validation result counts as invalid.
                    return validRes?.IsValid ?? false;
                }
            }
            finally
            {
                fs?.Dispose();
                reader?.Dispose();
            }

            return false;
        }

        /// <summary>
        /// Returns 0 when loading throws, and when an empty file name leaves the document null,
        /// because the null-conditional comparison is then false. A version that is not positive
        /// also yields 0.
        /// </summary>
        public double GetVersionFromFile(string fileName)
        {
            RewasdJson rewasdJson;
            // Unlike ReadBindingsFromFile, a load exception is swallowed here and reported only as
            // version 0.
            if (!LoadFromFile(fileName, out rewasdJson, out var exception) && exception != null)
            {
                return 0;
            }
            return rewasdJson?.SchemaVersion > 0 ? rewasdJson.SchemaVersion : 0;
        }

        /// <summary>
        /// Returns an empty string when loading throws or when the config has no app name. An empty
        /// file name passes a null document on to JsonGetConfig.
        /// </summary>
        public string GetAppNameFromFile(string fileName)
        {
            string configName = "";
            RewasdJson rewasdJson;
            if (!LoadFromFile(fileName, out rewasdJson, out var exception) && exception != null)
            {
                return "";
            }

            var config = JsonGetConfig(ref rewasdJson, false);
            if (!string.IsNullOrEmpty(config?.AppName))
                configName = config.AppName;
            return configName;
        }

        /// <summary>
        /// Wraps the throwing overload for callers that must tell three cases apart. An empty or
        /// null name gives false with no exception. A failed read or parse gives false with the
        /// caught exception. Success gives true with the parsed document.
        /// </summary>
        private bool LoadFromFile(string fileName, out RewasdJson rewasdJson, out Exception exception)
        {
            exception = null;
            rewasdJson = null;
            if (!string.IsNullOrEmpty(fileName))
            {
                try
                {
                    rewasdJson = LoadFromFile(fileName);
                }
                catch (Exception ex)
                {
                    exception = ex;
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the whole file as text with StreamReader's default UTF-8 decoding and BOM
        /// detection, then deserializes it with RewasdJson.FromJson. Any open, read or parse error
        /// propagates to the wrapper above.
        /// </summary>
        private RewasdJson LoadFromFile(string fileName)
        {
            FileStream fs = null;
            StreamReader reader = null;
            try
            {
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                reader = new StreamReader(fs);
                var input = reader.ReadToEnd();
                reader.Close();
                fs.Close();
                return RewasdJson.FromJson(input);
            }
            finally
            {
                fs?.Dispose();
                reader?.Dispose();
            }
        }

        /// <summary>
        /// Builds the Single activator for one gamepad button from one mapping, storing it into
        /// bindings[button] only when there is a mapping or a valid macro. Turbo and toggle flags
        /// from the JSON are copied into both the local setters and the compiler fields.
        /// </summary>
        private void ReadGemapadButtonSingleActivator(ref RewasdJson rewasdJson, ref BaseXBBindingCollection bindings, Mapping mapping
            , GamepadButton button, GamepadButtonDescription curButtonDescription, string mappingDescription)
        {
            BaseRewasdMapping rewasdMapping = null;
            MacroSequence macroSequence = null;
            bool turboFlag = false, toggleFlag = false;
            // ReadSingleActivator fills the macro, mapping, turbo and toggle values by reference
            // and may replace mappingDescription.
            ReadSingleActivator(ref rewasdJson, mapping, button, ref macroSequence, ref rewasdMapping, ref turboFlag, ref toggleFlag, ref mappingDescription);
            // Keys are fixed before the validity check, so validation sees the corrected sequence.
            macroSequence?.FixMacroSequenceKeys();
            // A mapping alone is enough to create the binding even when no macro was produced; a
            // macro without a mapping must pass IsMacroSequenceValid.
            if (rewasdMapping != null || (macroSequence != null && macroSequence.IsMacroSequenceValid(false)))
            {
                bindings[button].ActivatorXBBindingDictionary[ActivatorType.Single] = new ActivatorXBBinding(curButtonDescription.Button,
                    ActivatorType.Single, macroSequence, rewasdMapping, mappingDescription);
                //По умолчанию, если мап один - то делаем синхронным (HoldUntilRelease)
                if (rewasdMapping != null && macroSequence?.Count == 0)
                {
                    // When macroSequence is null, the null-conditional Count comparison is false,
                    // so the sequence type is left as constructed.
                    bindings[button].ActivatorXBBindingDictionary[ActivatorType.Single].MacroSequence.MacroSequenceType = MacroSequenceType.HoldUntilRelease;
                }
                bindings[button].SingleActivator.SetIsTurboLocal(turboFlag);
                bindings[button].SingleActivator.SetIsToggleLocal(toggleFlag);
                bindings[button].SingleActivator.turboFlagForCompiler = turboFlag;
                bindings[button].SingleActivator.toggleFlagForCompiler = toggleFlag;
                // Turbo or toggle forces a single repeat with no interval. TurboDelay is copied
                // only for turbo with a macro, so a toggle-only binding keeps its existing delay.
                if (turboFlag | toggleFlag)
                {
                    if (turboFlag && macroSequence != null)
                        bindings[button].SingleActivator.TurboDelay = (uint) macroSequence.TurboDelay;
                    bindings[button].SingleActivator.MacroSequence.RepeatCount = 1;
                    bindings[button].SingleActivator.MacroSequence.RepeatInterval = 0;
                }
            }
            // A non-empty description overwrites the one given to the constructor on the Single
            // entry.
            if (!string.IsNullOrEmpty(mappingDescription))
            {
                bindings[button].ActivatorXBBindingDictionary[ActivatorType.Single].Description = mappingDescription;
            }
        }

        /// <summary>
        /// Handles every non-Single activator for one button: for each activator type it takes the
        /// matching mapping from the list and stores a binding when its macro is valid. A null
        /// mapping list does nothing.
        /// </summary>
        private void ReadGamepadButtonOtherActivators(ref RewasdJson rewasdJson, ref BaseXBBindingCollection bindings, List<Mapping> mappings
            , GamepadButton button, GamepadButtonDescription curButtonDescription)
        {
            if (mappings == null) return;
            // Every ActivatorType value is visited, but only Long, Double, Triple, Start and
            // Release get a lookup; any other value keeps a null mapping and is skipped.
            foreach (ActivatorType activatorType in Enum.GetValues(typeof( ActivatorType)))
            {
                BaseRewasdMapping rewasdMapping = null;
                MacroSequence macroSequence = null;
                bool turboFlag = false, toggleFlag = false;
                Mapping noSingleMapping = null;
                string noSingleActivatorDescription = "";
                switch (activatorType)
                {
                    case ActivatorType.Long:
                        // Find returns the first mapping whose nested activator type matches, so
                        // later mappings of the same type are ignored; a missing Condition, Mask
                        // or Activator compares as no match.
                        noSingleMapping = mappings.Find(x => x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Long);
                        break;
                    case ActivatorType.Double:
                        noSingleMapping = mappings.Find(x => x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Double);
                        break;
                    case ActivatorType.Triple:
                        noSingleMapping = mappings.Find(x => x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Triple);
                        break;
                    case ActivatorType.Start:
                        noSingleMapping = mappings.Find(x => x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Start);
                        break;
                    case ActivatorType.Release:
                        noSingleMapping = mappings.Find(x => x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Release);
                        break;
                }
                if (noSingleMapping != null && activatorType != ActivatorType.Single)
                {
                    ReadOtherActivators(ref rewasdJson, activatorType, noSingleMapping, button
                        , ref macroSequence, ref rewasdMapping, ref turboFlag, ref toggleFlag, ref noSingleActivatorDescription);
                    macroSequence?.FixMacroSequenceKeys();
                    // Unlike the Single path, a mapping without a valid macro sequence does not
                    // create a binding here.
                    if (macroSequence != null && macroSequence.IsMacroSequenceValid(false))
                    {
                        bindings[button].ActivatorXBBindingDictionary[activatorType] = new ActivatorXBBinding(curButtonDescription.Button,
                            activatorType, macroSequence, rewasdMapping, noSingleActivatorDescription);
                        bindings[button].ActivatorXBBindingDictionary[activatorType].SetIsTurboLocal(turboFlag);
                        bindings[button].ActivatorXBBindingDictionary[activatorType].SetIsToggleLocal(toggleFlag);
                        bindings[button].ActivatorXBBindingDictionary[activatorType].turboFlagForCompiler = turboFlag;
                        bindings[button].ActivatorXBBindingDictionary[activatorType].toggleFlagForCompiler = toggleFlag;
                        if (turboFlag | toggleFlag)
                        {
                            // TurboDelay is copied only for turbo on Long, Double or Triple; Start
                            // and Release keep their delay but still get repeat count 1 and
                            // interval 0.
                            if ((turboFlag && activatorType == ActivatorType.Long) ||
                                (turboFlag && activatorType == ActivatorType.Double) ||
                                (turboFlag && activatorType == ActivatorType.Triple))
                                bindings[button].ActivatorXBBindingDictionary[activatorType].TurboDelay = (uint) macroSequence.TurboDelay;
                            bindings[button].ActivatorXBBindingDictionary[activatorType].MacroSequence.RepeatCount = 1;
                            bindings[button].ActivatorXBBindingDictionary[activatorType].MacroSequence.RepeatInterval = 0;
                        }
                    }
                    // A description alone (the macro rejected above) still gets its activator.
                    if (!string.IsNullOrEmpty(noSingleActivatorDescription))
                    {
                        // A description-only activator is created with the possibly null macro and
                        // no mapping, then given the description.
                        if (!bindings[button].ActivatorXBBindingDictionary.ContainsKey(activatorType))
                        {
                            bindings[button].ActivatorXBBindingDictionary[activatorType] = new ActivatorXBBinding(curButtonDescription.Button, activatorType, macroSequence, null, "");
                        }
                        bindings[button].ActivatorXBBindingDictionary[activatorType].Description = noSingleActivatorDescription;
                    }
                }
            }
        }

        /// <summary>
        /// Converts a JSON rumble block into a duration capped at 255 and four amplitudes capped at
        /// 100. For example, duration 500 with left motor 150 and no other amplitudes gives 255,
        /// 100 and zeros. isZeroRumble is only ever cleared, never set, so the caller's value
        /// survives a non-zero rumble.
        /// </summary>
        private void ReadGamepadRumble(Rumble rumble, ref bool isZeroRumble
            , ref uint rumbleDuration, ref byte rumbleLeftMotorSpeed, ref byte rumbleRightMotorSpeed
            , ref byte rumbleLeftTriggerSpeed, ref byte rumbleRightTriggerSpeed)
        {
            // All five outputs start at zero, so any field missing from the JSON reads as 0.
            rumbleLeftTriggerSpeed = 0;
            rumbleRightTriggerSpeed = 0;
            rumbleLeftMotorSpeed = 0;
            rumbleRightMotorSpeed = 0;
            rumbleDuration = 0;
            if (rumble != null)
            {
                if (rumble.Duration != null)
                {
                    // Durations above 255 are clamped to 255 below.
                    rumbleDuration = Convert.ToUInt32(rumble.Duration);
                    // The flag is cleared for a zero duration, a missing duration, a missing
                    // rumble block, or four zero amplitudes; each case is checked separately
                    // below.
                    if (rumbleDuration == 0) isZeroRumble = false;
                    if (rumbleDuration > 255) rumbleDuration = 255;
                    if (rumble.Amplitude != null)
                    {
                        if (rumble.Amplitude.Motor?.Left != null)
                        {
                            // Each amplitude is read only when present and then capped at 100, so
                            // 150 becomes 100 while an absent value stays 0.
                            rumbleLeftMotorSpeed = Convert.ToByte(rumble.Amplitude.Motor?.Left ?? 0);
                            if (rumbleLeftMotorSpeed > 100) rumbleLeftMotorSpeed = 100;
                        }
                        if (rumble.Amplitude.Motor?.Right != null)
                        {
                            rumbleRightMotorSpeed = Convert.ToByte(rumble.Amplitude.Motor?.Right ?? 0);
                            if (rumbleRightMotorSpeed > 100) rumbleRightMotorSpeed = 100;
                        }
                        if(rumble.Amplitude.Trigger?.Left != null)
                        {
                            rumbleLeftTriggerSpeed = Convert.ToByte(rumble.Amplitude.Trigger?.Left ?? 0);
                            if (rumbleLeftTriggerSpeed > 100) rumbleLeftTriggerSpeed = 100;
                        }
                        if (rumble.Amplitude.Trigger?.Right != null)
                        {
                            rumbleRightTriggerSpeed = Convert.ToByte(rumble.Amplitude.Trigger?.Right ?? 0);
                            if (rumbleRightTriggerSpeed > 100) rumbleRightTriggerSpeed = 100;
                        }
                        // Checked after capping; four zero amplitudes clear the flag even when the
                        // duration is non-zero.
                        if (rumbleLeftTriggerSpeed == 0 && rumbleRightTriggerSpeed == 0
                            && rumbleLeftMotorSpeed == 0 && rumbleRightMotorSpeed == 0)
                            isZeroRumble = false;
                    }
                    else
                    {
                        // A duration without an amplitude block defaults both motors to 80 and
                        // leaves the triggers at 0: duration 500 gives 255 with motors 80 and 80.
                        // A zero duration leaves everything at 0.
                        if (rumbleDuration > 0)
                        {
                            rumbleLeftMotorSpeed = 80;
                            rumbleRightMotorSpeed = 80;
                        }
                    }
                }
                else
                {
                    isZeroRumble = false;
                }
            }
            else
            {
                isZeroRumble = false;
            }
        }
    }
}
