using System;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils.Clases;
using XBEliteWPF.Enums;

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

        public MainXBBindingCollection()
        {
            foreach (ShiftModificatorNum shiftModificatorNum in Enum.GetValues(typeof(ShiftModificatorNum)))
            {
                ShiftXBBindingCollections.Add(new ShiftXBBindingCollection(this, shiftModificatorNum));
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
