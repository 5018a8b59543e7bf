/*
 * Exposes a string-based interface to outside callers. Each method logs, does its work through BL
 * and DAL, catches exceptions into an error list and returns an XML fragment. The fragment is
 * rooted at XML and holds an element named after the command, an optional ErrorList of Error
 * elements, and a Result of OK or NOK. Initialize stores the database connection in the static
 * DAL.DataBaseSupport.DbInfo. UpdateJob writes its own reply so it can list imported job ids; the
 * other methods use BuildResult.
 */
using Cylerio.CommonLibrary.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using BL;
using Logger = Cylerio.CommonLibrary.Logging.Logger;

namespace RensaLin
{
    public class ExternalInterface
    {
        DTO.DbInfo _dbInfo;

        public string Initialize(string databaseType, string connectionString)
        {
            Logger.LogInformation($"Initialize::Database info {databaseType}");

            List<string> errorList = null;

            try
            {
                DTO.Enums.DatabaseType _databaseType;
                // An unknown type name is an error of the call, reported in the reply.
                if (!Enum.TryParse(databaseType, true, out _databaseType))
                    throw new ArgumentException("Unknown database type [" + databaseType + "]");

                // if we connect to MySql and we dont tell it ssl-mode = none. This is required as the
                // connection string param in the properties file does not always have this.
                var lowcase = connectionString.ToLower();
                // A MySql connection string without any sslmode setting gets SslMode = None
                // appended, so Server=h;Database=d becomes Server=h;Database=d; SslMode = None. A
                // null connection string fails in ToLower and is reported in the reply.
                if (_databaseType == DTO.Enums.DatabaseType.MySql && !lowcase.Contains("sslmode"))
                {
                    connectionString += "; SslMode = None";
                }

                _dbInfo = DbInfo.GetDbInfo(_databaseType, connectionString);
                // Stored in a static field, so the value is shared by every ExternalInterface
                // instance and by anything else reading DAL.DataBaseSupport.DbInfo.
                DAL.DataBaseSupport.DbInfo = _dbInfo;

                Logger.LogInformation($"Initialize::Check Result {_dbInfo.CheckResult}");
            }
            catch (Exception ex)
            {
                errorList = new List<string> {ex.Message};
            }

            return BuildResult("Initialize", errorList);
        }

        public string UpdateJob(string xmlInput)
        {
            Logger.LogInformation("UpdateJob");

            List<DTO.Job> jobs = null;
            string error;

            try
            {
                // An error text returned by Import and a thrown exception are handled alike:
                // either makes the Result NOK, even when job ids were returned.
                Job.Import(xmlInput, out jobs, out error, true);
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }

            var errorList = new List<string>();
            if (!string.IsNullOrWhiteSpace(error))
            {
                errorList.Add(error);
            }

            var command = "UpdateJob";

            var builder = new StringBuilder();
            var settings = new XmlWriterSettings 
            { 
                Encoding = Encoding.UTF8,
                OmitXmlDeclaration = true
            };
            using (var xmlWriter = XmlWriter.Create(builder, settings))
            {
                xmlWriter.WriteStartElement("XML");
                {
                    xmlWriter.WriteStartElement(command);
                    // JobIds appears only when Import produced a job list. Jobs 4 and 7 give a
                    // JobIds element with two JobId children, 4 and 7, inside the UpdateJob
                    // element.
                    if (jobs != null)
                    {
                        xmlWriter.WriteStartElement("JobIds");
                        foreach (var job in jobs)
                        {
                            xmlWriter.WriteElementString("JobId", 
                                job.Id.ToString());
                        }
                        xmlWriter.WriteEndElement();
                    }
                    xmlWriter.WriteEndElement();
                }
                {
                    var errorFree = true;
                    if (errorList != null && errorList.Count > 0)
                    {
                        errorFree = false;

                        xmlWriter.WriteStartElement("ErrorList");
                        foreach (var error2 in errorList)
                        {
                            xmlWriter.WriteElementString("Error", error2);
                        }
                        xmlWriter.WriteEndElement();
                    }

                    xmlWriter.WriteElementString("Result", errorFree ?  "OK" : "NOK");

                    xmlWriter.WriteEndElement();
                }
            }

            return builder.ToString();
        }

        public string DeleteJob(int id)
        {
            Logger.LogInformation("DeleteJob");

            var errorList = new List<string>();

            try
            {
                // An id with no job is not an error: nothing is deleted and the reply is OK.
                var dtoJob = Job.GetById(id, Int32.MaxValue);
                if (dtoJob != null)
                {
                    Job.Delete(dtoJob);
                }
            }
            catch (Exception ex)
            {
                errorList.Add(ex.Message);
            }

            return BuildResult("DeleteJob", errorList);
        }

        public string IsMediaServerRunning()
        {
            var errorList = new List<string>();

            try
            {
                // The server counts as running when the stored timestamp and the current time are
                // at most 60 apart in either direction; ServerTimeStampUpdater refreshes it once a
                // minute. For example, stored 1000 and now 1075 differ by 75, so the error is
                // added. A failure reading the timestamp is reported as an error too.
                var timestamp = DAL.Common.GetTimestamp();

                var currentTime = DAL.Common.ToUnixTime(DateTime.UtcNow);

                if (Math.Abs(currentTime - timestamp) > 60)
                {
                    errorList.Add("MediaServer is not running");
                }
            }
            catch (Exception ex)
            {
                errorList.Add(ex.Message);
            }

            return BuildResult("IsMediaServerRunning", errorList);
        }


        string BuildResult(string command, List<string> errorList)
        {
            var builder = new StringBuilder();
            // OmitXmlDeclaration keeps the XML declaration out, so callers get only the root
            // element.
            var settings = new XmlWriterSettings
            {
                Encoding = Encoding.UTF8,
                OmitXmlDeclaration = true
            };
            using (var xmlWriter = XmlWriter.Create(builder, settings))
            {
                xmlWriter.WriteStartElement("XML");
                // The command element is written empty, so a clean reply holds just that element
                // and a Result of OK inside the root.
                xmlWriter.WriteElementString(command, "");
                {
                    var errorFree = true;
                    // A null or empty error list gives OK with no ErrorList element. Otherwise
                    // each message becomes one Error element and the Result is NOK.
                    if (errorList != null && errorList.Count > 0)
                    {
                        errorFree = false;

                        xmlWriter.WriteStartElement("ErrorList");
                        foreach (var error2 in errorList)
                        {
                            xmlWriter.WriteElementString("Error", error2);
                        }
                        xmlWriter.WriteEndElement();
                    }
                    
                    xmlWriter.WriteElementString("Result", errorFree ?  "OK" : "NOK");

                    xmlWriter.WriteEndElement();
                }
            }

            return builder.ToString();
        }
    }
}
