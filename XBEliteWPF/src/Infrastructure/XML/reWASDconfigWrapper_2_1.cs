/*
 * Converts stick curves, stick and trigger zone thresholds, activator entries and analog key names
 * between the XML configuration model and in-memory values. The Fill methods write with
 * find-or-create accessors, so any missing stick, trigger or zone node is added before it is
 * filled. The Get methods read with createIfNotExist set to false, so reading never adds nodes and
 * leaves entries unchanged when data is absent. The threshold array has one shared layout: 0 to 2
 * for the left stick, 3 to 5 for the right stick, 6 to 8 for the left trigger, 9 to 11 for the
 * right trigger, and 12 to 17 for the stick y values. Activator entries are matched by their order
 * number written as text, and GetNodeValue reads one element's text straight from a file.
 */
namespace XBEliteWPF.Infrastructure.XML
{
    using reWASDConfiguration;
    using reWASDConfigXML_2_1;
    using reWASDMapping.KeyScanCodes;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Xml;
    using XBEliteWPF.Screens;
    using XBEliteWPF.Utils;
    using XBEliteWPF.Utils.Unmanaged;
    using XBEliteWPF.Utils.Wrappers;
    using XBEliteWPF.Utils.XBUtil;
    using XBEliteWPF.UtilsXML;

    public partial class reWASDconfigWrapper_2_1
    {
        #region Private methods for writing stick deflection point, stick threshold zones, trigger threshold zones, stickAxis, stickDirection, digitalKeyScanCode, analogKeyScanCode, amplitude of rumble
        /// <summary>
        /// Writes a four-point deflection curve for one stick into its horizontal and vertical
        /// curve lists, as string points keyed by ids "1" to "4". The input holds four
        /// (TravelDistance, NewValue) pairs per axis at indexes 0 to 3. Depending on which pairs
        /// coincide, the curve is stored with two, three or four ids.
        /// </summary>
        private void FillStickDeflection(stick currStick, JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE stickDeflection)
        {
            // Ids 1 and 2 are created in both axes before any branch, so every path below can fill
            // them. A new point carries only its id until it is filled.
            if (currStick.curves.horizontal.Exists(x => x.id == "1") == false)
            {
                currStick.curves.horizontal.Add(new point() { id = "1" });
            }

            if (currStick.curves.horizontal.Exists(x => x.id == "2") == false)
            {
                currStick.curves.horizontal.Add(new point() { id = "2" });
            }

            if (currStick.curves.vertical.Exists(x => x.id == "1") == false)
            {
                currStick.curves.vertical.Add(new point() { id = "1" });
            }

            if (currStick.curves.vertical.Exists(x => x.id == "2") == false)
            {
                currStick.curves.vertical.Add(new point() { id = "2" });
            }

            // Neither travel nor value may decrease from one index to the next in either axis,
            // though equal neighbours are allowed. For example, horizontal travel 9000 at index 1
            // and 8000 at index 2 fails the check at i = 1.
            for (int i = 0; i < 3; i++)
            {
                if (stickDeflection.HorizontalPoint[i].TravelDistance > stickDeflection.HorizontalPoint[i + 1].TravelDistance
                    || stickDeflection.HorizontalPoint[i].NewValue > stickDeflection.HorizontalPoint[i + 1].NewValue
                    || stickDeflection.VerticalPoint[i].TravelDistance > stickDeflection.VerticalPoint[i + 1].TravelDistance
                    || stickDeflection.VerticalPoint[i].NewValue > stickDeflection.VerticalPoint[i + 1].NewValue)
                {
                    // On the first failing pair the whole input is replaced by a fixed curve and
                    // the loop stops. Traced: horizontal 0 and 1 become travel 8190 with value
                    // 8195, and horizontal 2 and 3 become travel 24575 with value 24575. That data
                    // then meets the two-point branch below.
                    stickDeflection.HorizontalPoint[0].TravelDistance = 8190;
                    stickDeflection.HorizontalPoint[0].NewValue = 8195;
                    stickDeflection.HorizontalPoint[1] = stickDeflection.HorizontalPoint[0];
                    stickDeflection.HorizontalPoint[2].TravelDistance = 24575;
                    stickDeflection.HorizontalPoint[2].NewValue = 24575;
                    stickDeflection.HorizontalPoint[3] = stickDeflection.HorizontalPoint[2];

                    // The vertical axis is not rebuilt separately; it takes horizontal indexes 0
                    // to 3, so after a reset both axes hold the same curve.
                    stickDeflection.VerticalPoint[0] = stickDeflection.HorizontalPoint[0];
                    stickDeflection.VerticalPoint[1] = stickDeflection.HorizontalPoint[1];
                    stickDeflection.VerticalPoint[2] = stickDeflection.HorizontalPoint[2];
                    stickDeflection.VerticalPoint[3] = stickDeflection.HorizontalPoint[3];
                    break;
                }
            }

            // Ids 1 and 2 were ensured above, so these lookups find a point. Only ids 3 and 4 can
            // come back null further down.
            point horizontalPoint1 = currStick.curves.horizontal.Find(x => x.id == "1");
            point verticalPoint1 = currStick.curves.vertical.Find(x => x.id == "1");
            point horizontalPoint2 = currStick.curves.horizontal.Find(x => x.id == "2");
            point verticalPoint2 = currStick.curves.vertical.Find(x => x.id == "2");

            // The branch is chosen from the horizontal axis only. When index 0 equals index 1 and
            // index 2 equals index 3, in both travel and value, the curve has two distinct points:
            // id 1 gets index 0 and id 2 gets index 2. Example: travel 1000, 1000, 20000, 20000
            // stores id 1 with travel "1000" and id 2 with travel "20000".
            if (stickDeflection.HorizontalPoint[0].TravelDistance == stickDeflection.HorizontalPoint[1].TravelDistance
                && stickDeflection.HorizontalPoint[0].NewValue == stickDeflection.HorizontalPoint[1].NewValue
                && stickDeflection.HorizontalPoint[2].TravelDistance == stickDeflection.HorizontalPoint[3].TravelDistance
                && stickDeflection.HorizontalPoint[2].NewValue == stickDeflection.HorizontalPoint[3].NewValue)
            {
                //  no middle curve section
                if (horizontalPoint1 != null)
                {
                    horizontalPoint1.value = stickDeflection.HorizontalPoint[0].NewValue.ToString();
                    horizontalPoint1.travel = stickDeflection.HorizontalPoint[0].TravelDistance.ToString();
                }

                if (verticalPoint1 != null)
                {
                    verticalPoint1.value = stickDeflection.VerticalPoint[0].NewValue.ToString();
                    verticalPoint1.travel = stickDeflection.VerticalPoint[0].TravelDistance.ToString();
                }

                if (horizontalPoint2 != null)
                {
                    horizontalPoint2.value = stickDeflection.HorizontalPoint[2].NewValue.ToString();
                    horizontalPoint2.travel = stickDeflection.HorizontalPoint[2].TravelDistance.ToString();
                }

                if (verticalPoint2 != null)
                {
                    verticalPoint2.value = stickDeflection.VerticalPoint[2].NewValue.ToString();
                    verticalPoint2.travel = stickDeflection.VerticalPoint[2].TravelDistance.ToString();
                }
                // On this path, points with ids 3 or 4 that the stick already has are neither
                // written nor removed.
                return;
            }
            else if (stickDeflection.HorizontalPoint[0].TravelDistance != stickDeflection.HorizontalPoint[1].TravelDistance
                && stickDeflection.HorizontalPoint[0].NewValue != stickDeflection.HorizontalPoint[1].NewValue
                && stickDeflection.HorizontalPoint[1].TravelDistance == stickDeflection.HorizontalPoint[2].TravelDistance
                && stickDeflection.HorizontalPoint[1].NewValue == stickDeflection.HorizontalPoint[2].NewValue
                && stickDeflection.HorizontalPoint[2].TravelDistance == stickDeflection.HorizontalPoint[3].TravelDistance
                && stickDeflection.HorizontalPoint[2].NewValue == stickDeflection.HorizontalPoint[3].NewValue)
            {
                //  only left middle curve section
                if (horizontalPoint1 != null)
                {
                    // This branch is taken when horizontal index 0 differs from index 1 in travel
                    // and value, while indexes 1, 2 and 3 are all equal. Example: travel 1000,
                    // 5000, 5000, 5000 with values 2000, 6000, 6000, 6000 stores id 1 as travel
                    // "1000" and id 2 as travel "5000" taken from index 2.
                    horizontalPoint1.value = stickDeflection.HorizontalPoint[0].NewValue.ToString();
                    horizontalPoint1.travel = stickDeflection.HorizontalPoint[0].TravelDistance.ToString();
                }

                if (verticalPoint1 != null)
                {
                    verticalPoint1.value = stickDeflection.VerticalPoint[0].NewValue.ToString();
                    verticalPoint1.travel = stickDeflection.VerticalPoint[0].TravelDistance.ToString();
                }

                if (horizontalPoint2 != null)
                {
                    horizontalPoint2.value = stickDeflection.HorizontalPoint[2].NewValue.ToString();
                    horizontalPoint2.travel = stickDeflection.HorizontalPoint[2].TravelDistance.ToString();
                }

                if (verticalPoint2 != null)
                {
                    verticalPoint2.value = stickDeflection.VerticalPoint[2].NewValue.ToString();
                    verticalPoint2.travel = stickDeflection.VerticalPoint[2].TravelDistance.ToString();
                }

                // After the ids are written, horizontal index 1 is set from index 0, and vertical
                // index 1 from that horizontal index 1. The XML points written above are not
                // changed by this.
                stickDeflection.HorizontalPoint[1] = stickDeflection.HorizontalPoint[0];
                stickDeflection.VerticalPoint[1] = stickDeflection.HorizontalPoint[1];
                return;
            }

            // Every other input is stored as a full curve, so id 3 is added in both axes to hold
            // index 2.
            if (currStick.curves.horizontal.Exists(x => x.id == "3") == false)
            {
                currStick.curves.horizontal.Add(new point() { id = "3" });
            }

            if (currStick.curves.vertical.Exists(x => x.id == "3") == false)
            {
                currStick.curves.vertical.Add(new point() { id = "3" });
            }

            // Id 4 is added only when one of these comparisons finds index 3 different from index
            // 2. If it is not added and no id 4 exists already, the lookup below returns null and
            // index 3 is not written.
            if (stickDeflection.HorizontalPoint[3].TravelDistance != stickDeflection.HorizontalPoint[2].TravelDistance
                || stickDeflection.HorizontalPoint[3].NewValue != stickDeflection.HorizontalPoint[2].NewValue
                || stickDeflection.VerticalPoint[3].TravelDistance != stickDeflection.HorizontalPoint[2].TravelDistance
                || stickDeflection.VerticalPoint[3].NewValue != stickDeflection.VerticalPoint[2].NewValue)
            {
                if (currStick.curves.horizontal.Exists(x => x.id == "4") == false)
                {
                    currStick.curves.horizontal.Add(new point() { id = "4" });
                }

                if (currStick.curves.vertical.Exists(x => x.id == "4") == false)
                {
                    currStick.curves.vertical.Add(new point() { id = "4" });
                }
            }

            point horizontalPoint3 = currStick.curves.horizontal.Find(x => x.id == "3");
            point verticalPoint3 = currStick.curves.vertical.Find(x => x.id == "3");
            point horizontalPoint4 = currStick.curves.horizontal.Find(x => x.id == "4");
            point verticalPoint4 = currStick.curves.vertical.Find(x => x.id == "4");

            // In the full case id n receives index n − 1, unlike the two-point branches where id 2
            // holds index 2. Example: travel 1000, 5000, 20000, 30000 stores ids 1 to 4 with
            // travel "1000", "5000", "20000" and "30000".
            if (horizontalPoint1 != null)
            {
                horizontalPoint1.value = stickDeflection.HorizontalPoint[0].NewValue.ToString();
                horizontalPoint1.travel = stickDeflection.HorizontalPoint[0].TravelDistance.ToString();
            }

            if (verticalPoint1 != null)
            {
                verticalPoint1.value = stickDeflection.VerticalPoint[0].NewValue.ToString();
                verticalPoint1.travel = stickDeflection.VerticalPoint[0].TravelDistance.ToString();
            }

            if (horizontalPoint2 != null)
            {
                horizontalPoint2.value = stickDeflection.HorizontalPoint[1].NewValue.ToString();
                horizontalPoint2.travel = stickDeflection.HorizontalPoint[1].TravelDistance.ToString();
            }

            if (verticalPoint2 != null)
            {
                verticalPoint2.value = stickDeflection.VerticalPoint[1].NewValue.ToString();
                verticalPoint2.travel = stickDeflection.VerticalPoint[1].TravelDistance.ToString();
            }

            if (horizontalPoint3 != null)
            {
                horizontalPoint3.value = stickDeflection.HorizontalPoint[2].NewValue.ToString();
                horizontalPoint3.travel = stickDeflection.HorizontalPoint[2].TravelDistance.ToString();
            }

            if (verticalPoint3 != null)
            {
                verticalPoint3.value = stickDeflection.VerticalPoint[2].NewValue.ToString();
                verticalPoint3.travel = stickDeflection.VerticalPoint[2].TravelDistance.ToString();
            }

            if (horizontalPoint4 != null)
            {
                horizontalPoint4.value = stickDeflection.HorizontalPoint[3].NewValue.ToString();
                horizontalPoint4.travel = stickDeflection.HorizontalPoint[3].TravelDistance.ToString();
            }

            if (verticalPoint4 != null)
            {
                verticalPoint4.value = stickDeflection.VerticalPoint[3].NewValue.ToString();
                verticalPoint4.travel = stickDeflection.VerticalPoint[3].TravelDistance.ToString();
            }
        }

        /// <summary>
        /// Writes the left stick's three thresholds into its low, med and high zones, creating the
        /// stick and zones when absent. Values come from indexes 0 to 2 and y values from 12 to 14,
        /// so the array needs at least 15 entries here.
        /// </summary>
        private void FillLeftStickZones(common currNode, UInt16[] thresholds)
        {
            stick currStick = GetStick(currNode, stickName.left);
            zone currZoneLow = GetStickZone(currStick, zoneName.low);
            currZoneLow.value = thresholds[0].ToString();
            zone currZoneMed = GetStickZone(currStick, zoneName.med);
            currZoneMed.value = thresholds[1].ToString();
            zone currZonHigh = GetStickZone(currStick, zoneName.high);
            currZonHigh.value = thresholds[2].ToString();

            // A y value is written only when it differs from the zone's value; otherwise it is
            // cleared to null, and GetStickZones reads null back as equal to the value. Example:
            // thresholds[0] = 3000 with thresholds[12] = 4000 stores y_value "4000", while 3000
            // and 3000 stores null.
            if (thresholds[0] != thresholds[12])
            {
                currZoneLow.y_value = thresholds[12].ToString();
            }
            else
            {
                currZoneLow.y_value = null;
            }

            if (thresholds[1] != thresholds[13])
            {
                currZoneMed.y_value = thresholds[13].ToString();
            }
            else
            {
                currZoneMed.y_value = null;
            }

            if (thresholds[2] != thresholds[14])
            {
                currZonHigh.y_value = thresholds[14].ToString();
            }
            else
            {
                currZonHigh.y_value = null;
            }
        }

        /// <summary>
        /// Uses the same scheme as the left stick, with values from indexes 3 to 5 and y values
        /// from 15 to 17, so the array needs at least 18 entries.
        /// </summary>
        private void FillRightStickZones(common currNode, UInt16[] thresholds)
        {
            stick currStick = GetStick(currNode, stickName.right);
            zone currZoneLow = GetStickZone(currStick, zoneName.low);
            currZoneLow.value = thresholds[3].ToString();
            zone currZoneMed = GetStickZone(currStick, zoneName.med);
            currZoneMed.value = thresholds[4].ToString();
            zone currZonHigh = GetStickZone(currStick, zoneName.high);
            currZonHigh.value = thresholds[5].ToString();

            if (thresholds[3] != thresholds[15])
            {
                currZoneLow.y_value = thresholds[15].ToString();
            }
            else
            {
                currZoneLow.y_value = null;
            }

            if (thresholds[4] != thresholds[16])
            {
                currZoneMed.y_value = thresholds[16].ToString();
            }
            else
            {
                currZoneMed.y_value = null;
            }

            if (thresholds[5] != thresholds[17])
            {
                currZonHigh.y_value = thresholds[17].ToString();
            }
            else
            {
                currZonHigh.y_value = null;
            }
        }

        /// <summary>
        /// Reads stick zones back into the threshold array, reversing the two stick fill methods. A
        /// missing stick leaves its six entries as they were, and a missing or empty value leaves
        /// that entry unchanged. Convert.ToUInt16 throws on text that is not a whole number from 0
        /// to 65535.
        /// </summary>
        private void GetStickZones(common currNode, ref UInt16[] thresholds)
        {
            stick leftStick = GetStick(currNode, stickName.left, false);
            if (leftStick != null)
            {
                zone lowZone = GetStickZone(leftStick, zoneName.low, false);
                if ((lowZone?.value != null) && (string.IsNullOrEmpty(lowZone?.value) == false))
                {
                    thresholds[0] = Convert.ToUInt16(lowZone?.value);
                }

                // An absent or empty y value makes the y entry equal the value entry, matching how
                // the fill methods drop a y value that equals the value. If the value was absent
                // too, the y entry copies whatever index 0 already held.
                if ((lowZone?.y_value != null) && (string.IsNullOrEmpty(lowZone?.y_value) == false))
                {
                    thresholds[12] = Convert.ToUInt16(lowZone?.y_value);
                }
                else
                {
                    thresholds[12] = thresholds[0];
                }

                zone medZone = GetStickZone(leftStick, zoneName.med, false);
                if ((medZone?.value != null) && (string.IsNullOrEmpty(medZone?.value) == false))
                {
                    thresholds[1] = Convert.ToUInt16(medZone?.value);
                }

                if ((medZone?.y_value != null) && (string.IsNullOrEmpty(medZone?.y_value) == false))
                {
                    thresholds[13] = Convert.ToUInt16(medZone?.y_value);
                }
                else
                {
                    thresholds[13] = thresholds[1];
                }

                zone highZone = GetStickZone(leftStick, zoneName.high, false);
                if ((highZone?.value != null) && (string.IsNullOrEmpty(highZone?.value) == false))
                {
                    thresholds[2] = Convert.ToUInt16(highZone?.value);
                }

                if ((highZone?.y_value != null) && (string.IsNullOrEmpty(highZone?.y_value) == false))
                {
                    thresholds[14] = Convert.ToUInt16(highZone?.y_value);
                }
                else
                {
                    thresholds[14] = thresholds[2];
                }
            }

            // The right stick follows the same rules, with value entries 3 to 5 and y entries 15
            // to 17.
            stick rightStick = GetStick(currNode, stickName.right, false);
            if (rightStick != null)
            {
                zone lowZone = GetStickZone(rightStick, zoneName.low, false);
                if ((lowZone?.value != null) && (string.IsNullOrEmpty(lowZone?.value) == false))
                {
                    thresholds[3] = Convert.ToUInt16(lowZone?.value);
                }

                if ((lowZone?.y_value != null) && (string.IsNullOrEmpty(lowZone?.y_value) == false))
                {
                    thresholds[15] = Convert.ToUInt16(lowZone?.y_value);
                }
                else
                {
                    thresholds[15] = thresholds[3];
                }

                zone medZone = GetStickZone(rightStick, zoneName.med, false);
                if ((medZone?.value != null) && (string.IsNullOrEmpty(medZone?.value) == false))
                {
                    thresholds[4] = Convert.ToUInt16(medZone?.value);
                }

                if ((medZone?.y_value != null) && (string.IsNullOrEmpty(medZone?.y_value) == false))
                {
                    thresholds[16] = Convert.ToUInt16(medZone?.y_value);
                }
                else
                {
                    thresholds[16] = thresholds[4];
                }

                zone highZone = GetStickZone(rightStick, zoneName.high, false);
                if ((highZone?.value != null) && (string.IsNullOrEmpty(highZone?.value) == false))
                {
                    thresholds[5] = Convert.ToUInt16(highZone?.value);
                }

                if ((highZone?.y_value != null) && (string.IsNullOrEmpty(highZone?.y_value) == false))
                {
                    thresholds[17] = Convert.ToUInt16(highZone?.y_value);
                }
                else
                {
                    thresholds[17] = thresholds[5];
                }
            }
        }

        /// <summary>
        /// Left trigger zones take indexes 6 to 8 for low, med and high. Triggers have no y values,
        /// and the trigger and its zones are created when absent.
        /// </summary>
        private void FillLeftTriggerZones(common currNode, UInt16[] thresholds)
        {
            trigger currTrigger = GetTrigger(currNode, triggerName.left);
            zone currZoneLow = GetTriggerZone(currTrigger, zoneName.low);
            currZoneLow.value = thresholds[6].ToString();
            zone currZoneMed = GetTriggerZone(currTrigger, zoneName.med);
            currZoneMed.value = thresholds[7].ToString();
            zone currZonHigh = GetTriggerZone(currTrigger, zoneName.high);
            currZonHigh.value = thresholds[8].ToString();
        }

        /// <summary>
        /// Right trigger zones take indexes 9 to 11, with the same create-when-absent rule.
        /// </summary>
        private void FillRightTriggerZones(common currNode, UInt16[] thresholds)
        {
            trigger currTrigger = GetTrigger(currNode, triggerName.right);
            zone currZoneLow = GetTriggerZone(currTrigger, zoneName.low);
            currZoneLow.value = thresholds[9].ToString();
            zone currZoneMed = GetTriggerZone(currTrigger, zoneName.med);
            currZoneMed.value = thresholds[10].ToString();
            zone currZonHigh = GetTriggerZone(currTrigger, zoneName.high);
            currZonHigh.value = thresholds[11].ToString();
        }

        /// <summary>
        /// Fills indexes 6 to 11 from the node without creating anything. A missing trigger, a
        /// missing zone or an empty value leaves its entry unchanged, and text that is not a number
        /// or is out of range makes Convert.ToUInt16 throw.
        /// </summary>
        private void GetTriggerZones(common currNode, ref UInt16[] thresholds)
        {
            trigger leftTrigger = GetTrigger(currNode, triggerName.left, false);
            if (leftTrigger != null)
            {
                zone lowZone = GetTriggerZone(leftTrigger, zoneName.low, false);
                if ((lowZone?.value != null) && (string.IsNullOrEmpty(lowZone?.value) == false))
                {
                    thresholds[6] = Convert.ToUInt16(lowZone?.value);
                }

                zone medZone = GetTriggerZone(leftTrigger, zoneName.med, false);
                if ((medZone?.value != null) && (string.IsNullOrEmpty(medZone?.value) == false))
                {
                    thresholds[7] = Convert.ToUInt16(medZone?.value);
                }

                zone highZone = GetTriggerZone(leftTrigger, zoneName.high, false);
                if ((highZone?.value != null) && (string.IsNullOrEmpty(highZone?.value) == false))
                {
                    thresholds[8] = Convert.ToUInt16(highZone?.value);
                }
            }

            trigger rightTrigger = GetTrigger(currNode, triggerName.right, false);
            if (rightTrigger != null)
            {
                zone lowZone = GetTriggerZone(rightTrigger, zoneName.low, false);
                if ((lowZone?.value != null) && (string.IsNullOrEmpty(lowZone?.value) == false))
                {
                    thresholds[9] = Convert.ToUInt16(lowZone?.value);
                }

                zone medZone = GetTriggerZone(rightTrigger, zoneName.med, false);
                if ((medZone?.value != null) && (string.IsNullOrEmpty(medZone?.value) == false))
                {
                    thresholds[10] = Convert.ToUInt16(medZone?.value);
                }

                zone highZone = GetTriggerZone(rightTrigger, zoneName.high, false);
                if ((highZone?.value != null) && (string.IsNullOrEmpty(highZone?.value) == false))
                {
                    thresholds[11] = Convert.ToUInt16(highZone?.value);
                }
            }

        }

        /// <summary>
        /// Every lookup below has this find-or-create form. If no element has the key, a new
        /// element carrying only that key is appended and returned; with createIfNotExist set to
        /// false, null is returned instead. With duplicate keys, Find returns the first in list
        /// order. Button ids are compared as exact, case-sensitive strings.
        /// </summary>
        private button GetButton(common currNode, string strId, bool createIfNotExist = true)
        {
            if (currNode.button.Exists(x => x.id == strId) == false)
            {
                if (createIfNotExist)
                {
                    currNode.button.Add(new button() { id = strId });
                }
                else
                {
                    return null;
                }
            }
            return currNode.button.Find(x => x.id == strId);
        }

        /// <summary>
        /// Looks up a trigger by name with the same rule; readers pass false, so a missing trigger
        /// gives null rather than a new node.
        /// </summary>
        private trigger GetTrigger(common currNode, triggerName eTriggerName, bool createIfNotExist = true)
        {
            if (currNode.trigger.Exists(x => x.name == eTriggerName) == false)
            {
                if (createIfNotExist)
                {
                    currNode.trigger.Add(new trigger() { name = eTriggerName });
                }
                else
                {
                    return null;
                }
            }
            return currNode.trigger.Find(x => x.name == eTriggerName);
        }

        /// <summary>
        /// Looks up a zone by name within one trigger, with the same create-or-null rule.
        /// </summary>
        private zone GetTriggerZone(trigger currTrigger, zoneName eZoneName, bool createIfNotExist = true)
        {
            if (currTrigger.zones.Exists(x => x.name == eZoneName) == false)
            {
                if (createIfNotExist)
                {
                    currTrigger.zones.Add(new zone() { name = eZoneName });
                }
                else
                {
                    return null;
                }
            }
            return currTrigger.zones.Find(x => x.name == eZoneName);
        }

        /// <summary>
        /// Looks up a stick by name. The fill methods rely on the default true, so the stick node
        /// exists before its zones or curves are written.
        /// </summary>
        private stick GetStick(common currNode, stickName eStickName, bool createIfNotExist = true)
        {
            if (currNode.stick.Exists(x => x.name == eStickName) == false)
            {
                if (createIfNotExist)
                {
                    currNode.stick.Add(new stick() { name = eStickName });
                }
                else
                {
                    return null;
                }
            }
            return currNode.stick.Find(x => x.name == eStickName);
        }

        /// <summary>
        /// Looks up an axis by name in the stick's analog axis list.
        /// </summary>
        private stickAxis GetStickAxis(stick currStick, axisName eAxisName, bool createIfNotExist = true)
        {
            if (currStick.analog.axis.Exists(x => x.name == eAxisName) == false)
            {
                if (createIfNotExist)
                {
                    currStick.analog.axis.Add(new stickAxis() { name = eAxisName });
                }
                else
                {
                    return null;
                }
            }
            return currStick.analog.axis.Find(x => x.name == eAxisName);
        }

        /// <summary>
        /// Looks up a zone within one stick. Sticks and triggers use the same low, med and high
        /// names, but keep them in separate lists.
        /// </summary>
        private zone GetStickZone(stick currStick, zoneName eZoneName, bool createIfNotExist = true)
        {
            if (currStick.zones.Exists(x => x.name == eZoneName) == false)
            {
                if (createIfNotExist)
                {
                    currStick.zones.Add(new zone() { name = eZoneName });
                }
                else
                {
                    return null;
                }
            }
            return currStick.zones.Find(x => x.name == eZoneName);
        }

        /// <summary>
        /// Looks up a direction by name in the stick's analog direction list.
        /// </summary>
        private direction GetStickDirection(stick currStick, directionName eDirectionName, bool createIfNotExist = true)
        {
            if (currStick.analog.direction.Exists(x => x.name == eDirectionName) == false)
            {
                if (createIfNotExist)
                {
                    currStick.analog.direction.Add(new direction() { name = eDirectionName });
                }
                else
                {
                    return null;
                }
            }

            return currStick.analog.direction.Find(x => x.name == eDirectionName);
        }

        /// <summary>
        /// Returning reWASD digital key for the given KeyScanCode
        /// </summary>
        private bool GetDigitalMappingKeyString(KeyScanCodeV2 keyScanCode, ref string digitalMappingKeyString)
        {
            // Compares the name of each digitalMappingKeyList member, case-sensitively, with the
            // scan code's Description. On the first match the name goes into the ref argument and
            // true is returned. With no match the argument keeps its earlier value and the result
            // is false.
            foreach (digitalMappingKeyList value in Enum.GetValues(typeof(digitalMappingKeyList)))
            {
                if (value.ToString() == keyScanCode.Description)
                {
                    digitalMappingKeyString = value.ToString();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returning reWASD analog key for the given KeyScanCode
        /// </summary>
        private bool GetAnalogMappingKeyString(KeyScanCodeV2 keyScanCode, ref string analogMappingKeyString)
        {
            // Runs the same search over analogMappingKeyList, comparing with Description only.
            foreach (analogMappingKeyList value in Enum.GetValues(typeof(analogMappingKeyList)))
            {
                if (value.ToString() == keyScanCode.Description)
                {
                    analogMappingKeyString = value.ToString();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first amplitude with the given name, or null when the rumble is null, has no
        /// amplitudes, or has none with that name.
        /// </summary>
        private rumbleAmplitude GetRumbleAmplitude(rumble currRumble, rumbleAmplitudeName eRumbleAmplitudeName)
        {
            if ((currRumble == null) || (currRumble.amplitude.Count == 0))
            {
                return null;
            }
            return (currRumble?.amplitude.Find(x => x.name == eRumbleAmplitudeName));
        }
        #endregion

        /// <summary>
        /// Identical descriptions, compared with object.Equals, are never a hardware remap.
        /// Differing descriptions count as one, except when the current button is a paddle and
        /// XBUtils.IsPaddleRemaped reports no remap for that pair.
        /// </summary>
        private bool IsHardwareRemap(GamepadButtonDescription curButtonDescription, GamepadButtonDescription remappedToButtonDescription)
        {
            if (!Equals(curButtonDescription, remappedToButtonDescription))
            {
                if (XBUtils.IsPaddle(curButtonDescription)
                    && !XBUtils.IsPaddleRemaped(curButtonDescription, remappedToButtonDescription))
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Matches entries by their order attribute as text, so order 3 matches "3" but not "03". A
        /// null list also gives null: the ?. makes the count test null, which is not equal to 0,
        /// and the final ?.Find yields null.
        /// </summary>
        private activatorRumble GetRumbleInActivator(int order, List<activatorRumble> rumbleList)
        {
            if (rumbleList?.Count == 0)
            {
                return null;
            }

            return rumbleList?.Find(x => x.order == order.ToString());
        }

        /// <summary>
        /// Returns the pause entry with the given order, with the same text match and null or empty
        /// handling.
        /// </summary>
        private activatorPause GetPauseInActivator(int order, List<activatorPause> pauseList)
        {
            if (pauseList?.Count == 0)
            {
                return null;
            }

            return pauseList?.Find(x => x.order == order.ToString());
        }

        /// <summary>
        /// Returns the key entry with the given order, following the same rules.
        /// </summary>
        private activatorKey GetKeyInActivator(int order, List<activatorKey> keyList)
        {
            if (keyList?.Count == 0)
            {
                return null;
            }
            
            return keyList?.Find(x => x.order == order.ToString());
        }

        /// <summary>
        /// Existence is checked the same way: a null or empty list, or no entry whose order text
        /// equals the number, gives false.
        /// </summary>
        private bool IsRumbleInActivatorExist(int order, List<activatorRumble> rumbleList)
        {
            if (rumbleList?.Count == 0)
            {
                return false;
            }
            return rumbleList?.Find(x => x.order == order.ToString()) != null;
        }

        /// <summary>
        /// Applies the same existence check to break entries.
        /// </summary>
        private bool IsBreakInActivatorExist(int order, List<activatorBreak> breakList)
        {
            if (breakList?.Count == 0)
            {
                return false;
            }
            return breakList?.Find(x => x.order == order.ToString()) != null;
        }

        /// <summary>
        /// Applies the same existence check to pause entries.
        /// </summary>
        private bool IsPauseInActivatorExist(int order, List<activatorPause> pauseList)
        {
            if (pauseList?.Count == 0)
            {
                return false;
            }
            return pauseList?.Find(x => x.order == order.ToString()) != null;
        }

        /// <summary>
        /// Applies the same existence check to key entries.
        /// </summary>
        private bool IsKeyInActivatorExist(int order, List<activatorKey> keyList)
        {
            if (keyList?.Count == 0)
            {
                return false;
            }
            return keyList?.Find(x => x.order == order.ToString()) != null;
        }

        /// <summary>
        /// Loads an XML file and returns the inner text of the first element with the given tag
        /// name anywhere in the document. Every exception, such as a missing file or malformed XML,
        /// is swallowed. The result is then false with an empty value, exactly as when no element
        /// matches.
        /// </summary>
        public bool GetNodeValue(string fileName, string nodeName, out string value)
        {
            value = "";
            try
            {
                XmlDocument xml = new XmlDocument();
                // With no resolver, external resources the document refers to, such as a DTD, are
                // not fetched during loading.
                xml.XmlResolver = null;
                xml.Load(fileName);
                // GetElementsByTagName matches the qualified name exactly and searches all
                // descendants in document order. Only the first hit is used, and its InnerText
                // joins all the text beneath it.
                XmlNodeList nodes = xml.GetElementsByTagName(nodeName);
                if (nodes.Count > 0)
                {
                    value = nodes[0].InnerText;
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Turns up to four mapped key names into scan-code table indexes, one byte per key at the
        /// same position. A key matches the first table entry whose Description or AltDescription
        /// equals its name text. Keys after the fourth are skipped, and array positions without a
        /// key keep their earlier bytes.
        /// </summary>
        private void ReadAnalogKeyBytes(ref byte[] keyBytes, List<mappingKey> keyList)
        {
            for (int i = 0; i < keyList.Count; ++i)
            {
                // Only the first four keys have a slot, so keyBytes needs room for no more than
                // four bytes.
                if (i < 4)
                {
                    keyBytes[i] = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, delegate (KeyScanCodeV2 item)
                    {
                        return item.Description == keyList[i].name.ToString() || item.AltDescription == keyList[i].name.ToString();
                    }));
                }
            }
        }
    }
}
