/*
 * Handles external interface requests for email, SMS and smartphone records by building table
 * adapters, reading or writing through them, and returning each outcome as an XML answer string.
 * Initialize has to run first, because it stores the database type and connection string that
 * every later adapter is built with. Each request method wraps its work in a try block, so an
 * exception comes back as a NOk StandardAnswerMessage that carries the exception text. For bulk
 * work, AddSiteSmartphoneList turns sites into group ids and AddGroupSmartphoneList takes group
 * ids directly. Both then pass the smartphones to a private AddGroupSmartphoneList that inserts,
 * updates or deletes them on one shared connection. Single and bulk smartphone writes finish in
 * UpdateSmartphoneLocationHistory, which adds location rows and trims each phone's history to the
 * configured maximum.
 */
namespace Cylerio.ASE.ExternalDatabaseLibrary
{
    using Cylerio.ASE.CommonLibrary;
    using Cylerio.ASE.CommunicationLibrary.MessageLibraries;
    using Cylerio.ASE.DAL;
    using Cylerio.ASE.DAL.TableAdapters;
    using Cylerio.ASE.DataModel.Alerts;
    using Cylerio.ASE.DataModel.Communication;
    using Cylerio.ASE.DataModel.Configuration;
    using Cylerio.ASE.DataModel.DataObject;
    using Cylerio.ASE.DataModel.Emails;
    using Cylerio.ASE.DataModel.Smartphones;
    using Cylerio.ASE.DataModel.Sms;
    using Cylerio.CommonLibrary.Database;
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;
    using System.Xml;

    /// <summary>
    /// .NET Class which handles the external interface messages (database part)
    /// </summary>
    public class ExternalInterfaceClient
    {
        #region Member Variables

        /// <summary>
        /// Set by Initialize and passed to the constructor of every table adapter this class
        /// creates, so each adapter talks to the same kind of database. Until Initialize succeeds
        /// it holds the enum's default value.
        /// </summary>
        private Cylerio.CommonLibrary.Database.DatabaseType _eDatabaseType;

        /// <summary>
        /// Copied into the ConnectionString of every adapter this class creates. It stays null
        /// until Initialize has run, so request methods called before that have no connection
        /// string to use.
        /// </summary>
        private string _connectionString;

        #endregion Member Variables

        #region Construction & Destruction

        /// <summary>
        /// Frees class respurce.
        /// </summary>
        public void Dispose()
        {
            //Do Nothing
        }

        #endregion Construction & Destruction

        #region Configuration

        /// <summary>
        /// Inits the processor.
        /// </summary>
        /// <param name="dataBaseType">The data base type.</param>
        /// <param name="connectionString">The connection string to the database.</param>
        /// <returns></returns>
        public string Initialize(string databaseType, string connectionString)
        {
            // The result starts as Ok and turns NOk only in the catch block, so reaching the
            // answer line without an exception means both fields were stored.
            AnswerResult answerResult = AnswerResult.Ok;
            // Stays null on success, so an Ok answer carries no parameters. On failure it carries
            // the exception message and stack trace, in that order.
            List<string> Parameter = null;

            try
            {
                // The type is converted before the connection string is stored. If ToEnum throws,
                // neither field is assigned, and a connection string from an earlier call stays in
                // place.
                _eDatabaseType = DatabaseTypeConvertor.ToEnum(databaseType);
                _connectionString = connectionString;
            }
            catch (Exception ex)
            {
                answerResult = AnswerResult.NOk;
                // Unlike the request methods, which return only ex.Message, this failure answer
                // also sends the stack trace back to the caller.
                Parameter = new List<string>() { ex.Message, ex.StackTrace };
            }
            
            //Create the answer
            return ConfigurationMessageLibrary.CreateInitializeAnswer(answerResult,  Parameter);
        }

        #endregion Configuration

        #region Email

        /// <summary>
        /// Called to create an email in the database.
        /// </summary>
        /// <param name="group_id">The group_id.</param>
        /// <param name="description">The description.</param>
        /// <param name="email">The email.</param>
        /// <param name="oLatitude">The o latitude.</param>
        /// <param name="oLongitude">The o longitude.</param>
        /// <param name="uniqueIdentifier">The unique identifier.</param>
        /// <param name="countryCode">The country code.</param>
        /// <param name="languageCode">The language code.</param>
        /// <returns></returns>
        public string CreateEmail(int groupId, string description, string emailAddress, object oLatitude, object oLongitude, string uniqueIdentifier, string countryCode, string languageCode)
        {
            try
            {
                // Only the two free-text values pass through TrimPhpDotNetUtf8. The group id,
                // country code, language code and unique identifier are stored as received.
                description = Convertor.TrimPhpDotNetUtf8(description);
                emailAddress = Convertor.TrimPhpDotNetUtf8(emailAddress);

                // Coordinates arrive as untyped objects and become nullable doubles, so an email
                // can be stored without a position when the converter yields null.
                double? latitude = Convertor.GetNullableDouble(oLatitude);
                double? longitude = Convertor.GetNullableDouble(oLongitude);

                // A null or empty identifier is replaced with a new GUID in its 36-character
                // hyphenated form. The caller can then learn the generated identifier from the
                // answer, because the answer is built from the row read back after the insert.
                if (string.IsNullOrEmpty(uniqueIdentifier))
                {
                    
                    uniqueIdentifier = Guid.NewGuid().ToString();
                }

                // The id is -1 because the database assigns the real one. InsertAndReturnId
                // reports that id, and it is used below to read the stored row back.
                Email email = new Email(-1, latitude, longitude, null, description, countryCode, languageCode, groupId, null, emailAddress, uniqueIdentifier);

                EmailsTableAdapter adap = new EmailsTableAdapter(_eDatabaseType);
                adap.ConnectionString = _connectionString;

                // The duplicate check is a lookup by unique identifier before the insert. A null
                // or empty result counts as free, and any existing match turns into the "already
                // exists" failure.
                List<Email> emailList = adap.GetEmailsByUniqueIdentifier(uniqueIdentifier);

                if (emailList == null || emailList.Count == 0)
                {

                    int? id = adap.InsertAndReturnId(email, true);

                    if (id.HasValue)
                    {
                        // The new row is read back by its database id, so the answer shows what
                        // was stored rather than the local Email object, which still has id -1.
                        emailList = adap.GetEmailsById(new List<int>() { id.Value });

                        Message answerMsg = EmailMessageLibrary.CreateCreateEmailAnswer(null, null, emailList);

                        return answerMsg.XmlMessage;
                    }
                    else
                    {
                        // Thrown only so that the catch block below turns it into a NOk answer
                        // with this text. The same holds for the other exceptions thrown in this
                        // method.
                        throw new Exception("No id returned from database.");
                    }
                }
                else
                {
                    throw new Exception("Unique Identifier already exists in database.");
                }
            }
            catch (Exception ex)
            {
                // The operation name tells the caller which request failed. Only ex.Message is
                // returned here, not the stack trace.
                return new StandardAnswerMessage(null, null, "CreateEmail", AnswerResult.NOk, new List<string>() { ex.Message }).XmlMessage;
            }
        }

        /// <summary>
        /// Called to delete an email in the database.
        /// </summary>
        /// <param name="uniqueIdentifier">The unique identifier.</param>
        /// <returns></returns>
        public string DeleteEmail(string uniqueIdentifier)
        {
            try
            {
                EmailsTableAdapter adap = new EmailsTableAdapter(_eDatabaseType);
                adap.ConnectionString = _connectionString;

                // The returned count is the number of rows removed. An unknown or empty identifier
                // gives zero and so produces the "not found" NOk answer instead of a silent
                // success.
                int count = adap.DeleteEmailByUniqueIdentifier(uniqueIdentifier);

                if (count > 0)
                {
                    //Create the answer
                    return new StandardAnswerMessage(null, null, "DeleteEmail").XmlMessage;
                }
                else
                {
                    throw new Exception("Email not found in database.");
                }
            }
            catch (Exception ex)
            {
                return new StandardAnswerMessage(null, null, "DeleteEmail", AnswerResult.NOk, new List<string>() { ex.Message }).XmlMessage;
            }
        }

        /// <summary>
        /// Called to update an email in the database.
        /// </summary>
        /// <param name="uniqueIdentifier">The unique identifier.</param>
        /// <param name="groupId">The group id.</param>
        /// <param name="description">The description.</param>
        /// <param name="email">The email.</param>
        /// <param name="oLatitude">The o latitude.</param>
        /// <param name="oLongitude">The o longitude.</param>
        /// <param name="countryCode">The country code.</param>
        /// <param name="languageCode">The language code.</param>
        /// <returns></returns>
        public string UpdateEmail(string uniqueIdentifier, int groupId, string description, string emailAddress, object oLatitude, object oLongitude, string countryCode, string languageCode)
        {
            try
            {
                description = Convertor.TrimPhpDotNetUtf8(description);
                emailAddress = Convertor.TrimPhpDotNetUtf8(emailAddress);

                double? latitude = Convertor.GetNullableDouble(oLatitude);
                double? longitude = Convertor.GetNullableDouble(oLongitude);

                // The update is matched by unique identifier, not by id, so -1 is passed here. The
                // answer built below echoes this object, so the caller gets back id -1 and the
                // trimmed inputs rather than a fresh read from the database.
                Email email = new Email(-1, latitude, longitude, null, description, countryCode, languageCode, groupId, null, emailAddress, uniqueIdentifier);

                EmailsTableAdapter adap = new EmailsTableAdapter(_eDatabaseType);
                adap.ConnectionString = _connectionString;

                // Zero affected rows means no email has this identifier, and that becomes the "not
                // found" failure.
                int count = adap.UpdateQueryByUniqueIdentifier(email);

                if (count > 0)
                {
                    Message answerMsg = EmailMessageLibrary.CreateUpdateEmailAnswer(null, null, email);
                    return answerMsg.XmlMessage;
                }
                else
                {
                    throw new Exception("Email not found in database.");
                }
            }
            catch (Exception ex)
            {
                return new StandardAnswerMessage(null, null, "UpdateEmail", AnswerResult.NOk, new List<string>() { ex.Message }).XmlMessage;
            }
        }

        /// <summary>
        /// Called to get an email in the database.
        /// </summary>
        /// <param name="uniqueIdentifier">The unique identifier.</param>
        /// <returns></returns>
        public string GetEmail(string uniqueIdentifier)
        {
            try
            {
                EmailsTableAdapter adap = new EmailsTableAdapter(_eDatabaseType);
                adap.ConnectionString = _connectionString;

                List<Email> emailList = adap.GetEmailsByUniqueIdentifier(uniqueIdentifier);

                // Only a null result counts as not found. An identifier with no match returns an
                // empty list and still gives a success answer with no emails, whereas CreateEmail
                // treats an empty list as "absent".
                if (emailList != null)
                {
                    Message answerMsg = EmailMessageLibrary.CreateGetEmailAnswer(null, null, emailList);
                    return answerMsg.XmlMessage;
                }
                else
                {
                    throw new Exception("Email not found in database.");
                }
            }
            catch (Exception ex)
            {
                return new StandardAnswerMessage(null, null, "GetEmail", AnswerResult.NOk, new List<string>() { ex.Message }).XmlMessage;
            }
        }

        #endregion Email

        #region Sms

        /// <summary>
        /// Called to create a Sms in the database.
        /// </summary>
        /// <param name="group_id">The group_id.</param>
        /// <param name="description">The description.</param>
        /// <param name="number">The number.</param>
        /// <param name="oLatitude">The o latitude.</param>
        /// <param name="oLongitude">The o longitude.</param>
        /// <param name="uniqueIdentifier">The unique identifier.</param>
        /// <param name="countryCode">The country code.</param>
        /// <param name="languageCode">The language code.</param>
        /// <returns></returns>
        public string CreateSms(int groupId, string description, string number, object oLatitude, object oLongitude, string uniqueIdentifier, string countryCode, string languageCode)
        {
            try
            {
                // Follows the same path as CreateEmail: the free-text values are passed through
                // the converter, a GUID is generated for a missing identifier, a duplicate check
                // runs, then the insert, then a read-back by the new id.
                description = Convertor.TrimPhpDotNetUtf8(description);
                number = Convertor.TrimPhpDotNetUtf8(number);

                double? latitude = Convertor.GetNullableDouble(oLatitude);
                double? longitude = Convertor.GetNullableDouble(oLongitude);

                if (string.IsNullOrEmpty(uniqueIdentifier))
                {

                    // Generated only when the caller gave none. The answer, which is built from
                    // the row read back after the insert, carries the new value to the caller.
                    uniqueIdentifier = Guid.NewGuid().ToString();                    
                }

                Sms sms = new Sms(-1, latitude, longitude, null, description, countryCode, languageCode, groupId, null, number, uniqueIdentifier);

                SmsTableAdapter adap = new SmsTableAdapter(_eDatabaseType);
                adap.ConnectionString = _connectionString;

                // An existing row with this identifier makes the request fail with "already
                // exists". A null or empty list lets the insert go ahead.
                List<Sms> smsList = adap.GetSmsListByUniqueIdentifier(uniqueIdentifier);

                if (smsList == null || smsList.Count == 0)
                {

                    int? id = adap.InsertAndReturnId(sms, true);

                    if (id.HasValue)
                    {
                        // Reads the inserted row back by the id the database returned, so the
                        // answer reflects the stored values.
                        smsList = adap.GetSmsListById(new List<int>() { id.Value });

                        Message answerMsg = SmsMessageLibrary.CreateCreateSmsAnswer(null, null, smsList);

                        return answerMsg.XmlMessage;
                    }
                    else
                    {
                        throw new Exception("No id returned from database.");
                    }
                }
                else
                {
                    throw new Exception("Unique Identifier already exists in database.");
                }
            }
            catch (Exception ex)
            {
                return new StandardAnswerMessage(null, null, "CreateSms", AnswerResult.NOk, new List<string>() { ex.Message }).XmlMessage;
            }
        }

        /// <summary>
        /// Called to delete a Sms in the database.
        /// </summary>
        /// <param name="uniqueIdentifier">The unique identifier.</param>
        /// <returns></returns>
        public string DeleteSms(string uniqueIdentifier)
        {
            try
            {
                SmsTableAdapter adap = new SmsTableAdapter(_eDatabaseType);
                adap.ConnectionString = _connectionString;

                // As with DeleteEmail, the deleted-row count decides the answer, and zero rows
                // becomes a NOk "not found".
                int count = adap.DeleteSmsByUniqueIdentifier(uniqueIdentifier);

                if (count > 0)
                {
                    //Create the answer
                    return new StandardAnswerMessage(null, null, "DeleteSms").XmlMessage;
                }
                else
                {
                    throw new Exception("Sms not found in database.");
                }
            }
            catch (Exception ex)
            {
                return new StandardAnswerMessage(null, null, "DeleteSms", AnswerResult.NOk, new List<string>() { ex.Message }).XmlMessage;
            }
        }

        /// <summary>
        /// Called to update an Sms in the database.
        /// </summary>
        /// <param name="uniqueIdentifier">The unique identifier.</param>
        /// <param name="groupId">The group_id.</param>
        /// <param name="description">The description.</param>
        /// <param name="number">The number.</param>
        /// <param name="oLatitude">The o latitude.</param>
        /// <param name="oLongitude">The o longitude.</param>
        /// <param name="countryCode">The country code.</param>
        /// <param name="languageCode">The language code.</param>
        /// <returns></returns>
        public string UpdateSms(string uniqueIdentifier, int groupId, string description, string number, object oLatitude, object oLongitude, string countryCode, string languageCode)
        {
            try
            {
                description = Convertor.TrimPhpDotNetUtf8(description);
                number = Convertor.TrimPhpDotNetUtf8(number);

                double? latitude = Convertor.GetNullableDouble(oLatitude);
                double? longitude = Convertor.GetNullableDouble(oLongitude);

                // Built with id -1 because the row is found by unique identifier. The update
                // answer echoes this object, not a re-read row.
                Sms sms = new Sms(-1, latitude, longitude, null, description, countryCode, languageCode, groupId, null, number, uniqueIdentifier);

                SmsTableAdapter adap = new SmsTableAdapter(_eDatabaseType);
                adap.ConnectionString = _connectionString;

                // Zero updated rows means the identifier is unknown and leads to the NOk answer.
                int count = adap.UpdateQueryByUniqueIdentifier(sms);

                if (count > 0)
                {
                    Message answerMsg = SmsMessageLibrary.CreateUpdateSmsAnswer(null, null, sms);
                    return answerMsg.XmlMessage;
                }
                else
                {
                    throw new Exception("Sms not found in database.");
                }
            }
            catch (Exception ex)
            {
                return new StandardAnswerMessage(null, null, "UpdateSms", AnswerResult.NOk, new List<string>() { ex.Message }).XmlMessage;
            }
        }

        /// <summary>
        /// Called to get a Sms in the database.
        /// </summary>
        /// <param name="uniqueIdentifier">The unique identifier.</param>
        /// <returns></returns>
        public string GetSms(string uniqueIdentifier)
        {
            try
            {
                SmsTableAdapter adap = new SmsTableAdapter(_eDatabaseType);
                adap.ConnectionString = _connectionString;

                List<Sms> smsList = adap.GetSmsListByUniqueIdentifier(uniqueIdentifier);

                // Only null is treated as missing. An empty list produces a success answer that
                // lists no SMS entries.
                if (smsList != null)
                {
                    Message answerMsg = SmsMessageLibrary.CreateGetSmsAnswer(null, null, smsList);
                    return answerMsg.XmlMessage;
                }
                else
                {
                    throw new Exception("Sms not found in database.");
                }
            }
            catch (Exception ex)
            {
                return new StandardAnswerMessage(null, null, "GetSms", AnswerResult.NOk, new List<string>() { ex.Message }).XmlMessage;
            }
        }

        #endregion Sms

        #region Smartphone

        /// <summary>
        /// Called to create a smartphone in the database.
        /// </summary>
        /// <param name="description">The description.</param>
        /// <param name="kind">The kind.</param>
        /// <param name="uniqueIdentifier">The unique identifier.</param>
        /// <param name="deviceId">The device id.</param>
        /// <param name="deviceName">Name of the device.</param>
        /// <param name="appId">The app id.</param>
        /// <param name="appVersion">The app version.</param>
        /// <param name="oLatitude">The o latitude.</param>
        /// <param name="oLongitude">The o longitude.</param>
        /// <param name="oRadius">The o radius.</param>
        /// <param name="locationDateTime">The location date time.</param>
        /// <param name="pushId">The push id.</param>
        /// <param name="smartphoneUniqueAppName">Name of the smartphone unique app.</param>
        /// <param name="groupIdList">The group id list.</param>
        /// <param name="countryCode">The country code.</param>
        /// <param name="languageCode">The language code.</param>
        /// <returns></returns>
        public string CreateSmartphone(string description, string kind, string uniqueIdentifier, string deviceId, string deviceName, 
                                       string appId, string appVersion, object oLatitude, object oLongitude, object oRadius, string locationDateTime, 
                                       string pushId, string smartphoneUniqueAppName, object[] groupIdList, string countryCode, string languageCode)
        {
            try
            {
                // Every string input that identifies the device, app or push target is passed
                // through the converter. Unlike CreateEmail and CreateSms, an empty unique
                // identifier is not replaced by a GUID here.
                description = Convertor.TrimPhpDotNetUtf8(description);
                uniqueIdentifier = Convertor.TrimPhpDotNetUtf8(uniqueIdentifier); 
                deviceId = Convertor.TrimPhpDotNetUtf8(deviceId);
                deviceName = Convertor.TrimPhpDotNetUtf8(deviceName);
                appId = Convertor.TrimPhpDotNetUtf8(appId);
                appVersion = Convertor.TrimPhpDotNetUtf8(appVersion);
                pushId = Convertor.TrimPhpDotNetUtf8(pushId);
                smartphoneUniqueAppName = Convertor.TrimPhpDotNetUtf8(smartphoneUniqueAppName);

                double? latitude = Convertor.GetNullableDouble(oLatitude);
                double? longitude = Convertor.GetNullableDouble(oLongitude);
                double? radius = Convertor.GetNullableDouble(oRadius);
                // Group ids arrive as an object array and are cast to ints. The rest of the method
                // works only with this int list.
                List<int> intGroupIdList = Convertor.CastObjectArrayToIntList(groupIdList);

                SmartphoneKind eKind = SmartphoneKindConvertor.ToEnum(kind);
                // MinValue stands for "no location time" whenever the text is null or empty, and
                // it is stored that way.
                DateTime smartphoneLocationDateTime = System.DateTime.MinValue;

                if (!string.IsNullOrEmpty(locationDateTime))
                {
                    // XmlConvert reads an ISO 8601 style timestamp and converts it to UTC.
                    // Malformed text throws a FormatException, which the catch turns into a NOk
                    // answer before anything is written.
                    smartphoneLocationDateTime = System.Xml.XmlConvert.ToDateTime(locationDateTime, XmlDateTimeSerializationMode.Utc);
                }
                //Retrieve the AppId from the database and make sure it exists
                SmartphoneAppsTableAdapter smartphoneAppAdap = new SmartphoneAppsTableAdapter(_eDatabaseType);
                smartphoneAppAdap.ConnectionString = _connectionString;

                // The app must already exist. The stored UniqueAppName of the first match, not the
                // raw input, is what goes into the new smartphone below.
                List<SmartphoneApp> smartphoneAppList = smartphoneAppAdap.GetSmartphoneListByUniqueAppName(smartphoneUniqueAppName);

                if (smartphoneAppList == null || smartphoneAppList.Count == 0)
                {
                    throw new Exception("Smartphone App " + smartphoneUniqueAppName + " Not Found.");
                }

                // Created with id -1, and with the creation time and the last-update time both set
                // to the current UTC time. The location time is the parsed value or MinValue.
                Smartphone smartphone = new Smartphone(-1, latitude, longitude,radius, description, countryCode, languageCode, eKind, 
                                                       uniqueIdentifier, deviceId, deviceName, appId, appVersion, pushId, DateTime.UtcNow, smartphoneLocationDateTime, DateTime.UtcNow, 0, 
                                                        smartphoneAppList[0].UniqueAppName);

                //Retrieve the group ids from the database and make sure it exists
                GroupsTableAdapter groupAdap = new GroupsTableAdapter(_eDatabaseType);
                groupAdap.ConnectionString = _connectionString;

                // An empty id list would read every group, so it finds none here.
                List<Group> groupList = intGroupIdList.Count > 0 ? groupAdap.GetGroups(intGroupIdList) : null;

                // Null comes either from an empty requested id list (see the guarded call above)
                // or from the adapter itself. Both end the request before any smartphone row is
                // written.
                if (groupList == null)
                {
                    throw new Exception("Groups can not be found in the database.");
                }

                // Only group ids that come back from GetGroups are linked. If ids 7 and 9 are
                // requested and only 9 is returned, the phone is linked to 9 alone, and no error
                // is raised for 7.
                List<int> existingGroupIdList = groupList.Select(item => item.Id).ToList();

                // Groups were requested but none were found, so the phone would end up in no
                // group, and the request is refused.
                if (existingGroupIdList.Count == 0)
                {
                    throw new Exception("Groups can not be found in the database.");
                }

                SmartphoneTableAdapter smartphoneAdap = new SmartphoneTableAdapter(_eDatabaseType);
                smartphoneAdap.ConnectionString = _connectionString;
                // A phone with this unique identifier blocks the insert with "already exists". A
                // null or empty result means the identifier is free.
                List<Smartphone> existingSmartphoneList = smartphoneAdap.GetSmartphoneListByUniqueIdentifiers(new List<string>() { smartphone.UniqueIdentifier });


                if (existingSmartphoneList == null || existingSmartphoneList.Count == 0)
                {
                    int? id = smartphoneAdap.InsertAndReturnId(smartphone);

                    if (id.HasValue)
                    {
                        SmartphonesGroupsTableAdapter smartphoneGroupAdapter = new SmartphonesGroupsTableAdapter(_eDatabaseType);
                        smartphoneGroupAdapter.ConnectionString = _connectionString;
                        // Creates one link row per found group for the single new smartphone id.
                        smartphoneGroupAdapter.Insert(new List<int>() { id.Value }, existingGroupIdList);

                        // Read back after the insert and linking so the answer uses stored values.
                        // The group ids are then filled in from the link table, because they are
                        // attached to the phone separately here.
                        existingSmartphoneList = smartphoneAdap.GetSmartphoneListByUniqueIdentifiers(new List<string>() { smartphone.UniqueIdentifier });

                        if (existingSmartphoneList != null && existingSmartphoneList.Count > 0)
                        {
                            List<int> idList = smartphoneGroupAdapter.GetGroupIdList(id.Value);
                            existingSmartphoneList[0].GroupIdList = idList;

                            // The answer is built before the location history is written. If the
                            // history update throws, the catch returns NOk even though the
                            // smartphone and its group links are already stored.
                            Message answerMsg = SmartphoneMessageLibrary.CreateCreateSmartphoneAnswer(null, null, existingSmartphoneList[0]);

                            // A dedicated connection is opened for the history update and disposed
                            // as soon as that update finishes.
                            using (DbConnection dbConnection = smartphoneGroupAdapter.CreateNewConnection(true))
                            {
                                UpdateSmartphoneLocationHistory(dbConnection, existingSmartphoneList);
                            }

                            return answerMsg.XmlMessage;
                        }
                        else
                        {
                            throw new Exception("Smartphone not found in database.");
                        }
                    }
                    else
                    {
                        throw new Exception("No id returned from database.");
                    }
                }
                else
                {
                    throw new Exception("Unique Identifier already exists in database.");
                }
            }
            catch (Exception ex)
            {
                return new StandardAnswerMessage(null, null, "CreateSmartphone", AnswerResult.NOk, new List<string>() { ex.Message }).XmlMessage;
            }
        }
        
        /// <summary>
        /// Updates the smartphone.
        /// </summary>
        /// <param name="description">The description.</param>
        /// <param name="kind">The kind.</param>
        /// <param name="uniqueIdentifier">The unique identifier.</param>
        /// <param name="deviceId">The device id.</param>
        /// <param name="deviceName">Name of the device.</param>
        /// <param name="appId">The app id.</param>
        /// <param name="appVersion">The app version.</param>
        /// <param name="oLatitude">The o latitude.</param>
        /// <param name="oLongitude">The o longitude.</param>
        /// <param name="oRadius">The o radius.</param>
        /// <param name="locationDateTime">The location date time.</param>
        /// <param name="pushId">The push id.</param>
        /// <param name="smartphoneUniqueAppName">Name of the smartphone unique app.</param>
        /// <param name="groupIdList">The group id list.</param>
        /// <param name="countryCode">The country code.</param>
        /// <param name="languageCode">The language code.</param>
        /// <returns></returns>
        public string UpdateSmartphone(string description, string kind, string uniqueIdentifier, string deviceId, string deviceName, 
                                       string appId, string appVersion, object oLatitude, object oLongitude, object oRadius, string locationDateTime, 
                                       string pushId, string smartphoneUniqueAppName, object[] groupIdList, string countryCode, string languageCode)
        {
            try
            {
                description = Convertor.TrimPhpDotNetUtf8(description);
                uniqueIdentifier = Convertor.TrimPhpDotNetUtf8(uniqueIdentifier);                
                deviceId = Convertor.TrimPhpDotNetUtf8(deviceId);
                deviceName = Convertor.TrimPhpDotNetUtf8(deviceName);
                appId = Convertor.TrimPhpDotNetUtf8(appId);
                appVersion = Convertor.TrimPhpDotNetUtf8(appVersion);
                pushId = Convertor.TrimPhpDotNetUtf8(pushId);
                smartphoneUniqueAppName = Convertor.TrimPhpDotNetUtf8(smartphoneUniqueAppName);
                
                
                double? latitude = Convertor.GetNullableDouble(oLatitude);
                double? longitude = Convertor.GetNullableDouble(oLongitude);
                double? radius = Convertor.GetNullableDouble(oRadius);
                List<int> intGroupIdList = Convertor.CastObjectArrayToIntList(groupIdList);
                
                SmartphoneKind eKind = SmartphoneKindConvertor.ToEnum(kind);
                DateTime smartphoneLocationDateTime = System.DateTime.MinValue;

                if (!string.IsNullOrEmpty(locationDateTime))
                {
                    smartphoneLocationDateTime = System.Xml.XmlConvert.ToDateTime(locationDateTime, XmlDateTimeSerializationMode.Utc);
                }
                
                // Copied once so that every adapter in this method uses the same value.
                string connectionString = _connectionString;

                SmartphoneAppsTableAdapter smartphoneAppAdap = new SmartphoneAppsTableAdapter(_eDatabaseType);
                smartphoneAppAdap.ConnectionString = connectionString;                

                // One connection is shared by every lookup and write in this update. The using
                // block disposes it on both the return path and the throw path.
                using (DbConnection dbConnection = smartphoneAppAdap.CreateNewConnection(true))
                {
                    // -1 is the adapter's "not found" value, and it stops the update before any
                    // write.
                    int smartphoneAppId = smartphoneAppAdap.GetSmartphoneAppIdByUniqueAppName(smartphoneUniqueAppName, dbConnection);

                    if (smartphoneAppId == -1)
                    {
                        throw new Exception("Smartphone App " + smartphoneUniqueAppName + " Not Found.");
                    }
                    
                    GroupsTableAdapter groupAdap = new GroupsTableAdapter(_eDatabaseType);
                    groupAdap.ConnectionString = connectionString;
                    // Gives the requested ids that exist in the database. Only null stops the
                    // request. An empty result is accepted, and it removes every group link the
                    // phone has in the diff below.
                    List<int> existingGroupIdList = groupAdap.GetGroupIds(dbConnection, intGroupIdList);

                    if (existingGroupIdList == null)
                    {
                        throw new Exception("Groups can not be found in the database.");
                    }
                    
                    // Built with the caller's app name rather than the stored one, MinValue as the
                    // creation time and the current UTC time as the update time. Matching is by
                    // unique identifier, so the id here is still -1.
                    Smartphone smartphone = new Smartphone(-1, latitude, longitude, radius, description, countryCode, languageCode, eKind, 
                                                           uniqueIdentifier, deviceId, deviceName, appId, appVersion, pushId, DateTime.MinValue, smartphoneLocationDateTime, DateTime.UtcNow, 0, smartphoneUniqueAppName);
                    
                    SmartphoneTableAdapter smartphoneAdap = new SmartphoneTableAdapter(_eDatabaseType);
                    smartphoneAdap.ConnectionString = connectionString;
                    // Zero affected rows skips the block and falls through to the "not found"
                    // exception after the using block.
                    int ret = smartphoneAdap.UpdateByUniqueIdentifier(smartphone, dbConnection);

                    if (ret > 0)
                    {
                        // The update does not report the row id, so it is looked up by identifier.
                        // It is copied onto the object so that the history rows written below
                        // reference the real smartphone.
                        List<int> smartphoneIdList = smartphoneAdap.GetSmartphoneIdListByUniqueIdentifiers(new List<string>() { smartphone.UniqueIdentifier }, dbConnection);

                        if (smartphoneIdList != null && smartphoneIdList.Count > 0)
                        {
                            smartphone.Id = smartphoneIdList[0];

                            SmartphonesGroupsTableAdapter smartphoneGroupAdap = new SmartphonesGroupsTableAdapter(_eDatabaseType);
                            smartphoneGroupAdap.ConnectionString = connectionString;                            
                            List<int> existingGroupIdListForSmatphone = smartphoneGroupAdap.GetGroupIdList(smartphoneIdList[0], dbConnection);

                            // The two lists hold the difference between the stored links and the
                            // requested groups. With stored links [3, 5] and found requested
                            // groups [5, 8], group 3 is removed, 8 is added and 5 is left alone.
                            List<int> toDeleteGroupIdListForSmatphone = new List<int>();
                            List<int> toAddGroupIdListForSmatphone = new List<int>();

                            //Delete
                            foreach (int groupId in existingGroupIdListForSmatphone)
                            {
                                if (!existingGroupIdList.Contains(groupId))
                                {
                                    toDeleteGroupIdListForSmatphone.Add(groupId);
                                }
                            }

                            //Add                                                        
                            foreach (int groupId in existingGroupIdList)
                            {
                                if (!existingGroupIdListForSmatphone.Contains(groupId))
                                {
                                    toAddGroupIdListForSmatphone.Add(groupId);
                                }
                            }
                            
                            // Both calls run on the shared connection and either list may be
                            // empty. Afterwards the phone's links equal the found requested
                            // groups.
                            smartphoneGroupAdap.Insert(new List<int>() { smartphoneIdList[0] }, toAddGroupIdListForSmatphone, dbConnection);
                            smartphoneGroupAdap.RemoveSmartphoneFromGroups(smartphoneIdList[0], toDeleteGroupIdListForSmatphone, dbConnection);

                            // The links are re-read after the changes so the answer shows what the
                            // link table now holds rather than the computed lists.
                            List<int> updatedGroupIdList = smartphoneGroupAdap.GetGroupIdList(smartphoneIdList[0], dbConnection);
                            smartphone.GroupIdList = updatedGroupIdList;

                            UpdateSmartphoneLocationHistory(dbConnection, new List<Smartphone>() { smartphone });

                            Message answerMsg = SmartphoneMessageLibrary.CreateUpdateSmartphoneAnswer(null, null, smartphone);
                            return answerMsg.XmlMessage;
                        }
                    }
                }

                // Reached when the update touched no row, or when the id lookup afterwards came
                // back null or empty. Both cases are reported as "not found".
                throw new Exception("Smartphone not found in database.");
            }
            catch (Exception ex)
            {
                return new StandardAnswerMessage(null, null, "UpdateSmartphone", AnswerResult.NOk, new List<string>() { ex.Message }).XmlMessage;
            }
        }

        /// <summary>
        /// Called to add a siteSmartphoneList in the database.
        /// </summary>
        /// <param name="smartphoneList">
        /// The Smartphone smartphoneList.
        /// </param>
        /// <returns>
        /// The answer.
        /// </returns>
        public string AddSiteSmartphoneList(ISiteSmartphoneList smartphoneList)
        {
            // Collects problems without stopping the run. Any entry, including a single missing
            // site, makes the whole answer NOk, even though the other smartphones were still
            // written.
            List<string> messageList = new List<string>();

            try
            {
                string connectionString = _connectionString;
                // Only the concrete SiteSmartphoneList is accepted. Any other implementation of
                // the interface throws InvalidCastException, which the catch records as a message.
                // Lists from CreateSiteSmartphoneList pass this cast.
                SiteSmartphoneList siteSmartphoneList = (SiteSmartphoneList)smartphoneList;

                GroupsTableAdapter groupAdap = new GroupsTableAdapter(_eDatabaseType);
                groupAdap.ConnectionString = connectionString;

                using (DbConnection dbConnection = groupAdap.CreateNewConnection(true))
                {
                    foreach (KeyValuePair<Smartphone, SiteList> kvp in siteSmartphoneList.SmartphoneList)
                    {
                        // Any group ids the caller put on the smartphone are discarded and rebuilt
                        // from its sites. A phone whose sites resolve to no group ends with an
                        // empty list and is deleted further down.
                        kvp.Key.GroupIdList = new List<int>();
                        // Distinct site ids for this phone. A null site list leaves it empty, so
                        // the phone gets no groups.
                        List<int> siteIdList = new List<int>();

                        if (kvp.Value != null)
                        {
                            foreach (KeyValuePair<int, ProgramType> siteKVP in kvp.Value.Sites)
                            {
                                if (!siteIdList.Contains(siteKVP.Key))
                                {
                                    siteIdList.Add(siteKVP.Key);
                                }
                            }
                        }

                        // These program types are passed to the group lookup for every site. The
                        // MS_AS case is not in this list and is handled later by matching AS and
                        // MS groups.
                        List<ProgramType> validProgramTypeList = new List<ProgramType>() { ProgramType.All, ProgramType.AS, ProgramType.MS };

                        // For each site, the groups found are assigned to every phone in the whole
                        // list that names that site, not only to the phone of the outer loop. A
                        // site shared by two phones is therefore looked up once per phone that
                        // lists it, and the Contains checks keep the group lists free of
                        // duplicates.
                        foreach (int siteId in siteIdList)
                        {
                            
                            List<Group> groupList = groupAdap.GetGroupsByMsSiteIds(new List<int>() { siteId }, validProgramTypeList, dbConnection);

                            if (groupList == null || groupList.Count == 0)
                            {
                                // A site without groups only adds a message, and the loop goes on
                                // with the other sites.
                                messageList.Add("Groups can not be found for site " + siteId + " in the database.");                                
                            }
                            else
                            {
                                foreach (KeyValuePair<Smartphone, SiteList> siteSmartphoneKVP in siteSmartphoneList.SmartphoneList)
                                {
                                    if (siteSmartphoneKVP.Value == null)
                                    {
                                        continue;
                                    }

                                    foreach (KeyValuePair<int, ProgramType> siteKVP in siteSmartphoneKVP.Value.Sites)
                                    {
                                        if (siteKVP.Key == siteId)
                                        {
                                            foreach (Group group in groupList)
                                            {
                                                // A site entry marked MS_AS takes both AS and MS
                                                // groups, while any other value needs an exact
                                                // program type match. If a site has groups 10 (AS),
                                                // 11 (MS) and 12 (All), an MS_AS entry gives 10 and
                                                // 11, and an AS entry gives only 10.
                                                if (siteKVP.Value == ProgramType.MS_AS)
                                                {
                                                    //Add AS and MS groups siteSmartphoneList
                                                    if ((group.ProgramType == ProgramType.AS || group.ProgramType == ProgramType.MS))
                                                    {
                                                        if (!siteSmartphoneKVP.Key.GroupIdList.Contains(group.Id))
                                                        {
                                                            siteSmartphoneKVP.Key.GroupIdList.Add(group.Id);
                                                        }
                                                    }
                                                }
                                                else if (siteKVP.Value == group.ProgramType)
                                                {
                                                    if (!siteSmartphoneKVP.Key.GroupIdList.Contains(group.Id))
                                                    {
                                                        siteSmartphoneKVP.Key.GroupIdList.Add(group.Id);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }                      
                        }
                    }
                    // The keys of the dictionary are the smartphones themselves, now carrying
                    // their rebuilt group lists.
                    List<Smartphone> smartphones = new List<Smartphone>();

                    foreach (KeyValuePair<Smartphone, SiteList> kvp in siteSmartphoneList.SmartphoneList)
                    {
                        smartphones.Add(kvp.Key);
                    }

                    // Existence checks are off because every group id here came straight from the
                    // database lookup.
                    messageList.AddRange(this.AddGroupSmartphoneList(smartphones, dbConnection, false));
                }
            }
            catch (Exception ex)
            {
                // The exception text is added after any messages already collected, so the caller
                // sees both the earlier site problems and the failure.
                messageList.Add(ex.Message);
            }

            if (messageList.Count > 0)
            {
                return new StandardAnswerMessage(null, null, "AddSiteSmartphoneList", AnswerResult.NOk, messageList).XmlMessage;
            }
            else
            {
                return new StandardAnswerMessage(null, null, "AddSiteSmartphoneList").XmlMessage;
            }
        }

        /// <summary>
        /// Called to add a group list in the database.
        /// </summary>
        /// <param name="smartphoneList">
        /// The Smartphone siteSmartphoneList.
        /// </param>
        /// <returns>
        /// The answer.
        /// </returns>
        public string AddGroupSmartphoneList(IGroupSmartphoneList smartphoneList)
        {
            List<string> messageList = new List<string>();

            try
            {
                string connectionString = _connectionString;
                // Only the concrete GroupSmartphoneList passes this cast, and lists from
                // CreateGroupSmartphoneList satisfy it. Any other implementation ends up as an
                // InvalidCastException message in the answer.
                GroupSmartphoneList groupSmartphoneList = (GroupSmartphoneList)smartphoneList;

                SmartphoneAppsTableAdapter smartphoneAppAdap = new SmartphoneAppsTableAdapter(_eDatabaseType);
                smartphoneAppAdap.ConnectionString = connectionString;                

                // The connection opened here is handed to the private worker and disposed when the
                // using block ends.
                using (DbConnection dbConnection = smartphoneAppAdap.CreateNewConnection(true))
                {
                    // Existence checks are on because the group ids came from the caller and have
                    // to be checked against the database.
                    messageList.AddRange(this.AddGroupSmartphoneList(groupSmartphoneList.SmartphoneList, dbConnection, true));
                }
            }
            catch (Exception ex)
            {                
                messageList.Add(ex.Message);
            }

            if (messageList.Count > 0)
            {
                return new StandardAnswerMessage(null, null, "AddGroupSmartphoneList", AnswerResult.NOk, messageList).XmlMessage;
            }
            else
            {
                return new StandardAnswerMessage(null, null, "AddGroupSmartphoneList").XmlMessage;
            }
        }

        /// <summary>
        /// Called to add a siteSmartphoneList in the database.
        /// </summary>
        /// <param name="smartphoneList">
        /// The Smartphone siteSmartphoneList.
        /// </param>
        /// <param name="dbConnection">
        /// The db Connection.
        /// </param>
        /// <param name="checkGroupsExist">
        /// The check Groups Exist.
        /// </param>
        /// <returns>
        /// The Smartphone list.
        /// </returns>        
        private List<string> AddGroupSmartphoneList(List<Smartphone> smartphoneList, DbConnection dbConnection, bool checkGroupsExist)
        {
            // Missing apps are reported by returning messages rather than by throwing. An
            // exception from an adapter still leaves this method and is caught by the public
            // caller.
            List<string> messageList = new List<string>();

            string connectionString = _connectionString;

            SmartphoneAppsTableAdapter smartphoneAppAdap = new SmartphoneAppsTableAdapter(_eDatabaseType);
            smartphoneAppAdap.ConnectionString = connectionString;

            SmartphoneTableAdapter smartphoneAdap = new SmartphoneTableAdapter(_eDatabaseType);
            smartphoneAdap.ConnectionString = connectionString;

            SmartphonesGroupsTableAdapter smartphoneGroupAdap = new SmartphonesGroupsTableAdapter(_eDatabaseType);
            smartphoneGroupAdap.ConnectionString = connectionString;

            SmartphoneLocationHistoryDataTableAdapter smartphoneLocationHistoryAdap = new SmartphoneLocationHistoryDataTableAdapter(_eDatabaseType);
            smartphoneLocationHistoryAdap.ConnectionString = connectionString;

            GisInformationTableAdapter gisInformationAdap = new GisInformationTableAdapter(_eDatabaseType);
            gisInformationAdap.ConnectionString = connectionString;

            //Group by unique appname
            var smartphonesKVP = smartphoneList.GroupBy(x => x.SmartphoneAppName);

            //Retrieve the AppId from the database and make sure it exists
            List<Smartphone> finalSmartphoneList = new List<Smartphone>();

            // One app lookup is made per distinct app name. Phones whose app is unknown are left
            // out of everything below, including the deletion step. If phones A and B use app x
            // and C uses app y, and y does not exist, only A and B go on, and one message names y.
            foreach (var smartphones in smartphonesKVP)
            {

                int smartphoneAppId = smartphoneAppAdap.GetSmartphoneAppIdByUniqueAppName(smartphones.Key, dbConnection);

                if (smartphoneAppId == -1)
                {
                    messageList.Add("Smartphone App " + smartphones.Key + " Not Found.");
                }
                else
                {
                    finalSmartphoneList.AddRange(smartphones);                    
                }
            }

            // Skipped when every phone was filtered out by the app check.
            if (finalSmartphoneList.Count > 0)
            {
                //Retrieve the group ids from the database and make sure it exists
                if (checkGroupsExist)
                {
                    // A distinct union of the group ids across all remaining phones, so each id is
                    // checked once.
                    List<int> groupIdList = new List<int>();
                    IEnumerable<List<int>> allGroupIdList = finalSmartphoneList.Select(x => x.GroupIdList);

                    foreach (List<int> groupIdKVP in allGroupIdList)
                    {
                        foreach (int groupId in groupIdKVP)
                        {
                            if (!groupIdList.Contains(groupId))
                            {
                                groupIdList.Add(groupId);
                            }
                        }
                    }


                    //GroupIdList                                
                    GroupsTableAdapter groupAdap = new GroupsTableAdapter(_eDatabaseType);
                    groupAdap.ConnectionString = connectionString;
                    // Gives the ids that exist. A null result is treated as "none exist" in the
                    // loop below, and then every group id is stripped from every phone.
                    List<int> existingGroupIdList = groupAdap.GetGroupIds(dbConnection, groupIdList);

                    List<int> remainingGroupIdList = new List<int>();

                    foreach (int groupId in groupIdList)
                    {
                        if (existingGroupIdList == null || !existingGroupIdList.Contains(groupId))
                        {
                            remainingGroupIdList.Add(groupId);
                        }
                    }

                    //Remove groups which do not exist
                    foreach (int groupId in remainingGroupIdList)
                    {
                        foreach (Smartphone smartphone in finalSmartphoneList)
                        {
                            // Removes the missing group from every phone's list. A phone left with
                            // no groups then falls into the delete set below.
                            smartphone.GroupIdList.Remove(groupId);
                        }
                    }
                }
            }

            //Work out what needs updating and what needs adding
            if (finalSmartphoneList.Count > 0)
            {
                List<Smartphone> toAddSmartphoneList = new List<Smartphone>();
                List<Smartphone> toUpdateSmartphoneList = new List<Smartphone>();
                List<Smartphone> noGroupIdSmartphoneList = new List<Smartphone>();

                // Phones with at least one group are inserted or updated, and phones with none are
                // deleted. If phone A keeps group 4 and phone B lost its only group, A is upserted
                // and B is deleted.
                foreach (Smartphone smartphone in finalSmartphoneList)
                {
                    if (smartphone.GroupIdList.Count > 0)
                    {
                        toUpdateSmartphoneList.Add(smartphone);
                    }
                    else
                    {
                        noGroupIdSmartphoneList.Add(smartphone);
                    }
                }

                //Remove those that do not have group ids - These must be in the database and need to be deleted
                List<int> noIdSmartphoneIdList = smartphoneAdap.GetSmartphoneIdListByUniqueIdentifiers(noGroupIdSmartphoneList.Select(x => x.UniqueIdentifier).ToList(), dbConnection);

                // Deletes the smartphone rows, their group links, their location history and their
                // smartphone GIS information. Phones in the no-group set that were never stored
                // simply produce no id and nothing happens for them.
                smartphoneAdap.DeleteSmartphoneListById(noIdSmartphoneIdList, dbConnection);
                smartphoneGroupAdap.DeleteBySmartphoneId(noIdSmartphoneIdList, dbConnection);
                smartphoneLocationHistoryAdap.DeleteSmartphoneLocationHistoryBySmartphoneId(noIdSmartphoneIdList, dbConnection);
                gisInformationAdap.DeleteByKindAndKindId(OutputType.Smartphone, noIdSmartphoneIdList, dbConnection);

                List<KeyValuePair<int, int>> toAddSmartphoneGroupList = new List<KeyValuePair<int, int>>();
                List<KeyValuePair<int, int>> toRemoveSmartphoneGroupList = new List<KeyValuePair<int, int>>();

                //For Updates
                List<Smartphone> existingUpdateSmartphoneList = smartphoneAdap.GetSmartphoneListByUniqueIdentifiers(toUpdateSmartphoneList.Select(x => x.UniqueIdentifier).ToList(), dbConnection);
                // Collects the phones that already have a stored row and only need an update.
                List<Smartphone> toUpdateExistingSmartphoneList = new List<Smartphone>();

                //Work out the differences                
                foreach (Smartphone smartphone in toUpdateSmartphoneList)
                {
                    // Every upserted phone gets a new UTC update time. Only the phones without a
                    // stored row also get a creation time.
                    smartphone.LastTimeUpdated = System.DateTime.Now.ToUniversalTime();
                    // Matched by unique identifier. The stored phone's GroupIdList is the baseline
                    // for the link differences computed below.
                    Smartphone existingSmartphone = existingUpdateSmartphoneList.FirstOrDefault(x => x.UniqueIdentifier == smartphone.UniqueIdentifier);

                    if (existingSmartphone == null)
                    {
                        smartphone.CreationDateTime = System.DateTime.Now.ToUniversalTime();                        
                        toAddSmartphoneList.Add(smartphone);
                    }
                    else
                    {
                        // The stored id is copied onto the incoming object so that the update
                        // query, the new link pairs and the history rows all refer to the existing
                        // row.
                        smartphone.Id = existingSmartphone.Id;
                        toUpdateExistingSmartphoneList.Add(smartphone);

                        // The link changes are collected as (smartphone id, group id) pairs. With
                        // stored links [1, 2] and requested groups [2, 3], the pair for group 1 is
                        // queued for removal and the pair for group 3 for insertion.
                        foreach (int existingGroupId in existingSmartphone.GroupIdList)
                        {
                            if (!smartphone.GroupIdList.Contains(existingGroupId))
                            {
                                toRemoveSmartphoneGroupList.Add(new KeyValuePair<int, int>(existingSmartphone.Id, existingGroupId));
                            }
                        }

                        foreach (int newGroupId in smartphone.GroupIdList)
                        {
                            if (!existingSmartphone.GroupIdList.Contains(newGroupId))
                            {
                                toAddSmartphoneGroupList.Add(new KeyValuePair<int, int>(existingSmartphone.Id, newGroupId));
                            }
                        }
                    }
                }

                //First do the inserts - So they have ids - Add groups on the fly
                smartphoneAdap.Insert(toAddSmartphoneList.ToArray(), dbConnection);

                // The new rows are read back because the bulk insert gives no ids. Only after that
                // can the link pairs for new phones be built.
                List<Smartphone> insertSmartphoneList = smartphoneAdap.GetSmartphoneListByUniqueIdentifiers(toAddSmartphoneList.Select(x => x.UniqueIdentifier).ToList(), dbConnection);

                if (insertSmartphoneList != null)
                {
                    //Update the Smartphone ids
                    foreach (Smartphone smartphone in insertSmartphoneList)
                    {
                        Smartphone tempSmartphone = toAddSmartphoneList.FirstOrDefault(x => x.UniqueIdentifier == smartphone.UniqueIdentifier);

                        if (tempSmartphone != null)
                        {
                            // The id is set on the same object that also sits in
                            // toUpdateSmartphoneList, so the history written at the end uses the
                            // real id for new phones as well.
                            tempSmartphone.Id = smartphone.Id;

                            foreach (int groupId in tempSmartphone.GroupIdList)
                            {
                                toAddSmartphoneGroupList.Add(new KeyValuePair<int, int>(smartphone.Id, groupId));
                            }
                        }
                    }
                }

                // Runs after the insert so that the link insert covers both the new and the
                // existing phones in one call. The removals follow afterwards.
                smartphoneAdap.UpdateQuery(toUpdateExistingSmartphoneList, dbConnection, true);
                smartphoneGroupAdap.Insert(toAddSmartphoneGroupList, dbConnection);
                smartphoneGroupAdap.DeleteQuery(toRemoveSmartphoneGroupList, dbConnection);

                // Adds history rows for every upserted phone, new or existing. Deleted phones had
                // their history removed earlier.
                UpdateSmartphoneLocationHistory(dbConnection, toUpdateSmartphoneList);
            }

            return messageList;
        }

        /// <summary>
        /// Called to delete a Smartphone in the database.
        /// </summary>
        /// <param name="uniqueIdentifier">The unique identifier.</param>
        /// <returns></returns>
        public string DeleteSmartphone(string uniqueIdentifier)
        {
            try
            {
                SmartphoneTableAdapter smartphoneAdap = new SmartphoneTableAdapter(_eDatabaseType);
                smartphoneAdap.ConnectionString = _connectionString;

                // Read first to get the numeric ids, because the group links and the location
                // history are keyed by smartphone id, not by unique identifier.
                List<Smartphone> smartphoneList = smartphoneAdap.GetSmartphoneListByUniqueIdentifier(uniqueIdentifier);

                if (smartphoneList != null && smartphoneList.Count > 0)
                {
                    // Each adapter call here opens its own connection from the connection string.
                    // Nothing is shared between the row delete, the link delete and the history
                    // delete.
                    smartphoneAdap.DeleteByUniqueIdentifier(uniqueIdentifier);

                    SmartphonesGroupsTableAdapter smartphoneGroupAdap = new SmartphonesGroupsTableAdapter(_eDatabaseType);
                    smartphoneGroupAdap.ConnectionString = _connectionString;

                    // Every matching row's id is collected, so links and history are removed for
                    // each row the lookup returned.
                    List<int> idList = smartphoneList.Select(item => item.Id).ToList();
                    smartphoneGroupAdap.DeleteBySmartphoneId(idList);

                    //Delete location history
                    SmartphoneLocationHistoryDataTableAdapter smartphoneLocationHistoryAdap = new SmartphoneLocationHistoryDataTableAdapter(_eDatabaseType);
                    smartphoneLocationHistoryAdap.ConnectionString = _connectionString;

                    smartphoneLocationHistoryAdap.DeleteSmartphoneLocationHistoryBySmartphoneId(idList);

                    //Create the answer
                    return new StandardAnswerMessage(null, null, "DeleteSmartphone").XmlMessage;
                }
                else
                {
                    throw new Exception("Smartphone not found in database.");
                }
            }
            catch (Exception ex)
            {
                return new StandardAnswerMessage(null, null, "DeleteSmartphone", AnswerResult.NOk, new List<string>() { ex.Message }).XmlMessage;
            }
        }

        /// <summary>
        /// Updates the Smartphone GIS information.
        /// </summary>
        /// <param name="uniqueIdentifier">The unique identifier.</param>
        /// <param name="locationList">The location objects.</param>
        /// <returns></returns>
        public string UpdateSmartphoneGisInformation(string uniqueIdentifier, ILocationList locationList)
        {
            try
            {
                // Only the identifier is converted. The location objects are used as the caller
                // filled them, apart from the kind and the id set below.
                uniqueIdentifier = Convertor.TrimPhpDotNetUtf8(uniqueIdentifier);

                ((LocationList)locationList).SetKind(OutputType.Smartphone);

                SmartphoneTableAdapter smartphoneAdap = new SmartphoneTableAdapter(_eDatabaseType);
                smartphoneAdap.ConnectionString = _connectionString;

                List<Smartphone> smartphoneList = smartphoneAdap.GetSmartphoneListByUniqueIdentifier(uniqueIdentifier);

                if (smartphoneList != null && smartphoneList.Count > 0)
                {

                    // The first matching phone supplies the id that every GIS object is tied to
                    // through KindId.
                    Smartphone smartphone = smartphoneList[0];
                    foreach (GisInformationObject tempObject in ((LocationList)locationList).GisInformationObjects)
                    {
                        tempObject.KindId = smartphone.Id;
                    }


                    GisInformationTableAdapter adap = new GisInformationTableAdapter(_eDatabaseType);
                    adap.ConnectionString = _connectionString;

                    // The list that Update returns, not the input list, is what the answer reports
                    // back.
                    List<GisInformationObject> gisInformationObjectList = adap.Update(((LocationList)locationList).GisInformationObjects);

                    Message answerMsg = SmartphoneMessageLibrary.CreateUpdateSmartphoneGisInformationAnswer(null, null, gisInformationObjectList);

                    return answerMsg.XmlMessage;
                }
                else
                {
                    throw new Exception("Unique Identifier not found in database!");
                }



            }
            catch (Exception ex)
            {
                // The operation name in the failure answer is spelled "GISInformation", so callers
                // matching on names must use that exact form.
                return new StandardAnswerMessage(null, null, "UpdateSmartphoneGISInformation", AnswerResult.NOk, new List<string>() { ex.Message }).XmlMessage;
            }
        }

        /// <summary>
        /// Called to get a Smartphone in the database.
        /// </summary>
        /// <param name="uniqueIdentifier">The unique identifier.</param>
        /// <returns></returns>
        public string GetSmartphone(string uniqueIdentifier)
        {
            try
            {
                SmartphoneTableAdapter adap = new SmartphoneTableAdapter(_eDatabaseType);
                adap.ConnectionString = _connectionString;

                // A separate adapter reads each phone's group links. That makes one extra query
                // per smartphone returned.
                SmartphonesGroupsTableAdapter smartphoneGroupAdap = new SmartphonesGroupsTableAdapter(_eDatabaseType);

                smartphoneGroupAdap.ConnectionString = _connectionString;

                List<Smartphone> smartphoneList = adap.GetSmartphoneListByUniqueIdentifier(uniqueIdentifier);

                // Only null is treated as not found. An unknown identifier gives an empty list and
                // a success answer without phones.
                if (smartphoneList != null)
                {
                    foreach (Smartphone smartphone in smartphoneList)
                    {
                        List<int> groupIdList = smartphoneGroupAdap.GetGroupIdList(smartphone.Id);
                        smartphone.GroupIdList = groupIdList;
                    }

                    Message answerMsg = SmartphoneMessageLibrary.CreateGetSmartphoneAnswer(null, null, smartphoneList);

                    return answerMsg.XmlMessage;
                }
                else
                {
                    throw new Exception("Smartphone not found in database.");
                }
            }
            catch (Exception ex)
            {
                return new StandardAnswerMessage(null, null, "GetSmartphone", AnswerResult.NOk, new List<string>() { ex.Message }).XmlMessage;
            }
        }

        /// <summary>
        /// Creates the site Lis
        /// </summary>
        /// <returns></returns>
        public ISiteList CreateSiteList()
        {
            // The request methods cast the interface lists they receive to these concrete classes,
            // so lists made by these factories are the ones that pass those casts.
            ISiteList siteList = new SiteList();

            return siteList;
        }

        /// <summary>
        /// Creates the location Lis
        /// </summary>
        /// <returns></returns>
        public ILocationList CreateLocationList()
        {
            // UpdateSmartphoneGisInformation casts its argument to LocationList, and the object
            // returned here satisfies that cast.
            ILocationList locationList = new LocationList();

            return locationList;
        }

        /// <summary>
        /// Creates the siteSmartphoneList Lis
        /// </summary>
        /// <returns></returns>
        public ISiteSmartphoneList CreateSiteSmartphoneList()
        {
            // AddSiteSmartphoneList accepts only this concrete type, which this factory provides.
            ISiteSmartphoneList siteSmartphoneList = new SiteSmartphoneList();

            return siteSmartphoneList;
        }

        /// <summary>
        /// Creates the group siteSmartphoneList
        /// </summary>
        /// <returns></returns>
        public IGroupSmartphoneList CreateGroupSmartphoneList()
        {
            // AddGroupSmartphoneList accepts only this concrete type, which this factory provides.
            IGroupSmartphoneList groupSmartphoneList = new GroupSmartphoneList();

            return groupSmartphoneList;
        }

        /// <summary>
        /// Writes one history row per phone that has both coordinates, then trims each phone's
        /// history to the configured maximum. It runs on the caller's connection, so it shares that
        /// connection with the surrounding writes.
        /// </summary>
        private void UpdateSmartphoneLocationHistory(System.Data.Common.DbConnection dbConnection, System.Collections.Generic.List<Smartphone> smartphonesToAdd_Update)
        {
            //Insert/Update Location history
            AseConfigurationTableAdapter adapConfig = new AseConfigurationTableAdapter(_eDatabaseType);
            adapConfig.ConnectionString = _connectionString;

            SmartphoneLocationHistoryDataTableAdapter smartphoneLocationHistoryAdap = new SmartphoneLocationHistoryDataTableAdapter(_eDatabaseType);
            smartphoneLocationHistoryAdap.ConnectionString = _connectionString;

            // The configuration is read on the passed connection, and the smartphone settings,
            // including the history limit, are taken from it.
            var table = adapConfig.GetConfigSettings(dbConnection, null, null);
            SmartphoneConfigSettings config = adapConfig.GetSmartphoneConfigSettings(table);

            // A limit of zero or below turns history off: no rows are added and none are trimmed.
            if (config.MaxNumberOfLocationHistory > 0)
            {
                List<SmartphoneLocationHistory> toAddSmartphoneLocationHistoryList = new List<SmartphoneLocationHistory>();
                foreach (Smartphone tempSmartphone in smartphonesToAdd_Update)
                {
                    // Phones missing either coordinate are skipped. The stored time is
                    // LocationDateTime, which may be MinValue when no time was given.
                    if (tempSmartphone.Latitude.HasValue && tempSmartphone.Longitude.HasValue)
                    {
                        double lat = tempSmartphone.Latitude.Value;
                        double lon = tempSmartphone.Longitude.Value;

                        SmartphoneLocationHistory smartphoneLocationHistory = new SmartphoneLocationHistory(tempSmartphone.Id, lat, lon, tempSmartphone.LocationDateTime, 0);
                        toAddSmartphoneLocationHistoryList.Add(smartphoneLocationHistory);
                    }
                }

                if (toAddSmartphoneLocationHistoryList.Count > 0)
                {
                    smartphoneLocationHistoryAdap.Insert(toAddSmartphoneLocationHistoryList, dbConnection);
                    // Only phones that just received a row are re-read and trimmed. A phone
                    // without coordinates keeps its existing history untouched.
                    var ids = toAddSmartphoneLocationHistoryList.Select(item => item.SmartphoneId).ToList();
                    List<SmartphoneLocationHistory> smartphoneLocationHistoryList = smartphoneLocationHistoryAdap.GetSmartphoneListById(ids, dbConnection);

                    //Delete those location history that are above MaxNumberOfLocationHistory
                    if (smartphoneLocationHistoryList != null)
                    {
                        List<int> deleteIdList = new List<int>();
                        int prevSmartphoneId = -1;
                        int curCountIndex = 0;

                        // The count restarts whenever the smartphone id changes, so the rows of
                        // one phone are expected to arrive together. Within each run, the rows
                        // after the first MaxNumberOfLocationHistory are deleted. With a limit of
                        // 3 and rows 40, 41, 42 and 43 for phone 5, row 43 is deleted. If a
                        // phone's rows were split into two runs, each run would be counted on its
                        // own.
                        foreach (SmartphoneLocationHistory tempLocationHistory in smartphoneLocationHistoryList)
                        {
                            if (prevSmartphoneId != tempLocationHistory.SmartphoneId)
                            {
                                curCountIndex = 0;
                                prevSmartphoneId = tempLocationHistory.SmartphoneId;
                            }

                            curCountIndex++;

                            if (curCountIndex > config.MaxNumberOfLocationHistory)
                            {
                                deleteIdList.Add(tempLocationHistory.Id);
                            }
                        }

                        // This is called even when nothing exceeds the limit, in which case the id
                        // list is empty.
                        smartphoneLocationHistoryAdap.DeleteSmartphoneLocationHistoryById(deleteIdList, dbConnection);
                    }
                }
            }
        }

        #endregion Smartphone
    }
}
