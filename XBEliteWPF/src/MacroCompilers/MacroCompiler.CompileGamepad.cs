/*
 * Compiles one controller's gamepad bindings into the shared controller profile and macro list. It
 * first writes per-controller settings: the power-down timeout, a gyro yaw bit and the four stick
 * sensitivities. It then adds empty placeholder macros for stick and gyro groups that have no
 * virtual mapping, and walks GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS. Each bound
 * button takes one of three paths: analog mouse output from a stick or gyro direction, a virtual
 * gamepad direction or whole virtual stick, or general activator compilation with mask, auto-map
 * and rumble handling. macroCounter, currentMacroIndex, totalMacroSizeError and slotMacroList are
 * updated in place through AddMacrosToList and AddCustomMacrosToList. The method returns false
 * when a checked add fails or 2048 macros are reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Services;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// controllerIndex picks the element written in each per-controller profile array and the
        /// bit in usrVController. The ref counters, slotMacroList and feature flags belong to the
        /// caller and are updated in place, so their values on entry carry into this call. An empty
        /// or null traceWriteTag turns off every trace string. A false return tells the caller to
        /// stop: a checked macro add failed or the 2048-entry macro limit was reached.
        /// </summary>
        private static bool CompileGamepad(
            byte controllerIndex,
            ControllerTypeEnum controllerType,
            ref BelsaZo.REWASD_CONTROLLER_PROFILE controllerProfile,
            ref MainXBBindingCollection bindingCollection,
            ref uint macroCounter,
            ref bool needMacroFeature,
            ref bool needRapidFireFeature,
            ref bool needAdvancedMappingFeature,
            ref uint totalMacroSizeError,
            ref List<byte[]> slotMacroList,
            ref uint currentMacroIndex,
            ref bool isCheatsExist,
            LicenseData licenseData,
            bool controllerAnalogTriggersPresent,
            bool controllerTriggerRumbleMotorPresent,
            bool controllerGyroPresent,
            bool joyconPair,
            ref GamepadService.MacroInfo macroInfo,
            bool isClone,
            ShiftModificatorDictionary shiftModificators,
            ref ControllerTypeEnum[] controllerTypes,
            string traceWriteTag
        )
        {
            // Bit mask that names this controller in every macro registered here. Index 0 gives
            // 0x0001 and index 3 gives 0x0008. Only indices 0 to 15 give a non-zero mask in 16
            // bits, and the byte templates below split it into a low and a high byte.
            ushort usrVController = (ushort)(1 << controllerIndex);
            // Guards for the virtual-stick branches in the loop. Several direction bindings of one
            // group reach the same branch, and a single whole-stick macro covers the group. The
            // first successful build sets the group's flag, and later directions of that group do
            // nothing there.
            bool leftStickVirtualStickMacroLocalCreated = false;
            bool rightStickVirtualStickMacroLocalCreated = false;
            bool gyroTiltVirtualStickMacroLocalCreated = false;
            // Read once and passed to every index lookup (GetGamepadButtonIndex,
            // IsGamepadButtonIndexValid and the trace helpers). It also picks key code 49 or 107
            // for the gyro group and decides whether lean buttons are compiled at all.
            bool isTiltMode = bindingCollection.GyroTiltDirectionalGroup.IsTiltMode;
            if (App.UserSettingsService.TurnOffControllerOption)
            {
                int turnOffControllerTimeout = App.UserSettingsService.TurnOffControllerTimeout;
                // The timeout is stored as one byte per controller, so only 1..255 is written. A
                // value of 0, a negative value or, for example, 300 leaves the profile entry
                // unchanged.
                if (turnOffControllerTimeout > 0 && turnOffControllerTimeout <= 255)
                    controllerProfile.PowerDownTimeout[controllerIndex] = (byte)turnOffControllerTimeout;
            }

            // Only a stored value of exactly 1 sets this controller's bit in ProfileVariables[22].
            // The |= keeps bits already set for other controllers, so index 1 turns 0x01 into
            // 0x03.
            if (RegistryHelper.GetValue("Config", "IsGyroYawDefault", 0) == 1)
                controllerProfile.ProfileVariables[22] |= (byte)(1 << controllerIndex);
            // All six mouse coefficients start from the global MouseSensitivity narrowed to a
            // byte, and the per-group calls below may replace an X/Y pair. Only the analog-mouse
            // path in the loop reads them, choosing X or Y by the mapped axis.
            byte mouseSensitivityLeftX = (byte)bindingCollection.MouseSensitivity;
            byte mouseSensitivityLeftY = (byte)bindingCollection.MouseSensitivity;
            byte mouseSensitivityRightX = (byte)bindingCollection.MouseSensitivity;
            byte mouseSensitivityRightY = (byte)bindingCollection.MouseSensitivity;
            byte mouseSensitivityGyroX = (byte)bindingCollection.MouseSensitivity;
            byte mouseSensitivityGyroY = (byte)bindingCollection.MouseSensitivity;
            // A group that opts out of the global value gets its own pair. The global byte is
            // passed in next to the two ref slots that GetDirectionalGroupMouseSensitivity may
            // overwrite.
            if (!bindingCollection.LeftStickDirectionalGroup.IsUseGlobalMouseSensitivity)
                GetDirectionalGroupMouseSensitivity((byte)bindingCollection.MouseSensitivity, bindingCollection.LeftStickDirectionalGroup, ref mouseSensitivityLeftX, ref mouseSensitivityLeftY);
            if (!bindingCollection.RightStickDirectionalGroup.IsUseGlobalMouseSensitivity)
                GetDirectionalGroupMouseSensitivity((byte)bindingCollection.MouseSensitivity, bindingCollection.RightStickDirectionalGroup, ref mouseSensitivityRightX, ref mouseSensitivityRightY);
            if (!bindingCollection.GyroTiltDirectionalGroup.IsUseGlobalMouseSensitivity)
                GetDirectionalGroupMouseSensitivity((byte)bindingCollection.MouseSensitivity, bindingCollection.GyroTiltDirectionalGroup, ref mouseSensitivityGyroX, ref mouseSensitivityGyroY);
            // Sensitivities outside 1..32768 fall back to 13573: 0 or 40000 store 13573, while
            // 32768 stores 32768. The group's XSensitivity goes into LeftStickYSensitivity and its
            // YSensitivity into LeftStickXSensitivity.
            if (bindingCollection.LeftStickDirectionalGroup.XSensitivity > 0 && bindingCollection.LeftStickDirectionalGroup.XSensitivity <= 32768)
                controllerProfile.LeftStickYSensitivity[controllerIndex] = (ushort)bindingCollection.LeftStickDirectionalGroup.XSensitivity;
            else
                controllerProfile.LeftStickYSensitivity[controllerIndex] = 13573;
            if (bindingCollection.LeftStickDirectionalGroup.YSensitivity > 0 && bindingCollection.LeftStickDirectionalGroup.YSensitivity <= 32768)
                controllerProfile.LeftStickXSensitivity[controllerIndex] = (ushort)bindingCollection.LeftStickDirectionalGroup.YSensitivity;
            else
                controllerProfile.LeftStickXSensitivity[controllerIndex] = 13573;
            // Same range check and 13573 fallback as the left stick. XSensitivity again goes into
            // the Y array and YSensitivity into the X array.
            if (bindingCollection.RightStickDirectionalGroup.XSensitivity > 0 && bindingCollection.RightStickDirectionalGroup.XSensitivity <= 32768)
                controllerProfile.RightStickYSensitivity[controllerIndex] = (ushort)bindingCollection.RightStickDirectionalGroup.XSensitivity;
            else
                controllerProfile.RightStickYSensitivity[controllerIndex] = 13573;
            if (bindingCollection.RightStickDirectionalGroup.YSensitivity > 0 && bindingCollection.RightStickDirectionalGroup.YSensitivity <= 32768)
                controllerProfile.RightStickXSensitivity[controllerIndex] = (ushort)bindingCollection.RightStickDirectionalGroup.YSensitivity;
            else
                controllerProfile.RightStickXSensitivity[controllerIndex] = 13573;
            // -1 means no whole-virtual-stick macro was registered for the group in this call. The
            // virtual-stick branches overwrite it with macroCounter just before adding their
            // macro.
            bindingCollection.LeftStickDirectionalGroupMacroCounter = -1;
            bindingCollection.RightStickDirectionalGroupMacroCounter = -1;
            // A stick group with no virtual mapping in any direction still gets an empty
            // placeholder macro: one-byte press and release arrays under key code 33 for this
            // controller, with trace text "skip". Code 33 is also the key of the left-stick
            // virtual-stick macro. Flag byte 4 matches the bit the activator path sets for stick
            // and gyro directions.
            if (!bindingCollection.LeftStickDirectionalGroup.IsAnyDirectionVirtualMappingPresent)
            {
                byte[] CompiledPressMacroBytes = new byte[1];
                byte[] CompiledReleaseMacroBytes = new byte[1];
                AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0U, ref CompiledPressMacroBytes, ref CompiledReleaseMacroBytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, (ushort)33U, usrVController, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (byte)4, 0U, false, "skip");
            }
            // Right-stick counterpart of the placeholder above, using key code 41, which the
            // right-stick virtual-stick macro also uses.
            if (!bindingCollection.RightStickDirectionalGroup.IsAnyDirectionVirtualMappingPresent)
            {
                byte[] CompiledPressMacroBytes = new byte[1];
                byte[] CompiledReleaseMacroBytes = new byte[1];
                AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0U, ref CompiledPressMacroBytes, ref CompiledReleaseMacroBytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, (ushort)41U, usrVController, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (byte)4, 0U, false, "skip");
            }
            if (!bindingCollection.GyroTiltDirectionalGroup.IsAnyDirectionVirtualMappingPresent)
            {
                // The gyro group's key code depends on the mode: 49 in tilt mode and 107
                // otherwise. The gyro virtual-stick macro picks it the same way.
                ushort keyCode = isTiltMode ? (ushort)49 : (ushort)107;
                byte[] CompiledPressMacroBytes = new byte[1];
                byte[] CompiledReleaseMacroBytes = new byte[1];
                AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0U, ref CompiledPressMacroBytes, ref CompiledReleaseMacroBytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, keyCode, usrVController, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (byte)4, 0U, false, "skip");
            }
            // Compilation follows the order of the fixed description table, not the order of the
            // bindings. A null result from TryGetValue means the button has no binding, and it is
            // skipped.
            foreach (GamepadButtonDescription gamepadButtonDescription in GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS)
            {
                XBBinding curMainButton = bindingCollection.TryGetValue(gamepadButtonDescription.Button);
                if (curMainButton != null)
                {
                    // Filters before any compilation. Gyro tilt directions need a gyro, and lean
                    // buttons are dropped in tilt mode. Controller types matched by
                    // IsNintendoSwitchJoyConL or IsNintendoSwitchJoyConR compile only buttons
                    // their half contains. A binding that fails any filter also skips
                    // PopulateMacroInfo at the end.
                    if (controllerGyroPresent || !curMainButton.GamepadButton.IsAnyGyroTiltDirection())
                    {
                        if (!(curMainButton.GamepadButton.IsGyroLean() & isTiltMode))
                        {
                            // Passes for any button that is not a gyro tilt direction, whenever
                            // joyconPair or isClone is false, and always for controllerIndex 0.
                            // For example, a gyro direction on clone index 1 of a pair is skipped.
                            if (!(curMainButton.GamepadButton.IsAnyGyroTiltDirection() & joyconPair & isClone) || controllerIndex <= (byte)0)
                            {
                                if (!controllerType.IsNintendoSwitchJoyConL() || curMainButton.GamepadButton.IsJoyConLeftContainsButton())
                                {
                                    if (!controllerType.IsNintendoSwitchJoyConR() || curMainButton.GamepadButton.IsJoyConRightContainsButton())
                                    {
                                        // Raises needRapidFireFeature when turbo is locked and the
                                        // binding uses turbo or toggle; both conditions lead to
                                        // the same flag. Once the flag is true this check is
                                        // skipped for later buttons, and nothing here clears it.
                                        if (!licenseData.IsTurboFeatureUnlocked && !needRapidFireFeature)
                                        {
                                            if (curMainButton.IsAnyCompilerTurboFlagPresent)
                                                needRapidFireFeature = true;
                                            if (curMainButton.IsAnyCompilerToggleFlagPresent)
                                                needRapidFireFeature = true;
                                        }
                                        // Stick and gyro tilt directions whose activators have no
                                        // virtual mapping get an empty placeholder macro keyed by
                                        // the 1-based button index, so index 10 gives key code 11.
                                        // This runs before the three compilation paths below and
                                        // does not depend on them.
                                        if (curMainButton.IsAnyGyroTiltDirection || curMainButton.IsStickDirection)
                                        {
                                            if (!curMainButton.IsAnyActivatorVirtualMappingPresent)
                                            {
                                                ushort currGamepadButtonIndex = (ushort)(XBUtils.GetGamepadButtonIndex(curMainButton.GamepadButton, controllerType, isTiltMode) + 1);
                                                byte[] CompiledPressMacroBytes = new byte[1];
                                                byte[] CompiledReleaseMacroBytes = new byte[1];
                                                AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0U, ref CompiledPressMacroBytes, ref CompiledReleaseMacroBytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, currGamepadButtonIndex, usrVController, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (byte)4, 0U, false, "skip");
                                            }
                                        }
                                        // First path: a stick or gyro direction whose single
                                        // activator outputs an analog mouse axis. The else
                                        // branches hold the other two paths: virtual gamepad
                                        // directions, then the general activator compiler for any
                                        // button with a valid index.
                                        if ((curMainButton.IsStickDirection || curMainButton.IsAnyGyroTiltDirection) && KeyScanCodeV2.IsMappedKeyByteMouseAnalog(curMainButton.SingleActivator.MappedKeyBytes))
                                        {
                                            // Falls back to the global sensitivity. The three
                                            // group tests are separate ifs. The matching group
                                            // fills gamepadStickDeflection, receives
                                            // needAdvancedMappingFeature by ref, and supplies its
                                            // own X coefficient, or Y when the mapped analog axis
                                            // is vertical.
                                            byte mouseCoef = (byte)bindingCollection.MouseSensitivity;
                                            BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION gamepadStickDeflection = BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                                            if (curMainButton.GamepadButton.IsLeftStickDirection())
                                            {
                                                PrepareDirectionalGroupDeflection(reWASDConfigJSON_3_0.StickEnum.Left, controllerType, bindingCollection.LeftStickDirectionalGroup, ref gamepadStickDeflection, licenseData, ref needAdvancedMappingFeature);
                                                mouseCoef = mouseSensitivityLeftX;
                                                if (KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(curMainButton.SingleActivator.MappedKeyBytes))
                                                    mouseCoef = mouseSensitivityLeftY;
                                            }

                                            if (curMainButton.GamepadButton.IsRightStickDirection())
                                            {
                                                PrepareDirectionalGroupDeflection(reWASDConfigJSON_3_0.StickEnum.Right, controllerType, bindingCollection.RightStickDirectionalGroup, ref gamepadStickDeflection, licenseData, ref needAdvancedMappingFeature);
                                                mouseCoef = mouseSensitivityRightX;
                                                if (KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(curMainButton.SingleActivator.MappedKeyBytes))
                                                    mouseCoef = mouseSensitivityRightY;
                                            }

                                            if (curMainButton.GamepadButton.IsAnyGyroTiltDirection())
                                            {
                                                PrepareDirectionalGroupDeflection(reWASDConfigJSON_3_0.StickEnum.Gyro, controllerType, bindingCollection.GyroTiltDirectionalGroup, ref gamepadStickDeflection, licenseData, ref needAdvancedMappingFeature);
                                                mouseCoef = mouseSensitivityGyroX;
                                                if (KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(curMainButton.SingleActivator.MappedKeyBytes))
                                                    mouseCoef = mouseSensitivityGyroY;
                                            }

                                            // The trace strings stay empty unless tracing is on.
                                            // msgUITraceText is still passed to AddMacrosToList as
                                            // the macro's description either way.
                                            string msgTraceActivatorMainButton = "";
                                            string msgUITraceText = "";
                                            if (!string.IsNullOrEmpty(traceWriteTag))
                                            {
                                                msgTraceActivatorMainButton = "    Activator                         [Main   ]  ";
                                                // The description lookup casts the 0-based button
                                                // index to the button enum, unlike the 1-based key
                                                // codes registered below.
                                                msgUITraceText = "Source    -> Gamepad [" + controllerType.GetLetter() + " " + controllerIndex + ": " + GetGamepadButtonDescriptionForTrace((BelsaZo.JALRALIA_GAMEPAD_BUTTON)XBUtils.GetGamepadButtonIndex(curMainButton.GamepadButton, controllerType, isTiltMode), controllerType) + "]  ";
                                                msgTraceActivatorMainButton += msgUITraceText;
                                            }

                                            // CompileStickMouse builds the macro into
                                            // curMainButton using the linear curve and the wheel
                                            // deflection narrowed to a byte. A macro is registered
                                            // only when it reports success and produced press
                                            // bytes; otherwise the button is left without one and
                                            // compilation goes on.
                                            if (curMainButton.CompileStickMouse(usrVController, isTiltMode, gamepadStickDeflection, mouseCoef, (byte)bindingCollection.WheelDeflection, traceWriteTag, msgTraceActivatorMainButton, BelsaZo.REWASD_CURVE_TYPE.XBEliteCurveLinear, 0) && curMainButton.IsCompiledPressMacroBytesNotNull)
                                            {
                                                // The macro table holds at most 2048 entries.
                                                // Reaching that limit before an add aborts the whole
                                                // compilation with false. An index that is invalid
                                                // for this controller type only skips the add.
                                                if ((int)macroCounter < 2048)
                                                {
                                                    if (XBUtils.IsGamepadButtonIndexValid(curMainButton.GamepadButton, controllerType, isTiltMode))
                                                    {
                                                        // Flag 4 is always set on this path, and bit 2 is
                                                        // added for gyro Y/Z directions outside tilt mode.
                                                        // Such a direction gets 6 and every other button
                                                        // here gets 4.
                                                        byte compiledMacroFlagEx = 4;
                                                        if (curMainButton.GamepadButton.IsGyroYZDirection() && !isTiltMode)
                                                            compiledMacroFlagEx |= 2;
                                                        // Only the first of the four key-code and controller
                                                        // slots is used: the 1-based button index and this
                                                        // controller's bit.
                                                        ushort[] keyCodeEx = new ushort[4]
                                                            {
                                                                (ushort) (XBUtils.GetGamepadButtonIndex(curMainButton.GamepadButton, controllerType, isTiltMode) + 1),
                                                                (ushort) 0,
                                                                (ushort) 0,
                                                                (ushort) 0
                                                            };
                                                        ushort[] usrVControllerEx = new ushort[4]
                                                        {
                                                            usrVController,
                                                            (ushort) 0,
                                                            (ushort) 0,
                                                            (ushort) 0
                                                        };
                                                        // A binding with no feature flags is registered with
                                                        // 32 instead of 0.
                                                        uint featureFlags = curMainButton.FeatureFlags != 0U ? curMainButton.FeatureFlags : 32U;
                                                        // AddMacrosToList registers curMainButton's compiled
                                                        // macro and receives the shared counters and size
                                                        // total by ref. A false result is reported as a size
                                                        // error and ends compilation.
                                                        if (!AddMacrosToList(ref controllerProfile, ref macroCounter, 0U, ref curMainButton, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, keyCodeEx, usrVControllerEx, (ushort)161, (ushort)0, compiledMacroFlagEx, featureFlags, false, msgUITraceText))
                                                        {
                                                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!", false);
                                                            return false;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: macro counter >= REWASD_MAX_MACROS", false);
                                                    return false;
                                                }
                                            }
                                        }
                                        else if ((curMainButton.IsStickDirection || curMainButton.IsAnyGyroTiltDirection) && KeyScanCodeV2.IsMappedVirtualGamepadDirection(curMainButton.SingleActivator.MappedKeyBytes))
                                        {
                                            // Second path: the direction maps to a virtual gamepad
                                            // direction. The deflection is prepared from the
                                            // direction's own group before the code chooses
                                            // between a whole-virtual-stick macro and a
                                            // per-direction macro.
                                            BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION gamepadStickDeflection = BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                                            if (curMainButton.GamepadButton.IsLeftStickDirection())
                                                PrepareDirectionalGroupDeflection(reWASDConfigJSON_3_0.StickEnum.Left, controllerType, bindingCollection.LeftStickDirectionalGroup, ref gamepadStickDeflection, licenseData, ref needAdvancedMappingFeature);
                                            if (curMainButton.GamepadButton.IsRightStickDirection())
                                                PrepareDirectionalGroupDeflection(reWASDConfigJSON_3_0.StickEnum.Right, controllerType, bindingCollection.RightStickDirectionalGroup, ref gamepadStickDeflection, licenseData, ref needAdvancedMappingFeature);
                                            if (curMainButton.GamepadButton.IsAnyGyroTiltDirection())
                                                PrepareDirectionalGroupDeflection(reWASDConfigJSON_3_0.StickEnum.Gyro, controllerType, bindingCollection.GyroTiltDirectionalGroup, ref gamepadStickDeflection, licenseData, ref needAdvancedMappingFeature);

                                            // When the left stick group as a whole is bound to a
                                            // virtual stick, one macro covers every direction.
                                            // Directions after the first successful build do
                                            // nothing, and per-direction compilation is never
                                            // reached for this group.
                                            if (curMainButton.GamepadButton.IsLeftStickDirection() && (bindingCollection.LeftStickDirectionalGroup.IsBoundToVirtualLeftStick || bindingCollection.LeftStickDirectionalGroup.IsBoundToVirtualRightStick))
                                            {
                                                if (!leftStickVirtualStickMacroLocalCreated)
                                                {
                                                    bool invertX = false;
                                                    bool invertY = false;
                                                    // Each template is an opcode byte followed by
                                                    // usrVController in little-endian order. For
                                                    // controllerIndex 1 the mask is 2, giving {25, 2,
                                                    // 0}. The right-stick branch uses 28, 26 and 27
                                                    // instead.
                                                    byte[] CompiledStickXPress = new byte[3]
                                                        {
                                                            (byte) 25,
                                                            (byte) ((uint) usrVController % 256U),
                                                            (byte) ((int) usrVController / 256)
                                                        };
                                                    byte[] CompiledStickYPress = new byte[3]
                                                        {
                                                            (byte) 23,
                                                            (byte) ((uint) usrVController % 256U),
                                                            (byte) ((int) usrVController / 256)
                                                        };
                                                    byte[] CompiledStickYAbsValuePress = new byte[3]
                                                        {
                                                            (byte) 24,
                                                            (byte) ((uint) usrVController % 256U),
                                                            (byte) ((int) usrVController / 256)
                                                        };
                                                    // 99 and 100 are the default X and Y commands here,
                                                    // with 101 and 102 as alternates. Only the left and
                                                    // up directions' mapped keys decide. Left mapped to
                                                    // LeftStickRight only inverts X, RightStickLeft
                                                    // switches X to 101, and RightStickRight switches
                                                    // and inverts. Any other mapping keeps the defaults.
                                                    // Example: Left→RightStickRight and Up→LeftStickUp
                                                    // give stickXCMD 101 with invertX true, and
                                                    // stickYCMD 100 with invertY false.
                                                    byte stickXCMD = 99;
                                                    byte stickYCMD = 100;
                                                    if (bindingCollection.LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickRight)
                                                        invertX = true;
                                                    else if (bindingCollection.LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickLeft)
                                                        stickXCMD = 101;
                                                    else if (bindingCollection.LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickRight)
                                                    {
                                                        stickXCMD = 101;
                                                        invertX = true;
                                                    }
                                                    // Y follows the same three cases, using the up
                                                    // direction's mapping, LeftStickDown for inversion
                                                    // and 102 as the alternate command.
                                                    if (bindingCollection.LeftStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickDown)
                                                        invertY = true;
                                                    else if (bindingCollection.LeftStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickUp)
                                                        stickYCMD = 102;
                                                    else if (bindingCollection.LeftStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickDown)
                                                    {
                                                        stickYCMD = 102;
                                                        invertY = true;
                                                    }
                                                    // Each chosen command yields a global and a local
                                                    // relative-axis variable. The press and release
                                                    // builders both receive all four, so the two macros
                                                    // work on the same variables.
                                                    byte CommandGlobalAxisX = GetVarGlobalVirtualStickRelativeAxisByCommand((BelsaZo.REWASD_MACRO_COMMAND)stickXCMD);
                                                    byte CommandLocalAxisX = GetVarLocalVirtualStickRelativeAxisByCommand((BelsaZo.REWASD_MACRO_COMMAND)stickXCMD);
                                                    byte CommandGlobalAxisY = GetVarGlobalVirtualStickRelativeAxisByCommand((BelsaZo.REWASD_MACRO_COMMAND)stickYCMD);
                                                    byte CommandLocalAxisY = GetVarLocalVirtualStickRelativeAxisByCommand((BelsaZo.REWASD_MACRO_COMMAND)stickYCMD);
                                                    // The press and release builders get the same
                                                    // commands and axis variables. The trailing byte 6
                                                    // here is 7 in the right-stick branch.
                                                    byte[] compiledPressMacroBytes = VirtualStickPress(CompiledStickXPress, CompiledStickYPress, CompiledStickYAbsValuePress, stickXCMD, stickYCMD, CommandGlobalAxisX, CommandLocalAxisX, CommandGlobalAxisY, CommandLocalAxisY, gamepadStickDeflection, invertX, invertY, (byte)6, 0);
                                                    byte[] compiledReleaseMacroBytes = VirtualStickRelease(stickXCMD, stickYCMD, CommandGlobalAxisX, CommandLocalAxisX, CommandGlobalAxisY, CommandLocalAxisY, (byte)6);
                                                    // If either builder returns null, nothing is
                                                    // registered and the created flag stays false, so
                                                    // the next direction of the same group tries again.
                                                    if (compiledPressMacroBytes != null && compiledReleaseMacroBytes != null)
                                                    {
                                                        // virtualStickMessageTrace stays empty without
                                                        // tracing, but it is always passed as the macro
                                                        // description.
                                                        string virtualStickMessageTrace = "";
                                                        if (!string.IsNullOrEmpty(traceWriteTag))
                                                        {
                                                            string msgTraceActivatorMainButton = "    Activator                         [Main   ]  ";
                                                            // The source label names the physical stick. The
                                                            // mapping line says which virtual stick the group is
                                                            // bound to.
                                                            string msgUITraceText = "Source    -> Gamepad [" + controllerType.GetLetter() + " " + controllerIndex + ": LeftStick]  ";
                                                            virtualStickMessageTrace = msgUITraceText;
                                                            msgTraceActivatorMainButton += msgUITraceText;
                                                            string msgTraceMapping = "Mapping";
                                                            string msgTraceMappingText = msgTraceMapping + "   -> " + "Single:" + (bindingCollection.LeftStickDirectionalGroup.IsBoundToVirtualLeftStick ? " Virtual LeftStick" : " Virtual RightStick");
                                                            Tracer.TraceWriteTag(traceWriteTag, msgTraceActivatorMainButton, false);
                                                            Tracer.TraceWriteTag(traceWriteTag, "                                                 " + msgTraceMappingText, false);
                                                        }
                                                        // Sets the group counter to the macroCounter value
                                                        // just before the add, replacing the -1 written at
                                                        // the start.
                                                        bindingCollection.LeftStickDirectionalGroupMacroCounter = (int)macroCounter;
                                                        uint featureFlags = curMainButton.FeatureFlags != 0U ? curMainButton.FeatureFlags : 32U;
                                                        // Registered under key code 33, the same code as the
                                                        // placeholder. The 161 sits in the argument position
                                                        // where AddMacrosToList receives 161 elsewhere in
                                                        // this method.
                                                        if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0U, ref compiledPressMacroBytes, ref compiledReleaseMacroBytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, (ushort)33U, usrVController, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)161, (ushort)0, (byte)4, featureFlags, false, virtualStickMessageTrace))
                                                        {
                                                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!", false);
                                                            return false;
                                                        }
                                                        // Set only after the add succeeds, so a failed build
                                                        // leaves later directions of the group free to
                                                        // retry.
                                                        leftStickVirtualStickMacroLocalCreated = true;
                                                    }
                                                }
                                            }
                                            else if (curMainButton.GamepadButton.IsRightStickDirection() && (bindingCollection.RightStickDirectionalGroup.IsBoundToVirtualLeftStick || bindingCollection.RightStickDirectionalGroup.IsBoundToVirtualRightStick))
                                            {
                                                // Mirror of the left-stick branch for the right
                                                // stick group: templates 28, 26 and 27, default
                                                // commands 101 and 102, alternates 99 and 100, and
                                                // key code 41 below. Left mapped to RightStickRight
                                                // only inverts X, LeftStickLeft switches to 99, and
                                                // LeftStickRight switches and inverts.
                                                if (!rightStickVirtualStickMacroLocalCreated)
                                                {
                                                    bool invertX = false;
                                                    bool invertY = false;
                                                    byte[] CompiledStickXPress = new byte[3]
                                                        {
                                                            (byte) 28,
                                                            (byte) ((uint) usrVController % 256U),
                                                            (byte) ((int) usrVController / 256)
                                                        };
                                                    byte[] CompiledStickYPress = new byte[3]
                                                        {
                                                            (byte) 26,
                                                            (byte) ((uint) usrVController % 256U),
                                                            (byte) ((int) usrVController / 256)
                                                        };
                                                    byte[] CompiledStickYAbsValuePress = new byte[3]
                                                        {
                                                            (byte) 27,
                                                            (byte) ((uint) usrVController % 256U),
                                                            (byte) ((int) usrVController / 256)
                                                        };
                                                    byte stickXCMD = 101;
                                                    byte stickYCMD = 102;
                                                    if (bindingCollection.RightStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickRight)
                                                        invertX = true;
                                                    else if (bindingCollection.RightStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickLeft)
                                                        stickXCMD = 99;
                                                    else if (bindingCollection.RightStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickRight)
                                                    {
                                                        stickXCMD = 99;
                                                        invertX = true;
                                                    }
                                                    if (bindingCollection.RightStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickDown)
                                                        invertY = true;
                                                    else if (bindingCollection.RightStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickUp)
                                                        stickYCMD = 100;
                                                    else if (bindingCollection.RightStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickDown)
                                                    {
                                                        stickYCMD = 100;
                                                        invertY = true;
                                                    }
                                                    byte CommandGlobalAxisX = GetVarGlobalVirtualStickRelativeAxisByCommand((BelsaZo.REWASD_MACRO_COMMAND)stickXCMD);
                                                    byte CommandLocalAxisX = GetVarLocalVirtualStickRelativeAxisByCommand((BelsaZo.REWASD_MACRO_COMMAND)stickXCMD);
                                                    byte CommandGlobalAxisY = GetVarGlobalVirtualStickRelativeAxisByCommand((BelsaZo.REWASD_MACRO_COMMAND)stickYCMD);
                                                    byte CommandLocalAxisY = GetVarLocalVirtualStickRelativeAxisByCommand((BelsaZo.REWASD_MACRO_COMMAND)stickYCMD);
                                                    // The trailing byte passed to both builders is 7
                                                    // here and 6 in the left-stick branch.
                                                    byte[] compiledPressMacroBytes = VirtualStickPress(CompiledStickXPress, CompiledStickYPress, CompiledStickYAbsValuePress, stickXCMD, stickYCMD, CommandGlobalAxisX, CommandLocalAxisX, CommandGlobalAxisY, CommandLocalAxisY, gamepadStickDeflection, invertX, invertY, (byte)7, 0);
                                                    byte[] compiledReleaseMacroBytes = VirtualStickRelease(stickXCMD, stickYCMD, CommandGlobalAxisX, CommandLocalAxisX, CommandGlobalAxisY, CommandLocalAxisY, (byte)7);
                                                    if (compiledPressMacroBytes != null && compiledReleaseMacroBytes != null)
                                                    {
                                                        string virtualStickMessageTrace = "";
                                                        if (!string.IsNullOrEmpty(traceWriteTag))
                                                        {
                                                            string msgTraceActivatorMainButton = "    Activator                         [Main   ]  ";
                                                            string msgUITraceText = "Source    -> Gamepad [" + controllerType.GetLetter() + " " + controllerIndex + ": RightStick]  ";
                                                            virtualStickMessageTrace = msgUITraceText;
                                                            msgTraceActivatorMainButton += msgUITraceText;
                                                            string msgTraceMapping = "Mapping";
                                                            string msgTraceMappingText = msgTraceMapping + "   -> " + "Single:" + (bindingCollection.RightStickDirectionalGroup.IsBoundToVirtualLeftStick ? " Virtual LeftStick" : " Virtual RightStick");
                                                            Tracer.TraceWriteTag(traceWriteTag, msgTraceActivatorMainButton, false);
                                                            Tracer.TraceWriteTag(traceWriteTag, "                                                 " + msgTraceMappingText, false);
                                                        }
                                                        // Records the counter for the right stick group, the
                                                        // same way the left-stick branch records its own.
                                                        bindingCollection.RightStickDirectionalGroupMacroCounter = (int)macroCounter;
                                                        uint featureFlags = curMainButton.FeatureFlags != 0U ? curMainButton.FeatureFlags : 32U;
                                                        if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0U, ref compiledPressMacroBytes, ref compiledReleaseMacroBytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, (ushort)41U, usrVController, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)161, (ushort)0, (byte)4, featureFlags, false, virtualStickMessageTrace))
                                                        {
                                                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!", false);
                                                            return false;
                                                        }
                                                        rightStickVirtualStickMacroLocalCreated = true;
                                                    }
                                                }
                                            }
                                            else if (curMainButton.GamepadButton.IsGyroTiltDirection() && (bindingCollection.GyroTiltDirectionalGroup.IsBoundToVirtualLeftStick || bindingCollection.GyroTiltDirectionalGroup.IsBoundToVirtualRightStick))
                                            {
                                                // Gyro tilt group bound to a virtual stick. X/Y
                                                // command selection matches the right stick, but
                                                // there are no byte templates.
                                                // GyroTiltVirtualStickPress builds the press bytes
                                                // from the tilt mode, this controller's mask and the
                                                // group itself. This branch tests
                                                // IsGyroTiltDirection, so a gyro direction that
                                                // fails it falls through to the per-direction case.
                                                if (!gyroTiltVirtualStickMacroLocalCreated)
                                                {
                                                    bool invertX = false;
                                                    bool invertY = false;
                                                    byte stickXCMD = 101;
                                                    byte stickYCMD = 102;
                                                    if (bindingCollection.GyroTiltDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickRight)
                                                        invertX = true;
                                                    else if (bindingCollection.GyroTiltDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickLeft)
                                                        stickXCMD = 99;
                                                    else if (bindingCollection.GyroTiltDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickRight)
                                                    {
                                                        stickXCMD = 99;
                                                        invertX = true;
                                                    }
                                                    if (bindingCollection.GyroTiltDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickDown)
                                                        invertY = true;
                                                    else if (bindingCollection.GyroTiltDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickUp)
                                                        stickYCMD = 100;
                                                    else if (bindingCollection.GyroTiltDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickDown)
                                                    {
                                                        stickYCMD = 100;
                                                        invertY = true;
                                                    }
                                                    byte CommandGlobalAxisX = GetVarGlobalVirtualStickRelativeAxisByCommand((BelsaZo.REWASD_MACRO_COMMAND)stickXCMD);
                                                    byte CommandLocalAxisX = GetVarLocalVirtualStickRelativeAxisByCommand((BelsaZo.REWASD_MACRO_COMMAND)stickXCMD);
                                                    byte CommandGlobalAxisY = GetVarGlobalVirtualStickRelativeAxisByCommand((BelsaZo.REWASD_MACRO_COMMAND)stickYCMD);
                                                    byte CommandLocalAxisY = GetVarLocalVirtualStickRelativeAxisByCommand((BelsaZo.REWASD_MACRO_COMMAND)stickYCMD);
                                                    byte[] compiledPressMacroBytes = GyroTiltVirtualStickPress(isTiltMode, usrVController, bindingCollection.GyroTiltDirectionalGroup, stickXCMD, stickYCMD, CommandGlobalAxisX, CommandLocalAxisX, CommandGlobalAxisY, CommandLocalAxisY, gamepadStickDeflection, invertX, invertY, 0);
                                                    byte[] compiledReleaseMacroBytes = GyroTiltVirtualStickRelease(isTiltMode, stickXCMD, stickYCMD, CommandGlobalAxisX, CommandLocalAxisX, CommandGlobalAxisY, CommandLocalAxisY);
                                                    if (compiledPressMacroBytes != null && compiledReleaseMacroBytes != null)
                                                    {
                                                        string virtualStickMessageTrace = "";
                                                        if (!string.IsNullOrEmpty(traceWriteTag))
                                                        {
                                                            string msgTraceActivatorMainButton = "    Activator                         [Main   ]  ";
                                                            string msgUITraceText = "Source    -> Gamepad [" + controllerType.GetLetter() + " " + controllerIndex + ": RightStick]  ";
                                                            virtualStickMessageTrace = msgUITraceText;
                                                            msgTraceActivatorMainButton += msgUITraceText;
                                                            string msgTraceMapping = "Mapping";
                                                            string msgTraceMappingText = msgTraceMapping + "   -> " + "Single:" + (bindingCollection.GyroTiltDirectionalGroup.IsBoundToVirtualLeftStick ? " Virtual LeftStick" : " Virtual RightStick");
                                                            Tracer.TraceWriteTag(traceWriteTag, msgTraceActivatorMainButton, false);
                                                            Tracer.TraceWriteTag(traceWriteTag, "                                                 " + msgTraceMappingText, false);
                                                        }
                                                        bindingCollection.GyroTiltDirectionalGroupMacroCounter = (int)macroCounter;
                                                        // Same key code choice as the gyro placeholder: 49
                                                        // in tilt mode and 107 otherwise.
                                                        ushort keyCode = isTiltMode ? (ushort)49 : (ushort)107;
                                                        uint featureFlags = curMainButton.FeatureFlags != 0U ? curMainButton.FeatureFlags : 32U;
                                                        if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0U, ref compiledPressMacroBytes, ref compiledReleaseMacroBytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, keyCode, usrVController, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)161, (ushort)0, (byte)4, featureFlags, false, virtualStickMessageTrace))
                                                        {
                                                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!", false);
                                                            return false;
                                                        }
                                                        gyroTiltVirtualStickMacroLocalCreated = true;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Per-direction case: the direction's group is not
                                                // bound to a whole virtual stick.
                                                // CompileStickDirectionToVirtualDirection builds a
                                                // macro for this one direction, and it is registered
                                                // under the same 2048 limit, index check and flags
                                                // as on the analog-mouse path.
                                                string traceSourceActivator0 = "";
                                                string traceOutputActivator0 = "";
                                                if (!string.IsNullOrEmpty(traceWriteTag))
                                                {
                                                    traceSourceActivator0 = "    Activator                         [Main   ]  ";
                                                    traceOutputActivator0 = "Source    -> Gamepad [" + controllerType.GetLetter() + " " + controllerIndex + ": " + GetGamepadButtonDescriptionForTrace((BelsaZo.JALRALIA_GAMEPAD_BUTTON)XBUtils.GetGamepadButtonIndex(curMainButton.GamepadButton, controllerType, isTiltMode), controllerType) + "]  ";
                                                    traceSourceActivator0 += traceOutputActivator0;
                                                }
                                                if (curMainButton.CompileStickDirectionToVirtualDirection(usrVController, isTiltMode, gamepadStickDeflection, traceWriteTag, traceSourceActivator0, 0) && curMainButton.IsCompiledPressMacroBytesNotNull)
                                                {
                                                    if ((int)macroCounter < 2048)
                                                    {
                                                        if (XBUtils.IsGamepadButtonIndexValid(curMainButton.GamepadButton, controllerType, isTiltMode))
                                                        {
                                                            // Same flag rule as the mouse path: 4, plus 2 for a
                                                            // gyro Y/Z direction outside tilt mode.
                                                            byte compiledMacroFlagEx = 4;
                                                            if (curMainButton.GamepadButton.IsGyroYZDirection() && !isTiltMode)
                                                                compiledMacroFlagEx |= 2;
                                                            ushort[] keyCodeEx = new ushort[4]
                                                            {
                                                                (ushort) (XBUtils.GetGamepadButtonIndex(curMainButton.GamepadButton, controllerType, isTiltMode) + 1),
                                                                (ushort) 0,
                                                                (ushort) 0,
                                                                (ushort) 0
                                                            };
                                                            ushort[] usrVControllerEx = new ushort[4]
                                                            {
                                                                usrVController,
                                                                (ushort) 0,
                                                                (ushort) 0,
                                                                (ushort) 0
                                                            };
                                                            uint featureFlags = curMainButton.FeatureFlags != 0U ? curMainButton.FeatureFlags : 32U;
                                                            if (!AddMacrosToList(ref controllerProfile, ref macroCounter, 0U, ref curMainButton, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, keyCodeEx, usrVControllerEx, (ushort)161, (ushort)0, compiledMacroFlagEx, featureFlags, false, traceOutputActivator0))
                                                            {
                                                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!", false);
                                                                return false;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Tracer.TraceWrite("CompileConfigToControllerProfileSlot: macro counter >= REWASD_MAX_MACROS", false);
                                                        return false;
                                                    }
                                                }
                                            }
                                        }
                                        else if (XBUtils.IsGamepadButtonIndexValid(curMainButton.GamepadButton, controllerType, isTiltMode))
                                        {
                                            // Third path, taken by any button with a valid index
                                            // that the first two paths did not take. Macro
                                            // sequences that need a licence raise needMacroFeature
                                            // when macros are locked.
                                            if (curMainButton.IsAnyMacroSequenceNeedLicence && !licenseData.IsMacroFeatureUnlocked)
                                                needMacroFeature = true;
                                            // The activator key code is the 1-based index with bit
                                            // 15 set: index 9 gives 10 | 32768 = 32778. The bit is
                                            // dropped below in two cases: every relevant mask
                                            // involves a zone or direction, or the button itself
                                            // is a zone or direction and no relevant mask exists.
                                            ushort activatorKeyCode = (ushort)(XBUtils.GetGamepadButtonIndex(curMainButton.GamepadButton, controllerType, isTiltMode) + 1 | 32768);
                                            ushort usrVControllerNum = usrVController;
                                            GamepadButton currGamepadButton = curMainButton.GamepadButton;
                                            // Relevant masks are masks with more than one relevant
                                            // condition that include this button. A mask made of
                                            // this button alone is not counted.
                                            List<MaskItem> relevantMasks = bindingCollection.MaskBindingCollection.Where(x => x.MaskConditions.RelevantItemsCount > 1 && x.MaskConditions.IsGamepadButtonPresent(currGamepadButton)).ToList();
                                            // A match count equal to the total means every
                                            // relevant mask contains a zone or direction. The
                                            // Count > 0 guard keeps an empty list from passing
                                            // this test.
                                            if (relevantMasks.Count > 0 && relevantMasks.Count(x => x.MaskConditions.IsZoneOrDirectionsPresent()) == relevantMasks.Count)
                                                activatorKeyCode = (ushort)(XBUtils.GetGamepadButtonIndex(curMainButton.GamepadButton, controllerType, isTiltMode) + 1);
                                            if (currGamepadButton.IsAnyZoneOrDirections() && relevantMasks.Count == 0)
                                                activatorKeyCode = (ushort)(XBUtils.GetGamepadButtonIndex(curMainButton.GamepadButton, controllerType, isTiltMode) + 1);
                                            // Builds a one-condition mask that describes only this
                                            // button, its family and the tilt mode. Its relevant
                                            // items become the condition list for
                                            // CompileActivators and CompileZeroRumble.
                                            MaskItemConditionCollection mainButtonMaskItemConditionCollection = new MaskItemConditionCollection(null);
                                            mainButtonMaskItemConditionCollection[0].GamepadButton = currGamepadButton;
                                            mainButtonMaskItemConditionCollection[0].ControllerFamily = ControllerFamily.Gamepad;
                                            mainButtonMaskItemConditionCollection[0].IsTiltMode = isTiltMode;
                                            List<ControllerTypeEnum> controllerTypeList = new List<ControllerTypeEnum>()
                                            {
                                                controllerType
                                            };
                                            // Controllers are listed as bit masks, not raw
                                            // indices, so index 2 is stored as 4.
                                            List<int> controllerIndexList = new List<int>()
                                            {
                                                1 << (int)controllerIndex
                                            };
                                            // On a clone, a gamepad shift modificator bound to
                                            // this same button forces compilation for all
                                            // gamepads. The mask from
                                            // GetAllGamepadsBitmask(controllerTypes) replaces both
                                            // the controller used for registration and the single
                                            // entry passed to CompileActivators.
                                            bool allControllersCompilationMode = isClone && shiftModificators.Any(x => x.Value.IsGamepad && x.Value.GamepadButton == curMainButton.GamepadButton);
                                            if (allControllersCompilationMode)
                                            {
                                                ushort controllerBitMask = GetAllGamepadsBitmask(controllerTypes);
                                                usrVControllerNum = controllerBitMask;
                                                controllerIndexList = new List<int>() { controllerBitMask };
                                            }
                                            // Repeat-rate and mouse parameters come from the
                                            // collection-wide settings, not from the directional
                                            // groups.
                                            KeyboardData keyboardData = new KeyboardData(bindingCollection.VirtualKeyboardRepeatRate, bindingCollection.VirtualKeyboardRepeatValue);
                                            MouseData mouseData = new MouseData(bindingCollection.MouseSensitivity, bindingCollection.MouseDeflection, bindingCollection.MouseAcceleration, bindingCollection.WheelDeflection);
                                            List<MaskItemCondition> mainButtonConditions = mainButtonMaskItemConditionCollection.GetRelevantItemsCollection().ToList<MaskItemCondition>();
                                            // Stick and gyro tilt directions that reach this path
                                            // still set flag 4 and ask CompileActivators to force
                                            // the left stick.
                                            bool needForceLeftStick = curMainButton.IsStickDirection || curMainButton.IsAnyGyroTiltDirection;
                                            string msgTraceActivator = "";
                                            string UITraceRecord = "";
                                            if (!string.IsNullOrEmpty(traceWriteTag))
                                            {
                                                msgTraceActivator = "    Activator                         [Main   ]  ";
                                                UITraceRecord = "Source    -> Gamepad [" + controllerType.GetLetter() + " " + controllerIndex + ": " + GetGamepadButtonDescriptionForTrace((BelsaZo.JALRALIA_GAMEPAD_BUTTON)XBUtils.GetGamepadButtonIndex(curMainButton.GamepadButton, controllerType, isTiltMode), controllerType) + "]  ";
                                                msgTraceActivator += UITraceRecord;
                                            }
                                            // Auto-map: when no activator has a virtual mapping
                                            // and the single activator is flagged for it, the
                                            // button is mapped for now to its own gamepad scan
                                            // code, so CompileActivators emits a pass-through. A
                                            // paddle uses the button it is remapped to. A hidden
                                            // trace line records the change. If the found code is
                                            // not a gamepad code, nothing changes.
                                            bool scanCodeSubstituted = false;
                                            if (curMainButton.IsAnyActivatorVirtualMappingPresent == false && curMainButton.SingleActivator.AutoMapFlagForCompiler)
                                            {
                                                GamepadButton gamepadButton = curMainButton.GamepadButton;
                                                if (XBUtils.IsPaddle(curMainButton.GamepadButtonDescription))
                                                    gamepadButton = curMainButton.RemapedTo.Button;
                                                KeyScanCodeV2 keyScanCodeV2 = KeyScanCodeV2.FindKeyScanCodeByGamepadButton(gamepadButton);
                                                if (keyScanCodeV2.IsGamepad)
                                                {
                                                    curMainButton.SingleActivator.MappedKey = keyScanCodeV2;
                                                    scanCodeSubstituted = true;
                                                    if (!string.IsNullOrEmpty(traceWriteTag))
                                                        Tracer.TraceWriteTag(traceWriteTag, "    Activator  [hidden - masks]       [Main   ]  " + "AutoMap      Gamepad [" + controllerType.GetLetter() + " " + controllerIndex + ": " + GetGamepadButtonDescriptionForTrace((BelsaZo.JALRALIA_GAMEPAD_BUTTON)XBUtils.GetGamepadButtonIndex(curMainButton.GamepadButton, controllerType, isTiltMode), controllerType) + "]  ", false);
                                                }
                                            }

                                            // Max deflections are generated for this button from
                                            // the collection before the activators are compiled.
                                            MaxDeflectionData maxDeflectionData = GamepadGenerateMaxDeflections(ref bindingCollection, curMainButton.GamepadButton);
                                            // Flag bits: 4 for stick or gyro directions, 16 for
                                            // rumble, and 2 for a gyro Y/Z direction outside tilt
                                            // mode. A rumble-mapped gyro Y/Z direction in normal
                                            // mode gets 4 | 16 | 2 = 22, and a plain face button
                                            // gets 0.
                                            byte compiledMacroFlagEx = 0;
                                            if (needForceLeftStick)
                                                compiledMacroFlagEx |= 4;
                                            if (curMainButton.SingleActivator.IsRumble)
                                                compiledMacroFlagEx |= 16;
                                            if (curMainButton.GamepadButton.IsGyroYZDirection() && isTiltMode == false)
                                                compiledMacroFlagEx |= 2;
                                            // CompileActivators writes the press and release bytes
                                            // into curMainButton. It may raise the three need*
                                            // flags and isCheatsExist through its ref parameters.
                                            // relevantMasks.Count > 0 tells it that masks involve
                                            // this button. Registration needs both a true result
                                            // and non-null press bytes.
                                            if (curMainButton.CompileActivators(ref mainButtonConditions, ref controllerTypeList, ref controllerIndexList, controllerAnalogTriggersPresent, controllerTriggerRumbleMotorPresent, joyconPair,
                                                    ref isCheatsExist, licenseData, mouseData, keyboardData, maxDeflectionData, bindingCollection.VirtualSticks, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, false, relevantMasks.Count > 0, needForceLeftStick, 0, traceWriteTag, msgTraceActivator) && curMainButton.IsCompiledPressMacroBytesNotNull)
                                            {
                                                // Same 2048 limit as the other paths, checked after
                                                // the activators are compiled.
                                                if (macroCounter < 2048U)
                                                {
                                                    if (XBUtils.IsGamepadButtonIndexValid(curMainButton.GamepadButton, controllerType, isTiltMode))
                                                    {
                                                        // When masks involve the button, a non-empty release
                                                        // macro that IsMacroStopPressMacroResetAndRet
                                                        // accepts is swapped for a fixed sequence. The
                                                        // sequence is 15 bytes when
                                                        // App.ShortcutPressTimeInMs exceeds 100; otherwise
                                                        // it is 4 bytes equal to the last four of the longer
                                                        // one.
                                                        if (relevantMasks.Count > 0)
                                                        {
                                                            byte[] compiledReleaseMacroBytes = curMainButton.CompiledReleaseMacroBytes;
                                                            // A null release array counts as length 0, so no
                                                            // replacement happens.
                                                            int length = compiledReleaseMacroBytes != null ? compiledReleaseMacroBytes.Length : 0;
                                                            if (length != 0 && curMainButton.IsMacroStopPressMacroResetAndRet())
                                                            {
                                                                byte[] pressInactivity;
                                                                if (App.ShortcutPressTimeInMs > 100)
                                                                    pressInactivity = new byte[15]
                                                                        {
                                                                                (byte) 17,
                                                                                (byte) 48,
                                                                                (byte) 123,
                                                                                (byte) 48,
                                                                                (byte) 1,
                                                                                (byte) 0,
                                                                                (byte) 3,
                                                                                (byte) 0,
                                                                                (byte) 4,
                                                                                (byte) 70,
                                                                                (byte) 0,
                                                                                (byte) 4,
                                                                                (byte) 20,
                                                                                (byte) 0,
                                                                                (byte) 9
                                                                        };
                                                                else
                                                                    pressInactivity = new byte[4]
                                                                        {
                                                                                (byte) 4,
                                                                                (byte) 20,
                                                                                (byte) 0,
                                                                                (byte) 9
                                                                        };
                                                                curMainButton.ReplaceReleaseMacroBytes(pressInactivity);
                                                            }
                                                        }
                                                        // Registration uses activatorKeyCode, which may
                                                        // carry bit 15, and usrVControllerNum, which may be
                                                        // the all-gamepads mask. The description gets an
                                                        // "(Activator)" suffix.
                                                        ushort[] keyCodeEx = new ushort[4] { activatorKeyCode, 0, 0, 0 };
                                                        ushort[] usrVControllerEx = new ushort[4] { usrVControllerNum, 0, 0, 0 };
                                                        uint featureFlags = curMainButton.FeatureFlags == 0U ? 32U : curMainButton.FeatureFlags;
                                                        if (!AddMacrosToList(ref controllerProfile, ref macroCounter, 0U, ref curMainButton, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, keyCodeEx, usrVControllerEx, (ushort) 161, (ushort) 0, compiledMacroFlagEx, featureFlags, false, UITraceRecord + "(Activator)"))
                                                        {
                                                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!", false);
                                                            return false;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: macro counter >= REWASD_MAX_MACROS", false);
                                                    return false;
                                                }
                                            }
                                            // Undoes the auto-map after compilation, whether or
                                            // not a macro was registered. The activator goes back
                                            // to NoMap and the button's MacroCounter goes back to
                                            // -1.
                                            if (scanCodeSubstituted)
                                            {
                                                curMainButton.SingleActivator.MappedKey = KeyScanCodeV2.NoMap;
                                                curMainButton.MacroCounter = -1;
                                            }
                                            // Rumble activators get a second macro from
                                            // CompileZeroRumble, with the turbo and toggle licence
                                            // states passed as plain booleans and empty trace
                                            // strings. It is added under the same key code and
                                            // controllers, with flag byte 0, feature flags 0, and
                                            // true in the argument that every other add in this
                                            // method passes as false.
                                            if (curMainButton.SingleActivator.IsRumble && curMainButton.CompileZeroRumble(ref mainButtonConditions, ref controllerTypeList, ref controllerIndexList, controllerTriggerRumbleMotorPresent, bindingCollection.VirtualSticks, ref needMacroFeature,
                                                    ref needRapidFireFeature, ref needAdvancedMappingFeature, licenseData.IsTurboFeatureUnlocked, licenseData.IsToggleFeatureUnlocked, false, relevantMasks.Count > 0, false, 0, "", "") && curMainButton.IsCompiledPressMacroBytesNotNull)
                                            {
                                                if (macroCounter < 2048U)
                                                {
                                                    // An index that is invalid for this controller type
                                                    // skips the rumble macro without failing the
                                                    // compile.
                                                    if (XBUtils.IsGamepadButtonIndexValid(curMainButton.GamepadButton, controllerType, isTiltMode))
                                                    {
                                                        ushort[] keyCodeEx = new ushort[4] { activatorKeyCode, 0, 0, 0 };
                                                        ushort[] usrVControllerEx = new ushort[4] { usrVControllerNum, 0, 0, 0 };
                                                        if (!AddMacrosToList(ref controllerProfile, ref macroCounter, 0U, ref curMainButton, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, keyCodeEx, usrVControllerEx, (ushort) 161, (ushort) 0, (byte) 0, 0U, true, "skip"))
                                                        {
                                                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!", false);
                                                            return false;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: macro counter >= REWASD_MAX_MACROS", false);
                                                    return false;
                                                }
                                            }
                                        }
                                        // Runs for every binding that passed the filters,
                                        // whichever path it took and whether or not a macro was
                                        // added.
                                        XBUtils.PopulateMacroInfo(ref macroInfo, curMainButton);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached only when no checked add failed and the 2048 limit was never hit.
            return true;
        }
    }
}
