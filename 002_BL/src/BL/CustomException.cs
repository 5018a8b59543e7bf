/*
 * Defines two exceptions on top of MyException: a local one that only passes on its message and
 * inner exception, and a fatal one whose static handler logs the error and ends the process.
 */
using System;
using System.Web;
using BL.Enums;

namespace BL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MyLocalException : MyException
    {
        public MyLocalException(string message)
            : base(message)
        {
        }

        public MyLocalException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class MyFatalException : MyException
    {
        /// <summary>
        /// Without arguments, the fatal exception carries a fixed shutdown message.
        /// </summary>
        public MyFatalException()
            : base("An unexpected error occurred. The application has to shut down.")
        {
        }

        public MyFatalException(string message)
            : base(message)
        {
        }

        public MyFatalException(string message, Exception inner)
            : base(message, inner)
        {
        }

        public static void HandleFatal(MyFatalException ae, LogWriter logWriter)
        {
            // Any failure while logging is caught and ignored, so the process still exits.
            try
            {
                logWriter.WriteMessage(0, ae.Message + Environment.NewLine + "Debug info:" + Environment.NewLine + ae.DebugInfo, ae.ToString(), SeverityFlag.FatalOnApplicationLevel);
            }
            catch (Exception)
            {
            }//main catch
            // Ends the whole process with exit code 16, so control never returns to the caller.
            Environment.Exit(16);
        }
    }
}
