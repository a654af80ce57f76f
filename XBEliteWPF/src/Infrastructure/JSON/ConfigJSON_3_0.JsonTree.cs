/*
 * Works on the in-memory config tree held in _reWASDconfigJson and loads the JSON schema embedded
 * in the program. The getters chain down the tree: JsonGet yields the root, the list getters take
 * that root by ref, JsonGetDevices feeds the hardware and group lists, and GetGamepadHardware
 * followed by JsonGetDeviceHardwareDefault leads to a gamepad's stick and trigger elements. Each
 * step returns null once the node above it is null, so a chain without force stops at the first
 * gap instead of throwing. Nodes made under force are attached to their parent, so the shared tree
 * keeps them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JalraLia.NET.Common.Utils;
using Manatee.Json;
using Manatee.Json.Schema;
using Manatee.Json.Serialization;
using XBEliteWPF.Enums;
using reWASDConfigJSON_3_0;

namespace XBEliteWPF.Infrastructure.JSON
{
    /// <summary>
    /// Access to the nodes of the config tree. Each getter returns the node, creating it (and the
    /// nodes above it) only when force is set; without force a missing node gives null.
    /// </summary>
    public partial class ConfigJSON_3_0
    {
        /// <summary>
        /// GetManifestResourceStream must be given the full resource name with its namespace
        /// prefix, and it returns null when no resource matches.
        /// </summary>
        private const string JSON_SCHEMA_RESOURCE_NAME = "reWASDConfigJSON_3_0.schema.json";

        private RewasdJson JsonCreate()
        {
            return new RewasdJson();
        }

        /// <summary>
        /// The root is made on the first forced call and kept in _reWASDconfigJson, so every later
        /// call, with or without force, returns that same object.
        /// </summary>
        private RewasdJson JsonGet(bool force)
        {
            if (_reWASDconfigJson == null && force)
            {
                _reWASDconfigJson = JsonCreate();
            }
            return _reWASDconfigJson;
        }

        /// <summary>
        /// Reads the schema embedded in the program once; force reads it again.
        /// </summary>
        private void InitJsonSchema(bool force)
        {
            if (_jsonSchemaInit && !force)
            {
                return;
            }
            // The flag is cleared before reading so a failed reload leaves it false, and the next
            // call then tries again even without force; _jsonSchema may still hold a schema read
            // earlier.
            _jsonSchemaInit = false;
            try
            {
                // A missing resource gives a null stream, and the StreamReader constructor throws
                // ArgumentNullException on it; that exception, like a parse or schema error, is
                // handled by the catch below.
                using (var stream = typeof(ConfigJSON_3_0).Assembly.GetManifestResourceStream(JSON_SCHEMA_RESOURCE_NAME))
                using (var reader = new StreamReader(stream))
                {
                    _jsonSchema = new JsonSerializer().Deserialize<JsonSchema>(JsonValue.Parse(reader.ReadToEnd()));
                }
                _jsonSchemaInit = _jsonSchema != null;
            }
            catch (Exception ex)
            {
                // The exception is only traced and not rethrown, so the method returns normally
                // whether or not a schema was read.
                Tracer.TraceException(ex, "InitJsonSchema");
            }
        }

        /// <summary>
        /// Every getter below has this shape: a null parent gives null whatever force says, and a
        /// missing child is made only under force and then stored on the parent, so the next call
        /// returns the same node.
        /// </summary>
        private RewasdJsonConfig JsonGetConfig(ref RewasdJson json, bool force)
        {
            if (json == null)
            {
                return null;
            }
            if (json.Config == null && force)
            {
                json.Config = new RewasdJsonConfig();
            }
            return json.Config;
        }

        private List<string> JsonGetConfigProcessNames(ref RewasdJsonConfig config, bool force)
        {
            if (config == null)
            {
                return null;
            }
            if (config.ProcessNames == null && force)
            {
                config.ProcessNames = new List<string>();
            }
            return config.ProcessNames;
        }

        private List<Shift> JsonGetShiftList(ref RewasdJson json, bool force)
        {
            if (json == null)
            {
                return null;
            }
            if (json.Shifts == null && force)
            {
                json.Shifts = new List<Shift>();
            }
            return json.Shifts;
        }

        private List<Mask> JsonGetMaskList(ref RewasdJson json, bool force)
        {
            if (json == null)
            {
                return null;
            }
            if (json.Masks == null && force)
            {
                json.Masks = new List<Mask>();
            }
            return json.Masks;
        }

        /// <summary>
        /// Only this getter gives force a default of false, so a call that leaves it out reads the
        /// Mappings list and never adds one.
        /// </summary>
        private List<Mapping> JsonGetMappingList(ref RewasdJson json, bool force = false)
        {
            if (json == null)
            {
                return null;
            }
            if (json.Mappings == null && force)
            {
                json.Mappings = new List<Mapping>();
            }
            return json.Mappings;
        }

        private List<UserCommand> JsonGetUserCommandsList(ref RewasdJson json, bool force)
        {
            if (json == null)
            {
                return null;
            }
            if (json.UserCommands == null && force)
            {
                json.UserCommands = new List<UserCommand>();
            }
            return json.UserCommands;
        }

        private Devices JsonGetDevices(ref RewasdJson json, bool force)
        {
            if (json == null)
            {
                return null;
            }
            if (json.Devices == null && force)
            {
                json.Devices = new Devices();
            }
            return json.Devices;
        }

        /// <summary>
        /// Under force the Devices node is made before the Hardware list, so one call builds both
        /// levels; without force, a missing Devices node ends the chain at null.
        /// </summary>
        private List<HardwareDevice> JsonGetDevicesHardwareList(ref RewasdJson json, bool force)
        {
            var devices = JsonGetDevices(ref json, force);
            if (devices == null)
            {
                return null;
            }
            if (devices.Hardware == null && force)
            {
                devices.Hardware = new List<HardwareDevice>();
            }
            return devices.Hardware;
        }

        private List<HardwareGroup> JsonGetGroupsHardwareList(ref RewasdJson json, bool force)
        {
            var devices = JsonGetDevices(ref json, force);
            if (devices == null)
            {
                return null;
            }
            if (devices.Groups == null && force)
            {
                devices.Groups = new List<HardwareGroup>();
            }
            return devices.Groups;
        }

        /// <summary>
        /// Device ids are the 0-based device index plus one.
        /// </summary>
        private HardwareDevice JsonGetDeviceHardware(byte deviceIndex, ref List<HardwareDevice> hardwareList)
        {
            // The match is on Id alone, whatever the device's Name. The byte index is widened to
            // int before one is added, so index 0 gives Id 1 and index 255 gives Id 256 with no
            // wraparound. A null list gives null.
            return hardwareList?.Find(x => x.Id == deviceIndex + 1);
        }

        private HardwareDeviceDefault JsonGetDeviceHardwareDefault(ref HardwareDevice device, bool force)
        {
            if (device == null)
            {
                return null;
            }
            if (device.Default == null && force)
            {
                device.Default = new HardwareDeviceDefault();
            }
            return device.Default;
        }

        private HardwareDeviceShift JsonGetDeviceHardwareShift(ref HardwareDevice device, int shiftId, bool force)
        {
            if (device == null)
            {
                return null;
            }
            if (device.Shifts == null && force)
            {
                device.Shifts = new List<HardwareDeviceShift>();
            }
            // Without force the list may still be null here, and the null-conditional Find then
            // returns null instead of throwing; under force the list already exists, so Add below
            // never meets a null list. For example, shiftId 2 finds the entry with Id 2 or, under
            // force, adds a new one.
            var shift = device.Shifts?.Find(x => x.Id == shiftId);
            if (shift == null && force)
            {
                shift = new HardwareDeviceShift { Id = shiftId };
                device.Shifts.Add(shift);
            }
            return shift;
        }

        private TriggerElement JsonGetDeviceHardwareTrigger(ref HardwareDeviceDefault deviceDefault, LeftRightEnum trigger, bool force)
        {
            if (deviceDefault == null)
            {
                return null;
            }
            if (deviceDefault.Triggers == null && force)
            {
                deviceDefault.Triggers = new List<TriggerElement>();
            }
            // Triggers are found by their LeftRightEnum Name; a new element starts with an empty
            // Zones list rather than a null one.
            var triggerElement = deviceDefault.Triggers?.Find(x => x.Name == trigger);
            if (triggerElement == null && force)
            {
                triggerElement = new TriggerElement { Name = trigger, Zones = new List<ZoneElement>() };
                deviceDefault.Triggers.Add(triggerElement);
            }
            return triggerElement;
        }

        private HardwareDevice GetGamepadHardware(ref RewasdJson json, byte deviceIndex, bool force)
        {
            var hardwareList = JsonGetDevicesHardwareList(ref json, force);
            if (hardwareList == null)
            {
                return null;
            }
            // Both Id and the Name "gamepad" must match, so an entry with the same Id but another
            // Name is passed over, and under force a second entry with that Id is added beside it.
            // For example, deviceIndex 0 looks for Id 1.
            var device = hardwareList.Find(x => x.Id == deviceIndex + 1 && x.Name == "gamepad");
            if (device == null && force)
            {
                device = new HardwareDevice { Id = deviceIndex + 1, Name = "gamepad" };
                hardwareList.Add(device);
            }
            return device;
        }

        /// <summary>
        /// A gamepad's stick settings are the device's own: every caller names the first layer.
        /// </summary>
        private StickElement GetStickHardware(byte deviceIndex, ref RewasdJson json, StickEnum stick, bool force, ShiftModificatorNum shiftNum)
        {
            // Under force one call builds the path Devices, Hardware, gamepad entry, Default,
            // Sticks and stick. The root itself is never made here: a null json gives null even
            // under force.
            var device = GetGamepadHardware(ref json, deviceIndex, force);
            var deviceDefault = JsonGetDeviceHardwareDefault(ref device, force);
            if (deviceDefault == null)
            {
                return null;
            }
            if (deviceDefault.Sticks == null && force)
            {
                deviceDefault.Sticks = new List<StickElement>();
            }
            var stickElement = deviceDefault.Sticks?.Find(x => x.Name == stick);
            if (stickElement == null && force)
            {
                stickElement = new StickElement { Name = stick, Zones = new List<ZoneElement>() };
                deviceDefault.Sticks.Add(stickElement);
            }
            return stickElement;
        }

        /// <summary>
        /// A gamepad's trigger settings are the device's own: every caller names the first layer.
        /// </summary>
        private TriggerElement GetTriggerHardware(byte deviceIndex, ref RewasdJson json, LeftRightEnum trigger, bool force, ShiftModificatorNum shiftNum)
        {
            // Follows the same path as GetStickHardware down to Default, then hands the trigger
            // lookup to JsonGetDeviceHardwareTrigger.
            var device = GetGamepadHardware(ref json, deviceIndex, force);
            var deviceDefault = JsonGetDeviceHardwareDefault(ref device, force);
            return JsonGetDeviceHardwareTrigger(ref deviceDefault, trigger, force);
        }
    }
}
