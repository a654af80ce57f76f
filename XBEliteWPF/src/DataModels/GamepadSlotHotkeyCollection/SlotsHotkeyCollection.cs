/*
 * Holds one controller's four slot hotkeys, each made of an on/off flag and an observable
 * collection of the buttons or keys pressed together for it, along with the controller types,
 * family and display name they apply to. The display name, slot flags and slot collections are all
 * set through SetProperty, while ControllerTypes and ControllerFamily are set directly. Clone
 * builds a separate copy: it copies the type list into a new list, rebuilds each slot's collection
 * with CloneButtons, and copies IsChanged last.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using XBEliteWPF.DataModels.GamepadActiveProfiles;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings;

namespace XBEliteWPF.DataModels.GamepadSlotHotkeyCollection
{
    /// <summary>
    /// The hotkeys of one controller that switch it to slot 1-4: for each slot, whether its hotkey
    /// is on, and the buttons (or keys) pressed together for it.
    /// </summary>
    [Serializable]
    public class SlotsHotkeyCollection : BaseSerializable
    {
        private string _displayName;
        private bool _isSlot1Enabled;
        private bool _isSlot2Enabled;
        private bool _isSlot3Enabled;
        private bool _isSlot4Enabled;
        /// <summary>
        /// Each slot's collection starts out empty rather than null, so its getter returns null
        /// only if a setter has been given null.
        /// </summary>
        private ObservableCollection<AssociatedControllerButton> _slot1AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>();
        private ObservableCollection<AssociatedControllerButton> _slot2AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>();
        private ObservableCollection<AssociatedControllerButton> _slot3AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>();
        private ObservableCollection<AssociatedControllerButton> _slot4AssociatedButtonCollection = new ObservableCollection<AssociatedControllerButton>();

        /// <summary>
        /// ControllerTypes and ControllerFamily are plain auto-properties and do not go through
        /// SetProperty, unlike every other settable property here.
        /// </summary>
        public List<ControllerTypeEnum> ControllerTypes { get; set; }

        public ControllerFamily ControllerFamily { get; set; }

        public string DisplayName
        {
            get { return _displayName; }
            set { SetProperty(ref _displayName, value); }
        }

        public bool IsSlot1Enabled
        {
            get { return _isSlot1Enabled; }
            set { SetProperty(ref _isSlot1Enabled, value); }
        }

        public bool IsSlot2Enabled
        {
            get { return _isSlot2Enabled; }
            set { SetProperty(ref _isSlot2Enabled, value); }
        }

        public bool IsSlot3Enabled
        {
            get { return _isSlot3Enabled; }
            set { SetProperty(ref _isSlot3Enabled, value); }
        }

        public bool IsSlot4Enabled
        {
            get { return _isSlot4Enabled; }
            set { SetProperty(ref _isSlot4Enabled, value); }
        }

        /// <summary>
        /// Only replacing the whole collection goes through this setter and SetProperty; adding or
        /// removing buttons in the existing collection raises just that collection's own change
        /// events.
        /// </summary>
        public ObservableCollection<AssociatedControllerButton> Slot1AssociatedButtonCollection
        {
            get { return _slot1AssociatedButtonCollection; }
            set { SetProperty(ref _slot1AssociatedButtonCollection, value); }
        }

        public ObservableCollection<AssociatedControllerButton> Slot2AssociatedButtonCollection
        {
            get { return _slot2AssociatedButtonCollection; }
            set { SetProperty(ref _slot2AssociatedButtonCollection, value); }
        }

        public ObservableCollection<AssociatedControllerButton> Slot3AssociatedButtonCollection
        {
            get { return _slot3AssociatedButtonCollection; }
            set { SetProperty(ref _slot3AssociatedButtonCollection, value); }
        }

        public ObservableCollection<AssociatedControllerButton> Slot4AssociatedButtonCollection
        {
            get { return _slot4AssociatedButtonCollection; }
            set { SetProperty(ref _slot4AssociatedButtonCollection, value); }
        }

        /// <summary>
        /// The name is written straight to _displayName, so neither the DisplayName setter nor
        /// SetProperty runs here; the slot flags stay false and the slot collections stay empty.
        /// </summary>
        public SlotsHotkeyCollection(List<ControllerTypeEnum> controllerTypes, ControllerFamily controllerFamily, string displayName)
        {
            ControllerTypes = controllerTypes;
            ControllerFamily = controllerFamily;
            _displayName = displayName;
        }

        protected SlotsHotkeyCollection(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// A copy that shares nothing changeable with this one: its button collections hold new
        /// buttons with the same values.
        /// </summary>
        public SlotsHotkeyCollection Clone()
        {
            // ControllerTypes is copied into a new list so later edits to either object's list do
            // not reach the other; if ControllerTypes is null, the List constructor throws
            // ArgumentNullException.
            SlotsHotkeyCollection clone = new SlotsHotkeyCollection(new List<ControllerTypeEnum>(ControllerTypes), ControllerFamily, DisplayName)
            {
                IsSlot1Enabled = IsSlot1Enabled,
                IsSlot2Enabled = IsSlot2Enabled,
                IsSlot3Enabled = IsSlot3Enabled,
                IsSlot4Enabled = IsSlot4Enabled,
                Slot1AssociatedButtonCollection = CloneButtons(Slot1AssociatedButtonCollection),
                Slot2AssociatedButtonCollection = CloneButtons(Slot2AssociatedButtonCollection),
                Slot3AssociatedButtonCollection = CloneButtons(Slot3AssociatedButtonCollection),
                Slot4AssociatedButtonCollection = CloneButtons(Slot4AssociatedButtonCollection)
            };
            // IsChanged is copied after the initializer, once every property setter has run, so
            // the clone ends up with this object's flag whatever those setters did to it.
            clone.IsChanged = IsChanged;
            return clone;
        }

        private static ObservableCollection<AssociatedControllerButton> CloneButtons(ObservableCollection<AssociatedControllerButton> buttons)
        {
            // Each button is rebuilt as a new AssociatedControllerButton in the source order, and
            // only GamepadButton, KeyScanCode and ControllerBindingFrameMode are carried over; any
            // other property of the new button keeps its default.
            return new ObservableCollection<AssociatedControllerButton>(buttons.Select(button => new AssociatedControllerButton
            {
                GamepadButton = button.GamepadButton,
                KeyScanCode = button.KeyScanCode,
                ControllerBindingFrameMode = button.ControllerBindingFrameMode
            }));
        }
    }
}
