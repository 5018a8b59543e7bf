#region

using System;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

#endregion

namespace Cylerio.ASE.DAL.TableAdapters
{
    // ReSharper disable once InconsistentNaming
    /// <summary>
    /// The adapter to handle connection and data request with the esms_config database.
    /// </summary>
    [ComVisible(false)]
    public class SmsConfirmationsTableAdapter : DataTableAdapter<DataSetEAS.SmsConfirmationsDataTable>
    {
        #region Public methods

        /// <summary>
        /// Inserts an SMS and its keyword into the database.
        /// </summary>
        /// <param name="sms">SMS to insert.</param>
        /// <param name="keyword">Keyword of the SMS</param>
        /// <param name="dateTime">The date time object which represents the given date time.</param>
        /// <returns>The Id of the inserted row.</returns>
        public virtual int? InsertAndReturnId(Sms sms, string keyword, DateTime dateTime)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();
                string sqlString = queryBuilder.CreateInsertQueryWithParameters(tableName,
                    new[] { GroupIdColumnName, PhoneNumberColumnName, UserIdColumnName, DescriptionColumnName, LatitudeColumnName, LongitudeColumnName, KeywordColumnName, _dateTimeColumnName, CountryCodeColumnName, LanguageCodeColumnName });
                command.CommandText = sqlString;

                double? latitude = sms.Latitude;
                double? longitude = sms.Longitude;
                // The coordinates are validated by reference, so the copies written to the
                // database may differ from the values on the Sms.
                Coordinate.ValidateCoordinate(ref latitude, ref longitude);

                CreateParameter(command, sms.GroupId, "@" + GroupIdColumnName);
                CreateParameter(command, sms.PhoneNumber, "@" + PhoneNumberColumnName, DbType.String);
                // A missing user id is stored as -1 instead of null.
                CreateParameter(command, sms.UserId.HasValue ? sms.UserId.Value : -1, "@" + UserIdColumnName); //set -1 if not present.
                CreateParameter(command, sms.Description, "@" + DescriptionColumnName, DbType.String);
                CreateParameter(command, latitude, "@" + LatitudeColumnName);
                CreateParameter(command, longitude, "@" + LongitudeColumnName);
                CreateParameter(command, keyword, "@" + KeywordColumnName, DbType.String);
                // The time is stored as seconds, converted by DatabaseManager, and not as a native
                // date value.
                CreateParameter(command, DatabaseManager.DateTimeInSeconds(dateTime), "@" + _dateTimeColumnName);
                CreateParameter(command, sms.CountryCode, "@" + CountryCodeColumnName);
                CreateParameter(command, sms.LanguageCode, "@" + LanguageCodeColumnName);

                return InsertAndReturnId(command, dbConnection);
            }
        }

        /// <summary>
        /// Removes the sms list of datetime by inserting the value of the given datetime object.
        /// </summary>
        /// <param name="dateTime">The date time object which represents the given date time.</param>
        /// <returns>The count of deleted records in the database.</returns>
        public int DeleteSmsListByDate(DateTime dateTime)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();

                // A null parameter name is expected to default to "@" + column name, which matches
                // the parameter added below; rows strictly older than the given time are deleted.
                string cond = queryBuilder.CreateIsSmallerConditionWithParameter(_dateTimeColumnName, null, false);
                string sqlString = queryBuilder.CreateDeleteQuery(tableName, cond);
                command.CommandText = sqlString;

                // The DateTime itself is passed here, not converted to seconds as on insert, so
                // comparing against the stored values depends on how the provider handles it.
                CreateParameter(command, dateTime, "@" + _dateTimeColumnName);
                return command.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// Creates the SMS confirmation table in the esms-config database.
        /// </summary>
        /// <returns>Returns true if the SMS confirmations table was created successfully.</returns>
        public override bool CreateTable(DbConnection dbConnection)
        {
            string additional = null;
            //For MS-SQL the constraint name must be unique for all tables.
            if (databaseType == DatabaseType.MSSQL)
            {
                // The prefix only makes the constraint name unique on MS SQL; other databases get
                // "uc_" plus the two column names.
                additional = "SmsConfirmations_";
            }

            string cons = "uc_" + additional + GroupIdColumnName + PhoneNumberColumnName;
            // The unique constraint allows only one confirmation per group id and phone number, so
            // inserting a second one for the same pair fails.
            string query = queryBuilder.CreateUniqueConstraintQuery(cons, new[] { GroupIdColumnName, PhoneNumberColumnName });

            return base.CreateTable(new[] { query }, dbConnection);
        }


        /// <summary>
        /// Extends the SmsConfirmations table in the esms_config database for version 2.0.0.0.
        /// </summary>
        /// <returns>Returns true if upgrade completed successfully.</returns>
        public bool UpgradeTableTo2_0_0_0()
        {
            try
            {
                // Only MySQL gets the column changes; for any other database type this returns
                // false without making a change.
                if (databaseType == DatabaseType.MySQL)
                {
                    using (DbConnection dbConnection = CreateNewConnection(true))
                    {
                        DbCommand command = dbConnection.CreateCommand();
                        var t = new DataSetEAS.SmsConfirmationsDataTable();
                        string newColumn = queryBuilder.CreateColumn(t.DescriptionColumn);

                        // The Description and Keyword columns are redefined with Modify using
                        // their current definitions from the dataset schema.
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumn, AlterTableType.Modify);

                        command.ExecuteNonQuery();

                        command = dbConnection.CreateCommand();
                        newColumn = queryBuilder.CreateColumn(t.KeywordColumn);

                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumn, AlterTableType.Modify);

                        // The two ALTERs are not in a transaction; if the second fails, the first
                        // stays applied and false is returned.
                        command.ExecuteNonQuery();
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

        /// <summary>
        /// Extends the SmsConfirmations table in the esms_config database for version 3.1.0.0.
        /// </summary>
        /// <returns>Returns true if upgrade completed successfully.</returns>
        public bool UpgradeTableTo3_1_0_0()
        {
            try
            {
                using (DbConnection dbConnection = CreateNewConnection(true))
                {
                    DbCommand command = dbConnection.CreateCommand();
                    var t = new DataSetEAS.SmsConfirmationsDataTable();
                    string newColumn = queryBuilder.CreateColumn(t.LatitudeColumn);

                    // Add fails if the column already exists, so running this upgrade twice logs
                    // an exception and returns false.
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumn, AlterTableType.Add);

                    command.ExecuteNonQuery();

                    command = dbConnection.CreateCommand();
                    newColumn = queryBuilder.CreateColumn(t.LongitudeColumn);

                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumn, AlterTableType.Add);

                    command.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return false;
        }

        /// <summary>
        /// Extends the SmsConfirmations table in the esms_config database for version 3.8.0.0.
        /// </summary>
        /// <returns>Returns true if upgrade completed successfully.</returns>
        public bool UpgradeTableTo3_8_0_0()
        {
            try
            {
                using (DbConnection dbConnection = CreateNewConnection(true))
                {
                    DbCommand command = dbConnection.CreateCommand();
                    var t = new DataSetEAS.SmsConfirmationsDataTable();
                    string newColumn = queryBuilder.CreateColumn(t.CountryCodeColumn);

                    // Country and language columns are added one by one; a failure after the first
                    // ALTER leaves only the country column in place.
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumn, AlterTableType.Add);

                    command.ExecuteNonQuery();

                    command = dbConnection.CreateCommand();
                    newColumn = queryBuilder.CreateColumn(t.LanguageCodeColumn);

                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumn, AlterTableType.Add);

                    command.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return false;
        }
        #endregion

        #region Ctor

        /// <summary>
        ///SmsConfirmations table adapter class constructor
        /// </summary>
        public SmsConfirmationsTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            // The static column-name fields are shared by all instances and are reassigned every
            // time an adapter is constructed.
            DataSetEAS.SmsConfirmationsDataTable confirmationTable = new DataSetEAS.SmsConfirmationsDataTable();
            GroupIdColumnName = confirmationTable.GroupIdColumn.ColumnName;
            PhoneNumberColumnName = confirmationTable.GSMNumberColumn.ColumnName;
            UserIdColumnName = confirmationTable.UserIdColumn.ColumnName;
            DescriptionColumnName = confirmationTable.DescriptionColumn.ColumnName;
            LatitudeColumnName = confirmationTable.LatitudeColumn.ColumnName;
            LongitudeColumnName = confirmationTable.LongitudeColumn.ColumnName;
            KeywordColumnName = confirmationTable.KeywordColumn.ColumnName;
            _dateTimeColumnName = confirmationTable.Date_TimeColumn.ColumnName;
            CountryCodeColumnName = confirmationTable.CountryCodeColumn.ColumnName;
            LanguageCodeColumnName = confirmationTable.LanguageCodeColumn.ColumnName;
            KeepConnectionOpen = true;
        }
        #endregion

        #region Fields

        public static string DescriptionColumnName = "Description";

        public static string PhoneNumberColumnName = "GSMNumber";

        public static string GroupIdColumnName = "GroupId";

        public static string UserIdColumnName = "UserId";

        public static string LatitudeColumnName = "Latitude";

        public static string LongitudeColumnName = "Longitude";

        public static string KeywordColumnName = "Keyword";

        public static string CountryCodeColumnName = "CountryCode";

        public static string LanguageCodeColumnName = "LanguageCode";

        /// <summary>
        /// The name of the Date_Time-column in the sms confirmations table.
        /// </summary>
        private readonly string _dateTimeColumnName;

        #endregion
    }
}
