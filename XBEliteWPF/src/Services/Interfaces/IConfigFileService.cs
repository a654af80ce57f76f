using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;

namespace XBEliteWPF.Services.Interfaces
{
    /// <summary>
    /// Reads and writes config files for the program.
    /// </summary>
    public interface IConfigFileService
    {
        /// <summary>
        /// Reads the config at configPath into the device set and shift modifiers; jsonInfo, when
        /// given, learns what the file holds beside its devices. False when it cannot be read.
        /// </summary>
        bool ParseConfigFile(string configPath, ref MainXBBindingCollectionWrapperCollection bindingsCollections, ref ShiftModificatorDictionary shiftModificators,
            out bool readWasUpdated, bool verbose, JsonInfo jsonInfo = null);

        /// <summary>
        /// Writes the device set and shift modifiers to configPath; true when a button is mapped.
        /// </summary>
        bool SaveConfigFile(string configPath, ref MainXBBindingCollectionWrapperCollection bindingsCollections, ref ShiftModificatorDictionary shiftModificators);

        /// <summary>
        /// The text of a new, empty config file.
        /// </summary>
        string GetDefaultProfile();
    }
}
