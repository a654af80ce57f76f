/*
 * Checks mask items, the key combinations whose conditions can mix gamepad buttons and keyboard
 * keys. It covers when a mask is valid, what a mask reports about its keys, that its bit mask does
 * not depend on condition order, and on which controller sets its conditions can be read. Mask
 * fills a new MaskItem's leading conditions from tuples and adds it to the collection, and Pad and
 * Keyboard build those tuples. Each test starts from a fresh MainXBBindingCollection's
 * MaskBindingCollection, so masks from one test never reach another.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.XBUtil;
using Xunit;

namespace XBEliteWPF.Tests
{
    public class MaskConditionTests
    {
        /// <summary>
        /// Condition i takes the i-th tuple's family, controller index, button and key, with a null
        /// key stored as NoMap. Conditions past the last tuple keep what the new MaskItem gave
        /// them. The mask joins masks before it is returned, so collection-wide queries see it.
        /// </summary>
        private static MaskItem Mask(MaskItemCollection masks, params (ControllerFamily family, byte index, GamepadButton button, KeyScanCodeV2 key)[] keys)
        {
            MaskItem mask = new MaskItem(masks, null);
            for (int i = 0; i < keys.Length; i++)
            {
                mask.MaskConditions[i].ControllerFamily = keys[i].family;
                mask.MaskConditions[i].ControllerFamilyIndex = keys[i].index;
                mask.MaskConditions[i].GamepadButton = keys[i].button;
                mask.MaskConditions[i].KeyScanCode = keys[i].key ?? KeyScanCodeV2.NoMap;
            }
            masks.Add(mask);
            return mask;
        }

        /// <summary>
        /// A gamepad condition on the given controller index, 0 by default, with no key.
        /// </summary>
        private static (ControllerFamily, byte, GamepadButton, KeyScanCodeV2) Pad(GamepadButton button, byte index = 0)
        {
            return (ControllerFamily.Gamepad, index, button, null);
        }

        /// <summary>
        /// A keyboard condition on index 0 that names no gamepad button.
        /// </summary>
        private static (ControllerFamily, byte, GamepadButton, KeyScanCodeV2) Keyboard(Key key)
        {
            return (ControllerFamily.Keyboard, 0, GamepadButton.BTN_NOT_SELECTED, KeyScanCodeV2.FindKeyScanCodeByKey(key));
        }

        [Fact]
        public void AMaskNeedsTwoDifferentKeys()
        {
            MaskItemCollection masks = new MainXBBindingCollection().MaskBindingCollection;

            // All these masks share one collection, but each is judged on its own: a single key,
            // the same button twice on the same controller, and a keyboard condition with NoMap
            // are all refused.
            Assert.False(Mask(masks, Pad(GamepadButton.BUTTON_1)).IsMaskConditionsValid);
            Assert.False(Mask(masks, Pad(GamepadButton.BUTTON_1), Pad(GamepadButton.BUTTON_1)).IsMaskConditionsValid);
            Assert.False(Mask(masks, Pad(GamepadButton.BUTTON_1), (ControllerFamily.Keyboard, 0, GamepadButton.BTN_NOT_SELECTED, KeyScanCodeV2.NoMap)).IsMaskConditionsValid);
            // The same button on controller index 1 counts as a different key, and so does a
            // keyboard key beside a gamepad button.
            Assert.True(Mask(masks, Pad(GamepadButton.BUTTON_1), Pad(GamepadButton.BUTTON_1, 1)).IsMaskConditionsValid);
            Assert.True(Mask(masks, Pad(GamepadButton.BUTTON_1), Keyboard(Key.A)).IsMaskConditionsValid);
        }

        [Fact]
        public void AMaskAnswersWhichKeysItHolds()
        {
            MaskItemCollection masks = new MainXBBindingCollection().MaskBindingCollection;
            // A stick direction, a keyboard key and BUTTON_2 on controller index 1. A second mask
            // holding only BUTTON_3 goes into the same collection.
            MaskItem mask = Mask(masks, Pad(GamepadButton.BTN_LEFT_THUMBSTICK_UP), Keyboard(Key.LeftShift), Pad(GamepadButton.BUTTON_2, 1));
            Mask(masks, Pad(GamepadButton.BUTTON_3));

            Assert.Equal(3, mask.MaskConditions.RelevantItemsCount);
            Assert.True(mask.MaskConditions.IsGamepadButtonPresent(GamepadButton.BTN_LEFT_THUMBSTICK_UP));
            Assert.False(mask.MaskConditions.IsGamepadButtonPresent(GamepadButton.BUTTON_3));
            Assert.True(mask.MaskConditions.IsKeyScanCodePresent(KeyScanCodeV2.FindKeyScanCodeByKey(Key.LeftShift)));
            Assert.True(mask.MaskConditions.IsZoneOrDirectionsPresent());
            // The unique gamepad buttons leave out the keyboard condition and the BUTTON_3 of the
            // one-key mask, and come back in the order they were set. With argument 1, only the
            // button on controller index 1 remains.
            Assert.Equal(new[] { GamepadButton.BTN_LEFT_THUMBSTICK_UP, GamepadButton.BUTTON_2 }, masks.GetAllUniqueGamepadButtons().ToArray());
            Assert.Equal(new[] { GamepadButton.BUTTON_2 }, masks.GetAllUniqueGamepadButtons(1).ToArray());
        }

        [Fact]
        public void TheSameKeysInAnotherOrderMakeTheSameBitMask()
        {
            MaskItemCollection masks = new MainXBBindingCollection().MaskBindingCollection;
            MaskItem first = Mask(masks, Pad(GamepadButton.BUTTON_1), Keyboard(Key.A));
            MaskItem second = Mask(masks, Keyboard(Key.A), Pad(GamepadButton.BUTTON_1));
            MaskItem other = Mask(masks, Keyboard(Key.B), Pad(GamepadButton.BUTTON_1));

            // Each mask's bit mask is recalculated before the wrappers are compared.
            first.MaskConditions.RecalculateBitMask();
            second.MaskConditions.RecalculateBitMask();
            other.MaskConditions.RecalculateBitMask();

            // A and BUTTON_1 in either order give equal wrappers, while B in place of A gives a
            // different one.
            Assert.Equal(first.MaskConditions.MaskItemBitMaskWrapper, second.MaskConditions.MaskItemBitMaskWrapper);
            Assert.NotEqual(first.MaskConditions.MaskItemBitMaskWrapper, other.MaskConditions.MaskItemBitMaskWrapper);
        }

        [Fact]
        public void ConditionsAreValidOnlyWhereEachControllerCanReadThem()
        {
            // A paddle on the first gamepad, combined with the key A.
            MaskItem mask = Mask(new MainXBBindingCollection().MaskBindingCollection, Pad(GamepadButton.BTN_LEFT_UPPER_PADDLE), Keyboard(Key.A));
            // Only the mask's relevant conditions are passed to the check.
            List<MaskItemCondition> conditions = mask.MaskConditions.GetRelevantItemsCollection().ToList();

            // With an Elite 2 and a keyboard both conditions pass. Replacing the Elite 2 with an
            // Xbox One, or dropping the keyboard entry, makes the check fail.
            Assert.True(XBUtils.IsMaskItemConditionsValid(conditions, new List<ControllerTypeEnum> { ControllerTypeEnum.XboxElite2, ControllerTypeEnum.Keyboard }, new List<int> { 1, 2 }));
            Assert.False(XBUtils.IsMaskItemConditionsValid(conditions, new List<ControllerTypeEnum> { ControllerTypeEnum.XboxOne, ControllerTypeEnum.Keyboard }, new List<int> { 1, 2 }));
            Assert.False(XBUtils.IsMaskItemConditionsValid(conditions, new List<ControllerTypeEnum> { ControllerTypeEnum.XboxElite2 }, new List<int> { 1 }));
        }
    }
}
