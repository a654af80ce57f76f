/*
 * Hibernates the computer through the SetSuspendState import declared on the sleep command. The
 * two power commands share one native entry point and differ only in its first argument.
 */
using System;
using System.Runtime.Serialization;

namespace XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.RewasdCommands
{
    /// <summary>
    /// Hibernates the computer.
    /// </summary>
    [Serializable]
    public class SendComputerToHibernationCommand : BaseExecutableRewasdUserCommand
    {
        public SendComputerToHibernationCommand(int id, string displayName, int displayNameStrId, string drawingResourcename)
            : base(id, displayName, displayNameStrId, drawingResourcename)
        {
        }

        protected SendComputerToHibernationCommand()
        {
        }

        protected SendComputerToHibernationCommand(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override bool Execute()
        {
            // The arguments are hibernate true, no forced suspend and wake events left enabled;
            // the native call's success flag is returned as is.
            return SendComputerToSleepCommand.SetSuspendState(true, false, false);
        }
    }
}
