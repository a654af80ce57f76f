using System;
using System.Runtime.Serialization;

namespace XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.RewasdCommands
{
    /// <summary>
    /// Turns the remap off; the service carries it out, so it has nothing to run here.
    /// </summary>
    [Serializable]
    public class RemapOffCommand : BaseRewasdUserCommand
    {
        public RemapOffCommand(int id, string displayName, int displayNameStrId, string drawingResourcename)
            : base(id, displayName, displayNameStrId, drawingResourcename)
        {
        }

        protected RemapOffCommand()
        {
        }

        protected RemapOffCommand(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
