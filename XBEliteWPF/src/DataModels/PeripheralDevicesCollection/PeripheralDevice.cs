/*
 * Serializable record that pairs a peripheral device's string ID with its physical type from
 * Enums.PeripheralPhysicalType.
 */
using System;
using System.Runtime.Serialization;
using XBEliteWPF.DataModels.GamepadActiveProfiles;

namespace XBEliteWPF.Infrastructure.Controller
{
    [Serializable]
    public class PeripheralDevice : BaseSerializable
    {
        public Enums.PeripheralPhysicalType PeripheralPhysicalType { get; set; }
        public string ID { get; set; }

        public PeripheralDevice()
        {
        }

        /// <summary>
        /// Both values are stored as given, with no check for null, empty or undefined enum values.
        /// </summary>
        public PeripheralDevice(string id, Enums.PeripheralPhysicalType ppt)
        {
            ID = id;
            PeripheralPhysicalType = ppt;
        }

        protected PeripheralDevice(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
