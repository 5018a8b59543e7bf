/*
 * Adds, removes and creates the EmailConfirmations table and upgrades its columns through a query
 * builder that adapts SQL to the configured database type. The constructor takes column names from
 * the typed DataSetEAS table, so queries and parameters use the same names as the data set. Insert
 * and delete each build a parameterized command on their own connection. The upgrade methods run
 * ALTER TABLE statements, log any exception, and report success as a bool rather than throwing.
 */
using System;
using System.Data.Common;
using System.Runtime.InteropServices;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DAL.TableAdapters
{
    [ComVisible(false)]
    public class EmailConfirmationsTableAdapter : DataTableAdapter<DataSetEAS.EmailConfirmationsDataTable>
    {
        /// <summary>
        /// Instance fields, unlike the public static names, are set only by the constructor, so
        /// they are ready before any query method runs.
        /// </summary>
        private readonly string idColumnName;
        private readonly string guidColumnName;
        private readonly string dateTimeColumnName;

        /// <summary>
        /// These names are static and start with the typed table's column names; every
        /// constructor call sets them again.
        /// </summary>
        public static string GroupIdColumnName = "GroupId";
        public static string EmailAddressColumnName = "EmailAddress";
        public static string UserIdColumnName = "UserId";
        public static string DescriptionColumnName = "Description";
        public static string LatitudeColumnName = "Latitude";
        public static string LongitudeColumnName = "Longitude";
        public static string CountryCodeColumnName = "CountryCode";
        public static string LanguageCodeColumnName = "LanguageCode";

        /// <summary>
        /// A throwaway typed table is created only to read its column names; since every
        /// construction writes the same values into the static fields, repeated construction does
        /// not change them.
        /// </summary>
        public EmailConfirmationsTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            // DataSetEAS: EmailConfirmations
            var columns = new DataSetEAS.EmailConfirmationsDataTable();
            idColumnName = columns.IDColumn.ColumnName;
            GroupIdColumnName = columns.GroupIdColumn.ColumnName;
            EmailAddressColumnName = columns.EmailAddressColumn.ColumnName;
            UserIdColumnName = columns.UserIdColumn.ColumnName;
            DescriptionColumnName = columns.DescriptionColumn.ColumnName;
            LatitudeColumnName = columns.LatitudeColumn.ColumnName;
            LongitudeColumnName = columns.LongitudeColumn.ColumnName;
            guidColumnName = columns.EmailGuidColumn.ColumnName;
            dateTimeColumnName = columns.Date_TimeColumn.ColumnName;
            CountryCodeColumnName = columns.CountryCodeColumn.ColumnName;
            LanguageCodeColumnName = columns.LanguageCodeColumn.ColumnName;
           
            // Keep the EmailConfirmations data table adapter connection open after the first call. The EmailService webservice
            // adds one data table adapter & calls many methods. To improve performance we keep the connection open after the
            // first call to avoid repeated calls to open & close the connection.
            KeepConnectionOpen = true;
        }

        /// <summary>
        /// Parameter names are "@" plus the same column-name fields passed to the query builder, so
        /// each placeholder and its value are named from one source. The returned id comes from the
        /// base class's InsertAndReturnId on this connection.
        /// </summary>
        public virtual int? InsertAndReturnId(Email email, Guid guid, DateTime dateTime)
        {
            using (var dbConnection = CreateNewConnection(keepConnectionOpen: true))
            {
                var adapter = dbConnection.CreateCommand();

                var query = queryBuilder.CreateInsertQueryWithParameters(tableName,
                    GroupIdColumnName, EmailAddressColumnName, UserIdColumnName, DescriptionColumnName,
                    LatitudeColumnName, LongitudeColumnName, guidColumnName, dateTimeColumnName, CountryCodeColumnName,
                    LanguageCodeColumnName
                );

                adapter.CommandText = query;

                // Check & truncate locations if the coordinates are out of range
                double? latitude = email.Latitude;
                double? longitude = email.Longitude;
                // The coordinates are copied into locals because ValidateCoordinate changes them
                // by ref; the email object's own Latitude and Longitude keep their original
                // values.
                Coordinate.ValidateCoordinate(ref latitude, ref longitude);

                CreateParameter(adapter, email.GroupId, "@" + GroupIdColumnName);
                CreateParameter(adapter, email.EmailAddress, "@" + EmailAddressColumnName);
                CreateParameter(adapter, email.UserId.HasValue ? email.UserId.Value : -1, "@" + UserIdColumnName); // -1 = UserId unused
                CreateParameter(adapter, email.Description, "@" + DescriptionColumnName);
                CreateParameter(adapter, latitude, "@" + LatitudeColumnName);
                CreateParameter(adapter, longitude, "@" + LongitudeColumnName);
                // The Guid is stored as text in its default hyphenated 36-character form, not as a
                // native GUID type.
                CreateParameter(adapter, guid.ToString(), "@" + guidColumnName);
                // The time is written as the value from DatabaseManager.DateTimeInSeconds, not as
                // a DateTime, so readers of this column must use the same conversion.
                CreateParameter(adapter, DatabaseManager.DateTimeInSeconds(dateTime), "@" + dateTimeColumnName);
                CreateParameter(adapter, email.CountryCode, "@" + CountryCodeColumnName); 
                CreateParameter(adapter, email.LanguageCode, "@" + LanguageCodeColumnName);
                
                return InsertAndReturnId(adapter, dbConnection);
            }
        }

        /// <summary>
        /// Removes confirmation rows whose date column compares smaller than the given time and
        /// returns the affected row count from ExecuteNonQuery, which is 0 when nothing matches.
        /// </summary>
        public int DeleteEmailListByDate(DateTime dateTime)
        {
            using (var dbConnection = CreateNewConnection(keepConnectionOpen: true))
            {
                var adapter = dbConnection.CreateCommand();
                var condition = queryBuilder.CreateIsSmallerConditionWithParameter(dateTimeColumnName, null, false);
                var query = queryBuilder.CreateDeleteQuery(tableName, condition);

                adapter.CommandText = query;
                CreateParameter(adapter, dateTime, "@" + dateTimeColumnName);

                return adapter.ExecuteNonQuery();
            }
        }

        #region CreateTable

        public override bool CreateTable(DbConnection dbConnection)
        {
            // The prefix stays null for every database type except MSSQL; C# concatenates null as
            // nothing, so it then drops out of the name.
            string preFix = null;
            if (databaseType == DatabaseType.MSSQL)
            {
                preFix = "EmailConfirmations_";
            }

            // For MSSQL this gives "uc_EmailConfirmations_GroupIdEmailAddress", and for any other
            // type it gives "uc_GroupIdEmailAddress".
            var constraintName = "uc_" + preFix + GroupIdColumnName + EmailAddressColumnName;
            // The constraint makes each GroupId and EmailAddress pair unique, so a second insert
            // of the same address into the same group is rejected by the database.
            var uniqueConstraint = queryBuilder.CreateUniqueConstraintQuery(constraintName,
                GroupIdColumnName, EmailAddressColumnName
            );
            return base.CreateTable(new[] { uniqueConstraint }, dbConnection);
        }

        #endregion
        #region Upgrade

        /// <summary>
        /// Only MySQL is altered. Any other database type skips the block and returns false without
        /// an exception being logged.
        /// </summary>
        public bool UpgradeTableTo2_0_0_0()
        {
            try
            {
                if (databaseType == DatabaseType.MySQL)
                {
                    using (var dbConnection = CreateNewConnection(keepConnectionOpen: true))
                    {
                        var adapter = dbConnection.CreateCommand();

                        // EmailConfirmations.Description 
                        var columns = new DataSetEAS.EmailConfirmationsDataTable();
                        var queryDescription = queryBuilder.CreateColumn(columns.DescriptionColumn);
                        // Modify redefines the existing Description column from the typed table's
                        // current definition rather than adding a new one.
                        adapter.CommandText = queryBuilder.AlterTableColumnQuery(tableName, queryDescription, AlterTableType.Modify);
                        adapter.ExecuteNonQuery();

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Adds the Latitude and Longitude columns as two separate statements. If the second
        /// statement fails, the first column stays added, because this method does not undo it; the
        /// method then logs the error and returns false.
        /// </summary>
        public bool UpgradeTableTo3_1_0_0()
        {
            try
            {
                using (var dbConnection = CreateNewConnection(keepConnectionOpen: true))
                {
                    var adapter = dbConnection.CreateCommand();
                    var columns = new DataSetEAS.EmailConfirmationsDataTable();

                    // emailconfirmations.latitude
                    var queryLatitude = queryBuilder.CreateColumn(columns.LatitudeColumn);
                    adapter.CommandText = queryBuilder.AlterTableColumnQuery(tableName, queryLatitude, AlterTableType.Add);
                    adapter.ExecuteNonQuery();

                    // emailconfirmations.longitude                    
                    adapter = dbConnection.CreateCommand();
                    var queryLongitude = queryBuilder.CreateColumn(columns.LongitudeColumn);
                    adapter.CommandText = queryBuilder.AlterTableColumnQuery(tableName, queryLongitude, AlterTableType.Add);
                    adapter.ExecuteNonQuery();

                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Adds CountryCode and LanguageCode the same way as the 3.1 upgrade. A failure partway
        /// through leaves any column already added in place, and the method returns false after
        /// logging.
        /// </summary>
        public bool UpgradeTableTo3_8_0_0()
        {
            try
            {
                using (var dbConnection = CreateNewConnection(keepConnectionOpen: true))
                {
                    var adapter = dbConnection.CreateCommand();
                    var columns = new DataSetEAS.EmailConfirmationsDataTable();

                    // emailconfirmations.countryCode
                    var queryCountryCode = queryBuilder.CreateColumn(columns.CountryCodeColumn);
                    adapter.CommandText = queryBuilder.AlterTableColumnQuery(tableName, queryCountryCode, AlterTableType.Add);
                    adapter.ExecuteNonQuery();

                    // emailconfirmations.languageCode
                    adapter = dbConnection.CreateCommand();
                    var queryLanguageCode = queryBuilder.CreateColumn(columns.LanguageCodeColumn);
                    adapter.CommandText = queryBuilder.AlterTableColumnQuery(tableName, queryLanguageCode, AlterTableType.Add);
                    adapter.ExecuteNonQuery();                    

                    return true;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed here, so callers must check the false result to
                // know the upgrade did not complete.
                Logger.LogException(ex);
            }

            return false;
        }

        #endregion
    }
}
