using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.Infrastructure.KeyBindings.Mask
{
    /// <summary>
    /// The keys of a mask. Reading a slot past the end adds empty slots up to it, so a reader can
    /// fill slot after slot. Only the relevant slots (those that name a key) count.
    /// </summary>
    [Serializable]
    public class MaskItemConditionCollection : ObservableCollection<MaskItemCondition>
    {
        public MaskItem HostMaskItem { get; }

        public MaskItemBitMaskWrapper MaskItemBitMaskWrapper { get; private set; } = new MaskItemBitMaskWrapper();

        public MaskItemConditionCollection(MaskItem hostMaskItem)
        {
            HostMaskItem = hostMaskItem;
        }

        public new MaskItemCondition this[int index]
        {
            get
            {
                while (Count <= index)
                {
                    Add(new MaskItemCondition());
                }
                return base[index];
            }
            set { base[index] = value; }
        }

        public IEnumerable<MaskItemCondition> GetRelevantItemsCollection()
        {
            return this.Where(x => !x.IsNotSelected);
        }

        public int RelevantItemsCount
        {
            get { return GetRelevantItemsCollection().Count(); }
        }

        public bool IsGamepadButtonPresent(GamepadButton gamepadButton)
        {
            return GetRelevantItemsCollection().Any(x => x.IsGamepadCondition && x.GamepadButton == gamepadButton);
        }

        public bool IsKeyScanCodePresent(KeyScanCodeV2 keyScanCode)
        {
            return GetRelevantItemsCollection().Any(x => x.IsKeyScanCodeCondition && ReferenceEquals(x.KeyScanCode, keyScanCode));
        }

        public bool IsZoneOrDirectionsPresent()
        {
            return GetRelevantItemsCollection().Any(x => x.IsGamepadCondition && x.GamepadButton.IsAnyZoneOrDirections());
        }

        /// <summary>
        /// Rebuilds MaskItemBitMaskWrapper from the relevant slots.
        /// </summary>
        public void RecalculateBitMask()
        {
            MaskItemBitMaskWrapper = new MaskItemBitMaskWrapper(GetRelevantItemsCollection());
        }
    }

    /// <summary>
    /// A mask's keys in a form that does not depend on slot order: one number per key (family,
    /// number within the family, button or scan code), sorted. Two masks on the same keys are equal.
    /// </summary>
    [Serializable]
    public class MaskItemBitMaskWrapper
    {
        public List<ulong> MaskItemBitMaskList { get; } = new List<ulong>();

        public MaskItemBitMaskWrapper()
        {
        }

        public MaskItemBitMaskWrapper(IEnumerable<MaskItemCondition> conditions)
        {
            foreach (MaskItemCondition condition in conditions)
            {
                ulong key = condition.IsGamepadCondition ? (ulong)condition.GamepadButton : (ulong)KeyScanCodeV2.GetIndex(condition.KeyScanCode);
                MaskItemBitMaskList.Add(((ulong)condition.ControllerFamily << 48) | ((ulong)condition.ControllerFamilyIndex << 32) | key);
            }
            MaskItemBitMaskList.Sort();
        }

        public override bool Equals(object obj)
        {
            return obj is MaskItemBitMaskWrapper other && MaskItemBitMaskList.SequenceEqual(other.MaskItemBitMaskList);
        }

        public override int GetHashCode()
        {
            return MaskItemBitMaskList.Aggregate(17, (hash, item) => hash * 31 + item.GetHashCode());
        }
    }
}
