/*
 * Stores and maintains rows that tie an alert to its active outputs, each row holding an alert id,
 * an output kind saved as text through OutputTypeConverter, a kind id and an optional ASE server
 * id. Each public method opens its own connection with CreateNewConnection and builds SQL either
 * through the inherited queryBuilder or with string.Format. Values are bound through
 * CreateParameter under names made of "@" plus a column name, with an index or digit appended
 * where a name would repeat, and the command then runs on that connection. The static column-name
 * fields are shared by all instances. The upgrade methods alter the table schema and report
 * success as a bool, logging any exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;

using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DAL.TableAdapters
{
	[ComVisible(false)]
	public class ActiveOutputTableAdapter : DataTableAdapter<DataSetEAS.ActiveOutputDataTable>
	{
		#region " Variables "

		/// <summary>
		/// These static names start with the typed table's column names, so other adapters can read
		/// them before an instance exists; every constructor call sets them again.
		/// </summary>
		public static string AlertIdColumnName = "AlertId";
		public static string AseIdColumnName = "AseId";
		public static string KindColumnName = "Kind";
		public static string KindIdColumnName = "KindId";

		#endregion

		#region " Constructors "

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="databaseType"></param>
		public ActiveOutputTableAdapter(DatabaseType databaseType)
			: base(databaseType)
		{
			var dataTable = new DataSetEAS.ActiveOutputDataTable();
			AlertIdColumnName = dataTable.AlertIdColumn.ColumnName;
			KindColumnName = dataTable.KindColumn.ColumnName;
			KindIdColumnName = dataTable.KindIdColumn.ColumnName;

			// Per default set KeepConnectionOpen to True since we'll be opening and closing multiple times.
			KeepConnectionOpen = true;
		}

		#endregion

		#region " Insert Methods "

		/// <summary>
		/// Inserting all active outputs (batch style)
		/// Used for 4.0 and 3.0 databases
		/// </summary>
		/// <param name="activeOutputs"></param>
		/// <returns></returns>
		public virtual int InsertQuery(ActiveOutput[] activeOutputs)
		{
			// This table is only used for its DataColumn objects, which are paired with values for
			// CreateParameters in the one-by-one insert path.
			var data = new DataSetEAS.ActiveOutputDataTable();
			using (var sqlConnection = CreateNewConnection())
			{
				// Insert one by one until we find a fix for ambiguity in inserts and add AseId
				if (databaseType == DatabaseType.MySQL || databaseType == DatabaseType.Access2007)
				{
					// MySQL and Access2007 run one INSERT per output and add up the affected-row
					// counts, so three outputs that each insert one row return 3, and an empty
					// array returns 0 without running a command.
					var numberOfInsertedActiveOutputs = 0;
					foreach (var activeOutput in activeOutputs)
					{
						var command = sqlConnection.CreateCommand();
						command.CommandText = queryBuilder.CreateInsertQueryWithParameters(tableName, AlertIdColumnName,
						                                                                   KindIdColumnName, KindColumnName);

						CreateParameters(command, new KeyValuePair<DataColumn, object>(data.AlertIdColumn, activeOutput.AlertId),
						                 new KeyValuePair<DataColumn, object>(data.KindIdColumn, activeOutput.KindId),
						                 new KeyValuePair<DataColumn, object>(data.KindColumn,
						                                                      OutputTypeConverter.OutputTypeToString(activeOutput.Kind)));

						numberOfInsertedActiveOutputs += command.ExecuteNonQuery();
					}

					return numberOfInsertedActiveOutputs;
				}
				else
				{
					// Other databases get one multi-row INSERT sized to activeOutputs.Length. Each
					// row's parameters carry the row index, for example @AlertId0, @KindId0 and
					// @Kind0 and then @AlertId1, and these names must match what the builder emits
					// for that row count.
					var command = sqlConnection.CreateCommand();
					command.CommandText = queryBuilder.CreateInsertQueryWithParameters(tableName,
					                                                                   new[] { AlertIdColumnName, KindIdColumnName, KindColumnName },
					                                                                   activeOutputs.Length);

					for (var i = 0; i < activeOutputs.Length; i++)
					{
						CreateParameter(command, activeOutputs[i].AlertId, "@" + AlertIdColumnName + i);
						CreateParameter(command, activeOutputs[i].KindId, "@" + KindIdColumnName + i);
						CreateParameter(command, OutputTypeConverter.OutputTypeToString(activeOutputs[i].Kind), "@" + KindColumnName + i);
					}

					return command.ExecuteNonQuery();
				}
			}
		}

		
		#endregion

		#region " Delete Methods "

		/// <summary>
		/// Deletes every row for the alert, whatever its kind, server or kind id.
		/// </summary>
		public virtual int DeleteQueryByAlertId(int alertId)
		{
			return DeleteQuery(alertId, null, null, null);
		}

		public int DeleteQuery(int alertId, OutputType? kind, int? aseId, List<int> kindIdList)
		{
			// A negative alert id returns 0 without opening a connection.
			if (alertId < 0)
			{
				return 0;
			}

			using (var sqlConnection = CreateNewConnection())
			{
				var command = sqlConnection.CreateCommand();
				// Create alert id
				var conditionForAlertId = queryBuilder.CreateEqualsConditionWithParameter(AlertIdColumnName);
				CreateParameter(command, alertId, "@" + AlertIdColumnName);

				// Create ase id
				string conditionForAseId = null;
				if (aseId.HasValue)
				{
					conditionForAseId = queryBuilder.CreateEqualsConditionWithParameter(AseIdColumnName, null, false, false);
					CreateParameter(command, aseId.Value, "@" + AseIdColumnName);
				}

				// Create conditions for kind
				string conditionForKind = null;
				if (kind != null)
				{
					conditionForKind = string.Format("{0}=@{0}", KindColumnName);
					CreateParameter(command, OutputTypeConverter.OutputTypeToString(kind.Value), "@" + KindColumnName);
				}

				// Create conditions for KindIdList
				string conditionForKindId = null;
				if (kindIdList != null && kindIdList.Count > 0)
				{
					// Only the array's length carries meaning here. The loop below binds @KindId0
					// through @KindId{n-1}, so the list [5, 9] binds @KindId0=5 and @KindId1=9.
					conditionForKindId = queryBuilder.CreateConditionWithInWithParameters(KindIdColumnName, new string[kindIdList.Count],
					                                                                      false, false);

					for (var i = 0; i < kindIdList.Count; i++)
					{
						var id = kindIdList[i];
						CreateParameter(command, id, "@" + KindIdColumnName + i);
					}
				}

				// Conditions for filters that were not given stay null and are still placed in the
				// list handed to CombineConditions.
				var condition = queryBuilder.CombineConditions(new List<string> { conditionForAlertId, conditionForAseId, conditionForKind, conditionForKindId });

				var deleteQuery = queryBuilder.CreateDeleteQuery(tableName, condition);
				command.CommandText = deleteQuery;

				return command.ExecuteNonQuery();
			}
		}

		#endregion

		#region " get methods "

		/// <summary>
		/// Counts the rows for an alert, narrowed to one kind only when kind is given, and turns
		/// the scalar result into an int.
		/// </summary>
		public int GetNumberOfRows(int alertId, OutputType? kind)
		{
			using (var sqlConnection = CreateNewConnection())
			{
				var command = sqlConnection.CreateCommand();
				// Create alert id
				var conditionForAlertId = queryBuilder.CreateEqualsConditionWithParameter(AlertIdColumnName);

				// Create conditions for kind
				string conditionForKind = null;
				if (kind != null)
				{
					conditionForKind = string.Format("{0}=@{0}", KindColumnName);
				}

				var condition = queryBuilder.CombineConditions(new List<string> { conditionForAlertId, conditionForKind });

				var selectQuery = queryBuilder.CreateSelectQuery(new[] { "COUNT(*)" }, tableName, condition);

				CreateParameter(command, alertId, "@" + AlertIdColumnName);
				
				// The kind parameter is bound only when its condition was added, so the bound
				// parameters match the placeholders in the query.
				if (kind != null)
				{
					CreateParameter(command, OutputTypeConverter.OutputTypeToString(kind.Value), "@" + KindColumnName);
				}

				command.CommandText = selectQuery;

				return Convert.ToInt32(command.ExecuteScalar());
			}
		}

		/// <summary>
		/// Returns the distinct, non-null AseIds for the alert and kind in read order. For example,
		/// read values 4, NULL, 4, 7 give [4, 7].
		/// </summary>
		public List<int> GetAseServerIdsFromActiveOutput(int alertId, OutputType kind)
		{
			using (var sqlConnection = CreateNewConnection())
			{
				var selectQuery = string.Format("SELECT {0} FROM {1} WHERE {2}=@{2} AND {3}=@{3};",
				                                AseIdColumnName, tableName, AlertIdColumnName, KindColumnName);

				var command = sqlConnection.CreateCommand();
				command.CommandText = selectQuery;

				CreateParameter(command, alertId, "@" + AlertIdColumnName);
				CreateParameter(command, OutputTypeConverter.OutputTypeToString(kind), "@" + KindColumnName);
				var serverIds = new List<int>();
				using (var reader = command.ExecuteReader())
				{
					if (reader.HasRows)
					{
						while (reader.Read())
						{
							// Rows whose AseId is still NULL have no server assigned and are left
							// out.
							if (reader.IsDBNull(0))
							{
								continue;
							}
							var serverId = reader.GetInt32(0);
							if (!serverIds.Contains(serverId))
							{
								serverIds.Add(serverId);
							}
						}
					}
				}
				return serverIds;
			}
		}

		#endregion

		#region " update methods "

		/// <summary>
		/// Assigns aseId to rows of this alert and kind whose AseId is still NULL. numberOfRows
		/// goes into the SQL text rather than a parameter. MySQL caps the update with LIMIT. Other
		/// databases pick up to numberOfRows KindId values with a TOP subquery and update every
		/// still-unassigned matching row that has one of those KindIds.
		/// </summary>
		public int UpdateAseId(int alertId, OutputType kind, int aseId, int numberOfRows)
		{
			using (var sqlConnection = CreateNewConnection())
			{
				var command = sqlConnection.CreateCommand();
				string updateQuery;
				if (databaseType == DatabaseType.MySQL)
				{
					updateQuery =
						string.Format("UPDATE {0} SET {1}=@{1} WHERE {2}=@{2} AND {3}=@{3} AND {1} IS NULL LIMIT {4}", tableName, AseIdColumnName, AlertIdColumnName, KindColumnName,
						              numberOfRows);
				}
				else
				{
					updateQuery =
						string.Format(
							"UPDATE {0} SET {1}=@{1} WHERE {5} IN (SELECT TOP {4} {5} FROM {0} WHERE {2}=@{2} AND {3}=@{3} AND {1} IS NULL) AND {3}=@{3} AND {2}=@{2} AND {1} IS NULL;",
							tableName, AseIdColumnName, AlertIdColumnName, KindColumnName, numberOfRows, KindIdColumnName);
				}

				CreateParameter(command, aseId, "@" + AseIdColumnName);
				CreateParameter(command, alertId, "@" + AlertIdColumnName);
				CreateParameter(command, OutputTypeConverter.OutputTypeToString(kind), "@" + KindColumnName);
				command.CommandText = updateQuery;

				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Replace the old AseId with a new AseId
		/// </summary>
		/// <param name="alertId"></param>
		/// <param name="kind"></param>
		/// <param name="oldAseId"></param>
		/// <param name="newAseId"></param>
		public virtual int ReplaceAseId(int alertId, OutputType kind, int oldAseId, int newAseId)
		{
			using (var sqlConnection = CreateNewConnection())
			{
				var command = sqlConnection.CreateCommand();
				// The old id is bound as @AseId1, the column name with "1" appended, so it stays
				// apart from @AseId, which holds the new value. With oldAseId 3 and newAseId 8,
				// the alert's rows of that kind move from server 3 to server 8.
				var updateQuery = string.Format("UPDATE {0} SET {1}=@{1} WHERE {2}=@{2} AND {3}=@{3} AND {1}=@{4}", tableName, AseIdColumnName, AlertIdColumnName, KindColumnName, AseIdColumnName + 1);

				CreateParameter(command, newAseId, "@" + AseIdColumnName);
				CreateParameter(command, alertId, "@" + AlertIdColumnName);
				CreateParameter(command, OutputTypeConverter.OutputTypeToString(kind), "@" + KindColumnName);
				CreateParameter(command, oldAseId, "@" + AseIdColumnName + 1);
				command.CommandText = updateQuery;

				return command.ExecuteNonQuery();
			}
		}

		#endregion

		#region " Upgrade Active Output "

		/// <summary>
		/// Drops the SiteId column. Returns true once the command runs, or logs the exception and
		/// returns false.
		/// </summary>
		public bool UpgradeTableTo3_0_0_0()
		{
			try
			{
				// Drop the "Site ID" column
				using (var sqlConnection = CreateNewConnection())
				{
					var command = sqlConnection.CreateCommand();
					command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, "SiteId", AlterTableType.Drop);
					command.ExecuteNonQuery();
				}
				return true;
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
			}
			return false;
		}

		public bool UpgradeTableTo3_0_1_0()
		{
			try
			{
				using (var sqlConnection = CreateNewConnection())
				{
					// Here we change the Nullable AlertIdColumn to Non nullable.
					var command = sqlConnection.CreateCommand();
					// The column definition comes from the typed table's AlertId column. MySQL
					// takes the Modify form of ALTER TABLE and the other databases take the Alter
					// form.
					var dataTable = new DataSetEAS.ActiveOutputDataTable();
					var column = queryBuilder.CreateColumn(dataTable.AlertIdColumn);

					command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column,
					                                                         databaseType == DatabaseType.MySQL
					                                                         	? AlterTableType.Modify
					                                                         	: AlterTableType.Alter);
					command.ExecuteNonQuery();
				}
				return true;
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
			}
			return false;
		}

		#endregion

		#region " CodeProject 4.0.9.0 Methods "

		public bool UpgradeTableTo3_5_0_0()
		{
			try
			{
				// Add the "Ase Id" column (AseId)
				using (var sqlConnection = CreateNewConnection())
				{
					var command = sqlConnection.CreateCommand();
					// The added INT column has no NOT NULL, so existing rows get NULL.
					// UpdateAseId's IS NULL filter and the NULL skip in
					// GetAseServerIdsFromActiveOutput treat those rows as unassigned.
					command.CommandText = string.Format("ALTER TABLE {0} ADD {1} INT;", tableName, AseIdColumnName);
					command.ExecuteNonQuery();
				}

				return true;
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
			}
			return false;
		}

		#endregion

		#region " AseSentinel 4.X.X.X Methods "

		/// <summary>
		/// Replaces the current alert id of an active output.
		/// This is used to fix an issue with the 4.0.26 ase sentinel service
		/// </summary>
		/// <param name="newAlertAlertId"></param>
		/// <param name="oldAlertId"></param>
		public int ReplaceAseId(int newAlertAlertId, string oldAlertId)
		{
			// Despite its name, this overload rewrites AlertId: rows whose AlertId equals
			// oldAlertId get newAlertAlertId. Both values are sent with DbType.String.
			var data = new DataSetEAS.ActiveOutputDataTable(); 
			using (var sqlConnection = CreateNewConnection())
			{
				var command = sqlConnection.CreateCommand();
				var condition = queryBuilder.CreateEqualsConditionWithParameter(AlertIdColumnName);

				command.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName, new[] { new KeyValuePair<string, string>(AlertIdColumnName, "@newAlertId") }, condition);

				var parameter = CreateParameter(data.AlertIdColumn);
				parameter.ParameterName = "@newAlertId";
				parameter.DbType = DbType.String;
				// The new id is turned into text to match the DbType.String set on the line above.
				parameter.Value = newAlertAlertId.ToString();
				command.Parameters.Add(parameter);

				parameter = CreateParameter(data.AlertIdColumn);
				parameter.DbType = DbType.String;
				parameter.Value = oldAlertId;
				command.Parameters.Add(parameter);

				return command.ExecuteNonQuery();
			}
		}

		#endregion
	}
}
