/*
 * Data access for the ASE servers table: each server is an id, name, IP address and port, and the
 * class adds, changes, deletes and reads these rows. The column names come from the typed
 * ASEServersDataTable. All SQL is built through the inherited query builder with named parameters.
 * Reads go through one private GetAseServers path that adds the IN-list parameters, runs a select
 * through a data adapter into a typed table, and turns each row into an AseServer. The
 * backup-server queries join against the BackupASEServers table and, for backup lookups, order the
 * rows by the server index column.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Runtime.InteropServices;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using System.Data;

namespace Cylerio.ASE.DAL.TableAdapters
{
	[ComVisible(false)]
	public class AseServersTableAdapter : DataTableAdapter<DataSetEAS.ASEServersDataTable>
	{
		/// <summary>
		/// Column names are read once from a typed ASEServersDataTable, so the SQL uses the same
		/// names as the typed rows that are later filled.
		/// </summary>
		public readonly string IdColumnName;
		public readonly string ServerNameColumnName;
		public readonly string IpAddressColumnName;
		public readonly string ServerPortColumnName;
		/// <summary>
		/// Select list used by every query that fills an ASEServersDataTable; the order is Id,
		/// ServerName, IpAddress, ServerPort.
		/// </summary>
		private readonly string[] _columnNames;

		public AseServersTableAdapter(DatabaseType databaseType)
			: base(databaseType)
		{
			var table = new DataSetEAS.ASEServersDataTable();
			IdColumnName = table.IdColumn.ColumnName;
			ServerNameColumnName = table.ServerNameColumn.ColumnName;
			IpAddressColumnName = table.IpAddressColumn.ColumnName;
			ServerPortColumnName = table.ServerPortColumn.ColumnName;
			_columnNames = new[] { IdColumnName, ServerNameColumnName, IpAddressColumnName, ServerPortColumnName };

			KeepConnectionOpen = true;
		}

		public int Insert(string serverName, string ipAddress, int serverPort)
		{
			// The name lookup goes through the IList<string> overload, and only the first returned
			// row is compared with an exact, case-sensitive Equals, so the database match alone
			// does not block the insert.
			var aseServersFound = GetAseServers(new[] { serverName });
			if (aseServersFound != null && aseServersFound.Count > 0 && aseServersFound[0].ServerName != null && aseServersFound[0].ServerName.Equals(serverName))
			{
				// An existing server with that name returns -1 instead of a row count, and nothing
				// is written.
				return -1;
			}
			using (var connection = CreateNewConnection(true))
			{
				var command = connection.CreateCommand();
				string query = queryBuilder.CreateInsertQueryWithParameters(tableName, new[] { ServerNameColumnName, IpAddressColumnName, ServerPortColumnName });
				command.CommandText = query;
				// Null name or IP is stored as an empty string, so no parameter is ever null.
				CreateParameter(command, serverName ?? string.Empty, "@" + ServerNameColumnName);
				CreateParameter(command, ipAddress ?? string.Empty, "@" + IpAddressColumnName);
				CreateParameter(command, serverPort, "@" + ServerPortColumnName);

				int rowsAffected = command.ExecuteNonQuery();
				return rowsAffected;
			}
		}

		public int? InsertAndReturnId(string serverName, string ipAddress, int serverPort)
		{
			var aseServersFound = GetAseServers(new[] { serverName });
			if (aseServersFound != null && aseServersFound.Count > 0 && aseServersFound[0].ServerName != null && aseServersFound[0].ServerName.Equals(serverName))
			{
				// As in Insert, -1 signals a duplicate name, which callers must tell apart from a
				// real id and from null.
				return -1;
			}
			using (var connection = CreateNewConnection(true))
			{
				var command = connection.CreateCommand();
				string query = queryBuilder.CreateInsertQueryWithParameters(tableName,
					new[] { ServerNameColumnName, IpAddressColumnName, ServerPortColumnName });
				command.CommandText = query;
				CreateParameter(command, serverName ?? "", "@" + ServerNameColumnName);
				CreateParameter(command, ipAddress ?? "", "@" + IpAddressColumnName);
				CreateParameter(command, serverPort, "@" + ServerPortColumnName);

				// The base overload executes the prepared command on this still-open connection
				// before the using block disposes it.
				return InsertAndReturnId(command, connection);
			}
		}

		public int Delete(IList<int> idList)
		{
			if (idList == null || idList.Count <= 0)
			{
				return 0;
			}
			using (var connection = CreateNewConnection(true))
			{
				var command = connection.CreateCommand();

				// A null or empty list returns above, so the delete query always gets a
				// condition.
				var list = new List<object>(idList.Cast<object>());
				// The IN list gets one parameter per id, so the ids never appear as literal SQL
				// text.
				string condition = CreateConditionWithInWithParametersFromList(command, tableName, IdColumnName, list);
				string query = queryBuilder.CreateDeleteQuery(tableName, condition);

				command.CommandText = query;

				return command.ExecuteNonQuery();
			}
		}

		public int Update(int id, string serverName, string ipAddress, int serverPort)
		{
			using (var connection = CreateNewConnection(true))
			{
				var command = connection.CreateCommand();
				// The id goes into the WHERE clause as its own parameter after the three SET
				// parameters; no matching id gives 0 rows affected.
				string condition = queryBuilder.CreateEqualsConditionWithParameter(IdColumnName, "@" + IdColumnName);
				string query = queryBuilder.CreateUpdateQueryWithParameters(tableName, new[] { ServerNameColumnName, IpAddressColumnName, ServerPortColumnName }, condition);
				command.CommandText = query;
				CreateParameter(command, serverName ?? "", "@" + ServerNameColumnName);
				CreateParameter(command, ipAddress ?? "", "@" + IpAddressColumnName);
				CreateParameter(command, serverPort, "@" + ServerPortColumnName);
				CreateParameter(command, id, "@" + IdColumnName);

				return command.ExecuteNonQuery();
			}
		}

		public List<AseServer> GetAseServers(IList<int> idList = null)
		{
			// A null or empty list becomes a null condition list, which yields no filter, so every
			// server is returned, sorted by server name.
			var list = (idList != null && idList.Count > 0) ? new List<object>(idList.Cast<object>()) : null;

			return GetAseServers(tableName, IdColumnName, list, ServerNameColumnName);
		}

		public List<AseServer> GetAseServers(IList<string> serverNameList, DbConnection dbConnection = null)
		{
			List<object> list = null;
			if (serverNameList != null && serverNameList.Count > 0)
			{
				list = new List<object>();
				foreach (var serverName in serverNameList)
				{
					list.Add(serverName);
				}
			}
			// Without a caller connection the private overload opens and disposes its own; with
			// one, the caller keeps ownership and must keep it open.
			if (dbConnection == null)
			{
				return GetAseServers(tableName, ServerNameColumnName, list);
			}

			return GetAseServers(tableName, ServerNameColumnName, list, dbConnection);
		}

		/// <summary>
		/// This method returns a list of servers.
		/// All entries that are found in the idList will NOT be included.
		///
		/// Simple statement:
		/// You can return all servers for which a backup server has NOT been associated yet.
		/// You need to pass the ids of the servers that have a backup server associated to it.
		/// The result will return the servers that have NO association, if any.
		/// </summary>
		public List<AseServer> GetAvailableAseServers(IList<int> idList)
		{
			// Without an adapter the method returns null rather than an empty list, so callers
			// must check for both.
			if (Adapter == null)
			{
				return null;
			}
			if (idList == null || idList.Count <= 0)
			{
				// With no ids to exclude this is the id-list read with no filter, so every server
				// is returned.
				return GetAseServers(null);
			}
			var backupRelatedTable = new DataSetEAS.BackupASEServersDataTable();
			var table = new DataSetEAS.ASEServersDataTable();
			using (var connection = CreateNewConnection(true))
			{
				var command = connection.CreateCommand();
				var list = new List<object>(idList.Cast<object>());
				string condition = CreateConditionWithInWithParametersFromList(command, backupRelatedTable.TableName,
					backupRelatedTable.ServerNameIdColumn.ColumnName, list);
				// Subquery selecting the backup server ids linked to any server in idList.
				string query = queryBuilder.CreateSelectQuery(new[] { backupRelatedTable.TableName + "." + backupRelatedTable.BackupServerNameIdColumn.ColumnName }, backupRelatedTable.TableName, condition, null, false, false);
				condition = queryBuilder.CreateConditionWithIn(tableName + "." + IdColumnName, query, false, false);
				// The same ids are added a second time under parameter names built from the Id
				// column, so the given servers themselves are also excluded. Example: idList {3}
				// with server 3 backed up by 8 leaves every server except 3 and 8.
				string condition2 = CreateConditionWithInWithParametersFromList(command, tableName, IdColumnName, list, false, false);
				// The WHERE is written here because both conditions were built with includeWhere
				// set to false.
				string filter = " WHERE NOT ((" + condition + ") OR (" + condition2 + "))";
				query = queryBuilder.CreateSelectQuery(_columnNames, tableName, filter, null, true, false);
				command.CommandText = query;
				using (var dataAdapter = CreateDataAdapter())
				{
					dataAdapter.SelectCommand = command;
					dataAdapter.Fill(table);
				}
			}

			return CreateAseServerList(table);
		}

		public Dictionary<AseServer, int> GetBackupServersByAseServers(int aseServerId, DbConnection dbConnection)
		{
			if (Adapter == null)
			{
				return null;
			}
			var relationTable = new DataSetEAS.BackupASEServersDataTable();
			var table = new DataTable();
			// The command runs on the caller's connection, which this method neither opens nor
			// disposes.
			var command = dbConnection.CreateCommand();

			// We order backupservers according to their index. This way, the first backup server in the list is our first receiver in case of an disaster
			string query = "SELECT " + tableName + ".*, " + relationTable.ServerIndexColumn.ColumnName + " FROM " + relationTable.TableName + " LEFT JOIN " + tableName + " ON " + relationTable.TableName + "." + relationTable.BackupServerNameIdColumn + " = " + tableName + "." + IdColumnName + " ";
			query += queryBuilder.CreateEqualsConditionWithParameter(relationTable.ServerNameIdColumn.ColumnName, null);
			query += " ORDER BY " + relationTable.ServerIndexColumn.ColumnName + ";";
			CreateParameter(command, aseServerId, "@" + relationTable.ServerNameIdColumn);

			command.CommandText = query;
			using (var dataAdapter = CreateDataAdapter())
			{
				dataAdapter.SelectCommand = command;
				dataAdapter.Fill(table);
			}

			// Rows come in ascending server index order, and each backup server maps to its index
			// in the returned dictionary.
			return CreateBackupAseServerListOrdered(table);
		}

		public int? Exists(string serverName)
		{
			// Unlike Insert, any returned row counts as a match; the id of the first row, in
			// server name order, is returned.
			var aseServersFound = GetAseServers(new List<string> { serverName });
			if (aseServersFound != null && aseServersFound.Count > 0)
			{
				return aseServersFound[0].Id;
			}
			return null;
		}

		private List<AseServer> GetAseServers(string fromTableName, string conditionColumnName, IList<object> conditionList, string orderByColumnName = null)
		{
			using (var connection = CreateNewConnection(true))
			{
				return GetAseServers(fromTableName, conditionColumnName, conditionList, connection, orderByColumnName);
			}
		}

		private List<AseServer> GetAseServers(string fromTableName, string conditionColumnName, IList<object> conditionList, DbConnection dbConnection, string orderByColumnName = null)
		{
			if (Adapter == null)
			{
				return null;
			}
			var table = new DataSetEAS.ASEServersDataTable();
			var dataSet = new DataSet("dataSet");
			dataSet.Tables.Add(table);
			// Constraint checks of the typed table are suspended while it is filled, so rows that
			// break its constraints do not make Fill throw.
			dataSet.EnforceConstraints = false;
			var command = dbConnection.CreateCommand();
			string condition = CreateConditionWithInWithParametersFromList(command, fromTableName, conditionColumnName, conditionList);

			// With no explicit sort column the rows are ordered by the column being filtered, e.g.
			// by server name for name lookups.
			if (orderByColumnName == null)
			{
				orderByColumnName = conditionColumnName;
			}
			string orderBy = " ORDER BY " + fromTableName + "." + orderByColumnName;
			string query = queryBuilder.CreateSelectQuery(_columnNames, fromTableName, condition, orderBy);

			command.CommandText = query;
			using (var dataAdapter = CreateDataAdapter())
			{
				dataAdapter.SelectCommand = command;
				dataAdapter.Fill(table);
			}

			return CreateAseServerList(table);
		}

		private string CreateConditionWithInWithParametersFromList(DbCommand command, string conditionTableName, string conditionColumnName, IList<object> list, bool isNot = false, bool includeWhere = true)
		{
			// An empty string means no condition, and the select query then returns the whole
			// table.
			if (list == null || list.Count <= 0)
			{
				return string.Empty;
			}
			var parameterList = new string[list.Count];
			for (int i = 0; i < list.Count; i++)
			{
				// Parameter names are the column name plus a 1-based index, e.g. a list of two
				// values on column C gives @C1 and @C2, bound in list order.
				parameterList[i] = "@" + conditionColumnName + (i + 1);
				CreateParameter(command, list[i], parameterList[i]);
			}
			return queryBuilder.CreateConditionWithInWithParameters(conditionTableName + "." + conditionColumnName, parameterList, isNot, includeWhere);
		}

		/// <summary>
		/// This method creates AseServer out of an DataTable.
		/// </summary>
		private static List<AseServer> CreateAseServerList(DataSetEAS.ASEServersDataTable table)
		{
			var list = new List<AseServer>();
			if (table != null && table.Rows != null && table.Rows.Count > 0)
			{
				// Rows that fail to convert come back as null and are dropped, so the list can be
				// shorter than the table.
				list.AddRange((from DataSetEAS.ASEServersRow row in table.Rows select CreateAseServer(row)).Where(aseServer => aseServer != null));
			}
			return list;
		}

		/// <summary>
		/// this method creates one AseServer out of a data row.
		/// </summary>
		private static AseServer CreateAseServer(DataSetEAS.ASEServersRow row)
		{
			// Typed row properties throw on database nulls; such a row is logged and skipped
			// instead of failing the whole read.
			try
			{
				int id = row.Id;
				string serverName = row.ServerName;
				string ipAddress = row.IpAddress;
				int serverPort = row.ServerPort;
				var aseServer = new AseServer(id, serverName, ipAddress, serverPort);
				return aseServer;
			}
			catch (Exception exception)
			{
				Logger.LogException(exception);
			}
			return null;
		}

		private Dictionary<AseServer, int> CreateBackupAseServerListOrdered(DataTable table)
		{
			var ordertedBackupList = new Dictionary<AseServer, int>();
			if (table != null && table.Rows != null && table.Rows.Count > 0)
			{
				// Any row whose conversion failed yields null and is left out of the dictionary.
				var list = from DataRow row in table.Rows select CreateBackupAseServerOrdered(row);
				foreach (var keyValuePair in list)
				{
					if (keyValuePair != null)
					{
						ordertedBackupList.Add(keyValuePair.Value.Key, keyValuePair.Value.Value);
					}
				}
			}
			return ordertedBackupList;
		}

		private KeyValuePair<AseServer, int>? CreateBackupAseServerOrdered(DataRow row)
		{
			try
			{
				// Columns are read by name from an untyped row, so a null from the LEFT JOIN makes
				// an int cast throw; the row is then logged and skipped.
				int id = (int)row[IdColumnName];
				string serverName = row[ServerNameColumnName] as string;
				string ipAddress = row[IpAddressColumnName] as string;
				int serverPort = (int)row[ServerPortColumnName];
				int serverIndex = (int)row[BackupAseServersTableAdapter.ServerIndexColumnName];

				var aseServer = new AseServer(id, serverName, ipAddress, serverPort);
				var keyValuePair = new KeyValuePair<AseServer, int>(aseServer, serverIndex);
				return keyValuePair;
			}
			catch (Exception exception)
			{
				Logger.LogException(exception);
			}
			return null;
		}
	}
}
