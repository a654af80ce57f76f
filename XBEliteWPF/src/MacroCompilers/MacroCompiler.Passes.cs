/*
 * Builds the macros of a profile slot that do not belong to one gamepad's buttons, each as byte
 * code appended through AddCustomMacrosToList, AddMacrosToList or AddHwMacrosToList. Every pass
 * shares the same macroCounter, slotMacroList, macro index and totalMacroSizeError, all passed by
 * reference, so the macros from each pass follow one another in one numbering. A false return
 * means the current pass stopped part-way; macros already added stay in the list. The shift pass
 * for keyboards and mice reuses main-layer macros through each binding's MacroCounter, so
 * CompilePeripheral must already have run for the same bindings. The mode checks in the other
 * macros rely on the bits that the mode manager maintains.
 */
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using JalraLia.NET.Common.Utils;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.ControllerBindings;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtil;
using static XBEliteWPF.Services.GamepadService;

namespace XBEliteWPF.MacroCompilers
{
    /// <summary>
    /// The passes of CompileConfigToControllerProfileSlot that are not a gamepad's own: the mode
    /// manager, the masks (shortcuts), the keyboards and mice, the real DualShock 4's touchpad and
    /// its light bar.
    /// </summary>
    public static partial class MacroCompiler
    {
        /// <summary>
        /// The macro that keeps profile variable 1's bits in step with the shift mode: bit n is set
        /// while mode n (0 main, 1-4 the shifts) is on (an m_if_* test skips the bytes it names when
        /// it holds, so the reset is skipped while the mode is on). The mode checks of every other macro
        /// (CompileModeCheck) read these bits. It runs all the time, every ModeTimerPeriod ticks.
        /// </summary>
        private static bool CompileModeManager(ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter, ref uint totalMacroSizeError,
            ref List<byte[]> slotMacroList, ref uint currentMacroIndex)
        {
            // Each of the five blocks is 9 bytes. It sets bit `mode` of variable 1, then tests the
            // mode and skips the 3-byte reset when the test holds. A mode that is off therefore
            // ends the block with its bit cleared.
            List<byte[]> macroBytes = new List<byte[]>();
            for (byte mode = 0; mode <= 4; mode++)
            {
                macroBytes.Add(new byte[]
                {
                    (byte)REWASD_MACRO_COMMAND.m_profile_bit_set, 1, mode,
                    (byte)(REWASD_MACRO_COMMAND.m_if_shift_mode_0 + mode), 3, 0,
                    (byte)REWASD_MACRO_COMMAND.m_profile_bit_reset, 1, mode
                });
            }
            // The pause length is written as two bytes, low byte first, so the loop re-checks the
            // modes once per ModeTimerPeriod ticks.
            macroBytes.Add(new byte[] { (byte)REWASD_MACRO_COMMAND.m_pause_ushort, (byte)(ModeTimerPeriod % 256), (byte)(ModeTimerPeriod / 256) });

            // The closing jump goes back to the start, past its own three bytes.
            int jump = 0 - (XBUtils.GetListRangeElementsTotalSize(ref macroBytes, 0, macroBytes.Count) + 3);
            // Worked case: 5 × 9 + 3 = 48 bytes precede the jump, so jump is −51, stored as the
            // bytes 0xCD and 0xFF of its 16-bit two's-complement form.
            macroBytes.Add(new byte[] { (byte)REWASD_MACRO_COMMAND.m_goto_rel, (byte)(jump & 0xFF), (byte)((jump >> 8) & 0xFF) });

            // The loop is flattened into a single press macro; the release macro is only m_ret,
            // and the macro is added for mode 0 with no key code.
            byte[] pressMacro = macroBytes.SelectMany(x => x).ToArray();
            byte[] releaseMacro = { (byte)REWASD_MACRO_COMMAND.m_ret };
            return AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref pressMacro, ref releaseMacro, ref slotMacroList, ref currentMacroIndex,
                ref totalMacroSizeError, 0, 0, 0, 0, 0, 0, 0, 0, (ushort)XBBindingTypeEnum.GlobalActivator, 0, 0, 0, true, "ModeManager");
        }

        /// <summary>
        /// The shortcuts (masks) of one layer (modeIndex -1 main, 0-3 the shifts): each mask's
        /// binding fires when all its conditions hold, on whatever devices they name. A mask whose
        /// conditions name a device that is not attached is left out.
        /// </summary>
        private static bool CompileComplexMasks(ref ControllerProfileInfoCollection[] controllerInfos, ref REWASD_CONTROLLER_PROFILE controllerProfile,
            ref MainXBBindingCollectionWrapperCollection bindingsCollections, MaskItemCollection maskItemCollection, ref uint macroCounter, int modeIndex,
            ref bool needMacroFeature, ref bool needRapidFireFeature, ref bool needAdvancedMappingFeature, ref uint totalMacroSizeError,
            ref List<byte[]> slotMacroList, ref uint currentMacroIndex, ref bool isCheatsExist, LicenseData licenseData, ref MacroInfo macroInfo, string traceWriteTag)
        {
            // modeIndex −1 (main) becomes mode 0 and the shifts 0–3 become 1–4. The mode picks the
            // layer's virtual sticks and is passed as the layer to both the activator compiler and
            // AddMacrosToList.
            int mode = modeIndex + 1;
            Infrastructure.KeyBindings.VirtualSticks virtualSticks = mode == 0 ? bindingsCollections.MainVirtualSticks :
                mode == 1 ? bindingsCollections.Shift1VirtualSticks :
                mode == 2 ? bindingsCollections.Shift2VirtualSticks :
                mode == 3 ? bindingsCollections.Shift3VirtualSticks : bindingsCollections.Shift4VirtualSticks;

            foreach (MaskItem mask in maskItemCollection)
            {
                XBBinding binding = mask.XBBinding;
                // A mask with no binding, no virtual mapping or invalid conditions gets no macro
                // and no MacroInfo entry.
                if (binding == null || !binding.IsAnyActivatorVirtualMappingPresent || !mask.IsMaskConditionsValid)
                {
                    continue;
                }

                // The next call fills controllerTypeList and controllerBitmaskList index by index,
                // in this order of conditions. The loop below pairs them with conditions by
                // position.
                List<MaskItemCondition> conditions = mask.MaskConditions.GetRelevantItemsCollection().ToList();
                if (!GetMaskItemConditionsControllerIndexList(ref controllerInfos, ref conditions, out List<ControllerTypeEnum> controllerTypeList, out List<int> controllerBitmaskList))
                {
                    if (!string.IsNullOrEmpty(traceWriteTag))
                    {
                        Tracer.TraceWriteTag(traceWriteTag, "    Mask skipped: a condition names a device that is not attached");
                    }
                    continue;
                }

                MaxDeflectionData maxDeflectionData = MaskGenerateMaxDeflections(ref bindingsCollections, (byte)mode);
                // An empty traceWriteTag skips building the joined condition text and leaves the
                // message empty.
                string traceMessage = string.IsNullOrEmpty(traceWriteTag) ? "" :
                    $"    Activator                         [{(mode == 0 ? "Main   " : "Shift " + mode)}]  Mask [" +
                    string.Join(" + ", conditions.Select(x => x.IsGamepadCondition ? x.GamepadButton.ToString() : x.KeyScanCode.Description)) + "]  ";

                // The mask flags are on here, unlike in CompilePeripheralBinding. A mask whose
                // activators fail to compile, or compile to no press bytes, still reaches
                // PopulateMacroInfo below.
                if (binding.CompileActivators(ref conditions, ref controllerTypeList, ref controllerBitmaskList, true, false, false, ref isCheatsExist, licenseData,
                        new MouseData(), new KeyboardData(), maxDeflectionData, virtualSticks, ref needMacroFeature, ref needRapidFireFeature,
                        ref needAdvancedMappingFeature, true, true, false, (byte)mode, traceWriteTag, traceMessage) && binding.IsCompiledPressMacroBytesNotNull)
                {
                    // A macro key holds at most four conditions; further ones are dropped and
                    // unused slots stay 0.
                    ushort[] keyCodes = new ushort[4];
                    ushort[] controllerMasks = new ushort[4];
                    for (int i = 0; i < conditions.Count && i < 4; i++)
                    {
                        // A gamepad button is stored as its index + 1, so button index 0 is
                        // written as 1; a keyboard key uses its KeyScanCodeV2 index unchanged.
                        keyCodes[i] = conditions[i].IsGamepadCondition
                            ? (ushort)(XBUtils.GetGamepadButtonIndex(conditions[i].GamepadButton, controllerTypeList[i], conditions[i].IsTiltMode) + 1)
                            : (ushort)KeyScanCodeV2.GetIndex(conditions[i].KeyScanCode);
                        controllerMasks[i] = (ushort)controllerBitmaskList[i];
                    }

                    uint featureFlags = binding.FeatureFlags != 0 ? binding.FeatureFlags : (uint)REWASD_PROFILE_FEATURE_FLAGS.REWASD_FLAGS_BIND_SHIFTTOUCH;
                    // A size overflow ends the whole mask pass with false; the remaining masks are
                    // not compiled.
                    if (!AddMacrosToList(ref controllerProfile, ref macroCounter, mode, ref binding, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError,
                            keyCodes, controllerMasks, 161, 0, 0, featureFlags, false, traceMessage + "(Mask)"))
                    {
                        Tracer.TraceWrite("CompileComplexMasks: TotalMacroSizeError!");
                        return false;
                    }
                }
                XBUtils.PopulateMacroInfo(ref macroInfo, binding);
            }
            return true;
        }

        /// <summary>
        /// A real DualShock 4 (not hidden behind the virtual gamepad): its touchpad's one- and
        /// two-finger touches (button codes 104 and 105, + 1) drive the finger registers the
        /// touchpad mappings read.
        /// </summary>
        private static bool CompileOnRealDualshock(ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter, int modeIndex, ref List<byte[]> slotMacroList,
            ControllerTypeEnum currentControllerType, byte controllerIndex, ref uint currentMacroIndex, ref uint totalMacroSizeError)
        {
            // Any other controller type adds nothing and also returns false, the same result as a
            // failed add.
            if (!currentControllerType.IsSonyDS4())
            {
                return false;
            }
            // One bit for this controller; for example, index 3 gives mask 0x0008.
            ushort controllerMask = (ushort)(1 << controllerIndex);

            byte[] macroPressed = VirtualOneFingerPress(controllerMask);
            byte[] macroReleased = VirtualOneFingerRelease(controllerMask);
            // The key code is the touch button's enum value + 1, the same +1 form used for gamepad
            // buttons in masks. If the one-finger add fails, the two-finger macros are not tried.
            if (!AddHwMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref macroPressed, ref macroReleased, ref slotMacroList, ref currentMacroIndex,
                    ref totalMacroSizeError, (ushort)(JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadTouchOneFinger + 1), controllerMask, 0, 0, 0, 0, 0, 0, 161, 0, 0, 0, "(Touchpad)"))
            {
                return false;
            }

            macroPressed = VirtualTwoFingersPress(controllerMask);
            macroReleased = VirtualTwoFingersRelease(controllerMask);
            return AddHwMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref macroPressed, ref macroReleased, ref slotMacroList, ref currentMacroIndex,
                ref totalMacroSizeError, (ushort)(JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadTouchTwoFingers + 1), controllerMask, 0, 0, 0, 0, 0, 0, 161, 0, 0, 0, "(Touchpad)");
        }

        /// <summary>
        /// The light bar colour of a layer (Constants' Led colours: main and the four shifts), set
        /// by a macro of that layer on the controllers of the mask.
        /// </summary>
        private static bool FillGamepadLedSettings(ref REWASD_CONTROLLER_PROFILE controllerProfile, ushort controllerIndex, ControllerTypeEnum controllerType,
            ref uint macroCounter, int modeIndex, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint macroIndex)
        {
            // modeIndex here is the mode itself (0 main, 1–4 shifts) and indexes the colour table
            // directly. A value outside 0–4, or a type without LED support, adds nothing.
            if (!controllerType.IsLedAllowed() || modeIndex < 0 || modeIndex > 4)
            {
                return false;
            }

            byte[][] colours =
            {
                new[] { Constants.LedRedMain, Constants.LedGreenMain, Constants.LedBlueMain },
                new[] { Constants.LedRedShift1, Constants.LedGreenShift1, Constants.LedBlueShift1 },
                new[] { Constants.LedRedShift2, Constants.LedGreenShift2, Constants.LedBlueShift2 },
                new[] { Constants.LedRedShift3, Constants.LedGreenShift3, Constants.LedBlueShift3 },
                new[] { Constants.LedRedShift4, Constants.LedGreenShift4, Constants.LedBlueShift4 }
            };
            byte[] colour = colours[modeIndex];

            // m_set_led takes the controller index as two bytes, low byte first, then red, green
            // and blue; for example, index 2 is written as 2, 0.
            byte[] pressMacro =
            {
                (byte)REWASD_MACRO_COMMAND.m_set_led, (byte)(controllerIndex % 256), (byte)(controllerIndex / 256), colour[0], colour[1], colour[2],
                (byte)REWASD_MACRO_COMMAND.m_ret
            };
            byte[] releaseMacro = { (byte)REWASD_MACRO_COMMAND.m_ret };
            // The same controllerIndex goes into both the macro bytes and the add call, under the
            // GlobalActivator binding type and with no key code.
            return AddCustomMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref pressMacro, ref releaseMacro, ref slotMacroList, ref macroIndex,
                ref totalMacroSizeError, 0, controllerIndex, 0, 0, 0, 0, 0, 0, (ushort)XBBindingTypeEnum.GlobalActivator, 0, 0, 0, false, "(LED)");
        }

        /// <summary>
        /// The profile positions of a keyboard or mouse group: one per profile entry with a known
        /// type, from pointingIndex on.
        /// </summary>
        private static List<KeyValuePair<byte, ControllerProfileInfo>> GetPeripheralPositions(byte pointingIndex, ControllerProfileInfoCollection controllerTypeRecord)
        {
            // Positions count only entries with a known type; null and Unknown entries are skipped
            // without using up a position.
            List<KeyValuePair<byte, ControllerProfileInfo>> positions = new List<KeyValuePair<byte, ControllerProfileInfo>>();
            byte position = pointingIndex;
            foreach (ControllerProfileInfo info in controllerTypeRecord.ControllerProfileInfos.Where(x => x != null && x.ControllerType != ControllerTypeEnum.Unknown))
            {
                // Entries at position 15 and above are dropped but still advance the counter. With
                // pointingIndex 13 and three devices, only positions 13 and 14 are returned.
                if (position < 15)
                {
                    positions.Add(new KeyValuePair<byte, ControllerProfileInfo>(position, info));
                }
                position++;
            }
            return positions;
        }

        /// <summary>
        /// The bits of the group's positions whose device takes the key (a keyboard's standard,
        /// system or consumer part, the mouse).
        /// </summary>
        private static ushort GetPeripheralKeyBitmask(KeyScanCodeV2 keyScanCode, List<KeyValuePair<byte, ControllerProfileInfo>> positions, ControllerTypeEnum[] controllerTypes)
        {
            // The group mask has one bit per position; for example, positions 2 and 4 give 0x0014.
            // ANDing it keeps only this group's devices among those that take the key.
            ushort groupMask = 0;
            foreach (var position in positions)
            {
                groupMask |= (ushort)(1 << position.Key);
            }
            return (ushort)(GetAllPeripheralDevicesBitmask(keyScanCode, controllerTypes) & groupMask);
        }

        /// <summary>
        /// One key of a keyboard or mouse layer: its activators compiled for the group's devices
        /// that take the key, and the macro added for mode.
        /// </summary>
        private static bool CompilePeripheralBinding(XBBinding binding, ref MainXBBindingCollection bindingCollection, BaseXBBindingCollection layerCollection,
            List<KeyValuePair<byte, ControllerProfileInfo>> positions, ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter, int mode,
            ref bool needMacroFeature, ref bool needRapidFireFeature, ref bool needAdvancedMappingFeature, ref uint totalMacroSizeError,
            ref List<byte[]> slotMacroList, ref uint macroIndex, ref bool isUserMacroExists, LicenseData licenseData, ref MacroInfo macroInfo,
            ref ControllerTypeEnum[] currentControllerTypes, string traceWriteTag)
        {
            ushort controllerMask = GetPeripheralKeyBitmask(binding.KeyScanCode, positions, currentControllerTypes);
            // No device in the group takes this key, so nothing is compiled and no MacroInfo entry
            // is made; this is not treated as an error.
            if (controllerMask == 0)
            {
                return true;
            }

            List<MaskItemCondition> conditions = new List<MaskItemCondition>();
            // The types of only the positions in controllerMask, in position order. The condition
            // and bitmask lists start empty because a plain key binding has no mask conditions.
            List<ControllerTypeEnum> controllerTypes = positions.Where(x => (controllerMask & (1 << x.Key)) != 0).Select(x => x.Value.ControllerType).ToList();
            List<int> controllerBitmasks = new List<int>();
            // Repeat, mouse and max-deflection settings always come from the main collection, even
            // when layerCollection is a shift layer.
            KeyboardData keyboardData = new KeyboardData(bindingCollection.VirtualKeyboardRepeatRate, bindingCollection.VirtualKeyboardRepeatValue);
            MouseData mouseData = new MouseData(bindingCollection.MouseSensitivity, bindingCollection.MouseDeflection, bindingCollection.MouseAcceleration, bindingCollection.WheelDeflection);
            MaxDeflectionData maxDeflectionData = PeriferalGenerateMaxDeflections(ref bindingCollection, binding.KeyScanCode, (byte)mode);

            string traceMessage = string.IsNullOrEmpty(traceWriteTag) ? "" :
                $"    Activator                         [{(mode == 0 ? "Main   " : "Shift " + mode)}]  Source    -> Peripheral [{binding.KeyScanCode.Description}]  ";

            // The activators are compiled with the mask flags off, and with the virtual sticks of
            // the layer being compiled.
            if (binding.CompileActivators(ref conditions, ref controllerTypes, ref controllerBitmasks, false, false, false, ref isUserMacroExists, licenseData,
                    mouseData, keyboardData, maxDeflectionData, layerCollection.VirtualSticks, ref needMacroFeature, ref needRapidFireFeature,
                    ref needAdvancedMappingFeature, false, false, false, (byte)mode, traceWriteTag, traceMessage) && binding.IsCompiledPressMacroBytesNotNull)
            {
                // One key only: the key's scan-code index with the whole group mask in slot 0, and
                // the other three slots 0.
                ushort[] keyCodes = { (ushort)KeyScanCodeV2.GetIndex(binding.KeyScanCode), 0, 0, 0 };
                ushort[] controllerMasks = { controllerMask, 0, 0, 0 };
                uint featureFlags = binding.FeatureFlags != 0 ? binding.FeatureFlags : (uint)REWASD_PROFILE_FEATURE_FLAGS.REWASD_FLAGS_BIND_SHIFTTOUCH;
                if (!AddMacrosToList(ref controllerProfile, ref macroCounter, mode, ref binding, ref slotMacroList, ref macroIndex, ref totalMacroSizeError,
                        keyCodes, controllerMasks, 161, 0, 0, featureFlags, false, traceMessage + "(Activator)"))
                {
                    Tracer.TraceWrite("CompilePeripheral: TotalMacroSizeError!");
                    return false;
                }
            }
            XBUtils.PopulateMacroInfo(ref macroInfo, binding);
            return true;
        }

        /// <summary>
        /// The mouse zone bindings of a layer (the high zone and its directions), fired by the
        /// mouse-stick zone manager's virtual buttons.
        /// </summary>
        private static bool CompilePeripheralMouseZones(BaseXBBindingCollection layerCollection, ref MainXBBindingCollection bindingCollection, byte controllerIndex,
            ref REWASD_CONTROLLER_PROFILE controllerProfile, ref VirtualGlobalButtonsDictionary virtualGlobalButtons, ref uint macroCounter, int mode,
            ref bool needMacroFeature, ref bool needRapidFireFeature, ref bool needAdvancedMappingFeature, ref uint totalMacroSizeError,
            ref List<byte[]> slotMacroList, ref uint macroIndex, ref bool isUserMacroExists, LicenseData licenseData, string traceWriteTag)
        {
            GamepadButton[] highZoneButtons =
            {
                GamepadButton.BTN_MOUSE_HIGH, GamepadButton.BTN_MOUSE_HIGH_UP, GamepadButton.BTN_MOUSE_HIGH_DOWN,
                GamepadButton.BTN_MOUSE_HIGH_LEFT, GamepadButton.BTN_MOUSE_HIGH_RIGHT
            };
            foreach (GamepadButton gamepadButton in highZoneButtons)
            {
                XBBinding binding = layerCollection.TryGetValue(gamepadButton);
                if (binding == null || !binding.IsAnyActivatorVirtualMappingPresent)
                {
                    continue;
                }
                if (!CompileMouseZone(ref binding, controllerIndex, ControllerTypeEnum.Mouse, ref controllerProfile, ref bindingCollection, ref virtualGlobalButtons,
                        ref macroCounter, mode, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, ref totalMacroSizeError,
                        ref slotMacroList, ref macroIndex, ref isUserMacroExists, licenseData, traceWriteTag))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The main layer of a keyboard or mouse group: the hardware map (unmapped keys) of each of
        /// its devices, its keys' activators, and for a mouse the mouse-stick managers and zones.
        /// </summary>
        private static bool CompilePeripheral(byte pointingIndex, byte keyboardIndex, ControllerProfileInfoCollection controllerTypeRecord,
            ref REWASD_CONTROLLER_PROFILE controllerProfile, ref MainXBBindingCollection bindingCollection, ref VirtualGlobalButtonsDictionary virtualGlobalButtons,
            ref uint macroCounter, int modeIndex, ref bool needMacroFeature, ref bool needRapidFireFeature, ref bool needAdvancedMappingFeature,
            ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint macroIndex, ref bool isUserMacroExists, LicenseData licenseData,
            ref bool needAdvancedMapping, ref MacroInfo macroInfo, ref bool hasTouchpad, bool isClone, ShiftModificatorDictionary shiftModificators,
            ref ControllerTypeEnum[] currentControllerTypes, string traceWriteTag)
        {
            // Positions are worked out once and shared by the hardware maps, the key bindings and
            // the mouse passes below.
            List<KeyValuePair<byte, ControllerProfileInfo>> positions = GetPeripheralPositions(pointingIndex, controllerTypeRecord);
            if (!string.IsNullOrEmpty(traceWriteTag))
            {
                Tracer.TraceWriteTag(traceWriteTag, $"Peripheral group {keyboardIndex}: positions {string.Join(", ", positions.Select(x => x.Key))}{(isClone ? " (shared config)" : "")}");
            }

            foreach (var position in positions)
            {
                // The flags are reset for each device. Any device that skipped an advanced mapping
                // sets needAdvancedMapping, which is never cleared here.
                bool unmappingPresent = false;
                bool skippedAdvancedMapping = false;
                PreparePeripheralHardwareProfileMap(ref bindingCollection, ref controllerProfile, position.Value, position.Key, ref unmappingPresent,
                    ref skippedAdvancedMapping, licenseData.IsAdvancedMappingFeatureUnlocked, traceWriteTag);
                if (skippedAdvancedMapping)
                {
                    needAdvancedMapping = true;
                }
            }

            // The loop runs over a new list built from ControllerBindings rather than over the
            // collection itself.
            foreach (ControllerBinding controllerBinding in bindingCollection.ControllerBindings.ToList())
            {
                XBBinding binding = controllerBinding.XBBinding;
                if (binding == null || !binding.IsAnyActivatorVirtualMappingPresent)
                {
                    continue;
                }
                // hasTouchpad is only ever ORed to true here, so one virtual-touchpad mapping in
                // the group is enough to set it.
                hasTouchpad |= binding.SingleActivator.MappedKey != null && binding.SingleActivator.MappedKey.IsVirtualTouchpad;
                if (!CompilePeripheralBinding(binding, ref bindingCollection, bindingCollection, positions, ref controllerProfile, ref macroCounter, modeIndex,
                        ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, ref totalMacroSizeError, ref slotMacroList, ref macroIndex,
                        ref isUserMacroExists, licenseData, ref macroInfo, ref currentControllerTypes, traceWriteTag))
                {
                    return false;
                }
            }

            foreach (var position in positions.Where(x => x.Value.ControllerType.IsMouse()))
            {
                // The mouse-stick manager is compiled only when the collection has mouse-to-stick,
                // but the zone bindings are compiled for every mouse position either way. Both are
                // given the position as the controller index.
                if (bindingCollection.HasMouseToStick &&
                    !CompileMouseStickVirtualGlobalButtonManager(ref bindingCollection, ref virtualGlobalButtons, position.Value.ControllerType, position.Key,
                        ref controllerProfile, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref macroIndex))
                {
                    Tracer.TraceWrite("CompilePeripheral: CompileMouseStickVirtualGlobalButtonManager failed");
                    return false;
                }
                // For the main layer, the main collection serves as both the layer to read zone
                // bindings from and the settings source.
                if (!CompilePeripheralMouseZones(bindingCollection, ref bindingCollection, position.Key, ref controllerProfile, ref virtualGlobalButtons, ref macroCounter,
                        modeIndex, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, ref totalMacroSizeError, ref slotMacroList,
                        ref macroIndex, ref isUserMacroExists, licenseData, traceWriteTag))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A shift layer (modeIndex 0-3) of a keyboard or mouse group: the shift's own keys, and
        /// the main layer's keys the shift does not map, repeated for the shift. A key that is the
        /// shift's own modifier is recorded in clearShiftModifier.
        /// </summary>
        private static bool CompilePeripheralShift(byte pointingIndex, byte keyboardIndex, ControllerProfileInfoCollection controllerTypeRecord,
            ref REWASD_CONTROLLER_PROFILE controllerProfile, ref MainXBBindingCollection bindingCollection, ref VirtualGlobalButtonsDictionary virtualGlobalButtons,
            ShiftModificator shiftModificator, ref uint macroCounter, int modeIndex, ref bool needMacroFeature, ref bool needRapidFireFeature,
            ref bool needAdvancedMappingFeature, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint macroIndex, ref bool isUserMacroExists,
            LicenseData licenseData, ref bool needAdvancedMapping, ref MacroInfo macroInfo, ref List<int> clearShiftModifier, string traceWriteTag)
        {
            // Rejects a modeIndex that is negative, beyond the shift collections that exist, or
            // above the fourth shift; nothing is added and false is returned.
            if (modeIndex < 0 || modeIndex >= bindingCollection.ShiftXBBindingCollections.Count || modeIndex >= 4)
            {
                return false;
            }
            int mode = modeIndex + 1;
            ShiftXBBindingCollection shiftCollection = bindingCollection.ShiftXBBindingCollections[modeIndex];
            List<KeyValuePair<byte, ControllerProfileInfo>> positions = GetPeripheralPositions(pointingIndex, controllerTypeRecord);
            // A 15-slot type array indexed by position. Only this group's positions are filled, so
            // the other slots keep the enum's default value.
            ControllerTypeEnum[] controllerTypes = new ControllerTypeEnum[15];
            foreach (var position in positions)
            {
                controllerTypes[position.Key] = position.Value.ControllerType;
            }

            foreach (ControllerBinding controllerBinding in shiftCollection.ControllerBindings.ToList())
            {
                XBBinding binding = controllerBinding.XBBinding;
                if (binding == null || !binding.IsAnyActivatorVirtualMappingPresent)
                {
                    continue;
                }
                // The counter is read before compiling. If it grew and the key is the shift's
                // modifier key, that first new macro number is recorded. Keys are compared by
                // reference, so only the same KeyScanCodeV2 object matches.
                int counter = (int)macroCounter;
                if (!CompilePeripheralBinding(binding, ref bindingCollection, shiftCollection, positions, ref controllerProfile, ref macroCounter, mode,
                        ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, ref totalMacroSizeError, ref slotMacroList, ref macroIndex,
                        ref isUserMacroExists, licenseData, ref macroInfo, ref controllerTypes, traceWriteTag))
                {
                    return false;
                }
                if (shiftModificator.IsKeyScanCode && ReferenceEquals(shiftModificator.KeyScanCode, binding.KeyScanCode) && macroCounter > counter)
                {
                    clearShiftModifier.Add(counter);
                }
            }

            // The main layer's keys the shift leaves alone keep working in the shift.
            foreach (ControllerBinding controllerBinding in bindingCollection.ControllerBindings)
            {
                XBBinding mainBinding = controllerBinding.XBBinding;
                // Skipped: main bindings whose MacroCounter is −1, and main keys the shift maps
                // virtually itself, so the shift's own binding is the one used in this mode.
                if (mainBinding == null || mainBinding.MacroCounter == -1 ||
                    shiftCollection.ControllerBindings.Any(x => x.XBBinding != null && ReferenceEquals(x.XBBinding.KeyScanCode, mainBinding.KeyScanCode) && x.XBBinding.IsAnyActivatorVirtualMappingPresent))
                {
                    continue;
                }
                // Records macroCounter as it stands before CopyMainMacrosToShift, which receives
                // it by reference.
                if (shiftModificator.IsKeyScanCode && ReferenceEquals(shiftModificator.KeyScanCode, mainBinding.KeyScanCode))
                {
                    clearShiftModifier.Add((int)macroCounter);
                }
                // Reuses the main binding's compiled macros, located by its MacroCounter, for this
                // mode instead of compiling them again.
                CopyMainMacrosToShift(ref controllerProfile, ref macroCounter, mainBinding.MacroCounter, mode);
            }

            // Unlike the main layer, no mouse-stick manager is compiled here; only the zone
            // bindings of the shift's own collection are.
            foreach (var position in positions.Where(x => x.Value.ControllerType.IsMouse()))
            {
                if (!CompilePeripheralMouseZones(shiftCollection, ref bindingCollection, position.Key, ref controllerProfile, ref virtualGlobalButtons, ref macroCounter,
                        mode, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, ref totalMacroSizeError, ref slotMacroList,
                        ref macroIndex, ref isUserMacroExists, licenseData, traceWriteTag))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
