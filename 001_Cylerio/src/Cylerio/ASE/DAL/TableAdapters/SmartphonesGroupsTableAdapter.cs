using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;


namespace Cylerio.ASE.DAL.TableAdapters
{
    /// <summary>
    /// Represents the class that is used to query to the KP_Smartphones_Groups-Database-Schema.
    /// </summary>
    [ComVisible(false)]
    public class SmartphonesGroupsTableAdapter : DataTableAdapter<DataSetEAS.KP_Smartphones_GroupsDataTable>
    {
        /// <summary>
        /// These names are used both as column names and as the stem of parameter names, so
        /// changing them changes every generated placeholder.
        /// </summary>
        public static string GroupIdColumnName = "GroupId";
        public static string SmartphoneIdColumnName = "SmartphoneId";

        /// <summary>
        /// The Name of the table in the database.
        /// </summary>
        public static string TableName = "KP_Smartphones_Groups";

        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="SmartphonesGroupsTableAdapter"/>.
        /// </summary>
        /// <param name="databaseType">The type of the database (i.e MySQL).</param>
        public SmartphonesGroupsTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            // The connection is kept open between calls. Several methods here expect an open
            // connection passed in by the caller, and they do not open or close it themselves.
            this.KeepConnectionOpen = true;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Inserts the specified smartphones list into the database and
        /// assigns them to the specified groups.
        /// </summary>
        /// <param name="smartphoneIdList">A list of all smartphone ids to assign to the given groups.</param>
        /// <param name="groupId">A List of all group ids the smartphones have to be assigned to.</param>
        /// <returns>Returns the number of rows affected.</returns>
        public int Insert(List<int> smartphoneIdList, List<int> groupId)
        {
            // A new connection is created for this call only and disposed after the inserts.
            using (var dbConnection = this.CreateNewConnection(true))
            {
                return this.Insert(smartphoneIdList, groupId, dbConnection);
            }
        }

        /// <summary>
        /// Inserts the specified smartphones list into the database and
        /// assigns them to the specified groups.
        /// </summary>
        /// <param name="smartphoneIdList">A list of all smartphone ids to assign to the given groups.</param>
        /// <param name="groupId">A List of all group ids the smartphones have to be assigned to.</param>
        /// <param name="dbConnection"></param>
        /// <returns>Returns the number of rows affected.</returns>
        public int Insert(List<int> smartphoneIdList, List<int> groupId, DbConnection dbConnection)
        {
            int rowsAffected = 0;
            // Issues one insert per group. The total is the sum of rows reported by each
            // statement, and nothing here checks for links that already exist.
            foreach (var g in groupId)
            {
                rowsAffected += this.Insert(smartphoneIdList, g, dbConnection);
            }

            return rowsAffected;
        }

        /// <summary>
        /// Inserts the specified smartphones list into the database and assigns them to the specified groups.
        /// </summary>
        /// <param name="smartphoneIdList">A list of all smartphone ids to assign to the given groups.</param>
        /// <param name="groupId">The group id to which the smartphones should be assigned.</param>
        /// <param name="dbConnection">Specifies the database connection.</param>
        /// <returns>Returns the number of rows affected.</returns>
        public int Insert(List<int> smartphoneIdList, int groupId, DbConnection dbConnection)
        {
            int rowsAffected;
            //For MS Access, we cannot insert multiple rows with one insert statement, that's why ...
            if (databaseType == DatabaseType.Access2003 || databaseType == DatabaseType.Access2007)
            {
                rowsAffected = 0;
                foreach (var smartphoneId in smartphoneIdList)
                {
                    DbCommand dbCommand = dbConnection.CreateCommand();
                    string insertQuery = queryBuilder.CreateInsertQueryWithParameters(
                        tableName,
                        new string[] { SmartphonesGroupsTableAdapter.SmartphoneIdColumnName, SmartphonesGroupsTableAdapter.GroupIdColumnName }
                    );
                    dbCommand.CommandText = insertQuery;
                    CreateParameter(dbCommand, smartphoneId, "@" + SmartphonesGroupsTableAdapter.SmartphoneIdColumnName);
                    CreateParameter(dbCommand, groupId, "@" + SmartphonesGroupsTableAdapter.GroupIdColumnName);

                    rowsAffected += dbCommand.ExecuteNonQuery();
                }
                return rowsAffected;
            } 

            //For other RDBMS we can generate a query with many parameters and execute it.
            DbCommand dbCommandMany = dbConnection.CreateCommand();

            string insertQueryMany = queryBuilder.CreateInsertQueryWithParameters(
                tableName,
                new string[] { SmartphonesGroupsTableAdapter.SmartphoneIdColumnName, SmartphonesGroupsTableAdapter.GroupIdColumnName },
                smartphoneIdList.Count, true
            );
            dbCommandMany.CommandText = insertQueryMany;

            for (int i = 0; i < smartphoneIdList.Count; ++i)
            {
                int smartphoneId = smartphoneIdList[i];
                // Each row gets its own numbered parameter pair, such as @SmartphoneId0 and
                // @GroupId0, then @SmartphoneId1 and @GroupId1. The numbering has to match the
                // placeholders the query builder emits for smartphoneIdList.Count rows.
                CreateParameter(dbCommandMany, smartphoneId, "@" + SmartphonesGroupsTableAdapter.SmartphoneIdColumnName + i);
                CreateParameter(dbCommandMany, groupId, "@" + SmartphonesGroupsTableAdapter.GroupIdColumnName + i);
            }

            return dbCommandMany.ExecuteNonQuery();
        }

        /// <summary>
        /// Inserts the specified KeyValuePairs into the database.
        /// </summary>
        /// <param name="groupIdSmartphoneIdListToInsert">A list of all smartphone-group-combination that have to be inserted.</param>
        /// <param name="dbConnection">Specifies the database connection.</param>
        /// <returns>Returns the number of rows affected.</returns>
        public int Insert(List<KeyValuePair<int, int>> groupIdSmartphoneIdListToInsert, DbConnection dbConnection)
        {
            // An empty list returns before any command is built, so the multi-row INSERT below is
            // never generated with zero rows.
            if (groupIdSmartphoneIdListToInsert.Count == 0)
                return 0;

            int rowsAffected;
            //For MS Access, we cannot insert multiple rows with one insert statement, that's why ...
            if (databaseType == DatabaseType.Access2003 || databaseType == DatabaseType.Access2007)
            {
                rowsAffected = 0;
                foreach (KeyValuePair<int, int> item in groupIdSmartphoneIdListToInsert)
                {
                    DbCommand dbCommand = dbConnection.CreateCommand();
                    string insertQuery = queryBuilder.CreateInsertQueryWithParameters(
                        tableName,
                        new string[]{ SmartphoneIdColumnName, GroupIdColumnName }
                    );
                    dbCommand.CommandText = insertQuery;
                    // The pair's Key is stored as the smartphone id and the Value as the group id,
                    // whatever the parameter name suggests.
                    CreateParameter(dbCommand, item.Key, "@" + SmartphoneIdColumnName);
                    CreateParameter(dbCommand, item.Value, "@" + GroupIdColumnName);

                    rowsAffected += dbCommand.ExecuteNonQuery();
                }
                return rowsAffected;
            } 

            //For other RDBMS we can generate a query with many parameters and execute it.
            DbCommand dbCommandMany = dbConnection.CreateCommand();
            string insertQueryMany = queryBuilder.CreateInsertQueryWithParameters(
                tableName,
                new string[]{ SmartphoneIdColumnName, GroupIdColumnName },
                groupIdSmartphoneIdListToInsert.Count,
                true
            );
            dbCommandMany.CommandText = insertQueryMany;

            for (int i = 0; i < groupIdSmartphoneIdListToInsert.Count; ++i)
            {
                KeyValuePair<int, int> item = groupIdSmartphoneIdListToInsert[i];
                // As above, Key is the smartphone id and Value is the group id; the index i keeps
                // the parameter names unique within the single statement.
                CreateParameter(dbCommandMany, item.Key, "@" + SmartphoneIdColumnName + i);
                CreateParameter(dbCommandMany, item.Value, "@" + GroupIdColumnName + i);
            }

            return dbCommandMany.ExecuteNonQuery();
        }

        /// <summary>
        /// Inserts the specified smartphones list into the database if they are not already assigned
        /// to the specified groups.
        /// </summary>
        /// <param name="smartphoneIdList">A list of all smartphone ids to assign to the given groups.</param>
        /// <param name="groupIdList">A List of all group ids the smartphones have to be assigned to.</param>
        /// <param name="dbConnection">Specifies the database connection</param>
        /// <returns>Returns the number of rows inserted/affected.</returns>
        public int InsertIfNotExists(List<int> smartphoneIdList, List<int> groupIdList, DbConnection dbConnection)
        {
            int rowsAffected = 0;
            foreach (var smartphoneId in smartphoneIdList)
            {
                // The existing groups are read once per smartphone, before its inserts. A group id
                // repeated in groupIdList is therefore inserted again, because presentGroupIds is
                // not updated after each insert.
                var presentGroupIds = this.GetGroupIdList(smartphoneId, dbConnection);
                foreach (var groupId in groupIdList)
                {
                    if (!presentGroupIds.Contains(groupId))
                    {
                        // Inserts a single link through the list overload, so on MySQL this builds
                        // a one-row multi-insert statement.
                        rowsAffected += this.Insert(new List<int>() { smartphoneId }, groupId, dbConnection);
                    }
                }
            }
            return rowsAffected;
        }

        /// <summary>
        /// Deletes all the rows that match the specified group ids.
        /// </summary>
        /// <param name="groupIdList">A list of all group ids where the smartphone relation has to be deleted.</param>
        /// <returns>Returns the number of rows affected.</returns>
        public int DeleteByGroupId(List<int> groupIdList)
        {
            // if there is nothing to delete, return 0
            if (groupIdList == null || groupIdList.Count < 1)
            {
                return 0;
            }
            using (var dbConnection = this.CreateNewConnection(true))
            {
                DbCommand dbCommand = dbConnection.CreateCommand();

                string condition = queryBuilder.CreateConditionWithInWithParameters(
                    GroupIdColumnName,
                    new string[groupIdList.Count]
                );
                string query = queryBuilder.CreateDeleteQuery(tableName, condition);
                dbCommand.CommandText = query;

                int i = 0;
                foreach (var groupId in groupIdList)
                {
                    var param = this.CreateParameter(GroupIdColumnName);
                    // The parameter name must carry the same index the builder used for its
                    // placeholder; the loop counter i provides it.
                    param.ParameterName = "@" + GroupIdColumnName + i;
                    param.Value = groupId;
                    dbCommand.Parameters.Add(param);
                    ++i;
                }

                return dbCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes all the rows that match the specified smartphone ids.
        /// </summary>
        /// <param name="smartphoneIdList">A list of all smartphone ids where the group relation should be deleted.</param>
        /// <param name="dbConnection">Specifies the database connection.</param>
        /// <returns>Returns the number of rows affected.</returns>
        public int DeleteBySmartphoneId(List<int> smartphoneIdList, DbConnection dbConnection)
        {
            // if there is nothing to delete, return 0
            if (smartphoneIdList == null || smartphoneIdList.Count < 1)
            {
               return 0;
            }
            DbCommand dbCommand = dbConnection.CreateCommand();

            string condition = queryBuilder.CreateConditionWithInWithParameters(
                SmartphoneIdColumnName,
                new string[smartphoneIdList.Count]
            );
            string query = queryBuilder.CreateDeleteQuery(tableName, condition);
            dbCommand.CommandText = query;

            int i = 0;
            foreach (var id in smartphoneIdList)
            {
                var param = this.CreateParameter(SmartphoneIdColumnName);
                param.ParameterName = "@" + SmartphoneIdColumnName + i;
                param.Value = id;
                dbCommand.Parameters.Add(param);
                ++i;
            }

            return dbCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Deletes all the rows that match the specified smartphone ids.
        /// </summary>
        /// <param name="smartphoneIdList">A list of all smartphone ids where the group relation should be deleted.</param>
        /// <returns>Returns the number of rows affected.</returns>
        public int DeleteBySmartphoneId(List<int> smartphoneIdList)
        {
            // if there is nothing to delete, return 0
            if (smartphoneIdList == null || smartphoneIdList.Count < 1)
            {
                return 0;
            }
            using (var dbConnection = this.CreateNewConnection(true))
            {
                return this.DeleteBySmartphoneId(smartphoneIdList, dbConnection);
            }
        }

        /// <summary>
        /// Deletes the smartphone-group-relation for the given smartphone and groups.
        /// </summary>
        /// <param name="smartphoneId">The id of the smartphone whose groups have to be removed.</param>
        /// <param name="groupIdList">The group ids the smartphone should be removed from.</param>
        /// <returns>Returns the number of rows affected.</returns>
        public int RemoveSmartphoneFromGroups(int smartphoneId, List<int> groupIdList)
        {
            // if there is nothing to delete, return 0
            if (groupIdList == null || groupIdList.Count < 1)
            {
                return 0;
            }
            using (var dbConnection = this.CreateNewConnection(true))
            {
                return this.RemoveSmartphoneFromGroups(smartphoneId, groupIdList, dbConnection);
            }
        }

        /// <summary>
        /// Deletes the smartphone-group-relation for the given smartphone and groups.
        /// </summary>
        /// <param name="smartphoneId">The id of the smartphone whose groups have to be removed.</param>
        /// <param name="groupIdList">The group ids the smartphone should be removed from.</param>
        /// <param name="dbConnection">Specifies the database connection.</param>
        /// <returns>Returns the number of rows affected.</returns>
        public int RemoveSmartphoneFromGroups(int smartphoneId, List<int> groupIdList, DbConnection dbConnection)
        {
            // if there is nothing to delete, return 0
            if (groupIdList == null || groupIdList.Count < 1)
            {
                return 0;
            }
            DbCommand dbCommand = dbConnection.CreateCommand();

            string groupCondition = queryBuilder.CreateConditionWithInWithParameters(
                SmartphonesGroupsTableAdapter.GroupIdColumnName,
                new string[groupIdList.Count])
            ;
            string smartphoneCondition = queryBuilder.CreateEqualsConditionWithParameter(SmartphonesGroupsTableAdapter.SmartphoneIdColumnName);
            // Both conditions are combined with the flag true, and both must hold, so only the
            // given smartphone's links to the listed groups are removed.
            string condition = queryBuilder.CombineConditions(new List<string> { groupCondition, smartphoneCondition }, true);
            string query = queryBuilder.CreateDeleteQuery(tableName, condition);
            dbCommand.CommandText = query;

            int i = 0;
            foreach (var id in groupIdList)
            {
                CreateParameter(dbCommand, id, "@" + SmartphonesGroupsTableAdapter.GroupIdColumnName + i);
                ++i;
            }

            // The smartphone parameter is unnumbered because its equals condition has a single
            // placeholder, while the group parameters are numbered to fill the IN list.
            CreateParameter(dbCommand, smartphoneId, "@" + SmartphonesGroupsTableAdapter.SmartphoneIdColumnName);

            return dbCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Deletes the smartphone-group-relation for the given smartphones and 
        /// groups.
        /// </summary>
        /// <param name="smartphoneIdList">The id's of the smartphones whose groups have to be removed.</param>
        /// <param name="groupId">The group id the smartphones should be removed from.</param>
        /// <returns>Returns the number of rows affected.</returns>
        public int RemoveSmartphoneFromGroups(List<int> smartphoneIdList, int groupId)
        {
            // if there is nothing to delete, return 0
            if (smartphoneIdList == null || smartphoneIdList.Count < 1)
            {
                return 0;
            }
            using (var dbConnection = this.CreateNewConnection(true))
            {
                DbCommand dbCommand = dbConnection.CreateCommand();

                string smartphoneCondition = queryBuilder.CreateConditionWithInWithParameters(
                    SmartphoneIdColumnName,
                    new string[smartphoneIdList.Count]
                );
                string groupCondition = queryBuilder.CreateEqualsConditionWithParameter(GroupIdColumnName);
                // This mirrors the overload above with the roles swapped: several smartphones are
                // matched against one group.
                string condition = queryBuilder.CombineConditions(new List<string> { smartphoneCondition, groupCondition }, true);
                string query = queryBuilder.CreateDeleteQuery(tableName, condition);
                dbCommand.CommandText = query;

                int i = 0;
                foreach (var id in smartphoneIdList)
                {
                    CreateParameter(dbCommand, id, "@" + SmartphoneIdColumnName + i);
                    ++i;
                }

                CreateParameter(dbCommand, groupId, "@" + GroupIdColumnName);

                return dbCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes all the specified smartphone-group-combinations.
        /// </summary>
        /// <param name="groupIdSmartphoneIdListToDelete">A list of all smartphone-group-combination that have to be deleted.</param>
        /// <param name="dbConnection">Specifies the database connection.</param>
        /// <returns>Returns the number of rows which were affected.</returns>
        public int DeleteQuery(List<KeyValuePair<int, int>> groupIdSmartphoneIdListToDelete, DbConnection dbConnection)
        {
            // An empty list returns 0 without touching the connection.
            if (groupIdSmartphoneIdListToDelete.Count == 0)
                return 0;

            int rowsAffected = 0;
            //For MS Access, we cannot remove multiple rows with one remove statement, that's why ...
            foreach (KeyValuePair<int, int> item in groupIdSmartphoneIdListToDelete)
            {
                DbCommand dbCommand = dbConnection.CreateCommand();

                string smartphoneColumnCondition = queryBuilder.CreateEqualsConditionWithParameter(SmartphoneIdColumnName);
                string groupColumnCondition = queryBuilder.CreateEqualsConditionWithParameter(GroupIdColumnName);
                string condition = queryBuilder.CombineConditions(new List<string> { smartphoneColumnCondition, groupColumnCondition }, true);
                string deleteQuery = queryBuilder.CreateDeleteQuery(tableName, condition);
                dbCommand.CommandText = deleteQuery;
                CreateParameter(dbCommand, item.Key, "@" + SmartphoneIdColumnName);
                CreateParameter(dbCommand, item.Value, "@" + GroupIdColumnName);

                rowsAffected += dbCommand.ExecuteNonQuery();
            }
            return rowsAffected;
        }

        /// <summary>
        /// Gets a list of all group IDs for which the specified smartphone has privs
        /// </summary>
        /// <param name="smartphoneId">The id of the smartphone.</param>
        /// <returns>Returns a list of int containing the group ids.</returns>
        public List<int> GetGroupIdList(int smartphoneId)
        {
            using (var dbConnection = this.CreateNewConnection(true))
            {
                return this.GetGroupIdList(smartphoneId, dbConnection);
            }
        }

        /// <summary>
        /// Gets a list of all group IDs for which the specified smartphone has privs
        /// </summary>
        /// <param name="smartphoneId">The id of the smartphone.</param>
        /// <param name="dbConnection"></param>
        /// <returns>Returns a list of int containing the group ids.</returns>
        public List<int> GetGroupIdList(int smartphoneId, DbConnection dbConnection)
        {

            DataTable result = new DataTable();
            var groupIdList = new List<int>();

            DbCommand dbCommand = dbConnection.CreateCommand();

            // The WHERE clause is written out by hand, and its placeholder name must equal the
            // parameter added below.
            string whereCondition = string.Format("WHERE {0}=@{0}", SmartphoneIdColumnName);
            string setOrderBy = "ORDER BY " + GroupIdColumnName;
            string query = queryBuilder.CreateSelectQuery(
                new string[] { GroupIdColumnName },
                tableName,
                whereCondition,
                setOrderBy
            );

            dbCommand.CommandText = query;
            CreateParameter(dbCommand, smartphoneId, "@" + SmartphoneIdColumnName);

            using (DbDataAdapter dataAdapter = this.CreateDataAdapter())
            {
                dataAdapter.SelectCommand = dbCommand;
                dataAdapter.Fill(result);
            }

            // The cast to int assumes the provider returns GroupId as a 32-bit integer. A
            // different column type would throw an InvalidCastException here.
            groupIdList.AddRange(result.Rows.Cast<DataRow>().Select(row => (int)row[0]));

            return groupIdList;
        }

        /// <summary>
        /// Gets a list of all smartphone IDs for the specified groups
        /// </summary>
        /// <param name="dbConnection">The current database connection.</param>
        /// <param name="groupIdList">The group IDs to fetch smartphone ids for.</param>
        /// <param name="startIndex">The start index to return. Used for paging. Set null to ignore paging.</param>
        /// <param name="count">The number of items to return (beginning at startindex). Used for paging. Set null to ignore paging.</param>
        /// <returns>Returns a list of int containing the smartphone ids.</returns>
        public List<int> GetSmartphoneIdListByGroupId(DbConnection dbConnection, List<int> groupIdList, int? startIndex = null, int? count = null)
        {
            DataTable result = new DataTable();
            var smartphoneListIds = new List<int>();

            DbCommand dbCommand = dbConnection.CreateCommand();
            // The group parameters are added before the query text is built, so their names must
            // match the placeholders that CreateConditionWithInWithParameters produces for a list
            // of the same length.
            CreateParameterList(groupIdList, dbCommand, GroupIdColumnName);

            string condition = queryBuilder.CreateConditionWithInWithParameters(
                GroupIdColumnName,
                new string[groupIdList.Count]
            );


            // if desired, get only a range of results
            if (startIndex != null && count != null)
            {
                // Any database type other than MySQL is sent down the Access-style TOP branch.
                if (this.databaseType == DatabaseType.MySQL)
                {
                    // The paging values are formatted into the SQL text rather than bound as
                    // parameters. MySQL's LIMIT takes the offset first, then the row count, so
                    // "LIMIT 20, 10" returns rows 21 to 30 of the ordered result.
                    string query = string.Format("SELECT {0}.{1} FROM {0} {2} ORDER BY {1} LIMIT {3}, {4};",
                        tableName, SmartphoneIdColumnName, condition,
                        startIndex, count
                    );
                    dbCommand.CommandText = query;

                    using (DbDataAdapter dataAdapter = this.CreateDataAdapter())
                    {
                        dataAdapter.SelectCommand = dbCommand;
                        dataAdapter.Fill(result);
                    }

                    if (result.Rows != null)
                    {
                        foreach (DataRow row in result.Rows)
                        {
                            smartphoneListIds.Add((int)row[0]);
                        }
                        return smartphoneListIds;
                    }
                }
                else
                {
                    // Access Only cares when to start counting and how many to read
                    string query = string.Format("SELECT TOP {3} {0}.{1} FROM {0} {2} ORDER BY {1};",
                        tableName, SmartphoneIdColumnName, condition,
                        startIndex + count
                    );
                    dbCommand.CommandText = query;

                    using (DbDataAdapter dataAdapter = this.CreateDataAdapter())
                    {
                        dataAdapter.SelectCommand = dbCommand;
                        dataAdapter.Fill(result);
                    }

                    var resultList = new List<int>();
                    if (result.Rows != null)
                    {
                        foreach (DataRow row in result.Rows)
                        {
                            resultList.Add((int)row[0]);
                        }
                    }


                    // Select only the desired range from the result (because we have no LIMIT)
                    if (startIndex < resultList.Count)
                    {
                        // Access has no LIMIT, so the query fetches the first startIndex + count
                        // rows and the page is cut out here. For example, startIndex 20 and count
                        // 10 ask TOP 30; if only 25 rows come back, the range is Math.Min(10, 25 -
                        // 20) = 5, giving items 20 to 24.
                        int range = Math.Min(count.Value, resultList.Count - startIndex.Value);
                        return resultList.GetRange(startIndex.Value, range);
                    }
                    else
                    {
                        // On Access, a start index at or past the number of rows found returns
                        // null rather than an empty list, so callers paging past the end must
                        // check for null.
                        return null;
                    }
                }
            }
            else
            {
                string query = string.Format(
                                    "SELECT {0}.{1} FROM {0} {2} ORDER BY {1};",
                                    tableName, SmartphoneIdColumnName, condition
                );
                dbCommand.CommandText = query;

                using (DbDataAdapter dataAdapter = this.CreateDataAdapter())
                {
                    dataAdapter.SelectCommand = dbCommand;
                    dataAdapter.Fill(result);
                }

                if (result.Rows != null)
                {
                    foreach (DataRow row in result.Rows)
                    {
                        smartphoneListIds.Add((int)row[0]);
                    }
                    return smartphoneListIds;
                }
            }

            // This point is reached only when a result table has no Rows collection; callers get
            // null instead of an empty list.
            return null;
        }

        /// <summary>
        /// Returns a list of all device IDs in the passed list, for which no entry could be found in the database.
        /// </summary>
        /// <param name="smartphoneIds">A list of device IDs that could match entries in the database.</param>
        /// <returns></returns>
        public List<int> GetNotExistingIdList(List<int> smartphoneIds)
        {
            if (smartphoneIds == null || smartphoneIds.Count == 0)
            {
                // A null or empty input returns null, not an empty list.
                return null;
            }

            DataTable table = new DataTable();

            // The result starts as a copy of the input, and every id found in the table is removed
            // from it. List.Remove deletes only the first occurrence, so an id given twice stays
            // in the result once even if it exists.
            List<int> notExistingIds = new List<int>(smartphoneIds);

            using (var dbConnection = this.CreateNewConnection(true))
            {
                
                DbCommand dbCommand = dbConnection.CreateCommand();

                
                // The IN list has one numbered placeholder per input id, and the loop below fills
                // them in the same order.
                string condition = queryBuilder.CreateConditionWithInWithParameters(SmartphoneIdColumnName, new string[smartphoneIds.Count]);
                string query = queryBuilder.CreateSelectQuery(
                    new string[] {SmartphoneIdColumnName},
                    tableName,
                    condition,
                    "ORDER BY " + SmartphoneIdColumnName
                );
                dbCommand.CommandText = query;

                
                for (int i = 0; i < smartphoneIds.Count; ++i)
                {
                    CreateParameter(dbCommand, smartphoneIds[i], "@" + SmartphoneIdColumnName + i);
                }

                
                using (DbDataAdapter dataAdapter = this.CreateDataAdapter())
                {
                    dataAdapter.SelectCommand = dbCommand;
                    dataAdapter.Fill(table);
                }
            }

            // The rows are read after the connection's using block ends; the filled DataTable does
            // not need the connection.
            foreach (DataRow row in table.Rows)
            {
                int id = (int)row[0];
                notExistingIds.Remove(id);
            }

            return notExistingIds;
        }

        #endregion


        #region Public Methods - Convenience Methods


        /// <summary>
        /// Adds the SmartphoneId index to an existing table. It returns false, and logs the error,
        /// if the statement fails, for example because the index already exists.
        /// </summary>
        public bool UpgradeTableTo3_7_0_0()
        {

            try
            {
                using (var dbConnection = this.CreateNewConnection(true))
                {
                    DbCommand dbCommand = dbConnection.CreateCommand();
                    // MySQL adds the index through ALTER TABLE; every other type uses CREATE
                    // INDEX.
                    if (this.databaseType == DatabaseType.MySQL)
                    {
                        dbCommand.CommandText = string.Format("ALTER TABLE {0} ADD INDEX {1} ({2})", 
                            tableName, "SmartphoneId_Index", SmartphoneIdColumnName);
                    }
                    else
                    {
                        dbCommand.CommandText = string.Format("CREATE INDEX {0} ON {1} ({2});",
                            "SmartphoneId_Index", tableName, SmartphoneIdColumnName);
                    }


                    dbCommand.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }

            return false;
        }

        public override bool CreateTable(DbConnection dbConnection)
        {
            // For MySQL, the index is passed into the CREATE TABLE statement instead of being
            // created afterwards.
            if (this.databaseType == DatabaseType.MySQL)
            {
                // MySQL Indexe have to be created in the CREATE TABLE statement.
                string[] indexList = {string.Format("INDEX {0} ({1})",
                                          "SmartphoneId_Index", SmartphoneIdColumnName)};


                return base.CreateTable(indexList, dbConnection);
            }

            // For other databases, the table is created first and the index is added only if that
            // succeeds. A failure of the index statement throws instead of returning false.
            bool successful = base.CreateTable(dbConnection);

            if (successful)
            {
                var dbCommand = dbConnection.CreateCommand();
                dbCommand.CommandText = string.Format("CREATE INDEX {0} ON {1} ({2});",
                    "SmartphoneId_Index", tableName, SmartphoneIdColumnName);

                dbCommand.ExecuteNonQuery();
            }

            return successful;
        }

        #endregion

    }
}
