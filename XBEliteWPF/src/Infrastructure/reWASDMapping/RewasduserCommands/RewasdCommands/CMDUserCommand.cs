/*
 * Stores a command line as a serializable user command. When executed, it hands the text to
 * cmd.exe after "/c", so the interpreter runs it once and exits, with no console window. Execute
 * reports only whether a process started.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using XBEliteWPF.Enums;

namespace XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.RewasdCommands
{
    /// <summary>
    /// Runs a command line through the command interpreter, without a window.
    /// </summary>
    [Serializable]
    public class CMDUserCommand : BaseExecutableRewasdUserCommand
    {
        /// <summary>
        /// Appended unquoted after "/c ", so cmd.exe parses any quoting, pipes or "&amp;" it
        /// contains; null leaves the argument as "/c " alone.
        /// </summary>
        public string Command { get; set; }

        public CMDUserCommand(int id, string displayName, int displayNameStrId, string drawingResourcename, string command)
            : base(id, displayName, displayNameStrId, drawingResourcename)
        {
            // Replaces the category that the base constructor set, so this command is told apart
            // from other user commands.
            PCKeyCategory = PCKeyCategory.CMDUserCommand;
            Command = command;
        }

        protected CMDUserCommand()
        {
        }

        protected CMDUserCommand(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override bool Execute()
        {
            try
            {
                // CreateNoWindow only has effect when UseShellExecute is false.
                ProcessStartInfo startInfo = new ProcessStartInfo("cmd.exe", "/c " + Command)
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden
                };
                // True means only that a process was started; the command's exit code is never
                // read.
                return Process.Start(startInfo) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
