/*
 * Declares the Prism PubSubEvent types that components exchange through an event aggregator.
 * ServiceProfilesCollectionChanged carries a plain object and IsLabelModeChanged carries a bool.
 * Every other event here carries a WindowMessageEvent.
 */
using JalraLia.NET.Common.Utils.Clases;
using Prism.Events;

namespace XBEliteWPF.Infrastructure
{
    public class ServiceProfilesCollectionChanged : PubSubEvent<object> { }

    public class IsLabelModeChanged : PubSubEvent<bool> { }

    public class GamepadChanged : PubSubEvent<WindowMessageEvent> { }

    public class ServiceProfilesChanged : PubSubEvent<WindowMessageEvent> { }

    /// <summary>
    /// There are four physical-slot selection events, one per slot number, and each is a separate
    /// type. Subscribers therefore listen for a specific slot rather than filtering a shared event
    /// by a slot number.
    /// </summary>
    public class PhysSlot1Selected : PubSubEvent<WindowMessageEvent> { }

    public class PhysSlot2Selected : PubSubEvent<WindowMessageEvent> { }

    public class PhysSlot3Selected : PubSubEvent<WindowMessageEvent> { }

    public class PhysSlot4Selected : PubSubEvent<WindowMessageEvent> { }

    public class ProfileRelationsChanged : PubSubEvent<WindowMessageEvent> { }

    public class SlotHotkeysChanged : PubSubEvent<WindowMessageEvent> { }

    public class InitializedPeripheralDevicesChanged : PubSubEvent<WindowMessageEvent> { }

    public class GamepadsBlacklistChanged : PubSubEvent<WindowMessageEvent> { }
}
