/*
 * Reads and writes the 3.0 config schema with Newtonsoft.Json. FromJson parses a whole text into a
 * RewasdJson graph, and the ToJson extension writes one back. Both go through the one shared
 * Converter.Settings, so reading and writing agree on property names and enum spelling. The
 * properties shown are plain JSON-named values with no checks of their own.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace reWASDConfigJSON_3_0
{
    /// <summary>
    /// Root of a config file (schema 3.0): version fields, config metadata, the devices, shift
    /// layers, masks, mappings and user commands. Null members are left out of the file.
    /// </summary>
    public partial class RewasdJson
    {
        /// <summary>
        /// A missing schemaVersion reads as 0 rather than null, because the type is not nullable,
        /// so ignoring nulls never drops it on writing.
        /// </summary>
        [JsonProperty("schemaVersion")]
        public double SchemaVersion { get; set; }

        [JsonProperty("appVersion")]
        public string AppVersion { get; set; }

        [JsonProperty("config")]
        public RewasdJsonConfig Config { get; set; }

        [JsonProperty("devices")]
        public Devices Devices { get; set; }

        [JsonProperty("shifts")]
        public List<Shift> Shifts { get; set; }

        [JsonProperty("masks")]
        public List<Mask> Masks { get; set; }

        [JsonProperty("mappings")]
        public List<Mapping> Mappings { get; set; }

        [JsonProperty("userCommands")]
        public List<UserCommand> UserCommands { get; set; }

        public static RewasdJson FromJson(string json)
        {
            // The JSON text "null" gives a null result, and malformed text makes Newtonsoft throw.
            return JsonConvert.DeserializeObject<RewasdJson>(json, Converter.Settings);
        }
    }

    public static class Serialize
    {
        /// <summary>
        /// Declared as an extension, so a config is saved as config.ToJson(), and
        /// Formatting.Indented makes the output multi-line.
        /// </summary>
        public static string ToJson(this RewasdJson self)
        {
            return JsonConvert.SerializeObject(self, Converter.Settings);
        }
    }

    /// <summary>
    /// Enums are written as camelCase names; nulls are left out.
    /// </summary>
    internal static class Converter
    {
        /// <summary>
        /// MetadataPropertyHandling.Ignore treats $id, $ref and $type in a file as ordinary
        /// properties instead of reference or type metadata. DateParseHandling.None keeps date-like
        /// strings, such as a comment, as strings instead of turning them into DateTime.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            NullValueHandling = NullValueHandling.Ignore,
            Formatting = Formatting.Indented,
            Converters = { new StringEnumConverter(new CamelCaseNamingStrategy()) },
        };
    }

    public partial class RewasdJsonConfig
    {
        [JsonProperty("appName")]
        public string AppName { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }

        [JsonProperty("author")]
        public string Author { get; set; }

        [JsonProperty("processNames")]
        public List<string> ProcessNames { get; set; }

        /// <summary>
        /// Nullable, so an absent virtualGamepad stays null and is left out again on writing,
        /// instead of becoming the enum's first member.
        /// </summary>
        [JsonProperty("virtualGamepad")]
        public GamepadType? VirtualGamepad { get; set; }

        [JsonProperty("virtualSticks")]
        public List<VirtualStick> VirtualSticks { get; set; }
    }

    public partial class UserCommand
    {
        /// <summary>
        /// A plain long, so it is always written, as 0 when never set.
        /// </summary>
        [JsonProperty("id")]
        public long Id { get; set; }
    }
}
