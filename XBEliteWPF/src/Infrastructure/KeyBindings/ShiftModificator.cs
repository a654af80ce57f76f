/*
 * A view-model for one shift modifier in a key binding editor. It extends
 * AssociatedControllerButton with a description, a toggle flag, an edit-mode flag and three theme
 * brushes looked up by the modifier's number, each also offered as a faint copy. The edit and
 * remove commands work through the shared HostCollection's CurrentEditItem: editing makes this
 * instance current, and removing resets it and clears the current item if that item equals this
 * one. CopyFromModel and CopyToModel move state to and from the persisted model, running the base
 * copy first.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using Newtonsoft.Json;
using Prism.Commands;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindingsModel;

namespace XBEliteWPF.Infrastructure.KeyBindings
{
    public class ShiftModificator : AssociatedControllerButton
    {
        public ShiftModificatorNum ShiftModificatorNum { get; set; }
        /// <summary>
        /// Edit and Remove read and write CurrentEditItem on this collection, so it must be set
        /// before either command runs.
        /// </summary>
        public ShiftModificators.ShiftModificatorDictionary HostCollection { get; set; }
        private bool _isToggle;
        private string _description;
        private bool _isEditMode;

        public string Description
        {
            get { return this._description; }
            set { SetProperty(ref this._description, value); }
        }

        public bool IsToggle
        {
            get
            {
                return _isToggle;
            }
            set
            {
                bool oldValue = _isToggle;
                // oldValue is captured before SetProperty overwrites the field, and the extra
                // ControllerButtonChanged event fires only when SetProperty reports a real change.
                if (SetProperty(ref _isToggle, value))
                {
                    RaiseControllerButtonChanged(new PropertyChangedExtendedEventArgs("IsToggle", typeof(bool), oldValue, value));
                }
            }
        }

        public bool IsEditMode
        {
            get { return _isEditMode; }
            set { SetProperty(ref _isEditMode, value); }
        }

        private SolidColorBrush _shiftBrush;
        private SolidColorBrush _shiftBrushHighlighted;
        private SolidColorBrush _shiftBrushPressed;

        public SolidColorBrush ShiftBrushSemiTransparent
        {
            get
            {
                // A clone is taken so the 0.1 opacity does not touch the brush from the resources,
                // which may be shared or frozen. ShiftBrush must be non-null here.
                SolidColorBrush brush = this.ShiftBrush.Clone();
                brush.Opacity = 0.1;
                return brush;
            }
        }

        public SolidColorBrush ShiftBrush
        {
            get { return this._shiftBrush; }
            set
            {
                // Reference comparison: assigning the same brush again raises no notifications.
                // The faint variant is notified too because its getter is derived from this brush.
                if (this._shiftBrush == value) return;
                this._shiftBrush = value;
                this.OnPropertyChanged("ShiftBrush");
                this.OnPropertyChanged("ShiftBrushSemiTransparent");
            }
        }


        public SolidColorBrush ShiftBrushHighlightedSemiTransparent
        {
            get
            {
                SolidColorBrush brush = this.ShiftBrushHighlighted.Clone();
                brush.Opacity = 0.1;
                return brush;
            }
        }

        public SolidColorBrush ShiftBrushHighlighted
        {
            get { return this._shiftBrushHighlighted; }
            set
            {
                if (this._shiftBrushHighlighted == value) return;
                this._shiftBrushHighlighted = value;
                this.OnPropertyChanged("ShiftBrushHighlighted");
                this.OnPropertyChanged("ShiftBrushHighlightedSemiTransparent");
            }
        }

        public SolidColorBrush ShiftBrushPressedSemiTransparent
        {
            get
            {
                SolidColorBrush brush = this.ShiftBrushPressed.Clone();
                brush.Opacity = 0.1;
                return brush;
            }
        }

        public SolidColorBrush ShiftBrushPressed
        {
            get { return this._shiftBrushPressed; }
            set
            {
                if (this._shiftBrushPressed == value) return;
                this._shiftBrushPressed = value;
                this.OnPropertyChanged("ShiftBrushPressed");
                this.OnPropertyChanged("ShiftBrushPressedSemiTransparent");
            }
        }

        private DelegateCommand _edit;
        public DelegateCommand EditCommand
        {
            // Created on first access and cached, so bindings always get the same command
            // instance.
            get { return _edit ?? (_edit = new DelegateCommand(Edit)); }
        }
        private void Edit()
        {
            HostCollection.CurrentEditItem = this;
        }

        private DelegateCommand _remove;
        public DelegateCommand RemoveCommand
        {
            get { return _remove ?? (_remove = new DelegateCommand(Remove)); }
        }
        private void Remove()
        {
            // Reset runs unconditionally; the current edit item is cleared only if it matches by
            // the value equality defined below, not just by reference.
            Reset();
            if (HostCollection.CurrentEditItem != null && HostCollection.CurrentEditItem.Equals(this))
            {
                HostCollection.CurrentEditItem = null;
            }
        }

        public ShiftModificator(ShiftModificators.ShiftModificatorDictionary hostCollection, ShiftModificatorNum shiftModificatorNum)
        {
            this.HostCollection = hostCollection;
            this.ShiftModificatorNum = shiftModificatorNum;

            // Resource keys are built from the enum value's name, so a value named X looks up
            // "XBrush", "XBrushHighlighted" and "XBrushPressed". A missing key or a brush of
            // another type leaves the property null.
            this.ShiftBrush = System.Windows.Application.Current.TryFindResource(string.Format("{0}Brush", this.ShiftModificatorNum)) as SolidColorBrush;
            this.ShiftBrushHighlighted = System.Windows.Application.Current.TryFindResource(string.Format("{0}BrushHighlighted", this.ShiftModificatorNum)) as SolidColorBrush;
            this.ShiftBrushPressed = System.Windows.Application.Current.TryFindResource(string.Format("{0}BrushPressed", this.ShiftModificatorNum)) as SolidColorBrush;
        }

        /// <summary>
        /// Resets modificator state
        /// </summary>
        public void Reset()
        {
            // Resets the base button assignment to its default, then turns toggling off. This
            // raises the IsToggle change event only if it was on.
            this.SetDefaultButtons(false);
            this.IsToggle = false;
        }

        #region Sync with model
        public void CopyFromModel(KeyBindingsModel.ShiftModificator model)
        {
            // The base copy runs first, then the modifier-specific fields are layered on top.
            base.CopyFromModel(model);
            this.Description = model.Description;
            this.ShiftModificatorNum = model.ShiftModificatorNum;
            this.IsToggle = model.IsToggle;
        }

        public void CopyToModel(KeyBindingsModel.ShiftModificator model)
        {
            base.CopyToModel(model);
            model.Description = this.Description;
            model.ShiftModificatorNum = this.ShiftModificatorNum;
            model.IsToggle = this.IsToggle;
        }

        public bool Equals(ShiftModificator other)
        {
            if (other is null)  return false;
            if (ReferenceEquals(this, other))  return true;
            // Identity is the gamepad button, key scan code, modifier number and frame mode.
            // Description, IsToggle, IsEditMode and the brushes are ignored, so two differently
            // described modifiers on the same button compare equal.
            return this.GamepadButton == other.GamepadButton && this.KeyScanCode == other.KeyScanCode && this.ShiftModificatorNum == other.ShiftModificatorNum && this.ControllerBindingFrameMode == other.ControllerBindingFrameMode;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type match is required, so an instance of a derived type never equals a
            // plain ShiftModificator.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ShiftModificator)obj);
        }
        #endregion
    }
}
