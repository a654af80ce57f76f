// Stand-in for the maker's shared library (JalraLia.NET.Common): trace output to System.Diagnostics.Trace.
using System;
using System.Diagnostics;

namespace JalraLia.NET.Common.Utils
{
    public static class Tracer
    {
        public static void TraceWrite(string message, bool addTimestamp = true)
        {
            Trace.WriteLine(addTimestamp ? DateTime.Now.ToString("HH:mm:ss.fff ") + message : message);
        }

        public static void TraceWriteTag(string tag, string message, bool addTimestamp = true)
        {
            Trace.WriteLine((addTimestamp ? DateTime.Now.ToString("HH:mm:ss.fff ") : "") + tag + ": " + message);
        }

        public static void TraceException(Exception ex, string message = null)
        {
            Trace.WriteLine((message == null ? "" : message + ": ") + ex);
        }
    }
}
