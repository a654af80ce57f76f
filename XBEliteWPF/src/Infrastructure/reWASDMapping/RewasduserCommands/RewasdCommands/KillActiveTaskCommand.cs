/*
 * Ends whichever process owns the current foreground window. It takes the window handle, asks
 * Win32 for the id of the process that owns it, and kills that process. Each lookup that yields
 * nothing ends the call with false, as does any exception on the way.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.RewasdCommands
{
    /// <summary>
    /// Ends the process that owns the foreground window.
    /// </summary>
    [Serializable]
    public class KillActiveTaskCommand : BaseExecutableRewasdUserCommand
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        public KillActiveTaskCommand(int id, string displayName, int displayNameStrId, string drawingResourcename)
            : base(id, displayName, displayNameStrId, drawingResourcename)
        {
        }

        protected KillActiveTaskCommand()
        {
        }

        protected KillActiveTaskCommand(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override bool Execute()
        {
            try
            {
                IntPtr window = GetForegroundWindow();
                // No foreground window, such as while focus is passing between windows, leaves
                // nothing to end.
                if (window == IntPtr.Zero)
                {
                    return false;
                }
                GetWindowThreadProcessId(window, out uint processId);
                // An id of 0 means the handle was not resolved to a process, so nothing is killed.
                if (processId == 0)
                {
                    return false;
                }
                // Kill ends the process at once without asking it to close; denied access or an
                // already-exited process throws and is caught below.
                Process.GetProcessById((int)processId).Kill();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
