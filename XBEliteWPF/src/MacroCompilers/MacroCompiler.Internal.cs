/*
 * Compiles mask (button combination) bindings for shift layers and mouse-zone activators into
 * macros on the controller profile, and works out which device slots a mask condition refers to.
 * CompileComplexMasksShift picks the shift mask collection for a zero-based shift index and passes
 * it, with the main mask collection, to CompileComplexMasksShiftInternal. That method first copies
 * main-layer macros into the shift layer for main masks that involve the shift modifier, then
 * compiles the shift masks through CompileComplexMasks. GetMaskItemConditionsControllerIndexList
 * resolves conditions one by one through GetControllerInfoData, which walks the controller infos
 * and assigns each device a bit position. Macro count, slot macro list, current macro index, size
 * error and feature flags are shared through ref parameters and updated across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JalraLia.NET.Common.Utils;

using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// modeIndex is zero-based, so modeIndex + 1 is the shift number 1 to 4. Main masks that
        /// need the shift modifier have their macros duplicated into that shift layer, so the
        /// combination still fires while the shift is active. The shift masks are then compiled,
        /// and the method returns whatever CompileComplexMasks returns.
        /// </summary>
        static bool CompileComplexMasksShiftInternal(ref ControllerProfileInfoCollection[] controllerInfos, ref BelsaZo.REWASD_CONTROLLER_PROFILE controllerProfile, ref MainXBBindingCollectionWrapperCollection bindingsCollections,
                                                     MaskItemCollection mainMaskItemCollection, MaskItemCollection shiftMaskItemCollection, AssociatedControllerButton shiftModifier, ref uint macroCounter, int modeIndex,
                                                     ref bool needMacroFeature, ref bool needRapidFireFeature, ref bool needAdvancedMappingFeature, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex,
                                                     ref bool isCheatsExist, LicenseData licenseData, ref Services.GamepadService.MacroInfo macroInfo, string traceWriteTag)
        {
            // modeIndex 0 to 3 passes; for example, modeIndex 2 targets shift 3. Outside this
            // range only the copy step is skipped, and the shift collection is still compiled
            // below.
            if ((modeIndex + 1 >= 1) && (modeIndex + 1 <= 4))
            {
                // RelevantItemsCount > 1 keeps only combinations, so a mask made of the shift
                // modifier alone is not copied. The modifier can be a gamepad button or a key scan
                // code, and only the matching presence test is applied.
                foreach (var mask in mainMaskItemCollection.Where(x => ((x.MaskConditions.RelevantItemsCount > 1) && ((shiftModifier.IsGamepad && (x.MaskConditions.IsGamepadButtonPresent(shiftModifier.GamepadButton))) ||
                                                                                                                       (shiftModifier.IsKeyScanCode && (x.MaskConditions.IsKeyScanCodePresent(shiftModifier.KeyScanCode)))))))
                {
                    // Masks with invalid conditions or no binding get no macro copy.
                    if (mask.IsMaskConditionsValid && (mask.XBBinding != null))
                    {
                        // -1 means the binding has no main macro index to copy from.
                        if (mask.XBBinding.MacroCounter != -1)
                        {
                            // Only bindings with a virtual mapping on an activator, or a rumble
                            // single activator, have their macros copied.
                            if (mask.XBBinding.IsAnyActivatorVirtualMappingPresent || mask.XBBinding.SingleActivator.IsRumble)
                            {
                                CopyMainMacrosToShift(ref controllerProfile, ref macroCounter, mask.XBBinding.MacroCounter, modeIndex + 1);
                            }
                        }

                        // The zero-rumble macro has its own index, so it is copied separately, and
                        // both macros then exist in the shift layer.
                        if (mask.XBBinding.ZeroRumbleCounter != -1)
                        {
                            if (mask.XBBinding.IsAnyActivatorVirtualMappingPresent || mask.XBBinding.SingleActivator.IsRumble)
                            {
                                CopyMainMacrosToShift(ref controllerProfile, ref macroCounter, mask.XBBinding.ZeroRumbleCounter, modeIndex + 1);
                            }
                        }
                    }
                }
            }

            // Runs for any modeIndex, including values that failed the range check above.
            return CompileComplexMasks(ref controllerInfos, ref controllerProfile, ref bindingsCollections, shiftMaskItemCollection, ref macroCounter, modeIndex, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature,
                                       ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, ref isCheatsExist, licenseData, ref macroInfo, traceWriteTag);
        }

        /// <summary>
        /// Entry point for one shift layer. It validates the index, maps it to that shift's mask
        /// collection and delegates the work.
        /// </summary>
        static bool CompileComplexMasksShift(ref ControllerProfileInfoCollection[] controllerInfos, ref BelsaZo.REWASD_CONTROLLER_PROFILE controllerProfile, ref MainXBBindingCollectionWrapperCollection bindingsCollections,
                                             AssociatedControllerButton shiftModifier, ref uint macroCounter, int modeIndex, ref bool needMacroFeature, ref bool needRapidFireFeature, ref bool needAdvancedMappingFeature, ref uint totalMacroSizeError,
                                             ref List<byte[]> slotMacroList, ref uint currentMacroIndex, ref bool isCheatsExist, LicenseData licenseData, ref Services.GamepadService.MacroInfo macroInfo, string traceWriteTag)
        {
            // Rejects modeIndex outside 0 to 3 with a trace and false, before any collection is
            // read.
            if (!((modeIndex + 1 >= 1) && (modeIndex + 1 <= 4)))
            {
                Tracer.TraceWrite("CompileComplexMasksShift: invalid shift index");
                return false;
            }

            MaskItemCollection shiftMaskItemCollection;
            // Shift number N selects ModeType ModeN. The default branch returns false when the
            // number has no case here.
            switch ((ModeType)(modeIndex + 1))
            {
                case ModeType.Mode1:
                    shiftMaskItemCollection = bindingsCollections.Shift1MaskBindingCollection;
                    break;
                case ModeType.Mode2:
                    shiftMaskItemCollection = bindingsCollections.Shift2MaskBindingCollection;
                    break;
                case ModeType.Mode3:
                    shiftMaskItemCollection = bindingsCollections.Shift3MaskBindingCollection;
                    break;
                case ModeType.Mode4:
                    shiftMaskItemCollection = bindingsCollections.Shift4MaskBindingCollection;
                    break;
                default:
                    Tracer.TraceWrite("CompileComplexMasksShift: invalid shift index");
                    return false;
            }

            // The main mask collection is passed as the source whose macros may be copied into the
            // chosen shift layer.
            return CompileComplexMasksShiftInternal(ref controllerInfos, ref controllerProfile, ref bindingsCollections, bindingsCollections.MainMaskBindingCollection, shiftMaskItemCollection, shiftModifier, ref macroCounter,
                                                    modeIndex, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex,
                                                    ref isCheatsExist, licenseData, ref macroInfo, traceWriteTag);
        }

        /// <summary>
        /// Builds two parallel lists: entry i of controllerTypeList and controllerBitmaskList both
        /// belong to condition i. It stops at the first condition that cannot be resolved and
        /// returns false, leaving the lists holding only earlier entries. An empty condition list
        /// returns true with two empty lists.
        /// </summary>
        static bool GetMaskItemConditionsControllerIndexList(ref ControllerProfileInfoCollection[] controllerInfos, ref List<MaskItemCondition> maskItemConditions, out List<ControllerTypeEnum> controllerTypeList, out List<int> controllerBitmaskList)
        {
            controllerTypeList = new List<ControllerTypeEnum>();
            controllerBitmaskList = new List<int>();

            foreach (var maskItemCondition in maskItemConditions)
            {
                //Device Info
                if (GetControllerInfoData(ref controllerInfos, maskItemCondition, out ControllerTypeEnum resultControllerTypeV2, out int resultControllerBitmask))
                {
                    controllerTypeList.Add(resultControllerTypeV2);
                    controllerBitmaskList.Add(resultControllerBitmask);
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Walks controllerInfos in order and gives every device slot a bit position. A gamepad
        /// takes one slot. A keyboard or mouse takes one slot for each profile info with a known
        /// type. Separate counters number gamepads, keyboards and mice, so they can be compared
        /// with ControllerFamilyIndex. A gamepad match returns at once with a single bit. Keyboard
        /// and mouse matches OR in bits and keep scanning, so one condition can yield several bits.
        /// </summary>
        static bool GetControllerInfoData(ref ControllerProfileInfoCollection[] controllerInfos, MaskItemCondition maskItemCondition, out ControllerTypeEnum resultControllerType, out int resultBitmask)
        {
            resultControllerType = ControllerTypeEnum.Unknown;
            resultBitmask = 0;

            // Overall slot position, used as the bit index; the other three counters are
            // per-family indexes.
            byte innerControllerCounter = 0;
            byte innerControllerCounter2 = 0; //gamepad
            byte innerControllerCounter3 = 0; //keyboard
            byte innerControllerCounter4 = 0; //mouse

            foreach (var controllerInfo in controllerInfos)
            {
                // The slot limit is checked once per controller info, so infos starting at slot 15
                // or later are ignored.
                if (innerControllerCounter < 15)
                {
                    if (controllerInfo.ControllerFamily == ControllerFamily.Gamepad)
                    {
                        // The gamepad's type is the first profile info type that counts as a
                        // gamepad type.
                        ControllerTypeEnum curControllerType = controllerInfo.ControllerProfileInfos.Where(controllerProfileInfos => controllerProfileInfos.ControllerType.IsGamepad()).Select(controllerProfileInfos => controllerProfileInfos.ControllerType).FirstOrDefault();

                        // Example: a keyboard with two known profile infos occupies slots 0 and 1.
                        // Gamepad 0 then sits at slot 2 and gamepad 1 at slot 3, so a condition
                        // for gamepad family index 1 yields bitmask 1 << 3 = 8.
                        if (curControllerType.IsGamepad() && (maskItemCondition.ControllerFamily == ControllerFamily.Gamepad) && (maskItemCondition.ControllerFamilyIndex == innerControllerCounter2))
                        {
                            resultControllerType = curControllerType;
                            resultBitmask = 1 << innerControllerCounter;
                            return true;
                        }

                        // A gamepad that does not match still consumes a slot and a gamepad index,
                        // so later gamepads keep their positions.
                        innerControllerCounter2++;
                        innerControllerCounter++;
                    }

                    if ((controllerInfo.ControllerFamily == ControllerFamily.Keyboard) || (controllerInfo.ControllerFamily == ControllerFamily.Mouse))
                    {
                        // Offset of the current profile info within this device, added to the
                        // device's starting slot to form the bit.
                        int innerControllerCounter5 = 0;

                        // Profile infos with Unknown type are neither matched nor counted in the
                        // offset.
                        foreach (var controllerProfileInfo in controllerInfo.ControllerProfileInfos)
                        {
                            if (controllerProfileInfo.ControllerType != ControllerTypeEnum.Unknown)
                            {
                                // True when the condition's family is keyboard or mouse and its
                                // index equals this device's per-family index.
                                bool isFamilyIndexMatched = ((maskItemCondition.ControllerFamily == ControllerFamily.Keyboard) && (maskItemCondition.ControllerFamilyIndex == innerControllerCounter3)) ||
                                                            ((maskItemCondition.ControllerFamily == ControllerFamily.Mouse) && (maskItemCondition.ControllerFamilyIndex == innerControllerCounter4));

                                // The scan code category must fit the profile type: standard keys
                                // need a standard keyboard, consumer keys need consumer, system
                                // keys need system, and mouse digital codes need a mouse. Example:
                                // a keyboard at slot 1 with standard and consumer profile infos,
                                // given a consumer key, sets bit 1 + 1 = 2, so the bitmask is 4.
                                if ((isFamilyIndexMatched && maskItemCondition.KeyScanCode.IsCategoryKeyboardStandart && controllerProfileInfo.ControllerType.IsKeyboardStandart()) ||
                                    (isFamilyIndexMatched && maskItemCondition.KeyScanCode.IsCategoryKeyboardConsumer && controllerProfileInfo.ControllerType.IsConsumer()) ||
                                    (isFamilyIndexMatched && maskItemCondition.KeyScanCode.IsCategoryKeyboardSystem && controllerProfileInfo.ControllerType.IsSystem()) ||
                                    ((maskItemCondition.ControllerFamily == ControllerFamily.Mouse) && (maskItemCondition.ControllerFamilyIndex == innerControllerCounter4) && maskItemCondition.KeyScanCode.IsCategoryMouseDigital && controllerProfileInfo.ControllerType.IsMouse()))
                                {
                                    resultControllerType = controllerProfileInfo.ControllerType;
                                    resultBitmask |= 1 << (innerControllerCounter + innerControllerCounter5);
                                }

                                // For a PS2 standard keyboard profile, system-category keys are
                                // also routed to that standard profile.
                                if ((maskItemCondition.ControllerFamily == ControllerFamily.Keyboard) && (maskItemCondition.ControllerFamilyIndex == innerControllerCounter3) && maskItemCondition.KeyScanCode.IsCategoryKeyboardSystem && controllerProfileInfo.IsPS2 && controllerProfileInfo.ControllerType.IsKeyboardStandart()) //We are hotfixing PS2 for -- FW820
                                {
                                    resultControllerType = controllerProfileInfo.ControllerType;
                                    resultBitmask |= 1 << (innerControllerCounter + innerControllerCounter5);
                                }

                                // Consumer-category keys are routed to the PS2 standard keyboard
                                // profile in the same way.
                                if ((maskItemCondition.ControllerFamily == ControllerFamily.Keyboard) && (maskItemCondition.ControllerFamilyIndex == innerControllerCounter3) && maskItemCondition.KeyScanCode.IsCategoryKeyboardConsumer && controllerProfileInfo.IsPS2 && controllerProfileInfo.ControllerType.IsKeyboardStandart()) //We are hotfixing PS2 for -- FW820
                                {
                                    resultControllerType = controllerProfileInfo.ControllerType;
                                    resultBitmask |= 1 << (innerControllerCounter + innerControllerCounter5);
                                }

                                innerControllerCounter5++;
                            }
                        }

                        // The per-family index advances only after all of the device's profile
                        // infos have been checked.
                        switch (controllerInfo.ControllerFamily)
                        {
                            case ControllerFamily.Keyboard:
                                innerControllerCounter3++;
                                break;
                            case ControllerFamily.Mouse:
                                innerControllerCounter4++;
                                break;
                            default:
                                break;
                        }

                        // Advances the slot position by the number of profile infos whose type
                        // value is nonzero. The arithmetic is on a byte, so it wraps past 255.
                        innerControllerCounter = (byte)(innerControllerCounter + controllerInfo.ControllerProfileInfos.Count(x => (uint)x.ControllerType != 0));
                    }
                }
            }

            // Fails when nothing matched. For keyboard and mouse, the type returned is the last
            // matching profile info's type, while the bitmask holds all matching bits.
            return (resultControllerType != ControllerTypeEnum.Unknown) && (resultBitmask != 0);
        }

        /// <summary>
        /// Starts from data initialised with 32768 through InitMaxDeflectionData. It then
        /// overwrites only the left and right virtual stick values of the requested layer: 0 is
        /// main and 1 to 4 are shifts. The MaxDeflection values are cast to ushort, which keeps
        /// only their low 16 bits.
        /// </summary>
        static MaxDeflectionData MaskGenerateMaxDeflections(ref MainXBBindingCollectionWrapperCollection bindingsCollections, byte currentShift = 0)
        {
            MaxDeflectionData maxDeflectionData = default;
            maxDeflectionData.InitMaxDeflectionData(32768);
            if (currentShift == 0)
            {
                maxDeflectionData.VirtualLeftStickMaxDeflectionMain = (ushort)bindingsCollections.MainVirtualSticks.VirtualLeftStick.MaxDeflection;
                maxDeflectionData.VirtualRightStickMaxDeflectionMain = (ushort)bindingsCollections.MainVirtualSticks.VirtualRightStick.MaxDeflection;
            }
            else
            {
                switch ((ModeType)currentShift)
                {
                    case ModeType.Mode1:
                        maxDeflectionData.VirtualLeftStickMaxDeflectionShift1 = (ushort)bindingsCollections.Shift1VirtualSticks.VirtualLeftStick.MaxDeflection;
                        maxDeflectionData.VirtualRightStickMaxDeflectionShift1 = (ushort)bindingsCollections.Shift1VirtualSticks.VirtualRightStick.MaxDeflection;
                        break;
                    case ModeType.Mode2:
                        maxDeflectionData.VirtualLeftStickMaxDeflectionShift2 = (ushort)bindingsCollections.Shift2VirtualSticks.VirtualLeftStick.MaxDeflection;
                        maxDeflectionData.VirtualRightStickMaxDeflectionShift2 = (ushort)bindingsCollections.Shift2VirtualSticks.VirtualRightStick.MaxDeflection;
                        break;
                    case ModeType.Mode3:
                        maxDeflectionData.VirtualLeftStickMaxDeflectionShift3 = (ushort)bindingsCollections.Shift3VirtualSticks.VirtualLeftStick.MaxDeflection;
                        maxDeflectionData.VirtualRightStickMaxDeflectionShift3 = (ushort)bindingsCollections.Shift3VirtualSticks.VirtualRightStick.MaxDeflection;
                        break;
                    case ModeType.Mode4:
                        maxDeflectionData.VirtualLeftStickMaxDeflectionShift4 = (ushort)bindingsCollections.Shift4VirtualSticks.VirtualLeftStick.MaxDeflection;
                        maxDeflectionData.VirtualRightStickMaxDeflectionShift4 = (ushort)bindingsCollections.Shift4VirtualSticks.VirtualRightStick.MaxDeflection;
                        break;
                    // An unrecognised shift number leaves every field at its initialised value.
                    default:
                        break;
                }
            }

            return maxDeflectionData;
        }

        /// <summary>
        /// Handles only the five mouse-zone high buttons; any other button returns false. It
        /// compiles the button's activators and, when press macro bytes result and a valid virtual
        /// global button exists, adds a GlobalActivator macro that reports that virtual button. It
        /// returns true without adding a macro when activator compilation fails, no press bytes are
        /// produced, or the virtual button is missing or invalid.
        /// </summary>
        static bool CompileMouseZone(ref XBBinding curButton, byte controllerIndex, ControllerTypeEnum controllerType, ref BelsaZo.REWASD_CONTROLLER_PROFILE controllerProfile, ref MainXBBindingCollection bindingCollection, ref VirtualGlobalButtonsDictionary virtualGlobalButtonsDictionary,
                                     ref uint macroCounter, int modeIndex, ref bool needMacroFeature, ref bool needRapidFireFeature, ref bool needAdvancedMappingFeature, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex, ref bool isCheatsExist, LicenseData licenseData,
                                     string traceWriteTag)
        {
            VirtualGlobalButtonEnum curVirtualGlobalButtonEnum;
            string buttonName;
            switch (curButton.GamepadButton)
            {
                case GamepadButton.BTN_MOUSE_HIGH:
                    curVirtualGlobalButtonEnum = VirtualGlobalButtonEnum.MouseZoneHigh;
                    buttonName = "MouseZoneHigh";
                    break;
                case GamepadButton.BTN_MOUSE_HIGH_UP:
                    curVirtualGlobalButtonEnum = VirtualGlobalButtonEnum.MouseZoneHighUp;
                    buttonName = "MouseZoneHighUp";
                    break;
                case GamepadButton.BTN_MOUSE_HIGH_DOWN:
                    curVirtualGlobalButtonEnum = VirtualGlobalButtonEnum.MouseZoneHighDown;
                    buttonName = "MouseZoneHighDown";
                    break;
                case GamepadButton.BTN_MOUSE_HIGH_LEFT:
                    curVirtualGlobalButtonEnum = VirtualGlobalButtonEnum.MouseZoneHighLeft;
                    buttonName = "MouseZoneHighLeft";
                    break;
                case GamepadButton.BTN_MOUSE_HIGH_RIGHT:
                    curVirtualGlobalButtonEnum = VirtualGlobalButtonEnum.MouseZoneHighRight;
                    buttonName = "MouseZoneHighRight";
                    break;
                default:
                    return false;
            }

            // The lookup is keyed by controller index, zone and layer, with modeIndex narrowed to
            // a byte.
            VirtualGlobalButton curVirtualGlobalButton = virtualGlobalButtonsDictionary.GetVirtualGlobalButton(controllerIndex, curVirtualGlobalButtonEnum, (byte)modeIndex);

            // Only records that the macro licence is needed; compilation still proceeds.
            if (curButton.IsAnyMacroSequenceNeedLicence && !licenseData.IsMacroFeatureUnlocked)
            {
                needMacroFeature = true;
            }

            // The type list is seeded with this controller's type, while the bitmask list starts
            // empty for CompileActivators to fill.
            List<ControllerTypeEnum> listControllerTypesV2 = new List<ControllerTypeEnum>() { controllerType };
            List<int> listControllerBitmask = new List<int>();
            KeyboardData curKeyboardData = new KeyboardData(bindingCollection.VirtualKeyboardRepeatRate, bindingCollection.VirtualKeyboardRepeatValue);
            MouseData curMouseData = new MouseData(bindingCollection.MouseSensitivity, bindingCollection.MouseDeflection, bindingCollection.MouseAcceleration, bindingCollection.WheelDeflection);
            List<MaskItemCondition> curListMaskItemCondition = new List<MaskItemCondition>();

            string fullTag = "";
            string subTag = "";
            // Tag strings are built only while tracing. Otherwise subTag stays empty, and the
            // macro label passed below is just "(Activator)".
            if (!string.IsNullOrEmpty(traceWriteTag))
            {
                // modeIndex 0 gives "Main" and modeIndex 2 gives "Shift 2".
                var shiftNumber = (modeIndex == 0) ? "Main" : $"Shift {modeIndex}";
                fullTag = $"    Activator                         [{shiftNumber}" + "   ]  ";
                subTag = $"Source    -> Peripheral [M {controllerIndex}: " + buttonName + "]  ";
                fullTag += subTag;
            }

            // Deflection limits are taken from this button's own binding collection.
            MaxDeflectionData maxDeflectionData = GamepadGenerateMaxDeflections(ref bindingCollection, curButton.GamepadButton);

            if (curButton.CompileActivators(ref curListMaskItemCondition, ref listControllerTypesV2, ref listControllerBitmask, false, false, false, ref isCheatsExist, licenseData, curMouseData, curKeyboardData, maxDeflectionData, bindingCollection.VirtualSticks, ref needMacroFeature,
                                            ref needRapidFireFeature, ref needAdvancedMappingFeature, false, false, false, 0,
                                            traceWriteTag, fullTag))
            {

                if (curButton.IsCompiledPressMacroBytesNotNull)
                {
                    // Reaching REWASD_MAX_MACROS aborts the whole mouse zone with false, unlike a
                    // missing virtual button, which is skipped.
                    if (macroCounter < BelsaZo.JalraLiaReWASDClientServiceGlobals.REWASD_MAX_MACROS)
                    {
                        if (curVirtualGlobalButton?.IsValid() == true)
                        {
                            // The reported id is the virtual button index plus one; for example,
                            // ButtonIndex 0 is sent as 1.
                            UInt16 buttonIdServer = (UInt16)(curVirtualGlobalButton.ButtonIndex + 1);

                            ushort[] wValueList = new ushort[] { buttonIdServer, 0, 0, 0 };
                            ushort[] wParamList = new ushort[4];
                            // Nonzero FeatureFlags from the binding take priority; otherwise the
                            // macro is conditioned on an external button event.
                            uint macroConditionFlag = (curButton.FeatureFlags != 0) ? (uint)curButton.FeatureFlags : (uint)MacroFlag.MacroCondition.ExternalButtonEvent;

                            //Report current mapping
                            if (!(AddMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref curButton, ref slotMacroList, ref currentMacroIndex,
                                                  ref totalMacroSizeError, wValueList, wParamList, (ushort)XBBindingTypeEnum.GlobalActivator, 0, 0, macroConditionFlag, false, subTag + "(Activator)")))
                            {
                                Tracer.TraceWrite("CompileMouseZone: TotalMacroSizeError!");
                                return false;
                            }
                        }
                    }
                    else
                    {
                        Tracer.TraceWrite("CompileMouseZone: macro counter >= REWASD_MAX_MACROS");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Sets bit i when the i-th controller type can carry the scan code's category: standard
        /// keys on Keyboard, system keys on System, consumer keys on Consumer, and mouse digital
        /// codes on Mouse. Example: types Keyboard, Mouse, Consumer with a consumer key give bit 2,
        /// so the bitmask is 4. A null or empty array gives 0.
        /// </summary>
        static ushort GetAllPeripheralDevicesBitmask(KeyScanCodeV2 keyScanCode, ControllerTypeEnum[] controllerTypes)
        {
            ushort bitmask = 0;

            if ((controllerTypes == null) || (controllerTypes.Length == 0))
            {
                return bitmask;
            }

            int i = 0;
            foreach (var controllerType in controllerTypes)
            {
                // At most 15 types are examined, so only bits 0 to 14 of the ushort can be set.
                if (i >= 15)
                {
                    break;
                }

                if (keyScanCode.IsCategoryKeyboardStandart && (controllerType == ControllerTypeEnum.Keyboard))
                {
                    bitmask |= (ushort)(1 << i);
                }

                if (keyScanCode.IsCategoryKeyboardSystem && (controllerType == ControllerTypeEnum.System))
                {
                    bitmask |= (ushort)(1 << i);
                }

                if (keyScanCode.IsCategoryKeyboardConsumer && (controllerType == ControllerTypeEnum.Consumer))
                {
                    bitmask |= (ushort)(1 << i);
                }

                if (keyScanCode.IsCategoryMouseDigital && (controllerType == ControllerTypeEnum.Mouse))
                {
                    bitmask |= (ushort)(1 << i);
                }

                i++;
            }

            return bitmask;
        }
    }
}
