/*
 * Reads and writes rows of the events table through ADO.NET commands, using the query builder,
 * connection factory and parameter helper of the base adapter. Column names are read once in the
 * constructor and reused both as SQL identifiers and, prefixed with "@", as parameter names.
 * Methods that take a connection and transaction run inside the caller's transaction and leave
 * opening, committing and disposal to the caller; the others open their own connection for a
 * single call. GetEvent locks the rows it reads on MySQL and MSSQL, so UpdateDescription can
 * change the found event in the same transaction. The upgrade methods alter the table schema, log
 * any exception and report the outcome as a bool.
 */
namespace Cylerio.ASE.DAL.TableAdapters
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;
    using System.Runtime.InteropServices;
    using Cylerio.ASE.DataModel.Alerts;
    using Cylerio.CommonLibrary.Database;
    using Cylerio.CommonLibrary.Logging;
    using DataTableOriginal = global::System.Data.DataTable;
    using DataSetEAS = global::Cylerio.ASE.DAL.DataSetEAS;

    /// <summary>
    /// Represents the connection and commands used to retrieve and save data.
    /// </summary>
    [ComVisible(false)]
    public class EventsTableAdapter : DataTableAdapter<DataSetEAS.EventsDataTable>
    {
        /// <summary>
        /// Names from the generated table schema. Every parameter here is named "@" plus one of
        /// these, so the placeholders in each query must use the same names.
        /// </summary>
        private readonly string _idColumnName;
        private readonly string _alertIdColumnName;
        private readonly string _kindColumnName;
        private readonly string _descriptionColumnName;
        private readonly string _dateTimeEventColumnName;

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="databaseType">The type of the database.</param>
        public EventsTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            // This table instance only supplies column names and is not filled.
            DataSetEAS.EventsDataTable eventsTable = new DataSetEAS.EventsDataTable();
            _idColumnName = eventsTable.IdColumn.ColumnName;
            _alertIdColumnName = eventsTable.AlertIdColumn.ColumnName;
            _kindColumnName = eventsTable.KindColumn.ColumnName;
            _descriptionColumnName = eventsTable.DescriptionColumn.ColumnName;
            _dateTimeEventColumnName = eventsTable.DateTimeEventColumn.ColumnName;

            KeepConnectionOpen = true;
        }

        #endregion

        #region Insert

        /// <summary>
        /// Inserts the specified event.
        /// </summary>
        /// <param name="event">The event.</param>
        public virtual int? InsertAndReturnId(Event @event)
        {
            // The Id column is left out of the column list. The new id comes from the base
            // overload, which must run on this connection while it is still open, so the call
            // stays inside the using block.
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand cmdInsert = connection.CreateCommand();
                cmdInsert.CommandText = queryBuilder.CreateInsertQueryWithParameters(tableName, new[] { _alertIdColumnName, _kindColumnName, _descriptionColumnName, _dateTimeEventColumnName });

                CreateParameter(cmdInsert, @event.AlertId, "@" + _alertIdColumnName);
                CreateParameter(cmdInsert, @event.Kind, "@" + _kindColumnName);
                CreateParameter(cmdInsert, @event.Description, "@" + _descriptionColumnName);
                // The event time is passed through DatabaseManager.DateTimeInSeconds before
                // binding, not stored as the raw DateTime.
                CreateParameter(cmdInsert, DatabaseManager.DateTimeInSeconds(@event.DateTime), "@" + _dateTimeEventColumnName);

                return InsertAndReturnId(cmdInsert, connection);
            }
        }

        /// <summary>
        /// Inserts the specified event, used in transaction.
        /// </summary>
        /// <param name="event">The event.</param>
        /// <param name="connection">The connection.</param>
        /// <param name="transaction">The transaction.</param>
        public virtual int Insert(Event @event, DbConnection connection, DbTransaction transaction)
        {
            // Unless the command is enlisted in the caller's transaction, providers that require
            // it reject the command when the connection has a pending transaction. The result is
            // the affected row count from ExecuteNonQuery, not the new id.
            DbCommand cmdInsert = connection.CreateCommand();
            cmdInsert.Transaction = transaction;
            cmdInsert.CommandText = queryBuilder.CreateInsertQueryWithParameters(tableName, new[] { _alertIdColumnName, _kindColumnName, _descriptionColumnName, _dateTimeEventColumnName });

            CreateParameter(cmdInsert, @event.AlertId, "@" + _alertIdColumnName);
            CreateParameter(cmdInsert, @event.Kind, "@" + _kindColumnName);
            CreateParameter(cmdInsert, @event.Description, "@" + _descriptionColumnName);
            CreateParameter(cmdInsert, DatabaseManager.DateTimeInSeconds(@event.DateTime), "@" + _dateTimeEventColumnName);

            return cmdInsert.ExecuteNonQuery();
        }
        #endregion

        #region Delete
        /// <summary>
        /// Deletes the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public virtual int DeleteQuery(int id)
        {
            // Returns the number of deleted rows, or 0 when no row has this id.
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand cmdDelete = connection.CreateCommand();

                // The builder places the id in the condition text itself, not in a parameter.
                string condition = queryBuilder.CreateEqualsCondition(_idColumnName, id); // id is not string
                string query = queryBuilder.CreateDeleteQuery(tableName, condition);
                cmdDelete.CommandText = query;

                return cmdDelete.ExecuteNonQuery();
            }
        }
        #endregion

        #region Update

        /// <summary>
        /// Updates the description.
        /// </summary>
        /// <param name="eventFromDb">The EventForDb.</param>
        /// <param name="connection">The connection.</param>
        /// <param name="transaction">The transaction.</param>
        /// <returns></returns>
        public int UpdateDescription(Event eventFromDb, DbConnection connection, DbTransaction transaction)
        {
            DbCommand cmdUpdate = connection.CreateCommand();
            cmdUpdate.Transaction = transaction;

            // Each column name appears twice in the format string: as the identifier and, after
            // "@", as the parameter name. The parameter names must match the ones bound below.
            // Only the Description and Id of the event are used, and the result is the count of
            // updated rows.
            string commandText = string.Format("UPDATE {0} SET {1} = @{1} WHERE {2} = @{2};", tableName, _descriptionColumnName, _idColumnName);
            cmdUpdate.CommandText = commandText;
            CreateParameter(cmdUpdate, eventFromDb.Description, "@" + _descriptionColumnName);
            CreateParameter(cmdUpdate, eventFromDb.Id, "@" + _idColumnName);
            return cmdUpdate.ExecuteNonQuery();
        }
        #endregion

        #region Select

        /// <summary>
        /// Loads the whole table in one query into a typed table and then maps every row to an
        /// Event. The result is an empty list, never null, when the table has no rows.
        /// </summary>
        public List<Event> GetAllEvents()
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand cmdSelect = connection.CreateCommand();
                cmdSelect.CommandText = string.Format("SELECT * FROM {0};", tableName);
                List<Event> list = new List<Event>();

                DataSetEAS.EventsDataTable eventDataTable = new DataSetEAS.EventsDataTable();
                // The data adapter only needs the select command; it runs it on the already opened
                // connection and disposes of nothing but itself.
                using (DbDataAdapter adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = cmdSelect;
                    adapter.Fill(eventDataTable);
                }

                if (eventDataTable.Rows != null && eventDataTable.Rows.Count > 0)
                {
                    // Rows are cast to the typed row class so CreateEvent can read typed columns.
                    list.AddRange(eventDataTable.Rows.Cast<DataSetEAS.EventsRow>().Select(CreateEvent).Where(@event => @event != null));
                }
                return list;
            }
        }

        /// <summary>
        /// Finds the event for an alert and kind within the caller's transaction, choosing lock
        /// syntax by database type. On MySQL, FOR UPDATE and on MSSQL, the UPDLOCK,ROWLOCK hints
        /// hold the matched rows until the transaction ends; any other type runs a plain select
        /// with no lock.
        /// </summary>
        public Event GetEvent(string alertId, string kind, DbConnection connection, DbTransaction transaction)
        {
            DbCommand cmdSelect = connection.CreateCommand();

            cmdSelect.Transaction = transaction;
            string commandText;
            if (databaseType == DatabaseType.MySQL)
            {
                commandText = string.Format("SELECT * FROM {0} WHERE {1}=@{1} AND {2}=@{2} FOR UPDATE", tableName, _alertIdColumnName, _kindColumnName);
            }
            else
            {
                if (databaseType == DatabaseType.MSSQL)
                {
                    commandText = string.Format("SELECT * FROM {0} WITH (UPDLOCK,ROWLOCK) WHERE {1}=@{1} AND {2}=@{2}", tableName, _alertIdColumnName, _kindColumnName);
                }
                else
                {
                    commandText = string.Format("SELECT * FROM {0} WHERE {1}=@{1} AND {2}=@{2}", tableName, _alertIdColumnName, _kindColumnName);
                }
            }
            // The terminator is appended after the branch so it follows FOR UPDATE instead of
            // preceding it.
            commandText += ";";
            cmdSelect.CommandText = commandText;
            CreateParameter(cmdSelect, alertId, "@" + _alertIdColumnName);
            CreateParameter(cmdSelect, kind, "@" + _kindColumnName);

            DataSetEAS.EventsDataTable eventDataTable = new DataSetEAS.EventsDataTable();
            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = cmdSelect;
                adapter.Fill(eventDataTable);
            }

            // Several rows can share an alert id and kind. Only the first one whose description
            // starts with "Alert Finished" is returned, using the culture-sensitive StartsWith
            // overload. If none qualifies, the result is null.
            if (eventDataTable.Rows != null && eventDataTable.Rows.Count > 0)
            {
                foreach (DataSetEAS.EventsRow row in eventDataTable.Rows)
                {
                    Event eventFromDb = CreateEvent(row);
                    if (eventFromDb.Description.StartsWith("Alert Finished"))
                    {
                        return eventFromDb;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Typed row properties throw on DBNull, so nullable columns are checked first: a null time
        /// becomes DateTime.MinValue and a null alert id stays null. Id, Kind and Description are
        /// read without a check.
        /// </summary>
        private static Event CreateEvent(DataSetEAS.EventsRow row)
        {
            DateTime dateTimeEvent = row.IsDateTimeEventNull() ? DateTime.MinValue : row.DateTimeEvent;
            string alertId = null;
            if (!row.IsAlertIdNull())
            {
                alertId = row.AlertId;
            }

            return new Event(row.Id, alertId, row.Kind, row.Description, dateTimeEvent);
        }
        #endregion

        #region DBUpgrade
        /// <summary>
        /// Builds the AlertId column definition from the typed schema. MySQL modifies an existing
        /// column, while other databases add it. An exception is logged and turns into false.
        /// </summary>
        public bool UpgradeTableTo1_1_0_0()
        {
            try
            {
                using (DbConnection connection = CreateNewConnection(true))
                {
                    DbCommand cmdNewColumn = connection.CreateCommand();
                    DataSetEAS.EventsDataTable dt = new DataSetEAS.EventsDataTable();
                    string newColumn = queryBuilder.CreateColumn(dt.AlertIdColumn);
                    // The alter type depends on the database: Modify on MySQL, Add everywhere
                    // else.
                    cmdNewColumn.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumn, (databaseType == DatabaseType.MySQL) ? AlterTableType.Modify : AlterTableType.Add);
                    cmdNewColumn.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return false;
        }

        /// <summary>
        /// Widens the Description column definition to the typed schema, but only on MySQL. For any
        /// other database type nothing runs and the method returns false without logging, so false
        /// here does not always mean failure.
        /// </summary>
        public bool UpgradeTableTo2_0_0_0()
        {
            try
            {
                if (databaseType == DatabaseType.MySQL)
                {
                    using (DbConnection connection = CreateNewConnection(true))
                    {
                        DbCommand cmdNewColumn = connection.CreateCommand();
                        DataSetEAS.EventsDataTable dt = new DataSetEAS.EventsDataTable();
                        string newColumn = queryBuilder.CreateColumn(dt.DescriptionColumn);
                        cmdNewColumn.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumn, AlterTableType.Modify);
                        cmdNewColumn.ExecuteNonQuery();
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return false;
        }

        /// <summary>
        /// Converts the stored event time to the column type in the typed schema. Because dropping
        /// a column destroys its values, ids and old values are first copied into a plain
        /// DataTable. The column is then dropped and re-added, and each saved value is parsed and
        /// written back by id.
        /// </summary>
        public bool UpgradeTableTo3_1_0_0()
        {
            try
            {
                using (DbConnection connection = CreateNewConnection(true))
                {
                    DbCommand cmdCommand = connection.CreateCommand();
                    // An untyped table is used so the old column can hold values whose type
                    // differs from the typed schema.
                    DataTableOriginal resultTable = new DataTableOriginal();
                    string[] columnNames = new[] { _idColumnName, _dateTimeEventColumnName };
                    string query = queryBuilder.CreateSelectQuery(columnNames, tableName);
                    cmdCommand.CommandText = query;
                    using (DbDataAdapter adapter = CreateDataAdapter())
                    {
                        adapter.SelectCommand = cmdCommand;
                        adapter.Fill(resultTable);
                    }

                    // A fresh command is created for each statement so earlier command text and
                    // parameters are not carried over.
                    cmdCommand = connection.CreateCommand();
                    cmdCommand.CommandText = string.Format("ALTER TABLE {0} DROP COLUMN {1}", tableName, _dateTimeEventColumnName);
                    cmdCommand.ExecuteNonQuery();

                    cmdCommand = connection.CreateCommand();
                    {
                        DataSetEAS.EventsDataTable dt = new DataSetEAS.EventsDataTable();
                        {
                            string newColumn = queryBuilder.CreateColumn(dt.DateTimeEventColumn);
                            cmdCommand.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumn, AlterTableType.Add);
                            cmdCommand.ExecuteNonQuery();

                            foreach (global::System.Data.DataRow row in resultTable.Rows)
                            {
                                // The cast assumes the id column comes back as an int.
                                int id = (int)row[_idColumnName];
                                // A value that is not a string becomes null here, then fails to
                                // parse and is logged below.
                                string dateTimeString = row[_dateTimeEventColumnName] as string;
                                DateTime newDateTime;

                                // The invariant culture is tried first, and the current culture is
                                // used only when that fails. A text that parses under both
                                // cultures takes its invariant reading.
                                bool parseSucceded = DateTime.TryParse(dateTimeString, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out newDateTime);

                                if (!parseSucceded)
                                {
                                    parseSucceded = DateTime.TryParse(dateTimeString, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out newDateTime);
                                }

                                if (parseSucceded)
                                {
                                    cmdCommand = connection.CreateCommand();

                                    // The builder is given null values, so the update holds only
                                    // parameter placeholders, which are filled below.
                                    string whereCondition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName, null);
                                    cmdCommand.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName, new[] { new KeyValuePair<string, string>(_dateTimeEventColumnName, null) }, whereCondition);

                                    // Fractions of a second are dropped while Kind is kept, so
                                    // 12:30:45.678 becomes 12:30:45.
                                    DateTime resultDateTime = new DateTime(newDateTime.Year, newDateTime.Month, newDateTime.Day, newDateTime.Hour, newDateTime.Minute, newDateTime.Second, newDateTime.Kind);
                                    CreateParameter(cmdCommand, resultDateTime, "@" + _dateTimeEventColumnName);
                                    CreateParameter(cmdCommand, id, "@" + _idColumnName);
                                    cmdCommand.ExecuteNonQuery();
                                }
                                else
                                {
                                    // No value is written for a row that fails to parse, and the
                                    // loop moves on to the next row.
                                    Logger.LogError("Error in UpgradeTableTo3_0_2_0: failed to parse string " + dateTimeString + " to DateTime.");
                                }
                            }
                        }
                    }
                }

                // The result is true even when some rows failed to parse; only an exception leads
                // to false.
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return false;
        }
        #endregion
    }
}
