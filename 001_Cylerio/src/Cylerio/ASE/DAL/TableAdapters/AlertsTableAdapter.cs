/*
 * Reads and writes rows of the alerts table through parameterized SQL built by the inherited
 * queryBuilder, and migrates that table's schema and stored data from older releases. The
 * constructor reads every column name once from a typed AlertsDataTable, so each statement follows
 * the dataset schema. An alert is inserted with its start state, then changed by the update
 * methods as outputs are sent. Methods taking a connection and transaction run inside the caller's
 * transaction, while the others open and dispose their own connection. Rows read back go through
 * CreateAlert, which picks the alert type from the stored XmlSource and adds status, times and
 * counters. The UpgradeTableTo methods are built to run in version order, since later ones read or
 * drop columns that earlier ones add.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using System.Text;
using System.Xml;
using System.Runtime.InteropServices;

namespace Cylerio.ASE.DAL.TableAdapters
{
    /// <summary>
    /// The alerts table adapter class.
    /// </summary>
    [ComVisible(false)]
    public class AlertsTableAdapter : DataTableAdapter<DataSetEAS.AlertsDataTable>
    {
        #region constants
        /// <summary>
        /// Combined smartphone counter columns, kept as literal names. UpgradeTableTo3_1_0_0 adds
        /// them as plain int columns, and UpgradeTableTo3_8_0_0 copies their values into the iPhone
        /// counters and then drops them. No query outside those two upgrades uses them.
        /// </summary>
        private const string NumberOfSendSmartphonesColumnName = "NumberOfSendSmartphones";
        private const string NumberOfErrorSmartphonesColumnName = "NumberOfErrorSmartphones";
        private const string NumberOfTotalSmartphonesColumnName = "NumberOfTotalSmartphones";

        /// <summary>
        /// Column names resolved in the constructor from the typed table. Every statement in this
        /// class, whether hand-written or built by queryBuilder, refers to columns through these
        /// fields, and parameters are named after them.
        /// </summary>
        private readonly string _xmlSourceColumnName;
        private readonly string _dateTimeStopColumnName;
        private readonly string _dateTimeStartColumnName;
        private readonly string _idColumnName;
        private readonly string _statusColumnName;
        private readonly string _numberOfSendEmailsColumnName;
        private readonly string _numberOfErrorEmailsColumnName;
        private readonly string _numberOfTotalEmailsColumnName;
        private readonly string _numberOfSendSmsesColumnName;
        private readonly string _numberOfErrorSmsesColumnName;
        private readonly string _numberOfTotalSmsesColumnName;
        private readonly string _numberOfSendSocialMediaColumnName;
        private readonly string _numberOfErrorSocialMediaColumnName;
        private readonly string _numberOfTotalSocialMediaColumnName;
        private readonly string _domainIdColumnName;
        private readonly string _messageIdColumnName;
        private readonly string _programColumnName;
        private readonly string _outputSmsColumnName;
        private readonly string _outputEmailColumnName;
        private readonly string _outputSmartphoneColumnName;
        private readonly string _gisInformationColumnName;
        private readonly string _smsAccountIdColumnName;
        private readonly string _smsAccountFromColumnName;

        /// <summary>
        /// Per-platform counters added by UpgradeTableTo3_8_0_0. They are set by the update methods
        /// and read by CreateAlert, which turns a NULL in any of them into 0, but
        /// InsertAndReturnIdQuery does not write them.
        /// </summary>
        private readonly string _numberOfSendIphonesColumnName;
        private readonly string _numberOfErrorIphonesColumnName;
        private readonly string _numberOfTotalIphonesColumnName;
        private readonly string _numberOfSendAndroidsColumnName;
        private readonly string _numberOfErrorAndroidsColumnName;
        private readonly string _numberOfTotalAndroidsColumnName;
        private readonly string _numberOfSendWindowsPhonesColumnName;
        private readonly string _numberOfErrorWindowsPhonesColumnName;
        private readonly string _numberOfTotalWindowsPhonesColumnName;
        private readonly string _numberOfSendWindowsAppsColumnName;
        private readonly string _numberOfErrorWindowsAppsColumnName;
        private readonly string _numberOfTotalWindowsAppsColumnName;

        #endregion

        #region Contructors

        /// <summary>
        /// Creates a throwaway AlertsDataTable only to read its column names; the table itself is
        /// not kept.
        /// </summary>
        public AlertsTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            var dataTable = new DataSetEAS.AlertsDataTable();
            _dateTimeStartColumnName = dataTable.Date_Time_StartColumn.ColumnName;
            _dateTimeStopColumnName = dataTable.Date_Time_StopColumn.ColumnName;
            _idColumnName = dataTable.IdColumn.ColumnName;
            _statusColumnName = dataTable.StatusColumn.ColumnName;
            _xmlSourceColumnName = dataTable.XmlSourceColumn.ColumnName;
            _numberOfSendEmailsColumnName = dataTable.NumberOfSendEmailsColumn.ColumnName;
            _numberOfErrorEmailsColumnName = dataTable.NumberOfErrorEmailsColumn.ColumnName;
            _numberOfTotalEmailsColumnName = dataTable.NumberOfTotalEmailsColumn.ColumnName;
            _numberOfSendSmsesColumnName = dataTable.NumberOfSendSmsesColumn.ColumnName;
            _numberOfErrorSmsesColumnName = dataTable.NumberOfErrorSmsesColumn.ColumnName;
            _numberOfTotalSmsesColumnName = dataTable.NumberOfTotalSmsesColumn.ColumnName;
            _numberOfSendSocialMediaColumnName = dataTable.NumberOfSendSocialMediaColumn.ColumnName;
            _numberOfErrorSocialMediaColumnName = dataTable.NumberOfErrorSocialMediaColumn.ColumnName;
            _numberOfTotalSocialMediaColumnName = dataTable.NumberOfTotalSocialMediaColumn.ColumnName;
            _domainIdColumnName = dataTable.DomainIdColumn.ColumnName;
            _messageIdColumnName = dataTable.MessageIdColumn.ColumnName;
            _programColumnName = dataTable.ProgramColumn.ColumnName;
            _outputSmsColumnName = dataTable.OutputSmsColumn.ColumnName;
            _outputEmailColumnName = dataTable.OutputEmailColumn.ColumnName;
            _outputSmartphoneColumnName = dataTable.OutputSmartphoneColumn.ColumnName;
            _gisInformationColumnName = dataTable.GisInformationColumn.ColumnName;
            _smsAccountIdColumnName = dataTable.SmsAccountIdColumn.ColumnName;
            _smsAccountFromColumnName = dataTable.SmsAccountFromColumn.ColumnName;
            _numberOfSendIphonesColumnName = dataTable.NumberOfSendIphonesColumn.ColumnName;
            _numberOfErrorIphonesColumnName = dataTable.NumberOfErrorIphonesColumn.ColumnName;
            _numberOfTotalIphonesColumnName = dataTable.NumberOfTotalIphonesColumn.ColumnName;
            _numberOfSendAndroidsColumnName = dataTable.NumberOfSendAndroidsColumn.ColumnName;
            _numberOfErrorAndroidsColumnName = dataTable.NumberOfErrorAndroidsColumn.ColumnName;
            _numberOfTotalAndroidsColumnName = dataTable.NumberOfTotalAndroidsColumn.ColumnName;
            _numberOfSendWindowsAppsColumnName = dataTable.NumberOfSendWindowsAppsColumn.ColumnName;
            _numberOfErrorWindowsAppsColumnName = dataTable.NumberOfErrorWindowsAppsColumn.ColumnName;
            _numberOfTotalWindowsAppsColumnName = dataTable.NumberOfTotalWindowsAppsColumn.ColumnName;
            _numberOfSendWindowsPhonesColumnName = dataTable.NumberOfSendWindowsPhonesColumn.ColumnName;
            _numberOfErrorWindowsPhonesColumnName = dataTable.NumberOfErrorWindowsPhonesColumn.ColumnName;
            _numberOfTotalWindowsPhonesColumnName = dataTable.NumberOfTotalWindowsPhonesColumn.ColumnName;

            KeepConnectionOpen = true;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Inserts an alert query (executes an insert query based on the values of the 
        /// information alert in the database table).
        /// </summary>
        /// <param name="alertMessageBase">The alert message info.</param>
        /// <returns>The alert id.</returns>
        public int? InsertAndReturnIdQuery(AlertMessageBase alertMessageBase)
        {
            // Only the AS and MS programs are accepted. Any other value throws ArgumentException
            // before a connection is opened, so nothing is written.
            if (alertMessageBase.Program != ProgramType.AS && alertMessageBase.Program != ProgramType.MS)
            {
                throw new ArgumentException(alertMessageBase.Program + " is not valid.");
            }
            // creates a connection to the database
            using (var dbConnection = CreateNewConnection(true))
            {
                // creates a new command
                DbCommand command = dbConnection.CreateCommand();
                // creates the insert query
                command.CommandText = queryBuilder.CreateInsertQueryWithParameters(tableName, new[]
                    {
                        _messageIdColumnName,
                        _statusColumnName,
                        _dateTimeStartColumnName,
                        _xmlSourceColumnName,
                        _numberOfSendEmailsColumnName,
                        _numberOfErrorEmailsColumnName,
                        _numberOfTotalEmailsColumnName,
                        _numberOfSendSmsesColumnName,
                        _numberOfErrorSmsesColumnName,
                        _numberOfTotalSmsesColumnName,
                        _domainIdColumnName,
                        _programColumnName,
                        _outputSmsColumnName,
                        _outputEmailColumnName,
                        _outputSmartphoneColumnName,
                        _gisInformationColumnName,
                        _smsAccountIdColumnName,
                        _smsAccountFromColumnName
                    });
                // creates the parameters
                CreateParameter(command, alertMessageBase.MessageId, "@" + _messageIdColumnName);
                // The status is stored as the string from GetStatusString, which CreateAlert maps
                // back through the literals Running, Completed and Failed. Each parameter is named
                // "@" plus the column it fills, one for each entry of the column list above.
                CreateParameter(command, AlertMessageBase.GetStatusString(alertMessageBase.Status), "@" + _statusColumnName);
                // The start time is stored as whole seconds since the Unix epoch through
                // DatabaseManager.DateTimeInSeconds, so a start 100.9 seconds after the epoch is
                // stored as 100.
                CreateParameter(command, DatabaseManager.DateTimeInSeconds(alertMessageBase.DateTimeStart), "@" + _dateTimeStartColumnName);
                CreateParameter(command, alertMessageBase.XmlSource, "@" + _xmlSourceColumnName);
                // email outputs
                CreateParameter(command, alertMessageBase.CountOfEmails.Send, "@" + _numberOfSendEmailsColumnName);
                // Each CountOfOutputs supplies the send, failed and total figures of one channel.
                // At insert time only the email and SMS channels are written; the platform and
                // social media counters are first set by the update methods.
                CreateParameter(command, alertMessageBase.CountOfEmails.Failed, "@" + _numberOfErrorEmailsColumnName);
                CreateParameter(command, alertMessageBase.CountOfEmails.Total, "@" + _numberOfTotalEmailsColumnName);
                // sms outputs
                CreateParameter(command, alertMessageBase.CountOfSms.Send, "@" + _numberOfSendSmsesColumnName);
                CreateParameter(command, alertMessageBase.CountOfSms.Failed, "@" + _numberOfErrorSmsesColumnName);
                CreateParameter(command, alertMessageBase.CountOfSms.Total, "@" + _numberOfTotalSmsesColumnName);

                CreateParameter(command, alertMessageBase.DomainId, "@" + _domainIdColumnName);
                // A program with no string form from ProgramTypeConvertor is stored as an empty
                // string rather than NULL.
                CreateParameter(command, ProgramTypeConvertor.ToString(alertMessageBase.Program) ?? "", "@" + _programColumnName);
                CreateParameter(command, alertMessageBase.OutputSms, "@" + _outputSmsColumnName);
                CreateParameter(command, alertMessageBase.OutputEmail, "@" + _outputEmailColumnName);
                CreateParameter(command, alertMessageBase.OutputSmartphone, "@" + _outputSmartphoneColumnName);
                CreateParameter(command, alertMessageBase.GisItemXml, "@" + _gisInformationColumnName);
                CreateParameter(command, alertMessageBase.SmsAccountId, "@" + _smsAccountIdColumnName);
                // The SMS account id and sender are written only by this insert; no update method
                // in this class changes them afterwards.
                CreateParameter(command, alertMessageBase.SmsAccountFrom, "@" + _smsAccountFromColumnName);
                // execute insert command
                return InsertAndReturnId(command, dbConnection);
            }
        }

        /// <summary>
        /// Updates an alert query (executes an update query based on the values of the 
        /// information alert in the database table).
        /// Sets all columns..
        /// </summary>
        /// <param name="alertMessageBase">The alert message info.</param>
        /// <returns>The number of the affected rows.</returns>
        public int UpdateQuery(AlertMessageBase alertMessageBase)
        {
            // Runs the full update on a new connection with no transaction. The connection is
            // disposed when the update returns or throws.
            using (var dbConnection = CreateNewConnection(true))
            {
                return UpdateQuery_(alertMessageBase, dbConnection, null);
            }
        }
		
        /// <summary>
        /// Overwrites the status, the stop time, every send, failed and total counter, the three
        /// outputs and the GIS XML of the row whose Id equals alertMessageBase.Id. The message id,
        /// start time, XmlSource, domain, program and SMS account columns are left as they are.
        /// Returns the affected row count, which is 0 when no row has that Id.
        /// </summary>
        private int UpdateQuery_(AlertMessageBase alertMessageBase, DbConnection dbConnection, DbTransaction transaction)
        {
            // creates a new command
            DbCommand command = dbConnection.CreateCommand();
            // set the transaction if any
            if (transaction != null)
            {
                // A command on a connection with a pending transaction has to join that
                // transaction; without this, the caller's transaction would not cover the update.
                command.Transaction = transaction;
            }
            // creates the condition
            string condition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName, null);
            // creates the query
            command.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName, new[]
                    {
                        _statusColumnName,
                        _dateTimeStopColumnName,
                        _numberOfSendEmailsColumnName,
                        _numberOfErrorEmailsColumnName,
                        _numberOfTotalEmailsColumnName,
                        _numberOfSendSmsesColumnName,
                        _numberOfErrorSmsesColumnName,
                        _numberOfTotalSmsesColumnName,
                        _numberOfSendIphonesColumnName,
                        _numberOfErrorIphonesColumnName,
                        _numberOfTotalIphonesColumnName,
                        _numberOfSendAndroidsColumnName,
                        _numberOfErrorAndroidsColumnName,
                        _numberOfTotalAndroidsColumnName,
                        _numberOfSendWindowsAppsColumnName,
                        _numberOfErrorWindowsAppsColumnName,
                        _numberOfTotalWindowsAppsColumnName,
                        _numberOfSendWindowsPhonesColumnName,
                        _numberOfErrorWindowsPhonesColumnName,
                        _numberOfTotalWindowsPhonesColumnName,
                        _numberOfSendSocialMediaColumnName,
                        _numberOfErrorSocialMediaColumnName,
                        _numberOfTotalSocialMediaColumnName,
                        _outputEmailColumnName,
                        _outputSmsColumnName,
                        _outputSmartphoneColumnName,
                        _gisInformationColumnName,
                    },
                condition);
            // creates the parameters
            CreateParameter(command, AlertMessageBase.GetStatusString(alertMessageBase.Status) ?? "", "@" + _statusColumnName);
            // The stop time is stored in epoch seconds, the same form the insert uses for the
            // start time.
            CreateParameter(command, DatabaseManager.DateTimeInSeconds(alertMessageBase.DateTimeStop), "@" + _dateTimeStopColumnName);
            // email outputs
            CreateParameter(command, alertMessageBase.CountOfEmails.Send, "@" + _numberOfSendEmailsColumnName);
            CreateParameter(command, alertMessageBase.CountOfEmails.Failed, "@" + _numberOfErrorEmailsColumnName);
            CreateParameter(command, alertMessageBase.CountOfEmails.Total, "@" + _numberOfTotalEmailsColumnName);
            // sms outputs
            CreateParameter(command, alertMessageBase.CountOfSms.Send, "@" + _numberOfSendSmsesColumnName);
            CreateParameter(command, alertMessageBase.CountOfSms.Failed, "@" + _numberOfErrorSmsesColumnName);
            CreateParameter(command, alertMessageBase.CountOfSms.Total, "@" + _numberOfTotalSmsesColumnName);
            // iPhone outputs
            CreateParameter(command, alertMessageBase.CountOfIphones.Send, "@" + _numberOfSendIphonesColumnName);
            CreateParameter(command, alertMessageBase.CountOfIphones.Failed, "@" + _numberOfErrorIphonesColumnName);
            CreateParameter(command, alertMessageBase.CountOfIphones.Total, "@" + _numberOfTotalIphonesColumnName);
            // Android outputs
            CreateParameter(command, alertMessageBase.CountOfAndroids.Send, "@" + _numberOfSendAndroidsColumnName);
            CreateParameter(command, alertMessageBase.CountOfAndroids.Failed, "@" + _numberOfErrorAndroidsColumnName);
            CreateParameter(command, alertMessageBase.CountOfAndroids.Total, "@" + _numberOfTotalAndroidsColumnName);
            //WindowsApps outputs
            CreateParameter(command, alertMessageBase.CountOfWindowsApps.Send, "@" + _numberOfSendWindowsAppsColumnName);
            CreateParameter(command, alertMessageBase.CountOfWindowsApps.Failed, "@" + _numberOfErrorWindowsAppsColumnName);
            CreateParameter(command, alertMessageBase.CountOfWindowsApps.Total, "@" + _numberOfTotalWindowsAppsColumnName);
            //WindowsPhones outputs
            CreateParameter(command, alertMessageBase.CountOfWindowsPhones.Send, "@" + _numberOfSendWindowsPhonesColumnName);
            CreateParameter(command, alertMessageBase.CountOfWindowsPhones.Failed, "@" + _numberOfErrorWindowsPhonesColumnName);
            CreateParameter(command, alertMessageBase.CountOfWindowsPhones.Total, "@" + _numberOfTotalWindowsPhonesColumnName);
            // social media
            CreateParameter(command, alertMessageBase.CountOfSocialMedia.Send, "@" + _numberOfSendSocialMediaColumnName);
            CreateParameter(command, alertMessageBase.CountOfSocialMedia.Failed, "@" + _numberOfErrorSocialMediaColumnName);
            CreateParameter(command, alertMessageBase.CountOfSocialMedia.Total, "@" + _numberOfTotalSocialMediaColumnName);
            //others
            CreateParameter(command, alertMessageBase.OutputEmail ?? "", "@" + _outputEmailColumnName);
            CreateParameter(command, alertMessageBase.OutputSms ?? "", "@" + _outputSmsColumnName);
            CreateParameter(command, alertMessageBase.OutputSmartphone ?? "", "@" + _outputSmartphoneColumnName);
            CreateParameter(command, alertMessageBase.GisItemXml, "@" + _gisInformationColumnName);
            // id column
            CreateParameter(command, alertMessageBase.Id, "@" + _idColumnName);
            // execute
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Updates the totals and the GIS information of an alert (executes an update query based on the values of the 
        /// information alert in the database table).
        /// </summary>
        /// <param name="alertMessageBase">The alert message info.</param>
        /// <param name="dbConnection"></param>
        /// <param name="transaction"></param>
        /// <returns>The number of the affected rows.</returns>
        public int UpdateQueryTotalsAndGisInformation(AlertMessageBase alertMessageBase, DbConnection dbConnection,
                                                      DbTransaction transaction)
        {
            // creates a new command
            DbCommand command = dbConnection.CreateCommand();
            // set the transaction if any
            if (transaction != null)
            {
                // Same transaction handling as UpdateQuery_. The caller keeps ownership of both
                // the connection and the transaction and must commit or dispose them.
                command.Transaction = transaction;
            }
            // creates the condition
            string condition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName, null);
            // creates the query
            command.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName, new[]
                    {
                        _numberOfTotalEmailsColumnName, 
                        _numberOfTotalSmsesColumnName,
                        _numberOfTotalIphonesColumnName, 
                        _numberOfTotalAndroidsColumnName,
                        _numberOfTotalWindowsAppsColumnName,
                        _numberOfTotalWindowsPhonesColumnName,
                        _numberOfTotalSocialMediaColumnName,
                        _gisInformationColumnName
                    },
                condition);
            // creates the parameters
            // email outputs
            CreateParameter(command, alertMessageBase.CountOfEmails.Total, "@" + _numberOfTotalEmailsColumnName);
            // sms outputs
            CreateParameter(command, alertMessageBase.CountOfSms.Total, "@" + _numberOfTotalSmsesColumnName);
            // smartphone outputs
            CreateParameter(command, alertMessageBase.CountOfIphones.Total, "@" + _numberOfTotalIphonesColumnName);
            // Only the Total counters and the GIS XML are set. The Send and Failed columns are not
            // in the SET list, so counts already added by UpdateCountsQuery are kept.
            CreateParameter(command, alertMessageBase.CountOfAndroids.Total, "@" + _numberOfTotalAndroidsColumnName);
            CreateParameter(command, alertMessageBase.CountOfWindowsApps.Total, "@" + _numberOfTotalWindowsAppsColumnName);
            CreateParameter(command, alertMessageBase.CountOfWindowsPhones.Total, "@" + _numberOfTotalWindowsPhonesColumnName);
            //social media
            CreateParameter(command, alertMessageBase.CountOfSocialMedia.Total, "@" + _numberOfTotalSocialMediaColumnName);

            // gis
            CreateParameter(command, alertMessageBase.GisItemXml, "@" + _gisInformationColumnName);

            // id column
            CreateParameter(command, alertMessageBase.Id, "@" + _idColumnName);

            // execute
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Updates the counts query (executes an update query in database table to 
        /// update the amount of sent items and the number of errors).
        /// </summary>
        /// <param name="numberOfSendItems">The number of sent items.</param>
        /// <param name="numberOfFailedItems">The number of errors.</param>
        /// <param name="alertId">The id for which the update must execute.</param>
        /// <param name="outputType">type of output</param>
        /// <returns>The number of the affected rows.</returns>
        public int UpdateCountsQuery(int numberOfSendItems, int numberOfFailedItems, int alertId, OutputType outputType)
        {
            // Maps the output type to its send and error column pair. Smartphone and any type not
            // listed here reach the final else and return -1 without opening a connection, a value
            // callers can tell apart from 0 affected rows.
            string columnNameSend, columnNameError;
            if (outputType == OutputType.Email)
            {
                columnNameSend = _numberOfSendEmailsColumnName;
                columnNameError = _numberOfErrorEmailsColumnName;
            }
            else if (outputType == OutputType.Sms)
            {
                columnNameSend = _numberOfSendSmsesColumnName;
                columnNameError = _numberOfErrorSmsesColumnName;
            }
            else if (outputType == OutputType.Iphone)
            {
                columnNameSend = _numberOfSendIphonesColumnName;
                columnNameError = _numberOfErrorIphonesColumnName;
            }
            else if (outputType == OutputType.Android)
            {
                columnNameSend = _numberOfSendAndroidsColumnName;
                columnNameError = _numberOfErrorAndroidsColumnName;
            }
            else if (outputType == OutputType.WindowsApp)
            {
                columnNameSend = _numberOfSendWindowsAppsColumnName;
                columnNameError = _numberOfErrorWindowsAppsColumnName;
            }
            else if (outputType == OutputType.WindowsPhone)
            {
                columnNameSend = _numberOfSendWindowsPhonesColumnName;
                columnNameError = _numberOfErrorWindowsPhonesColumnName;
            }
            else if(outputType == OutputType.SocialMediaAccount)
            {
                columnNameSend = _numberOfSendSocialMediaColumnName;
                columnNameError = _numberOfErrorSocialMediaColumnName;
            }
            else
            {
                return -1;
            }
            // create connection
            using (var dbConnection = CreateNewConnection(true))
            {
                // create command
                DbCommand command = dbConnection.CreateCommand();
                // create the query
                string strCommand = string.Format("UPDATE {0} SET {1} = {1}+@{1}, {2} = {2}+@{2}", 
                    tableName, columnNameSend, columnNameError);
                // The SET clause adds the given numbers to the stored values instead of replacing
                // them: with 10 sent and 2 errors stored, numberOfSendItems 3 and
                // numberOfFailedItems 1 leave 13 and 3. Under standard SQL a column holding NULL
                // stays NULL after the addition.
                string condition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName,null);
                command.CommandText = strCommand + " " + condition + ";";

                // create parameters
                CreateParameter(command, numberOfSendItems, "@" + columnNameSend);
                CreateParameter(command, numberOfFailedItems, "@" + columnNameError);
                CreateParameter(command, alertId, "@" + _idColumnName);
                // execute
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Updates the status and the time stop query (executes an update query based on the values of the 
        /// information alert in the database table to update the status 
        /// and time stop columns).
        /// </summary>
        /// <param name="alertMessageBase">The alert message info.</param>
        /// <returns>The number of the affected rows.</returns>
        public int UpdateStatusAndTimeStopQuery(AlertMessageBase alertMessageBase)
        {
            // The extra AND NOT status = @status makes the statement match only when the status
            // actually changes. A repeated call with the same status therefore returns 0 and keeps
            // the stop time written first. One @status parameter serves both places, and under
            // standard SQL a row whose status is NULL does not match.
            using (var dbConnection = CreateNewConnection(true))
            {
                // creates a new command
                DbCommand command = dbConnection.CreateCommand();
                // creates the query
                string strCommand = string.Format("UPDATE {0} SET {1} = @{1}, {2} = @{2} WHERE {3} = @{3} AND NOT {1} = @{1};",
                    tableName,
                    _statusColumnName,
                    _dateTimeStopColumnName,
                    _idColumnName);
                command.CommandText = strCommand;
                // creates the parameters
                CreateParameter(command, AlertMessageBase.GetStatusString(alertMessageBase.Status) ?? "", "@" + _statusColumnName);
                CreateParameter(command, DatabaseManager.DateTimeInSeconds(alertMessageBase.DateTimeStop), "@" + _dateTimeStopColumnName);
                CreateParameter(command, alertMessageBase.Id, "@" + _idColumnName);
                // execute
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Updates the status column.
        /// </summary>
        /// <param name="alertMessageBase">The alert message info.</param>
        /// <returns>The number of the affected rows.</returns>
        public int UpdateStatus(AlertMessageBase alertMessageBase)
        {
            // Sets only the status, with no check against the current value, and leaves the stop
            // time untouched.
            using (var dbConnection = CreateNewConnection(true))
            {
                // creates a new command
                DbCommand command = dbConnection.CreateCommand();
                // creates the query
                string strCommand = string.Format("UPDATE {0} SET {1} = @{1} WHERE {2} = @{2};",
                    tableName,
                    _statusColumnName,
                    _idColumnName);
                command.CommandText = strCommand;
                // creates the parameters
                CreateParameter(command, AlertMessageBase.GetStatusString(alertMessageBase.Status) ?? "", "@" + _statusColumnName);
                CreateParameter(command, alertMessageBase.Id, "@" + _idColumnName);
                // execute
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Gets the alert by message id.
        /// </summary>
        /// <param name="messageId">The message id.</param>
        /// <returns>The founded alert.</returns>
        public AlertMessageBase GetAlertByMessageId_(string messageId)
        {
            // Wraps GetAlertByMessageId with its own connection and no transaction; the connection
            // is disposed when the lookup returns.
            using (var dbConnection = CreateNewConnection(true))
            {
                return GetAlertByMessageId(messageId, dbConnection, null);
            }
        }
        /// <summary>
        /// Gets the alert by message id.
        /// </summary>
        /// <param name="messageId">The message id.</param>
        /// <param name="connection"></param>
        /// <param name="transaction"></param>
        /// <returns>The founded alert.</returns>
        public AlertMessageBase GetAlertByMessageId(string messageId, DbConnection connection, DbTransaction transaction)
        {
            // creates a new dataset table
            var dataTable = new DataSetEAS.AlertsDataTable();
            // create command
            DbCommand command = connection.CreateCommand();
            // A null transaction leaves the command outside any transaction, so this assignment
            // needs no null check.
            command.Transaction = transaction;
            // creates the condition
            string condition = queryBuilder.CreateEqualsConditionWithParameter(_messageIdColumnName, null);
            // creates the query
            string commandText = queryBuilder.CreateSelectQuery(null, tableName, condition);
            // set command
            command.CommandText = commandText;
            // set fill parameters
            CreateParameters(command, new KeyValuePair<DataColumn, object>(dataTable.MessageIdColumn, messageId));
            // fill the data
            using (var dataAdapter = CreateDataAdapter())
            {
                // The data adapter fills the typed table, so the rows come back as AlertsRow with
                // the typed accessors that CreateAlert reads.
                dataAdapter.SelectCommand = command;
                dataAdapter.Fill(dataTable);
            }
            // Returns from the first row. CreateTable puts a unique constraint on the message id
            // column, so at most one row matches there. A null from CreateAlert is returned as is,
            // and no matching row gives null.
            if (dataTable.Rows != null && dataTable.Rows.Count > 0)
            {
                foreach (DataSetEAS.AlertsRow row in dataTable.Rows)
                {
                    return CreateAlert(row);
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the alert.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>The founded alert.</returns>
        public AlertMessageBase GetAlert(int id)
        {
            // Looks up by the numeric Id column, not by message id. The result stays null when no
            // row matches or when CreateAlert fails.
            var dataTable = new DataSetEAS.AlertsDataTable();
            AlertMessageBase alert = null;
            using (var dbConnection = CreateNewConnection(true))
            {
                // create command
                DbCommand command = dbConnection.CreateCommand();
                // creates the condition
                string condition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName, null);
                // creates the query
                string commandText = queryBuilder.CreateSelectQuery(null, tableName, condition);
                // set command
                command.CommandText = commandText;
                // set fill parameters
                CreateParameter(command, id, "@" + _idColumnName);
                // fill the data
                using (var dataAdapter = CreateDataAdapter())
                {
                    dataAdapter.SelectCommand = command;
                    dataAdapter.Fill(dataTable);
                }
                if (dataTable.Rows != null && dataTable.Rows.Count > 0)
                {
                    foreach (DataSetEAS.AlertsRow row in dataTable.Rows)
                    {
                        // Each row overwrites alert, so if more than one row matched, the last one
                        // read would be returned.
                        alert = CreateAlert(row);
                    }
                }
                return alert;
            }
        }

        /// <summary>
        /// Gets the incomplete alerts.
        /// </summary>
        /// <returns>The incompleted alerts.</returns>
        public List<AlertMessageBase> GetIncompleteAlerts()
        {
            // Collects every alert whose status is not the string Completed, which includes
            // Running, Failed and any other stored value. Under standard SQL, NOT (status =
            // 'Completed') is unknown for a NULL status, so such rows are not returned. Returns an
            // empty list, never null, when nothing matches.
            var dataTable = new DataSetEAS.AlertsDataTable();
            var incompleteAlerts = new List<AlertMessageBase>();
            using (var dbConnection = CreateNewConnection(true))
            {
                // create command
                DbCommand command = dbConnection.CreateCommand();
                // creates the query
                string commandText = string.Format("SELECT * FROM {0} WHERE NOT {1}=@{1}", tableName, _statusColumnName);
                // set command
                command.CommandText = commandText;
                // set fill parameters
                CreateParameter(command, "Completed", "@" + _statusColumnName);
                // fill the data
                using (var dataAdapter = CreateDataAdapter())
                {
                    dataAdapter.SelectCommand = command;
                    dataAdapter.Fill(dataTable);
                }
                if (dataTable.Rows != null && dataTable.Rows.Count > 0)
                {
                    foreach (DataSetEAS.AlertsRow row in dataTable.Rows)
                    {
                        AlertMessageBase alert = CreateAlert(row);
                        // A row whose XmlSource cannot be turned into an alert comes back as null
                        // from CreateAlert and is left out instead of ending the scan.
                        if (alert != null)
                        {
                            incompleteAlerts.Add(alert);
                        }
                    }
                }
            }
            return incompleteAlerts;
        }

        /// <summary>
        /// gets the alert output
        /// </summary>
        /// <param name="id">id of output</param>
        /// <param name="outputType"></param>
        /// <returns></returns>
        public string GetAlertOutput(string id, OutputType outputType)
        {
            // Returns one output column of the alert whose message id equals id, with the column
            // chosen by output type. The id is matched against the message id column, not the
            // numeric Id. Returns null when no row matches or the stored value is NULL.
            var dataTable = new DataTable();
            using (var dbConnection = CreateNewConnection(true))
            {
                // create command
                DbCommand command = dbConnection.CreateCommand();
                // creates the condition
                string condition = queryBuilder.CreateEqualsConditionWithParameter(_messageIdColumnName, null);
                // Sms reads the SMS output, the smartphone types the smartphone output, any other
                // type the email output.
                string columnName = outputType == OutputType.Sms ? _outputSmsColumnName : _outputEmailColumnName;
                // This check runs after the SMS/email choice and replaces it, so Iphone, Android,
                // WindowsPhone, WindowsApp and Smartphone all read the single smartphone output
                // column.
                if (outputType == OutputType.Smartphone || outputType == OutputType.Iphone || outputType == OutputType.Android
                    || outputType == OutputType.WindowsPhone || outputType == OutputType.WindowsApp)
                    columnName = _outputSmartphoneColumnName;
                // creates the query
                string strCommand = queryBuilder.CreateSelectQuery(new[] { columnName }, tableName, condition);
                // set command
                command.CommandText = strCommand;
                // create dataset
                var currentDataSet = new DataSetEAS.AlertsDataTable();
                // set fill parameters
                CreateParameters(command, new KeyValuePair<DataColumn, object>(currentDataSet.MessageIdColumn, id));
                // fill data set
                using (var dataAdapter = CreateDataAdapter())
                {
                    dataAdapter.SelectCommand = command;
                    dataAdapter.Fill(dataTable);
                }
                // Only the first row is read, and the as string cast turns a DBNull value into
                // null.
                foreach (DataRow row in dataTable.Rows)
                {
                    return row[columnName] as string;
                }
            }
            return null;
        }
        #endregion

        #region Create Tables

        /// <summary>
        /// Builds the alerts table through the base CreateTable and adds a unique constraint on the
        /// message id column. GetAlertByMessageId relies on that constraint to find at most one
        /// row.
        /// </summary>
        public override bool CreateTable(DbConnection dbConnection)
        {
            // create the unique constraint name
            string ucName = null;
            // On MSSQL the constraint name carries an Alerts_ prefix, because constraint names
            // there must be unique within the schema rather than within the table. With a message
            // id column named M, the name is uc_Alerts_M on MSSQL and uc_M on every other type.
            if (databaseType == DatabaseType.MSSQL)
            {
                ucName = "Alerts_";
            }
            string uniqueConstraintName = "uc_" + ucName + _messageIdColumnName;
            // create the constraints
            string checkStatusQuery = queryBuilder.CreateUniqueConstraintQuery(
                uniqueConstraintName,
                new[] { _messageIdColumnName });
            // create the table call base with the constraints
            return base.CreateTable(new[] { checkStatusQuery }, dbConnection);
        }
        #endregion

        #region Upgrade
        /// <summary>
        /// Upgrade the table to 1.1.0.
        /// </summary>
        /// <returns>True if the upgrade has successfully be done, otherwise false.</returns>
        public bool UpgradeTableTo1_1_0_0()
        {
            // Redefines the Id column from the current dataset definition: MySQL modifies the
            // existing column, while every other database type adds it. Any exception is logged
            // and turns into a false result.
            try
            {
                using (var dbConnection = CreateNewConnection(true))
                {
                    // creates a new command
                    DbCommand command = dbConnection.CreateCommand();
                    // creates a new data set
                    var dataTable = new DataSetEAS.AlertsDataTable();
                    string userColumn = queryBuilder.CreateColumn(dataTable.IdColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, userColumn, databaseType == DatabaseType.MySQL ? AlterTableType.Modify : AlterTableType.Add);
                    command.ExecuteNonQuery();
                }
                // Reached only after the ALTER statement has run without throwing.
                return true;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return false;
        }

        /// <summary>
        /// Upgrade the table to 2.0.0.
        /// </summary>
        /// <returns>True if the upgrade has successfully be done, otherwise false.</returns>
        public bool UpgradeTableTo2_0_0_0()
        {
            try
            {
                // All changes run only on MySQL. For any other database type the method skips
                // straight to the final return false without touching the table.
                if (databaseType == DatabaseType.MySQL)
                {
                    using (var dbConnection = CreateNewConnection(true))
                    {
                        // creates a new command
                        DbCommand command = dbConnection.CreateCommand();
                        // creates a new data set
                        var dataTable = new global::Cylerio.ASE.DAL.DataSetEAS.AlertsDataTable();
                        // Status, AdditionalInformation and XmlSource are each re-declared with
                        // Modify, one statement per column, on the same connection; true is
                        // returned only after all three succeed.
                        string messagecolumn = queryBuilder.CreateColumn(dataTable.StatusColumn);
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, messagecolumn, AlterTableType.Modify);
                        command.ExecuteNonQuery();

                        // The AdditionalInformation definition is taken from the 3.0.1 typed
                        // dataset rather than DataSetEAS; UpgradeTableTo3_8_0_0 later drops this
                        // column by name.
                        DataSetEAS_3_0_1.AlertsDataTable dataTable32 = new DataSetEAS_3_0_1.AlertsDataTable();
                        command = dbConnection.CreateCommand();
                        // set message column to modify to text
                        messagecolumn = queryBuilder.CreateColumn(dataTable32.AdditionalInformationColumn);
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, messagecolumn, AlterTableType.Modify);
                        command.ExecuteNonQuery();
                        command = dbConnection.CreateCommand();
                        // set message column to modify to text
                        messagecolumn = queryBuilder.CreateColumn(dataTable.XmlSourceColumn);
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, messagecolumn, AlterTableType.Modify);
                        command.ExecuteNonQuery();
                        return true;
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return false;
        }

        /// <summary>
        /// Upgrade the table to 3.0.0.
        /// </summary>
        /// <param name="domainId">Id to set as default for all existing rows. Probably 0.</param>
        /// <returns>True if the upgrade has successfully be done, otherwise false.</returns>
        public bool UpgradeTableTo3_0_0_0(int domainId)
        {
            try
            {
                // Adds the domain id column, then writes domainId into the rows already in the
                // table.
                using (var dbConnection = CreateNewConnection(true))
                {
                    // creates a new command
                    DbCommand command = dbConnection.CreateCommand();
                    var dataTable = new DataSetEAS.AlertsDataTable();
                    // add the domain column
                    string domainColumn = queryBuilder.CreateColumn(dataTable.DomainIdColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, domainColumn, AlterTableType.Add);
                    command.ExecuteNonQuery();
                    command = dbConnection.CreateCommand();
                    // No condition is passed to this update, unlike the other update calls in this
                    // class, so every existing row receives domainId. The value is bound through
                    // the DomainIdColumn definition by CreateAndAddParameter.
                    command.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName,new []
                                {
                                    new KeyValuePair<string, string>(_domainIdColumnName, null) 
                                });
                    CreateAndAddParameter(command, dataTable.DomainIdColumn, domainId);
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return false;
        }

        /// <summary>
        /// Upgrade the table to 3.0.1.
        /// </summary>
        /// <returns>True if the upgrade has successfully be done, otherwise false.</returns>
        public bool UpgradeTableTo3_0_1_0()
        {
            // Rebuilds the table. It reads every row into memory, drops the table, recreates it
            // from the 3.0.1 dataset with the message id unique constraint, and then inserts the
            // saved rows one by one. All of this runs on one connection without a transaction, so
            // a failure after the drop ends with the table holding only the rows inserted before
            // it.
            try
            {
                using (var dbConnection = CreateNewConnection(true))
                {
                    // creates a new command
                    DbCommand command = dbConnection.CreateCommand();
                    //get old data
                    var dataTable = new DataTable();
                    // A SELECT of all columns with no condition, so the whole old table is held in
                    // one untyped DataTable.
                    string cmd = queryBuilder.CreateSelectQuery(null, tableName);
                    command.CommandText = cmd;
                    using (var dataAdapter = CreateDataAdapter())
                    {
                        dataAdapter.SelectCommand = command;
                        dataAdapter.Fill(dataTable);
                    }
                    // drop table
                    command = dbConnection.CreateCommand();
                    command.CommandText = queryBuilder.CreateDropTableQuery(tableName);
                    command.ExecuteNonQuery();
                    // create the unique constraint name
                    string ucName = null;
                    // Same constraint naming as CreateTable: uc_Alerts_ plus the message id column
                    // on MSSQL, and uc_ plus the column elsewhere.
                    if (databaseType == DatabaseType.MSSQL)
                    {
                        ucName = "Alerts_";
                    }
                    string uniqueConstraintName = "uc_" + ucName + _messageIdColumnName;
                    // create the constraints
                    string checkStatusQuery = queryBuilder.CreateUniqueConstraintQuery(
                        uniqueConstraintName,
                        new[] { _messageIdColumnName });
                    var dataTableNew = new DataSetEAS_3_0_1.AlertsDataTable();
                    // Uses the CreateTable overload that takes an explicit table definition, so
                    // the recreated layout is the 3.0.1 one rather than the current DataSetEAS
                    // one.
                    CreateTable(new[] { checkStatusQuery }, dataTableNew, dbConnection);
                    foreach (DataRow row in dataTable.Rows)
                    {
                        // The old Id value is read as a string and written to the message id
                        // column below; a value that is not a string becomes null.
                        string id = row[_idColumnName] as string;
                        string status = row[_statusColumnName] as string;
                        string timestop = row[_dateTimeStopColumnName] as string;
                        DateTime dateTimeStop;
                        // When invariant-culture parsing fails, TryParse sets the out value to
                        // DateTime.MinValue, and that value is what gets inserted.
                        DateTime.TryParse(timestop, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTimeStop);
                        timestop = row[_dateTimeStartColumnName] as string;
                        DateTime dateTimeStart;
                        DateTime.TryParse(timestop, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTimeStart);
                        string xmlSource = row[_xmlSourceColumnName] as string;
                        // The counters are unboxed straight to int. A NULL or non-int value
                        // throws, and the outer catch then logs it and returns false for the whole
                        // upgrade.
                        int numberOfErrorEmails = (int)row[_numberOfErrorEmailsColumnName];
                        int numberOfErrorSmses = (int)row[_numberOfErrorSmsesColumnName];
                        int numberOfSendEmails = (int)row[_numberOfSendEmailsColumnName];
                        int numberOfSendSmses = (int)row[_numberOfSendSmsesColumnName];
                        int numberOfTotalEmails = (int)row[_numberOfTotalEmailsColumnName];
                        int numberOfTotalSmses = (int)row[_numberOfTotalSmsesColumnName];
                        // Rows without a domain are re-inserted with -1.
                        int domainId = -1;
                        if (!row.IsNull(_domainIdColumnName))
                        {
                            domainId = (int)row[_domainIdColumnName];
                        }
                        command = dbConnection.CreateCommand();
                        command.CommandText = queryBuilder.CreateInsertQueryWithParameters(tableName, new[]
                        {
                            _messageIdColumnName,
                            _statusColumnName,
                            _dateTimeStartColumnName,
                            _dateTimeStopColumnName,
                            _xmlSourceColumnName,
                            _numberOfSendEmailsColumnName,
                            _numberOfErrorEmailsColumnName,
                            _numberOfTotalEmailsColumnName,
                            _numberOfSendSmsesColumnName,
                            _numberOfErrorSmsesColumnName,
                            _numberOfTotalSmsesColumnName,
                            _domainIdColumnName,
                            _programColumnName
                        });
                        // creates the parameters
                        CreateParameter(command, id, "@" + _messageIdColumnName);
                        CreateParameter(command, status, "@" + _statusColumnName);
                        CreateParameter(command, dateTimeStart, "@" + _dateTimeStartColumnName);
                        CreateParameter(command, dateTimeStop, "@" + _dateTimeStopColumnName);
                        CreateParameter(command, xmlSource, "@" + _xmlSourceColumnName);
                        CreateParameter(command, numberOfSendEmails, "@" + _numberOfSendEmailsColumnName);
                        CreateParameter(command, numberOfErrorEmails, "@" + _numberOfErrorEmailsColumnName);
                        CreateParameter(command, numberOfTotalEmails, "@" + _numberOfTotalEmailsColumnName);
                        CreateParameter(command, numberOfSendSmses, "@" + _numberOfSendSmsesColumnName);
                        CreateParameter(command, numberOfErrorSmses, "@" + _numberOfErrorSmsesColumnName);
                        CreateParameter(command, numberOfTotalSmses, "@" + _numberOfTotalSmsesColumnName);
                        CreateParameter(command, domainId, "@" + _domainIdColumnName);
                        // Every re-inserted row is marked with the AS program.
                        CreateParameter(command, "AS", "@" + _programColumnName);
                        // ExecuteNonQuery the insert command
                        command.ExecuteNonQuery();
                    }
                }
                return true;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return false;
        }

        /// <summary>
        /// Reads the whole table into a 3.0.1 typed table. Errors are logged rather than thrown,
        /// and the table is returned anyway, so callers get an empty or partly filled table instead
        /// of null.
        /// </summary>
        internal DataSetEAS_3_0_1.AlertsDataTable GetAlerts()
        {
            var dataTable = new DataSetEAS_3_0_1.AlertsDataTable();
            try
            {
                using (var dbConnection = CreateNewConnection(true))
                {
                    // create command
                    DbCommand command = dbConnection.CreateCommand();
                    // creates the query
                    string commandText = queryBuilder.CreateSelectQuery(null, tableName, null);
                    // set command
                    command.CommandText = commandText;
                    // fill the data
                    using (var dataAdapter = CreateDataAdapter())
                    {
                        dataAdapter.SelectCommand = command;
                        dataAdapter.Fill(dataTable);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return dataTable;
        }

        /// <summary>
        /// Upgrade the alerts table to version 3.1.0.
        /// </summary>
        /// <returns>True if the upgrade has successfully be done, otherwise false.</returns>
        public bool UpgradeTableTo3_1_0_0()
        {
            // Converts the start and stop columns to their current definitions. It saves the Id,
            // start and stop of every row, drops both columns, adds them back from DataSetEAS, and
            // writes each parsed time back as epoch seconds. It then adds the combined smartphone
            // counters, the smartphone output, the GIS column and the SMS account columns.
            try
            {
                using (var dbConnection = CreateNewConnection(true))
                {
                    // creates a new command
                    DbCommand command = dbConnection.CreateCommand();
                    // get old table values to update columns
                    DataSetEAS.AlertsDataTable dataTable = new DataSetEAS.AlertsDataTable();
                    DataTable tempAlertsTable = new DataTable();
                    // Only these three columns are saved, because only the two time columns are
                    // dropped and rewritten.
                    string[] columnNames = new []{_idColumnName, _dateTimeStartColumnName, _dateTimeStopColumnName};
                    string cmd = queryBuilder.CreateSelectQuery(columnNames, tableName);
                    command.CommandText = cmd;
                    using (var dataAdapter = CreateDataAdapter())
                    {
                        dataAdapter.SelectCommand = command;
                        dataAdapter.Fill(tempAlertsTable);
                    }
                    // change columns
                    command = dbConnection.CreateCommand();
                    // Dropping the columns before re-adding them loses the old values, which is
                    // why tempAlertsTable was filled first.
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, _dateTimeStartColumnName, AlterTableType.Drop);
                    command.ExecuteNonQuery();
                    command = dbConnection.CreateCommand();
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, _dateTimeStopColumnName, AlterTableType.Drop);
                    command.ExecuteNonQuery();
                    {
                        // create columns to overwrite
                        command = dbConnection.CreateCommand();
                        string column = queryBuilder.CreateColumn(dataTable.Date_Time_StartColumn);
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                        command.ExecuteNonQuery();
                        command = dbConnection.CreateCommand();
                        column = queryBuilder.CreateColumn(dataTable.Date_Time_StopColumn);
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                        command.ExecuteNonQuery();
                        // rewrite values so they wont be lost by creating inttypes
                        foreach (DataRow row in tempAlertsTable.Rows)
                        {
                            // get all values
                            int id = (int)row[_idColumnName];
                            // A stored value that is not a string becomes null here, and TryParse
                            // returns false for null, so that time counts as unparsed.
                            string[] times = { row[_dateTimeStartColumnName] as string, row[_dateTimeStopColumnName] as string };
                            int amountOfTimes = times.Length;
                            bool[] parseResults = new bool[amountOfTimes];
                            DateTime[] dateTimes = new DateTime[amountOfTimes];
                            for (int i = 0; i < amountOfTimes; i++)
                            {
                                // Each time is parsed with the invariant culture first and, if
                                // that fails, with the current culture. A string whose field order
                                // only the current culture accepts still parses on the second try.
                                parseResults[i] = DateTime.TryParse(
                                 times[i],
                                 CultureInfo.InvariantCulture,
                                 DateTimeStyles.None,
                                 out dateTimes[i]);
                                // Allow legacy time string with localization
                                if (!parseResults[i])
                                    parseResults[i] = DateTime.TryParse(
                                    times[i],
                                    CultureInfo.CurrentCulture,
                                    DateTimeStyles.None,
                                    out dateTimes[i]);
                            }
                            // When at least one time parsed, only the parsed columns are set and
                            // the failed one is logged. When both failed, the row is not updated
                            // and both strings are logged. A column that is not set keeps whatever
                            // value the newly added column holds.
                            if (parseResults[0] || parseResults[1]) // maybe one of them - work even if one is not parsed
                            {
                                command = dbConnection.CreateCommand();
                                string condition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName, null);
                                // create the query
                                if (parseResults[0] && parseResults[1])
                                {
                                    command.CommandText =
                                     queryBuilder.CreateUpdateQueryWithParameters(tableName,
                                                                                  new[] { _dateTimeStartColumnName, _dateTimeStopColumnName },
                                                                                  condition);
                                    CreateParameter(command, DatabaseManager.DateTimeInSeconds(dateTimes[0]), "@" + _dateTimeStartColumnName);
                                    CreateParameter(command, DatabaseManager.DateTimeInSeconds(dateTimes[1]), "@" + _dateTimeStopColumnName);
                                }
                                else if (parseResults[0])
                                {
                                    command.CommandText =
                                     queryBuilder.CreateUpdateQueryWithParameters(tableName,
                                                                                  new[] { _dateTimeStartColumnName },
                                                                                  condition);
                                    CreateParameter(command, DatabaseManager.DateTimeInSeconds(dateTimes[0]), "@" + _dateTimeStartColumnName);
                                    Logger.LogError("Error in UpgradeTableTo3_0_2_0: failed to parse stop string " + times[1] + " to DateTime.");
                                }
                                else
                                {
                                    command.CommandText =
                                     queryBuilder.CreateUpdateQueryWithParameters(tableName,
                                                                                  new[] { _dateTimeStopColumnName },
                                                                                  condition);
                                    CreateParameter(command, DatabaseManager.DateTimeInSeconds(dateTimes[1]), "@" + _dateTimeStopColumnName);
                                    Logger.LogError("Error in UpgradeTableTo3_0_2_0: failed to parse start string " + times[0] + " to DateTime.");
                                }
                                // The id parameter is added after the SET parameters, whichever
                                // branch above ran.
                                CreateParameter(command, id, "@" + _idColumnName);
                                // execute
                                command.ExecuteNonQuery();
                            }
                            else
                            {
                                for (int i = 0; i < amountOfTimes; i++)
                                    Logger.LogError("Error in UpgradeTableTo3_0_2_0: failed to parse start string " + times[i] + " to DateTime.");
                            }
                        }
                        command = dbConnection.CreateCommand();
                        // create the new columns
                        string newColumn = string.Format(" {0} int", NumberOfTotalSmartphonesColumnName);
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumn, AlterTableType.Add);
                        command.ExecuteNonQuery();
                        command = dbConnection.CreateCommand();
                        newColumn = string.Format(" {0} int", NumberOfErrorSmartphonesColumnName);
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumn, AlterTableType.Add);
                        command.ExecuteNonQuery();
                        command = dbConnection.CreateCommand();
                        newColumn = string.Format(" {0} int", NumberOfSendSmartphonesColumnName);
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumn, AlterTableType.Add);
                        command.ExecuteNonQuery();
                        command = dbConnection.CreateCommand();
                        newColumn = queryBuilder.CreateColumn(dataTable.OutputSmartphoneColumn);
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumn, AlterTableType.Add);
                        command.ExecuteNonQuery();
                        command = dbConnection.CreateCommand();
                        newColumn = queryBuilder.CreateColumn(dataTable.GisInformationColumn);
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumn, AlterTableType.Add);
                        command.ExecuteNonQuery();
                        command = dbConnection.CreateCommand();
                        newColumn = queryBuilder.CreateColumn(dataTable.SmsAccountIdColumn);
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumn, AlterTableType.Add);
                        command.ExecuteNonQuery();
                        command = dbConnection.CreateCommand();
                        newColumn = queryBuilder.CreateColumn(dataTable.SmsAccountFromColumn);
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumn, AlterTableType.Add);
                        command.ExecuteNonQuery();
                    }
                }
                // Reached only when every statement above has run; any exception before this point
                // gives false.
                return true;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return false;
        }

        /// <summary>
        /// Update from 3.5 to 3.6
        /// </summary>
        /// <returns></returns>
        public bool UpgradeTableTo3_6_0_0()
        {
            // Adds the three social media counter columns from the current dataset definitions.
            // Existing rows get no explicit values, and CreateAlert reads NULL in these columns as
            // 0.
            try
            {
                using (var dbConnection = CreateNewConnection(true))
                {
                    DataSetEAS.AlertsDataTable dataSet = new DataSetEAS.AlertsDataTable();
                    // creates a new command
                    DbCommand command = dbConnection.CreateCommand();
                    // add social media counters
                    string columns = queryBuilder.CreateColumn(dataSet.NumberOfTotalSocialMediaColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, columns, AlterTableType.Add);
                    command.ExecuteNonQuery();
                    command = dbConnection.CreateCommand();
                    columns = queryBuilder.CreateColumn(dataSet.NumberOfErrorSocialMediaColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, columns, AlterTableType.Add);
                    command.ExecuteNonQuery();
                    command = dbConnection.CreateCommand();
                    columns = queryBuilder.CreateColumn(dataSet.NumberOfSendSocialMediaColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, columns, AlterTableType.Add);
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return false;
        }

        /// <summary>
        /// Adds twelve per-platform counter columns, then rewrites every row that has XML. For each
        /// such row it wraps the message content into LanguageItem elements, wraps the email and
        /// SMS outputs into a language item list, clears the smartphone output and copies the
        /// combined smartphone counters into the iPhone counters. Finally it drops
        /// AdditionalInformation and the three combined columns. The columns are added before the
        /// row loop because the update statement writes into the new iPhone columns.
        /// </summary>
        public bool UpgradeTableTo3_8_0_0()
        {
            try
            {
                using (var dbConnection = CreateNewConnection(true))
                {
                    var dataSet = new DataSetEAS.AlertsDataTable();
                    CreateAndAddColumn(dbConnection, dataSet.NumberOfErrorAndroidsColumn);
                    CreateAndAddColumn(dbConnection, dataSet.NumberOfSendAndroidsColumn);
                    CreateAndAddColumn(dbConnection, dataSet.NumberOfTotalAndroidsColumn);
                    CreateAndAddColumn(dbConnection, dataSet.NumberOfErrorIphonesColumn);
                    CreateAndAddColumn(dbConnection, dataSet.NumberOfSendIphonesColumn);
                    CreateAndAddColumn(dbConnection, dataSet.NumberOfTotalIphonesColumn);
                    CreateAndAddColumn(dbConnection, dataSet.NumberOfErrorWindowsPhonesColumn);
                    CreateAndAddColumn(dbConnection, dataSet.NumberOfSendWindowsPhonesColumn);
                    CreateAndAddColumn(dbConnection, dataSet.NumberOfTotalWindowsPhonesColumn);
                    CreateAndAddColumn(dbConnection, dataSet.NumberOfErrorWindowsAppsColumn);
                    CreateAndAddColumn(dbConnection, dataSet.NumberOfSendWindowsAppsColumn);
                    CreateAndAddColumn(dbConnection, dataSet.NumberOfTotalWindowsAppsColumn);

                    DataTable dataTable = new DataTable();
                    DbCommand command = dbConnection.CreateCommand();
                    // Reads only the columns the migration needs, including the three combined
                    // smartphone counters that are dropped at the end.
                    command.CommandText =
                        $"SELECT {_idColumnName},{_xmlSourceColumnName},{_outputEmailColumnName},{_outputSmsColumnName},{NumberOfTotalSmartphonesColumnName},{NumberOfSendSmartphonesColumnName},{NumberOfErrorSmartphonesColumnName} FROM {tableName};";
                    using (var dataAdapter = CreateDataAdapter())
                    {
                        dataAdapter.SelectCommand = command;
                        dataAdapter.Fill(dataTable);
                    }
                    foreach (DataRow row in dataTable.Rows)
                    {
                        // Each row has its own try, so a row whose XML does not load, or whose
                        // update fails, is logged and skipped while the loop continues.
                        try
                        {
                            // get all values
                            int id = (int)row[_idColumnName];

                            // Loop through all messages and wrap them into LanguageItem elements
                            string xmlSource = row[_xmlSourceColumnName] as string;
                            // Rows with an empty or NULL XmlSource are not updated at all. Their
                            // outputs stay unwrapped, and their combined smartphone counters are
                            // not copied before those columns are dropped.
                            if (!string.IsNullOrEmpty(xmlSource))
                            {
                                XmlDocument xmlDoc = new XmlDocument();
                                // With no resolver, external DTDs and entities referenced by the
                                // stored XML are not fetched while loading.
                                xmlDoc.XmlResolver = null;
                                xmlDoc.LoadXml(xmlSource);
                                // Under a root Alert, each Message element gets a new LanguageItem
                                // child holding all of its former children:
                                // <Message><A/><B/></Message> becomes
                                // <Message><LanguageItem><A/><B/></LanguageItem></Message>.
                                XmlNodeList messageItems = xmlDoc.SelectNodes("/Alert/Message");
                                if (messageItems != null)
                                    foreach (XmlNode messageItem in messageItems)
                                    {
                                        var languageItemNode = xmlDoc.CreateElement("LanguageItem");
                                        // The children are copied to a list first because
                                        // AppendChild moves a node out of messageItem.ChildNodes,
                                        // which is a live list; moving nodes while enumerating it
                                        // would skip some of them.
                                        var childNodes = new List<XmlNode>();
                                        foreach (XmlNode childNode in messageItem.ChildNodes)
                                        {
                                            childNodes.Add(childNode);
                                        }
                                        foreach (XmlNode childNode in childNodes)
                                        {
                                            languageItemNode.AppendChild(childNode);
                                        }
                                        messageItem.AppendChild(languageItemNode);
                                    }
                                // Wrap single message into LanguageItem, but keep backwards compatibility
                                XmlNode singleMessageNode = xmlDoc.SelectSingleNode("/Message");
                                // For a root Message, only its Item children are moved into one
                                // new LanguageItem appended at the end, and other children of
                                // Message stay where they are. With no Item children, nothing
                                // changes.
                                messageItems = xmlDoc.SelectNodes("/Message/Item");
                                if (messageItems != null && messageItems.Count > 0)
                                {
                                    // The new LanguageItem is appended to the root Message, and
                                    // the returned node is cast so the Item nodes can be moved
                                    // under it.
                                    var languageItemNode = (XmlElement)singleMessageNode.AppendChild(xmlDoc.CreateElement("LanguageItem"));
                                    foreach (XmlNode childNode in messageItems)
                                        languageItemNode.AppendChild(childNode);
                                }
                                // done
                                xmlSource = xmlDoc.OuterXml;

                                // Create new email
                                string outputEmail = row[_outputEmailColumnName] as string;
                                if (!string.IsNullOrEmpty(outputEmail))
                                {
                                    StringWriter stringwriter = new StringWriter();
                                    // No XML declaration is written, so the stored output starts
                                    // directly with the list element.
                                    XmlWriterSettings settings = new XmlWriterSettings() { Encoding = Encoding.UTF8, OmitXmlDeclaration = true };
                                    using (XmlWriter writer = XmlWriter.Create(stringwriter, settings))
                                    {
                                        if (writer != null)
                                        {
                                            // Produces one language item with empty country and
                                            // language codes and the old text as Output, inside
                                            // the element named by TagLibrary.LanguageItemsTag.
                                            // WriteElementString escapes the text, so a stored a<b
                                            // becomes a&lt;b.
                                            writer.WriteStartElement(TagLibrary.LanguageItemsTag);
                                            writer.WriteStartElement("LanguageItem");
                                            // write elements
                                            writer.WriteElementString("CountryCode", "");
                                            writer.WriteElementString("LanguageCode", "");
                                            writer.WriteElementString("Output", outputEmail);
                                            // end
                                            writer.WriteEndElement();
                                            writer.WriteEndElement();
                                        }
                                    }
                                    // The wrapped XML replaces the plain text; an empty or NULL
                                    // output is left as it was read.
                                    outputEmail = stringwriter.ToString();
                                }

                                string outputSms = row[_outputSmsColumnName] as string;
                                // The SMS output is wrapped the same way as the email output
                                // above.
                                if (!string.IsNullOrEmpty(outputSms))
                                {
                                    StringWriter stringwriter = new StringWriter();
                                    XmlWriterSettings settings = new XmlWriterSettings() { Encoding = Encoding.UTF8, OmitXmlDeclaration = true };
                                    using (XmlWriter writer = XmlWriter.Create(stringwriter, settings))
                                    {
                                        if (writer != null)
                                        {
                                            writer.WriteStartElement(TagLibrary.LanguageItemsTag);
                                            writer.WriteStartElement("LanguageItem");
                                            // write elements
                                            writer.WriteElementString("CountryCode", "");
                                            writer.WriteElementString("LanguageCode", "");
                                            writer.WriteElementString("Output", outputSms);
                                            // end
                                            writer.WriteEndElement();
                                            writer.WriteEndElement();
                                        }
                                    }
                                    outputSms = stringwriter.ToString();
                                }


                                //update
                                command = dbConnection.CreateCommand();
                                command.CommandText =
                                    $"UPDATE {tableName} SET {_xmlSourceColumnName}=@{_xmlSourceColumnName}, {_outputEmailColumnName}=@{_outputEmailColumnName}, {_outputSmsColumnName}=@{_outputSmsColumnName}, {_outputSmartphoneColumnName}=@{_outputSmartphoneColumnName}, {_numberOfTotalIphonesColumnName}=@{_numberOfTotalIphonesColumnName}, {_numberOfSendIphonesColumnName}=@{_numberOfSendIphonesColumnName}, {_numberOfErrorIphonesColumnName}=@{_numberOfErrorIphonesColumnName} WHERE {_idColumnName}=@{_idColumnName};";
                                CreateParameter(command, xmlSource, _xmlSourceColumnName);
                                CreateParameter(command, outputEmail, _outputEmailColumnName);
                                CreateParameter(command, outputSms, _outputSmsColumnName);
                                // The smartphone output is cleared, and each combined smartphone
                                // counter is moved as is into the matching iPhone counter.
                                CreateParameter(command, null, _outputSmartphoneColumnName);
                                CreateParameter(command, row[NumberOfTotalSmartphonesColumnName], _numberOfTotalIphonesColumnName);
                                CreateParameter(command, row[NumberOfSendSmartphonesColumnName], _numberOfSendIphonesColumnName);
                                CreateParameter(command, row[NumberOfErrorSmartphonesColumnName], _numberOfErrorIphonesColumnName);
                                CreateParameter(command, id, _idColumnName);
                                command.ExecuteNonQuery();
                            }

                        }
                        catch (Exception exception)
                        {
                            Logger.LogException(exception);
                        }

                    }
                    // After every row is handled, the old columns are dropped one statement at a
                    // time; AdditionalInformation is named as a literal.
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, "AdditionalInformation", AlterTableType.Drop);
                    command.ExecuteNonQuery();
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, NumberOfErrorSmartphonesColumnName, AlterTableType.Drop);
                    command.ExecuteNonQuery();
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, NumberOfSendSmartphonesColumnName, AlterTableType.Drop);
                    command.ExecuteNonQuery();
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, NumberOfTotalSmartphonesColumnName, AlterTableType.Drop);
                    command.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return false;
        }

        /// <summary>
        /// Adds one column from its typed-table definition in its own ALTER statement. Exceptions
        /// are not caught here and reach the caller's try.
        /// </summary>
        private void CreateAndAddColumn(DbConnection dbConnection, DataColumn dataColumn)
        {
            DbCommand command = dbConnection.CreateCommand();
            string newColumn = queryBuilder.CreateColumn(dataColumn);
            command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumn, AlterTableType.Add);
            command.ExecuteNonQuery();
        }

        #endregion

        #region Private
        /// <summary>
        /// Creates the alert object based on the given database row.
        /// </summary>
        /// <param name="row">The database row.</param>
        /// <returns>The alert information object.</returns>
        private static AlertMessageBase CreateAlert(DataSetEAS.AlertsRow row)
        {
            // Builds an alert from one row. Any exception, including one from the XML reader or
            // from SetValues, is logged and gives null.
            try
            {
                AlertStatus status = AlertStatus.Unknown;
                // Only the exact strings Running, Completed and Failed are recognized; any other
                // value leaves AlertStatus.Unknown.
                switch (row.Status)
                {
                    case "Running":
                        status = AlertStatus.Running;
                        break;
                    case "Completed":
                        status = AlertStatus.Completed;
                        break;
                    case "Failed":
                        status = AlertStatus.Failed;
                        break;
                }

                AlertMessageBase alertMessageBase = null;
                // Get alert type
                // create a xml reader
                XmlReader xmlReader = XmlReader.Create(new StringReader(row.XmlSource));
                // read all og the xml
                while (xmlReader.Read())
                {
                    try
                    {
                        if (xmlReader.Name == "Alert")
                        {
                            alertMessageBase = Alert.Deserialize(xmlReader.ReadSubtree());
                        }
                        else if (xmlReader.Name == "Message")
                        {
                            alertMessageBase = Message.Deserialize(xmlReader.ReadSubtree());
                        }
                        else if (xmlReader.Name == "EmailMessage")
                        {
                            alertMessageBase = EmailMessage.Deserialize(xmlReader.ReadSubtree());
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.LogException(exception);
                    }
                }

                // With no recognized element, the method returns null without reading the other
                // columns.
                if (alertMessageBase != null)
                {
                    // NULL times become DateTime.MinValue and a NULL SMS account id becomes null.
                    // The platform and social media counters read NULL as 0, while the email and
                    // SMS counters are read without a null check.
                    DateTime dateTimeStart = row.IsDate_Time_StartNull() ? DateTime.MinValue : row.Date_Time_Start;
                    DateTime dateTimeStop = row.IsDate_Time_StopNull() ? DateTime.MinValue : row.Date_Time_Stop;
                    int? smsAccountId = row.IsSmsAccountIdNull() ? (int?) null : row.SmsAccountId;
                    var countOfEmails = new CountOfOutputs
                        {
                            Failed = row.NumberOfErrorEmails,
                            Send = row.NumberOfSendEmails,
                            Total = row.NumberOfTotalEmails
                        };
                    var countOfSms = new CountOfOutputs
                        {
                            Failed = row.NumberOfErrorSmses,
                            Send = row.NumberOfSendSmses,
                            Total = row.NumberOfTotalSmses
                        };
                    var countOfIphones = new CountOfOutputs
                        {
                            Failed = row.IsNumberOfErrorIphonesNull() ? 0 : row.NumberOfErrorIphones,
                            Send = row.IsNumberOfSendIphonesNull() ? 0 : row.NumberOfSendIphones,
                            Total = row.IsNumberOfTotalIphonesNull() ? 0 : row.NumberOfTotalIphones
                        };
                    var countOfAndroids = new CountOfOutputs
                        {
                            Failed = row.IsNumberOfErrorAndroidsNull() ? 0 : row.NumberOfErrorAndroids,
                            Send = row.IsNumberOfSendAndroidsNull() ? 0 : row.NumberOfSendAndroids,
                            Total = row.IsNumberOfTotalAndroidsNull() ? 0 : row.NumberOfTotalAndroids
                        };
                    var countOfWindowsPhones = new CountOfOutputs
                        {
                            Failed = row.IsNumberOfErrorWindowsPhonesNull() ? 0 : row.NumberOfErrorWindowsPhones,
                            Send = row.IsNumberOfSendWindowsPhonesNull() ? 0 : row.NumberOfSendWindowsPhones,
                            Total = row.IsNumberOfTotalWindowsPhonesNull() ? 0 : row.NumberOfTotalWindowsPhones
                        };
                    var countOfWindowsApps = new CountOfOutputs
                        {
                            Failed = row.IsNumberOfErrorWindowsAppsNull() ? 0 : row.NumberOfErrorWindowsApps,
                            Send = row.IsNumberOfSendWindowsAppsNull() ? 0 : row.NumberOfSendWindowsApps,
                            Total = row.IsNumberOfTotalWindowsAppsNull() ? 0 : row.NumberOfTotalWindowsApps
                        };
                    var countOfSocialMedia = new CountOfOutputs
                        {
                            Failed = row.IsNumberOfErrorSocialMediaNull() ? 0 : row.NumberOfErrorSocialMedia,
                            Send = row.IsNumberOfSendSocialMediaNull() ? 0 : row.NumberOfSendSocialMedia,
                            Total = row.IsNumberOfTotalSocialMediaNull() ? 0 : row.NumberOfTotalSocialMedia
                        };
                    alertMessageBase.SetValues(row.Id, row.DomainId, row.MessageId, status, null, row.XmlSource, row.OutputSms, row.OutputEmail,
                        row.OutputSmartphone, dateTimeStart, dateTimeStop, countOfEmails, countOfSms, countOfIphones,
                        countOfAndroids, countOfWindowsApps, countOfWindowsPhones, countOfSocialMedia, row.GisInformation, smsAccountId, row.SmsAccountFrom);// no programtype needed
                }
                return alertMessageBase;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return null;
        }

        #endregion
    }
}
