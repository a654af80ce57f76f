using XBEliteWPF.Enums;

namespace XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands
{
    public abstract partial class BaseRewasdUserCommand
    {
        /// <summary>
        /// The display name is the description, and the localized name with displayNameStrId.
        /// </summary>
        public BaseRewasdUserCommand(int id, string displayName, int displayNameStrId, string drawingResourceName)
            : base(displayName, null, null, null, PCKeyCategory.RewasdUserCommand, null, drawingResourceName, displayNameStrId)
        {
            CommandId = id;
        }
    }
}
