/*
 * Adapts a generic base decider to this program's admin operations. It supplies the three names
 * the base class needs: the helper executable, the mutex and the pipe. Each public operation
 * passes its own method name as a string to DecideAndExecuteIntServiceOperation and returns that
 * int. Ping is implemented explicitly for the inter-process interface and calls the base Ping.
 */
#region Using Directives

using JalraLia.NET.Common.Interfaces;
using JalraLia.NET.Common.WCF;

using reWASDUACHelper;

#endregion Using Directives

namespace XBEliteWPF.Utils
{
    public class AdminOperationsDecider :
        BaseAdminOperationsDecider<IAdminOperations, AdminOperationsService>,
        IAdminOperations,
        IInterProcessCommunicationServiceWCF
    {
        private AdminOperationsDecider _instance;

        protected override string UacHelperApplicationName => "reWASDUACHelper.exe";
        protected override string UacHelperApplicationMutex => "reWASDUACWCFMutexName";
        protected override string UacHelperPipeName => "reWASDUACWCFPipeName";

        /// <summary>
        /// Creates a decider on the first read and returns that same one afterwards. The cache is a
        /// field of this object, not a static one.
        /// </summary>
        public AdminOperationsDecider Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AdminOperationsDecider();
                }
                return _instance;
            }
        }

        public int InstallServices()
        {
            return DecideAndExecuteIntServiceOperation("InstallServices");
        }

        public int InstallDriver()
        {
            return DecideAndExecuteIntServiceOperation("InstallDriver");
        }

        public int RestartServices()
        {
            return DecideAndExecuteIntServiceOperation("RestartServices");
        }

        public int StopSystemServices()
        {
            return DecideAndExecuteIntServiceOperation("StopSystemServices");
        }

        public int StartSystemServices()
        {
            return DecideAndExecuteIntServiceOperation("StartSystemServices");
        }

        bool IInterProcessCommunicationServiceWCF.Ping()
        {
            return base.Ping();
        }
    }
}
