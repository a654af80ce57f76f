/*
 * Holds a config's bindings per device. Each wrapper pairs a controller family and the device's
 * index within that family with one MainXBBindingCollection, which the wrapper creates itself and
 * links back through HostWrapper. Apart from the wrappers, the collection holds a mask collection
 * and virtual sticks for the main layer and for each of the four shift layers, plus the virtual
 * gamepad type. Devices are found by family and index, by scanning the list filtered by family and
 * ordered by index; on request a missing wrapper is added. FreeBindingsCollection empties the list
 * and nulls the caller's reference.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.Infrastructure.KeyBindings
{
    /// <summary>
    /// The bindings of one device of a config: the n-th gamepad, keyboard or mouse.
    /// </summary>
    [Serializable]
    public class MainXBBindingCollectionWrapper
    {
        /// <summary>
        /// Read-only after construction; wrappers made by FindCollection point to the collection
        /// that adds them.
        /// </summary>
        public MainXBBindingCollectionWrapperCollection HostCollection { get; }

        public ControllerFamily ControllerFamily { get; }

        /// <summary>
        /// The device's position within its own family, not within the whole list, so gamepad 0 and
        /// keyboard 0 can both be present.
        /// </summary>
        public byte ControllerFamilyIndex { get; }

        public MainXBBindingCollection MainXBBindingCollection { get; set; }

        public MainXBBindingCollectionWrapper(MainXBBindingCollectionWrapperCollection hostCollection, ControllerFamily controllerFamily, byte controllerFamilyIndex)
        {
            HostCollection = hostCollection;
            ControllerFamily = controllerFamily;
            ControllerFamilyIndex = controllerFamilyIndex;
            // A fresh collection, with its shift layers, is built for each wrapper and linked back
            // here. Code that holds only the MainXBBindingCollection can then reach its device
            // through HostWrapper.
            MainXBBindingCollection = new MainXBBindingCollection { HostWrapper = this };
        }

        public bool IsGamepad
        {
            get { return ControllerFamily.IsGamepad(); }
        }
    }

    /// <summary>
    /// A config's devices, with what spans them all: the masks and virtual sticks of the main layer
    /// and of each shift, and the virtual gamepad the config drives.
    /// </summary>
    [Serializable]
    public class MainXBBindingCollectionWrapperCollection : ObservableCollection<MainXBBindingCollectionWrapper>
    {
        public MaskItemCollection MainMaskBindingCollection { get; } = new MaskItemCollection(null);
        public MaskItemCollection Shift1MaskBindingCollection { get; } = new MaskItemCollection(null);
        public MaskItemCollection Shift2MaskBindingCollection { get; } = new MaskItemCollection(null);
        public MaskItemCollection Shift3MaskBindingCollection { get; } = new MaskItemCollection(null);
        public MaskItemCollection Shift4MaskBindingCollection { get; } = new MaskItemCollection(null);

        public VirtualSticks MainVirtualSticks { get; } = new VirtualSticks();
        public VirtualSticks Shift1VirtualSticks { get; } = new VirtualSticks();
        public VirtualSticks Shift2VirtualSticks { get; } = new VirtualSticks();
        public VirtualSticks Shift3VirtualSticks { get; } = new VirtualSticks();
        public VirtualSticks Shift4VirtualSticks { get; } = new VirtualSticks();

        public VirtualGamepadType VirtualGamepadType { get; set; }

        /// <summary>
        /// The config's devices drive the virtual gamepad.
        /// </summary>
        public bool IsBoundToGamepad { get; set; }

        public MaskItemCollection GetShiftMaskBindingCollection(ShiftModificatorNum shiftModificatorNum)
        {
            switch (shiftModificatorNum)
            {
                case ShiftModificatorNum.Shift1:
                    return Shift1MaskBindingCollection;
                case ShiftModificatorNum.Shift2:
                    return Shift2MaskBindingCollection;
                case ShiftModificatorNum.Shift3:
                    return Shift3MaskBindingCollection;
                // Shift4 and any value other than Shift1 to Shift3 both get Shift4's collection.
                default:
                    return Shift4MaskBindingCollection;
            }
        }

        private IEnumerable<MainXBBindingCollectionWrapper> GetCollections(ControllerFamily controllerFamily)
        {
            // Filters by family and sorts by index. The Get...Collections lists come out as index
            // 0, 1, 2 whatever order the wrappers were added in.
            return this.Where(x => x.ControllerFamily == controllerFamily).OrderBy(x => x.ControllerFamilyIndex);
        }

        /// <summary>
        /// The n-th device of the family; with create, it is added when missing. Null otherwise.
        /// </summary>
        private MainXBBindingCollectionWrapper FindCollection(ControllerFamily controllerFamily, byte index, bool create)
        {
            MainXBBindingCollectionWrapper wrapper = GetCollections(controllerFamily).FirstOrDefault(x => x.ControllerFamilyIndex == index);
            // Example: FindGamepadCollection(1, true) when only gamepad 0 exists adds gamepad 1 to
            // the list and returns it. The same call with create false returns null.
            if (wrapper == null && create)
            {
                wrapper = new MainXBBindingCollectionWrapper(this, controllerFamily, index);
                Add(wrapper);
            }
            return wrapper;
        }

        public MainXBBindingCollectionWrapper FindGamepadCollection(byte index, bool create = false)
        {
            return FindCollection(ControllerFamily.Gamepad, index, create);
        }

        public MainXBBindingCollectionWrapper FindKeyboardCollection(byte index, bool create = false)
        {
            return FindCollection(ControllerFamily.Keyboard, index, create);
        }

        public MainXBBindingCollectionWrapper FindMouseCollection(byte index, bool create = false)
        {
            return FindCollection(ControllerFamily.Mouse, index, create);
        }

        /// <summary>
        /// The lookup runs without create, so checking existence never adds a wrapper.
        /// </summary>
        public bool IsGamepadCollectionExist(byte index)
        {
            return FindGamepadCollection(index) != null;
        }

        public bool IsKeyboardCollectionExist(byte index)
        {
            return FindKeyboardCollection(index) != null;
        }

        public bool IsMouseCollectionExist(byte index)
        {
            return FindMouseCollection(index) != null;
        }

        public List<MainXBBindingCollectionWrapper> GetGamepadCollections()
        {
            return GetCollections(ControllerFamily.Gamepad).ToList();
        }

        public List<MainXBBindingCollectionWrapper> GetKeyboardCollections()
        {
            return GetCollections(ControllerFamily.Keyboard).ToList();
        }

        public List<MainXBBindingCollectionWrapper> GetMouseCollections()
        {
            return GetCollections(ControllerFamily.Mouse).ToList();
        }

        /// <summary>
        /// Lets go of a config's bindings: the devices are dropped and the reference cleared.
        /// </summary>
        public static void FreeBindingsCollection(ref MainXBBindingCollectionWrapperCollection collection)
        {
            // A null reference is let through. Clearing removes the wrappers from this list before
            // the caller's variable is set to null, so any other holder of the same collection
            // sees it empty.
            collection?.Clear();
            collection = null;
        }
    }
}
