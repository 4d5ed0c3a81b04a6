using System.Diagnostics;

namespace brataza.ReportIssue.Helper
{
    /// <summary>
    /// The library's own log, written through System.Diagnostics.Trace. It does not go through the
    /// host's logger, so a failing host logger can still be reported here.
    /// </summary>
    internal static class Logger
    {
        public static void Log(string content, string tag)
        {
            Write("Log", content, tag);
        }

        public static void Debug(string content, string tag)
        {
            Write("Debug", content, tag);
        }

        public static void Warn(string content, string tag)
        {
            Write("Warn", content, tag);
        }

        public static void Error(string content, string tag)
        {
            Write("Error", content, tag);
        }

        private static void Write(string level, string content, string tag)
        {
            Trace.WriteLine(string.Format("[{0}] {1}: {2}", level, tag, content));
        }
    }
}
