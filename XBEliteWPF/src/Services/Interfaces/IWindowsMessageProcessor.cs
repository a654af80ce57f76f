/*
 * Declares Attach for a WPF Window; attachDriverEvents defaults to true.
 */
using System.Windows;

namespace XBEliteWPF.Services.Interfaces
{
    public interface IWindowsMessageProcessor
    {
        void Attach(Window window, bool attachDriverEvents = true);
    }
}
