using System;
using JalraLia.NET.Common.Utils.Clases;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.ViewModels.Base;

namespace XBEliteWPF.Infrastructure.KeyBindings
{
    /// <summary>
    /// A controller input chosen by the user: a gamepad button, or a key or mouse button by its scan
    /// code. Each change of either raises ControllerButtonChanged with the old and new value.
    /// </summary>
    [Serializable]
    public class AssociatedControllerButton : ZBindable
    {
        private GamepadButton _gamepadButton = GamepadButton.BTN_NOT_SELECTED;
        private KeyScanCodeV2 _keyScanCode = KeyScanCodeV2.NoMap;
        private ControllerBindingFrameAdditionalModes? _controllerBindingFrameMode;

        [field: NonSerialized]
        public event PropertyChangedExtendedEventHandler ControllerButtonChanged;

        public GamepadButton GamepadButton
        {
            get { return _gamepadButton; }
            set
            {
                GamepadButton oldValue = _gamepadButton;
                if (SetProperty(ref _gamepadButton, value))
                {
                    OnButtonChanged();
                    RaiseControllerButtonChanged(new PropertyChangedExtendedEventArgs("GamepadButton", typeof(GamepadButton), oldValue, value));
                }
            }
        }

        public KeyScanCodeV2 KeyScanCode
        {
            get { return _keyScanCode; }
            set
            {
                KeyScanCodeV2 oldValue = _keyScanCode;
                if (SetProperty(ref _keyScanCode, value))
                {
                    OnButtonChanged();
                    RaiseControllerButtonChanged(new PropertyChangedExtendedEventArgs("KeyScanCode", typeof(KeyScanCodeV2), oldValue, value));
                }
            }
        }

        /// <summary>
        /// The binding frame's extra mode the input was picked in; null for the plain mode.
        /// </summary>
        public ControllerBindingFrameAdditionalModes? ControllerBindingFrameMode
        {
            get { return _controllerBindingFrameMode; }
            set { SetProperty(ref _controllerBindingFrameMode, value); }
        }

        public bool IsGamepad
        {
            get { return _gamepadButton.IsRealButton(); }
        }

        public bool IsKeyScanCode
        {
            get { return KeyScanCodeV2.IsValid(_keyScanCode); }
        }

        public bool IsMouseButton
        {
            get { return IsKeyScanCode && _keyScanCode.IsCategoryMouseDigital; }
        }

        public bool IsSet
        {
            get { return IsGamepad || IsKeyScanCode; }
        }

        /// <summary>
        /// The id config files store: the gamepad button's value, else the scan code's index.
        /// </summary>
        public long GetButtonId()
        {
            if (IsGamepad)
            {
                return (long)_gamepadButton;
            }
            return KeyScanCodeV2.GetIndex(_keyScanCode);
        }

        /// <summary>
        /// Clears the input: no gamepad button and no key. The change is announced through
        /// ControllerButtonChanged only when asked.
        /// </summary>
        public void SetDefaultButtons(bool raiseControllerButtonChanged)
        {
            if (raiseControllerButtonChanged)
            {
                GamepadButton = GamepadButton.BTN_NOT_SELECTED;
                KeyScanCode = KeyScanCodeV2.NoMap;
                return;
            }
            SetProperty(ref _gamepadButton, GamepadButton.BTN_NOT_SELECTED, "GamepadButton");
            SetProperty(ref _keyScanCode, KeyScanCodeV2.NoMap, "KeyScanCode");
            OnButtonChanged();
        }

        protected void RaiseControllerButtonChanged(PropertyChangedExtendedEventArgs e)
        {
            ControllerButtonChanged?.Invoke(this, e);
        }

        private void OnButtonChanged()
        {
            OnPropertyChanged("IsGamepad");
            OnPropertyChanged("IsKeyScanCode");
            OnPropertyChanged("IsMouseButton");
            OnPropertyChanged("IsSet");
        }

        public void CopyFromModel(KeyBindingsModel.AssociatedControllerButton model)
        {
            GamepadButton = model.GamepadButton;
            KeyScanCode = model.KeyScanCode ?? KeyScanCodeV2.NoMap;
            ControllerBindingFrameMode = model.ControllerBindingFrameMode;
        }

        public void CopyToModel(KeyBindingsModel.AssociatedControllerButton model)
        {
            model.GamepadButton = GamepadButton;
            model.KeyScanCode = KeyScanCode;
            model.ControllerBindingFrameMode = ControllerBindingFrameMode;
        }
    }
}
