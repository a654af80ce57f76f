/*
 * Custom exception with default and message constructors and no added state.
 */
using System;

namespace XBEliteWPF.Services
{
    public class WinEventHookException : Exception
    {
        public WinEventHookException()
        {
        }

        public WinEventHookException(string message)
            : base(message)
        {
        }

    }
}
