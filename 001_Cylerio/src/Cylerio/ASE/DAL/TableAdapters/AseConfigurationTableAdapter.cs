/*
 * Reads and writes a configuration table of key, value and section rows through the
 * DataTableAdapter base, which supplies the connections, query builder, table name and database
 * type used here. Typed smartphone settings are built by fetching the rows of one section and
 * parsing each known key into a SmartphoneConfigSettings object. Inserts and updates use
 * parameterized commands, while reads filter either by section plus an optional key list or by key
 * alone. Two upgrade methods either redefine the value column on MySQL or copy all rows out, drop
 * and recreate the table, and reinsert the rows under sections chosen by key.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Collections.Generic;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DAL.TableAdapters
{
    [ComVisible(false)]
    public class AseConfigurationTableAdapter : DataTableAdapter<DataSetEAS.ASEConfigurationDataTable>
    {
        /// <summary>
        /// Used twice in GetSmartphoneConfigSettings: as the query filter and again to skip rows of
        /// other sections in a table passed in by the caller.
        /// </summary>
        private const string SmartphoneSection = "SmartphoneConfigSettings";
        /// <summary>
        /// These key strings must match the stored ConfigKey values exactly, since the switch in
        /// GetSmartphoneConfigSettings compares them case-sensitively.
        /// </summary>
        private const string MaxNumOfConnectionsKey = "MaxNumOfConnections";
        private const string MaxNumberOfLocationHistoryKey = "MaxNumberOfLocationHistory";
        private const string MaxNumOfFailsKey = "MaxNumOfFails";
        private const string ExpirationTimeKey = "ExpirationTime";
        private const string DefaultSoundEnabledKey = "DefaultSoundEnabled";
        private const string DefaultBadgeEnabledKey = "DefaultBadgeEnabled";
        private const string InitialSleepTimeKey = "InitialSleepTime";
        private const string MaxSleepTimeKey = "MaxSleepTime";
        private const string MaxNumOfTriesKey = "MaxNumOfTries";
        private const string ActiveOutputQueueSizeIphoneKey = "ActiveOutputQueueSizeIphone";

        /// <summary>
        /// Taken from the generated typed table in the constructor, so every query uses the
        /// schema's own column names.
        /// </summary>
        private readonly string idColumnName;
        public readonly string KeyColumnName;
        public readonly string ValueColumnName;
        public readonly string SectionColumnName;
        /// <summary>
        /// Select list for GetConfigSettings, in the order id, key, value, section.
        /// </summary>
        readonly string[] columnNames;

            
        public AseConfigurationTableAdapter(DatabaseType databaseType) : base(databaseType)
        {
            DataSetEAS.ASEConfigurationDataTable table = new DataSetEAS.ASEConfigurationDataTable();
            idColumnName = table.IdColumn.ColumnName;
            KeyColumnName = table.ConfigKeyColumn.ColumnName;
            ValueColumnName = table.ConfigValueColumn.ColumnName;
            SectionColumnName = table.ConfigSectionColumn.ColumnName;
            columnNames = new[] { idColumnName, KeyColumnName, ValueColumnName, SectionColumnName };
            KeepConnectionOpen = true;
        }

        /// <summary>
        /// A caller may pass a table it has already loaded to skip the query, and that table may
        /// hold several sections because rows outside the smartphone section are filtered below.
        /// </summary>
        public SmartphoneConfigSettings GetSmartphoneConfigSettings(DataSetEAS.ASEConfigurationDataTable dataTable = null)
        {
            var config = new SmartphoneConfigSettings();

            if(dataTable == null)
            {
                dataTable = GetConfigSettings(SmartphoneSection);
            }

            // With no rows, the new config is returned without any property assigned.
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                foreach (DataSetEAS.ASEConfigurationRow row in dataTable.Rows)
                {
                    if (row.ConfigSection == SmartphoneSection)
                    {
                        var key = row.ConfigKey;
                        // Keys not listed are ignored. Because the table's unique constraint
                        // covers section and key, each key should appear at most once here.
                        switch (key)
                        {
                            case InitialSleepTimeKey:
                                int initialSleepTime;
                                // A value that fails to parse, such as "abc", leaves the property
                                // as the constructor set it, and no error is raised.
                                if (int.TryParse(row.ConfigValue, out initialSleepTime))
                                    config.InitialSleepTime = initialSleepTime;
                                break;
                            case MaxSleepTimeKey:
                                int maxSleepTime;
                                if (int.TryParse(row.ConfigValue, out maxSleepTime))
                                    config.MaxSleepTime = maxSleepTime;
                                break;
                            case MaxNumOfTriesKey:
                                int maxNumOfTries;
                                if (int.TryParse(row.ConfigValue, out maxNumOfTries))
                                    config.MaxNumOfTries = maxNumOfTries;
                                break;
                            case MaxNumOfConnectionsKey:
                                int maxNumberOfConnections;
                                if (int.TryParse(row.ConfigValue, out maxNumberOfConnections))
                                    config.MaxNumberOfConnections = maxNumberOfConnections;
                                break;
                            case MaxNumberOfLocationHistoryKey:
                                int maxNumOfLocHist;
                                if (int.TryParse(row.ConfigValue, out maxNumOfLocHist))
                                    config.MaxNumberOfLocationHistory = maxNumOfLocHist;
                                break;
                            case MaxNumOfFailsKey:
                                int maxNumOfFails;
                                if (int.TryParse(row.ConfigValue, out maxNumOfFails))
                                    config.MaxNumberOfFails = maxNumOfFails;
                                break;
                            case ExpirationTimeKey:
                                int expirationTime;
                                if (int.TryParse(row.ConfigValue, out expirationTime))
                                    config.ExpirationTime = expirationTime;
                                break;
                            case DefaultBadgeEnabledKey:
                                bool defaultBadgeEnabled;
                                // bool.TryParse accepts "true" or "False" in any letter case, but
                                // a value like "1" fails and leaves the default in place.
                                if (bool.TryParse(row.ConfigValue, out defaultBadgeEnabled))
                                    config.DefaultBadgeEnabled = defaultBadgeEnabled;
                                break;
                            case DefaultSoundEnabledKey:
                                bool defaultSoundEnabled;
                                if (bool.TryParse(row.ConfigValue, out defaultSoundEnabled))
                                    config.DefaultSoundEnabled = defaultSoundEnabled;
                                break;
                            case ActiveOutputQueueSizeIphoneKey:
                                int queueSize;
                                if (int.TryParse(row.ConfigValue, out queueSize))
                                    config.ActiveOutputQueueSizeIphone = queueSize;
                                break;
                        }
                    }
                }
            }
            return config;
        }

        /// <summary>
        /// Only MySQL is actually queried. Every other database type returns "1" without running a
        /// command, although the connection has already been opened by then.
        /// </summary>
        public string GetActiveConnections()
        {
            using (var con = CreateNewConnection(true))
            {
                var cmd = con.CreateCommand();
                if (databaseType == DatabaseType.MySQL)
                {
                    cmd.CommandText = @"SHOW STATUS;";
                }
                else
                {
                    return "1";
                }
                var dataTable = new DataTable();
                using (var adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = cmd;
                    adapter.Fill(dataTable);
                    // Scans the SHOW STATUS rows for the Threads_connected variable. It returns
                    // the second column when that column is a string, or null when the value is
                    // not a string or no row matches.
                    foreach (DataRow row in dataTable.Rows)
                    {
                        if ((string)row[0] == @"Threads_connected")
                            return row[1] as string;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Adds a unique constraint over section plus key, so the same key can exist in different
        /// sections. For section column S and key column K the constraint is named uc_SK, or
        /// uc_ASEConfiguration_SK on MSSQL.
        /// </summary>
        public override bool CreateTable(DbConnection dbConnection)
        {
            string tableNamePostfix = null;
            if (databaseType == DatabaseType.MSSQL) //make unique constraint names unique
                tableNamePostfix = "ASEConfiguration_";
            var name = @"uc_" + tableNamePostfix + SectionColumnName + KeyColumnName;
            var cnstrct = queryBuilder.CreateUniqueConstraintQuery(name, new[] { SectionColumnName, KeyColumnName });
            return base.CreateTable(new[] { cnstrct }, dbConnection);
        }

        /// <summary>
        /// Uses the older 3_0_1 table shape, filters by key only across all sections, and selects
        /// every column. Exceptions are logged and swallowed, so the caller gets whatever was
        /// filled, which may be an empty table.
        /// </summary>
        public DataSetEAS_3_0_1.ASEConfigurationDataTable GetASEConfiguration(string key)
        {
            var dataTable = new DataSetEAS_3_0_1.ASEConfigurationDataTable();

            try
            {
                using (var connection = CreateNewConnection(true))
                {
                    var cmd = connection.CreateCommand();
                    var condition = queryBuilder.CreateEqualsCondition(KeyColumnName, key);
                    var query = queryBuilder.CreateSelectQuery(null, tableName, condition);
                    cmd.CommandText = query;
                    using (var adapter = CreateDataAdapter())
                    {
                        adapter.SelectCommand = cmd;
                        adapter.Fill(dataTable);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return dataTable;
        }

        /// <summary>
        /// Parameter names are "@" plus the column name and must match the placeholders the query
        /// builder emits. The method returns the affected row count, and exceptions propagate to
        /// the caller.
        /// </summary>
        public virtual int InsertQuery(string key, string value, string section)
        {
            using (var connection = CreateNewConnection(true))
            {
                var cmd = connection.CreateCommand();
                var insert = queryBuilder.CreateInsertQueryWithParameters(tableName, new[] { KeyColumnName, ValueColumnName,
                                                                          SectionColumnName });
                cmd.CommandText = insert;
                CreateParameter(cmd, key, "@" + KeyColumnName);
                CreateParameter(cmd, value, "@" + ValueColumnName);
                CreateParameter(cmd, section, "@" + SectionColumnName);
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Matches on both key and section. If no row matches it returns 0 and inserts nothing, so
        /// a caller wanting upsert behaviour must check the count and call InsertQuery itself.
        /// </summary>
        public virtual int UpdateQuery(string key, string value, string section)
        {
            using (var connection = CreateNewConnection(true))
            {
                var cmd = connection.CreateCommand();
                var keyCondition = queryBuilder.CreateEqualsConditionWithParameter(KeyColumnName);
                // ignoreNull is false for the section, which leaves the section in the condition
                // even when the section argument is null.
                var sectionCondition = queryBuilder.CreateEqualsConditionWithParameter(SectionColumnName,
                                                                                       ignoreNull: false);
                var condition = queryBuilder.CombineConditions(new List<string>
                                                              {
                                                                  keyCondition,
                                                                  sectionCondition
                                                              });
                var update = queryBuilder.CreateUpdateQueryWithParameters(tableName, new[]
                                                                                     {
                                                                                         ValueColumnName,
                                                                                     },
                                                                          condition);
                {
                    cmd.CommandText = update;
                    // A null value is stored as an empty string rather than as a database null.
                    CreateParameter(cmd, value ?? "", "@" + ValueColumnName);
                    CreateParameter(cmd, key, "@" + KeyColumnName);
                    CreateParameter(cmd, section, "@" + SectionColumnName);
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Opens its own connection and disposes it once the table has been filled.
        /// </summary>
        public DataSetEAS.ASEConfigurationDataTable GetConfigSettings(string section = null, string[] keys = null)
        {
            using (var connection = CreateNewConnection(true))
            {
                return GetConfigSettings(connection, section, keys);
            }
        }

        /// <summary>
        /// A WHERE clause is built only when section is non-empty, so keys are ignored when no
        /// section is given and the whole table is returned ordered by key.
        /// </summary>
        public DataSetEAS.ASEConfigurationDataTable GetConfigSettings(DbConnection connection, string section = null, string[] keys = null)
        {
            var table = new DataSetEAS.ASEConfigurationDataTable();
            var cmd = connection.CreateCommand();

            StringBuilder condition = new StringBuilder();
            if (!string.IsNullOrEmpty(section))
            {
                var sectionParam = "@" + SectionColumnName;
                condition.Append(@" WHERE (");
                // The explicit parameter name is passed so that the condition text matches the
                // parameter created on the next line.
                condition.Append(queryBuilder.CreateEqualsConditionWithParameter(SectionColumnName, sectionParam, addCondition: false, ignoreNull: false));
                CreateParameter(cmd, section, sectionParam);
                // Example: with section S and keys ["a","b"], the clause becomes WHERE (section
                // condition AND key IN (@key1, @key2)), where key stands for the key column name.
                // Numbering starts at 1.
                if (keys != null && keys.Length > 0)
                {
                    condition.Append(@" AND ");
                    condition.Append(KeyColumnName);
                    condition.Append(@" IN (");
                    for (int i = 0; i < keys.Length; i++)
                    {
                        var keyParam = "@" + KeyColumnName + (i + 1);
                        condition.Append(keyParam);
                        // Places a comma between placeholders but not after the last one.
                        if (keys.Length > i + 1)
                        {
                            condition.Append(@", ");
                        }
                        CreateParameter(cmd, keys[i], keyParam);
                    }
                    condition.Append(@")");
                }
                condition.Append(@")");
            }
            // The table-qualified key column fixes the row order, and GetSmartphoneConfigSettings
            // receives its rows in this order.
            string orderByCondition = " ORDER BY " + tableName + "." + KeyColumnName;
            var query = queryBuilder.CreateSelectQuery(columnNames, tableName, condition.ToString(), orderByCondition);
            cmd.CommandText = query;
            using (var adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = cmd;
                adapter.Fill(table);
            }
            return table;
        }

        /// <summary>
        /// Changes the database only on MySQL, where it redefines the value column from the current
        /// typed table's column definition and returns true. Other database types return false with
        /// no change, and any exception is logged and also returns false.
        /// </summary>
        public bool UpgradeTableTo2_0_0_0()
        {
            try
            {
                if (databaseType == DatabaseType.MySQL)
                {
                    using (var connection = CreateNewConnection(true))
                    {
                        var cmd = connection.CreateCommand();
                        var table = new DataSetEAS.ASEConfigurationDataTable();
                        var set = queryBuilder.CreateColumn(table.ConfigValueColumn);
                        cmd.CommandText = queryBuilder.AlterTableColumnQuery(tableName, set, AlterTableType.Modify);
                        cmd.ExecuteNonQuery();
                    }
                    return true;
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return false;
        }
        /// <summary>
        /// Copies every row out before dropping the table, so the order matters: the read must come
        /// first or the data is gone. The table is then recreated through CreateTable, which adds
        /// the section-plus-key constraint. It returns true only when rows were reinserted, so an
        /// empty table yields false even though it was recreated.
        /// </summary>
        public bool UpgradeTableTo3_1_0_0()
        {
            try
            {
                var dataTable = new DataSetEAS_3_0_1.ASEConfigurationDataTable();
                using (var connection = CreateNewConnection(true))
                {
                    var cmd = connection.CreateCommand();
                    cmd.CommandText = queryBuilder.CreateSelectQuery(null, tableName);
                    using (var adapter = CreateDataAdapter())
                    {
                        adapter.SelectCommand = cmd;
                        adapter.Fill(dataTable);
                    }
                    // A fresh command is created for the drop so that the select command's text is
                    // not reused.
                    cmd = connection.CreateCommand();
                    cmd.CommandText = queryBuilder.CreateDropTableQuery(tableName);
                    cmd.ExecuteNonQuery();
                    CreateTable(connection);
                }
                // The reinserts run after the using block has closed, and each InsertQuery opens
                // its own connection. An exception part-way through stops the remaining inserts,
                // is logged, and the method returns false.
                if (dataTable.Rows!=null && dataTable.Rows.Count > 0)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        var key = row[KeyColumnName].ToString();
                        var value = row[ValueColumnName].ToString();
                        switch (key)
                        {
                            // Authentication and proxy keys are placed under the NetworkSettings
                            // section.
                            case "AuthEnabled":
                            case "AuthUserName":
                            case "AuthPassword":
                            case "ProxyEnabled":
                            case "ProxyAdress":
                            case "ProxyPort":
                            case "ProxyAuthEnabled":
                            case "ProxyUserName":
                            case "ProxyPassword":
                                InsertQuery(key, value, "NetworkSettings");
                                break;
                            // The Version row is not copied into the recreated table.
                            case "Version":
                                //ignore
                                break;
                            // Any other key is kept under the Unknown section and reported through
                            // the logger, so it can be identified later.
                            default:
                                InsertQuery(key, value, "Unknown");
                                Logger.LogError("There was no exclusive section found for the configuration setting " +
                                                key + " with value " + row[ValueColumnName] +
                                                ". To prevent dataloss it has been set under section \"Unknown\"");
                                break;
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
    }
}
