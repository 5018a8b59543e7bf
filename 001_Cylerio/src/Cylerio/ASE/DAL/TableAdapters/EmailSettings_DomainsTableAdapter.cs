/*
 * Reads and writes the link table that pairs email settings ids with domain ids, building each SQL
 * statement through the inherited queryBuilder and binding every value as a named parameter.
 * Public methods that take no connection open one with CreateNewConnection and dispose it at the
 * end. Most of them pass that open connection to an overload, so a caller can run several
 * statements over one connection. Placeholder names follow one scheme: "@" plus the column name,
 * with a zero-based index appended when a list of values is bound. Inserts branch on the database
 * type, while deletes and reads build IN or equality conditions over the two columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Cylerio.CommonLibrary.Database;

namespace Cylerio.ASE.DAL.TableAdapters
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class EmailSettings_DomainsTableAdapter : DataTableAdapter<DataSetEAS.KP_EmailSettings_DomainsDataTable>
    {
        /// <summary>
        /// Column names read from the typed table's schema in the constructor; every query text and
        /// parameter name in this class is built from them.
        /// </summary>
        public readonly string EmailSettingsIdColumnName;
        public readonly string DomainIdColumnName;

        public EmailSettings_DomainsTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            // A throwaway typed table instance is created only to read its column names.
            DataSetEAS.KP_EmailSettings_DomainsDataTable dataTable = new DataSetEAS.KP_EmailSettings_DomainsDataTable();
            EmailSettingsIdColumnName = dataTable.EmailSettingsIdColumn.ColumnName;
            DomainIdColumnName = dataTable.DomainIdColumn.ColumnName;
            KeepConnectionOpen = true;
        }

        /// <summary>
        /// Opens and disposes its own connection; the overloads below decide how the rows are
        /// written.
        /// </summary>
        public int Insert(List<int> emailSettingsIdList, List<int> domainIdList)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
                return Insert(emailSettingsIdList, domainIdList, dbConnection);
        }

        /// <summary>
        /// Inserts the cross product of the two lists, one domain at a time, and sums the affected
        /// counts. Example: emailSettingsIdList [3, 5] and domainIdList [10, 11] give rows (3,10),
        /// (5,10), (3,11), (5,11), and the method normally returns 4.
        /// </summary>
        public int Insert(List<int> emailSettingsIdList, List<int> domainIdList, DbConnection dbConnection)
        {
            int nAffected = 0;
            foreach (int deviceId in domainIdList)
                nAffected += Insert(emailSettingsIdList, deviceId, dbConnection);
            return nAffected;
        }

        /// <summary>
        /// Links every email settings id in the list to one domain id and returns the total number
        /// of rows written.
        /// </summary>
        public int Insert(List<int> emailSettingsIdList, int domainId, DbConnection dbConnection)
        {
            // For Access databases a separate single-row INSERT is built and run for each id, with
            // unindexed placeholders, so the result is summed across commands.
            if (databaseType == DatabaseType.Access || databaseType == DatabaseType.Access2007)
            {
                int result = 0;
                foreach (int emailSettingsId in emailSettingsIdList)
                {
                    DbCommand command3 = dbConnection.CreateCommand();
                    string query = queryBuilder.CreateInsertQueryWithParameters(tableName, new string[] { EmailSettingsIdColumnName, DomainIdColumnName });
                    command3.CommandText = query;
                    CreateParameter(command3, emailSettingsId, "@" + EmailSettingsIdColumnName);
                    CreateParameter(command3, domainId, "@" + DomainIdColumnName);

                    result += command3.ExecuteNonQuery(); ;
                }
                return result;
            }
            else
            {
                // Other databases get one multi-row INSERT with emailSettingsIdList.Count value
                // groups; indexed placeholders let each column appear once per row.
                DbCommand command2 = dbConnection.CreateCommand();
                string query = queryBuilder.CreateInsertQueryWithParameters(tableName, new string[] { DomainIdColumnName, EmailSettingsIdColumnName },
                    emailSettingsIdList.Count, true);

                command2.CommandText = query;
                // Parameters are added per row in the same order as the column list, DomainId then
                // EmailSettingsId, so row i binds @<DomainId column>i and @<EmailSettingsId
                // column>i.
                for (int i = 0; i < emailSettingsIdList.Count; i++)
                {
                    int emailSettingsId = emailSettingsIdList[i];
                    CreateParameter(command2, domainId, "@" + DomainIdColumnName + i);
                    CreateParameter(command2, emailSettingsId, "@" + EmailSettingsIdColumnName + i);
                }

                return command2.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Values of the first list are used as domain ids and values of the second as email
        /// settings ids. A pair is inserted only when the current rows for that domain lack it, and
        /// all reads and inserts share one connection. Example: first list [10], second [3, 5],
        /// existing links for 10 are [3], so only (5,10) is inserted and 1 is returned. The
        /// existing list is read once per domain and not refreshed after each insert.
        /// </summary>
        public int InsertIfNotExists(List<int> smartphoneIdList, List<int> groupIdList)
        {
            int result = 0;
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                foreach (int smartphoneId in smartphoneIdList)
                {
                    List<int> existingGroupIds = GetDomainEmailSettingsIdListByDomainId(smartphoneId, dbConnection);
                    foreach (int groupId in groupIdList)
                        if (!existingGroupIds.Contains(groupId))
                            result += Insert(new List<int> { groupId }, smartphoneId, dbConnection);
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes every link whose email settings id is in the list; returns 0 without opening a
        /// connection when the list is null or empty.
        /// </summary>
        public int DeleteByEmailSettingsId(List<int> emailSettingsIdList)
        {
            if (emailSettingsIdList == null || emailSettingsIdList.Count < 1)
                return 0;

            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();

                // The array of null strings only tells the builder how many placeholders to emit.
                // The loop below must name them @<column>0 to @<column>n-1 in the same order.
                string whereExpression = queryBuilder.CreateConditionWithInWithParameters(EmailSettingsIdColumnName, new string[emailSettingsIdList.Count], false, true);

                whereExpression = queryBuilder.CreateDeleteQuery(tableName, whereExpression);

                command.CommandText = whereExpression;

                int i = 0;
                foreach (int groupId in emailSettingsIdList)
                {
                    // Each value is bound as a separate parameter, indexed by its position in the
                    // list.
                    DbParameter parameter = CreateParameter(EmailSettingsIdColumnName);
                    parameter.ParameterName = "@" + EmailSettingsIdColumnName + i;
                    parameter.Value = groupId;
                    command.Parameters.Add(parameter);
                    i++;
                }

                return command.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// Works like DeleteByEmailSettingsId but matches on the domain id column.
        /// </summary>
        public int DeleteByDomainId(List<int> domainIdList)
        {
            if (domainIdList == null || domainIdList.Count < 1)
                return 0;

            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();

                string whereExpression = queryBuilder.CreateConditionWithInWithParameters(DomainIdColumnName, new string[domainIdList.Count], false, true);

                whereExpression = queryBuilder.CreateDeleteQuery(tableName, whereExpression);

                command.CommandText = whereExpression;

                int i = 0;
                foreach (int smartphoneId in domainIdList)
                {
                    DbParameter parameter = CreateParameter(DomainIdColumnName);
                    parameter.ParameterName = "@" + DomainIdColumnName + i;
                    parameter.Value = smartphoneId;
                    command.Parameters.Add(parameter);
                    i++;
                }

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Checks the list before opening a connection, so an empty list costs no connection; the
        /// overload checks again for callers that supply their own connection.
        /// </summary>
        public int RemoveSmartphoneFromGroups(int smartphoneId, List<int> groupIdList)
        {
            if (groupIdList == null || groupIdList.Count < 1)
                return 0;

            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                return RemoveSmartphoneFromGroups(smartphoneId, groupIdList, dbConnection);
            }
        }

        /// <summary>
        /// Deletes the rows whose domain id equals smartphoneId and whose email settings id is one
        /// of groupIdList, on the caller's connection, and returns the number of rows removed.
        /// </summary>
        public int RemoveSmartphoneFromGroups(int smartphoneId, List<int> groupIdList, DbConnection dbConnection)
        {
            if (groupIdList == null || groupIdList.Count < 1)
                return 0;
            
            DbCommand command = dbConnection.CreateCommand();
            
            // genera condition
            string expression_1 = queryBuilder.CreateConditionWithInWithParameters(EmailSettingsIdColumnName, new string[groupIdList.Count], false, true);
            // The equality placeholder is unindexed, so it cannot clash with the indexed IN
            // placeholders of the other column.
            string expression_2 = queryBuilder.CreateEqualsConditionWithParameter(DomainIdColumnName, null, false, false);
            string whereExpression = queryBuilder.CombineConditions(new List<string>() { expression_1, expression_2 }, true);

            // elimina
            whereExpression = queryBuilder.CreateDeleteQuery(tableName, whereExpression);

            command.CommandText = whereExpression;

            int j = 0;
            foreach (int id in groupIdList)
            {
                CreateParameter(command, id, "@" + EmailSettingsIdColumnName + j);
                j++;
            }
            // The single domain value is bound after the indexed list, as @<DomainId column>
            // without a suffix.
            CreateParameter(command, smartphoneId, "@" + DomainIdColumnName);

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Mirrors the overload above with the roles swapped: the list is matched against the
        /// domain id column and groupId against the email settings id column. This version opens
        /// its own connection.
        /// </summary>
        public int RemoveSmartphoneFromGroups(List<int> smartphoneIdList, int groupId)
        {
            if (smartphoneIdList == null || smartphoneIdList.Count < 1)
                return 0;

            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();

                // genera condition
                string expression_1 = queryBuilder.CreateConditionWithInWithParameters(DomainIdColumnName, new string[smartphoneIdList.Count], false, true);
                string expression_2 = queryBuilder.CreateEqualsConditionWithParameter(EmailSettingsIdColumnName, null, false, false);
                string whereExpression = queryBuilder.CombineConditions(new List<string>() { expression_1, expression_2 }, true);

                // elimina
                whereExpression = queryBuilder.CreateDeleteQuery(tableName, whereExpression);

                command.CommandText = whereExpression;

                int j = 0;
                foreach (int id in smartphoneIdList)
                {
                    CreateParameter(command, id, "@" + DomainIdColumnName + j);
                    j++;
                }
                CreateParameter(command, groupId, "@" + EmailSettingsIdColumnName);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes the link identified by one domain id and one email settings id. The binding
        /// order differs from the argument order: smartphoneId binds to the domain column and
        /// groupId to the email settings column.
        /// </summary>
        public virtual int DeleteQuery(int? groupId, int? smartphoneId)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();

                string expression_1 = queryBuilder.CreateEqualsConditionWithParameter(DomainIdColumnName, null);
                string expression_2 = queryBuilder.CreateEqualsConditionWithParameter(EmailSettingsIdColumnName, null);
                string whereExpression = queryBuilder.CombineConditions(new List<string>() { expression_1, expression_2 }, true);
                whereExpression = queryBuilder.CreateDeleteQuery(tableName, whereExpression);

                command.CommandText = whereExpression;
                CreateParameter(command, smartphoneId, "@" + DomainIdColumnName);
                CreateParameter(command, groupId, "@" + EmailSettingsIdColumnName);

                return command.ExecuteNonQuery();
            }
        }
        public List<int> GetDomainEmailSettingsIdListByDomainId(int domainId)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
                return GetDomainEmailSettingsIdListByDomainId(domainId, dbConnection);
        }

        /// <summary>
        /// Returns the email settings ids linked to one domain in ascending order, or an empty list
        /// when there are none. The WHERE clause is written by hand rather than through the
        /// builder, and the parameter bound below must carry the same @&lt;DomainId column&gt;
        /// name.
        /// </summary>
        public List<int> GetDomainEmailSettingsIdListByDomainId(int domainId, DbConnection dbConnection)
        {
            DataTable domainGroupIds = new DataTable();
            List<int> result = new List<int>();
            DbCommand command = dbConnection.CreateCommand();

            string query = string.Format("WHERE {0}=@{0}", DomainIdColumnName);

            query = queryBuilder.CreateSelectQuery(new string[] { EmailSettingsIdColumnName }, tableName, query, "ORDER BY " + EmailSettingsIdColumnName);

            command.CommandText = query;
            CreateParameter(command, domainId, "@" + DomainIdColumnName);

            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(domainGroupIds);
            }

            // Column 0 is the only selected column, EmailSettingsId; the cast expects it to come
            // back as a 32-bit integer.
            result.AddRange(from DataRow row in domainGroupIds.Rows select (int)row[0]);

            return result;
        }

        /// <summary>
        /// Returns the input ids that have no row in the table, in input order. The input is copied
        /// first so the caller's list is left unchanged.
        /// </summary>
        public List<int> GetNotExistingIdList(List<int> smartphoneIds)
        {
            DataTable idList = new DataTable();

            List<int> result = new List<int>(smartphoneIds);

            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();

                string whereExpress = queryBuilder.CreateConditionWithInWithParameters(DomainIdColumnName, new string[smartphoneIds.Count],
                    false, true);

                string query = queryBuilder.CreateSelectQuery(new[] { DomainIdColumnName }, tableName, whereExpress, "ORDER BY " + DomainIdColumnName);

                command.CommandText = query;
                for (int i = 0; i < smartphoneIds.Count; i++)
                {
                    int smartphoneId = smartphoneIds[i];
                    CreateParameter(command, smartphoneId, "@" + DomainIdColumnName + i);
                }

                using (DbDataAdapter adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(idList);
                }
            }

            // Each returned row removes one occurrence, and a domain can have several rows.
            // Example: input [4, 7, 9] with two rows for 7 gives [4, 9]. An input of [7, 7] with
            // one matching row leaves [7].
            foreach (DataRow row in idList.Rows)
            {
                int existingId = (int)row[0];
                result.Remove(existingId);
            }

            return result;
        }

        /// <summary>
        /// Groups the table's rows by domain id, mapping each domain to its email settings ids, on
        /// the caller's connection. A null or empty list leaves the WHERE expression null, so every
        /// row in the table is read. Domains with no rows are absent from the result.
        /// </summary>
        public Dictionary<int, List<int>> GetEmailSettingsIdListByDomainIdList(List<int> domainIdList, DbConnection dbConnection)
        {
            // The typed table lets rows be read through DomainId and EmailSettingsId properties
            // instead of by position.
            DataSetEAS.KP_EmailSettings_DomainsDataTable table = new DataSetEAS.KP_EmailSettings_DomainsDataTable();
            DbCommand command = dbConnection.CreateCommand();

            string whereExpression = null;
            if (domainIdList != null && domainIdList.Count > 0)
            {
                whereExpression = queryBuilder.CreateConditionWithInWithParameters(DomainIdColumnName, new string[domainIdList.Count],
                    false, true);
                // CreateParameterList binds the values for the placeholders the IN condition
                // names; it is called only when such a condition exists.
                CreateParameterList(domainIdList, command, DomainIdColumnName);
            }

            string query = queryBuilder.CreateSelectQuery(null, tableName, whereExpression, "ORDER BY " + DomainIdColumnName);

            command.CommandText = query;

            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(table);
            }

            Dictionary<int, List<int>> result = new Dictionary<int, List<int>>();

            // Rows arrive sorted by domain id. Each domain's list is created on its first row and
            // extended by the rows that follow.
            foreach (DataSetEAS.KP_EmailSettings_DomainsRow row in table.Rows)
            {
                int domainId = row.DomainId;
                if (!result.ContainsKey(domainId))
                {
                    List<int> groupIdList = new List<int>();
                    result.Add(domainId, groupIdList);
                }
                result[domainId].Add(row.EmailSettingsId);
            }

            return result;
        }
    }
}
