using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using reWASDConfigJSON_3_0;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.JSON;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;
using XBEliteWPF.Services.Interfaces;

namespace XBEliteWPF.Services
{
    /// <summary>
    /// The program's config files, in the JSON 3.0 format of ConfigJSON_3_0. Each read and write
    /// has a reader of its own, so nothing of an earlier file is carried over.
    /// </summary>
    public class ConfigFileService : IConfigFileService
    {
        /// <summary>
        /// The reader's result: true once a device of the file is read, whether or not it maps
        /// anything. A file that cannot be read gives false, with the error shown when verbose. A JSON 3.0 file is never upgraded on
        /// reading, so readWasUpdated is always false.
        /// </summary>
        public bool ParseConfigFile(string configPath, ref MainXBBindingCollectionWrapperCollection bindingsCollections, ref ShiftModificatorDictionary shiftModificators,
            out bool readWasUpdated, bool verbose, JsonInfo jsonInfo = null)
        {
            readWasUpdated = false;
            try
            {
                return new ConfigJSON_3_0().ReadBindingsFromFile(configPath, ref bindingsCollections, ref shiftModificators, false, jsonInfo);
            }
            catch (Exception ex)
            {
                if (verbose)
                {
                    DTMessageBox.Show(string.Format(DTLocalization.GetString(11134), configPath, ex.Message)
                        , MessageBoxButton.OK, MessageBoxImage.Error);
                }
                Tracer.TraceException(ex);
            }
            return false;
        }

        /// <summary>
        /// A file that cannot be written throws the writer's exception. Otherwise true when any
        /// layer of any device remaps, unmaps or maps a button.
        /// </summary>
        public bool SaveConfigFile(string configPath, ref MainXBBindingCollectionWrapperCollection bindingsCollections, ref ShiftModificatorDictionary shiftModificators)
        {
            new ConfigJSON_3_0().WriteBindingsToFile(configPath, ref bindingsCollections, ref shiftModificators, out Exception exception);
            if (exception != null)
            {
                throw exception;
            }
            return bindingsCollections
                .SelectMany(wrapper => new BaseXBBindingCollection[] { wrapper.MainXBBindingCollection }.Concat(wrapper.MainXBBindingCollection.ShiftXBBindingCollections))
                .Any(collection => collection.HasVirtualMapping || collection.Any(x => x.Value.IsRemapedOrUnmapped));
        }

        /// <summary>
        /// A config of this format and program version that holds one gamepad and nothing mapped.
        /// </summary>
        public string GetDefaultProfile()
        {
            return new RewasdJson
            {
                SchemaVersion = 3.0, AppVersion = "5.4.0",
                Devices = new Devices { Hardware = new List<HardwareDevice> { new HardwareDevice { Id = 1, Name = "gamepad" } } }
            }.ToJson();
        }
    }
}
