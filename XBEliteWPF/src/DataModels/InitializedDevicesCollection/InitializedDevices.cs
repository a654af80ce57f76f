/*
 * Keeps the list of initialized devices, saves it to one binary file under the program data
 * directory, and loads it back from that file. Save writes the whole collection with
 * BinaryFormatter, opens the file's access through the service communicator, then publishes the
 * composite-devices-changed message. Load reads the file through SavedDataBinder and falls back to
 * an empty collection. AdditionalParameters travels with the items through the serialization pair
 * at the end.
 */
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using XBEliteWPF.Services;

namespace XBEliteWPF.DataModels.InitializedDevicesCollection
{
    [Serializable]
    public class InitializedDevices : SortableObservableCollection<Infrastructure.Controller.InitializedDevice>
    {
        /// <summary>
        /// Set to true only by Load, after it reads an existing file; a new or fallback collection
        /// keeps false.
        /// </summary>
        public bool IsLoadSucess { get; private set; }

        public readonly Dictionary<string, string> AdditionalParameters = new Dictionary<string, string>();

        public InitializedDevices() { }

        public InitializedDevices(IEnumerable<Infrastructure.Controller.InitializedDevice> col) : this()
        {
            foreach (var item in col) { Add(item); }
        }

        public Infrastructure.Controller.InitializedDevice FindCompositeForSimple(Infrastructure.Controller.ControllerVM controller)
        {
            return FindCompositeForSimple(controller.ControllerId);
        }

        public Infrastructure.Controller.InitializedDevice FindCompositeForSimple(ulong controllerId)
        {
            // Returns the first device, in collection order, whose ID contains the id's decimal
            // text anywhere; null when none does.
            return this.FirstOrDefault(cd => cd.ID.Contains(controllerId.ToString()));
        }

        public bool Save()
        {
            string saveFilePath = GamepadService.USER_IMPERSONATED_INITIALIZED_DEVICES_COLLECTION_FULL_SAVE_FILE_PATH;
            Tracer.TraceWrite("InitializedDevices.Save");
            try
            {
                if (!Directory.Exists(App.PROGRAMM_DATA_DIRECTORY_PATH))
                {
                    Tracer.TraceWrite("Creating " + App.PROGRAMM_DATA_DIRECTORY_PATH);
                    Directory.CreateDirectory(App.PROGRAMM_DATA_DIRECTORY_PATH);
                }
                var file = DSUtils.WaitForFile(saveFilePath, FileMode.Create, FileAccess.Write, FileShare.None, 50, 100);
                // A null stream makes Save report false and skip the changed message.
                if (file == null) { return false; }

                using (file)
                {
                    Tracer.TraceWrite("Opened " + saveFilePath + " for writing");
                    new BinaryFormatter().Serialize(file, this);
                    file.Close();
                }
                // Needs App.XBServiceCommunicator, which OnStartup sets; if this call throws, the
                // catch below returns false and no message is sent.
                App.XBServiceCommunicator.SetFileUsersFullAccess(saveFilePath);

            }
            catch (Exception ex) { Tracer.TraceException(ex, "Save"); return false; }
            // Reached only when every step above succeeded, so subscribers hear of a change only
            // after the file is written.
            App.SendCompositeDevicesChanged();
            return true;
        }

        public static InitializedDevices Load()
        {
            string saveFilePath = GamepadService.USER_IMPERSONATED_INITIALIZED_DEVICES_COLLECTION_FULL_SAVE_FILE_PATH;
            Tracer.TraceWrite("InitializedDevices.Load");

            var compositeDevices = new InitializedDevices();
            try
            {
                if (File.Exists(saveFilePath))
                {
                    // With FileShare.None, the open fails while another handle holds the file; the
                    // catch traces it and the empty collection is returned.
                    using (var file = new FileStream(saveFilePath, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        compositeDevices = (InitializedDevices)new BinaryFormatter { Binder = new SavedDataBinder() }.Deserialize(file);
                        compositeDevices.IsLoadSucess = true;
                    }
                }
            }
            catch (Exception e) { Tracer.TraceException(e, "Load"); }

            return compositeDevices;
        }

        #region SERIALIZATION
        /// <summary>
        /// Field initializers run for this constructor too, so a file without the
        /// AdditionalParameters entry keeps an empty dictionary rather than null.
        /// </summary>
        protected InitializedDevices(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            var enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var entry = enumerator.Current;
                switch (entry.Name)
                {
                    case "AdditionalParameters":
                        AdditionalParameters = (Dictionary<string, string>)info.GetValue("AdditionalParameters", typeof(Dictionary<string, string>)); break;
                    default: break;
                }
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // This entry name must match the one the constructor above looks for, or the
            // parameters are dropped on load.
            info.AddValue("AdditionalParameters", AdditionalParameters);
        }
        #endregion
    }
}
