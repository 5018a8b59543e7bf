/*
 * Stores and reads ASE task rows (alert id, server name, connection, task type, status) in one
 * table through the DataTableAdapter base, building SQL with queryBuilder and binding every value
 * as a parameter. The constructor reads the column names once from a typed ASETaskDataTable, and
 * every query and parameter name reuses them. Most parameters are named "@" plus the column name.
 * Most methods open their own connection with CreateNewConnection(true) and dispose it on return;
 * one UpdateQuery overload instead runs on a caller's connection and transaction. Enums are stored
 * as strings through the converters, and CreateAseTask turns rows back into ASETask objects,
 * giving null for a row it cannot map.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.CommonLibrary;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.DataModel;

#endregion

namespace Cylerio.ASE.DAL.TableAdapters
{
    [ComVisible(false)]
    public class ASETaskTableAdapter : DataTableAdapter<DataSetEAS.ASETaskDataTable>
    {
        /// <summary>
        /// Column names come from the typed table, so queries follow its schema rather than
        /// hard-coded strings.
        /// </summary>
        public readonly string IdColumnName;
        public readonly string AlertIdColumnName;
        public readonly string ConnectionColumnName;
        public readonly string ServerNameColumnName;
        public readonly string StatusColumnName;
        public readonly string TaskColumnName;

        public ASETaskTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            // This table instance is only used to read column names and is not filled.
            var table = new DataSetEAS.ASETaskDataTable();
            IdColumnName = table.IdColumn.ColumnName;
            AlertIdColumnName = table.AlertIdColumn.ColumnName;
            // The field is named Connection, but it holds the ServerConnection column's name, and
            // ASETask.Connection is bound to it.
            ConnectionColumnName = table.ServerConnectionColumn.ColumnName;
            ServerNameColumnName = table.ServerNameColumn.ColumnName;
            StatusColumnName = table.StatusColumn.ColumnName;
            TaskColumnName = table.TaskColumn.ColumnName;
            KeepConnectionOpen = true;
        }

        /// <summary>
        /// Id is left out of the column list. The base InsertAndReturnId(command, connection) runs
        /// the insert and supplies the returned id.
        /// </summary>
        public virtual int? InsertAndReturnId(ASETask aseTask)
        {
            using (var connection = CreateNewConnection(true))
            {
                var command = connection.CreateCommand();
                command.CommandText = queryBuilder.CreateInsertQueryWithParameters(tableName, new[]
				{
					AlertIdColumnName,
					ServerNameColumnName,
					ConnectionColumnName,
					TaskColumnName,
					StatusColumnName,
				});

                // Create and add values to the parameters
                CreateParameter(command, aseTask.AlertId, "@" + AlertIdColumnName);
                // Each parameter name matches a column in the insert list above, so binding does
                // not depend on the order in which the parameters are added.
                CreateParameter(command, aseTask.ServerName, "@" + ServerNameColumnName);
                CreateParameter(command, aseTask.Connection, "@" + ConnectionColumnName);
                // Task and status go in as converter strings, and CreateAseTask reads them back
                // with the matching ToEnum calls.
                CreateParameter(command, TaskTypeConvertor.ToString(aseTask.Task), "@" + TaskColumnName);
                CreateParameter(command, AseTaskStatusConvertor.ToString(aseTask.Status), "@" + StatusColumnName);

                return InsertAndReturnId(command, connection);
            }
        }

        /// <summary>
        /// Runs on the caller's connection and transaction, and does not dispose either of them, so
        /// the caller keeps ownership.
        /// </summary>
        public int UpdateQuery(ASETask aseTask, DbConnection dbConnection, DbTransaction transaction)
        {
            return UpdateQuery_(aseTask, dbConnection, transaction);
        }

        /// <summary>
        /// Opens and disposes its own connection, and runs with no transaction.
        /// </summary>
        public int UpdateQuery(ASETask aseTask)
        {
            using (var dbConnection = CreateNewConnection(true))
            {
                return UpdateQuery_(aseTask, dbConnection, null);
            }
        }

        /// <summary>
        /// Updates Status, ServerName and ServerConnection for the row whose Id equals aseTask.Id,
        /// and leaves AlertId and Task as they are. It returns the number of affected rows, which
        /// is 0 when no row has that id.
        /// </summary>
        private int UpdateQuery_(ASETask aseTask, DbConnection dbConnection, DbTransaction transaction)
        {
            var command = dbConnection.CreateCommand();
            // The transaction is only attached when one is given, so the standalone overload runs
            // without one.
            if (transaction != null)
            {
                command.Transaction = transaction;
            }

            var conditionString = queryBuilder.CreateEqualsConditionWithParameter(IdColumnName, null);
            command.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName, new[]
			{
				new KeyValuePair<string, string>(StatusColumnName, null),
				new KeyValuePair<string, string>(ServerNameColumnName, null),
				new KeyValuePair<string, string>(ConnectionColumnName, null),
			}, conditionString);

            // Create and add values to the parameters
            CreateParameter(command, AseTaskStatusConvertor.ToString(aseTask.Status), "@" + StatusColumnName);
            CreateParameter(command, aseTask.ServerName, "@" + ServerNameColumnName);
            CreateParameter(command, aseTask.Connection, "@" + ConnectionColumnName);
            // The Id parameter feeds the WHERE condition, while the three above feed the SET list.
            CreateParameter(command, aseTask.Id, "@" + IdColumnName);

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Changes the server name only if the row still holds oldServerName, so it returns 0 both
        /// when the id is missing and when the stored name differs.
        /// </summary>
        public int ChangeServerNameAseTask(int id, string oldServerName, string serverName)
        {
            using (var dbConnection = CreateNewConnection(true))
            {
                var command = dbConnection.CreateCommand();
                var query = string.Format("UPDATE {0} SET {1}=@{1} WHERE {2}=@{2} AND {1}=@{3}", tableName, ServerNameColumnName, IdColumnName,
                    ServerNameColumnName + "1");
                command.CommandText = query;

                CreateParameter(command, serverName, "@" + ServerNameColumnName);
                CreateParameter(command, id, "@" + IdColumnName);
                CreateParameter(command, oldServerName, "@" + ServerNameColumnName + "1");

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Sets the status only when it differs from the stored one, so a return of 0 can mean a
        /// missing id or a status that is already set.
        /// </summary>
        public int ChangeStatusAseTask(int id, AseTaskStatus status)
        {
            using (var dbConnection = CreateNewConnection(true))
            {
                var command = dbConnection.CreateCommand();
                // @{1} appears twice, so a single parameter serves both the SET value and the NOT
                // comparison.
                var query = string.Format("UPDATE {0} SET {1}=@{1} WHERE {2}=@{2} AND NOT {1}=@{1}", tableName, StatusColumnName, IdColumnName);
                command.CommandText = query;

                CreateParameter(command, status.ToString(), "@" + StatusColumnName);
                CreateParameter(command, id, "@" + IdColumnName);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the first row that matches alert id, server name and task. It returns null when
        /// nothing matches or when that row fails to map.
        /// </summary>
        public ASETask GetTask(int alertId, string serverName, TaskType task)
        {
            var table = new DataSetEAS.ASETaskDataTable();

            using (var dbConnection = CreateNewConnection(true))
            {
                var command = dbConnection.CreateCommand();

                var alertEqualsCondition = queryBuilder.CreateEqualsConditionWithParameter(AlertIdColumnName, null);
                var serverNameEqualsCondition = queryBuilder.CreateEqualsConditionWithParameter(ServerNameColumnName, null, false, false);
                var taskEqualsCondition = queryBuilder.CreateEqualsConditionWithParameter(TaskColumnName, null, false, false);
                var condition = queryBuilder.CombineConditions(new List<string>
				{
					alertEqualsCondition,
					serverNameEqualsCondition,
					taskEqualsCondition
				}, true);

                var dbCommand = queryBuilder.CreateSelectQuery(null, tableName, condition);

                CreateParameters(command, new KeyValuePair<DataColumn, object>(table.AlertIdColumn, alertId), new KeyValuePair<DataColumn, object>(table.ServerNameColumn, serverName), new KeyValuePair<DataColumn, object>(table.TaskColumn, task.ToString()));

                command.CommandText = dbCommand;
                using (var adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(table);
                }
                // Only the first row is used. In tables made by CreateTable, the unique constraint
                // on alert id plus task allows at most one row per pair.
                if (table.Rows != null && table.Rows.Count > 0)
                {
                    return CreateAseTask(table.Rows[0] as DataSetEAS.ASETaskRow);
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup as above but without the server name, so it returns the first row for this
        /// alert and task.
        /// </summary>
        public ASETask GetTask(int alertId, TaskType task)
        {
            using (var dbConnection = CreateNewConnection(true))
            {
                var command = dbConnection.CreateCommand();
                var table = new DataSetEAS.ASETaskDataTable();

                var alertEqualsCondition = queryBuilder.CreateEqualsConditionWithParameter(AlertIdColumnName, null);
                var taskEqualsCondition = queryBuilder.CreateEqualsConditionWithParameter(TaskColumnName, null, false, false);
                var condition = queryBuilder.CombineConditions(new List<string>
				{
					alertEqualsCondition,
					taskEqualsCondition
				}, true);

                var dbCommand = queryBuilder.CreateSelectQuery(null, tableName, condition);
                CreateParameters(command, new KeyValuePair<DataColumn, object>(table.AlertIdColumn, alertId), new KeyValuePair<DataColumn, object>(table.TaskColumn, TaskTypeConvertor.ToString(task)));

                command.CommandText = dbCommand;
                using (var adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(table);
                }
                if (table.Rows != null && table.Rows.Count > 0)
                {
                    return CreateAseTask(table.Rows[0] as DataSetEAS.ASETaskRow);
                }
                return null;
            }
        }

        /// <summary>
        /// Filters on server name and on a status condition bound to the literal "Complete",
        /// ordered by alert id and then task. It returns null rather than an empty list when no row
        /// is found.
        /// </summary>
        public List<ASETask> GetIncompleteTasks(string serverName)
        {
            using (var dbConnection = CreateNewConnection(true))
            {
                var table = new DataSetEAS.ASETaskDataTable();
                var command = dbConnection.CreateCommand();
                var serverNameEqualsCondition = queryBuilder.CreateEqualsConditionWithParameter(ServerNameColumnName, null, false, true);
                var statusNotEqualsCondition = queryBuilder.CreateEqualsConditionWithParameter(StatusColumnName, null, true, false);
                var condition = queryBuilder.CombineConditions(new List<string>
				{
					serverNameEqualsCondition,
					statusNotEqualsCondition
				}, true);

                var orderByString = queryBuilder.OrderBy(new List<KeyValuePair<string, bool>>
				{
					new KeyValuePair<string, bool>(AlertIdColumnName, true),
					new KeyValuePair<string, bool>(TaskColumnName, true)
				});

                var dbCommand = queryBuilder.CreateSelectQuery(null, tableName, condition, orderByString);
                // The status value is the fixed string "Complete", not a converter result.
                CreateParameters(command, new KeyValuePair<DataColumn, object>(table.ServerNameColumn, serverName), new KeyValuePair<DataColumn, object>(table.StatusColumn, "Complete"));

                command.CommandText = dbCommand;
                using (var adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(table);
                }
                if (table.Rows != null && table.Rows.Count > 0)
                {
                    var aseTaskList = new List<ASETask>();
                    foreach (DataSetEAS.ASETaskRow row in table.Rows)
                    {
                        var task = CreateAseTask(row);
                        // Rows that fail to map have already been logged by CreateAseTask and are
                        // skipped, so the list can be empty even though rows were read.
                        if (task != null)
                        {
                            aseTaskList.Add(task);
                        }
                    }
                    return aseTaskList;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns all tasks for the given alert ids, or null when none are found. The id sequence
        /// is enumerated once.
        /// </summary>
        public List<ASETask> GetTasks(IEnumerable<int> alertIdList)
        {
            using (var dbConnection = CreateNewConnection(true))
            {
                var command = dbConnection.CreateCommand();
                var table = new DataSetEAS.ASETaskDataTable();
                var count = 0;
                foreach (var alertId in alertIdList)
                {
                    // Parameters are numbered in enumeration order. For example, ids {5, 9} become
                    // the column parameter with suffix 0 holding 5 and suffix 1 holding 9, and
                    // count ends at 2.
                    CreateParameter(command, alertId, "@" + AlertIdColumnName + count);
                    count++;
                }

                // The final count tells the IN builder how many numbered placeholders to emit, so
                // it must equal the number of parameters added above.
                var condition = queryBuilder.CreateConditionWithInWithParameters(AlertIdColumnName, count, false, true);
                var dbCommand = queryBuilder.CreateSelectQuery(null, tableName, condition);

                command.CommandText = dbCommand;
                using (var adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(table);
                }

                if (table.Rows != null && table.Rows.Count > 0)
                {
                    var aseTaskList = new List<ASETask>();
                    foreach (DataSetEAS.ASETaskRow row in table.Rows)
                    {
                        var task = CreateAseTask(row);
                        if (task != null)
                        {
                            aseTaskList.Add(task);
                        }
                    }
                    return aseTaskList;
                }
                return null;
            }
        }

        /// <summary>
        /// Deletes every row whose Id is in idList and returns the number of rows deleted.
        /// </summary>
        public virtual int DeleteAseTaskById(List<int> idList)
        {
            var table = new DataSetEAS.ASETaskDataTable();

            using (var dbConnection = CreateNewConnection(true))
            {
                var command = dbConnection.CreateCommand();
                // The empty string array only carries the count, so the IN builder receives the
                // same number as the loop below adds parameters.
                var condition = queryBuilder.CreateConditionWithInWithParameters(IdColumnName, new string[idList.Count], false, true);
                var dbCommand = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = dbCommand;

                for (var index = 0; index < idList.Count; index++)
                {
                    var parameter = CreateParameter(table.IdColumn);
                    // Each parameter takes its base name from the Id column plus its index. Three
                    // ids give suffixes 0, 1 and 2.
                    parameter.ParameterName = parameter.ParameterName + index;
                    parameter.Value = idList[index];
                    command.Parameters.Add(parameter);
                }
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes all tasks belonging to any of the given alert ids, using the same
        /// numbered-parameter scheme on the AlertId column.
        /// </summary>
        public virtual int DeleteAseTaskByAlertId(List<int> alertIdList)
        {
            var table = new DataSetEAS.ASETaskDataTable();

            using (var dbConnection = CreateNewConnection(true))
            {
                var command = dbConnection.CreateCommand();
                var condition = queryBuilder.CreateConditionWithInWithParameters(AlertIdColumnName, new string[alertIdList.Count], false, true);
                var dbCommand = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = dbCommand;

                for (var index = 0; index < alertIdList.Count; index++)
                {
                    var parameter = CreateParameter(table.AlertIdColumn);
                    parameter.ParameterName = parameter.ParameterName + index;
                    parameter.Value = alertIdList[index];
                    command.Parameters.Add(parameter);
                }
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Applies only to MySQL: it redefines the ServerConnection column from its current
        /// typed-table definition. Other database types return false without running anything.
        /// </summary>
        public bool UpgradeTableTo2_0_0_0()
        {
            try
            {
                if (databaseType == DatabaseType.MySQL)
                {
                    using (var connection = CreateNewConnection(true))
                    {
                        var command = connection.CreateCommand();
                        var dataTable = new DataSetEAS.ASETaskDataTable();
                        var columnCommand = queryBuilder.CreateColumn(dataTable.ServerConnectionColumn);
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, columnCommand, AlterTableType.Modify);

                        command.ExecuteNonQuery();
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged rather than thrown, and the caller sees false.
                Logger.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Adds the unique constraint on alert id plus task. It returns true on success and false
        /// after logging any exception.
        /// </summary>
        public bool UpgradeTableTo2_0_3_0()
        {
            try
            {
                using (var connection = CreateNewConnection(true))
                {
                    var command = connection.CreateCommand();
                    string addition = null;
                    if (databaseType == DatabaseType.MSSQL) addition = "ASETask";
                    // A null addition concatenates as empty. For columns named A and T the name is
                    // uc_AT, or uc_ASETaskAT on MSSQL.
                    var queryName = ("uc_" + addition + AlertIdColumnName + TaskColumnName);
                    var constraintCommand = queryBuilder.CreateUniqueConstraintQuery(queryName, new[] { AlertIdColumnName, TaskColumnName });
                    command.CommandText = queryBuilder.AlterTableConstraintQuery(tableName, constraintCommand, AlterTableType.Add);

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

        /// <summary>
        /// Redefines the AlertId column from the typed table, using Modify on MySQL and Alter on
        /// every other database type.
        /// </summary>
        public bool UpgradeTableTo3_0_1_0()
        {
            try
            {
                using (var connection = CreateNewConnection(true))
                {
                    var command = connection.CreateCommand();
                    var dataTable = new DataSetEAS.ASETaskDataTable();
                    var columnCommand = queryBuilder.CreateColumn(dataTable.AlertIdColumn);
                    var queryCommand = queryBuilder.AlterTableColumnQuery(tableName, columnCommand, databaseType == DatabaseType.MySQL ? AlterTableType.Modify : AlterTableType.Alter);
                    command.CommandText = queryCommand;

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

        /// <summary>
        /// Moves every task from oldAlertId to newAlertId and returns the number of rows changed.
        /// </summary>
        public int UpdateQuery(int newAlertId, string oldAlertId)
        {
            using (var dbConnection = CreateNewConnection(true))
            {
                var command = dbConnection.CreateCommand();
                var table = new DataSetEAS.ASETaskDataTable();
                var conditionString = queryBuilder.CreateEqualsConditionWithParameter(AlertIdColumnName, null);
                command.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName, new[]
				{
					new KeyValuePair<string, string>(AlertIdColumnName, "@newAlertId")
				}, conditionString);

                var aseTaskIdParameter = CreateParameter(table.AlertIdColumn);
                aseTaskIdParameter.ParameterName = "@newAlertId";
                // Both alert-id values are bound as strings; the new id is converted with
                // ToString.
                aseTaskIdParameter.DbType = DbType.String;
                aseTaskIdParameter.Value = newAlertId.ToString();
                command.Parameters.Add(aseTaskIdParameter);

                // This second parameter keeps the default name CreateParameter gives the AlertId
                // column, and it carries the old id for the WHERE condition.
                aseTaskIdParameter = CreateParameter(table.AlertIdColumn);
                aseTaskIdParameter.DbType = DbType.String;
                aseTaskIdParameter.Value = oldAlertId;
                command.Parameters.Add(aseTaskIdParameter);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates the table through the base, passing in a unique constraint on alert id plus
        /// task. For columns named A and T the constraint is uc_ASETask_AT on MSSQL and uc_AT
        /// elsewhere.
        /// </summary>
        public override bool CreateTable(DbConnection dbConnection)
        {
            string addition = null;
            if (databaseType == DatabaseType.MSSQL) addition = "ASETask_";
            var queryName = ("uc_" + addition + AlertIdColumnName + TaskColumnName);
            var constraintCommand = queryBuilder.CreateUniqueConstraintQuery(queryName, new[] { AlertIdColumnName, TaskColumnName });

            return base.CreateTable(new[] { constraintCommand }, dbConnection);
        }

        /// <summary>
        /// Converts a typed row into an ASETask, or returns null after logging if any read or
        /// conversion throws.
        /// </summary>
        private static ASETask CreateAseTask(DataSetEAS.ASETaskRow row)
        {
            try
            {
                var id = row.Id;
                var alertId = row.AlertId;
                var serverName = row.ServerName;
                string connection = null;
                // A typed-row accessor throws on DBNull, so the nullable connection is checked
                // first and otherwise left null.
                if (!row.IsServerConnectionNull())
                {
                    connection = row.ServerConnection;
                }
                // These reverse the converter strings written on insert, so a stored value the
                // converters cannot parse leads to null for the whole row.
                var task = TaskTypeConvertor.ToEnum(row.Task);
                var status = AseTaskStatusConvertor.ToEnum(row.Status);

                var aseTask = new ASETask(id, alertId, serverName, connection, task, status);
                return aseTask;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return null;
        }
    }
}
