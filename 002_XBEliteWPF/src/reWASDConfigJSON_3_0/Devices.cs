using System.Collections.Generic;
using Newtonsoft.Json;

namespace reWASDConfigJSON_3_0
{
    /// <summary>
    /// The physical devices of a config: peripheral groups (keyboard, mouse) and the hardware
    /// devices, each named "gamepad", "keyboard" or "mouse" and numbered from 1.
    /// </summary>
    public partial class Devices
    {
        [JsonProperty("groups")]
        public List<HardwareGroup> Groups { get; set; }

        [JsonProperty("hardware")]
        public List<HardwareDevice> Hardware { get; set; }
    }

    public partial class HardwareGroup
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public partial class HardwareDevice
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public HardwareDeviceType? Type { get; set; }

        [JsonProperty("groupId")]
        public long? GroupId { get; set; }

        [JsonProperty("convertToVirtual")]
        public bool? ConvertToVirtual { get; set; }

        [JsonProperty("default")]
        public HardwareDeviceDefault Default { get; set; }

        [JsonProperty("shifts")]
        public List<HardwareDeviceShift> Shifts { get; set; }
    }

    /// <summary>
    /// Stick and trigger settings of a device's main layer.
    /// </summary>
    public partial class HardwareDeviceDefault
    {
        [JsonProperty("sticks")]
        public List<StickElement> Sticks { get; set; }

        [JsonProperty("triggers")]
        public List<TriggerElement> Triggers { get; set; }
    }

    /// <summary>
    /// A device's entry for one shift layer (id 1 to 4).
    /// </summary>
    public partial class HardwareDeviceShift
    {
        [JsonProperty("id")]
        public long Id { get; set; }
    }

    public partial class StickElement
    {
        [JsonProperty("name")]
        public StickEnum Name { get; set; }

        [JsonProperty("zones")]
        public List<ZoneElement> Zones { get; set; }
    }

    public partial class StickClass
    {
        [JsonProperty("zones")]
        public List<ZoneElement> Zones { get; set; }
    }

    public partial class TriggerElement
    {
        [JsonProperty("name")]
        public LeftRightEnum Name { get; set; }

        [JsonProperty("zones")]
        public List<ZoneElement> Zones { get; set; }

        [JsonProperty("affectHardware")]
        public bool? AffectHardware { get; set; }

        [JsonProperty("highZoneMax")]
        public long? HighZoneMax { get; set; }
    }

    public partial class ZoneElement
    {
        [JsonProperty("name")]
        public ZoneName Name { get; set; }

        [JsonProperty("x")]
        public long? X { get; set; }

        [JsonProperty("y")]
        public long? Y { get; set; }
    }
}
