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

        [JsonProperty("keyboard")]
        public HardwareDeviceKeyboard Keyboard { get; set; }

        [JsonProperty("mouse")]
        public HardwareDeviceMouse Mouse { get; set; }

        [JsonProperty("virtualSticks")]
        public List<VirtualStick> VirtualSticks { get; set; }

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

    /// <summary>
    /// The virtual keyboard's key repeat.
    /// </summary>
    public partial class HardwareDeviceKeyboard
    {
        [JsonProperty("repeatRate")]
        public XBEliteWPF.Enums.KeyboardRepeatType RepeatRate { get; set; }

        [JsonProperty("repeatValue")]
        public long? RepeatValue { get; set; }
    }

    /// <summary>
    /// The virtual mouse's speed and wheel, and the zones of mouse movement read as a stick.
    /// </summary>
    public partial class HardwareDeviceMouse
    {
        [JsonProperty("sensitivity")]
        public long Sensitivity { get; set; }

        [JsonProperty("deflection")]
        public long Deflection { get; set; }

        [JsonProperty("acceleration")]
        public long Acceleration { get; set; }

        [JsonProperty("wheelDeflection")]
        public long WheelDeflection { get; set; }

        [JsonProperty("stick")]
        public StickClass Stick { get; set; }
    }

    /// <summary>
    /// A physical stick: its zones, inverted axes and whether its axes are swapped.
    /// </summary>
    public partial class StickElement
    {
        [JsonProperty("name")]
        public StickEnum Name { get; set; }

        [JsonProperty("zones")]
        public List<ZoneElement> Zones { get; set; }

        [JsonProperty("invert")]
        public List<Axis> Invert { get; set; }

        [JsonProperty("swap")]
        public bool? Swap { get; set; }
    }

    public partial class StickClass
    {
        [JsonProperty("zones")]
        public List<ZoneElement> Zones { get; set; }
    }

    /// <summary>
    /// How an emulated stick moves, in a layer (shiftId 1 to 4, none for the main layer).
    /// </summary>
    public partial class VirtualStick
    {
        [JsonProperty("shiftId")]
        public long? ShiftId { get; set; }

        [JsonProperty("name")]
        public StickEnum Name { get; set; }

        [JsonProperty("radial")]
        public bool Radial { get; set; }

        [JsonProperty("initialDeflection")]
        public long InitialDeflection { get; set; }

        [JsonProperty("initialDeflectionY")]
        public long InitialDeflectionY { get; set; }

        [JsonProperty("maxDeflection")]
        public long MaxDeflection { get; set; }

        [JsonProperty("maxDeflectionY")]
        public long MaxDeflectionY { get; set; }

        [JsonProperty("initialSpeed")]
        public long InitialSpeed { get; set; }

        [JsonProperty("initialSpeedY")]
        public long InitialSpeedY { get; set; }

        [JsonProperty("acceleration")]
        public long Acceleration { get; set; }

        [JsonProperty("accelerationY")]
        public long AccelerationY { get; set; }

        [JsonProperty("multiplierX")]
        public long MultiplierX { get; set; }

        [JsonProperty("multiplierY")]
        public long MultiplierY { get; set; }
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
