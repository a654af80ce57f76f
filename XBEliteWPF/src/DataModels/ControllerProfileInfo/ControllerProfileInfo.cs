/*
 * Describes one controller for serialization: its type, its identifiers and which hardware
 * features it has. It can also reset all of these to an unknown, featureless state.
 */
using System;
using System.Runtime.Serialization;
using XBEliteWPF.DataModels.GamepadActiveProfiles;
using XBEliteWPF.Enums;

namespace XBEliteWPF.DataModels.ControllerProfileInfo
{
    [Serializable]
    public class ControllerProfileInfo : BaseSerializable
    {
        public ControllerTypeEnum ControllerType { get; set; }

        public ulong Id { get; set; }

        public ushort VendorId { get; set; }

        public ushort ProductId { get; set; }

        public bool AnalogTriggersPresent { get; set; }

        public bool GyroscopePresent { get; set; }

        public bool AccelerometerPresent { get; set; }

        public bool IsPS2 { get; set; }

        public bool TriggerRumbleMotorPresent { get; set; }

        public bool TouchpadPresent { get; set; }

        public ControllerProfileInfo()
        {
        }

        /// <summary>
        /// Deserialization constructor; it only forwards info and context to BaseSerializable and
        /// sets no property itself.
        /// </summary>
        protected ControllerProfileInfo(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }


        /// <summary>
        /// Clears all ten properties: ControllerType becomes Unknown, Id, VendorId and ProductId
        /// become zero, and every capability flag becomes false.
        /// </summary>
        public void ResetToDefault()
        {
            ControllerType = ControllerTypeEnum.Unknown;
            Id = 0;
            VendorId = 0;
            ProductId = 0;
            AnalogTriggersPresent = false;
            GyroscopePresent = false;
            AccelerometerPresent = false;
            IsPS2 = false;
            TriggerRumbleMotorPresent = false;
            TouchpadPresent = false;
        }
    }
}
