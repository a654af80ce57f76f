/*
 * Sends fixed-layout binary requests to a local Windows service over two named-pipe connections
 * and turns the raw replies into typed response wrappers for the rest of the app. Init runs once
 * the main window has rendered. It waits for the license check, can make sure the listed service
 * is installed and running, connects both pipe clients, and then raises the init flags that every
 * request method waits on. Each request method takes a count-of-one semaphore, fills a request
 * struct's header size and command, serializes it, exchanges it through SendPipeRequst and parses
 * the reply. State polling can use a second pipe with its own semaphore, and higher-level helpers
 * build controller and profile lists, pressed-button checks and timed vibration on top of these
 * calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using JalraLia.NET.Common.DSBaseApp;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using BelsaZo;
using reWASDUACHelper;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.Services
{
    /// <summary>
    /// The pipe clients and both semaphores are static, so every instance shares one pair of
    /// connections and one pair of gates. The two init flags belong to the instance, so an instance
    /// whose Init has not finished keeps its callers waiting even if another instance has already
    /// connected the shared clients.
    /// </summary>
    public class XBServiceCommunicator : IXBServiceCommunicator, IAdminOperationsDeciderContainer
    {
        #region Members

        /// <summary>
        /// Count-of-one gate for the main pipe. Each request method holds it across the whole
        /// build, send and parse sequence, so only one request is in flight on _pipeClient at a
        /// time.
        /// </summary>
        private static readonly AsyncSemaphore _communicatorSemaphore = new AsyncSemaphore(1);
        /// <summary>
        /// Null until Init runs. SendPipeRequst calls IsConnected on it inside a try block, so use
        /// before Init ends in a caught NullReferenceException and a null reply rather than a
        /// crash.
        /// </summary>
        private static NativeNamedPipeClient _pipeClient = null;

        /// <summary>
        /// Separate gate for the poller pipe. GetControllerState with isPoller set takes only this
        /// one, so frequent state polling never queues behind profile uploads or other traffic on
        /// the main pipe.
        /// </summary>
        private static readonly AsyncSemaphore _pollerCommunicatorSemaphore = new AsyncSemaphore(1);
        private static NativeNamedPipeClient _pollerPipeClient = null;

        /// <summary>
        /// ServicesList keeps the installed services whose ServiceName is in this list.
        /// CheckServicesAreFound compares the match count against this list's count.
        /// </summary>
        private static readonly List<string> ServicesNameList = new List<string> { "reWASDService" };
        /// <summary>
        /// Only Init sets this to true, after both pipes are connected, and nothing in this class
        /// sets it back to false. Every main-pipe request method polls it before taking the
        /// semaphore.
        /// </summary>
        private bool _isCommunicatorInited;
        private bool _isPollerCommunicatorInited;

        /// <summary>
        /// The wait loops add 50 per step, so the counter reaches exactly 60000 after 1200 steps
        /// and stops there. It never passes the UInt16 maximum of 65535, so it cannot wrap.
        /// </summary>
        private const UInt16 INIT_WAIT_TIMEOUT = 60000;//60 sec

        #endregion Members

        /// <summary>
        /// Filled by the constructor's cast of the injected IAdminOperations. This property is what
        /// IAdminOperationsDeciderContainer requires.
        /// </summary>
        public AdminOperationsDecider AdminOperationsDecider { get; set; }
        /// <summary>
        /// Init reads it to wait for the license check and to skip connecting when the license is
        /// not valid.
        /// </summary>
        private ILicensingService _licensingService { get; set; }

        #region Constructor/Descructor

        /// <summary>
        /// The cast of ao throws InvalidCastException if the injected object is not an
        /// AdminOperationsDecider. Init is hooked to the render event only when the running
        /// application is a DSBaseApplication. Otherwise nothing here starts it, and request
        /// methods wait until someone calls ReinitService.
        /// </summary>
        public XBServiceCommunicator(IAdminOperations ao, ILicensingService ls)
        {
            Tracer.TraceWrite("Constructor for XBServiceCommunicator");
            _licensingService = ls;

            AdminOperationsDecider = (AdminOperationsDecider)ao;
            if (Application.Current is DSBaseApplication baseApp)
            {
                // The Task returned by ReinitService is discarded, so the handler returns at once
                // and any exception from Init stays inside that task. If the event fires again,
                // Init runs again and creates fresh pipe clients.
                baseApp.OnMainWindowContentRendered += (s, a) =>
                {
                    ReinitService(true);
                };
            }
        }

        /// <summary>
        /// Closes whichever static clients exist. The null-conditional calls cover an instance
        /// whose Init never got as far as creating them.
        /// </summary>
        ~XBServiceCommunicator()
        {
            _pipeClient?.Close();
            _pollerPipeClient?.Close();
        }

        #endregion Constructor/Descructor

        #region Public Methods

        /// <summary>
        /// Public way to run Init again, for example after the service restarts. Each call creates
        /// and connects new clients and stores them in the shared static fields.
        /// </summary>
        public async Task ReinitService(bool checkServices = true)
        {
            await Init(checkServices);
        }

        /// <summary>
        /// The order matters. The license wait comes first, then the optional service check, then
        /// the two connections, and the flags are raised last. Callers are therefore only released
        /// once both pipes have been connected.
        /// </summary>
        private async Task Init(bool checkServices)
        {
            // Blocks until the licensing service reports that its check has finished, so
            // IsValidLicense below holds a settled value.
            await _licensingService.WaitForLicenseChecked();

            // With an invalid license, Init returns before any pipe exists and both init flags
            // stay false. Every request method then keeps waiting in its wait loop.
            if (!_licensingService.IsValidLicense)
            {
                return;
            }

            // CheckServicesAreStarted can show an error and call Application.Current.Shutdown. Its
            // bool result is not checked here, so Init still goes on to create the clients.
            if (checkServices)
            {
                //SERVICE_CHECK
                await CheckServicesAreStarted();
            }

            // Main client, used by SendPipeRequst for every request except poller state reads.
            _pipeClient = new NativeNamedPipeClient();
            _pipeClient.Connect();

            // Second connection, used only by PollerSendPipeRequst, so polling has its own
            // transport as well as its own semaphore.
            _pollerPipeClient = new NativeNamedPipeClient();
            _pollerPipeClient.Connect();

            // Both flags are set only after both Connect calls return. If either Connect throws,
            // execution never gets here and waiters stay blocked.
            _isCommunicatorInited = true;
            _isPollerCommunicatorInited = true;
        }

        /// <summary>
        /// Polls the flag every 50 ms. The inner loop ends when the counter reaches 60000 or the
        /// flag turns true. The outer while starts a new round if the flag is still false, so the
        /// method only returns after Init has set the flag, and it always returns true.
        /// </summary>
        private async Task<bool> WaitForCommunicatorInited()
        {
            while (!_isCommunicatorInited)
            {
                for (UInt16 curWaitTime = 0; ((curWaitTime < INIT_WAIT_TIMEOUT) && (_isCommunicatorInited == false)); curWaitTime = (UInt16)(curWaitTime + 50))
                {
                    await Task.Delay(50);
                }
            }

            return true;
        }

        /// <summary>
        /// Same polling as WaitForCommunicatorInited, but on the poller flag. Init sets both flags
        /// together, so in practice the two waits end at the same moment.
        /// </summary>
        private async Task<bool> WaitForPollerCommunicatorInited()
        {
            while (!_isPollerCommunicatorInited)
            {
                for (UInt16 curWaitTime = 0; ((curWaitTime < INIT_WAIT_TIMEOUT) && (_isPollerCommunicatorInited == false)); curWaitTime = (UInt16)(curWaitTime + 50))
                {
                    await Task.Delay(50);
                }
            }

            return true;
        }

        /// <summary>
        /// Shows the pattern most request methods follow. The wrapper starts out invalid, holding a
        /// default struct. The header carries the marshaled request size and a command code. An
        /// empty or failed serialization returns the invalid wrapper. Any non-empty reply is parsed
        /// and marked valid, and the reply status is not checked here.
        /// </summary>
        public async Task<ServiceResponseWrapper<REWASD_GET_VERSION_RESPONSE>> GetVersion()
        {
            await WaitForCommunicatorInited();

            // The semaphore is held across the awaited pipe exchange and released by the using
            // block on every return path, including the early ones.
            using (await new AsyncLock(_communicatorSemaphore).LockAsync())
            {
                ServiceResponseWrapper<REWASD_GET_VERSION_RESPONSE> rResponse = new ServiceResponseWrapper<REWASD_GET_VERSION_RESPONSE>(new REWASD_GET_VERSION_RESPONSE(), false);
                REWASD_GET_VERSION_REQUEST request = REWASD_GET_VERSION_REQUEST.CreateBlankInstance();
                request.Header.Size = (uint)Marshal.SizeOf<REWASD_GET_VERSION_REQUEST>();
                request.Header.Command = (uint)REWASD_COMMAND.REWASD_CMD_GET_VERSION;

                byte[] bufferRequest = XBUtils.ObjectToByteArray(request);
                if (bufferRequest == null)
                {
                    return rResponse;
                }

                // The expected reply length is the marshaled size of the response struct, and
                // SendPipeRequst allocates a buffer of exactly that many bytes.
                byte[] responseData = await SendPipeRequst(bufferRequest, (uint)Marshal.SizeOf<REWASD_GET_VERSION_RESPONSE>());
                if (responseData != null && responseData.Length > 0)
                {
                    rResponse.ServiceResponse = XBUtils.ByteArrayToStructure<REWASD_GET_VERSION_RESPONSE>(responseData);
                    rResponse.IsResponseValid = true;
                }

                return rResponse;
            }
        }

        /// <summary>
        /// Uploads a profile together with the controller types it applies to. oldProfileId and
        /// flags are copied into the request unchanged, with 0 as the default for both.
        /// </summary>
        public async Task<ServiceResponseWrapper<REWASD_ADD_PROFILE_RESPONSE>> AddProfile(
            REWASD_CONTROLLER_PROFILE profile,
            ControllerTypeEnum[] controllerTypes,
            UInt16 oldProfileId = 0,
            UInt16 flags = (UInt16)0
            )
        {
            await WaitForCommunicatorInited();

            using (await new AsyncLock(_communicatorSemaphore).LockAsync())
            {
                ServiceResponseWrapper<REWASD_ADD_PROFILE_RESPONSE> rResponse = new ServiceResponseWrapper<REWASD_ADD_PROFILE_RESPONSE>(new REWASD_ADD_PROFILE_RESPONSE(), false);
                // Rejects a profile whose Id array is all zeros, or a type list that is all
                // Unknown. All is true on an empty sequence, so an empty controllerTypes array is
                // also rejected, and the invalid wrapper comes back without touching the pipe.
                if (profile.Id.All(id => id == 0) || controllerTypes.All(ct => ct == ControllerTypeEnum.Unknown))
                {
                    return rResponse;
                }

                REWASD_ADD_PROFILE_REQUEST request = REWASD_ADD_PROFILE_REQUEST.CreateBlankInstance();
                request.OldProfileId = oldProfileId;
                request.Flags = flags;
                request.Profile = profile;
                // The header size is a fixed constant rather than a Marshal.SizeOf value, and
                // request.GetBytes serializes the request with the controller types instead of
                // going through ObjectToByteArray.
                request.Header.Size = 210416;
                request.Header.Command = (uint)REWASD_COMMAND.REWASD_CMD_ADD_PROFILE;

                byte[] bufferRequest = request.GetBytes(controllerTypes);

                byte[] responseData = await SendPipeRequst(bufferRequest, (uint)Marshal.SizeOf<REWASD_ADD_PROFILE_RESPONSE>());
                if (responseData != null && responseData.Length > 0)
                {
                    rResponse.ServiceResponse = XBUtils.ByteArrayToStructure<REWASD_ADD_PROFILE_RESPONSE>(responseData);
                    rResponse.IsResponseValid = true;
                    // IsResponseValid is already true at this point, so a rejected upload still
                    // comes back as a valid wrapper. Callers must read Header.Status to tell
                    // success from failure. Only the mapping-not-allowed status brings up a modal
                    // error box with localized string 11144; every other error is only traced.
                    if (rResponse.ServiceResponse.Header.Status != (uint)REWASD_ERROR.REWASD_ERROR_OK ||
                        rResponse.ServiceResponse.Header.Size <= 0)
                    {
                        if (rResponse.ServiceResponse.Header.Status == (UInt32)REWASD_ERROR.REWASD_ERROR_MAPPING_EXPORT_NOT_ALLOWED)
                        {
                            Tracer.TraceWrite("XBServiceCommunicator: AddProfile: Mapping is unavailable for remote users");
                            DTMessageBox.Show(DTLocalization.GetString(11144), MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        else
                        {
                            Tracer.TraceWrite(string.Format("XBServiceCommunicator: AddProfile error {0}", rResponse.ServiceResponse.Header.Status));
                        }
                    }
                }

                return rResponse;
            }
        }

        /// <summary>
        /// Fetches the profile info table. GetProfilesList divides its payload into fixed-size
        /// entries and then requests each listed profile by id.
        /// </summary>
        public async Task<ServiceResponseWrapper<REWASD_GET_PROFILE_INFO_RESPONSE>> GetProfileInfo()
        {
            await WaitForCommunicatorInited();

            using (await new AsyncLock(_communicatorSemaphore).LockAsync())
            {
                ServiceResponseWrapper<REWASD_GET_PROFILE_INFO_RESPONSE> rResponse = new ServiceResponseWrapper<REWASD_GET_PROFILE_INFO_RESPONSE>(new REWASD_GET_PROFILE_INFO_RESPONSE(), false);
                REWASD_GET_PROFILE_INFO_REQUEST request = REWASD_GET_PROFILE_INFO_REQUEST.CreateBlankInstance();
                request.Header.Size = (uint)Marshal.SizeOf<REWASD_GET_PROFILE_INFO_REQUEST>();
                request.Header.Command = (uint)REWASD_COMMAND.REWASD_CMD_GET_PROFILE_INFO;

                byte[] bufferRequest = XBUtils.ObjectToByteArray(request);
                if (bufferRequest == null)
                {
                    return rResponse;
                }

                byte[] responseData = await SendPipeRequst(bufferRequest, (uint)Marshal.SizeOf<REWASD_GET_PROFILE_INFO_RESPONSE>());
                if (responseData != null && responseData.Length > 0)
                {
                    rResponse.ServiceResponse = XBUtils.ByteArrayToStructure<REWASD_GET_PROFILE_INFO_RESPONSE>(responseData);
                    rResponse.IsResponseValid = true;
                }

                return rResponse;
            }
        }

        /// <summary>
        /// Reads one profile's state. An id of 0 is rejected before the lock is used for any pipe
        /// traffic.
        /// </summary>
        public async Task<ServiceResponseWrapper<REWASD_GET_PROFILE_STATE_RESPONSE>> GetProfileState(UInt16 serviceProfileId)
        {
            await WaitForCommunicatorInited();

            using (await new AsyncLock(_communicatorSemaphore).LockAsync())
            {
                ServiceResponseWrapper<REWASD_GET_PROFILE_STATE_RESPONSE> rResponse = new ServiceResponseWrapper<REWASD_GET_PROFILE_STATE_RESPONSE>(new REWASD_GET_PROFILE_STATE_RESPONSE(), false);
                if (serviceProfileId == 0)
                {
                    return rResponse;
                }

                REWASD_GET_PROFILE_STATE_REQUEST request = REWASD_GET_PROFILE_STATE_REQUEST.CreateBlankInstance();
                request.Header.Size = (uint)Marshal.SizeOf<REWASD_GET_PROFILE_STATE_REQUEST>();
                request.Header.Command = (uint)REWASD_COMMAND.REWASD_CMD_GET_PROFILE_STATE;
                request.ProfileId = serviceProfileId;

                byte[] bufferRequest = XBUtils.ObjectToByteArray(request);
                if (bufferRequest == null)
                {
                    return rResponse;
                }

                // The reply length is a fixed constant. The bytes are parsed with FillWithBytes on
                // a blank instance rather than with ByteArrayToStructure.
                byte[] responseData = await SendPipeRequst(bufferRequest, 3296);
                if (responseData != null && responseData.Length > 0)
                {
                    rResponse.ServiceResponse = REWASD_GET_PROFILE_STATE_RESPONSE.CreateBlankInstance().FillWithBytes(responseData);
                    rResponse.IsResponseValid = true;
                }

                return rResponse;
            }
        }

        /// <summary>
        /// Sends a profile's enabled state and related switches. The incoming struct is copied
        /// field by field into a fresh blank request, so only the fields listed below reach the
        /// service.
        /// </summary>
        public async Task<ServiceResponseWrapper<REWASD_SET_PROFILE_STATE_RESPONSE>> SetProfileState(REWASD_SET_PROFILE_STATE_REQUEST newRequest, uint[] types, bool setProfileVariables = false)
        {
            await WaitForCommunicatorInited();

            using (await new AsyncLock(_communicatorSemaphore).LockAsync())
            {
                ServiceResponseWrapper<REWASD_SET_PROFILE_STATE_RESPONSE> rResponse = new ServiceResponseWrapper<REWASD_SET_PROFILE_STATE_RESPONSE>(new REWASD_SET_PROFILE_STATE_RESPONSE(), false);
                // ProfileId 0 is rejected and the invalid wrapper is returned.
                if (newRequest.ProfileId == 0)
                {
                    return rResponse;
                }

                REWASD_SET_PROFILE_STATE_REQUEST request = REWASD_SET_PROFILE_STATE_REQUEST.CreateBlankInstance();
                // Fixed header size; request.GetBytes(types) below produces the buffer that goes
                // on the wire.
                request.Header.Size = 2094;
                request.Header.Command = (uint)REWASD_COMMAND.REWASD_CMD_SET_PROFILE_STATE;
                request.ProfileId = newRequest.ProfileId;
                request.Enabled = newRequest.Enabled;
                request.VirtualKeepOnDisableOverride = newRequest.VirtualKeepOnDisableOverride;
                request.DebugMaskProcessing = newRequest.DebugMaskProcessing;
                request.DebugMacroCommands = newRequest.DebugMacroCommands;
                // Variables are copied only when the caller asks for it. Otherwise the blank
                // instance's arrays are sent as they are. Each loop runs over the incoming array's
                // length and writes into the blank request's array at the same index.
                if (setProfileVariables)
                {
                    for (int i = 0; i < newRequest.ProfileVariablesMask.Length; i++)
                    {
                        request.ProfileVariablesMask[i] = newRequest.ProfileVariablesMask[i];
                    }
                    for (int i = 0; i < newRequest.ProfileVariables.Length; i++)
                    {
                        request.ProfileVariables[i] = newRequest.ProfileVariables[i];
                    }
                }

                byte[] bufferRequest = request.GetBytes(types);

                byte[] responseData = await SendPipeRequst(bufferRequest, (uint)Marshal.SizeOf<REWASD_SET_PROFILE_STATE_RESPONSE>());
                if (responseData != null && responseData.Length > 0)
                {
                    rResponse.ServiceResponse = XBUtils.ByteArrayToStructure<REWASD_SET_PROFILE_STATE_RESPONSE>(responseData);
                    rResponse.IsResponseValid = true;
                }

                return rResponse;
            }
        }

        /// <summary>
        /// Reads one stored profile by its service id. GetProfilesList calls it once for each entry
        /// in the info table.
        /// </summary>
        public async Task<ServiceResponseWrapper<REWASD_GET_PROFILE_RESPONSE>> GetProfile(UInt16 serviceProfileId)
        {
            await WaitForCommunicatorInited();

            using (await new AsyncLock(_communicatorSemaphore).LockAsync())
            {
                ServiceResponseWrapper<REWASD_GET_PROFILE_RESPONSE> rResponse = new ServiceResponseWrapper<REWASD_GET_PROFILE_RESPONSE>(new REWASD_GET_PROFILE_RESPONSE(), false);
                if (serviceProfileId == 0)
                {
                    return rResponse;
                }

                REWASD_GET_PROFILE_REQUEST request = REWASD_GET_PROFILE_REQUEST.CreateBlankInstance();
                request.Header.Size = (uint)Marshal.SizeOf<REWASD_GET_PROFILE_REQUEST>();
                request.Header.Command = (uint)REWASD_COMMAND.REWASD_CMD_GET_PROFILE;
                request.ProfileId = serviceProfileId;

                byte[] bufferRequest = XBUtils.ObjectToByteArray(request);
                if (bufferRequest == null)
                {
                    return rResponse;
                }

                // The reply length used here, 210416, is the same constant AddProfile writes into
                // its request header. The reply is parsed with FillWithBytes.
                byte[] responseData = await SendPipeRequst(bufferRequest, 210416);
                if (responseData != null && responseData.Length > 0)
                {
                    rResponse.ServiceResponse = REWASD_GET_PROFILE_RESPONSE.CreateBlankInstance().FillWithBytes(responseData);
                    rResponse.IsResponseValid = true;
                }

                return rResponse;
            }
        }

        /// <summary>
        /// Removes every profile by sending a request that holds no profile ids.
        /// </summary>
        public async Task<ServiceResponseWrapper<REWASD_DEL_PROFILES_RESPONSE>> DeleteAllProfiles()
        {
            await WaitForCommunicatorInited();

            using (await new AsyncLock(_communicatorSemaphore).LockAsync())
            {
                Tracer.TraceWrite("XBServiceCommunicator: DeleteAllProfiles request");
                ServiceResponseWrapper<REWASD_DEL_PROFILES_RESPONSE> rResponse = new ServiceResponseWrapper<REWASD_DEL_PROFILES_RESPONSE>(new REWASD_DEL_PROFILES_RESPONSE(), false);
                REWASD_DEL_PROFILES_REQUEST request = REWASD_DEL_PROFILES_REQUEST.CreateBlankInstance();
                // The header size is only the header's own size, and the serializer below is cut
                // to that length. The id array after the header is therefore not sent at all.
                request.Header.Size = (uint)Marshal.SizeOf<REWASD_REQUEST_HEADER>();
                request.Header.Command = (uint)REWASD_COMMAND.REWASD_CMD_DEL_PROFILES;

                byte[] bufferRequest = XBUtils.ObjectToByteArray(request, (Int32)request.Header.Size);
                if (bufferRequest == null)
                {
                    return rResponse;
                }

                byte[] responseData = await SendPipeRequst(bufferRequest, (uint)Marshal.SizeOf<REWASD_DEL_PROFILES_RESPONSE>());
                if (responseData != null && responseData.Length > 0)
                {
                    rResponse.ServiceResponse = XBUtils.ByteArrayToStructure<REWASD_DEL_PROFILES_RESPONSE>(responseData);
                    rResponse.IsResponseValid = true;
                }

                return rResponse;
            }
        }

        /// <summary>
        /// Deletes one profile by placing its id in the first slot of the request's id array. A
        /// zero id returns the invalid wrapper.
        /// </summary>
        public async Task<ServiceResponseWrapper<REWASD_DEL_PROFILES_RESPONSE>> DeleteProfile(UInt16 serviceProfileId)
        {
            await WaitForCommunicatorInited();

            using (await new AsyncLock(_communicatorSemaphore).LockAsync())
            {
                ServiceResponseWrapper<REWASD_DEL_PROFILES_RESPONSE> rResponse = new ServiceResponseWrapper<REWASD_DEL_PROFILES_RESPONSE>(new REWASD_DEL_PROFILES_RESPONSE(), false);
                if (serviceProfileId == 0)
                {
                    return rResponse;
                }

                Tracer.TraceWrite(string.Format("XBServiceCommunicator: DeleteProfile request. ServiceProfileId {0}", serviceProfileId));
                REWASD_DEL_PROFILES_REQUEST request = REWASD_DEL_PROFILES_REQUEST.CreateBlankInstance();
                // Fixed size that takes in the id array, so the zeros in the unused slots after
                // ProfileId[0] are sent as well.
                request.Header.Size = 264;
                request.Header.Command = (uint)REWASD_COMMAND.REWASD_CMD_DEL_PROFILES;
                request.ProfileId[0] = serviceProfileId;

                byte[] bufferRequest = XBUtils.ObjectToByteArray(request, (Int32)request.Header.Size);
                if (bufferRequest == null)
                {
                    return rResponse;
                }

                byte[] responseData = await SendPipeRequst(bufferRequest, (uint)Marshal.SizeOf<REWASD_DEL_PROFILES_RESPONSE>());
                if (responseData != null && responseData.Length > 0)
                {
                    rResponse.ServiceResponse = XBUtils.ByteArrayToStructure<REWASD_DEL_PROFILES_RESPONSE>(responseData);
                    rResponse.IsResponseValid = true;
                    Tracer.TraceWrite("XBServiceCommunicator: DeleteProfile success");
                }

                return rResponse;
            }
        }

        /// <summary>
        /// Deletes several profiles in one request. Zero ids are skipped and the rest are packed
        /// from the front of the array.
        /// </summary>
        public async Task<ServiceResponseWrapper<REWASD_DEL_PROFILES_RESPONSE>> DeleteProfiles(UInt16[] serviceProfileIDs)
        {
            await WaitForCommunicatorInited();

            using (await new AsyncLock(_communicatorSemaphore).LockAsync())
            {
                ServiceResponseWrapper<REWASD_DEL_PROFILES_RESPONSE> rResponse = new ServiceResponseWrapper<REWASD_DEL_PROFILES_RESPONSE>(new REWASD_DEL_PROFILES_RESPONSE(), false);
                // An all-zero array is rejected. Because All is true on an empty sequence, an
                // empty array is rejected in the same way.
                if (serviceProfileIDs.All(x => x == 0))
                {
                    return rResponse;
                }

                REWASD_DEL_PROFILES_REQUEST request = REWASD_DEL_PROFILES_REQUEST.CreateBlankInstance();
                request.Header.Size = 264;
                request.Header.Command = (uint)REWASD_COMMAND.REWASD_CMD_DEL_PROFILES;
                string profileListLog = String.Empty;
                int index = 0;
                foreach (UInt16 id in serviceProfileIDs)
                {
                    // Zeros are dropped and the remaining ids are packed in order. Once the
                    // request's array is full, further ids are ignored and not logged. Example:
                    // input {0, 5, 0, 7} fills slots 0 and 1 with 5 and 7, and the log text
                    // becomes "0x5 0x7 ".
                    if (id != 0 && index < request.ProfileId.Length)
                    {
                        request.ProfileId[index] = id;
                        index++;
                        profileListLog += string.Format("0x{0:X} ", id);
                    }
                }

                Tracer.TraceWrite("XBServiceCommunicator: DeleteProfile request. ServiceProfileIDs " + profileListLog);

                byte[] bufferRequest = XBUtils.ObjectToByteArray(request, (Int32)request.Header.Size);
                if (bufferRequest == null)
                {
                    return rResponse;
                }

                byte[] responseData = await SendPipeRequst(bufferRequest, (uint)Marshal.SizeOf<REWASD_DEL_PROFILES_RESPONSE>());
                if (responseData != null && responseData.Length > 0)
                {
                    rResponse.ServiceResponse = XBUtils.ByteArrayToStructure<REWASD_DEL_PROFILES_RESPONSE>(responseData);
                    rResponse.IsResponseValid = true;
                    Tracer.TraceWrite("XBServiceCommunicator: DeleteProfile success");
                }

                return rResponse;
            }
        }

        /// <summary>
        /// Raw controller list request. GetControllersList does the status and size checks and the
        /// filtering.
        /// </summary>
        public async Task<ServiceResponseWrapper<REWASD_GET_CONTROLLER_LIST_RESPONSE>> GetControllerList()
        {
            await WaitForCommunicatorInited();

            using (await new AsyncLock(_communicatorSemaphore).LockAsync())
            {
                ServiceResponseWrapper<REWASD_GET_CONTROLLER_LIST_RESPONSE> rResponse = new ServiceResponseWrapper<REWASD_GET_CONTROLLER_LIST_RESPONSE>(new REWASD_GET_CONTROLLER_LIST_RESPONSE(), false);
                REWASD_GET_CONTROLLER_LIST_REQUEST request = REWASD_GET_CONTROLLER_LIST_REQUEST.CreateBlankInstance();
                request.Header.Size = (uint)Marshal.SizeOf<REWASD_GET_CONTROLLER_LIST_REQUEST>();
                request.Header.Command = (uint)REWASD_COMMAND.REWASD_CMD_GET_CONTROLLER_LIST;

                byte[] bufferRequest = XBUtils.ObjectToByteArray(request);
                if (bufferRequest == null)
                {
                    return rResponse;
                }

                byte[] responseData = await SendPipeRequst(bufferRequest, (uint)Marshal.SizeOf<REWASD_GET_CONTROLLER_LIST_RESPONSE>());
                if (responseData != null && responseData.Length > 0)
                {
                    rResponse.ServiceResponse = XBUtils.ByteArrayToStructure<REWASD_GET_CONTROLLER_LIST_RESPONSE>(responseData);
                    rResponse.IsResponseValid = true;
                }

                return rResponse;
            }
        }

        /// <summary>
        /// Pushes an input state to one controller. A zero Id or the Unknown physical type returns
        /// the invalid wrapper without any pipe traffic.
        /// </summary>
        public async Task<ServiceResponseWrapper<REWASD_SET_CONTROLLER_STATE_RESPONSE>> SetControllerState(REWASD_SET_CONTROLLER_STATE_REQUEST newRequest)
        {
            await WaitForCommunicatorInited();

            using (await new AsyncLock(_communicatorSemaphore).LockAsync())
            {
                ServiceResponseWrapper<REWASD_SET_CONTROLLER_STATE_RESPONSE> rResponse = new ServiceResponseWrapper<REWASD_SET_CONTROLLER_STATE_RESPONSE>(new REWASD_SET_CONTROLLER_STATE_RESPONSE(), false);
                if (newRequest.Id == 0UL || newRequest.Type == ControllerTypeEnum.Unknown.ConvertEnumToPhysicalType())
                {
                    return rResponse;
                }

                REWASD_SET_CONTROLLER_STATE_REQUEST request = REWASD_SET_CONTROLLER_STATE_REQUEST.CreateBlankInstance();
                // Fixed header size. GetBytes is keyed on the controller's physical type, and the
                // reply is read as a fixed 8 bytes.
                request.Header.Size = 96;
                request.Header.Command = (uint)REWASD_COMMAND.REWASD_CMD_SET_CONTROLLER_STATE;
                request.Id = newRequest.Id;
                request.Type = newRequest.Type;
                request.DigitalMask = newRequest.DigitalMask;
                request.AnalogMask = newRequest.AnalogMask;
                request.State = newRequest.State;

                byte[] bufferRequest = request.GetBytes(newRequest.Type);

                byte[] responseData = await SendPipeRequst(bufferRequest, 8);
                if (responseData != null && responseData.Length > 0)
                {
                    rResponse.ServiceResponse = XBUtils.ByteArrayToStructure<REWASD_SET_CONTROLLER_STATE_RESPONSE>(responseData);
                    rResponse.IsResponseValid = true;
                }

                return rResponse;
            }
        }

        /// <summary>
        /// Sends one motor command. SendControllerVibration calls it twice, once to start and once
        /// to stop, and each call takes and releases the semaphore on its own.
        /// </summary>
        private async Task SendControllerVibrationInternal(UInt64 id,
            UInt32 type,
            byte amplitude)
        {
            await WaitForCommunicatorInited();

            using (await new AsyncLock(_communicatorSemaphore).LockAsync())
            {
                ServiceResponseWrapper<REWASD_SET_VIBRATION_RESPONSE> rResponse = new ServiceResponseWrapper<REWASD_SET_VIBRATION_RESPONSE>(new REWASD_SET_VIBRATION_RESPONSE(), false);
                // Mouse, consumer, keyboard and Unknown types have no motors to drive, so the
                // method returns without sending anything.
                if (id == 0UL || type == ControllerTypeEnum.Unknown.ConvertEnumToPhysicalType() || type == (uint)PhysicalType.Mouse || type == (uint)PhysicalType.Consumer || type == (uint)PhysicalType.Keyboard || type == (uint)PhysicalType.Unknown)
                {
                    return;
                }

                REWASD_SET_VIBRATION_REQUEST request = REWASD_SET_VIBRATION_REQUEST.CreateBlankInstance();
                request.Header.Size = (uint)Marshal.SizeOf<REWASD_SET_VIBRATION_REQUEST>();
                request.Header.Command = (uint)REWASD_COMMAND.REWASD_CMD_SET_VIBRATION;
                request.Id = id;
                request.Type = type;
                request.LeftMotor = amplitude;
                request.RightMotor = amplitude;
                // Trigger motors are always zero. Only the two main motors receive the amplitude.
                request.LeftTriggerMotor = 0;
                request.RightTriggerMotor = 0;

                // These two types drive only one motor each. IDJOY keeps only the left motor and
                // IDJOY2 keeps only the right one, so the other side is zeroed.
                switch (type)
                {
                    case (UInt32)PhysicalType.IDJOY:
                        request.RightMotor = 0;
                        break;
                    case (UInt32)PhysicalType.IDJOY2:
                        request.LeftMotor = 0;
                        break;
                }

                byte[] bufferRequest = XBUtils.ObjectToByteArray(request);
                if (bufferRequest == null)
                {
                    return;
                }

                byte[] responseData = await SendPipeRequst(bufferRequest, (uint)Marshal.SizeOf<REWASD_SET_VIBRATION_RESPONSE>());
                if (responseData != null && responseData.Length > 0)
                {
                    rResponse.ServiceResponse = XBUtils.ByteArrayToStructure<REWASD_SET_VIBRATION_RESPONSE>(responseData);
                    rResponse.IsResponseValid = true;
                }
            }
        }

        /// <summary>
        /// Does the validation up front, before any lock is taken. Because the lock is only held
        /// inside each of the two SendControllerVibrationInternal calls, other requests can use the
        /// pipe during the delay between them.
        /// </summary>
        public async Task SendControllerVibration(UInt64 id,
            UInt32 type,
            UInt16 rumbleDuration = 300,
            byte amplitude = 50)
        {
            if (id == 0UL || type == ControllerTypeEnum.Unknown.ConvertEnumToPhysicalType() || type == (uint)PhysicalType.Mouse || type == (uint)PhysicalType.Consumer || type == (uint)PhysicalType.Keyboard || type == (uint)PhysicalType.Unknown || rumbleDuration == 0)
            {
                return;
            }

            // Caps the amplitude at 100, so 150 becomes 100 while 60 is sent as it is.
            if (amplitude > 100)
            {
                amplitude = 100;
            }
            // Caps the duration at 2550 ms. A request for 5000 ms vibrates for 2550 ms, and a
            // duration of 0 was already rejected above.
            if (rumbleDuration > 2550)//This value fits into UInt16
            {
                rumbleDuration = 2550;
            }

            //Turn motors on
            await SendControllerVibrationInternal(id, type, amplitude);

            //Wait
            await Task.Delay(rumbleDuration);

            //Turn motors off
            await SendControllerVibrationInternal(id, type, 0);
        }

        /// <summary>
        /// Sets a controller's light color. Nothing is returned, and the reply is parsed but not
        /// passed back to the caller.
        /// </summary>
        public async Task SetLed(UInt64 id,
            UInt32 type,
            byte red,
            byte green,
            byte blue,
            UInt32 flags = (UInt32)LedFlagsEnum.LED_FLAGS_SET,
            byte userLeds = 0)
        {
            await WaitForCommunicatorInited();

            using (await new AsyncLock(_communicatorSemaphore).LockAsync())
            {
                ServiceResponseWrapper<REWASD_SET_LED_RESPONSE> rResponse = new ServiceResponseWrapper<REWASD_SET_LED_RESPONSE>(new REWASD_SET_LED_RESPONSE(), false);
                // Only the IDPS4, Gamepad, IDSW, IDJOY, IDJOY2 and Virtual physical types go
                // ahead; any other type, a zero id or the Unknown type returns silently.
                if (id == 0UL || type == ControllerTypeEnum.Unknown.ConvertEnumToPhysicalType() || (type != (uint)PhysicalType.IDPS4 && type != (uint)PhysicalType.Gamepad && type != (uint)PhysicalType.IDSW && type != (uint)PhysicalType.IDJOY && type != (uint)PhysicalType.IDJOY2 && type != (uint)PhysicalType.Virtual))
                {
                    return;
                }

                REWASD_SET_LED_REQUEST request = REWASD_SET_LED_REQUEST.CreateBlankInstance();
                request.Header.Size = (uint)Marshal.SizeOf<REWASD_SET_LED_REQUEST>();
                request.Header.Command = (uint)REWASD_COMMAND.REWASD_CMD_SET_LED;
                request.Id = id;
                request.Type = type;
                request.Flags = flags;
                request.Red = red;
                request.Green = green;
                request.Blue = blue;
                request.UserLeds = userLeds;

                byte[] bufferRequest = XBUtils.ObjectToByteArray(request);
                if (bufferRequest == null)
                {
                    return;
                }

                byte[] responseData = await SendPipeRequst(bufferRequest, (uint)Marshal.SizeOf<REWASD_SET_LED_RESPONSE>());
                if (responseData != null && responseData.Length > 0)
                {
                    rResponse.ServiceResponse = XBUtils.ByteArrayToStructure<REWASD_SET_LED_RESPONSE>(responseData);
                    rResponse.IsResponseValid = true;
                }
            }
        }

        /// <summary>
        /// Applies power and tilt options. Id, Type, PowerDown, DisableBluetoothPowerManagement,
        /// ChangeTiltMode and TiltMode2 are copied into a fresh request, and the header is rebuilt
        /// here whatever the incoming struct carried.
        /// </summary>
        public async Task<ServiceResponseWrapper<REWASD_SET_CONTROLLER_OPTIONS_RESPONSE>> SetControllerOptions(REWASD_SET_CONTROLLER_OPTIONS_REQUEST newRequest)
        {
            await WaitForCommunicatorInited();

            using (await new AsyncLock(_communicatorSemaphore).LockAsync())
            {
                ServiceResponseWrapper<REWASD_SET_CONTROLLER_OPTIONS_RESPONSE> rResponse = new ServiceResponseWrapper<REWASD_SET_CONTROLLER_OPTIONS_RESPONSE>(new REWASD_SET_CONTROLLER_OPTIONS_RESPONSE(), false);
                if (newRequest.Id == 0UL || newRequest.Type == ControllerTypeEnum.Unknown.ConvertEnumToPhysicalType())
                {
                    return rResponse;
                }

                REWASD_SET_CONTROLLER_OPTIONS_REQUEST request = REWASD_SET_CONTROLLER_OPTIONS_REQUEST.CreateBlankInstance();
                request.Header.Size = (uint)Marshal.SizeOf<REWASD_SET_CONTROLLER_OPTIONS_REQUEST>();
                request.Header.Command = (uint)REWASD_COMMAND.REWASD_CMD_SET_CONTROLLER_OPTIONS;
                request.Id = newRequest.Id;
                request.Type = newRequest.Type;
                request.PowerDown = newRequest.PowerDown;
                request.DisableBluetoothPowerManagement = newRequest.DisableBluetoothPowerManagement;
                request.ChangeTiltMode = newRequest.ChangeTiltMode;
                request.TiltMode2 = newRequest.TiltMode2;

                byte[] bufferRequest = XBUtils.ObjectToByteArray(request);
                if (bufferRequest == null)
                {
                    return rResponse;
                }

                byte[] responseData = await SendPipeRequst(bufferRequest, (uint)Marshal.SizeOf<REWASD_SET_CONTROLLER_OPTIONS_RESPONSE>());
                if (responseData != null && responseData.Length > 0)
                {
                    rResponse.ServiceResponse = XBUtils.ByteArrayToStructure<REWASD_SET_CONTROLLER_OPTIONS_RESPONSE>(responseData);
                    rResponse.IsResponseValid = true;
                }

                return rResponse;
            }
        }

        /// <summary>
        /// Sends a request with only the Bluetooth power-management switch set. The boolean is
        /// IsResponseValid, which is true whenever any reply bytes came back, whatever the reply's
        /// status was.
        /// </summary>
        public async Task<bool> DisableControllerBluetoothPowerManagement(UInt64 id, UInt32 type)
        {
            if (id == 0UL || type == ControllerTypeEnum.Unknown.ConvertEnumToPhysicalType())
            {
                return false;
            }

            REWASD_SET_CONTROLLER_OPTIONS_REQUEST request = REWASD_SET_CONTROLLER_OPTIONS_REQUEST.CreateBlankInstance();
            request.Header.Size = (uint)Marshal.SizeOf<REWASD_SET_CONTROLLER_OPTIONS_REQUEST>();
            request.Header.Command = (uint)REWASD_COMMAND.REWASD_CMD_SET_CONTROLLER_OPTIONS;
            request.Id = id;
            request.Type = type;
            request.DisableBluetoothPowerManagement = true;

            var result = await SetControllerOptions(request);

            return result.IsResponseValid;
        }

        /// <summary>
        /// Asks the service to power a gamepad off, sending only the PowerDown switch through
        /// SetControllerOptions. The return value follows the same rule as
        /// DisableControllerBluetoothPowerManagement.
        /// </summary>
        public async Task<bool> ControllerPowerDown(UInt64 id, UInt32 type)
        {
            // The physical type is converted to a ControllerTypeEnum and must be a gamepad.
            // Keyboards, mice and other device types return false without any request.
            if (id == 0UL || !ControllerTypeEnum.Unknown.ConvertPhysicalTypeToEnum(type).IsGamepad())
            {
                return false;
            }

            REWASD_SET_CONTROLLER_OPTIONS_REQUEST request = REWASD_SET_CONTROLLER_OPTIONS_REQUEST.CreateBlankInstance();
            request.Header.Size = (uint)Marshal.SizeOf<REWASD_SET_CONTROLLER_OPTIONS_REQUEST>();
            request.Header.Command = (uint)REWASD_COMMAND.REWASD_CMD_SET_CONTROLLER_OPTIONS;
            request.Id = id;
            request.Type = type;
            request.PowerDown = true;

            var result = await SetControllerOptions(request);

            return result.IsResponseValid;
        }

        /// <summary>
        /// Reads the live input state of one controller. With isPoller set, it waits on the poller
        /// flag, takes the poller semaphore and uses the poller pipe, so polling and ordinary
        /// requests do not block each other.
        /// </summary>
        public async Task<ServiceResponseWrapper<REWASD_GET_CONTROLLER_STATE_RESPONSE>> GetControllerState(UInt64 id, UInt32 type, bool isPoller = false)
        {
            if (isPoller)
            {
                await WaitForPollerCommunicatorInited();
            }
            else
            {
                await WaitForCommunicatorInited();
            }

            // The lock is chosen to match the pipe used below. Mixing them would let a main-pipe
            // request and a poller request share one connection without a common gate.
            using (await (isPoller == true ? new AsyncLock(_pollerCommunicatorSemaphore) : new AsyncLock(_communicatorSemaphore)).LockAsync())
            {
                ServiceResponseWrapper<REWASD_GET_CONTROLLER_STATE_RESPONSE> rResponse = new ServiceResponseWrapper<REWASD_GET_CONTROLLER_STATE_RESPONSE>(new REWASD_GET_CONTROLLER_STATE_RESPONSE(), false);
                if (id == 0UL || type == ControllerTypeEnum.Unknown.ConvertEnumToPhysicalType())
                {
                    return rResponse;
                }

                REWASD_GET_CONTROLLER_STATE_REQUEST request = REWASD_GET_CONTROLLER_STATE_REQUEST.CreateBlankInstance();
                request.Header.Size = (uint)Marshal.SizeOf<REWASD_GET_CONTROLLER_STATE_REQUEST>();
                request.Header.Command = (uint)REWASD_COMMAND.REWASD_CMD_GET_CONTROLLER_STATE;
                request.Id = id;
                request.Type = type;

                byte[] bufferRequest = XBUtils.ObjectToByteArray(request);
                if (bufferRequest == null)
                {
                    return rResponse;
                }

                // The reply length is a fixed 80 bytes on either pipe, and it is parsed with
                // FillWithBytes.
                byte[] responseData = isPoller == true ? await PollerSendPipeRequst(bufferRequest, 80) : await SendPipeRequst(bufferRequest, 80);
                if (responseData != null && responseData.Length > 0)
                {
                    rResponse.ServiceResponse = REWASD_GET_CONTROLLER_STATE_RESPONSE.CreateBlankInstance().FillWithBytes(responseData);
                    rResponse.IsResponseValid = true;
                }

                return rResponse;
            }
        }

        /// <summary>
        /// Returns descriptions of the gamepad buttons currently held. It reads state over the
        /// poller channel, and non-gamepad types get an empty list after that read.
        /// </summary>
        public async Task<List<GamepadButtonDescription>> GetControllerPressedButtons(UInt64 id, UInt32 type,
            ControllerTypeEnum controllerType)
        {
            List<GamepadButtonDescription> ret = new List<GamepadButtonDescription>();

            if (id == 0UL || type == ControllerTypeEnum.Unknown.ConvertEnumToPhysicalType())
            {
                return ret;
            }

            ServiceResponseWrapper<REWASD_GET_CONTROLLER_STATE_RESPONSE> gamepadStateWrapper = await GetControllerState(id, type, true);
            if (gamepadStateWrapper == null || !gamepadStateWrapper.IsResponseValid)
            {
                return ret;
            }

            if (!controllerType.IsGamepad())
            {
                return ret;
            }

            var gamepadStateBitArray = PrepareGamepadStateBitArray(gamepadStateWrapper.ServiceResponse.State.Gamepad, controllerType);

            // BitArray.CopyTo packs bit 0 into the low bit of byte 0. On a little-endian machine,
            // ToUInt64 then turns bit i of the array into bit i of finalStateUlong, which is the
            // mask handed to GetPressedButtons.
            byte[] finalStateBytes = new byte[8];
            gamepadStateBitArray.CopyTo(finalStateBytes, 0);
            var finalStateUlong = BitConverter.ToUInt64(finalStateBytes, 0);

            ret = GamepadButtonDescription.GetPressedButtons(finalStateUlong, controllerType);
            return ret;
        }

        /// <summary>
        /// Builds a 64-bit button mask. The raw button word supplies the low bits, and stick and
        /// trigger values are turned into digital direction and press bits. Set is called with
        /// indices up to 63, so Buttons[0] must convert to at least 8 bytes; a shorter BitArray
        /// would make Set throw.
        /// </summary>
        private BitArray PrepareGamepadStateBitArray(REWASD_CONTROLLER_STATE_Gamepad state, ControllerTypeEnum controllerType)
        {
            BitArray ret = new BitArray(BitConverter.GetBytes(state.Buttons[0]));

            // Each stick direction becomes one bit when the axis passes a fixed threshold.
            // Example: LeftStickY = 8000 is at least 7849, so bit 36 is set and bit 37 is cleared.
            // A value of -8000 does the reverse, and 3000 leaves both bits clear.
            ret.Set(36, state.LeftStickY >= 7849);
            ret.Set(37, state.LeftStickY <= -7849);
            ret.Set(38, state.LeftStickX <= -7849);
            ret.Set(39, state.LeftStickX >= 7849);
            ret.Set(44, state.RightStickY >= 8689);
            ret.Set(45, state.RightStickY <= -8689);
            ret.Set(46, state.RightStickX <= -8689);
            ret.Set(47, state.RightStickX >= 8689);
            // Both triggers share one threshold. A LeftTrigger of 15000 sets bit 56 and a value of
            // 10000 leaves it clear.
            ret.Set(56, state.LeftTrigger >= 11562);
            ret.Set(60, state.RightTrigger >= 11562);

            // Xbox 360 types also get bits 26 and 27, but only past a higher threshold. A
            // LeftTrigger of 15000 sets bit 56 here but not bit 26, while 23000 sets both.
            if(controllerType.IsXBOX360())
            {
                ret.Set(26, state.LeftTrigger >= 22164);
                ret.Set(27, state.RightTrigger >= 22164);
            }

            // These positions are forced to zero whatever the raw button word held, so only the
            // bits set above, plus the untouched low bits, can count as pressed.
            ret.Set(33, false);
            ret.Set(34, false);
            ret.Set(35, false);
            ret.Set(41, false);
            ret.Set(42, false);
            ret.Set(43, false);
            ret.Set(57, false);
            ret.Set(58, false);
            ret.Set(59, false);
            ret.Set(61, false);
            ret.Set(62, false);
            ret.Set(63, false);

            return ret;
        }

        /// <summary>
        /// Reports whether anything on the device is held. Gamepads are checked bit by bit through
        /// the button table, mice by their five side-button keys, keyboards by any non-zero key
        /// byte and consumer devices by any non-zero button. Every other type returns false.
        /// </summary>
        public async Task<bool> IsControllerPressedButton(UInt64 id, UInt32 type,
            ControllerTypeEnum controllerType)
        {
            if (id == 0UL || type == ControllerTypeEnum.Unknown.ConvertEnumToPhysicalType())
            {
                return false;
            }

            ServiceResponseWrapper<REWASD_GET_CONTROLLER_STATE_RESPONSE> gamepadStateWrapper = await GetControllerState(id, type, true);
            if (gamepadStateWrapper == null || !gamepadStateWrapper.IsResponseValid)
            {
                return false;
            }

            if (controllerType.IsGamepad())
            {
                var gamepadStateBitArray = PrepareGamepadStateBitArray(gamepadStateWrapper.ServiceResponse.State.Gamepad, controllerType);

                // A set bit counts only if XBUtils maps its index to a real button. Bits that map
                // to null or BTN_EMPTY are skipped, so bits with no button for this controller
                // type cannot make the result true.
                for (int i = 0; i < gamepadStateBitArray.Length; i++)
                {
                    if (gamepadStateBitArray.Get(i))
                    {
                        GamepadButtonDescription buttonDesc = XBUtils.GetGamepadButton((JALRALIA_GAMEPAD_BUTTON)i, controllerType);
                        if (buttonDesc != null && buttonDesc.Button != GamepadButton.BTN_EMPTY)
                        {
                            return true;
                        }
                    }
                }
            }
            else if (controllerType.IsKeyboardStandart() || controllerType.IsMouse())
            {
                if (controllerType.IsMouse())
                {//mouse has 5 additional mouse side buttons in keys vector
                    // Key codes are numbered from 1, so code k lives at bit (k-1)%8 of byte
                    // (k-1)/8. Example: 0xF8 = 248 gives byte 30 and mask 0x80, and 0xFC = 252
                    // gives byte 31 and mask 0x08.
                    for (byte keyCode = 0xF8; keyCode <= 0xFC; keyCode++)
                    {
                        byte index = (byte)((keyCode - 1) / 8);
                        byte test = (byte)(1 << ((keyCode - 1) % 8));
                        if (Convert.ToBoolean(gamepadStateWrapper.ServiceResponse.State.KeyboardOrMouse.Keys[index] & test))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    // For a keyboard, any non-zero byte in the key vector counts as a press,
                    // without looking at which keys are down.
                    if (gamepadStateWrapper.ServiceResponse.State.KeyboardOrMouse.Keys.Any(x => x != 0))
                    {
                        return true;
                    }
                }
            }
            else if (controllerType.IsConsumer())
            {
                // Consumer devices use their own button array, and any non-zero entry counts as a
                // press.
                if (gamepadStateWrapper.ServiceResponse.State.Consumer.Buttons.Any(x => x != 0))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Turns a profile on or off and can also pass profile variables. It takes no lock itself;
        /// SetProfileState acquires the semaphore inside. Returns true only when the service
        /// reports OK with a non-empty reply.
        /// </summary>
        public async Task<bool> SetProfileActiveState(UInt16 serviceProfileId, uint[] types, bool enabled = true, bool virtualKeepOnDisableOverride = false, bool debugMacroCommands = false, bool debugMaskProcessing = false, byte[] profileVariablesMask = null, Int64[] profileVariables = null)
        {
            if (serviceProfileId == 0)
            {
                return false;
            }
            //Wait for _communicatorSemaphore is obtained in SetProfileState
            await WaitForCommunicatorInited();

            Tracer.TraceWrite("XBServiceCommunicator: SetProfileActiveSlot request. " +
                (enabled ? "Enable" : "Disable") + string.Format(" ServiceProfileId 0x{0:X}", serviceProfileId));

            bool result = false;
            REWASD_SET_PROFILE_STATE_REQUEST request = REWASD_SET_PROFILE_STATE_REQUEST.CreateBlankInstance();
            request.ProfileId = serviceProfileId;
            request.Enabled = enabled;
            request.VirtualKeepOnDisableOverride = virtualKeepOnDisableOverride;
            request.DebugMaskProcessing = false;
            request.DebugMacroCommands = false;

            bool isAnyConstField = false;
            // Both arrays are copied only when each is non-null and exactly as long as the
            // request's own array. A null array makes the comparison false, because null never
            // equals an int, so any mismatch leaves the request's arrays blank.
            if (profileVariablesMask?.Length == request.ProfileVariablesMask.Length && profileVariables?.Length == request.ProfileVariables.Length)
            {
                for (int i = 0; i < profileVariablesMask.Length; i++)
                {
                    request.ProfileVariablesMask[i] = profileVariablesMask[i];
                    if (request.ProfileVariablesMask[i] > 0)
                    {
                        isAnyConstField = true;
                    }
                }
                for (int i = 0; i < profileVariables.Length; i++)
                {
                    request.ProfileVariables[i] = profileVariables[i];
                    if (request.ProfileVariables[i] != 0)
                    {
                        isAnyConstField = true;
                    }
                }
            }

            // isAnyConstField is true only when some mask byte is above 0 or some variable is
            // non-zero. SetProfileState copies the variables across only in that case; otherwise
            // the blank arrays are sent.
            ServiceResponseWrapper<REWASD_SET_PROFILE_STATE_RESPONSE> response = await SetProfileState(request, types, isAnyConstField);
            if (response.IsResponseValid)
            {
                // A valid wrapper still needs status OK and a positive size. The
                // mapping-not-allowed status shows the localized error box, and any other outcome
                // only leaves result false.
                if (response.ServiceResponse.Header.Status == (uint)REWASD_ERROR.REWASD_ERROR_OK &&
                    response.ServiceResponse.Header.Size > 0)
                {
                    result = true;
                }
                else if (response.ServiceResponse.Header.Status == (UInt32)REWASD_ERROR.REWASD_ERROR_MAPPING_EXPORT_NOT_ALLOWED)
                {
                    DTMessageBox.Show(DTLocalization.GetString(11144), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the slot a profile occupies. It falls back to Slot1 when the id is 0, when the
        /// reply is invalid or not OK, or when the reply's first Id entry is zero.
        /// </summary>
        public async Task<Slot> GetProfileSlot(UInt16 profileId)
        {
            Slot slot = Slot.Slot1;
            if (profileId == 0)
            {
                return slot;
            }

            await WaitForCommunicatorInited();

            ServiceResponseWrapper<REWASD_GET_PROFILE_STATE_RESPONSE> responseProfileStateWrapper = await GetProfileState(profileId);
            // Header.Size and Id[0] are checked as well as the status, so an OK reply with an
            // empty body or no id still leaves the Slot1 default.
            if (responseProfileStateWrapper.IsResponseValid &&
                responseProfileStateWrapper.ServiceResponse.Header.Status == (uint)REWASD_ERROR.REWASD_ERROR_OK &&
                responseProfileStateWrapper.ServiceResponse.Header.Size > 0 &&
                responseProfileStateWrapper.ServiceResponse.Id[0] != 0UL)
            {
                slot = responseProfileStateWrapper.ServiceResponse.GetSlot();
            }
            return slot;
        }

        /// <summary>
        /// Builds the list of physical controllers the app shows. It skips virtual entries and
        /// certain peripheral entries, can hide peripherals through a registry setting, and removes
        /// a mouse entry when an interface entry shares its container id.
        /// </summary>
        public async Task<List<REWASD_CONTROLLER_INFO>> GetControllersList()
        {
            await WaitForCommunicatorInited();

            List<REWASD_CONTROLLER_INFO> contollersList = new List<REWASD_CONTROLLER_INFO>();
            contollersList.Clear();
            ServiceResponseWrapper<REWASD_GET_CONTROLLER_LIST_RESPONSE> responseControllerListWrapper = await GetControllerList();
            if (responseControllerListWrapper.IsResponseValid)
            {
                if (responseControllerListWrapper.ServiceResponse.Header.Status == (uint)REWASD_ERROR.REWASD_ERROR_OK &&
                    responseControllerListWrapper.ServiceResponse.Header.Size > 0)
                {
                    Guid zeroGuid = Guid.Empty;
                    uint itemSize = (uint)Marshal.SizeOf<REWASD_CONTROLLER_INFO>();
                    // The payload length is the reply size minus the response header. It must be
                    // an exact multiple of one controller entry. With entry size S, a reply size
                    // of header + 3*S gives three controllers, while header + 3*S + 1 is only
                    // traced and yields an empty list.
                    uint dataSize = responseControllerListWrapper.ServiceResponse.Header.Size - (uint)Marshal.SizeOf<REWASD_RESPONSE_HEADER>();
                    if (Convert.ToBoolean(dataSize % itemSize))
                    {
                        Tracer.TraceWrite("XBServiceCommunicator: GetControllersList error: " +
                                    string.Format("List of controllers is invalid. DataSize {0} ItemSize {1}",
                                    dataSize, itemSize));
                    }
                    else
                    {
                        uint numControllers = dataSize / itemSize;
                        for (int chk = 0; chk < numControllers; chk++)
                        {
                            // The count taken from the header can exceed the fixed Controller
                            // array. The loop stops at the first index past the array and traces
                            // the sizes, keeping the entries it already collected.
                            if (chk < responseControllerListWrapper.ServiceResponse.Controller.Length)
                            {
                                if (responseControllerListWrapper.ServiceResponse.Controller[chk].Type != (uint)PhysicalType.Virtual)
                                {
                                    // skip Logitech peripheral virtual devices
                                    if (responseControllerListWrapper.ServiceResponse.Controller[chk].IsPeripheral())
                                    {
                                        // The fixed char array is padded with '\0', so the trim is
                                        // needed before the lowercase substring test against the
                                        // two container names.
                                        string containerDescription = new string(responseControllerListWrapper.ServiceResponse.Controller[chk].ContainerDescription).Trim('\0');
                                        if (containerDescription.ToLower().Contains("logitech_lgvirhid") || containerDescription.ToLower().Contains("logitech_wmvirhid")) {
                                            Tracer.TraceWrite("GetControllersList: skip Logitech peripheral virtual device");
                                            continue;
                                        }
                                        // skip Saitek peripherals
                                        if (responseControllerListWrapper.ServiceResponse.Controller[chk].VendorId == 0x06A3 &&
                                            responseControllerListWrapper.ServiceResponse.Controller[chk].ContainerId.Equals(zeroGuid)) {
                                            Tracer.TraceWrite("GetControllersList: skip Saitek peripheral virtual device");
                                            continue;
                                        }
                                        // Peripheral entries with these vendor and product id
                                        // pairs are dropped without a trace message. The && binds
                                        // tighter than ||, so each vendor id is paired only with
                                        // its own product list.
                                        if (responseControllerListWrapper.ServiceResponse.Controller[chk].VendorId == 0x045E
                                            && (responseControllerListWrapper.ServiceResponse.Controller[chk].ProductId == 0x0B02 || responseControllerListWrapper.ServiceResponse.Controller[chk].ProductId == 0x0B05)
                                            || responseControllerListWrapper.ServiceResponse.Controller[chk].VendorId == 0x28DE
                                            && (responseControllerListWrapper.ServiceResponse.Controller[chk].ProductId == 0x1102 || responseControllerListWrapper.ServiceResponse.Controller[chk].ProductId == 0x1105
                                            || responseControllerListWrapper.ServiceResponse.Controller[chk].ProductId == 0x1106 || responseControllerListWrapper.ServiceResponse.Controller[chk].ProductId == 0x1142)) {
                                            continue;
                                        }
                                    }
                                    bool skipPeripheral = false;
                                    try
                                    {
                                        // Read again for each entry. A missing value defaults to
                                        // 0, and any exception is swallowed, so a failed read
                                        // leaves skipPeripheral false and keeps peripherals.
                                        skipPeripheral = RegistryHelper.GetValue("Config", "SkipPeripheralDevices", 0) == 1;
                                    }
                                    catch (Exception) { }
                                    // Non-peripheral controllers are always added. Peripherals are
                                    // added unless the registry value is exactly 1.
                                    if (!responseControllerListWrapper.ServiceResponse.Controller[chk].IsPeripheral() || !skipPeripheral)
                                    {
                                        contollersList.Add(responseControllerListWrapper.ServiceResponse.Controller[chk]);
                                    }
                                }
                            }
                            else
                            {
                                Tracer.TraceWrite("XBServiceCommunicator: GetControllersList error: " +
                                string.Format("ServiceResponse.Controller.Length {0} Index {1} ",
                                    responseControllerListWrapper.ServiceResponse.Controller.Length, chk) +
                                string.Format("NumControllers {0} DataSize {1} ItemSize {2}",
                                    numControllers, dataSize, itemSize));
                                break;
                            }
                        }
                    }
                }
                else if (responseControllerListWrapper.ServiceResponse.Header.Status == (UInt32)REWASD_ERROR.REWASD_ERROR_MAPPING_EXPORT_NOT_ALLOWED)
                {
                    DTMessageBox.Show(DTLocalization.GetString(11144), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            //Remove interface from type+ContainerId pair
            List<Guid> interfaceList = contollersList.Where(x => x.Type == (uint)PhysicalType.IDPS4Interface ||
                                                                x.Type == (uint)PhysicalType.IDJOYInterface ||
                                                                x.Type == (uint)PhysicalType.IDJOY2Interface).Select(cid => cid.ContainerId).ToList();
            // For each interface-type entry, the first Mouse entry with the same ContainerId is
            // removed. Example: an IDPS4Interface and a Mouse sharing one container id leave only
            // the interface entry. Two interface entries on one container remove up to two mouse
            // entries.
            foreach (var containerIdItem in interfaceList)
            {
                if (contollersList.Exists(x => x.Type == (uint)PhysicalType.Mouse && x.ContainerId.Equals(containerIdItem)))
                {
                    var itemToRemove = contollersList.Find(x => x.Type == (uint)PhysicalType.Mouse && x.ContainerId.Equals(containerIdItem));
                    contollersList.Remove(itemToRemove);
                }
            }

            return contollersList;
        }

        /// <summary>
        /// Merges every stored profile into one entry per slot wrapper id. It fetches the info
        /// table once and then each profile in turn, and each call takes the semaphore separately.
        /// </summary>
        public async Task<List<REWASD_CONTROLLER_PROFILE_EX>> GetProfilesList()
        {
            await WaitForCommunicatorInited();

            List<REWASD_CONTROLLER_PROFILE_EX> profilesList = new List<REWASD_CONTROLLER_PROFILE_EX>();
            profilesList.Clear();
            ServiceResponseWrapper<REWASD_GET_PROFILE_INFO_RESPONSE> responseProfileList = await GetProfileInfo();
            if (responseProfileList.IsResponseValid &&
                responseProfileList.ServiceResponse.Header.Status == (uint)REWASD_ERROR.REWASD_ERROR_OK &&
                responseProfileList.ServiceResponse.Header.Size > 0)
            {
                uint dataSize = responseProfileList.ServiceResponse.Header.Size - (uint)Marshal.SizeOf<REWASD_RESPONSE_HEADER>();
                // Each info entry is taken as 204 bytes. A payload of 612 gives three profiles,
                // while 613 is only traced and returns an empty list.
                if (Convert.ToBoolean(dataSize % 204u))
                {
                    Tracer.TraceWrite(string.Format("XBServiceCommunicator: GetProfilesList: List of profiles is invalid. DataSize {0} ItemSize {1}",
                        dataSize, 204u));
                }
                else
                {
                    uint numProfiles = dataSize / 204u;
                    for (int i = 0; i < numProfiles; i++)
                    {
                        if (i < responseProfileList.ServiceResponse.Info.Length)
                        {
                            // The profiles are fetched one after another, so with N profiles there
                            // are N+1 pipe requests. A failed fetch is skipped and the next one is
                            // tried.
                            ServiceResponseWrapper<REWASD_GET_PROFILE_RESPONSE> responseProfileWrapper = await GetProfile(responseProfileList.ServiceResponse.Info[i].ProfileId);
                            if (responseProfileWrapper.IsResponseValid)
                            {
                                UInt32 slotWrapperId = responseProfileWrapper.ServiceResponse.Profile.GetSlotWrapperId();
                                // Profiles are grouped by slot wrapper id. The first profile with
                                // a new id creates the entry and later ones fill in the same
                                // entry. A slot-manager profile goes into the SlotManager fields,
                                // and any other profile goes into the per-slot arrays at the index
                                // given by its Slot.
                                if (profilesList.All(x => x.SlotWrapperId != slotWrapperId))
                                {
                                    REWASD_CONTROLLER_PROFILE_EX newItem = REWASD_CONTROLLER_PROFILE_EX.CreateBlankInstance(slotWrapperId);
                                    if (responseProfileWrapper.ServiceResponse.Profile.IsSlotManagerProfile())
                                    {
                                        newItem.ControllerPhysicalTypes = responseProfileWrapper.ServiceResponse.Profile.Type;

                                        newItem.SlotManagerSessionId = responseProfileWrapper.ServiceResponse.SessionId;
                                        newItem.SlotManagerProfileId = responseProfileWrapper.ServiceResponse.ProfileId;
                                        newItem.SlotManagerProfile = responseProfileWrapper.ServiceResponse.Profile;
                                    }
                                    else
                                    {
                                        Slot slot = responseProfileWrapper.ServiceResponse.Profile.GetSlot();
                                        newItem.Enabled[(int)slot] = responseProfileWrapper.ServiceResponse.Enabled;

                                        newItem.ServiceSessionIds[(int)slot] = responseProfileWrapper.ServiceResponse.SessionId;
                                        newItem.ServiceProfileIds[(int)slot] = responseProfileWrapper.ServiceResponse.ProfileId;
                                        newItem.Profiles[(int)slot] = responseProfileWrapper.ServiceResponse.Profile;
                                    }
                                    profilesList.Add(newItem);
                                }
                                else
                                {
                                    // When two profiles report the same slot wrapper id and slot,
                                    // the later one overwrites the earlier one's values at that
                                    // slot index.
                                    REWASD_CONTROLLER_PROFILE_EX updatedInstance = profilesList.First<REWASD_CONTROLLER_PROFILE_EX>(x => x.SlotWrapperId == slotWrapperId);
                                    if (responseProfileWrapper.ServiceResponse.Profile.IsSlotManagerProfile())
                                    {
                                        updatedInstance.ControllerPhysicalTypes = responseProfileWrapper.ServiceResponse.Profile.Type;

                                        updatedInstance.SlotManagerSessionId = responseProfileWrapper.ServiceResponse.SessionId;
                                        updatedInstance.SlotManagerProfileId = responseProfileWrapper.ServiceResponse.ProfileId;
                                        updatedInstance.SlotManagerProfile = responseProfileWrapper.ServiceResponse.Profile;
                                    }
                                    else
                                    {
                                        Slot slot = responseProfileWrapper.ServiceResponse.Profile.GetSlot();
                                        updatedInstance.Enabled[(int)slot] = responseProfileWrapper.ServiceResponse.Enabled;

                                        updatedInstance.ServiceSessionIds[(int)slot] = responseProfileWrapper.ServiceResponse.SessionId;
                                        updatedInstance.ServiceProfileIds[(int)slot] = responseProfileWrapper.ServiceResponse.ProfileId;
                                        updatedInstance.Profiles[(int)slot] = responseProfileWrapper.ServiceResponse.Profile;
                                    }
                                }
                            }
                        }
                        else
                        {
                            Tracer.TraceWrite("XBServiceCommunicator: GetProfilesList error: " +
                                string.Format("ServiceResponse.Info.Length {0} Index {1} ", responseProfileList.ServiceResponse.Info.Length, i) +
                                string.Format("NumProfiles {0} DataSize {1} ItemSize {2}", numProfiles, dataSize,
                                204u));
                            break;
                        }
                    }
                }
            }

            return profilesList;
        }

        /// <summary>
        /// Sends a license-control command that carries a file path. Failures, whether an invalid
        /// reply or an exception, are only traced and never reach the caller.
        /// </summary>
        public async Task SetFileUsersFullAccess(string filePath)
        {
            try
            {
                Encoding unicode = Encoding.Unicode;
                // The buffer is one command byte followed by the path in UTF-16 with a terminating
                // null. Example: a 4-character path becomes 1 + (4+1)*2 = 11 bytes.
                byte commandCode = 0x0A;
                List<byte[]> bufferList = new List<byte[]>();
                bufferList.Add(new byte[] { commandCode });
                bufferList.Add(unicode.GetBytes(filePath + '\0')); // filename must end with '\0'
                byte[] buffer = bufferList.SelectMany(x => x).ToArray();
                UInt32 inputBufferSize = (uint)buffer.Length;
                // An output size of 0 means the expected reply is the response header alone.
                var resp = await LicenseControl(buffer, inputBufferSize, 0);
                if (!resp.IsResponseValid)
                {
                    Tracer.TraceWrite("SetFileUsersFullAccess failed. FilePath: " + filePath);
                }
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, "SetFileUsersFullAccess");
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Wraps a raw payload in a license-control request. Unlike the public request methods, it
        /// marks the reply valid only when the status is OK and the size is positive.
        /// </summary>
        private async Task<ServiceLicensingResponseWrapper<REWASD_LICENSE_CONTROL_RESPONSE>> LicenseControl(byte[] buffer, UInt32 inputBufferSize, UInt32 outputBufferSize)
        {
            await WaitForCommunicatorInited();

            using (await new AsyncLock(_communicatorSemaphore).LockAsync())
            {
                ServiceLicensingResponseWrapper<REWASD_LICENSE_CONTROL_RESPONSE> rResponse = new ServiceLicensingResponseWrapper<REWASD_LICENSE_CONTROL_RESPONSE>(new REWASD_LICENSE_CONTROL_RESPONSE(), false);
                // Both sizes include their headers. With an 11-byte payload, the request size is
                // the header size plus 11. Either total above 65536 returns the invalid wrapper
                // before any serialization.
                UInt32 bufferRequestSize = (uint)Marshal.SizeOf<REWASD_REQUEST_HEADER>() + inputBufferSize;
                UInt32 bufferResponseSize = (uint)Marshal.SizeOf<REWASD_RESPONSE_HEADER>() + outputBufferSize;
                if (bufferRequestSize > 65536u || bufferResponseSize > 65536u)
                {
                    return rResponse;
                }

                REWASD_LICENSE_CONTROL_REQUEST request = REWASD_LICENSE_CONTROL_REQUEST.CreateBlankInstance();
                request.Header.Size = bufferRequestSize;
                request.Header.Command = (uint)REWASD_COMMAND.REWASD_CMD_LICENSE_CONTROL;
                // The payload is copied to the start of the request's Buffer array, and the
                // serialization below is cut to bufferRequestSize so only header and payload are
                // sent.
                Buffer.BlockCopy(buffer, 0, request.Buffer, 0, buffer.Length);

                byte[] bufferRequest = XBUtils.ObjectToByteArray(request, (Int32)bufferRequestSize);
                if (bufferRequest == null)
                {
                    return rResponse;
                }

                byte[] responseData = await SendPipeRequst(bufferRequest, bufferResponseSize);
                if (responseData != null && responseData.Length > 0)
                {
                    rResponse.ServiceResponse = XBUtils.ByteArrayToStructure<REWASD_LICENSE_CONTROL_RESPONSE>(responseData);
                    if (rResponse.ServiceResponse.Header.Status == (uint)REWASD_ERROR.REWASD_ERROR_OK &&
                        rResponse.ServiceResponse.Header.Size > 0)
                    {
                        rResponse.IsResponseValid = true;
                    }
                }

                return rResponse;
            }
        }

        /// <summary>
        /// The method contains no await, so it runs synchronously and Transact blocks the calling
        /// thread until the exchange finishes. It returns null when the client is not connected or
        /// when anything throws, and callers treat a null or empty result as no reply.
        /// </summary>
        private async Task<byte[]> SendPipeRequst(byte[] dataToSend, UInt32 responseSize)
        {
            byte[] responseData = null;
            try
            {
                if (_pipeClient.IsConnected())
                {
                    byte[] buffer = new byte[responseSize];
                    _pipeClient.Transact(dataToSend, buffer, (Int32)responseSize);
                    // ToArray returns a new array holding a copy of the buffer, whose length is
                    // always exactly responseSize.
                    responseData = buffer.ToArray();
                }
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, "SendPipeRequst");
            }
            return responseData;
        }

        /// <summary>
        /// Same exchange as SendPipeRequst but on the poller client, with exceptions traced under
        /// the poller name. GetControllerState is its only caller.
        /// </summary>
        private async Task<byte[]> PollerSendPipeRequst(byte[] dataToSend, UInt32 responseSize)
        {
            byte[] responseData = null;
            try
            {
                if (_pollerPipeClient.IsConnected())
                {
                    byte[] buffer = new byte[responseSize];
                    _pollerPipeClient.Transact(dataToSend, buffer, (Int32)responseSize);
                    responseData = buffer.ToArray();
                }
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, "PollerSendPipeRequst");
            }
            return responseData;
        }

        /// <summary>
        /// Each read enumerates all installed services again. The status checks in
        /// CheckServicesAreStarted therefore each see a fresh snapshot taken after the previous
        /// step's install or start.
        /// </summary>
        private static List<ServiceController> ServicesList
        {
            get
            {
                List<ServiceController> services = ServiceController.GetServices()
                .Where(s => ServicesNameList.Contains(s.ServiceName))
                .ToList();

                return services;
            }
        }

        /// <summary>
        /// SERVICE_CHECK
        /// </summary>
        private bool CheckServicesAreFound()
        {
            List<ServiceController> servicesList = ServicesList;
            // When fewer matching services exist than names in the list, it shows a message, asks
            // the application to shut down and returns false.
            if (servicesList.Count < XBServiceCommunicator.ServicesNameList.Count)
            {
                // SERVICE_CHECK
                DTMessageBox.Show("reWASD services are not found. Please reinstall application");
                Application.Current.Shutdown();
                return false;
            }
            return true;
        }

        /// <summary>
        /// SERVICE_CHECK
        /// </summary>
        private async Task<bool> CheckServicesAreStarted()
        {
            // When none of the listed services is installed, it tries to install them before the
            // status checks.
            if (!ServicesList.Any())
            {
                this.TryInstallService(false, true);
            }

            // Stopped or paused services are started. The list is read again here, so a service
            // installed by the step above is included.
            if (ServicesList.Any(s => s.Status == ServiceControllerStatus.Stopped || s.Status == ServiceControllerStatus.Paused))
            {
                this.StartServices();
            }

            // Any status other than Running fails the check, including services still starting. If
            // no listed service exists at all, Any finds nothing, neither check fires and the
            // method returns true.
            if (ServicesList.Any(s => s.Status != ServiceControllerStatus.Running))
            {
                // SERVICE_CHECK
                DTMessageBox.Show("Failed to start Services");
                // Shutdown is requested right after the message box closes, and the method still
                // returns false to its caller.
                Application.Current.Shutdown();

                return false;
            }

            return true;
        }

        #endregion Private Methods
    }
}
