/*
 * Declares the powrprof SetSuspendState import as internal so the hibernation command can reuse
 * it, and calls it with hibernate false to put the computer to sleep.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.RewasdCommands
{
    /// <summary>
    /// Puts the computer to sleep.
    /// </summary>
    [Serializable]
    public class SendComputerToSleepCommand : BaseExecutableRewasdUserCommand
    {
        /// <summary>
        /// SetLastError keeps the Win32 error code readable after a false return; Execute only
        /// passes the bool on.
        /// </summary>
        [DllImport("powrprof.dll", SetLastError = true)]
        internal static extern bool SetSuspendState(bool hibernate, bool forceCritical, bool disableWakeEvent);

        public SendComputerToSleepCommand(int id, string displayName, int displayNameStrId, string drawingResourcename)
            : base(id, displayName, displayNameStrId, drawingResourcename)
        {
        }

        protected SendComputerToSleepCommand()
        {
        }

        protected SendComputerToSleepCommand(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override bool Execute()
        {
            // All three flags are false: sleep rather than hibernate, no forced suspend, and wake
            // events allowed.
            return SetSuspendState(false, false, false);
        }
    }
}
