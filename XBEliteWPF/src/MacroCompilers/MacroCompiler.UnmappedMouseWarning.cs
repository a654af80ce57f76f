/*
 * Checks whether the main layer of mouse collection 0 leaves the left mouse click, or the mouse
 * directional group when advanced mapping is unlocked, unmapped. If so, it picks a shift layer of
 * up to four in which left click can be restored. Depending on that shift's modificator, it shows
 * a notice, asks whether to turn the modificator into LWin, or only reminds the user. Where it
 * changes anything, it adds a left-click binding to that shift, writes the bindings to the config
 * file and reports through out flags whether the caller should reload the config or cancel its
 * apply. IsMouseUnmapped decides what counts as unmapped in each layer, and IsJoyconPair is a
 * separate check for a Joy-Con L and R pair.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.JSON;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.ControllerBindings;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using BelsaZo;
using XBEliteWPF.Enums;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// The ref collections are edited in place and then written to configPath, so the caller's
        /// copies reflect what was saved. A null or empty traceWriteTag turns off tracing.
        /// </summary>
        private static void TryShowUnmappedMouseWarning(
            string configPath,
            ref MainXBBindingCollectionWrapperCollection bindingsCollections, 
            ref ShiftModificatorDictionary shiftModificators,
            LicenseData licenseData, 
            string traceWriteTag, 
            out bool shouldCancelApply,
            out bool shouldReloadConfig)
        {
            // Both outputs start false, so every early return below means nothing was changed and
            // the apply should go on.
            shouldCancelApply = false;
            shouldReloadConfig = false;

            // Only the mouse collection at index 0 is examined; without it there is nothing to
            // warn about.
            if (!bindingsCollections.IsMouseCollectionExist(0)) return;

            var mainXbBindingCollection = bindingsCollections.FindMouseCollection(0)?.MainXBBindingCollection;
            if (mainXbBindingCollection == null) return;

            // The warning only fires when the main layer itself is unmapped; shift layers are
            // looked at only after this.
            if (!IsMouseUnmapped(mainXbBindingCollection, licenseData.IsAdvancedMappingFeatureUnlocked)) return;

            if (!string.IsNullOrEmpty(traceWriteTag)) Tracer.TraceWriteTag(traceWriteTag, "Mouse unmapped in main");

            // This is a 1-based shift number; 0 means no shift layer was chosen, which leads to
            // the plain reminder at the end.
            int unmappedShiftNum = 0;

            // Set once a shift whose modificator is the LWin key is found, even if that shift is
            // itself unmapped. The two fallback searches below are skipped when it is set.
            bool isWinProfile = false;
            //first go with LWin, we want to unmap it first
            for (int shiftNum = 1; shiftNum <= 4; shiftNum++)
            {
                // Shift numbers run 1 to 4 and map to index shiftNum - 1 in both the shift binding
                // list and the modificator dictionary; e.g. shiftNum 3 reads index 2. The two
                // Count checks keep a config with fewer shifts from being indexed out of range.
                if ((shiftNum - 1 < mainXbBindingCollection.ShiftXBBindingCollections.Count) &&
                    (shiftNum - 1 < shiftModificators.Count) &&
                    shiftModificators[(ShiftModificatorNum)(shiftNum - 1)].IsKeyScanCode &&
                    object.Equals(shiftModificators[(ShiftModificatorNum)(shiftNum - 1)].KeyScanCode, KeyScanCodeV2.LWin))
                {
                    isWinProfile = true;
                    // If the LWin shift has the mouse unmapped too, the search stops with
                    // unmappedShiftNum still 0. Later shifts are not tried, so the user gets only
                    // the reminder.
                    if (IsMouseUnmapped(mainXbBindingCollection.ShiftXBBindingCollections[shiftNum - 1],
                        licenseData.IsAdvancedMappingFeatureUnlocked))
                        break;

                    // Only the first LWin shift is considered, because both paths break out of the
                    // loop.
                    unmappedShiftNum = shiftNum;
                    break;
                }
            }

            if (!isWinProfile)
            {
                //but if there is no LWin in our config, it is better to unmap other keys
                for (int shiftNum = 1; shiftNum <= 4; shiftNum++)
                {
                    // First fallback: the lowest shift whose mouse is not unmapped and whose
                    // modificator is a keyboard key other than LWin.
                    if ((shiftNum - 1 < mainXbBindingCollection.ShiftXBBindingCollections.Count) &&
                        (shiftNum - 1 < shiftModificators.Count) &&
                        !IsMouseUnmapped(mainXbBindingCollection.ShiftXBBindingCollections[shiftNum - 1],
                            licenseData.IsAdvancedMappingFeatureUnlocked) &&
                        shiftModificators[(ShiftModificatorNum)(shiftNum - 1)].IsKeyScanCode &&
                        !object.Equals(shiftModificators[(ShiftModificatorNum)(shiftNum - 1)].KeyScanCode,
                            KeyScanCodeV2.LWin))
                    {
                        unmappedShiftNum = shiftNum;
                        break;
                    }
                }
            }

            // Second fallback, used only when the first found nothing: any shift whose mouse is
            // not unmapped. Since no modificator is LWin here, the inner test passes for any of
            // them, including gamepad modificators and ones that are neither key nor gamepad.
            if (!isWinProfile && unmappedShiftNum == 0)
            {
                for (int shiftNum = 1; shiftNum <= 4; shiftNum++)
                {
                    if ((shiftNum - 1 < mainXbBindingCollection.ShiftXBBindingCollections.Count) &&
                        (shiftNum - 1 < shiftModificators.Count) &&
                        !IsMouseUnmapped(mainXbBindingCollection.ShiftXBBindingCollections[shiftNum - 1],
                            licenseData.IsAdvancedMappingFeatureUnlocked))
                    {
                        if (!shiftModificators[(ShiftModificatorNum)(shiftNum - 1)].IsKeyScanCode ||
                            (shiftModificators[(ShiftModificatorNum)(shiftNum - 1)].IsKeyScanCode &&
                             !object.Equals(shiftModificators[(ShiftModificatorNum)(shiftNum - 1)].KeyScanCode, KeyScanCodeV2.LWin)))
                        {
                            unmappedShiftNum = shiftNum;
                            break;
                        }
                    }
                }
            }

            // The same localized id string is passed to all three dialogs below.
            string customUuidString = DTLocalization.GetString(11571);
            if (unmappedShiftNum > 0)
            {
                // A shift already held by a gamepad button or a keyboard key is kept as it is, and
                // the user is only told which key to hold. Any other modificator goes to the else
                // branch, which offers to make it LWin.
                if (shiftModificators[(ShiftModificatorNum)(unmappedShiftNum - 1)].IsGamepad ||
                    (shiftModificators[(ShiftModificatorNum)(unmappedShiftNum - 1)].IsKeyScanCode))
                {
                    // Gamepad modificators are described through their Xbox 360 button index,
                    // keyboard ones by the key's FriendlyName.
                    string shiftModificatorDescription = shiftModificators[(ShiftModificatorNum)(unmappedShiftNum - 1)].IsGamepad
                        ? GetGamepadButtonDescriptionForTrace((JALRALIA_GAMEPAD_BUTTON) XBUtils.GetGamepadButtonIndex(shiftModificators[(ShiftModificatorNum)(unmappedShiftNum - 1)].GamepadButton, ControllerTypeEnum.Xbox360, false, false), ControllerTypeEnum.Xbox360)
                        : shiftModificators[(ShiftModificatorNum)(unmappedShiftNum - 1)].KeyScanCode.FriendlyName;

                    string message;
                    // The toggle wording is used only when the modificator is a toggle and the
                    // toggle feature is licensed; otherwise the hold wording is shown.
                    if (shiftModificators[(ShiftModificatorNum)(unmappedShiftNum - 1)].IsToggle && licenseData.IsToggleFeatureUnlocked)
                    {
                        message = string.Format(DTLocalization.GetString(11572), shiftModificatorDescription);
                    }
                    else
                    {
                        message = string.Format(DTLocalization.GetString(11573), shiftModificatorDescription);
                    }

                    // An information box with only OK; its "RemindAboutUnmappedMouse" key is
                    // shared with the reminder at the end, so one "do not show" choice can cover
                    // both.
                    MessageBoxWithDoNotShowLogic.Show(
                        Application.Current.MainWindow,
                        message,
                        MessageBoxButton.OK,
                        MessageBoxImage.Information,
                        "RemindAboutUnmappedMouse",
                        MessageBoxResult.OK,
                        false,
                        0,
                        null,
                        null,
                        null, null,
                        customUuidString, null
                    );

                    // A left-click binding is added only when the shift has none yet, so running
                    // this again does not create a duplicate.
                    if (mainXbBindingCollection.ShiftXBBindingCollections[unmappedShiftNum - 1].ControllerBindings
                            .Where(x => x.XBBinding != null && object.Equals(x.XBBinding.KeyScanCode, KeyScanCodeV2.MouseButtonLeft)).ToList().Count <= 0)
                    {
                        // SuppressNotification is turned on only for the Add and turned off right
                        // after it.
                        mainXbBindingCollection.ShiftXBBindingCollections[unmappedShiftNum - 1].ControllerBindings.SuppressNotification = true;
                        var controllerBinding = new ControllerBinding(
                            new XBBinding(mainXbBindingCollection.ShiftXBBindingCollections[unmappedShiftNum - 1]),
                            mainXbBindingCollection.ShiftXBBindingCollections[unmappedShiftNum - 1].ControllerBindings)
                        { XBBinding = { KeyScanCode = KeyScanCodeV2.MouseButtonLeft } };
                        // The new left-click binding gets NoInheritance as its mapped key.
                        controllerBinding.XBBinding.SingleActivator.MappedKey = KeyScanCodeV2.NoInheritance;
                        mainXbBindingCollection.ShiftXBBindingCollections[unmappedShiftNum - 1].ControllerBindings.Add(controllerBinding);
                        mainXbBindingCollection.ShiftXBBindingCollections[unmappedShiftNum - 1].ControllerBindings
                            .SuppressNotification = false;
                    }

                    //write out config...
                    try
                    {
                        // Writes the full binding and modificator set, including the new binding,
                        // back to configPath.
                        ConfigJSON_3_0 configJSON = new ConfigJSON_3_0();
                        configJSON.WriteBindingsToFile(configPath, ref bindingsCollections, ref shiftModificators, out Exception e);
                        // Set only when the write call returns without throwing; an exception
                        // skips it and is traced instead, so the caller is not asked to reload.
                        shouldReloadConfig = true;
                    }
                    catch (Exception e)
                    {
                        Tracer.TraceException(e, nameof(TryShowUnmappedMouseWarning));
                    }
                }
                else
                {
                    //if another key is free (not mapped with anything else), let's ask the user if we can automatically assign Win profile
                    string message = DTLocalization.GetString(11574);
                    // Yes, No and Cancel get their own localized captions. Cancel reuses string
                    // 5005, the same caption as the reminder's cancel button.
                    string yesButtonText = DTLocalization.GetString(11575);
                    string noButtonText = DTLocalization.GetString(11576);
                    string cancelButtonText = DTLocalization.GetString(5005);
                    
                    // The remember-my-choice key lets a stored answer stand in for a new prompt,
                    // so each result below may come from a saved choice.
                    MessageBoxResult result = MessageBoxWithRememberMyChoiceLogic.Show(
                         Application.Current.MainWindow,
                         message,
                         MessageBoxButton.YesNoCancel,
                         MessageBoxImage.Question,
                         "ConfirmAskwhetherToFixConfigWithUnmappedMouse",
                         "GuiNamespace",
                         "AskwhetherToFixConfigWithUnmappedMouse",
                         false, 0, null,
                        cancelButtonText, yesButtonText, noButtonText, 
                        customUuidString 
                    );

                    // No leaves the config untouched and lets the apply go on, since both out
                    // flags are still false.
                    if (result == MessageBoxResult.No)
                    {
                        return;
                    }

                    // Cancel changes nothing and tells the caller to abort the apply.
                    if (result == MessageBoxResult.Cancel)
                    {
                        shouldCancelApply = true;
                        return;
                    }

                    // Yes, or any other result, turns this shift's modificator into LWin before
                    // the left-click binding is added and the file is written.
                    shiftModificators[(ShiftModificatorNum)(unmappedShiftNum - 1)].KeyScanCode = KeyScanCodeV2.LWin;
                    // Same rule as the notice branch: a left-click binding is added only when the
                    // shift has none yet.
                    if (mainXbBindingCollection.ShiftXBBindingCollections[unmappedShiftNum - 1].ControllerBindings
                            .Where(x => x.XBBinding != null && object.Equals(x.XBBinding.KeyScanCode, KeyScanCodeV2.MouseButtonLeft)).ToList().Count <= 0)
                    {
                            mainXbBindingCollection.ShiftXBBindingCollections[unmappedShiftNum - 1].ControllerBindings.SuppressNotification = true;
                            var controllerBinding = new ControllerBinding(
                                new XBBinding(mainXbBindingCollection.ShiftXBBindingCollections[unmappedShiftNum - 1]),
                                mainXbBindingCollection.ShiftXBBindingCollections[unmappedShiftNum - 1].ControllerBindings)
                            { XBBinding = { KeyScanCode = KeyScanCodeV2.MouseButtonLeft } };
                            controllerBinding.XBBinding.SingleActivator.MappedKey = KeyScanCodeV2.NoInheritance;
                            mainXbBindingCollection.ShiftXBBindingCollections[unmappedShiftNum - 1].ControllerBindings.Add(controllerBinding);
                            mainXbBindingCollection.ShiftXBBindingCollections[unmappedShiftNum - 1].ControllerBindings.SuppressNotification = false;
                    }

                    //write out config...
                    try
                    {
                        ConfigJSON_3_0 configJSON = new ConfigJSON_3_0();
                        configJSON.WriteBindingsToFile(configPath, ref bindingsCollections, ref shiftModificators, out Exception e);
                        shouldReloadConfig = true;
                    }
                    catch (Exception e)
                    {
                        Tracer.TraceException(e, nameof(TryShowUnmappedMouseWarning));
                    }
                }

            }
            else //no shift to edit, just notify
            {
                // Reached when no shift can be edited, for example when the LWin shift is itself
                // unmapped or no shift exists.
                string reminderMessage = DTLocalization.GetString(11577);
                string doNotShowText = DTLocalization.GetString(11099);
                string cancelButtonText = DTLocalization.GetString(5005);
                
                // OK and Cancel get their own captions here, and the "do not show" checkbox uses
                // the text loaded above.
                MessageBoxResult reminderResult = MessageBoxWithDoNotShowLogic.Show(
                    Application.Current.MainWindow,
                    reminderMessage,
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Question,
                    "RemindAboutUnmappedMouse",
                    MessageBoxResult.OK,
                    false,
                    0,
                    doNotShowText,
                    cancelButtonText,
                    null, null,
                    customUuidString, null
                );
                // Only an explicit Cancel stops the apply; OK, or a box skipped through its "do
                // not show" choice that returns the OK default, lets it go on.
                shouldCancelApply = reminderResult == MessageBoxResult.Cancel;
            }
        }
        
        /// <summary>
        /// A layer counts as unmapped when its left click is unmapped and not inherited, or when
        /// its mouse directional group is unmapped and advanced mapping is unlocked.
        /// </summary>
        private static bool IsMouseUnmapped(BaseXBBindingCollection bindingCollection, bool isAdvancedMappingFeatureUnlocked)
        { 
            // A missing layer is treated as mapped, so callers never pick or warn about it.
            if (bindingCollection == null) return false;
            
            bool isMouseSimpleButtonsUnmapped = false;
            bool isMouseDirectionalInputUnmapped = false;

            if (bindingCollection.ControllerBindings != null)
            {
                // Collects left-click bindings already flagged unmapped; only the first one
                // decides the result.
                var unmappedLeftClicks = bindingCollection.ControllerBindings
                    .Where(x => x.XBBinding != null && 
                                object.Equals(x.XBBinding.KeyScanCode, KeyScanCodeV2.MouseButtonLeft) &&
                                x.XBBinding.IsUnmapped).ToList();
                if (unmappedLeftClicks.Count > 0)
                {
                    bool isMouseLeftClickInheritedFromPresetHotkey = false;
                    if (unmappedLeftClicks[0].XBBinding.SingleActivator != null)
                    {
                        // A mapped key whose description starts with "MOUSE_BTN_1" marks the click
                        // as inherited, so it is not reported as unmapped even though IsUnmapped
                        // is true.
                        isMouseLeftClickInheritedFromPresetHotkey = unmappedLeftClicks[0].XBBinding.SingleActivator.MappedKey != null && 
                                                                    unmappedLeftClicks[0].XBBinding.SingleActivator.MappedKey.Description.StartsWith("MOUSE_BTN_1");
                    }

                    // E.g. an unmapped left click with no SingleActivator, or with a null
                    // MappedKey, yields true; one whose MappedKey description starts with
                    // "MOUSE_BTN_1" yields false.
                    isMouseSimpleButtonsUnmapped = unmappedLeftClicks[0].XBBinding.IsUnmapped && !isMouseLeftClickInheritedFromPresetHotkey;
                }
            }
            
            // Without the advanced mapping license the directional group is ignored, even when it
            // is unmapped.
            if (isAdvancedMappingFeatureUnlocked && bindingCollection.MouseDirectionalGroup != null)
            { 
                isMouseDirectionalInputUnmapped = bindingCollection.MouseDirectionalGroup.IsUnmapped;
            }    

            // Either check alone is enough to report the layer as unmapped.
            return isMouseDirectionalInputUnmapped || isMouseSimpleButtonsUnmapped;

        }

        /// <summary>
        /// True only for exactly two known-family gamepad profiles whose first gamepad controller
        /// types are Joy-Con L and Joy-Con R, in either order. The array is passed by ref but not
        /// reassigned here.
        /// </summary>
        private static bool IsJoyconPair(ref ControllerProfileInfoCollection[] controllerInfos)
        {
            // Null and empty arrays both give false before any LINQ runs.
            if (controllerInfos == null) return false;
            if (controllerInfos.Length == 0) return false;

            bool isJoyconPair = false;


            //loop over all profiles and find pair
            var targetControllerProfileInfos = controllerInfos
                .Where(x => x.ControllerFamily != ControllerFamily.Unknown).ToList();

            // Profiles of Unknown family are dropped first, so e.g. three entries with one Unknown
            // still count as two.
            if (targetControllerProfileInfos.Count == 2)
            {
                // Both remaining profiles must belong to gamepad families.
                if (targetControllerProfileInfos.All(x => x.ControllerFamily.IsGamepad()))
                {
                    // Takes the first gamepad controller type of each profile; if there is none,
                    // FirstOrDefault gives the enum default, which matches neither Joy-Con value.
                    ControllerTypeEnum type1 = targetControllerProfileInfos[0].ControllerProfileInfos
                        .Where(controllerProfileInfos => controllerProfileInfos.ControllerType.IsGamepad()).Select(controllerProfileInfos => controllerProfileInfos.ControllerType)
                        .FirstOrDefault();

                    ControllerTypeEnum type2 = targetControllerProfileInfos[1].ControllerProfileInfos
                        .Where(controllerProfileInfos => controllerProfileInfos.ControllerType.IsGamepad()).Select(controllerProfileInfos => controllerProfileInfos.ControllerType)
                        .FirstOrDefault();

                    // The order of the two profiles does not matter, since both L then R and R
                    // then L are accepted.
                    if (type1 == ControllerTypeEnum.NintendoSwitchJoyConL && type2 == ControllerTypeEnum.NintendoSwitchJoyConR)
                    {
                        isJoyconPair = true;
                    }

                    if (type1 == ControllerTypeEnum.NintendoSwitchJoyConR && type2 == ControllerTypeEnum.NintendoSwitchJoyConL)
                    {
                        isJoyconPair = true;
                    }

                }
            }

            // Stays false for any other combination, such as two left Joy-Cons.
            return isJoyconPair;
        }
    
        
    }
}
