using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using XBEliteWPF.Enums;

namespace XBEliteWPF.DataModels.GamepadActiveProfiles
{
    /// <summary>
    /// The profiles one controller uses for a game, by slot; AdditionalParameters also keeps the
    /// controller's type (GamepadProfilesExtensions).
    /// </summary>
    [Serializable]
    public class GamepadProfiles : BaseSerializable
    {
        public Dictionary<Slot, GamepadProfile> SlotProfiles { get; set; } = new Dictionary<Slot, GamepadProfile>();

        public GamepadProfiles()
        {
        }

        protected GamepadProfiles(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The profile in one slot, by the profile's name.
    /// </summary>
    [Serializable]
    public class GamepadProfile : BaseSerializable
    {
        public string ProfileName { get; set; }

        public GamepadProfile()
        {
        }

        protected GamepadProfile(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
