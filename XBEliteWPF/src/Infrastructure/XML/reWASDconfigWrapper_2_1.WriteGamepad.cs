/*
 * Writes one gamepad binding collection, either the main one or a shift one, into a node of the
 * 2.1 XML configuration tree. It first writes the stick deflection curves. It then walks every
 * button/binding pair and routes each by its numeric button id to one of three writers: stick
 * clicks, zones and directions; trigger pulls and zones; or plain buttons. After the loop it
 * writes stick unmapping and per-stick mouse sensitivity, and for the main collection only, the
 * stick swap and inversion hardware ids. The nodes come from the class's Get* helpers, called with
 * a final argument of true, and the code dereferences what they return straight away. The six
 * IdenticalToMain flags let a shift collection skip stick parts that match what the main
 * collection already writes.
 */
using JalraLia.Common.Infrastructure.Logger.Models;
using JalraLia.NET.Common.Extensions;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using BelsaZo;
using Newtonsoft.Json;
using Prism.Events;
using reWASDConfigXML_2_1;
using System.Collections.Generic;
using System.Xml.Serialization;
using VersionManagement;
using XBEliteWPF.BLL.Interfaces;
using XBEliteWPF.Common.DataClasses;
using XBEliteWPF.Common.DataTypes;
using XBEliteWPF.Common.SharedData;
using XBEliteWPF.Common.WindowMessages;
using XBEliteWPF.Enums;
using XBEliteWPF.Events;
using XBEliteWPF.Extensions;
using XBEliteWPF.Factories;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.Activator;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;
using XBEliteWPF.Infrastructure.KeyBindings.Trigger;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Infrastructure.Source;
using XBEliteWPF.Models;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.Infrastructure.XML
{
    public partial class reWASDconfigWrapper_2_1
    {
        /// <summary>
        /// Fills currNode from bindings. The caller passes the config-wide shift modifier table by
        /// ref, so this method can read which gamepad button triggers each shift. thresholds is
        /// indexed 0-2 for left stick zones, 3-5 for right stick zones, 6-8 for left trigger zones
        /// and 9-11 for right trigger zones, so it needs 12 entries whenever every zone is written.
        /// saveHardware is passed on to the button and trigger writers.
        /// </summary>
        private void WriteBaseGamepadBindingCollection(
                        common currNode, //binding node
                        BaseXBBindingCollection bindings, //keyMapper binding to save
                        ref ShiftModificatorDictionary shiftModificators, //global setting in xmlData 2.1 - config wide
                        ushort[] thresholds,
                        SortableObservableCollection<ShiftXBBindingCollection> shiftXBBindingCollections,
                        bool leftStickClickIdenticalToMain = false,
                        bool leftStickZonesIdenticalToMain = false,
                        bool leftStickDirectionsIdenticalToMain = false,
                        bool rightStickClickIdenticalToMain = false,
                        bool rightStickZonesIdenticalToMain = false,
                        bool rightStickDirectionsIdenticalToMain = false,
                        bool saveHardware = true)
        {
            // isShiftCollection decides two things later: whether the modifier button gets special
            // handling, and whether the axis swap and inversion block runs at the end.
            bool isShiftCollection = bindings.IsShiftCollection;
            // Shift1 is only a placeholder value; shiftModificatorNum is read only when
            // isShiftCollection is true.
            ShiftModificatorNum shiftModificatorNum = ShiftModificatorNum.Shift1;
            if (isShiftCollection)
            {
                shiftModificatorNum = ((ShiftXBBindingCollection)bindings).ShiftModificatorNum;
            }

            // The stick sensitivity curve is checked against the default curve before any stick
            // node is requested, so a stick with a default curve does not get an empty node.
            if (bindings.LeftStickDirectionalGroup.Sensitivity != null)
            {
                // The comparison struct starts blank and is set to the default curve. The
                // binding's sensitivity is copied over it, so any field that still differs from
                // the default marks the curve as customised.
                JALRALIA_GAMEPAD_STICK_DEFLECTION xDefeault = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                XBUtils.SetStickCurveDeflectionDefault(ref xDefeault);
                XBUtils.CopyStickDeflectionFromBinding(bindings.LeftStickDirectionalGroup.Sensitivity, ref xDefeault);
                // When shiftXBBindingCollections is non-null, the deflection is written even if it
                // is the default curve. When it is null and the curve is the default, no left
                // stick node is created here. Example: a main collection written with null shift
                // collections and untouched sensitivity produces no deflection entry.
                if (shiftXBBindingCollections != null || !XBUtils.IsStickCurveDeflectionDefault(ref xDefeault))
                {
                    stick left = GetStick(currNode, stickName.left, true);
                    FillStickDeflection(left, bindings.LeftStickDirectionalGroup.Sensitivity);
                }
            }

            // Same test as the left stick, applied to the right stick's sensitivity.
            if (bindings.RightStickDirectionalGroup.Sensitivity != null)
            {
                JALRALIA_GAMEPAD_STICK_DEFLECTION xDefeault = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                XBUtils.SetStickCurveDeflectionDefault(ref xDefeault);
                XBUtils.CopyStickDeflectionFromBinding(bindings.RightStickDirectionalGroup.Sensitivity, ref xDefeault);
                if (shiftXBBindingCollections != null || !XBUtils.IsStickCurveDeflectionDefault(ref xDefeault))
                {
                    stick right = GetStick(currNode, stickName.right, true);
                    FillStickDeflection(right, bindings.RightStickDirectionalGroup.Sensitivity);
                }
            }

            // Each pair goes through one of three routes: the shift-modifier route, a mapped route
            // chosen by button id, or none. A pair that has no mapping, no zero rumble and no
            // activator description in a main collection writes nothing.
            foreach (KeyValuePair<GamepadButton, XBBinding> keyBindingPair in bindings)
            {
                //if shift collection
                if (isShiftCollection && shiftModificators[shiftModificatorNum].IsGamepad && Equals(shiftModificators[shiftModificatorNum].GamepadButton, keyBindingPair.Value.GamepadButton))
                {
                    // This branch handles the button that activates this shift collection. Only
                    // its single activator's description is stored, and only when one is present.
                    // The button's other mapping data is not written on this path.
                    if (keyBindingPair.Value.SingleActivator.IsDescriptionPresent)
                    {
                        // The button node is keyed by the decimal string of the button's numeric
                        // id.
                        button shiftButton = GetButton(currNode, ((ushort)(keyBindingPair.Value.GamepadButton)).ToString(), true);
                        // An activators object may be missing entirely, or present without a
                        // single activator, so both levels are created on demand before the
                        // description is assigned.
                        if (shiftButton.mapping.activators == null)
                        {
                            shiftButton.mapping.activators = new activators()
                            {
                                single = new activatorSingle()
                                {
                                    mode = "hold_until_release"
                                }
                            };
                        }
                        if (shiftButton.mapping.activators.single == null)
                        {
                            shiftButton.mapping.activators.single = new activatorSingle()
                            {
                                mode = "hold_until_release"
                            };
                        }
                        // The mode is set again even when a single activator already existed, so
                        // an existing node with another mode is forced to hold_until_release.
                        shiftButton.mapping.activators.single.mode = "hold_until_release";
                        // Only the description is carried over from the binding; the rest of the
                        // single activator is not filled in here.
                        shiftButton.mapping.activators.single.description = keyBindingPair.Value.SingleActivator.Description;
                    }
                }
                //if main collection
                else if ((IsMappingExist(keyBindingPair, saveHardware) || IsZeroRumbleExist(keyBindingPair) || keyBindingPair.Value.IsAnyActivatorDescriptionPresent))
                {
                    // Ids 37 to 50, plus BUTTON_9 and BUTTON_10, take the stick route, which
                    // handles clicks, zones and directions. Ids 51 to 58 take the trigger route.
                    // Any other non-zero id is written as a plain button, and id 0 is skipped.
                    if (((ushort)(keyBindingPair.Value.GamepadButton) >= 37 && (ushort)(keyBindingPair.Value.GamepadButton) <= 50) ||
                    (keyBindingPair.Value.GamepadButton == GamepadButton.BUTTON_9 || keyBindingPair.Value.GamepadButton == GamepadButton.BUTTON_10))
                    {
                        //stickclick
                        if (keyBindingPair.Value.GamepadButton == GamepadButton.BUTTON_9)
                        {
                            // A local copy is used so the swap rule below can turn off hardware
                            // saving for this click alone, without touching the other pairs.
                            bool isSaveHardware = saveHardware;

                            // In a shift collection with a swapped left stick, a left click
                            // remapped to the right stick click does not save its hardware
                            // mapping.
                            if (bindings.IsLeftStickSwapped && isShiftCollection && Equals(keyBindingPair.Value.RemapedTo, GamepadButtonDescription.RightStickClick))
                            {
                                isSaveHardware = false;
                            }

                            // The pair is skipped when nothing remains to write: no hardware, no
                            // activator description, and either no virtual mapping or a virtual
                            // mapping that the main collection already covers. Example: shift
                            // collection, left stick swapped, click remapped to RightStickClick, a
                            // virtual mapping present, no description, and
                            // leftStickClickIdenticalToMain true gives a skip.
                            if (!isSaveHardware && keyBindingPair.Value.IsAnyActivatorDescriptionPresent == false && (keyBindingPair.Value.IsAnyActivatorVirtualMappingPresent == false || ((keyBindingPair.Value.IsAnyActivatorVirtualMappingPresent) & leftStickClickIdenticalToMain)))
                            {
                                // continue drops the rest of this pair's handling. That is
                                // harmless here, because BUTTON_9 matches none of the zone or
                                // direction cases below.
                                continue;
                            }

                            // The click goes into the left stick's button element rather than a
                            // separate button node. Its id is the button's numeric value as a
                            // string.
                            stick left = GetStick(currNode, stickName.left, true);
                            left.button.id = ((ushort)(keyBindingPair.Value.GamepadButton)).ToString();
                            string description = XBUtils.GetGamepadButtonDescription(keyBindingPair.Value.GamepadButton);
                            // The description is set only when the lookup gives a non-empty text,
                            // so an existing description is not overwritten by an empty one.
                            if (!string.IsNullOrEmpty(description))
                            {
                                left.button.description = description;
                            }

                            // The mapping is written before the activators, and both use the same
                            // pair. isSaveHardware may differ from saveHardware because of the
                            // swap rule.
                            WriteMappedButton(left.button, keyBindingPair, isSaveHardware);
                            WriteMappedButtonActivators(left.button, keyBindingPair);
                        }
                        // Mirror of the left click for BUTTON_10. Here the swap rule looks at the
                        // right stick and at a remap to LeftStickClick, and the skip uses
                        // rightStickClickIdenticalToMain.
                        if (keyBindingPair.Value.GamepadButton == GamepadButton.BUTTON_10)
                        {
                            bool isSaveHardware = saveHardware;

                            if (bindings.IsRightStickSwapped && isShiftCollection && Equals(keyBindingPair.Value.RemapedTo, GamepadButtonDescription.LeftStickClick))
                            {
                                isSaveHardware = false;
                            }

                            if (!isSaveHardware && keyBindingPair.Value.IsAnyActivatorDescriptionPresent == false && (keyBindingPair.Value.IsAnyActivatorVirtualMappingPresent == false || ((keyBindingPair.Value.IsAnyActivatorVirtualMappingPresent) & rightStickClickIdenticalToMain)))
                            {
                                continue;
                            }

                            // The right stick click is written into the right stick's button
                            // element with the same id, description and activator steps as the
                            // left click.
                            stick right = GetStick(currNode, stickName.right, true);
                            right.button.id = ((ushort)(keyBindingPair.Value.GamepadButton)).ToString();
                            string description = XBUtils.GetGamepadButtonDescription(keyBindingPair.Value.GamepadButton);
                            if (!string.IsNullOrEmpty(description))
                            {
                                right.button.description = description;
                            }

                            WriteMappedButton(right.button, keyBindingPair, isSaveHardware);
                            WriteMappedButtonActivators(right.button, keyBindingPair);
                        }

                        //zones
                        if (leftStickZonesIdenticalToMain == false || (!bindings.IsLeftStickSwapped && !bindings.IsLeftStickXInverted && !bindings.IsLeftStickYInverted))
                        {
                            // Left stick zones are written when the shift collection does not
                            // match main for zones, or when the left stick is neither swapped nor
                            // inverted on either axis. Each zone also needs a mapping, ignoring
                            // hardware, or an activator description.
                            if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_LOW)
                            {
                                if (IsMappingExist(keyBindingPair, false) || keyBindingPair.Value.IsAnyActivatorDescriptionPresent)
                                {
                                    stick left = GetStick(currNode, stickName.left, true);
                                    zone lowZone = GetStickZone(left, zoneName.low, true);
                                    // The low zone stores thresholds[0] as text, for example a
                                    // threshold of 8000 becomes "8000". Med and high use indexes 1
                                    // and 2.
                                    lowZone.value = thresholds[0].ToString();
                                    WriteMappedZone(lowZone, keyBindingPair);
                                }
                            }

                            if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_MED)
                            {
                                if (IsMappingExist(keyBindingPair, false) || keyBindingPair.Value.IsAnyActivatorDescriptionPresent)
                                {
                                    stick left = GetStick(currNode, stickName.left, true);
                                    zone mediumZone = GetStickZone(left, zoneName.med, true);
                                    mediumZone.value = thresholds[1].ToString();
                                    WriteMappedZone(mediumZone, keyBindingPair);
                                }
                            }

                            if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_HIGH)
                            {
                                if (IsMappingExist(keyBindingPair, false) || keyBindingPair.Value.IsAnyActivatorDescriptionPresent)
                                {
                                    stick left = GetStick(currNode, stickName.left, true);
                                    zone highZone = GetStickZone(left, zoneName.high, true);
                                    highZone.value = thresholds[2].ToString();
                                    WriteMappedZone(highZone, keyBindingPair);
                                }
                            }
                        }

                        // Right stick zones follow the same gate, using the right stick's swap and
                        // inversion flags and rightStickZonesIdenticalToMain. They read
                        // thresholds[3] to thresholds[5].
                        if (rightStickZonesIdenticalToMain == false || (!bindings.IsRightStickSwapped && !bindings.IsRightStickXInverted && !bindings.IsRightStickYInverted))
                        {
                            if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_LOW)
                            {
                                if (IsMappingExist(keyBindingPair, false) || keyBindingPair.Value.IsAnyActivatorDescriptionPresent)
                                {
                                    stick right = GetStick(currNode, stickName.right, true);
                                    zone lowZone = GetStickZone(right, zoneName.low, true);
                                    // Right stick zone values come from indexes 3, 4 and 5, after
                                    // the three left stick values in the thresholds array.
                                    lowZone.value = thresholds[3].ToString();
                                    WriteMappedZone(lowZone, keyBindingPair);
                                }
                            }

                            if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_MED)
                            {
                                if (IsMappingExist(keyBindingPair, false) || keyBindingPair.Value.IsAnyActivatorDescriptionPresent)
                                {
                                    stick right = GetStick(currNode, stickName.right, true);
                                    zone mediumZone = GetStickZone(right, zoneName.med, true);
                                    mediumZone.value = thresholds[4].ToString();
                                    WriteMappedZone(mediumZone, keyBindingPair);
                                }
                            }

                            if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH)
                            {
                                if (IsMappingExist(keyBindingPair, false) || keyBindingPair.Value.IsAnyActivatorDescriptionPresent)
                                {
                                    stick right = GetStick(currNode, stickName.right, true);
                                    zone highZone = GetStickZone(right, zoneName.high, true);
                                    highZone.value = thresholds[5].ToString();
                                    WriteMappedZone(highZone, keyBindingPair);
                                }
                            }
                        }

                        // Directions need a mapping, ignoring hardware, or an activator
                        // description, checked once for all eight direction cases. Each stick then
                        // has its own identical-to-main gate.
                        if (IsMappingExist(keyBindingPair, false) || keyBindingPair.Value.IsAnyActivatorDescriptionPresent)
                        {
                            //direction
                            if (leftStickDirectionsIdenticalToMain == false || (!bindings.IsLeftStickSwapped && !bindings.IsLeftStickXInverted && !bindings.IsLeftStickYInverted))
                            {

                                // Left stick directions are written only when
                                // leftStickDirectionsIdenticalToMain is false, or when the left
                                // stick is neither swapped nor inverted.
                                if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_UP)
                                {
                                    stick left = GetStick(currNode, stickName.left, true);
                                    // The direction node is fetched and filled first. It is then
                                    // checked, and removed again if the write left it with nothing
                                    // to keep.
                                    direction dir = GetStickDirection(left, directionName.up, true);
                                    WriteMappedDirection(dir, keyBindingPair);
                                    // A direction with an empty single activator, no description
                                    // and disable_copying false is removed from the stick's analog
                                    // direction list, so an empty direction node is not left in
                                    // the output.
                                    if (IsActivatorEmpty(dir.mapping.activators.single) && string.IsNullOrEmpty(dir.mapping.description) && dir.mapping.disable_copying == false)
                                    {
                                        left.analog.direction.Remove(dir);
                                    }
                                }

                                if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN)
                                {
                                    stick left = GetStick(currNode, stickName.left, true);
                                    direction dir = GetStickDirection(left, directionName.down, true);
                                    WriteMappedDirection(dir, keyBindingPair);
                                    if (IsActivatorEmpty(dir.mapping.activators.single) && string.IsNullOrEmpty(dir.mapping.description) && dir.mapping.disable_copying == false)
                                    {
                                        left.analog.direction.Remove(dir);
                                    }
                                }

                                if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT)
                                {
                                    stick left = GetStick(currNode, stickName.left, true);
                                    direction dir = GetStickDirection(left, directionName.left, true);
                                    WriteMappedDirection(dir, keyBindingPair);
                                    if (IsActivatorEmpty(dir.mapping.activators.single) && string.IsNullOrEmpty(dir.mapping.description) && dir.mapping.disable_copying == false)
                                    {
                                        left.analog.direction.Remove(dir);
                                    }
                                }

                                if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT)
                                {
                                    stick left = GetStick(currNode, stickName.left, true);
                                    direction dir = GetStickDirection(left, directionName.right, true);
                                    WriteMappedDirection(dir, keyBindingPair);
                                    if (IsActivatorEmpty(dir.mapping.activators.single) && string.IsNullOrEmpty(dir.mapping.description) && dir.mapping.disable_copying == false)
                                    {
                                        left.analog.direction.Remove(dir);
                                    }
                                }
                            }

                            // Right stick directions use the same gate with the right stick's
                            // flags and rightStickDirectionsIdenticalToMain. They also remove any
                            // direction that ends up empty.
                            if (rightStickDirectionsIdenticalToMain == false || (!bindings.IsRightStickSwapped && !bindings.IsRightStickXInverted && !bindings.IsRightStickYInverted))
                            {

                                if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_UP)
                                {
                                    stick right = GetStick(currNode, stickName.right, true);
                                    direction dir = GetStickDirection(right, directionName.up, true);
                                    WriteMappedDirection(dir, keyBindingPair);
                                    if (IsActivatorEmpty(dir.mapping.activators.single) && string.IsNullOrEmpty(dir.mapping.description) && dir.mapping.disable_copying == false)
                                    {
                                        right.analog.direction.Remove(dir);
                                    }
                                }

                                if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN)
                                {
                                    stick right = GetStick(currNode, stickName.right, true);
                                    direction dir = GetStickDirection(right, directionName.down, true);
                                    WriteMappedDirection(dir, keyBindingPair);
                                    if (IsActivatorEmpty(dir.mapping.activators.single) && string.IsNullOrEmpty(dir.mapping.description) && dir.mapping.disable_copying == false)
                                    {
                                        right.analog.direction.Remove(dir);
                                    }
                                }

                                if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT)
                                {
                                    stick right = GetStick(currNode, stickName.right, true);
                                    direction dir = GetStickDirection(right, directionName.left, true);
                                    WriteMappedDirection(dir, keyBindingPair);
                                    if (IsActivatorEmpty(dir.mapping.activators.single) && string.IsNullOrEmpty(dir.mapping.description) && dir.mapping.disable_copying == false)
                                    {
                                        right.analog.direction.Remove(dir);
                                    }
                                }

                                if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT)
                                {
                                    stick right = GetStick(currNode, stickName.right, true);
                                    direction dir = GetStickDirection(right, directionName.right, true);
                                    WriteMappedDirection(dir, keyBindingPair);
                                    if (IsActivatorEmpty(dir.mapping.activators.single) && string.IsNullOrEmpty(dir.mapping.description) && dir.mapping.disable_copying == false)
                                    {
                                        right.analog.direction.Remove(dir);
                                    }
                                }
                            }
                        } //IsMappingExist()

                    }
                    else if ((ushort)(keyBindingPair.Value.GamepadButton) >= 51 && (ushort)(keyBindingPair.Value.GamepadButton) <= 58)
                    {
                        //trigger pull value
                        if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER)
                        {
                            // The trigger's pull value is written with the caller's saveHardware,
                            // with no swap override as on stick clicks. It has no mapping-exists
                            // check of its own; that test was already done before the
                            // stick/trigger routing.
                            trigger left = GetTrigger(currNode, triggerName.left, true);
                            WriteMappedTrigger(left, keyBindingPair, saveHardware);
                        }
                        if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
                        {
                            // The local named left holds the right trigger node here.
                            trigger left = GetTrigger(currNode, triggerName.right, true);
                            WriteMappedTrigger(left, keyBindingPair, saveHardware);
                        }

                        //trigger zones
                        if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER_LOW)
                        {
                            // Trigger zones use the same gate as stick zones, a mapping ignoring
                            // hardware or an activator description, but with no swap or inversion
                            // condition.
                            if (IsMappingExist(keyBindingPair, false) || keyBindingPair.Value.IsAnyActivatorDescriptionPresent)
                            {
                                trigger left = GetTrigger(currNode, triggerName.left, true);
                                zone lowZone = GetTriggerZone(left, zoneName.low, true);
                                // Left trigger zones store thresholds[6], [7] and [8] for low, med
                                // and high.
                                lowZone.value = thresholds[6].ToString();
                                WriteMappedZone(lowZone, keyBindingPair);
                            }
                        }

                        if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER_MED)
                        {
                            if (IsMappingExist(keyBindingPair, false) || keyBindingPair.Value.IsAnyActivatorDescriptionPresent)
                            {
                                trigger left = GetTrigger(currNode, triggerName.left, true);
                                zone mediumZone = GetTriggerZone(left, zoneName.med, true);
                                mediumZone.value = thresholds[7].ToString();
                                WriteMappedZone(mediumZone, keyBindingPair);
                            }
                        }

                        if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER_HIGH)
                        {
                            if (IsMappingExist(keyBindingPair, false) || keyBindingPair.Value.IsAnyActivatorDescriptionPresent)
                            {
                                trigger left = GetTrigger(currNode, triggerName.left, true);
                                zone highZone = GetTriggerZone(left, zoneName.high, true);
                                highZone.value = thresholds[8].ToString();
                                WriteMappedZone(highZone, keyBindingPair);
                            }
                        }

                        if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER_LOW)
                        {
                            if (IsMappingExist(keyBindingPair, false) || keyBindingPair.Value.IsAnyActivatorDescriptionPresent)
                            {
                                trigger right = GetTrigger(currNode, triggerName.right, true);
                                zone lowZone = GetTriggerZone(right, zoneName.low, true);
                                // Right trigger zones store thresholds[9], [10] and [11], the last
                                // three entries of the array.
                                lowZone.value = thresholds[9].ToString();
                                WriteMappedZone(lowZone, keyBindingPair);
                            }
                        }

                        if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER_MED)
                        {
                            if (IsMappingExist(keyBindingPair, false) || keyBindingPair.Value.IsAnyActivatorDescriptionPresent)
                            {
                                trigger right = GetTrigger(currNode, triggerName.right, true);
                                zone mediumZone = GetTriggerZone(right, zoneName.med, true);
                                mediumZone.value = thresholds[10].ToString();
                                WriteMappedZone(mediumZone, keyBindingPair);
                            }
                        }

                        if (keyBindingPair.Value.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER_HIGH)
                        {
                            if (IsMappingExist(keyBindingPair, false) || keyBindingPair.Value.IsAnyActivatorDescriptionPresent)
                            {
                                trigger right = GetTrigger(currNode, triggerName.right, true);
                                zone highZone = GetTriggerZone(right, zoneName.high, true);
                                highZone.value = thresholds[11].ToString();
                                WriteMappedZone(highZone, keyBindingPair);
                            }
                        }
                    }

                    else if ((ushort)(keyBindingPair.Value.GamepadButton) != 0)
                    {
                        // xinput buttons
                        string xinputOrXboxOneButtonNumber = ((ushort)(keyBindingPair.Value.GamepadButton)).ToString();
                        // BUTTON_12 is written under the fixed id "63" instead of its own numeric
                        // value. Every other plain button uses its numeric value as the node id.
                        if (keyBindingPair.Value.GamepadButton == GamepadButton.BUTTON_12)
                        {
                            xinputOrXboxOneButtonNumber = "63";
                        }
                        // Plain buttons get their own button node under currNode, keyed by the id
                        // string chosen above.
                        button child = GetButton(currNode, xinputOrXboxOneButtonNumber, true);
                        string description = XBUtils.GetGamepadButtonDescription(keyBindingPair.Value.GamepadButton);
                        // Only the empty string is filtered here. A null description result would
                        // be assigned as is, unlike the IsNullOrEmpty check in the stick click
                        // branches.
                        if (description != "")
                        {
                            child.description = description;
                        }
                        // As with stick clicks, the mapping is written first and the activators
                        // second on the same node.
                        WriteMappedButton(child, keyBindingPair, saveHardware);
                        WriteMappedButtonActivators(child, keyBindingPair);
                    }
                }
            }

            // An unmapped stick gets the hardware id "unmap" on both its x and y axes. This runs
            // for main and shift collections alike.
            if (bindings.LeftStickDirectionalGroup.IsUnmapped)
            {
                stick left = GetStick(currNode, stickName.left, true);
                stickAxis x_axis = GetStickAxis(left, axisName.x, true);
                stickAxis y_axis = GetStickAxis(left, axisName.y, true);
                x_axis.mapping.hardware.id = "unmap";
                y_axis.mapping.hardware.id = "unmap";
            }

            if (bindings.RightStickDirectionalGroup.IsUnmapped)
            {
                stick right = GetStick(currNode, stickName.right, true);
                stickAxis x_axis = GetStickAxis(right, axisName.x, true);
                stickAxis y_axis = GetStickAxis(right, axisName.y, true);
                x_axis.mapping.hardware.id = "unmap";
                y_axis.mapping.hardware.id = "unmap";
            }

            // A per-stick mouse sensitivity is written only when the stick does not use the global
            // value and its own value differs from it. Example: a sensitivity of 50 with a global
            // of 50 writes nothing, even when IsUseGlobalMouseSensitivity is false.
            if (!bindings.LeftStickDirectionalGroup.IsUseGlobalMouseSensitivity && bindings.LeftStickDirectionalGroup.MouseSensitivity != bindings.LeftStickDirectionalGroup.GlobalMouseSensitivity)
            {
                GetStick(currNode, stickName.left, true).mouse_sensitivity.value = bindings.LeftStickDirectionalGroup.MouseSensitivity.ToString();
            }

            if (!bindings.RightStickDirectionalGroup.IsUseGlobalMouseSensitivity && bindings.RightStickDirectionalGroup.MouseSensitivity != bindings.RightStickDirectionalGroup.GlobalMouseSensitivity)
            {
                GetStick(currNode, stickName.right, true).mouse_sensitivity.value = bindings.RightStickDirectionalGroup.MouseSensitivity.ToString();
            }

            // Swap and inversion hardware ids are written only for the main collection; shift
            // collections never write them here. These writes run after the unmap step, so they
            // replace an "unmap" id on the same axis.
            if (!isShiftCollection)
            {
                // An unswapped left stick writes only the axes it inverts, using the left stick's
                // inverted hardware ids. An axis that is not inverted gets no hardware id from
                // this block.
                if (!bindings.IsLeftStickSwapped)
                {
                    if (bindings.IsLeftStickYInverted)
                    {
                        stick left = GetStick(currNode, stickName.left, true);
                        stickAxis y = GetStickAxis(left, axisName.y, true);
                        y.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_left_invert_y);
                    }

                    if (bindings.IsLeftStickXInverted)
                    {
                        stick left = GetStick(currNode, stickName.left, true);
                        stickAxis x = GetStickAxis(left, axisName.x, true);
                        x.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_left_invert_x);
                    }
                }

                else if (bindings.IsLeftStickSwapped)
                {
                    // A swapped left stick takes the right stick's x and y hardware ids on both
                    // axes. Inversion then replaces those ids with the right stick's inverted ids.
                    // Example: swapped with Y inverted gives x = stick_right_x and y =
                    // stick_right_invert_y.
                    stick left = GetStick(currNode, stickName.left, true);
                    stickAxis x = GetStickAxis(left, axisName.x, true);
                    stickAxis y = GetStickAxis(left, axisName.y, true);
                    x.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_right_x);
                    y.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_right_y);

                    if (bindings.IsLeftStickYInverted)
                    {
                        y.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_right_invert_y);
                    }

                    if (bindings.IsLeftStickXInverted)
                    {
                        x.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_right_invert_x);
                    }
                }

                // The right stick mirrors the left: when unswapped, only inverted axes get the
                // right stick's inverted ids.
                if (!bindings.IsRightStickSwapped)
                {
                    if (bindings.IsRightStickYInverted)
                    {
                        stick left = GetStick(currNode, stickName.right, true);
                        stickAxis y = GetStickAxis(left, axisName.y, true);
                        y.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_right_invert_y);
                    }

                    if (bindings.IsRightStickXInverted)
                    {
                        stick left = GetStick(currNode, stickName.right, true);
                        stickAxis x = GetStickAxis(left, axisName.x, true);
                        x.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_right_invert_x);
                    }
                }

                else if (bindings.IsRightStickSwapped)
                {
                    // A swapped right stick takes the left stick's x and y hardware ids, and
                    // inversion on an axis switches it to the left stick's inverted id. The local
                    // named left holds the right stick node here.
                    stick left = GetStick(currNode, stickName.right, true);
                    stickAxis x = GetStickAxis(left, axisName.x, true);
                    stickAxis y = GetStickAxis(left, axisName.y, true);
                    x.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_left_x);
                    y.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_left_y);

                    if (bindings.IsRightStickYInverted)
                    {
                        y.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_left_invert_y);
                    }

                    if (bindings.IsRightStickXInverted)
                    {
                        x.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_left_invert_x);
                    }
                }
            }
        }
    }
}
