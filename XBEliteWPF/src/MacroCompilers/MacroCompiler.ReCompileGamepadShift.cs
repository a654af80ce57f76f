/*
 * Compiles the shift-layer version of one main-layer binding into the controller profile, for the
 * layer numbered modeIndex + 1. It first works out mouse sensitivities for each directional group.
 * When the shift layer's stick or gyro-tilt group has a non-default curve, it also builds a
 * deflection curve for mouse-analog or virtual-stick outputs, and it flags a recompile when the
 * shift layer's virtual stick max deflection differs from the main one. Exactly one path then
 * runs: copy the main macros, add a custom mouse-analog or virtual-direction macro, or recompile a
 * clone of the main binding against the shift collection. The caller's counters, macro lists and
 * feature flags are updated in place through ref parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Events;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

using static BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION;
using static BelsaZo.REWASD_CURVE_TYPE;
using System.ServiceProcess;
using BelsaZo;

using JalraLia.NET.Common.Utils;
using XBEliteWPF.Utils.XBUtil;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using System.Windows;

namespace XBEliteWPF.MacroCompilers
{
    public static partial class MacroCompiler
    {
        #region ExtractedMethodsForMacroCompile 

        /// <summary>
        /// Returns false only when the macro counter has reached 2048 or adding a macro fails on
        /// size; every other outcome, including compiling nothing, returns true. The caller owns
        /// macroCounter, currentMacroIndex, slotMacroList, totalMacroSizeError and
        /// clearShiftModifier, and each macro added here advances or extends them. The statements
        /// shown only ever set the need* flags to true. recompileInheritedVirtualMapping may
        /// already be true on entry, and nothing here resets it.
        /// </summary>
        private static bool ReCompileGamepadShift(ref XBBinding curShiftButton, ref XBBinding curMainButton, ref bool recompileInheritedVirtualMapping,
            byte controllerIndex, ControllerTypeEnum controllerType, ref REWASD_CONTROLLER_PROFILE controllerProfile,
            ref MainXBBindingCollection bindingCollection, ShiftModificator shiftModifier,
            ref UInt32 macroCounter, int modeIndex, ref bool needMacroFeature,
            ref bool needRapidFireFeature, ref bool needAdvancedMappingFeature, ref UInt32 totalMacroSizeError,
            ref List<byte[]> slotMacroList, ref UInt32 currentMacroIndex,
            ref bool isCheatsExist, LicenseData licenseData, bool controllerAnalogTriggersPresent,
            bool controllerTriggerRumbleMotorPresent, bool joyconPair, ref List<int> clearShiftModifier)
        {

            // Keeps BTN_NOT_SELECTED when the shift modifier is not a gamepad button. The
            // clearShiftModifier test further down then matches only a curShiftButton that is
            // itself BTN_NOT_SELECTED.
            GamepadButton shiftGamepadButton = GamepadButton.BTN_NOT_SELECTED;
            bool shiftIsToggle = false;
            // Tilt mode is read once from the main collection and then used for every button-index
            // lookup and flag decision below, including those for the shift clone.
            bool isTiltMode = bindingCollection.GyroTiltDirectionalGroup.IsTiltMode;

            if (shiftModifier.IsGamepad)
            {
                shiftGamepadButton = shiftModifier.GamepadButton;
                shiftIsToggle = shiftModifier.IsToggle;
            }

            // One bit per controller slot, for example controllerIndex 2 gives 0b100 = 4. The
            // value is passed as the controller mask to the custom-macro adds.
            UInt16 controllerByteCode = (UInt16)(1 << controllerIndex);

            byte resSens, resSensY, resSensGyro, resSensGyroY, resSensGyroTilt, resSensGyroTiltY;
            // All six values start at the global sensitivity. Each pair is replaced only when its
            // group opts out of the global value: resSens/resSensY come from the left stick group,
            // resSensGyro/resSensGyroY from the right stick group, and
            // resSensGyroTilt/resSensGyroTiltY from the gyro-tilt group.
            resSens = resSensY = resSensGyro = resSensGyroY = resSensGyroTilt = resSensGyroTiltY = (byte)bindingCollection.MouseSensitivity;
            if (!bindingCollection.LeftStickDirectionalGroup.IsUseGlobalMouseSensitivity)
            {
                GetDirectionalGroupMouseSensitivity((byte)bindingCollection.MouseSensitivity, bindingCollection.LeftStickDirectionalGroup, ref resSens, ref resSensY);
            }
            if (!bindingCollection.RightStickDirectionalGroup.IsUseGlobalMouseSensitivity)
            {
                GetDirectionalGroupMouseSensitivity((byte)bindingCollection.MouseSensitivity, bindingCollection.RightStickDirectionalGroup, ref resSensGyro, ref resSensGyroY);
            }
            if (!bindingCollection.GyroTiltDirectionalGroup.IsUseGlobalMouseSensitivity)
            {
                GetDirectionalGroupMouseSensitivity((byte)bindingCollection.MouseSensitivity, bindingCollection.GyroTiltDirectionalGroup, ref resSensGyroTilt, ref resSensGyroTiltY);
            }

            // Stays blank unless a branch below matches. When no branch matches, withDeflection
            // stays false and this curve is never used.
            JALRALIA_GAMEPAD_STICK_DEFLECTION divideDeflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
            // This is the sensitivity passed to the mouse-analog compile. It is replaced by a
            // group's X or Y value only in a matching branch, so a non-matching case uses the
            // global MouseSensitivity, not the per-group override.
            byte resSensFinal = (byte)bindingCollection.MouseSensitivity;

            bool withDeflection = false;
            // Curves are considered only when the main button is a stick or gyro-tilt direction
            // and its single activator outputs mouse-analog movement.
            if (curMainButton.IsStickDirection || curMainButton.IsAnyGyroTiltDirection)
            {
                if (KeyScanCodeV2.IsMappedKeyByteMouseAnalog(curMainButton.SingleActivator.MappedKeyBytes))
                {
                    // Each override resets divideDeflection to the default curve before copying.
                    // Only the branch of the shift button's own group matches.
                    if (curShiftButton.GamepadButton.IsLeftStickDirection() && bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup.Sensitivity != null &&
                        !bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup.Sensitivity.IsDefault())
                    {
                        // Y-axis mouse outputs take the Y sensitivity. For example, a left-stick
                        // shift button mapped to mouse Y with a left group sensitivity of 30/40
                        // gives resSensFinal = 40.
                        resSensFinal = resSens;

                        if (KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(curMainButton.SingleActivator.MappedKeyBytes))
                        {
                            resSensFinal = resSensY;
                        }

                        // The stick default is set first. If the licence or controller check then
                        // fails, the macro still compiles with the default curve, and the need
                        // flag is raised instead of dropping the mapping.
                        XBUtils.SetStickCurveDeflectionDefault(ref divideDeflection);

                        if (bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup.IsSensitivityAllowedForController(controllerType, licenseData.IsAdvancedMappingFeatureUnlocked))
                        {
                            XBUtils.CopyStickDeflectionFromBinding(bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup.Sensitivity, ref divideDeflection);
                        }
                        else
                        {
                            needAdvancedMappingFeature = true;
                        }
                        // Marking deflection even when the copy was refused routes compilation
                        // into the custom mouse-analog path below rather than into copying the
                        // main macros.
                        withDeflection = true;

                    }
                    if (curShiftButton.GamepadButton.IsRightStickDirection() && bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup.Sensitivity != null &&
                        !bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup.Sensitivity.IsDefault())
                    {
                        // The right stick group's values sit in the variables named
                        // resSensGyro/resSensGyroY.
                        resSensFinal = resSensGyro;

                        if (KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(curMainButton.SingleActivator.MappedKeyBytes))
                        {
                            resSensFinal = resSensGyroY;
                        }

                        XBUtils.SetStickCurveDeflectionDefault(ref divideDeflection);

                        if (bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup.IsSensitivityAllowedForController(controllerType, licenseData.IsAdvancedMappingFeatureUnlocked))
                        {
                            XBUtils.CopyStickDeflectionFromBinding(bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup.Sensitivity, ref divideDeflection);
                        }
                        else
                        {
                            needAdvancedMappingFeature = true;
                        }
                        withDeflection = true;
                    }
                    // This gyro-tilt check tests curShiftButton for a tilt direction, like the
                    // stick branches and the virtual branch. When the main button is mouse-analog,
                    // the shift button is a tilt direction and the shift tilt group is not
                    // gyro-default, it overrides resSensFinal and divideDeflection.
                    if (curShiftButton.GamepadButton.IsAnyGyroTiltDirection() && bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup.Sensitivity != null &&
                        !bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup.Sensitivity.IsGyroDefault())
                    {
                        // Tilt uses the gyro-default test and gyro default curve instead of the
                        // stick ones, but still copies the curve through
                        // CopyStickDeflectionFromBinding.
                        resSensFinal = resSensGyroTilt;

                        if (KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(curMainButton.SingleActivator.MappedKeyBytes))
                        {
                            resSensFinal = resSensGyroTiltY;
                        }

                        XBUtils.SetGyroCurveDeflectionDefault(ref divideDeflection);

                        if (bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup.IsSensitivityAllowedForController(controllerType, licenseData.IsAdvancedMappingFeatureUnlocked))
                        {
                            XBUtils.CopyStickDeflectionFromBinding(bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup.Sensitivity, ref divideDeflection);
                        }
                        else
                        {
                            needAdvancedMappingFeature = true;
                        }
                        withDeflection = true;
                    }
                }
            }

            // This second curve serves mains mapped to a virtual gamepad stick direction. It
            // repeats the same three group checks but picks no mouse sensitivity, because only the
            // curve feeds the virtual-direction compile.
            JALRALIA_GAMEPAD_STICK_DEFLECTION divideVirtualMouseDeflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();

            bool withVirtualDirectionDeflection = false;
            if (curMainButton.IsStickDirection || curMainButton.IsAnyGyroTiltDirection)
            {
                if (KeyScanCodeV2.IsMappedVirtualGamepadStickDirection(curMainButton.SingleActivator.MappedKeyBytes))
                {
                    if (curShiftButton.GamepadButton.IsLeftStickDirection() && bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup.Sensitivity != null &&
                        !bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup.Sensitivity.IsDefault())
                    {
                        // As with the mouse curve, the reset comes before the licence-gated copy,
                        // so a refused copy leaves the default curve in place while still marking
                        // the virtual-direction path.
                        XBUtils.SetStickCurveDeflectionDefault(ref divideVirtualMouseDeflection);

                        if (bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup.IsSensitivityAllowedForController(controllerType, licenseData.IsAdvancedMappingFeatureUnlocked))
                        {
                            XBUtils.CopyStickDeflectionFromBinding(bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup.Sensitivity, ref divideVirtualMouseDeflection);
                        }
                        else
                        {
                            needAdvancedMappingFeature = true;
                        }
                        withVirtualDirectionDeflection = true;
                    }
                    if (curShiftButton.GamepadButton.IsRightStickDirection() && bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup.Sensitivity != null &&
                        !bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup.Sensitivity.IsDefault())
                    {
                        XBUtils.SetStickCurveDeflectionDefault(ref divideVirtualMouseDeflection);

                        if (bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup.IsSensitivityAllowedForController(controllerType, licenseData.IsAdvancedMappingFeatureUnlocked))
                        {
                            XBUtils.CopyStickDeflectionFromBinding(bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup.Sensitivity, ref divideVirtualMouseDeflection);
                        }
                        else
                        {
                            needAdvancedMappingFeature = true;
                        }
                        withVirtualDirectionDeflection = true;
                    }
                    if (curShiftButton.GamepadButton.IsAnyGyroTiltDirection() && bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup.Sensitivity != null &&
                        !bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup.Sensitivity.IsGyroDefault())
                    {
                        XBUtils.SetGyroCurveDeflectionDefault(ref divideVirtualMouseDeflection);

                        if (bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup.IsSensitivityAllowedForController(controllerType, licenseData.IsAdvancedMappingFeatureUnlocked))
                        {
                            XBUtils.CopyStickDeflectionFromBinding(bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup.Sensitivity, ref divideVirtualMouseDeflection);
                        }
                        else
                        {
                            needAdvancedMappingFeature = true;
                        }
                        withVirtualDirectionDeflection = true;
                    }
                }
            }

            // Runs whether or not the main button is a stick direction, and only for virtual-stick
            // outputs. A different shift max deflection forces recompiling the inherited mapping
            // unless the shift value is 32768. For example, main 32768 and shift 16000 sets the
            // flag; main 16000 and shift 32768 does not.
            if (KeyScanCodeV2.IsMappedVirtualGamepadStickDirection(curMainButton.SingleActivator.MappedKeyBytes))
            {
                if (KeyScanCodeV2.IsMappedVirtualGamepadLeftStickDirection(curMainButton.SingleActivator.MappedKeyBytes))
                {
                    if (bindingCollection.VirtualSticks?.VirtualLeftStick.MaxDeflection != bindingCollection.ShiftXBBindingCollections[modeIndex].VirtualSticks?.VirtualLeftStick.MaxDeflection)
                    {
                        // On the left stick a missing shift virtual-stick value also counts as a
                        // change once the two values differ.
                        if (bindingCollection.ShiftXBBindingCollections[modeIndex].VirtualSticks?.VirtualLeftStick.MaxDeflection == null || bindingCollection.ShiftXBBindingCollections[modeIndex].VirtualSticks.VirtualLeftStick.MaxDeflection != 32768)
                        {
                            recompileInheritedVirtualMapping = true;
                        }
                    }
                }
                if (KeyScanCodeV2.IsMappedVirtualGamepadRightStickDirection(curMainButton.SingleActivator.MappedKeyBytes))
                {
                    if (bindingCollection.VirtualSticks.VirtualRightStick.MaxDeflection != bindingCollection.ShiftXBBindingCollections[modeIndex].VirtualSticks.VirtualRightStick.MaxDeflection)
                    {
                        if (bindingCollection.ShiftXBBindingCollections[modeIndex].VirtualSticks.VirtualRightStick.MaxDeflection != 32768)
                        {
                            recompileInheritedVirtualMapping = true;
                        }
                    }
                }
            }

            bool restAllowRecompile = false;

            // With no curve and no recompile flag, the shift layer just reuses the main layer's
            // compiled macros.
            if (!(withDeflection || restAllowRecompile || withVirtualDirectionDeflection || recompileInheritedVirtualMapping))
            {
                // A MacroCounter of -1 means the main binding has no compiled macro to copy.
                // Copying also requires a virtual mapping or rumble on the main binding.
                if (curMainButton.MacroCounter != -1)
                {
                    if (curMainButton.IsAnyActivatorVirtualMappingPresent || curMainButton.SingleActivator.IsRumble)
                    {
                        CopyMainMacrosToShift(ref controllerProfile, ref macroCounter, curMainButton.MacroCounter, modeIndex + 1);

                        // When the configured gamepad shift button is this same button and is held
                        // (not toggle), or the main binding has its own toggle, the main macro
                        // counter is recorded so the caller can clear the shift modifier for it.
                        if (shiftGamepadButton == curShiftButton.GamepadButton)
                        {
                            if (!shiftIsToggle || curMainButton.IsAnyTogglePresent)
                            {
                                clearShiftModifier.Add(curMainButton.MacroCounter);
                            }
                        }
                    }
                }

                // The companion zero-rumble macro, when one exists, is copied under the same
                // virtual-mapping-or-rumble condition. It is never added to clearShiftModifier.
                if (curMainButton.ZeroRumbleCounter != -1)
                {
                    if (curMainButton.IsAnyActivatorVirtualMappingPresent || curMainButton.SingleActivator.IsRumble)
                    {
                        CopyMainMacrosToShift(ref controllerProfile, ref macroCounter, curMainButton.ZeroRumbleCounter, modeIndex + 1);
                    }
                }
            }
            else if (withDeflection)
            {
                // The press bytes are built for the shift button rather than the main one, using
                // the chosen curve and sensitivity, the wheel deflection, the linear curve
                // constant and layer modeIndex + 1.
                byte[] compileMacrosBytes = MacroCompilerVirtualMouse.CompileMouseAnalogBytes(controllerByteCode, isTiltMode, (byte)curMainButton.SingleActivator.MappedKeyBytes, curShiftButton.GamepadButton, divideDeflection, resSensFinal, (byte)bindingCollection.WheelDeflection, XBEliteCurveLinear, (byte)(modeIndex + 1));
                // The release sequence is the single byte that the prepend tables further down
                // label ret.
                byte[] lngRelBytes = { 0x9 };

                // A null compile result adds nothing and falls through to return true.
                if (compileMacrosBytes != null)
                {
                    if (macroCounter < 2048)
                    {
                        // A button that has no valid index for this controller type is skipped
                        // silently instead of failing the whole compile.
                        if (XBUtils.IsGamepadButtonIndexValid(curShiftButton.GamepadButton, controllerType, isTiltMode, false))
                        {
                            // The 0x2 bit is added only for gyro Y/Z directions outside tilt mode,
                            // the same rule used in the other two compile paths.
                            byte rewasdMacroFlag = 0x4; // REWASD_MACRO_FLAG_NEED_TIMER
                            if (curShiftButton.GamepadButton.IsGyroYZDirection() && !isTiltMode)
                            {
                                rewasdMacroFlag |= 0x2;
                            }

                            // Stored indices are one-based, so a zero-based index 5 becomes 6.
                            UInt16 gamepadButtonIndex = (UInt16)(XBUtils.GetGamepadButtonIndex(curShiftButton.GamepadButton, controllerType, isTiltMode, false) + 1);

                            if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, modeIndex + 1, ref compileMacrosBytes, ref lngRelBytes, ref slotMacroList,
                                                            ref currentMacroIndex, ref totalMacroSizeError, gamepadButtonIndex, controllerByteCode, 0, 0, 0, 0, 0, 0,
                                                            161, 0, rewasdMacroFlag, 0, false, "skip"))
                            {
                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!");
                                return false;
                            }
                        }
                    }
                    else
                    {
                        Tracer.TraceWrite("CompileConfigToControllerProfileSlot: macro counter >= REWASD_MAX_MACROS");
                        return false;
                    }
                }
            }
            else if (withVirtualDirectionDeflection)
            {
                // Press and release bytes are compiled separately, and both must be non-null
                // before anything is added. The rest of this branch mirrors the mouse-analog
                // branch.
                byte[] compileMacrosBytes = CompileDirectionToVirtualDirectionPressBytes(controllerByteCode, isTiltMode, curMainButton.SingleActivator.MappedKeyBytes, curShiftButton.GamepadButton, divideVirtualMouseDeflection, (byte)(modeIndex + 1));
                byte[] lngRelBytes = CompileDirectionToVirtualDirectionReleaseBytes(isTiltMode, curMainButton.SingleActivator.MappedKeyBytes, curShiftButton.GamepadButton);

                if (compileMacrosBytes != null && lngRelBytes != null)
                {
                    if (macroCounter < 2048)
                    {
                        if (XBUtils.IsGamepadButtonIndexValid(curShiftButton.GamepadButton, controllerType, isTiltMode, false))
                        {
                            byte rewasdMacroFlag = 0x4; // REWASD_MACRO_FLAG_NEED_TIMER
                            if (curShiftButton.GamepadButton.IsGyroYZDirection() && !isTiltMode)
                            {
                                rewasdMacroFlag |= 0x2;
                            }

                            UInt16 gamepadButtonIndex = (UInt16)(XBUtils.GetGamepadButtonIndex(curShiftButton.GamepadButton, controllerType, isTiltMode, false) + 1);

                            if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, modeIndex + 1, ref compileMacrosBytes, ref lngRelBytes, ref slotMacroList,
                                                            ref currentMacroIndex, ref totalMacroSizeError, gamepadButtonIndex, controllerByteCode, 0, 0, 0, 0, 0, 0,
                                                            161, 0, rewasdMacroFlag, 0, false, "skip"))
                            {
                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!");
                                return false;
                            }
                        }
                    }
                    else
                    {
                        Tracer.TraceWrite("CompileConfigToControllerProfileSlot: macro counter >= REWASD_MAX_MACROS");
                        return false;
                    }
                }
            }
            else if (recompileInheritedVirtualMapping)
            {
                // The clone is attached to the shift collection so that its activators compile
                // against the shift layer's settings, while the main binding stays unchanged.
                XBBinding shiftGamepadButtonBinding = curMainButton.Clone();
                shiftGamepadButtonBinding.HostCollection = bindingCollection.ShiftXBBindingCollections[modeIndex];

                if (XBUtils.IsGamepadButtonIndexValid(shiftGamepadButtonBinding.GamepadButton, controllerType, isTiltMode, false))
                {
                    // A missing macro licence only raises the need flag. Compilation continues.
                    if (shiftGamepadButtonBinding.IsAnyMacroSequenceNeedLicence && !licenseData.IsMacroFeatureUnlocked) { needMacroFeature = true; }

                    // The 0x8000 bit is set by default. For example, zero-based index 5 gives
                    // 0x8006. The two checks below clear it back to plain 6.
                    UInt16 gamepadButtonIndex = (UInt16)((XBUtils.GetGamepadButtonIndex(shiftGamepadButtonBinding.GamepadButton, controllerType, isTiltMode, false) + 1) | 0x8000);

                    UInt16 shiftControllerByteCode = (UInt16)(1 << controllerIndex);
                    GamepadButton currShiftGamepadButton = shiftGamepadButtonBinding.GamepadButton;
                    // Collects the shift layer's mask bindings that have more than one relevant
                    // condition and include this button.
                    List<MaskItem> shiftGamepadRelevantMaskItems = bindingCollection.ShiftXBBindingCollections[modeIndex].MaskBindingCollection.Where(x => x.MaskConditions.RelevantItemsCount > 1)
                        .Where(x => x.MaskConditions.IsGamepadButtonPresent(currShiftGamepadButton)).ToList();

                    if (shiftGamepadRelevantMaskItems.Count > 0)
                    {
                        // When every collected mask item involves a zone or direction, the plain
                        // index is used. If even one does not, the 0x8000 bit stays.
                        if (shiftGamepadRelevantMaskItems.Count(x => x.MaskConditions.IsZoneOrDirectionsPresent()) == shiftGamepadRelevantMaskItems.Count)
                        {
                            gamepadButtonIndex = (UInt16)(XBUtils.GetGamepadButtonIndex(shiftGamepadButtonBinding.GamepadButton, controllerType, isTiltMode, false) + 1);
                        }
                    }

                    // A zone or direction button with no relevant mask items also takes the plain
                    // index.
                    if (shiftGamepadButtonBinding.GamepadButton.IsAnyZoneOrDirections() && shiftGamepadRelevantMaskItems.Count == 0)
                    {
                        gamepadButtonIndex = (UInt16)(XBUtils.GetGamepadButtonIndex(shiftGamepadButtonBinding.GamepadButton, controllerType, isTiltMode, false) + 1);
                    }

                    // Builds a one-condition mask for this button on the gamepad family, with the
                    // current tilt mode, as the activator condition set for CompileActivators.
                    MaskItemConditionCollection shiftMaskItemConditionCollection = new MaskItemConditionCollection((MaskItem)null);
                    shiftMaskItemConditionCollection[0].GamepadButton = shiftGamepadButtonBinding.GamepadButton;
                    shiftMaskItemConditionCollection[0].ControllerFamily = ControllerFamily.Gamepad;
                    shiftMaskItemConditionCollection[0].IsTiltMode = isTiltMode;
                    List<ControllerTypeEnum> shiftControllerTypes = new List<ControllerTypeEnum> { controllerType };
                    // The controller list holds the one-bit mask, not the raw index, matching
                    // shiftControllerByteCode.
                    List<int> controllerIndexesList = new List<int> { 1 << controllerIndex };

                    KeyboardData keyboardData = new KeyboardData(bindingCollection.VirtualKeyboardRepeatRate, bindingCollection.VirtualKeyboardRepeatValue);
                    MouseData mouseData = new MouseData(bindingCollection.MouseSensitivity, bindingCollection.MouseDeflection, bindingCollection.MouseAcceleration, bindingCollection.WheelDeflection);

                    List<MaskItemCondition> shiftMaskItemConditionRelevant = shiftMaskItemConditionCollection.GetRelevantItemsCollection().ToList();

                    bool withDeflectionMouse = shiftGamepadButtonBinding.IsStickDirection || shiftGamepadButtonBinding.IsAnyGyroTiltDirection;

                    // Max deflections are generated for this button and layer and passed to
                    // activator compilation.
                    MaxDeflectionData maxDeflections = GamepadGenerateMaxDeflections(ref bindingCollection, shiftGamepadButtonBinding.GamepadButton, (byte)(modeIndex + 1));

                    byte rewasdMacroFlag = 0x0;

                    // Stick and gyro-tilt buttons need the timer flag, rumble activators add the
                    // rumble flag, and gyro Y/Z outside tilt mode adds 0x2. For example, a
                    // rumbling stick direction gets 0x14.
                    if (withDeflectionMouse) { rewasdMacroFlag |= 0x4; } // REWASD_MACRO_FLAG_NEED_TIMER

                    if (shiftGamepadButtonBinding.SingleActivator.IsRumble) { rewasdMacroFlag |= 0x10; } // REWASD_MACRO_FLAG_RUMBLE
                    if (shiftGamepadButtonBinding.GamepadButton.IsGyroYZDirection() && !isTiltMode) { rewasdMacroFlag |= 0x2; }

                    // A macro is added only when activator compilation succeeds and produces press
                    // bytes. Otherwise the zero-rumble step below still gets its chance.
                    if (shiftGamepadButtonBinding.CompileActivators(ref shiftMaskItemConditionRelevant, ref shiftControllerTypes, ref controllerIndexesList, controllerAnalogTriggersPresent,
                   controllerTriggerRumbleMotorPresent, joyconPair, ref isCheatsExist, licenseData, mouseData, keyboardData, maxDeflections, bindingCollection.ShiftXBBindingCollections[modeIndex].VirtualSticks,
                   ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, false, shiftGamepadRelevantMaskItems.Count > 0, withDeflectionMouse,
                   (byte)(modeIndex + 1)) && shiftGamepadButtonBinding.IsCompiledPressMacroBytesNotNull)
                    {
                        if (macroCounter < 2048)
                        {
                            if (XBUtils.IsGamepadButtonIndexValid(shiftGamepadButtonBinding.GamepadButton, controllerType, isTiltMode, false))
                            {
                                // Rewriting release bytes applies only to masked buttons whose
                                // existing non-empty release ends in a stop-press reset-and-ret
                                // pattern.
                                if (shiftGamepadRelevantMaskItems.Count > 0)
                                {
                                    byte[] releaseBytes = shiftGamepadButtonBinding.CompiledReleaseMacroBytes;

                                    if (releaseBytes != null && (releaseBytes.Length > 0))
                                    {
                                        if (shiftGamepadButtonBinding.IsMacroStopPressMacroResetAndRet())
                                        {
                                            byte[] prependBytes;
                                            // The longer table is chosen only when
                                            // App.ShortcutPressTimeInMs exceeds 100. Both tables
                                            // end with the same two entries.
                                            if (App.ShortcutPressTimeInMs > 100)
                                            {
                                                prependBytes = new byte[]
                                                {
                                                    17, 48, 123, 48, 1, 0, 3, 0,
                                                    4, 70, 0,
                                                    4, 20, 0, // XK_t
                                                    9 // ret
                                                };
                                            }
                                            else
                                            {
                                                prependBytes = new byte[]
                                                {
                                                    4, 20, 0,     // XK_t
                                                    9 // ret
                                                };
                                            }

                                            shiftGamepadButtonBinding.ReplaceReleaseMacroBytes(prependBytes);
                                        }
                                    }
                                }

                                // Only the first slot of each four-entry array is filled; the
                                // other three stay zero.
                                UInt16[] gamepadButtonIndexes = new UInt16[4] { gamepadButtonIndex, 0, 0, 0 };
                                UInt16[] controllerByteCodes = new UInt16[4] { shiftControllerByteCode, 0, 0, 0 };

                                if (!AddMacrosToList(ref controllerProfile, ref macroCounter, modeIndex + 1, ref shiftGamepadButtonBinding, ref slotMacroList,
                                   ref currentMacroIndex, ref totalMacroSizeError, gamepadButtonIndexes, controllerByteCodes, 161, 0,
                                   rewasdMacroFlag, 0, false, "skip"))
                                {
                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!");
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: macro counter >= REWASD_MAX_MACROS");
                            return false;
                        }
                    }
                    // A rumble activator also gets a zero-rumble macro, compiled with the turbo
                    // and toggle licence flags. It is added with no macro flags and the true
                    // argument, reusing the same button index and controller mask.
                    if (shiftGamepadButtonBinding.SingleActivator.IsRumble && shiftGamepadButtonBinding.CompileZeroRumble(ref shiftMaskItemConditionRelevant,
                        ref shiftControllerTypes, ref controllerIndexesList, controllerTriggerRumbleMotorPresent, bindingCollection.ShiftXBBindingCollections[modeIndex].VirtualSticks,
                         ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, licenseData.IsTurboFeatureUnlocked, licenseData.IsToggleFeatureUnlocked,
                         false, shiftGamepadRelevantMaskItems.Count > 0, withDeflectionMouse, (byte)(modeIndex + 1)) &&
                         shiftGamepadButtonBinding.IsCompiledPressMacroBytesNotNull)
                    {
                        if (macroCounter < 2048)
                        {
                            if (XBUtils.IsGamepadButtonIndexValid(shiftGamepadButtonBinding.GamepadButton, controllerType, isTiltMode, false))
                            {
                                UInt16[] gamepadButtonIndexes = new UInt16[4] { gamepadButtonIndex, 0, 0, 0 };
                                UInt16[] controllerByteCodes = new UInt16[4] { shiftControllerByteCode, 0, 0, 0 };

                                if (!AddMacrosToList(ref controllerProfile, ref macroCounter, modeIndex + 1, ref shiftGamepadButtonBinding, ref slotMacroList,
                                  ref currentMacroIndex, ref totalMacroSizeError, gamepadButtonIndexes, controllerByteCodes, 161, 0,
                                  0, 0,
                                  true, "skip"))
                                {
                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!");
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: macro counter >= REWASD_MAX_MACROS");
                            return false;
                        }
                    }
                }
            }
            // Reached after any path that neither hit the 2048 limit nor failed a size check,
            // including paths that added nothing.
            return true;
        }

        #endregion ExtractedMethodsForMacroCompile 
    }
}
