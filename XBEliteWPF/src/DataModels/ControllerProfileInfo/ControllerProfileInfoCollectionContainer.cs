/*
 * Serializable data holder that groups an array of ControllerProfileInfoCollection objects under
 * one object that satisfies IControllerProfileInfoCollectionContainer.
 */
using System;
using System.Runtime.Serialization;
using XBEliteWPF.DataModels.GamepadActiveProfiles;

namespace XBEliteWPF.DataModels.ControllerProfileInfo
{
    [Serializable]
    public class ControllerProfileInfoCollectionContainer : BaseSerializable, IControllerProfileInfoCollectionContainer
    {
        public ControllerProfileInfoCollection[] ControllerProfileInfoCollections { get; set; }

        public ControllerProfileInfoCollectionContainer()
        {
        }

        /// <summary>
        /// The deserialization constructor only forwards info and context to BaseSerializable, and
        /// this class reads nothing itself.
        /// </summary>
        protected ControllerProfileInfoCollectionContainer(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
