/*
 * Compiles one shift layer of a controller's bindings into press/release macro pairs for the
 * profile slot. It first compiles the main layer's left stick, right stick and gyro tilt
 * virtual-stick groups again for this shift, but only where the shift layer gives that group no
 * virtual mapping of its own. It then walks every known gamepad button and compiles the shift
 * binding along one of four paths: recompiling an inherited main binding, stick-to-mouse,
 * stick-to-virtual-stick, or general activators. Every path adds through AddCustomMacrosToList or
 * AddMacrosToList and shares the ref counters macroCounter and currentMacroIndex, the list
 * slotMacroList and totalMacroSizeError. Every path also raises the licence-need flags. The first
 * failed add, or reaching REWASD_MAX_MACROS, traces a message and returns false, and macros added
 * before that stay in place.
 */
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using JalraLia.NET.Common.Utils;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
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
        /// Returns true once every shift binding of shift modeIndex has been compiled or skipped,
        /// and false on the first add failure or macro-cap overflow. modeIndex is zero-based, but
        /// every callee receives the shift number as modeIndex + 1, so modeIndex 0 is shift 1. It
        /// reads the main-layer counters LeftStickDirectionalGroupMacroCounter, MacroCounter and
        /// ZeroRumbleCounter; while those are -1 the branches that depend on them are skipped.
        /// shiftModifier and clearShiftModifier are only forwarded to ReCompileGamepadShift.
        /// </summary>
        private static bool CompileGamepadShift(byte controllerIndex, ControllerTypeEnum controllerType, ref REWASD_CONTROLLER_PROFILE controllerProfile,
            ref MainXBBindingCollection bindingCollection, ShiftModificator shiftModifier, ref uint macroCounter, int modeIndex, ref bool needMacroFeature, 
            ref bool needRapidFireFeature, ref bool needAdvancedMappingFeature, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, 
            ref uint currentMacroIndex, ref bool isCheatsExist, LicenseData licenseData, 
            bool controllerAnalogTriggersPresent, bool controllerTriggerRumbleMotorPresent, bool controllerGyroPresent, bool joyconPair, 
            ref GamepadService.MacroInfo macroInfo, bool isClone, ref List<int> clearShiftModifier, string traceWriteTag)
        {
            // One bit per controller slot: controllerIndex 3 gives 8 and controllerIndex 9 gives
            // 512. The ushort cast keeps only the low 16 bits, so controllerIndex must stay below
            // 16 for the bit to survive.
            var controllerMask = (ushort) (1 << controllerIndex);
            var isLSVirtualCompiled = false;
            var isRSVirtualCompiled = false;
            var isGyroVirtualCompiled = false;
            var isTiltMode = bindingCollection.GyroTiltDirectionalGroup.IsTiltMode;
            // A registry setting of exactly 1 turns on this controller's bit in profile variable
            // 22. Any other value, including the default 0 when the key is absent, leaves the
            // variable unchanged. Bits already set for other controllers are kept because of the
            // OR.
            if (RegistryHelper.GetValue("Config", "IsGyroYawDefault", 0) == 1)
                controllerProfile.ProfileVariables[22] |= (ushort) (1 << controllerIndex);

            // These shift-layer group counters are reset to -1 before anything is compiled. Each
            // one gets a real index only when its group's macro pair is added below, so stale
            // values from an earlier compile cannot survive.
            bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroupMacroCounter = -1;
            bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroupMacroCounter = -1;
            bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroupMacroCounter = -1;
            
            // Compile LeftStick
            if (bindingCollection.LeftStickDirectionalGroupMacroCounter != -1)
                if (bindingCollection.LeftStickDirectionalGroup.IsBoundToVirtualLeftStick ||
                    bindingCollection.LeftStickDirectionalGroup.IsBoundToVirtualRightStick)
                    if (!bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup.IsAnyDirectionVirtualMappingPresent)
                    {
                        // The deflection starts blank. PrepareDirectionalGroupDeflectionShift
                        // fills it from the shift group, with the main group passed alongside, and
                        // may set needAdvancedMappingFeature.
                        var controllerProfileDeflectionLS = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                        PrepareDirectionalGroupDeflectionShift(reWASDConfigJSON_3_0.StickEnum.Left, controllerType, 
                            bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup, 
                            bindingCollection.LeftStickDirectionalGroup, ref controllerProfileDeflectionLS, licenseData, 
                            ref needAdvancedMappingFeature);

                        // Both flags stay false unless the main group's Left or Up direction is
                        // mapped onto the opposite-pointing key of its target stick. They are
                        // passed to VirtualStickPress as the "well" and "long" axis flags.
                        var isCX = false;
                        var isCY = false;

                        // Each array is a command byte followed by the controller mask split into
                        // low and high bytes. For mask 8 it is {cmd, 8, 0}; for mask 512
                        // (controllerIndex 9) it is {cmd, 0, 2}. This block always uses the
                        // LX/LY/LZ modify commands.
                        var vgsHigh = new[] { (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_MODIFY_VIRTUAL_LX_REL, (byte)(controllerMask % 256), (byte)(controllerMask / 256) };
                        var vlsHigh = new[] { (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_MODIFY_VIRTUAL_LY_REL, (byte)(controllerMask % 256), (byte)(controllerMask / 256) };
                        var vmsHigh = new[] { (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_MODIFY_VIRTUAL_LZ_REL, (byte)(controllerMask % 256), (byte)(controllerMask / 256) };
                        // These defaults make the left stick the target. They change to the right
                        // stick only when the main group's Left or Up direction is mapped to a
                        // right-stick key.
                        var vgsCommand = (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_RIGHT;
                        var vlsCommand = (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_DOWN;

                        // The target comes from the main group's Left direction. LeftStickRight
                        // keeps the left stick and sets isCX. RightStickLeft switches to the right
                        // stick. RightStickRight does both. Any other mapped key, such as
                        // LeftStickLeft, keeps the left-stick default with isCX false.
                        if (bindingCollection.LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickRight)
                            isCX = true;
                        else if (bindingCollection.LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickLeft)
                            vgsCommand = (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_VIRTUAL_GAMEPAD_RIGHT_STICK_RIGHT;
                        else if (bindingCollection.LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickRight)
                        {
                            // This is the mapping onto the opposite key of the other stick, so
                            // both the stick switch and the axis flag apply.
                            vgsCommand = (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_VIRTUAL_GAMEPAD_RIGHT_STICK_RIGHT;
                            isCX = true;
                        }

                        // The vertical target is chosen the same way from the Up direction. A Down
                        // key sets isCY, and a right-stick key moves the vertical command to the
                        // right stick.
                        if (bindingCollection.LeftStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickDown)
                            isCY = true;
                        else if (bindingCollection.LeftStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickUp)
                            vlsCommand = (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_VIRTUAL_GAMEPAD_RIGHT_STICK_DOWN;
                        else if (bindingCollection.LeftStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickDown)
                        {
                            vlsCommand = (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_VIRTUAL_GAMEPAD_RIGHT_STICK_DOWN;
                            isCY = true;
                        }

                        // The four axis variables are looked up from the final commands, so they
                        // must come after both selections. Each command yields a global and a
                        // local relative-axis variable.
                        byte vgsRelAxis = GetVarGlobalVirtualStickRelativeAxisByCommand(
                            (REWASD_MACRO_COMMAND) vgsCommand);
                        byte vgsLocalRelAxis = GetVarLocalVirtualStickRelativeAxisByCommand(
                            (REWASD_MACRO_COMMAND) vgsCommand);
                        byte vlsRelAxis =
                            GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND) vlsCommand);
                        byte vlsLocalRelAxis = GetVarLocalVirtualStickRelativeAxisByCommand(
                            (REWASD_MACRO_COMMAND) vlsCommand);

                        // The press macro receives all axis data, the deflection and both axis
                        // flags. The constant 6 goes to both the press and release builders for
                        // the left-stick group; the right-stick group uses 7. The shift number is
                        // passed as modeIndex + 1.
                        var lsPressMacro = VirtualStickPress(vgsHigh, vlsHigh, vmsHigh, vgsCommand, vlsCommand,
                            vgsRelAxis, vgsLocalRelAxis, vlsRelAxis, vlsLocalRelAxis, controllerProfileDeflectionLS,
                            isCX, isCY, 6, (byte) (modeIndex + 1));
                        var lsReleaseMacro = VirtualStickRelease(vgsCommand, vlsCommand, vgsRelAxis, vgsLocalRelAxis,
                            vlsRelAxis, vlsLocalRelAxis, 6);
                        // If either builder returns null, nothing is added and the shift group's
                        // counter stays at -1 from the reset above.
                        if (lsPressMacro != null && lsReleaseMacro != null)
                        {
                            const byte numZones = 4;
                            // The counter is recorded before the add, so it holds the macroCounter
                            // value at which this pair is inserted.
                            bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroupMacroCounter =
                                (int) macroCounter;

                            string macrosTraceWriteBuffer = "";
                            // Arguments 33, the controller bit, 161 and four zones are passed as
                            // they are. Feature flags are 0 here. The trace buffer is empty, so
                            // this block writes no trace of its own.
                            if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, (modeIndex + 1),
                                ref lsPressMacro, ref lsReleaseMacro, ref slotMacroList, // lsPressMacro, lsReleaseMacro
                                ref currentMacroIndex, ref totalMacroSizeError,
                                33, (ushort) (1 << controllerIndex), 0, 0, 0, 0, 0, 0, 161, 0,
                                numZones, 0, false, macrosTraceWriteBuffer))
                            {
                                // A failed add ends the whole compile, and the counter assignment
                                // above is left as it is.
                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!",
                                    false);
                                return false;
                            }
                        }
                    }

// Compile RightStick
            if (bindingCollection.RightStickDirectionalGroupMacroCounter != -1)
                if (bindingCollection.RightStickDirectionalGroup.IsBoundToVirtualLeftStick ||
                    bindingCollection.RightStickDirectionalGroup.IsBoundToVirtualRightStick)
                    if (!bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup.IsAnyDirectionVirtualMappingPresent)
                    {
                        // This mirrors the left-stick block for the right stick, with three
                        // differences: the RX/RY/RZ modify commands, right-stick defaults, and the
                        // constants 7 and 41 in place of 6 and 33.
                        var controllerProfileDeflectionRS = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                        PrepareDirectionalGroupDeflectionShift(reWASDConfigJSON_3_0.StickEnum.Right, controllerType, 
                            bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup, 
                            bindingCollection.RightStickDirectionalGroup, ref controllerProfileDeflectionRS, licenseData, 
                            ref needAdvancedMappingFeature);

                        var isCX = false;
                        var isCY = false;

                        var vgsHigh = new[] { (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_MODIFY_VIRTUAL_RX_REL, (byte)(controllerMask % 256), (byte)(controllerMask / 256) };
                        var vlsHigh = new[] { (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_MODIFY_VIRTUAL_RY_REL, (byte)(controllerMask % 256), (byte)(controllerMask / 256) };
                        var vmsHigh = new[] { (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_MODIFY_VIRTUAL_RZ_REL, (byte)(controllerMask % 256), (byte)(controllerMask / 256) };
                        var vgsCommand = (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_VIRTUAL_GAMEPAD_RIGHT_STICK_RIGHT;
                        var vlsCommand = (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_VIRTUAL_GAMEPAD_RIGHT_STICK_DOWN;

                        // The main right group's Left direction decides the target.
                        // RightStickRight keeps the right stick and sets isCX, LeftStickLeft
                        // switches to the left stick, and LeftStickRight does both.
                        if (bindingCollection.RightStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickRight)
                            isCX = true;
                        else if (bindingCollection.RightStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickLeft)
                            vgsCommand = (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_RIGHT;
                        else if (bindingCollection.RightStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickRight)
                        {
                            vgsCommand = (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_RIGHT;
                            isCX = true;
                        }

                        // The vertical target comes from the main group's Up direction in the same
                        // way: RightStickDown sets isCY, and left-stick keys move the vertical
                        // command to the left stick.
                        if (bindingCollection.RightStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickDown)
                            isCY = true;
                        else if (bindingCollection.RightStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickUp)
                            vlsCommand = (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_DOWN;
                        else if (bindingCollection.RightStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickDown)
                        {
                            vlsCommand = (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_DOWN;
                            isCY = true;
                        }

                        // Axis variables come from the final right-stick commands, exactly as in
                        // the left-stick block.
                        byte vgsRelAxis = GetVarGlobalVirtualStickRelativeAxisByCommand(
                            (REWASD_MACRO_COMMAND) vgsCommand);
                        byte vgsLocalRelAxis = GetVarLocalVirtualStickRelativeAxisByCommand(
                            (REWASD_MACRO_COMMAND) vgsCommand);
                        byte vlsRelAxis =
                            GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND) vlsCommand);
                        byte vlsLocalRelAxis = GetVarLocalVirtualStickRelativeAxisByCommand(
                            (REWASD_MACRO_COMMAND) vlsCommand);

                        // Press and release use the right-stick constant 7. A null result from
                        // either skips the add and leaves the counter at -1.
                        var rsPressMacro = VirtualStickPress(vgsHigh, vlsHigh, vmsHigh, vgsCommand, vlsCommand,
                            vgsRelAxis, vgsLocalRelAxis, vlsRelAxis, vlsLocalRelAxis, controllerProfileDeflectionRS,
                            isCX, isCY, 7, (byte) (modeIndex + 1));
                        var rsReleaseMacro = VirtualStickRelease(vgsCommand, vlsCommand, vgsRelAxis, vgsLocalRelAxis,
                            vlsRelAxis, vlsLocalRelAxis, 7);
                        if (rsPressMacro != null && rsReleaseMacro != null)
                        {
                            const byte numZones = 4;
                            bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroupMacroCounter =
                                (int) macroCounter;

                            string macrosTraceWriteBuffer = "";
                            // The right-stick pair is added with type 41; the other arguments
                            // match the left-stick call.
                            if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, (modeIndex + 1),
                                ref rsPressMacro, ref rsReleaseMacro, ref slotMacroList, // rsPressMacro, rsReleaseMacro
                                ref currentMacroIndex, ref totalMacroSizeError,
                                41, (ushort) (1 << controllerIndex), 0, 0, 0, 0, 0, 0, 161, 0,
                                numZones, 0, false, macrosTraceWriteBuffer))
                            {
                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!",
                                    false);
                                return false;
                            }
                        }
                    }

// Compile Gyro Tilt
            if (controllerGyroPresent && bindingCollection.GyroTiltDirectionalGroupMacroCounter != -1)
                if (bindingCollection.GyroTiltDirectionalGroup.IsBoundToVirtualLeftStick ||
                    bindingCollection.GyroTiltDirectionalGroup.IsBoundToVirtualRightStick)
                {
                    // The gyro group is compiled only when the controller reports a gyro, the main
                    // gyro group was compiled and is bound to a virtual stick, and the shift gyro
                    // group has no virtual mapping of its own.
                    if (!bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup.IsAnyDirectionVirtualMappingPresent)
                    {
                        // The deflection for the gyro is prepared from the shift gyro group and
                        // the main gyro group, using the Gyro stick kind.
                        var controllerProfileDeflectionGyro = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                        PrepareDirectionalGroupDeflectionShift(reWASDConfigJSON_3_0.StickEnum.Gyro, controllerType, 
                            bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup, 
                            bindingCollection.GyroTiltDirectionalGroup, ref controllerProfileDeflectionGyro, licenseData,
                            ref needAdvancedMappingFeature);

                        var isCX = false;
                        var isCY = false;

                        // The gyro defaults to the right stick, like the right-stick block. No
                        // three-byte modify arrays are built, because the gyro press builder takes
                        // the controller mask directly.
                        var vgsCommand = (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_VIRTUAL_GAMEPAD_RIGHT_STICK_RIGHT;
                        var vlsCommand = (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_VIRTUAL_GAMEPAD_RIGHT_STICK_DOWN;

                        // The main gyro group's Left and Up mappings select the target stick and
                        // the axis flags with the same rules as the right-stick block.
                        if (bindingCollection.GyroTiltDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickRight)
                            isCX = true;
                        else if (bindingCollection.GyroTiltDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickLeft)
                            vgsCommand = (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_RIGHT;
                        else if (bindingCollection.GyroTiltDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickRight)
                        {
                            vgsCommand = (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_RIGHT;
                            isCX = true;
                        }

                        if (bindingCollection.GyroTiltDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickDown)
                            isCY = true;
                        else if (bindingCollection.GyroTiltDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickUp)
                            vlsCommand = (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_DOWN;
                        else if (bindingCollection.GyroTiltDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickDown)
                        {
                            vlsCommand = (byte)REWASD_MACRO_COMMAND.REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_DOWN;
                            isCY = true;
                        }

                        byte vgsRelAxis = GetVarGlobalVirtualStickRelativeAxisByCommand(
                            (REWASD_MACRO_COMMAND) vgsCommand);
                        byte vgsLocalRelAxis = GetVarLocalVirtualStickRelativeAxisByCommand(
                            (REWASD_MACRO_COMMAND) vgsCommand);
                        byte vlsRelAxis =
                            GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND) vlsCommand);
                        byte vlsLocalRelAxis = GetVarLocalVirtualStickRelativeAxisByCommand(
                            (REWASD_MACRO_COMMAND) vlsCommand);

                        // GyroTiltVirtualStickPress also receives isTiltMode and the main gyro
                        // group itself, so tilt and non-tilt gyro modes can produce different
                        // press macros.
                        var gyroTiltPressMacro = GyroTiltVirtualStickPress(isTiltMode, controllerMask,
                            bindingCollection.GyroTiltDirectionalGroup, vgsCommand, vlsCommand, vgsRelAxis,
                            vgsLocalRelAxis, vlsRelAxis, vlsLocalRelAxis, controllerProfileDeflectionGyro, isCX, isCY,
                            (byte) (modeIndex + 1));
                        // The release macro takes isTiltMode as well. As with the sticks, a null
                        // press or release means the pair is not added.
                        var gyroTiltReleaseMacro = GyroTiltVirtualStickRelease(isTiltMode, vgsCommand, vlsCommand,
                            vgsRelAxis, vgsLocalRelAxis, vlsRelAxis, vlsLocalRelAxis);
                        if (gyroTiltPressMacro != null && gyroTiltReleaseMacro != null)
                        {
                            const byte numZones = 4;

                            // The macro type passed to the add depends on the gyro mode: 49 in
                            // tilt mode and 107 otherwise.
                            var betaType = isTiltMode
                                ? (ushort) 49
                                : (ushort) 107;

                            // The gyro counter is recorded before the add, so it holds the index
                            // at which the gyro pair lands.
                            bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroupMacroCounter =
                                (int) macroCounter;

                            string macrosTraceWriteBuffer = "";
                            // This add matches the stick calls except for the mode-dependent type.
                            // Feature flags are 0 and the trace buffer is empty.
                            if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, (modeIndex + 1),
                                ref gyroTiltPressMacro, ref gyroTiltReleaseMacro, ref slotMacroList,
                                ref currentMacroIndex, ref totalMacroSizeError,
                                betaType, (ushort) (1 << controllerIndex), 0, 0, 0, 0, 0, 0, 161, 0,
                                numZones, 0, false, macrosTraceWriteBuffer))
                            {
                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!",
                                    false);
                                return false;
                            }
                        }
                    }
                }

// Compile all gamepad shifts
            foreach (var gamepadButtonDescription in GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS)
            {
                // The lookup returns the shift binding for this button, or null when the shift
                // layer has none. A null binding skips the button entirely, including
                // PopulateMacroInfo.
                var shiftXBBinding =
                    bindingCollection.ShiftXBBindingCollections[modeIndex].TryGetValue(gamepadButtonDescription
                        .Button);

                if (shiftXBBinding != null)
                {
                    // Gyro tilt directions are dropped when the controller has no gyro, matching
                    // the hardware check on the group block above.
                    if (!controllerGyroPresent && shiftXBBinding.GamepadButton.IsAnyGyroTiltDirection())
                        continue;

                    // Gyro lean buttons are skipped whenever the collection is in tilt mode.
                    if (shiftXBBinding.GamepadButton.IsGyroLean() && isTiltMode)
                        continue;

                    // For a cloned Joy-Con pair, gyro tilt directions are compiled only for
                    // controller index 0. Later indexes of the pair skip them.
                    if (shiftXBBinding.GamepadButton.IsAnyGyroTiltDirection() && joyconPair && isClone && controllerIndex > 0)
                        continue;

                    // This check runs only while turbo is locked and no earlier binding has
                    // already set needRapidFireFeature; after that it is bypassed for the rest of
                    // the loop.
                    if (!licenseData.IsTurboFeatureUnlocked && !needRapidFireFeature)
                    {
                        // Inside this block turbo is known to be locked, so a turbo flag always
                        // sets the need to true.
                        if (shiftXBBinding.IsAnyCompilerTurboFlagPresent)
                            needRapidFireFeature = !licenseData.IsTurboFeatureUnlocked;

                        // This assignment comes after the turbo one. When both flags are present,
                        // needRapidFireFeature ends up reflecting only whether toggle is unlocked.
                        if (shiftXBBinding.IsAnyCompilerToggleFlagPresent)
                            needRapidFireFeature = !licenseData.IsToggleFeatureUnlocked;
                    }

                    // optimized is reset for every button and is passed by ref into
                    // ReCompileGamepadShift.
                    var optimized = false;
                    // This branch covers shift bindings that have no virtual mapping, no rumble,
                    // and are neither remapped nor unmapped. Such a binding is compiled only by
                    // recompiling the main binding; otherwise nothing is emitted for it.
                    if (!shiftXBBinding.IsAnyActivatorVirtualMappingPresent && !shiftXBBinding.SingleActivator.IsRumble && !shiftXBBinding.IsRemapedOrUnmapped)
                    {
                        // The main-layer binding for the same button is looked up. It decides
                        // whether the shift layer must compile again what the main layer produced.
                        var mainBinding = bindingCollection.TryGetValue(gamepadButtonDescription.Button);
                        // The condition reduces to three parts: the main binding exists, it was
                        // compiled (MacroCounter or ZeroRumbleCounter is not -1), and it has a
                        // virtual mapping or rumble. If this fails, the shift binding emits no
                        // macro.
                        if (mainBinding != null && ((mainBinding.MacroCounter != -1 &&
                                                    (mainBinding.IsAnyActivatorVirtualMappingPresent ||
                                                     mainBinding.SingleActivator.IsRumble)) ||
                                                    (mainBinding.ZeroRumbleCounter != -1 &&
                                                    (mainBinding.IsAnyActivatorVirtualMappingPresent ||
                                                     mainBinding.SingleActivator.IsRumble))))
                            if (!ReCompileGamepadShift(ref shiftXBBinding, ref mainBinding, ref optimized, controllerIndex,
                                controllerType, ref controllerProfile, ref bindingCollection, shiftModifier,
                                ref macroCounter, modeIndex, ref needMacroFeature, ref needRapidFireFeature,
                                ref needAdvancedMappingFeature, ref totalMacroSizeError, ref slotMacroList,
                                ref currentMacroIndex, ref isCheatsExist, licenseData,
                                controllerAnalogTriggersPresent, controllerTriggerRumbleMotorPresent, joyconPair, ref clearShiftModifier))
                            {
                                // A false result from the recompile aborts the whole compile, just
                                // like a failed add.
                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: ReCompileGamepadShift return false", false);
                                return false;
                            }
                    }
                    else
                    {
                        // Path one: a stick or gyro tilt direction whose mapped key is a mouse
                        // analog axis is compiled as stick-to-mouse movement.
                        if ((shiftXBBinding.IsStickDirection || shiftXBBinding.IsAnyGyroTiltDirection) &&
                            KeyScanCodeV2.IsMappedKeyByteMouseAnalog(shiftXBBinding.SingleActivator
                                .MappedKeyBytes))
                        {
                            // The sensitivity starts at the collection-wide value. The group
                            // checks below replace it with that group's value, and the byte cast
                            // keeps only the low 8 bits.
                            byte mouseSensitivity = (byte) bindingCollection.MouseSensitivity;
                            var deflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();

                            // A left-stick direction takes both its deflection and its sensitivity
                            // from the shift left group. The main left group is also passed to the
                            // deflection preparation.
                            if (shiftXBBinding.GamepadButton.IsLeftStickDirection())
                            {
                                PrepareDirectionalGroupDeflectionShift(reWASDConfigJSON_3_0.StickEnum.Left, controllerType, 
                                    bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup, 
                                    bindingCollection.LeftStickDirectionalGroup, ref deflection, licenseData, 
                                    ref needAdvancedMappingFeature);

                                // When the shift group does not use the global sensitivity, its
                                // own value applies. The Y value replaces the X value when the
                                // mapped key is the mouse analog Y axis. Otherwise the group's
                                // GlobalMouseSensitivity is used.
                                if (!bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup.IsUseGlobalMouseSensitivity)
                                {
                                    mouseSensitivity = (byte) bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup.MouseSensitivity;
                                    if (KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(shiftXBBinding.SingleActivator
                                        .MappedKeyBytes))
                                        mouseSensitivity = (byte) bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup
                                            .MouseSensitivityY;
                                }
                                else
                                    mouseSensitivity = (byte) bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup
                                        .GlobalMouseSensitivity;
                            }

                            // Right-stick directions follow the same rules with the shift and main
                            // right groups.
                            if (shiftXBBinding.GamepadButton.IsRightStickDirection())
                            {
                                PrepareDirectionalGroupDeflectionShift(reWASDConfigJSON_3_0.StickEnum.Right, controllerType, 
                                    bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup, 
                                    bindingCollection.RightStickDirectionalGroup, ref deflection, licenseData,
                                    ref needAdvancedMappingFeature);

                                if (!bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup.IsUseGlobalMouseSensitivity)
                                {
                                    mouseSensitivity = (byte) bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup.MouseSensitivity;
                                    if (KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(shiftXBBinding.SingleActivator
                                        .MappedKeyBytes))
                                        mouseSensitivity = (byte) bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup
                                            .MouseSensitivityY;
                                }
                                else
                                    mouseSensitivity = (byte) bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup
                                        .GlobalMouseSensitivity;
                            }

                            // Gyro tilt directions follow the same rules with the shift and main
                            // gyro groups.
                            if (shiftXBBinding.GamepadButton.IsAnyGyroTiltDirection())
                            {
                                PrepareDirectionalGroupDeflectionShift(reWASDConfigJSON_3_0.StickEnum.Gyro, controllerType,
                                    bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup,
                                    bindingCollection.GyroTiltDirectionalGroup, ref deflection, licenseData,
                                    ref needAdvancedMappingFeature);

                                if (!bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup.IsUseGlobalMouseSensitivity)
                                {
                                    mouseSensitivity = (byte) bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup.MouseSensitivity;
                                    if (KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(shiftXBBinding.SingleActivator
                                        .MappedKeyBytes))
                                        mouseSensitivity = (byte) bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup
                                            .MouseSensitivityY;
                                }
                                else
                                    mouseSensitivity = (byte) bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup
                                        .GlobalMouseSensitivity;
                            }

                            // Both trace strings stay empty unless a trace tag is given. buffer
                            // holds only the source part and is later passed to AddMacrosToList.
                            // shiftTraceWriteBuffer adds the shift header and goes to the
                            // compiler.
                            string shiftTraceWriteBuffer = "";
                            var buffer = "";
                            if (!string.IsNullOrEmpty(traceWriteTag))
                            {
                                shiftTraceWriteBuffer =
                                    $"    Activator                         [Shift {modeIndex + 1}]  ";
                                buffer = $"Source    -> Gamepad [{controllerType.GetLetter()} {controllerIndex}: " +
                                         GetGamepadButtonDescriptionForTrace((JALRALIA_GAMEPAD_BUTTON) XBUtils.GetGamepadButtonIndex(
                                            shiftXBBinding.GamepadButton, controllerType, isTiltMode, false),
                                            controllerType) +
                                         "]  ";
                                shiftTraceWriteBuffer += buffer;
                            }

                            // CompileStickMouse fills the binding's compiled macro bytes, using a
                            // linear curve and the collection's wheel deflection. If it returns
                            // false or leaves no press bytes, the binding is skipped without an
                            // error.
                            if (shiftXBBinding.CompileStickMouse(controllerMask, isTiltMode, deflection,
                                    mouseSensitivity, (byte) bindingCollection.WheelDeflection, traceWriteTag,
                                    shiftTraceWriteBuffer,
                                    REWASD_CURVE_TYPE.XBEliteCurveLinear,
                                    (byte) (modeIndex + 1)))
                                if (shiftXBBinding.IsCompiledPressMacroBytesNotNull)
                                {
                                    // The macro cap is checked before the add. Reaching
                                    // REWASD_MAX_MACROS is treated as a hard failure, while an
                                    // invalid button index below is skipped silently.
                                    if (macroCounter < JalraLiaReWASDClientServiceGlobals.REWASD_MAX_MACROS)
                                    {
                                        if (XBUtils.IsGamepadButtonIndexValid(
                                            shiftXBBinding.GamepadButton, controllerType, isTiltMode, false))
                                        {
                                            // The activator parameter starts from
                                            // REWASD_MACRO_ACTIVATOR_SHIFT_1 whatever modeIndex
                                            // is. The shift number reaches AddMacrosToList
                                            // separately as modeIndex + 1. Gyro Y/Z directions
                                            // outside tilt mode also get the YZ modify bit.
                                            byte shiftActivatorParam = (byte) REWASD_MACRO_ACTIVATOR_SHIFT.REWASD_MACRO_ACTIVATOR_SHIFT_1;
                                            if (shiftXBBinding.GamepadButton.IsGyroYZDirection() &&
                                                !isTiltMode)
                                                shiftActivatorParam |= (byte) REWASD_MACRO_ACTIVATOR_TYPE_MODIFY.REWASD_MACRO_ACTIVATOR_TYPE_MODIFY_YZ;

                                            // The combination holds four button slots, and only
                                            // the first is used. It stores the button index plus
                                            // one, so index 0 is stored as 1, and the unused slots
                                            // hold 0.
                                            ushort[] combinationGamepadButton = {
                                                (ushort) (XBUtils.GetGamepadButtonIndex(
                                                    shiftXBBinding.GamepadButton,
                                                    controllerType, isTiltMode, false) + 1),
                                                (ushort) 0,
                                                (ushort) 0,
                                                (ushort) 0
                                            };
                                            // This is the companion array to the combination. Its
                                            // first slot carries this controller's bit and the
                                            // rest stay 0.
                                            ushort[] combinationGamepadButtonHigh =
                                            {
                                                (ushort) (1 << controllerIndex),
                                                (ushort) 0, (ushort) 0,
                                                (ushort) 0
                                            };
                                            // A binding with no feature flags of its own falls
                                            // back to REWASD_FLAGS_BIND_SHIFTTOUCH, so a shift
                                            // macro is never added with flags 0 on this path.
                                            uint feature_flags =
                                                (shiftXBBinding.FeatureFlags != 0) ? shiftXBBinding.FeatureFlags :
                                                (uint)REWASD_PROFILE_FEATURE_FLAGS.REWASD_FLAGS_BIND_SHIFTTOUCH;

                                            // AddMacrosToList takes the compiled bytes from the
                                            // binding itself. Arguments 161 and 0 are passed as
                                            // they are, and the source-only trace buffer comes
                                            // last.
                                            if (!AddMacrosToList(ref controllerProfile, ref macroCounter,
                                                (modeIndex + 1),
                                                ref shiftXBBinding, ref slotMacroList, ref currentMacroIndex,
                                                ref totalMacroSizeError,
                                                combinationGamepadButton, combinationGamepadButtonHigh,
                                                161, 0, shiftActivatorParam, feature_flags,
                                                false, buffer))
                                            {
                                                Tracer.TraceWrite(
                                                    "CompileConfigToControllerProfileSlot: TotalMacroSizeError!",
                                                    false);
                                                return false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // This is the same hard stop on the macro cap as above. It
                                        // returns before PopulateMacroInfo runs for this button.
                                        Tracer.TraceWrite(
                                            "CompileConfigToControllerProfileSlot: macro counter >= REWASD_MAX_MACROS",
                                            false);
                                        return false;
                                    }
                                }
                        }
                        else if ((shiftXBBinding.IsStickDirection || shiftXBBinding.IsAnyGyroTiltDirection) &&
                                 KeyScanCodeV2.IsMappedVirtualGamepadDirection(shiftXBBinding.SingleActivator
                                     .MappedKeyBytes))
                        {
                            // Path two: a stick or gyro direction mapped to a virtual gamepad
                            // direction. The deflection is prepared again for every such
                            // direction, even when its group was already compiled.
                            var deflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                            if (shiftXBBinding.GamepadButton.IsLeftStickDirection())
                                PrepareDirectionalGroupDeflectionShift(reWASDConfigJSON_3_0.StickEnum.Left, controllerType, 
                                    bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup, 
                                    bindingCollection.LeftStickDirectionalGroup, ref deflection, licenseData,
                                    ref needAdvancedMappingFeature);

                            if (shiftXBBinding.GamepadButton.IsRightStickDirection())
                                PrepareDirectionalGroupDeflectionShift(reWASDConfigJSON_3_0.StickEnum.Right, controllerType, 
                                    bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup, 
                                    bindingCollection.RightStickDirectionalGroup, ref deflection, licenseData,
                                    ref needAdvancedMappingFeature);

                            if (shiftXBBinding.GamepadButton.IsAnyGyroTiltDirection())
                                PrepareDirectionalGroupDeflectionShift(reWASDConfigJSON_3_0.StickEnum.Gyro, controllerType, 
                                    bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup, 
                                    bindingCollection.GyroTiltDirectionalGroup, ref deflection, licenseData,
                                    ref needAdvancedMappingFeature);

                            // virtual left stick
                            if (shiftXBBinding.GamepadButton.IsLeftStickDirection() &&
                                (bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup.IsBoundToVirtualLeftStick ||
                                 bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup.IsBoundToVirtualRightStick))
                            {
                                // A whole virtual-stick group is compiled at most once per call,
                                // guarded by the flag initialised false at the top. The flag is
                                // set only after a successful add, so if press or release comes
                                // back null, the next direction of the same group tries again.
                                if (!isLSVirtualCompiled)
                                {
                                    var isCX = false;
                                    var isCY = false;

                                    // The byte layout matches the top left-stick block: a modify
                                    // command followed by the low and high mask bytes.
                                    var vgsHigh = new[]
                                    {
                                        (byte) REWASD_MACRO_COMMAND.REWASD_COMMAND_MODIFY_VIRTUAL_LX_REL,
                                        (byte) (controllerMask % 256), (byte) (controllerMask / 256)
                                    };
                                    var vlsHigh = new[]
                                    {
                                        (byte) REWASD_MACRO_COMMAND.REWASD_COMMAND_MODIFY_VIRTUAL_LY_REL,
                                        (byte) (controllerMask % 256), (byte) (controllerMask / 256)
                                    };
                                    var vmsHigh = new[]
                                    {
                                        (byte) REWASD_MACRO_COMMAND.REWASD_COMMAND_MODIFY_VIRTUAL_LZ_REL,
                                        (byte) (controllerMask % 256), (byte) (controllerMask / 256)
                                    };

                                    // find target virtual stick command
                                    var vgsCommand = (byte) REWASD_MACRO_COMMAND
                                        .REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_RIGHT; // RIGHT
                                    var vlsCommand = (byte) REWASD_MACRO_COMMAND
                                        .REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_DOWN; // DOWN

                                    // Unlike the top block, this reads the shift group's own
                                    // direction mappings, not the main group's. The cases are the
                                    // same: LeftStickRight sets isCX, RightStickLeft switches
                                    // stick, and RightStickRight does both.
                                    if (bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator
                                        .MappedKey ==
                                        KeyScanCodeV2.GamepadButtonLeftStickRight)
                                        // right
                                        isCX = true;
                                    else if (bindingCollection.ShiftXBBindingCollections[modeIndex]
                                        .LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey ==
                                        KeyScanCodeV2.GamepadButtonRightStickLeft)
                                        // left
                                        vgsCommand = (byte) REWASD_MACRO_COMMAND
                                            .REWASD_COMMAND_VIRTUAL_GAMEPAD_RIGHT_STICK_RIGHT;
                                    else if (bindingCollection.ShiftXBBindingCollections[modeIndex]
                                        .LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey ==
                                        KeyScanCodeV2.GamepadButtonRightStickRight)
                                    {
                                        // right
                                        vgsCommand = (byte) REWASD_MACRO_COMMAND
                                            .REWASD_COMMAND_VIRTUAL_GAMEPAD_RIGHT_STICK_RIGHT;
                                        isCX = true;
                                    }

                                    // The vertical axis uses the shift group's Up direction:
                                    // LeftStickDown sets isCY, and right-stick keys move the
                                    // vertical command to the right stick.
                                    if (bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup.UpDirectionValue.SingleActivator
                                        .MappedKey ==
                                        KeyScanCodeV2.GamepadButtonLeftStickDown)
                                        // down
                                        isCY = true;
                                    else if (bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup.UpDirectionValue
                                        .SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickUp)
                                        // up
                                        vlsCommand = (byte) REWASD_MACRO_COMMAND
                                            .REWASD_COMMAND_VIRTUAL_GAMEPAD_RIGHT_STICK_DOWN;
                                    else if (bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup.UpDirectionValue
                                        .SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickDown)
                                    {
                                        // down
                                        vlsCommand = (byte) REWASD_MACRO_COMMAND
                                            .REWASD_COMMAND_VIRTUAL_GAMEPAD_RIGHT_STICK_DOWN;
                                        isCY = true;
                                    }

                                    // find variable for modify virtual stick (8 value)
                                    byte vgsRelAxis =
                                        GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND) vgsCommand);
                                    byte vgsLocalRelAxis =
                                        GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND) vgsCommand);
                                    byte vlsRelAxis =
                                        GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND) vlsCommand);
                                    byte vlsLocalRelAxis =
                                        GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND) vlsCommand);

                                    // The deflection comes from the preparation done for this
                                    // direction's button, not from a separate group-level
                                    // preparation.
                                    var lsPressMacro = VirtualStickPress(vgsHigh, vlsHigh, vmsHigh,
                                        vgsCommand, // VirtualGamepadCommand LeftStick left or right
                                        vlsCommand, // VirtualGamepadCommand LeftStick up or down
                                        vgsRelAxis, // VarModifyRelativeGlobalStickAxis
                                        vgsLocalRelAxis, // VarLocalModifyRelativeStickAxis
                                        vlsRelAxis, // VarModifyRelativeGlobalStickAxis
                                        vlsLocalRelAxis, // VarLocalModifyRelativeStickAxis
                                        deflection, isCX, // is well axis virtual
                                        isCY, // is long axis virtual
                                        6, (byte) (modeIndex + 1));
                                    var lsReleaseMacro = VirtualStickRelease(vgsCommand,
                                        vlsCommand,
                                        vgsRelAxis,
                                        vgsLocalRelAxis,
                                        vlsRelAxis,
                                        vlsLocalRelAxis, 6);
                                    // A null press or release skips the add and leaves
                                    // isLSVirtualCompiled false.
                                    if (lsPressMacro != null && lsReleaseMacro != null)
                                    {
                                        // insert lsPressMacro, lsReleaseMacro
                                        string macrosTraceWriteBuffer = "";
                                        // With a trace tag, two lines are written directly here:
                                        // the shift header with the source, then a mapping line
                                        // indented by 49 spaces naming the bound virtual stick.
                                        if (!string.IsNullOrEmpty(traceWriteTag))
                                        {
                                            string shiftTraceWriteBuffer =
                                                $"    Activator                         [Shift {modeIndex + 1}]  ";
                                            macrosTraceWriteBuffer =
                                                $"Source    -> Gamepad [{controllerType.GetLetter()} {controllerIndex}: " +
                                                "LeftStick]  ";
                                            shiftTraceWriteBuffer += macrosTraceWriteBuffer;

                                            string high = $"Mapping";
                                            high += "   -> ";
                                            high += $"Single:";
                                            high += bindingCollection.ShiftXBBindingCollections[modeIndex].LeftStickDirectionalGroup.IsBoundToVirtualLeftStick
                                                ? " Virtual LeftStick"
                                                : " Virtual RightStick";
                                            Tracer.TraceWriteTag(traceWriteTag, shiftTraceWriteBuffer, false);
                                            Tracer.TraceWriteTag(traceWriteTag,
                                                new string(' ', 49) + high, false);    
                                        }

                                        // The zone count matches the top stick blocks.
                                        const byte numZones = 4;

                                        // This block passes real feature flags, with the same
                                        // SHIFTTOUCH fallback, where the top blocks pass 0.
                                        uint feature_flags =
                                            (shiftXBBinding.FeatureFlags != 0) ? shiftXBBinding.FeatureFlags :
                                            (uint) REWASD_PROFILE_FEATURE_FLAGS.REWASD_FLAGS_BIND_SHIFTTOUCH;
                                        // The arguments match the top left-stick add except for
                                        // feature_flags and a trace buffer that holds the source
                                        // text when tracing.
                                        if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter,
                                            (modeIndex + 1),
                                            ref lsPressMacro, ref lsReleaseMacro, ref slotMacroList,
                                            // lsPressMacro, lsReleaseMacro
                                            ref currentMacroIndex, ref totalMacroSizeError,
                                            33, (ushort) (1 << controllerIndex), 0, 0, 0, 0, 0, 0, 161, 0,
                                            numZones,
                                            feature_flags,
                                            false, macrosTraceWriteBuffer))
                                        {
                                            Tracer.TraceWrite(
                                                "CompileConfigToControllerProfileSlot: TotalMacroSizeError!",
                                                false);
                                            return false;
                                        }

                                        // This marks the left group as done, so the remaining
                                        // left-stick directions of this shift skip the group.
                                        isLSVirtualCompiled = true;
                                    }
                                }
                            }
                            // virtual right stick
                            else if (shiftXBBinding.GamepadButton.IsRightStickDirection() &&
                                     (bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup.IsBoundToVirtualLeftStick ||
                                      bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup.IsBoundToVirtualRightStick))
                            {
                                // The right group is compiled once per call, guarded by its own
                                // flag.
                                if (!isRSVirtualCompiled)
                                {
                                    var isCX = false;
                                    var isCY = false;

                                    // These are the right-stick modify commands, in the same
                                    // command-plus-mask layout.
                                    var vgsHigh = new[]
                                    {
                                        (byte) REWASD_MACRO_COMMAND.REWASD_COMMAND_MODIFY_VIRTUAL_RX_REL,
                                        (byte) (controllerMask % 256), (byte) (controllerMask / 256)
                                    };
                                    var vlsHigh = new[]
                                    {
                                        (byte) REWASD_MACRO_COMMAND.REWASD_COMMAND_MODIFY_VIRTUAL_RY_REL,
                                        (byte) (controllerMask % 256), (byte) (controllerMask / 256)
                                    };
                                    var vmsHigh = new[]
                                    {
                                        (byte) REWASD_MACRO_COMMAND.REWASD_COMMAND_MODIFY_VIRTUAL_RZ_REL,
                                        (byte) (controllerMask % 256), (byte) (controllerMask / 256)
                                    };

                                    // find target virtual stick command
                                    var vgsCommand = (byte) REWASD_MACRO_COMMAND
                                        .REWASD_COMMAND_VIRTUAL_GAMEPAD_RIGHT_STICK_RIGHT;
                                    var vlsCommand = (byte) REWASD_MACRO_COMMAND
                                        .REWASD_COMMAND_VIRTUAL_GAMEPAD_RIGHT_STICK_DOWN;

                                    // The shift right group's Left direction selects the target:
                                    // RightStickRight sets isCX, LeftStickLeft switches to the
                                    // left stick, and LeftStickRight does both.
                                    if (bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup.LeftDirectionValue.SingleActivator
                                        .MappedKey ==
                                        KeyScanCodeV2.GamepadButtonRightStickRight)
                                        // right
                                        isCX = true;
                                    else if (bindingCollection.ShiftXBBindingCollections[modeIndex]
                                        .RightStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey ==
                                        KeyScanCodeV2.GamepadButtonLeftStickLeft)
                                        // left
                                        vgsCommand = (byte) REWASD_MACRO_COMMAND
                                            .REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_RIGHT;
                                    else if (bindingCollection.ShiftXBBindingCollections[modeIndex]
                                        .RightStickDirectionalGroup.LeftDirectionValue.SingleActivator
                                        .MappedKey ==
                                        KeyScanCodeV2.GamepadButtonLeftStickRight)
                                    {
                                        // right
                                        vgsCommand = (byte) REWASD_MACRO_COMMAND
                                            .REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_RIGHT;
                                        isCX = true;
                                    }

                                    // The shift right group's Up direction selects the vertical
                                    // target: RightStickDown sets isCY, and left-stick keys move
                                    // the command to the left stick.
                                    if (bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup.UpDirectionValue.SingleActivator
                                        .MappedKey ==
                                        KeyScanCodeV2.GamepadButtonRightStickDown)
                                        // down
                                        isCY = true;
                                    else if (bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup.UpDirectionValue
                                        .SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickUp)
                                        // up
                                        vlsCommand = (byte) REWASD_MACRO_COMMAND
                                            .REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_DOWN;
                                    else if (bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup.UpDirectionValue
                                        .SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickDown)
                                    {
                                        // down
                                        vlsCommand = (byte) REWASD_MACRO_COMMAND
                                            .REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_DOWN;
                                        isCY = true;
                                    }

                                    // find variable for modify virtual stick (8 value)
                                    byte vgsRelAxis =
                                        GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND) vgsCommand);
                                    byte vgsLocalRelAxis =
                                        GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND) vgsCommand);
                                    byte vlsRelAxis =
                                        GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND) vlsCommand);
                                    byte vlsLocalRelAxis =
                                        GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND) vlsCommand);

                                    // This uses the right-stick constant 7 for both the press and
                                    // release builders.
                                    var rsPressMacro = VirtualStickPress(vgsHigh, vlsHigh, vmsHigh,
                                        vgsCommand, // VirtualGamepadCommand left or right
                                        vlsCommand, // VirtualGamepadCommand up or down
                                        vgsRelAxis, // VarModifyRelativeGlobalStickAxis
                                        vgsLocalRelAxis, // VarLocalModifyRelativeStickAxis
                                        vlsRelAxis, // VarModifyRelativeGlobalStickAxis
                                        vlsLocalRelAxis, // VarLocalModifyRelativeStickAxis
                                        deflection, isCX, // is well axis virtual
                                        isCY, // is long axis virtual
                                        7, (byte) (modeIndex + 1));
                                    var rsReleaseMacro = VirtualStickRelease(vgsCommand,
                                        vlsCommand,
                                        vgsRelAxis,
                                        vgsLocalRelAxis,
                                        vlsRelAxis,
                                        vlsLocalRelAxis, 7);
                                    // A null result leaves isRSVirtualCompiled false, so the next
                                    // right-stick direction retries.
                                    if (rsPressMacro != null && rsReleaseMacro != null)
                                    {
                                        // insert rsPressMacro, rsReleaseMacro
                                        string macrosTraceWriteBuffer = "";
                                        // With a trace tag, the header and source line and the
                                        // mapping line naming the virtual stick are written
                                        // directly.
                                        if (!string.IsNullOrEmpty(traceWriteTag))
                                        {
                                            string shiftTraceWriteBuffer =
                                                "    Activator                         [Main   ]  ";
                                            macrosTraceWriteBuffer =
                                                $"Source    -> Gamepad [{controllerType.GetLetter()} {controllerIndex}: " +
                                                "RightStick]  ";
                                            shiftTraceWriteBuffer += macrosTraceWriteBuffer;

                                            string high = $"Mapping";
                                            high += "   -> ";
                                            high += $"Single:";
                                            high += bindingCollection.ShiftXBBindingCollections[modeIndex].RightStickDirectionalGroup.IsBoundToVirtualLeftStick
                                                ? " Virtual LeftStick"
                                                : " Virtual RightStick";
                                            Tracer.TraceWriteTag(traceWriteTag, shiftTraceWriteBuffer, false);
                                            Tracer.TraceWriteTag(traceWriteTag,
                                                new string(' ', 49) + high, false);    
                                        }                                            

                                        const byte numZones = 4;

                                        uint feature_flags =
                                            (shiftXBBinding.FeatureFlags != 0) ? shiftXBBinding.FeatureFlags :
                                            (uint) REWASD_PROFILE_FEATURE_FLAGS.REWASD_FLAGS_BIND_SHIFTTOUCH;

                                        // The right group is added with type 41, feature flags and
                                        // the trace buffer.
                                        if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter,
                                            (modeIndex + 1),
                                            ref rsPressMacro, ref rsReleaseMacro, ref slotMacroList,
                                            // rsPressMacro, rsReleaseMacro
                                            ref currentMacroIndex, ref totalMacroSizeError,
                                            41, (ushort) (1 << controllerIndex), 0, 0, 0, 0, 0, 0, 161, 0,
                                            numZones,
                                            feature_flags,
                                            false, macrosTraceWriteBuffer))
                                        {
                                            Tracer.TraceWrite(
                                                "CompileConfigToControllerProfileSlot: TotalMacroSizeError!",
                                                false);
                                            return false;
                                        }

                                        // This marks the right group as done for this shift.
                                        isRSVirtualCompiled = true;
                                    }
                                }
                            }
                            else if (shiftXBBinding.GamepadButton.IsGyroTiltDirection() &&
                                     (bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup.IsBoundToVirtualLeftStick ||
                                      bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup.IsBoundToVirtualRightStick))
                            {
                                // The gyro group is compiled once per call, guarded by its own
                                // flag.
                                if (!isGyroVirtualCompiled)
                                {
                                    var isCX = false;
                                    var isCY = false;

                                    // find target virtual stick command
                                    var vgsCommand = (byte) REWASD_MACRO_COMMAND
                                        .REWASD_COMMAND_VIRTUAL_GAMEPAD_RIGHT_STICK_RIGHT;
                                    var vlsCommand = (byte) REWASD_MACRO_COMMAND
                                        .REWASD_COMMAND_VIRTUAL_GAMEPAD_RIGHT_STICK_DOWN;

                                    // The shift gyro group's Left and Up mappings select the
                                    // target with the right-stick rules, and the right stick is
                                    // the default.
                                    if (bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup.LeftDirectionValue.SingleActivator
                                        .MappedKey ==
                                        KeyScanCodeV2.GamepadButtonRightStickRight)
                                        // right
                                        isCX = true;
                                    else if (bindingCollection.ShiftXBBindingCollections[modeIndex]
                                        .GyroTiltDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey ==
                                        KeyScanCodeV2.GamepadButtonLeftStickLeft)
                                        // left
                                        vgsCommand = (byte) REWASD_MACRO_COMMAND
                                            .REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_RIGHT;
                                    else if (bindingCollection.ShiftXBBindingCollections[modeIndex]
                                        .GyroTiltDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey ==
                                        KeyScanCodeV2.GamepadButtonLeftStickRight)
                                    {
                                        // right
                                        vgsCommand = (byte) REWASD_MACRO_COMMAND
                                            .REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_RIGHT;
                                        isCX = true;
                                    }

                                    if (bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup.UpDirectionValue
                                        .SingleActivator.MappedKey ==
                                        KeyScanCodeV2.GamepadButtonRightStickDown)
                                        // down
                                        isCY = true;
                                    else if (bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup.UpDirectionValue
                                        .SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickUp)
                                        // up
                                        vlsCommand = (byte) REWASD_MACRO_COMMAND
                                            .REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_DOWN;
                                    else if (bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup.UpDirectionValue
                                        .SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickDown)
                                    {
                                        // down
                                        vlsCommand = (byte) REWASD_MACRO_COMMAND
                                            .REWASD_COMMAND_VIRTUAL_GAMEPAD_LEFT_STICK_DOWN;
                                        isCY = true;
                                    }

                                    // find variable for modify virtual stick (8 value)
                                    byte vgsRelAxis =
                                        GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND) vgsCommand);
                                    byte vgsLocalRelAxis =
                                        GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND) vgsCommand);
                                    byte vlsRelAxis =
                                        GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND) vlsCommand);
                                    byte vlsLocalRelAxis =
                                        GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND) vlsCommand);

                                    // The gyro press builder receives the shift gyro group, so
                                    // shift-specific gyro settings shape the macro.
                                    var gyroTiltPressMacro = GyroTiltVirtualStickPress(
                                        isTiltMode, // isTiltMode
                                        controllerMask,
                                        bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup,
                                        vgsCommand, // VirtualGamepadCommand left or right
                                        vlsCommand, // VirtualGamepadCommand up or down
                                        vgsRelAxis, // VarModifyRelativeGlobalStickAxis
                                        vgsLocalRelAxis, // VarLocalModifyRelativeStickAxis
                                        vlsRelAxis, // VarModifyRelativeGlobalStickAxis
                                        vlsLocalRelAxis, // VarLocalModifyRelativeStickAxis
                                        deflection, isCX, // is well axis virtual
                                        isCY, // is long axis virtual
                                        (byte) (modeIndex + 1));
                                    var gyroTiltReleaseMacro = GyroTiltVirtualStickRelease(
                                        isTiltMode, // isTiltMode
                                        vgsCommand,
                                        vlsCommand,
                                        vgsRelAxis,
                                        vgsLocalRelAxis,
                                        vlsRelAxis,
                                        vlsLocalRelAxis);
                                    // A null result leaves isGyroVirtualCompiled false, so another
                                    // gyro direction retries.
                                    if (gyroTiltPressMacro != null && gyroTiltReleaseMacro != null)
                                    {
                                        // insert gyroTiltPressMacro, gyroTiltReleaseMacro
                                        string macrosTraceWriteBuffer = "";
                                        if (!string.IsNullOrEmpty(traceWriteTag))
                                        {
                                            string shiftTraceWriteBuffer =
                                                "    Activator                         [Main   ]  ";
                                            macrosTraceWriteBuffer =
                                                $"Source    -> Gamepad [{controllerType.GetLetter()} {controllerIndex}: " +
                                                "RightStick]  ";
                                            shiftTraceWriteBuffer += macrosTraceWriteBuffer;

                                            string high = $"Mapping";
                                            high += "   -> ";
                                            high += $"Single:";
                                            high += bindingCollection.ShiftXBBindingCollections[modeIndex].GyroTiltDirectionalGroup.IsBoundToVirtualLeftStick
                                                ? " Virtual LeftStick"
                                                : " Virtual RightStick";
                                            Tracer.TraceWriteTag(traceWriteTag, shiftTraceWriteBuffer, false);
                                            Tracer.TraceWriteTag(traceWriteTag,
                                                new string(' ', 49) + high, false);    
                                        }                             

                                        const byte numZones = 4;

                                        // The type follows isTiltMode as in the top gyro block: 49
                                        // in tilt mode, 107 otherwise.
                                        var betaType = isTiltMode
                                            ? (ushort) 49
                                            : (ushort) 107;

                                        uint feature_flags =
                                            (shiftXBBinding.FeatureFlags != 0) ? shiftXBBinding.FeatureFlags :
                                            (uint) REWASD_PROFILE_FEATURE_FLAGS.REWASD_FLAGS_BIND_SHIFTTOUCH;

                                        // The gyro group is added with the mode-dependent type,
                                        // feature flags and the trace buffer.
                                        if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter,
                                            (modeIndex + 1),
                                            ref gyroTiltPressMacro, ref gyroTiltReleaseMacro, ref slotMacroList,
                                            // gyroTiltPressMacro, gyroTiltReleaseMacro
                                            ref currentMacroIndex, ref totalMacroSizeError,
                                            betaType, (ushort) (1 << controllerIndex), 0, 0, 0, 0, 0, 0, 161, 0,
                                            numZones,
                                            feature_flags,
                                            false, macrosTraceWriteBuffer))
                                        {
                                            Tracer.TraceWrite(
                                                "CompileConfigToControllerProfileSlot: TotalMacroSizeError!",
                                                false);
                                            return false;
                                        }

                                        // This marks the gyro group as done for this shift.
                                        isGyroVirtualCompiled = true;
                                    }
                                }
                            }
                            else
                            {
                                // This handles a virtual-direction mapping whose shift group is
                                // not bound to a whole virtual stick. Such a direction is compiled
                                // by itself.
                                string shiftTraceWriteBuffer = "";
                                var buffer = "";
                                if (!string.IsNullOrEmpty(traceWriteTag))
                                {
                                    shiftTraceWriteBuffer =
                                        $"    Activator                         [Shift {modeIndex + 1}]  ";
                                    buffer = $"Source    -> Gamepad [{controllerType.GetLetter()} {controllerIndex}: " +
                                             GetGamepadButtonDescriptionForTrace((JALRALIA_GAMEPAD_BUTTON) XBUtils.GetGamepadButtonIndex(
                                                    shiftXBBinding.GamepadButton, controllerType, isTiltMode, false),
                                                controllerType) +
                                             "]  ";
                                    shiftTraceWriteBuffer += buffer;
                                }

                                // CompileStickDirectionToVirtualDirection fills the binding's
                                // macro bytes from the deflection prepared above. A false result
                                // or missing press bytes skips the button without error.
                                if (shiftXBBinding.CompileStickDirectionToVirtualDirection(controllerMask, isTiltMode,
                                        deflection, traceWriteTag, shiftTraceWriteBuffer, (byte) (modeIndex + 1)))
                                    if (shiftXBBinding.IsCompiledPressMacroBytesNotNull)
                                    {
                                        // The cap check, index check, activator parameter and
                                        // combination arrays repeat the stick-to-mouse path
                                        // exactly.
                                        if (macroCounter < JalraLiaReWASDClientServiceGlobals.REWASD_MAX_MACROS)
                                        {
                                            if (XBUtils.IsGamepadButtonIndexValid(
                                                shiftXBBinding.GamepadButton, controllerType, isTiltMode, false))
                                            {
                                                // The parameter again starts at SHIFT_1, with the YZ
                                                // bit added for gyro Y/Z directions outside tilt
                                                // mode.
                                                byte shiftActivatorParam = (byte) REWASD_MACRO_ACTIVATOR_SHIFT.REWASD_MACRO_ACTIVATOR_SHIFT_1;
                                                if (shiftXBBinding.GamepadButton.IsGyroYZDirection() &&
                                                    !isTiltMode)
                                                    shiftActivatorParam |= (byte) REWASD_MACRO_ACTIVATOR_TYPE_MODIFY.REWASD_MACRO_ACTIVATOR_TYPE_MODIFY_YZ;

                                                ushort[] combinationGamepadButton = {
                                                    (ushort) (XBUtils.GetGamepadButtonIndex(
                                                        shiftXBBinding.GamepadButton,
                                                        controllerType, isTiltMode, false) + 1),
                                                    (ushort) 0,
                                                    (ushort) 0,
                                                    (ushort) 0
                                                };
                                                ushort[] combinationGamepadButtonHigh =
                                                {
                                                    (ushort) (1 << controllerIndex),
                                                    (ushort) 0,
                                                    (ushort) 0,
                                                    (ushort) 0
                                                };
                                                uint feature_flags =
                                                    (shiftXBBinding.FeatureFlags != 0) ? shiftXBBinding.FeatureFlags :
                                                    (uint) REWASD_PROFILE_FEATURE_FLAGS.REWASD_FLAGS_BIND_SHIFTTOUCH;

                                                // Any add failure here aborts the compile, like
                                                // every other add.
                                                if (!AddMacrosToList(ref controllerProfile, ref macroCounter,
                                                    (modeIndex + 1),
                                                    ref shiftXBBinding, ref slotMacroList, ref currentMacroIndex,
                                                    ref totalMacroSizeError,
                                                    combinationGamepadButton, combinationGamepadButtonHigh,
                                                    161, 0, shiftActivatorParam, feature_flags,
                                                    false, buffer))
                                                {
                                                    Tracer.TraceWrite(
                                                        "CompileConfigToControllerProfileSlot: TotalMacroSizeError!",
                                                        false);
                                                    return false;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            Tracer.TraceWrite(
                                                "CompileConfigToControllerProfileSlot: macro counter >= REWASD_MAX_MACROS",
                                                false);
                                            return false;
                                        }
                                    }
                            }
                        }
                        else if (XBUtils.IsGamepadButtonIndexValid(shiftXBBinding.GamepadButton,
                                     controllerType, isTiltMode, false) && !optimized)
                        {
                            // if macro
                            if (shiftXBBinding.IsAnyMacroSequenceNeedLicence &&
                                !licenseData.IsMacroFeatureUnlocked)
                                needMacroFeature = true;

                            // The button index plus one is combined with bit 15. Index 4 gives 5 |
                            // 32768 = 32773. The bit is removed again below in the zone or
                            // direction cases.
                            ushort[] combinationGamepadButton =
                            {
                                (ushort) (XBUtils.GetGamepadButtonIndex(
                                             shiftXBBinding.GamepadButton, controllerType, isTiltMode, false) + 1 |
                                          32768),
                                (ushort) 0, (ushort) 0, (ushort) 0
                            };

                            ushort[] combinationGamepadButtonHigh =
                            {
                                (ushort) (1 << controllerIndex),
                                (ushort) 0, (ushort) 0, (ushort) 0
                            };

                            // The button is copied into a local so the filter lambda below can
                            // capture it.
                            var currShiftGamepadButton = shiftXBBinding.GamepadButton;
                            // This collects the shift mask bindings that combine more than one
                            // relevant condition and include this button. Their count later
                            // decides the combination value, the release-macro handling and the
                            // mask argument to the compilers.
                            var maskBindings = bindingCollection.
                                ShiftXBBindingCollections[modeIndex].MaskBindingCollection.
                                Where(x => x.MaskConditions.RelevantItemsCount > 1 &&
                                           x.MaskConditions.IsGamepadButtonPresent(currShiftGamepadButton)).ToList();
                            
                            // When every matching mask binding has a zone or direction condition,
                            // bit 15 is dropped and the plain index plus one is used. If even one
                            // lacks such a condition, 32773-style values are kept.
                            if (maskBindings.Count > 0)
                            {
                                if (maskBindings
                                        .Count(x =>
                                            x.MaskConditions
                                                .IsZoneOrDirectionsPresent()) ==
                                    maskBindings.Count())
                                    combinationGamepadButton[0] = (ushort) (XBUtils
                                        .GetGamepadButtonIndex(
                                            shiftXBBinding.GamepadButton,
                                            controllerType, isTiltMode, false) + 1);
                            }

                            // When no mask binding matches, bit 15 is dropped only if the button
                            // itself is a zone or direction. Otherwise the flagged value stays.
                            if (currShiftGamepadButton.IsAnyZoneOrDirections() && maskBindings.Count == 0)
                                combinationGamepadButton[0] =
                                    (ushort) (XBUtils.GetGamepadButtonIndex(
                                        shiftXBBinding.GamepadButton, controllerType, isTiltMode, false) + 1);

                            // This builds a one-item condition set describing this button as a
                            // gamepad source in the current tilt mode. It is then reduced to its
                            // relevant items for CompileActivators.
                            var dstMaskItemConditionCollection = new MaskItemConditionCollection(null);
                            dstMaskItemConditionCollection[0].GamepadButton = shiftXBBinding.GamepadButton;
                            dstMaskItemConditionCollection[0].ControllerFamily = ControllerFamily.Gamepad;
                            dstMaskItemConditionCollection[0].IsTiltMode = isTiltMode;

                            // These single-entry lists, holding this controller type and this
                            // controller bit, are passed by ref to the compilers.
                            var controllerTypes = new List<ControllerTypeEnum> {controllerType};
                            var virtualController = new List<int> {1 << controllerIndex};

                            // Keyboard repeat and mouse data come from the collection-wide values,
                            // not from any directional group.
                            var keyboard = new KeyboardData(bindingCollection.VirtualKeyboardRepeatRate,
                                bindingCollection.VirtualKeyboardRepeatValue);
                            var mouse = new MouseData(
                                bindingCollection.MouseSensitivity,
                                bindingCollection.MouseDeflection,
                                bindingCollection.MouseAcceleration,
                                bindingCollection.WheelDeflection);

                            var controllerConditions =
                                dstMaskItemConditionCollection.GetRelevantItemsCollection().ToList();

                            // Gyro tilt directions are handled like stick directions from here on,
                            // which sets the deflection flag and the compiler's stick argument.
                            var isStickDirection = shiftXBBinding.IsStickDirection || shiftXBBinding.IsAnyGyroTiltDirection;

                            string shiftTraceWriteBuffer = "";
                            var buffer = "";
                            if (!string.IsNullOrEmpty(traceWriteTag))
                            {
                                shiftTraceWriteBuffer =
                                    $"    Activator                         [Shift {modeIndex + 1}]  ";
                                buffer = $"Source    -> Gamepad [{controllerType.GetLetter()} {controllerIndex}: " +
                                         GetGamepadButtonDescriptionForTrace((JALRALIA_GAMEPAD_BUTTON) XBUtils.GetGamepadButtonIndex(
                                                shiftXBBinding.GamepadButton, controllerType, isTiltMode, false),
                                            controllerType) +
                                         "]  ";
                                shiftTraceWriteBuffer += buffer;
                            }

                            // The maximum deflections are generated for this button and shift
                            // number before the activator compile that consumes them.
                            var maxDeflection = GamepadGenerateMaxDeflections(
                                ref bindingCollection, shiftXBBinding.GamepadButton, (byte) (modeIndex + 1));

                            // This path starts the activator parameter at 0, not at SHIFT_1, and
                            // builds it from bits only. A stick direction adds SET_DEFLECTION,
                            // rumble adds RUMBLE, and a gyro Y/Z direction outside tilt mode adds
                            // YZ.
                            byte crActivatorParamFlagsShift = 0;
                            if (isStickDirection)
                                crActivatorParamFlagsShift |=
                                    (byte) REWASD_MACRO_ACTIVATOR_TYPE_MODIFY.REWASD_MACRO_ACTIVATOR_TYPE_MODIFY_SET_DEFLECTION;

                            if (shiftXBBinding.SingleActivator.IsRumble)
                                crActivatorParamFlagsShift |=
                                    (byte) REWASD_MACRO_ACTIVATOR_TYPE_MODIFY.REWASD_MACRO_ACTIVATOR_TYPE_MODIFY_RUMBLE;

                            if (shiftXBBinding.GamepadButton.IsGyroYZDirection() && !isTiltMode)
                                crActivatorParamFlagsShift |=
                                    (byte) REWASD_MACRO_ACTIVATOR_TYPE_MODIFY.REWASD_MACRO_ACTIVATOR_TYPE_MODIFY_YZ;

                            // CompileActivators receives the shift layer's virtual sticks, whether
                            // mask bindings exist, whether this is a stick direction, and the
                            // shift number. It may raise any of the three licence-need flags.
                            if (shiftXBBinding.CompileActivators(ref controllerConditions, ref controllerTypes,
                                    ref virtualController,
                                    controllerAnalogTriggersPresent, controllerTriggerRumbleMotorPresent,
                                    joyconPair, ref isCheatsExist,
                                    licenseData, mouse, keyboard, maxDeflection,
                                    bindingCollection.ShiftXBBindingCollections[modeIndex].VirtualSticks, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, false,
                                    maskBindings.Count > 0, isStickDirection, (byte) (modeIndex + 1), traceWriteTag, shiftTraceWriteBuffer))               
                                if (shiftXBBinding.IsCompiledPressMacroBytesNotNull)
                                {
                                    if (macroCounter < JalraLiaReWASDClientServiceGlobals.REWASD_MAX_MACROS)
                                    {
                                        if (XBUtils.IsGamepadButtonIndexValid(
                                            shiftXBBinding.GamepadButton, controllerType, isTiltMode, false))
                                        {
                                            // Only for masked buttons whose compiled release macro
                                            // is non-null and non-empty, and whose binding reports
                                            // IsMacroStopPressMacroResetAndRet, is the release
                                            // macro swapped for a fixed sequence.
                                            if (maskBindings.Count > 0)
                                            {
                                                var releaseMacroBytes = shiftXBBinding.CompiledReleaseMacroBytes;
                                                if (releaseMacroBytes is {Length: > 0})
                                                {
                                                    if (shiftXBBinding.IsMacroStopPressMacroResetAndRet())
                                                    {
                                                        byte[] emptyMacro;
                                                        // A shortcut press time above 100 ms picks the
                                                        // longer fixed sequence; 100 ms or less picks the
                                                        // four-byte one.
                                                        if (App.ShortcutPressTimeInMs > 100)
                                                        {
                                                            // DELAY_MACRO_CONTINUATION | DELAY_MACRO_SHORTCUT
                                                            emptyMacro = new byte[]
                                                            {
                                                                0x11, 0x30, 0x7B, 0x30, 0x01, 0x00, 0x03, 0x00, 0x04,
                                                                0x46, 0x00, 0x04, 0x14, 0x00, 0x09
                                                            };
                                                        }
                                                        else
                                                        {
                                                            emptyMacro = new byte[]
                                                            {
                                                                0x04, 0x14, 0x00, 0x09
                                                            };
                                                        }

                                                        // The replacement must happen before
                                                        // AddMacrosToList, because the add reads the release
                                                        // bytes from the binding itself.
                                                        shiftXBBinding.ReplaceReleaseMacroBytes(emptyMacro);
                                                    }
                                                }
                                            }

                                            // Fresh arrays carry the first slots of the
                                            // combination and mask arrays, so whatever value bit
                                            // 15 has after the rules above is what gets added.
                                            ushort[] combinationGamepadButtonHigh1 =
                                            {
                                                combinationGamepadButton[0],
                                                (ushort) 0,
                                                (ushort) 0,
                                                (ushort) 0
                                            };

                                            ushort[] combinationGamepadButtonHigh2 =
                                            {
                                                combinationGamepadButtonHigh[0],
                                                (ushort) 0, (ushort) 0, (ushort) 0
                                            };

                                            uint feature_flags =
                                                (shiftXBBinding.FeatureFlags != 0) ? shiftXBBinding.FeatureFlags :
                                                (uint) REWASD_PROFILE_FEATURE_FLAGS.REWASD_FLAGS_BIND_SHIFTTOUCH;

                                            // The crActivatorParamFlagsShift bits are passed here,
                                            // and "(Activator)" is appended to the trace source
                                            // text.
                                            if (!AddMacrosToList(ref controllerProfile, ref macroCounter,
                                                (modeIndex + 1),
                                                ref shiftXBBinding, ref slotMacroList, ref currentMacroIndex,
                                                ref totalMacroSizeError, combinationGamepadButtonHigh1,
                                                combinationGamepadButtonHigh2,
                                                161, 0,
                                                crActivatorParamFlagsShift,
                                                feature_flags,
                                                false,
                                                buffer + "(Activator)"))
                                            {
                                                Tracer.TraceWrite(
                                                    "CompileConfigToControllerProfileSlot: TotalMacroSizeError!",
                                                    false);
                                                return false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Tracer.TraceWrite(
                                            "CompileConfigToControllerProfileSlot: macro counter >= REWASD_MAX_MACROS",
                                            false);
                                        return false;
                                    }
                                }

                            // For rumble bindings, a second macro is compiled after the activator
                            // macro has been added. The && stops CompileZeroRumble from running
                            // for non-rumble bindings. Its result is added only when press bytes
                            // exist.
                            if (shiftXBBinding.SingleActivator.IsRumble && shiftXBBinding.CompileZeroRumble(
                                ref controllerConditions, ref controllerTypes, ref virtualController, 
                                controllerTriggerRumbleMotorPresent,
                                bindingCollection.ShiftXBBindingCollections[modeIndex].VirtualSticks, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, licenseData.IsTurboFeatureUnlocked,
                                licenseData.IsToggleFeatureUnlocked, false, maskBindings.Count > 0, isStickDirection, (byte) (modeIndex + 1), "", ""))
                                if (shiftXBBinding.IsCompiledPressMacroBytesNotNull)
                                {
                                    if (macroCounter < JalraLiaReWASDClientServiceGlobals.REWASD_MAX_MACROS)
                                    {
                                        if (XBUtils.IsGamepadButtonIndexValid(
                                            shiftXBBinding.GamepadButton, controllerType, isTiltMode, false))
                                        {
                                            // The zero-rumble macro uses the same combination
                                            // values as the activator macro.
                                            ushort[] combinationGamepadButtonHigh1 =
                                            {
                                                combinationGamepadButton[0],
                                                (ushort) 0,
                                                (ushort) 0,
                                                (ushort) 0
                                            };

                                            ushort[] combinationGamepadButtonHigh2 =
                                            {
                                                combinationGamepadButtonHigh[0],
                                                (ushort) 0, (ushort) 0, (ushort) 0
                                            };

                                            // The zero-rumble macro is added with parameter and
                                            // flags 0, the true argument and the trace text
                                            // "skip". Its cap and add failures abort the compile
                                            // like the others.
                                            if (!AddMacrosToList(ref controllerProfile, ref macroCounter,
                                                (modeIndex + 1),
                                                ref shiftXBBinding, ref slotMacroList, ref currentMacroIndex,
                                                ref totalMacroSizeError, combinationGamepadButtonHigh1,
                                                combinationGamepadButtonHigh2,
                                                161, 0, 0, 0,
                                                true, "skip"))
                                            {
                                                Tracer.TraceWrite(
                                                    "CompileConfigToControllerProfileSlot: TotalMacroSizeError!",
                                                    false);
                                                return false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Tracer.TraceWrite(
                                            "CompileConfigToControllerProfileSlot: macro counter >= REWASD_MAX_MACROS",
                                            false);
                                        return false;
                                    }
                                }
                        }
                    }

                    // Macro info is updated for every shift binding that reached this point,
                    // whether or not any macro was emitted for it. Buttons skipped by a continue
                    // are not counted.
                    XBUtils.PopulateMacroInfo(ref macroInfo, shiftXBBinding);
                }
            }

            // Reached only when no add failed and the macro cap was never hit.
            return true;
        }
    }
}
