/*
 * Helpers that read a parsed JSON config into the program's binding objects. Boolean checks decide
 * whether a binding carries a usable rumble setting, a virtual mapping, a description, or a
 * hardware remap or unmap. Zone lookups find a named zone on a trigger or stick element and can
 * append a missing one, which changes the JSON object passed in. The zone readers build on those
 * lookups to copy Low, Med and High values into an analog group, and Low values into a binding
 * collection. Converters turn JSON action and mode enums into macro key types, mode strings and
 * macro sequence types, with clamped repeat settings.
 */
namespace XBEliteWPF.Infrastructure.JSON
{
    using Enums;
    using Infrastructure.KeyBindings;
    using Infrastructure.KeyBindings.ControllerBindings;
    using Infrastructure.KeyBindings.XB;
    using Infrastructure.KeyBindings.XBBindingDirectionalGroups;
    using System;
    using System.Collections.Generic;
    using Utils;
    using Utils.XBUtil;

    public partial class ConfigJSON_3_0
    {
        /// <summary>
        /// Returns true only when the activator has rumble on, RumbleDuration is above 0 and at
        /// most 2559, and at least one enabled trigger or motor has a speed from 1 to 100. A
        /// missing binding value or activator gives false.
        /// </summary>
        private bool IsZeroRumbleExist(KeyValuePair<GamepadButton, XBBinding> binding)
        {
            bool foundNonZeroDuration = false;
            bool foundNonZeroSpeed = false;

            // The pair is a struct, but its Value can still be null, so the null-conditional keeps
            // a missing binding from throwing.
            var activator = binding.Value?.SingleActivator;
            if (activator == null)
            {
                return false;
            }

            if (activator.IsRumble)
            {
                if (activator.RumbleDuration > 0)
                {
                    // Integer division by 10 sets the upper bound. For example, 2559 / 10 = 255
                    // passes, while 2560 / 10 = 256 fails. A duration of 5 gives 0, which still
                    // passes, because only the raw value had to be above 0.
                    var rumbleDuration = activator.RumbleDuration / 10;
                    // An enabled channel with speed 0 or above 100 does not count. If every
                    // enabled channel is out of range, both flags stay false and the method
                    // returns false.
                    if ((activator.IsRumbleLeftTrigger && activator.RumbleLeftTriggerSpeed > 0 && activator.RumbleLeftTriggerSpeed <= 100) ||
                            (activator.IsRumbleRightTrigger && activator.RumbleRightTriggerSpeed > 0 && activator.RumbleRightTriggerSpeed <= 100) ||
                            (activator.IsRumbleLeftMotor && activator.RumbleLeftMotorSpeed > 0 && activator.RumbleLeftMotorSpeed <= 100) ||
                            (activator.IsRumbleRightMotor && activator.RumbleRightMotorSpeed > 0 && activator.RumbleRightMotorSpeed <= 100))
                    {
                        // The duration flag is set only inside the speed branch, so a valid
                        // duration with no valid speed never counts on its own.
                        if(rumbleDuration <= 255)
                            foundNonZeroDuration = true;

                        if (activator.IsRumbleLeftTrigger && activator.RumbleLeftTriggerSpeed > 0 && activator.RumbleLeftTriggerSpeed <= 100)
                        {
                            foundNonZeroSpeed = true;
                        }
                        if (activator.IsRumbleRightTrigger && activator.RumbleRightTriggerSpeed > 0 && activator.RumbleRightTriggerSpeed <= 100)
                        {
                            foundNonZeroSpeed = true;
                        }
                        if (activator.IsRumbleLeftMotor && activator.RumbleLeftMotorSpeed > 0 && activator.RumbleLeftMotorSpeed <= 100)
                        {
                            foundNonZeroSpeed = true;
                        }
                        if (activator.IsRumbleRightMotor && activator.RumbleRightMotorSpeed > 0 && activator.RumbleRightMotorSpeed <= 100)
                        {
                            foundNonZeroSpeed = true;
                        }
                    }
                }
            }

            // Both conditions must hold; either one alone gives false.
            if (foundNonZeroDuration && foundNonZeroSpeed)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same checks as the pair overload, applied to a bare binding; a null binding or activator
        /// gives false.
        /// </summary>
        private bool IsZeroRumbleExist(XBBinding binding)
        {
            bool foundNonZeroDuration = false;
            bool foundNonZeroSpeed = false;

            var activator = binding?.SingleActivator;
            if (activator == null)
            {
                return false;
            }

            if (activator.IsRumble)
            {
                if (activator.RumbleDuration > 0)
                {
                    var rumbleDuration = activator.RumbleDuration / 10;
                    if ((activator.IsRumbleLeftTrigger && activator.RumbleLeftTriggerSpeed > 0 && activator.RumbleLeftTriggerSpeed <= 100) ||
                            (activator.IsRumbleRightTrigger && activator.RumbleRightTriggerSpeed > 0 && activator.RumbleRightTriggerSpeed <= 100) ||
                            (activator.IsRumbleLeftMotor && activator.RumbleLeftMotorSpeed > 0 && activator.RumbleLeftMotorSpeed <= 100) ||
                            (activator.IsRumbleRightMotor && activator.RumbleRightMotorSpeed > 0 && activator.RumbleRightMotorSpeed <= 100))
                    {
                        if (rumbleDuration <= 255)
                            foundNonZeroDuration = true;

                        if (activator.IsRumbleLeftTrigger && activator.RumbleLeftTriggerSpeed > 0 && activator.RumbleLeftTriggerSpeed <= 100)
                        {
                            foundNonZeroSpeed = true;
                        }
                        if (activator.IsRumbleRightTrigger && activator.RumbleRightTriggerSpeed > 0 && activator.RumbleRightTriggerSpeed <= 100)
                        {
                            foundNonZeroSpeed = true;
                        }
                        if (activator.IsRumbleLeftMotor && activator.RumbleLeftMotorSpeed > 0 && activator.RumbleLeftMotorSpeed <= 100)
                        {
                            foundNonZeroSpeed = true;
                        }
                        if (activator.IsRumbleRightMotor && activator.RumbleRightMotorSpeed > 0 && activator.RumbleRightMotorSpeed <= 100)
                        {
                            foundNonZeroSpeed = true;
                        }
                    }
                }
            }

            if (foundNonZeroDuration && foundNonZeroSpeed)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only when the binding and its single activator both exist and the activator reports
        /// a virtual mapping; a null at either level gives false.
        /// </summary>
        private bool IsComplexMaskMappingExist(XBBinding binding)
        {
            if (binding?.SingleActivator != null && binding.SingleActivator.IsVirtualMappingPresent)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same null handling as the mapping check, but tests for a description on the single
        /// activator.
        /// </summary>
        private bool IsComplexMaskDescriptionExist(XBBinding binding)
        {
            if (binding?.SingleActivator != null && binding.SingleActivator.IsDescriptionPresent)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks run in order: a virtual mapping on any activator, then an explicit unmap, then
        /// (only when checkHardware is set) a hardware remap. binding.Value must be non-null,
        /// because it is dereferenced without a check.
        /// </summary>
        private bool IsMappingExist(KeyValuePair<GamepadButton, XBBinding> binding, bool checkHardware)
        {
            if (binding.Value.IsAnyActivatorVirtualMappingPresent)
            {
                return true;
            }

            // The static Equals tolerates a null RemapedTo and otherwise uses the description
            // type's own equality.
            if (Equals(binding.Value.RemapedTo, GamepadButtonDescription.Unmapped))
            {
                return true;
            }

            // A remap counts only when a target exists and the binding is flagged as remapped.
            if (checkHardware && binding.Value.RemapedTo != null && binding.Value.IsRemaped)
            {
                // A paddle counts as remapped only if XBUtils.IsPaddleRemaped accepts the pair.
                // Any other button with a target counts at once.
                if (XBUtils.IsPaddle(binding.Value.GamepadButtonDescription) && !XBUtils.IsPaddleRemaped(binding.Value.GamepadButtonDescription, binding.Value.RemapedTo))
                {
                    return false;
                }

                return true;
            }

            return false;
        }
        /// <summary>
        /// Peripheral bindings count as mapped through a virtual mapping or an explicit unmap;
        /// hardware remaps are not considered here. binding.XBBinding must be non-null.
        /// </summary>
        private bool IsPeripheralMappingExist(ControllerBinding binding)
        {
            return binding.XBBinding.IsAnyActivatorVirtualMappingPresent || Equals(binding.XBBinding.RemapedTo, GamepadButtonDescription.Unmapped);
        }

        /// <summary>
        /// For peripherals, an explicit unmap is the only thing treated as a hardware mapping.
        /// </summary>
        private bool IsPeripheralHWMappingExist(ControllerBinding binding)
        {
            if (Equals(binding.XBBinding.RemapedTo, GamepadButtonDescription.Unmapped))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same outcome as IsMappingExist with checkHardware set, except that virtual mappings are
        /// ignored; only an unmap or an accepted remap returns true.
        /// </summary>
        private bool IsHWMappingExist(KeyValuePair<GamepadButton, XBBinding> binding)
        {
            if (Equals(binding.Value.RemapedTo, GamepadButtonDescription.Unmapped))
            {
                return true;
            }

            if (binding.Value.RemapedTo != null && binding.Value.IsRemaped)
            {
                if (XBUtils.IsPaddle(binding.Value.GamepadButtonDescription) && !XBUtils.IsPaddleRemaped(binding.Value.GamepadButtonDescription, binding.Value.RemapedTo))
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null if the trigger or its zone list is null. If no zone has the name and
        /// createIfNotExist is true (the default), a zone with only Name set is appended, which
        /// changes the JSON object. Find returns the first match, so if duplicate names exist, the
        /// earlier zone wins.
        /// </summary>
        private reWASDConfigJSON_3_0.ZoneElement GetTriggerZone(reWASDConfigJSON_3_0.TriggerElement currTrigger, reWASDConfigJSON_3_0.ZoneName eZoneName, bool createIfNotExist = true)
        {
            if (currTrigger?.Zones == null)
            {
                return null;
            }

            if (!currTrigger.Zones.Exists(x => x.Name == eZoneName))
            {
                if (createIfNotExist)
                {
                    currTrigger.Zones.Add(new reWASDConfigJSON_3_0.ZoneElement()
                    {
                        Name = eZoneName
                    });
                }
                else
                {
                    return null;
                }
            }

            return currTrigger.Zones.Find(x => x.Name == eZoneName);
        }

        /// <summary>
        /// Same lookup-or-append rule as GetTriggerZone, for a stick element.
        /// </summary>
        private reWASDConfigJSON_3_0.ZoneElement GetStickZone(reWASDConfigJSON_3_0.StickElement currStick, reWASDConfigJSON_3_0.ZoneName eZoneName, bool createIfNotExist = true)
        {
            if (currStick?.Zones == null)
            {
                return null;
            }

            if (!currStick.Zones.Exists(x => x.Name == eZoneName))
            {
                if (createIfNotExist)
                {
                    currStick.Zones.Add(new reWASDConfigJSON_3_0.ZoneElement()
                    {
                        Name = eZoneName
                    });
                }
                else
                {
                    return null;
                }
            }

            return currStick.Zones.Find(x => x.Name == eZoneName);
        }

        /// <summary>
        /// Same lookup-or-append rule again, for the stick class type; readers call it with
        /// createIfNotExist false so that reading never adds zones.
        /// </summary>
        private reWASDConfigJSON_3_0.ZoneElement GetStickZone(reWASDConfigJSON_3_0.StickClass currStick, reWASDConfigJSON_3_0.ZoneName eZoneName, bool createIfNotExist = true)
        {
            if (currStick?.Zones == null)
            {
                return null;
            }

            if (!currStick.Zones.Exists(x => x.Name == eZoneName))
            {
                if (createIfNotExist)
                {
                    currStick.Zones.Add(new reWASDConfigJSON_3_0.ZoneElement()
                    {
                        Name = eZoneName
                    });
                }
                else
                {
                    return null;
                }
            }

            return currStick.Zones.Find(x => x.Name == eZoneName);
        }

        /// <summary>
        /// Fetches the Shift1 stick without creating it, then fills the Low, Med and High values.
        /// When a zone's X is missing, the group's X keeps its previous value. Example: a Low zone
        /// with X=20 and no Y gives XLow=20 and YLow=20. With X=20, Y=35 and shape change allowed,
        /// the group switches to elliptic and YLow=35.
        /// </summary>
        private void GetAnalogGroupZones(byte deviceIndex, ref reWASDConfigJSON_3_0.RewasdJson json, reWASDConfigJSON_3_0.StickEnum stickType, BaseDirectionalAnalogGroup analogGroup)
        {
            reWASDConfigJSON_3_0.StickElement currStick = GetStickHardware(deviceIndex, ref json, stickType, false, ShiftModificatorNum.Shift1);

            if (currStick != null)
            {
                var currZoneEnum = reWASDConfigJSON_3_0.ZoneName.Low;
                var currZone = GetStickZone(currStick, currZoneEnum, false);
                if (currZone?.X != null)
                {
                    // The narrowing cast wraps values outside 0..65535 unless checked arithmetic
                    // is enabled; the ?? 0 is only reached after the null test.
                    analogGroup.XLow = (ushort)(currZone.X ?? 0);
                }
                // A Y value is honoured only when the group allows its zone shape to change;
                // otherwise Y simply mirrors X.
                if (currZone?.Y != null)
                {
                    if (analogGroup.IsZonesShapeChangeAllowed)
                    {
                        if (!analogGroup.IsEllipticZoning)
                        {
                            // Elliptic and radial zoning are kept exclusive. The flags are
                            // switched only once, so the later zones leave them as they are.
                            analogGroup.IsEllipticZoning = true;
                            analogGroup.IsRadialZoning = false;
                        }
                        analogGroup.YLow = (ushort)(currZone.Y ?? 0);
                    }
                    else
                    {
                        // When shape change is not allowed, the stored Y is ignored and the zone
                        // stays symmetric.
                        analogGroup.YLow = analogGroup.XLow;
                    }
                }
                else
                {
                    // With no Y in the JSON, or no zone at all, Y copies X; this may be an X value
                    // kept from before the call.
                    analogGroup.YLow = analogGroup.XLow;
                }

                // The Med zone follows the same rules as Low.
                currZoneEnum = reWASDConfigJSON_3_0.ZoneName.Med;
                currZone = GetStickZone(currStick, currZoneEnum, false);
                if (currZone?.X != null)
                {
                    analogGroup.XMed = (ushort)(currZone.X ?? 0);
                }
                if (currZone?.Y != null)
                {

                    if (analogGroup.IsZonesShapeChangeAllowed)
                    {
                        if (!analogGroup.IsEllipticZoning)
                        {
                            analogGroup.IsEllipticZoning = true;
                            analogGroup.IsRadialZoning = false;
                        }
                        analogGroup.YMed = (ushort)(currZone.Y ?? 0);
                    }
                    else
                    {
                        analogGroup.YMed = analogGroup.XMed;
                    }
                }
                else
                {
                    analogGroup.YMed = analogGroup.XMed;
                }

                // The High zone follows the same rules as Low and Med.
                currZoneEnum = reWASDConfigJSON_3_0.ZoneName.High;
                currZone = GetStickZone(currStick, currZoneEnum, false);
                if (currZone?.X != null)
                {
                    analogGroup.XHigh = (ushort)(currZone.X ?? 0);
                }
                if (currZone?.Y != null)
                {
                    if (analogGroup.IsZonesShapeChangeAllowed)
                    {
                        if (!analogGroup.IsEllipticZoning)
                        {
                            analogGroup.IsEllipticZoning = true;
                            analogGroup.IsRadialZoning = false;
                        }
                        analogGroup.YHigh = (ushort)(currZone.Y ?? 0);
                    }
                    else
                    {
                        analogGroup.YHigh = analogGroup.XHigh;
                    }
                }
                else
                {
                    analogGroup.YHigh = analogGroup.XHigh;
                }
            }
        }

        /// <summary>
        /// Applies the same per-zone rules as GetAnalogGroupZones to a stick class that is already
        /// resolved. A null stickClass leaves the group untouched; the ref parameter is never
        /// reassigned.
        /// </summary>
        private void GetStickClassZones(BaseDirectionalAnalogGroup analogGroup, ref reWASDConfigJSON_3_0.StickClass stickClass)
        {
            if (stickClass != null)
            {
                var currZoneEnum = reWASDConfigJSON_3_0.ZoneName.Low;
                var currZone = GetStickZone(stickClass, currZoneEnum, false);
                if (currZone?.X != null)
                {
                    analogGroup.XLow = (ushort)(currZone.X ?? 0);
                }
                if (currZone?.Y != null)
                {
                    if (analogGroup.IsZonesShapeChangeAllowed)
                    {
                        if (!analogGroup.IsEllipticZoning)
                        {
                            analogGroup.IsEllipticZoning = true;
                            analogGroup.IsRadialZoning = false;
                        }
                        analogGroup.YLow = (ushort)(currZone.Y ?? 0);
                    }
                    else
                    {
                        analogGroup.YLow = analogGroup.XLow;
                    }
                }
                else
                {
                    analogGroup.YLow = analogGroup.XLow;
                }

                currZoneEnum = reWASDConfigJSON_3_0.ZoneName.Med;
                currZone = GetStickZone(stickClass, currZoneEnum, false);
                if (currZone?.X != null)
                {
                    analogGroup.XMed = (ushort)(currZone.X ?? 0);
                }
                if (currZone?.Y != null)
                {
                    if (analogGroup.IsZonesShapeChangeAllowed)
                    {
                        if (!analogGroup.IsEllipticZoning)
                        {
                            analogGroup.IsEllipticZoning = true;
                            analogGroup.IsRadialZoning = false;
                        }
                        analogGroup.YMed = (ushort)(currZone.Y ?? 0);
                    }
                    else
                    {
                        analogGroup.YMed = analogGroup.XMed;
                    }
                }
                else
                {
                    analogGroup.YMed = analogGroup.XMed;
                }

                currZoneEnum = reWASDConfigJSON_3_0.ZoneName.High;
                currZone = GetStickZone(stickClass, currZoneEnum, false);
                if (currZone?.X != null)
                {
                    analogGroup.XHigh = (ushort)(currZone.X ?? 0);
                }
                if (currZone?.Y != null)
                {
                    if (analogGroup.IsZonesShapeChangeAllowed)
                    {
                        if (!analogGroup.IsEllipticZoning)
                        {
                            analogGroup.IsEllipticZoning = true;
                            analogGroup.IsRadialZoning = false;
                        }
                        analogGroup.YHigh = (ushort)(currZone.Y ?? 0);
                    }
                    else
                    {
                        analogGroup.YHigh = analogGroup.XHigh;
                    }
                }
                else
                {
                    analogGroup.YHigh = analogGroup.XHigh;
                }
            }
        }

        /// <summary>
        /// Reads only the Low zone X of the left and right Shift1 triggers, without creating them.
        /// A missing trigger, zone or X leaves the matching binding value unchanged.
        /// </summary>
        private void GetTriggerZones(byte deviceIndex, ref reWASDConfigJSON_3_0.RewasdJson json, ref MainXBBindingCollection bindings)
        {
            reWASDConfigJSON_3_0.TriggerElement currTrigger = GetTriggerHardware(deviceIndex, ref json, reWASDConfigJSON_3_0.LeftRightEnum.Left, false, ShiftModificatorNum.Shift1);
            if (currTrigger != null)
            {
                var currZoneEnum = reWASDConfigJSON_3_0.ZoneName.Low;
                var currZone = GetTriggerZone(currTrigger, currZoneEnum, false);
                if (currZone?.X != null)
                {
                    bindings.LeftTriggerLow = (ushort)(currZone.X ?? 0);
                }
            }

            // The right trigger is looked up on its own, so a missing left trigger does not stop
            // it from being read.
            currTrigger = GetTriggerHardware(deviceIndex, ref json, reWASDConfigJSON_3_0.LeftRightEnum.Right, false, ShiftModificatorNum.Shift1);
            if (currTrigger != null)
            {
                var currZoneEnum = reWASDConfigJSON_3_0.ZoneName.Low;
                var currZone = GetTriggerZone(currTrigger, currZoneEnum, false);
                if (currZone?.X != null)
                {
                    bindings.RightTriggerLow = (ushort)(currZone.X ?? 0);
                }
            }
        }

        /// <summary>
        /// Two different descriptions count as a hardware remap, except for a paddle whose target
        /// XBUtils.IsPaddleRemaped rejects. Equal descriptions give false.
        /// </summary>
        private bool IsHardwareRemap(GamepadButtonDescription curButtonDescription, GamepadButtonDescription remappedToButtonDescription)
        {
            if (!Equals(curButtonDescription, remappedToButtonDescription))
            {
                if (XBUtils.IsPaddle(curButtonDescription) && !XBUtils.IsPaddleRemaped(curButtonDescription, remappedToButtonDescription))
                {
                    return false;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns currDescr unchanged unless the mapping's hardware condition names this same
        /// button. In that case an Unmap entry takes priority over a target ButtonId.
        /// </summary>
        private GamepadButtonDescription ReadButtonHardwareRemap(GamepadButtonDescription currDescr, reWASDConfigJSON_3_0.Mapping currButton)
        {

            var ReturnButtonDescription = currDescr;

            // The type pattern fails on a null id, so a mapping without a hardware condition id is
            // ignored.
            if (currButton?.Condition?.Hardware?.ButtonId is long currId && currId == (int)currDescr.Button)
            {
                if (currButton.Hardware?.Unmap != null)
                {
                    ReturnButtonDescription = GamepadButtonDescription.Unmapped;
                }
                else if (currButton.Hardware?.ButtonId is long remapButtonId)
                {
                    // The target id is matched against the static description table. If no entry
                    // matches, Array.Find returns the type's default value.
                    ReturnButtonDescription =
                        Array.Find(GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS,
                            item => (int)item.Button == (int)remapButtonId);
                }
            }

            return ReturnButtonDescription;
        }

        /// <summary>
        /// Exact, case-sensitive match against the mode string built in ConvertToMacroSequenceType.
        /// </summary>
        private bool IsRepeatMacroSequenceType(string xmlMacroSequenceType)
        {
            if (xmlMacroSequenceType == "repeat")
            {
                return true;
            }

            return false;
        }

        private bool IsToggleMacroSequenceType(string xmlMacroSequenceType)
        {
            if (xmlMacroSequenceType == "toggle")
            {
                return true;
            }

            return false;
        }

        private bool IsTurboMacroSequenceType(string xmlMacroSequenceType)
        {
            if (xmlMacroSequenceType == "turbo")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A null action means Down only for a one-time sequence; any other sequence type, and any
        /// action besides Down, Up or SingleDown, gives InvalidType.
        /// </summary>
        private MacroKeyType ConvertActivatorKeyAction(reWASDConfigJSON_3_0.Action? action, MacroSequenceType macroSequenceType)
        {
            if (action == null)
            {
                return macroSequenceType == MacroSequenceType.Onetime ? MacroKeyType.Down : MacroKeyType.InvalidType;
            }

            if (action != null)
            {
                switch (action.Value)
                {
                    case reWASDConfigJSON_3_0.Action.Down: return MacroKeyType.Down;
                    case reWASDConfigJSON_3_0.Action.Up: return MacroKeyType.Up;
                    case reWASDConfigJSON_3_0.Action.SingleDown: return MacroKeyType.SingleDown;
                }
            }

            return MacroKeyType.InvalidType;
        }

        /// <summary>
        /// Maps each of the five known modes to its lower-case string; null or any other value
        /// gives an empty string.
        /// </summary>
        private string ConvertModeToString(reWASDConfigJSON_3_0.Mode? jsonmode)
        {
            if (jsonmode == null)
            {
                return "";
            }

            if (jsonmode != null)
            {
                switch (jsonmode.Value)
                {
                    case reWASDConfigJSON_3_0.Mode.HoldUntilRelease: return "hold_until_release";
                    case reWASDConfigJSON_3_0.Mode.Onetime: return "onetime";
                    case reWASDConfigJSON_3_0.Mode.Repeat: return "repeat";
                    case reWASDConfigJSON_3_0.Mode.Toggle: return "toggle";
                    case reWASDConfigJSON_3_0.Mode.Turbo: return "turbo";
                }
            }

            return "";
        }

        /// <summary>
        /// A null mode returns Onetime and leaves every ref argument unchanged. The flags are only
        /// ever set to true, never cleared, so the caller's starting values remain unless a turbo
        /// or toggle mode raises them.
        /// </summary>
        private MacroSequenceType ConvertToMacroSequenceType(reWASDConfigJSON_3_0.Mode? jsonmode, long? jsonRepeatCount, long? jsonRepeatInterval, long? jsonKeyDelay, ref bool turboFlag, ref bool toggleFlag, ref int repeatCount, ref int repeatInterval, ref int keyDelay)
        {
            if (jsonmode == null)
            {
                return MacroSequenceType.Onetime;
            }

            string xmlMacroTypeStr;
            switch (jsonmode)
            {
                case reWASDConfigJSON_3_0.Mode.HoldUntilRelease: xmlMacroTypeStr = "hold_until_release"; break;
                case reWASDConfigJSON_3_0.Mode.Onetime: xmlMacroTypeStr = "onetime"; break;
                case reWASDConfigJSON_3_0.Mode.Repeat: xmlMacroTypeStr = "repeat"; break;
                case reWASDConfigJSON_3_0.Mode.Toggle: xmlMacroTypeStr = "toggle"; break;
                case reWASDConfigJSON_3_0.Mode.Turbo: xmlMacroTypeStr = "turbo"; break;
                // Values outside the five named modes, for example an out-of-range integer cast to
                // the enum, return Onetime before any ref argument is touched.
                default: return MacroSequenceType.Onetime;
            }

            if (IsTurboMacroSequenceType(xmlMacroTypeStr))
            {
                turboFlag = true;                    
            }
            else if (IsToggleMacroSequenceType(xmlMacroTypeStr))
            {
                toggleFlag = true;
            }
            else if (IsRepeatMacroSequenceType(xmlMacroTypeStr))
            {
                // The repeat count is read only for repeat mode. A count of 0 or less keeps the
                // caller's value, and larger counts are capped at 9999.
                if (jsonRepeatCount != null)
                {
                    var currVal = jsonRepeatCount ?? 0;
                    if (currVal > 0)
                    {
                        // Convert.ToInt32 throws OverflowException for a value outside the int
                        // range, because the cap is applied only after conversion.
                        repeatCount = Convert.ToInt32(currVal);
                        if (repeatCount > 9999)
                        {
                            repeatCount = 9999;
                        }
                    }
                }
            }

            // The repeat interval applies to every mode. Only positive values are taken, capped at
            // 255; for example, 300 becomes 255.
            if (jsonRepeatInterval != null)
            {
                var currVal = jsonRepeatInterval ?? 0;
                if (currVal > 0)
                {
                    repeatInterval = Convert.ToInt32(currVal);
                    if (repeatInterval > 255)
                    {
                        repeatInterval = 255;
                    }
                }
            }

            // Unlike the interval, a key delay of 0 is accepted. Values are capped at 50, so 70
            // becomes 50, and negative values keep the caller's value.
            if (jsonKeyDelay != null)
            {
                var currVal = jsonKeyDelay ?? 0;
                if (currVal >= 0)
                {
                    keyDelay = Convert.ToInt32(currVal);
                    if (keyDelay > 50)
                    {
                        keyDelay = 50;
                    }
                }
            }


            // Only hold-until-release gets its own result. Turbo, toggle and repeat all return
            // Onetime, and callers tell them apart through the flags and repeatCount. For example,
            // Repeat with a count of 12000 gives repeatCount 9999 and returns Onetime.
            if (xmlMacroTypeStr == "hold_until_release")
            {
                return MacroSequenceType.HoldUntilRelease;
            }

            if (xmlMacroTypeStr == "onetime")
            {
                return MacroSequenceType.Onetime;
            }
            return MacroSequenceType.Onetime;
        }

    }
}
