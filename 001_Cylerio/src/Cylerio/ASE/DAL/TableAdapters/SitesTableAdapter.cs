/*
 * Maps rows of the Sites table to and from Site objects and carries the schema upgrade steps for
 * that table. Reads use a left join to KP_Sites_Groups, so one site comes back as one row per
 * group; the rows are ordered by site Id so that CreateSiteList can fold consecutive rows into a
 * single Site with its group list. Writes build SQL through the inherited queryBuilder and bind
 * values as parameters named "@" plus the column name, which must match the placeholders the
 * builder emits. Each public call opens its own connection through CreateNewConnection and
 * disposes it before returning. The UpgradeTableTo methods alter the table by dropping, adding or
 * refilling columns, and the GetEmailTemplateAndSmsAccount and GetSites3_4_0_0 methods read the
 * table while it still has an older shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DAL.TableAdapters
{
   [System.Runtime.InteropServices.ComVisible(false)]
   public class SitesTableAdapter : DataTableAdapter<DataSetEAS.SitesDataTable>
   {
      #region Constants
      //Columns
      public static readonly string DefaultGroupIdColumnName = "DefaultGroupId";
      public static readonly string DefaultGroupMsIdColumnName = "DefaultGroupMsId";
      public static readonly string DefaultGroupAsIdColumnName = "DefaultGroupAsId";
      public static readonly string MsgServerSiteIdColumnName = "MsgServerSiteId";
      public readonly string IdColumnName;
      public readonly string SiteNameColumnName;
      public readonly string DomainIdColumnName;
      public readonly string EmailColumnName;
      public readonly string SmsColumnName;
      public readonly string SmartphoneColumnName;
      public readonly string EnableSocialMediaColumnName;
      #endregion


      #region Constructor
      public SitesTableAdapter(DatabaseType databaseType)
         : base(databaseType)
      {
         // A throwaway typed table is built only to read its column names, so the SQL here follows
         // the names defined in the data set.
         var table = new DataSetEAS.SitesDataTable();
         this.IdColumnName = table.IDColumn.ColumnName;
         this.SiteNameColumnName = table.SiteNameColumn.ColumnName;
         this.DomainIdColumnName = table.DomainIdColumn.ColumnName;
         this.EmailColumnName = table.EmailColumn.ColumnName;
         this.SmsColumnName = table.SmsColumn.ColumnName;
         this.SmartphoneColumnName = table.SmartphoneColumn.ColumnName;
         this.EnableSocialMediaColumnName = table.EnableSocialMediaColumn.ColumnName;

         this.KeepConnectionOpen = true;
      }
      #endregion


      #region DML
      /// <summary>
      /// Writes all ten data columns in one insert and hands the prepared command to the base
      /// InsertAndReturnId, which gives back the new row's Id as a nullable int.
      /// </summary>
      public int? InsertAndReturnId(Site site)
      {
         using (DbConnection conn = CreateNewConnection(true))
         {
            DbCommand cmd = conn.CreateCommand();
            string qry = queryBuilder.CreateInsertQueryWithParameters(tableName, new string[] { MsgServerSiteIdColumnName, this.SiteNameColumnName,
               DefaultGroupIdColumnName, DefaultGroupMsIdColumnName, DefaultGroupAsIdColumnName,
               this.DomainIdColumnName, this.EmailColumnName, this.SmsColumnName, this.SmartphoneColumnName,
               this.EnableSocialMediaColumnName });
            // The parameter order follows the column array above, and every name is "@" plus its
            // column name, so renaming a column in the array means renaming its parameter here
            // too.
            CreateParameter(cmd, site.MSSiteId, "@" + MsgServerSiteIdColumnName);
            CreateParameter(cmd, site.Name, "@" + this.SiteNameColumnName);
            CreateParameter(cmd, site.DefaultGroupId, "@" + DefaultGroupIdColumnName);
            CreateParameter(cmd, site.DefaultGroupMsId, "@" + DefaultGroupMsIdColumnName);
            CreateParameter(cmd, site.DefaultGroupAsId, "@" + DefaultGroupAsIdColumnName);
            CreateParameter(cmd, site.DomainId, "@" + this.DomainIdColumnName);
            CreateParameter(cmd, site.HasEmail, "@" + this.EmailColumnName);
            CreateParameter(cmd, site.HasSms, "@" + this.SmsColumnName);
            CreateParameter(cmd, site.HasSmartphone, "@" + this.SmartphoneColumnName);
            CreateParameter(cmd, site.HasSocialMedia, "@" + this.EnableSocialMediaColumnName);
            cmd.CommandText = qry;
            return InsertAndReturnId(cmd, conn);
         }
      }

      /// <summary>
      /// Removes every row whose Id is in idList and returns the number of rows deleted. A null or
      /// empty list returns 0 without opening a connection, so no IN condition is ever built from
      /// an empty list.
      /// </summary>
      public int DeleteQuery(List<int> idList)
      {
         if (idList == null || idList.Count == 0)
            return 0;
         using (DbConnection conn = CreateNewConnection(true))
         {
            DbCommand cmd = conn.CreateCommand();
            // The ids are boxed and placed into the IN condition by the query builder rather than
            // bound as parameters.
            string condition = queryBuilder.CreateConditionWithIn(this.IdColumnName, CastToObjectArray(idList), false, true);
            string query = queryBuilder.CreateDeleteQuery(tableName, condition);
            cmd.CommandText = query;
            return cmd.ExecuteNonQuery();
         }
      }

      /// <summary>
      /// Rewrites the seven data columns of the row whose Id equals site.Id and returns the
      /// affected row count. DefaultGroupId, DefaultGroupMsId and DefaultGroupAsId are left
      /// untouched; UpdateDefaultGroupIds writes the last two.
      /// </summary>
      public int UpdateQuery(Site site)
      {
         using (DbConnection conn = CreateNewConnection(true))
         {
            DbCommand cmd = conn.CreateCommand();
            string condition = queryBuilder.CreateEqualsCondition(this.IdColumnName, site.Id);
            string qry = queryBuilder.CreateUpdateQueryWithParameters(tableName, new string[] { MsgServerSiteIdColumnName, this.SiteNameColumnName,
               this.DomainIdColumnName, this.EmailColumnName, this.SmsColumnName, this.SmartphoneColumnName,
               this.EnableSocialMediaColumnName }, condition);
            CreateParameter(cmd, site.MSSiteId, "@" + MsgServerSiteIdColumnName);
            CreateParameter(cmd, site.Name, "@" + this.SiteNameColumnName);
            CreateParameter(cmd, site.DomainId, "@" + this.DomainIdColumnName);
            CreateParameter(cmd, site.HasEmail, "@" + this.EmailColumnName);
            CreateParameter(cmd, site.HasSms, "@" + this.SmsColumnName);
            CreateParameter(cmd, site.HasSmartphone, "@" + this.SmartphoneColumnName);
            CreateParameter(cmd, site.HasSocialMedia, "@" + this.EnableSocialMediaColumnName);
            cmd.CommandText = qry;
            return cmd.ExecuteNonQuery();
         }
      }

      /// <summary>
      /// Sets only DefaultGroupMsId and DefaultGroupAsId on the row with the given Id and returns
      /// the affected row count.
      /// </summary>
      internal int UpdateDefaultGroupIds(int id, int defaultGroupMsId, int defaultGroupAsId)
      {
         using (DbConnection conn = CreateNewConnection(true))
         {
            DbCommand cmd = conn.CreateCommand();
            string condition = queryBuilder.CreateEqualsCondition(this.IdColumnName, id);
            // Each pair carries a column name with a null second value, and the two parameters
            // bound below use the "@" plus column name form.
            string qry = queryBuilder.CreateUpdateQueryWithParameters(tableName,
               new KeyValuePair<string, string>[] {
                  new KeyValuePair<string, string>(DefaultGroupMsIdColumnName, null),
                  new KeyValuePair<string, string>(DefaultGroupAsIdColumnName, null) },
               condition);
            CreateParameter(cmd, defaultGroupMsId, "@" + DefaultGroupMsIdColumnName);
            CreateParameter(cmd, defaultGroupAsId, "@" + DefaultGroupAsIdColumnName);
            cmd.CommandText = qry;
            return cmd.ExecuteNonQuery();
         }
      }


      /// <summary>
      /// Despite the parameter name, the ids are matched against the DomainId column, and every
      /// matching row gets its Sms column set to "0". Returns the affected row count, or 0 straight
      /// away for a null or empty list.
      /// </summary>
      public int UpdateSmsAccountIdQuery(List<int> smsAccountIdList)
      {
         if (smsAccountIdList == null || smsAccountIdList.Count == 0) return 0;

         using (DbConnection conn = CreateNewConnection(true))
         {
            DbCommand cmd = conn.CreateCommand();
            string condition = queryBuilder.CreateConditionWithIn(this.DomainIdColumnName, 
               CastToObjectArray(smsAccountIdList), false, true);
            string qry = queryBuilder.CreateUpdateQuery(tableName, new string[] { this.SmsColumnName }, 
               new object[] { "0" }, condition);
            cmd.CommandText = qry;
            return cmd.ExecuteNonQuery();
         }
      }
      #endregion


      #region Queries
      /// <summary>
      /// Returns the sites whose Id is in idList, each with its groups filled in. A null or empty
      /// list leaves the condition null, so every site is returned, ordered by Id.
      /// </summary>
      public List<Site> GetSites(IList<int> idList)
      {
         string condition = null;
         if (idList != null && idList.Count > 0)
         {
            // The column is qualified with "Sites." because the joined KP_Sites_Groups table is
            // also in the query.
            condition = queryBuilder.CreateConditionWithIn("Sites." + this.IdColumnName, CastToObjectArray(idList), false, true);
         }
         return GetSites(condition);
      }

      public List<Site> GetSitesByMSsiteId(IList<int> idList)
      {
         var groupTable = new DataSetEAS.KP_Sites_GroupsDataTable();
         var table = new DataTable();
         string condition = String.Empty;
         using (DbConnection conn = CreateNewConnection(true))
         {
            DbCommand cmd = conn.CreateCommand();
            if (idList != null && idList.Count > 0)
            {
               string[] parameters = new string[idList.Count];
               for (int i = 0; i < idList.Count; i++)
               {
                  parameters[i] = "@" + MsgServerSiteIdColumnName + i;
                  CreateParameter(cmd, idList[i], parameters[i]);
               }
               condition = queryBuilder.CreateConditionWithInWithParameters(tableName + "." + MsgServerSiteIdColumnName,
                  parameters, false, true);
            }
            // The join matches KP_Sites_Groups.SiteId to Sites.Id, and only GroupId is taken from
            // the group table, which is all CreateSiteList reads from it.
            string joinCondition = groupTable.TableName + "." + groupTable.SiteIdColumn.ColumnName +
               '=' + tableName + "." + this.IdColumnName;
            string join = queryBuilder.CreateLeftJoinQuery(tableName, groupTable.TableName, joinCondition);
            string[] toSelect = new string[] { tableName + ".*" , groupTable.TableName + "." + groupTable.GroupIdColumn.ColumnName};
            // Ordering by Id keeps all rows of one site next to each other, which CreateSiteList
            // needs in order to merge them.
            string orderBy = " ORDER BY " + tableName + "." + this.IdColumnName;
            string qry = queryBuilder.CreateSelectQuery(toSelect, join, condition, orderBy);
            cmd.CommandText = qry;
            using (DbDataAdapter adapter = CreateDataAdapter())
            {
               adapter.SelectCommand = cmd;
               adapter.Fill(table);
               return CreateSiteList(table);
            }
         }         
      }

      /// <summary>
      /// Returns sites linked to at least one of the given group ids. A subquery selects the
      /// SiteIds from KP_Sites_Groups for those groups, and the outer condition keeps sites whose
      /// Id is in that subquery. Because the outer join is not filtered by group, a matched site
      /// still brings all of its groups, not only the requested ones.
      /// </summary>
      public List<Site> GetAvailableSites(IList<int> idList)
      {
         string condition = null;
         if (idList != null && idList.Count > 0)
         {
            condition = queryBuilder.CreateConditionWithIn("KP_Sites_Groups.GroupId", CastToObjectArray(idList), false, true);
            string query1 = queryBuilder.CreateSelectQuery(
               new string[] { "KP_Sites_Groups.SiteId" },
               "KP_Sites_Groups", condition, null, false, false);
            // Here the IN list is the subquery text instead of an array of values, passed with the
            // third argument set to true.
            condition = queryBuilder.CreateConditionWithIn(tableName + "." + this.IdColumnName, query1, true, true);
         }

         // Rows are ordered by Id and then GroupId, so each site's rows stay together and its
         // groups are added in GroupId order.
         string orderBy = queryBuilder.OrderBy(new List<KeyValuePair<string, bool>>() {
            new KeyValuePair<string, bool>(this.IdColumnName, true),
            new KeyValuePair<string, bool>("GroupId", true) });

         return GetSites(condition, orderBy);
      }

      /// <summary>
      /// Returns sites whose DomainId is in idList; a null or empty list returns every site.
      /// </summary>
      public List<Site> GetSitesByDomainId(IList<int>idList)
      {
         string condition = null;
         if (idList != null && idList.Count > 0)
         {
            condition = queryBuilder.CreateConditionWithIn("Sites." + this.DomainIdColumnName, CastToObjectArray(idList), false, true);
         }
         return GetSites(condition);
      }

      /// <summary>
      /// Looks up the Id of the site with the given MsgServerSiteId and returns null when no row
      /// matches. The unique constraint that CreateTable and the 1.1 upgrade add on MsgServerSiteId
      /// allows at most one match.
      /// </summary>
      public int? GetSiteIdByMsSiteId(int msSiteId)
      {
         using (DbConnection conn = CreateNewConnection(true))
         {
            DbCommand cmd = conn.CreateCommand();
            string condition = queryBuilder.CreateConditionWithInWithParameters(
               MsgServerSiteIdColumnName, new string[] { "@" + MsgServerSiteIdColumnName }, false, true);
            string query = queryBuilder.CreateSelectQuery(new string[] { this.IdColumnName }, tableName, condition);
            var table = new DataTable();
            CreateParameter(cmd, msSiteId, "@" + MsgServerSiteIdColumnName);
            cmd.CommandText = query;
            using (DbDataAdapter adapter = CreateDataAdapter())
            {
               adapter.SelectCommand = cmd;
               adapter.Fill(table);
            }
            // Only the first column of the first row is read, which is the single selected Id
            // column.
            return table.Rows.Count > 0 && table.Rows[0][0] != null ? (int?)table.Rows[0][0] : null;
         }
      }
      #endregion


      #region CommonDatabaseCode
      /// <summary>
      /// Boxes each int so the query builder's object[] parameters can take the list; [3, 4]
      /// becomes object[] { 3, 4 }.
      /// </summary>
      private static object[] CastToObjectArray(IEnumerable<int> list)
      {
         var lst = new List<object>(list.Cast<object>());
         return lst.ToArray();
      }

      /// <summary>
      /// Shared read path: selects every Sites column plus KP_Sites_Groups.GroupId through a left
      /// join, applies the optional condition and ordering, and merges the rows into Site objects.
      /// A null condition selects every row.
      /// </summary>
      private List<Site> GetSites(string condition, string orderBy)
      {
         var table = new DataTable();
         using (DbConnection conn = CreateNewConnection(true))
         {
            DbCommand cmd = conn.CreateCommand();
            // The left join keeps sites that have no group; for those rows GroupId is DBNull and
            // CreateSiteList adds no group.
            string join = queryBuilder.CreateLeftJoinQuery(tableName, "KP_Sites_Groups", "KP_Sites_Groups.SiteId=Sites.ID");
            string qry = queryBuilder.CreateSelectQuery(new string[] { "Sites.*", "KP_Sites_Groups.GroupId" },
               join, condition, orderBy);
            cmd.CommandText = qry;
            using (DbDataAdapter adapter = CreateDataAdapter())
            {
               adapter.SelectCommand = cmd;
               adapter.Fill(table);
            }
            return CreateSiteList(table);
         }
      }

      /// <summary>
      /// Same as the two-argument overload with the ordering fixed to Id, the minimum
      /// CreateSiteList needs.
      /// </summary>
      private List<Site> GetSites(string condition)
      {
         string orderBy = queryBuilder.OrderBy(new List<KeyValuePair<string, bool>>() {
            new KeyValuePair<string, bool>(this.IdColumnName, true) });
         return GetSites(condition, orderBy);
      }

      /// <summary>
      /// Creates the table with a unique constraint on MsgServerSiteId. The constraint is named
      /// uc_Sites_MsgServerSiteId on MSSQL and uc_MsgServerSiteId on other database types; the 1.1
      /// upgrade builds the same name.
      /// </summary>
      public override bool CreateTable(DbConnection dbConnection)
      {
         string prefix = null;
         if (this.databaseType == DatabaseType.MSSQL)
         {
            prefix = "Sites_";
         }
         string name = "uc_" + prefix + MsgServerSiteIdColumnName;
         string unique = queryBuilder.CreateUniqueConstraintQuery(name, new string[] { MsgServerSiteIdColumnName });
         return base.CreateTable(new string[] { unique }, dbConnection);
      }

      /// <summary>
      /// Builds one Site from a row. Smartphone and EnableSocialMedia default to false and the two
      /// default group ids default to 0 when their columns are DBNull, while Email, Sms, Id,
      /// DefaultGroupId and DomainId must hold values. Any conversion or cast failure is logged and
      /// the method returns null.
      /// </summary>
      private Site CreateSite(DataRow row)
      {
         try
         {
            bool email = Convert.ToBoolean(row[this.EmailColumnName]);
            bool sms = Convert.ToBoolean(row[this.SmsColumnName]);
            bool smartphone = false;
            if (row.IsNull(this.SmartphoneColumnName) == false)
               smartphone = Convert.ToBoolean(row[this.SmartphoneColumnName]);
            bool enableSocialMedia = false;
            if (row.IsNull(this.EnableSocialMediaColumnName) == false)
               enableSocialMedia = Convert.ToBoolean(row[this.EnableSocialMediaColumnName]);
            int defaultMsId = 0;
            if (row.IsNull(DefaultGroupMsIdColumnName) == false)
               defaultMsId = Convert.ToInt32(row[DefaultGroupMsIdColumnName]);
            int defaultAsId = 0;
            if (row.IsNull(DefaultGroupAsIdColumnName) == false)
               defaultAsId = Convert.ToInt32(row[DefaultGroupAsIdColumnName]);
            // The "as int?" and "as string" casts turn a DBNull MsgServerSiteId or name into null
            // instead of throwing.
            var site = new Site((int)row[this.IdColumnName],
               row[MsgServerSiteIdColumnName] as int?,
               row[this.SiteNameColumnName] as string,
               (int)row[DefaultGroupIdColumnName],
               defaultMsId,
               defaultAsId,
               (int)row[this.DomainIdColumnName],
               email, sms, smartphone, enableSocialMedia);
            return site;
         }
         catch (Exception ex)
         {
            Logger.LogException(ex);
         }
         return null;
      }

      /// <summary>
      /// Folds join rows into sites, starting a new Site each time the Id changes from the previous
      /// row. For rows (Id 1, GroupId 5), (1, 7), (2, DBNull) the result is site 1 with groups 5
      /// and 7 and site 2 with no groups. This only works when rows of one site are adjacent, which
      /// the Id ordering of every caller provides.
      /// </summary>
      private List<Site> CreateSiteList(DataTable table)
      {
         List<Site> ret = new List<Site>();
         Site currentSite = null;
         if (table != null && table.Rows != null && table.Rows.Count > 0)
         {
            foreach (DataRow row in table.Rows)
            {
               int currentId = (int)row[this.IdColumnName];
               if (currentSite == null || currentSite.Id != currentId)
               {
                  currentSite = CreateSite(row);
                  // A row that CreateSite cannot convert leaves currentSite null, so that site is
                  // left out and the next row starts over with a new conversion attempt.
                  if (currentSite != null)
                     ret.Add(currentSite);
               }
               if (currentSite != null && row.IsNull("GroupId") == false)
               {
                  currentSite.AddGroup((int)row["GroupId"]);
               }
            }

         }
         return ret;
      }
      #endregion
      
      
      #region UpgradeTableTo1_1_0_0
      /// <summary>
      /// Moves the table to the 1.1 layout. All rows are read first into the 2.3 typed table, the
      /// MsgServerSiteId and SmsAccountId columns are dropped and added again using the column
      /// definitions of that table, the unique constraint is added, and then each row's two saved
      /// values are written back. Returns true when every step runs and false after logging any
      /// exception.
      /// </summary>
      public bool UpgradeTableTo1_1_0_0()
      {
         try
         {
            using (DbConnection conn = CreateNewConnection(true))
            {
               DbCommand cmd = conn.CreateCommand();
               var table = new DataSetEAS_2_3.SitesDataTable();

               // Passing a null column list selects every column, so the saved rows keep the
               // values of both columns about to be dropped.
               string qry = queryBuilder.CreateSelectQuery((string[])null, tableName);
               cmd.CommandText = qry;
               using (DbDataAdapter adapter = CreateDataAdapter())
               {
                  adapter.SelectCommand = cmd;
                  adapter.Fill(table);
               }

               // A fresh command is created for each statement so that no earlier command text or
               // state is carried into the next one.
               cmd = conn.CreateCommand();
               cmd.CommandText = queryBuilder.AlterTableColumnQuery(tableName, MsgServerSiteIdColumnName, AlterTableType.Drop);
               cmd.ExecuteNonQuery();
               cmd = conn.CreateCommand();
               cmd.CommandText = queryBuilder.AlterTableColumnQuery(tableName, table.SmsAccountIdColumn.ColumnName, AlterTableType.Drop);
               cmd.ExecuteNonQuery();

               cmd = conn.CreateCommand();
               var msgIdCol = queryBuilder.CreateColumn(table.MsgServerSiteIdColumn);
               cmd.CommandText = queryBuilder.AlterTableColumnQuery(tableName, msgIdCol, AlterTableType.Add);
               cmd.ExecuteNonQuery();
               cmd = conn.CreateCommand();
               msgIdCol = queryBuilder.CreateColumn(table.SmsAccountIdColumn);
               cmd.CommandText = queryBuilder.AlterTableColumnQuery(tableName, msgIdCol, AlterTableType.Add);
               cmd.ExecuteNonQuery();

               // The constraint is added after the columns are re-created, while they hold no
               // values yet; the restore loop below then fills them one row at a time.
               cmd = conn.CreateCommand();
               string prefix = null;
               if (this.databaseType == DatabaseType.MSSQL)
               {
                  prefix = "Sites_";
               }
               string name = "uc_" + prefix + MsgServerSiteIdColumnName;
               string constraint = queryBuilder.CreateUniqueConstraintQuery(name, new string[] { MsgServerSiteIdColumnName });
               cmd.CommandText = queryBuilder.AlterTableConstraintQuery(tableName, constraint, AlterTableType.Add);
               cmd.ExecuteNonQuery();

               foreach (DataSetEAS_2_3.SitesRow site in table.Rows)
               {
                  // Null or negative stored ids are written back as null; for example -1 becomes
                  // null and 12 stays 12.
                  int? msgServerId = site.IsMsgServerSiteIdNull() || site.MsgServerSiteId < 0 ? (int?)null : site.MsgServerSiteId;
                  int? smsId = site.IsSmsAccountIdNull() || site.SmsAccountId < 0 ? (int?)null : site.SmsAccountId;

                  cmd = conn.CreateCommand();
                  string condition = queryBuilder.CreateEqualsCondition(this.IdColumnName, site.ID);
                  qry = queryBuilder.CreateUpdateQuery(tableName,
                     new string[] { MsgServerSiteIdColumnName, table.SmsAccountIdColumn.ColumnName },
                     new object[] { msgServerId, smsId },
                     condition);
                  cmd.CommandText = qry;
                  cmd.ExecuteNonQuery();
               }
               return true;
            }
         }
         catch (Exception ex)
         {
            Logger.LogException(ex);
         }
         return false;
      }
      #endregion

      #region UpgradeTableTo3_0_0_0
      /// <summary>
      /// Moves the table to the 3.0 layout: the EmailTemplate and SmsAccountId columns are dropped,
      /// a DomainId column is added, and it is filled with the given domainId. Values in the
      /// dropped columns are not kept here; GetEmailTemplateAndSmsAccount reads the old layout.
      /// Returns true on success and false after logging any exception.
      /// </summary>
      public bool UpgradeTableTo3_0_0_0(int domainId)
      {
         try
         {
            using (DbConnection conn = CreateNewConnection(true))
            {
               var table = new DataSetEAS_2_3.SitesDataTable();

               DbCommand cmd = conn.CreateCommand();
               cmd.CommandText = queryBuilder.AlterTableColumnQuery(tableName, 
                  table.EmailTemplateColumn.ColumnName, AlterTableType.Drop);
               cmd.ExecuteNonQuery();
               cmd = conn.CreateCommand();
               cmd.CommandText = queryBuilder.AlterTableColumnQuery(tableName,
                  table.SmsAccountIdColumn.ColumnName, AlterTableType.Drop);
               cmd.ExecuteNonQuery();
               cmd = conn.CreateCommand();


               // The old-layout table supplies the names of the columns to drop, and the current
               // typed table supplies the definition of the new DomainId column.
               var table2 = new DataSetEAS.SitesDataTable();
               var domainIdColumn = queryBuilder.CreateColumn(table2.DomainIdColumn);
               cmd.CommandText = queryBuilder.AlterTableColumnQuery(tableName, domainIdColumn, AlterTableType.Add);
               cmd.ExecuteNonQuery();
               cmd = conn.CreateCommand();
               // No condition is passed to this update, and the single parameter is created from
               // the DomainId column definition with the value domainId.
               cmd.CommandText = queryBuilder.CreateUpdateQueryWithParameters(tableName,
                  new KeyValuePair<string, string>[] { new KeyValuePair<string, string>(this.DomainIdColumnName, null) });
               CreateParameters(cmd, new KeyValuePair<DataColumn, object>[] { new KeyValuePair<DataColumn, object>(table2.DomainIdColumn, domainId) });
               cmd.ExecuteNonQuery();


               
               return true;
            }
         }
         catch (Exception ex)
         {
            Logger.LogException(ex);
         }
         return false;
      }
      #endregion

      #region UpgradeTableTo3_1_0_0
      /// <summary>
      /// Moves the table to the 3.1 layout: adds the Smartphone column and drops SmsAccountId and
      /// Keyword. Errors are logged and not reported to the caller.
      /// </summary>
      public void UpgradeTableTo3_1_0_0()
      {
         try
         {
            using (DbConnection conn = CreateNewConnection(true))
            {
               DbCommand cmd = conn.CreateCommand();

               // The new column is defined from the current typed table, while the names of the
               // columns to drop come from the 2.3 typed table.
               var table = new DataSetEAS.SitesDataTable();
               var smartphoneColumn = queryBuilder.CreateColumn(table.SmartphoneColumn);
               cmd.CommandText = queryBuilder.AlterTableColumnQuery(tableName, smartphoneColumn, AlterTableType.Add);
               cmd.ExecuteNonQuery();

               cmd = conn.CreateCommand();
               var table2 = new DataSetEAS_2_3.SitesDataTable();
               cmd.CommandText = queryBuilder.AlterTableColumnQuery(tableName,
                  table2.SmsAccountIdColumn.ColumnName, AlterTableType.Drop);
               // Where the 3.0 upgrade has dropped this column already, the keyword is still dropped.
               try
               {
                  cmd.ExecuteNonQuery();
               }
               catch (DbException ex)
               {
                  // Only a DbException is caught here, so a failed SmsAccountId drop lets the
                  // method go on to the Keyword drop; other exception types go to the outer
                  // handler.
                  Logger.LogException(ex);
               }

               cmd = conn.CreateCommand();
               cmd.CommandText = queryBuilder.AlterTableColumnQuery(tableName,
                  table2.KeywordColumn.ColumnName, AlterTableType.Drop);
               cmd.ExecuteNonQuery();
            }
         }
         catch (Exception ex)
         {
            Logger.LogException(ex);
         }
      }
      #endregion

      #region UpgradeTableTo3_4_0_0
      /// <summary>
      /// Moves the table to the 3.4 layout by adding DefaultGroupMsId and then DefaultGroupAsId. If
      /// the first add throws, the second is not attempted and the error is only logged.
      /// </summary>
      public void UpgradeTableTo3_4_0_0()
      {
         try
         {
            using (DbConnection conn = CreateNewConnection(true))
            {
               DbCommand cmd = conn.CreateCommand();

               var table = new DataSetEAS.SitesDataTable();
               string column = queryBuilder.CreateColumn(table.DefaultGroupMsIdColumn);
               cmd.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
               cmd.ExecuteNonQuery();

               cmd = conn.CreateCommand();
               column = queryBuilder.CreateColumn(table.DefaultGroupAsIdColumn);
               cmd.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
               cmd.ExecuteNonQuery();
            }
         }
         catch (Exception ex)
         {
            Logger.LogException(ex);
         }
      }
      #endregion

      #region UpgradeTableTo3_6_0_0
      /// <summary>
      /// Moves the table to the 3.6 layout by adding the EnableSocialMedia column; any error is
      /// logged and not passed to the caller.
      /// </summary>
      public void UpgradeTableTo3_6_0_0()
      {
         try
         {
            using (DbConnection conn = CreateNewConnection(true))
            {
               DbCommand cmd = conn.CreateCommand();

               var table = new DataSetEAS.SitesDataTable();
               string column = queryBuilder.CreateColumn(table.EnableSocialMediaColumn);
               cmd.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
               cmd.ExecuteNonQuery();
            }
         }
         catch (Exception ex)
         {
            Logger.LogException(ex);
         }
      }
      #endregion

      
      #region Other methods
      /// <summary>
      /// Reads EmailTemplate and SmsAccountId from every row of the older table layout. A later row
      /// overwrites an earlier one, so for rows ("A", null), (null, 5), ("B", null) the outputs are
      /// "B" and 5. Returns true if at least one value was found; on any error, such as the columns
      /// being absent, both outputs remain null and it returns false.
      /// </summary>
      internal bool GetEmailTemplateAndSmsAccount(out string emailTemplate, out int? smsAccountId)
      {
         // The out parameters are set before the try block so they hold null even when the query
         // throws.
         emailTemplate = null;
         smsAccountId = null;
         bool ret = false;

         var table = new DataSetEAS_2_3.SitesDataTable();
         try
         {
            using (DbConnection conn = CreateNewConnection(true))
            {
               DbCommand cmd = conn.CreateCommand();

               string qry = queryBuilder.CreateSelectQuery(new string[] { table.EmailTemplateColumn.ColumnName, table.SmsAccountIdColumn.ColumnName }, tableName);
               cmd.CommandText = qry;
               using (DbDataAdapter adapter = CreateDataAdapter())
               {
                  adapter.SelectCommand = cmd;
                  adapter.Fill(table);
               }

               foreach (DataSetEAS_2_3.SitesRow row in table)
               {
                  // An empty template counts as no value, so it never overwrites one found
                  // earlier.
                  if (string.IsNullOrEmpty(row.EmailTemplate) == false)
                  {
                     emailTemplate = row.EmailTemplate;
                     ret = true;
                  }
                  if (row.IsSmsAccountIdNull() == false)
                  {
                     smsAccountId = row.SmsAccountId;
                     ret = true;
                  }
               }
            }
         }
         catch (Exception ex)
         {
            Logger.LogException(ex);
         }
         return ret;

      }

      /// <summary>
      /// Reads sites while the table still lacks the 3.4 columns, so no join is made and no groups
      /// are added. Every site gets -1 for both default group ids and false for EnableSocialMedia.
      /// A row that fails to convert is logged and skipped; a failure of the query itself is logged
      /// and returns null rather than an empty list.
      /// </summary>
      internal List<Site> GetSites3_4_0_0()
      {
         var table = new DataTable();
         try
         {
            using (DbConnection conn = CreateNewConnection(true))
            {
               DbCommand cmd = conn.CreateCommand();

               string qry = queryBuilder.CreateSelectQuery(new string[] { "Sites.*" }, tableName);
               cmd.CommandText = qry;
               using (DbDataAdapter adapter = CreateDataAdapter())
               {
                  adapter.SelectCommand = cmd;
                  adapter.Fill(table);
               }

               List<Site> ret = new List<Site>();
               if (table.Rows != null && table.Rows.Count > 0)
               {
                  foreach (DataRow row in table.Rows)
                  {
                     try
                     {
                        // Only the row fields are read here, unlike CreateSite, since this layout
                        // does not yet have DefaultGroupMsId, DefaultGroupAsId or
                        // EnableSocialMedia.
                        bool email = Convert.ToBoolean(row[EmailColumnName]);
                        bool sms = Convert.ToBoolean(row[SmsColumnName]);
                        bool smartphone = false;
                        if (row.IsNull(SmartphoneColumnName) == false)
                           smartphone = Convert.ToBoolean(row[SmartphoneColumnName]);
                        Site site = new Site((int)row[IdColumnName],
                           row[MsgServerSiteIdColumnName] as int?,
                           row[SiteNameColumnName] as string,
                           (int)row[DefaultGroupIdColumnName],
                           -1,
                           -1,
                           (int)row[DomainIdColumnName],
                           email, sms, smartphone, false);
                        ret.Add(site);
                     }
                     catch (Exception ex)
                     {
                        Logger.LogException(ex);
                     }
                  }
               }
               return ret;
            }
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
