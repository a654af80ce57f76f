/*
 * User command that carries a RewasdUserServiceCommand value and an optional tooltip, both set by
 * its constructor.
 */
using JalraLia.NET.Common.Localization;
using System;
using System.Runtime.Serialization;
using XBEliteWPF.Enums;

namespace XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.RewasdCommands
{
    [Serializable]
    public class SimpleServiceUserCommand : BaseRewasdUserCommand
    {
        public RewasdUserServiceCommand RewasdUserServiceCommand { get; set; }

        public SimpleServiceUserCommand(int id, string displayName, int displayNameStrId, string drawingResourcename, RewasdUserServiceCommand rewasdUserServiceCommand, int toolTipStrId = 0)
            : base(id, displayName, displayNameStrId, drawingResourcename)
        {
            // A tooltip id of 0 means no tooltip, so ToolTip is left unset.
            if(toolTipStrId != 0)
            {
                ToolTip = new Localizable(toolTipStrId);
            }
            RewasdUserServiceCommand = rewasdUserServiceCommand;
        }

        protected SimpleServiceUserCommand()
        {

        }

        /// <summary>
        /// Only base data is restored, so RewasdUserServiceCommand keeps its default enum value and
        /// no tooltip is rebuilt.
        /// </summary>
        protected SimpleServiceUserCommand(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
