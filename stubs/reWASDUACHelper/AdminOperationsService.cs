// Stand-in for the elevated helper (reWASDUACHelper): runs the admin operations in process. It
// starts, stops and restarts the installed background service through the service manager; it
// ships no service or driver, so it installs nothing and says so with ERROR_NOT_SUPPORTED.
using System;
using System.ServiceProcess;

namespace reWASDUACHelper
{
    public class AdminOperationsService : IAdminOperations
    {
        private const string SERVICE_NAME = "reWASDService";
        private const int ERROR_NOT_SUPPORTED = 50;
        private const int ERROR_SERVICE_DOES_NOT_EXIST = 1060;
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        public int InstallServices()
        {
            return ERROR_NOT_SUPPORTED;
        }

        public int InstallDriver()
        {
            return ERROR_NOT_SUPPORTED;
        }

        public int RestartServices()
        {
            int result = StopSystemServices();
            return result == 0 ? StartSystemServices() : result;
        }

        public int StopSystemServices()
        {
            return Control(service =>
            {
                if (service.Status != ServiceControllerStatus.Stopped)
                {
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, Timeout);
                }
            });
        }

        public int StartSystemServices()
        {
            return Control(service =>
            {
                if (service.Status != ServiceControllerStatus.Running)
                {
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, Timeout);
                }
            });
        }

        private static int Control(Action<ServiceController> operation)
        {
            try
            {
                using (ServiceController service = new ServiceController(SERVICE_NAME))
                {
                    operation(service);
                }
                return 0;
            }
            catch (Exception ex)
            {
                return (ex.InnerException as System.ComponentModel.Win32Exception)?.NativeErrorCode ?? ERROR_SERVICE_DOES_NOT_EXIST;
            }
        }
    }
}
