using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Runtime.InteropServices;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.CommonLibrary.Database;

namespace Cylerio.ASE.DAL.TableAdapters
{
    /// <summary>
    /// Table adapter for the SmartphoneLocationHistoryDataTable
    /// </summary>
    [ComVisible(false)]
    public class SmartphoneLocationHistoryDataTableAdapter : DataTableAdapter<DataSetEAS.SmartphoneLocationHistoryDataTable>
    {
        private readonly string _idColumnName;
        private readonly string _smartphoneIdColumnName;
        private readonly string _latitudeColumnName;
        private readonly string _longitudeColumnName;
        private readonly string _locationDateTimeColumnName;

        /// <summary>
        /// Creates a new instance of the SmartphoneLocationHistoryDataTableAdapter
        /// </summary>
        /// <param name="databaseType">Database type of the emergency asset database</param>
        public SmartphoneLocationHistoryDataTableAdapter(DatabaseType databaseType) : base(databaseType)
        {
            DataSetEAS.SmartphoneLocationHistoryDataTable table = new DataSetEAS.SmartphoneLocationHistoryDataTable();
            _idColumnName = table.IdColumn.ColumnName;
            _smartphoneIdColumnName = table.SmartphoneIdColumn.ColumnName;
            _latitudeColumnName = table.LatitudeColumn.ColumnName;
            _longitudeColumnName = table.LongitudeColumn.ColumnName;
            _locationDateTimeColumnName = table.LocationDateTimeColumn.ColumnName;

            // The adapter holds its connection open between calls, so the overloads that take a
            // DbConnection can run several operations on one connection.
            KeepConnectionOpen = true;
        }

        /// <summary>
        /// Inserts the specified smartphone location histories, on the given database connection.
        /// </summary>
        /// <param name="smartphoneLocationHistories">List of smartphone location histories to insert</param>
        /// <param name="dbConnection">Database connection, in which the operation should be done</param>
        /// <returns>the number of rows, that were affected by this operation</returns>
        public int Insert(List<SmartphoneLocationHistory> smartphoneLocationHistories, DbConnection dbConnection)
        {
            int count = 0;

            foreach (SmartphoneLocationHistory smartphoneLocationHistory in smartphoneLocationHistories)
            {
                DbCommand command = dbConnection.CreateCommand();
                // The insert text is the same for every history. Only the bound parameter values
                // change from one history to the next.
                string query = queryBuilder.CreateInsertQueryWithParameters(tableName,
                    new[] {_smartphoneIdColumnName, _latitudeColumnName, _longitudeColumnName, _locationDateTimeColumnName});
                command.CommandText = query;

                double? latitude = smartphoneLocationHistory.Latitude;
                double? longitude = smartphoneLocationHistory.Longitude;

                // The coordinates are passed by ref, so ValidateCoordinate may change them. The
                // adjusted values, not the ones on the history object, are what get stored.
                Coordinate.ValidateCoordinate(ref latitude, ref longitude);

                // Parameter names are "@" plus the column name, matching the placeholders built by
                // CreateInsertQueryWithParameters.
                CreateParameter(command, smartphoneLocationHistory.SmartphoneId, "@" + _smartphoneIdColumnName);
                CreateParameter(command, latitude, "@" + _latitudeColumnName);
                CreateParameter(command, longitude, "@" + _longitudeColumnName);
                // The time is stored in the form DatabaseManager.DateTimeInSeconds gives, not as
                // the raw DateTime.
                CreateParameter(command, DatabaseManager.DateTimeInSeconds(smartphoneLocationHistory.LocationDateTime), "@" + _locationDateTimeColumnName);

                // Each history gets its own command and round trip. The return value sums the
                // affected rows over all of them, so an empty list returns 0 and runs no SQL.
                count += command.ExecuteNonQuery();
            }

            return count;
        }

        /// <summary>
        /// Inserts the specified smartphone location histories, on a new database connection.
        /// </summary>
        /// <param name="smartphoneLocationHistories">List of smartphone location histories to insert</param>
        /// <returns>the number of rows, that were affected by this operation</returns>
        public int Insert(List<SmartphoneLocationHistory> smartphoneLocationHistories)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                return Insert(smartphoneLocationHistories, dbConnection);
            }
        }

        /// <summary>
        /// Deletes the location history entries with the given ids, on the given database connection
        /// </summary>
        /// <param name="idList">Location history ids to delete</param>
        /// <param name="dbConnection">Database connection, in which the delete operation should be done</param>
        /// <returns>the number of rows, that were affected by this operation, or -1 if the list is null or empty</returns>
        public int DeleteSmartphoneLocationHistoryById(List<int> idList, DbConnection dbConnection)
        {
            // An empty IN list would make invalid SQL, so no command is run. -1 tells this case
            // apart from a delete that matched 0 rows.
            if (idList == null || idList.Count == 0)
            {
                return -1;
            }

            DbCommand command = dbConnection.CreateCommand();
            // Only the array's length matters here: it sets how many IN placeholders the condition
            // gets, one per id. CreateParameterList then has to bind exactly idList.Count
            // parameters under the same column name for the placeholders to line up.
            string idCondition = queryBuilder.CreateConditionWithInWithParameters(_idColumnName, new string[idList.Count], false, true);
            string query = queryBuilder.CreateDeleteQuery(tableName, idCondition);
            command.CommandText = query;

            CreateParameterList(idList, command, _idColumnName);

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Deletes the location history entries with the given ids
        /// </summary>
        /// <param name="idList">Location history ids to delete</param>
        /// <returns>the number of rows, that were affected by this operation, or -1 if the list is null or empty</returns>
        public int DeleteSmartphoneLocationHistoryById(List<int> idList)
        {
            // The check is repeated here so that a null or empty list returns before any
            // connection is opened.
            if (idList == null || idList.Count == 0)
            {
                return -1;
            }

            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                return DeleteSmartphoneLocationHistoryById(idList, dbConnection);
            }
        }

        /// <summary>
        /// Deletes the location history entries of the given smartphone ids, on the given database connection
        /// </summary>
        /// <param name="idList">Smartphone ids whose location history should be deleted</param>
        /// <param name="dbConnection">Database connection, in which the delete operation should be done</param>
        /// <returns>the number of rows, that were affected by this operation, or -1 if the list is null or empty</returns>
        public int DeleteSmartphoneLocationHistoryBySmartphoneId(List<int> idList, DbConnection dbConnection)
        {
            if (idList == null || idList.Count == 0)
            {
                return -1;
            }

            DbCommand command = dbConnection.CreateCommand();
            string idCondition = queryBuilder.CreateConditionWithInWithParameters(_smartphoneIdColumnName, new string[idList.Count], false, true);
            string query = queryBuilder.CreateDeleteQuery(tableName, idCondition);
            command.CommandText = query;

            CreateParameterList(idList, command, _smartphoneIdColumnName);

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Deletes the location history entries of the given smartphone ids
        /// </summary>
        /// <param name="idList">Smartphone ids whose location history should be deleted</param>
        /// <returns>the number of rows, that were affected by this operation, or -1 if the list is null or empty</returns>
        public int DeleteSmartphoneLocationHistoryBySmartphoneId(List<int> idList)
        {
            // The check comes before CreateNewConnection, so no connection is opened for an empty
            // request.
            if (idList == null || idList.Count == 0)
            {
                return -1;
            }

            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                return DeleteSmartphoneLocationHistoryBySmartphoneId(idList, dbConnection);
            }
        }

        /// <summary>
        /// Gets the location history of the smartphones with the given smartphone ids, in the specified database connection
        /// </summary>
        /// <param name="ids">List of smartphone ids for the smartphones to search for</param>
        /// <param name="dbConnection">Database connection, in which the search operation should be done</param>
        /// <returns>List of the location history entries, ordered by smartphone id and newest first, or null if no ids are given</returns>
        public List<SmartphoneLocationHistory> GetSmartphoneListById(List<int> ids, DbConnection dbConnection)
        {
            // Returns null rather than an empty list when there are no ids, so callers must check
            // for null.
            if (ids == null || ids.Count < 1)
            {
                return null;
            }

            DbCommand command = dbConnection.CreateCommand();
            // The condition gets one placeholder per id. The loop below binds "@" + column name +
            // index, counting from 0, so the parameter count and naming must match what this call
            // generates. For three ids the parameters are @<column>0, @<column>1 and @<column>2.
            string condition = queryBuilder.CreateConditionWithInWithParameters(_smartphoneIdColumnName, ids.Count, false, true);

            int count = 0;
            foreach (int id in ids)
            {
                CreateParameter(command, id, "@" + _smartphoneIdColumnName + count);
                count++;
            }

            // Rows are sorted by smartphone id, then by location time descending, so each phone's
            // entries sit together with the newest first.
            return GetSmartphoneList(condition, "ORDER BY " + _smartphoneIdColumnName + ", " + _locationDateTimeColumnName +  " DESC", command);
        }

        /// <summary>
        /// Gets the location history of the smartphones with the given smartphone ids
        /// </summary>
        /// <param name="ids">List of smartphone ids for the smartphones to search for</param>
        /// <returns>List of the location history entries, ordered by smartphone id and newest first, or null if no ids are given</returns>
        public List<SmartphoneLocationHistory> GetSmartphoneListById(List<int> ids)
        {
            // The check comes before CreateNewConnection, so no connection is opened when there is
            // nothing to query.
            if (ids == null || ids.Count < 1)
            {
                return null;
            }

            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                return GetSmartphoneListById(ids, dbConnection);
            }
        }

        private List<SmartphoneLocationHistory> GetSmartphoneList(string condition, string orderBy, DbCommand command)
        {
            DataSetEAS.SmartphoneLocationHistoryDataTable table = GetSmartphoneDataTable(condition, orderBy, command);
            return CreateSmartphoneList(table);
        }

        private DataSetEAS.SmartphoneLocationHistoryDataTable GetSmartphoneDataTable(string condition, string orderBy, DbCommand command)
        {
            DataSetEAS.SmartphoneLocationHistoryDataTable table = new DataSetEAS.SmartphoneLocationHistoryDataTable();
            // A null first argument is passed for the select part, and the command's parameters
            // must already be bound before the adapter fills the table.
            string query = queryBuilder.CreateSelectQuery(null, tableName, condition, orderBy);
            command.CommandText = query;

            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(table);
            }

            return table;
        }

        private static List<SmartphoneLocationHistory> CreateSmartphoneList(DataSetEAS.SmartphoneLocationHistoryDataTable table)
        {
            List<SmartphoneLocationHistory> smartphones = new List<SmartphoneLocationHistory>();

            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                // Rows that map to null are dropped. The Where clause also keeps the sort order of
                // the query.
                smartphones.AddRange(table.Rows.Cast<DataSetEAS.SmartphoneLocationHistoryRow>().Select(CreateSmartphoneLocationHistory).Where(smartphone => smartphone != null));
            }

            return smartphones;
        }

        private static SmartphoneLocationHistory CreateSmartphoneLocationHistory(DataSetEAS.SmartphoneLocationHistoryRow row)
        {
            // A NULL latitude or longitude in the database becomes 0, so a stored missing position
            // cannot be told apart from 0,0 after reading.
            double latitude = row.IsLatitudeNull() ? 0 : row.Latitude;
            double longitude = row.IsLongitudeNull() ? 0 : row.Longitude;

            // A NULL location time becomes DateTime.MinValue.
            DateTime time = DateTime.MinValue;
            if (!row.IsLocationDateTimeNull())
            {
                time = row.LocationDateTime;
            }

            return new SmartphoneLocationHistory(row.SmartphoneId, latitude, longitude, time, row.Id);
        }
    }
}
