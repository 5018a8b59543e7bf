/*
 * Data-access code that stores event-log rows, result-log rows and key/value configuration rows,
 * and wraps the database connection they share. Most public operations open their own DbContext
 * through DataBaseSupport.CreateDbContext, build parameterized commands with CreateDbCommand and
 * wrap provider errors in ApplicationException. CreateDbCommand rewrites bracket-quoted SQL that
 * uses types such as YESNO and MEMO for MySQL or MS SQL. Log inserts retry on OleDbException, read
 * the new ID with SELECT @@Identity on the same connection, then pass it to Common.DeleteOverflow.
 * Internal overloads that take a DbContext let callers run several statements on one open
 * connection, and configuration rows flagged Encrypted are decrypted as they are read.
 */
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Extensions;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

namespace DAL
{
    /// <summary>
    /// Reads and writes the EventLog table; every method opens and disposes its own context, so
    /// separate calls share no connection or transaction.
    /// </summary>
    [ComVisible(false)]
    public static class EventLog
    {
        public static void Insert(DTO.EventLog dtoEventLog, int maxCount)
        {
            // Starting value only: the loop below either assigns the new row's ID and breaks, or
            // leaves by throwing.
            int identity = -1;
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                using (DbCommand cmd = dbContext.CreateDbCommand("INSERT INTO EventLog ([DateTime], [Info], [Data], [Severity]) VALUES (@par1, @par2, @par3, @par4) "))
                {
                    // The nullable columns accept null DTO values, because CreateParameter turns
                    // null into DBNull.Value.
                    cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.DateTime, true, dtoEventLog.DateTime));
                    cmd.Parameters.Add(dbContext.CreateParameter("par2", DbType.String, true, dtoEventLog.Info));
                    cmd.Parameters.Add(dbContext.CreateParameter("par3", DbType.String, true, dtoEventLog.Data));
                    cmd.Parameters.Add(dbContext.CreateParameter("par4", DbType.Int32, true, dtoEventLog.Severity));
                    // Allows five attempts with a 200 ms pause between them: counts go 5→4, 4→3,
                    // 3→2, 2→1 with a sleep each time, and the fifth failure drops the count to 0
                    // and rethrows, so at most 800 ms is spent waiting.
                    int retryCount = 5;
                    while (retryCount > 0)
                    {
                        try
                        {
                            cmd.ExecuteNonQuery();
                            // Must run on this same connection straight after the insert, since
                            // @@Identity reports the last identity generated on that connection; a
                            // GetIdentity failure lands in the catches below like an insert
                            // failure.
                            identity = dbContext.GetIdentity();
                            break;
                        }
                        catch (System.Data.OleDb.OleDbException)
                        {
                            // Only OleDbException is retried; on the last attempt it is rethrown
                            // as is rather than wrapped.
                            retryCount--;
                            if (retryCount > 0)
                                System.Threading.Thread.Sleep(200);
                            else
                                throw;
                        }
                        catch (Exception ex)
                        {
                            // Any other error stops at once; the message is kept and the original
                            // exception becomes InnerException.
                            throw new ApplicationException(ex.Message, ex);
                        }
                    }
                }
                // Runs after the insert command is disposed but while the context is still open,
                // handing over the table name, the caller's maxCount and the new row's ID.
                Common.DeleteOverflow(dbContext, "EventLog", maxCount, identity);
            }
        }

        /// <summary>
        /// Returns every EventLog row, unfiltered and in no set order.
        /// </summary>
        public static IEnumerable<DTO.EventLog> GetAll()
        {
            List<DTO.EventLog> list = new List<DTO.EventLog>();
            const string sqlCmd = @"SELECT   [ID],   [DateTime],   [Info],   [Data],   [Severity]  FROM [EventLog]";
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                using (DbCommand cmd = dbContext.CreateDbCommand(sqlCmd))
                {
                    try
                    {
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read()) list.Add(ReaderToDto(reader, dbContext));
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(ex.Message, ex);
                    }
                }
            }
            // The list is filled before the context is disposed, so callers can enumerate it after
            // the connection has closed.
            return list;
        }


        /// <summary>
        /// Deleting an ID that does not exist is not an error; the affected-row count is discarded.
        /// </summary>
        public static void DeleteById(int id)
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                using (DbCommand cmd = dbContext.CreateDbCommand("DELETE FROM EventLog WHERE [ID] = @par1"))
                {
                    cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, id));

                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(ex.Message, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every EventLog row, with no WHERE clause.
        /// </summary>
        public static void DeleteAll()
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                using (DbCommand cmd = dbContext.CreateDbCommand("DELETE FROM EventLog"))
                {
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(ex.Message, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the current reader row; GetInt goes through ToString and int.Parse, so a DBNull ID
        /// or Severity would fail to parse, while GetString gives an empty string for DBNull, and
        /// GetDateTime needs a non-null date.
        /// </summary>
        private static DTO.EventLog ReaderToDto(DbDataReader reader, DbContext dbContext)
        {
            DTO.EventLog dto = new DTO.EventLog
            {
                Id = dbContext.GetInt(reader["ID"]),
                DateTime = reader.GetDateTime(reader.GetOrdinal("DateTime")),
                Info = dbContext.GetString(reader["Info"]),
                Data = dbContext.GetString(reader["Data"]),
                Severity = dbContext.GetInt(reader["Severity"])
            };
            return dto;
        }
    }


    /// <summary>
    /// Reads and writes ResultLog rows, each tied to a Transformation through TransformationID.
    /// </summary>
    [ComVisible(false)]
    public static class ResultLog
    {
        public static void Insert(DTO.ResultLog dtoResultLog, int maxCount)
        {
            int identity = -1;
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                using (DbCommand cmd = dbContext.CreateDbCommand("INSERT INTO ResultLog ([TransformationID], [DateTime], [Info], [Severity]) VALUES (@par1, @par2, @par3, @par4) "))
                {
                    // Unlike the other three parameters, TransformationID is passed as not
                    // nullable.
                    cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, dtoResultLog.TransformationId));
                    cmd.Parameters.Add(dbContext.CreateParameter("par2", DbType.DateTime, true, dtoResultLog.DateTime));
                    cmd.Parameters.Add(dbContext.CreateParameter("par3", DbType.String, true, dtoResultLog.Info));
                    cmd.Parameters.Add(dbContext.CreateParameter("par4", DbType.Int32, true, dtoResultLog.Severity));
                    // Same retry scheme as EventLog.Insert but with 100 ms pauses: five attempts
                    // and at most 400 ms of waiting before the last OleDbException is rethrown.
                    int retryCount = 5;
                    while (retryCount > 0)
                    {
                        try
                        {
                            cmd.ExecuteNonQuery();
                            identity = dbContext.GetIdentity();
                            break;
                        }
                        catch (System.Data.OleDb.OleDbException)
                        {
                            retryCount--;
                            if (retryCount > 0)
                                System.Threading.Thread.Sleep(100);
                            else
                                throw;
                        }
                        catch (Exception ex)
                        {
                            throw new ApplicationException(ex.Message, ex);
                        }
                    }
                    // Called inside the command's using block, still on the same open context,
                    // with the new row's ID.
                    Common.DeleteOverflow(dbContext, "ResultLog", maxCount, identity);
                }
            }
        }


        /// <summary>
        /// Returns result-log rows together with the names of their transformation and job; because
        /// the joins are inner joins, rows whose transformation or job row is absent are left out.
        /// </summary>
        public static IEnumerable<DTO.ResultLogWithParents> GetAllWithParents()
        {
            List<DTO.ResultLogWithParents> list = new List<DTO.ResultLogWithParents>();
            // Each ResultLog row joins to its Transformation, which joins to its Job; the inner
            // join is kept in parentheses inside the outer one.
            const string sqlCmd = @"SELECT        ResultLog.ID,       ResultLog.TransformationID,       Transformation.TransformationName,       Job.JobName,       ResultLog.DateTime,       ResultLog.Info,       ResultLog.Severity   FROM Job  INNER JOIN (Transformation                       INNER JOIN ResultLog                               ON Transformation.ID = ResultLog.TransformationID)          ON Job.ID = Transformation.JobID";
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                using (DbCommand cmd = dbContext.CreateDbCommand(sqlCmd))
                {
                    try
                    {
                        // The read runs inside a transaction that is committed only after every
                        // row has been read; if anything throws first, Commit is skipped and the
                        // error is wrapped below.
                        cmd.Transaction = dbContext.Connection.BeginTransaction();
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                try
                                {
                                    DTO.ResultLogWithParents resultLogWithParents = ReaderToDto(reader, dbContext);
                                    list.Add(resultLogWithParents);
                                }
                                catch (System.Data.OleDb.OleDbException e)
                                {
                                    // A per-row OleDbException whose message contains "locked" or
                                    // "deleted" drops just that row and reading goes on; any other
                                    // OleDbException is rethrown and then wrapped by the outer
                                    // catch.
                                    if (!e.Message.Contains("locked") && !e.Message.Contains("deleted")) throw;
                                }
                            }
                        }
                        cmd.Transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(ex.Message, ex);
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// Deletes one row by ID; a missing ID affects no rows and raises nothing.
        /// </summary>
        public static void DeleteById(int id)
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                using (DbCommand cmd = dbContext.CreateDbCommand("DELETE FROM ResultLog WHERE [ID] = @par1"))
                {
                    cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, id));

                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(ex.Message, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every ResultLog row.
        /// </summary>
        public static void DeleteAll()
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                using (DbCommand cmd = dbContext.CreateDbCommand("DELETE FROM ResultLog"))
                {
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(ex.Message, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the caller's context and leaves it open, so it can run among other statements on
        /// that connection; idInDb is matched against TransformationID, removing every result row
        /// of that transformation.
        /// </summary>
        internal static void DeleteByTransformationId(int idInDb, DbContext dbContext)
        {

            using (DbCommand cmd = dbContext.CreateDbCommand("DELETE FROM ResultLog WHERE [TransformationID] = @par1"))
            {
                cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, idInDb));
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message, ex);
                }
            }
        }


        /// <summary>
        /// Asks for "TransformationId" while the query returns TransformationID; the lookup
        /// resolves because reader name lookups fall back to a case-insensitive match.
        /// </summary>
        private static DTO.ResultLogWithParents ReaderToDto(DbDataReader reader, DbContext dbContext)
        {
            DTO.ResultLogWithParents dto = new DTO.ResultLogWithParents
            {
                Id = dbContext.GetInt(reader["ID"]),
                JobName = dbContext.GetString(reader["JobName"]),
                TransformationName = dbContext.GetString(reader["TransformationName"]),
                TransformationId = dbContext.GetInt(reader["TransformationId"]),
                DateTime = reader.GetDateTime(reader.GetOrdinal("DateTime")),
                Info = dbContext.GetString(reader["Info"]),
                Severity = dbContext.GetInt(reader["Severity"])
            };
            return dto;
        }

    }


    /// <summary>
    /// Key/value settings in the MainConfiguration table, looked up, updated and deleted by Key
    /// rather than by ID.
    /// </summary>
    [ComVisible(false)]
    public static class MainConfiguration
    {
        /// <summary>
        /// The one secret that encrypts and decrypts the values of rows marked Encrypted.
        /// </summary>
        internal const string ValueSecret = "ENCRYPTION_KEY_PLACEHOLDER";

        /// <summary>
        /// Uses the caller's context and reads no values; it returns true as soon as at least one
        /// row with the key exists.
        /// </summary>
        public static bool KeyExists(string key, DbContext dbContext)
        {
            using (DbCommand cmd = dbContext.CreateDbCommand("SELECT [ID] FROM [MainConfiguration] WHERE [Key] = @par1 "))
            {
                cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.String, false, key));
                try
                {
                    using (DbDataReader reader = cmd.ExecuteReader())
                    {
                        return reader.HasRows;
                    }
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Convenience overload that opens a context just for this lookup.
        /// </summary>
        public static DTO.MainConfiguration GetByKey(string key, string defaultValue = null)
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                return GetByKey(key, dbContext, defaultValue);
            }
        }

        /// <summary>
        /// No catch here, so provider errors surface unwrapped; a missing key throws when
        /// defaultValue is null, otherwise returns an unsaved DTO with Id -1, the requested key,
        /// the default value and Encrypted left at its default.
        /// </summary>
        internal static DTO.MainConfiguration GetByKey(string key, DbContext dbContext, string defaultValue = null)
        {
            using (DbCommand cmd = dbContext.CreateDbCommand("SELECT * FROM [MainConfiguration] WHERE [Key] = @par1 "))
            {
                cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.String, false, key));
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        if (defaultValue == null) throw new ApplicationException("requested configurationkey [" + key + "] not found");
                        return new DTO.MainConfiguration
                        {
                            Id = -1,
                            Key = key,
                            Value = defaultValue,
                        };
                    }

                    // Only the first matching row is mapped; any further rows with the same key
                    // are ignored.
                    return ReaderToDto(reader, dbContext);
                }
            }
        }

        /// <summary>
        /// Stores Value exactly as given; nothing here encrypts it, while ReaderToDto decrypts rows
        /// flagged Encrypted when they are read back.
        /// </summary>
        internal static void Insert(DTO.MainConfiguration dtoMainConfiguration, DbContext dbContext)
        {
            using (DbCommand cmd = dbContext.CreateDbCommand("INSERT INTO MainConfiguration ([Key], [Value], [Encrypted]) VALUES (@par1, @par2, @par3) "))
            {
                cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.String, false, dtoMainConfiguration.Key));
                cmd.Parameters.Add(dbContext.CreateParameter("par2", DbType.String, false, dtoMainConfiguration.Value));
                cmd.Parameters.Add(dbContext.CreateParameter("par3", DbType.Boolean, false, dtoMainConfiguration.Encrypted));

                try
                {
                    cmd.ExecuteNonQuery();
                    // Writes the generated ID back onto the caller's DTO.
                    dtoMainConfiguration.Id = dbContext.GetIdentity();
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Same insert without the Encrypted column, so it works on a MainConfiguration table that
        /// has no such column; ReaderToDto then reports Encrypted as false for those rows.
        /// </summary>
        internal static void Insert06(DTO.MainConfiguration dtoMainConfiguration, DbContext dbContext)
        {
            using (DbCommand cmd = dbContext.CreateDbCommand("INSERT INTO MainConfiguration ([Key], [Value]) VALUES (@par1, @par2) "))
            {
                cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.String, false, dtoMainConfiguration.Key));
                cmd.Parameters.Add(dbContext.CreateParameter("par2", DbType.String, false, dtoMainConfiguration.Value));

                try
                {
                    cmd.ExecuteNonQuery();
                    dtoMainConfiguration.Id = dbContext.GetIdentity();
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message, ex);
                }
            }
        }


        /// <summary>
        /// Convenience overload that opens a context for a single update.
        /// </summary>
        public static void UpdateValue(DTO.MainConfiguration mainConfiguration)
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                UpdateValue(mainConfiguration, dbContext);
            }
        }

        /// <summary>
        /// Matches on Key, so every row with that key gets the new Value while Encrypted is left
        /// unchanged; a key with no rows updates nothing without error.
        /// </summary>
        internal static void UpdateValue(DTO.MainConfiguration mainConfiguration, DbContext dbContext)
        {
            using (DbCommand cmd = dbContext.CreateDbCommand("UPDATE MainConfiguration SET [Value] = @par1 WHERE [Key] = @par2"))
            {
                cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.String, false, mainConfiguration.Value));
                cmd.Parameters.Add(dbContext.CreateParameter("par2", DbType.String, false, mainConfiguration.Key));
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Returns every configuration row, decrypting those flagged Encrypted.
        /// </summary>
        public static List<DTO.MainConfiguration> GetAll()
        {
            List<DTO.MainConfiguration> list = new List<DTO.MainConfiguration>();
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                using (DbCommand cmd = dbContext.CreateDbCommand(@"SELECT * FROM [MainConfiguration]"))
                {
                    try
                    {
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read()) list.Add(ReaderToDto(reader, dbContext));
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(ex.Message, ex);
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// SELECT * yields four columns when the Encrypted column exists; with only ID, Key and
        /// Value, FieldCount is 3 and Encrypted is taken as false.
        /// </summary>
        private static DTO.MainConfiguration ReaderToDto(DbDataReader reader, DbContext dbContext)
        {
            DTO.MainConfiguration dto = new DTO.MainConfiguration
            {
                Id = dbContext.GetInt(reader["ID"]),
                Key = dbContext.GetString(reader["Key"]),
                Value = dbContext.GetString(reader["Value"]),
                Encrypted = reader.FieldCount == 4 ? dbContext.GetBool(reader["Encrypted"]) : false
            };
            // Decrypts only when the row is flagged, its text does not begin with "np$" and it is
            // not blank per IsNullOrBlanc; values that fail any test come back exactly as stored.
            if (dto.Encrypted && !dto.Value.StartsWith("np$") && !dto.Value.IsNullOrBlanc())
            {
                dto.Value = dto.Value.Decrypted(ValueSecret);
            }
            return dto;
        }

        /// <summary>
        /// Removes every row with the key on the caller's context; errors are not wrapped here.
        /// </summary>
        public static void DeleteKey(string key, DbContext dbContext)
        {
            String sqlCmd = "DELETE FROM [MainConfiguration] WHERE [Key]=@par1;";
            using (DbCommand cmd = dbContext.CreateDbCommand(sqlCmd))
            {
                cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.String, false, key));
                cmd.ExecuteNonQuery();
            }
        }

    }


    [ComVisible(false)]
    public partial class DbContext : IDisposable
    {
        /// <summary>
        /// The connection-string entry picked by Init; its Name must parse as a DatabaseType value.
        /// </summary>
        private ConnectionStringSettings _connectionStringSettings;

        /// <summary>
        /// Set to null by Dispose, after which the context cannot run commands.
        /// </summary>
        public DbConnection Connection { get; private set; }


        /// <summary>
        /// Chooses the connection string from the application configuration, then opens the
        /// connection at once, so a constructed context is already open; failures to open are
        /// wrapped in ApplicationException.
        /// </summary>
        public DbContext()
        {
            Init();
            Connection = _dbf.CreateDbConnection();
            Connection.ConnectionString = _connectionStringSettings.ConnectionString;
            try
            {
                Open();
            }
            catch (Exception ex)
            {

                throw new ApplicationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Takes the database type explicitly; a non-blank connectionString replaces the configured
        /// one, otherwise the entry named after the type is used.
        /// </summary>
        public DbContext(DTO.Enums.DatabaseType databaseType, string connectionString = "")
        {
            Init(databaseType, connectionString);
            Connection = _dbf.CreateDbConnection();
            Connection.ConnectionString = _connectionStringSettings.ConnectionString;
            try
            {
                Open();
            }
            catch (Exception ex)
            {

                throw new ApplicationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Picks the first configured connection string whose name parses, ignoring case, as a
        /// DatabaseType; with entries named "Logging" and "mysql", the first fails and the second
        /// resolves to MySql.
        /// </summary>
        private void Init()
        {
            _connectionStringSettings = null;
            _dbf = null;
            ConnectionStringSettingsCollection connectionStringSettingsCollection = ConfigurationManager.ConnectionStrings;
            if (connectionStringSettingsCollection.Count == 0)
                throw new ApplicationException("no connectionstringsettings found in app.config");
            foreach (ConnectionStringSettings connectionStringSettings in connectionStringSettingsCollection)
            {
                DTO.Enums.DatabaseType databaseType;
                if (Enum.TryParse(connectionStringSettings.Name, true, out databaseType))
                {
                    _connectionStringSettings = connectionStringSettings;
                    break;
                }
            }
            if (_connectionStringSettings == null)
                throw new ApplicationException("no valid connectionstringsettings found in app.config");
            // The chosen name is known to parse, so Parse cannot fail here; it yields the value
            // that picks the factory.
            CurrentDatabaseType = (DatabaseType)Enum.Parse(
                typeof(DatabaseType)
                , _connectionStringSettings.Name
                , true
            );
            _dbf = new DatabaseFactory(CurrentDatabaseType);
        }

        /// <summary>
        /// Builds the settings from the type name; a supplied connection string keeps the
        /// configured ProviderName when an entry of that name exists.
        /// </summary>
        private void Init(DTO.Enums.DatabaseType databaseType, string connectionString = "")
        {
            _connectionStringSettings = null;
            _dbf = null;

            ConnectionStringSettings cs;
            try
            {
                // The name indexer returns null rather than throwing when no entry has that name,
                // so a missing entry reaches the checks below as null.
                cs = ConfigurationManager.ConnectionStrings[databaseType.ToString()];
            }
            catch (Exception e)
            {
                throw new ApplicationException("no valid connectionstringsettings found in app.config", e);
            }
            if (!connectionString.IsNullOrBlanc())
            {
                if (cs == null)
                    _connectionStringSettings = new ConnectionStringSettings(databaseType.ToString(), connectionString);
                else
                    _connectionStringSettings = new ConnectionStringSettings(databaseType.ToString(), connectionString, cs.ProviderName);
            }
            else
                _connectionStringSettings = cs;

            CurrentDatabaseType = (DatabaseType)Enum.Parse(
                typeof(DatabaseType)
                , _connectionStringSettings.Name
                , true
            );
            _dbf = new DatabaseFactory(CurrentDatabaseType);

        }

        /// <summary>
        /// Allows three attempts one second apart: the count goes 3→2 and 2→1 with a sleep after
        /// each failure, then 1→0 and the third failure is rethrown, so at most two seconds pass.
        /// </summary>
        private void Open()
        {
            int retryCount = 3;
            while (Connection.State != ConnectionState.Open)
            {
                retryCount--;
                try
                {
                    Connection.Open();
                }
                catch (Exception)
                {
                    if (retryCount <= 0) throw;
                    System.Threading.Thread.Sleep(1000);
                }
            }

        }

        /// <summary>
        /// Safe to call twice, since Connection is set to null and a later call returns at once.
        /// </summary>
        public void Dispose()
        {
            if (Connection == null) return;
            while (Connection.State != ConnectionState.Closed) Connection.Close();
            Connection.Dispose();
            Connection = null;
        }


        /// <summary>
        /// Rewrites the SQL text for the active database before binding the command to this
        /// context's connection; every pattern needs a non-word character on both sides, so a
        /// keyword at the very start or end of the text is left alone, and \s matches exactly one
        /// whitespace character.
        /// </summary>
        internal DbCommand CreateDbCommand(String commandText)
        {
            DbCommand dbCommand = _dbf.CreateDbCommand();
            if (_dbf.DatabaseType == DatabaseType.MySql)
            {
                // Turns every bracket into a backtick, including any inside string literals;
                // "[Key]" becomes "`Key`".
                commandText = commandText.Replace("[", "`").Replace("]", "`");
                commandText = Regex.Replace(commandText, @"(\W)(ALTER\sCOLUMN)(\W)", "$1MODIFY COLUMN$3", RegexOptions.IgnoreCase);
                commandText = Regex.Replace(commandText, @"(\W)(AUTOINCREMENT\sPRIMARY\sKEY)(\W)", "$1int NOT NULL AUTO_INCREMENT PRIMARY KEY$3", RegexOptions.IgnoreCase);
                commandText = Regex.Replace(commandText, @"(\W)(YESNO)(\W)", @"$1TINYINT(4)$3", RegexOptions.IgnoreCase);
                // For example "WHERE [Encrypted] = TRUE " has already become "WHERE `Encrypted` =
                // TRUE " and now becomes "WHERE `Encrypted` > 0 ".
                commandText = Regex.Replace(commandText, @"(\W)(\=\sTRUE)(\W)", @"$1> 0$3", RegexOptions.IgnoreCase);
                commandText = Regex.Replace(commandText, @"(\W)(MEMO)(\W)", @"$1LONGTEXT$3", RegexOptions.IgnoreCase);
            }
            // MS SQL keeps bracket quoting; only the column types and the TRUE comparison are
            // rewritten.
            if (_dbf.DatabaseType == DatabaseType.MsSql)
            {
                commandText = Regex.Replace(commandText, @"(\W)(AUTOINCREMENT\sPRIMARY\sKEY)(\W)", "$1int PRIMARY KEY IDENTITY$3", RegexOptions.IgnoreCase);
                commandText = Regex.Replace(commandText, @"(\W)(YESNO)(\W)", @"$1BIT$3", RegexOptions.IgnoreCase);
                commandText = Regex.Replace(commandText, @"(\W)(\=\sTRUE)(\W)", @"$1= 1$3", RegexOptions.IgnoreCase);
                commandText = Regex.Replace(commandText, @"(\W)(MEMO)(\W)", @"$1NVARCHAR(MAX)$3", RegexOptions.IgnoreCase);
            }
            // No transaction is set here; callers that need one, like GetAllWithParents, assign it
            // themselves.
            dbCommand.CommandText = commandText;
            dbCommand.Connection = Connection;
            return dbCommand;
        }



        /// <summary>
        /// Size, precision and scale are passed as 0 and the source column as empty; isNullable is
        /// forwarded as given.
        /// </summary>
        internal DbParameter CreateParameter(string parameterName, DbType dbType, bool isNullable, object value)
        {
            if (value == null)
                value = DBNull.Value;
            return _dbf.CreateParameter(parameterName, dbType, 0, ParameterDirection.Input, 0, 0, "", DataRowVersion.Current, isNullable, value);
        }
        /// <summary>
        /// Unboxing needs the exact boxed type, so MySQL values must arrive as sbyte and other
        /// non-MS SQL providers must return bool.
        /// </summary>
        internal bool GetBool(object readerItem)
        {
            if (_dbf.DatabaseType == DatabaseType.MySql)
            {
                return ((sbyte)readerItem) != 0;
            }
            if (_dbf.DatabaseType == DatabaseType.MsSql)
            {
                return ((bool?)readerItem).GetValueOrDefault(false);
            }
            return (bool)readerItem;
        }
        /// <summary>
        /// Goes through ToString and DateTime.Parse, so the text is read with the current culture.
        /// </summary>
        internal DateTime? GetDateNullable(object readerItem)
        {
            if (readerItem == null || readerItem is DBNull)
                return null;
            return DateTime.Parse(readerItem.ToString());
        }
        /// <summary>
        /// Works for any boxed number whose text is a whole number, so a decimal 5 becomes "5" and
        /// then 5; DBNull gives "" and int.Parse throws.
        /// </summary>
        internal int GetInt(object readerItem)
        {
            return int.Parse(readerItem.ToString());
        }
        internal int? GetIntNullable(object readerItem)
        {
            if (readerItem == null || readerItem is DBNull)
                return null;
            return int.Parse(readerItem.ToString());
        }
        /// <summary>
        /// DBNull.ToString returns an empty string, so a null column comes back as "" rather than
        /// null.
        /// </summary>
        internal string GetMemo(object readerItem)
        {
            return readerItem.ToString();
        }
        internal string GetString(object readerItem)
        {
            return readerItem.ToString();
        }

        /// <summary>
        /// Returns the last identity generated on this connection, so it must follow the insert on
        /// the same open context.
        /// </summary>
        internal int GetIdentity()
        {
            if (!Connection.State.HasFlag(ConnectionState.Open))
                throw new ApplicationException("connection not open; unable to retrieve identity");
            object idInDb;
            using (DbCommand cmdChild = CreateDbCommand("SELECT @@Identity"))
            {
                // Some providers return the identity as another numeric type (SQL Server returns a
                // decimal), so it is parsed from text below.
                idInDb = cmdChild.ExecuteScalar();
                if (idInDb == null || idInDb == DBNull.Value)
                    throw new ApplicationException("Identity not available");
            }
            int id;
            // A decimal 42 prints as "42" and parses to 42; text that is not a whole number within
            // int range fails here.
            if (!int.TryParse(idInDb.ToString(), out id))
                throw new ApplicationException("Unable to retrieve identity from new database-record");
            return id;
        }
    }
}
