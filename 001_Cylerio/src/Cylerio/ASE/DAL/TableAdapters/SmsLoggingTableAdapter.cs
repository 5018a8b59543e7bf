/*
 * Stores SMS log rows and upgrades the table's schema for two versions. InsertAndReturnId writes a
 * group alias, URL text and a timestamp converted by DatabaseManager.DateTimeInSeconds, then asks
 * the base adapter for the new row's id. UpgradeTableTo2_0_0_0 redefines the URL column, but only
 * on MySQL. UpgradeTableTo3_1_0_0 changes how the date column is stored. It reads every id and
 * date value, drops the column and adds it back with the typed table's current definition. It then
 * parses each saved value and writes it back as seconds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Runtime.InteropServices;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DAL.TableAdapters
{
    /// <summary>
    /// Represents a connection to a SMS_logging database table in a database.
    /// </summary>
    [ComVisible(false)]
    public class SmsLoggingTableAdapter : DataTableAdapter<DataSetEAS.SmsLoggingDataTable>
    {
        private readonly string dateTimeColumnName;
        private readonly string groupAliasColumnName;
        private readonly string idColumnName;
        private readonly string urlInfoColumnName;

        /// <summary>
        /// Initializes a new instance of the <see cref="SmsLoggingTableAdapter"/> class.
        /// </summary>
        /// <param name="databaseType">
        /// The flag that determines which type of database(SQL or MySQL) is connected to the adapter
        /// </param>
        public SmsLoggingTableAdapter(DatabaseType databaseType) : base(databaseType)
        {
            // Column names come from a typed table instance, so the generated SQL uses the same
            // names as the dataset schema.
            var dataTable = new DataSetEAS.SmsLoggingDataTable();

            this.groupAliasColumnName = dataTable.GroupAliasColumn.ColumnName;
            this.dateTimeColumnName = dataTable.Date_TimeColumn.ColumnName;
            this.idColumnName = dataTable.IdColumn.ColumnName;
            this.urlInfoColumnName = dataTable.UrlInfoColumn.ColumnName;

            this.KeepConnectionOpen = true;
        }

        #region Public Methods

        /// <summary>
        /// Insert query used to insert a row into the specified data table
        /// </summary>
        /// <param name="groupAlias">The group alias of the sms log</param>
        /// <param name="urlInfo">The URL from the user's phone containing the id of the mms</param>
        /// <param name="dateTime">The time of the sms download</param>
        /// <returns>The id if the item is successfully inserted or null</returns>
        public virtual int? InsertAndReturnId(int groupAlias, string urlInfo, DateTime dateTime)
        {
            using (var connection = this.CreateNewConnection(true))
            {
                var command = connection.CreateCommand();

                command.CommandText =
                    this.queryBuilder.CreateInsertQueryWithParameters(
                        tableName,
                        new[] { this.groupAliasColumnName, this.urlInfoColumnName, this.dateTimeColumnName });

                // Each parameter is named "@" followed by its column name, one for each of the
                // three columns given to the insert query builder.
                CreateParameter(command, groupAlias, "@" + this.groupAliasColumnName);
                // A null URL is stored as an empty string.
                CreateParameter(command, urlInfo ?? string.Empty, "@" + this.urlInfoColumnName, DbType.String);
                CreateParameter(command, DatabaseManager.DateTimeInSeconds(dateTime), "@" + this.dateTimeColumnName);

                // Runs the command on the same open connection and returns the new id, or null as
                // the summary describes.
                return InsertAndReturnId(command, connection);
            }
        }

        /// <summary>
        /// Upgrades the table to version 2.0.0.0
        /// </summary>
        /// <returns>True if the upgrade was successful or False<see cref="bool"/></returns>
        public bool UpgradeTableTo2_0_0_0()
        {
            try
            {
                // On any other database type nothing is executed and the method returns false.
                if (this.databaseType == DatabaseType.MySQL)
                {
                    using (var connection = this.CreateNewConnection(true))
                    {
                        var command = connection.CreateCommand();

                        var dataTable = new DataSetEAS.SmsLoggingDataTable();
                        // Builds the column definition from the typed UrlInfo column, so MODIFY
                        // applies its current type and size.
                        string column = this.queryBuilder.CreateColumn(dataTable.UrlInfoColumn);

                        command.CommandText = this.queryBuilder.AlterTableColumnQuery(
                            tableName, column, AlterTableType.Modify);

                        command.ExecuteNonQuery();

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Upgrades the table from version 3.0.0.0. to version 3.1.0.0
        /// </summary>
        /// <returns>True if the upgrade was successful or False<see cref="bool"/></returns>
        public bool UpgradeTableTo3_1_0_0()
        {
            try
            {
                using (var connection = this.CreateNewConnection(true))
                {
                    var command = connection.CreateCommand();

                    // This is an untyped table, so each value keeps whatever type the old column
                    // had.
                    var dataTable = new DataTable();

                    string[] columnNames = { this.idColumnName, this.dateTimeColumnName };
                    string query = this.queryBuilder.CreateSelectQuery(columnNames, tableName);
                    command.CommandText = query;

                    using (DbDataAdapter dataAdapter = this.CreateDataAdapter())
                    {
                        dataAdapter.SelectCommand = command;
                        // The old values must be read into memory before the drop below, because
                        // they are lost once the column is gone.
                        dataAdapter.Fill(dataTable);
                    }

                    // A fresh command is created for each statement that follows, so none of them
                    // reuses the select command.
                    command = connection.CreateCommand();
                    command.CommandText = string.Format(
                        "ALTER TABLE {0} DROP COLUMN {1}", 
                        tableName, 
                        this.dateTimeColumnName);

                    command.ExecuteNonQuery();

                    command = connection.CreateCommand();

                    var dataTableSms = new DataSetEAS.SmsLoggingDataTable();
                    string column = this.queryBuilder.CreateColumn(dataTableSms.Date_TimeColumn);

                    command.CommandText = this.queryBuilder.AlterTableColumnQuery(
                        tableName, column, AlterTableType.Add);

                    command.ExecuteNonQuery();

                    // Each row read before the drop is written back into the newly added column by
                    // its id.
                    foreach (DataRow row in dataTable.Rows)
                    {
                        var id = (int)row[this.idColumnName];
                        // The cast gives null when the old value is not a string. Parsing then
                        // fails, and the row is only logged.
                        var testDateTme = row[this.dateTimeColumnName] as string;

                        DateTime dateTimeValue;
                        // Tries the invariant culture first and falls back to the current culture.
                        // For example, "31.12.2015" fails the invariant parse because 31 is not a
                        // valid month. It can still succeed under a day-first culture such as
                        // de-DE.
                        bool successParse = DateTime.TryParse(
                            testDateTme, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTimeValue);

                        if (!successParse)
                        {
                            successParse = DateTime.TryParse(
                                testDateTme, CultureInfo.CurrentCulture, DateTimeStyles.None, out dateTimeValue);
                        }

                        if (successParse)
                        {
                            command = connection.CreateCommand();

                            // Both the condition and the SET pair pass a null parameter name, and
                            // the parameters added below use the "@" plus column name form.
                            string condition = this.queryBuilder.CreateEqualsConditionWithParameter(this.idColumnName, null);
                            command.CommandText =
                                this.queryBuilder.CreateUpdateQueryWithParameters(
                                    tableName,
                                    new[] { new KeyValuePair<string, string>(this.dateTimeColumnName, null) },
                                    condition);

                            CreateParameter(
                                command, DatabaseManager.DateTimeInSeconds(dateTimeValue), "@" + this.dateTimeColumnName);
                            CreateParameter(command, id, "@" + this.idColumnName);

                            command.ExecuteNonQuery();
                        }
                        else
                        {
                            Logger.LogError(
                                "Error in UpgradeTableTo3_1_0_0: failed to parse stop string " +
                                testDateTme + " to DateTime.");
                        }
                    }
                }

                // Returns true even if some rows failed to parse. Those rows keep the re-added
                // column's value, and only an error is logged for each.
                return true;
            }
            catch (Exception ex)
            {
                // An exception at any step is logged and reported as false.
                Logger.LogException(ex);
            }

            return false;
        }

        #endregion
    }
}
