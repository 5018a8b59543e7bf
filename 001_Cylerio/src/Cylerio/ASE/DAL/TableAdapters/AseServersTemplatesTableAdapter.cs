/*
 * Stores, deletes and reads rows that pair a server-name id with a template id. SQL text comes
 * from the base class's queryBuilder, and each id value is bound as a named parameter. Each public
 * method opens its own connection with CreateNewConnection(true), builds one command on it and
 * either executes it, returning the affected row count, or fills a new DataTable through a data
 * adapter. Parameter names are "@" plus the column name, so the query text and the CreateParameter
 * calls must agree on them. Methods that take a list share a private helper that adds one numbered
 * parameter per id to the command and returns an IN condition.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using Cylerio.CommonLibrary.Database;

namespace Cylerio.ASE.DAL.TableAdapters
{
    [ComVisible(false)]
    public class AseServersTemplatesTableAdapter : DataTableAdapter<DataSetEAS.KP_ASEServers_TemplatesDataTable>
    {
        /// <summary>
        /// Read from the typed table in the constructor, so the name follows the dataset schema
        /// rather than a literal.
        /// </summary>
        public readonly string ServerNameIdColumnName;
        /// <summary>
        /// Static and overwritten by every constructor with the typed table's column name, so all
        /// instances share whatever the last constructed instance assigned; the "TemplateId"
        /// initializer holds only until the first instance is built.
        /// </summary>
        public static string TemplateIdColumnName = "TemplateId";
        /// <summary>
        /// Column list for the two list-based selects, server id first and template id second.
        /// </summary>
        private readonly string[] _columnNames;

        public AseServersTemplatesTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            var dt = new DataSetEAS.KP_ASEServers_TemplatesDataTable();
            ServerNameIdColumnName = dt.ServerNameIdColumn.ColumnName;
            TemplateIdColumnName = dt.TemplateIdColumn.ColumnName;
            _columnNames = new[] { ServerNameIdColumnName, TemplateIdColumnName };
            KeepConnectionOpen = true;
        }

        public int Insert(int serverNameId, int templateId)
        {
            // The using block disposes the connection when the call ends, so no connection carries
            // over from one call to the next.
            using (var conn = CreateNewConnection(true))
            {
                var command = conn.CreateCommand();
                var insertQuery = queryBuilder.CreateInsertQueryWithParameters(tableName,
                                                                                new[] { ServerNameIdColumnName, TemplateIdColumnName });
                command.CommandText = insertQuery;
                // The "@" + column names bound here must match the placeholders that the insert
                // query above refers to.
                CreateParameter(command, serverNameId, "@" + ServerNameIdColumnName);
                CreateParameter(command, templateId, "@" + TemplateIdColumnName);
                // Returns the number of affected rows reported by the provider.
                return command.ExecuteNonQuery();
            }
        }

        public int Delete(int serverNameId, int templateId)
        {
            using (var conn = CreateNewConnection(true))
            {
                var command = conn.CreateCommand();
                var condition1 = queryBuilder.CreateEqualsConditionWithParameter(ServerNameIdColumnName, "@" + ServerNameIdColumnName, false, true);
                var condition2 = queryBuilder.CreateEqualsConditionWithParameter(TemplateIdColumnName, "@" + TemplateIdColumnName, false, false);
                // The two equality conditions are combined into one, and both parameters are bound
                // below, so the delete targets the one server/template pair passed in.
                string condition = queryBuilder.CombineConditions(new List<string> { condition1, condition2 }, true);
                var deleteQuery = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = deleteQuery;
                CreateParameter(command, serverNameId, "@" + ServerNameIdColumnName);
                CreateParameter(command, templateId, "@" + TemplateIdColumnName);
                return command.ExecuteNonQuery();
            }
        }

        public int DeleteByAseServers(IList<int> serverNameIdList)
        {
            // A null or empty list returns 0 before any connection is opened, so the helper's
            // empty-string condition never reaches CreateDeleteQuery.
            if (serverNameIdList == null || serverNameIdList.Count <= 0)
                return 0;
            using (var conn = CreateNewConnection(true))
            {
                var command = conn.CreateCommand();
                // The helper adds its parameters to this same command, so it must receive the
                // command that is later executed.
                var condition = CreateConditionWithInWithParametersFromList(command, tableName, ServerNameIdColumnName, serverNameIdList);
                var deleteQuery = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = deleteQuery;
                return command.ExecuteNonQuery();
            }
        }

        public int DeleteByTemplates(IList<int> templateIdList)
        {
            if (templateIdList == null || templateIdList.Count <= 0)
                return 0;
            using (var conn = CreateNewConnection(true))
            {
                var command = conn.CreateCommand();
                var condition = CreateConditionWithInWithParametersFromList(command, tableName, TemplateIdColumnName, templateIdList);
                var deleteQuery = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = deleteQuery;
                return command.ExecuteNonQuery();
            }
        }

        public DataTable GetAseServersTemplates(IList<int> serverNameIdList)
        {
            // Returns null without querying when the base class's Adapter is null. Callers must
            // handle null as well as an empty table.
            if (Adapter == null)
                return null;

            var dt = new DataTable();
            using (var conn = CreateNewConnection(true))
            {
                var command = conn.CreateCommand();
                var condition = CreateConditionWithInWithParametersFromList(command, tableName, ServerNameIdColumnName, serverNameIdList);
                // The order column is qualified with the table name to match the qualified column
                // the helper uses in the IN condition.
                var orderBy = " ORDER BY " + tableName + "." + ServerNameIdColumnName;
                var selectQuery = queryBuilder.CreateSelectQuery(_columnNames, tableName, condition, orderBy);
                command.CommandText = selectQuery;
                using (var da = CreateDataAdapter())
                {
                    da.SelectCommand = command;
                    // Fill loads the selected server/template rows into the new untyped DataTable,
                    // ordered by server id.
                    da.Fill(dt);
                }
            }
            return dt;
        }

        public DataTable GetAseServersTemplatesByTemplates(IList<int> templateIdList)
        {
            if (Adapter == null)
                return null;

            var dt = new DataTable();
            using (var conn = CreateNewConnection(true))
            {
                var command = conn.CreateCommand();
                var condition = CreateConditionWithInWithParametersFromList(command, tableName, TemplateIdColumnName, templateIdList);
                // Rows come back ordered by template id, the column being filtered on.
                var orderBy = " ORDER BY " + tableName + "." + TemplateIdColumnName;
                var selectQuery = queryBuilder.CreateSelectQuery(_columnNames, tableName, condition, orderBy);
                command.CommandText = selectQuery;
                using (var da = CreateDataAdapter())
                {
                    da.SelectCommand = command;
                    da.Fill(dt);
                }
            }
            return dt;
        }

        public bool AseServerTemplateExists(int serverId, int templateId)
        {
            if (Adapter == null)
                return false;

            var dt = new DataTable();
            using (var conn = CreateNewConnection(true))
            {
                var command = conn.CreateCommand();
                var condition1 = queryBuilder.CreateEqualsConditionWithParameter(ServerNameIdColumnName, null);
                var condition2 = queryBuilder.CreateEqualsConditionWithParameter(TemplateIdColumnName, null, false, false);
                string condition = queryBuilder.CombineConditions(new List<string> { condition1, condition2 }, true);
                // A null column list is passed here, and only the number of matching rows is used
                // below.
                var selectQuery = queryBuilder.CreateSelectQuery(null, tableName, condition, null);
                command.CommandText = selectQuery;
                CreateParameter(command, serverId, "@" + ServerNameIdColumnName);
                CreateParameter(command, templateId, "@" + TemplateIdColumnName);
                using (var da = CreateDataAdapter())
                {
                    da.SelectCommand = command;
                    da.Fill(dt);
                }
                // Only exactly one matching row counts as existing. Zero rows, or two or more
                // duplicates of the pair, both return false.
                return dt.Rows.Count == 1;
            }
        }

        private string CreateConditionWithInWithParametersFromList(DbCommand command, string conditionTableName, string conditionColumnName, IList<int> list)
        {
            // A null or empty list adds no parameters and returns an empty condition.
            if (list == null || list.Count <= 0)
                return string.Empty;

            var parameters = new string[list.Count];
            for (var i = 0; i < list.Count; i++)
            {
                parameters[i] = "@" + conditionColumnName + (i+1);
                CreateParameter(command, list[i], parameters[i]);
            }

            return queryBuilder.CreateConditionWithInWithParameters(conditionTableName + "." + conditionColumnName, parameters, false, true);
        }
    }
}
