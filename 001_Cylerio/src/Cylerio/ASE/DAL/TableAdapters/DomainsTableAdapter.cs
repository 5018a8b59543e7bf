/*
 * Reads and writes rows of the domains table through the shared query builder and maps them to
 * Domain objects. Inserts, updates and deletes build parameterized or IN-list SQL against four
 * columns. Every read goes through GetDomains(string condition), which left-joins the SMTP-server
 * link table, folds the joined rows into one Domain per Id, and then attaches email-settings id
 * lists from the adapter stored by the write-only setter. That setter must therefore be called
 * before any read. The upgrade methods add columns, and the 3.8 upgrade moves per-domain template
 * and subject-prefix columns into separate settings rows before dropping them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DAL.TableAdapters
{
    // ReSharper disable InconsistentNaming
    // ReSharper disable RedundantNameQualifier
    [System.Runtime.InteropServices.ComVisible(false)]
	public class DomainsTableAdapter : DataTableAdapter<DataSetEAS.DomainsDataTable>
	{
        /// <summary>
        /// A literal column name, unlike the instance names below, which are read from the typed
        /// table. It is used for insert and update parameters, the unique constraint, and the raw
        /// SQL in the upgrade and site-group queries.
        /// </summary>
        public static readonly string MsDomainIdColumnName = "MsgServerDomainId";

        /// <summary>
        /// Filled once in the constructor from a fresh typed DomainsDataTable, so every query uses
        /// the typed schema's column names.
        /// </summary>
        public readonly string IdColumnName;
        public readonly string MsDomainNameColumnName;
        public readonly string SmsAccountIdColumnName;
        public readonly string DefaultDomainSettingsIdColumnName;

        /// <summary>
        /// GetDomains calls this without a null check, so it must be assigned through the setter
        /// below before any read.
        /// </summary>
        private EmailSettings_DomainsTableAdapter _emailSettingsDomainsTableAdapter;

        public EmailSettings_DomainsTableAdapter EmailSettingsDomainsTableAdapter { set { _emailSettingsDomainsTableAdapter = value; } }

        public DomainsTableAdapter(DatabaseType databaseType) : base(databaseType)
        {
            // The table instance is created only to read its column names and is not kept.
            var table = new DataSetEAS.DomainsDataTable();
            IdColumnName = table.IdColumn.ColumnName;
            MsDomainNameColumnName = table.MsgServerDomainNameColumn.ColumnName;
            SmsAccountIdColumnName = table.SmsAccountIdColumn.ColumnName;
            DefaultDomainSettingsIdColumnName = table.DefaultDomainEmailSettingsIdColumn.ColumnName;

            KeepConnectionOpen = true;
        }
        
        /// <summary>
        /// Inserts one row with the four data columns and lets the database assign Id. Each
        /// parameter name is "@" plus the column name, which must match the placeholders the
        /// builder emits for that column list. The result is the nullable id returned by the base
        /// InsertAndReturnId overload.
        /// </summary>
        public virtual int? InsertAndReturnId(Domain domain)
        {
            using (var connection = CreateNewConnection(true))
            {
                var command = connection.CreateCommand();
                var query = queryBuilder.CreateInsertQueryWithParameters(tableName, new[] { MsDomainIdColumnName, MsDomainNameColumnName, SmsAccountIdColumnName, DefaultDomainSettingsIdColumnName });
                command.CommandText = query;
                CreateParameter(command, domain.MsgServerDomainId, "@" + MsDomainIdColumnName);
                CreateParameter(command, domain.Name, "@" + MsDomainNameColumnName);
                CreateParameter(command, domain.SmsAccountId, "@" + SmsAccountIdColumnName);
                CreateParameter(command, domain.DefaultDomainEmailSettingsId, "@" + DefaultDomainSettingsIdColumnName);
                return InsertAndReturnId(command, connection);
            }
        }

        /// <summary>
        /// Deletes the domains whose Id is in the list and returns the number of rows removed. A
        /// null or empty list deletes nothing and returns 0.
        /// </summary>
        public int DeleteQuery(List<int> idList)
        {
            // This guard means the builder is never asked for an IN condition with no values.
            if (idList == null || idList.Count == 0)
                return 0;
            using (var connection = CreateNewConnection(true))
            {
                var command = connection.CreateCommand();
                // No parameters are added to this command, so the ids reach the database only
                // through the condition text the builder produces.
                var condition = queryBuilder.CreateConditionWithIn(IdColumnName, CastToObjectArray(idList));
                var query = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = query;
                return command.ExecuteNonQuery();
            }
        }
        
        /// <summary>
        /// Overwrites all four data columns of the row whose Id equals domain.Id and returns the
        /// affected row count. The count is 0 when no row matches.
        /// </summary>
        public virtual int UpdateQuery(Domain domain)
        {
            using (var connection = CreateNewConnection(true))
            {
                var command = connection.CreateCommand();
                var condition = queryBuilder.CreateEqualsCondition(IdColumnName, domain.Id);
                var query = queryBuilder.CreateUpdateQueryWithParameters(tableName, new[] { MsDomainIdColumnName, MsDomainNameColumnName, SmsAccountIdColumnName, DefaultDomainSettingsIdColumnName }, condition);
                command.CommandText = query;
                CreateParameter(command, domain.MsgServerDomainId, "@" + MsDomainIdColumnName);
                CreateParameter(command, domain.Name, "@" + MsDomainNameColumnName);
                CreateParameter(command, domain.SmsAccountId, "@" + SmsAccountIdColumnName);
                CreateParameter(command, domain.DefaultDomainEmailSettingsId, "@" + DefaultDomainSettingsIdColumnName);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Clears SmsAccountId to null on every domain whose SmsAccountId is in the list. For
        /// example, [4, 7] nulls the column on domains pointing at account 4 or 7 and leaves all
        /// others untouched. A null or empty list touches nothing and returns 0.
        /// </summary>
        public virtual int UpdateSmsAccountIdQuery(List<int> smsAccountIdList)
        {
            if (smsAccountIdList == null || smsAccountIdList.Count == 0)
            {
                return 0;
            }
            using (var connection = CreateNewConnection(true))
            {
                var command = connection.CreateCommand();
                var condition = queryBuilder.CreateConditionWithIn(SmsAccountIdColumnName, CastToObjectArray(smsAccountIdList));
                var query = queryBuilder.CreateUpdateQuery(tableName, new[] { SmsAccountIdColumnName }, new object[] {null}, condition);
                command.CommandText = query;
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Sets DefaultDomainEmailSettingsId to null on every domain whose value is in the list.
        /// Unlike the methods above, a null or empty list returns -1 rather than 0, so callers
        /// cannot read that result as a row count.
        /// </summary>
        public int ResetDefaultDomainEmailSettingsIds(List<int> ids)
        {
            if (ids == null || ids.Count == 0)
            {
                return -1;
            }
            using (var connection = CreateNewConnection(true))
            {
                var command = connection.CreateCommand();
                // The string array holds only nulls; it tells the builder how many placeholders to
                // emit. CreateParameterList must add parameters with the same names and count for
                // the command to bind.
                var condition = queryBuilder.CreateConditionWithInWithParameters(DefaultDomainSettingsIdColumnName, new string[ids.Count]);
                CreateParameterList(ids, command, DefaultDomainSettingsIdColumnName);
                var query = queryBuilder.CreateUpdateQuery(tableName, new[] { DefaultDomainSettingsIdColumnName }, new object[] { null }, condition);
                command.CommandText = query;
                return command.ExecuteNonQuery();
            }
        }

        #region public query methodss

        /// <summary>
        /// A null or empty list leaves the condition null, and GetDomains then reads all domains.
        /// The column is table-qualified because the select joins the SMTP-server link table.
        /// </summary>
        public List<Domain> GetDomains(IList<int> idList)
        {
            string condition = null;
            if (idList != null && idList.Count > 0)
            {
                condition = queryBuilder.CreateConditionWithIn(tableName + "." + IdColumnName, CastToObjectArray(idList));
            }
            return GetDomains(condition);
        }

        /// <summary>
        /// Same semantics as GetDomains(IList&lt;int&gt;), but matches on MsgServerDomainId instead
        /// of the row Id.
        /// </summary>
        public List<Domain> GetDomainsByMsDomainId(IList<int> idList)
        {
            string condition = null;
            if (idList != null && idList.Count > 0)
            {
                condition = queryBuilder.CreateConditionWithIn(tableName + "." + MsDomainIdColumnName, CastToObjectArray(idList));
            }
            return GetDomains(condition);
        }

        /// <summary>
        /// Unlike the two lookups above, there is no null or empty check here. A null list becomes
        /// an empty value array in CastToObjectArray and is still handed to the builder. The column
        /// name is also left unqualified.
        /// </summary>
        public List<Domain> GetDomainsBySmsAccountId(List<int> idList)
        {
            var condition = queryBuilder.CreateConditionWithIn(SmsAccountIdColumnName, CastToObjectArray(idList));
            return GetDomains(condition);
        }

        /// <summary>
        /// Builds a subquery that selects DomainId from the link table where SmtpServerId is in the
        /// list, then filters domains with Id IN that subquery. The filter applies to domain ids,
        /// not to join rows, so each returned domain still gets all of its SMTP servers. For
        /// example, [3] returns every domain linked to server 3, together with any other servers
        /// those domains have.
        /// </summary>
        public List<Domain> GetDomainsBySmtpServerId(IList<int> idList)
        {
            var kpSmtpServersDomain = new DataSetEAS.KP_SmtpServers_DomainsDataTable();

            var condition = queryBuilder.CreateConditionWithIn(kpSmtpServersDomain.SmtpServerIdColumn.ColumnName, CastToObjectArray(idList));
            var query = queryBuilder.CreateSelectQuery(new[] { kpSmtpServersDomain.DomainIdColumn.ColumnName }, kpSmtpServersDomain.TableName,condition, null, false, false);
            condition = queryBuilder.CreateConditionWithIn(tableName + "." + IdColumnName, query);

            return GetDomains(condition);
        }

        /// <summary>
        /// Returns raw (MsgServerSiteId, GroupId) pairs for sites whose DomainId belongs to a
        /// domain row with the given MsgServerDomainId, ordered by site then group. The left joins
        /// keep sites without groups, with a null GroupId. When the program-type filter is added,
        /// however, it sits in the WHERE clause and compares against the groups table, so rows with
        /// no matching group are dropped.
        /// </summary>
        public DataTable GetSitesGroupsByMsDomainId(int msDomainId, ProgramType programType)
        {
            using (var connection = CreateNewConnection(true))
            {
                var command = connection.CreateCommand();

                var sitesTable = new DataSetEAS.SitesDataTable();
                var sitesGroupsTable = new DataSetEAS.KP_Sites_GroupsDataTable ();
                var groupsTable = new DataSetEAS.GroupsDataTable();

                var groupProgramTypeColumnName = groupsTable.ProgramTypeColumn.ColumnName;
                var programTypeCondition = groupsTable.TableName + "." + groupProgramTypeColumnName;

                var condition = "";
                // Only AS and MS add a filter; for any other ProgramType value, groups of every
                // program type are returned. The filter keeps groups whose program type equals the
                // converted string for All or for the requested type.
                if (programType == ProgramType.AS || programType == ProgramType.MS)
                {
                    condition = string.Format(" AND ({0}=@{1}1 OR {0}=@{1}2)", programTypeCondition, groupProgramTypeColumnName);
                }

                // Format slots: {0}–{2} are the domains table, its Id and MsgServerDomainId;
                // {3}–{6} are the sites table and its columns; {7}–{9} are the site-group link
                // table; {10}–{11} are the groups table; {12} is the optional program-type filter.
                var query =
                    string.Format(
                        "SELECT {3}.{5}, {7}.{8} FROM (({3} LEFT JOIN {7} ON {3}.{4}={7}.{9}) LEFT JOIN {10} ON {7}.{8}={10}.{11}) WHERE ({3}.{6} IN (SELECT {0}.{1} FROM {0} WHERE {0}.{2}=@{2}){12}) ORDER BY {3}.{5}, {7}.{8};",
                    tableName, IdColumnName, MsDomainIdColumnName, sitesTable.TableName, sitesTable.IDColumn.ColumnName, sitesTable.MsgServerSiteIdColumn.ColumnName, sitesTable.DomainIdColumn.ColumnName, sitesGroupsTable.TableName, sitesGroupsTable.GroupIdColumn.ColumnName, sitesGroupsTable.SiteIdColumn.ColumnName, groupsTable.TableName, groupsTable.IDColumn.ColumnName, condition);

                command.CommandText = query;
                CreateParameter(command, msDomainId, "@" + MsDomainIdColumnName);
                if (!string.IsNullOrEmpty(condition))
                {
                    // Appending the int 1 or 2 to the string yields names such as "@ProgramType1",
                    // which match the "@{1}1" and "@{1}2" placeholders in the filter.
                    CreateParameter(command, ProgramTypeConvertor.ToString(ProgramType.All), "@" + groupProgramTypeColumnName + 1);
                    CreateParameter(command, ProgramTypeConvertor.ToString(programType), "@" + groupProgramTypeColumnName + 2);
                }

                var result = new DataTable();
                using (var dataAdapter = CreateDataAdapter())
                {
                    dataAdapter.SelectCommand = command;
                    dataAdapter.Fill(result);
                }
                return result;
            }
        }

        #endregion

        /// <summary>
        /// Creates the table with a unique constraint on MsgServerDomainId. On MSSQL the constraint
        /// is named "uc_Domains_MsgServerDomainId". On other databases the null prefix concatenates
        /// as an empty string, giving "uc_MsgServerDomainId".
        /// </summary>
        public override bool CreateTable(DbConnection dbConnection)
        {
            string prefix = null;
            if (databaseType == DatabaseType.MSSQL)
                prefix = "Domains_";
            var constraintName = "uc_" + prefix + MsDomainIdColumnName;
            var uniqueConstraintQuery = queryBuilder.CreateUniqueConstraintQuery(constraintName, new[] { MsDomainIdColumnName });
            return base.CreateTable(new[] { uniqueConstraintQuery }, dbConnection);
        }

        #region 3.1.0.0 Methods

        /// <summary>
        /// Adds three string columns of size 255 in sequence on one connection, with no
        /// transaction. The first failing ALTER skips the remaining ones, logs the exception and
        /// returns false. Any columns already added stay in place.
        /// </summary>
        public bool UpgradeTableTo3_1_0_0()
        {
            try
            {
                using (var connection = CreateNewConnection(true))
                {
                    var command = connection.CreateCommand();
                    var alertSubjectPrefixColumnName = "AlertSubjectPrefix";
                    var newsletterSubjectPrefix = "NewsletterSubjectPrefix";
                    var mailSubjectPrefix = "MailSubjectPrefix";

                    var columnQuery = queryBuilder.CreateColumn(DbType.String, alertSubjectPrefixColumnName, true, 255);
                    command.CommandText =
                        queryBuilder.AlterTableColumnQuery(tableName, columnQuery, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    // A fresh command is created for each ALTER statement rather than reusing the
                    // previous one.
                    command = connection.CreateCommand();
                    columnQuery = queryBuilder.CreateColumn(DbType.String, newsletterSubjectPrefix, true, 255);
                    command.CommandText =
                        queryBuilder.AlterTableColumnQuery(tableName, columnQuery, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    command = connection.CreateCommand();
                    columnQuery = queryBuilder.CreateColumn(DbType.String, mailSubjectPrefix, true, 255);
                    command.CommandText =
                        queryBuilder.AlterTableColumnQuery(tableName, columnQuery, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    return true;
                }
            }
            catch (Exception ex) { Logger.LogException(ex); }
            return false;
        }

        /// <summary>
        /// Inserts a row in the pre-3.8 layout, with the three template columns that
        /// UpgradeTableTo3_8_0_0 later copies out and drops. Parameter names follow the same "@"
        /// plus column-name convention as InsertAndReturnId(Domain).
        /// </summary>
        public virtual int? InsertAndReturnId3_1_0_0(int msgServerDomainId, string name, string newsletterEmailTemplate, string alertEmailTemplate, string mailEmailTemplate, int? smsAccountId)
        {
            using (var connection = CreateNewConnection(true))
            {
                var alertEmailTemplateColumnName3_0_3_2_1 = "EmailAlertTemplate";
                var mailEmailTemplateColumnName3_0_3_2_1 = "EmailMailTemplate";
                var newsletterEmailTemplateColumnName3_0_3_2_1 = "EmailNewsletterTemplate";                

                var command = connection.CreateCommand();
                var query = queryBuilder.CreateInsertQueryWithParameters(tableName, new[] { MsDomainIdColumnName, MsDomainNameColumnName, newsletterEmailTemplateColumnName3_0_3_2_1, alertEmailTemplateColumnName3_0_3_2_1, mailEmailTemplateColumnName3_0_3_2_1, SmsAccountIdColumnName });
                command.CommandText = query;
                CreateParameter(command, msgServerDomainId, "@" + MsDomainIdColumnName);
                CreateParameter(command, name, "@" + MsDomainNameColumnName);
                CreateParameter(command, newsletterEmailTemplate, "@" + newsletterEmailTemplateColumnName3_0_3_2_1, DbType.String);
                CreateParameter(command, alertEmailTemplate, "@" + alertEmailTemplateColumnName3_0_3_2_1, DbType.String);
                CreateParameter(command, mailEmailTemplate, "@" + mailEmailTemplateColumnName3_0_3_2_1);
                CreateParameter(command, smsAccountId, "@" + SmsAccountIdColumnName);
                return InsertAndReturnId(command, connection);
            }
        }

        #endregion 3.1.0.0 Methods
        
        #region 3.8.0.0 Methods

        /// <summary>
        /// Migration order: add the default-settings column, copy each row's three templates and
        /// three prefixes into a new DomainEmailSettings row, then drop the six old columns. The
        /// copy must finish before the drops, or the data is lost. Failures while adding or
        /// dropping columns are logged and skipped. A failure during the read or copy jumps to the
        /// outer catch and returns false, and settings rows already inserted for earlier domains
        /// remain.
        /// </summary>
        public bool UpgradeTableTo3_8_0_0(DomainEmailSettingsTableAdapter domainEmailSettingsTableAdapter, EmailSettings_DomainsTableAdapter emailSettingsDomainsTableAdapter)
        {
            try {
                var emailAlertTemplateColumnName3_0_3_2_1 = "EmailAlertTemplate";
                var emailMailTemplateColumnName3_0_3_2_1 = "EmailMailTemplate";
                var emailNewsletterTemplateColumnName3_0_3_2_1 = "EmailNewsletterTemplate";
                var alertSubjectPrefixColumnName = "AlertSubjectPrefix";
                var newsletterSubjectPrefix = "NewsletterSubjectPrefix";
                var mailSubjectPrefix = "MailSubjectPrefix";

                using (var connection = CreateNewConnection(true))
                {
                    var command = connection.CreateCommand();

                    #region Alter Table
                    try
                    {
                        var columnQuery = queryBuilder.CreateColumn(DbType.Int32, DefaultDomainSettingsIdColumnName, true);
                        command.CommandText =
                            queryBuilder.AlterTableColumnQuery(tableName, columnQuery, AlterTableType.Add);
                        // If this fails, the exception is only logged and the copy step still
                        // runs. The later UPDATE of this column then depends on it already
                        // existing.
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex) { Logger.LogException(ex); }

                    command = connection.CreateCommand();
                    DataTable resultTable = new DataTable();
                    // SELECT * is used so that the six old columns can be read by name from the
                    // filled DataTable.
                    command.CommandText = string.Format("SELECT * FROM {0};", tableName);
                    using (var da = CreateDataAdapter())
                    {
                        da.SelectCommand = command;
                        da.Fill(resultTable);
                    }

                    foreach (DataRow row in resultTable.Rows)
                    {
                        // Indexing a DataRow by a column it lacks throws ArgumentException, which
                        // aborts the whole loop through the outer catch. The "as string" casts
                        // turn DBNull values into null.
                        int tableId = (int) row[IdColumnName];
                        string alertEmailTemplate = row[emailAlertTemplateColumnName3_0_3_2_1] as string;
                        string mailEmailTemplate = row[emailMailTemplateColumnName3_0_3_2_1] as string;
                        string newsletterEmailTemplate = row[emailNewsletterTemplateColumnName3_0_3_2_1] as string;
                        string alertSubjectPrefix = row[alertSubjectPrefixColumnName] as string;
                        string newsletterSubjectPrefix_Prefix = row[newsletterSubjectPrefix] as string;
                        string mailSubjectPrefix_Prefix = row[mailSubjectPrefix] as string;
                        string name = row[MsDomainNameColumnName] as string;
                        var alertEmailSetting = new EmailSettings
                        {
                            SubjectPrefix = alertSubjectPrefix,
                            Template = alertEmailTemplate
                        };
                        var mailEmailSetting = new EmailSettings
                        {
                            SubjectPrefix = mailSubjectPrefix_Prefix,
                            Template = mailEmailTemplate
                        };
                        var newsletterEmailSetting = new EmailSettings
                        {
                            SubjectPrefix = newsletterSubjectPrefix_Prefix,
                            Template = newsletterEmailTemplate
                        };
                        // -1 is passed as the id of a settings object that has not been inserted
                        // yet. The domain's name is carried over into the settings row.
                        var domainEmailsettings = new DomainEmailSettings(-1, name, "", "", alertEmailSetting, newsletterEmailSetting, mailEmailSetting);

                        var insertedSettingsId = domainEmailSettingsTableAdapter.InsertAndReturnId(domainEmailsettings);

                        // If the insert yields no id, this domain gets neither a link row nor a
                        // default settings id.
                        if (insertedSettingsId != null)
                        {
                            // These are parallel lists: element i of the settings-id list is
                            // linked to element i of the domain-id list. Here each list has one
                            // entry.
                            emailSettingsDomainsTableAdapter.Insert(new List<int>
                            {
                                insertedSettingsId.Value
                            }, new List<int>
                            {
                                tableId
                            });

                            command = connection.CreateCommand();
                            command.CommandText =
                                string.Format(
                                    "UPDATE {0} SET {1}=@{1} WHERE {2}=@{2};",
                                    tableName, DefaultDomainSettingsIdColumnName, IdColumnName);
                            CreateParameter(command, insertedSettingsId.Value, "@" + DefaultDomainSettingsIdColumnName);
                            CreateParameter(command, tableId, "@" + IdColumnName);

                            command.ExecuteNonQuery();

                        }
                    }

                    // Each column is dropped in its own try block, so one failed drop is logged
                    // and the remaining drops still run.
                    try
                    {
                        command = connection.CreateCommand();
                        command.CommandText =
                            queryBuilder.AlterTableColumnQuery(tableName, emailAlertTemplateColumnName3_0_3_2_1,
                                                               AlterTableType.Drop);
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex) { Logger.LogException(ex); }
                    try
                    {
                        command = connection.CreateCommand();
                        command.CommandText =
                            queryBuilder.AlterTableColumnQuery(tableName, emailMailTemplateColumnName3_0_3_2_1,
                                                               AlterTableType.Drop);
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex) { Logger.LogException(ex); }
                    try
                    {
                        command = connection.CreateCommand();
                        command.CommandText =
                            queryBuilder.AlterTableColumnQuery(tableName, emailNewsletterTemplateColumnName3_0_3_2_1,
                                                               AlterTableType.Drop);
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex) { Logger.LogException(ex); }
                    try
                    {
                        command = connection.CreateCommand();
                        command.CommandText =
                            queryBuilder.AlterTableColumnQuery(tableName, alertSubjectPrefixColumnName,
                                                               AlterTableType.Drop);
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex) { Logger.LogException(ex); }
                    try
                    {
                        command = connection.CreateCommand();
                        command.CommandText =
                            queryBuilder.AlterTableColumnQuery(tableName, newsletterSubjectPrefix, AlterTableType.Drop);
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex) { Logger.LogException(ex); }
                    try
                    {
                        command = connection.CreateCommand();
                        command.CommandText =
                            queryBuilder.AlterTableColumnQuery(tableName, mailSubjectPrefix, AlterTableType.Drop);
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex) { Logger.LogException(ex); }
                    #endregion AlterTable

                    // Returns true even if the column add or some drops failed, because those
                    // failures were only logged.
                    return true;
                }
                
            } catch(Exception ex)
            {
                Logger.LogException(ex);
            }
            return false;
        }
        #endregion 3.8.0.0 Methods
        
        #region Helper Methods

        /// <summary>
        /// Boxes each int into an object so the builder can take the values. For example, [1, 2]
        /// becomes object[] { 1, 2 }. A null input becomes an empty array.
        /// </summary>
        private static object[] CastToObjectArray(IEnumerable<int> list)
        {
            if (list == null)
            {
                list = new List<int>();
            }
            var finalList = new List<object>(list.Cast<object>());
            return finalList.ToArray();
        }
        
        /// <summary>
        /// Selects every domain column plus SmtpServerId through a left join, so a domain with no
        /// SMTP server appears once with a null SmtpServerId. The ORDER BY on the domain Id is
        /// required: CreateDomainList merges only consecutive rows with the same Id into one
        /// Domain.
        /// </summary>
        public List<Domain> GetDomains(string condition)
        {
            var table = new DataTable();

            using (var connection = CreateNewConnection(true))
            {
                var command = connection.CreateCommand();
                var kpSmtpServersDomainTable = new DataSetEAS.KP_SmtpServers_DomainsDataTable();

                var joinToKpSmtpServersQuery = queryBuilder.CreateLeftJoinQuery(tableName, kpSmtpServersDomainTable.TableName, kpSmtpServersDomainTable.TableName + "." + kpSmtpServersDomainTable.DomainIdColumn.ColumnName + "=" + tableName + "." + IdColumnName);
                var orderBy = queryBuilder.OrderBy(new List<KeyValuePair<string, bool>>(new[] { new KeyValuePair<string, bool>(tableName + "." + IdColumnName, true) }));
				var query = queryBuilder.CreateSelectQuery(new []{tableName + ".*", kpSmtpServersDomainTable.TableName + "." + kpSmtpServersDomainTable.SmtpServerIdColumn.ColumnName}, joinToKpSmtpServersQuery, condition, orderBy, true);
                command.CommandText = query;

                using (var dataAdapter = CreateDataAdapter())
                {
                    dataAdapter.SelectCommand = command;
                    dataAdapter.Fill(table);
                }
                // The joined rows are reduced to one Domain per Id before the email-settings
                // lookup runs.
                var domainList = CreateDomainList(table);
            var idList = domainList.Select(item => item.Id).ToList ();
            // The lookup reuses the already open connection and returns a map from domain Id to
            // its settings ids. Domains missing from the map keep whatever
            // DomainEmailSettingsIdList the Domain constructor set.
            var domainIdEmailSettingsIdList = _emailSettingsDomainsTableAdapter.GetEmailSettingsIdListByDomainIdList(idList, connection);

                foreach(var domain in domainList) {
                    if(domainIdEmailSettingsIdList.ContainsKey (domain.Id)) {
                        domain.DomainEmailSettingsIdList = domainIdEmailSettingsIdList[domain.Id];
                    }
                }
                
                return domainList;

            }
        }

        /// <summary>
        /// Folds consecutive joined rows into Domains. For example, rows (Id 5, server 1), (Id 5,
        /// server 2), (Id 6, null) yield Domain 5 with servers 1 and 2, and Domain 6 with none. If
        /// the rows were not grouped by Id, the same domain would be created more than once. A row
        /// that throws is logged and skipped.
        /// </summary>
        private List<Domain> CreateDomainList(DataTable table)
        {
            var list = new List<Domain>();

            Domain lastDomain = null;
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    try
                    {
                        var id = (int)row[IdColumnName];
                        // A new Domain starts whenever the Id changes. If CreateDomain returned
                        // null, lastDomain is null, so the next row with the same Id tries
                        // CreateDomain again.
                        if (lastDomain == null || lastDomain.Id != id)
                        {
                            lastDomain = CreateDomain(row);
                            if (lastDomain != null)
                            {
								list.Add(lastDomain);
							}
                        }
						// This literal must match the SmtpServerId column name selected from the
						// link table in GetDomains.
						if (lastDomain != null && !row.IsNull("SmtpServerId"))
                        {
                            lastDomain.AddSmtpServer((int)row["SmtpServerId"]);
						}
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Id and MsgServerDomainId are cast directly, so a DBNull in either throws; the exception
        /// is logged and null is returned. SmsAccountId and the default settings id use "as int?",
        /// so DBNull becomes null.
        /// </summary>
        private Domain CreateDomain(DataRow row)
        {
            try
            {
			return new Domain((int)row[IdColumnName], row[MsDomainNameColumnName] as string, (int)row[MsDomainIdColumnName], row[SmsAccountIdColumnName] as int?, null, null, row[DefaultDomainSettingsIdColumnName] as int?);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }
        
        #endregion Helper Methods
    }

    // ReSharper restore RedundantNameQualifier
    // ReSharper restore InconsistentNaming
}
