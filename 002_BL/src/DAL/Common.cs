/*
 * Database helpers for the data layer. They clear table groups, insert the rows of a DataTable
 * with parameterized SQL, dump a table to XML with its schema, and trim log-like tables. They also
 * build comma lists from enum names or descriptions and return dialect-specific boolean and
 * field-delimiter text. Several public methods open their own DbContext and forward to an internal
 * overload, so callers that already hold a context can share it. The service connect timestamp is
 * kept in main configuration as Unix seconds, and a DbType can be guessed from a text value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Extensions;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

namespace DAL
{
    /// <summary>
    /// //COM-visible.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static partial class Common
    {
        #region public members

        /// <summary>
        /// Opens a context of its own and disposes it once all selected tables have been cleared.
        /// </summary>
        public static void DeleteTablesByKind(bool includeMainConfiguration, bool includeJobs, bool includeLogfiles, bool includePropertyDefaults)
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                DeleteTablesByKind(includeMainConfiguration, includeJobs, includeLogfiles, includePropertyDefaults, dbContext);
            }
        }

        /// <summary>
        /// The flags can be combined freely. ResultLog is cleared by both includeJobs and
        /// includeLogfiles, so includeJobs alone also empties it.
        /// </summary>
        internal static void DeleteTablesByKind(bool includeMainConfiguration, bool includeJobs, bool includeLogfiles, bool includePropertyDefaults, DbContext dbContext)
        {
            if (includeJobs)
            {
                DeleteTableByName("EmbeddedItem", dbContext);
                DeleteTableByName("Source", dbContext);
                DeleteTableByName("TwitterAccount", dbContext);
                DeleteTableByName("Property", dbContext);
                DeleteTableByName("Filter", dbContext);
                DeleteTableByName("ResultLog", dbContext);
                DeleteTableByName("Transformation", dbContext);
                DeleteTableByName("Job", dbContext);
            }

            if (includeMainConfiguration)
            {
                DeleteTableByName("MainConfiguration", dbContext);
            }

            if (includeLogfiles)
            {
                DeleteTableByName("EventLog", dbContext);
                DeleteTableByName("ResultLog", dbContext);
            }

            if (includePropertyDefaults)
            {
                DeleteTableByName("PropertyDefault", dbContext);
            }
        }

        /// <summary>
        /// Removes all rows but keeps the table. A failure is rethrown with the table name.
        /// </summary>
        private static void DeleteTableByName(string table, DbContext dbContext)
        {
            string dbCmdSql = "DELETE FROM [" + table + "]";
            using (DbCommand dbCmd = dbContext.CreateDbCommand(dbCmdSql))
            {
                try
                {
                    dbCmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw new ApplicationException("Error deleting table [" + table + "]: " + ex.Message, ex);
                }
            }
        }

        public static void FillTableFromDataTable(DataTable dataTable)
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                FillTableFromDataTable(dataTable, dbContext);
            }
        }

        /// <summary>
        /// Inserts one row at a time, with one parameter per column named "par" plus the column
        /// name.
        /// </summary>
        internal static void FillTableFromDataTable(DataTable dataTable, DbContext dbContext)
        {
            bool withIdentity = false;
            // This is a substring test, so any table whose name contains "PropertyDefault" is
            // treated as having no identity column.
            if (!dataTable.TableName.Contains("PropertyDefault")) //kind of hard-coding...but, no other identityless tables...
                withIdentity = true;

            foreach (DataRow dataRow in dataTable.Rows)
            {
                StringBuilder tableFields = new StringBuilder("");
                StringBuilder tableFieldsAsParameters = new StringBuilder("");
                StringBuilder dbCmdSql = new StringBuilder("");
                List<DbParameter> dbCmdParms = new List<DbParameter>();

                foreach (DataColumn dataColumn in dataTable.Columns)
                {
                    if (tableFields.Length > 0)
                    {
                        tableFields.Append(", ");
                        tableFieldsAsParameters.Append(", ");
                    }

                    Type dataType = dataColumn.DataType;
                    object dataValue = dataRow[dataColumn];
                    string columnName = dataColumn.ColumnName;
                    string parameterName;

                    tableFields.Append("[").Append(columnName).Append("]");
                    // Example: a column "Name" becomes "[Name]" in the field list and "@parName"
                    // in the values list.
                    parameterName = "par" + columnName;
                    tableFieldsAsParameters.Append("@" + parameterName);

                    if (dataType == typeof(string))
                    {
                        // A non-blank string has each "\n" replaced by Environment.NewLine before
                        // it is bound.
                        if (!dataValue.ToString().IsNullOrBlanc())
                        {
                            dataValue = dataValue.ToString().Replace("\n", System.Environment.NewLine); //because some strings in the cylerio-xmlfile have used misplaced carriage-returns!!!!!                            
                        }

                        dbCmdParms.Add(dbContext.CreateParameter(parameterName, DbType.String, true, dataValue));
                    }
                    else if (dataType == typeof(SByte))
                    {
                        // An SByte column is bound as DbType.Byte.
                        dbCmdParms.Add(dbContext.CreateParameter(parameterName, DbType.Byte, true, dataValue));
                    }
                    else if (dataType == typeof(Int16))
                    {
                        dbCmdParms.Add(dbContext.CreateParameter(parameterName, DbType.Int16, true, dataValue));
                    }
                    else if (dataType == typeof(Int32))
                    {
                        dbCmdParms.Add(dbContext.CreateParameter(parameterName, DbType.Int32, true, dataValue));
                    }
                    else if (dataType == typeof(Int64))
                    {
                        dbCmdParms.Add(dbContext.CreateParameter(parameterName, DbType.Int64, true, dataValue));
                    }
                    else if (dataType == typeof(Decimal))
                    {
                        dbCmdParms.Add(dbContext.CreateParameter(parameterName, DbType.Decimal, true, dataValue));
                    }
                    else if (dataType == typeof(Boolean))
                    {
                        dbCmdParms.Add(dbContext.CreateParameter(parameterName, DbType.Boolean, true, dataValue));
                    }
                    else if (dataType == typeof(DateTime))
                    {
                        dbCmdParms.Add(dbContext.CreateParameter(parameterName, DbType.DateTime, true, dataValue));
                    }
                    else
                    {
                        // Any other column type, such as Double, throws and stops at that row.
                        throw new ApplicationException("unknown valuetype in xml-file: " + dataType);
                    }
                }

                //do we also need extra statements to overrule the AutoIncrement settings?
                if (dbContext.CurrentDatabaseType == DatabaseType.MsSql && withIdentity == true)
                {
                    // On SQL Server, IDENTITY_INSERT lets the explicit ID values be written.
                    // Example for table Job with ID and Name: "SET IDENTITY_INSERT Job ON; INSERT
                    // INTO Job ([ID], [Name]) VALUES (@parID, @parName); SET IDENTITY_INSERT Job
                    // OFF; ".
                    dbCmdSql.Append("SET IDENTITY_INSERT " + dataTable.TableName + " ON; ");
                }

                //insert new record
                dbCmdSql.Append("INSERT INTO ")
                .Append(dataTable.TableName)
                .Append(" (")
                .Append(tableFields)
                .Append(") VALUES (")
                .Append(tableFieldsAsParameters)
                .Append(")");

                if (dbContext.CurrentDatabaseType == DatabaseType.MsSql && withIdentity == true)
                {
                    dbCmdSql.Append("; SET IDENTITY_INSERT " + dataTable.TableName + " OFF; ");
                }

                // The command is created before the using block that disposes it, and its
                // parameters are attached in the order the columns were listed.
                DbCommand dbCmd = dbContext.CreateDbCommand(dbCmdSql.ToString());

                dbCmd.Parameters.AddRange(dbCmdParms.ToArray());

                //execute
                using (dbCmd)
                {
                    try
                    {
                        dbCmd.ExecuteNonQuery();
                    }
                    catch (Exception exc)
                    {
                        throw new ApplicationException(exc.Message, exc);
                    }
                }
            } //rows
        }

        /// <summary>
        /// The returned reader reads from an in-memory stream, so it stays usable after this
        /// context is disposed.
        /// </summary>
        public static XmlReader XmlReaderFromTable(string tableName, string orderBy)
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                return XmlReaderFromTable(tableName, orderBy, dbContext);
            }
        }

        internal static XmlReader XmlReaderFromTable(string tableName, string orderBy, DbContext dbContext)
        {
            MemoryStream memoryStream = new MemoryStream();


            // A "]" in the table name is doubled, so "a]b" becomes "[a]]b]". A null name gives
            // "[]".
            string sqlUnordered = "SELECT * FROM [" + (tableName ?? "").Replace("]", "]]") + "]";
            string sql = sqlUnordered;
            // orderBy is used only when it contains word characters, spaces, brackets, backticks,
            // commas and dots. "Name DESC, ID" is accepted, while "ID;x" is dropped silently and
            // the rows stay unordered.
            if (!orderBy.IsNullOrBlanc() && Regex.IsMatch(orderBy, @"^[\w\s\[\]`,.]+$"))
            {
                sql = sqlUnordered + " ORDER BY " + orderBy;
            }

            using (DbCommand dbCmd = dbContext.CreateDbCommand(sql))
            {
                try
                {
                    using (var reader = dbCmd.ExecuteReader())
                    {
                        DataTable dt = new DataTable(tableName);
                        dt.Namespace = tableName;
                        dt.Load(reader, LoadOption.OverwriteChanges);
                        // WriteSchema puts the column types into the XML, so a DataTable read back
                        // from it keeps types such as the ones FillTableFromDataTable maps.
                        dt.WriteXml(memoryStream, XmlWriteMode.WriteSchema);
                    }
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message, ex);
                }
            }

            // Rewinds the stream after writing; without this the reader would start at the end and
            // see no content.
            memoryStream.Position = 0;
            return XmlReader.Create(memoryStream);
        }

        public static int ResetJobChangeCount()
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                return ResetJobChangeCount(dbContext);
            }
        }

        /// <summary>
        /// Sets JobChangeCount to "0", resets the per-job counts, stores the value, and returns the
        /// parsed stored value.
        /// </summary>
        internal static int ResetJobChangeCount(DbContext dbContext)
        {
            DTO.MainConfiguration dtoMain = MainConfiguration.GetByKey("JobChangeCount", dbContext, null);
            dtoMain.Value = "0";
            Job.ResetChangeCount(dbContext);
            MainConfiguration.UpdateValue(dtoMain, dbContext);
            return int.Parse(dtoMain.Value);
        }

        /// <summary>
        /// Trims a table whose IDs grow upward so that roughly the newest maxCount rows remain, but
        /// only every maxCount/10 IDs to save requests.
        /// </summary>
        internal static void DeleteOverflow(DbContext dbContext, string tableName, int maxCount, int lastId)
        {
            // A maxCount of -1 or 0 turns trimming off, and a lastId of -1 skips it.
            if (maxCount == -1 || maxCount == 0 || lastId == -1)
            {
                return;
            }

            // Example: maxCount 500 gives a step of 50. lastId 1000 deletes IDs below 500, while
            // lastId 1010 does nothing. For maxCount below 10 the step is 1, so every call trims.
            if (lastId % Math.Max(1, maxCount / 10) != 0)
            {
                return;
            }

            //to save requests, only delete overflow when a number equal to 10 percent is reached (maxcount/10)
            string dbCmdSql = "DELETE FROM [" + tableName + "] WHERE [ID] < " + (lastId - maxCount).ToString();

            using (DbCommand dbCmd = dbContext.CreateDbCommand(dbCmdSql))
            {
                // A DbException is swallowed, so a failed trim returns silently. Any other
                // exception is wrapped with a "DeleteOverflow" prefix.
                try
                {
                    dbCmd.ExecuteNonQuery();
                }
                catch (DbException)
                { }
                catch (Exception ex)
                {
                    throw new ApplicationException("DeleteOverflow: " + ex.Message, ex);
                }
            }
        }

        internal static string GetNamelistFromEnum(Type enumtype)
        {
            return GetListFromEnum(enumtype, true);
        }

        internal static string GetDescriptionlistFromEnum(Type enumtype)
        {
            return GetListFromEnum(enumtype, false);
        }

        /// <summary>
        /// Every enum member must carry a DescriptionAttribute, because the first one is read
        /// without a check. Example: members A ("x") and B ("y") give "A,B" for names or "x,y" for
        /// descriptions.
        /// </summary>
        private static string GetListFromEnum(Type enumtype, bool key)
        {
            var list = Enum.GetValues(enumtype).Cast<Enum>().ToDictionary(ie => ie.ToString(), ie => ((DescriptionAttribute)enumtype.GetMember(ie.ToString())[0].GetCustomAttributes(typeof(DescriptionAttribute), false)[0]).Description);
            string sql = "";
            foreach (KeyValuePair<string, string> kvp in list)
            {
                sql = sql + "," + (key ? kvp.Key : kvp.Value);
            }

            // Removes the leading comma added before the first item.
            return sql.Substring(1);
        }

        /// <summary>
        /// SQL Server and MySQL get "1"/"0". Any other type, such as Access through OleDb, gets
        /// "True"/"False".
        /// </summary>
        internal static string GetBoolValue(DatabaseType databaseType, bool boolValue)
        {
            string boolValueString;
            if (databaseType == DatabaseType.MsSql)
            {
                boolValueString = (boolValue ? "1" : "0");
            }
            else if (databaseType == DatabaseType.MySql)
            {
                boolValueString = (boolValue ? "1" : "0");
            }
            else //Access / OleDb
            {
                boolValueString = boolValue ? "True" : "False";
            }

            return boolValueString;
        }

        public static string GetFieldDelimiterOpen(DatabaseType databaseType)
        {
            return GetFieldDelimiters(databaseType)[0].ToString();
        }

        public static string GetFieldDelimiterClose(DatabaseType databaseType)
        {
            return GetFieldDelimiters(databaseType)[1].ToString();
        }

        /// <summary>
        /// Returns a two-character string; the open and close methods take index 0 and 1. MySQL
        /// uses backticks, and every other type uses square brackets.
        /// </summary>
        private static string GetFieldDelimiters(DatabaseType databaseType)
        {
            if (databaseType == DatabaseType.MsSql)
            {
                return "[]";
            }
            if (databaseType == DatabaseType.MySql)
            {
                return "``";
            }
            return "[]";
        }

        /// <summary>
        /// Tests run in a fixed order and the first match wins. A placeholder quoted in the query
        /// wins first, then date, boolean word, SByte, Int32, Int64, Double, and finally String.
        /// </summary>
        public static System.Data.DbType GuessDbType(string sqlQuery, string name, string value)
        {
            //if the variable is put into the query prior to parsing then its a string
            if (System.Text.RegularExpressions.Regex.IsMatch(sqlQuery, @"\'\<" + name + @"\>\'", RegexOptions.IgnoreCase))
            {
                // Example: a query containing '<city>' (with quotes) for the name city always
                // gives String, whatever the value.
                return System.Data.DbType.String;
            }

            //datetime parsing
            DateTime dtout;
            // Dates are tried before numbers, so a value that parses as a date never reaches the
            // numeric tests.
            if (DateTime.TryParse(value, out dtout)) return System.Data.DbType.DateTime;

            //test c# to sql constants
            if (System.Text.RegularExpressions.Regex.IsMatch(value.Trim(), @"^(yes|no|true|false)$", RegexOptions.IgnoreCase))
                return System.Data.DbType.Boolean;

            //numeric parsing
            sbyte bt;
            // SByte covers -128 to 127, so "5" becomes SByte, "200" falls through to Int32 and
            // "3000000000" to Int64.
            if (SByte.TryParse(value, out bt)) return System.Data.DbType.SByte; //(had to be a sbyte rather than a byte)

            int integer;
            if (Int32.TryParse(value, out integer)) return System.Data.DbType.Int32;

            Int64 integer64;
            if (Int64.TryParse(value, out integer64)) return System.Data.DbType.Int64;

            double dbl;
            // A value such as "1.5" that fails the integer parses lands here as Double, if it did
            // not already parse as a date.
            if (double.TryParse(value, out dbl)) return System.Data.DbType.Double; //decistions on how to handle doubles is given by the user with the presence of a numeric.

            //if nothing else, its a string
            return System.Data.DbType.String;
        }

        /// <summary>
        /// Stores the current UTC time as Unix seconds under ServiceConnectTimestamp, using a
        /// context of its own.
        /// </summary>
        public static void UpdateTimestamp()
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                DTO.MainConfiguration dtoMain = MainConfiguration.GetByKey("ServiceConnectTimestamp", dbContext, null);
                dtoMain.Value = ToUnixTime(DateTime.UtcNow).ToString();
                MainConfiguration.UpdateValue(dtoMain, dbContext);
            }
        }

        public static long GetTimestamp()
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                // Convert.ToInt64 throws if the stored value is not numeric.
                return Convert.ToInt64(MainConfiguration.GetByKey("ServiceConnectTimestamp", dbContext, null).Value);
            }
        }

        /// <summary>
        /// DateTime subtraction ignores Kind, so the date is treated as UTC. Example: 1970-01-01
        /// 00:01:30 gives 90. Fractional seconds are rounded by Convert.ToInt64.
        /// </summary>
        public static long ToUnixTime(this DateTime date)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return Convert.ToInt64((date - epoch).TotalSeconds);
        }

        #endregion
    }
}
