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

    /// <summary>
    /// Represents a connection to SmtpServerTableAdapter database table in a (SQL or MySQL) 
    /// </summary>
    [ComVisible(false)]
    public class SmtpServerTableAdapter : DataTableAdapter<DataSetEAS.SmtpServersDataTable>
    {
        private readonly string idColumnName;
        private readonly string smtpServerColumnName;
        private readonly string smtpPortColumnName;
        private readonly string smtpAutColumnName;
        private readonly string smtpUsernameColumnName;
        private readonly string smtpPasswordColumnName;
        private readonly string mailFromColumnName;
        private readonly string smtpDefaultColumnName;
        private readonly string smtpServerNameColumnName;
        /// <summary>
        /// This column name is public, unlike the others, so callers can read the alias column
        /// name.
        /// </summary>
        public readonly string AliasColumnName;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SmtpServerTableAdapter"/> class.
        /// </summary>
        /// <param name="databaseType">The flag that determines which type of database(SQL or MySQL) is connected to the adapter</param>
        public SmtpServerTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            DataSetEAS.SmtpServersDataTable dataTable = new DataSetEAS.SmtpServersDataTable();
            this.idColumnName = dataTable.IDColumn.ColumnName;
            this.smtpServerColumnName = dataTable.SmtpServerColumn.ColumnName;
            this.smtpPortColumnName = dataTable.SmtpPortColumn.ColumnName;
            this.smtpAutColumnName = dataTable.SmtpAutColumn.ColumnName;
            this.smtpUsernameColumnName = dataTable.SmtpUsernameColumn.ColumnName;
            this.smtpPasswordColumnName = dataTable.SmtpPasswordColumn.ColumnName;
            this.mailFromColumnName = dataTable.MailFromColumn.ColumnName;
            this.smtpDefaultColumnName = dataTable.SmtpDefaultColumn.ColumnName;
            this.AliasColumnName = dataTable.AliasColumn.ColumnName;
            this.smtpServerNameColumnName = dataTable.SmtpServerNameColumn.ColumnName;
            // Set here once for the adapter's lifetime; every method in this adapter opens its own
            // connection with CreateNewConnection(true).
            KeepConnectionOpen = true;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Insert query used to insert a row into the specified data table
        /// </summary>
        /// <param name="smtpServer">The address of smtp server</param>
        /// <param name="smtpPort">The port through which smtp server is connection</param>
        /// <param name="useAuthentication">Tru if using authentication</param>
        /// <param name="username">The username</param>
        /// <param name="password">Tjhe password for smtp</param>
        /// <param name="mailfrom">Tjhe e-mail from</param>
        /// <param name="isDefault">True if default</param>
        /// <param name="alias">The alias</param>
        /// <param name="name">The name</param>
        /// <returns>The id if the item is successfully inserted or null</returns>
        public virtual int? InsertAndReturnId(string smtpServer, int smtpPort, bool useAuthentication, string username, string password, string mailfrom, bool isDefault, int? alias, string name)
        {
            using (DbConnection connection = this.CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                // The column order here must match the parameter names added below; the values
                // bind by name.
                string query = this.queryBuilder.CreateInsertQueryWithParameters(tableName, new[] { this.smtpServerColumnName, this.smtpPortColumnName, this.smtpAutColumnName, this.smtpUsernameColumnName, this.smtpPasswordColumnName, this.mailFromColumnName, this.smtpDefaultColumnName, this.AliasColumnName, this.smtpServerNameColumnName });
                command.CommandText = query;

                CreateParameter(command, smtpServer, "@" + this.smtpServerColumnName, DbType.String);
                CreateParameter(command, smtpPort, "@" + this.smtpPortColumnName);
                CreateParameter(command, useAuthentication, "@" + this.smtpAutColumnName);
                CreateParameter(command, username, "@" + this.smtpUsernameColumnName, DbType.String);
                CreateParameter(command, password, "@" + this.smtpPasswordColumnName, DbType.String);
                CreateParameter(command, mailfrom, "@" + this.mailFromColumnName, DbType.String);
                CreateParameter(command, isDefault, "@" + this.smtpDefaultColumnName);
                // A null alias is passed through as a parameter value; on databases other than
                // MSSQL the alias column carries a unique constraint, created in CreateTable and
                // in UpgradeTableTo1_1_0_0.
                CreateParameter(command, alias, "@" + this.AliasColumnName);
                CreateParameter(command, name, "@" + this.smtpServerNameColumnName, DbType.String);

                return InsertAndReturnId(command, connection);
            }
        }

        /// <summary>
        /// Create delete query
        /// </summary>
        /// <param name="idList">The IDs of specified data</param>
        /// <returns>The number of deleted rows</returns>
        public virtual int DeleteQuery(List<int> idList)
        {
            if (idList == null || idList.Count == 0)
                return 0;
            using (DbConnection connection = this.CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                // The ids are boxed to objects because the IN-condition builder takes an object
                // array. A null or empty list returns above.
                var ids = new List<object>(idList.Cast<object>());
                string idListString = this.queryBuilder.CreateConditionWithIn(this.idColumnName, ids.ToArray(), false, true);
                string query = queryBuilder.CreateDeleteQuery(tableName, idListString);
                command.CommandText = query;
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates the update query.
        /// </summary>
        /// <param name="smtpServer">The address of smtp server</param>
        /// <param name="smtpPort">The port through which smtp server is connection</param>
        /// <param name="useAuthentication">Tru if using authentication</param>
        /// <param name="username">The username</param>
        /// <param name="password">Tjhe password for smtp</param>
        /// <param name="mailfrom">Tjhe e-mail from</param>
        /// <param name="isDefault">True if default</param>
        /// <param name="alias">The alias</param>
        /// <param name="name">The name</param>
        /// <param name="originalId">The original ID</param>
        /// <returns>The number of rows updated</returns>
        public virtual int UpdateQuery(string smtpServer, int smtpPort, bool useAuthentication, string username, string password, string mailfrom, bool isDefault, int? alias, string name, int originalId)
        {
            using (DbConnection connection = this.CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                // The original id uses its own parameter name, so it cannot clash with the
                // parameters generated for the updated columns.
                string condition = this.queryBuilder.CreateEqualsConditionWithParameter(this.idColumnName, "@Original_ID");
                string updateQuery = this.queryBuilder.CreateUpdateQueryWithParameters(tableName, new[] { new KeyValuePair<string, string>(this.smtpServerColumnName, null), new KeyValuePair<string, string>(this.smtpPortColumnName, null), new KeyValuePair<string, string>(this.smtpAutColumnName, null), new KeyValuePair<string, string>(this.smtpUsernameColumnName, null), new KeyValuePair<string, string>(this.smtpPasswordColumnName, null), new KeyValuePair<string, string>(this.mailFromColumnName, null), new KeyValuePair<string, string>(this.smtpDefaultColumnName, null), new KeyValuePair<string, string>(this.AliasColumnName, null), new KeyValuePair<string, string>(this.smtpServerNameColumnName, null) }, condition);
                command.CommandText = updateQuery;
                CreateParameter(command, smtpServer, "@" + this.smtpServerColumnName, DbType.String);
                CreateParameter(command, smtpPort, "@" + this.smtpPortColumnName);
                CreateParameter(command, useAuthentication, "@" + this.smtpAutColumnName);
                CreateParameter(command, username, "@" + this.smtpUsernameColumnName, DbType.String);
                CreateParameter(command, password, "@" + this.smtpPasswordColumnName, DbType.String);
                CreateParameter(command, mailfrom, "@" + this.mailFromColumnName, DbType.String);
                CreateParameter(command, isDefault, "@" + this.smtpDefaultColumnName);
                CreateParameter(command, alias, "@" + this.AliasColumnName);
                CreateParameter(command, name, "@" + this.smtpServerNameColumnName, DbType.String);
                CreateParameter(command, originalId, "@Original_ID");
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Gets the smtp servers
        /// </summary>
        /// <param name="idList">The Id list</param>
        /// <returns>The <see cref="DataSetEAS.SmtpServersDataTable"/></returns>
        public DataSetEAS.SmtpServersDataTable GetSmtpServers(IList<int> idList)
        {
            using (DbConnection connection = this.CreateNewConnection(true))
            {
                string condition = null;
                // A null or empty list leaves the condition null, so every SMTP server is
                // returned.
                if (idList != null && idList.Count > 0)
                {
                    var ids = new List<object>(idList.Cast<object>());
                    condition = this.queryBuilder.CreateConditionWithIn(this.idColumnName, ids.ToArray(), false, true);
                }

                return this.GetSmtpServers(condition, null, connection);
            }
        }

        /// <summary>
        /// Gets the smtp servers
        /// </summary>
        /// <param name="aliases">The list of alias</param>
        /// <returns>The <see cref="DataSetEAS.SmtpServersDataTable"/></returns>
        public DataSetEAS.SmtpServersDataTable GetSmtpServersByAlias(IList<int> aliases)
        {
            string condition = null;
            if (aliases != null && aliases.Count > 0)
            {
                var ids = new List<object>(aliases.Cast<object>());
                // As with ids, no aliases means no filter, so all servers are returned.
                condition = this.queryBuilder.CreateConditionWithIn(this.AliasColumnName, ids.ToArray(), false, true);
            }

            using (DbConnection connection = this.CreateNewConnection(true))
            {
                return this.GetSmtpServers(condition, null, connection);
            }
        }

        /// <summary>
        /// Gets the available smtp servers
        /// </summary>
        /// <param name="idList">The Id list</param>
        /// <returns>The <see cref="DataSetEAS.SmtpServersDataTable"/></returns>
        public DataSetEAS.SmtpServersDataTable GetAvailableSmtpServers(IList<int> idList)
        {
            DataSetEAS.SmtpServersDataTable dataTable;

            // A null or empty domain list returns null, not an empty table, so callers must check
            // for null.
            if (idList != null && idList.Count > 0)
            {
                // Only servers whose default flag is 0 are candidates.
                var defaultCondition = this.queryBuilder.CreateEqualsCondition(tableName + "." + this.smtpDefaultColumnName, 0);

                var kpTable = new DataSetEAS.KP_SmtpServers_DomainsDataTable();
                var ids = new List<object>(idList.Cast<object>());
                string kpIsExsistCondition = this.queryBuilder.CreateConditionWithIn(kpTable.TableName + "." + kpTable.DomainIdColumn.ColumnName, ids.ToArray(), false, true);
                // The subquery lists the ids of servers already linked to any of the given
                // domains.
                string subSelect = this.queryBuilder.CreateSelectQuery(new[] { kpTable.TableName + "." + kpTable.SmtpServerIdColumn.ColumnName }, kpTable.TableName, kpIsExsistCondition, null, false, false);
                // The servers found by the subquery are excluded with NOT IN, leaving non-default
                // servers not yet used by those domains. Example: domains 1 and 2 linked to
                // servers 3 and 5 leave non-default servers other than 3 and 5.
                string isNotDublicateCondition = this.queryBuilder.CreateConditionWithIn(tableName + "." + this.idColumnName, subSelect, true, false);
                string finalCondition = this.queryBuilder.CombineConditions(new List<string> { defaultCondition, isNotDublicateCondition }, true);

                // Results are sorted by server id, column qualified with the table name because
                // the condition refers to two tables.
                string orderBy = this.queryBuilder.OrderBy(new List<KeyValuePair<string, bool>> { new KeyValuePair<string, bool>(tableName + "." + this.idColumnName, true) });

                using (DbConnection connection = this.CreateNewConnection(true))
                {
                    dataTable = this.GetSmtpServers(finalCondition, orderBy, connection);
                }
            }
            else
            {
                return null;
            }

            return dataTable;
        }

        /// <summary>
        /// Creates the table in database using the specified database connection.
        /// </summary>
        /// <param name="dbConnection">The database connection</param>
        /// <returns>True if created, else false</returns>
        public override bool CreateTable(DbConnection dbConnection)
        {
            string createUniqueAliasCommand = null;
            // The unique constraint on the alias is created only for databases other than MSSQL;
            // on MSSQL a null entry is passed in the command array.
            if (this.databaseType != DatabaseType.MSSQL)
            {
                string constraintName = "uc_" + this.AliasColumnName;
                createUniqueAliasCommand = this.queryBuilder.CreateUniqueConstraintQuery(constraintName, new[] { this.AliasColumnName });
            }

            return base.CreateTable(new[] { createUniqueAliasCommand }, dbConnection);
        }

        /// <summary>
        /// Upgrades the table from version 1.0.0.0. to version 1.1.0.0
        /// </summary>
        /// <returns>True if the upgrade was successful or False<see cref="bool"/></returns>
        public bool UpgradeTableTo1_1_0_0()
        {
            try
            {
                using (DbConnection connection = this.CreateNewConnection(true))
                {
                    DbCommand command = connection.CreateCommand();

                    var dataTable = new DataSetEAS.SmtpServersDataTable();
                    string column = this.queryBuilder.CreateColumn(dataTable.AliasColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    // The same constraint rule as in CreateTable applies here, so upgraded and
                    // newly created tables match.
                    if (this.databaseType != DatabaseType.MSSQL)
                    {
                        command = connection.CreateCommand();
                        string constraintName = "uc_" + this.AliasColumnName;
                        string constraint = this.queryBuilder.CreateUniqueConstraintQuery(constraintName, new[] { this.AliasColumnName });
                        command.CommandText = this.queryBuilder.AlterTableConstraintQuery(tableName, constraint, AlterTableType.Add);
                        command.ExecuteNonQuery();
                    }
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
        /// Upgrades the table from version 2.0.0.0. to version 3.0.0.0
        /// </summary>
        /// <returns>True if the upgrade was successful or False<see cref="bool"/></returns>
        /// <remarks>Adds the server name column and fills it with the existing server addresses.</remarks>
        public bool UpgradeTableTo3_0_0_0()
        {
            try
            {
                using (DbConnection connection = this.CreateNewConnection(true))
                {
                    DbCommand command = connection.CreateCommand();

                    var smtpTable = new DataSetEAS.SmtpServersDataTable();

                    // EnforceConstraints is turned off because only the id and server columns are
                    // filled, and the typed table's constraints on the other columns would
                    // otherwise fail the load.
                    var set = new DataSet("dataSet");
                    set.Tables.Add(smtpTable);
                    set.EnforceConstraints = false;

                    command.CommandText = this.queryBuilder.CreateSelectQuery(new[] { this.idColumnName, this.smtpServerColumnName }, tableName);
                    using (DbDataAdapter dataAdapter = this.CreateDataAdapter())
                    {
                        dataAdapter.SelectCommand = command;
                        dataAdapter.Fill(smtpTable);
                    }

                    // The rows are read before the column is added, then each new name is set to
                    // that row's server address.
                    command = connection.CreateCommand();
                    string column = queryBuilder.CreateColumn(smtpTable.SmtpServerNameColumn);
                    command.CommandText = this.queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    foreach (DataSetEAS.SmtpServersRow smtpServersRow in smtpTable.Rows)
                    {
                        // This command comes from CreateCommand rather than the open connection
                        // used for the select and the ALTER.
                        command = this.CreateCommand();

                        // The id and address are placed straight into the query text by
                        // CreateUpdateQuery rather than passed as parameters.
                        string condition = this.queryBuilder.CreateEqualsCondition(this.idColumnName, smtpServersRow.ID);
                        command.CommandText = this.queryBuilder.CreateUpdateQuery(tableName, new[] { this.smtpServerNameColumnName }, new object[] { smtpServersRow.SmtpServer }, condition);
                        command.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Gets the smtp servers.
        /// </summary>
        /// <param name="condition">Condition to be applied in the query.</param>
        /// <param name="orderBy">Order by to be applied in the query.</param>
        /// <param name="connection">The connection.</param>
        /// <returns>The SMTP servers.</returns>
        private DataSetEAS.SmtpServersDataTable GetSmtpServers(string condition, string orderBy, DbConnection connection)
        {
            var smtpTable = new DataSetEAS.SmtpServersDataTable();
            var set = new DataSet("dataSet");
            set.Tables.Add(smtpTable);
            // Constraints are off so rows that break the typed table's constraints can still be
            // loaded.
            set.EnforceConstraints = false;

            var command = connection.CreateCommand();
            // A null column list selects every column; a null condition or order by leaves the
            // query without that clause.
            string query = this.queryBuilder.CreateSelectQuery((string[])null, tableName, condition, orderBy);
            command.CommandText = query;

            using (DbDataAdapter dataAdapter = this.CreateDataAdapter())
            {
                dataAdapter.SelectCommand = command;
                dataAdapter.Fill(smtpTable);
            }

            return smtpTable;
        }
    }
}
