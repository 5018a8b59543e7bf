/*
 * Maintains the link rows between social media accounts and groups: it adds links, adds only the
 * missing ones, deletes them by group or by account and group, and reads which groups an account
 * is in or which accounts have no link. Each public method opens one connection and passes it to
 * private helpers, so every statement of one call runs on that connection. This includes the
 * per-account reads and inserts of InsertIfNotExists. SQL text comes from the inherited
 * queryBuilder, and values are bound as parameters named "@" plus the column name, with a
 * zero-based index after it for lists. The read methods log errors and return what they have,
 * while the write methods have no catch of their own.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using System.Data.Common;
using System.Linq;
using System.Runtime.InteropServices;


namespace Cylerio.ASE.DAL.TableAdapters
{
    [ComVisible(false)]
    public class SocialMediaAccountsGroupsTableAdapter : DataTableAdapter<DataSetEAS.KP_SocialMediaAccounts_GroupsDataTable>
    {
        /// <summary>
        /// Column names are read once from a new typed table, so the SQL uses exactly the names the
        /// dataset defines for its group id and account id columns.
        /// </summary>
        public SocialMediaAccountsGroupsTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            var table = new DataSetEAS.KP_SocialMediaAccounts_GroupsDataTable();
            GroupIdColumnName = table.GroupIdColumn.ColumnName;
            SocialMediaAccountIdColumnName = table.SocialMediaAccountIdColumn.ColumnName;
        }

        public readonly string GroupIdColumnName;
        public readonly string SocialMediaAccountIdColumnName;

        /// <summary>
        /// Links every account in the first list to every group in the second, with one private
        /// Insert per group on the shared connection. For accounts [5, 7] and groups [1, 2], four
        /// pairs are inserted, and the summed affected-row counts are returned.
        /// </summary>
        public int Insert(List<int> socialMediaAccountIdList, List<int> groupId)
        {
            var insertedCount = 0;
            using (var dbConnection = CreateNewConnection(true))
            {
                foreach (var id in groupId)
                {
                    insertedCount += Insert(socialMediaAccountIdList, id, dbConnection);
                }
            }
            return insertedCount;
        }

        /// <summary>
        /// For each account the current group ids are read once, and each requested group not among
        /// them is inserted through a single-account call of the private Insert. Because
        /// GetGroupIdList returns an empty list on error, a failed read makes every requested group
        /// count as missing.
        /// </summary>
        public int InsertIfNotExists(List<int> socialMediaAccountIdList, List<int> groupIdList)
        {
            var insertedCount = 0;
            using (var dbConnection = CreateNewConnection(true))
            {
                foreach (var socialMediaAccountId in socialMediaAccountIdList)
                {
                    var currentList = GetGroupIdList(socialMediaAccountId, dbConnection);
                    foreach (var groupId in groupIdList)
                    {
                        if (!currentList.Contains(groupId))
                        {
                            insertedCount += Insert(new List<int> { socialMediaAccountId }, groupId, dbConnection);
                        }
                    }
                }
            }
            return insertedCount;
        }

        public int DeleteByGroupId(List<int> groupIdList)
        {
            // A null or empty list returns 0 before any connection is opened or any IN condition
            // is built.
            if (groupIdList == null || groupIdList.Count < 1)
            {
                return 0;
            }

            using (var dbConnection = CreateNewConnection(true))
            {
                var dbCommand = dbConnection.CreateCommand();

                // The new array carries no ids. The ids are bound below as parameters named "@",
                // the group column name and an index from 0 to n-1, and these names must line up
                // with the placeholders of the IN list.
                var conditionWithIn = queryBuilder.CreateConditionWithInWithParameters(GroupIdColumnName, new string[groupIdList.Count], false, true);
                var query = queryBuilder.CreateDeleteQuery(tableName, conditionWithIn);

                dbCommand.CommandText = query;

                var i = 0;
                foreach (var groupId in groupIdList)
                {
                    // Each parameter is created for the column and then renamed with its index, so
                    // three groups bind the group column name with suffixes 0, 1 and 2, in list
                    // order.
                    var dbParameter = CreateParameter(GroupIdColumnName);

                    dbParameter.ParameterName = "@" + GroupIdColumnName + i;
                    dbParameter.Value = groupId;
                    dbCommand.Parameters.Add(dbParameter);

                    i++;
                }

                // The affected-row count is the number of links removed across all listed groups.
                return dbCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes one account from several groups in a single DELETE whose WHERE combines an IN
        /// list over group ids with an equality on the account id. The account parameter has no
        /// index suffix because only one is bound.
        /// </summary>
        public int RemoveSocialMediaAccountFromGroups(int socialMediaAccountId, List<int> groupIdListList)
        {
            if (groupIdListList == null || groupIdListList.Count < 1)
            {
                return 0;
            }

            using (var dbConnection = CreateNewConnection(true))
            {
                var dbCommand = dbConnection.CreateCommand();

                var conditionWithIn = queryBuilder.CreateConditionWithInWithParameters(GroupIdColumnName, new string[groupIdListList.Count], false, true);
                var conditionEquals = queryBuilder.CreateEqualsConditionWithParameter(SocialMediaAccountIdColumnName, null, false, false);
                var conditions = queryBuilder.CombineConditions(new List<string> { conditionWithIn, conditionEquals }, true);
                var query = queryBuilder.CreateDeleteQuery(tableName, conditions);
                dbCommand.CommandText = query; var i = 0;
                foreach (var groupId in groupIdListList)
                {
                    CreateParameter(dbCommand, groupId, "@" + GroupIdColumnName + i);
                    i++;
                }

                CreateParameter(dbCommand, socialMediaAccountId, "@" + SocialMediaAccountIdColumnName);

                return dbCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes every link whose account is in the first list and whose group is in the second.
        /// If either list is null or empty, it returns 0 without a query.
        /// </summary>
        public int RemoveSocialMediaAccountFromGroups(List<int> socialMediaAccountIdList, List<int> groupIdList)
        {
            if (socialMediaAccountIdList == null || socialMediaAccountIdList.Count < 1 || groupIdList == null || groupIdList.Count < 1)
            {
                return 0;
            }

            using (var dbConnection = CreateNewConnection(true))
            {
                var dbCommand = dbConnection.CreateCommand();

                var conditionWithIn = 
                 queryBuilder.CreateConditionWithInWithParameters(SocialMediaAccountIdColumnName, socialMediaAccountIdList.Count, false, true);
                var conditionWithIn2 = queryBuilder.CreateConditionWithInWithParameters(GroupIdColumnName, groupIdList.Count, false, false);
                var conditions = queryBuilder.CombineConditions(new List<string> { conditionWithIn, conditionWithIn2 }, true);
                var query = queryBuilder.CreateDeleteQuery(tableName, conditions);
                dbCommand.CommandText = query; var i = 0;
                foreach (var socMedAcc in socialMediaAccountIdList)
                {
                    CreateParameter(dbCommand, socMedAcc, "@" + SocialMediaAccountIdColumnName + i);
                    i++;
                }

                // The counter is reset so the group parameters also count from 0. Their prefix
                // differs from the account parameters, so accounts [3, 4] and group [9] bind
                // account indexes 0 and 1 and group index 0 without a name clash.
                i = 0;
                foreach (var groupId in groupIdList)
                {
                    CreateParameter(dbCommand, groupId, "@" + GroupIdColumnName + i);
                    i++;
                }
                return dbCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Opens its own connection and delegates to the private overload, so it returns the same
        /// ordering and follows the same error handling.
        /// </summary>
        public List<int> GetGroupIdList(int socialMediaAccountId)
        {
            using (var dbConnection = CreateNewConnection(true))
            {
                return GetGroupIdList(socialMediaAccountId, dbConnection);
            }
        }

        /// <summary>
        /// Get's the SocialMediaAccountId's of which there exist no entries in the KP_SocialMediaAccounts_Groups table
        /// </summary>
        /// <param name="socialMediaAccountIds"></param>
        /// <returns></returns>
        public List<int> GetNotExistingIdList(List<int> socialMediaAccountIds)
        {
            // Get the SocialMediaAccounts that are assigned to groups
            var foundRecordsTable = new DataTable();
            // Starts from a copy so the caller's list is left as it was, and ids found in the
            // table are removed from the copy. If the query fails, the exception is logged and the
            // full copy is returned, so every id then reads as having no link.
            var notFoundList = new List<int>(socialMediaAccountIds);
            try
            {
                using (var dbConnection = CreateNewConnection(true))
                {
                    var dbCommand = dbConnection.CreateCommand();
                    var conditionWithIn = queryBuilder.CreateConditionWithInWithParameters(SocialMediaAccountIdColumnName, new string[socialMediaAccountIds.Count], false, true);
                    var query = queryBuilder.CreateSelectQuery(new[] { SocialMediaAccountIdColumnName }, tableName, conditionWithIn, "ORDER BY " + SocialMediaAccountIdColumnName);
                    dbCommand.CommandText = query;

                    for (var i = 0; i < socialMediaAccountIds.Count; i++)
                    {
                        CreateParameter(dbCommand, socialMediaAccountIds[i], "@" + SocialMediaAccountIdColumnName + i);
                    }

                    using (var dbAdapter = CreateDataAdapter())
                    {
                        dbAdapter.SelectCommand = dbCommand;
                        dbAdapter.Fill(foundRecordsTable);
                    }
                }

                // Remove the SocialMediaAccountId's that are assigned to at least one group
                foreach (DataRow dbRow in foundRecordsTable.Rows)
                {
                    // An account in several groups yields several rows. List.Remove drops one
                    // occurrence per row and does nothing once the id is gone, so input [2, 2, 8]
                    // with rows 2 and 2 gives [8].
                    var id = (int) dbRow[0];
                    notFoundList.Remove(id);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return notFoundList;
        }

        /// <summary>
        /// Uses the caller's connection without disposing it. Ids are added only after the fill
        /// completes, so on an error the exception is logged and an empty list is returned.
        /// </summary>
        private List<int> GetGroupIdList(int socialMediaAccountId, DbConnection dbConnection)
        {
            var dbTable = new DataTable();
            var groupIdList = new List<int>();
            try
            {
                var dbCommand = dbConnection.CreateCommand();

                // The WHERE clause is written by hand, with the account column name used both as
                // the column and as the parameter name, so it must match the parameter bound
                // below.
                var conditionWithEquals = string.Format("WHERE {0}=@{0}", SocialMediaAccountIdColumnName);
                var query = queryBuilder.CreateSelectQuery(new[] { GroupIdColumnName }, tableName, conditionWithEquals, "ORDER BY " + GroupIdColumnName);
                dbCommand.CommandText = query;

                CreateParameter(dbCommand, socialMediaAccountId, "@" + SocialMediaAccountIdColumnName);

                using (var dbAdapter = CreateDataAdapter())
                {
                    dbAdapter.SelectCommand = dbCommand;
                    dbAdapter.Fill(dbTable);
                }
                // The ORDER BY returns ids in ascending group order. The cast unboxes the value,
                // so a column value that is not Int32 throws and is caught below.
                groupIdList.AddRange(dbTable.Rows.Cast<DataRow>().Select(row => (int)row[0]));
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return groupIdList;

        }

        /// <summary>
        /// Uses two strategies. For SqlServer and Access2007 it runs one parameterised insert per
        /// account with unindexed parameter names. For any other database type it runs one
        /// multi-row insert. Either way it returns the affected-row count.
        /// </summary>
        private int Insert(List<int> socialMediaAccountIdList, int groupId, DbConnection dbConnection)
        {
            if(databaseType == DatabaseType.SqlServer || databaseType == DatabaseType.Access2007)
            {//Run query for every object to insert (THIS IS NOT VERY EFFECTIVE!)
                int insertedCount = 0;
                foreach (var socialMediaAccountId in socialMediaAccountIdList)
                {
                    // A new command per account keeps the two unindexed parameters from collecting
                    // on a single command.
                    var dbCommand = dbConnection.CreateCommand();
                    var query = queryBuilder.CreateInsertQueryWithParameters(tableName, new[] { SocialMediaAccountIdColumnName, GroupIdColumnName });
                    dbCommand.CommandText = query;

                    CreateParameter(dbCommand, socialMediaAccountId, "@" + SocialMediaAccountIdColumnName);
                    CreateParameter(dbCommand, groupId, "@" + GroupIdColumnName);
                    insertedCount += dbCommand.ExecuteNonQuery();
                }
                return insertedCount;
            }
            else
            {
                var dbCommand = dbConnection.CreateCommand();
                // One statement covers all accounts. With three accounts, the builder is asked for
                // three value rows, and the loop binds six parameters: account indexes 0 to 2,
                // each paired with a group parameter of the same index holding the same group id.
                var query = queryBuilder.CreateInsertQueryWithParameters(tableName, new[] { SocialMediaAccountIdColumnName, GroupIdColumnName }, socialMediaAccountIdList.Count, true);
                dbCommand.CommandText = query;

                for (int i = 0; i < socialMediaAccountIdList.Count; i++)
                {
                    var socialMediaAccountId = socialMediaAccountIdList[i];
                    CreateParameter(dbCommand, socialMediaAccountId, "@" + SocialMediaAccountIdColumnName + i);
                    CreateParameter(dbCommand, groupId, "@" + GroupIdColumnName + i);
                }
                return dbCommand.ExecuteNonQuery();
            }
        }
    }
}
