/*
 * Abstract user command that adds an Execute method returning a bool; its constructors only pass
 * their arguments on, and deserialization restores nothing beyond what BaseRewasdUserCommand
 * reads.
 */
using System;
using System.Runtime.Serialization;

namespace XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands
{
    [Serializable]
    public abstract class BaseExecutableRewasdUserCommand : BaseRewasdUserCommand
    {
        public abstract bool Execute();

        public BaseExecutableRewasdUserCommand(int id, string displayName, int displayNameStrId, string drawingResourceName)
            : base(id, displayName, displayNameStrId, drawingResourceName)
        {

        }

        protected BaseExecutableRewasdUserCommand()
        {
        }

        public BaseExecutableRewasdUserCommand(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
