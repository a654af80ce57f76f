using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings.MacroBinding;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.ViewModels.Base;

namespace XBEliteWPF.Infrastructure.KeyBindings.ActivatorXB
{
    /// <summary>
    /// What one way of pressing a button (single, long, double...) does: a mapped key, a macro, a
    /// rumble, with its turbo and toggle settings.
    /// </summary>
    [Serializable]
    public class ActivatorXBBinding : ZBindable
    {
        private BaseRewasdMapping _mappedKey;
        private string _description;
        private MacroSequence _macroSequence;

        public GamepadButton GamepadButton { get; }

        public ActivatorType ActivatorType { get; }

        /// <summary>
        /// The binding whose activators this is one of: an edit of the activator marks it changed.
        /// </summary>
        public XBBinding HostXBBinding { get; set; }

        public override bool IsChanged
        {
            get { return base.IsChanged; }
            set
            {
                base.IsChanged = value;
                if (value && HostXBBinding != null)
                {
                    HostXBBinding.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Adding, removing or moving its items is an edit of the activator.
        /// </summary>
        public MacroSequence MacroSequence
        {
            get { return _macroSequence; }
            set
            {
                _macroSequence = value;
                _macroSequence.CollectionChanged += (s, e) => IsChanged = true;
            }
        }

        public BaseRewasdMapping MappedKey
        {
            get { return _mappedKey; }
            set { SetProperty(ref _mappedKey, value ?? KeyScanCodeV2.NoMap); }
        }

        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        public bool IsTurbo { get; private set; }

        public bool IsToggle { get; private set; }

        public uint TurboDelay { get; set; }

        public bool turboFlagForCompiler { get; set; }

        public bool toggleFlagForCompiler { get; set; }

        /// <summary>
        /// Set by the compiler while it maps the button to itself for the duration of a compile.
        /// </summary>
        public bool AutoMapFlagForCompiler { get; set; }

        public bool IsRumbleLeftMotor { get; private set; }

        public bool IsRumbleRightMotor { get; private set; }

        public bool IsRumbleLeftTrigger { get; private set; }

        public bool IsRumbleRightTrigger { get; private set; }

        public uint RumbleLeftMotorSpeed { get; set; }

        public uint RumbleRightMotorSpeed { get; set; }

        public uint RumbleLeftTriggerSpeed { get; set; }

        public uint RumbleRightTriggerSpeed { get; set; }

        public uint RumbleDuration { get; set; }

        public ActivatorXBBinding(GamepadButton gamepadButton, ActivatorType activatorType, MacroSequence macroSequence, BaseRewasdMapping mappedKey, string description)
        {
            GamepadButton = gamepadButton;
            ActivatorType = activatorType;
            MacroSequence = macroSequence ?? new MacroSequence(gamepadButton, MacroSequenceType.Onetime, activatorType);
            MappedKey = mappedKey;
            Description = description;
        }

        /// <summary>
        /// The mapped key's code for the compiler: its index in the scan-code table, 0 when the
        /// mapping is not a scan code.
        /// </summary>
        public ushort MappedKeyBytes
        {
            get
            {
                KeyScanCodeV2 keyScanCode = MappedKey as KeyScanCodeV2;
                return keyScanCode == null ? (ushort)0 : (ushort)Math.Max(0, KeyScanCodeV2.GetIndex(keyScanCode));
            }
        }

        public bool IsRumble
        {
            get { return IsRumbleLeftMotor || IsRumbleRightMotor || IsRumbleLeftTrigger || IsRumbleRightTrigger; }
        }

        /// <summary>
        /// A key is mapped (NoInheritance counts: it blocks the main layer) or a macro is set.
        /// </summary>
        public bool IsVirtualMappingPresentSkipRumble
        {
            get { return (MappedKey != null && !MappedKey.IsNotMapped) || MacroSequence.Count > 0; }
        }

        public bool IsVirtualMappingPresent
        {
            get { return IsVirtualMappingPresentSkipRumble || IsRumble; }
        }

        /// <summary>
        /// A plain one-key mapping: a real key and no macro.
        /// </summary>
        public bool IsOneKeyVirtualMappingPresent
        {
            get { return MacroSequence.Count == 0 && MappedKey != null && !MappedKey.IsNotMapped && !MappedKey.IsDoNotInherit; }
        }

        public bool IsDescriptionPresent
        {
            get { return !string.IsNullOrEmpty(Description); }
        }

        /// <summary>
        /// Macros are a licensed feature.
        /// </summary>
        public bool IsMacroSequenceNeedLicence
        {
            get { return MacroSequence.Count > 0; }
        }

        public void SetIsTurboLocal(bool isTurbo)
        {
            IsTurbo = isTurbo;
            if (isTurbo)
            {
                IsToggle = false;
            }
            IsChanged = true;
        }

        public void SetIsToggleLocal(bool isToggle)
        {
            IsToggle = isToggle;
            if (isToggle)
            {
                IsTurbo = false;
            }
            IsChanged = true;
        }

        public void SetIsRumbleLocal(bool leftMotor, bool rightMotor, bool leftTrigger, bool rightTrigger)
        {
            IsRumbleLeftMotor = leftMotor;
            IsRumbleRightMotor = rightMotor;
            IsRumbleLeftTrigger = leftTrigger;
            IsRumbleRightTrigger = rightTrigger;
            IsChanged = true;
        }

        public ActivatorXBBinding Clone()
        {
            MacroSequence macroSequence = new MacroSequence(MacroSequence.GamepadButton, MacroSequence.MacroSequenceType, MacroSequence.ActivatorType)
            {
                RepeatCount = MacroSequence.RepeatCount,
                RepeatInterval = MacroSequence.RepeatInterval,
                KeyDelay = MacroSequence.KeyDelay,
                TurboDelay = MacroSequence.TurboDelay
            };
            foreach (BaseMacro macro in MacroSequence)
            {
                macroSequence.Add(macro);
            }
            ActivatorXBBinding clone = (ActivatorXBBinding)MemberwiseClone();
            clone.MacroSequence = macroSequence;
            return clone;
        }
    }

    /// <summary>
    /// A button's activators by type. It always holds the Single activator. An activator put in
    /// it belongs to its binding.
    /// </summary>
    [Serializable]
    public class ActivatorXBBindingDictionary : Dictionary<ActivatorType, ActivatorXBBinding>
    {
        private readonly XBBinding _hostXBBinding;

        public ActivatorXBBindingDictionary(XBBinding hostXBBinding)
        {
            _hostXBBinding = hostXBBinding;
            Add(ActivatorType.Single, new ActivatorXBBinding(hostXBBinding.GamepadButton, ActivatorType.Single, null, KeyScanCodeV2.NoMap, null));
        }

        public new ActivatorXBBinding this[ActivatorType activatorType]
        {
            get { return base[activatorType]; }
            set
            {
                value.HostXBBinding = _hostXBBinding;
                base[activatorType] = value;
            }
        }

        public new void Add(ActivatorType activatorType, ActivatorXBBinding activator)
        {
            activator.HostXBBinding = _hostXBBinding;
            base.Add(activatorType, activator);
        }

        protected ActivatorXBBindingDictionary(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
