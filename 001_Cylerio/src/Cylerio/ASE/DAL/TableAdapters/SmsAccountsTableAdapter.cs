/*
 * Reads and writes rows of the SMS accounts table using the query builder and connection factory
 * of the base adapter. The constructor caches column names from a fresh typed table. Every query
 * method builds its SQL from those names and opens its own connection in a using block. It then
 * either fills a typed table or returns the affected row count. The three lookup methods differ
 * only in the IN condition they pass to one private reader. The upgrade methods alter the table
 * schema in steps, and the 3.1 upgrade copies each account's domain link from the domains table
 * into the new DomainId column.
 */
namespace Cylerio.ASE.DAL.TableAdapters
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Runtime.InteropServices;
    using Cylerio.CommonLibrary.Database;
    using Cylerio.CommonLibrary.Logging;

    [ComVisible(false)]
    public class SmsAccountsTableAdapter : DataTableAdapter<DataSetEAS.SmsAccountsDataTable>
    {
        public readonly string IdColumnName;
        public readonly string NameColumnName;
        private readonly string providerColumnName;
        private readonly string parametersColumnName;
        private readonly string passwordColumnName;
        private readonly string userNameColumnName;
        private readonly string maximumNumberOfSmsColumnName;
        public readonly string FromColumnName;
        public readonly string AliasColumnName;
        public readonly string DomainIdColumnName;

        // constructors
        public SmsAccountsTableAdapter(DatabaseType databaseType) : base(databaseType)
        {
            // A throwaway typed table supplies the column names, so the SQL built here uses the
            // same names as the DataSetEAS schema instead of literal strings.
            DataSetEAS.SmsAccountsDataTable db = new DataSetEAS.SmsAccountsDataTable();
            this.parametersColumnName = db.AccountParametersColumn.ColumnName;
            this.providerColumnName = db.ProviderColumn.ColumnName;
            this.IdColumnName = db.IdColumn.ColumnName;
            this.NameColumnName = db.AccountNameColumn.ColumnName;
            this.passwordColumnName = db.AccountPasswordColumn.ColumnName;
            this.userNameColumnName = db.AccountUserNameColumn.ColumnName;
            this.maximumNumberOfSmsColumnName = db.MaximumNumberOfSmsColumn.ColumnName;
            this.FromColumnName = db.AccountFromColumn.ColumnName;
            this.AliasColumnName = db.AliasColumn.ColumnName;
            this.DomainIdColumnName = db.DomainIdColumn.ColumnName;
            this.KeepConnectionOpen = true;
        }

        // Insert

        /// <summary>
        /// Inserts the SMS account and returns the id of the created SMS account.
        /// </summary>
        virtual public Nullable<int> InsertAndReturnId(string name, int provider, string parameters, string userName, string password, int maximumNumberOfSms, string from, int? alias, int? domainId)
        {
            using (DbConnection con = CreateNewConnection())
            {
                DbCommand com = con.CreateCommand();
                // The parameters below are added in the same order as the columns handed to the
                // query builder. Each is named '@' plus its column name, and the nullable alias
                // and domain id are passed through as they are.
                string queryText = queryBuilder.CreateInsertQueryWithParameters(
                    tableName, this.NameColumnName, this.providerColumnName, this.parametersColumnName, this.userNameColumnName, this.passwordColumnName, this.maximumNumberOfSmsColumnName,
                    this.FromColumnName, this.AliasColumnName, this.DomainIdColumnName);
                com.CommandText = queryText;
                CreateParameter(com, name, "@" + this.NameColumnName, DbType.String);
                CreateParameter(com, provider, "@" + this.providerColumnName);
                CreateParameter(com, parameters, "@" + this.parametersColumnName, DbType.String);
                CreateParameter(com, userName, "@" + this.userNameColumnName, DbType.String);
                CreateParameter(com, password, "@" + this.passwordColumnName, DbType.String);
                CreateParameter(com, maximumNumberOfSms, "@" + this.maximumNumberOfSmsColumnName);
                CreateParameter(com, from, "@" + this.FromColumnName, DbType.String);
                CreateParameter(com, @alias, "@" + this.AliasColumnName);
                CreateParameter(com, domainId, "@" + this.DomainIdColumnName);

                // The base overload runs the command on this same connection, and its result is
                // returned unchanged.
                return InsertAndReturnId(com, con);
            }
        }

        // Delete

        public int DeleteQuery(List<int> idList)
        {
            // A null or empty list returns 0 without opening a connection, so the delete query is
            // never built with an empty IN list.
            if (idList == null || idList.Count == 0)
                return 0;
            using (DbConnection con = this.CreateNewConnection())
            {
                DbCommand com = con.CreateCommand();
                // The ints are boxed because CreateConditionWithIn takes an object array. No
                // command parameters are added, so the ids end up in the condition text itself.
                List<object> ids = new List<object>(idList.Cast<object>());
                string condition = queryBuilder.CreateConditionWithIn(this.IdColumnName, ids.ToArray());
                string queryText = queryBuilder.CreateDeleteQuery(tableName, condition);
                com.CommandText = queryText;
                return com.ExecuteNonQuery();
            }
        }

        // Update

        virtual public int UpdateQuery(int id, string name, int provider, string parameters, string userName, string password, int maximumNumberOfSms, string from, int? alias, int? domainId)
        {
            using (DbConnection con = this.CreateNewConnection())
            {
                DbCommand com = con.CreateCommand();
                // All nine columns are set on each call, so a caller must pass current values for
                // fields it does not mean to change. The id parameter for this condition is added
                // last, after the nine column parameters.
                string condition = this.queryBuilder.CreateEqualsConditionWithParameter(this.IdColumnName);
                string queryText = queryBuilder.CreateUpdateQueryWithParameters(tableName,
                    new KeyValuePair<string, string>[] {
                    new KeyValuePair<string, string>(this.NameColumnName, null),
                    new KeyValuePair<string, string>(this.providerColumnName, null),
                    new KeyValuePair<string, string>(this.parametersColumnName, null),
                    new KeyValuePair<string, string>(this.userNameColumnName, null),
                    new KeyValuePair<string, string>(this.passwordColumnName, null),
                    new KeyValuePair<string, string>(this.maximumNumberOfSmsColumnName, null),
                    new KeyValuePair<string, string>(this.FromColumnName, null),
                    new KeyValuePair<string, string>(this.AliasColumnName, null),
                    new KeyValuePair<string, string>(this.DomainIdColumnName, null) },
                    condition);
                com.CommandText = queryText;
                CreateParameter(com, name, "@" + this.NameColumnName, DbType.String);
                CreateParameter(com, provider, "@" + this.providerColumnName);
                CreateParameter(com, parameters, "@" + this.parametersColumnName, DbType.String);
                CreateParameter(com, userName, "@" + this.userNameColumnName, DbType.String);
                CreateParameter(com, password, "@" + this.passwordColumnName, DbType.String);
                CreateParameter(com, maximumNumberOfSms, "@" + this.maximumNumberOfSmsColumnName);
                CreateParameter(com, from, "@" + this.FromColumnName, DbType.String);
                CreateParameter(com, @alias, "@" + this.AliasColumnName);
                CreateParameter(com, domainId, "@" + this.DomainIdColumnName);
                CreateParameter(com, id, "@" + this.IdColumnName);

                // Returns the affected row count, which is 0 when no account has the given id.
                return com.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Gets the sms accounts.
        /// </summary>
        /// <param name="idList">The id list.</param>
        public DataSetEAS.SmsAccountsDataTable GetSmsAccounts(IList<int> idList)
        {
            // A null or empty list leaves the condition null, and that null is what the private
            // reader hands to CreateSelectQuery. For example, [4, 7] becomes an IN condition on
            // the id column with the values 4 and 7.
            string condition = null;
            if (idList != null && idList.Count > 0)
            {
                List<object> ids = new List<object>(idList.Cast<object>());
                condition = queryBuilder.CreateConditionWithIn(this.IdColumnName, ids.ToArray());
            }
            return GetSmsAccounts(condition);
        }

        /// <summary>
        /// Gets the sms accounts by alias.
        /// </summary>
        /// <param name="aliases">The aliases.</param>
        public DataSetEAS.SmsAccountsDataTable GetSmsAccountsByAlias(IList<int> aliases)
        {
            string condition = null;
            if (aliases != null && aliases.Count > 0)
            {
                List<object> aliasValues = new List<object>(aliases.Cast<object>());
                condition = queryBuilder.CreateConditionWithIn(this.AliasColumnName, aliasValues.ToArray());
            }

            return GetSmsAccounts(condition);
        }

        /// <summary>
        /// Gets the sms accounts by domain id.
        /// </summary>
        /// <param name="msDomainId">The domain id.</param>
        public DataSetEAS.SmsAccountsDataTable GetSmsAccountsByMsDomainId(int msDomainId)
        {
            // The single domain id is wrapped in a one-element array, so a condition is always
            // built here, unlike in the list-based lookups.
            string condition = queryBuilder.CreateConditionWithIn(this.DomainIdColumnName, new object[] { msDomainId });
            return GetSmsAccounts(condition);
        }
     
        public override bool CreateTable(DbConnection dbConnection)
        {
            // For any database other than MSSQL, a unique constraint on the alias column named
            // 'uc_' plus that column name is passed to the base CreateTable. For MSSQL the array
            // holds a single null entry instead.
            string uniqueConstraintQuery = null;
            if (databaseType != DatabaseType.MSSQL)
            {
                string uniqueConstraintName = "uc_" + AliasColumnName;
                uniqueConstraintQuery = queryBuilder.CreateUniqueConstraintQuery(uniqueConstraintName, AliasColumnName);
            }

            return base.CreateTable(new string[] { uniqueConstraintQuery }, dbConnection);
        }

        public bool UpgradeTableTo1_1_0_0()
        {
            // Adds the Alias column, then, for non-MSSQL databases, the same 'uc_' unique
            // constraint that CreateTable uses. The statements execute one after another, so if
            // the constraint step throws, the column add has already run when the method logs and
            // returns false.
            try
            {
                using (DbConnection con = this.CreateNewConnection())
                {
                    DbCommand com = con.CreateCommand();

                    { //Adding Alias column
                        DataSetEAS.SmsAccountsDataTable db = new DataSetEAS.SmsAccountsDataTable();
                        string newColumnQuery = queryBuilder.CreateColumn(db.AliasColumn);
                        com.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumnQuery, AlterTableType.Add);
                        com.ExecuteNonQuery();
                    }

                    if (databaseType != DatabaseType.MSSQL)
                    {
                        // A fresh command is created for the constraint statement instead of
                        // reusing the one that ran the column add.
                        com = con.CreateCommand();
                        //Add Unique Constraint to Alias
                        string uniqueConstraintName = "uc_" + AliasColumnName;
                        string newColumnConstraint = queryBuilder.CreateUniqueConstraintQuery(uniqueConstraintName, AliasColumnName);
                        com.CommandText = queryBuilder.AlterTableConstraintQuery(tableName, newColumnConstraint, AlterTableType.Add);
                        com.ExecuteNonQuery();
                    }

                    return true;
                }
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
                // Only MySQL gets the ALTER that redefines the account parameters column from the
                // typed table's definition. For any other database nothing runs and the method
                // returns false, the same result as a logged failure.
                if (databaseType == DatabaseType.MySQL)
                {
                    using (DbConnection con = this.CreateNewConnection())
                    {
                        DbCommand com = con.CreateCommand();

                        // Modifying Account Parameters Column data type
                        DataSetEAS.SmsAccountsDataTable db = new DataSetEAS.SmsAccountsDataTable();
                        string modifyColumnQuery = queryBuilder.CreateColumn(db.AccountParametersColumn);
                        com.CommandText = queryBuilder.AlterTableColumnQuery(tableName, modifyColumnQuery, AlterTableType.Modify);
                        com.ExecuteNonQuery();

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


        public bool UpgradeTableTo3_1_0_0()
        {
            try
            {
                // The domain mappings and the account ids are both read before the DomainId column
                // is added. Each account that a domain points at then gets its DomainId set by a
                // separate update.
                Dictionary<int, Nullable<int>> domainIdsSmsAccountIds = GetDomainIdsSmsAccountIds();
                List<int> smsAccountIds = GetSmsAccountsIds();

                using (DbConnection con = this.CreateNewConnection())
                {
                    DbCommand com = con.CreateCommand();

                    { //Adding DomainId column
                        DataSetEAS.SmsAccountsDataTable db = new DataSetEAS.SmsAccountsDataTable();
                        string newColumnQuery = queryBuilder.CreateColumn(db.DomainIdColumn);
                        com.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumnQuery, AlterTableType.Add);
                        com.ExecuteNonQuery();
                    }

                    // Either read returns null on an empty table. With no domains or no accounts,
                    // the column is still added and the method returns true without any updates.
                    if (domainIdsSmsAccountIds != null && domainIdsSmsAccountIds.Count > 0 && smsAccountIds != null && smsAccountIds.Count > 0)
                    {
                        
                        foreach (int smsAccountId in smsAccountIds)
                        {
                            // ContainsValue is checked first because GetFirstKeyByValue throws
                            // when no domain points at the account. If domains 3 and 5 both hold
                            // account 9, only the first of them that the dictionary enumerates is
                            // written. Accounts that no domain references are left untouched.
                            if (domainIdsSmsAccountIds.ContainsValue(smsAccountId))
                            {
                                int domainId = domainIdsSmsAccountIds.GetFirstKeyByValue(smsAccountId);
                                // Each update opens its own connection while the outer connection
                                // is still open.
                                UpdateSmsAccountDomainId(smsAccountId, domainId);
                            }
                        }
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return false;
        }

        #region Util Methods
                
        /// <summary>
        /// Unlike UpdateQuery, the id and the domain id are given to the query builder as values
        /// rather than as command parameters, and only the DomainId column is set.
        /// </summary>
        protected int UpdateSmsAccountDomainId(int smsAccountId, int domainId)
        {
            using (DbConnection con = this.CreateNewConnection())
            {
                DbCommand com = con.CreateCommand();
                string condition = queryBuilder.CreateEqualsCondition(this.IdColumnName, smsAccountId);
                string queryText = queryBuilder.CreateUpdateQuery(tableName, new string[] { this.DomainIdColumnName }, new Object[] { domainId }, condition);
                com.CommandText = queryText;
                return com.ExecuteNonQuery();
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Each call fills a new typed table inside a new DataSet with EnforceConstraints off, so
        /// the typed table's constraints are not enforced while Fill loads rows. The table is
        /// returned still attached to that DataSet.
        /// </summary>
        private DataSetEAS.SmsAccountsDataTable GetSmsAccounts(string condition)
        {
            using (DbConnection con = this.CreateNewConnection())
            {
                DataSetEAS.SmsAccountsDataTable db = new DataSetEAS.SmsAccountsDataTable();
                DataSet ds = new DataSet("dataSet");
                ds.Tables.Add(db);
                ds.EnforceConstraints = false;
                DbCommand com = con.CreateCommand();
                // A null column list is passed, and the condition is null when the caller had no
                // filter.
                string queryText = queryBuilder.CreateSelectQuery(null, tableName, condition);
                com.CommandText = queryText;
                using (DbDataAdapter da = CreateDataAdapter())
                {
                    da.SelectCommand = com;
                    da.Fill(db);
                }

                return db;
            }
        }

        /// <summary>
        /// Reads the id and SMS account id of every row in the domains table and keys them by
        /// domain id; a null or DBNull account id becomes a null value. Returns null rather than an
        /// empty dictionary when the table has no rows, and Dictionary.Add throws if a domain id
        /// repeats.
        /// </summary>
        private Dictionary<int, Nullable<int>> GetDomainIdsSmsAccountIds()
        {
            DataTable dt = new DataTable();

            DataSetEAS.DomainsDataTable db = new DataSetEAS.DomainsDataTable();
            string domainIdColumnName = db.IdColumn.ColumnName;
            string smsAccountIdColumnName = db.SmsAccountIdColumn.ColumnName;
            using (DbConnection con = this.CreateNewConnection())
            {
                DbCommand com = con.CreateCommand();
                string[] select = new string[] { domainIdColumnName, smsAccountIdColumnName };

                string queryText = queryBuilder.CreateSelectQuery(select, db.TableName);
                com.CommandText = queryText;
                using (DbDataAdapter da = CreateDataAdapter())
                {
                    da.SelectCommand = com;
                    da.Fill(dt);
                }

                if (dt.Rows != null && dt.Rows.Count > 0)
                {
                    Dictionary<int, Nullable<int>> dictDomainIdsSmsAccountIds =  new Dictionary<int,Nullable<int>>();
                    foreach (DataRow row in dt.Rows)
                    {
                        // A direct cast, so the id must come back as a boxed int; DBNull or
                        // another numeric type throws InvalidCastException.
                        int domainId = (int)row[domainIdColumnName];
                        Nullable<int> smsAccountId = GetNullableInteger(row[smsAccountIdColumnName]);
                        dictDomainIdsSmsAccountIds.Add(domainId, smsAccountId);
                    }

                    return dictDomainIdsSmsAccountIds;
                }
            } 
            
            return null;
        }

        /// <summary>
        /// Returns the ids of all accounts in this table, or null when the table is empty; the 3.1
        /// upgrade checks for null before iterating.
        /// </summary>
        private List<int> GetSmsAccountsIds()
        {
            DataTable dt = new DataTable();

            using (DbConnection con = this.CreateNewConnection())
            {
                DbCommand com = con.CreateCommand();
                string[] select = new string[] { this.IdColumnName };

                string queryText = queryBuilder.CreateSelectQuery(select, tableName);
                com.CommandText = queryText;
                using (DbDataAdapter da = CreateDataAdapter())
                {
                    da.SelectCommand = com;
                    da.Fill(dt);
                }

                if (dt.Rows != null && dt.Rows.Count > 0)
                {
                    // Each id is cast straight to int, so the column must come back as a boxed
                    // int.
                    return dt.Rows.Cast<DataRow>().Select(row => (int)row[this.IdColumnName]).ToList<int>();
                }
            }

            return null;
        }

        /// <summary>
        /// Maps null and DBNull to null and unboxes anything else to int, so only a boxed int is
        /// accepted; a boxed long, for example, throws InvalidCastException.
        /// </summary>
        private static Nullable<int> GetNullableInteger(object oParameter)
        {
            Nullable<int> result = null;
            if (oParameter != null && !(oParameter is DBNull))
            {
                result = (int)oParameter;
            }
            return result;
        }
        #endregion

    }
}
