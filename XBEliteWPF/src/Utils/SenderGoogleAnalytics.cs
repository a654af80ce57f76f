/*
 * Sends usage events to the Google Analytics collect endpoint over HTTP. The static Send* helpers
 * turn application facts into an event category, action, label and optional value, and
 * SendMessageEvent packs these into query parameters. A fresh instance's SendMessage then adds the
 * tracking, client, product and locale fields and issues the GET on a background thread. Sending
 * is skipped when the AllowAnonymousReport setting is off, unless forceSend is passed. Several
 * helpers keep registry markers so that the same fact is reported once per machine.
 */
using JalraLia.NET.Common.Utils;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.Controller;
using static XBEliteWPF.Services.GamepadService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace XBEliteWPF.Utils
{
    public class SenderGoogleAnalytics
    {
        #region Data
        /// <summary>
        /// Sent as the tid parameter of every hit.
        /// </summary>
        private static string m_tid = "UA-XXXXXXXX-X";
        /// <summary>
        /// Computed once when the class is first used, so the registry is read, and possibly
        /// written, at that moment. The same id goes into every hit as cid.
        /// </summary>
        private static string m_сid = GetUniqueIdOfClient();
        private static string m_productId = "rewasd";
        /// <summary>
        /// Captured once from the culture of whichever thread first touches the class; later
        /// culture changes do not reach the ul parameter.
        /// </summary>
        private static string m_locale = System.Threading.Thread.CurrentThread.CurrentCulture.Name; //format en-US
        /// <summary>
        /// Filled on the first send by InitUserAgent and reused for every request afterwards;
        /// isUAInited marks that the fill has happened.
        /// </summary>
        private static string UA;
        private static bool isUAInited = false;

        private bool m_bSendStat;

        public SenderGoogleAnalytics()
        {
            // Read per instance. SendMessageEvent makes a new instance for each event, so a
            // changed registry setting applies from the next event on. 1 is passed to the lookup
            // as its fallback.
            m_bSendStat = Convert.ToBoolean(RegistryHelper.GetValue("", "AllowAnonymousReport", 1));
        }

        #endregion

        #region User agent

        /// <summary>
        /// Asks urlmon for the system's user agent as an ANSI string; length is passed by reference
        /// as the buffer size.
        /// </summary>
        [DllImport("urlmon.dll", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = false,
   EntryPoint = "ObtainUserAgentString", BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private static extern int ObtainUserAgentString(
            int dwOption,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder userAgent,
            ref int length);

        private static void InitUserAgent()
        {
            int len = 260;
            StringBuilder str = new StringBuilder(len);
            ObtainUserAgentString(0, str, ref len);
            UA = str.ToString();
            isUAInited = true;
        }
        #endregion

        /// <summary>
        /// Returns a per-installation id that stays the same across runs. The InstallKey registry
        /// string is reused when present; an empty result creates a new GUID, which is stored under
        /// that name before being returned.
        /// </summary>
        public static string GetUniqueIdOfClient()
        {
            // GUID
            string guid = RegistryHelper.GetString("", "InstallKey", "", false);
            if (guid == "")
            {
                guid = Guid.NewGuid().ToString();
                RegistryHelper.SetString("", "InstallKey", guid);
            }
            return guid;
        }

        /// <summary>
        /// Builds the event part of the query and hands it to a new instance. The version part is
        /// fixed, so every hit starts with &amp;av=5.4.0&amp;t=event. ec, ea and el are added only
        /// when non-empty, and ev only when event_value is 0 or more, so the default -1 leaves it
        /// out. Example: ("GUI", "ConfigNumber", "3") gives
        /// &amp;av=5.4.0&amp;t=event&amp;ec=GUI&amp;ea=ConfigNumber&amp;el=3.
        /// </summary>
        public static void SendMessageEvent(string str_category = "", string str_action = "",
            string str_label = "", long event_value = -1, bool forceSend = false)
        {
            string strUrlParams = string.Format(
                "&av={0}.{1}.{2}",
                5,
                4,
                0);
            strUrlParams += "&t=event";
            if (!string.IsNullOrEmpty(str_category))
                strUrlParams += "&ec=" + str_category;
            if (!string.IsNullOrEmpty(str_action))
                strUrlParams += "&ea=" + str_action;
            if (!string.IsNullOrEmpty(str_label))
                strUrlParams += "&el=" + str_label;
            if (event_value >= 0)
                strUrlParams += "&ev=" + Convert.ToString(event_value);
            SenderGoogleAnalytics ga = new SenderGoogleAnalytics();
            ga.SendMessage(strUrlParams, forceSend);
        }

        private void SendMessage(string str_params, bool forceSend)
        {
            if (!m_bSendStat && !forceSend)
                return;


            if (!isUAInited)
                InitUserAgent();
            // The fixed fields come first. The event parameters, which already start with &, are
            // appended after them.
            string url_base = string.Format(
                "http://www.google-analytics.com/collect?v=1&tid={0}&cid={1}&an={2}&ul={3}",
                m_tid,
                m_сid,
                m_productId,
                m_locale);
            url_base += str_params;
            // Each hit runs on its own new thread, so the caller does not wait on the network. A
            // WebException is caught and dropped, so a failed hit is silent. The response is
            // closed to release the connection.
            Thread td = new Thread(() => {
                try
                {
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url_base);
                    req.UserAgent = (UA);
                    req.Credentials = CredentialCache.DefaultCredentials;
                    HttpWebResponse res = (HttpWebResponse)req.GetResponse();
                    res.Close();
                }
                catch (WebException)
                {

                }
                
            });
            td.Start();
        }

        public static void SendNewProfileAddedEvent(string number)
        {
            SendMessageEvent("GUI", "ConfigNumber", number);
        }

        /// <summary>
        /// Reports a controller's info string at most once per controller id. The first call
        /// creates the Controllers\&lt;id&gt; registry key with the Info value and sends the event;
        /// later calls find the key and send nothing.
        /// </summary>
        public static void SendControllerInfoEvent(ControllerVM controller)
        {
            string infoString = controller.ControllerInfoString;
            if (!RegistryHelper.KeyExists("Controllers", controller.ControllerId.ToString()))
            {
                RegistryHelper.SetString("Controllers\\" + controller.ControllerId.ToString(), "Info", infoString);
                SendMessageEvent("GUI", "ControllerInfo", infoString);
            }
        }

        /// <summary>
        /// Counts sub-devices across the given controllers into subDevNumb and notes which families
        /// are present; null entries are skipped. A count above 15 sends a Composite/Error event
        /// and returns false. Otherwise it forms a label such as "Controller + Mouse" or "Keyboard
        /// only" and sends it with the count, once per label-and-count pair, using a value under
        /// Analytics\Composite as the marker.
        /// </summary>
        public static bool SendHiddenCompositeDevicesInfo(List<BaseControllerVM> controllers, ref int subDevNumb, List<Tuple<ulong, uint>> duplicateGamepadCollection)
        {
            List<KeyValuePair<string, bool>> devices = new List<KeyValuePair<string, bool>>()
            {
                new KeyValuePair<string, bool>("Controller", false),
                new KeyValuePair<string, bool>("Keyboard", false),
                new KeyValuePair<string, bool>("Mouse", false),
            };
            subDevNumb = 0;

            foreach (BaseControllerVM controller in controllers)
            {
                if (controller != null)
                {
                    subDevNumb += controller.ConsistsOfControllersNumber;
                    if (controller.ControllerFamily == ControllerFamily.Gamepad)
                    {
                        devices[0] = new KeyValuePair<string, bool>("Controller", true);

                        // A gamepad whose first id appears n times in duplicateGamepadCollection
                        // adds n - 1 more. For example, a gamepad made of 1 controller with 3
                        // matching entries contributes 1 + 2 = 3. Ids must have at least one
                        // element.
                        int duplicateAmount = duplicateGamepadCollection.Count(x => x.Item1 == controller.Ids[0]);
                        if (duplicateAmount > 0)
                            subDevNumb += (duplicateAmount - 1);
                    }
                    else if (controller.ControllerFamily == ControllerFamily.Keyboard)
                        devices[1] = new KeyValuePair<string, bool>("Keyboard", true);
                    else if (controller.ControllerFamily == ControllerFamily.Mouse)
                        devices[2] = new KeyValuePair<string, bool>("Mouse", true);
                }
            }

            if (subDevNumb  > 15)
            {
                SendMessageEvent("Composite", "Error", subDevNumb.ToString());
                return false;
            }

            string str = "";
            int deviceAmount = 0;
            foreach (var device in devices)
            {
                if (device.Value)
                {
                    deviceAmount++;
                    if (!string.IsNullOrEmpty(str))
                        str += " + ";
                    str += device.Key;
                }
            }
            // With no family present the label is just " only"; with one present it becomes, for
            // example, "Mouse only".
            if (deviceAmount <= 1)
                str += " only";
            if (!RegistryHelper.ValueExists(@"Analytics\Composite", str + " " + subDevNumb.ToString()))
            {
                RegistryHelper.SetString(@"Analytics\Composite", str + " " + subDevNumb.ToString(), "");
                SendMessageEvent("Composite", str, subDevNumb.ToString());
            }
            return true;
        }

        public static void SendProfileAppliedEvent(string category, string label, long value = -1)
        {
            SendMessageEvent("GUI", category + " Apply", label, value);
        }

        /// <summary>
        /// Reports one mapping-kind event, then optional events for cut-off features, macro
        /// lengths, activators, rumble, mouse-to-stick and shifts. All of these go under
        /// "&lt;family&gt; Apply" through the helper above. The kind is decided in this order:
        /// hardware only, emulation (virtual mapping or macros) only, unmaps only with neither of
        /// the others, else mixed. Example: all three false gives "Mixed mapping", and hardware
        /// plus a macro also gives "Mixed mapping".
        /// </summary>
        public static void SendProfileAppliedEvent(bool hwMappingWithoutUnmappingPresent, 
                                                bool virtualMappingPresent, 
                                                bool unmappingPresent, 
                                                MacroInfo macroInfo,
                                                bool isMouseAnalogPresent,
                                                bool isRumblePresent,
                                                int shiftOldAmount,
                                                int shiftToggleAmount,
                                                bool needMacroFeature,
                                                bool needAdvancedMappingFeature,
                                                bool needRapidFireFeature,
                                                string controllerFamily)
        {
            bool otherButtonEmulationPresent = virtualMappingPresent || macroInfo.IsMacroPresent;
            if (hwMappingWithoutUnmappingPresent && !otherButtonEmulationPresent)
                SendProfileAppliedEvent(controllerFamily, "Gamepad mapping only");
            else if (!hwMappingWithoutUnmappingPresent && otherButtonEmulationPresent)
                SendProfileAppliedEvent(controllerFamily, "reWASD mapping only");
            else if (unmappingPresent && !hwMappingWithoutUnmappingPresent && !otherButtonEmulationPresent)
                SendProfileAppliedEvent(controllerFamily, "Unmaps only");
            else
                SendProfileAppliedEvent(controllerFamily, "Mixed mapping");

            if (needMacroFeature || needAdvancedMappingFeature || needRapidFireFeature)
                SendProfileAppliedEvent(controllerFamily, "Config is cut off");

            // Per-macro-type lengths are sent only when the profile keeps its macros.
            // HoldUntilRelease needs a length above 1, while the other kinds need 1 or more. These
            // use category "<family> Macros" instead of the Apply helper.
            if (macroInfo.IsMacroPresent && !needMacroFeature)
            {
                foreach (MacroInfo.MacroTypeInfo macroType in macroInfo.MacroTypes)
                {
                    if (macroType.MaxToggleLength >= 1)
                        SendMessageEvent(controllerFamily + " Macros", "Toggle", macroType.Name, macroType.MaxToggleLength);
                    if (macroType.MaxHoldUntilReleaseLength > 1)
                        SendMessageEvent(controllerFamily + " Macros", "HoldUntilRelease", macroType.Name, macroType.MaxHoldUntilReleaseLength);
                    if (macroType.MaxOnetimeLength >= 1)
                        SendMessageEvent(controllerFamily + " Macros", "OneTime", macroType.Name, macroType.MaxOnetimeLength);
                    if (macroType.MaxRepeatLength >= 1)
                        SendMessageEvent(controllerFamily + " Macros", "Repeat", macroType.Name, macroType.MaxRepeatLength);
                    if (macroType.MaxTurboLength >= 1)
                        SendMessageEvent(controllerFamily + " Macros", "Turbo", macroType.Name, macroType.MaxTurboLength);
                }
            }

            if (macroInfo.LongActivatorMaxLength > 0)
                SendProfileAppliedEvent(controllerFamily, "Long", macroInfo.LongActivatorMaxLength);
            if (macroInfo.DoubleActivatorMaxLength > 0)
                SendProfileAppliedEvent(controllerFamily, "Double", macroInfo.DoubleActivatorMaxLength);
            if (macroInfo.TripleActivatorMaxLength > 0)
                SendProfileAppliedEvent(controllerFamily, "Triple", macroInfo.TripleActivatorMaxLength);
            if (macroInfo.StartActivatorMaxLength > 0)
                SendProfileAppliedEvent(controllerFamily, "Start", macroInfo.StartActivatorMaxLength);
            if (macroInfo.ReleaseActivatorMaxLength > 0)
                SendProfileAppliedEvent(controllerFamily, "Release", macroInfo.ReleaseActivatorMaxLength);

            if (isRumblePresent)
                SendProfileAppliedEvent(controllerFamily, "Rumble");
            if (isMouseAnalogPresent)
                SendProfileAppliedEvent(controllerFamily, "MouseToStick");
            if (shiftOldAmount > 0)
                SendProfileAppliedEvent(controllerFamily, "ShiftOld", shiftOldAmount);
            if (shiftToggleAmount > 0)
                SendProfileAppliedEvent(controllerFamily, "ShiftToggle", shiftToggleAmount);
            // Sent even when LongMacroAmount is 0.
            SendProfileAppliedEvent(controllerFamily, "MacrosAmount", macroInfo.LongMacroAmount);
        }

        public static void SendComboEditorError(string label, long value = -1)
        {
            SendMessageEvent("GUI", "ComboEditorError", label, value);
        }
    }
}
