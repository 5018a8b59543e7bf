/*
 * Writes error, warning, information and exception messages through System.Diagnostics.Trace, each
 * prefixed with an optional timestamp, process and thread id, and "class::method:". The overloads
 * without names find the calling method from the stack trace and forward to the named overloads.
 * Every write builds and sends its message under one shared lock, and any exception while logging
 * is swallowed. The trace listener below writes each event as "EventType:message".
 */
using Cylerio.CommonLibrary.Crypto;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Cylerio.CommonLibrary.Logging
{
    [ComVisible(false)]
    public sealed class Logger
    {
        /// <summary>
        /// Both flags are public statics read by BuildMessage on each call, so a change applies
        /// from the next message onward.
        /// </summary>
        public static bool AddDateTime = true;

        public static bool AddProcessAndThreadId = true;

        public static void LogError(string message, string className, string methodName)
        {
            try
            {
                // Exceptions from building or writing are caught below, so a logging failure never
                // reaches the caller.
                lock (syncObject)
                {
                    Trace.TraceError(BuildMessage(message, className, methodName));
                }
            }
            catch (Exception) { }
        }

        public static void LogError(string message)
        {
            // Frame 0 is this method and frame 1 its caller, whose class and method name are
            // logged.
            MethodBase mb = new StackTrace().GetFrame(1).GetMethod();
            string methodName = mb.Name;
            string className = mb.ReflectedType.Name;
            LogError(message, className, methodName);
        }

        public static void LogWarning(string message, string className, string methodName)
        {
            try
            {
                lock (syncObject)
                {
                    Trace.TraceWarning(BuildMessage(message, className, methodName));
                }
            }
            catch (Exception) { }
        }

        public static void LogWarning(string message)
        {
            MethodBase mb = new StackTrace().GetFrame(1).GetMethod();
            string methodName = mb.Name;
            string className = mb.ReflectedType.Name;
            LogWarning(message, className, methodName);
        }

        public static void LogInformation(string message, string className, string methodName)
        {
            try
            {
                lock (syncObject)
                {
                    Trace.TraceInformation(BuildMessage(message, className, methodName));
                }
            }
            catch (Exception) { }
        }

        public static void LogInformation(string message)
        {
            // The hop through the int overload adds a frame: frame 0 is that overload, 1 this
            // method, 2 the caller. Code calling the int overload directly passes 1 to name
            // itself.
            LogInformation(message, 2);
        }

        public static void LogInformation(string message, int frameIndex)
        {
            MethodBase mb = new StackTrace().GetFrame(frameIndex).GetMethod();
            string methodName = mb.Name;
            string className = mb.ReflectedType.Name;
            LogInformation(message, className, methodName);
        }

        /// <summary>
        /// Default for the overloads that take no complete argument.
        /// </summary>
        public static bool LogcompleteException = true;

        public static void LogException(Exception exc, string className, string methodName, bool complete)
        {
            try
            {
                lock (syncObject)
                {
                    if (complete)
                    {
                        // ToString includes type, message, stack trace and inner exceptions; the
                        // else branch logs the message only.
                        Trace.TraceError(BuildMessage(exc.ToString(), className, methodName));
                    }
                    else
                    {
                        Trace.TraceError(BuildMessage(exc.Message, className, methodName));
                    }
                }
            }
            catch (Exception) { }
        }

        public static void LogException(Exception exc, string className, string methodName)
        {
            LogException(exc, className, methodName, LogcompleteException);
        }

        public static void LogException(Exception exc)
        {
            MethodBase mb = new StackTrace().GetFrame(1).GetMethod();
            string methodName = mb.Name;
            string className = mb.ReflectedType.Name;
            LogException(exc, className, methodName);
        }

        public static void LogException(Exception exc, bool complete)
        {
            MethodBase mb = new StackTrace().GetFrame(1).GetMethod();
            string methodName = mb.Name;
            string className = mb.ReflectedType.Name;
            LogException(exc, className, methodName, complete);
        }

        private static string BuildMessage(string message, string className, string methodName)
        {
            // Callers already hold this lock; the same thread enters it again because Monitor
            // locks are re-entrant.
            lock (syncObject)
            {           
                StringBuilder builder = new StringBuilder();

                if (AddDateTime)
                {
                    DateTime currentDate = DateTime.Now;
                    // Day and month are padded to two digits, so day 5 and month 3 give "05" and
                    // "03", followed by the time of day.
                    builder.Append(currentDate.Day.ToString("00") + "/" + currentDate.Month.ToString("00") + "/" + currentDate.Year.ToString() + " ");
                    builder.Append("" + DateTime.Now.TimeOfDay.ToString() + "; ");
                }

                if (AddProcessAndThreadId)
                {
                    // Process id 42 and thread id 7 give "PId: 0042; TId: 007; ".
                    builder.Append("PId: " + Process.GetCurrentProcess().Id.ToString("0000") + "; ");
                    builder.Append("TId: " + Thread.CurrentThread.ManagedThreadId.ToString("000") + "; ");
                }

                // Empty parts are left out; with all present the result ends like
                // "Orders::Save:text".
                if (!string.IsNullOrEmpty(className))
                {
                    builder.Append(className + "::");
                }

                if (!string.IsNullOrEmpty(methodName))
                {
                    builder.Append(methodName + ":");
                }

                if (!string.IsNullOrEmpty(message))
                {
                    builder.Append(message);
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// One lock object for all logging methods, initialized with the type before any of them
        /// runs.
        /// </summary>
        static object syncObject = new object();
    }

    [ComVisible(false)]
    public class CylerioDefaultTraceListener : DefaultTraceListener
    {
        /// <summary>
        /// All overloads funnel into the message overload, which does the filtering and writing.
        /// </summary>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id)
        {
            this.TraceEvent(eventCache, source, eventType, id, string.Empty);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            // Single-string Trace calls arrive with args null, so the text is written unchanged
            // and braces in it are not parsed as format items.
            if (args != null)
            {
                this.TraceEvent(eventCache, source, eventType, id, string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args));
            }
            else
            {
                this.TraceEvent(eventCache, source, eventType, id, format); 
            }
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            // Without a Filter every event is written; otherwise the filter decides, and the line
            // is the event type name, a colon and the message.
            if (this.Filter == null || this.Filter.ShouldTrace(eventCache, source, eventType, id, message, (object[])null, (object)null, (object[])null))
            {
                this.WriteLine(eventType.ToString() + ":" + message);
            }          
        }
    }
}
