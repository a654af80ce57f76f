/*
 * Compiles one saved controller config into a slot of a controller profile structure, along with
 * the macro bytes that slot needs. The config is parsed through the config file service, and a few
 * registry settings are read. The code then checks whether any binding targets a virtual gamepad
 * and runs CompileModeManager. After that it makes five passes over the connected controller
 * records: one main pass and four shift-modifier passes. In each pass, gamepads go to the gamepad
 * compilers and keyboards and mice go to the peripheral compilers. All of these write into the
 * same profile and share the macro counter, the macro index, the macro byte list and the feature
 * flags by ref. Finally the collected macro bytes are copied into the profile's macro table at the
 * starting index the caller passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;
using JalraLia.NET.Common.Utils;
using XBEliteWPF.Utils.XBUtil;
using XBEliteWPF.Services.Interfaces;
using static XBEliteWPF.Services.GamepadService;

namespace XBEliteWPF.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Returns true only when parsing, every fatal compile step and the final macro copy all
        /// succeed. controllerProfile is changed in place even on failure, so the caller should
        /// discard it when false comes back. initSlotMacroIndex is both where this slot's macros
        /// start in the shared table and the base that macroIndex counts from. slotMacroList
        /// receives the macro byte arrays the helpers produce, in the order they were built.
        /// </summary>
        public static bool CompileConfigToControllerProfileSlot(
            ref IConfigFileService configFileService,
            ref BelsaZo.REWASD_CONTROLLER_PROFILE controllerProfile,
            ref uint macroCounter,
            Slot slot,
            string configPath,
            out bool needMacroFeature,
            out bool needAdvancedMappingFeature,
            out bool needRapidFireFeature,
            out uint totalMacroSizeError,
            out List<byte[]> slotMacroList,
            uint initSlotMacroIndex,
            LicenseData licenseData,
            out bool shouldCancelApply,
            out bool shouldReloadConfig,
            bool sendStatistics = false,
            ControllerProfileInfoCollection[] controllerInfos = null,
            List<Tuple<ulong, uint>> duplicateGamepadCollection = null,
            bool showGuiMessages = true)
        {
            // Passed by ref to CompilePeripheral and CompilePeripheralShift in every pass, so
            // peripheral compiles across all modes share one allocation state. Its CurrentIndex is
            // logged in the closing trace block.
            var virtual_global_buttons = new VirtualGlobalButtonsDictionary();

            // Every out parameter is assigned before the first return, because the parse-failure
            // and cancel paths leave the method early.
            shouldCancelApply = false;
            shouldReloadConfig = false;

            // One MacroInfo accumulates across complex masks, gamepads and peripherals in every
            // pass. At the end it is handed to the statistics event as the real gamepad mask.
            var realGamepadMask = new MacroInfo();
            var isUserMacroExists = false;

            // These start false and are only ever raised by the helpers through ref, or by the
            // shift-modifier code below. They tell the caller which features the compiled config
            // needs.
            needMacroFeature = false;
            needAdvancedMappingFeature = false;
            needRapidFireFeature = false;
            totalMacroSizeError = 0;

            // A missing registry value defaults to 1, so LED output and paddle locking stay on
            // unless the stored value converts to false.
            var enableControllerLED = Convert.ToBoolean(RegistryHelper.GetValue("Config", "EnableControllerLED", 1));

            var disablePaddlesOnLocked = Convert.ToBoolean(RegistryHelper.GetValue("Config", "DisablePaddlesOnLocked", 1));

            // logPrefix is never emptied, only extended. Every later IsNullOrEmpty(logPrefix)
            // check therefore passes, and all tagged trace lines are written.
            var logPrefix = " - Apply";
            var outDir = Path.GetDirectoryName(configPath);

            // This adds a readable tag to the log prefix for configs stored as
            // <name>\Controller\<profile>. Take outDir "D:\a\Game\Controller" and file "Profile"
            // with the checked extension. Then folder is "D:\a\Game\Controller\Profile", and the
            // prefix becomes " - Apply [Game - Profile]".
            if (configPath.EndsWith(".rewasd") && !string.IsNullOrEmpty(outDir))
            {
                var folder = Path.Combine(outDir, Path.GetFileNameWithoutExtension(configPath));

                if (!string.IsNullOrEmpty(folder))
                {
                    // Only backslashes are split on, so a path that uses forward slashes never
                    // gets the tag.
                    var folderParse = folder.Split('\\');

                    // More than three segments are required, so both the -1 and -3 offsets exist.
                    // The segment just before the profile name must be exactly "Controller", with
                    // that case.
                    if (folderParse.Length > 3 &&
                        !string.IsNullOrEmpty(folderParse[folderParse.Length - 1]) &&
                        !string.IsNullOrEmpty(folderParse[folderParse.Length - 3]) &&
                        folderParse[folderParse.Length - 2] == "Controller")
                    {
                        logPrefix += $" [{folderParse[folderParse.Length - 3]} - {folderParse[folderParse.Length - 1]}]";
                    }
                }
            }

            // Each helper call below appends the macro byte arrays it builds. The list is
            // flattened and copied into controllerProfile.Macros only after all passes have
            // finished.
            slotMacroList = new List<byte[]>();

            // Helpers advance macroIndex through ref as they emit macros, so it always points at
            // the next free byte after initSlotMacroIndex.
            var macroIndex = initSlotMacroIndex;

            // These start as default collections and are filled in place by ParseConfigFile
            // through ref. Every exit after this point except the cancel path releases them with
            // FreeBindingsCollection.
            var mainBindingCollectionWrapperCollection = XBUtils.CreateDefaultCollectionXBBindingWrappers();

            var modifiersCollection = XBUtils.CreateDefaultShiftModificatorsCollection();

            // These flags are set once and read in every later pass. hasMouseToStick, hasTouchpad
            // and hasAnalogTriggersPresent are raised only by helpers and are reported to
            // statistics at the end.
            var isVirtualGamepadMappingExists = false;
            var hideOriginalControllerOnVirtualCreation = false;
            var sendToVirtualGamepad = false;
            var hasMouseToStick = false;
            var hasTouchpad = false;
            var hasAnalogTriggersPresent = false;

            ControllerTypeEnum[] controllerTypes;
            // Without controller records, a fixed array of 15 default entries stands in. That
            // keeps the later counts and bitmask helpers working on an array of the usual length.
            if (controllerInfos != null)
            {
                controllerTypes = controllerInfos.GetControllerTypes();
            }
            else
            {
                controllerTypes = new ControllerTypeEnum[15];
            }

            // The result goes to CompileGamepad and CompileGamepadShift as joyconPair. It is
            // computed once and reused in every pass.
            bool isPairJoycon = IsJoyconPair(controllerInfos: ref controllerInfos);

            if (!string.IsNullOrEmpty(logPrefix))
            {
                Tracer.TraceWriteTag(logPrefix, ">>>>>>>>>>>>>>>>>>>>>>>>>>>");
                // The tagged trace opens with a marker line and the config path. The closing block
                // near the end writes the matching "<<<" marker.
                Tracer.TraceWriteTag(logPrefix, "Config path: \"" + configPath + "\"");
                Tracer.TraceWriteTag(logPrefix, "reWASD version: 5.4.0.2368");
            }

            // ParseConfigFile fills configMode. Its IsMappingExist, IsUserCommandExist and
            // IsMaskExist flags later choose the featureFlags value passed to the virtual-gamepad
            // compile.
            var configMode = new JsonInfo();

            // The config file is parsed into the two collections. On failure the bindings are
            // released and false is returned before anything is written into controllerProfile.
            if (!configFileService.ParseConfigFile(
                configPath,
                ref mainBindingCollectionWrapperCollection,
                ref modifiersCollection,
                out _,
                true,
                configMode))
            {
                if (!string.IsNullOrEmpty(logPrefix))
                {
                    Tracer.TraceWriteTag(logPrefix, "ParseConfigFile failed");
                }

                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: ParseConfigFile failed");

                MainXBBindingCollectionWrapperCollection.FreeBindingsCollection(ref mainBindingCollectionWrapperCollection);
                return false;
            }
            else
            {
                if (!string.IsNullOrEmpty(logPrefix))
                {
                    Tracer.TraceWriteTag(logPrefix, "ParseConfigFile return success");
                }
            }

            // The unmapped-mouse warning is offered only when GUI messages are allowed and the
            // connected records include both a mouse family and a keyboard family. A mouse on its
            // own, or a keyboard on its own, never triggers it.
            if (showGuiMessages && controllerInfos != null)
            {
                if (controllerInfos.Any(x => x.ControllerFamily.IsMouse()))
                {
                    if (controllerInfos.Any(x => x.ControllerFamily.IsKeyboard()))
                    {
                        // The warning may change the parsed collections through ref. It reports
                        // through two out flags whether to cancel or to reload the config.
                        TryShowUnmappedMouseWarning(
                            configPath: configPath,
                            ref mainBindingCollectionWrapperCollection,
                            shiftModificators: ref modifiersCollection,
                            licenseData: licenseData,
                            traceWriteTag: logPrefix,
                            shouldCancelApply: out shouldCancelApply,
                            shouldReloadConfig: out shouldReloadConfig);


                        // A cancel ends the apply with false right away. shouldCancelApply and
                        // shouldReloadConfig stay set for the caller to act on.
                        if (shouldCancelApply)
                        {
                            Tracer.TraceWriteTag(logPrefix, "TryShowUnmappedMouseWarning return shouldCancelApply");

                            return false;
                        }
                    }
                }
            }

            // A collection-level gamepad binding marks virtual mapping as present even when no
            // single wrapper has one. Because the flag is already true, the loop below then sets
            // VirtualType for every wrapper.
            if (mainBindingCollectionWrapperCollection.IsBoundToGamepad)
            {
                isVirtualGamepadMappingExists = true;
            }

            // isVirtualGamepadMappingExists is never reset inside this loop. Once one wrapper sets
            // it, the switch below runs again for every later wrapper, always with the same
            // collection-level VirtualGamepadType.
            foreach (var mainBindingCollectionWrapper in mainBindingCollectionWrapperCollection)
            {
                var mainBindingCollection = mainBindingCollectionWrapper.MainXBBindingCollection;

                if (mainBindingCollection.HasVirtualGamepadMapping ||
                    mainBindingCollection.HasMaskVirtualGamepadMapping ||
                    mainBindingCollection.HasControllerBindingsVirtualGamepadMapping)
                {
                    isVirtualGamepadMappingExists = true;
                }
                else
                {
                    // Shift collections are scanned only when the main collection has no virtual
                    // mapping. The first shift collection that has one is enough.
                    foreach (var shiftXBBindingCollection in mainBindingCollection.ShiftXBBindingCollections)
                    {
                        if (shiftXBBindingCollection.HasVirtualGamepadMapping || shiftXBBindingCollection.HasMaskVirtualGamepadMapping || shiftXBBindingCollection.HasControllerBindingsVirtualGamepadMapping)
                        {
                            isVirtualGamepadMappingExists = true;
                            break;
                        }
                    }
                }

                if (isVirtualGamepadMappingExists)
                {
                    // One VirtualGamepadType case writes VirtualType 1 and the other writes 7.
                    switch (mainBindingCollectionWrapperCollection.VirtualGamepadType)
                    {
                        case VirtualGamepadType.Xbox360:
                            controllerProfile.VirtualType = 1;
                            break;
                        case VirtualGamepadType.SonyDualshock4:
                            controllerProfile.VirtualType = 7;
                            break;
                        default:
                            // Any other VirtualGamepadType throws when virtual mapping exists, so
                            // the exception leaves this method without returning false.
                            throw new ArgumentOutOfRangeException();
                    }

                    // A missing value defaults to 1, so the physical controller is hidden whenever
                    // a virtual gamepad is created unless the registry turns this off.
                    hideOriginalControllerOnVirtualCreation = Convert.ToBoolean(RegistryHelper.GetValue("Config", "HidePhysicalControllerOnVirtualCreation", 1));
                }
            }

            if (!string.IsNullOrEmpty(logPrefix))
            {
                var virtualGamepadMappingStr = isVirtualGamepadMappingExists ? "exist" : "not exist";
                var hideOriginalGamepadStr = hideOriginalControllerOnVirtualCreation ? "true" : "false";

                Tracer.TraceWriteTag(logPrefix, $"VirtualGamepadMapping: {virtualGamepadMappingStr}");
                Tracer.TraceWriteTag(logPrefix, $"HideOriginalGamepad: {hideOriginalGamepadStr}");
                if (isVirtualGamepadMappingExists)
                {
                    var virtualGamepadTypeStr = mainBindingCollectionWrapperCollection.VirtualGamepadType ==
                                                VirtualGamepadType.SonyDualshock4
                        ? "virtual DS4"
                        : "virtual Xbox360";
                    Tracer.TraceWriteTag(logPrefix, $"VirtualGamepadType: {virtualGamepadTypeStr}");
                }

                Tracer.TraceWriteTag(logPrefix, "");
                // Only modifiers with IsSet are logged. The number is one-based, so
                // ShiftModificatorNum 0 appears as "ShiftModificator 1". If a modifier is both a
                // gamepad button and a key scan code, the scan-code text wins because it is
                // assigned second. A toggle modifier gets " Toggle" appended to either text.
                foreach (KeyValuePair<ShiftModificatorNum, ShiftModificator> pair in modifiersCollection.Where(x => x.Value.IsSet))
                {
                    var typeDescription = "";
                    if (pair.Value.IsGamepad)
                    {
                        typeDescription = $"Gamepad [{XBUtils.GetGamepadButtonDescription(pair.Value.GamepadButton)}]";
                    }

                    if (pair.Value.IsKeyScanCode)
                    {
                        // The scan code is shown as its two-digit hex index followed by its
                        // description.
                        typeDescription = $"Peripheral [{string.Format("0x{0:X2} - {1}]", KeyScanCodeV2.GetIndex(pair.Value.KeyScanCode), pair.Value.KeyScanCode.Description)}";
                    }

                    if (pair.Value.IsToggle)
                    {
                        typeDescription += " Toggle";
                    }

                    Tracer.TraceWriteTag(logPrefix, $"ShiftModificator {(int)pair.Value.ShiftModificatorNum + 1}: {typeDescription}");
                }

                Tracer.TraceWriteTag(logPrefix, "");
            }

            // Mode data for the whole profile is compiled once, before any controller pass. It
            // uses the same counter, size error, macro list and macro index that the passes
            // continue from. Failure is fatal.
            if (!CompileModeManager(ref controllerProfile, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref macroIndex))
            {
                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompileModeManager failed");

                MainXBBindingCollectionWrapperCollection.FreeBindingsCollection(ref mainBindingCollectionWrapperCollection);
                return false;
            }

            // The shift compilers add button indexes here through clearShiftModifier. After all
            // passes, each recorded button gets PressMacro 8.
            var shiftModifiersIndexesUsedInButtonsSample = new List<int>();

            // i = 0 is the main pass. i = 1 to 4 are the shift passes, and each reads modifier
            // (ShiftModificatorNum)(i - 1). The main block runs only for i == 0 and the shift
            // block only for i >= 1, so each pass runs exactly one of the two.
            for (var i = 0; i <= 4; i++)
            {
                // sampleControllerIndex is the controller's position in the profile's
                // per-controller bit masks. The three family indexes count how many gamepad,
                // keyboard or mouse binding collections have been used so far. All four are reset
                // after each pass.
                byte sampleControllerIndex = 0;
                byte gamepadControllerIndex = 0;
                byte keyboardControllerIndex = 0;
                byte mouseControllerIndex = 0;
                if (i == 0)
                {
                    if (!string.IsNullOrEmpty(logPrefix))
                    {
                        Tracer.TraceWriteTag(logPrefix, "---");
                        Tracer.TraceWriteTag(logPrefix, "\"Compile Main\"");
                    }

                    // With no controller records, the main pass compiles nothing per controller.
                    // Only the mode data from CompileModeManager and the merged macros remain.
                    if (controllerInfos != null && controllerInfos.Length > 0)
                    {
                        // Complex mask bindings are compiled before any single controller, with
                        // modeIndex -1 for the main pass.
                        if (!CompileComplexMasks(
                            ref controllerInfos,
                            ref controllerProfile,
                            ref mainBindingCollectionWrapperCollection,
                            mainBindingCollectionWrapperCollection.MainMaskBindingCollection,
                            ref macroCounter,
                            modeIndex: i - 1,
                            ref needMacroFeature,
                            ref needRapidFireFeature,
                            ref needAdvancedMappingFeature,
                            ref totalMacroSizeError,
                            ref slotMacroList,
                            ref macroIndex,
                            ref isUserMacroExists,
                            licenseData: licenseData,
                            macroInfo: ref realGamepadMask,
                            traceWriteTag: logPrefix))
                        {
                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompileComplexMasks failed");

                            MainXBBindingCollectionWrapperCollection.FreeBindingsCollection(ref mainBindingCollectionWrapperCollection);
                            return false;
                        }

                        // Records are handled in array order. That order fixes which
                        // sampleControllerIndex and family index each controller receives.
                        foreach (var controllerInfo in controllerInfos)
                        {
                            // Once 15 controller positions are used, later records are skipped,
                            // because the bit masks below shift 1 by this index into a ushort.
                            if (sampleControllerIndex < 15)
                            {
                                ///////////////////////////////////////////////////////////////////////////
                                // Gamepad
                                ///////////////////////////////////////////////////////////////////////////
                                #region Gamepad

                                if (controllerInfo.ControllerFamily == ControllerFamily.Gamepad)
                                {
                                    if (!string.IsNullOrEmpty(logPrefix))
                                    {
                                        Tracer.TraceWriteTag(logPrefix, "");
                                        Tracer.TraceWriteTag(logPrefix, "--- Gamepad ---");
                                        Tracer.TraceWriteTag(logPrefix, "");
                                        Tracer.TraceWriteTag(logPrefix, $"ControllerIndex: {sampleControllerIndex}");
                                    }

                                    // These defaults apply when the record has no gamepad-type
                                    // profile entry. In that case currentControllerType stays
                                    // Unknown.
                                    MainXBBindingCollection currentCollection = null;
                                    var currentControllerId = 0UL;
                                    var currentControllerType = ControllerTypeEnum.Unknown;
                                    var analogTriggersPresent = true;
                                    var triggerRumbleMotorPresent = false;
                                    var gyroOrAccelPresent = true;
                                    var touchpadPresent = false;
                                    var isCommonProfileUsed = false;

                                    // Only the first profile entry whose type is a gamepad is
                                    // used. Its id, type and hardware capabilities drive every
                                    // compile step for this record.
                                    foreach (var controllerProfileInfo in controllerInfo.ControllerProfileInfos)
                                    {
                                        if (controllerProfileInfo.ControllerType.IsGamepad())
                                        {
                                            if (!string.IsNullOrEmpty(logPrefix))
                                            {
                                                Tracer.TraceWriteTag(logPrefix, $"ControllerType: \"{controllerProfileInfo.ControllerType.GetDescription()}\"");
                                                Tracer.TraceWriteTag(logPrefix, $"Id: 0x{controllerProfileInfo.Id:X} / {controllerProfileInfo.Id}");
                                            }
                                            currentControllerId = controllerProfileInfo.Id;
                                            currentControllerType = controllerProfileInfo.ControllerType;
                                            analogTriggersPresent = controllerProfileInfo.AnalogTriggersPresent;
                                            triggerRumbleMotorPresent = controllerProfileInfo.TriggerRumbleMotorPresent;
                                            gyroOrAccelPresent = controllerProfileInfo.GyroscopePresent || controllerProfileInfo.AccelerometerPresent;
                                            touchpadPresent = controllerProfileInfo.TouchpadPresent;

                                            break;
                                        }
                                    }

                                    var analogTriggersPresentStr = analogTriggersPresent ? "true" : "false";
                                    var triggerMotorPresentStr = triggerRumbleMotorPresent ? "true" : "false";
                                    var accelPresentStr = gyroOrAccelPresent ? "true" : "false";
                                    if (!string.IsNullOrEmpty(logPrefix))
                                    {
                                        Tracer.TraceWriteTag(logPrefix, $"AnalogTriggersPresent: {analogTriggersPresentStr}");
                                        Tracer.TraceWriteTag(logPrefix, $"TriggerMotorPresent: {triggerMotorPresentStr}");
                                        Tracer.TraceWriteTag(logPrefix, $"GyroOrAccelPresent: {accelPresentStr}");
                                    }

                                    // Each gamepad uses the binding collection at its own family
                                    // index. When that index is missing and is above 0, collection
                                    // 0 is reused and marked as a clone. Example: if only
                                    // collection 0 exists, the first gamepad uses it directly, and
                                    // the second falls back to it with isCommonProfileUsed true. A
                                    // missing collection 0 leaves currentCollection null and skips
                                    // compilation.
                                    if (mainBindingCollectionWrapperCollection.IsGamepadCollectionExist((byte)gamepadControllerIndex))
                                    {
                                        currentCollection = mainBindingCollectionWrapperCollection.FindGamepadCollection((byte)gamepadControllerIndex)?.MainXBBindingCollection;
                                    }
                                    else
                                    {
                                        if (gamepadControllerIndex > 0)
                                        {
                                            if (mainBindingCollectionWrapperCollection.IsGamepadCollectionExist(0))
                                            {
                                                isCommonProfileUsed = true;
                                                currentCollection = mainBindingCollectionWrapperCollection.FindGamepadCollection(0)?.MainXBBindingCollection;
                                            }
                                        }
                                    }

                                    // Nothing is compiled unless there is a collection and the
                                    // type passes IsGamepad. The record still uses up one
                                    // sampleControllerIndex position below.
                                    if (currentCollection != null && currentControllerType.IsGamepad())
                                    {
                                        if (!string.IsNullOrEmpty(logPrefix))
                                        {
                                            if (currentCollection.VirtualKeyboardRepeatRate != KeyboardRepeatType.None)
                                            {
                                                Tracer.TraceWriteTag(logPrefix, $"Virtual keyboard repeat rate: {currentCollection.VirtualKeyboardRepeatRate.GetDescription()}");
                                            }
                                        }

                                        // Thresholds are filled first, then the hardware profile
                                        // map. The map may raise the advanced-mapping,
                                        // analog-trigger, mouse-to-stick and touchpad flags shared
                                        // with later steps.
                                        GamepadFillThresholds(sampleControllerIndex, ref controllerProfile, ref currentCollection);

                                        PrepareGamepadHardwareProfileMap(
                                            ref currentCollection,
                                            ref controllerProfile,
                                            currentControllerType,
                                            sampleControllerIndex,
                                            ref needAdvancedMappingFeature,
                                            ref hasAnalogTriggersPresent,
                                            ref hasMouseToStick,
                                            ref hasTouchpad,
                                            licenseData.IsAdvancedMappingFeatureUnlocked,
                                            logPrefix);

                                        // Each hidden gamepad sets its own bit. Index 3 gives 1 <<
                                        // 3 = 0x0008 in HiddenControllersMask.
                                        if (isVirtualGamepadMappingExists && hideOriginalControllerOnVirtualCreation)
                                        {
                                            sendToVirtualGamepad = true;
                                            controllerProfile.HiddenControllersMask |= (ushort)(1 << sampleControllerIndex);
                                        }

                                        // sendToVirtualGamepad is only ever set to true and is
                                        // never cleared. After the first gamepad turns it on,
                                        // every later gamepad and every shift pass takes the
                                        // virtual-gamepad path.
                                        if (sendToVirtualGamepad)
                                        {
                                            // featureFlags is 32 unless the parsed config has no
                                            // mapping, no user command and no mask, in which case
                                            // it is 1.
                                            uint needCoreServicesVersion = 32;

                                            if (!configMode.IsMappingExist && !configMode.IsUserCommandExist && !configMode.IsMaskExist)
                                            {
                                                needCoreServicesVersion = 1;
                                            }

                                            // A failed hardware-to-virtual compile is only traced.
                                            // The gamepad still goes on to LED, paddle and
                                            // CompileGamepad processing.
                                            if (!CompileGamepadHardwareToVirtualGamepad(
                                                ref controllerInfos,
                                                ref controllerProfile,
                                                ref currentCollection,
                                                ref macroCounter,
                                                modeIndex: i,
                                                ref slotMacroList,
                                                currentControllerType,
                                                controllerIndex: sampleControllerIndex,
                                                ref macroIndex,
                                                ref totalMacroSizeError,
                                                controllerAnalogTriggersPresent: analogTriggersPresent,
                                                controllerTouchpadPresent: touchpadPresent,
                                                isAdvancedMappingFeatureUnlocked: licenseData.IsAdvancedMappingFeatureUnlocked,
                                                featureFlags: needCoreServicesVersion,
                                                logPrefix
                                                ))
                                            {
                                                if (!string.IsNullOrEmpty(logPrefix))
                                                {
                                                    Tracer.TraceWriteTag(logPrefix, $"Compile gamepad hardware to virtual gamepad: failed");
                                                }

                                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: main CompileHwVirtual return false");
                                            }
                                            else
                                            {
                                                if (!string.IsNullOrEmpty(logPrefix))
                                                {
                                                    Tracer.TraceWriteTag(logPrefix, $"Compile gamepad hardware to virtual gamepad: success");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Without a virtual gamepad, only controllers passing
                                            // IsSonyDS4 get this extra compile. Its failure is
                                            // likewise only logged.
                                            if (currentControllerType.IsSonyDS4())
                                            {
                                                if (!CompileOnRealDualshock(
                                                    ref controllerProfile,
                                                    ref macroCounter,
                                                    modeIndex: i,
                                                    ref slotMacroList,
                                                    currentControllerType: currentControllerType,
                                                    controllerIndex: sampleControllerIndex,
                                                    ref macroIndex,
                                                    ref totalMacroSizeError))
                                                {
                                                    if (!string.IsNullOrEmpty(logPrefix))
                                                    {
                                                        Tracer.TraceWriteTag(logPrefix, $"Compile DS4 touchpad: failed");
                                                    }

                                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: main CompileOnRealDualshock return false");
                                                }
                                                else
                                                {
                                                    if (!string.IsNullOrEmpty(logPrefix))
                                                    {
                                                        Tracer.TraceWriteTag(logPrefix, $"");
                                                        Tracer.TraceWriteTag(logPrefix, $"Compile DS4 touchpad: success");
                                                    }
                                                }
                                            }
                                        }

                                        // LED settings are written only when the registry allows
                                        // controller LEDs and the type passes IsSonyDS4.
                                        if (currentControllerType.IsSonyDS4() && enableControllerLED)
                                        {
                                            var controllerMask = (ushort)(1 << sampleControllerIndex);

                                            if (duplicateGamepadCollection != null &&
                                                duplicateGamepadCollection.Count > 0)
                                            {
                                                // Example: sampleControllerIndex 1, four non-Unknown
                                                // entries in controllerTypes, and the current id
                                                // appearing exactly twice in
                                                // duplicateGamepadCollection. The mask is then 0b10
                                                // | 0b10000 = 0x12. controllerTypes is passed by ref
                                                // to CompileGamepad, so this count uses whatever
                                                // earlier gamepads left in it.
                                                var controllerNumber = controllerTypes.Count(ct => ct != ControllerTypeEnum.Unknown);

                                                if (controllerNumber < 15)
                                                {
                                                    if (duplicateGamepadCollection.Count(x => x.Item1 == currentControllerId) == 2)
                                                    {
                                                        controllerMask |= (ushort)(1 << controllerNumber);
                                                    }
                                                }
                                            }

                                            // Only success is traced. A false result neither stops
                                            // the compile nor is logged.
                                            if (FillGamepadLedSettings(
                                                controllerProfile: ref controllerProfile,
                                                controllerIndex: controllerMask,
                                                controllerType: currentControllerType,
                                                macroCounter: ref macroCounter,
                                                modeIndex: i,
                                                totalMacroSizeError: ref totalMacroSizeError,
                                                slotMacroList: ref slotMacroList,
                                                macroIndex: ref macroIndex))
                                            {
                                                if (!string.IsNullOrEmpty(logPrefix))
                                                {
                                                    Tracer.TraceWriteTag(logPrefix, $"DS4 LED settings: success");
                                                }
                                            }
                                        }

                                        // With the paddle setting on and an IsXboxElite type, the
                                        // controller's bit is set in PaddleLockMask. Index 2 sets
                                        // 0x0004.
                                        if (disablePaddlesOnLocked && currentControllerType.IsXboxElite())
                                        {
                                            controllerProfile.PaddleLockMask |= (ushort)(1 << sampleControllerIndex);
                                        }

                                        // This is the main compile for the gamepad's bindings.
                                        // Unlike the virtual and LED steps, its failure releases
                                        // the bindings and ends the whole apply with false.
                                        if (!CompileGamepad(
                                            controllerIndex: sampleControllerIndex,
                                            controllerType: currentControllerType,
                                            controllerProfile: ref controllerProfile,
                                            bindingCollection: ref currentCollection,
                                            ref macroCounter,
                                            ref needMacroFeature,
                                            ref needRapidFireFeature,
                                            ref needAdvancedMappingFeature,
                                            ref totalMacroSizeError,
                                            ref slotMacroList,
                                            ref macroIndex,
                                            ref isUserMacroExists,
                                            licenseData,
                                            controllerAnalogTriggersPresent: analogTriggersPresent,
                                            controllerTriggerRumbleMotorPresent: triggerRumbleMotorPresent,
                                            gyroOrAccelPresent,
                                            joyconPair: isPairJoycon,
                                            ref realGamepadMask,
                                            isClone: isCommonProfileUsed,
                                            shiftModificators: modifiersCollection,
                                            controllerTypes: ref controllerTypes,
                                            traceWriteTag: logPrefix))
                                        {
                                            if (!string.IsNullOrEmpty(logPrefix))
                                            {
                                                Tracer.TraceWriteTag(logPrefix, "CompileGamepad: failed");
                                            }

                                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompileGamepad failed");

                                            MainXBBindingCollectionWrapperCollection.FreeBindingsCollection(ref mainBindingCollectionWrapperCollection);
                                            return false;
                                        }

                                        // This advances only after a collection was compiled. A
                                        // record that skipped compilation does not use up a
                                        // gamepad collection index.
                                        ++gamepadControllerIndex;
                                    }

                                    // Every gamepad record uses exactly one controller position,
                                    // whether or not anything was compiled for it.
                                    ++sampleControllerIndex;
                                }

                                #endregion Gamepad

                                ///////////////////////////////////////////////////////////////////////////
                                // Keyboard/Mouse
                                ///////////////////////////////////////////////////////////////////////////
                                #region Mouse and Keyboard

                                if (controllerInfo.ControllerFamily == ControllerFamily.Keyboard
                                    || controllerInfo.ControllerFamily == ControllerFamily.Mouse)
                                {
                                    MainXBBindingCollection currentCollection = null;

                                    var isCommonProfileUsed = false;

                                    // The keyboard and mouse lookups repeat the gamepad rule. Use
                                    // the collection at the family index, and fall back to
                                    // collection 0 as a clone only for indexes above 0.
                                    if (controllerInfo.ControllerFamily == ControllerFamily.Keyboard)
                                    {
                                        if (!string.IsNullOrEmpty(logPrefix))
                                        {
                                            Tracer.TraceWriteTag(logPrefix, "");
                                            Tracer.TraceWriteTag(logPrefix, "--- \"Keyboard Group\" ---");
                                        }

                                        if (mainBindingCollectionWrapperCollection.IsKeyboardCollectionExist((byte)keyboardControllerIndex))
                                        {
                                            currentCollection = mainBindingCollectionWrapperCollection.FindKeyboardCollection((byte)keyboardControllerIndex)?.MainXBBindingCollection;
                                        }
                                        else
                                        {
                                            if (keyboardControllerIndex > 0)
                                            {
                                                if (mainBindingCollectionWrapperCollection.IsKeyboardCollectionExist(0))
                                                {
                                                    isCommonProfileUsed = true;
                                                    currentCollection = mainBindingCollectionWrapperCollection.FindKeyboardCollection(0)?.MainXBBindingCollection;
                                                }
                                            }
                                        }
                                    }

                                    if (controllerInfo.ControllerFamily == ControllerFamily.Mouse)
                                    {
                                        if (!string.IsNullOrEmpty(logPrefix))
                                        {
                                            Tracer.TraceWriteTag(logPrefix, "");
                                            Tracer.TraceWriteTag(logPrefix, "--- \"Mouse Group\" ---");
                                        }

                                        if (mainBindingCollectionWrapperCollection.IsMouseCollectionExist(mouseControllerIndex))
                                        {
                                            currentCollection = mainBindingCollectionWrapperCollection.FindMouseCollection(mouseControllerIndex)?.MainXBBindingCollection;
                                        }
                                        else
                                        {
                                            if (mouseControllerIndex > 0)
                                            {
                                                if (mainBindingCollectionWrapperCollection.IsMouseCollectionExist(0))
                                                {
                                                    isCommonProfileUsed = true;
                                                    currentCollection = mainBindingCollectionWrapperCollection.FindMouseCollection(0)?.MainXBBindingCollection;
                                                }
                                            }
                                        }
                                    }

                                    if (currentCollection != null)
                                    {
                                        if (!string.IsNullOrEmpty(logPrefix))
                                        {
                                            if (currentCollection.VirtualKeyboardRepeatRate != KeyboardRepeatType.None)
                                            {
                                                Tracer.TraceWriteTag(logPrefix, $"Virtual keyboard repeat rate: {currentCollection.VirtualKeyboardRepeatRate.GetDescription()}");
                                            }
                                        }

                                        // sampleControllerIndex is passed as pointingIndex and the
                                        // keyboard family index as keyboardIndex.
                                        // needAdvancedMappingFeature goes to two ref parameters,
                                        // so both refer to the same variable. Failure is fatal, as
                                        // with CompileGamepad.
                                        if (!CompilePeripheral(
                                            pointingIndex: sampleControllerIndex,
                                            keyboardIndex: keyboardControllerIndex,
                                            controllerTypeRecord: controllerInfo,
                                            ref controllerProfile,
                                            bindingCollection: ref currentCollection,
                                            ref virtual_global_buttons,
                                            ref macroCounter,
                                            modeIndex: i,
                                            needMacroFeature: ref needMacroFeature,
                                            needRapidFireFeature: ref needRapidFireFeature,
                                            needAdvancedMappingFeature: ref needAdvancedMappingFeature,
                                            totalMacroSizeError: ref totalMacroSizeError,
                                            slotMacroList: ref slotMacroList,
                                            macroIndex: ref macroIndex,
                                            ref isUserMacroExists,
                                            licenseData: licenseData,
                                            needAdvancedMapping: ref needAdvancedMappingFeature,
                                            macroInfo: ref realGamepadMask,
                                            ref hasTouchpad,
                                            isClone: isCommonProfileUsed,
                                            shiftModificators: modifiersCollection,
                                            currentControllerTypes: ref controllerTypes,
                                            traceWriteTag: logPrefix))
                                        {
                                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompilePeripheral failed");

                                            MainXBBindingCollectionWrapperCollection.FreeBindingsCollection(ref mainBindingCollectionWrapperCollection);
                                            return false;
                                        }

                                        // A family index advances only when a collection was
                                        // compiled, the same as for gamepads.
                                        if (controllerInfo.ControllerFamily == ControllerFamily.Keyboard)
                                        {
                                            keyboardControllerIndex++;
                                        }

                                        if (controllerInfo.ControllerFamily == ControllerFamily.Mouse)
                                        {
                                            mouseControllerIndex++;
                                        }
                                    }

                                    // A peripheral record moves the position by the number of its
                                    // profile entries with a known type. A keyboard record with
                                    // two known entries moves it by 2, and one with none leaves it
                                    // unchanged.
                                    sampleControllerIndex += (byte)controllerInfo.ControllerProfileInfos.Count(
                                        x => x.ControllerType != ControllerTypeEnum.Unknown);
                                }

                                #endregion Mouse and Keyboard
                            }
                        }
                    }
                }

                // These are reset so that the shift pass that follows walks the controllers with
                // the same positions and family indexes the main pass used.
                sampleControllerIndex = 0;
                gamepadControllerIndex = 0;
                keyboardControllerIndex = 0;
                mouseControllerIndex = 0;
                ///////////////////////////////////////////////////////////////////////////
                // Shift Modifier
                ///////////////////////////////////////////////////////////////////////////
                if (i >= 1)
                {
                    // In shift passes the per-controller compile repeats for mode i. Afterwards
                    // the modifier's trigger is written into ShiftTypeMask or ToggleShiftTypeMask
                    // at row i - 1.
                    if (!string.IsNullOrEmpty(logPrefix))
                    {
                        Tracer.TraceWriteTag(logPrefix, "");
                        Tracer.TraceWriteTag(logPrefix, "---");
                        Tracer.TraceWriteTag(logPrefix, $"\"Compile Shift {i}\"");
                    }

                    // Shift is set
                    var modificator = modifiersCollection[(ShiftModificatorNum)(i - 1)];

                    // As in the main pass, shift compilation needs controller records. Complex
                    // shift masks are compiled first, with modeIndex i - 1.
                    if (controllerInfos != null && controllerInfos.Length > 0)
                    {
                        if (!CompileComplexMasksShift(
                            ref controllerInfos,
                            ref controllerProfile,
                            ref mainBindingCollectionWrapperCollection,
                            modificator,
                            ref macroCounter,
                            modeIndex: i - 1,
                            ref needMacroFeature,
                            ref needRapidFireFeature,
                            ref needAdvancedMappingFeature,
                            ref totalMacroSizeError,
                            ref slotMacroList,
                            ref macroIndex,
                            ref isUserMacroExists,
                            licenseData: licenseData,
                            macroInfo: ref realGamepadMask,
                            traceWriteTag: logPrefix))
                        {
                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompileComplexMasksShift failed");

                            MainXBBindingCollectionWrapperCollection.FreeBindingsCollection(ref mainBindingCollectionWrapperCollection);
                            return false;
                        }

                        foreach (var controllerInfo in controllerInfos)
                        {
                            if (sampleControllerIndex < 15)
                            {
                                ///////////////////////////////////////////////////////////////////////////
                                // Gamepad
                                ///////////////////////////////////////////////////////////////////////////
                                #region Gamepad

                                if (controllerInfo.ControllerFamily == ControllerFamily.Gamepad)
                                {
                                    if (!string.IsNullOrEmpty(logPrefix))
                                    {
                                        Tracer.TraceWriteTag(logPrefix, "");
                                        Tracer.TraceWriteTag(logPrefix, "--- Gamepad ---");
                                        Tracer.TraceWriteTag(logPrefix, "");
                                        Tracer.TraceWriteTag(logPrefix, $"ControllerIndex: {sampleControllerIndex}");
                                    }

                                    // These are read from the first gamepad-type profile entry,
                                    // exactly as in the main pass. Here they also feed the
                                    // shift-mask button lookup below, which runs even when no
                                    // collection is found.
                                    var currentControllerId = 0UL;
                                    var currentControllerType = ControllerTypeEnum.Unknown;
                                    var analogTriggersPresent = true;
                                    var triggerRumbleMotorPresent = false;
                                    var gyroOrAccelPresent = true;
                                    var touchpadPresent = false;

                                    foreach (var controllerProfileInfo in controllerInfo.ControllerProfileInfos)
                                    {
                                        if (controllerProfileInfo.ControllerType.IsGamepad())
                                        {
                                            if (!string.IsNullOrEmpty(logPrefix))
                                            {
                                                Tracer.TraceWriteTag(logPrefix, $"ControllerType: \"{controllerProfileInfo.ControllerType.GetDescription()}\"");

                                                Tracer.TraceWriteTag(logPrefix, $"Id: 0x{controllerProfileInfo.Id:X} / {controllerProfileInfo.Id}");
                                            }

                                            currentControllerId = controllerProfileInfo.Id;
                                            currentControllerType = controllerProfileInfo.ControllerType;
                                            analogTriggersPresent = controllerProfileInfo.AnalogTriggersPresent;
                                            triggerRumbleMotorPresent = controllerProfileInfo.TriggerRumbleMotorPresent;
                                            gyroOrAccelPresent = controllerProfileInfo.GyroscopePresent || controllerProfileInfo.AccelerometerPresent;
                                            touchpadPresent = controllerProfileInfo.TouchpadPresent;
                                            break;
                                        }
                                    }


                                    {
                                        // The lookup gives the same collection per gamepad as in
                                        // the main pass, so shift bindings come from the same
                                        // source collection.
                                        MainXBBindingCollection currentCollection = null;

                                        var isCommonProfileUsed = false;

                                        if (mainBindingCollectionWrapperCollection.IsGamepadCollectionExist((byte)gamepadControllerIndex))
                                        {
                                            currentCollection = mainBindingCollectionWrapperCollection.FindGamepadCollection((byte)gamepadControllerIndex)?.MainXBBindingCollection;
                                        }
                                        else
                                        {
                                            if (gamepadControllerIndex > 0)
                                            {
                                                if (mainBindingCollectionWrapperCollection.IsGamepadCollectionExist(0))
                                                {
                                                    isCommonProfileUsed = true;
                                                    currentCollection = mainBindingCollectionWrapperCollection.FindGamepadCollection(0)?.MainXBBindingCollection;
                                                }
                                            }
                                        }

                                        if (currentCollection != null && currentControllerType.IsGamepad())
                                        {
                                            // sendToVirtualGamepad keeps whatever value the main
                                            // pass left. The virtual and DS4 compiles get
                                            // modeIndex i here, while the shift compilers below
                                            // get i - 1.
                                            if (sendToVirtualGamepad)
                                            {
                                                uint needCoreServicesVersion = 32;

                                                if (!configMode.IsMappingExist && !configMode.IsUserCommandExist && !configMode.IsMaskExist)
                                                {
                                                    needCoreServicesVersion = 1;
                                                }

                                                if (!CompileGamepadHardwareToVirtualGamepad(
                                                    ref controllerInfos,
                                                    ref controllerProfile,
                                                    ref currentCollection,
                                                    ref macroCounter,
                                                    modeIndex: i,
                                                    ref slotMacroList,
                                                    currentControllerType,
                                                    controllerIndex: sampleControllerIndex,
                                                    ref macroIndex,
                                                    ref totalMacroSizeError,
                                                    controllerAnalogTriggersPresent: analogTriggersPresent,
                                                    controllerTouchpadPresent: touchpadPresent,
                                                    isAdvancedMappingFeatureUnlocked: licenseData.IsAdvancedMappingFeatureUnlocked,
                                                    featureFlags: needCoreServicesVersion,
                                                    traceWriteTag: logPrefix))
                                                {
                                                    if (!string.IsNullOrEmpty(logPrefix))
                                                    {
                                                        Tracer.TraceWriteTag(logPrefix, $"Compile gamepad hardware to virtual gamepad in shift: failed");
                                                    }

                                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: shift CompileHwVirtual return false");
                                                }
                                            }
                                            else
                                            {
                                                if (currentControllerType.IsSonyDS4())
                                                {
                                                    if (!CompileOnRealDualshock(
                                                        ref controllerProfile,
                                                        ref macroCounter,
                                                        modeIndex: i,
                                                        ref slotMacroList,
                                                        currentControllerType: currentControllerType,
                                                        controllerIndex: sampleControllerIndex,
                                                        ref macroIndex,
                                                        ref totalMacroSizeError))
                                                    {
                                                        Tracer.TraceWrite("CompileConfigToControllerProfileSlot: shift CompileOnRealDualshock return false");
                                                    }
                                                }
                                            }

                                            // LED settings are filled again for this shift mode,
                                            // with the same duplicate-mask rule. The result is
                                            // ignored.
                                            if (currentControllerType.IsSonyDS4() && enableControllerLED)
                                            {
                                                var controllerMask = (ushort)(1 << sampleControllerIndex);

                                                if (duplicateGamepadCollection != null &&
                                                    duplicateGamepadCollection.Count > 0)
                                                {
                                                    var controllerNumber = controllerTypes.Count(ct => ct != ControllerTypeEnum.Unknown);

                                                    if (controllerNumber < 15)
                                                    {
                                                        if (duplicateGamepadCollection.Count(x => x.Item1 == currentControllerId) == 2)
                                                        {
                                                            controllerMask |= (ushort)(1 << controllerNumber);
                                                        }
                                                    }
                                                }

                                                FillGamepadLedSettings(
                                                    controllerProfile: ref controllerProfile,
                                                    controllerIndex: controllerMask,
                                                    controllerType: currentControllerType,
                                                    macroCounter: ref macroCounter,
                                                    modeIndex: i,
                                                    totalMacroSizeError: ref totalMacroSizeError,
                                                    slotMacroList: ref slotMacroList,
                                                    macroIndex: ref macroIndex);
                                            }

                                            // Shift bindings are compiled only if this collection
                                            // has at least i shift collections. For pass 3,
                                            // ShiftXBBindingCollections.Count must be 3 or more.
                                            if (i - 1 < currentCollection.ShiftXBBindingCollections.Count)
                                            {
                                                // Buttons used as shift modifiers are added to
                                                // shiftModifiersIndexesUsedInButtonsSample through
                                                // clearShiftModifier. Failure releases the bindings
                                                // and returns false.
                                                if (!CompileGamepadShift(
                                                    controllerIndex: sampleControllerIndex,
                                                    controllerType: currentControllerType,
                                                    ref controllerProfile,
                                                    bindingCollection: ref currentCollection,
                                                    modificator,
                                                    ref macroCounter,
                                                    modeIndex: i - 1,
                                                    ref needMacroFeature,
                                                    ref needRapidFireFeature,
                                                    ref needAdvancedMappingFeature,
                                                    ref totalMacroSizeError,
                                                    ref slotMacroList,
                                                    ref macroIndex,
                                                    ref isUserMacroExists,
                                                    licenseData,
                                                    controllerAnalogTriggersPresent: analogTriggersPresent,
                                                    controllerTriggerRumbleMotorPresent: triggerRumbleMotorPresent,
                                                    controllerGyroPresent: gyroOrAccelPresent,
                                                    joyconPair: isPairJoycon,
                                                    ref realGamepadMask,
                                                    isClone: isCommonProfileUsed,
                                                    clearShiftModifier: ref shiftModifiersIndexesUsedInButtonsSample,
                                                    traceWriteTag: logPrefix))
                                                {
                                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompileGamepadShift failed");

                                                    MainXBBindingCollectionWrapperCollection.FreeBindingsCollection(ref mainBindingCollectionWrapperCollection);
                                                    return false;
                                                }
                                            }

                                            // This advances only after a collection was compiled,
                                            // keeping the gamepad collection numbering the same as
                                            // in the main pass.
                                            gamepadControllerIndex++;
                                        }

                                        // This runs once per gamepad record, even when no
                                        // collection was found. Each run writes the same [i - 1,
                                        // 0] element, so the last record whose button resolves
                                        // decides the value.
                                        if (modifiersCollection[(ShiftModificatorNum)(i - 1)].IsGamepad)
                                        {
                                            // A toggle modifier without the toggle feature
                                            // unlocked raises needRapidFireFeature. It is then
                                            // compiled below as a plain shift mask instead of a
                                            // toggle.
                                            if (modifiersCollection[(ShiftModificatorNum)(i - 1)].IsToggle && !licenseData.IsToggleFeatureUnlocked)
                                            {
                                                needRapidFireFeature = true;
                                            }

                                            // A non-toggle modifier, or a toggle whose feature is
                                            // locked, goes into ShiftTypeMask.
                                            if (!modifiersCollection[(ShiftModificatorNum)(i - 1)].IsToggle ||
                                                (modifiersCollection[(ShiftModificatorNum)(i - 1)].IsToggle &&
                                                !licenseData.IsToggleFeatureUnlocked))
                                            {
                                                var buttonIndex = XBUtils.GetGamepadButtonIndex(modifiersCollection[(ShiftModificatorNum)(i - 1)].GamepadButton, currentControllerType, false, true);

                                                if (buttonIndex != -1)
                                                {
                                                    // The stored value is the button index plus 1, so
                                                    // index 5 becomes 6. An index of -1 from
                                                    // GetGamepadButtonIndex writes nothing. The
                                                    // controller mask comes from GetAllGamepadsBitmask
                                                    // over controllerTypes.
                                                    controllerProfile.ShiftTypeMask[i - 1, 0].ButtonAndFlags = (ushort)(0x0001 + buttonIndex);
                                                    controllerProfile.ShiftTypeMask[i - 1, 0].ControllerMask = GetAllGamepadsBitmask(controllerTypes: controllerTypes);
                                                }
                                            }
                                            // Only an unlocked toggle modifier goes into
                                            // ToggleShiftTypeMask. The two conditions before this
                                            // are mutually exclusive, so a modifier never writes
                                            // both masks.
                                            if (modifiersCollection[(ShiftModificatorNum)(i - 1)].IsToggle
                                                && licenseData.IsToggleFeatureUnlocked)
                                            {
                                                var buttonIndex = XBUtils.GetGamepadButtonIndex(modifiersCollection[(ShiftModificatorNum)(i - 1)].GamepadButton, currentControllerType, false, true);

                                                if (buttonIndex != -1)
                                                {
                                                    controllerProfile.ToggleShiftTypeMask[i - 1, 0].ButtonAndFlags = (ushort)(0x0001 + buttonIndex);
                                                    controllerProfile.ToggleShiftTypeMask[i - 1, 0].ControllerMask = GetAllGamepadsBitmask(controllerTypes: controllerTypes);
                                                    // FeatureFlags is indexed by the pass number i, not
                                                    // i - 1. For shift pass 2, bit 16 goes into
                                                    // FeatureFlags[2].
                                                    controllerProfile.FeatureFlags[i] |= 16u;
                                                }
                                            }
                                        }

                                        // One controller position is used per gamepad record, as
                                        // in the main pass.
                                        sampleControllerIndex++;
                                    }
                                }

                                #endregion Gamepad

                                ///////////////////////////////////////////////////////////////////////////
                                // Mouse and Keyboard
                                ///////////////////////////////////////////////////////////////////////////
                                #region Mouse and Keyboard

                                if (controllerInfo.ControllerFamily == ControllerFamily.Keyboard
                                    || controllerInfo.ControllerFamily == ControllerFamily.Mouse)
                                {
                                    // Peripheral shift lookup follows the main-pass rule,
                                    // including the fallback to collection 0. No clone flag is
                                    // tracked here, because CompilePeripheralShift takes none.
                                    MainXBBindingCollection mainBindingCollection = null;

                                    switch (controllerInfo.ControllerFamily)
                                    {
                                        case ControllerFamily.Keyboard:
                                            if (!string.IsNullOrEmpty(logPrefix))
                                            {
                                                Tracer.TraceWriteTag(logPrefix, "");
                                                Tracer.TraceWriteTag(logPrefix, "--- \"Keyboard Group\" ---");
                                            }

                                            if (mainBindingCollectionWrapperCollection.IsKeyboardCollectionExist((byte)keyboardControllerIndex))
                                            {
                                                mainBindingCollection = mainBindingCollectionWrapperCollection.FindKeyboardCollection((byte)keyboardControllerIndex)?.MainXBBindingCollection;
                                            }
                                            else
                                            {
                                                if (keyboardControllerIndex > 0)
                                                {
                                                    if (mainBindingCollectionWrapperCollection.IsKeyboardCollectionExist(0))
                                                    {
                                                        mainBindingCollection = mainBindingCollectionWrapperCollection.FindKeyboardCollection(0)?.MainXBBindingCollection;
                                                    }
                                                }
                                            }
                                            break;
                                        case ControllerFamily.Mouse:
                                            if (!string.IsNullOrEmpty(logPrefix))
                                            {
                                                Tracer.TraceWriteTag(logPrefix, "");
                                                Tracer.TraceWriteTag(logPrefix, "--- \"Mouse Group\" ---");
                                            }

                                            if (mainBindingCollectionWrapperCollection.IsMouseCollectionExist(mouseControllerIndex))
                                            {
                                                mainBindingCollection = mainBindingCollectionWrapperCollection.FindMouseCollection(mouseControllerIndex)?.MainXBBindingCollection;
                                            }
                                            else
                                            {
                                                if (mouseControllerIndex > 0)
                                                {
                                                    if (mainBindingCollectionWrapperCollection.IsMouseCollectionExist(0))
                                                    {
                                                        mainBindingCollection = mainBindingCollectionWrapperCollection.FindMouseCollection(0)?.MainXBBindingCollection;
                                                    }
                                                }
                                            }
                                            break;
                                    }

                                    if (mainBindingCollection != null)
                                    {
                                        // Peripheral shift bindings need at least i shift
                                        // collections, the same as for gamepads. Family indexes
                                        // still advance whenever a collection was found.
                                        if (i - 1 < mainBindingCollection.ShiftXBBindingCollections.Count)
                                        {
                                            // This uses the same shared state as
                                            // CompilePeripheral. It also records modifier buttons
                                            // in shiftModifiersIndexesUsedInButtonsSample. Failure
                                            // is fatal.
                                            if (!CompilePeripheralShift(
                                                pointingIndex: sampleControllerIndex,
                                                keyboardIndex: keyboardControllerIndex,
                                                controllerTypeRecord: controllerInfo,
                                                ref controllerProfile,
                                                bindingCollection: ref mainBindingCollection,
                                                ref virtual_global_buttons,
                                                modificator,
                                                ref macroCounter,
                                                modeIndex: i - 1,
                                                needMacroFeature: ref needMacroFeature,
                                                needRapidFireFeature: ref needRapidFireFeature,
                                                needAdvancedMappingFeature: ref needAdvancedMappingFeature,
                                                totalMacroSizeError: ref totalMacroSizeError,
                                                slotMacroList: ref slotMacroList,
                                                macroIndex: ref macroIndex,
                                                ref isUserMacroExists,
                                                licenseData: licenseData,
                                                needAdvancedMapping: ref needAdvancedMappingFeature,
                                                macroInfo: ref realGamepadMask,
                                                clearShiftModifier: ref shiftModifiersIndexesUsedInButtonsSample,
                                                traceWriteTag: logPrefix))
                                            {
                                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompilePeripheralShift failed");

                                                MainXBBindingCollectionWrapperCollection.FreeBindingsCollection(ref mainBindingCollectionWrapperCollection);
                                                return false;
                                            }
                                        }

                                        if (controllerInfo.ControllerFamily == ControllerFamily.Keyboard)
                                        {
                                            keyboardControllerIndex++;
                                        }

                                        if (controllerInfo.ControllerFamily == ControllerFamily.Mouse)
                                        {
                                            mouseControllerIndex++;
                                        }
                                    }
                                    // This runs per keyboard or mouse record, even when no
                                    // collection was found. The last record to reach it leaves its
                                    // values in row i - 1.
                                    if (modifiersCollection[(ShiftModificatorNum)(i - 1)].IsKeyScanCode)
                                    {
                                        var keyScanCode = modifiersCollection[(ShiftModificatorNum)(i - 1)].KeyScanCode;

                                        // The toggle and license rule is the same as for gamepad
                                        // modifiers. A locked toggle raises needRapidFireFeature
                                        // and is written as a plain shift mask.
                                        if (modifiersCollection[(ShiftModificatorNum)(i - 1)].IsToggle && !licenseData.IsToggleFeatureUnlocked)
                                        {
                                            needRapidFireFeature = true;
                                        }

                                        if (!modifiersCollection[(ShiftModificatorNum)(i - 1)].IsToggle ||
                                                (modifiersCollection[(ShiftModificatorNum)(i - 1)].IsToggle &&
                                                !licenseData.IsToggleFeatureUnlocked))
                                        {
                                            // The key's index from KeyScanCodeV2.GetIndex is
                                            // stored directly, with no +1 offset and no -1 check.
                                            // The controller mask covers the peripheral devices
                                            // GetAllPeripheralDevicesBitmask picks for this key.
                                            controllerProfile.ShiftTypeMask[i - 1, 0].ButtonAndFlags = (ushort)KeyScanCodeV2.GetIndex(keyScanCode);
                                            controllerProfile.ShiftTypeMask[i - 1, 0].ControllerMask = GetAllPeripheralDevicesBitmask(keyScanCode: keyScanCode, controllerTypes: controllerTypes);
                                        }
                                        if (modifiersCollection[(ShiftModificatorNum)(i - 1)].IsToggle
                                            && licenseData.IsToggleFeatureUnlocked)
                                        {
                                            // An unlocked keyboard toggle fills
                                            // ToggleShiftTypeMask but, unlike the gamepad case,
                                            // sets no FeatureFlags bit.
                                            controllerProfile.ToggleShiftTypeMask[i - 1, 0].ButtonAndFlags = (ushort)KeyScanCodeV2.GetIndex(keyScanCode);
                                            controllerProfile.ToggleShiftTypeMask[i - 1, 0].ControllerMask = GetAllPeripheralDevicesBitmask(keyScanCode: keyScanCode, controllerTypes: controllerTypes);
                                        }

                                    }

                                    // The position advances by the number of known-type profile
                                    // entries, exactly as in the main pass.
                                    sampleControllerIndex += (byte)controllerInfo.ControllerProfileInfos.Count(
                                        x => x.ControllerType != ControllerTypeEnum.Unknown);
                                }

                                #endregion Mouse and Keyboard
                            }
                        }
                    }
                }
            }

            // Each button index that the shift compilers recorded gets PressMacro 8. An index
            // recorded more than once is simply written again with the same value.
            if (shiftModifiersIndexesUsedInButtonsSample.Count > 0)
            {
                foreach (var index in shiftModifiersIndexesUsedInButtonsSample)
                {
                    controllerProfile.Buttons[index].PressMacro = 8u;
                }
            }

            // CheatsEnabled is set if any helper, in any pass, reported a user macro.
            if (isUserMacroExists)
            {
                controllerProfile.CheatsEnabled = true;
            }

            // Statistics are sent only on request and only when the slot's string form parses back
            // to the same Slot value.
            if (sendStatistics && Enum.TryParse(slot.ToString(), out Slot result) && result == slot)
            {
                var hasVirtualMapping = false;
                var hasRumble = false;
                var collectionHasMouseToStick = false;
                var maxShortcut = 0;
                var shortcutAmount = 0;
                var gamepadIndex = 0;
                // modifyButtonCount counts modifiers with IsSet. toggleButtonCount counts those
                // with IsToggle, whether set or not.
                var modifyButtonCount = modifiersCollection.Count(mod => mod.Value.IsSet);
                var toggleButtonCount = modifiersCollection.Count(mod => mod.Value.IsToggle);

                // Only gamepad wrappers count. gamepadIndex advances only when a collection is
                // found at that index, so the first missing index stops all later gamepad wrappers
                // from matching.
                foreach (var bindingCollectionWrapper in mainBindingCollectionWrapperCollection)
                {
                    if (bindingCollectionWrapper.IsGamepad)
                    {
                        if (mainBindingCollectionWrapperCollection.FindGamepadCollection((byte)gamepadIndex)?.MainXBBindingCollection != null)
                        {
                            var mainBindingCollection = mainBindingCollectionWrapperCollection.FindGamepadCollection((byte)gamepadIndex).MainXBBindingCollection;

                            hasVirtualMapping |= mainBindingCollection.HasVirtualMapping;
                            hasRumble |= mainBindingCollection.HasRumble;
                            collectionHasMouseToStick |= mainBindingCollection.HasMouseToStick;

                            if (mainBindingCollection.MaskBindingCollection.Count > 0)
                            {
                                // maxShortcut is the largest number of selected conditions in any
                                // single mask binding. Masks with 2 and 3 selected conditions give
                                // 3. shortcutAmount adds up the mask binding counts of every
                                // matched gamepad collection.
                                var maxCount = mainBindingCollection.MaskBindingCollection.Max(x => x.MaskConditions.Count(y => !y.IsNotSelected));

                                if (maxShortcut < maxCount)
                                {
                                    maxShortcut = maxCount;
                                }
                            }

                            shortcutAmount += mainBindingCollection.MaskBindingCollection.Count;
                            gamepadIndex++;
                        }
                    }
                }

                var applyType = "Unknown";
                // With no controller records all three counts are 0, so applyType stays "Unknown".
                var mouseCount = controllerInfos?.Count(x => x.ControllerFamily == ControllerFamily.Mouse) ?? 0;
                var keyboardCount = controllerInfos?.Count(x => x.ControllerFamily == ControllerFamily.Keyboard) ?? 0;
                var gamepadCount = controllerInfos?.Count(x => x.ControllerFamily == ControllerFamily.Gamepad) ?? 0;

                // Two or more records of any mix count as Composite. One mouse plus one keyboard
                // gives a total of 2, so Composite. A single record is named by its own family.
                if (mouseCount > 1 || keyboardCount > 1 || gamepadCount > 1 || (keyboardCount + mouseCount + gamepadCount) >= 2)
                {
                    applyType = ControllerFamily.Composite.ToString();
                }
                else if (mouseCount == 1)
                {
                    applyType = ControllerFamily.Mouse.ToString();
                }
                else if (keyboardCount == 1)
                {
                    applyType = ControllerFamily.Keyboard.ToString();
                }
                else if (gamepadCount == 1)
                {
                    applyType = ControllerFamily.Gamepad.ToString();
                }

                // The summary event always goes out. The "Shortcut" event is sent only when some
                // mask has selected conditions, and "ShortcutAmount" is always sent, even as 0.
                SenderGoogleAnalytics.SendProfileAppliedEvent(
                    hasMouseToStick,
                    hasVirtualMapping,
                    hasTouchpad,
                    realGamepadMask,
                    collectionHasMouseToStick,
                    hasRumble,
                    modifyButtonCount,
                    toggleButtonCount,
                    needMacroFeature,
                    needAdvancedMappingFeature,
                    needRapidFireFeature,
                    applyType);

                if (maxShortcut > 0)
                {
                    SenderGoogleAnalytics.SendProfileAppliedEvent(applyType, "Shortcut", maxShortcut);
                }

                SenderGoogleAnalytics.SendProfileAppliedEvent(applyType, "ShortcutAmount", shortcutAmount);
            }

            if (!string.IsNullOrEmpty(logPrefix))
            {
                Tracer.TraceWriteTag(logPrefix, "");
                Tracer.TraceWriteTag(logPrefix, $"VirtualGlobalButtons: {virtual_global_buttons.CurrentIndex}");
                // The hidden mask is logged in hex and in binary. 0x12 appears as [bits: 10010].
                Tracer.TraceWriteTag(logPrefix, $"HiddenControllersMask: 0x{controllerProfile.HiddenControllersMask:X} " +
                                    $"[bits: {Convert.ToString(controllerProfile.HiddenControllersMask, 2)}]");
                Tracer.TraceWriteTag(logPrefix, "");
                Tracer.TraceWriteTag(logPrefix, "<<<<<<<<<<<<<<<<<<<<<<<<<<<");
                Tracer.TraceWriteTag(logPrefix, "");
            }

            // The per-macro byte arrays are joined in the order the helpers appended them, which
            // matches the offsets they assigned from macroIndex.
            var mergedMacroList = slotMacroList.SelectMany<byte[], byte>(delegate (byte[] bytes)
            {
                return bytes;
            }).ToArray<byte>();

            // Example: initSlotMacroIndex 100 and 50 merged bytes give a logged size of 150. If
            // 150 is below MaxRewasdMacroTableSize, the bytes are copied into
            // controllerProfile.Macros at offset 100. An empty list copies nothing and still
            // returns true.
            if (mergedMacroList != null && mergedMacroList.Length > 0)
            {
                Tracer.TraceWrite($"CompileConfigToControllerProfileSlot: Slot macro size {initSlotMacroIndex + mergedMacroList.Length}");
                if (initSlotMacroIndex + mergedMacroList.Length < Constants.MaxRewasdMacroTableSize)
                {
                    Buffer.BlockCopy(mergedMacroList, 0, controllerProfile.Macros, (int)initSlotMacroIndex, mergedMacroList.Length);
                }
                else
                {
                    // Reaching or passing the table size is fatal. No bytes are copied, and false
                    // is returned even though the rest of controllerProfile has already been
                    // filled.
                    MainXBBindingCollectionWrapperCollection.FreeBindingsCollection(ref mainBindingCollectionWrapperCollection);
                    return false;
                }
            }

            // On success the parsed bindings are released too. Only controllerProfile,
            // slotMacroList and the out values carry the result back to the caller.
            MainXBBindingCollectionWrapperCollection.FreeBindingsCollection(ref mainBindingCollectionWrapperCollection);
            return true;
        }
    }
}
