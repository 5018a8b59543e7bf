using System;

namespace SyriVik
{
    /// <summary>
    /// Thrown when a source is fetched with a timestamp check and has not changed since the last
    /// fetch. The one type the download code throws and the filters catch.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FileNotModifiedException : Exception
    {
        public FileNotModifiedException(string message) : base(message)
        {
        }
    }
}
