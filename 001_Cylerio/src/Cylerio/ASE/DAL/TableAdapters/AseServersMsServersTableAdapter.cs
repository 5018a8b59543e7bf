/*
 * Reads and writes rows that link a server-name id to an MS server id, with an index that orders
 * the links for each server name. The constructor reads the column names once from a fresh typed
 * table. Every query method then builds SQL text from those names through the inherited
 * queryBuilder and binds values as parameters named "@" plus the column name. Each method opens
 * its own connection and runs a single command inside a using block. The list-based deletes and
 * the select share CreateConditionWithInWithParametersFromList, which adds numbered parameters to
 * the command it is given.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using Cylerio.CommonLibrary.Database;

namespace Cylerio.ASE.DAL.TableAdapters
{
    [ComVisible(false)]
    public class AseServersMsServersTableAdapter : DataTableAdapter<DataSetEAS.KP_ASEServers_MSServersDataTable>
    {
        /// <summary>
        /// Column names copied from the typed table's schema; every parameter name in this class is
        /// "@" followed by one of them, so SQL text and parameters stay in step only while both
        /// come from these fields.
        /// </summary>
        private readonly string _serverNameIdColumnName;
        public readonly string MsServerIdColumnName;
        public readonly string IndexColumnName;

        /// <summary>
        /// Select list for GetAseServersMsServers, in the order server-name id, MS server id,
        /// index.
        /// </summary>
        private readonly string[] _columnNames;
        
        public AseServersMsServersTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            // The table is built only to read its column names and is discarded when the
            // constructor returns.
            DataSetEAS.KP_ASEServers_MSServersDataTable dummyTable = new DataSetEAS.KP_ASEServers_MSServersDataTable();

            _serverNameIdColumnName = dummyTable.ServerNameIdColumn.ColumnName;
            MsServerIdColumnName = dummyTable.MSServerIdColumn.ColumnName;
            IndexColumnName = dummyTable.ServerIndexColumn.ColumnName;
            
            _columnNames = new[] {_serverNameIdColumnName, MsServerIdColumnName, IndexColumnName};
            
            KeepConnectionOpen = true;
        }

        /// <summary>
        /// Binds the three values under "@"+column, matching the three columns handed to the insert
        /// builder, and returns the affected-row count from ExecuteNonQuery.
        /// </summary>
        public int Insert(int serverNameId, int msServerId, int index)
        {

            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                string insertString = queryBuilder.CreateInsertQueryWithParameters(tableName, new[] { _serverNameIdColumnName, MsServerIdColumnName, IndexColumnName });
                
                command.CommandText = insertString;

                CreateParameter(command, serverNameId, "@" + _serverNameIdColumnName);
                CreateParameter(command, msServerId, "@" + MsServerIdColumnName);
                CreateParameter(command, index, "@" + IndexColumnName);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes only the link that matches both ids: the two equality conditions are merged by
        /// CombineConditions before the delete text is built.
        /// </summary>
        public int Delete(int serverNameId, int msServerId)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                string condition = queryBuilder.CreateEqualsConditionWithParameter(_serverNameIdColumnName, "@" + _serverNameIdColumnName, false, true);
                string condition2 = queryBuilder.CreateEqualsConditionWithParameter(MsServerIdColumnName, "@" + MsServerIdColumnName, false, false);

                condition = queryBuilder.CombineConditions(new List<string> { condition, condition2 }, true);

                string deleteString = queryBuilder.CreateDeleteQuery(tableName, condition);
                
                command.CommandText = deleteString;

                CreateParameter(command, serverNameId, "@" + _serverNameIdColumnName);
                CreateParameter(command, msServerId, "@" + MsServerIdColumnName);



                return command.ExecuteNonQuery();
            }
        }


        public int DeleteByAseServers(IList<int> serverNameIdList)
        {
            // A null or empty list returns 0 without opening a connection, so an empty condition
            // string never reaches CreateDeleteQuery.
            if (serverNameIdList == null || serverNameIdList.Count == 0)
                return 0;
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                // The helper adds its numbered parameters to this command, so it must be the same
                // command that receives the delete text.
                string condition = CreateConditionWithInWithParametersFromList(command, tableName, _serverNameIdColumnName, serverNameIdList);
                string deleteString = queryBuilder.CreateDeleteQuery(tableName, condition);

                command.CommandText = deleteString;

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Same flow as DeleteByAseServers, filtered on the MS server id column instead.
        /// </summary>
        public int DeleteByMsServers(IList<int> msServerIdList)
        {
            if (msServerIdList == null || msServerIdList.Count == 0)
                return 0;
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                string condition = CreateConditionWithInWithParametersFromList(command, tableName, MsServerIdColumnName, msServerIdList);
                string deleteString = queryBuilder.CreateDeleteQuery(tableName, condition);

                command.CommandText = deleteString;

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Changes only the index of the link found by both ids and returns the affected-row count.
        /// </summary>
        public virtual int Update(int serverNameId, int msServerId, int index)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                // For table T and columns A and B this yields " WHERE T.A=@A AND T.B=@B"; the two
                // parameters bound below must carry exactly these names.
                string condition = string.Format(" WHERE {0}.{1}=@{1} AND {0}.{2}=@{2}", tableName, _serverNameIdColumnName, MsServerIdColumnName);

                // The new index goes to the builder as a value; only the WHERE clause uses
                // parameters.
                string insertString = queryBuilder.CreateUpdateQuery(tableName, new[] { IndexColumnName }, new object[]{index}, condition);

                command.CommandText = insertString;

                CreateParameter(command, serverNameId, "@" + _serverNameIdColumnName);
                CreateParameter(command, msServerId, "@" + MsServerIdColumnName);

                return command.ExecuteNonQuery();
            }
        }

        public DataTable GetAseServersMsServers(IList<int> serverNameIdList)
        {
            // When the inherited Adapter is null the method returns null before any connection is
            // opened.
            if (Adapter == null)
            {
                return null;
            }

            DataTable table = new DataTable();
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                // No empty-list guard here: a null or empty list gives an empty condition and adds
                // no parameters.
                string condition = CreateConditionWithInWithParametersFromList(command, tableName, _serverNameIdColumnName, serverNameIdList);

                // Sorts by server-name id first and by index within each server name, so each
                // server's links come back in index order.
                string order = " ORDER BY " + tableName + "." + _serverNameIdColumnName + ", " + tableName + "." + IndexColumnName;

                string selectQuery = queryBuilder.CreateSelectQuery(_columnNames, tableName, condition, order);

                command.CommandText = selectQuery;

                // A new adapter from CreateDataAdapter is filled and disposed here; the Adapter
                // property is only checked for null.
                using (DbDataAdapter adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;

                    adapter.Fill(table);
                }
            }

            return table;
        }

        private string CreateConditionWithInWithParametersFromList(DbCommand command, string conditionTableName, string conditionColumnName, IList<int> list)
        {
            if (list == null || list.Count <= 0)
            {
                return string.Empty;
            }

            string[] idParameters = new string[list.Count];

            for (int i = 0; i < list.Count; i++)
            {
                idParameters[i] = "@" + conditionColumnName + (i + 1);

                CreateParameter(command, list[i], idParameters[i]);
            }

            return queryBuilder.CreateConditionWithInWithParameters(conditionTableName + "." + conditionColumnName, idParameters, false, true);
        }

    }
}
