using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using JalraLia.NET.Common.Utils;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using XBEliteWPF.Services.Interfaces;

namespace XBEliteWPF.Services
{
    /// <summary>
    /// The program's hook on its main window for the message the service broadcasts when a
    /// compiled macro broadcasts a user command (wParam: the command's id): the program carries
    /// out the commands that it runs itself.
    /// </summary>
    public class WindowsMessageProcessor : IWindowsMessageProcessor
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern uint RegisterWindowMessage(string lpString);

        private uint _macroCommandMessage;

        /// <summary>
        /// Hooks the window's messages, once its handle exists. Only the macro command message is
        /// handled here.
        /// </summary>
        public void Attach(Window window, bool attachDriverEvents = true)
        {
            _macroCommandMessage = RegisterWindowMessage(Constants.REWASD_MESSAGE_MACRO_COMMAND);
            IntPtr handle = new WindowInteropHelper(window).Handle;
            if (handle == IntPtr.Zero)
            {
                window.SourceInitialized += (s, e) => HwndSource.FromHwnd(new WindowInteropHelper(window).Handle).AddHook(WndProc);
                return;
            }
            HwndSource.FromHwnd(handle).AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (_macroCommandMessage != 0 && (uint)msg == _macroCommandMessage)
            {
                ExecuteUserCommand((int)wParam.ToInt64());
                handled = true;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// The user command with this id, found by searching the table (its ids are not in table
        /// order), is run when the program carries it out. Returns the command; null for an
        /// unknown id, which is ignored.
        /// </summary>
        public static BaseRewasdUserCommand ExecuteUserCommand(int commandId)
        {
            BaseRewasdUserCommand command = BaseRewasdUserCommand.REWASD_USER_COMMAND_TABLE.FirstOrDefault(x => x.CommandId == commandId);
            if (command is BaseExecutableRewasdUserCommand executableCommand)
            {
                Tracer.TraceWrite("WindowsMessageProcessor: user command " + commandId + " " + (executableCommand.Execute() ? "run" : "failed"));
            }
            return command;
        }
    }
}
