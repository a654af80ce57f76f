/*
 * Talks to the background Windows service over a named pipe. On construction, and again after the
 * main window renders, it checks that the listed service is installed and running, opens a shared
 * pipe client and sets a ready flag. Request methods first wait for that flag, then take a
 * one-slot static semaphore so only one request is on the pipe at a time. Each request is built as
 * a header plus payload struct and serialized to bytes. It is sent with a receive buffer of a
 * given size, and the reply is marshaled back into a response struct inside a wrapper that records
 * whether it is usable.
 */
using BelsaZo;
using reWASDUACHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows;
using JalraLia.NET.Common.Utils;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.XBUtil;
using JalraLia.NET.Common.DSBaseApp;

namespace XBEliteWPF.Services
{
    public class LicensingCommunicator : ILicensingCommunicator, IAdminOperationsDeciderContainer
    {
        public delegate void LicensingCommunicatorInitedDelegate();

        public AdminOperationsDecider AdminOperationsDecider { get; set; }

        /// <summary>
        /// Set by Init once the pipe client has connected; request methods poll it before touching
        /// the pipe.
        /// </summary>
        private bool _isCommunicatorInited = false;
        /// <summary>
        /// Static with a single slot, so requests from every instance are serialized on the one
        /// shared pipe.
        /// </summary>
        private readonly static AsyncSemaphore _communicatorSemaphore = new AsyncSemaphore(1);
        private const ushort INIT_WAIT_TIMEOUT = 60000;
        /// <summary>
        /// Static, so every instance shares one pipe; each Init replaces it with a newly connected
        /// client.
        /// </summary>
        private static NativeNamedPipeClient _pipeClient = null;
        /// <summary>
        /// Names of the services that must exist and be running before the pipe is opened.
        /// </summary>
        private static readonly List<string> ServicesNameList = new List<string>{ "reWASDService" };

        public event LicensingCommunicatorInitedDelegate LicensingCommunicatorInited;

        protected void FireLicensingCommunicatorInited()
        {
            // The null check avoids a NullReferenceException when nothing has subscribed. The
            // event fires after every ReinitService, so subscribers can receive it more than once.
            if (LicensingCommunicatorInited != null)
            {
                LicensingCommunicatorInited();
            }
        }

        public LicensingCommunicator(IAdminOperations ao)
        {
            Tracer.TraceWrite("Constructor for LicenseCommunicator");
            // The cast throws InvalidCastException unless the supplied IAdminOperations is an
            // AdminOperationsDecider.
            AdminOperationsDecider = (AdminOperationsDecider)ao;
            // Not awaited: the constructor returns while the service checks and pipe connection
            // continue asynchronously.
            ReinitService();
            if (Application.Current is DSBaseApplication dsba)
            {
                dsba.OnMainWindowContentRendered += (s, a) =>
                {
                    // Repeats the service checks and reconnection on a pool thread once the main
                    // window content has rendered; the resulting task is not observed.
                    Task.Factory.StartNew(() =>
                    {
                        return ReinitService();
                    });
                };
            }
        }

        public async Task ReinitService(bool checkServices = true)
        {
            await Init(checkServices);
            FireLicensingCommunicatorInited();
        }

        ~LicensingCommunicator()
        {
            _pipeClient?.Close();
        }

        private async Task Init(bool checkServices)
        {
            if (checkServices)
            {
                await CheckServicesAreStarted();
            }

            // The pipe is created after the service check whatever value that check returned.
            _pipeClient = new NativeNamedPipeClient();
            _pipeClient.Connect();
            _isCommunicatorInited = true;
        }

        private async Task<bool> WaitForCommunicatorInited()
        {
            // Polls every 50 ms. The inner counter restarts after 60000 ms and polling resumes, so
            // the method returns true only once the flag is set.
            while (!_isCommunicatorInited)
            {
                ushort curWaitTime = 0;

                while (!_isCommunicatorInited && curWaitTime < INIT_WAIT_TIMEOUT)
                {
                    await Task.Delay(50);
                    curWaitTime += 50;
                }
            }
            return true;
        }

        public async Task<ServiceLicensingResponseWrapper<REWASD_LICENSE_CONTROL_RESPONSE>> LicenseControl(byte[] buffer, uint inputBufferSize, uint outputBufferSize)
        {
            await WaitForCommunicatorInited();

            var locker = new AsyncLock(_communicatorSemaphore);
            using (var l = await locker.LockAsync())
            {
                var response = new ServiceLicensingResponseWrapper<REWASD_LICENSE_CONTROL_RESPONSE>(default(REWASD_LICENSE_CONTROL_RESPONSE), false);
                // Both sizes are capped at 65536 bytes. Because the header adds to the payload, an
                // input of 65536 bytes already exceeds the cap and yields the default response
                // with IsResponseValid false.
                uint requestStructSize = (uint)Marshal.SizeOf(typeof(REWASD_REQUEST_HEADER)) + inputBufferSize;
                if (requestStructSize > 65536u)
                {
                    return response;
                }
                uint responseStructSize = (uint)Marshal.SizeOf(typeof(REWASD_RESPONSE_HEADER)) + outputBufferSize;
                if (responseStructSize > 65536u)
                {
                    return response;
                }

                var request = REWASD_LICENSE_CONTROL_REQUEST.CreateBlankInstance();
                // The header carries the full request size, header plus input, not just the
                // payload length.
                request.Header.Size = requestStructSize;
                request.Header.Command = 13u;
                // All buffer.Length bytes are copied, so buffer must fit within request.Buffer.
                System.Buffer.BlockCopy(buffer, 0, request.Buffer, 0, buffer.Length);
                byte[] dataToSend = XBUtils.ObjectToByteArray(request, (int)requestStructSize);

                byte[] recievedData = await SendPipeRequst(dataToSend, responseStructSize);
                // Null here means the pipe was not connected or the transaction threw.
                if (recievedData != null && recievedData.Length > 0)
                {
                    try
                    {
                        response.ServiceResponse = XBUtils.ByteArrayToStructure<REWASD_LICENSE_CONTROL_RESPONSE>(recievedData);
                    }
                    catch (Exception)
                    {
                        return response;
                    }

                    // Valid only when parsing succeeded, the service status is 0 and the reported
                    // size is positive; otherwise the parsed struct comes back with
                    // IsResponseValid false.
                    if (response.ServiceResponse.Header.Status == 0u && response.ServiceResponse.Header.Size > 0)
                    {
                        response.IsResponseValid = true;
                    }
                }
                return response;
            }
        }

        public async Task<ServiceResponseWrapper<REWASD_GET_VERSION_RESPONSE>> GetVersion()
        {
            await WaitForCommunicatorInited();
            var locker = new AsyncLock(_communicatorSemaphore);
            using (var l = await locker.LockAsync())
            {
                var response = new ServiceResponseWrapper<REWASD_GET_VERSION_RESPONSE>(default(REWASD_GET_VERSION_RESPONSE), false);
                var request = REWASD_GET_VERSION_REQUEST.CreateBlankInstance();
                // Unlike LicenseControl, the size here is that of the whole request struct.
                request.Header.Size = (uint)Marshal.SizeOf(typeof(REWASD_GET_VERSION_REQUEST));
                request.Header.Command = 0u;
                byte[] dataToSend = XBUtils.ObjectToByteArray(request, -1);
                byte[] recievedData = await SendPipeRequst(dataToSend, (uint)Marshal.SizeOf(typeof(REWASD_GET_VERSION_RESPONSE)));
                // There is no status check and no catch here: any returned bytes mark the response
                // valid, and a marshaling exception propagates to the caller.
                if (recievedData != null && recievedData.Length > 0)
                {
                    response.ServiceResponse = XBUtils.ByteArrayToStructure<REWASD_GET_VERSION_RESPONSE>(recievedData);
                    response.IsResponseValid = true;
                }
                return response;
            }
        }

        private async Task<byte[]> SendPipeRequst(byte[] dataToSend, uint responseSize)
        {
            byte[] recievedData = null;
            try
            {
                // When the pipe is not connected, nothing is sent and null is returned.
                if (_pipeClient.IsConnected())
                {
                    var receivedBytes = new byte[responseSize];
                    _pipeClient.Transact(dataToSend, receivedBytes, (int)responseSize);
                    // On success the result is a copy exactly responseSize bytes long, whatever
                    // the service wrote into it.
                    recievedData = receivedBytes.ToArray();
                }
            }
            catch (Exception e)
            {
                // Failures are only traced; callers see null, the same as for a disconnected pipe.
                Tracer.TraceException(e, "SendPipeRequst");
            }
            return recievedData;
        }

        private static List<ServiceController> ServicesList
        {
            get
            {
                // Re-queried on every access, so status checks made after StartServices see
                // current states. Services absent from the machine simply do not appear.
                return ServiceController.GetServices().Where(s => ServicesNameList.Contains(s.ServiceName)).ToList();
            }
        }

        private bool CheckServicesAreFound()
        {
            // Fewer matches than required names means at least one service is not installed, and
            // the application shuts down.
            if (ServicesList.Count < ServicesNameList.Count)
            {
                JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox.DTMessageBox.Show("reWASD services are not found. Please reinstall application");
                Application.Current.Shutdown();
                return false;
            }
            return true;
        }

        private async Task<bool> CheckServicesAreStarted()
        {
            // If no listed service exists, an install is attempted first.
            if (!ServicesList.Any())
            {
                this.TryInstallService(false, true);
            }

            // Stopped or paused services cause the agent to shut down before the services are
            // started.
            if (ServicesList.Any(s => (s.Status == ServiceControllerStatus.Stopped)
                                           || (s.Status == ServiceControllerStatus.Paused)))
            {
                App.ShutdownAgent();
                this.StartServices();
            }

            // Any state other than Running, including pending transitions, shows an error and ends
            // the application. An empty list passes this check and returns true.
            if (ServicesList.Any(s => !(s.Status == ServiceControllerStatus.Running)))
            {
                JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox.DTMessageBox.Show("Failed to start Services");
                Application.Current.Shutdown();
                return false;
            }
            return true;
        }
    }
}
