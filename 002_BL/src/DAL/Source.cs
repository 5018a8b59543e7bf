/*
 * Reads and writes rows of the Source table through a DbContext, and maps each row to a
 * DTO.Source, or to a DTO.OAuth2Source when the Kind is OAuth2. Every read goes through
 * ReaderToDto, which picks the DTO type from the Kind column and decodes SourcePath as JSON for
 * the RestApi and OAuth2 kinds or keeps it as a plain path otherwise. ReaderToDto also loads
 * embedded items when childLevel is above zero. Update, Insert and UpdateOAuth2SourceData encode
 * SourcePath the same way, and Save chooses between Update and Insert by first reading the row by
 * id. SaveList saves every source of a transformation and then deletes that transformation's rows
 * whose ids are no longer in its list, while the DbContext-taking methods leave transactions to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using Newtonsoft.Json;

namespace DAL
{
    /// <summary>
    /// This class is a "Data-Access-Layer-Class" and it handles communication with database
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class Source
    {

        #region Public Methods


        /// <summary>
        /// Gets the source by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="childLevel">The child level.</param>
        /// <param name="changeLog">The change log.</param>
        public static DTO.Source GetById(int id, int childLevel, DTO.ChangeDetector changeLog)
        {
            // This overload opens and disposes its own context, so the read uses a separate
            // context from any the caller holds; code that already has a context calls the
            // internal overload instead.
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                // The context stays open until the DTO is fully built, including any embedded
                // items requested by childLevel, because the using block only ends after this call
                // returns.
                return GetById(id, dbContext, childLevel, changeLog);
            }
        }
        /// <summary>
        /// Saves the specified DTO source in database. if the source does not exist yet the record is created
        /// </summary>
        /// <remarks>Database transaction must be handle by call method</remarks>
        public static void Save(DTO.Source dtoSource, DbContext dbContext)
        {
            // An Id of zero or below goes straight to Insert without a query. A positive Id is
            // probed with childLevel 0 and no change log, so no embedded items are loaded for the
            // check. Example: Id 7 with row 7 present leads to Update; if row 7 was deleted
            // meanwhile, Insert runs and the DTO's Id is replaced by the new identity.
            if (dtoSource.Id > 0 && GetById(dtoSource.Id, dbContext, 0, null) != null)
            {
                //Update record
                Update(dtoSource, dbContext);
            }
            else
            {
                //Create new record
                Insert(dtoSource, dbContext);
            }
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Gets the By ID
        /// </summary>
        internal static DTO.Source GetById(int id, DbContext dbContext, int childLevel, DTO.ChangeDetector changeLog)
        {
            // The column list matches the one in GetByTransformationId because both feed
            // ReaderToDto, which reads every column by name; a column dropped here makes
            // ReaderToDto fail when it looks that name up.
            using (DbCommand dbCommand = dbContext.CreateDbCommand("SELECT " +
                "[ID], [TransformationId], [SequenceNumber], [SourceName], [AutoLink],  " +
                "[SourcePath], [Esi], [EsiXpath], [EsiRegexp], [EsiNaming],  " +
                "[AuthenticationEnabled], [UserId], [PassWord], [ProxyEnabled], [ProxyAddress], [ProxyPort], " +
                "[ProxyAuthenticationEnabled], [ProxyUserName], [ProxyPassword], [TimeoutSec], [TimeoutError], " +
                "[LastFetched],  [Server],  [ServerPort],  [Database],  [DatabasePassword],  [Workgroupfile],  " +
                "[DatabaseType],  [TwitterAccountId],  [Kind] " +
                "FROM [Source] WHERE [ID] = @par1"))
            {
                dbCommand.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, id));
                try
                {
                    using (DbDataReader reader = dbCommand.ExecuteReader())
                    {
                        // No matching row returns null instead of throwing; Save relies on that
                        // null to choose Insert.
                        if (!reader.Read())
                        {
                            return null;
                        }
                        // Only the first row is mapped, which is enough because the WHERE clause
                        // filters on the ID column.
                        return ReaderToDto(reader, dbContext, childLevel, changeLog);
                    }
                }
                catch (Exception exception)
                {
                    // Any failure is rethrown as ApplicationException with the original as inner
                    // exception. This includes exceptions raised inside ReaderToDto, such as JSON
                    // errors in SourcePath or failed casts, so callers only need to catch one
                    // exception type.
                    throw new ApplicationException(exception.Message, exception);
                }

            }
        }

        /// <summary>
        /// Updates the specified dto source.
        /// </summary>
        private static void Update(DTO.Source dtoSource, DbContext dbContext)
        {

            // The placeholders run par1 to par28, then par30 and par31, skipping par29. Every
            // placeholder has exactly one CreateParameter call below with the same name, added in
            // the order the placeholders appear, so adding a column needs both the placeholder and
            // its parameter.
            using (DbCommand dbCommand = dbContext.CreateDbCommand("UPDATE Source SET " +
                "[TransformationId] = @par1, [SequenceNumber] = @par2, [SourceName] = @par3, [AutoLink] = @par4, " +
                "[SourcePath] = @par5, [Esi] = @par6,[EsiXpath] = @par7,[EsiRegexp] = @par8,[EsiNaming] = @par9, " +
                "[AuthenticationEnabled] = @par10, [UserId] = @par11, [PassWord] = @par12, [ProxyEnabled] = @par13, [ProxyAddress] = @par14, " +
                "[ProxyPort] = @par15, [ProxyAuthenticationEnabled] = @par16, [ProxyUserName] = @par17, [ProxyPassword] = @par18, [TimeoutSec] = @par19, " +
                "[TimeoutError] = @par20, [LastFetched] = @par21, [Server] = @par22, [ServerPort] = @par23, " +
                "[Database] = @par24, [DatabasePassword] = @par25, [Workgroupfile] = @par26, [DatabaseType] = @par27, [TwitterAccountId] = @par28, [Kind] = @par30 " +
                "WHERE [ID] = @par31;"))
            {
                dbCommand.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, dtoSource.TransformationId));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par2", DbType.Int32, false, dtoSource.SequenceNumber));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par3", DbType.String, false, dtoSource.SourceName));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par4", DbType.Boolean, false, dtoSource.AutoLink));


                // SourcePath stores one of three things: the JSON of RestApiData for RestApi, the
                // JSON of OAuth2SourceData for OAuth2, and the raw path for every other kind.
                // ReaderToDto reverses the same three cases, so a new kind needs matching changes
                // on both sides.
                if (dtoSource.Kind == DTO.SourceKind.RestApi)
                {
                    // Json.NET serializes a null RestApiData to the text "null", and that text
                    // deserializes back to null, which is why ReaderToDto checks the result for
                    // null.
                    string restApiJson = JsonConvert.SerializeObject(dtoSource.RestApiData);
                    dbCommand.Parameters.Add(dbContext.CreateParameter("par5", DbType.String, true, restApiJson));
                }
                else if (dtoSource.Kind == DTO.SourceKind.OAuth2)
                {

                    
                    // The type test matches only when the object was built as OAuth2Source, which
                    // ReaderToDto does for every row whose Kind is OAuth2.
                    if (dtoSource is DTO.OAuth2Source s)
                    {
                        string oauth2SourceDataJson = JsonConvert.SerializeObject(s.OAuth2SourceData);
                        dbCommand.Parameters.Add(dbContext.CreateParameter("par5", DbType.String, true, oauth2SourceDataJson));
                    }
                }
                else
                {
                    dbCommand.Parameters.Add(dbContext.CreateParameter("par5", DbType.String, true, dtoSource.SourcePath));
                }

                dbCommand.Parameters.Add(dbContext.CreateParameter("par6", DbType.Boolean, true, dtoSource.Esi));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par7", DbType.String, true, dtoSource.EsiXpath));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par8", DbType.String, true, dtoSource.EsiRegexp));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par9", DbType.String, true, dtoSource.EsiNaming));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par10", DbType.Boolean, false, dtoSource.AuthenticationEnabled));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par11", DbType.String, true, dtoSource.UserId));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par12", DbType.String, true, dtoSource.PassWord));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par13", DbType.Boolean, false, dtoSource.ProxyEnabled));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par14", DbType.String, true, dtoSource.ProxyAddress));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par15", DbType.Int32, true, dtoSource.ProxyPort));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par16", DbType.Boolean, false, dtoSource.ProxyAuthenticationEnabled));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par17", DbType.String, true, dtoSource.ProxyUserName));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par18", DbType.String, true, dtoSource.ProxyPassword));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par19", DbType.Int32, true, dtoSource.TimeoutSec));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par20", DbType.Boolean, true, dtoSource.TimeoutError));

                // LastFetched is nullable; ReaderToDto turns a NULL column back into null.
                dbCommand.Parameters.Add(dbContext.CreateParameter("par21", DbType.DateTime, true, dtoSource.LastFetched));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par22", DbType.String, true, dtoSource.Server));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par23", DbType.Int32, true, dtoSource.ServerPort));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par24", DbType.String, true, dtoSource.Database));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par25", DbType.String, true, dtoSource.DatabasePassword));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par26", DbType.String, true, dtoSource.Workgroupfile));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par27", DbType.String, true, dtoSource.DatabaseType));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par28", DbType.Int32, true, dtoSource.TwitterAccountId));

                // Kind is bound as DbType.String. ReaderToDto casts the stored value to string and
                // converts it with SourceKindConvertor, and it maps NULL to Legacy.
                dbCommand.Parameters.Add(dbContext.CreateParameter("par30", DbType.String, true, dtoSource.Kind));


                // par31 is added last, matching its position in the WHERE clause after the SET
                // list.
                dbCommand.Parameters.Add(dbContext.CreateParameter("par31", DbType.Int32, false, dtoSource.Id));
                try
                {
                    // The affected row count is not checked; Save confirmed the row existed just
                    // before this call.
                    dbCommand.ExecuteNonQuery();
                }
                catch (Exception exception)
                {
                    throw new ApplicationException(exception.Message, exception);
                }
            }
            // Runs on the same context after the update command has been disposed. It passes this
            // source's id to EmbeddedItem.DeleteBySourceId. Only the update path makes this call;
            // Insert does not.
            EmbeddedItem.DeleteBySourceId(dtoSource.Id, dbContext);
        }


        /// <summary>
        /// Updates the oAuth2 source data.
        /// </summary>
        public static void UpdateOAuth2SourceData(DTO.Source dtoSource, DbContext dbContext)
        {

            // Only the SourcePath column is rewritten, so the other columns stay as stored and no
            // EmbeddedItem call is made, unlike Update.
            using (DbCommand dbCommand = dbContext.CreateDbCommand("UPDATE Source SET " +
                "[SourcePath] = @par1 " +
                "WHERE [ID] = @par2;"))
            {

                // Encodes the payload the same way as Update and Insert. Unlike SaveList, nothing
                // here clears the RestApi access token, so RestApiData is serialized with whatever
                // AccessToken it currently holds.
                if (dtoSource.Kind == DTO.SourceKind.RestApi)
                {
                    string restApiJson = JsonConvert.SerializeObject(dtoSource.RestApiData);
                    dbCommand.Parameters.Add(dbContext.CreateParameter("par1", DbType.String, true, restApiJson));
                }
                else if (dtoSource.Kind == DTO.SourceKind.OAuth2)
                {
           
                    if (dtoSource is DTO.OAuth2Source s)
                    {
                        string oauth2SourceDataJson = JsonConvert.SerializeObject(s.OAuth2SourceData);
                        dbCommand.Parameters.Add(dbContext.CreateParameter("par1", DbType.String, true, oauth2SourceDataJson));
                    }
                }

                // The id is bound as par2 to match the WHERE clause.
                dbCommand.Parameters.Add(dbContext.CreateParameter("par2", DbType.Int32, false, dtoSource.Id));
                
                try
                {
                    // An id with no row updates nothing and raises no error.
                    dbCommand.ExecuteNonQuery();
                }
                catch (Exception exception)
                {
                    // Wrapped like the other commands so callers see ApplicationException with the
                    // provider exception inside.
                    throw new ApplicationException(exception.Message, exception);
                }
            }
        }

        /// <summary>
        /// Inserts the specified dto source.
        /// </summary>
        private static void Insert(DTO.Source dtoSource, DbContext dbContext)
        {

            // ID is not in the column list, so the database assigns it; the placeholders skip
            // par29 in the same way as Update.
            using (DbCommand dbCommand = dbContext.CreateDbCommand("INSERT INTO Source ([TransformationId], [SequenceNumber], [SourceName], " +
                "[AutoLink], [SourcePath], [Esi],[EsiXpath],[EsiRegexp],[EsiNaming],[AuthenticationEnabled], [UserId], [PassWord], [ProxyEnabled], " +
                "[ProxyAddress], [ProxyPort], [ProxyAuthenticationEnabled], [ProxyUserName], [ProxyPassword], [TimeoutSec], [TimeoutError], " +
                "[LastFetched], [Server], [ServerPort], [Database], [DatabasePassword], [Workgroupfile], [DatabaseType], [TwitterAccountId], [Kind]) " +
                "VALUES (@par1, @par2, @par3, @par4, @par5, @par6, @par7, @par8, @par9, @par10, @par11, @par12, @par13, @par14, @par15, @par16, @par17, @par18, @par19, @par20, @par21, @par22, @par23, @par24, @par25, @par26, @par27, @par28, @par30) "))
            {
                // Parameters are added in the same order and with the same names as in Update,
                // minus the trailing id.
                dbCommand.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, dtoSource.TransformationId));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par2", DbType.Int32, false, dtoSource.SequenceNumber));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par3", DbType.String, false, dtoSource.SourceName));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par4", DbType.Boolean, false, dtoSource.AutoLink));

                // Same three-way SourcePath encoding as Update; ReaderToDto depends on the two
                // staying identical.
                if (dtoSource.Kind == DTO.SourceKind.RestApi)
                {
                    string restApiJson = JsonConvert.SerializeObject(dtoSource.RestApiData);
                    dbCommand.Parameters.Add(dbContext.CreateParameter("par5", DbType.String, true, restApiJson));
                }
                else if (dtoSource.Kind == DTO.SourceKind.OAuth2)
                {
                   
                    if (dtoSource is DTO.OAuth2Source s)
                    {
                        string oauth2SourceDataJson = JsonConvert.SerializeObject(s.OAuth2SourceData);
                        dbCommand.Parameters.Add(dbContext.CreateParameter("par5", DbType.String, true, oauth2SourceDataJson));
                    }
                }
                else
                {
                    dbCommand.Parameters.Add(dbContext.CreateParameter("par5", DbType.String, true, dtoSource.SourcePath));
                }

                dbCommand.Parameters.Add(dbContext.CreateParameter("par6", DbType.Boolean, true, dtoSource.Esi));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par7", DbType.String, true, dtoSource.EsiXpath));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par8", DbType.String, true, dtoSource.EsiRegexp));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par9", DbType.String, true, dtoSource.EsiNaming));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par10", DbType.Boolean, false, dtoSource.AuthenticationEnabled));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par11", DbType.String, true, dtoSource.UserId));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par12", DbType.String, true, dtoSource.PassWord));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par13", DbType.Boolean, false, dtoSource.ProxyEnabled));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par14", DbType.String, true, dtoSource.ProxyAddress));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par15", DbType.Int32, true, dtoSource.ProxyPort));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par16", DbType.Boolean, false, dtoSource.ProxyAuthenticationEnabled));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par17", DbType.String, true, dtoSource.ProxyUserName));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par18", DbType.String, true, dtoSource.ProxyPassword));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par19", DbType.Int32, true, dtoSource.TimeoutSec));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par20", DbType.Boolean, true, dtoSource.TimeoutError));

                
                dbCommand.Parameters.Add(dbContext.CreateParameter("par21", DbType.DateTime, true, dtoSource.LastFetched));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par22", DbType.String, true, dtoSource.Server));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par23", DbType.Int32, true, dtoSource.ServerPort));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par24", DbType.String, true, dtoSource.Database));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par25", DbType.String, true, dtoSource.DatabasePassword));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par26", DbType.String, true, dtoSource.Workgroupfile));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par27", DbType.String, true, dtoSource.DatabaseType));
                dbCommand.Parameters.Add(dbContext.CreateParameter("par28", DbType.Int32, true, dtoSource.TwitterAccountId));

                // Kind is stored with the row so that ReaderToDto can later choose between
                // OAuth2Source and Source.
                dbCommand.Parameters.Add(dbContext.CreateParameter("par30", DbType.String, true, dtoSource.Kind));


                try
                {
                    dbCommand.ExecuteNonQuery();
                    // The new identity is read right after the insert on the same context and
                    // written back into the DTO. SaveList depends on this: a new source keeps its
                    // identity in the NOT IN list, so the cleanup delete does not remove the row
                    // that was just inserted.
                    dtoSource.Id = (dbContext.GetIdentity());
                }
                catch (Exception exception)
                {
                    // A failure in either the insert or the identity read surfaces as
                    // ApplicationException, and Id is left unchanged in that case.
                    throw new ApplicationException(exception.Message, exception);
                }
            }
        }


        /// <summary>
        /// Delete sources by transformation ID
        /// </summary>
        /// <param name="transformationId">The id.</param>
        /// <param name="dbContext">The database context.</param>
        /// <remarks>
        /// Database-transaction must be handled by caller.
        /// </remarks>
        public static void DeleteByTransformationId(int transformationId, DbContext dbContext)
        {
            //Create comand and DbInterface-parameters and execute
            using (DbCommand dbCommand = dbContext.CreateDbCommand("DELETE FROM [Source] WHERE [Source].[TransformationID] = @par1"))
            {
                // Removes every Source row of the transformation in one statement; this method
                // makes no EmbeddedItem call.
                dbCommand.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, transformationId));
                try
                {
                    dbCommand.ExecuteNonQuery();
                }
                catch (Exception exception)
                {
                    throw new ApplicationException(exception.Message, exception);
                }
            }

        }


        /// <summary>
        /// Gets the source list by transformation id.
        /// </summary>
        /// <param name="transformationId">The transformation id.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="childLevel">The child level.</param>
        /// <param name="changeLog">The change log.</param>
        /// <returns></returns>
        internal static List<DTO.Source> GetByTransformationId(int transformationId, DbContext dbContext, int childLevel, DTO.ChangeDetector changeLog)
        {
            // The list starts empty, so a transformation without sources returns an empty list
            // rather than null.
            List<DTO.Source> sourceList = new List<DTO.Source>();

            // Results are ordered by SequenceNumber, so list order follows that column;
            // ReaderToDto gets the same column set as GetById.
            using (DbCommand dbCommand = dbContext.CreateDbCommand("SELECT " +
                "[ID], [TransformationId], [SequenceNumber], [SourceName], [AutoLink], [SourcePath], [Esi], [EsiXpath], [EsiRegexp], [EsiNaming], " +
                "[AuthenticationEnabled], [UserId], [PassWord], [ProxyEnabled], [ProxyAddress], [ProxyPort], " +
                "[ProxyAuthenticationEnabled], [ProxyUserName], [ProxyPassword], [TimeoutSec], [TimeoutError], " +
                "[LastFetched],  [Server],  [ServerPort],  [Database],  [DatabasePassword],  [Workgroupfile],  " +
                "[DatabaseType],  [TwitterAccountId],  [Kind] " +
                "FROM [Source] " +
                " WHERE [TransformationId] = @par1 " +
                " ORDER BY [SequenceNumber]"))
            {
                dbCommand.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, transformationId));
                try
                {
                    // Any failure from the reader or from mapping a row is caught and wrapped
                    // below, so a partly filled list is never returned.
                    using (DbDataReader reader = dbCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Each row is mapped with the same childLevel and change log, so
                            // embedded items are loaded once per source when childLevel is above
                            // zero.
                            sourceList.Add(ReaderToDto(reader, dbContext, childLevel, changeLog));
                        }

                        return sourceList;
                    }
                }
                catch (Exception exception)
                {
                    throw new ApplicationException(exception.Message, exception);
                }
            }

        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Reads the database reader to dto.
        /// </summary>
        private static DTO.Source ReaderToDto(DbDataReader reader, DbContext dbContext, int childLevel, DTO.ChangeDetector changeLog)
        {
            // A NULL Kind becomes Legacy. Any other value is cast to string, which throws if the
            // provider returns a non-string type for that column, and then converted to the enum.
            DTO.SourceKind kind = reader.IsDBNull(reader.GetOrdinal("Kind")) ? DTO.SourceKind.Legacy : DTO.SourceKindConvertor.ConvertToEnum((string)reader["Kind"]);
            DTO.Source dtoSource;
            // NOTE: we need oauth source for sourcekind oauth2, but there were previous decisions not to store any oauth data
            // with regular sources, so for the time being we'll have both AccessToken and OAuth2AccessToken, breaking single responsibility principle 
            if (kind == DTO.SourceKind.OAuth2)
            {
                // The OAuth2Source subtype is created here so that the type tests in Update,
                // Insert and UpdateOAuth2SourceData succeed later for this row.
                dtoSource = new DTO.OAuth2Source(changeLog);
            }
            else
            {
                dtoSource = new DTO.Source(changeLog);
            }

            // Kind is set before SourcePath is decoded, because the decoding branch below tests
            // dtoSource.Kind.
            dtoSource.Kind = kind;
          
            dtoSource.Id = dbContext.GetInt(reader["ID"]);
            dtoSource.TransformationId = dbContext.GetInt(reader["TransformationId"]);
            dtoSource.SequenceNumber = dbContext.GetInt(reader["SequenceNumber"]);
            dtoSource.SourceName = dbContext.GetString(reader["SourceName"]);
            dtoSource.AutoLink = dbContext.GetBool(reader["AutoLink"]);

            dtoSource.Esi = dbContext.GetBool(reader["Esi"]);
            dtoSource.EsiXpath = dbContext.GetString(reader["EsiXpath"]);
            dtoSource.EsiRegexp = dbContext.GetString(reader["EsiRegexp"]);
            dtoSource.EsiNaming = dbContext.GetString(reader["EsiNaming"]);

            dtoSource.AuthenticationEnabled = dbContext.GetBool(reader["AuthenticationEnabled"]);
            dtoSource.UserId = dbContext.GetString(reader["UserId"]);
            dtoSource.PassWord = dbContext.GetString(reader["PassWord"]);
            dtoSource.ProxyEnabled = dbContext.GetBool(reader["ProxyEnabled"]);
            dtoSource.ProxyAddress = dbContext.GetString(reader["ProxyAddress"]);
            // Nullable columns are checked with IsDBNull first, so NULL becomes null instead of a
            // failed cast. The unboxing cast to int? still needs the provider to return a boxed
            // Int32; a boxed long would throw.
            dtoSource.ProxyPort = !reader.IsDBNull(reader.GetOrdinal("ProxyPort")) ? ((int?)reader["ProxyPort"]) : null;
            dtoSource.ProxyAuthenticationEnabled = dbContext.GetBool(reader["ProxyAuthenticationEnabled"]);
            dtoSource.ProxyUserName = dbContext.GetString(reader["ProxyUserName"]);
            dtoSource.ProxyPassword = dbContext.GetString(reader["ProxyPassword"]);
            dtoSource.TimeoutSec = dbContext.GetInt(reader["TimeoutSec"]);
            dtoSource.TimeoutError = dbContext.GetBool(reader["TimeoutError"]);
            // Same NULL handling for LastFetched, which needs the provider to return a boxed
            // DateTime.
            dtoSource.LastFetched = !reader.IsDBNull(reader.GetOrdinal("LastFetched")) ? ((DateTime?)reader["LastFetched"]) : null;
            dtoSource.Server = dbContext.GetString(reader["Server"]);
            dtoSource.ServerPort = !reader.IsDBNull(reader.GetOrdinal("ServerPort")) ? ((int?)reader["ServerPort"]) : null;
            dtoSource.Database = dbContext.GetString(reader["Database"]);
            dtoSource.DatabasePassword = dbContext.GetString(reader["DatabasePassword"]);
            dtoSource.Workgroupfile = dbContext.GetString(reader["Workgroupfile"]);
            dtoSource.DatabaseType = dbContext.GetString(reader["DatabaseType"]);
            dtoSource.TwitterAccountId = !reader.IsDBNull(reader.GetOrdinal("TwitterAccountId")) ? ((int?)reader["TwitterAccountId"]) : null;

            // SourcePath is read after Kind is known, because its meaning depends on the kind.
            string sourcePath = dbContext.GetString(reader["SourcePath"]);
            if (dtoSource.Kind == DTO.SourceKind.RestApi)
            {
                // A stored "null" deserializes to null, and the check below then leaves
                // RestApiData unset.
                DTO.RestApiData restApiData = JsonConvert.DeserializeObject<DTO.RestApiData>(sourcePath);
                if (restApiData != null)
                {
                        // The restored object and its nested Oauth2Data are given the source's
                        // DataChangedDetector, so changes made inside them are tracked with the
                        // parent source.
                        restApiData.DataChangedDetector = dtoSource.DataChangedDetector;
                        restApiData.Oauth2Data.DataChangedDetector = dtoSource.DataChangedDetector;
                        dtoSource.RestApiData = restApiData;
                }
                
            }
            else if (dtoSource.Kind == DTO.SourceKind.OAuth2)
            {
              
                if (dtoSource is DTO.OAuth2Source dto)
                {
                    // The OAuth2 payload is deserialized and linked to the same
                    // DataChangedDetector as the RestApi case, and is then attached to the
                    // OAuth2Source.
                    DTO.OAuth2SourceData oauth2SourceData = JsonConvert.DeserializeObject<DTO.OAuth2SourceData>(sourcePath);
                    oauth2SourceData.DataChangedDetector = dtoSource.DataChangedDetector;
                    oauth2SourceData.Oauth2Data.DataChangedDetector = dtoSource.DataChangedDetector;
                    dto.OAuth2SourceData = oauth2SourceData;         
                }
            }
            else
            { 
                // For every other kind, including Legacy, the column is used as a plain path.
                dtoSource.SourcePath = sourcePath;
            }

            // childLevel counts how many levels of children to load. Example: 2 loads embedded
            // items with level 1, letting them load one further level; 0 loads none, which is what
            // Save's existence check uses.
            if (childLevel > 0)
            {
                // When the context reports a MySql or MsSql database, the overload without a
                // context is called; for any other database type the current context is passed on.
                if (dbContext.CurrentDatabaseType == Cylerio.CommonLibrary.Database.DatabaseType.MySql || dbContext.CurrentDatabaseType == Cylerio.CommonLibrary.Database.DatabaseType.MsSql)
                {
                    dtoSource.EmbeddedItems = EmbeddedItem.GetBySourceId(dtoSource.Id, childLevel - 1);
                }
                else
                {
                    dtoSource.EmbeddedItems = EmbeddedItem.GetBySourceId(dtoSource.Id, dbContext, childLevel - 1);
                }
            }
            return dtoSource;
        }


        /// <summary>
        /// One static lock object serves every SaveList call in the process, so only one SaveList
        /// runs at a time, whatever transformation or context is involved.
        /// </summary>
        private static readonly object DummyObjectForLocking = new object();
        internal static void SaveList(DTO.Transformation dtoTransformation, DbContext dbContext)
        {
            lock (DummyObjectForLocking)
            {
                //Save Sources
                foreach (DTO.Source source in dtoTransformation.Sources)
                {
                    // Each source is stamped with the transformation's id before saving, so a
                    // source taken from another transformation is stored under this one.
                    source.TransformationId = dtoTransformation.Id;
                    //We don't want to save the (expired) access token to the database
                    if (source.Kind == DTO.SourceKind.RestApi && source.RestApiData != null && source.RestApiData.OAuth2Enabled && source.RestApiData.Oauth2Data != null)
                    {
                        // The token is cleared on the live DTO, not just in the stored JSON, so
                        // callers see AccessToken as null after SaveList.
                        source.RestApiData.Oauth2Data.AccessToken = null;
                    }
                    // Save may insert and assign new ids, so every save has to finish before the
                    // id list for the delete is built.
                    Save(source, dbContext);
                }

                //Delete unused rows
                string commandString = "DELETE FROM [Source] WHERE [TransformationID] = " + dtoTransformation.Id.ToString() +
                    " AND [ID] NOT IN (";

                // Example: transformation 5 holding sources 3 and 8 gives DELETE FROM [Source]
                // WHERE [TransformationID] = 5 AND [ID] NOT IN (3, 8, 0). The trailing 0 closes
                // the comma list and keeps it valid for an empty list, which then deletes every
                // row of the transformation.
                StringBuilder builder = new StringBuilder(commandString);
                foreach (DTO.Source source2 in dtoTransformation.Sources)
                {
                    builder.Append(source2.Id.ToString() + ", ");
                }
                builder.Append("0)");

                using (DbCommand dbCommand = dbContext.CreateDbCommand(builder.ToString()))
                {
                    try
                    {
                        // Deletes only Source rows; this method makes no EmbeddedItem call for the
                        // rows it removes.
                        dbCommand.ExecuteNonQuery();
                    }
                    catch (Exception exception)
                    {
                        // Wrapped like the other commands. The lock is released as the exception
                        // leaves the lock block, and the saves already done stay part of the
                        // caller's unit of work.
                        throw new ApplicationException(exception.Message, exception);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Resets the twitter account.
        /// </summary>
        /// <param name="twitterAccount">The twitter account.</param>
        public static void ResetTwitterAccount(DTO.TwitterAccount twitterAccount)
        {
            // Opens its own context. Jobs linked to the account are disabled first, and then the
            // account is unlinked from every Source row; both steps run on this context.
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                // Disable jobs linked to twitteraccount
                DAL.Job.DisableJobsByTwitterAccount(twitterAccount, dbContext);

                // Remove twitter relation
                using (DbCommand dbCommand = dbContext.CreateDbCommand(@"UPDATE Source
                    SET TwitterAccountID = NULL
                    WHERE TwitterAccountID = @par1"))
                {
                    // The account's Id selects every source pointing to it; sources with other or
                    // no accounts are left unchanged.
                    dbCommand.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, twitterAccount.Id));
                    try
                    {
                        // Zero matching sources is not an error; the statement just updates
                        // nothing.
                        dbCommand.ExecuteNonQuery();
                    }
                    catch (Exception exception)
                    {
                        throw new ApplicationException(exception.Message, exception);
                    }
                }
            }
        }
    }
}
