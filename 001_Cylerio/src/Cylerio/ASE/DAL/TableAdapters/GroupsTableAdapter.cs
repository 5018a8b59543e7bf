/*
 * Reads and writes rows of the groups table on several database engines, building SQL through the
 * inherited query builder and turning joined result rows into Group objects. Insert, update and
 * delete each open their own connection. The read methods either open a connection or use the
 * caller's. They add parameters to one command, fill a DataTable through a data adapter and pass
 * it to CreateGroupList. That method merges consecutive rows with the same group id into one
 * Group, so every group query sorts by group id first or in a way that keeps a group's rows
 * together. Each new group also runs GetOutputCount on the same connection to fill its address
 * counts. The upgrade methods alter the schema one step each, and log and return false when an
 * exception occurs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.CommonLibrary.Logging;
using Cylerio.CommonLibrary.Database;

namespace Cylerio.ASE.DAL.TableAdapters
{
    /// <summary>
    /// Adapter over the typed groups data table. Its SQL is built from the typed schema's column
    /// names, not from literals.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GroupsTableAdapter : DataTableAdapter<DataSetEAS.GroupsDataTable>
    {
        /// <summary>
        /// Column names are read once per instance from a fresh typed GroupsDataTable. They appear
        /// both in SQL text and in parameter names ("@" plus the name), so a schema rename changes
        /// both together.
        /// </summary>
        public readonly string IdColumnName;
        public readonly string GroupNameColumnName;
        public readonly string DescriptionColumnName;
        public readonly string AliasColumnName;
        public readonly string DomainIdColumnName;
        public readonly string ProgramTypeColumnName;

        public GroupsTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            DataSetEAS.GroupsDataTable groupsTable = new DataSetEAS.GroupsDataTable();
            IdColumnName = groupsTable.IDColumn.ColumnName;
            GroupNameColumnName = groupsTable.GroupNameColumn.ColumnName;
            DescriptionColumnName = groupsTable.DescriptionColumn.ColumnName;
            AliasColumnName = groupsTable.AliasColumn.ColumnName;
            DomainIdColumnName = groupsTable.DomainIdColumn.ColumnName;
            ProgramTypeColumnName = groupsTable.ProgramTypeColumn.ColumnName;

            KeepConnectionOpen = true;
        }

        #region Insert Data functions

        /// <summary>
        /// Inserts a new row in the table and returns the Id of this row
        /// </summary>
        /// <param name="groupName">Name of the group</param>
        /// <param name="description">Additional information about the group</param>
        /// <param name="alias">ERMS client id</param>
        /// <param name="domainId">Domain id of the domain this group belongs to</param>
        /// <param name="programType">EAM, EAS or EMS</param>
        /// <returns>Id of the newly inserted group</returns>
        public int? InsertAndReturnId(string groupName, string description, int? alias, int? domainId, ProgramType programType)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                // The insert lists five columns and leaves out the id. Each column gets a
                // parameter named "@" plus the column name, and these names must match what the
                // builder writes. The overload that takes the command and connection runs it and
                // returns the new id.
                string query = queryBuilder.CreateInsertQueryWithParameters(tableName, new[] { GroupNameColumnName, DescriptionColumnName, AliasColumnName, DomainIdColumnName, ProgramTypeColumnName });
                command.CommandText = query;
                CreateParameter(command, groupName, "@" + GroupNameColumnName);
                CreateParameter(command, description, "@" + DescriptionColumnName);
                CreateParameter(command, alias, "@" + AliasColumnName);
                CreateParameter(command, domainId, "@" + DomainIdColumnName);
                // Program type is stored as text through ProgramTypeConvertor. CreateGroup
                // converts it back with ToEnum and reads a NULL column as ProgramType.All.
                CreateParameter(command, ProgramTypeConvertor.ToString(programType), "@" + ProgramTypeColumnName);
                return InsertAndReturnId(command, connection);
            }
        }

        #endregion

        #region Delete Data functions
        /// <summary>
        /// Deletes rows in the table based on a list of Ids
        /// </summary>
        /// <param name="idList">List of Ids of the groups to be deleted</param>
        /// <returns>Number of affected rows in the table</returns>
        public int DeleteQuery(IList<int> idList)
        {
            // A null or empty list returns 0 before any connection is opened, so no IN clause is
            // built from zero ids.
            if (idList == null || idList.Count == 0)
                return 0;
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                // The ids are integers written into the IN list, not parameters. An empty list
                // returns above.
                List<object> idObjectList = new List<object>(from integer in idList select (object)integer);
                string condition = queryBuilder.CreateConditionWithIn(IdColumnName, idObjectList.ToArray(), false);
                string query = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = query;
                // Returns the count of rows actually removed. For example, ids [3, 7, 99] where 99
                // does not exist gives 2.
                return command.ExecuteNonQuery();
            }
        }
        #endregion

        #region Update Data functions
        /// <summary>
        /// Updates a row in the table
        /// </summary>
        /// <param name="id">Id of the group to be updated</param>
        /// <param name="groupName">Name of the group</param>
        /// <param name="description">Additional information about the group</param>
        /// <param name="alias">ERMS client id</param>
        /// <param name="domainId">Domain id of the domain this group belongs to</param>
        /// <param name="programType">EAM, EAS or EMS</param>
        /// <returns>Number of affected rows in the table</returns>
        public int UpdateQuery(int id, string groupName, string description, int? alias, int? domainId, ProgramType programType)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                // The id is written into the condition text by the builder, while the five edited
                // values travel as parameters.
                string condition = queryBuilder.CreateEqualsCondition(IdColumnName, id);
                // Each pair carries only a column name with a null value. The actual values come
                // from the "@" plus column parameters added next. Adding them before CommandText
                // is set works because the text is only used when the command executes.
                string query = queryBuilder.CreateUpdateQueryWithParameters(tableName, new[] { new KeyValuePair<string, string>(GroupNameColumnName, null), new KeyValuePair<string, string>(DescriptionColumnName, null), new KeyValuePair<string, string>(AliasColumnName, null), new KeyValuePair<string, string>(DomainIdColumnName, null), new KeyValuePair<string, string>(ProgramTypeColumnName, null) }, condition);
                CreateParameter(command, groupName, "@" + GroupNameColumnName);
                CreateParameter(command, description, "@" + DescriptionColumnName);
                CreateParameter(command, alias, "@" + AliasColumnName);
                CreateParameter(command, domainId, "@" + DomainIdColumnName);
                CreateParameter(command, ProgramTypeConvertor.ToString(programType), "@" + ProgramTypeColumnName);
                command.CommandText = query;
                // Returns 0 when no row has the given id. Nothing is inserted in that case.
                return command.ExecuteNonQuery();
            }
        }
        #endregion

        #region Get information about a specific group
        /// <summary>
        /// Gets the id of the group with the specified ERMS client id
        /// </summary>
        /// <param name="alias">ERMS client id</param>
        /// <param name="groupId">Id of the group</param>
        public void GetGroupId(int alias, out int groupId)
        {
            // -1 is what the caller gets when no row matches the alias or the value cannot be read
            // as an int.
            groupId = -1;
            string condition = queryBuilder.CreateEqualsCondition(AliasColumnName, alias);
            string query = queryBuilder.CreateSelectQuery(new[] { IdColumnName }, tableName, condition);

            DataTable table = new DataTable();
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                command.CommandText = query;
                using (DbDataAdapter adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(table);
                }

                // Only the first matching row is used. On engines other than MSSQL, CreateTable
                // puts a unique constraint on the alias column.
                if (table.Rows.Count > 0)
                {
                    try
                    {
                        DataRow row = table.Rows[0];
                        // A direct unbox to int. If the engine returns the id as another type the
                        // cast throws, the exception is logged, and groupId stays -1.
                        groupId = (int)row[0];
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a list of all the group IDs in the system.
        /// </summary>
        /// <returns>List of group IDs.</returns>
        public List<int> GetGroupIds()
        {
            // No condition, so every group id in the table is selected.
            string query = queryBuilder.CreateSelectQuery(new[] { IdColumnName }, tableName);

            DataTable table = new DataTable();
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                command.CommandText = query;
                using (DbDataAdapter adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(table);
                }

                // When the table is empty the method falls through and returns null rather than an
                // empty list, so callers must test for null.
                if(table.Rows != null && table.Rows.Count > 0)
                    return table.Rows.Cast<DataRow>().Select(row => (int)row[IdColumnName]).ToList();
            }

            return null;
        }

        /// <summary>
        /// Returns the count of the connected addresses (emails, Sms, smartphones, social media accounts) of the selected member of a group given a DbConnection
        /// </summary>
        /// <param name="groupId">The ID of the selected group</param>
        /// <param name="connection">Database connection to be used</param>
        /// <param name="emailCount">The count of the emails of this member</param>
        /// <param name="smsCount">The count of the sms of this member</param>
        /// <param name="smartphoneCount">The count of the smartphones of this member</param>
        /// <param name="socialMediaAccountsCount">The count of the social media accounts of this member</param>
        public void GetOutputCount(int groupId, DbConnection connection, out int emailCount, out int smsCount, out int smartphoneCount, out int socialMediaAccountsCount)
        {
            // All four outputs start at zero, so any count whose row is missing stays 0.
            emailCount = 0;
            smsCount = 0;
            smartphoneCount = 0;
            socialMediaAccountsCount = 0;

            // Four single-value COUNT queries are joined with UNION ALL into one column of up to
            // four rows. They are read by position: row 0 emails, row 1 SMS, row 2 smartphones,
            // row 3 social media accounts. The result column takes the first alias, so only
            // position matters. groupId is an int placed straight into the text.
            string query = "SELECT COUNT(*) AS EmailCount FROM Emails WHERE GroupId=" + groupId +
                " UNION ALL SELECT COUNT(*) AS SmsCount FROM Sms WHERE GroupId=" + groupId +
                " UNION ALL SELECT COUNT(*) AS SmartphoneCount FROM KP_Smartphones_Groups WHERE GroupId=" + groupId +
                " UNION ALL SELECT COUNT(*) AS SocialMediaAccountsCount FROM KP_SocialMediaAccounts_Groups WHERE GroupId=" + groupId + ";";

            DataTable table = new DataTable();
            DbCommand command = connection.CreateCommand();
            command.CommandText = query;
            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(table);

                if (table.Rows.Count > 0)
                {
                    DataRow row = table.Rows[0];
                    // Convert.ToInt32 accepts either an int or a long here. The branch below then
                    // sets emailCount again using the engine-specific type.
                    emailCount = Convert.ToInt32(row[0]);

                    // For Unknown, Access2007 and MSSQL the COUNT value is unboxed as int. For
                    // other engines it is unboxed as long and then narrowed, and Convert.ToInt32
                    // throws OverflowException above int.MaxValue. A wrong unbox type throws
                    // InvalidCastException, which CreateGroup catches, dropping that group.
                    if (databaseType == DatabaseType.Unknown || databaseType == DatabaseType.Access2007 || databaseType == DatabaseType.MSSQL)
                    {
                        emailCount = (int)row[0];
                    }
                    else
                    {
                        long count = (long)row[0];
                        emailCount = Convert.ToInt32(count);
                    }

                    // Each later count is read only if its row came back. A shorter result leaves
                    // the remaining counts at 0.
                    if (table.Rows.Count > 1)
                    {
                        row = table.Rows[1];
                        if (databaseType == DatabaseType.Unknown || databaseType == DatabaseType.Access2007 || databaseType == DatabaseType.MSSQL)
                        {
                            smsCount = (int)row[0];
                        }
                        else
                        {
                            long count = (long)row[0];
                            smsCount = Convert.ToInt32(count);
                        }
                    }

                    if (table.Rows.Count > 2)
                    {
                        row = table.Rows[2];
                        if (databaseType == DatabaseType.Unknown || databaseType == DatabaseType.Access2007 || databaseType == DatabaseType.MSSQL)
                        {
                            smartphoneCount = (int)row[0];
                        }
                        else
                        {
                            long count = (long)row[0];
                            smartphoneCount = Convert.ToInt32(count);
                        }
                    }

                    if (table.Rows.Count > 3)
                    {
                        row = table.Rows[3];
                        if (databaseType == DatabaseType.Unknown || databaseType == DatabaseType.Access2007 || databaseType == DatabaseType.MSSQL)
                        {
                            socialMediaAccountsCount = (int)row[0];
                        }
                        else
                        {
                            long count = (long)row[0];
                            socialMediaAccountsCount = Convert.ToInt32(count);
                        }
                    }
                }
            }
        }
        #endregion

        #region Get Data functions
        /// <summary>
        /// Returns a list of groups of the specified rows
        /// </summary>
        /// <param name="idList">List of Ids of the required groups</param>
        /// <returns>List of groups</returns>
        public List<Group> GetGroups(IList<int> idList = null)
        {
            // The connection stays open through CreateGroupList, because CreateGroup runs
            // GetOutputCount on it for every group.
            using (DbConnection connection = CreateNewConnection(true))
            {
                return GetGroups(connection, idList);
            }
        }

        /// <summary>
        /// Returns a list of groups of the specified rows given a DbConnection
        /// </summary>
        /// <param name="dbConnection">DB connection</param>
        /// <param name="idList">List of Ids of the required groups</param>
        /// <returns>List of groups</returns>
        public List<Group> GetGroups(DbConnection dbConnection, IList<int> idList = null)
        {
            DataTable resultTableSites = new DataTable();
            string selectQuerySites = GetSelectQuery();
            DbCommand commandSites = dbConnection.CreateCommand();
            // A null or empty list adds no condition, so every group is returned.
            if (idList != null && idList.Count > 0)
            {
                // The helper adds its "@" plus column parameters to commandSites, so the same
                // command must be the one that runs the query.
                selectQuerySites += CreateConditionWithInWithParametersFromIdList(commandSites, tableName, IdColumnName, idList);
            }
            // Sorting by group id and then SiteId keeps each group's rows together, which
            // CreateGroupList needs for merging. For example, rows (5, site A), (5, site B), (6,
            // no site) become two groups, and group 5 has two sites.
            selectQuerySites = selectQuerySites + " ORDER BY " + tableName + "." + IdColumnName + ", SiteId;";

            commandSites.CommandText = selectQuerySites;

            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = commandSites;
                adapter.Fill(resultTableSites);
            }
            return CreateGroupList(resultTableSites, dbConnection);
        }

        /// <summary>
        /// Returns a list of groups related to the specified Domain Ids
        /// </summary>
        /// <param name="idList">List of Domain Ids</param>
        /// <param name="programType">Program type of groups to be searched, All is assigned to Ver3 groups (email)</param>
        /// <returns>List of groups</returns>
        public List<Group> GetGroupsByMsDomainIds(IList<int> idList, ProgramType programType)
        {
            // Returns null, not an empty list, when no domain ids are given.
            if (idList == null || idList.Count <= 0)
                return null;

            DataTable table = new DataTable();

            DataSetEAS.DomainsDataTable domainsTable = new DataSetEAS.DomainsDataTable();
            DataSetEAS.KP_Sites_GroupsDataTable kpSitesGroupsTable = new DataSetEAS.KP_Sites_GroupsDataTable();
            DataSetEAS.SitesDataTable sitesTable = new DataSetEAS.SitesDataTable();

            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                string condition1 = CreateConditionWithInWithParametersFromIdList(command, domainsTable.TableName, domainsTable.MsgServerDomainIdColumn.ColumnName, idList);
                List<ProgramType> programTypesForCondition = new List<ProgramType>();
                // The requested type is widened before filtering. All becomes All, AS and MS; AS
                // becomes All and AS; MS becomes All and MS. Because All is in each list,
                // GetProgramTypeCondition also matches groups whose program type is NULL.
                if (programType == ProgramType.All)
                {
                    programTypesForCondition.Add(ProgramType.All);
                    programTypesForCondition.Add(ProgramType.AS);
                    programTypesForCondition.Add(ProgramType.MS);
                }
                else if (programType == ProgramType.AS)
                {
                    programTypesForCondition.Add(ProgramType.All);
                    programTypesForCondition.Add(ProgramType.AS);
                }
                else if (programType == ProgramType.MS)
                {
                    programTypesForCondition.Add(ProgramType.All);
                    programTypesForCondition.Add(ProgramType.MS);
                }
                // Both conditions put their parameters on the same command. Domain ids are
                // numbered from 1 and program types from 0, and each is prefixed by its own column
                // name.
                string condition2 = GetProgramTypeCondition(command, programTypesForCondition);

                bool hasCondition1 = !string.IsNullOrEmpty(condition1);
                bool hasCondition2 = !string.IsNullOrEmpty(condition2);
                string finalCondition;
                // Uses both conditions when both have text, and otherwise whichever one is
                // present.
                if (hasCondition1 && hasCondition2)
                {
                    finalCondition = queryBuilder.CombineConditions(new List<string> { condition1, condition2 });
                }
                else if (hasCondition1)
                {
                    finalCondition = condition1;
                }
                else
                {
                    finalCondition = condition2;
                }

                //the left outer join is used so we can get the value of email counts for the groups that has no sites connected to it.
                string query = string.Format("SELECT {0}.*, {3}.{4}, {6}.{8}, {6}.{14}, {6}.{15}, {6}.{9}, {10}.{12} FROM ({10} INNER JOIN ((({0} LEFT JOIN {3} ON {0}.{1}={3}.{5}) LEFT JOIN {6} ON {3}.{4}={6}.{7})) ON {10}.{11}={0}.{2}) {13} ORDER BY {10}.{12}, {0}.{1};",
                    tableName,
                    IdColumnName,
                    DomainIdColumnName,
                    kpSitesGroupsTable.TableName, //3
                    kpSitesGroupsTable.SiteIdColumn.ColumnName, //4
                    kpSitesGroupsTable.GroupIdColumn.ColumnName, //5
                    sitesTable.TableName, //6
                    sitesTable.IDColumn.ColumnName, //7
                    sitesTable.DefaultGroupIdColumn.ColumnName, //8
                    sitesTable.MsgServerSiteIdColumn.ColumnName, //9
                    domainsTable.TableName, //10
                    domainsTable.IdColumn.ColumnName, //11
                    domainsTable.MsgServerDomainIdColumn.ColumnName, //12
                    finalCondition, //13
                    sitesTable.DefaultGroupMsIdColumn.ColumnName, //14
                    sitesTable.DefaultGroupAsIdColumn.ColumnName //15
                    );

                command.CommandText = query;

                using (DbDataAdapter adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(table);
                }
                return CreateGroupList(table, connection);
            }
        }

        /// <summary>
        /// Returns a list of groups related to the specified Site Ids given a DbConnection
        /// </summary>
        /// <param name="idList">List of Site Ids</param>
        /// <param name="programTypes">List of program types needed</param>
        /// <param name="dbConnection">DB connection</param>
        /// <returns>List of groups</returns>
        public List<Group> GetGroupsByMsSiteIds(IList<int> idList, List<ProgramType> programTypes, DbConnection dbConnection)
        {
            // Returns null for a missing or empty site id list.
            if (idList == null || idList.Count <= 0)
                return null;

            DataTable table = new DataTable();

            DataSetEAS.KP_Sites_GroupsDataTable kpSitesGroupsTable = new DataSetEAS.KP_Sites_GroupsDataTable();
            DataSetEAS.SitesDataTable sitesTable = new DataSetEAS.SitesDataTable();
            DataSetEAS.DomainsDataTable domainsTable = new DataSetEAS.DomainsDataTable();

            DbCommand command = dbConnection.CreateCommand();

            //the left outer join is used so we can get the value of email counts for the groups that has no sites connected to it.
            string condition1 = CreateConditionWithInWithParametersFromIdList(command, sitesTable.TableName, sitesTable.MsgServerSiteIdColumn.ColumnName, idList);
            // Program types are used exactly as given, without widening, and the list must not be
            // null because GetProgramTypeCondition counts it.
            string condition2 = GetProgramTypeCondition(command, programTypes);

            bool hasCondition1 = !string.IsNullOrEmpty(condition1);
            bool hasCondition2 = !string.IsNullOrEmpty(condition2);
            string finalCondition;
            if (hasCondition1 && hasCondition2)
            {
                finalCondition = queryBuilder.CombineConditions(new List<string> { condition1, condition2 });
            }
            else if (hasCondition1)
            {
                finalCondition = condition1;
            }
            else
            {
                finalCondition = condition2;
            }

            // This starts from Sites, so a site with no groups still gives a row with a NULL group
            // id. Such rows are skipped below and in CreateGroupList.
            string query = string.Format("SELECT {0}.*, {3}.{4}, {6}.{8}, {6}.{14}, {6}.{15}, {6}.{9}, {10}.{12} FROM ((({6} LEFT JOIN {3} ON {6}.{7}={3}.{4}) LEFT JOIN {0} ON {3}.{5}={0}.{1}) LEFT JOIN {10} ON {0}.{2}={10}.{11}) {13} ORDER BY {0}.{1}, {6}.{9};",
                tableName,
                IdColumnName,
                DomainIdColumnName,
                kpSitesGroupsTable.TableName, //3
                kpSitesGroupsTable.SiteIdColumn.ColumnName, //4
                kpSitesGroupsTable.GroupIdColumn.ColumnName, //5
                sitesTable.TableName, //6
                sitesTable.IDColumn.ColumnName, //7
                sitesTable.DefaultGroupIdColumn.ColumnName, //8
                sitesTable.MsgServerSiteIdColumn.ColumnName, //9
                domainsTable.TableName, //10
                domainsTable.IdColumn.ColumnName, //11
                domainsTable.MsgServerDomainIdColumn.ColumnName, //12
                finalCondition, //13
                sitesTable.DefaultGroupMsIdColumn.ColumnName, //14
                sitesTable.DefaultGroupAsIdColumn.ColumnName //15
                );

            command.CommandText = query;

            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(table);
            }
            
            // On each row that has a group, a site's default, MS-default or AS-default group value
            // is cleared to DBNull when it names a different group. For example, a site whose
            // default group is 4 and that is linked to groups 4 and 9 keeps 4 on group 4's row and
            // gets DBNull on group 9's row. IsDefaultGroup makes the same id comparison
            // afterwards.
            for (int i = 0; table.Rows != null && i < table.Rows.Count; i++)
            {
                DataRow row = table.Rows[i];
                if (row.IsNull(IdColumnName))
                    continue;

                if (!row.IsNull(sitesTable.DefaultGroupIdColumn.ColumnName) && (int)row[sitesTable.DefaultGroupIdColumn.ColumnName] != (int)row[IdColumnName])
                    row[sitesTable.DefaultGroupIdColumn.ColumnName] = DBNull.Value;

                if (!row.IsNull(sitesTable.DefaultGroupMsIdColumn.ColumnName) && (int)row[sitesTable.DefaultGroupMsIdColumn.ColumnName] != (int)row[IdColumnName])
                    row[sitesTable.DefaultGroupMsIdColumn.ColumnName] = DBNull.Value;

                if (!row.IsNull(sitesTable.DefaultGroupAsIdColumn.ColumnName) && (int)row[sitesTable.DefaultGroupAsIdColumn.ColumnName] != (int)row[IdColumnName])
                    row[sitesTable.DefaultGroupAsIdColumn.ColumnName] = DBNull.Value;
            }

            return CreateGroupList(table, dbConnection);
        }

        /// <summary>
        /// Returns a list of groups related to the specified Site Ids
        /// </summary>
        /// <param name="idList">List of Site Ids</param>
        /// <param name="programTypes">List of program types needed</param>
        /// <returns>List of groups</returns>
        public List<Group> GetGroupsByMsSiteIds(IList<int> idList, List<ProgramType> programTypes)
        {
            // The null check is repeated here so no connection is opened for an empty request.
            if (idList == null || idList.Count <= 0)
                return null;

            using (DbConnection connection = CreateNewConnection(true))
            {
                return GetGroupsByMsSiteIds(idList, programTypes, connection);
            }
        }

        /// <summary>
        /// Returns a list of groups available for connection to the specified site Ids
        /// </summary>
        /// <param name="siteIdList">List of Site Ids</param>
        /// <param name="programType">Program type</param>
        /// <returns></returns>
        public List<Group> GetAvailableGroups(IList<int> siteIdList, ProgramType programType)
        {
            if (siteIdList == null || siteIdList.Count <= 0)
                return null;

            DataTable table = new DataTable();

            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                DataSetEAS.SitesDataTable sitesTable = new DataSetEAS.SitesDataTable();
                DataSetEAS.KP_Sites_GroupsDataTable kpSitesGroupsTable = new DataSetEAS.KP_Sites_GroupsDataTable();
                // The site ids become parameters on this command and filter the link table's site
                // id column.
                string condition = CreateConditionWithInWithParametersFromIdList(command, kpSitesGroupsTable.TableName, kpSitesGroupsTable.SiteIdColumn.ColumnName, siteIdList);
                string existsColumn = kpSitesGroupsTable.TableName + "." + kpSitesGroupsTable.GroupIdColumn.ColumnName;

                // The subquery returns the ids of groups linked to any of the given sites. It is
                // used below against the groups id column.
                string groupIdQuery = queryBuilder.CreateSelectQuery(new[] { existsColumn }, kpSitesGroupsTable.TableName, condition);

                string query = GetSelectQuery();
                query += queryBuilder.CreateConditionWithIn(string.Format("{0}.{1}", tableName, IdColumnName), groupIdQuery, true);
                // These three clauses drop any joined row where the site's default, MS-default or
                // AS-default group is this same group. Rows with no site pass through the IS NULL
                // branch.
                query += string.Format(" AND (({0}.{1} IS NULL) OR ({0}.{1} <> {2}.{3}))", sitesTable.TableName, sitesTable.DefaultGroupIdColumn.ColumnName, tableName, IdColumnName);
                query += string.Format(" AND (({0}.{1} IS NULL) OR ({0}.{1} <> {2}.{3}))", sitesTable.TableName, sitesTable.DefaultGroupMsIdColumn.ColumnName, tableName, IdColumnName);
                query += string.Format(" AND (({0}.{1} IS NULL) OR ({0}.{1} <> {2}.{3}))", sitesTable.TableName, sitesTable.DefaultGroupAsIdColumn.ColumnName, tableName, IdColumnName);

                // The same widening as GetGroupsByMsDomainIds: All and the requested type, or all
                // three types when All is requested.
                List<ProgramType> programTypesForCondition = new List<ProgramType>();
                if (programType == ProgramType.All)
                {
                    programTypesForCondition.Add(ProgramType.All);
                    programTypesForCondition.Add(ProgramType.AS);
                    programTypesForCondition.Add(ProgramType.MS);
                }
                else if (programType == ProgramType.AS)
                {
                    programTypesForCondition.Add(ProgramType.All);
                    programTypesForCondition.Add(ProgramType.AS);
                }
                else if (programType == ProgramType.MS)
                {
                    programTypesForCondition.Add(ProgramType.All);
                    programTypesForCondition.Add(ProgramType.MS);
                }
                string condition2 = GetProgramTypeCondition(command, programTypesForCondition);
                if (!string.IsNullOrEmpty(condition2))
                {
                    query = query + " AND (" + condition2 + ")";
                }
                
                // Sorting by group id and then link-table site id keeps each group's rows together
                // for CreateGroupList.
                query += string.Format(" ORDER BY {0}.{1}, {2}.{3};", tableName, IdColumnName, kpSitesGroupsTable.TableName, kpSitesGroupsTable.SiteIdColumn.ColumnName);

                command.CommandText = query;
                using (DbDataAdapter adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(table);
                }
                return CreateGroupList(table, connection);
            }
        }

        /// <summary>
        /// Returns the IDs of the specified list of IDs
        /// </summary>
        /// <param name="dbConnection">The database connection used to get the Ids</param>
        /// <param name="idList">The list of group Ids to be searched</param>
        /// <returns>List of the group Ids</returns>
        public List<int> GetGroupIds(DbConnection dbConnection, IList<int> idList)
        {
            // Returns null, not an empty list, when there are no ids to look up.
            if (idList == null || idList.Count == 0)
                return null;

            List<int> resultList = new List<int>();
            DataTable table = new DataTable();

            string query = string.Format("SELECT {0} FROM {1} ", IdColumnName, tableName);
            // This builder overload is given only a count, so the parameters added below must
            // carry the names it writes. Those are numbered from 0, unlike the private helper,
            // which numbers from 1.
            query += queryBuilder.CreateConditionWithInWithParameters(IdColumnName, idList.Count);

            DbCommand command = dbConnection.CreateCommand();

            int counter = 0;
            foreach (int id in idList)
            {
                CreateParameter(command, id, "@" + IdColumnName + counter);
                counter++;
            }

            // The result holds only the ids that exist, in ascending order. For example, [9, 2,
            // 50] with no group 50 gives [2, 9].
            query = query + " ORDER BY " + tableName + "." + IdColumnName + ";";

            command.CommandText = query;
            using (DbDataAdapter adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(table);

                foreach (DataRow row in table.Rows)
                {
                    resultList.Add((int)row[IdColumnName]);
                }
            }

            return resultList;
        }
        #endregion

        #region Create Database functions
        /// <summary>
        /// On every engine except MSSQL, the table is created with a unique constraint on the alias
        /// column. On MSSQL the base CreateTable gets an array whose only element is null.
        /// </summary>
        public override bool CreateTable(DbConnection dbConnection)
        {
            string uniqueConstraintQuery = null;
            if (databaseType != DatabaseType.MSSQL)
            {
                string uniqueConstraintName = "uc_" + AliasColumnName;
                uniqueConstraintQuery = queryBuilder.CreateUniqueConstraintQuery(uniqueConstraintName, AliasColumnName);
            }

            return CreateTable(new[] { uniqueConstraintQuery }, dbConnection);
        }

        /// <summary>
        /// Adds the alias column, then adds its unique constraint on engines other than MSSQL. Each
        /// statement runs as its own command on one connection. Any exception is logged and gives
        /// false.
        /// </summary>
        public bool UpgradeTableTo1_1_0_0()
        {
            try
            {
                using (DbConnection connection = CreateNewConnection(true))
                {
                    //Add AliasColumn
                    DbCommand command = connection.CreateCommand();
                    DataSetEAS.GroupsDataTable groupsTable = new DataSetEAS.GroupsDataTable();
                    string aliasColumn = queryBuilder.CreateColumn(groupsTable.AliasColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, aliasColumn, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    //Add unique constraint on the new AliasColumn
                    if (databaseType != DatabaseType.MSSQL)
                    {
                        command = connection.CreateCommand();
                        string uniqueConstraintName = "uc_" + AliasColumnName;
                        string uniqueConstraintQuery = queryBuilder.CreateUniqueConstraintQuery(uniqueConstraintName, AliasColumnName);
                        command.CommandText = queryBuilder.AlterTableConstraintQuery(tableName, uniqueConstraintQuery, AlterTableType.Add);
                        command.ExecuteNonQuery();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return false;
        }

        public bool UpgradeTableTo2_0_0_0()
        {
            try
            {
                // Only MySQL has its description column modified. For every other engine nothing
                // runs and the method returns false.
                if (databaseType == DatabaseType.MySQL)
                {
                    using (DbConnection connection = CreateNewConnection(true))
                    {
                        //Alter DescriptionColumn
                        DbCommand command = connection.CreateCommand();
                        DataSetEAS.GroupsDataTable groupsTable = new DataSetEAS.GroupsDataTable();
                        string descriptionColumn = queryBuilder.CreateColumn(groupsTable.DescriptionColumn);
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, descriptionColumn, AlterTableType.Modify);
                        command.ExecuteNonQuery();

                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return false;
        }

        /// <summary>
        /// Adds the domain id and program type columns as two separate ALTER statements. Groups
        /// saved before this upgrade have no program type, which CreateGroup reads as All and which
        /// the program type filter matches whenever All is requested.
        /// </summary>
        public bool UpgradeTableTo3_1_0_0()
        {
            try
            {
                using (DbConnection connection = CreateNewConnection(true))
                {
                    //Add DomainIdColumn
                    DbCommand command = connection.CreateCommand();
                    DataSetEAS.GroupsDataTable groupsTable = new DataSetEAS.GroupsDataTable();
                    string domainIdColumn = queryBuilder.CreateColumn(groupsTable.DomainIdColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, domainIdColumn, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    //Add ProgramType column
                    command = connection.CreateCommand();
                    groupsTable = new DataSetEAS.GroupsDataTable();
                    string programTypeColumn = queryBuilder.CreateColumn(groupsTable.ProgramTypeColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, programTypeColumn, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return false;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns the shared SELECT with no WHERE or ORDER BY. Callers append their own condition
        /// and sort order. It selects all group columns plus the link site id, the three site
        /// default-group columns, the MS site id and the MS domain id, which are the values
        /// CreateGroupList and CreateGroup read. Here {13}/{14} are the MS/AS default columns, not
        /// a condition.
        /// </summary>
        private string GetSelectQuery()
        {
            DataSetEAS.KP_Sites_GroupsDataTable kpSitesGroupsTable = new DataSetEAS.KP_Sites_GroupsDataTable();
            DataSetEAS.SitesDataTable sitesTable = new DataSetEAS.SitesDataTable();
            DataSetEAS.DomainsDataTable domainsTable = new DataSetEAS.DomainsDataTable();

            //the left outer join is used so we can get the value of email counts for the groups that has no sites connected to it.
            string query = string.Format("SELECT {0}.*, {3}.{4}, {6}.{8}, {6}.{13}, {6}.{14}, {6}.{9}, {10}.{12} FROM ((({0} LEFT JOIN {3} ON {0}.{1}={3}.{5}) LEFT JOIN {6} ON {3}.{4}={6}.{7}) LEFT JOIN {10} ON {0}.{2}={10}.{11}) ",
                tableName,
                IdColumnName,
                DomainIdColumnName,
                kpSitesGroupsTable.TableName, //3
                kpSitesGroupsTable.SiteIdColumn.ColumnName, //4
                kpSitesGroupsTable.GroupIdColumn.ColumnName, //5
                sitesTable.TableName, //6
                sitesTable.IDColumn.ColumnName, //7
                sitesTable.DefaultGroupIdColumn.ColumnName, //8
                sitesTable.MsgServerSiteIdColumn.ColumnName, //9
                domainsTable.TableName, //10
                domainsTable.IdColumn.ColumnName, //11
                domainsTable.MsgServerDomainIdColumn.ColumnName, //12
                sitesTable.DefaultGroupMsIdColumn.ColumnName, //13
                sitesTable.DefaultGroupAsIdColumn.ColumnName //14
                );

            return query;
        }

        private string CreateConditionWithInWithParametersFromIdList(DbCommand command, string tableName, string columnName, IList<int> idList, bool isNot = false, bool includeWhere = true)
        {
            string[] idArray = new string[idList.Count];
            for (int i = 0; i < idList.Count; i++)
            {
                idArray[i] = "@"+columnName + (i + 1);
                CreateParameter(command, idList[i], idArray[i]);
            }

            return queryBuilder.CreateConditionWithInWithParameters(tableName + "." + columnName, idArray, isNot, includeWhere);
        }

        private string GetProgramTypeCondition(DbCommand command, List<ProgramType> programTypes)
        {
            string resultCondition = "(";
            string isNullText = null;
            string collumnName = tableName + "." + ProgramTypeColumnName;
            string programTypeArray = null;

            for (int i = 0; i < programTypes.Count(); i++)
            {
                ProgramType pt = programTypes[i];
                CreateParameter(command, ProgramTypeConvertor.ToString(pt), "@" + ProgramTypeColumnName + i);
                if (i > 0)
                    programTypeArray += ",";
                programTypeArray += "@" + ProgramTypeColumnName + i;
                if (pt == ProgramType.All)
                {
                    isNullText = " OR " + collumnName + " IS NULL";
                }
            }

            string programTypeCondition = string.Format("{0} IN ({1})", collumnName, programTypeArray);
            resultCondition = resultCondition + programTypeCondition + isNullText + ")";

            return resultCondition;
        }

        /// <summary>
        /// Walks the rows in order and skips rows with no group id. A row whose id equals the
        /// previous group's adds its site ids to that group; any other id starts a new Group. Input
        /// must therefore be sorted so each group's rows are adjacent, or a group appears twice. An
        /// empty or null table gives an empty list, never null.
        /// </summary>
        private List<Group> CreateGroupList(DataTable table, DbConnection connection)
        {
            List<Group> resultList = new List<Group>();

            Group lastGroup = null;
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    if (row.IsNull(IdColumnName))
                        continue;
                    int groupId = (int)row[IdColumnName];
                    if (lastGroup != null && lastGroup.Id == groupId)
                    {
                        // Link-table site ids go to AddSite and message-server site ids go to
                        // AddMsSite. The column names come from the other adapters' static fields,
                        // which must match the names the select queries return.
                        if (!row.IsNull(SitesGroupsTableAdapter.SiteIdColumnName))
                            lastGroup.AddSite((int)row[SitesGroupsTableAdapter.SiteIdColumnName]);

                        if (!row.IsNull(SitesTableAdapter.MsgServerSiteIdColumnName))
                            lastGroup.AddMsSite((int)row[SitesTableAdapter.MsgServerSiteIdColumnName]);
                    }
                    else
                    {
                        // CreateGroup returns null after a logged failure. The group is then left
                        // out, and lastGroup becomes null.
                        lastGroup = CreateGroup(row, connection);
                        if (lastGroup != null)
                        {
                            if (!row.IsNull(SitesGroupsTableAdapter.SiteIdColumnName))
                                lastGroup.AddSite((int)row[SitesGroupsTableAdapter.SiteIdColumnName]);

                            if (!row.IsNull(SitesTableAdapter.MsgServerSiteIdColumnName))
                                lastGroup.AddMsSite((int)row[SitesTableAdapter.MsgServerSiteIdColumnName]);

                            resultList.Add(lastGroup);
                        }
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// Builds one Group from its first row. A NULL alias, domain id or MS domain id becomes
        /// null, and a NULL program type becomes All. The group is marked default when any of the
        /// three site default columns on this row equals its id. It then runs one count query per
        /// group on the given connection. Any exception is logged and gives null.
        /// </summary>
        private Group CreateGroup(DataRow row, DbConnection connection)
        {
            try
            {
                int id = (int)row[IdColumnName];

                // The "as string" cast turns DBNull into null instead of throwing.
                string groupName = row[GroupNameColumnName] as string;
                string description = row[DescriptionColumnName] as string;
                int? alias = null;
                if (!row.IsNull(AliasColumnName))
                    alias = (int)row[AliasColumnName];

                int? domainId = null;
                if (!row.IsNull(DomainIdColumnName))
                    domainId = (int)row[DomainIdColumnName];

                int? msDomainId = null;
                if (!row.IsNull(DomainsTableAdapter.MsDomainIdColumnName))
                    msDomainId = (int)row[DomainsTableAdapter.MsDomainIdColumnName];

                ProgramType programType = ProgramType.All;
                if (!row.IsNull(ProgramTypeColumnName))
                    programType = ProgramTypeConvertor.ToEnum(row[ProgramTypeColumnName] as string);


                bool isDefaultGroup = IsDefaultGroup(row, id, SitesTableAdapter.DefaultGroupIdColumnName) ||
                                      IsDefaultGroup(row, id, SitesTableAdapter.DefaultGroupMsIdColumnName) ||
                                      IsDefaultGroup(row, id, SitesTableAdapter.DefaultGroupAsIdColumnName);

                int emailCount, smsCount, smartphoneCount, socialMediaAccountsCount;
                GetOutputCount(id, connection, out emailCount, out smsCount, out smartphoneCount, out socialMediaAccountsCount);

                Group group = new Group(id, groupName, description, alias, programType, domainId, msDomainId, isDefaultGroup, null, null)
                                            {
                                                EmailCount = emailCount,
                                                SmsCount = smsCount,
                                                SmartphoneCount = smartphoneCount,
                                                SocialMediaAccountsCount = socialMediaAccountsCount
                                            };
                return group;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return null;
        }

        /// <summary>
        /// A NULL column gives false; otherwise the result is true only when the value equals the
        /// id. For example, id 4 against a column value of 4 is true, and against 7 or NULL it is
        /// false.
        /// </summary>
        private static bool IsDefaultGroup(DataRow row, int id, string defaultGroupIdColumnName)
        {
            int? defaultGroupId = row.IsNull(defaultGroupIdColumnName) ? (int?)null : (int?)row[defaultGroupIdColumnName];
            return defaultGroupId.HasValue && id == defaultGroupId.Value;
        }
        #endregion
    }
}
