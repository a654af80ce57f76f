/*
 * Serializable record of one initialized device, identified only by a string ID.
 */
using System;
using System.Runtime.Serialization;
using XBEliteWPF.DataModels.GamepadActiveProfiles;

namespace XBEliteWPF.Infrastructure.Controller
{
    [Serializable]
    public class InitializedDevice : BaseSerializable
    {
        public string ID { get; set; }

        public InitializedDevice()
        {
        }

        /// <summary>
        /// The ID is stored exactly as given, and null, empty or duplicate values are not checked
        /// here.
        /// </summary>
        public InitializedDevice(string id)
        {
            ID = id;
        }

        protected InitializedDevice(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
