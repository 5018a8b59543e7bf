/*
 * Sends one message to up to three places at once, chosen by the LogMode flags: the Windows event
 * log, the database (result log or event log tables) and subscribers of OnMessage. Database writes
 * fall back to the Windows event log when they fail, and any other failure while logging is itself
 * reported there. A LogWriter keeps only its mode and the event, so one instance can be reused for
 * many messages.
 */
using System;
using System.Diagnostics;
using System.Security;
using System.Xml.Serialization;
using BL.Enums;
using DTO;
using Cylerio.CommonLibrary.Extensions;

namespace BL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class LogWriter
    {
        /// <summary>
        /// Signature of OnMessage handlers. It receives the same four values that WriteMessage was
        /// given.
        /// </summary>
        public delegate void UiWriteHandler(int transformationId, string info, string data, SeverityFlag severity);

        public LogWriter(BL.Enums.LogMode logmode)
        {
            _logMode = logmode;
        }

        public BL.Enums.LogMode LogMode
        {
            get { return _logMode; }
        }

        /// <summary>
        /// Each flag is checked on its own, so a mode with several flags writes to each target in
        /// turn. A blank info skips the event log and database targets but is still passed to the
        /// UI. For example, with Database and UserInterface set, a database failure adds a Windows
        /// event log entry and the UI handler still runs.
        /// </summary>
        public void WriteMessage(int transformationId, string info, string data, SeverityFlag severity)
        {
            try
            {
                if (LogMode.HasFlag(BL.Enums.LogMode.WindowsEventLog) && !info.IsNullOrBlanc())
                    Write2WindowsEventLog(info, data, severity);

                // If trying to write to db, write to Windows eventlog on failure ...
                if (LogMode.HasFlag(BL.Enums.LogMode.Database))
                {
                    try
                    {
                        if (!info.IsNullOrBlanc())
                            Write2Database(transformationId, info, data, severity);
                    }
                    catch (Exception)
                    {
                        // Fallback when the database target fails, so the message is not lost.
                        Write2WindowsEventLog(info, data, severity);
                    }
                }

                if (LogMode.HasFlag(BL.Enums.LogMode.UserInterface))
                    Write2UserInterface(transformationId, info, data, severity);
            }
            catch (Exception ex)
            {
                // Last resort for failures outside the database fallback, such as a throwing UI
                // handler. The original message is replaced by the exception text.
                Write2WindowsEventLog("Unable to write message", ex.ToString(), SeverityFlag.FatalOnJobLevel);
            }
        }

        /// <summary>
        /// Raises OnMessage only when someone has subscribed. With no subscribers the message is
        /// dropped.
        /// </summary>
        private void Write2UserInterface(int transformationId, string info, string data, SeverityFlag severity)
        {
            if (OnMessage != null)
                OnMessage.Invoke(transformationId, info, data, severity);
        }

        /// <summary>
        /// A positive transformationId sends the message to the result log, which stores info but
        /// not data. Zero or a negative id sends it to the general event log with data. Id -1 marks
        /// a new row. Both inserts trim the table using the MaxLogSize setting.
        /// </summary>
        private void Write2Database(int transformationId, string info, string data, SeverityFlag severity)
        {
            // Taken before the insert so that the stored time is the moment of logging.
            var timestamp = DateTime.Now;

            //Severities signifying positive feedback are not to be registered
            if (severity == SeverityFlag.Feedback)
                return;

            // Debug output is never stored in the database, just like Feedback above.
            if (severity.Equals(SeverityFlag.DebugInfo))
                return;

            try
            {
                if (transformationId > 0)
                {
                    ResultLog.Insert(new DTO.ResultLog
                        {
                            Id = -1,
                            TransformationId = transformationId,
                            DateTime = timestamp,
                            Info = info,
                            Severity = (short) severity
                        }
                    );
                }
                else
                {
                    EventLog.Insert(new DTO.EventLog
                        {
                            Id = -1,
                            DateTime = timestamp,
                            Info = info,
                            Data = data,
                            Severity = (short) severity
                        }
                    );
                }
            }
            catch (Exception ex)
            {
                // Builds a combined report of the insert error followed by the original info and
                // data. It is then logged as an application-level fatal, which becomes an Error
                // entry.
                data = "Error writing to Resultlog or Eventlog. Normal processing will continue, but logdata will be incomplete." +
                       Environment.NewLine +
                       Common.ExceptionToString(ex) +
                       Environment.NewLine +
                       "==================" +
                       Environment.NewLine +
                       "Original message:" +
                       Environment.NewLine +
                       info + Environment.NewLine + data;
                info = ex.Message;
                Write2WindowsEventLog(info, data, SeverityFlag.FatalOnApplicationLevel);
            }
        }

        /// <summary>
        /// Maps severity to an entry type: FatalOnApplicationLevel becomes Error, the three job,
        /// transformation and warning levels become Warning, and everything else becomes
        /// Information.
        /// </summary>
        private static void Write2WindowsEventLog(string info, string data, SeverityFlag severity)
        {
            // data is appended on a new line only when it differs from info. For example, info
            // "Disk full" with data "Disk full" gives a one-line entry.
            string msg = info + (info.Equals(data) ? "" : Environment.NewLine + data);

            EventLogEntryType entryType;
            if (severity.Equals(SeverityFlag.FatalOnApplicationLevel))
            {
                entryType = EventLogEntryType.Error;
            }
            else if (severity.Equals(SeverityFlag.Warning) || severity.Equals(SeverityFlag.FatalOnJobLevel) || severity.Equals(SeverityFlag.FatalOnTransformationLevel))
            {
                entryType = EventLogEntryType.Warning;
            }
            else
            {
                entryType = EventLogEntryType.Information;
            }

            try
            {
                // A SecurityException from this call, for example when the event source cannot be
                // created or looked up, is caught and the entry is silently dropped.
                System.Diagnostics.EventLog.WriteEntry(MediaServerConstants.Constants.EventlogSource, msg, entryType);
            }
            catch (SecurityException)
            {
            }
        }

        #region Fields

        /// <summary>
        /// Set once in the constructor. It decides every target that WriteMessage uses for the
        /// lifetime of the instance.
        /// </summary>
        private readonly BL.Enums.LogMode _logMode;

        #endregion

        #region Public Events

        public event UiWriteHandler OnMessage;

        #endregion

    }
}
