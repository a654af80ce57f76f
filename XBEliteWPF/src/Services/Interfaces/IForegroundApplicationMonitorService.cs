/*
 * Declares a contract that reports the process id, thread id, Process, window title and module
 * name of one tracked application, raises Changed, and is switched through Enabled or Enable and
 * Disable.
 */
using System;
using System.Diagnostics;

namespace XBEliteWPF.Services.Interfaces
{
    public interface IForegroundApplicationMonitorService
    {
        int ProcessId { get; }
        int ThreadId { get; }
        Process Process { get; }
        string WindowTitle { get; }
        string ModuleName { get; }
        bool Enabled { get; set; }
        bool EnableRaisingEvents { get; set; }
        event EventHandler Changed;
        void Enable();
        void Disable();
    }
}
