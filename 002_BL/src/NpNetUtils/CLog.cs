using System;
using System.Globalization;

namespace NpNetUtils
{
    /// <summary>
    /// Texts for trace lines: a timestamp and an exception with its inner exceptions.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class CLog
    {
        public static string GetTimestamp()
        {
            // Invariant culture keeps digits and separators fixed whatever the machine's locale;
            // the time is local, not UTC.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        public static string DescribeException(Exception ex)
        {
            string result = GetTimestamp() + " " + ex.GetType().FullName + ": " + ex.Message;
            // One indented line per inner exception, with type and message only.
            for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
                result += Environment.NewLine + "  inner " + inner.GetType().FullName + ": " + inner.Message;
            return result;
        }
    }
}
