/*
 * Reads and writes rows of the Sms table and converts between `Sms` objects and typed
 * `DataSetEAS.SmsDataTable` rows. The constructor reads every column name once from a fresh typed
 * table. All SQL text and parameter names ("@" plus a column name) are built from those names with
 * the base class's `queryBuilder`. Most public methods open their own connection in a `using`
 * block, build the command, bind values with `CreateParameter` and run it. Reads go through
 * `GetSmsDataTable`, `CreateSmsList` and `CreateSms`. Writes pass coordinates through
 * `Coordinate.ValidateCoordinate` first and store a missing user id as -1. `ConfirmSms` moves
 * pending rows from the confirmations table into this one, and the `UpgradeTableTo*` methods
 * change the schema step by step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.InteropServices;
using Cylerio.CommonLibrary;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DataModel.Alerts.Location;

namespace Cylerio.ASE.DAL.TableAdapters
{
    /// <summary>
    /// `ComVisible(false)` keeps this adapter out of what the assembly exposes to COM, whatever the
    /// assembly-wide setting is.
    /// </summary>
    [ComVisible(false)]
    public class SmsTableAdapter : DataTableAdapter<DataSetEAS.SmsDataTable>
    {
        #region columns
        /// <summary>
        /// Column names come from the typed dataset, not from literals. Every parameter name is "@"
        /// plus one of these, so renaming a column in the dataset also renames the parameters that
        /// the conditions and bindings must agree on.
        /// </summary>
        private readonly string _idColumnName;
        private readonly string _groupIdColumnName;
        /// <summary>
        /// The phone number lives in the column that the dataset calls `GSMNumber`. Together with
        /// the group id it forms the unique key that `CreateTable` and `UpgradeTableTo1_1_0_0` add.
        /// </summary>
        private readonly string _phoneNumberColumnName;
        private readonly string _userIdColumnName;
        private readonly string _descriptionColumnName;
        /// <summary>
        /// Latitude and longitude are the columns that `UpgradeTableTo3_1_0_0` adds to older
        /// tables.
        /// </summary>
        private readonly string _latitudeColumnName;
        private readonly string _longitudeColumnName;
        /// <summary>
        /// The unique identifier column is added by `UpgradeTableTo3_7_0_0`. `InsertAndReturnId`
        /// writes it only when asked to.
        /// </summary>
        private readonly string _uniqueIdentifierColumnName;
        /// <summary>
        /// Country and language code are the columns added by `UpgradeTableTo3_8_0_0`.
        /// </summary>
        private readonly string _countryCodeColumnName;
        private readonly string _languageCodeColumnName;
        #endregion

        public SmsTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            // A throwaway typed table is built only to read its column metadata; no rows are ever
            // added to it.
            var table = new DataSetEAS.SmsDataTable();
            _idColumnName = table.IDColumn.ColumnName;
            _groupIdColumnName = table.GroupIdColumn.ColumnName;
            _phoneNumberColumnName = table.GSMNumberColumn.ColumnName;
            _userIdColumnName = table.UserIdColumn.ColumnName;
            _descriptionColumnName = table.DescriptionColumn.ColumnName;
            _latitudeColumnName = table.LatitudeColumn.ColumnName;
            _longitudeColumnName = table.LongitudeColumn.ColumnName;
            _uniqueIdentifierColumnName = table.UniqueIdentifier_Column.ColumnName;
            _countryCodeColumnName = table.CountryCodeColumn.ColumnName;
            _languageCodeColumnName = table.LanguageCodeColumn.ColumnName;

            KeepConnectionOpen = true;
        }

        /// <summary>
        /// Uses the MySQL `insert ... on duplicate key update` form regardless of `databaseType`.
        /// It writes neither country code, language code nor unique identifier, so an upsert leaves
        /// those as they were on an existing row and unset on a new one.
        /// </summary>
        public int? InsertOrUpdate(Sms sms)
        {
            using (var conn = CreateNewConnection())
            {
                DbCommand command = conn.CreateCommand();
                // The unique key on group id and phone number decides between insert and update.
                // On a duplicate only description and coordinates change; user id is kept as
                // stored, and last_insert_id takes the stored row's id.
                command.CommandText = string.Format("insert into {0} ({1}, {2}, {3}, {4}, {5}, {6}) values(@{1}, @{2}, @{3}, @{4}, @{5}, @{6}) on duplicate key " +
                    "update {7}=last_insert_id({7}), {4}=values({4}), {5}=values({5}), {6}=values({6});", tableName,
                    _groupIdColumnName, _phoneNumberColumnName, _userIdColumnName, _descriptionColumnName, _latitudeColumnName, _longitudeColumnName, _idColumnName);
                // The coordinates are copied into locals because `ValidateCoordinate` takes them
                // by ref. The values that get bound are whatever it leaves in the locals, and the
                // `Sms` object itself is not touched.
                double? latitude = sms.Latitude;
                double? longitude = sms.Longitude;
                Coordinate.ValidateCoordinate(ref latitude, ref longitude);
                CreateParameter(command, sms.GroupId, "@" + _groupIdColumnName);
                CreateParameter(command, sms.PhoneNumber, "@" + _phoneNumberColumnName, DbType.String);
                // A null `UserId` is written as -1, as in every other insert here, so reading the
                // row back yields -1 rather than null.
                CreateParameter(command, sms.UserId.HasValue ? sms.UserId.Value : -1, "@" + _userIdColumnName);
                CreateParameter(command, sms.Description, "@" + _descriptionColumnName, DbType.String);
                CreateParameter(command, latitude, "@" + _latitudeColumnName);
                CreateParameter(command, longitude, "@" + _longitudeColumnName);

                command.ExecuteNonQuery();
                // The identity is the new row's id after an insert and the stored row's id after
                // an update, whatever count the update reports.
                command = conn.CreateCommand();
                // The identity query runs on the same connection as the insert because
                // `last_insert_id` is kept per connection. Issued on another connection, it would
                // not see this insert.
                command.CommandText = queryBuilder.CreateSelectIdentityQuery();
                // `Convert.ToInt32` accepts whichever numeric type the provider returns for the
                // identity, so the result is the row id narrowed to int.
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Builds the column list and the bindings side by side, then hands the command and the
        /// same connection to the base `InsertAndReturnId` overload for execution and id retrieval.
        /// The optional flag adds the unique identifier as the last column.
        /// </summary>
        public int? InsertAndReturnId(Sms sms, bool insertUniqueIdentifier = false)
        {
            using (var conn = CreateNewConnection())
            {
                List<string> columns = new List<string>();
                columns.Add(_groupIdColumnName);
                columns.Add(_phoneNumberColumnName);
                columns.Add(_userIdColumnName);
                columns.Add(_descriptionColumnName);
                columns.Add(_latitudeColumnName);
                columns.Add(_longitudeColumnName);
                columns.Add(_countryCodeColumnName);
                columns.Add(_languageCodeColumnName);
                // This line and the matching binding at the end must stay paired. A column without
                // its parameter, or the reverse, leaves the insert with an unbound or unused
                // placeholder.
                if (insertUniqueIdentifier) columns.Add(_uniqueIdentifierColumnName);

                DbCommand command = conn.CreateCommand();
                string query = queryBuilder.CreateInsertQueryWithParameters(tableName, columns.ToArray());
                command.CommandText = query;
                double? latitude = sms.Latitude;
                double? longitude = sms.Longitude;
                Coordinate.ValidateCoordinate(ref latitude, ref longitude);
                CreateParameter(command, sms.GroupId, "@" + _groupIdColumnName);
                CreateParameter(command, sms.PhoneNumber, "@" + _phoneNumberColumnName, DbType.String);
                CreateParameter(command, sms.UserId.HasValue ? sms.UserId.Value : -1, "@" + _userIdColumnName);
                CreateParameter(command, sms.Description, "@" + _descriptionColumnName, DbType.String);
                CreateParameter(command, latitude, "@" + _latitudeColumnName);
                CreateParameter(command, longitude, "@" + _longitudeColumnName);
                CreateParameter(command, sms.CountryCode, "@" + _countryCodeColumnName);
                CreateParameter(command, sms.LanguageCode, "@" + _languageCodeColumnName);
                if (insertUniqueIdentifier) CreateParameter(command, sms.UniqueIdentifier, "@" + _uniqueIdentifierColumnName);

                // The base overload receives the open connection so that reading the new id
                // happens in the same session as the insert.
                return InsertAndReturnId(command, conn);
            }
        }

        /// <summary>
        /// Returns the total number of rows affected. MSSQL and Access 2007 send one single-row
        /// insert per element. Other database types send one multi-row insert whose parameters
        /// carry the row index. With three elements, for example, the group parameter is bound as
        /// "@" plus the column name plus 0, 1 and 2.
        /// </summary>
        public int Insert(Sms[] smsList)
        {
            using (var conn = CreateNewConnection())
            {
                //insert didn't work with an array of parameters in Access 2007
                if (databaseType == DatabaseType.MSSQL || databaseType == DatabaseType.Access2007)
                {
                    // For an empty array the loop never runs and 0 is returned without executing
                    // anything.
                    int numberOfRowsAffected = 0;
                    foreach (Sms uow in smsList)
                    {
                        DbCommand command = conn.CreateCommand();
                        string query = queryBuilder.CreateInsertQueryWithParameters(tableName, new[] { _groupIdColumnName, _phoneNumberColumnName, _descriptionColumnName, _userIdColumnName, _latitudeColumnName, _longitudeColumnName, _countryCodeColumnName, _languageCodeColumnName });
                        command.CommandText = query;

                        double? latitude = uow.Latitude;
                        double? longitude = uow.Longitude;
                        Coordinate.ValidateCoordinate(ref latitude, ref longitude);
                        CreateParameter(command, uow.GroupId, "@" + _groupIdColumnName);
                        CreateParameter(command, uow.PhoneNumber, "@" + _phoneNumberColumnName);
                        CreateParameter(command, uow.Description, "@" + _descriptionColumnName);
                        CreateParameter(command, uow.UserId.HasValue ? uow.UserId.Value : -1, "@" + _userIdColumnName); //-1 represents no user (this is needed to make insert multiple rows)
                        CreateParameter(command, latitude, "@" + _latitudeColumnName);
                        CreateParameter(command, longitude, "@" + _longitudeColumnName);
                        CreateParameter(command, uow.CountryCode, "@" + _countryCodeColumnName);
                        CreateParameter(command, uow.LanguageCode, "@" + _languageCodeColumnName);
                        // No transaction is opened in this method, so an exception partway through
                        // leaves the earlier rows inserted. The counts of those rows are lost with
                        // the exception.
                        numberOfRowsAffected += command.ExecuteNonQuery();
                    }
                    return numberOfRowsAffected;
                }
                else
                {
                    // The query is sized by `smsList.Length`, so the placeholder count matches the
                    // loop below, which binds exactly one indexed set of parameters per element.
                    DbCommand command = conn.CreateCommand();
                    string query = queryBuilder.CreateInsertQueryWithParameters(tableName, new string[]{_groupIdColumnName,
                        _phoneNumberColumnName, _descriptionColumnName, _userIdColumnName, _latitudeColumnName, _longitudeColumnName, _countryCodeColumnName, _languageCodeColumnName}, smsList.Length, true);

                    command.CommandText = query;
                    for (int i = 0; i < smsList.Length; i++)
                    {
                        Sms uow = smsList[i];
                        double? latitude = uow.Latitude;
                        double? longitude = uow.Longitude;
                        Coordinate.ValidateCoordinate(ref latitude, ref longitude);

                        // The index suffix ties each binding to its row's placeholders. Element
                        // `i` uses the "…i" names, so the order of `smsList` is the order of the
                        // value rows.
                        CreateParameter(command, uow.GroupId, "@" + _groupIdColumnName + i);
                        CreateParameter(command, uow.PhoneNumber, "@" + _phoneNumberColumnName + i);
                        CreateParameter(command, uow.UserId.HasValue ? uow.UserId.Value : -1, "@" + _userIdColumnName + i);
                        CreateParameter(command, uow.Description, "@" + _descriptionColumnName + i);
                        CreateParameter(command, latitude, "@" + _latitudeColumnName + i);
                        CreateParameter(command, longitude, "@" + _longitudeColumnName + i);
                        CreateParameter(command, uow.CountryCode, "@" + _countryCodeColumnName + i);
                        CreateParameter(command, uow.LanguageCode, "@" + _languageCodeColumnName + i);
                    }
                    int numberOfRowsAffected = command.ExecuteNonQuery();
                    return numberOfRowsAffected;
                }
            }
        }

        /// <summary>
        /// Moves pending confirmations for a phone number and keyword into the Sms table. It first
        /// looks for Sms rows that already share group and phone with a matching confirmation. When
        /// there are none, it copies the confirmation rows over with `INSERT … SELECT` and returns
        /// the new id; otherwise it returns null. Either way the matching confirmation rows are
        /// deleted afterwards, so a confirmation is consumed once.
        /// </summary>
        public int? ConfirmSms(string phoneNumber, string keyword)
        {
            int? id = null;
            // The join and the select qualify every column with its table name because both tables
            // have group and phone columns with the same names.
            string confirmationsTable = SmsConfirmationsTableAdapter.tableName;
            string confirmationsGroupId = SmsConfirmationsTableAdapter.tableName + "." + SmsConfirmationsTableAdapter.GroupIdColumnName;
            string confirmationsGsmNumber = SmsConfirmationsTableAdapter.tableName + "." + SmsConfirmationsTableAdapter.PhoneNumberColumnName;
            string confirmationsUserId = SmsConfirmationsTableAdapter.tableName + "." + SmsConfirmationsTableAdapter.UserIdColumnName;
            string confirmationsDescription = SmsConfirmationsTableAdapter.tableName + "." + SmsConfirmationsTableAdapter.DescriptionColumnName;
            string confrmationLatitude = SmsConfirmationsTableAdapter.tableName + "." + SmsConfirmationsTableAdapter.LatitudeColumnName;
            string confirmationLongitude = SmsConfirmationsTableAdapter.tableName + "." + SmsConfirmationsTableAdapter.LongitudeColumnName;

            string confirmationCountryCode = SmsConfirmationsTableAdapter.tableName + "." + SmsConfirmationsTableAdapter.CountryCodeColumnName;
            string confirmationLanguageCode = SmsConfirmationsTableAdapter.tableName + "." + SmsConfirmationsTableAdapter.LanguageCodeColumnName;

            string smsGroupId = SmsTableAdapter.tableName + "." + _groupIdColumnName;
            string smsGsmNumber = SmsTableAdapter.tableName + "." + _phoneNumberColumnName;
            string smsId = SmsTableAdapter.tableName + "." + _idColumnName;

            // The phone condition names its parameter explicitly. The keyword condition below
            // passes null and is paired with a parameter named "@" plus the keyword column name.
            string phoneNumberCondition = queryBuilder.CreateEqualsConditionWithParameter(confirmationsGsmNumber, "@" + SmsConfirmationsTableAdapter.PhoneNumberColumnName);
            string keywordCondition = queryBuilder.CreateEqualsConditionWithParameter(SmsConfirmationsTableAdapter.KeywordColumnName, null, false, false);
            // The combined condition is reused by the select, the `INSERT … SELECT` and the
            // delete. Each of those gets a new command, so phone and keyword are bound again on
            // each one.
            string condition = queryBuilder.CombineConditions(new List<string>() { phoneNumberCondition, keywordCondition }, true);


            DataTable table = new DataTable();
            using (var conn = CreateNewConnection())
            {
                DbCommand command = conn.CreateCommand();

                // Sms is the left table, but the `WHERE` tests only confirmation columns. Sms rows
                // without a matching confirmation therefore drop out, and a returned row means the
                // pair is already present.
                string joinQuery = queryBuilder.CreateLeftJoinQuery(tableName, confirmationsTable, smsGroupId + "=" + confirmationsGroupId + " AND " + smsGsmNumber + "=" + confirmationsGsmNumber);
                string query = queryBuilder.CreateSelectQuery(new[] { smsId, confirmationsGroupId, confirmationsGsmNumber }, joinQuery, condition, null, true, false);
                command.CommandText = query;
                CreateParameter(command, phoneNumber, "@" + SmsConfirmationsTableAdapter.PhoneNumberColumnName);
                CreateParameter(command, keyword, "@" + SmsConfirmationsTableAdapter.KeywordColumnName);

                using (DbDataAdapter adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(table);
                }

                // No row means none of the matching confirmations has its group and phone in the
                // Sms table yet, so the insert goes ahead.
                if (table.Rows.Count == 0)
                {
                    // The selected confirmation columns are listed in the same order as the target
                    // columns on the next line. `INSERT … SELECT` matches them by position, so
                    // both lists must change together.
                    string selectQuery = queryBuilder.CreateSelectQuery(new[] { confirmationsGroupId, confirmationsGsmNumber, confirmationsUserId, confirmationsDescription, 
                        confrmationLatitude, confirmationLongitude, confirmationCountryCode, confirmationLanguageCode }, confirmationsTable, condition, null, false, false);
                    string insertQuery = queryBuilder.CreateInsertSelectQuery(tableName, new[] {_groupIdColumnName, _phoneNumberColumnName, 
                        _userIdColumnName, _descriptionColumnName, _latitudeColumnName, _longitudeColumnName,_countryCodeColumnName, _languageCodeColumnName}, selectQuery);
                    command = conn.CreateCommand();
                    command.CommandText = insertQuery;
                    CreateParameter(command, phoneNumber, "@" + SmsConfirmationsTableAdapter.PhoneNumberColumnName);
                    CreateParameter(command, keyword, "@" + SmsConfirmationsTableAdapter.KeywordColumnName);
                    id = InsertAndReturnId(command, conn);
                }
                // The delete runs whether or not anything was inserted. A keyword sent again for
                // an existing subscription still clears the pending rows and returns null.
                string deleteQuery = queryBuilder.CreateDeleteQuery(confirmationsTable, condition);
                command = conn.CreateCommand();
                command.CommandText = deleteQuery;
                CreateParameter(command, phoneNumber, "@" + SmsConfirmationsTableAdapter.PhoneNumberColumnName);
                CreateParameter(command, keyword, "@" + SmsConfirmationsTableAdapter.KeywordColumnName);
                command.ExecuteNonQuery();
                return id;
            }
        }

        /// <summary>
        /// Updates the row found by its unique key (group id and phone number) and returns the
        /// affected count. That count is 0 when no row matches, and at most 1 once the unique
        /// constraint exists.
        /// </summary>
        public int UpdateByGroupIdAndPhoneNumberQuery(Sms sms)
        {
            using (var conn = CreateNewConnection())
            {
                DbCommand command = conn.CreateCommand();
                // This condition is written by hand with a leading `WHERE` instead of coming from
                // `queryBuilder`. Its parameters are "@" plus the group and phone column names,
                // bound last below.
                string condition = string.Format(" WHERE {0}=@{0} AND {1}=@{1}", _groupIdColumnName, _phoneNumberColumnName);
                string updateQuery = queryBuilder.CreateUpdateQueryWithParameters(tableName, //UserId is not updated
                    new[] { _descriptionColumnName, _latitudeColumnName, _longitudeColumnName, _countryCodeColumnName, _languageCodeColumnName }, condition);
                command.CommandText = updateQuery;

                double? latitude = sms.Latitude;
                double? longitude = sms.Longitude;
                Coordinate.ValidateCoordinate(ref latitude, ref longitude);
                CreateParameter(command, sms.Description, "@" + _descriptionColumnName);
                CreateParameter(command, latitude, "@" + _latitudeColumnName);
                CreateParameter(command, longitude, "@" + _longitudeColumnName);
                CreateParameter(command, sms.CountryCode, "@" + _countryCodeColumnName);
                CreateParameter(command, sms.LanguageCode, "@" + _languageCodeColumnName);
                // Group and phone are bound after the `SET` values, following the order in which
                // their placeholders appear in the statement.
                CreateParameter(command, sms.GroupId, "@" + _groupIdColumnName);
                CreateParameter(command, sms.PhoneNumber, "@" + _phoneNumberColumnName);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Updates by primary key. The phone number may change here, but group id and user id do
        /// not. A new phone number that already exists in the same group violates the unique key,
        /// and `ExecuteNonQuery` then throws.
        /// </summary>
        public int UpdateQuery(Sms sms)
        {
            using (var conn = CreateNewConnection())
            {
                DbCommand command = conn.CreateCommand();
                // The null parameter name is paired with the "@" plus id-column binding at the end
                // of the method.
                string condition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName, null);
                string updateQuery = queryBuilder.CreateUpdateQueryWithParameters(tableName, //UserId is not updated
                    new[] { _phoneNumberColumnName, _descriptionColumnName, _latitudeColumnName, _longitudeColumnName, _countryCodeColumnName, _languageCodeColumnName }, condition);
                command.CommandText = updateQuery;

                double? latitude = sms.Latitude;
                double? longitude = sms.Longitude;
                Coordinate.ValidateCoordinate(ref latitude, ref longitude);
                // Bindings follow the `SET` list and then the `WHERE` parameter. Keep that order
                // when adding a column, as every single-row statement in this class does.
                CreateParameter(command, sms.PhoneNumber, "@" + _phoneNumberColumnName, DbType.String);
                CreateParameter(command, sms.Description, "@" + _descriptionColumnName, DbType.String);
                CreateParameter(command, latitude, "@" + _latitudeColumnName);
                CreateParameter(command, longitude, "@" + _longitudeColumnName);
                CreateParameter(command, sms.CountryCode, "@" + _countryCodeColumnName);
                CreateParameter(command, sms.LanguageCode, "@" + _languageCodeColumnName);
                CreateParameter(command, sms.Id, "@" + _idColumnName);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Matches on the unique identifier and can also move the row to another group. No
        /// uniqueness is enforced on that column here, so every row sharing the identifier is
        /// updated, and the count of them is returned.
        /// </summary>
        public int UpdateQueryByUniqueIdentifier(Sms sms)
        {
            using (var conn = CreateNewConnection())
            {
                DbCommand command = conn.CreateCommand();
                string condition = queryBuilder.CreateEqualsConditionWithParameter(_uniqueIdentifierColumnName, null);
                string updateQuery = queryBuilder.CreateUpdateQueryWithParameters(tableName, //UserId is not updated
                    new[] { _phoneNumberColumnName, _descriptionColumnName, _latitudeColumnName, _longitudeColumnName, _groupIdColumnName, _countryCodeColumnName, _languageCodeColumnName }, condition);
                command.CommandText = updateQuery;

                double? latitude = sms.Latitude;
                double? longitude = sms.Longitude;
                Coordinate.ValidateCoordinate(ref latitude, ref longitude);
                CreateParameter(command, sms.PhoneNumber, "@" + _phoneNumberColumnName);
                CreateParameter(command, sms.Description, "@" + _descriptionColumnName);
                CreateParameter(command, latitude, "@" + _latitudeColumnName);
                CreateParameter(command, longitude, "@" + _longitudeColumnName);
                CreateParameter(command, sms.GroupId, "@" + _groupIdColumnName);
                CreateParameter(command, sms.CountryCode, "@" + _countryCodeColumnName);
                CreateParameter(command, sms.LanguageCode, "@" + _languageCodeColumnName);
                CreateParameter(command, sms.UniqueIdentifier, "@" + _uniqueIdentifierColumnName);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes every row carrying the given unique identifier and returns how many were
        /// removed.
        /// </summary>
        public int DeleteSmsByUniqueIdentifier(string uniqueIdentifier)
        {
            using (var conn = CreateNewConnection())
            {
                DbCommand command = conn.CreateCommand();
                string condition = queryBuilder.CreateEqualsConditionWithParameter(_uniqueIdentifierColumnName, "@" + _uniqueIdentifierColumnName);
                string query = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = query;
                CreateParameter(command, uniqueIdentifier, _uniqueIdentifierColumnName);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes by primary key and returns the count. `UpgradeTableTo1_1_0_0` uses it to drop
        /// duplicates, and it runs on a connection of its own.
        /// </summary>
        public int DeleteSmsListById(List<int> idList)
        {
            if (idList == null || idList.Count == 0)
                return 0;
            using (var conn = CreateNewConnection())
            {
                DbCommand command = conn.CreateCommand();
                // The ids are put into the SQL as values, not parameters. An empty list returns
                // above.
                string condition = queryBuilder.CreateConditionWithIn(_idColumnName, CastToObjectArray(idList));
                string query = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = query;
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes every row of the listed groups. A null or empty list returns 0 before any
        /// connection is opened.
        /// </summary>
        public int DeleteByGroupId(List<int> groupIdList)
        {
            if (groupIdList == null || groupIdList.Count == 0)
                return 0;
            using (var conn = CreateNewConnection())
            {
                DbCommand command = conn.CreateCommand();
                string condition = queryBuilder.CreateConditionWithIn(_groupIdColumnName, CastToObjectArray(groupIdList));
                string query = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = query;
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes one phone number from each listed group. Group ids go inline into an `IN` list,
        /// and the phone number is bound as "@" plus the phone column name.
        /// </summary>
        public int DeleteByGroupIdAndPhoneNumber(List<int> groupIds, string phoneNumber)
        {
            if (groupIds == null || groupIds.Count == 0)
                return 0;
            using (var conn = CreateNewConnection())
            {
                DbCommand command = conn.CreateCommand();
                string groupIdCondition = queryBuilder.CreateConditionWithIn(_groupIdColumnName, CastToObjectArray(groupIds));
                string phoneNumberCondition = queryBuilder.CreateEqualsConditionWithParameter(_phoneNumberColumnName, null, false, false);
                string condition = queryBuilder.CombineConditions(new List<string>() { groupIdCondition, phoneNumberCondition }, true);
                string query = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = query;
                CreateParameter(command, phoneNumber, "@" + _phoneNumberColumnName);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Like `DeleteByGroupIdAndPhoneNumber`, but the groups are chosen by alias through a
        /// subquery on the groups table.
        /// </summary>
        public int DeleteByGroupAliasAndPhoneNumber(List<int> groupAliases, string phoneNumber)
        {
            if (groupAliases == null || groupAliases.Count == 0)
                return 0;
            using (var conn = CreateNewConnection())
            {

                DbCommand command = conn.CreateCommand();

                // The Groups table and its Alias and ID columns are named by literals here.
                // `GetSmsListByGroupAliasAndPhoneNumber` takes the same names from
                // `GroupsTableAdapter`, so a rename there must be repeated here.
                string aliasCondition = queryBuilder.CreateConditionWithIn("Alias", CastToObjectArray(groupAliases));
                string selectQuery = queryBuilder.CreateSelectQuery(new[] { "ID" }, "Groups", aliasCondition, null, false, false);
                string groupIdCondition = queryBuilder.CreateConditionWithIn(_groupIdColumnName, selectQuery);

                String phoneNumberCondition = queryBuilder.CreateEqualsConditionWithParameter(_phoneNumberColumnName, null, false, false);

                var condition = queryBuilder.CombineConditions(new List<string>() { groupIdCondition, phoneNumberCondition }, true);
                string query = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = query;
                CreateParameter(command, phoneNumber, "@" + _phoneNumberColumnName, DbType.String);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns all rows with the given unique identifier, possibly none. The condition is built
        /// first, and `GetSmsDataTable` later puts the full select into the command that already
        /// holds the binding.
        /// </summary>
        public List<Sms> GetSmsListByUniqueIdentifier(string uniqueIdentifier)
        {
            string condition = queryBuilder.CreateEqualsConditionWithParameter(_uniqueIdentifierColumnName, "@" + _uniqueIdentifierColumnName);
            using (var conn = CreateNewConnection())
            {
                DbCommand command = conn.CreateCommand();
                // The parameter is bound before the command has any text; only the name has to
                // match when the command executes.
                CreateParameter(command, uniqueIdentifier, _uniqueIdentifierColumnName);

                return GetSmsList(condition, null, command);
            }
        }

        /// <summary>
        /// `idList` is dereferenced before any check, so null throws here.
        /// </summary>
        public List<Sms> GetSmsListById(List<int> idList)
        {
            // The string array only carries a length. It sets how many indexed placeholders the
            // `IN` list gets, and `CreateParameterList` then binds one value per id.
            string condition = queryBuilder.CreateConditionWithInWithParameters(_idColumnName, new string[idList.Count]);
            using (var conn = CreateNewConnection())
            {
                DbCommand command = conn.CreateCommand();
                CreateParameterList(idList, command, _idColumnName);
                return GetSmsList(condition, null, command);
            }
        }

        /// <summary>
        /// Group ids are written into the SQL as boxed values, the same conversion
        /// `CastToObjectArray` performs, and only the phone number is a parameter.
        /// </summary>
        public List<Sms> GetSmsListByGroupIdAndPhoneNumber(List<int> groupIds, string phoneNumber)
        {
            var newGroupIds = new List<object>(groupIds.Cast<object>());
            string groupIdCondition = queryBuilder.CreateConditionWithIn(_groupIdColumnName, newGroupIds.ToArray());
            string phoneNumberCondition = queryBuilder.CreateEqualsConditionWithParameter(_phoneNumberColumnName, null, false, false);
            string condition = queryBuilder.CombineConditions(new List<string>() { groupIdCondition, phoneNumberCondition }, true);
            using (var conn = CreateNewConnection())
            {
                DbCommand command = conn.CreateCommand();
                CreateParameter(command, phoneNumber, "@" + _phoneNumberColumnName);
                return GetSmsList(condition, null, command);
            }
        }

        /// <summary>
        /// For group 5 and the phones ["a", "b"], the command holds the group parameter plus the
        /// phone column's parameters suffixed 0 and 1. These match the two placeholders sized by
        /// `new string[phoneNumbers.Count]`.
        /// </summary>
        public List<Sms> GetSmsListByGroupIdAndPhoneNumbers(int groupId, List<string> phoneNumbers)
        {
            var groupIdCondition = queryBuilder.CreateEqualsConditionWithParameter(_groupIdColumnName, null);
            var phoneNumberCondition = queryBuilder.CreateConditionWithInWithParameters(_phoneNumberColumnName, new string[phoneNumbers.Count], false, false);
            var condition = queryBuilder.CombineConditions(new List<string>() { groupIdCondition, phoneNumberCondition }, true);
            using (var conn = CreateNewConnection())
            {
                DbCommand command = conn.CreateCommand();
                CreateParameter(command, groupId, "@" + _groupIdColumnName);
                for (int i = 0; i < phoneNumbers.Count; i++)
                {
                    string phoneNumber = phoneNumbers[i];
                    CreateParameter(command, phoneNumber, "@" + _phoneNumberColumnName + i);
                }
                return GetSmsList(condition, null, command);
            }
        }

        /// <summary>
        /// Pages only when both `startIndex` and `count` are given; otherwise it returns every row
        /// of the listed groups. The paged select is written by hand, so it differs by database
        /// type.
        /// </summary>
        public List<Sms> GetSmsListByGroupIdList(List<int> groupIdList, int? startIndex = null, int? count = null)
        {
            var condition = queryBuilder.CreateConditionWithInWithParameters(_groupIdColumnName, new string[groupIdList.Count]);
            using (var conn = CreateNewConnection())
            {
                DbCommand command = conn.CreateCommand();
                CreateParameterList(groupIdList, command, _groupIdColumnName);
                List<Sms> smsList = null;
                if (startIndex.HasValue && count.HasValue)
                {
                    DataSetEAS.SmsDataTable table = new DataSetEAS.SmsDataTable();
                    // MySQL uses `LIMIT offset, count`. With `startIndex` 20 and `count` 10 this
                    // is `LIMIT 20, 10`: skip 20 rows and return at most 10. A start past the end
                    // yields an empty list.
                    if (databaseType == DatabaseType.MySQL)
                    {
                        string query = string.Format("SELECT * FROM {0} ", tableName);
                        query += condition;
                        query += string.Format(" LIMIT {0}, {1};", startIndex.Value, count.Value);
                        command.CommandText = query;
                        using (DbDataAdapter adapter = CreateDataAdapter())
                        {
                            adapter.SelectCommand = command;
                            adapter.Fill(table);
                        }
                        smsList = CreateSmsList(table);
                    }
                    else
                    {
                        // Without a `LIMIT`, the first `startIndex + count` rows are fetched with
                        // `TOP` and the page is cut in memory. Start 20 and count 10 fetches at
                        // most 30 rows.
                        string query = string.Format("SELECT TOP {0} * FROM {1} ", startIndex.Value + count.Value, tableName);
                        query = query + condition + ";";
                        command.CommandText = query;
                        using (DbDataAdapter adapter = CreateDataAdapter())
                        {
                            adapter.SelectCommand = command;
                            adapter.Fill(table);
                        }
                        smsList = CreateSmsList(table);
                        if (smsList != null)
                        {
                            // Continuing the example, 25 fetched rows give `GetRange(20, min(10,
                            // 5))`, which is 5 rows. If 20 or fewer rows come back, the method
                            // returns null rather than an empty list.
                            if (startIndex.Value < smsList.Count)
                            {
                                int countGots = Math.Min(count.Value, smsList.Count - startIndex.Value);
                                return smsList.GetRange(startIndex.Value, countGots);
                            }
                            return null;
                        }
                    }
                }
                else
                {
                    // Without complete paging arguments the unpaged shared read path is used.
                    smsList = GetSmsList(condition, null, command);
                }
                return smsList;
            }
        }

        /// <summary>
        /// A call with only the list binds to this overload rather than the one with optional
        /// parameters, because C# prefers the candidate that omits no optional arguments. The
        /// result equals the unpaged path above.
        /// </summary>
        public List<Sms> GetSmsListByGroupIdList(List<int> groupIdList)
        {
            using (var conn = CreateNewConnection())
            {
                var condition = queryBuilder.CreateConditionWithInWithParameters(_groupIdColumnName, new string[groupIdList.Count]);
                DbCommand command = conn.CreateCommand();
                CreateParameterList(groupIdList, command, _groupIdColumnName);
                return GetSmsList(condition, null, command);
            }
        }

        /// <summary>
        /// A `GroupsTableAdapter` is created only to read its column names. Its table name is read
        /// from the static field, so the rows come from groups whose alias is in the list, for one
        /// phone number.
        /// </summary>
        public List<Sms> GetSmsListByGroupAliasAndPhoneNumber(List<int> groupAliases, string phoneNumber)
        {
            GroupsTableAdapter groupsTableAdapter = new GroupsTableAdapter(this.databaseType);

            var newAliases = new List<object>(groupAliases.Cast<object>());
            string aliasCondition = queryBuilder.CreateConditionWithIn(groupsTableAdapter.AliasColumnName, newAliases.ToArray());
            string selectQuery = queryBuilder.CreateSelectQuery(new[] { groupsTableAdapter.IdColumnName }, GroupsTableAdapter.tableName, aliasCondition, null, false, false);
            string idCondition = queryBuilder.CreateConditionWithIn(_groupIdColumnName, selectQuery);
            string phoneNumberCondition = queryBuilder.CreateEqualsConditionWithParameter(_phoneNumberColumnName, null, false, false);
            string condition = queryBuilder.CombineConditions(new List<string>() { idCondition, phoneNumberCondition }, true);

            using (var conn = CreateNewConnection())
            {
                DbCommand command = conn.CreateCommand();
                CreateParameter(command, phoneNumber, "@" + _phoneNumberColumnName);
                return GetSmsList(condition, null, command);
            }
        }

        /// <summary>
        /// Returns the Sms rows that active outputs of kind Sms point to for one alert, optionally
        /// limited to one ase id. The join matches the Sms id against the active output's kind id
        /// column.
        /// </summary>
        public List<Sms> GetSmsListByActiveOutputIdList(int alertId, int? aseId = null)
        {
            using (var conn = CreateNewConnection())
            {
                List<Sms> list = new List<Sms>();
                DataTable table = new DataTable();

                var alertCondition = queryBuilder.CreateEqualsConditionWithParameter(ActiveOutputTableAdapter.AlertIdColumnName, null, false, true);
                var kindCondition = queryBuilder.CreateEqualsConditionWithParameter(ActiveOutputTableAdapter.KindColumnName, null, false, false);
                // When `aseId` is null this condition stays null and its parameter is not bound
                // either. The combined condition then filters on alert and kind only.
                string aseIdCondition = null;
                if (aseId != null) aseIdCondition = queryBuilder.CreateEqualsConditionWithParameter(ActiveOutputTableAdapter.AseIdColumnName, null, false, false);
                var condition = queryBuilder.CombineConditions(new List<string>() { alertCondition, kindCondition, aseIdCondition }, true);

                DbCommand command = conn.CreateCommand();

                CreateParameter(command, alertId, "@" + ActiveOutputTableAdapter.AlertIdColumnName);
                // The kind is compared as the string form of `OutputType.Sms`, so the stored kind
                // text must match what `OutputTypeConverter` produces.
                CreateParameter(command, OutputTypeConverter.OutputTypeToString(OutputType.Sms), "@" + ActiveOutputTableAdapter.KindColumnName);
                if (aseId != null)
                {
                    CreateParameter(command, aseId.Value, "@" + ActiveOutputTableAdapter.AseIdColumnName);
                }

                // The join is written by hand, and selecting only the Sms columns keeps the active
                // output columns out of the result table.
                string activeOutputTableJoin = string.Format("{0} INNER JOIN {1} ON {2} = {3}",
                    SmsTableAdapter.tableName, ActiveOutputTableAdapter.tableName,
                    SmsTableAdapter.tableName + "." + _idColumnName,
                    ActiveOutputTableAdapter.tableName + "." + ActiveOutputTableAdapter.KindIdColumnName);

                string query = queryBuilder.CreateSelectQuery(new[] { (SmsTableAdapter.tableName + ".*") }, activeOutputTableJoin, condition);
                command.CommandText = query;

                using (DbDataAdapter adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(table);
                }
                // Rows are read by literal column names instead of the typed row, because the
                // result is a plain `DataTable` filled from a join.
                if (table.Rows != null && table.Rows.Count > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        // `(int)` unboxing fails on `DBNull` or on any boxed type other than int,
                        // and the `as` casts give null for `DBNull`. A failing row is logged and
                        // skipped, and the remaining rows are still returned.
                        try
                        {
                            Sms uow = new Sms(
                                (int)row["ID"],
                                row["Latitude"] as double?,
                                row["Longitude"] as double?,
                                null,
                                row["Description"] as string,
                                row["CountryCode"] as string,
                                row["LanguageCode"] as string,
                                (int)row["GroupId"],
                                row["UserId"] as int?,
                                row["GSMNumber"] as string,
                                null);
                            list.Add(uow);
                        }
                        catch (Exception e)
                        {
                            // The exception is only logged, so a caller gets a shorter list and no
                            // error.
                            Logger.LogException(e);
                        }
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Adds a unique constraint on group id plus phone number when the table is created. This
        /// is the key that `InsertOrUpdate`'s duplicate-key branch and the update by group and
        /// phone depend on.
        /// </summary>
        public override bool CreateTable(DbConnection dbConnection)
        {
            string index = null;
            // On MSSQL the name gets a table prefix, because SQL Server requires constraint names
            // to be unique within a schema. With columns GroupId and GSMNumber, the name is
            // "uc_Sms_GroupIdGSMNumber" there and "uc_GroupIdGSMNumber" elsewhere.
            if (this.databaseType == DatabaseType.MSSQL) index = "Sms_";

            string uniqueConstraintName = "uc_" + index + _groupIdColumnName + _phoneNumberColumnName;
            string uniqueIndexQuery = queryBuilder.CreateUniqueConstraintQuery(uniqueConstraintName, new[] { _groupIdColumnName, _phoneNumberColumnName });
            
            // The base overload creates the table from the typed schema together with the extra
            // statements passed in.
            return CreateTable(new[] { uniqueIndexQuery }, dbConnection);
        }

        /// <summary>
        /// Prepares an older table for the unique key. It reads all rows sorted by group and phone,
        /// deletes every row that repeats the previous row's pair, then adds the constraint. It
        /// returns true only when adding the constraint succeeds.
        /// </summary>
        public bool UpgradeTableTo1_1_0_0()
        {
            using (var conn = CreateNewConnection())
            {
                DbCommand command = conn.CreateCommand();
                // The sort puts equal group and phone pairs next to each other, which is what lets
                // the single pass below find every duplicate.
                string orderBy = queryBuilder.OrderBy(new List<KeyValuePair<string, bool>> { new KeyValuePair<string, bool>(_groupIdColumnName, true), new KeyValuePair<string, bool>(_phoneNumberColumnName, true) });
                DataSetEAS.SmsDataTable table = GetSmsDataTable(null, orderBy, command);
                if (table != null && table.Rows != null && table.Rows.Count > 0)
                {
                    List<int> idList = new List<int>();
                    // The loop stops one short of the end so that `i + 1` stays in range. A table
                    // with one row skips the loop.
                    for (int i = 0; i < table.Rows.Count - 1; i++)
                    {
                        DataSetEAS.SmsRow row = table.Rows[i] as DataSetEAS.SmsRow;
                        DataSetEAS.SmsRow rowNext = table.Rows[i + 1] as DataSetEAS.SmsRow;
                        // For the pairs (g1,p1,id 3), (g1,p1,id 7), (g1,p1,id 9), (g2,p1,id 4),
                        // ids 7 and 9 are collected and 3 is kept. The first row of each run
                        // survives, in whatever order the database returns equal keys.
                        if (row != null && rowNext != null && row.GroupId == rowNext.GroupId && row.GSMNumber == rowNext.GSMNumber)
                        {
                            idList.Add(rowNext.ID);
                        }
                    }
                    // Only the constraint step below is inside the `try`. A failure while reading
                    // or deleting propagates to the caller instead of returning false.
                    if (idList.Count > 0)
                    {
                        DeleteSmsListById(idList);
                    }
                }

                // This builds the same name and constraint as `CreateTable`, so upgraded and new
                // tables end up with the same constraint.
                string index = null;
                if (this.databaseType == DatabaseType.MSSQL) index = "Sms_";

                string uniqueConstraintName = "uc_" + index + _groupIdColumnName + _phoneNumberColumnName;
                string uniqueIndexQuery = queryBuilder.CreateUniqueConstraintQuery(uniqueConstraintName, new[] { _groupIdColumnName, _phoneNumberColumnName });
                // If the constraint cannot be added, the exception is logged and false is
                // returned. Duplicates deleted above stay deleted.
                try
                {
                    command = conn.CreateCommand();
                    command.CommandText = queryBuilder.AlterTableConstraintQuery(tableName, uniqueIndexQuery, AlterTableType.Add);
                    command.ExecuteNonQuery();
                    return true;
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
            }
            return false;
        }

        /// <summary>
        /// Redefines the description column from the current dataset definition. It does this only
        /// on MySQL; other database types return false with no change.
        /// </summary>
        public bool UpgradeTableTo2_0_0_0()
        {
            try
            {
                // The MySQL check sits inside the `try`, so an error from the `ALTER` is logged
                // and reported as false.
                if (databaseType == DatabaseType.MySQL)
                {
                    using (DbConnection conn = CreateNewConnection())
                    {
                        DbCommand command = conn.CreateCommand();
                        var table = new DataSetEAS.SmsDataTable();
                        string descriptionColumn = queryBuilder.CreateColumn(table.DescriptionColumn);
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, descriptionColumn, AlterTableType.Modify);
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
        /// Adds latitude, then longitude, in two statements. If the second fails, false is returned
        /// although latitude has already been added.
        /// </summary>
        public bool UpgradeTableTo3_1_0_0()
        {
            try
            {
                using (DbConnection conn = CreateNewConnection())
                {
                    DbCommand command = conn.CreateCommand();
                    var table = new DataSetEAS.SmsDataTable();
                    string latitudeColumn = queryBuilder.CreateColumn(table.LatitudeColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, latitudeColumn, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    // A new command is created for each `ALTER` statement.
                    command = conn.CreateCommand();
                    string longitudeColumn = queryBuilder.CreateColumn(table.LongitudeColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, longitudeColumn, AlterTableType.Add);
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
        /// Adds the unique identifier column. Any failure is logged and reported as false.
        /// </summary>
        public bool UpgradeTableTo3_7_0_0()
        {
            try
            {
                using (DbConnection conn = CreateNewConnection())
                {
                    DbCommand command = conn.CreateCommand();
                    var table = new DataSetEAS.SmsDataTable();
                    string uniqueIdentifierColumn = queryBuilder.CreateColumn(table.UniqueIdentifier_Column);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, uniqueIdentifierColumn, AlterTableType.Add);
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }

            return false;
        }

        /// <summary>
        /// Adds country code, then language code, in separate statements. A failure on the second
        /// returns false with country code already in place.
        /// </summary>
        public bool UpgradeTableTo3_8_0_0()
        {
            try
            {
                using (DbConnection conn = CreateNewConnection())
                {
                    DbCommand command = conn.CreateCommand();
                    var table = new DataSetEAS.SmsDataTable();
                    string uniqueCountryCodeColumn = queryBuilder.CreateColumn(table.CountryCodeColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, uniqueCountryCodeColumn, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    command = conn.CreateCommand();
                    string uniqueLanguageCodeColumn = queryBuilder.CreateColumn(table.LanguageCodeColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, uniqueLanguageCodeColumn, AlterTableType.Add);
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
        /// Shared read path: it puts a select of the table with the given condition and order into
        /// the caller's command, replacing any text it had. It then fills a new typed table through
        /// a data adapter that is disposed afterwards. Callers must bind the parameters the
        /// condition needs before calling.
        /// </summary>
        private DataSetEAS.SmsDataTable GetSmsDataTable(string condition, string orderBy, DbCommand command)
        {
            var smsDataTable = new DataSetEAS.SmsDataTable();
            var query = queryBuilder.CreateSelectQuery(null, tableName, condition, orderBy);
            // Callers only create the command and bind parameters; this line gives it its text.
            command.CommandText = query;
            base.Adapter.SelectCommand = command;

            using (var adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(smsDataTable);
            }
            return smsDataTable;
        }

        /// <summary>
        /// Most readers end here: the condition and bindings prepared by the caller become a list
        /// of `Sms`.
        /// </summary>
        private List<Sms> GetSmsList(string condition, string orderBy, DbCommand command)
        {
            DataSetEAS.SmsDataTable table = GetSmsDataTable(condition, orderBy, command);
            return CreateSmsList(table);
        }

        /// <summary>
        /// Boxes each int into an object array, the element type the `IN` condition builder takes
        /// for inline values.
        /// </summary>
        private static object[] CastToObjectArray(IEnumerable<int> list)
        {
            var newList = new List<object>(list.Cast<object>());
            return newList.ToArray();
        }

        /// <summary>
        /// A null or empty table gives an empty list, never null, and rows keep the order the query
        /// returned.
        /// </summary>
        private static List<Sms> CreateSmsList(DataSetEAS.SmsDataTable table)
        {
            var list = new List<Sms>();
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                list.AddRange(table.Rows.Cast<DataSetEAS.SmsRow>().Select(CreateSms).Where(sms => sms != null));
            }
            return list;
        }

        /// <summary>
        /// Latitude and longitude are checked with `Is…Null` first because a typed row's getter
        /// throws on a `DBNull` column. This way a stored null becomes a null coordinate.
        /// </summary>
        private static Sms CreateSms(DataSetEAS.SmsRow row)
        {
            var latitude = row.IsLatitudeNull() ? null : new double?(row.Latitude);
            var longitude = row.IsLongitudeNull() ? null : new double?(row.Longitude);
            // `UserId` is always wrapped as a value, so a row written with no user comes back as
            // -1, not null.
            return new Sms(row.ID, latitude, longitude, null, row.Description, row.CountryCode, row.LanguageCode, row.GroupId, new int?(row.UserId), row.GSMNumber, row.UniqueIdentifier_);
        }

    }
}
