using System.Collections.Generic;
using Newtonsoft.Json;

namespace reWASDConfigJSON_3_0
{
    /// <summary>
    /// One shift layer; a ShiftShift converts to it, so a new layer can be added to the list as
    /// its content.
    /// </summary>
    public partial class Shift
    {
        [JsonProperty("shift")]
        public ShiftShift ShiftShift { get; set; }

        public static implicit operator Shift(ShiftShift shiftShift)
        {
            return new Shift { ShiftShift = shiftShift };
        }
    }

    /// <summary>
    /// A shift layer (id 1 to 4), the button set that activates it and the masks it does not
    /// inherit from the main layer.
    /// </summary>
    public partial class ShiftShift
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("type")]
        public ShiftType Type { get; set; }

        [JsonProperty("set")]
        public List<Set> Set { get; set; }

        [JsonProperty("unheritableMasks")]
        public List<long> UnheritableMasks { get; set; }
    }

    public partial class Mask
    {
        [JsonProperty("mask")]
        public MaskMask MaskMask { get; set; }
    }

    /// <summary>
    /// A numbered set of buttons, each given by device id and button id.
    /// </summary>
    public partial class MaskMask
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("set")]
        public List<Set> Set { get; set; }
    }

    public partial class Set
    {
        [JsonProperty("deviceId")]
        public long DeviceId { get; set; }

        [JsonProperty("buttonId")]
        public long ButtonId { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }

    /// <summary>
    /// What happens (macros, a hardware remap) when its condition (a mask with an activator,
    /// optionally in a shift layer, or a hardware button) holds.
    /// </summary>
    public partial class Mapping
    {
        [JsonProperty("condition")]
        public Condition Condition { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("macros")]
        public List<RewasdJso> Macros { get; set; }

        [JsonProperty("hardware")]
        public MappingHardware Hardware { get; set; }

        [JsonProperty("mouseRegion")]
        public object MouseRegion { get; set; }
    }

    /// <summary>
    /// The button a hardware button is remapped to, or Unmap.
    /// </summary>
    public partial class MappingHardware
    {
        [JsonProperty("buttonId")]
        public long? ButtonId { get; set; }

        [JsonProperty("unmap")]
        public bool? Unmap { get; set; }
    }

    public partial class Condition
    {
        [JsonProperty("shiftId")]
        public long? ShiftId { get; set; }

        [JsonProperty("mask")]
        public ConditionMask Mask { get; set; }

        [JsonProperty("hardware")]
        public Set Hardware { get; set; }
    }

    public partial class ConditionMask
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("activator")]
        public Activator Activator { get; set; }
    }

    public partial class Activator
    {
        [JsonProperty("type")]
        public ActivatorType Type { get; set; }

        [JsonProperty("mode")]
        public Mode? Mode { get; set; }

        [JsonProperty("params")]
        public ActivatorParams Params { get; set; }
    }

    /// <summary>
    /// Times are in tens of milliseconds.
    /// </summary>
    public partial class ActivatorParams
    {
        [JsonProperty("expert")]
        public bool? expert { get; set; }

        [JsonProperty("times")]
        public long? times { get; set; }

        [JsonProperty("pause")]
        public long? pause { get; set; }

        [JsonProperty("delay")]
        public long? delay { get; set; }
    }

    /// <summary>
    /// One macro step: exactly one of its members is set.
    /// </summary>
    public partial class RewasdJso
    {
        [JsonProperty("gamepad")]
        public Gamepad Gamepad { get; set; }

        [JsonProperty("keyboard")]
        public MacroKeyboard Keyboard { get; set; }

        [JsonProperty("mouse")]
        public MacroMouse Mouse { get; set; }

        [JsonProperty("pause")]
        public Pause Pause { get; set; }

        [JsonProperty("break")]
        public Break Break { get; set; }

        [JsonProperty("rumble")]
        public Rumble Rumble { get; set; }

        [JsonProperty("userCommand")]
        public UserCommand UserCommand { get; set; }
    }

    public partial class Gamepad
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("buttonId")]
        public long ButtonId { get; set; }

        [JsonProperty("action")]
        public Action? Action { get; set; }

        [JsonProperty("value")]
        public long? Value { get; set; }

        [JsonProperty("absolute")]
        public bool? Absolute { get; set; }

        [JsonProperty("compensation")]
        public bool? Compensation { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }

    public partial class MacroKeyboard
    {
        [JsonProperty("buttonId")]
        public long ButtonId { get; set; }

        [JsonProperty("action")]
        public Action? Action { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }

    public partial class MacroMouse
    {
        [JsonProperty("buttonId")]
        public long? ButtonId { get; set; }

        [JsonProperty("action")]
        public Action? Action { get; set; }

        [JsonProperty("direction")]
        public Direction? Direction { get; set; }

        [JsonProperty("wheel")]
        public Direction? Wheel { get; set; }
    }

    public partial class Pause
    {
        [JsonProperty("value")]
        public long? Value { get; set; }
    }

    public partial class Break
    {
    }

    public partial class Rumble
    {
        [JsonProperty("duration")]
        public long? Duration { get; set; }

        [JsonProperty("amplitude")]
        public Amplitude Amplitude { get; set; }
    }

    /// <summary>
    /// Speeds in percent, 1 to 100.
    /// </summary>
    public partial class Amplitude
    {
        [JsonProperty("motor")]
        public Motor Motor { get; set; }

        [JsonProperty("trigger")]
        public Trigger Trigger { get; set; }
    }

    public partial class Motor
    {
        [JsonProperty("left")]
        public long? Left { get; set; }

        [JsonProperty("right")]
        public long? Right { get; set; }
    }

    public partial class Trigger
    {
        [JsonProperty("left")]
        public long? Left { get; set; }

        [JsonProperty("right")]
        public long? Right { get; set; }
    }
}
