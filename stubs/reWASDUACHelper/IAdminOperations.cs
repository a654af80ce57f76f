// Stand-in for the elevated helper (reWASDUACHelper): the contract of the operations that it runs
// with administrator rights. Each returns 0 on success, else a Win32 error code.
namespace reWASDUACHelper
{
    public interface IAdminOperations
    {
        int InstallServices();

        int InstallDriver();

        int RestartServices();

        int StopSystemServices();

        int StartSystemServices();
    }
}
