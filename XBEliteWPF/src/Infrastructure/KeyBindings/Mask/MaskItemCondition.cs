/*
 * Holds one mask key with change notification through SetProperty: the controller family, its
 * number within that family, and either a gamepad button or a scan code. The family decides which
 * of the two is read, and a slot where neither fits counts as not selected.
 */
using System;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.ViewModels.Base;

namespace XBEliteWPF.Infrastructure.KeyBindings.Mask
{
    /// <summary>
    /// One key of a mask: a gamepad button, or a key or mouse button, on the controller of the given
    /// family and number within that family.
    /// </summary>
    [Serializable]
    public class MaskItemCondition : ZBindable
    {
        private GamepadButton _gamepadButton = GamepadButton.BTN_NOT_SELECTED;
        private KeyScanCodeV2 _keyScanCode = KeyScanCodeV2.NoMap;
        private ControllerFamily _controllerFamily;
        private byte _controllerFamilyIndex;
        private bool _isTiltMode;

        public GamepadButton GamepadButton
        {
            get { return _gamepadButton; }
            set { SetProperty(ref _gamepadButton, value); }
        }

        public KeyScanCodeV2 KeyScanCode
        {
            get { return _keyScanCode; }
            set { SetProperty(ref _keyScanCode, value); }
        }

        public ControllerFamily ControllerFamily
        {
            get { return _controllerFamily; }
            set { SetProperty(ref _controllerFamily, value); }
        }

        public byte ControllerFamilyIndex
        {
            get { return _controllerFamilyIndex; }
            set { SetProperty(ref _controllerFamilyIndex, value); }
        }

        public bool IsTiltMode
        {
            get { return _isTiltMode; }
            set { SetProperty(ref _isTiltMode, value); }
        }

        /// <summary>
        /// Both must hold: a real button set while the family is a keyboard or mouse does not
        /// count.
        /// </summary>
        public bool IsGamepadCondition
        {
            get { return _controllerFamily.IsGamepad() && _gamepadButton.IsRealButton(); }
        }

        public bool IsKeyScanCodeCondition
        {
            get { return _controllerFamily.IsKeyboardOrMouse() && KeyScanCodeV2.IsPeripheralValid(_keyScanCode); }
        }

        /// <summary>
        /// True for a slot with no usable key, such as a gamepad family with only a scan code set;
        /// GetRelevantItemsCollection drops these slots.
        /// </summary>
        public bool IsNotSelected
        {
            get { return !IsGamepadCondition && !IsKeyScanCodeCondition; }
        }

        /// <summary>
        /// False on null or on a different family or number. The key is then compared by this
        /// condition's kind, and scan codes are matched by reference, not by value.
        /// </summary>
        public bool IsSameKey(MaskItemCondition other)
        {
            return other != null && _controllerFamily == other._controllerFamily && _controllerFamilyIndex == other._controllerFamilyIndex &&
                   (IsGamepadCondition ? _gamepadButton == other._gamepadButton : ReferenceEquals(_keyScanCode, other._keyScanCode));
        }
    }
}
