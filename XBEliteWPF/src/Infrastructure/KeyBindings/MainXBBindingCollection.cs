using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;

namespace XBEliteWPF.Infrastructure.KeyBindings
{
    /// <summary>
    /// The main layer of a controller config, with its four shift layers and the config's
    /// description.
    /// </summary>
    [Serializable]
    public class MainXBBindingCollection : BaseXBBindingCollection
    {
        /// <summary>
        /// The wrapper that holds this collection in a config's set of devices, if any.
        /// </summary>
        public MainXBBindingCollectionWrapper HostWrapper { get; set; }

        public string AppName { get; set; }

        public string Comment { get; set; }

        public string Author { get; set; }

        public List<string> ProcessNames { get; set; } = new List<string>();

        public SortableObservableCollection<ShiftXBBindingCollection> ShiftXBBindingCollections { get; } = new SortableObservableCollection<ShiftXBBindingCollection>();

        /// <summary>
        /// The shift modifiers of the config this collection is edited in: the buttons that switch
        /// to each shift layer.
        /// </summary>
        public ShiftModificatorDictionary ShiftModificators { get; set; }

        /// <summary>
        /// This layer or one of its shift layers changed; an edit of a binding marks its layer
        /// changed, so a change is seen when the layer's IsChanged changes.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedExtendedEventHandler OnMainOrShiftCollectionItemPropertyChangedExtended;

        /// <summary>
        /// IsChanged of this layer or of one of its shift layers changed.
        /// </summary>
        [field: NonSerialized]
        public event Action IsChangedModifiedEvent;

        public MainXBBindingCollection()
        {
            PropertyChanged += OnMainOrShiftCollectionPropertyChanged;
            foreach (ShiftModificatorNum shiftModificatorNum in Enum.GetValues(typeof(ShiftModificatorNum)))
            {
                ShiftXBBindingCollection shiftCollection = new ShiftXBBindingCollection(this, shiftModificatorNum);
                shiftCollection.PropertyChanged += OnMainOrShiftCollectionPropertyChanged;
                ShiftXBBindingCollections.Add(shiftCollection);
            }
        }

        private void OnMainOrShiftCollectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsChanged))
            {
                bool isChanged = ((BaseXBBindingCollection)sender).IsChanged;
                OnMainOrShiftCollectionItemPropertyChangedExtended?.Invoke(sender, new PropertyChangedExtendedEventArgs(e.PropertyName, typeof(bool), !isChanged, isChanged));
                IsChangedModifiedEvent?.Invoke();
            }
        }

        public bool IsChangedIncludingShiftCollections
        {
            get { return IsChanged || ShiftXBBindingCollections.Any(x => x.IsChanged); }
        }

        /// <summary>
        /// A config can be saved when it has changes.
        /// </summary>
        public bool CanSave(bool verbose, ref bool isEditStarted)
        {
            return IsChangedIncludingShiftCollections;
        }

        /// <summary>
        /// A shift layer that maps something but has no shift modifier set can never be reached:
        /// when there is one, the user is asked whether to save all the same. True when saving may
        /// go on.
        /// </summary>
        public bool CheckIfAllowedToSaveAnyShiftCollectionWithoutModifier()
        {
            bool isAnyShiftCollectionWithoutModifier = ShiftXBBindingCollections.Any(shiftCollection =>
                (shiftCollection.HasVirtualMapping || shiftCollection.Any(x => x.Value.IsRemapedOrUnmapped)) &&
                (ShiftModificators == null || !ShiftModificators[shiftCollection.ShiftModificatorNum].IsSet));
            if (!isAnyShiftCollectionWithoutModifier)
            {
                return true;
            }
            return DTMessageBox.Show("A shift layer holds mappings but has no shift button, so it can never be used. Save anyway?",
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Drops what a saved config must not hold: the compiler's results.
        /// </summary>
        public void PrepareForSave()
        {
            foreach (BaseXBBindingCollection collection in new BaseXBBindingCollection[] { this }.Concat(ShiftXBBindingCollections))
            {
                foreach (var pair in collection)
                {
                    pair.Value.CompiledPressMacroBytes = null;
                    pair.Value.CompiledReleaseMacroBytes = null;
                    pair.Value.MacroCounter = -1;
                }
            }
        }

        /// <summary>
        /// Accepts the changes of this layer and its shift layers; isEditStarted is cleared. Returns
        /// whether there was anything to accept.
        /// </summary>
        public bool SaveChanges(bool verbose, ref bool isEditStarted)
        {
            bool wasChanged = IsChangedIncludingShiftCollections;
            PrepareForSave();
            ApplyChanges();
            foreach (ShiftXBBindingCollection shiftCollection in ShiftXBBindingCollections)
            {
                shiftCollection.ApplyChanges();
            }
            isEditStarted = false;
            return wasChanged;
        }
    }
}
