using System;
using System.Linq;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.Wrappers;
using XBEliteWPF.ViewModels.Base;

namespace XBEliteWPF.Infrastructure.KeyBindings.XBBindingDirectionalGroups
{
    /// <summary>
    /// The four directions of a stick, the gyro or the mouse, with the zone thresholds of each axis
    /// (low, medium, high) and the mouse sensitivity used when the group drives the mouse.
    /// </summary>
    [Serializable]
    public class BaseDirectionalAnalogGroup : ZBindable
    {
        private readonly ushort _defaultLow;
        private readonly ushort _defaultMed;
        private readonly ushort _defaultHigh;

        public BaseXBBindingCollection HostCollection { get; }

        public GamepadButton UpButton { get; }

        public GamepadButton DownButton { get; }

        public GamepadButton LeftButton { get; }

        public GamepadButton RightButton { get; }

        public ushort XLow { get; set; }

        public ushort XMed { get; set; }

        public ushort XHigh { get; set; }

        public ushort YLow { get; set; }

        public ushort YMed { get; set; }

        public ushort YHigh { get; set; }

        public int MouseSensitivity { get; set; }

        /// <summary>
        /// The mouse sensitivity of the Y axis when the group drives the mouse.
        /// </summary>
        public int MouseSensitivityY { get; set; }

        /// <summary>
        /// The group's response curve; null when the config sets none.
        /// </summary>
        public DISC_SOFT_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE Sensitivity { get; set; }

        public int XSensitivity { get; set; }

        public int YSensitivity { get; set; }

        public bool IsUseGlobalMouseSensitivity { get; set; } = true;

        public bool IsHardwareDeadzone { get; set; }

        public bool IsRadialZoning { get; set; } = true;

        public bool IsEllipticZoning
        {
            get { return !IsRadialZoning; }
            set { IsRadialZoning = !value; }
        }

        /// <summary>
        /// The zones may take different X and Y values (elliptic zoning).
        /// </summary>
        public bool IsZonesShapeChangeAllowed { get; set; } = true;

        public BaseDirectionalAnalogGroup(BaseXBBindingCollection hostCollection, GamepadButton up, GamepadButton down, GamepadButton left, GamepadButton right,
            ushort defaultLow, ushort defaultMed, ushort defaultHigh)
        {
            HostCollection = hostCollection;
            UpButton = up;
            DownButton = down;
            LeftButton = left;
            RightButton = right;
            _defaultLow = defaultLow;
            _defaultMed = defaultMed;
            _defaultHigh = defaultHigh;
            XLow = YLow = defaultLow;
            XMed = YMed = defaultMed;
            XHigh = YHigh = defaultHigh;
        }

        public XBBinding UpDirectionValue
        {
            get { return HostCollection[UpButton]; }
        }

        public XBBinding DownDirectionValue
        {
            get { return HostCollection[DownButton]; }
        }

        public XBBinding LeftDirectionValue
        {
            get { return HostCollection[LeftButton]; }
        }

        public XBBinding RightDirectionValue
        {
            get { return HostCollection[RightButton]; }
        }

        private XBBinding[] Directions
        {
            get { return new[] { UpDirectionValue, DownDirectionValue, LeftDirectionValue, RightDirectionValue }; }
        }

        /// <summary>
        /// The mouse sensitivity in force: the collection's when the group follows it.
        /// </summary>
        public int GlobalMouseSensitivity
        {
            get { return IsUseGlobalMouseSensitivity && HostCollection != null ? HostCollection.MouseSensitivity : MouseSensitivity; }
        }

        public bool IsUnmapped
        {
            get { return Array.TrueForAll(Directions, x => x.IsUnmapped); }
        }

        public void Unmap()
        {
            foreach (XBBinding direction in Directions)
            {
                direction.RemapedTo = GamepadButtonDescription.Unmapped;
            }
        }

        /// <summary>
        /// A curve of its own needs the advanced mapping feature; a preset curve the Xbox One and
        /// Elite controllers take without it.
        /// </summary>
        public bool IsSensitivityAllowedForController(ControllerTypeEnum controllerType, bool isAdvancedMappingFeatureUnlocked)
        {
            return isAdvancedMappingFeatureUnlocked || Sensitivity == null || (!Sensitivity.IsCustom() && controllerType.IsXboxEliteOrOne());
        }

        public bool IsAnyDirectionVirtualMappingPresent
        {
            get { return Array.Exists(Directions, x => x.IsAnyActivatorVirtualMappingPresent); }
        }

        public bool IsZoneChangesPresent()
        {
            return XLow != _defaultLow || XMed != _defaultMed || XHigh != _defaultHigh ||
                   YLow != _defaultLow || YMed != _defaultMed || YHigh != _defaultHigh;
        }

        private bool IsBoundTo(KeyScanCodeV2 up, KeyScanCodeV2 down, KeyScanCodeV2 left, KeyScanCodeV2 right)
        {
            return ReferenceEquals(UpDirectionValue.SingleActivator.MappedKey, up) &&
                   ReferenceEquals(DownDirectionValue.SingleActivator.MappedKey, down) &&
                   ReferenceEquals(LeftDirectionValue.SingleActivator.MappedKey, left) &&
                   ReferenceEquals(RightDirectionValue.SingleActivator.MappedKey, right);
        }

        /// <summary>
        /// Each direction drives the same direction of the virtual left stick.
        /// </summary>
        public bool IsBoundToVirtualLeftStick
        {
            get { return IsBoundTo(KeyScanCodeV2.GamepadButtonLeftStickUp, KeyScanCodeV2.GamepadButtonLeftStickDown, KeyScanCodeV2.GamepadButtonLeftStickLeft, KeyScanCodeV2.GamepadButtonLeftStickRight); }
        }

        public bool IsBoundToVirtualRightStick
        {
            get { return IsBoundTo(KeyScanCodeV2.GamepadButtonRightStickUp, KeyScanCodeV2.GamepadButtonRightStickDown, KeyScanCodeV2.GamepadButtonRightStickLeft, KeyScanCodeV2.GamepadButtonRightStickRight); }
        }
    }

    /// <summary>
    /// The gyro's directions; in tilt mode the controller's angle drives them, else its motion.
    /// </summary>
    [Serializable]
    public class GyroTiltDirectionalGroup : BaseDirectionalAnalogGroup
    {
        public bool IsTiltMode { get; set; }

        public GyroTiltDirectionalGroup(BaseXBBindingCollection hostCollection)
            : base(hostCollection, GamepadButton.BTN_GYRO_TILT_UP, GamepadButton.BTN_GYRO_TILT_DOWN, GamepadButton.BTN_GYRO_TILT_LEFT, GamepadButton.BTN_GYRO_TILT_RIGHT, Constants.GyroLowZone, Constants.GyroMedZone, Constants.GyroHighZone)
        {
        }
    }

    /// <summary>
    /// The mouse's directions, with the mouse-stick settings: spring mode (the stick springs back
    /// when the mouse stops), the noise filter and the X/Y scale factors of the zone tracking.
    /// </summary>
    [Serializable]
    public class MouseDirectionalGroup : BaseDirectionalAnalogGroup
    {
        public bool SpringMode { get; set; } = Constants.MouseStickDefaultSpringMode;

        public ushort NoiseFilter { get; set; } = Constants.MouseStickNoiseFilter;

        public ushort ScaleFactorX { get; set; } = Constants.MouseStickScaleFactor;

        public ushort ScaleFactorY { get; set; } = Constants.MouseStickScaleFactor;

        public MouseDirectionalGroup(BaseXBBindingCollection hostCollection)
            : base(hostCollection, GamepadButton.BTN_MOUSE_UP, GamepadButton.BTN_MOUSE_DOWN, GamepadButton.BTN_MOUSE_LEFT, GamepadButton.BTN_MOUSE_RIGHT, Constants.MouseLowZone, Constants.MouseMedZone, Constants.MouseHighZone)
        {
        }

        private bool IsAnyZoneVirtualMappingPresent(Func<GamepadButton, bool> isZone)
        {
            return HostCollection.Any(x => x.Key.IsMouseZone() && isZone(x.Key) && x.Value.IsAnyActivatorVirtualMappingPresent);
        }

        /// <summary>
        /// A mouse zone without a direction (low, medium, high) has a virtual mapping.
        /// </summary>
        public bool IsAnyZoneAllowedVirtualMappingPresent
        {
            get { return IsAnyZoneVirtualMappingPresent(x => !x.IsMouseZoneDirectional()); }
        }

        /// <summary>
        /// A mouse zone with a direction (low up ... high right) has a virtual mapping.
        /// </summary>
        public bool IsAnyZoneDirectionalVirtualMappingPresent
        {
            get { return IsAnyZoneVirtualMappingPresent(x => x.IsMouseZoneDirectional()); }
        }
    }
}
