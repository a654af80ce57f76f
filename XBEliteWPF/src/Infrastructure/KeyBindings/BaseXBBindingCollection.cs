/*
 * Holds one layer of a controller config. Bindings for gamepad buttons go in a dictionary that the
 * indexer fills on demand. The peripheral bindings, masks, four directional groups and virtual
 * sticks are created with the object and kept for its lifetime. The directional groups and the
 * mask collection get a reference back to the collection in the constructor. The left and right
 * stick zone properties only forward to the stick groups, which are the one store for those
 * values. The Has* queries walk the bindings on every read and cache nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings.ControllerBindings;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.Infrastructure.KeyBindings.XBBindingDirectionalGroups;
using XBEliteWPF.ViewModels.Base;

namespace XBEliteWPF.Infrastructure.KeyBindings
{
    /// <summary>
    /// The left and right virtual sticks' settings of a collection.
    /// </summary>
    [Serializable]
    public class VirtualSticks
    {
        /// <summary>
        /// Each VirtualSticks gets its own pair of settings at construction; the get-only
        /// properties let callers change a stick's settings in place but not swap in another
        /// object.
        /// </summary>
        public VirtualStickSettings VirtualLeftStick { get; } = new VirtualStickSettings(Stick.Left, null);

        public VirtualStickSettings VirtualRightStick { get; } = new VirtualStickSettings(Stick.Right, null);
    }

    /// <summary>
    /// The bindings of one layer (main or a shift) of a controller config: a binding per gamepad
    /// button (made on first use), the peripheral key bindings, the masks, the directional groups
    /// and the analog settings.
    /// </summary>
    [Serializable]
    public abstract class BaseXBBindingCollection : ZBindable, IEnumerable<KeyValuePair<GamepadButton, XBBinding>>
    {
        /// <summary>
        /// Holds only the buttons that were read through the indexer or assigned, so enumerating
        /// the collection yields those entries, not every GamepadButton value.
        /// </summary>
        private readonly Dictionary<GamepadButton, XBBinding> _bindings = new Dictionary<GamepadButton, XBBinding>();

        /// <summary>
        /// Runs after the property initializers below, so ControllerBindings and VirtualSticks
        /// already exist here. For a ShiftXBBindingCollection it runs before the derived
        /// constructor body, so ParentCollection and ShiftModificatorNum are still unset while the
        /// groups receive this.
        /// </summary>
        protected BaseXBBindingCollection()
        {
            LeftStickDirectionalGroup = new BaseDirectionalAnalogGroup(this, GamepadButton.BTN_LEFT_THUMBSTICK_UP, GamepadButton.BTN_LEFT_THUMBSTICK_DOWN,
                GamepadButton.BTN_LEFT_THUMBSTICK_LEFT, GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT, Constants.LeftStickLowZone, Constants.LeftStickMedZone, Constants.LeftStickHighZone);
            RightStickDirectionalGroup = new BaseDirectionalAnalogGroup(this, GamepadButton.BTN_RIGHT_THUMBSTICK_UP, GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN,
                GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT, GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT, Constants.RightStickLowZone, Constants.RightStickMedZone, Constants.RightStickHighZone);
            GyroTiltDirectionalGroup = new GyroTiltDirectionalGroup(this);
            MouseDirectionalGroup = new MouseDirectionalGroup(this);
            MaskBindingCollection = new MaskItemCollection(this);
        }

        /// <summary>
        /// The button's binding; one is made, with the button not remapped, on first use.
        /// </summary>
        public XBBinding this[GamepadButton gamepadButton]
        {
            // Reading a missing button creates and stores its binding, so a plain read changes the
            // collection. For example, the first read of BTN_DPAD_UP finds the table entry "DPad
            // Up", builds an XBBinding for it and keeps it; a second read returns that same
            // object.
            get
            {
                if (!_bindings.TryGetValue(gamepadButton, out XBBinding binding))
                {
                    // A button with no table entry still gets a binding, with a description named
                    // by the enum member's own name.
                    GamepadButtonDescription description = GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(gamepadButton)
                                                           ?? new GamepadButtonDescription(gamepadButton, gamepadButton.ToString());
                    // The same description is passed twice, which per the summary leaves the
                    // button mapped to itself.
                    binding = new XBBinding(this, description, description);
                    _bindings[gamepadButton] = binding;
                }
                return binding;
            }
            // Adds or replaces without checks. A stored null is handed back as is by the getter,
            // because TryGetValue still finds the key.
            set { _bindings[gamepadButton] = value; }
        }

        /// <summary>
        /// The button's binding if it has one, else null.
        /// </summary>
        public XBBinding TryGetValue(GamepadButton gamepadButton)
        {
            // Unlike the indexer, never adds an entry; on a miss the out variable is left null.
            _bindings.TryGetValue(gamepadButton, out XBBinding binding);
            return binding;
        }

        /// <summary>
        /// Enumerates the live dictionary, so reading a missing button through the indexer during
        /// enumeration adds an entry and the next MoveNext throws InvalidOperationException.
        /// </summary>
        public IEnumerator<KeyValuePair<GamepadButton, XBBinding>> GetEnumerator()
        {
            return _bindings.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public virtual bool IsShiftCollection
        {
            get { return false; }
        }

        public ControllerBindingsCollection ControllerBindings { get; } = new ControllerBindingsCollection();

        public MaskItemCollection MaskBindingCollection { get; }

        public VirtualSticks VirtualSticks { get; } = new VirtualSticks();

        public BaseDirectionalAnalogGroup LeftStickDirectionalGroup { get; }

        public BaseDirectionalAnalogGroup RightStickDirectionalGroup { get; }

        public GyroTiltDirectionalGroup GyroTiltDirectionalGroup { get; }

        public MouseDirectionalGroup MouseDirectionalGroup { get; }

        public int LeftStickDirectionalGroupMacroCounter { get; set; } = -1;

        public int RightStickDirectionalGroupMacroCounter { get; set; } = -1;

        public int GyroTiltDirectionalGroupMacroCounter { get; set; } = -1;

        public int MouseDirectionalGroupMacroCounter { get; set; } = -1;

        public ushort LeftStickXLow { get => LeftStickDirectionalGroup.XLow; set => LeftStickDirectionalGroup.XLow = value; }
        public ushort LeftStickXMed { get => LeftStickDirectionalGroup.XMed; set => LeftStickDirectionalGroup.XMed = value; }
        public ushort LeftStickXHigh { get => LeftStickDirectionalGroup.XHigh; set => LeftStickDirectionalGroup.XHigh = value; }
        public ushort LeftStickYLow { get => LeftStickDirectionalGroup.YLow; set => LeftStickDirectionalGroup.YLow = value; }
        public ushort LeftStickYMed { get => LeftStickDirectionalGroup.YMed; set => LeftStickDirectionalGroup.YMed = value; }
        public ushort LeftStickYHigh { get => LeftStickDirectionalGroup.YHigh; set => LeftStickDirectionalGroup.YHigh = value; }
        public ushort RightStickXLow { get => RightStickDirectionalGroup.XLow; set => RightStickDirectionalGroup.XLow = value; }
        public ushort RightStickXMed { get => RightStickDirectionalGroup.XMed; set => RightStickDirectionalGroup.XMed = value; }
        public ushort RightStickXHigh { get => RightStickDirectionalGroup.XHigh; set => RightStickDirectionalGroup.XHigh = value; }
        public ushort RightStickYLow { get => RightStickDirectionalGroup.YLow; set => RightStickDirectionalGroup.YLow = value; }
        public ushort RightStickYMed { get => RightStickDirectionalGroup.YMed; set => RightStickDirectionalGroup.YMed = value; }
        public ushort RightStickYHigh { get => RightStickDirectionalGroup.YHigh; set => RightStickDirectionalGroup.YHigh = value; }

        /// <summary>
        /// Each trigger starts with the shared zone constants and its right dead zone at the
        /// maximum zone value; unlike the stick zones, these values are stored here, not in a
        /// group.
        /// </summary>
        public ushort LeftTriggerLow { get; set; } = Constants.TriggerLowZone;
        public ushort LeftTriggerMed { get; set; } = Constants.TriggerMedZone;
        public ushort LeftTriggerHigh { get; set; } = Constants.TriggerHighZone;
        public ushort RightTriggerLow { get; set; } = Constants.TriggerLowZone;
        public ushort RightTriggerMed { get; set; } = Constants.TriggerMedZone;
        public ushort RightTriggerHigh { get; set; } = Constants.TriggerHighZone;
        public ushort LeftTriggerRightDeadZone { get; set; } = Constants.TriggerZonesMaxValue;
        public ushort RightTriggerRightDeadZone { get; set; } = Constants.TriggerZonesMaxValue;
        public bool IsHardwareDeadzoneLeftTrigger { get; set; }
        public bool IsHardwareDeadzoneRightTrigger { get; set; }

        public bool IsLeftStickXInverted { get; set; }
        public bool IsLeftStickYInverted { get; set; }
        public bool IsRightStickXInverted { get; set; }
        public bool IsRightStickYInverted { get; set; }
        public bool IsLeftStickSwapped { get; set; }
        public bool IsRightStickSwapped { get; set; }

        public ushort MouseSensitivity { get; set; } = 4;
        public ushort MouseDeflection { get; set; }
        public ushort MouseAcceleration { get; set; }
        public ushort WheelDeflection { get; set; } = 13;

        public KeyboardRepeatType VirtualKeyboardRepeatRate { get; set; } = KeyboardRepeatType.Native;
        public ushort VirtualKeyboardRepeatValue { get; set; }

        /// <summary>
        /// Merges per-button, peripheral and mask bindings into one sequence that is rebuilt on
        /// every read; a peripheral or mask entry without a binding is dropped rather than passed
        /// on as null.
        /// </summary>
        private IEnumerable<XBBinding> AllBindings
        {
            get
            {
                return _bindings.Values
                    .Concat(ControllerBindings.Select(x => x.XBBinding))
                    .Concat(MaskBindingCollection.Select(x => x.XBBinding))
                    .Where(x => x != null);
            }
        }

        /// <summary>
        /// True when at least one activator of the binding maps to a gamepad button; activators
        /// with no mapped key count as not mapped.
        /// </summary>
        private static bool IsVirtualGamepadMapping(XBBinding binding)
        {
            return binding.ActivatorXBBindingDictionary.Values.Any(x => x.MappedKey != null && x.MappedKey.IsGamepad);
        }

        /// <summary>
        /// Covers all three sources through AllBindings.
        /// </summary>
        public bool HasVirtualMapping
        {
            get { return AllBindings.Any(x => x.IsAnyActivatorVirtualMappingPresent); }
        }

        public bool HasVirtualGamepadMapping
        {
            // Looks only at per-button bindings; peripheral and mask bindings are checked by the
            // next two properties, so a caller wanting every source must combine all three.
            get { return _bindings.Values.Any(IsVirtualGamepadMapping); }
        }

        public bool HasControllerBindingsVirtualGamepadMapping
        {
            get { return ControllerBindings.Any(x => x.XBBinding != null && IsVirtualGamepadMapping(x.XBBinding)); }
        }

        public bool HasMaskVirtualGamepadMapping
        {
            get { return MaskBindingCollection.Any(x => x.XBBinding != null && IsVirtualGamepadMapping(x.XBBinding)); }
        }

        public bool HasRumble
        {
            // True when any activator of any binding in the three sources has rumble set.
            get { return AllBindings.Any(x => x.ActivatorXBBindingDictionary.Values.Any(a => a.IsRumble)); }
        }

        /// <summary>
        /// Mouse movement drives a virtual stick.
        /// </summary>
        public bool HasMouseToStick
        {
            // Asks the mouse group only; the VirtualSticks settings are not consulted.
            get { return MouseDirectionalGroup.IsBoundToVirtualLeftStick || MouseDirectionalGroup.IsBoundToVirtualRightStick; }
        }
    }

    /// <summary>
    /// A shift layer: the bindings that hold while its shift modifier is pressed.
    /// </summary>
    [Serializable]
    public class ShiftXBBindingCollection : BaseXBBindingCollection
    {
        /// <summary>
        /// The main layer this shift layer belongs to, set by the constructor after the base
        /// constructor has already built the groups.
        /// </summary>
        public MainXBBindingCollection ParentCollection { get; }

        public ShiftModificatorNum ShiftModificatorNum { get; }

        public ShiftXBBindingCollection(MainXBBindingCollection parentCollection, ShiftModificatorNum shiftModificatorNum)
        {
            ParentCollection = parentCollection;
            ShiftModificatorNum = shiftModificatorNum;
        }

        /// <summary>
        /// Overrides the base false, so code holding a BaseXBBindingCollection can tell a shift
        /// layer from the main one.
        /// </summary>
        public override bool IsShiftCollection
        {
            get { return true; }
        }
    }
}
