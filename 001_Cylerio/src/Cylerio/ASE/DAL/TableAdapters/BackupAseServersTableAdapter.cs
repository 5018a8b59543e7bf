/*
 * Keeps the list of backup servers for each server, with rows that pair a server name id with a
 * backup server name id and an index giving the backup's order. Each method opens its own
 * connection, builds SQL through queryBuilder or string.Format, binds ids as parameters named "@"
 * plus a column name and then executes. CreateTable adds a unique constraint on the server/backup
 * pair. Reads fill a DataTable through a data adapter and turn each row into a BackupAseServer,
 * dropping rows that fail to convert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.InteropServices;

using Cylerio.ASE.DataModel.Configuration;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DAL.TableAdapters
{
	[ComVisible(false)]
	public class BackupAseServersTableAdapter : DataTableAdapter<DataSetEAS.BackupASEServersDataTable>
	{
		/// <summary>
		/// These two names are readonly per instance, while ServerIndexColumnName is static and is
		/// set again by every constructor call.
		/// </summary>
		public readonly string ServerNameIdColumnName;
		public readonly string BackupServerNameIdColumnName;
		public static string ServerIndexColumnName = "ServerIndex";

		/// <summary>
		/// The column order here is the select order used by GetBackupAseServers.
		/// </summary>
		private readonly string[] _columnNames;


		#region " Constructors "

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="databaseType"></param>
		public BackupAseServersTableAdapter(DatabaseType databaseType)
			: base(databaseType)
		{
			var dataTable = new DataSetEAS.BackupASEServersDataTable();
			ServerNameIdColumnName = dataTable.ServerNameIdColumn.ColumnName;
			BackupServerNameIdColumnName = dataTable.BackupServerNameIdColumn.ColumnName;
			ServerIndexColumnName = dataTable.ServerIndexColumn.ColumnName;
			_columnNames = new[] {ServerNameIdColumnName, BackupServerNameIdColumnName, ServerIndexColumnName};

			// Per default set KeepConnectionOpen to True since we'll be opening and closing multiple times.
			KeepConnectionOpen = true;
		}

		#endregion

		#region " Methods "

		public override bool CreateTable(DbConnection dbConnection)
		{
			// Only MSSQL puts the table name and an underscore into the constraint name. Elsewhere
			// indexName stays null, which string concatenation treats as empty, giving for example
			// "uc_ServerNameIdBackupServerNameId".
			string indexName = null;
			if (databaseType == DatabaseType.MSSQL)
			{
				// Add extra underscore in the index name
				indexName = tableName + "_";
			}
			var uniqueConstraintName = "uc_" + indexName + ServerNameIdColumnName + BackupServerNameIdColumnName;
			var createConstraintQuery = queryBuilder.CreateUniqueConstraintQuery(uniqueConstraintName,
			                                                                     new[]
			                                                                     {ServerNameIdColumnName, BackupServerNameIdColumnName});
			return CreateTable(new[] {createConstraintQuery}, dbConnection);
		}

		/// <summary>
		/// Insert Query
		/// </summary>
		/// <param name="serverNameId"></param>
		/// <param name="backupServerNameId"></param>
		/// <returns>1 if successful; otherwise 0</returns>
		public int Insert(int serverNameId, int backupServerNameId)
		{
			using (var sqlConnection = CreateNewConnection())
			{
				var command = sqlConnection.CreateCommand();
				var names = new[]
				{
					tableName, ServerNameIdColumnName, BackupServerNameIdColumnName, ServerIndexColumnName
				};
				// The new backup goes to the end of the server's list. INSERT ... SELECT computes
				// 1 + the highest ServerIndex among that server's rows, or 1 if it has none, so
				// existing indexes 1 and 2 give 3. The three branches write this same rule in each
				// dialect.
				var query = string.Format("INSERT INTO {0} ({1}, {2}, {3}) ", names);

				if (databaseType == DatabaseType.MySQL)
				{
					query += string.Format("SELECT @{1}, @{2}, IF(MAX({3}) IS NULL, 1, 1 + MAX({3}))", names);
				}
				else if (databaseType == DatabaseType.MSSQL)
				{
					// Same rule written with the two-argument ISNULL for MSSQL.
					query += string.Format("SELECT @{1}, @{2}, ISNULL(MAX({3}), 0) + 1", names);
				}
				else
				{
					// Same rule written with iif/ISNULL for the other non-MySQL dialects.
					query += string.Format("SELECT @{1}, @{2}, iif(ISNULL(MAX({3})), 1, 1 + MAX({3}))", names);
				}
				// Reusing the names array lets {0} and {1} resolve to the table and the server
				// column. Because MAX is an aggregate without GROUP BY, the SELECT yields one row
				// even when the server has no backups yet.
				query += string.Format(" FROM {0} WHERE {1}=@{1};", names);
				command.CommandText = query;

				CreateParameter(command, serverNameId, "@" + ServerNameIdColumnName);
				CreateParameter(command, backupServerNameId, "@" + BackupServerNameIdColumnName);

				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Insert Query
		/// </summary>
		/// <param name="serverNameId"></param>
		/// <param name="backupServerNameId"></param>
		public int Insert(int serverNameId, int backupServerNameId, int index)
		{
			// The caller chooses the index, and it is not checked against existing rows.
			using (var sqlConnection = CreateNewConnection())
			{
				var command = sqlConnection.CreateCommand();
				var query = queryBuilder.CreateInsertQueryWithParameters(tableName,
				                                                         ServerNameIdColumnName, BackupServerNameIdColumnName,
				                                                         ServerIndexColumnName);
				command.CommandText = query;

				CreateParameter(command, serverNameId, "@" + ServerNameIdColumnName);
				CreateParameter(command, backupServerNameId, "@" + BackupServerNameIdColumnName);
				CreateParameter(command, index, "@" + ServerIndexColumnName);

				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Delete Query on ServerNameId and BackupServerNameId
		/// </summary>
		/// <param name="serverNameId"></param>
		/// <param name="backupServerNameId"></param>
		public int Delete(int serverNameId, int backupServerNameId)
		{
			using (var sqlConnection = CreateNewConnection())
			{
				var command = sqlConnection.CreateCommand();

				// Both conditions are combined, so only the given pair is deleted. Under the
				// unique constraint from CreateTable that is at most one row.
				var conditionA = queryBuilder.CreateEqualsConditionWithParameter(ServerNameIdColumnName,
				                                                                 "@" + ServerNameIdColumnName);

				var conditionB = queryBuilder.CreateEqualsConditionWithParameter(BackupServerNameIdColumnName,
				                                                                 "@" + BackupServerNameIdColumnName, false, false);

				var condition = queryBuilder.CombineConditions(new List<string> { conditionA, conditionB });

				var query = queryBuilder.CreateDeleteQuery(tableName, condition);
				command.CommandText = query;

				CreateParameter(command, serverNameId, "@" + ServerNameIdColumnName);
				CreateParameter(command, backupServerNameId, "@" + BackupServerNameIdColumnName);

				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Delete Query on ServerNameId
		/// </summary>
		/// <param name="idList">ServerNameIds</param>
		public int DeleteByAseServers(IList<int> idList)
		{
			if (idList == null || idList.Count == 0)
			{
				return 0;
			}
			using (var sqlConnection = CreateNewConnection())
			{
				var command = sqlConnection.CreateCommand();

				// An empty or null list would give an empty condition, so such a list returns
				// early above.
				var condition = CreateConditionWithInWithParametersFromList(command, tableName,
				                                                            ServerNameIdColumnName, idList);

				var query = queryBuilder.CreateDeleteQuery(tableName, condition);
				command.CommandText = query;

				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Delete Query on ServerNameId
		/// </summary>
		/// <param name="idList">ServerNameIds</param>
		public int DeleteByBackupAseServers(IList<int> idList)
		{
			if (idList == null || idList.Count == 0)
			{
				return 0;
			}
			using (var sqlConnection = CreateNewConnection())
			{
				var command = sqlConnection.CreateCommand();

				// This works the same way as DeleteByAseServers but matches the backup column,
				// removing rows where the listed servers act as backups.
				var condition = CreateConditionWithInWithParametersFromList(command, tableName,
				                                                            BackupServerNameIdColumnName, idList);

				var query = queryBuilder.CreateDeleteQuery(tableName, condition);
				command.CommandText = query;

				return command.ExecuteNonQuery();
			}
		}

		public int Update(int serverNameId, int backupServerNameId, int index)
		{
			using (var sqlConnection = CreateNewConnection())
			{
				var command = sqlConnection.CreateCommand();

				// The condition is written by hand with table-qualified columns. The new index is
				// handed to CreateUpdateQuery as a value, while the two ids are bound as
				// parameters below.
				var condition = String.Format(" WHERE {0}.{1}=@{1} AND {0}.{2}=@{2}", tableName, ServerNameIdColumnName, BackupServerNameIdColumnName);

				var query =
					queryBuilder.CreateUpdateQuery(tableName, new[] { ServerIndexColumnName }, new object[] { index }, condition);
				command.CommandText = query;

				CreateParameter(command, serverNameId, "@" + ServerNameIdColumnName);
				CreateParameter(command, backupServerNameId, "@" + BackupServerNameIdColumnName);

				return command.ExecuteNonQuery();
			}
		}

		public List<BackupAseServer> GetBackupAseServers(IList<int> serverNameIdList = null)
		{
			// With no Adapter this returns null instead of an empty list.
			if (Adapter == null)
			{
				return null;
			}

			var data = new DataTable();
			using (var sqlConnection = CreateNewConnection())
			{
				var command = sqlConnection.CreateCommand();

				// A null or empty list gives an empty condition, so every row is read. The sort
				// puts each server's backups together in index order.
				var condition = CreateConditionWithInWithParametersFromList(command, tableName, ServerNameIdColumnName, serverNameIdList);
				var sort = " ORDER BY " + tableName + "." + ServerNameIdColumnName + ", " + tableName + "." + ServerIndexColumnName;
				var query = queryBuilder.CreateSelectQuery(_columnNames, tableName, condition, sort);

				command.CommandText = query;

				// Create Data using adapter
				using (var adapter = CreateDataAdapter())
				{
					adapter.SelectCommand = command;
					adapter.Fill(data);
				}

				return CreateBackupAseServerList(data);
			}
		}

		private string CreateConditionWithInWithParametersFromList(DbCommand command, string conditionTableName, string conditionColumnName,
		                                                           IList<int> list, bool isNot = false, bool includeWhere = true)
		{
			if (list == null || list.Count <= 0)
			{
				return string.Empty;
			}

			var valuesArray = new string[list.Count];
			for (var i = 0; i < list.Count; i++)
			{
				valuesArray[i] = "@" + conditionColumnName + (i + 1);
				CreateParameter(command, list[i], valuesArray[i]);
			}
			return queryBuilder.CreateConditionWithInWithParameters(conditionTableName + "." + conditionColumnName, valuesArray, isNot,
			                                                        includeWhere);
		}

		private List<BackupAseServer> CreateBackupAseServerList(DataTable table)
		{
			var backupAseServerList = new List<BackupAseServer>();

			if (table != null && table.Rows != null && table.Rows.Count > 0)
			{
				// Rows that CreateBackupAseServer cannot convert come back as null and are
				// filtered out, so the result holds only complete entries.
				backupAseServerList.AddRange(
					table.Rows.Cast<DataRow>()
						// First Create List
					     .Select(CreateBackupAseServer)
						// Then Filter Null Backup Ase Servers
						 .Where(backupAseServer => backupAseServer != null)
					);
			}

			return backupAseServerList;
		}

		private BackupAseServer CreateBackupAseServer(DataRow row)
		{
			try
			{
				// Each value is unboxed straight to int, so DBNull or a value boxed as another
				// numeric type throws. The exception is logged and the row becomes null.
				var serverNameId = (int)row[ServerNameIdColumnName];
				var backupServerNameId = (int)row[BackupServerNameIdColumnName];
				var index = (int)row[ServerIndexColumnName];
				var alert = new BackupAseServer(serverNameId, backupServerNameId, index);

				return alert;
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
			}
			return null;
		}

		#endregion

	}
}
