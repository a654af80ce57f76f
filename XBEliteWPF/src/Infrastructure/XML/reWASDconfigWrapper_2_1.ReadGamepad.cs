/*
 * Reads one gamepad section of a reWASDConfigXML_2_1 node into a binding collection: first it
 * visits every GamepadButton value, then both sticks. For each button it finds the matching XML
 * node, which may be a plain button, a stick button, a stick zone or direction, a trigger or a
 * trigger zone. It then either builds an XBBinding through the ReadButton and ReadZone helpers, or
 * collects raw key bytes and rumble values that a shared tail turns into a single key or a
 * key-down macro plus rumble settings. After the loop each stick's unmap, hardware deadzone,
 * curve, mouse sensitivity and axis remaps are written to its directional group. The returned flag
 * is raised by any of these findings and never lowered.
 */
using DiscSwift = BelsaZo;
using DiscSwiftUI = reWASDUIServiceNamespace;
using reWASD;
using reWASDCommon.Infrastructure.Bindings.Other;
using reWASD.XBLayers;
using reWASD.XBLayers.Identificators;
using Microsoft.Practices.Unity;
using System;
using System.IO.Compression;
using System.Linq;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindings.GroupXB;
using XBEliteWPF.Infrastructure.KeyBindings.MacroBinding;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Resources;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Misc;
using XBEliteWPF.Utils.Wrappers;
using XBEliteWPF.Utils.XBUtil;
using XBEliteWPF.Infrastructure.XML.Rewasd;
using XBEliteWPF.Core.Infrastructure.Bindings;
using XBEliteWPF.Core.Infrastructure.Mappings;

namespace XBEliteWPF.Infrastructure.XML
{
    public partial class reWASDconfigWrapper_2_1
    { 
        /// <summary>
        /// Fills bindings from currNode in place and returns whether anything beyond an empty
        /// mapping was found. mainBinding is only passed on to ReadButtonHardwareRemap.
        /// shiftModificators is read only when bindings is a shift collection, so a main collection
        /// never touches it; although it is taken by ref, it is never reassigned here.
        /// </summary>
        private bool ReadBaseGamepadBindingCollection(reWASDConfigXML_2_1.common currNode, BaseXBBindingCollection bindings, ref ShiftModificatorDictionary shiftModificators, bool mainBinding = true)
        {
            // Starts false and is set to true by a found key, hardware remap, virtual mapping,
            // unmap, deadzone, custom curve or axis remap; no step sets it back to false.
            var result = false;
            // Decides whether the shift-modifier check below can apply at all; for a main
            // collection that check is skipped before the dictionary is indexed.
            bool isShiftCollection = bindings.IsShiftCollection;
            // Shift1 is never used for a main collection, because shiftModificators is consulted
            // only when isShiftCollection is true.
            ShiftModificatorNum shiftModificatorNum = Enums.ShiftModificatorNum.Shift1;

            if (isShiftCollection)
            {
                // The cast relies on IsShiftCollection being true only for a
                // ShiftXBBindingCollection; any other type would make it throw
                // InvalidCastException.
                shiftModificatorNum = ((ShiftXBBindingCollection)bindings).ShiftModificatorNum;
            }

            // Both sticks start on the global mouse sensitivity. Only a valid per-stick value
            // found after the button loop switches a group off it, so a stick missing from the XML
            // keeps the global setting.
            bindings.LeftStickDirectionalGroup.IsUseGlobalMouseSensitivity = true;
            bindings.RightStickDirectionalGroup.IsUseGlobalMouseSensitivity = true;

            // Enum.GetValues yields each defined GamepadButton, and each pass writes at most one
            // binding for that value into bindings.
            foreach (GamepadButton button in Enum.GetValues(typeof(GamepadButton)))
            {
                // BTN_EMPTY gets no binding and has no effect on result.
                if(
                    button.Equals(GamepadButton.BTN_EMPTY)
                )
                {
                    // Skipping here also skips the tail, so no default binding is created for
                    // BTN_EMPTY.
                    continue;
                }

                // Per-button state, reset on every pass. ReadRumble fills the rumble values and
                // receives hardwareRemapFlag by ref; the tail writes the rumble values onto the
                // single activator only when that flag comes back true.
                var hardwareRemapFlag = false;
                uint rumbleDuration = 0;
                byte rumbleLeft = 0;
                byte rumbleRight = 0;
                byte triggerLeft = 0;
                byte triggerRight = 0;
                // Set when a branch has already built the binding and filled its activators; while
                // it stays false, the tail builds the binding from keyBytes instead.
                var bindingSetFlag = false;
                // These strings are passed to ConvertToMacroSequenceType only when repeatMode is
                // non-empty; with the values they have here the macro stays Onetime with a repeat
                // count of 1.
                var repeatMode = "";
                var repeatTurboValue = "";
                var repeatToggleValue = "";
                var repeatLoopDelayValue = "";

                // Array.Find returns null when GAMEPAD_BUTTON_DESCRIPTIONS has no entry for this
                // value; such a button is skipped with no binding and no effect on result.
                GamepadButtonDescription curButtonDescription = Array.Find(GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS, item => item.Button == button);
                
                // Everything below, including the tail, runs only for buttons that have a
                // description, so every binding built here carries a non-null description.
                if(curButtonDescription != null)
                {
                    // Stays empty unless the chosen XML node supplies a description; the tail
                    // passes it into the new ActivatorXBBinding.
                    string bindingDescription = "";
                    // Holds up to four key indexes. Slot 0 is the single key, and a non-zero slot
                    // 1 turns the tail into a macro. It stays all zero whenever a branch builds
                    // the binding itself.
                    byte[] keyBytes = new byte[4];

                    // Starts as the button itself. The ReadButtonHardwareRemap calls below may
                    // replace it, while the zone and direction branches leave it unchanged.
                    GamepadButtonDescription currHardwareRemap = curButtonDescription;
                    // In a shift collection, the button chosen as that shift's gamepad modifier is
                    // handled on its own. Only its XML single-activator description is kept; none
                    // of its keys, other activators, hardware remap or rumble are read, because
                    // the else branches are not reached.
                    if (isShiftCollection &&
                        shiftModificators[shiftModificatorNum].IsGamepad &&
                        Equals(shiftModificators[shiftModificatorNum].GamepadButton, curButtonDescription.Button)
                    )
                    {
                        // XML buttons are matched by the decimal text of the enum's ushort value,
                        // so a value of 5 matches id "5". Find returns null when there is no
                        // match, and the null-conditional test below treats that as no
                        // description.
                        var xmlButton = currNode.button.Find(x => x.id == ((ushort)curButtonDescription.Button).ToString());

                        // With no description, bindingSetFlag stays false and the tail gives the
                        // modifier button an empty binding: all keyBytes are zero, so it gets a
                        // one-time macro with no keys and key scan code index 0.
                        if(!string.IsNullOrEmpty(xmlButton?.mapping.activators?.single?.description))
                        {
                            // The binding has to be stored first, because the description is then
                            // written onto that new binding's SingleActivator.
                            bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                            bindingSetFlag = true;
                            bindings[button].SingleActivator.Description = xmlButton.mapping.activators?.single?.description;
                        }
                    }

                    else if(curButtonDescription.Button == GamepadButton.BUTTON_9 || curButtonDescription.Button == GamepadButton.BUTTON_10 || curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_LOW || curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_MED || curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_HIGH || curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_LOW || curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_MED || curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH || curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_UP || curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN || curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT || curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT || curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_UP || curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN || curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT || curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT)
                    {
                        // The sixteen values above are handled one by one, and each if looks up
                        // its own stick node, so exactly one of these blocks runs per pass.
                        // BUTTON_9 and BUTTON_10 read the stick's button node; they are the only
                        // stick cases that read a hardware remap, other activators and rumble.
                        if(curButtonDescription.Button == GamepadButton.BUTTON_9)
                        {
                            // GetStick returns null when the node has no left stick; BUTTON_9 then
                            // reads nothing here and falls through to the default binding in the
                            // tail.
                            var stick = GetStick(currNode, reWASDConfigXML_2_1.stickName.left);
                            
                            if(stick != null)
                            {
                                // The hardware remap is read before the disable_copying test, so
                                // it is kept even when no activators are built for this button.
                                currHardwareRemap = ReadButtonHardwareRemap(curButtonDescription, stick.button, mainBinding);
                                // The description is taken before the disable_copying test, so the
                                // tail's binding still carries it when no binding is built here.
                                bindingDescription = stick.button.mapping.description;

                                // A mapping with disable_copying true and an empty
                                // single-activator key list stores the value 85 in keyBytes[0]
                                // instead of building a binding. The tail then uses 85 as the
                                // single key index, and the result check does not count it. A null
                                // key list makes the comparison false and leads to the else
                                // branch.
                                if (stick.button.mapping.disable_copying == true && stick.button.mapping.activators?.single?.key?.Count == 0)
                                {
                                    keyBytes[0] = 85;
                                }
                                else
                                {
                                    // The order matters: the XBBinding must already be in bindings
                                    // before the two helpers, which receive the collection by ref
                                    // together with the button key.
                                    bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                    bindingSetFlag = true;
                                    // The single activator is read before the others, and both use
                                    // currHardwareRemap, which now reflects the XML hardware
                                    // remap.
                                    ReadButtonSingleActivator(ref bindings, stick.button, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    ReadButtonOtherActivators(ref bindings, stick.button, button, curButtonDescription);
                                }

                                // Only the first rumble entry of the single activator is read.
                                // This runs whichever branch was taken above, because the tail
                                // makes sure a binding exists before any rumble is applied.
                                if (stick.button.mapping.activators?.single?.rumble?.Count > 0)
                                {
                                    ReadRumble(stick.button.mapping.activators.single.rumble[0], ref hardwareRemapFlag, ref rumbleDuration, ref rumbleLeft, ref rumbleRight, ref triggerLeft, ref triggerRight);
                                }
                            }
                        }

                        // Read the same way as BUTTON_9, but from the right stick's button node.
                        if(curButtonDescription.Button == GamepadButton.BUTTON_10)
                        {
                            // A missing right stick leaves BUTTON_10 to the default binding in the
                            // tail.
                            var stick = GetStick(currNode, reWASDConfigXML_2_1.stickName.right);
                            
                            if (stick != null)
                            {
                                // As for the left stick, the hardware remap is kept even if the
                                // disable_copying path below builds no activators.
                                currHardwareRemap = ReadButtonHardwareRemap(curButtonDescription, stick.button, mainBinding);
                                bindingDescription = stick.button.mapping.description;

                                // Same disable_copying rule as BUTTON_9: the value 85 is stored in
                                // keyBytes[0] and the tail builds the binding.
                                if (stick.button.mapping.disable_copying == true && stick.button.mapping.activators?.single?.key?.Count == 0)
                                {
                                    keyBytes[0] = 85;
                                }
                                else
                                {
                                    // The binding is stored before the helpers fill its single and
                                    // other activators from the right stick's button node.
                                    bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                    bindingSetFlag = true;
                                    ReadButtonSingleActivator(ref bindings, stick.button, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    ReadButtonOtherActivators(ref bindings, stick.button, button, curButtonDescription);
                                }

                                // The first single-activator rumble entry is read here as well; it
                                // is applied in the tail only if ReadRumble returns
                                // hardwareRemapFlag as true.
                                if (stick.button.mapping.activators?.single?.rumble?.Count > 0)
                                {
                                    ReadRumble(stick.button.mapping.activators.single.rumble[0], ref hardwareRemapFlag, ref rumbleDuration, ref rumbleLeft, ref rumbleRight, ref triggerLeft, ref triggerRight);
                                }
                            }
                        }

                        // Left stick low zone. Zone cases read only a single activator, through
                        // ReadZoneSingleActivator, with no hardware remap, other activators or
                        // rumble.
                        if(curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_LOW)
                        {
                            // Each zone case looks up its stick again; a missing left stick means
                            // no zone read and the tail's default binding.
                            var stick = GetStick(currNode, reWASDConfigXML_2_1.stickName.left);

                            if (stick != null)
                            {
                                // GetStickZone returns null when the stick has no low zone;
                                // nothing is read and the tail builds an empty binding.
                                var zone = GetStickZone(stick, reWASDConfigXML_2_1.zoneName.low);

                                if (zone != null)
                                {
                                    // Taken before the disable_copying test, so the description
                                    // reaches the tail's binding even when none is built here.
                                    bindingDescription = zone.mapping.description;

                                    // Same disable_copying rule. Otherwise the zone mapping fills
                                    // the single activator while currHardwareRemap still equals
                                    // the button itself.
                                    if (zone.mapping.disable_copying == true && zone.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadZoneSingleActivator(ref bindings, zone.mapping, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    }
                                }
                            }
                        }

                        // Left stick medium zone, read like the low zone.
                        if(curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_MED)
                        {
                            var stick = GetStick(currNode, reWASDConfigXML_2_1.stickName.left);

                            if (stick != null)
                            {
                                // A missing med zone leaves this button to the tail's default
                                // binding.
                                var zone = GetStickZone(stick, reWASDConfigXML_2_1.zoneName.med);

                                if (zone != null)
                                {
                                    bindingDescription = zone.mapping.description;

                                    // The value 85 is stored only when copying is disabled and the
                                    // key list is present but empty.
                                    if (zone.mapping.disable_copying == true && zone.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadZoneSingleActivator(ref bindings, zone.mapping, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    }
                                }
                            }
                        }

                        // Left stick high zone, read like the other left-stick zones.
                        if(curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_HIGH)
                        {
                            var stick = GetStick(currNode, reWASDConfigXML_2_1.stickName.left);

                            if (stick != null)
                            {
                                // A missing high zone leaves this button to the tail's default
                                // binding.
                                var zone = GetStickZone(stick, reWASDConfigXML_2_1.zoneName.high);

                                if (zone != null)
                                {
                                    bindingDescription = zone.mapping.description;

                                    // Same disable_copying rule as the other zones.
                                    if (zone.mapping.disable_copying == true && zone.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadZoneSingleActivator(ref bindings, zone.mapping, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    }
                                }
                            }
                        }

                        // The right stick zones mirror the left-stick cases, taking the right
                        // stick's node.
                        if(curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_LOW)
                        {
                            var stick = GetStick(currNode, reWASDConfigXML_2_1.stickName.right);

                            if (stick != null)
                            {
                                // A missing low zone on the right stick means nothing is read
                                // here.
                                var zone = GetStickZone(stick, reWASDConfigXML_2_1.zoneName.low);

                                if (zone != null)
                                {
                                    bindingDescription = zone.mapping.description;

                                    // With copying disabled and no keys, the tail builds the
                                    // binding from the value 85.
                                    if (zone.mapping.disable_copying == true && zone.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadZoneSingleActivator(ref bindings, zone.mapping, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    }
                                }
                            }
                        }

                        // Right stick medium zone.
                        if(curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_MED)
                        {
                            var stick = GetStick(currNode, reWASDConfigXML_2_1.stickName.right);

                            if (stick != null)
                            {
                                // A missing med zone means nothing is read here.
                                var zone = GetStickZone(stick, reWASDConfigXML_2_1.zoneName.med);

                                if (zone != null)
                                {
                                    bindingDescription = zone.mapping.description;

                                    if (zone.mapping.disable_copying == true && zone.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadZoneSingleActivator(ref bindings, zone.mapping, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    }
                                }
                            }
                        }

                        // Right stick high zone.
                        if(curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH)
                        {
                            var stick = GetStick(currNode, reWASDConfigXML_2_1.stickName.right);

                            if (stick != null)
                            {
                                // A missing high zone means nothing is read here.
                                var zone = GetStickZone(stick, reWASDConfigXML_2_1.zoneName.high);

                                if (zone != null)
                                {
                                    bindingDescription = zone.mapping.description;

                                    if (zone.mapping.disable_copying == true && zone.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadZoneSingleActivator(ref bindings, zone.mapping, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    }
                                }
                            }
                        }

                        // Direction cases pass the direction's mapping to ReadZoneSingleActivator,
                        // the same helper the zones use, so directions also get only a single
                        // activator and keep the button itself as currHardwareRemap.
                        if(curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_UP)
                        {
                            var stick = GetStick(currNode, reWASDConfigXML_2_1.stickName.left);

                            if (stick != null)
                            {
                                // GetStickDirection returns null when the left stick has no up
                                // node, which leaves the tail's default binding.
                                var direction = GetStickDirection(stick, reWASDConfigXML_2_1.directionName.up);

                                if (direction != null)
                                {
                                    // The description is taken first, so it survives the
                                    // disable_copying path.
                                    bindingDescription = direction.mapping.description;

                                    // Same disable_copying rule as the zones.
                                    if (direction.mapping.disable_copying == true && direction.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadZoneSingleActivator(ref bindings, direction.mapping, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    }
                                }
                            }
                        }

                        // Left stick down direction, read like up.
                        if(curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN)
                        {
                            var stick = GetStick(currNode, reWASDConfigXML_2_1.stickName.left);

                            if (stick != null)
                            {
                                // A missing down node means nothing is read here.
                                var direction = GetStickDirection(stick, reWASDConfigXML_2_1.directionName.down);

                                if (direction != null)
                                {
                                    bindingDescription = direction.mapping.description;

                                    if (direction.mapping.disable_copying == true && direction.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadZoneSingleActivator(ref bindings, direction.mapping, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    }
                                }
                            }
                        }

                        // Left stick left direction.
                        if(curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT)
                        {
                            var stick = GetStick(currNode, reWASDConfigXML_2_1.stickName.left);

                            if (stick != null)
                            {
                                // A missing left node means nothing is read here.
                                var direction = GetStickDirection(stick, reWASDConfigXML_2_1.directionName.left);

                                if (direction != null)
                                {
                                    bindingDescription = direction.mapping.description;

                                    if (direction.mapping.disable_copying == true && direction.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadZoneSingleActivator(ref bindings, direction.mapping, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    }
                                }
                            }
                        }

                        // Left stick right direction.
                        if(curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT)
                        {
                            var stick = GetStick(currNode, reWASDConfigXML_2_1.stickName.left);

                            if (stick != null)
                            {
                                // A missing right node means nothing is read here.
                                var direction = GetStickDirection(stick, reWASDConfigXML_2_1.directionName.right);

                                if (direction != null)
                                {
                                    bindingDescription = direction.mapping.description;

                                    if (direction.mapping.disable_copying == true && direction.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadZoneSingleActivator(ref bindings, direction.mapping, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    }
                                }
                            }
                        }

                        // The right stick directions mirror the left-stick ones, reading from the
                        // right stick's node.
                        if(curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_UP)
                        {
                            var stick = GetStick(currNode, reWASDConfigXML_2_1.stickName.right);

                            if (stick != null)
                            {
                                // A missing up node on the right stick means nothing is read here.
                                var direction = GetStickDirection(stick, reWASDConfigXML_2_1.directionName.up);

                                if (direction != null)
                                {
                                    bindingDescription = direction.mapping.description;

                                    if (direction.mapping.disable_copying == true && direction.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadZoneSingleActivator(ref bindings, direction.mapping, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    }
                                }
                            }
                        }

                        // Right stick down direction.
                        if(curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN)
                        {
                            var stick = GetStick(currNode, reWASDConfigXML_2_1.stickName.right);

                            if (stick != null)
                            {
                                // A missing down node means nothing is read here.
                                var direction = GetStickDirection(stick, reWASDConfigXML_2_1.directionName.down);

                                if (direction != null)
                                {
                                    bindingDescription = direction.mapping.description;

                                    if (direction.mapping.disable_copying == true && direction.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadZoneSingleActivator(ref bindings, direction.mapping, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    }
                                }
                            }
                        }

                        // Right stick left direction.
                        if(curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT)
                        {
                            var stick = GetStick(currNode, reWASDConfigXML_2_1.stickName.right);

                            if (stick != null)
                            {
                                // A missing left node means nothing is read here.
                                var direction = GetStickDirection(stick, reWASDConfigXML_2_1.directionName.left);

                                if (direction != null)
                                {
                                    bindingDescription = direction.mapping.description;

                                    if (direction.mapping.disable_copying == true && direction.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadZoneSingleActivator(ref bindings, direction.mapping, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    }
                                }
                            }
                        }

                        // Right stick right direction.
                        if(curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT)
                        {
                            var stick = GetStick(currNode, reWASDConfigXML_2_1.stickName.right);

                            if (stick != null)
                            {
                                // A missing right node means nothing is read here.
                                var direction = GetStickDirection(stick, reWASDConfigXML_2_1.directionName.right);

                                if (direction != null)
                                {
                                    bindingDescription = direction.mapping.description;

                                    if (direction.mapping.disable_copying == true && direction.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadZoneSingleActivator(ref bindings, direction.mapping, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    }
                                }
                            }
                        }
                    }

                    else if ((curButtonDescription.Button >= GamepadButton.BTN_LEFT_TRIGGER && curButtonDescription.Button <= GamepadButton.BTN_RIGHT_TRIGGER_HIGH))
                    {
                        // The trigger branch covers the declared enum range from BTN_LEFT_TRIGGER
                        // to BTN_RIGHT_TRIGGER_HIGH. A value in that range that matches none of
                        // the eight ifs reads nothing and gets the tail's default binding.
                        if (curButtonDescription.Button == GamepadButton.BTN_LEFT_TRIGGER)
                        {
                            // GetTrigger returns null when the node has no left trigger, leaving
                            // the default binding.
                            var trigger = GetTrigger(currNode, reWASDConfigXML_2_1.triggerName.left);

                            if (trigger != null)
                            {
                                // The hardware remap is read from the trigger's button node before
                                // the choice between analog and button mapping, so both paths keep
                                // it.
                                currHardwareRemap = ReadButtonHardwareRemap(curButtonDescription, trigger.button, mainBinding);

                                // An analog mapping with any keys takes priority over the button
                                // mapping. ReadTriggerAnalogKeyBytes fills keyBytes and no binding
                                // is built here, so the tail turns those bytes into a single key
                                // or, when keyBytes[1] is non-zero, into a key-down macro.
                                if (trigger.analog.mapping.key.Count > 0)
                                {
                                    ReadTriggerAnalogKeyBytes(ref keyBytes, trigger.analog.mapping.key);
                                    // In the analog case the description comes from the analog
                                    // mapping, not from the button mapping.
                                    bindingDescription = trigger.analog.mapping.description;
                                }
                                else
                                {
                                    // Without analog keys the trigger is read like a plain button,
                                    // including its other activators.
                                    bindingDescription = trigger.button.mapping.description;

                                    // Same disable_copying rule as the buttons: the value 85 is
                                    // stored and the tail builds the binding.
                                    if (trigger.button.mapping.disable_copying == true && trigger.button.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        // The binding is stored before the helpers fill its single
                                        // and other activators from the trigger's button node.
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadButtonSingleActivator(ref bindings, trigger.button, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                        ReadButtonOtherActivators(ref bindings, trigger.button, button, curButtonDescription);
                                    }
                                }
                            }
                        }

                        // Right trigger, read like the left one but from the right trigger node.
                        if(curButtonDescription.Button == GamepadButton.BTN_RIGHT_TRIGGER)
                        {
                            var trigger = GetTrigger(currNode, reWASDConfigXML_2_1.triggerName.right);

                            if (trigger != null)
                            {
                                // The hardware remap is again kept on both the analog and the
                                // button path.
                                currHardwareRemap = ReadButtonHardwareRemap(curButtonDescription, trigger.button, mainBinding);

                                // Analog keys take priority over the button node here as well.
                                if (trigger.analog.mapping.key.Count > 0)
                                {
                                    ReadTriggerAnalogKeyBytes(ref keyBytes, trigger.analog.mapping.key);
                                    bindingDescription = trigger.analog.mapping.description;
                                }
                                else
                                {
                                    bindingDescription = trigger.button.mapping.description;

                                    // Same disable_copying rule.
                                    if (trigger.button.mapping.disable_copying == true && trigger.button.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadButtonSingleActivator(ref bindings, trigger.button, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                        ReadButtonOtherActivators(ref bindings, trigger.button, button, curButtonDescription);
                                    }
                                }
                            }
                        }

                        // Trigger zones use GetTriggerZone and fill only a single activator; the
                        // trigger's hardware remap is not read for them, so currHardwareRemap
                        // stays the button itself.
                        if(curButtonDescription.Button == GamepadButton.BTN_LEFT_TRIGGER_LOW)
                        {
                            var trigger = GetTrigger(currNode, reWASDConfigXML_2_1.triggerName.left);

                            if (trigger != null)
                            {
                                // A missing low zone leaves this button to the tail's default
                                // binding.
                                var zone = GetTriggerZone(trigger, reWASDConfigXML_2_1.zoneName.low);

                                if (zone != null)
                                {
                                    bindingDescription = zone.mapping.description;

                                    // Same disable_copying rule as the stick zones.
                                    if (zone.mapping.disable_copying == true && zone.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadZoneSingleActivator(ref bindings, zone.mapping, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    }
                                }
                            }
                        }

                        // Left trigger medium zone.
                        if(curButtonDescription.Button == GamepadButton.BTN_LEFT_TRIGGER_MED)
                        {
                            var trigger = GetTrigger(currNode, reWASDConfigXML_2_1.triggerName.left);

                            if (trigger != null)
                            {
                                // A missing med zone means nothing is read here.
                                var zone = GetTriggerZone(trigger, reWASDConfigXML_2_1.zoneName.med);

                                if (zone != null)
                                {
                                    bindingDescription = zone.mapping.description;

                                    if (zone.mapping.disable_copying == true && zone.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadZoneSingleActivator(ref bindings, zone.mapping, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    }
                                }
                            }
                        }

                        // Left trigger high zone.
                        if(curButtonDescription.Button == GamepadButton.BTN_LEFT_TRIGGER_HIGH)
                        {
                            var trigger = GetTrigger(currNode, reWASDConfigXML_2_1.triggerName.left);

                            if (trigger != null)
                            {
                                // A missing high zone means nothing is read here.
                                var zone = GetTriggerZone(trigger, reWASDConfigXML_2_1.zoneName.high);

                                if (zone != null)
                                {
                                    bindingDescription = zone.mapping.description;

                                    if (zone.mapping.disable_copying == true && zone.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadZoneSingleActivator(ref bindings, zone.mapping, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    }
                                }
                            }
                        }

                        // The right trigger zones mirror the left ones, reading from the right
                        // trigger node.
                        if(curButtonDescription.Button == GamepadButton.BTN_RIGHT_TRIGGER_LOW)
                        {
                            var trigger = GetTrigger(currNode, reWASDConfigXML_2_1.triggerName.right);

                            if (trigger != null)
                            {
                                // A missing low zone means nothing is read here.
                                var zone = GetTriggerZone(trigger, reWASDConfigXML_2_1.zoneName.low);

                                if (zone != null)
                                {
                                    bindingDescription = zone.mapping.description;

                                    if (zone.mapping.disable_copying == true && zone.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadZoneSingleActivator(ref bindings, zone.mapping, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    }
                                }
                            }
                        }

                        // Right trigger medium zone.
                        if(curButtonDescription.Button == GamepadButton.BTN_RIGHT_TRIGGER_MED)
                        {
                            var trigger = GetTrigger(currNode, reWASDConfigXML_2_1.triggerName.right);

                            if (trigger != null)
                            {
                                // A missing med zone means nothing is read here.
                                var zone = GetTriggerZone(trigger, reWASDConfigXML_2_1.zoneName.med);

                                if (zone != null)
                                {
                                    bindingDescription = zone.mapping.description;

                                    if (zone.mapping.disable_copying == true && zone.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadZoneSingleActivator(ref bindings, zone.mapping, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    }
                                }
                            }
                        }

                        // Right trigger high zone.
                        if(curButtonDescription.Button == GamepadButton.BTN_RIGHT_TRIGGER_HIGH)
                        {
                            var trigger = GetTrigger(currNode, reWASDConfigXML_2_1.triggerName.right);

                            if (trigger != null)
                            {
                                // A missing high zone means nothing is read here.
                                var zone = GetTriggerZone(trigger, reWASDConfigXML_2_1.zoneName.high);

                                if (zone != null)
                                {
                                    bindingDescription = zone.mapping.description;

                                    if (zone.mapping.disable_copying == true && zone.mapping.activators?.single?.key?.Count == 0)
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                        bindingSetFlag = true;
                                        ReadZoneSingleActivator(ref bindings, zone.mapping, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    }
                                }
                            }
                        }
                    }

                    else
                    {
                        // For the remaining buttons, BUTTON_12 first looks for an XML button with
                        // id "63" and falls back to its own numeric id only when no such node
                        // exists; every other button uses its own id.
                        if (curButtonDescription.Button == GamepadButton.BUTTON_12)
                        {
                            // Exists runs before Find, so the Find on the next line always returns
                            // a match.
                            if (currNode.button.Exists(x => x.id == "63"))
                            {
                                var btn = currNode.button.Find(x => x.id == "63");
                                // For plain buttons rumble is read before the binding is built.
                                // The tail applies it only after a binding exists, so this order
                                // does not change the outcome.
                                if(btn.mapping.activators?.single?.rumble?.Count > 0)
                                {
                                    ReadRumble(btn.mapping.activators.single.rumble[0], ref hardwareRemapFlag, ref rumbleDuration, ref rumbleLeft, ref rumbleRight, ref triggerLeft, ref triggerRight);
                                }
                                // The hardware remap is read before the disable_copying test, so
                                // it is kept even when no activators are built.
                                currHardwareRemap = ReadButtonHardwareRemap(curButtonDescription, btn, mainBinding);
                                bindingDescription = btn.mapping.description;

                                // With copying disabled and an empty key list, the value 85 goes
                                // to the tail instead of a binding built here.
                                if (btn.mapping.disable_copying == true && btn.mapping.activators?.single?.key?.Count == 0)
                                {
                                    keyBytes[0] = 85;
                                }
                                else
                                {
                                    // The binding is stored first, then its single and other
                                    // activators are filled from the same XML node.
                                    bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                    bindingSetFlag = true;
                                    ReadButtonSingleActivator(ref bindings, btn, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    ReadButtonOtherActivators(ref bindings, btn, button, curButtonDescription);
                                }
                            }
                            else if (currNode.button.Exists(x => x.id == ((ushort)curButtonDescription.Button).ToString()))
                            {
                                // Fallback for BUTTON_12 when no node with id "63" exists, matched
                                // by the decimal text of its own enum value.
                                var btn = currNode.button.Find(x => x.id == ((ushort)curButtonDescription.Button).ToString());
                                // Rumble, hardware remap and activators are read exactly as in the
                                // id "63" case above.
                                if (btn.mapping.activators?.single?.rumble?.Count > 0)
                                {
                                    ReadRumble(btn.mapping.activators.single.rumble[0], ref hardwareRemapFlag, ref rumbleDuration, ref rumbleLeft, ref rumbleRight, ref triggerLeft, ref triggerRight);
                                }
                                currHardwareRemap = ReadButtonHardwareRemap(curButtonDescription, btn, mainBinding);
                                bindingDescription = btn.mapping.description;

                                if (btn.mapping.disable_copying == true && btn.mapping.activators?.single?.key?.Count == 0)
                                {
                                    keyBytes[0] = 85;
                                }
                                else
                                {
                                    bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                    bindingSetFlag = true;
                                    ReadButtonSingleActivator(ref bindings, btn, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    ReadButtonOtherActivators(ref bindings, btn, button, curButtonDescription);
                                }
                            }
                        }
                        else
                        {
                            // Every other button is matched by the decimal text of its enum value;
                            // with no match nothing is read, and the tail builds the default
                            // binding.
                            if (currNode.button.Exists(x => x.id == ((ushort)curButtonDescription.Button).ToString()))
                            {
                                var btn = currNode.button.Find(x => x.id == ((ushort)curButtonDescription.Button).ToString());
                                // Only the first single-activator rumble entry is read.
                                if (btn.mapping.activators?.single?.rumble?.Count > 0)
                                {
                                    ReadRumble(btn.mapping.activators.single.rumble[0], ref hardwareRemapFlag, ref rumbleDuration, ref rumbleLeft, ref rumbleRight, ref triggerLeft, ref triggerRight);
                                }
                                // currHardwareRemap takes the remap from the node, and
                                // IsHardwareRemap below compares it with the description.
                                currHardwareRemap = ReadButtonHardwareRemap(curButtonDescription, btn, mainBinding);
                                bindingDescription = btn.mapping.description;

                                // Same disable_copying rule as everywhere else.
                                if (btn.mapping.disable_copying == true && btn.mapping.activators?.single?.key?.Count == 0)
                                {
                                    keyBytes[0] = 85;
                                }
                                else
                                {
                                    // The binding must exist before the helpers fill its single
                                    // and other activators.
                                    bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                                    bindingSetFlag = true;
                                    ReadButtonSingleActivator(ref bindings, btn, button, curButtonDescription, currHardwareRemap, bindingDescription);
                                    ReadButtonOtherActivators(ref bindings, btn, button, curButtonDescription);
                                }
                            }
                        }
                    }
                    #region <<Conditions definition>>

                    // result is raised when the button has a real single key (non-zero and not
                    // 85), when IsHardwareRemap reports a remap, or when a binding built in this
                    // pass has any virtual mapping. For example, keyBytes[0] = 85 from
                    // disable_copying alone does not raise it. The bindingSetFlag test keeps the
                    // virtual-mapping check on bindings built above, since the tail builds its
                    // binding only after this check.
                    if(
                        (
                            keyBytes[0] != 0 &&
                            keyBytes[0] != 85
                        ) ||
                        IsHardwareRemap(curButtonDescription, currHardwareRemap) || 
                        (
                            bindingSetFlag &&
                            bindings[button].IsAnyActivatorVirtualMappingPresent
                        )
                    )
                    {
                        result = true;
                    }

                    #endregion

                    #region <<Binding set actions>>

                    // When no branch built a binding, the tail builds one from keyBytes. A
                    // non-zero slot 0 with a zero slot 1 becomes a plain single key; any other
                    // case becomes a one-time macro of key-down presses, and the single key index
                    // becomes 0.
                    if (!bindingSetFlag)
                    {
                        MacroSequence macroSequence = null;

                        bool turboFlag = false;
                        bool toggleFlag = false;
                        int macroRepeatCount = 1;
                        int macroRepeatLoopDelay = 0;
                        int macroRepeatMacroeDelay = 0;
                        // A second key means a macro, so the single key is cleared. For example,
                        // keyBytes {4, 7, 0, 0} gives singleKey 0 and a two-key macro, while {4,
                        // 0, 0, 0} gives singleKey 4 and no macro.
                        byte singleKey = keyBytes[0];

                        if (keyBytes[1] != 0)
                        {
                            singleKey = 0;
                        }

                        // This also covers all-zero keyBytes, which produce a macro with no keys.
                        if (singleKey == 0)
                        {
                            // Onetime stays unless repeatMode is set; the conversion also fills
                            // the turbo, toggle, repeat count and delay values through its ref
                            // parameters.
                            var macroSequenceType = Enums.MacroSequenceType.Onetime;
                            
                            if (repeatMode != "")
                            {
                                macroSequenceType = ConvertToMacroSequenceType(repeatMode, repeatTurboValue, repeatToggleValue, repeatLoopDelayValue, ref turboFlag, ref toggleFlag, ref macroRepeatCount, ref macroRepeatLoopDelay, ref macroRepeatMacroeDelay);
                            }

                            // The macro belongs to this button's Single activator, the same
                            // activator type the binding below uses.
                            macroSequence = new MacroSequence(button, macroSequenceType, Enums.ActivatorType.Single);

                            // Zero slots are skipped rather than ending the loop. For example, {0,
                            // 4, 0, 7} adds two key-down entries, for 4 and then 7, and no key-up
                            // entries are added.
                            for (var keyIndex = 0; keyIndex < 4; keyIndex++)
                            {
                                if (keyBytes[keyIndex] != 0)
                                {
                                    macroSequence.Add(new MacroKeyBinding(macroSequence, keyBytes[keyIndex], MacroKeyType.Down));
                                }
                            }

                            // The repeat values are scaled by 10 on the way in; a loop delay of
                            // 20, for example, becomes a RepeatInterval of 200.
                            macroSequence.RepeatCount = macroRepeatCount;
                            macroSequence.RepeatInterval = macroRepeatLoopDelay * 10;

                            // The per-key delay is applied only when a loop-delay string is
                            // present. For example, 50 becomes 500, while 51 leaves
                            // KeyDelaySilentChange unchanged.
                            if (!string.IsNullOrEmpty(repeatLoopDelayValue) && macroRepeatMacroeDelay <= 50) //50 - is max value
                            {
                                macroSequence.KeyDelaySilentChange = macroRepeatMacroeDelay * 10;
                            }

                            // This is cleared only after the keys and the repeat settings have all
                            // been filled in.
                            macroSequence.SupressOnCollectionChanged = false;
                        }

                        // Replaces any binding already stored for this button. macroSequence is
                        // null for a plain single key, and singleKey selects the key scan code by
                        // index, which is 0 when a macro is used.
                        bindings[button] = new XBBinding(bindings, curButtonDescription, currHardwareRemap);
                        bindings[button].ActivatorXBBindingDictionary[Enums.ActivatorType.Single] = new ActivatorXBBinding(curButtonDescription.Button, Enums.ActivatorType.Single, macroSequence, KeyScanCodeV2.GetKeyScanCodeByIndex(singleKey), bindingDescription);
                        // Turbo and toggle are written both through the Set methods and to the
                        // ForCompiler fields; both stay false unless ConvertToMacroSequenceType
                        // set them.
                        bindings[button].SingleActivator.SetIsTurboLocal(turboFlag);
                        bindings[button].SingleActivator.SetIsToggleLocal(toggleFlag);
                        bindings[button].SingleActivator.turboFlagForCompiler = turboFlag;
                        bindings[button].SingleActivator.toggleFlagForCompiler = toggleFlag;
                    }

                    // bindings[button] always exists at this point, because either a branch built
                    // it with bindingSetFlag set or the block above just did.
                    if (hardwareRemapFlag)
                    {
                        // A channel counts as on only when its speed is between 1 and 100. For
                        // example, rumbleLeft 0 or 150 gives false, and 60 gives true. The raw
                        // speeds below are stored unchanged even when they are out of that range.
                        bindings[button].SingleActivator.SetIsRumbleLocal(
                            !(rumbleLeft == 0 || rumbleLeft > 100),
                            !(rumbleRight == 0 || rumbleRight > 100),
                            !(triggerLeft == 0 || triggerLeft > 100),
                            !(triggerRight == 0 || triggerRight > 100)
                        );
                        // The duration is multiplied by 10 and narrowed to ushort, so 25 becomes
                        // 250; only values up to 6553 fit within the ushort range after scaling.
                        bindings[button].SingleActivator.RumbleDuration = (ushort)(rumbleDuration * 10);
                        bindings[button].SingleActivator.RumbleLeftMotorSpeed = rumbleLeft;
                        bindings[button].SingleActivator.RumbleRightMotorSpeed = rumbleRight;
                        bindings[button].SingleActivator.RumbleLeftTriggerSpeed = triggerLeft;
                        bindings[button].SingleActivator.RumbleRightTriggerSpeed = triggerRight;
                    }
                    #endregion 
                }
            }

            // After the loop, each stick's XML node adjusts its directional group; a stick missing
            // from the XML only gets a default response curve.
            var leftStick = GetStick(currNode, reWASDConfigXML_2_1.stickName.left);

            if (leftStick != null)
            {
                // The stick is unmapped only when both axes are present and both hardware ids are
                // "unmap"; a single unmapped axis has no effect here.
                var xAxis = GetStickAxis(leftStick, reWASDConfigXML_2_1.axisName.x);
                var yAxis = GetStickAxis(leftStick, reWASDConfigXML_2_1.axisName.y);
                if (xAxis != null && yAxis != null)
                {
                    if (xAxis.mapping.hardware.id == "unmap" && yAxis.mapping.hardware.id == "unmap")
                    {
                        bindings.LeftStickDirectionalGroup.Unmap(); 
                        result = true;
                    }
                }

                // The deflection read from the XML is wrapped here and stored as the stick's
                // Sensitivity below, whether or not it is custom.
                var deflection = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(GetStickDeflection(leftStick));

                // A first horizontal point with non-zero travel and a new value of 0 becomes a
                // hardware deadzone with that travel as XLow. For example, travel 12 with value 0
                // gives XLow 12, while travel 0 leaves the group unchanged.
                if(deflection.HorizontalPoint[0].TravelDistance != 0 && deflection.HorizontalPoint[0].NewValue == 0)
                {
                    bindings.LeftStickDirectionalGroup.XLow = Convert.ToUInt16(deflection.HorizontalPoint[0].TravelDistance);
                    bindings.LeftStickDirectionalGroup.IsHardwareDeadzone = true;
                    result = true;
                }

                // Read again into a local because IsStickCurveDeflectionCustom takes it by ref. A
                // custom curve only raises result; the curve itself is stored on the line after
                // the check.
                var curveDeflection = GetStickDeflection(leftStick);
                if (XBUtils.IsStickCurveDeflectionCustom(ref curveDeflection))
                {
                    result = true;
                }
                bindings.LeftStickDirectionalGroup.Sensitivity = deflection;

                // An empty value keeps the global sensitivity. Convert.ToUInt16 throws on text
                // that is not a whole number from 0 to 65535. A value is applied only if it
                // differs from the global one and lies between 1 and 32, so 0 or 40, for example,
                // are ignored.
                if (!string.IsNullOrEmpty(leftStick.mouse_sensitivity.value))
                {
                    ushort mouseSens = Convert.ToUInt16(leftStick.mouse_sensitivity.value);
                    if (
                        mouseSens != bindings.LeftStickDirectionalGroup.GlobalMouseSensitivity &&
                        mouseSens > 0 &&
                        mouseSens <= 32
                       )
                    {
                        // Setting the per-stick value and clearing the global flag go together and
                        // override the default set before the loop.
                        bindings.LeftStickDirectionalGroup.MouseSensitivity = mouseSens;
                        bindings.LeftStickDirectionalGroup.IsUseGlobalMouseSensitivity = false;
                    }
                }
            }
            else
            {
                // Without a left stick node, the group gets a blank deflection filled with the
                // default curve, so Sensitivity is always set and result is left unchanged.
                DiscSwift.JALRALIA_GAMEPAD_STICK_DEFLECTION deflection = DiscSwift.JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                XBUtils.SetStickCurveDeflectionDefault(ref deflection);
                JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE nDeflection = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(deflection);
                bindings.LeftStickDirectionalGroup.Sensitivity = nDeflection;
            }

            // The right stick goes through the same unmap, deadzone, curve and sensitivity steps
            // as the left.
            var rightStick = GetStick(currNode, reWASDConfigXML_2_1.stickName.right);

            if (rightStick != null)
            {
                var xAxis = GetStickAxis(rightStick, reWASDConfigXML_2_1.axisName.x);
                var yAxis = GetStickAxis(rightStick, reWASDConfigXML_2_1.axisName.y);
                if (xAxis != null && yAxis != null)
                {
                    // Both right-stick axes must be "unmap" for the group to be unmapped.
                    if (xAxis.mapping.hardware.id == "unmap" && yAxis.mapping.hardware.id == "unmap")
                    {
                        bindings.RightStickDirectionalGroup.Unmap();
                        result = true;
                    }
                }

                var deflection = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(GetStickDeflection(rightStick));

                // Same deadzone rule: non-zero travel with a new value of 0 on the first
                // horizontal point.
                if (deflection.HorizontalPoint[0].TravelDistance != 0 && deflection.HorizontalPoint[0].NewValue == 0)
                {
                    bindings.RightStickDirectionalGroup.XLow = Convert.ToUInt16(deflection.HorizontalPoint[0].TravelDistance);
                    bindings.RightStickDirectionalGroup.IsHardwareDeadzone = true;
                    result = true;
                }

                var curveDeflection = GetStickDeflection(rightStick);
                // A custom right-stick curve raises result; the curve is stored a few lines below
                // either way.
                if (XBUtils.IsStickCurveDeflectionCustom(ref curveDeflection))
                {
                    result = true;
                }

                bindings.RightStickDirectionalGroup.Sensitivity = deflection;

                if (!string.IsNullOrEmpty(rightStick.mouse_sensitivity.value))
                {
                    // Throws on non-numeric text; a value is applied only if it is between 1 and
                    // 32 and differs from the global sensitivity.
                    ushort mouseSens = Convert.ToUInt16(rightStick.mouse_sensitivity.value);
                    if (
                        mouseSens != bindings.RightStickDirectionalGroup.GlobalMouseSensitivity &&
                        mouseSens > 0 &&
                        mouseSens <= 32
                       )
                    {
                        bindings.RightStickDirectionalGroup.MouseSensitivity = mouseSens;
                        bindings.RightStickDirectionalGroup.IsUseGlobalMouseSensitivity = false;
                    }
                }
            }
            else
            {
                // A missing right stick node gets the default curve, as the left does.
                DiscSwift.JALRALIA_GAMEPAD_STICK_DEFLECTION deflection = DiscSwift.JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                XBUtils.SetStickCurveDeflectionDefault(ref deflection);
                JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE nDeflection = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(deflection);
                bindings.RightStickDirectionalGroup.Sensitivity = nDeflection;
            }

            // Axis remaps are checked after the unmap and curve steps, and GetStickAxis is called
            // here with a third argument of false. Each recognised hardware id rewrites both
            // directions of that axis and raises result; any other id leaves the directions
            // unchanged.
            if (leftStick != null)
            {
                var yAxis = GetStickAxis(leftStick, reWASDConfigXML_2_1.axisName.y, false);

                if (yAxis != null)
                {
                    // Left Y inverted: up goes to left-stick down, and down goes to left-stick up.
                    if (yAxis.mapping.hardware.id == GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_1.stickAxisMappingHardwareIdList.stick_left_invert_y))
                    {
                        bindings.LeftStickDirectionalGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickDown;
                        bindings.LeftStickDirectionalGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickUp;
                        result = true;
                    }
                    // Left Y driven from the right stick's Y axis, keeping the same direction.
                    if (yAxis.mapping.hardware.id == GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_1.stickAxisMappingHardwareIdList.stick_right_y))
                    {
                        bindings.LeftStickDirectionalGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.RightStickUp;
                        bindings.LeftStickDirectionalGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.RightStickDown;
                        result = true;
                    }
                    // Left Y driven from the right stick's Y axis, inverted.
                    if (yAxis.mapping.hardware.id == GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_1.stickAxisMappingHardwareIdList.stick_right_invert_y))
                    {
                        bindings.LeftStickDirectionalGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.RightStickDown;
                        bindings.LeftStickDirectionalGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.RightStickUp;
                        result = true;
                    }
                }

                // The same three cases for the left stick's X axis, applied to its left and right
                // directions.
                var xAxis = GetStickAxis(leftStick, reWASDConfigXML_2_1.axisName.x, false);

                if (xAxis != null)
                {
                    // Left X inverted: left goes to left-stick right, and right goes to left-stick
                    // left.
                    if (xAxis.mapping.hardware.id == GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_1.stickAxisMappingHardwareIdList.stick_left_invert_x))
                    {
                        bindings.LeftStickDirectionalGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickRight;
                        bindings.LeftStickDirectionalGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickLeft;
                        result = true;
                    }
                    // Left X driven from the right stick's X axis.
                    if (xAxis.mapping.hardware.id == GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_1.stickAxisMappingHardwareIdList.stick_right_x))
                    {
                        bindings.LeftStickDirectionalGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.RightStickLeft;
                        bindings.LeftStickDirectionalGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.RightStickRight;
                        result = true;
                    }
                    // Left X driven from the right stick's X axis, inverted.
                    if (xAxis.mapping.hardware.id == GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_1.stickAxisMappingHardwareIdList.stick_right_invert_x))
                    {
                        bindings.LeftStickDirectionalGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.RightStickRight;
                        bindings.LeftStickDirectionalGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.RightStickLeft;
                        result = true;
                    }
                }
            }
            // The right stick mirrors these checks, using its own invert ids and the left stick as
            // the source for swaps.
            if (rightStick != null)
            {
                var yAxis = GetStickAxis(rightStick, reWASDConfigXML_2_1.axisName.y, false);

                if (yAxis != null)
                {
                    // Right Y inverted: up goes to right-stick down, and down goes to right-stick
                    // up.
                    if (yAxis.mapping.hardware.id == GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_1.stickAxisMappingHardwareIdList.stick_right_invert_y))
                    {
                        bindings.RightStickDirectionalGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.RightStickDown;
                        bindings.RightStickDirectionalGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.RightStickUp;
                        result = true;
                    }
                    // Right Y driven from the left stick's Y axis.
                    if (yAxis.mapping.hardware.id == GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_1.stickAxisMappingHardwareIdList.stick_left_y))
                    {
                        bindings.RightStickDirectionalGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickUp;
                        bindings.RightStickDirectionalGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickDown;
                        result = true;
                    }
                    // Right Y driven from the left stick's Y axis, inverted.
                    if (yAxis.mapping.hardware.id == GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_1.stickAxisMappingHardwareIdList.stick_left_invert_y))
                    {
                        bindings.RightStickDirectionalGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickDown;
                        bindings.RightStickDirectionalGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickUp;
                        result = true;
                    }
                }

                // The same three cases for the right stick's X axis.
                var xAxis = GetStickAxis(rightStick, reWASDConfigXML_2_1.axisName.x, false);

                if (xAxis != null)
                {
                    // Right X inverted: left goes to right-stick right, and right goes to
                    // right-stick left.
                    if (xAxis.mapping.hardware.id == GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_1.stickAxisMappingHardwareIdList.stick_right_invert_x))
                    {
                        bindings.RightStickDirectionalGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.RightStickRight;
                        bindings.RightStickDirectionalGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.RightStickLeft;
                        result = true;
                    }
                    // Right X driven from the left stick's X axis.
                    if (xAxis.mapping.hardware.id == GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_1.stickAxisMappingHardwareIdList.stick_left_x))
                    {
                        bindings.RightStickDirectionalGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickLeft;
                        bindings.RightStickDirectionalGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickRight;
                        result = true;
                    }
                    // Right X driven from the left stick's X axis, inverted.
                    if (xAxis.mapping.hardware.id == GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_1.stickAxisMappingHardwareIdList.stick_left_invert_x))
                    {
                        bindings.RightStickDirectionalGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickRight;
                        bindings.RightStickDirectionalGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickLeft;
                        result = true;
                    }
                }
            }

            // true if any button or stick step above raised it; a section with nothing beyond
            // empty defaults returns false.
            return result;
        }

    }

}
