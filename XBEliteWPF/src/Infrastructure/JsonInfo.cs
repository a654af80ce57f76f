namespace XBEliteWPF.Infrastructure
{
    /// <summary>
    /// What a config file holds beside its devices, as ConfigJSON_3_0.ReadBindingsFromFile found
    /// it: masks, mappings, user commands. The flags are only ever set, never cleared.
    /// </summary>
    public class JsonInfo
    {
        public bool IsMaskExist { get; set; }
        public bool IsMappingExist { get; set; }
        public bool IsUserCommandExist { get; set; }
    }
}
