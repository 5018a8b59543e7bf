using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Extensions;


namespace BL
{
    [ComVisible(false)]
    public partial class ResultStore : IDisposable
    {
        #region ctor

        /// <summary>
        /// Initializes new instance and prepares the database connection
        /// </summary>
        /// <param name="transformation">the transformation to use for the connection</param>
        public ResultStore(DTO.Transformation transformation)
        {
            // Any non-empty validation message rejects the transformation before any filter is
            // read.
            string validation = Transformations.Twitter2Database.Validate(transformation);
            if (!string.IsNullOrWhiteSpace(validation))
            {
                throw new ArgumentException("invalid transformation", "transformation");
            }

            DTO.Filter dbConnectionFilter = transformation.Filters.Find((f => f.FilterDefNameAsEnum == DTO.Enums.FilterDefName.DbConnection));
            DTO.Enums.DatabaseType dbType = Common.GetEnumFromDescription<DTO.Enums.DatabaseType>(dbConnectionFilter.GetPropertyByEnum(DTO.Enums.PropertyDefName.XdDbType).PropertyValue);
            string server = dbConnectionFilter.GetPropertyByEnum(DTO.Enums.PropertyDefName.XdServer).PropertyValue;
            string port = dbConnectionFilter.GetPropertyByEnum(DTO.Enums.PropertyDefName.XdServerPort).PropertyValue;
            string database = dbConnectionFilter.GetPropertyByEnum(DTO.Enums.PropertyDefName.XdDatabase).PropertyValue;
            string dbPassword = dbConnectionFilter.GetPropertyByEnum(DTO.Enums.PropertyDefName.XdDbPassword).PropertyValue;
            string workgroupFile = dbConnectionFilter.GetPropertyByEnum(DTO.Enums.PropertyDefName.XdWorkgroupFile).PropertyValue;
            string userid = dbConnectionFilter.GetPropertyByEnum(DTO.Enums.PropertyDefName.XdUserId).PropertyValue;
            string password = dbConnectionFilter.GetPropertyByEnum(DTO.Enums.PropertyDefName.XdPassword).PropertyValue;

            DTO.Filter tableFilter = transformation.Filters.Find((f => f.FilterDefNameAsEnum == DTO.Enums.FilterDefName.TdTable));
            _idElement = tableFilter.GetPropertyByEnum(DTO.Enums.PropertyDefName.XdIdElement).PropertyValue;
            // The id element may be written as a placeholder such as "<id_str>". The angle
            // brackets are stripped so it compares with plain XML element names.
            _idElement = Regex.Replace(_idElement, @"^\<", "");
            _idElement = Regex.Replace(_idElement, @"\>$", "");
            _idField = tableFilter.GetPropertyByEnum(DTO.Enums.PropertyDefName.XdIdColumn).PropertyValue;
            // The brackets are stripped, e.g. "[TweetId]" becomes "TweetId". The database-specific
            // delimiters are added again when the duplicate check is built.
            _idField = Regex.Replace(_idField, @"^\[", "");
            _idField = Regex.Replace(_idField, @"\]$", "");
            _idDatatype = tableFilter.GetPropertyByEnum(DTO.Enums.PropertyDefName.XdIdDatatype).PropertyValue;

            DTO.Filter insertFilter = transformation.Filters.Find((f => f.FilterDefNameAsEnum == DTO.Enums.FilterDefName.TdInsertQuery));
            _insertQuery = insertFilter.GetPropertyByEnum(DTO.Enums.PropertyDefName.TdInsertQuery).PropertyValue;

            string connectionString;
            switch (dbType)
            {
                case DTO.Enums.DatabaseType.Access:
                case DTO.Enums.DatabaseType.Access2007:
                    // Access uses the Jet 4.0 OLE DB provider, and Access2007 uses ACE 12.0.
                    _npDatabaseType = dbType == DTO.Enums.DatabaseType.Access ? DatabaseType.Jet4xOleDb : DatabaseType.Ace12OleDb;
                    if (_npDatabaseType == DatabaseType.Jet4xOleDb)
                    {
                        connectionString = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + database + ";";
                    }
                    else
                    {
                        connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data source=" + database + ";";
                    }

                    // A database password is appended only when one is configured.
                    if (!dbPassword.IsNullOrBlanc())
                    {
                        connectionString += "Jet OLEDB:Database Password=" + dbPassword + ";";
                    }

                    if (!workgroupFile.IsNullOrBlanc())
                    {
                        //When using windows based authentication the workgroupfile needs to be specified
                        connectionString += "Jet OLEDB:System database=" + workgroupFile + ";";
                        
                        //Username and password required for usage of windows based authentication or file-level security-users
                        connectionString += "User Id=" + userid + ";";
                        connectionString += "Password=" + password + ";";
                    }

                    break;
                case DTO.Enums.DatabaseType.MsSql:
                    _npDatabaseType = DatabaseType.MsSql;
                    connectionString = "Server=" + server + ";Initial Catalog=" + database + ";User Id=" + userid + ";Password=" + password + ";";
                    // With no user id, Windows integrated security is requested.
                    if (userid.IsNullOrBlanc())
                    {
                        connectionString += "Integrated Security=SSPI;Persist Security Info=False;";
                    }
                    break;
                case DTO.Enums.DatabaseType.MySql:
                    _npDatabaseType = DatabaseType.MySql;
                    connectionString = "Server=" + server + ";Database=" + database + ";Uid=" + userid + ";Pwd=" + password + ";";
                    // Port is appended only when it parses as an integer. Otherwise no Port key is
                    // written.
                    if (int.TryParse(port, out int iPort))
                    {
                        connectionString += "Port=" + port + ";";
                    }
                    break;
                default:
                    throw new ArgumentException("Invalid databasetype in transformation");
            }

            _dbf = new DatabaseFactory(_npDatabaseType);
            _dbConnection = _dbf.CreateDbConnection();
            _dbConnection.ConnectionString = connectionString;
            // The table name is the first word after INSERT INTO, skipping surrounding non-word
            // characters. For example, "INSERT INTO [Tweets] (a) VALUES (<a>)" gives "Tweets". An
            // empty match aborts construction.
            _tableName = Regex.Match(_insertQuery, @"INSERT INTO [\W]*([\w]+)[\W]*\s.+", RegexOptions.IgnoreCase).Groups[1].Value;
            if (string.IsNullOrWhiteSpace(_tableName))
            {
                throw new ApplicationException("Table name couldn't be extracted from the insert query");
            }
        }

        /// <summary>
        /// Closes connection
        /// </summary>
        public void Close()
        {
            if (_dbConnection != null && _dbConnection.State != ConnectionState.Closed)
            {
                _dbConnection.Close();
            }
        }

        /// <summary>
        /// Writes given JsonObject as resultset in the internal database using the internal insertquery
        /// </summary>
        /// <param name="jsonObject">resultset to store</param>
        /// <returns>error description (empty = no error)</returns>
        public string Write(CalvoMex.ApiStream.JSONObject jsonObject, CancellationToken token)
        {
            // Collects error text. An empty result means the record was inserted or was already
            // present.
            StringBuilder errorBuilder = new StringBuilder();

            try
            {
                token.ThrowIfCancellationRequested();

                // Each direct child of the root element is one field of the record.
                System.Xml.XmlDocument xmlDocument = CalvoMex.Utils.JsonToXml(jsonObject, "root");

                // The shared connection is locked so that parameter building, the duplicate check
                // and the insert for one record never interleave with another thread's.
                lock (_dbConnection)
                {
                    using (var dbCommand = _dbConnection.CreateCommand())
                    {
                        string idValue = "";

                        string query = Regex.Replace(_insertQuery, @";$", "");


                        // Each "<name>" placeholder in the query becomes @parN, numbered in
                        // document order. For example, "VALUES ('<text>', <id>)" becomes "VALUES
                        // (@par1, @par2)" when text comes first.
                        foreach (System.Xml.XmlNode element in xmlDocument.GetElementsByTagName("root")[0].ChildNodes)
                        {
                            token.ThrowIfCancellationRequested();

                            // The comparison ignores case. If no element matches, idValue stays
                            // empty and the duplicate check searches for that empty id.
                            if (element.Name.Equals(_idElement, StringComparison.InvariantCultureIgnoreCase))
                            {
                                idValue = element.InnerXml;
                            }

                            string searchFor = @"\<" + element.Name + @"\>";
                            if (Regex.IsMatch(query, searchFor, RegexOptions.IgnoreCase))
                            {
                                // Numbering comes from the current parameter count, so element and
                                // attribute parameters share one unique sequence.
                                var newParameterName = "par" + (dbCommand.Parameters.Count + 1);
                                var newParameterValue = element.InnerXml;
                                var newParameterType = DAL.Common.GuessDbType(query, element.Name, newParameterValue);
                                dbCommand.Parameters.Add(_dbf.CreateParameter(newParameterName, newParameterType, 0, ParameterDirection.Input, 0, 0, "", DataRowVersion.Current, true, newParameterValue));

                                query = Regex.Replace(query, searchFor, "@" + newParameterName, RegexOptions.IgnoreCase);
                                // A placeholder written inside quotes is unquoted so it is bound
                                // as a parameter rather than inserted as literal text.
                                query = Regex.Replace(query, @"\'\@" + newParameterName + @"\'", "@" + newParameterName);
                            }

                            foreach (System.Xml.XmlAttribute attribute in element.Attributes)
                            {
                                token.ThrowIfCancellationRequested();

                                // Attributes are addressed as "element@attribute", e.g.
                                // "<user@id>" in the query or "user@id" as the id element.
                                if ((element.Name + "@" + attribute.Name).Equals(_idElement, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    idValue = attribute.Value;
                                }

                                searchFor = @"\<" + element.Name + @"\@" + attribute.Name + @"\>";
                                if (Regex.IsMatch(query, searchFor, RegexOptions.IgnoreCase))
                                {
                                    var newParameterName = "par" + (dbCommand.Parameters.Count + 1);
                                    var newParameterValue = attribute.Value;
                                    var newParameterType = DAL.Common.GuessDbType(query, element.Name + "@" + attribute.Name, newParameterValue);
                                    dbCommand.Parameters.Add(_dbf.CreateParameter(newParameterName, newParameterType, 0, ParameterDirection.Input, 0, 0, "", DataRowVersion.Current, true, newParameterValue));

                                    query = Regex.Replace(query, searchFor, "@" + newParameterName, RegexOptions.IgnoreCase);
                                    query = Regex.Replace(query, @"\'\@" + newParameterName + @"\'", "@" + newParameterName);
                                }
                            }
                        }


                        // The connection is opened only after the query is built. It is closed
                        // right after the insert and again in finally, so none stays open between
                        // records.
                        _dbConnection.Open();

                        // Counts existing rows with the same id. The quoting of table and column
                        // follows the database type.
                        string currentSql = "SELECT COUNT(*) FROM " + DAL.Common.GetFieldDelimiterOpen(_npDatabaseType) + _tableName + DAL.Common.GetFieldDelimiterClose(_npDatabaseType) + " WHERE " + DAL.Common.GetFieldDelimiterOpen(_npDatabaseType) + _idField + DAL.Common.GetFieldDelimiterClose(_npDatabaseType) + " = @par1";
                        using (var currentDbCommand = _dbConnection.CreateCommand())
                        {
                            currentDbCommand.CommandText = currentSql;
                            // The id is bound as Decimal when the datatype is "numeric" (any
                            // case), and as String otherwise. This par1 lives on a separate
                            // command, so it cannot clash with the insert's par1.
                            currentDbCommand.Parameters.Add(_dbf.CreateParameter("par1", _idDatatype.ToLower() == "numeric" ? DbType.Decimal : DbType.String, 0, ParameterDirection.Input, 0, 0, "", DataRowVersion.Current, false, idValue));
                            token.ThrowIfCancellationRequested();
                            var result = long.Parse(currentDbCommand.ExecuteScalar().ToString());
                            // The insert runs only when no row has this id. Duplicates are skipped
                            // without any error text.
                            if (result == 0)
                            {
                                dbCommand.CommandText = query;

                                try
                                {
                                    token.ThrowIfCancellationRequested();
                                    dbCommand.ExecuteNonQuery();
                                }
                                catch (OleDbException ex)
                                {
                                    // Only OleDb errors from the insert are collected here. Other
                                    // errors reach the outer catch.
                                    errorBuilder.AppendLine(ex.Message);
                                }
                            }
                        }
                        Close();
                    }
                }

                return errorBuilder.ToString();
            }
            catch (Exception ex)
            {
                errorBuilder.AppendLine(Common.ExceptionToString(ex));
                return errorBuilder.ToString();
            }
            finally
            {
                Close();
            }
        }

        public void Dispose()
        {
            Close();
        }
        
        #endregion
    }    
}
