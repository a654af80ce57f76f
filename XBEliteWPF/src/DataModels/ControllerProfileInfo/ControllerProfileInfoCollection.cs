/*
 * Holds the profile slots of one controller family in an array that is kept at least 15 entries
 * long, with no null slots. The default constructor and the deserialization constructor both run
 * the same normalization. The object also stores, among its additional parameters, how many
 * ControllerTypeEnum names existed when it was last updated. Comparing that stored count with the
 * current one tells callers whether the profile infos need refreshing.
 */
using System;
using System.Runtime.Serialization;
using XBEliteWPF.DataModels.GamepadActiveProfiles;
using XBEliteWPF.Enums;

namespace XBEliteWPF.DataModels.ControllerProfileInfo
{
    /// <summary>
    /// Класс, представляющий профили для определенного устройства (массив из 15 (или больше в будущем) профилей)
    /// </summary>
    [Serializable]
    public class ControllerProfileInfoCollection : BaseSerializable
    {
        /// <summary>
        /// Тип устройства
        /// </summary>
        public ControllerFamily ControllerFamily { get; set; }

        /// <summary>
        /// Массив профилей (15 штук)
        /// </summary>
        public ControllerProfileInfo[] ControllerProfileInfos { get; set; }

        public ControllerProfileInfoCollection()
        {
            CreateResizeProfileCollection();
        }

        protected ControllerProfileInfoCollection(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            CreateResizeProfileCollection();
        }

        private void CreateResizeProfileCollection()
        {
            // A null array is replaced by a new 15-slot array, and a shorter array is grown to 15
            // with its existing entries kept. A longer array is left as it is.
            if (ControllerProfileInfos == null)
            {
                ControllerProfileInfos = new ControllerProfileInfo[15];
            }
            else if (ControllerProfileInfos.Length < 15)
            {
                // Array.Resize needs a ref variable, which a property cannot supply, so the array
                // goes through a local and is assigned back.
                ControllerProfileInfo[] profileInfos = ControllerProfileInfos;
                Array.Resize(ref profileInfos, 15);
                ControllerProfileInfos = profileInfos;
            }

            // Fills every empty slot, including those added by Resize. For example, a 10-entry
            // array gains five new ControllerProfileInfo objects at indexes 10 to 14.
            for (int i = 0; i < ControllerProfileInfos.Length; i++)
            {
                if (ControllerProfileInfos[i] == null)
                {
                    ControllerProfileInfos[i] = new ControllerProfileInfo();
                }
            }
        }

        private int GetControllerTypeEnumItemsCount()
        {
            // The count is kept in the additional parameters under this key, not in a property of
            // its own.
            return this.GetAdditionalParametersMember<int>("ControllerTypeEnumItemsCount");
        }

        private void SetControllerTypeEnumItemsCount(int value)
        {
            this.SetAdditionalParametersMember("ControllerTypeEnumItemsCount", value);
        }

        public void UpdateControllerTypeEnumItemsCount()
        {
            // Records the number of names the enum has right now.
            SetControllerTypeEnumItemsCount(Enum.GetNames(typeof(ControllerTypeEnum)).Length);
        }

        public bool ShouldRefreshControllerProfileInfos()
        {
            // True when the enum now has more names than were recorded, for example a stored 20
            // against 22 current names. After UpdateControllerTypeEnumItemsCount runs, this
            // returns false until the enum grows again.
            return GetControllerTypeEnumItemsCount() < Enum.GetNames(typeof(ControllerTypeEnum)).Length;
        }
    }
}
