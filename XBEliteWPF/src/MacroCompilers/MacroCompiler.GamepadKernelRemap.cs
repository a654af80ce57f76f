/*
 * Compiles one controller's bindings into threshold rows of a controller profile and into the
 * gamepad part of a kernel remap structure, and builds per-slot controller bitmasks.
 * GamepadFillThresholds copies low/med/high levels into one profile row. The two bitmask helpers
 * turn a controller-type array into a ushort with one bit per matching slot.
 * PrepareGamepadKernelRemap first walks every binding for button and trigger unmaps and remaps. It
 * then handles stick unmapping, swap and invert, deadzones and sensitivity curves, and ends by
 * setting the buttons, sticks and triggers flags that IsGamepadHardwareMappingPresent later reads.
 * Its ref outputs are only ever ORed or set to true, so callers must initialise them and can reuse
 * them across controllers.
 */
using JalraLia.NET.Common.Utils;
using BelsaZo;
using System;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.MacroCompilers
{
    public static partial class MacroCompiler
    {
        #region GAMEPAD
        /// <summary>
        /// Writes row controllerIndex of every threshold array, with column 0 as low, 1 as med and
        /// 2 as high. Only rows 0 to 14 are written. An index of 15 or more returns at once and
        /// leaves the profile untouched, so no out-of-range row is touched.
        /// </summary>
        static void GamepadFillThresholds(byte controllerIndex, ref REWASD_CONTROLLER_PROFILE controllerProfile, ref MainXBBindingCollection bindingCollection)
        {
            if (controllerIndex >= 15)
                return;

            controllerProfile.LeftStickXThresholds[controllerIndex, 0] = bindingCollection.LeftStickDirectionalGroup.XLow;
            controllerProfile.LeftStickXThresholds[controllerIndex, 1] = bindingCollection.LeftStickDirectionalGroup.XMed;
            controllerProfile.LeftStickXThresholds[controllerIndex, 2] = bindingCollection.LeftStickDirectionalGroup.XHigh;

            controllerProfile.LeftStickYThresholds[controllerIndex, 0] = bindingCollection.LeftStickDirectionalGroup.YLow;
            controllerProfile.LeftStickYThresholds[controllerIndex, 1] = bindingCollection.LeftStickDirectionalGroup.YMed;
            controllerProfile.LeftStickYThresholds[controllerIndex, 2] = bindingCollection.LeftStickDirectionalGroup.YHigh;

            controllerProfile.RightStickXThresholds[controllerIndex, 0] = bindingCollection.RightStickDirectionalGroup.XLow;
            controllerProfile.RightStickXThresholds[controllerIndex, 1] = bindingCollection.RightStickDirectionalGroup.XMed;
            controllerProfile.RightStickXThresholds[controllerIndex, 2] = bindingCollection.RightStickDirectionalGroup.XHigh;

            controllerProfile.RightStickYThresholds[controllerIndex, 0] = bindingCollection.RightStickDirectionalGroup.YLow;
            controllerProfile.RightStickYThresholds[controllerIndex, 1] = bindingCollection.RightStickDirectionalGroup.YMed;
            controllerProfile.RightStickYThresholds[controllerIndex, 2] = bindingCollection.RightStickDirectionalGroup.YHigh;

            controllerProfile.LeftTriggerThresholds[controllerIndex, 0] = bindingCollection.LeftTriggerLow;
            controllerProfile.LeftTriggerThresholds[controllerIndex, 1] = bindingCollection.LeftTriggerMed;
            controllerProfile.LeftTriggerThresholds[controllerIndex, 2] = bindingCollection.LeftTriggerHigh;

            controllerProfile.RightTriggerThresholds[controllerIndex, 0] = bindingCollection.RightTriggerLow;
            controllerProfile.RightTriggerThresholds[controllerIndex, 1] = bindingCollection.RightTriggerMed;
            controllerProfile.RightTriggerThresholds[controllerIndex, 2] = bindingCollection.RightTriggerHigh;

            // The tilt X and Y rows and the gyro X, Y and Z rows all take their three values from
            // the X low, med and high properties of the gyro-tilt group; its Y properties are not
            // read here.
            controllerProfile.TiltXThresholds[controllerIndex, 0] = bindingCollection.GyroTiltDirectionalGroup.XLow;
            controllerProfile.TiltXThresholds[controllerIndex, 1] = bindingCollection.GyroTiltDirectionalGroup.XMed;
            controllerProfile.TiltXThresholds[controllerIndex, 2] = bindingCollection.GyroTiltDirectionalGroup.XHigh;
            controllerProfile.TiltYThresholds[controllerIndex, 0] = bindingCollection.GyroTiltDirectionalGroup.XLow;
            controllerProfile.TiltYThresholds[controllerIndex, 1] = bindingCollection.GyroTiltDirectionalGroup.XMed;
            controllerProfile.TiltYThresholds[controllerIndex, 2] = bindingCollection.GyroTiltDirectionalGroup.XHigh;

            controllerProfile.GyroXThresholds[controllerIndex, 0] = bindingCollection.GyroTiltDirectionalGroup.XLow;
            controllerProfile.GyroXThresholds[controllerIndex, 1] = bindingCollection.GyroTiltDirectionalGroup.XMed;
            controllerProfile.GyroXThresholds[controllerIndex, 2] = bindingCollection.GyroTiltDirectionalGroup.XHigh;
            controllerProfile.GyroYThresholds[controllerIndex, 0] = bindingCollection.GyroTiltDirectionalGroup.XLow;
            controllerProfile.GyroYThresholds[controllerIndex, 1] = bindingCollection.GyroTiltDirectionalGroup.XMed;
            controllerProfile.GyroYThresholds[controllerIndex, 2] = bindingCollection.GyroTiltDirectionalGroup.XHigh;
            controllerProfile.GyroZThresholds[controllerIndex, 0] = bindingCollection.GyroTiltDirectionalGroup.XLow;
            controllerProfile.GyroZThresholds[controllerIndex, 1] = bindingCollection.GyroTiltDirectionalGroup.XMed;
            controllerProfile.GyroZThresholds[controllerIndex, 2] = bindingCollection.GyroTiltDirectionalGroup.XHigh;

            // The accelerometer rows do not come from the bindings at all. They get the same three
            // fixed constants on each of the X, Y and Z axes.
            controllerProfile.AccelXThresholds[controllerIndex, 0] = 4096;
            controllerProfile.AccelXThresholds[controllerIndex, 1] = 12000;
            controllerProfile.AccelXThresholds[controllerIndex, 2] = 24000;
            controllerProfile.AccelYThresholds[controllerIndex, 0] = 4096;
            controllerProfile.AccelYThresholds[controllerIndex, 1] = 12000;
            controllerProfile.AccelYThresholds[controllerIndex, 2] = 24000;
            controllerProfile.AccelZThresholds[controllerIndex, 0] = 4096;
            controllerProfile.AccelZThresholds[controllerIndex, 1] = 12000;
            controllerProfile.AccelZThresholds[controllerIndex, 2] = 24000;
        }

        /// <summary>
        /// Sets bit i when the element at position i reports IsGamepad. For example, {gamepad,
        /// other, gamepad} gives 0b101 = 5. A null or empty array gives 0.
        /// </summary>
        private static ushort GetAllGamepadsBitmask(ControllerTypeEnum[] controllerTypes)
        {
            ushort mask = 0;

            if (controllerTypes == null || controllerTypes.Length == 0)
                return mask;

            int i = 0;
            foreach (ControllerTypeEnum type in controllerTypes)
            {
                // Only the first 15 entries are examined, so bit 15 of the ushort is never set and
                // any later controllers are ignored.
                if (i >= 15)
                    break;

                if (type.IsGamepad())
                    mask |= (ushort)(1 << i);

                i++;
            }
            return mask;
        }

        /// <summary>
        /// Same bit-per-slot scheme as GetAllGamepadsBitmask but matching IsXboxEliteOrOne. For
        /// example, {Elite, other, other, One} gives 0b1001 = 9. Null or empty returns 0, and at
        /// most 15 slots are checked.
        /// </summary>
        public static ushort GetAllXboxEliteOrOneGamepadsBitmask(ControllerTypeEnum[] controllerTypes)
        {
            ushort mask = 0;
            if (controllerTypes == null || controllerTypes.Length == 0)
                return mask;

            int i = 0;
            foreach (ControllerTypeEnum type in controllerTypes)
            {
                if (i >= 15)
                    break;

                if (type.IsXboxEliteOrOne())
                    mask |= (ushort)(1 << i);

                i++;
            }

            return mask;
        }

        /// <summary>
        /// Reads only the gamepad flags. These are set by the ChangeRemapFlag calls at the end of
        /// PrepareGamepadKernelRemap, so the answer reflects a remap only after that method has run
        /// on it.
        /// </summary>
        private static bool IsGamepadHardwareMappingPresent(ref JALRALIA_KERNEL_REMAP newKernelRemap)
        {
            return IsAnyRemapFlagPresent(ref newKernelRemap.Gamepad.Flags);
        }

        /// <summary>
        /// Mutates newKernelRemap in place and also sets FeatureFlags on individual bindings.
        /// isAdvancedMappingFeatureUnlocked gates most stick features; Xbox Elite/One types get
        /// button remaps, inversion and non-custom curves without it. A blocked feature sets
        /// skippedAdvancedMapping instead of failing. A non-empty traceWriteTag turns on per-change
        /// trace lines.
        /// </summary>
        private static void PrepareGamepadKernelRemap(ref JALRALIA_KERNEL_REMAP newKernelRemap, MainXBBindingCollection bindings,
                                                      ControllerTypeEnum controllerType, byte controllerIndex,
                                                      ref bool hwMappingWithoutUnmappingPresent, ref bool unmappingPresent,
                                                      ref bool skippedAdvancedMapping, ref uint featureFlags,
                                                      bool isAdvancedMappingFeatureUnlocked = false, string traceWriteTag = "")
        {
            // Local results that decide the final flags. Button unmaps and remaps are kept apart
            // from axis changes and trigger remaps/unmaps so each flag group and each ref output
            // can be computed separately.
            bool isHardwareRemap = false;
            bool isHardwareMappingChanged = false;
            bool isHardwareAxisMappingChanged = false;

            bool isHardwareTriggerRemap = false;
            bool isHardwareTriggerUnmapped = false;

            foreach (var binding in bindings)
            {
                // The trace prefix is only formatted when tracing is on, so the button-index
                // lookup and string work are skipped otherwise.
                string ctrlProfileInfoPart = "";
                if (!String.IsNullOrEmpty(traceWriteTag))
                {
                    ctrlProfileInfoPart = string.Format("Gamepad [{0} {1}: ", controllerType.GetLetter(), controllerIndex) +
                                          GetGamepadButtonDescriptionForTrace((JALRALIA_GAMEPAD_BUTTON)XBUtils.GetGamepadButtonIndex(binding.Value.GamepadButton, controllerType),
                                          controllerType) + "] ";
                }

                // object.Equals is used so that a null RemapedTo does not throw here; it simply
                // fails the comparison.
                if (object.Equals(binding.Value.RemapedTo, GamepadButtonDescription.Unmapped))
                {
                    // With the unlock, ADVANCED is recorded for any unmapped binding, even if the
                    // hardware remap below then reports failure.
                    if (isAdvancedMappingFeatureUnlocked)
                    {
                        featureFlags |= (uint)DISC_SOFT_WASD_CONTROLLER_ADDITIONAL_FLAGS.ADVANCED;
                        binding.Value.FeatureFlags |= (uint)DISC_SOFT_WASD_CONTROLLER_ADDITIONAL_FLAGS.ADVANCED;
                    }

                    // Unmapping is a hardware remap to the BTN__UNMAPPED code. Everything else in
                    // this branch runs only if ApplyGamepadHardwareRemap returns true.
                    if (ApplyGamepadHardwareRemap(ref newKernelRemap, binding.Value.GamepadButton, (byte)JALRALIA_GAMEPAD_BUTTON.BTN__UNMAPPED, controllerType))
                    {
                        if (controllerType.IsXboxEliteOrOne() || isAdvancedMappingFeatureUnlocked)
                        {
                            featureFlags |= (uint)DISC_SOFT_WASD_CONTROLLER_ADDITIONAL_FLAGS.ADVANCED;
                            binding.Value.FeatureFlags |= (uint)DISC_SOFT_WASD_CONTROLLER_ADDITIONAL_FLAGS.ADVANCED;
                        }

                        if (!String.IsNullOrEmpty(traceWriteTag))
                            Tracer.TraceWriteTag(traceWriteTag, $"    Unmap                             [Main   ]  Unmap     -> {ctrlProfileInfoPart}");
                        isHardwareRemap = true;

                        // An unmapped trigger keeps its axis in analog mode but zeroes its button
                        // slot (LT or RT). It also marks isHardwareTriggerUnmapped, which drives
                        // the triggers flag and unmappingPresent.
                        if (binding.Value.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER)
                        {
                            newKernelRemap.Gamepad.LeftTrigger = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_ANALOG;
                            isHardwareTriggerUnmapped = true;
                            newKernelRemap.Gamepad.Buttons[(int)XInputButton.LT] = 0;
                        }
                        else if (binding.Value.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
                        {
                            newKernelRemap.Gamepad.RightTrigger = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_ANALOG;
                            isHardwareTriggerUnmapped = true;
                            newKernelRemap.Gamepad.Buttons[(int)XInputButton.RT] = 0;
                        }
                    }
                }

                // This is a separate check, not an else, so a binding already handled by the unmap
                // branch is tested here as well.
                if (binding.Value.RemapedTo != null && binding.Value.IsRemaped)
                {
                    // Paddles are skipped unless IsPaddleRemaped reports them as remapped. Any
                    // non-paddle button passes this test.
                    if (!(XBUtils.IsPaddle(binding.Value.GamepadButtonDescription) && !XBUtils.IsPaddleRemaped(binding.Value.GamepadButtonDescription, binding.Value.RemapedTo)))
                    {
                        int remapTo = 0;
                        // GetGamepadHardwareRemap translates the target button into a hardware
                        // code in remapTo. When it returns false, no hardware remap is made for
                        // this binding.
                        if (GetGamepadHardwareRemap(binding.Value.RemapedTo.Button, ref remapTo, controllerType))
                        {
                            if (ApplyGamepadHardwareRemap(ref newKernelRemap, binding.Value.GamepadButton, (byte)remapTo, controllerType))
                            {
                                if (controllerType.IsXboxEliteOrOne() || isAdvancedMappingFeatureUnlocked)
                                {
                                    featureFlags |= (uint)DISC_SOFT_WASD_CONTROLLER_ADDITIONAL_FLAGS.ADVANCED;
                                    binding.Value.FeatureFlags |= (uint)DISC_SOFT_WASD_CONTROLLER_ADDITIONAL_FLAGS.ADVANCED;
                                }

                                if (!String.IsNullOrEmpty(traceWriteTag))
                                {
                                    var remappedTo = GetGamepadButtonDescriptionForTrace((JALRALIA_GAMEPAD_BUTTON)XBUtils.GetGamepadButtonIndex(binding.Value.RemapedTo.Button, controllerType), controllerType);
                                    Tracer.TraceWriteTag(traceWriteTag, $"    Remap                             [Main   ]  Remap     -> " +
                                        $"{ctrlProfileInfoPart}to {remappedTo}");
                                }
                                isHardwareMappingChanged = true;

                                // A remapped trigger defaults to analog mode. If the target is
                                // internal L2 or left paddle 1, the left trigger axis switches to
                                // SOFT2 instead.
                                if (binding.Value.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER)
                                {
                                    newKernelRemap.Gamepad.LeftTrigger = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_ANALOG;
                                    isHardwareTriggerRemap = true;
                                    if ((byte)remapTo == (byte)JALRALIA_GAMEPAD_BUTTON.BTN__INTERNAL_TRIGGER_L2 ||
                                        (byte)remapTo == (byte)JALRALIA_GAMEPAD_BUTTON.BTN__INTERNAL_PADDLE_LEFT1)
                                    {
                                        newKernelRemap.Gamepad.LeftTrigger = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_SOFT2;
                                    }
                                }
                                else if (binding.Value.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
                                {
                                    // Mirror of the left trigger: a target of internal R2 or right
                                    // paddle 1 switches the right trigger axis to SOFT1.
                                    newKernelRemap.Gamepad.RightTrigger = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_ANALOG;
                                    isHardwareTriggerRemap = true;
                                    if ((byte)remapTo == (byte)JALRALIA_GAMEPAD_BUTTON.BTN__INTERNAL_TRIGGER_R2 ||
                                        (byte)remapTo == (byte)JALRALIA_GAMEPAD_BUTTON.BTN__INTERNAL_PADDLE_RIGHT1)
                                    {
                                        newKernelRemap.Gamepad.RightTrigger = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_SOFT1;
                                    }
                                }

                                // This holds for any source button, not just triggers. For
                                // example, a face button remapped to internal R2 still sets
                                // isHardwareTriggerRemap and therefore the triggers flag.
                                if ((byte)remapTo == (byte)JALRALIA_GAMEPAD_BUTTON.BTN__INTERNAL_TRIGGER_R2 ||
                                    (byte)remapTo == (byte)JALRALIA_GAMEPAD_BUTTON.BTN__INTERNAL_TRIGGER_L2 ||
                                    (byte)remapTo == (byte)JALRALIA_GAMEPAD_BUTTON.BTN__INTERNAL_PADDLE_RIGHT1 ||
                                    (byte)remapTo == (byte)JALRALIA_GAMEPAD_BUTTON.BTN__INTERNAL_PADDLE_LEFT1)
                                {
                                    isHardwareTriggerRemap = true;
                                }
                            }
                        }
                    }
                }
            }

            // Hardware trigger deadzones need the unlock. Without it nothing is written and only
            // skippedAdvancedMapping is set.
            if (bindings.IsHardwareDeadzoneLeftTrigger || bindings.IsHardwareDeadzoneRightTrigger)
            {
                if (isAdvancedMappingFeatureUnlocked)
                {
                    featureFlags |= (uint)DISC_SOFT_WASD_CONTROLLER_ADDITIONAL_FLAGS.ADVANCED;
                    isHardwareTriggerRemap = true;
                }
                else
                {
                    skippedAdvancedMapping = true;
                }
            }

            // axis(es) 'unmapped'
            if (bindings.LeftStickDirectionalGroup.IsUnmapped)
            {
                // Both axes of the stick are set to NONE only with the unlock; without it the
                // stick is left as is and the skip is recorded.
                if (isAdvancedMappingFeatureUnlocked)
                {
                    featureFlags |= (uint)DISC_SOFT_WASD_CONTROLLER_ADDITIONAL_FLAGS.ADVANCED;

                    newKernelRemap.Gamepad.LeftStickX = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_NONE;
                    newKernelRemap.Gamepad.LeftStickY = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_NONE;
                    isHardwareAxisMappingChanged = true;

                    if (!String.IsNullOrEmpty(traceWriteTag))
                    {
                        Tracer.TraceWriteTag(traceWriteTag, $"    Unmap                             [Main   ]  Unmap     -> " +
                                                            $"Gamepad [{controllerType.GetLetter()} {controllerIndex}] LeftStickX axis unmapped");
                        Tracer.TraceWriteTag(traceWriteTag, $"    Unmap                             [Main   ]  Unmap     -> " +
                                                            $"Gamepad [{controllerType.GetLetter()} {controllerIndex}] LeftStickY axis unmapped");
                    }
                }
                else
                {
                    skippedAdvancedMapping = true;
                }
            }
            if (bindings.RightStickDirectionalGroup.IsUnmapped)
            {
                // Same as the left stick: both right-stick axes go to NONE only when unlocked.
                if (isAdvancedMappingFeatureUnlocked)
                {
                    featureFlags |= (uint)DISC_SOFT_WASD_CONTROLLER_ADDITIONAL_FLAGS.ADVANCED;
                    
                    newKernelRemap.Gamepad.RightStickX = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_NONE;
                    newKernelRemap.Gamepad.RightStickY = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_NONE;
                    isHardwareAxisMappingChanged = true;

                    if (!String.IsNullOrEmpty(traceWriteTag))
                    {
                        Tracer.TraceWriteTag(traceWriteTag, $"    Unmap                             [Main   ]  Unmap     -> " +
                                                            $"Gamepad [{controllerType.GetLetter()} {controllerIndex}] RightStickX axis unmapped");
                        Tracer.TraceWriteTag(traceWriteTag, $"    Unmap                             [Main   ]  Unmap     -> " +
                                                            $"Gamepad [{controllerType.GetLetter()} {controllerIndex}] RightStickY axis unmapped");
                    }
                } else
                {
                    skippedAdvancedMapping = true;
                }
            }

            if (bindings.IsLeftStickSwapped || bindings.IsRightStickSwapped ||
                bindings.IsLeftStickXInverted || bindings.IsRightStickXInverted ||
                bindings.IsLeftStickYInverted || bindings.IsRightStickYInverted)
            {
                // The whole swap/invert block needs an Xbox Elite/One or the unlock, or it is
                // skipped with skippedAdvancedMapping. Inside, swapping also needs the unlock, so
                // a locked Elite/One can invert axes but not swap them.
                if (controllerType.IsXboxEliteOrOne() || isAdvancedMappingFeatureUnlocked)
                {
                    featureFlags |= (uint)DISC_SOFT_WASD_CONTROLLER_ADDITIONAL_FLAGS.ADVANCED;

                    // isHardwareAxisMappingChanged is set even when neither left axis is inverted.
                    // This happens, for example, when only the right stick is swapped, because the
                    // block runs for any of the six conditions.
                    if (!bindings.IsLeftStickSwapped)
                    {
                        if (bindings.IsLeftStickXInverted)
                        {
                            newKernelRemap.Gamepad.LeftStickX = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_INV_X;
                            if (!String.IsNullOrEmpty(traceWriteTag))
                                Tracer.TraceWriteTag(traceWriteTag, $"    Remap                             [Main   ]  Remap     -> " +
                                                                    $"Gamepad [{controllerType.GetLetter()} {controllerIndex}] LeftStickX axis inverted");
                        }
                        if (bindings.IsLeftStickYInverted)
                        {
                            newKernelRemap.Gamepad.LeftStickY = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_INV_Y;
                            if (!String.IsNullOrEmpty(traceWriteTag))
                                Tracer.TraceWriteTag(traceWriteTag, $"    Remap                             [Main   ]  Remap     -> " +
                                                                    $"Gamepad [{controllerType.GetLetter()} {controllerIndex}] LeftStickY axis inverted");
                        }
                        isHardwareAxisMappingChanged = true;
                    }
                    else
                    {
                        if (isAdvancedMappingFeatureUnlocked)
                        {
                            // A swapped left stick uses the ALT2 axis codes. Inverted axes use the
                            // INV_ALT2 variants instead, and their trace message gains " and
                            // inverted".
                            newKernelRemap.Gamepad.LeftStickX = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_ALT2_X;
                            newKernelRemap.Gamepad.LeftStickY = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_ALT2_Y;

                            var leftStickXLogMessage = $"    Remap                             [Main   ]  Remap     -> " +
                                            $"Gamepad [{controllerType.GetLetter()} {controllerIndex}] LeftStickX axis swapped";
                            var leftStickYLogMessage = $"    Remap                             [Main   ]  Remap     -> " +
                                            $"Gamepad [{controllerType.GetLetter()} {controllerIndex}] LeftStickY axis swapped";                            

                            if (bindings.IsLeftStickXInverted)
                            {
                                newKernelRemap.Gamepad.LeftStickX = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_INV_ALT2_X;
                                leftStickXLogMessage += " and inverted";
                            }
                            if (bindings.IsLeftStickYInverted)
                            {
                                newKernelRemap.Gamepad.LeftStickY = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_INV_ALT2_Y;
                                leftStickYLogMessage += " and inverted";
                            }
                            if (!String.IsNullOrEmpty(traceWriteTag))
                            {
                                Tracer.TraceWriteTag(traceWriteTag, leftStickXLogMessage);
                                Tracer.TraceWriteTag(traceWriteTag, leftStickYLogMessage);
                            }
                            isHardwareAxisMappingChanged = true;
                        }
                        else
                        {
                            skippedAdvancedMapping = true;
                        }
                    }

                    // A non-swapped right stick uses the INV_ALT2 codes for inverted axes. These
                    // are the codes the left stick uses only when swapped.
                    if (!bindings.IsRightStickSwapped)
                    {
                        if (bindings.IsRightStickXInverted)
                        {
                            newKernelRemap.Gamepad.RightStickX = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_INV_ALT2_X;
                            if (!String.IsNullOrEmpty(traceWriteTag))
                                Tracer.TraceWriteTag(traceWriteTag, $"    Remap                             [Main   ]  Remap     -> " +
                                                                    $"Gamepad [{controllerType.GetLetter()} {controllerIndex}] RightStickX axis inverted");
                        }
                        if (bindings.IsRightStickYInverted)
                        {
                            newKernelRemap.Gamepad.RightStickY = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_INV_ALT2_Y;
                            if (!String.IsNullOrEmpty(traceWriteTag))
                                Tracer.TraceWriteTag(traceWriteTag, $"    Remap                             [Main   ]  Remap     -> " +
                                                                    $"Gamepad [{controllerType.GetLetter()} {controllerIndex}] RightStickY axis inverted");
                        }
                        isHardwareAxisMappingChanged = true;
                    }
                    else
                    {
                        if (isAdvancedMappingFeatureUnlocked)
                        {
                            // A swapped right stick uses the NORMAL codes, and the INV_X/INV_Y
                            // codes for inverted axes. This mirrors the left stick, where
                            // INV_X/INV_Y mean not swapped.
                            newKernelRemap.Gamepad.RightStickX = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_NORMAL_X;
                            newKernelRemap.Gamepad.RightStickY = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_NORMAL_Y;

                            var rightStickXLogMessage = $"    Remap                             [Main   ]  Remap     -> " +
                                                       $"Gamepad [{controllerType.GetLetter()} {controllerIndex}] RightStickX axis swapped";
                            var rightStickYLogMessage = $"    Remap                             [Main   ]  Remap     -> " +
                                                        $"Gamepad [{controllerType.GetLetter()} {controllerIndex}] RightStickY axis swapped";

                            if (bindings.IsRightStickXInverted)
                            {
                                newKernelRemap.Gamepad.RightStickX = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_INV_X;
                                rightStickXLogMessage += " and inverted";
                            }

                            if (bindings.IsRightStickYInverted)
                            {
                                newKernelRemap.Gamepad.RightStickY = (byte)DISC_SOFT_AXIS.XINPUT_AXIS_INV_Y;
                                rightStickYLogMessage += " and inverted";
                            }

                            if (!String.IsNullOrEmpty(traceWriteTag))
                            {
                                Tracer.TraceWriteTag(traceWriteTag, rightStickXLogMessage);
                                Tracer.TraceWriteTag(traceWriteTag, rightStickYLogMessage);
                            }
                            isHardwareAxisMappingChanged = true;
                        }
                        else
                        {
                            skippedAdvancedMapping = true;
                        }
                    }
                }
                else
                {
                    skippedAdvancedMapping = true;
                }
            }

            // A stick hardware deadzone writes no data here. It only records ADVANCED and an axis
            // change, and it needs the unlock.
            if (bindings.LeftStickDirectionalGroup.IsHardwareDeadzone || bindings.RightStickDirectionalGroup.IsHardwareDeadzone)
            {
                if (isAdvancedMappingFeatureUnlocked)
                {
                    featureFlags |= (uint)DISC_SOFT_WASD_CONTROLLER_ADDITIONAL_FLAGS.ADVANCED;
                    isHardwareAxisMappingChanged = true;
                }
                else
                {
                    skippedAdvancedMapping = true;
                }
            }

            if (bindings.LeftStickDirectionalGroup.Sensitivity != null)
            {
                // The curve starts from defaults and then takes whatever the binding's sensitivity
                // supplies, so unspecified points stay at their default values.
                var leftStickCurve = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                XBUtils.SetStickCurveDeflectionDefault(ref leftStickCurve);

                XBUtils.CopyStickDeflectionFromBinding(bindings.LeftStickDirectionalGroup.Sensitivity, ref leftStickCurve);

                // When locked, a first point with NewValue 0 on either axis is not allowed. The
                // first point of both axes is then overwritten with the second. For example, point
                // 0 (travel 10, value 0) and point 1 (travel 30, value 20) make point 0 become
                // (30, 20).
                if (!isAdvancedMappingFeatureUnlocked)
                {
                    if (leftStickCurve.HorizontalPoint[0].NewValue == 0 || leftStickCurve.VerticalPoint[0].NewValue == 0)
                    {
                        skippedAdvancedMapping = true;
                        leftStickCurve.HorizontalPoint[0].TravelDistance = leftStickCurve.HorizontalPoint[1].TravelDistance;
                        leftStickCurve.HorizontalPoint[0].NewValue = leftStickCurve.HorizontalPoint[1].NewValue;
                        leftStickCurve.VerticalPoint[0].TravelDistance = leftStickCurve.VerticalPoint[1].TravelDistance;
                        leftStickCurve.VerticalPoint[0].NewValue = leftStickCurve.VerticalPoint[1].NewValue;
                    }
                }

                // A custom curve is applied only with the unlock. When locked, the remap gets the
                // default curve instead.
                if (XBUtils.IsStickCurveDeflectionCustom(ref leftStickCurve))
                {
                    if (isAdvancedMappingFeatureUnlocked)
                    {
                        featureFlags |= (uint)DISC_SOFT_WASD_CONTROLLER_ADDITIONAL_FLAGS.ADVANCED;

                        XBUtils.CopyStickDeflection(ref leftStickCurve, ref newKernelRemap.Gamepad.LeftStickCurve);
                        isHardwareAxisMappingChanged = true;
                    }
                    else
                    {
                        skippedAdvancedMapping = true;
                        XBUtils.SetStickCurveDeflectionDefault(ref newKernelRemap.Gamepad.LeftStickCurve);
                    }
                }
                else if (controllerType.IsXboxEliteOrOne() || isAdvancedMappingFeatureUnlocked)
                {
                    // A non-custom curve is copied for Elite/One or unlocked controllers. ADVANCED
                    // and an axis change are recorded only if it differs from the default.
                    XBUtils.CopyStickDeflection(ref leftStickCurve, ref newKernelRemap.Gamepad.LeftStickCurve);

                    if (!XBUtils.IsStickCurveDeflectionDefault(ref leftStickCurve))
                    {
                        featureFlags |= (uint)DISC_SOFT_WASD_CONTROLLER_ADDITIONAL_FLAGS.ADVANCED;

                        isHardwareAxisMappingChanged = true;
                    }
                }
                else
                {
                    // For other controller types without the unlock, the remap always receives the
                    // default left curve.
                    XBUtils.SetStickCurveDeflectionDefault(ref newKernelRemap.Gamepad.LeftStickCurve);
                }
            }

            if (bindings.RightStickDirectionalGroup.Sensitivity != null)
            {
                // Right-stick curve handling repeats the left-stick steps exactly, writing into
                // RightStickCurve.
                var rightStickCurve = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                XBUtils.SetStickCurveDeflectionDefault(ref rightStickCurve);

                XBUtils.CopyStickDeflectionFromBinding(bindings.RightStickDirectionalGroup.Sensitivity, ref rightStickCurve);

                if (!isAdvancedMappingFeatureUnlocked)
                {
                    // Same zero first-point rule as the left stick. Both axes' point 0 are
                    // replaced by point 1 and the skip is recorded.
                    if (rightStickCurve.HorizontalPoint[0].NewValue == 0 || rightStickCurve.VerticalPoint[0].NewValue == 0)
                    {
                        skippedAdvancedMapping = true;
                        rightStickCurve.HorizontalPoint[0].TravelDistance = rightStickCurve.HorizontalPoint[1].TravelDistance;
                        rightStickCurve.HorizontalPoint[0].NewValue = rightStickCurve.HorizontalPoint[1].NewValue;
                        rightStickCurve.VerticalPoint[0].TravelDistance = rightStickCurve.VerticalPoint[1].TravelDistance;
                        rightStickCurve.VerticalPoint[0].NewValue = rightStickCurve.VerticalPoint[1].NewValue;
                    }
                }

                // A custom curve is written only with the unlock; otherwise the remap receives the
                // default right curve.
                if (XBUtils.IsStickCurveDeflectionCustom(ref rightStickCurve))
                {
                    if (isAdvancedMappingFeatureUnlocked)
                    {
                        featureFlags |= (uint)DISC_SOFT_WASD_CONTROLLER_ADDITIONAL_FLAGS.ADVANCED;

                        XBUtils.CopyStickDeflection(ref rightStickCurve, ref newKernelRemap.Gamepad.RightStickCurve);
                        isHardwareAxisMappingChanged = true;
                    }
                    else
                    {
                        skippedAdvancedMapping = true;
                        XBUtils.SetStickCurveDeflectionDefault(ref newKernelRemap.Gamepad.RightStickCurve);
                    }
                }
                else if (controllerType.IsXboxEliteOrOne() || isAdvancedMappingFeatureUnlocked)
                {
                    // A non-custom curve is copied for Elite/One or unlocked controllers, counting
                    // as a change only if it is not the default.
                    XBUtils.CopyStickDeflection(ref rightStickCurve, ref newKernelRemap.Gamepad.RightStickCurve);

                    if (!XBUtils.IsStickCurveDeflectionDefault(ref rightStickCurve))
                    {
                        featureFlags |= (uint)DISC_SOFT_WASD_CONTROLLER_ADDITIONAL_FLAGS.ADVANCED;

                        isHardwareAxisMappingChanged = true;
                    }
                }
                else
                {
                    // For other locked controller types, the remap always receives the default
                    // right curve.
                    XBUtils.SetStickCurveDeflectionDefault(ref newKernelRemap.Gamepad.RightStickCurve);
                }
            }

            // Each flag group gets its own computed result. Buttons count both unmaps and remaps,
            // sticks count any axis change, and triggers count trigger unmaps and any trigger
            // remap.
            ChangeRemapFlagButtons(ref newKernelRemap.Gamepad.Flags, isHardwareRemap || isHardwareMappingChanged);
            ChangeRemapFlagSticks(ref newKernelRemap.Gamepad.Flags, isHardwareAxisMappingChanged);
            ChangeRemapFlagTriggers(ref newKernelRemap.Gamepad.Flags, isHardwareTriggerUnmapped || isHardwareTriggerRemap);

            // The motors flag is read from the existing remap flags, since this method does not
            // change it. A motors setting made elsewhere therefore also counts as mapping without
            // unmapping.
            hwMappingWithoutUnmappingPresent |= isHardwareMappingChanged || isHardwareTriggerRemap || isHardwareAxisMappingChanged ||
                                                IsRemapFlagMotorsPresent(ref newKernelRemap.Gamepad.Flags);
            // Only button unmaps and trigger unmaps count as unmapping. Stick-axis unmapping is
            // reported through hwMappingWithoutUnmappingPresent instead.
            unmappingPresent |= isHardwareRemap || isHardwareTriggerUnmapped;

            // For unlocked DS4 and Switch Joy-Con controllers, the buttons flag is set
            // unconditionally. Because this runs after ChangeRemapFlagButtons, it holds even when
            // no button was remapped.
            if (isAdvancedMappingFeatureUnlocked &&
                (controllerType.IsSonyDS4() || controllerType.IsNintendoSwitchJoyCon()))
            {
                SetRemapFlagButtons(ref newKernelRemap.Gamepad.Flags);
            }
        }        
        #endregion
    }
}
