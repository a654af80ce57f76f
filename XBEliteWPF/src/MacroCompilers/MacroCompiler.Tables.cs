using System;
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using JalraLia.NET.Common.Utils;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Infrastructure.KeyBindings.XBBindingDirectionalGroups;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.MacroCompilers
{
    /// <summary>
    /// The type of a macro table entry (REWASD_BUTTON_MACRO.BindingType) that no button of its own
    /// fires: the entries the program keeps running (the mode manager) or that a virtual global
    /// button fires. The other entries carry 161, written as a number by their callers. The value
    /// is this program's own.
    /// </summary>
    public enum XBBindingTypeEnum : ushort
    {
        GlobalActivator = 162,
    }

    /// <summary>
    /// A feature flag of a macro (added to its mode's REWASD_CONTROLLER_PROFILE.FeatureFlags)
    /// that says when the macro runs. The value is this program's own, apart from the other
    /// feature flag bits (1, 4, 16, 32).
    /// </summary>
    public static class MacroFlag
    {
        [Flags]
        public enum MacroCondition : uint
        {
            ExternalButtonEvent = 64,
        }
    }

    /// <summary>
    /// The macro table writers (each macro's press and release byte code appended to the slot's
    /// macro list, its REWASD_BUTTON_MACRO entry filled), the remap and feature flags, and the
    /// small per-binding helpers the compile passes share.
    /// </summary>
    public static partial class MacroCompiler
    {
        // The section bits of a kernel remap's Gamepad.Flags: which parts of the remap the driver
        // applies. The values are this program's own.
        private const uint RemapFlagButtons = 1;
        private const uint RemapFlagSticks = 2;
        private const uint RemapFlagTriggers = 4;
        private const uint RemapFlagMotors = 8;

        #region Macro table

        /// <summary>
        /// Appends one macro: its press and release byte code go to slotMacroList at the running
        /// offset currentMacroIndex, its entry Buttons[macroCounter] takes the offsets and the
        /// header, the mode's feature flags take featureFlags and the mode's macro count grows.
        /// False, with the macro's size added to totalMacroSizeError, when the table is full (the
        /// macro count or the macro bytes, which must stay below the mouse delta table).
        /// </summary>
        private static bool AddMacroToTable(ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter, long modeIndex,
            byte[] pressMacro, byte[] releaseMacro, ref List<byte[]> slotMacroList, ref uint currentMacroIndex, ref uint totalMacroSizeError,
            ushort[] keyCodes, ushort[] controllerMasks, ushort bindingType, ushort bindingParam, byte activatorFlags, uint featureFlags,
            bool isAnyMode, string traceText)
        {
            byte[] press = pressMacro ?? new byte[] { (byte)REWASD_MACRO_COMMAND.m_ret };
            byte[] release = releaseMacro ?? new byte[] { (byte)REWASD_MACRO_COMMAND.m_ret };
            uint size = (uint)(press.Length + release.Length);

            if (macroCounter >= JalraLiaReWASDClientServiceGlobals.REWASD_MAX_MACROS ||
                currentMacroIndex + size >= Constants.MaxRewasdMacroTableSize)
            {
                totalMacroSizeError += size;
                Tracer.TraceWrite($"AddMacrosToList: no room for {traceText} ({size} bytes at {currentMacroIndex}, macro {macroCounter})");
                return false;
            }

            ref REWASD_BUTTON_MACRO entry = ref controllerProfile.Buttons[macroCounter];
            entry.PressMacro = currentMacroIndex;
            entry.ReleaseMacro = currentMacroIndex + (uint)press.Length;
            entry.KeyCode = new ushort[4];
            entry.ControllerMask = new ushort[4];
            Array.Copy(keyCodes, entry.KeyCode, Math.Min(4, keyCodes.Length));
            Array.Copy(controllerMasks, entry.ControllerMask, Math.Min(4, controllerMasks.Length));
            entry.BindingType = bindingType;
            entry.BindingParam = bindingParam;
            entry.ActivatorFlags = activatorFlags;
            entry.Mode = (byte)modeIndex;
            entry.IsAnyMode = isAnyMode;

            controllerProfile.FeatureFlags[modeIndex] |= featureFlags;
            controllerProfile.NumMacroButtons[modeIndex]++;

            slotMacroList.Add(press);
            slotMacroList.Add(release);
            currentMacroIndex += size;
            macroCounter++;
            return true;
        }

        /// <summary>
        /// Adds the binding's compiled macro; the binding records its number (MacroCounter, or
        /// ZeroRumbleCounter for the zero-rumble macro of a rumble binding, which runs whatever the
        /// mode so that the rumble stops).
        /// </summary>
        private static bool AddMacrosToList(ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter, long modeIndex, ref XBBinding binding,
            ref List<byte[]> slotMacroList, ref uint currentMacroIndex, ref uint totalMacroSizeError, ushort[] keyCodes, ushort[] controllerMasks,
            ushort bindingType, ushort bindingParam, byte activatorFlags, uint featureFlags, bool isZeroRumble, string traceText)
        {
            int counter = (int)macroCounter;
            if (!AddMacroToTable(ref controllerProfile, ref macroCounter, modeIndex, binding.CompiledPressMacroBytes, binding.CompiledReleaseMacroBytes,
                    ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, keyCodes, controllerMasks, bindingType, bindingParam,
                    activatorFlags, featureFlags, isZeroRumble, traceText))
            {
                return false;
            }
            if (isZeroRumble)
            {
                binding.ZeroRumbleCounter = counter;
            }
            else
            {
                binding.MacroCounter = counter;
            }
            return true;
        }

        /// <summary>
        /// Adds a macro the compiler built itself (a virtual stick, a manager, a placeholder...): the
        /// first input and controller, then the other three inputs and their controllers.
        /// </summary>
        private static bool AddCustomMacrosToList(ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter, long modeIndex,
            ref byte[] pressMacro, ref byte[] releaseMacro, ref List<byte[]> slotMacroList, ref uint currentMacroIndex, ref uint totalMacroSizeError,
            ushort keyCode, ushort controllerMask, ushort keyCode1, ushort keyCode2, ushort keyCode3, ushort controllerMask1, ushort controllerMask2,
            ushort controllerMask3, ushort bindingType, ushort bindingParam, byte activatorFlags, uint featureFlags, bool isAnyMode, string traceText)
        {
            return AddMacroToTable(ref controllerProfile, ref macroCounter, modeIndex, pressMacro, releaseMacro, ref slotMacroList,
                ref currentMacroIndex, ref totalMacroSizeError, new[] { keyCode, keyCode1, keyCode2, keyCode3 },
                new[] { controllerMask, controllerMask1, controllerMask2, controllerMask3 }, bindingType, bindingParam, activatorFlags,
                featureFlags, isAnyMode, traceText);
        }

        /// <summary>
        /// Adds a macro that relays a hardware input of the real controller to the virtual one.
        /// </summary>
        private static bool AddHwMacrosToList(ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter, long modeIndex,
            ref byte[] pressMacro, ref byte[] releaseMacro, ref List<byte[]> slotMacroList, ref uint currentMacroIndex, ref uint totalMacroSizeError,
            ushort keyCode, ushort controllerMask, ushort keyCode1, ushort keyCode2, ushort keyCode3, ushort controllerMask1, ushort controllerMask2,
            ushort controllerMask3, ushort bindingType, ushort bindingParam, byte activatorFlags, uint featureFlags, string traceText)
        {
            return AddCustomMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref pressMacro, ref releaseMacro, ref slotMacroList,
                ref currentMacroIndex, ref totalMacroSizeError, keyCode, controllerMask, keyCode1, keyCode2, keyCode3, controllerMask1, controllerMask2,
                controllerMask3, bindingType, bindingParam, activatorFlags, featureFlags, false, traceText);
        }

        /// <summary>
        /// A main-layer macro entry repeated in a shift layer: the same byte code (the offsets) and
        /// inputs under the next macro number, for the shift's mode.
        /// </summary>
        private static void CopyMainMacrosToShift(ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter, int mainMacroCounter, int modeIndex)
        {
            if (mainMacroCounter < 0 || macroCounter >= JalraLiaReWASDClientServiceGlobals.REWASD_MAX_MACROS)
            {
                return;
            }
            REWASD_BUTTON_MACRO source = controllerProfile.Buttons[mainMacroCounter];
            REWASD_BUTTON_MACRO copy = source;
            copy.KeyCode = (ushort[])source.KeyCode.Clone();
            copy.ControllerMask = (ushort[])source.ControllerMask.Clone();
            copy.Mode = (byte)modeIndex;
            controllerProfile.Buttons[macroCounter] = copy;
            controllerProfile.FeatureFlags[modeIndex] |= controllerProfile.FeatureFlags[source.Mode];
            controllerProfile.NumMacroButtons[modeIndex]++;
            macroCounter++;
        }

        #endregion

        #region Flags

        private static void SetFeatureFlags(ref uint featureFlags, uint flags)
        {
            featureFlags |= flags;
        }

        private static void SetRemapFlagButtons(ref uint flags)
        {
            flags |= RemapFlagButtons;
        }

        private static void SetRemapFlagSticks(ref uint flags)
        {
            flags |= RemapFlagSticks;
        }

        private static void SetRemapFlagTriggers(ref uint flags)
        {
            flags |= RemapFlagTriggers;
        }

        private static void ChangeRemapFlag(ref uint flags, uint flag, bool isSet)
        {
            flags = isSet ? flags | flag : flags & ~flag;
        }

        private static void ChangeRemapFlagButtons(ref uint flags, bool isSet)
        {
            ChangeRemapFlag(ref flags, RemapFlagButtons, isSet);
        }

        private static void ChangeRemapFlagSticks(ref uint flags, bool isSet)
        {
            ChangeRemapFlag(ref flags, RemapFlagSticks, isSet);
        }

        private static void ChangeRemapFlagTriggers(ref uint flags, bool isSet)
        {
            ChangeRemapFlag(ref flags, RemapFlagTriggers, isSet);
        }

        private static bool IsAnyRemapFlagPresent(ref uint flags)
        {
            return (flags & (RemapFlagButtons | RemapFlagSticks | RemapFlagTriggers | RemapFlagMotors)) != 0;
        }

        private static bool IsRemapFlagMotorsPresent(ref uint flags)
        {
            return (flags & RemapFlagMotors) != 0;
        }

        #endregion

        #region Hardware remap

        /// <summary>
        /// The controller's button code of a remap target, when it has a place in the remap's
        /// button table (the 32 digital buttons; the triggers by their digital codes).
        /// </summary>
        private static bool GetGamepadHardwareRemap(GamepadButton gamepadButton, ref int remapTo, ControllerTypeEnum controllerType)
        {
            int index = XBUtils.GetGamepadButtonIndex(gamepadButton, controllerType, false, true);
            if (index < 0 || index >= 32)
            {
                return false;
            }
            remapTo = index;
            return true;
        }

        /// <summary>
        /// Writes the source button's entry of the remap's button table: the target code + 1.
        /// </summary>
        private static bool ApplyGamepadHardwareRemap(ref JALRALIA_KERNEL_REMAP kernelRemap, GamepadButton gamepadButton, byte remapTo, ControllerTypeEnum controllerType)
        {
            int index = XBUtils.GetGamepadButtonIndex(gamepadButton, controllerType, false, true);
            if (index < 0 || index >= kernelRemap.Gamepad.Buttons.Length)
            {
                return false;
            }
            kernelRemap.Gamepad.Buttons[index] = (byte)(remapTo + 1);
            return true;
        }

        /// <summary>
        /// Fills Remap[controllerIndex, 0..4] for one gamepad from its main layer (remaps,
        /// unmaps, axes, curves): the shift layers take the same hardware map.
        /// </summary>
        private static void PrepareGamepadHardwareProfileMap(ref MainXBBindingCollection bindingCollection, ref REWASD_CONTROLLER_PROFILE controllerProfile,
            ControllerTypeEnum controllerType, byte controllerIndex, ref bool needAdvancedMappingFeature, ref bool hasAnalogTriggersPresent,
            ref bool hasMouseToStick, ref bool hasTouchpad, bool isAdvancedMappingFeatureUnlocked, string traceWriteTag)
        {
            if (controllerIndex >= JALRALIA_KERNEL_REMAP_TABLE.Controllers)
            {
                return;
            }

            JALRALIA_KERNEL_REMAP newKernelRemap = JALRALIA_KERNEL_REMAP.CreateBlankInstance();
            bool hwMappingWithoutUnmappingPresent = false;
            bool unmappingPresent = false;
            bool skippedAdvancedMapping = false;
            uint featureFlags = 0;

            PrepareGamepadKernelRemap(ref newKernelRemap, bindingCollection, controllerType, controllerIndex, ref hwMappingWithoutUnmappingPresent,
                ref unmappingPresent, ref skippedAdvancedMapping, ref featureFlags, isAdvancedMappingFeatureUnlocked, traceWriteTag);

            for (int i = 0; i < JALRALIA_KERNEL_REMAP_TABLE.Modes; i++)
            {
                controllerProfile.Remap[controllerIndex, i] = newKernelRemap.DeepClone(controllerType);
                controllerProfile.FeatureFlags[i] |= featureFlags;
            }

            if (skippedAdvancedMapping)
            {
                needAdvancedMappingFeature = true;
            }
            hasAnalogTriggersPresent |= (newKernelRemap.Gamepad.Flags & RemapFlagTriggers) != 0;
            hasMouseToStick |= bindingCollection.HasMouseToStick;
            hasTouchpad |= controllerType.IsTouchpadExpected();

            if (!string.IsNullOrEmpty(traceWriteTag) && IsGamepadHardwareMappingPresent(ref newKernelRemap))
            {
                Tracer.TraceWriteTag(traceWriteTag, $"Hardware map: flags 0x{newKernelRemap.Gamepad.Flags:X}{(unmappingPresent ? ", unmapping" : "")}");
            }
        }

        #endregion

        #region Binding helpers

        private static string GetGamepadButtonDescriptionForTrace(JALRALIA_GAMEPAD_BUTTON button, ControllerTypeEnum controllerType)
        {
            GamepadButtonDescription description = XBUtils.GetGamepadButton(button, controllerType);
            return description != null ? description.Description : button.ToString();
        }

        /// <summary>
        /// The group's own mouse sensitivity for X and Y (the global one for an axis it leaves 0).
        /// </summary>
        private static void GetDirectionalGroupMouseSensitivity(byte globalMouseSensitivity, BaseDirectionalAnalogGroup group, ref byte mouseSensitivityX, ref byte mouseSensitivityY)
        {
            mouseSensitivityX = group.MouseSensitivity > 0 ? (byte)group.MouseSensitivity : globalMouseSensitivity;
            mouseSensitivityY = group.MouseSensitivityY > 0 ? (byte)group.MouseSensitivityY : mouseSensitivityX;
        }

        /// <summary>
        /// The group's response curve over the default one (the gyro's default for the gyro); a
        /// curve the licence does not allow stays the default and flags the advanced mapping feature.
        /// </summary>
        private static void PrepareDirectionalGroupDeflection(reWASDConfigJSON_3_0.StickEnum stick, ControllerTypeEnum controllerType, BaseDirectionalAnalogGroup group,
            ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection, LicenseData licenseData, ref bool needAdvancedMappingFeature)
        {
            if (stick == reWASDConfigJSON_3_0.StickEnum.Gyro)
            {
                XBUtils.SetGyroCurveDeflectionDefault(ref deflection);
            }
            else
            {
                XBUtils.SetStickCurveDeflectionDefault(ref deflection);
            }

            if (group.Sensitivity == null)
            {
                return;
            }
            if (group.IsSensitivityAllowedForController(controllerType, licenseData.IsAdvancedMappingFeatureUnlocked))
            {
                XBUtils.CopyStickDeflectionFromBinding(group.Sensitivity, ref deflection);
            }
            else
            {
                needAdvancedMappingFeature = true;
            }
        }

        /// <summary>
        /// A shift layer's curve: its own when it sets one other than the default, else the main
        /// layer's.
        /// </summary>
        private static void PrepareDirectionalGroupDeflectionShift(reWASDConfigJSON_3_0.StickEnum stick, ControllerTypeEnum controllerType, BaseDirectionalAnalogGroup shiftGroup,
            BaseDirectionalAnalogGroup mainGroup, ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection, LicenseData licenseData, ref bool needAdvancedMappingFeature)
        {
            bool isShiftCurve = shiftGroup.Sensitivity != null &&
                                !(stick == reWASDConfigJSON_3_0.StickEnum.Gyro ? shiftGroup.Sensitivity.IsGyroDefault() : shiftGroup.Sensitivity.IsDefault());
            PrepareDirectionalGroupDeflection(stick, controllerType, isShiftCurve ? shiftGroup : mainGroup, ref deflection, licenseData, ref needAdvancedMappingFeature);
        }

        /// <summary>
        /// The virtual sticks' maximum deflection a gamepad button's virtual mapping works with, in
        /// the main layer and each shift layer: a shift that maps the button itself uses its own
        /// virtual sticks, one that inherits the main mapping takes its own limits when it sets them.
        /// Compiled for a shift (currentShift 1-4) whose mapping the main layer lacks, the main
        /// values take that shift's, as the later shifts inherit them.
        /// </summary>
        private static MaxDeflectionData GamepadGenerateMaxDeflections(ref MainXBBindingCollection bindingCollection, GamepadButton gamepadButton, byte currentShift = 0)
        {
            MaxDeflectionData maxDeflectionData = new MaxDeflectionData();
            maxDeflectionData.InitMaxDeflectionData(32768);

            XBBinding mainBinding = bindingCollection.TryGetValue(gamepadButton);
            bool isMainMapped = mainBinding != null && mainBinding.IsAnyActivatorVirtualMappingPresent;
            if (isMainMapped)
            {
                maxDeflectionData.VirtualLeftStickMaxDeflectionMain = (ushort)bindingCollection.VirtualSticks.VirtualLeftStick.MaxDeflection;
                maxDeflectionData.VirtualRightStickMaxDeflectionMain = (ushort)bindingCollection.VirtualSticks.VirtualRightStick.MaxDeflection;
            }

            for (int shiftIndex = 1; shiftIndex <= 4 && shiftIndex <= bindingCollection.ShiftXBBindingCollections.Count; ++shiftIndex)
            {
                ShiftXBBindingCollection shiftCollection = bindingCollection.ShiftXBBindingCollections[shiftIndex - 1];
                XBBinding shiftBinding = shiftCollection.TryGetValue(gamepadButton);
                ushort maxDeflectionLeft = maxDeflectionData.VirtualLeftStickMaxDeflectionMain;
                ushort maxDeflectionRight = maxDeflectionData.VirtualRightStickMaxDeflectionMain;

                if (shiftBinding != null && shiftBinding.IsAnyActivatorVirtualMappingPresent)
                {
                    maxDeflectionLeft = (ushort)shiftCollection.VirtualSticks.VirtualLeftStick.MaxDeflection;
                    maxDeflectionRight = (ushort)shiftCollection.VirtualSticks.VirtualRightStick.MaxDeflection;
                    if (currentShift > 0 && !isMainMapped)
                    {
                        maxDeflectionData.VirtualLeftStickMaxDeflectionMain = maxDeflectionLeft;
                        maxDeflectionData.VirtualRightStickMaxDeflectionMain = maxDeflectionRight;
                    }
                }
                else if (isMainMapped)
                {
                    if (shiftCollection.VirtualSticks.VirtualLeftStick.MaxDeflection != 32768)
                    {
                        maxDeflectionLeft = (ushort)shiftCollection.VirtualSticks.VirtualLeftStick.MaxDeflection;
                    }
                    if (shiftCollection.VirtualSticks.VirtualRightStick.MaxDeflection != 32768)
                    {
                        maxDeflectionRight = (ushort)shiftCollection.VirtualSticks.VirtualRightStick.MaxDeflection;
                    }
                }

                switch ((ModeType)shiftIndex)
                {
                    case ModeType.Mode1:
                        maxDeflectionData.VirtualLeftStickMaxDeflectionShift1 = maxDeflectionLeft;
                        maxDeflectionData.VirtualRightStickMaxDeflectionShift1 = maxDeflectionRight;
                        break;
                    case ModeType.Mode2:
                        maxDeflectionData.VirtualLeftStickMaxDeflectionShift2 = maxDeflectionLeft;
                        maxDeflectionData.VirtualRightStickMaxDeflectionShift2 = maxDeflectionRight;
                        break;
                    case ModeType.Mode3:
                        maxDeflectionData.VirtualLeftStickMaxDeflectionShift3 = maxDeflectionLeft;
                        maxDeflectionData.VirtualRightStickMaxDeflectionShift3 = maxDeflectionRight;
                        break;
                    case ModeType.Mode4:
                        maxDeflectionData.VirtualLeftStickMaxDeflectionShift4 = maxDeflectionLeft;
                        maxDeflectionData.VirtualRightStickMaxDeflectionShift4 = maxDeflectionRight;
                        break;
                }
            }

            return maxDeflectionData;
        }

        #endregion

        #region Gyro tilt

        /// <summary>
        /// The whole virtual stick driven by the gyro group (tilt or motion): the relative
        /// tilt-stick program of MacroCompiler.TiltAndGyroRelative.cs, which reads the
        /// controller's gyro state itself.
        /// </summary>
        private static byte[] GyroTiltVirtualStickPress(bool isTiltMode, ushort controllerIndexBitmask, GyroTiltDirectionalGroup group, byte dstStickX, byte dstStickY,
            byte varGlobalX, byte varLocalX, byte varGlobalY, byte varLocalY, JALRALIA_GAMEPAD_STICK_DEFLECTION dstStickCurve, bool invertX, bool invertY, byte modeIndex)
        {
            return TiltVirtualStickRelativePress(controllerIndexBitmask, dstStickX, dstStickY, varGlobalX, varLocalX, varGlobalY, varLocalY, dstStickCurve, invertX, invertY, modeIndex);
        }

        private static byte[] GyroTiltVirtualStickRelease(bool isTiltMode, byte dstStickX, byte dstStickY, byte varGlobalX, byte varLocalX, byte varGlobalY, byte varLocalY)
        {
            return TiltVirtualStickRelativeRelease(dstStickX, dstStickY, varGlobalX, varLocalX, varGlobalY, varLocalY);
        }

        /// <summary>
        /// One gyro direction driving one virtual axis or trigger; a negative target (left, down)
        /// drives the axis the other way. Tilt moves by the stick scale, motion by the gyro's.
        /// </summary>
        private static byte[] GyroTiltVirtualDirectionPress(bool isTiltMode, GamepadButton gamepadButton, ushort controllerIndexBitmask, byte dstAxis, bool isDstDirectionNegative,
            byte varGlobal, byte varLocal, JALRALIA_GAMEPAD_STICK_DEFLECTION dstStickCurve, byte modeIndex)
        {
            ushort scaleFactor = isTiltMode ? Constants.GyroStickScaleFactor : (ushort)(Constants.GyroStickScaleFactor * Constants.GyroStickSmoothing);
            return GyroVirtualDirectionRelativePress(gamepadButton, controllerIndexBitmask, dstAxis, varGlobal, varLocal, dstStickCurve, isDstDirectionNegative, modeIndex, scaleFactor);
        }

        private static byte[] GyroTiltVirtualDirectionRelease(bool isTiltMode, byte dstAxis, byte varGlobal, byte varLocal)
        {
            return GyroVirtualDirectionRelativeRelease(dstAxis, varGlobal, varLocal);
        }

        /// <summary>
        /// The gyro twin of CompileVirtualGamepadStickRelativeDirection: the move is the value the
        /// gyro program left in variable varStickDirectionValue, signed already, instead of a
        /// constant. The two-axis programs move only stick axes; the one-axis program may move a
        /// trigger too (isTriggerDirectionAllowed).
        /// </summary>
        private static byte[] GyroTiltCompileVirtualGamepadStickRelativeDirection(byte virtualStickCommand, byte varStickDirectionValue, bool isTriggerDirectionAllowed, bool skipValidation)
        {
            JALRALIA_GAMEPAD_BUTTON command = (JALRALIA_GAMEPAD_BUTTON)virtualStickCommand;
            if (!skipValidation && !(isTriggerDirectionAllowed ? IsVirtualStickOrTriggerDirection(command) : IsVirtualStickDirection(command)))
            {
                return null;
            }

            // The constant move of the twin (its first eight bytes: set the move, negate it or
            // not) becomes a copy of the variable.
            byte[] template = CompileVirtualGamepadStickRelativeDirection(virtualStickCommand, 1, false, true);
            byte varTemp = template[1];
            byte[] result = new byte[template.Length - 5];
            result[0] = (byte)REWASD_MACRO_COMMAND.m_var_set_var;
            result[1] = varTemp;
            result[2] = varStickDirectionValue;
            Array.Copy(template, 8, result, 3, template.Length - 8);
            return result;
        }

        /// <summary>
        /// Smooths the mouse move of one axis (the mouse-stick zone manager's X or Y): the running
        /// value moves 1/factor of the way to the new move each tick, and a move within the noise
        /// filter counts as none.
        /// </summary>
        private static byte[] SmoothingDelta(bool isY, uint factor, uint noiseFilter)
        {
            byte varMove = isY ? (byte)0x96 : (byte)0x93;
            byte varSmooth = isY ? (byte)0x97 : (byte)0x94;
            return new byte[]
            {
                (byte)REWASD_MACRO_COMMAND.m_var_mul_ushort, varSmooth, (byte)((factor - 1) % 256), (byte)((factor - 1) / 256),
                (byte)REWASD_MACRO_COMMAND.m_var_add_var, varSmooth, varMove,
                (byte)REWASD_MACRO_COMMAND.m_var_div_ushort, varSmooth, (byte)(factor % 256), (byte)(factor / 256),
                (byte)REWASD_MACRO_COMMAND.m_if_var_ge_ushort, varSmooth, (byte)(noiseFilter % 256), (byte)(noiseFilter / 256), 4, 0,
                (byte)REWASD_MACRO_COMMAND.m_var_set_ushort, varSmooth, 0, 0
            };
        }

        #endregion
    }
}
