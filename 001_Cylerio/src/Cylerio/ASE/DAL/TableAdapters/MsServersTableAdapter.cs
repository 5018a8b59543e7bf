#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.InteropServices;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

#endregion

namespace Cylerio.ASE.DAL.TableAdapters
{
    // ReSharper disable once InconsistentNaming
    /// <summary>
    /// The adapter to handle connection and data request with the mobilserver database.
    /// </summary>
    [ComVisible(false)]
    public class MsServersTableAdapter : DataTableAdapter<DataSetEAS.MSServersDataTable>
    {
        #region Public methods

        /// <summary>
        /// Returns a filtered MS-Server table by the specified list of mobilserver ids and ordered by server name.
        /// </summary>
        /// <param name="idList">Filter list of mobilserver ids.</param>
        /// <returns>Filtered MS-Server table.</returns>
        public DataTable GetMsServers(IList<int> idList = null)
        {
            // Without a configured adapter every query method returns null rather than an empty
            // table, so callers must check for null.
            if (Adapter == null)
            {
                return null;
            }

            DataTable dataTable = new DataTable();
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();

                // filter by mobilserver ids
                string cond = idList != null && idList.Count > 0
                    ? CreateConditionWithInWithParametersFromList(command, tableName, IdColumnName, idList, false, true)
                    : "";

                string orderBy = " ORDER BY " + tableName + "." + NameColumnName;

                // Column names and the ORDER BY clause are concatenated into the SQL text; only
                // the id values go in as parameters.
                string sqlString = queryBuilder.CreateSelectQuery(_columnNames, tableName, cond, orderBy);
                command.CommandText = sqlString;

                // The command is bound to the connection opened above, so the adapter must fill
                // inside the using block before that connection is disposed.
                using (DbDataAdapter dataAdapter = CreateDataAdapter())
                {
                    dataAdapter.SelectCommand = command;
                    dataAdapter.Fill(dataTable);
                }
            }
            return dataTable;
        }

        /// <summary>
        /// Return all available mobilserver, which are not connected to an ASE server.
        /// </summary>
        public DataTable GetAvailableMsServers(IList<int> serverNameIdList)
        {
            if (Adapter == null)
            {
                return null;
            }
            // With no ASE server ids there is nothing to exclude, so all mobile servers are
            // treated as available, sorted by name.
            if (serverNameIdList == null || serverNameIdList.Count <= 0)
            {
                return GetMsServers();
            }

            DataSetEAS.KP_ASEServers_MSServersDataTable t = new DataSetEAS.KP_ASEServers_MSServersDataTable();
            DataTable dt = new DataTable();

            // build query to filter the not connected ms_servers
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();
                // The subquery picks the mobile server ids linked to any of the given ASE servers;
                // its id parameters are added to the same command as the outer query.
                string cond = CreateConditionWithInWithParametersFromList(command, t.TableName, t.ServerNameIdColumn.ColumnName, serverNameIdList, false, true);
                string select = queryBuilder.CreateSelectQuery(new[] { t.TableName + "." + t.MSServerIdColumn.ColumnName }, t.TableName, cond, null, false, false);

                // Unlike GetMsServersByAseServers, this passes true for the NOT flag, keeping only
                // servers outside the linked set, and sets no ORDER BY.
                cond = queryBuilder.CreateConditionWithIn(tableName + "." + IdColumnName, select, true, true);
                string sqlString = queryBuilder.CreateSelectQuery(_columnNames, tableName, cond, null, true, false);
                command.CommandText = sqlString;

                using (DbDataAdapter adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(dt);
                }
            }

            return dt;
        }

        /// <summary>
        /// Returns mobilserver records filtered by a list of related ASE-servers sorted by name.
        /// </summary>
        /// <param name="serverNameIdList">List of ASE-server ids</param>
        public DataTable GetMsServersByAseServers(IList<int> serverNameIdList)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                // The connection is disposed when the using block ends, after the returned table
                // has been filled.
                return GetMsServersByAseServers(serverNameIdList, dbConnection);
            }
        }


        /// <summary>
        /// Returns mobilserver records filtered by a list of related ASE-servers sorted by name.
        /// </summary>
        /// <param name="serverNameIdList">List of ASE-server ids</param>
        /// <param name="dbConnection">Database connection</param>
        public DataTable GetMsServersByAseServers(IList<int> serverNameIdList, DbConnection dbConnection)
        {
            if (Adapter == null)
            {
                return null;
            }
            // An empty filter returns all mobile servers, not none, and opens its own connection
            // instead of using the one passed in.
            if (serverNameIdList == null || serverNameIdList.Count <= 0)
            {
                return GetMsServers();
            }

            DataSetEAS.KP_ASEServers_MSServersDataTable t = new DataSetEAS.KP_ASEServers_MSServersDataTable();
            DataTable dt = new DataTable();

            DbCommand command = dbConnection.CreateCommand();

            string cond = CreateConditionWithInWithParametersFromList(command, t.TableName, t.ServerNameIdColumn.ColumnName, serverNameIdList, false, true);
            string select = queryBuilder.CreateSelectQuery(new[] { t.TableName + "." + t.MSServerIdColumn.ColumnName }, t.TableName, cond, null, false, false);
            // The NOT flag is false here, so this keeps only servers linked to the given ASE
            // servers, the reverse of GetAvailableMsServers.
            cond = queryBuilder.CreateConditionWithIn(tableName + "." + IdColumnName, select, false, true);

            string orderBy = " ORDER BY " + tableName + "." + NameColumnName;

            string sqlString = queryBuilder.CreateSelectQuery(_columnNames, tableName, cond, orderBy);
            command.CommandText = sqlString;

            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(dt);
            }

            return dt;
        }

        /// <summary>
        /// Returns ordered mobilserver records for the specified aseServerId.
        /// </summary>
        /// <param name="aseServerId">The ase-server id to assign the mobilservers.</param>
        public Dictionary<MsServer, int> GetMsServersByAseServers(int aseServerId)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                return GetMsServersByAseServers(aseServerId, dbConnection);
            }
        }



        /// <summary>
        /// Returns ordered mobilserver records for the specified aseServerId.
        /// </summary>
        /// <param name="aseServerId">The ase-server id to assign the mobilservers.</param>
        /// <param name="dbConnection">Database connection</param>
        public Dictionary<MsServer, int> GetMsServersByAseServers(int aseServerId, DbConnection dbConnection)
        {
            if (Adapter == null)
            {
                return null;
            }

            var ksMs = new DataSetEAS.KP_ASEServers_MSServersDataTable();
            DataTable dt = new DataTable();

            DbCommand command = dbConnection.CreateCommand();

            // The link table is on the left side of the LEFT JOIN, so a link row whose mobile
            // server is gone still comes back with null server columns.
            string sqlString = string.Format("SELECT {0}.*, {1} FROM {2} LEFT JOIN {0} ON {2}.{3} = {0}.{4} ",
                tableName, ksMs.ServerIndexColumn.ColumnName, ksMs.TableName, ksMs.MSServerIdColumn, IdColumnName);
            // With a null parameter name the condition is expected to fall back to the default "@"
            // + column name; the parameter added below relies on matching that.
            sqlString += queryBuilder.CreateEqualsConditionWithParameter(ksMs.ServerNameIdColumn.ColumnName, null);
            // Rows come back in ServerIndex order, the per-ASE-server position kept in the link
            // table.
            sqlString += " ORDER BY " + ksMs.ServerIndexColumn.ColumnName + ";";

            // The parameter name is built from the column object, so it relies on the column's
            // string form being its column name.
            CreateParameter(command, aseServerId, "@" + ksMs.ServerNameIdColumn);
            command.CommandText = sqlString;
            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(dt);

            }

            // The dictionary carries each server's ServerIndex as its value; callers must sort by
            // that value because a Dictionary guarantees no order.
            return CreateMsServerListOrdered(dt);
        }

        /// <summary>
        /// Inserts the specified entry and returns the id of the inserted row.
        /// </summary>
        /// <param name="name">Server name</param>
        /// <param name="url">URL to mobile server web service</param>
        public int? InsertAndReturnId(string name, string url)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();
                string sqlString = queryBuilder.CreateInsertQueryWithParameters(
                    tableName, new[] { NameColumnName, UrlColumnName });
                command.CommandText = sqlString;
                // Null name or url is stored as an empty string, so the insert never writes a
                // database null into these columns.
                CreateParameter(command, name ?? "", "@" + NameColumnName);
                CreateParameter(command, url ?? "", "@" + UrlColumnName);
                return InsertAndReturnId(command, dbConnection);
            }
        }


        /// <summary>
        /// Removes the specified list of mobilserver ids.
        /// </summary>
        /// <param name="idList">Id list of mobilserver to remove</param>
        /// <returns>Removed records in the database.</returns>
        public int Delete(IList<int> idList)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();

                // Empty or null idList gives no WHERE clause, so nothing is deleted and 0 is
                // returned.
                string cond = CreateConditionWithInWithParametersFromList(command, tableName, IdColumnName, idList);
                if (string.IsNullOrEmpty(cond))
                {
                    return 0;
                }

                string sqlString = queryBuilder.CreateDeleteQuery(tableName, cond);
                command.CommandText = sqlString;

                return command.ExecuteNonQuery();
            }
        }



        /// <summary>
        /// Updates the specified entry by the mobilserver id.
        /// </summary>
        /// <param name="id">The id of the mobilserver to update.</param>
        /// <param name="name">Servername</param>
        /// <param name="url">URL to mobile server web service</param>
        public virtual int Update(int id, string name, string url)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();

                string cond = queryBuilder.CreateEqualsConditionWithParameter(IdColumnName, "@" + IdColumnName);
                string sqlString = queryBuilder.CreateUpdateQueryWithParameters(tableName,
                    new[]
                    {
                        new KeyValuePair<string, string>(NameColumnName, null),
                        new KeyValuePair<string, string>(UrlColumnName, null)
                    }, cond);
                command.CommandText = sqlString;

                // Unlike InsertAndReturnId, null name or url are passed through unchanged and not
                // replaced with empty strings.
                CreateParameter(command, name, "@" + NameColumnName);
                CreateParameter(command, url, "@" + UrlColumnName);
                CreateParameter(command, id, "@" + IdColumnName);

                // Returns the number of rows changed; 0 means no mobile server has that id.
                return command.ExecuteNonQuery();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns a dictionary mobilserver objects and the server index to define the order.
        /// </summary>
        /// <param name="table">Datatable with serverIndex column</param>
        /// <returns>Dictionary mobilserver objects and the server index to define the order.</returns>
        private Dictionary<MsServer, int> CreateMsServerListOrdered(DataTable table)
        {
            Dictionary<MsServer, int> msServerList = new Dictionary<MsServer, int>();
            // An empty or null table yields an empty dictionary, never null.
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                IEnumerable<KeyValuePair<MsServer, int>> kvpEnumeration = table.Rows.Cast<DataRow>().Select(CreateMsServerOrdered);
                foreach (KeyValuePair<MsServer, int> msServer in kvpEnumeration)
                {
                    // Add throws on a duplicate key; a row that failed conversion gives a default
                    // pair with a null key, and adding that throws as well.
                    msServerList.Add(msServer.Key, msServer.Value);
                }
            }
            return msServerList;
        }


        /// <summary>
        /// Returns a KeyValuePair object mobilserver object and its server index to define the order.
        /// </summary>
        /// <param name="row">Datarow with fields Id, Name, Url, ServerIndex.</param>
        /// <returns>KeyValuePair object mobilserver object and its server index to define the order.</returns>
        private KeyValuePair<MsServer, int> CreateMsServerOrdered(DataRow row)
        {
            try
            {
                // Direct casts throw on DBNull, which happens for link rows whose joined server
                // row is missing.
                int id = (int)row[IdColumnName];
                string name = row[NameColumnName] as string;
                string url = row[UrlColumnName] as string;
                // "ServerIndex" is hard-coded here, while the query selects the column by its
                // generated column name; the two must stay the same.
                int index = (int)row["ServerIndex"];

                var msServer = new MsServer(id, name, url);
                KeyValuePair<MsServer, int> msServerOrdered = new KeyValuePair<MsServer, int>(msServer, index);
                return msServerOrdered;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            // On any conversion failure the error is logged and a default pair with a null
            // MsServer is returned instead of throwing.
            return default(KeyValuePair<MsServer, int>);
        }

        private string CreateConditionWithInWithParametersFromList(DbCommand command, string conditionTableName, string conditionColumnName, IList<int> list, bool isNot = false, bool includeWhere = true)
        {
            // Returns an empty condition for a null or empty list, and callers treat that as no
            // filter.
            if (list == null || list.Count <= 0)
            {
                return string.Empty;
            }

            string[] parameterNames = new string[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                parameterNames[i] = "@" + conditionColumnName + (i + 1);
                CreateParameter(command, list[i], parameterNames[i]);
            }
            return queryBuilder.CreateConditionWithInWithParameters(conditionTableName + "." + conditionColumnName, parameterNames, isNot, includeWhere);
        }
        #endregion

        #region Ctor

        /// <summary>
        ///MobilServers table adapter class constructor
        /// </summary>
        public MsServersTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            DataSetEAS.MSServersDataTable msServers = new DataSetEAS.MSServersDataTable();
            IdColumnName = msServers.IdColumn.ColumnName;
            NameColumnName = msServers.NameColumn.ColumnName;
            UrlColumnName = msServers.UrlColumn.ColumnName;
            _columnNames = new[] { IdColumnName, NameColumnName, UrlColumnName };
            // Set in the base class; its effect on connection lifetime is defined there.
            KeepConnectionOpen = true;
        }

        #endregion

        #region Fields

        /// <summary>
        /// The name of the Id-column in the MS-Servers table.
        /// </summary>
        public readonly string IdColumnName;

        /// <summary>
        /// The name of the Name-column in the MS-Servers table.
        /// </summary>
        public readonly string NameColumnName;

        /// <summary>
        /// The name of the URL-column in the MS-Servers table.
        /// </summary>
        public readonly string UrlColumnName;

        /// <summary>
        /// The list of column names in the MS-Server table.
        /// </summary>
        private readonly string[] _columnNames;

        #endregion
    }
}
