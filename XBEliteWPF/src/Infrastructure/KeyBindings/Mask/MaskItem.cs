using System;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils.Clases;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings.XB;
using XBEliteWPF.ViewModels.Base;

namespace XBEliteWPF.Infrastructure.KeyBindings.Mask
{
    /// <summary>
    /// A mask: keys held together, and the binding that fires while they are.
    /// </summary>
    [Serializable]
    public class MaskItem : ZBindable
    {
        public MaskItemCollection HostCollection { get; }

        public MaskItemConditionCollection MaskConditions { get; }

        public XBBinding XBBinding { get; set; }

        public MaskItem(MaskItemCollection hostCollection, XBBinding xbBinding)
        {
            HostCollection = hostCollection;
            MaskConditions = new MaskItemConditionCollection(this);
            XBBinding = xbBinding ?? new XBBinding(hostCollection?.HostCollection);
        }

        /// <summary>
        /// Another item of the collection has the same keys (see ValidateIsDuplicateToAnotherForChildren).
        /// </summary>
        public bool IsDuplicateToAnother { get; set; }

        /// <summary>
        /// Brings what is worked out from the conditions (their bit mask) up to date after they are
        /// set.
        /// </summary>
        public void ValidateInternalConditions()
        {
            MaskConditions.RecalculateBitMask();
        }

        /// <summary>
        /// A mask holds more keys than a plain binding does, and no key twice.
        /// </summary>
        public bool IsMaskConditionsValid
        {
            get
            {
                List<MaskItemCondition> conditions = MaskConditions.GetRelevantItemsCollection().ToList();
                if (conditions.Count <= (int)DefinedValues.COMPLEX_MASK_VALID_SUBKEYS_NUMBER)
                {
                    return false;
                }
                for (int i = 0; i < conditions.Count; i++)
                {
                    for (int j = i + 1; j < conditions.Count; j++)
                    {
                        if (conditions[i].IsSameKey(conditions[j]))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }
    }

    /// <summary>
    /// The masks of one binding collection.
    /// </summary>
    [Serializable]
    public class MaskItemCollection : SortableObservableCollection<MaskItem>
    {
        public BaseXBBindingCollection HostCollection { get; }

        public bool SuppressNotification { get; set; }

        public MaskItemCollection(BaseXBBindingCollection hostCollection)
        {
            HostCollection = hostCollection;
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!SuppressNotification)
            {
                base.OnCollectionChanged(e);
            }
        }

        /// <summary>
        /// Marks each item whose keys an earlier item already has.
        /// </summary>
        public void ValidateIsDuplicateToAnotherForChildren()
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].IsDuplicateToAnother = this.Take(i).Any(x => x.MaskConditions.MaskItemBitMaskWrapper.Equals(this[i].MaskConditions.MaskItemBitMaskWrapper));
            }
        }

        /// <summary>
        /// The gamepad buttons the valid masks use, each once; with a controller number, only those
        /// on that gamepad.
        /// </summary>
        public List<GamepadButton> GetAllUniqueGamepadButtons(int? controllerIndex = null)
        {
            return this.Where(x => x.IsMaskConditionsValid)
                .SelectMany(x => x.MaskConditions.GetRelevantItemsCollection())
                .Where(x => x.IsGamepadCondition && (controllerIndex == null || x.ControllerFamilyIndex == controllerIndex))
                .Select(x => x.GamepadButton)
                .Distinct()
                .ToList();
        }
    }
}
