using System.Diagnostics;

namespace MelneTia
{
    /// <summary>
    /// Trace with a format string.
    /// </summary>
    internal static class TraceX
    {
        public static void Write(string format, params object[] args)
        {
            Trace.Write(string.Format(format, args));
        }

        public static void WriteLine(string format, params object[] args)
        {
            Trace.WriteLine(string.Format(format, args));
        }
    }
}
