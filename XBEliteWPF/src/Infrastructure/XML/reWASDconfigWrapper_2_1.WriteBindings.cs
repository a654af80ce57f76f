/*
 * Writes a MainXBBindingCollection into the reWASD 2.1 config object in _reWASDconfig and saves it
 * to a file. WriteBindingsToFile packs stick and trigger zone thresholds into one array and copies
 * scalar settings that pass range checks. It then writes zones and trigger deadzones into the
 * common section, and writes the base bindings and one shift section per shift collection through
 * WriteBaseGamepadBindingCollection. _reWASDconfig is changed in place and not reset, so a value
 * skipped by a check keeps what the object already held. The file is written only once every
 * section is built.
 */
using System;
using System.Runtime.ExceptionServices;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;
using XBEliteWPF.Utils.XBUtil;
using reWASDConfigXML_2_1;
using static BelsaZo.GeneratorUtils;

namespace XBEliteWPF.Infrastructure.XML
{
    public partial class reWASDconfigWrapper_2_1
    {
        #region Save to reWASD XML File

        #region Backend (Write XML file)

        public void WriteBindingsToFile(string fileName, MainXBBindingCollection bindings, ref ShiftModificatorDictionary shiftModificators)
        {
            // Any count other than four returns at once, so nothing is changed and no file is
            // written.
            if (shiftModificators.Count != 4) return;
            // Index layout, each as low, med, high: 0–2 left stick X, 3–5 right stick X, 6–8 left
            // trigger, 9–11 right trigger, 12–14 left stick Y, 15–17 right stick Y. The
            // assignments run out of index order, but every slot is set. The same array goes to
            // CheckZones, the zone checks and each binding writer.
            ushort[] thresholds = CreateInitializedArray<ushort>(18);
            thresholds[0] = bindings.LeftStickDirectionalGroup.XLow;
            thresholds[1] = bindings.LeftStickDirectionalGroup.XMed;
            thresholds[2] = bindings.LeftStickDirectionalGroup.XHigh;

            thresholds[12] = bindings.LeftStickDirectionalGroup.YLow;
            thresholds[13] = bindings.LeftStickDirectionalGroup.YMed;
            thresholds[14] = bindings.LeftStickDirectionalGroup.YHigh;

            thresholds[3] = bindings.RightStickDirectionalGroup.XLow;
            thresholds[4] = bindings.RightStickDirectionalGroup.XMed;
            thresholds[5] = bindings.RightStickDirectionalGroup.XHigh;

            thresholds[15] = bindings.RightStickDirectionalGroup.YLow;
            thresholds[16] = bindings.RightStickDirectionalGroup.YMed;
            thresholds[17] = bindings.RightStickDirectionalGroup.YHigh;

            thresholds[6] = bindings.LeftTriggerLow;
            thresholds[7] = bindings.LeftTriggerMed;
            thresholds[8] = bindings.LeftTriggerHigh;
            thresholds[9] = bindings.RightTriggerLow;
            thresholds[10] = bindings.RightTriggerMed;
            thresholds[11] = bindings.RightTriggerHigh;

            // Passed by ref, so whatever this leaves in thresholds, not the raw binding values, is
            // what everything below receives.
            XBUtils.ConvertTriggerThresholdsToOldRange(ref thresholds);
            _reWASDconfig.app_version = "5.4.0";

            // Mouse sensitivity and mouse and wheel deflection are written only for 1 through 16.
            // A 0 or anything above 16 leaves the config value as it was.
            if (bindings.MouseSensitivity > 0 && bindings.MouseSensitivity <= 16)
                _reWASDconfig.config.mouse_sensitivity.value = bindings.MouseSensitivity.ToString();
            if (bindings.MouseDeflection > 0 && bindings.MouseDeflection <= 16)
                _reWASDconfig.config.mouse_deflection.value = bindings.MouseDeflection.ToString();
            if ((bindings.WheelDeflection > 0) && (bindings.WheelDeflection <= 16))
                _reWASDconfig.config.wheel_deflection.value = bindings.WheelDeflection.ToString();
            // Only an upper bound applies here, so 0 is written while 17 is skipped.
            if (bindings.MouseAcceleration <= 16)
                _reWASDconfig.config.mouse_acceleration.value = bindings.MouseAcceleration.ToString();

            // Each axis is checked on its own. It is written only for 1 through 32768, and exactly
            // 13573 is also skipped.
            if (bindings.LeftStickDirectionalGroup.XSensitivity > 0 && bindings.LeftStickDirectionalGroup.XSensitivity <= 32768 && bindings.LeftStickDirectionalGroup.XSensitivity != 13573)
                GetStick(_reWASDconfig.common, stickName.left, true).x_sensitivity = bindings.LeftStickDirectionalGroup.XSensitivity.ToString();
            if (bindings.LeftStickDirectionalGroup.YSensitivity > 0 && bindings.LeftStickDirectionalGroup.YSensitivity <= 32768 && bindings.LeftStickDirectionalGroup.YSensitivity != 13573)
                GetStick(_reWASDconfig.common, stickName.left, true).y_sensitivity = bindings.LeftStickDirectionalGroup.YSensitivity.ToString();
            if (bindings.RightStickDirectionalGroup.XSensitivity > 0 && bindings.RightStickDirectionalGroup.XSensitivity <= 32768 && bindings.RightStickDirectionalGroup.XSensitivity != 13573)
                GetStick(_reWASDconfig.common, stickName.right, true).x_sensitivity = bindings.RightStickDirectionalGroup.XSensitivity.ToString();
            if (bindings.RightStickDirectionalGroup.YSensitivity > 0 && bindings.RightStickDirectionalGroup.YSensitivity <= 32768 && bindings.RightStickDirectionalGroup.YSensitivity != 13573)
                GetStick(_reWASDconfig.common, stickName.right, true).y_sensitivity = bindings.RightStickDirectionalGroup.YSensitivity.ToString();

            // AppName, Comment and Author are copied only when non-empty. A null or empty value
            // keeps the existing config text.
            if (!string.IsNullOrEmpty(bindings.AppName))
                _reWASDconfig.config.app_name.Value = bindings.AppName;

            // A null list fails this check just as an empty one does. Names are joined with
            // semicolons and no trailing separator, so [game.exe, tool.exe] becomes
            // game.exe;tool.exe.
            if (bindings.ProcessNames?.Count > 0)
            {
                string processNames = "";
                for (int j = 0; (j < bindings.ProcessNames.Count); j++)
                {
                    if (j > 0)
                        processNames += ";";
                    processNames += bindings.ProcessNames[j];
                }
                _reWASDconfig.config.process_name.Value = processNames;
            }

            if (!string.IsNullOrEmpty(bindings.Comment))
                _reWASDconfig.config.comment.Value = bindings.Comment;
            if (!string.IsNullOrEmpty(bindings.Author))
                _reWASDconfig.config.author.Value = bindings.Author;

            // Runs after the range conversion and before the changed checks. Each zone group is
            // filled only when its check passes on the adjusted array.
            CheckZones(ref thresholds);

            if (IsLeftStickZonesChanged(thresholds))
                FillLeftStickZones(_reWASDconfig.common, thresholds);
            if (IsRightStickZonesChanged(thresholds))
                FillRightStickZones(_reWASDconfig.common, thresholds);
            if (IsLeftTriggerZonesChanged(thresholds))
                FillLeftTriggerZones(_reWASDconfig.common, thresholds);
            if (IsRightTriggerZonesChanged(thresholds))
                FillRightTriggerZones(_reWASDconfig.common, thresholds);

            // These flags are only ever set to true. A false binding does not clear a true already
            // in the config.
            if (bindings.IsHardwareDeadzoneLeftTrigger)
                GetTrigger(_reWASDconfig.common, triggerName.left, true).hardware_apply = true;
            if (bindings.IsHardwareDeadzoneRightTrigger)
                GetTrigger(_reWASDconfig.common, triggerName.right, true).hardware_apply = true;

            // Only 1 through 32767 is written, scaled by integer division by 32: 16000 gives 500
            // and 32767 gives 1023. A 0 or 32768 leaves max untouched.
            if (bindings.LeftTriggerRightDeadZone > 0 && bindings.LeftTriggerRightDeadZone < 32768)
                GetTrigger(_reWASDconfig.common, triggerName.left, true).max = (bindings.LeftTriggerRightDeadZone / 32).ToString();
            if (bindings.RightTriggerRightDeadZone > 0 && bindings.RightTriggerRightDeadZone < 32768)
                GetTrigger(_reWASDconfig.common, triggerName.right, true).max = (bindings.RightTriggerRightDeadZone / 32).ToString();

            SortableObservableCollection<ShiftXBBindingCollection> sxbindings = bindings.ShiftXBBindingCollections;

            // Base bindings go to the common section with every equality flag false. This is the
            // only call given the shift collections.
            WriteBaseGamepadBindingCollection(_reWASDconfig.common, bindings, ref shiftModificators, thresholds, sxbindings, false, false, false, false, false, false, true);

            if (sxbindings.Count > 0)
            {
                int i = 0;
                // Collections pair with modificators by position: the first four use
                // shiftModificators[0..3], and any later ones get a plain new entry. i counts
                // collections, not shifts entries, so a removed entry does not change the pairing.
                foreach (ShiftXBBindingCollection xbCollection in sxbindings)
                {
                    shift _shiftConf;
                    if (i < 4)
                    {
                        // A gamepad modificator reuses the entry keyed by its button number,
                        // adding one only if none exists, so two modificators on one button share
                        // an entry. The description is set only when non-empty, and toggle is only
                        // ever set to true.
                        if (shiftModificators[(ShiftModificatorNum)i].IsGamepad)
                        {
                            GamepadButton shiftModificatorButton = shiftModificators[(ShiftModificatorNum)i].GamepadButton;
                            if (!_reWASDconfig.shifts.Exists(x => x.button_id == ((ushort)shiftModificatorButton).ToString()))
                                _reWASDconfig.shifts.Add(new shift() { button_id = ((ushort)shiftModificatorButton).ToString() });
                            _shiftConf = _reWASDconfig.shifts.Find(x => x.button_id == ((ushort)shiftModificatorButton).ToString());
                            string description = XBUtils.GetGamepadButtonDescription(shiftModificatorButton);
                            if (description != "")
                                _shiftConf.description = description;

                            if (shiftModificators[(ShiftModificatorNum)i].IsToggle)
                                _shiftConf.toggle = true;
                        }
                        else //Keyboard or Mouse or Empty
                        {
                            // Keyboard, mouse and empty modificators always get a new entry, and
                            // this method gives it no button_id.
                            _shiftConf = new shift();
                            _reWASDconfig.shifts.Add(_shiftConf);
                        }
                    }
                    else
                    {
                        _shiftConf = new shift();
                        _reWASDconfig.shifts.Add(_shiftConf);
                    }

                    // Compares base and shift bindings for BUTTON_9 and for each left-stick zone
                    // button and direction.
                    bool isButtonsEqual = XBUtils.IsActivatorDictionaryMappingsEqual(bindings[GamepadButton.BUTTON_9].ActivatorXBBindingDictionary, xbCollection[GamepadButton.BUTTON_9].ActivatorXBBindingDictionary);
                    bool isLSButtonsEqual1 = XBUtils.IsActivatorDictionaryMappingsEqual(bindings[GamepadButton.BTN_LEFT_THUMBSTICK_LOW].ActivatorXBBindingDictionary, xbCollection[GamepadButton.BTN_LEFT_THUMBSTICK_LOW].ActivatorXBBindingDictionary);
                    bool isLSButtonsEqual2 = XBUtils.IsActivatorDictionaryMappingsEqual(bindings[GamepadButton.BTN_LEFT_THUMBSTICK_MED].ActivatorXBBindingDictionary, xbCollection[GamepadButton.BTN_LEFT_THUMBSTICK_MED].ActivatorXBBindingDictionary);
                    bool isLSButtonsEqual3 = XBUtils.IsActivatorDictionaryMappingsEqual(bindings[GamepadButton.BTN_LEFT_THUMBSTICK_HIGH].ActivatorXBBindingDictionary, xbCollection[GamepadButton.BTN_LEFT_THUMBSTICK_HIGH].ActivatorXBBindingDictionary);
                    bool isLateralLCBindingsEqual = XBUtils.IsActivatorDictionaryMappingsEqual(bindings.LeftStickDirectionalGroup.LeftDirectionValue.ActivatorXBBindingDictionary, xbCollection.LeftStickDirectionalGroup.LeftDirectionValue.ActivatorXBBindingDictionary);
                    bool isUpLCBindingsEqual = XBUtils.IsActivatorDictionaryMappingsEqual(bindings.LeftStickDirectionalGroup.UpDirectionValue.ActivatorXBBindingDictionary, xbCollection.LeftStickDirectionalGroup.UpDirectionValue.ActivatorXBBindingDictionary);
                    bool isRightLCBindingsEqual = XBUtils.IsActivatorDictionaryMappingsEqual(bindings.LeftStickDirectionalGroup.RightDirectionValue.ActivatorXBBindingDictionary, xbCollection.LeftStickDirectionalGroup.RightDirectionValue.ActivatorXBBindingDictionary);
                    bool isDownLCBindingsEqual = XBUtils.IsActivatorDictionaryMappingsEqual(bindings.LeftStickDirectionalGroup.DownDirectionValue.ActivatorXBBindingDictionary, xbCollection.LeftStickDirectionalGroup.DownDirectionValue.ActivatorXBBindingDictionary);

                    // A group counts as equal only when every part matches. BUTTON_9 is not
                    // included and travels as its own flag.
                    bool isLSEqual = isLSButtonsEqual1 & isLSButtonsEqual2 & isLSButtonsEqual3;
                    bool isLCEqual = isLateralLCBindingsEqual & isUpLCBindingsEqual & isRightLCBindingsEqual & isDownLCBindingsEqual;

                    // Same comparisons for the right stick, with BUTTON_10 kept apart from the
                    // zone buttons.
                    bool isRSButtonsEqual = XBUtils.IsActivatorDictionaryMappingsEqual(bindings[GamepadButton.BUTTON_10].ActivatorXBBindingDictionary, xbCollection[GamepadButton.BUTTON_10].ActivatorXBBindingDictionary);
                    bool isRSButtonsEqual1 = XBUtils.IsActivatorDictionaryMappingsEqual(bindings[GamepadButton.BTN_RIGHT_THUMBSTICK_LOW].ActivatorXBBindingDictionary, xbCollection[GamepadButton.BTN_RIGHT_THUMBSTICK_LOW].ActivatorXBBindingDictionary);
                    bool isRSButtonsEqual2 = XBUtils.IsActivatorDictionaryMappingsEqual(bindings[GamepadButton.BTN_RIGHT_THUMBSTICK_MED].ActivatorXBBindingDictionary, xbCollection[GamepadButton.BTN_RIGHT_THUMBSTICK_MED].ActivatorXBBindingDictionary);
                    bool isRSButtonsEqual3 = XBUtils.IsActivatorDictionaryMappingsEqual(bindings[GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH].ActivatorXBBindingDictionary, xbCollection[GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH].ActivatorXBBindingDictionary);
                    bool isLateralRCBindingsEqual = XBUtils.IsActivatorDictionaryMappingsEqual(bindings.RightStickDirectionalGroup.LeftDirectionValue.ActivatorXBBindingDictionary, xbCollection.RightStickDirectionalGroup.LeftDirectionValue.ActivatorXBBindingDictionary);
                    bool isUpRCBindingsEqual = XBUtils.IsActivatorDictionaryMappingsEqual(bindings.RightStickDirectionalGroup.UpDirectionValue.ActivatorXBBindingDictionary, xbCollection.RightStickDirectionalGroup.UpDirectionValue.ActivatorXBBindingDictionary);
                    bool isRightRCBindingsEqual = XBUtils.IsActivatorDictionaryMappingsEqual(bindings.RightStickDirectionalGroup.RightDirectionValue.ActivatorXBBindingDictionary, xbCollection.RightStickDirectionalGroup.RightDirectionValue.ActivatorXBBindingDictionary);
                    bool isDownRCBindingsEqual = XBUtils.IsActivatorDictionaryMappingsEqual(bindings.RightStickDirectionalGroup.DownDirectionValue.ActivatorXBBindingDictionary, xbCollection.RightStickDirectionalGroup.DownDirectionValue.ActivatorXBBindingDictionary);

                    bool isRSEqual = isRSButtonsEqual1 & isRSButtonsEqual2 & isRSButtonsEqual3;
                    bool isRCEqual = isLateralRCBindingsEqual & isUpRCBindingsEqual & isRightRCBindingsEqual & isDownRCBindingsEqual;

                    // Passing null for the shift collections means nested shifts are never
                    // written. The six flags go in the order BUTTON_9, left zones, left
                    // directions, BUTTON_10, right zones, right directions.
                    WriteBaseGamepadBindingCollection(_shiftConf, xbCollection, ref shiftModificators, thresholds, null, isButtonsEqual, isLSEqual, isLCEqual, isRSButtonsEqual, isRSEqual, isRCEqual, true);
                    // An entry with no button, stick or trigger data is removed, even a reused
                    // gamepad entry whose description or toggle was just set.
                    if ((_shiftConf.button.Count == 0) && (_shiftConf.stick.Count == 0) && (_shiftConf.trigger.Count == 0))
                        _reWASDconfig.shifts.Remove(_shiftConf);
                    i++;
                }
            }

            // Save errors are traced and then rethrown to the caller.
            _reWASDconfig.SaveToFile(fileName, out Exception ex);

            if (ex != null)
            {
                Tracer.TraceException(ex, "WriteBindingsToFile");
                // Capture(ex).Throw() rethrows the same exception with its original stack trace,
                // so callers see where the save failed, not this line.
                ExceptionDispatchInfo.Capture(ex).Throw();
            }
        }
        #endregion

        #endregion
    }
}
