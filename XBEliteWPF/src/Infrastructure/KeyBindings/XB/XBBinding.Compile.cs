using System;
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using JalraLia.NET.Common.Utils;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Infrastructure.KeyBindings.MacroBinding;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.RewasdCommands;
using XBEliteWPF.MacroCompilers;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.Infrastructure.KeyBindings.XB
{
    /// <summary>
    /// The binding's compile: its activators turned into the press and release byte code
    /// (CompiledPressMacroBytes / CompiledReleaseMacroBytes) that the macro compiler adds to the
    /// profile, from the leaf builders of MacroCompilers.
    /// </summary>
    public partial class XBBinding
    {
        private static byte[] Bytes(params REWASD_MACRO_COMMAND[] commands)
        {
            return commands.Select(x => (byte)x).ToArray();
        }

        private static byte[] Concat(params byte[][] parts)
        {
            return parts.Where(x => x != null).SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// A pause of durationMs (the macro's pause counts 10 ms units), the long form past 65535
        /// units.
        /// </summary>
        private static byte[] CompilePause(long durationMs)
        {
            long units = durationMs / Constants.MacroPauseDurationUnit;
            if (units <= 0)
            {
                return new byte[0];
            }
            if (units <= ushort.MaxValue)
            {
                return new[] { (byte)REWASD_MACRO_COMMAND.m_pause_ushort, (byte)(units & 0xFF), (byte)(units >> 8 & 0xFF) };
            }
            return new[] { (byte)REWASD_MACRO_COMMAND.m_pause_ulong, (byte)(units & 0xFF), (byte)(units >> 8 & 0xFF), (byte)(units >> 16 & 0xFF), (byte)(units >> 24 & 0xFF) };
        }

        /// <summary>
        /// A jump back over the length bytes before it (the jump is measured from its own end).
        /// </summary>
        private static byte[] CompileJumpBack(int length)
        {
            int offset = 0 - (length + 3);
            return new[] { (byte)REWASD_MACRO_COMMAND.m_goto_rel, (byte)(offset & 0xFF), (byte)(offset >> 8 & 0xFF) };
        }

        /// <summary>
        /// A variable test of the macro's own variables: when it holds, the length bytes after it
        /// are skipped.
        /// </summary>
        private static byte[] CompileIfVar(REWASD_MACRO_COMMAND condition, byte variable, ushort value, int length)
        {
            return new[] { (byte)condition, variable, (byte)(value & 0xFF), (byte)(value >> 8), (byte)(length & 0xFF), (byte)(length >> 8 & 0xFF) };
        }

        private static byte[] CompileSetVar(REWASD_MACRO_COMMAND command, byte variable, ushort value)
        {
            return new[] { (byte)command, variable, (byte)(value & 0xFF), (byte)(value >> 8) };
        }

        /// <summary>
        /// A toggle: successive presses alternate the press and the release steps. The state is
        /// kept in the macro's variable between presses; the release of the input does nothing.
        /// </summary>
        private static byte[] CompileToggle(byte stateVariable, byte[] press, byte[] release)
        {
            byte[] off = Concat(CompileSetVar(REWASD_MACRO_COMMAND.m_var_set_ushort, stateVariable, 0), release);
            byte[] on = Concat(CompileSetVar(REWASD_MACRO_COMMAND.m_var_set_ushort, stateVariable, 1), press,
                new[] { (byte)REWASD_MACRO_COMMAND.m_goto_rel, (byte)(off.Length & 0xFF), (byte)(off.Length >> 8 & 0xFF) });
            return Concat(CompileIfVar(REWASD_MACRO_COMMAND.m_if_var_equal_ushort, stateVariable, 1, on.Length), on, off);
        }

        /// <summary>
        /// The variable an activator's toggle state is kept in: the single, long and double
        /// activators have one; false for the others.
        /// </summary>
        private static bool TryGetToggleVariable(ActivatorType activatorType, out byte stateVariable)
        {
            switch (activatorType)
            {
                case ActivatorType.Single:
                    stateVariable = MacroCompiler.VarHoldRunningSingle;
                    return true;
                case ActivatorType.Long:
                    stateVariable = MacroCompiler.VarHoldRunningLong;
                    return true;
                case ActivatorType.Double:
                    stateVariable = MacroCompiler.VarHoldRunningDouble;
                    return true;
                default:
                    stateVariable = 0;
                    return false;
            }
        }

        private static short GetMaxDeflection(MaxDeflectionData maxDeflectionData, GamepadButton stickDirection, byte modeIndex)
        {
            bool isLeft = stickDirection.IsLeftStickDirection();
            ushort[] left =
            {
                maxDeflectionData.VirtualLeftStickMaxDeflectionMain, maxDeflectionData.VirtualLeftStickMaxDeflectionShift1, maxDeflectionData.VirtualLeftStickMaxDeflectionShift2,
                maxDeflectionData.VirtualLeftStickMaxDeflectionShift3, maxDeflectionData.VirtualLeftStickMaxDeflectionShift4
            };
            ushort[] right =
            {
                maxDeflectionData.VirtualRightStickMaxDeflectionMain, maxDeflectionData.VirtualRightStickMaxDeflectionShift1, maxDeflectionData.VirtualRightStickMaxDeflectionShift2,
                maxDeflectionData.VirtualRightStickMaxDeflectionShift3, maxDeflectionData.VirtualRightStickMaxDeflectionShift4
            };
            ushort value = (isLeft ? left : right)[Math.Min((int)modeIndex, 4)];
            return (short)Math.Min((int)value, short.MaxValue);
        }

        /// <summary>
        /// A key, mouse button or virtual gamepad input pressed (isDown) or released, as one step
        /// of a macro: keyboard and mouse buttons by their scan-code index, gamepad buttons and
        /// triggers on the virtual gamepad, stick directions fully deflected.
        /// </summary>
        private static byte[] CompileKeyStep(KeyScanCodeV2 keyScanCode, bool isDown, MaxDeflectionData maxDeflectionData, byte modeIndex)
        {
            if (keyScanCode == null || keyScanCode.IsNotMapped || keyScanCode.IsDoNotInherit)
            {
                return null;
            }
            int index = KeyScanCodeV2.GetIndex(keyScanCode);
            if (keyScanCode.IsGamepad)
            {
                byte virtualButton = XBUtils.GetVirtualGamepadButton(keyScanCode.GamepadButton, VirtualGamepadType.Xbox360);
                if (virtualButton == byte.MaxValue)
                {
                    return null;
                }
                if (keyScanCode.GamepadButton.IsAnyStickDirection())
                {
                    short value = GetMaxDeflection(maxDeflectionData, keyScanCode.GamepadButton, modeIndex);
                    int deflection = MacroCompiler.IsVirtualStickCommandPositive((JALRALIA_GAMEPAD_BUTTON)virtualButton) ? value : -value;
                    return isDown ? MacroCompiler.CompileVirtualGamepadStickAbsoluteDirection(virtualButton, deflection) : MacroCompiler.ResetVirtualStickAxis();
                }
                return isDown ? MacroCompiler.CompileVirtualGamepadButtonDown(virtualButton) : MacroCompiler.CompileVirtualGamepadButtonUp(virtualButton);
            }
            if (KeyScanCodeV2.IsMappedKeyByteMouseAnalog(index) || index <= 0 || index > byte.MaxValue)
            {
                return null;
            }
            return new[] { isDown ? (byte)REWASD_MACRO_COMMAND.m_key_down : (byte)REWASD_MACRO_COMMAND.m_key_up, (byte)index };
        }

        /// <summary>
        /// The rumble of an activator or a macro: the chosen motors at their speed (in %, 0 stops
        /// them), on every controller.
        /// </summary>
        private static byte[] CompileRumble(bool leftMotor, bool rightMotor, bool leftTrigger, bool rightTrigger, uint leftMotorSpeed, uint rightMotorSpeed,
            uint leftTriggerSpeed, uint rightTriggerSpeed, bool controllerTriggerRumbleMotorPresent)
        {
            List<byte[]> result = new List<byte[]>();
            void Motor(bool isOn, REWASD_MACRO_COMMAND command, uint speed)
            {
                if (isOn)
                {
                    result.Add(new[] { (byte)command, (byte)0xFF, (byte)0x7F, (byte)1, (byte)Math.Min(speed, 100u) });
                }
            }
            Motor(leftMotor, REWASD_MACRO_COMMAND.m_left_motor_rumble, leftMotorSpeed);
            Motor(rightMotor, REWASD_MACRO_COMMAND.m_right_motor_rumble, rightMotorSpeed);
            Motor(leftTrigger && controllerTriggerRumbleMotorPresent, REWASD_MACRO_COMMAND.m_left_trigger_rumble, leftTriggerSpeed);
            Motor(rightTrigger && controllerTriggerRumbleMotorPresent, REWASD_MACRO_COMMAND.m_right_trigger_rumble, rightTriggerSpeed);
            return result.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// A macro sequence's steps, once: keys and gamepad inputs pressed and released in order,
        /// pauses, stick moves, rumbles; a break ends the macro.
        /// </summary>
        private static byte[] CompileMacroSequenceSteps(MacroSequence macroSequence, MaxDeflectionData maxDeflectionData, bool controllerTriggerRumbleMotorPresent, byte modeIndex)
        {
            List<byte[]> steps = new List<byte[]>();
            foreach (BaseMacro item in macroSequence)
            {
                switch (item)
                {
                    case MacroKeyBinding key:
                        steps.Add(CompileKeyStep(key.KeyScanCode, key.MacroKeyType != MacroKeyType.Up, maxDeflectionData, modeIndex));
                        break;
                    case MacroGamepadBinding gamepad:
                        steps.Add(CompileKeyStep(KeyScanCodeV2.FindKeyScanCodeByGamepadButton(gamepad.GamepadButtonDescription.Button), gamepad.MacroKeyType != MacroKeyType.Up,
                            maxDeflectionData, modeIndex));
                        break;
                    case MacroPause pause:
                        steps.Add(CompilePause(pause.Duration));
                        break;
                    case MacroGamepadStick stick:
                        byte virtualButton = XBUtils.GetVirtualGamepadButton(stick.GamepadButtonDescription.Button, VirtualGamepadType.Xbox360);
                        int value = stick.DeflectionPercentage * short.MaxValue / 100;
                        steps.Add(stick.Relative
                            ? MacroCompiler.CompileVirtualGamepadStickRelativeDirection(virtualButton, value)
                            : MacroCompiler.CompileVirtualGamepadStickAbsoluteDirection(virtualButton, value));
                        break;
                    case MacroRumble rumble:
                        steps.Add(CompileRumble(rumble.MotorLeft > 0, rumble.MotorRight > 0, rumble.TriggerLeft > 0, rumble.TriggerRight > 0, (uint)rumble.MotorLeft,
                            (uint)rumble.MotorRight, (uint)rumble.TriggerLeft, (uint)rumble.TriggerRight, controllerTriggerRumbleMotorPresent));
                        steps.Add(CompilePause(rumble.Duration));
                        steps.Add(CompileRumble(rumble.MotorLeft > 0, rumble.MotorRight > 0, rumble.TriggerLeft > 0, rumble.TriggerRight > 0, 0, 0, 0, 0,
                            controllerTriggerRumbleMotorPresent));
                        break;
                    case MacroBreak _:
                        steps.Add(Bytes(REWASD_MACRO_COMMAND.m_reset_and_ret));
                        break;
                }
            }
            return steps.Where(x => x != null).SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// A whole macro: its steps once, RepeatCount times with RepeatInterval between, or for a
        /// hold-until-release macro over and over (the release stops it).
        /// </summary>
        private static byte[] CompileMacroSequence(MacroSequence macroSequence, MaxDeflectionData maxDeflectionData, bool controllerTriggerRumbleMotorPresent, byte modeIndex)
        {
            byte[] steps = CompileMacroSequenceSteps(macroSequence, maxDeflectionData, controllerTriggerRumbleMotorPresent, modeIndex);
            byte[] interval = CompilePause(macroSequence.RepeatInterval);
            if (macroSequence.IsHoldUntilRelease)
            {
                byte[] body = Concat(steps, interval);
                return Concat(body, CompileJumpBack(body.Length));
            }
            List<byte[]> result = new List<byte[]>();
            for (int i = 0; i < Math.Max(1, macroSequence.RepeatCount); i++)
            {
                if (i > 0)
                {
                    result.Add(interval);
                }
                result.Add(steps);
            }
            return result.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// A user command, once: a macro command plays its own key macro, turning the wireless
        /// gamepad off powers the controller down, and any other command is broadcast to the
        /// program, which carries it out by its id (the service's macro command message).
        /// </summary>
        private static byte[] CompileUserCommand(BaseRewasdUserCommand userCommand, MaxDeflectionData maxDeflectionData, bool controllerTriggerRumbleMotorPresent, byte modeIndex)
        {
            if (userCommand is MacroUserCommand macroUserCommand)
            {
                return CompileMacroSequence(macroUserCommand.MacroSequence, maxDeflectionData, controllerTriggerRumbleMotorPresent, modeIndex);
            }
            if (userCommand is SimpleServiceUserCommand serviceCommand && serviceCommand.RewasdUserServiceCommand == RewasdUserServiceCommand.TurnWirelessGamepadOff)
            {
                // No operand: the controller whose macro runs is powered down (this program's own).
                return Bytes(REWASD_MACRO_COMMAND.m_power_down);
            }
            // The operand is the command id, two bytes low first: the layout is this program's own.
            return new[] { (byte)REWASD_MACRO_COMMAND.m_broadcast, (byte)(userCommand.CommandId & 0xFF), (byte)(userCommand.CommandId >> 8 & 0xFF) };
        }

        /// <summary>
        /// The press byte code of one activator's one-key mapping, as its target takes it (a key,
        /// a mouse move, a virtual gamepad button, stick direction, rumble or user command), and
        /// the steps that undo it on release. isLooping: the press runs until the release stops
        /// it. Turbo repeats the press and release every TurboDelay while the input is held.
        /// </summary>
        private bool CompileOneKey(ActivatorXBBinding activator, ref List<MaskItemCondition> maskItemConditions, ref List<ControllerTypeEnum> controllerTypeList,
            ref List<int> controllerBitmaskList, bool controllerTriggerRumbleMotorPresent, MouseData mouseData, MaxDeflectionData maxDeflectionData,
            VirtualSticks virtualSticks, bool isMaskItem, bool withDeflection, bool isTurbo, byte modeIndex, out byte[] press, out byte[] release, out bool isLooping)
        {
            press = null;
            release = null;
            isLooping = true;
            KeyScanCodeV2 keyScanCode = activator.MappedKey as KeyScanCodeV2;
            byte[] rumble = activator.IsRumble
                ? Concat(CompileRumble(activator.IsRumbleLeftMotor, activator.IsRumbleRightMotor, activator.IsRumbleLeftTrigger, activator.IsRumbleRightTrigger,
                        activator.RumbleLeftMotorSpeed, activator.RumbleRightMotorSpeed, activator.RumbleLeftTriggerSpeed, activator.RumbleRightTriggerSpeed,
                        controllerTriggerRumbleMotorPresent),
                    CompilePause(activator.RumbleDuration),
                    CompileRumble(activator.IsRumbleLeftMotor, activator.IsRumbleRightMotor, activator.IsRumbleLeftTrigger, activator.IsRumbleRightTrigger, 0, 0, 0, 0,
                        controllerTriggerRumbleMotorPresent))
                : null;

            if (activator.MappedKey is BaseRewasdUserCommand userCommand)
            {
                press = Concat(rumble, CompileUserCommand(userCommand, maxDeflectionData, controllerTriggerRumbleMotorPresent, modeIndex));
                release = new byte[0];
                isLooping = false;
                return true;
            }
            if (keyScanCode == null || keyScanCode.IsNotMapped || keyScanCode.IsDoNotInherit)
            {
                if (rumble == null)
                {
                    return false;
                }
                press = rumble;
                release = new byte[0];
                isLooping = false;
                return true;
            }

            int index = KeyScanCodeV2.GetIndex(keyScanCode);
            if (KeyScanCodeV2.IsMappedKeyByteMouseAnalog(index))
            {
                byte mouseCommand = (byte)((int)REWASD_MACRO_COMMAND.m_mouse_x_left + index - KeyScanCodeV2.MOUSE_ANALOG_FIRST);
                press = MacroCompilerVirtualMouse.MouseMacroDigitalTemplate(ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList, mouseCommand,
                    (byte)mouseData.MouseDeflection, (byte)mouseData.MouseSensitivity, (byte)mouseData.MouseAcceleration, (byte)REWASD_CURVE_TYPE.XBEliteCurveLinear,
                    (byte)mouseData.WheelDeflection, Constants.CalculateMouseDeltaOffset);
                release = new byte[0];
            }
            else if (keyScanCode.IsGamepad && keyScanCode.GamepadButton.IsAnyStickDirection())
            {
                byte virtualButton = XBUtils.GetVirtualGamepadButton(keyScanCode.GamepadButton, VirtualGamepadType.Xbox360);
                VirtualStickSettings stickSettings = keyScanCode.GamepadButton.IsLeftStickDirection() ? virtualSticks.VirtualLeftStick : virtualSticks.VirtualRightStick;
                if (withDeflection)
                {
                    press = MacroCompiler.VirtualGamepadStickAnalogDirectionTemplateWithMask(ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList,
                        maxDeflectionData, stickSettings, virtualButton, modeIndex > 0, modeIndex, isMaskItem);
                }
                else
                {
                    short value = GetMaxDeflection(maxDeflectionData, keyScanCode.GamepadButton, modeIndex);
                    int deflection = MacroCompiler.IsVirtualStickCommandPositive((JALRALIA_GAMEPAD_BUTTON)virtualButton) ? value : -value;
                    press = MacroCompiler.VirtualGamepadStickDirectionTemplateWithMask(ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList,
                        virtualButton, deflection, modeIndex > 0, modeIndex);
                }
                release = MacroCompiler.ResetVirtualStickAxis();
            }
            else if (keyScanCode.IsGamepad)
            {
                byte virtualButton = XBUtils.GetVirtualGamepadButton(keyScanCode.GamepadButton, VirtualGamepadType.Xbox360);
                if (virtualButton == byte.MaxValue)
                {
                    return false;
                }
                press = isTurbo ? MacroCompiler.CompileVirtualGamepadButtonDown(virtualButton)
                    : MacroCompiler.VirtualDigitalButtonPressTemplateWithMask(ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList, virtualButton,
                        isMaskItem, modeIndex > 0, modeIndex);
                release = MacroCompiler.CompileVirtualGamepadButtonUp(virtualButton);
            }
            else
            {
                press = CompileKeyStep(keyScanCode, true, maxDeflectionData, modeIndex);
                release = CompileKeyStep(keyScanCode, false, maxDeflectionData, modeIndex);
                isLooping = false;
            }

            if (press == null || release == null)
            {
                return false;
            }

            if (isTurbo)
            {
                byte[] delay = CompilePause(activator.TurboDelay != 0 ? activator.TurboDelay : Constants.MacroTurboDelayDefaultInMs);
                byte[] body = Concat(press, delay, release, delay);
                press = Concat(body, CompileJumpBack(body.Length));
                isLooping = true;
            }
            press = Concat(rumble, press);
            return true;
        }

        /// <summary>
        /// Compiles the binding's activators into CompiledPressMacroBytes and
        /// CompiledReleaseMacroBytes. The single activator holds while the input is held; a start
        /// activator plays its macro when the input goes down, a release activator when it comes
        /// up; a long activator fires when the input is held for the long wait, the others then
        /// tapping on a shorter press; a double (triple) activator fires on two (three) presses
        /// within the long wait, the others then tapping on fewer. A toggle alternates the press
        /// and release steps on successive presses. Macros need the macro feature, turbo and
        /// toggle the rapid-fire feature: without it the need is reported and the activator is
        /// compiled without it (a macro is left out). False when nothing could be compiled.
        /// </summary>
        public bool CompileActivators(ref List<MaskItemCondition> maskItemConditions, ref List<ControllerTypeEnum> controllerTypeList, ref List<int> controllerBitmaskList,
            bool controllerAnalogTriggersPresent, bool controllerTriggerRumbleMotorPresent, bool joyconPair, ref bool isCheatsExist, LicenseData licenseData,
            MouseData mouseData, KeyboardData keyboardData, MaxDeflectionData maxDeflectionData, VirtualSticks virtualSticks, ref bool needMacroFeature,
            ref bool needRapidFireFeature, ref bool needAdvancedMappingFeature, bool isMaskItem, bool isMaskPresent, bool withDeflection, byte modeIndex,
            string traceWriteTag = "", string traceMessage = "")
        {
            CompiledPressMacroBytes = null;
            CompiledReleaseMacroBytes = null;

            List<byte[]> press = new List<byte[]>();
            List<byte[]> release = new List<byte[]>();
            bool isPressLooping = false;
            byte[] longPress = null;
            byte[] longRelease = null;

            byte[] doublePress = null;
            byte[] doubleRelease = null;
            bool isDoubleLooping = false;
            byte[] triplePress = null;
            byte[] tripleRelease = null;
            bool isTripleLooping = false;

            foreach (ActivatorXBBinding activator in ActivatorXBBindingDictionary.Values.Where(x => x.IsVirtualMappingPresent))
            {
                bool isTurbo = activator.IsTurbo || activator.turboFlagForCompiler;
                bool isToggle = activator.IsToggle || activator.toggleFlagForCompiler;
                if ((isTurbo && !licenseData.IsTurboFeatureUnlocked) || (isToggle && !licenseData.IsToggleFeatureUnlocked))
                {
                    needRapidFireFeature = true;
                    isTurbo = false;
                    isToggle = false;
                }

                byte[] activatorPress;
                byte[] activatorRelease;
                bool isLooping;
                if (activator.MacroSequence.Count > 0)
                {
                    if (!licenseData.IsMacroFeatureUnlocked)
                    {
                        needMacroFeature = true;
                        continue;
                    }
                    isCheatsExist = true;
                    byte[] macro = CompileMacroSequence(activator.MacroSequence, maxDeflectionData, controllerTriggerRumbleMotorPresent, modeIndex);
                    activatorPress = macro;
                    activatorRelease = new byte[0];
                    isLooping = activator.MacroSequence.IsHoldUntilRelease;
                }
                else if (!CompileOneKey(activator, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList, controllerTriggerRumbleMotorPresent,
                             mouseData, maxDeflectionData, virtualSticks, isMaskItem, withDeflection, isTurbo, modeIndex, out activatorPress, out activatorRelease, out isLooping))
                {
                    continue;
                }

                if (isToggle && TryGetToggleVariable(activator.ActivatorType, out byte toggleVariable))
                {
                    activatorPress = CompileToggle(toggleVariable, activatorPress, activatorRelease);
                    activatorRelease = new byte[0];
                    isLooping = false;
                }

                switch (activator.ActivatorType)
                {
                    case ActivatorType.Double:
                        doublePress = activatorPress;
                        doubleRelease = activatorRelease;
                        isDoubleLooping = isLooping;
                        break;
                    case ActivatorType.Triple:
                        triplePress = activatorPress;
                        tripleRelease = activatorRelease;
                        isTripleLooping = isLooping;
                        break;
                    case ActivatorType.Start:
                        press.Add(activatorPress);
                        press.Add(activatorRelease);
                        break;
                    case ActivatorType.Release:
                        release.Add(activatorPress);
                        release.Add(activatorRelease);
                        break;
                    case ActivatorType.Long:
                        longPress = activatorPress;
                        longRelease = activatorRelease;
                        break;
                    default:
                        press.Add(activatorPress);
                        release.Add(activatorRelease);
                        isPressLooping |= isLooping;
                        break;
                }

                if (!string.IsNullOrEmpty(traceWriteTag))
                {
                    Tracer.TraceWriteTag(traceWriteTag, traceMessage + $"{activator.ActivatorType}: {(activator.MacroSequence.Count > 0 ? "Macro" : activator.MappedKey?.ToString())}", false);
                }
            }

            byte[] stopPress = Bytes(REWASD_MACRO_COMMAND.m_stop_press_macro);
            byte[] resetAndReturn = Bytes(REWASD_MACRO_COMMAND.m_reset_and_ret);
            ushort longUnits = Constants.LongWaitTimeDefaultInMs / Constants.WaitTimeUnit;
            byte[] tap = press.Count > 0
                ? Concat(Concat(press.ToArray()), CompilePause(Constants.OneKeyPauseOnRelease * Constants.WaitTimeUnit), Concat(release.ToArray()))
                : new byte[0];
            if (longPress != null)
            {
                // A long press: the long activator fires once the input is held for the long
                // wait. The other activators of the press become a tap on a shorter release: the
                // release reads the press time (10 ms units) and skips them past the long wait.
                byte[] shortPressCheck = Concat(new[] { (byte)REWASD_MACRO_COMMAND.m_get_press_time, MacroCompiler.VarTempPressTime },
                    CompileIfVar(REWASD_MACRO_COMMAND.m_if_var_ge_ushort, MacroCompiler.VarTempPressTime, longUnits, tap.Length));
                CompiledPressMacroBytes = Concat(CompilePause(Constants.LongWaitTimeDefaultInMs), longPress);
                CompiledReleaseMacroBytes = Concat(stopPress, shortPressCheck, tap, longRelease, resetAndReturn);
                if ((doublePress != null || triplePress != null) && !string.IsNullOrEmpty(traceWriteTag))
                {
                    Tracer.TraceWriteTag(traceWriteTag, traceMessage + "Double and triple activators not compiled beside a long one", false);
                }
                return true;
            }

            if (doublePress != null || triplePress != null)
            {
                // A double or triple press: the press count is kept in the macro's counter
                // between presses. A press within the long wait after the last release counts on
                // (and stops the release macro's pending activator), a later one counts from 1.
                // The highest count's activator holds while that press is held; a lower count
                // fires, as a tap, once the long wait passes after its release with no further
                // press: the double activator on two presses below a triple, else the single.
                ushort topCount = triplePress != null ? (ushort)3 : (ushort)2;
                byte[] topPress = triplePress ?? doublePress;
                bool isTopLooping = triplePress != null ? isTripleLooping : isDoubleLooping;
                byte[] topRelease = Concat(isTopLooping ? stopPress : null, triplePress != null ? tripleRelease : doubleRelease);
                byte[] resetCounter = CompileSetVar(REWASD_MACRO_COMMAND.m_var_set_ushort, MacroCompiler.VarCounter, 0);
                byte[] ret = Bytes(REWASD_MACRO_COMMAND.m_ret);

                CompiledPressMacroBytes = Concat(Bytes(REWASD_MACRO_COMMAND.m_stop_release_macro),
                    new[] { (byte)REWASD_MACRO_COMMAND.m_get_release_time, MacroCompiler.VarReleaseTime },
                    CompileIfVar(REWASD_MACRO_COMMAND.m_if_var_less_ushort, MacroCompiler.VarReleaseTime, longUnits, resetCounter.Length),
                    resetCounter,
                    CompileSetVar(REWASD_MACRO_COMMAND.m_var_add_ushort, MacroCompiler.VarCounter, 1),
                    CompileIfVar(REWASD_MACRO_COMMAND.m_if_var_less_ushort, MacroCompiler.VarCounter, topCount, topPress.Length),
                    topPress);

                byte[] top = Concat(topRelease, resetCounter, ret);
                byte[] doubleTap = triplePress != null && doublePress != null
                    ? Concat(doublePress, CompilePause(Constants.OneKeyPauseOnRelease * Constants.WaitTimeUnit), doubleRelease, resetCounter, ret)
                    : null;
                CompiledReleaseMacroBytes = Concat(CompileIfVar(REWASD_MACRO_COMMAND.m_if_var_less_ushort, MacroCompiler.VarCounter, topCount, top.Length), top,
                    CompilePause(Constants.LongWaitTimeDefaultInMs),
                    doubleTap != null ? CompileIfVar(REWASD_MACRO_COMMAND.m_if_var_less_ushort, MacroCompiler.VarCounter, 2, doubleTap.Length) : null, doubleTap,
                    resetCounter, tap, ret);
                return true;
            }

            if (press.Count == 0 && release.Count == 0)
            {
                return false;
            }
            CompiledPressMacroBytes = press.Count > 0 ? Concat(press.ToArray()) : Bytes(REWASD_MACRO_COMMAND.m_ret);
            CompiledReleaseMacroBytes = isPressLooping ? Concat(stopPress, Concat(release.ToArray()), resetAndReturn) : Concat(release.ToArray());
            if (CompiledReleaseMacroBytes.Length == 0)
            {
                CompiledReleaseMacroBytes = Bytes(REWASD_MACRO_COMMAND.m_ret);
            }
            return true;
        }

        /// <summary>
        /// The macro that stops the single activator's rumble (its motors at 0), for the release
        /// of a rumble binding. Rumble is part of the rapid-fire features: without turbo and toggle
        /// unlocked the need is reported.
        /// </summary>
        public bool CompileZeroRumble(ref List<MaskItemCondition> maskItemConditions, ref List<ControllerTypeEnum> controllerTypeList, ref List<int> controllerBitmaskList,
            bool controllerTriggerRumbleMotorPresent, VirtualSticks virtualSticks, ref bool needMacroFeature, ref bool needRapidFireFeature,
            ref bool needAdvancedMappingFeature, bool isTurboFeatureUnlocked, bool isToggleFeatureUnlocked, bool isMaskItem, bool isMaskPresent,
            bool withDeflection, byte modeIndex, string traceWriteTag = "", string traceMessage = "")
        {
            CompiledPressMacroBytes = null;
            CompiledReleaseMacroBytes = null;

            ActivatorXBBinding activator = SingleActivator;
            if (!activator.IsRumble)
            {
                return false;
            }
            if (activator.IsTurbo && !isTurboFeatureUnlocked || activator.IsToggle && !isToggleFeatureUnlocked)
            {
                needRapidFireFeature = true;
            }

            CompiledPressMacroBytes = Concat(CompileRumble(activator.IsRumbleLeftMotor, activator.IsRumbleRightMotor, activator.IsRumbleLeftTrigger, activator.IsRumbleRightTrigger,
                0, 0, 0, 0, controllerTriggerRumbleMotorPresent), Bytes(REWASD_MACRO_COMMAND.m_ret));
            CompiledReleaseMacroBytes = Bytes(REWASD_MACRO_COMMAND.m_ret);
            if (!string.IsNullOrEmpty(traceWriteTag))
            {
                Tracer.TraceWriteTag(traceWriteTag, traceMessage + "Zero rumble", false);
            }
            return true;
        }

        /// <summary>
        /// A stick or gyro direction that moves the mouse in proportion (its single activator is
        /// mapped to a mouse move or the wheel), through the stick's curve.
        /// </summary>
        public bool CompileStickMouse(ushort controllerIndexBitmask, bool isTiltMode, JALRALIA_GAMEPAD_STICK_DEFLECTION deflection, byte mouseSensitivity,
            byte wheelDeflection, string traceWriteTag, string traceMessage, REWASD_CURVE_TYPE curve, byte modeIndex)
        {
            CompiledPressMacroBytes = MacroCompilerVirtualMouse.CompileMouseAnalogBytes(controllerIndexBitmask, isTiltMode, (byte)SingleActivator.MappedKeyBytes,
                GamepadButton, deflection, mouseSensitivity, wheelDeflection, curve, modeIndex);
            CompiledReleaseMacroBytes = CompiledPressMacroBytes == null ? null : Bytes(REWASD_MACRO_COMMAND.m_stop_press_macro_reset_and_ret);
            if (!string.IsNullOrEmpty(traceWriteTag) && CompiledPressMacroBytes != null)
            {
                Tracer.TraceWriteTag(traceWriteTag, traceMessage + "Mapping   -> Mouse " + SingleActivator.MappedKey, false);
            }
            return CompiledPressMacroBytes != null;
        }

        /// <summary>
        /// A stick or gyro direction that moves a virtual stick direction or trigger in proportion,
        /// through the stick's curve.
        /// </summary>
        public bool CompileStickDirectionToVirtualDirection(ushort controllerIndexBitmask, bool isTiltMode, JALRALIA_GAMEPAD_STICK_DEFLECTION deflection,
            string traceWriteTag, string traceMessage, byte modeIndex)
        {
            ushort mappedKeyBytes = SingleActivator.MappedKeyBytes;
            CompiledPressMacroBytes = MacroCompiler.CompileDirectionToVirtualDirectionPressBytes(controllerIndexBitmask, isTiltMode, mappedKeyBytes, GamepadButton, deflection, modeIndex);
            CompiledReleaseMacroBytes = CompiledPressMacroBytes == null ? null : MacroCompiler.CompileDirectionToVirtualDirectionReleaseBytes(isTiltMode, mappedKeyBytes, GamepadButton);
            if (CompiledReleaseMacroBytes == null)
            {
                CompiledPressMacroBytes = null;
                return false;
            }
            if (!string.IsNullOrEmpty(traceWriteTag))
            {
                Tracer.TraceWriteTag(traceWriteTag, traceMessage + "Mapping   -> Virtual " + SingleActivator.MappedKey, false);
            }
            return true;
        }
    }
}
