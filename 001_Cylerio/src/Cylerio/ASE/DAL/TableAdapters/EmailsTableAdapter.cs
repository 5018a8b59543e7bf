using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DAL.TableAdapters
{
    /// <summary>
    /// Provides methods to perform database operations on the table Emails.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class EmailsTableAdapter : DataTableAdapter<DataSetEAS.EmailsDataTable>
    {
        #region Member Variables

        private readonly string _idColumnName;
        private readonly string _groupIdColumnName;
        private readonly string _emailAddressColumnName;
        private readonly string _userIdColumnName;
        private readonly string _descriptionColumnName;
        private readonly string _latitudeColumnName;
        private readonly string _longitudeColumnName;
        private readonly string _uniqueIdentifierColumnName;
        private readonly string _countryCodeColumnName;
        private readonly string _languageCodeColumnName;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the EmailsTableAdapter class.
        /// </summary>
        /// <param name="databaseType">
        /// The type of the database provider.
        /// </param>
        public EmailsTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            // create an instance of the data table
            var emailsDataTable = new DataSetEAS.EmailsDataTable();

            // initialize the column names
            _idColumnName = emailsDataTable.IDColumn.ColumnName;
            _groupIdColumnName = emailsDataTable.GroupIdColumn.ColumnName;
            _emailAddressColumnName = emailsDataTable.EmailAddressColumn.ColumnName;
            _userIdColumnName = emailsDataTable.UserIdColumn.ColumnName;
            _descriptionColumnName = emailsDataTable.DescriptionColumn.ColumnName;
            _latitudeColumnName = emailsDataTable.LatitudeColumn.ColumnName;
            _longitudeColumnName = emailsDataTable.LongitudeColumn.ColumnName;
            _uniqueIdentifierColumnName = emailsDataTable.UniqueIdentifier_Column.ColumnName;
            _countryCodeColumnName = emailsDataTable.CountryCodeColumn.ColumnName;
            _languageCodeColumnName = emailsDataTable.LanguageCodeColumn.ColumnName;

            // Set last, after the column names are read. It tells the base class to keep the
            // connection open between operations.
            KeepConnectionOpen = true;
        }

        #endregion

        #region Insert Emails

        /// <summary>
        /// Tries to add a new email.
        /// </summary>
        /// <param name="email">
        /// The email to add.
        /// </param>
        /// <param name="insertUniqueIdentifier">
        /// A value indicating whether the unique identifier is going to be inserted.
        /// </param>
        /// <returns>
        /// The id of the new email or NaN.
        /// </returns>
        public int? InsertAndReturnId(DataModel.Emails.Email email, bool insertUniqueIdentifier = false)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                var columnNames = new List<string>
                                      {
                                          _groupIdColumnName,
                                          _emailAddressColumnName,
                                          _userIdColumnName,
                                          _descriptionColumnName,
                                          _latitudeColumnName,
                                          _longitudeColumnName,
                                          _countryCodeColumnName,
                                          _languageCodeColumnName
                                      };

                // The unique identifier column is added only when the caller asks for it. The
                // matching parameter below must be added under the same condition, or the
                // placeholder and parameter counts will not match.
                if (insertUniqueIdentifier)
                {
                    columnNames.Add(_uniqueIdentifierColumnName);
                }

                DbCommand command = dbConnection.CreateCommand();
                string query = queryBuilder.CreateInsertQueryWithParameters(tableName, columnNames.ToArray());

                command.CommandText = query;

                double? latitude = email.Latitude;
                double? longitude = email.Longitude;
                // The coordinates are passed by reference, so values the check changes are the
                // ones written. The email object itself is left as it is.
                Coordinate.ValidateCoordinate(ref latitude, ref longitude);

                CreateParameter(command, email.GroupId, "@" + _groupIdColumnName);
                CreateParameter(command, email.EmailAddress, "@" + _emailAddressColumnName);
                // A missing user id is stored as -1, not as NULL. Readers get -1 back as a value,
                // not as null.
                CreateParameter(command, email.UserId.HasValue ? email.UserId.Value : -1, "@" + _userIdColumnName);
                CreateParameter(command, email.Description, "@" + _descriptionColumnName);
                CreateParameter(command, latitude, "@" + _latitudeColumnName);
                CreateParameter(command, longitude, "@" + _longitudeColumnName);
                CreateParameter(command, email.CountryCode, "@" + _countryCodeColumnName);
                CreateParameter(command, email.LanguageCode, "@" + _languageCodeColumnName);

                if (insertUniqueIdentifier)
                {
                    CreateParameter(command, email.UniqueIdentifier, "@" + _uniqueIdentifierColumnName);
                }

                return InsertAndReturnId(command, dbConnection);
            }
        }

        /// <summary>
        /// Tries to add new emails.
        /// </summary>
        /// <param name="emails">
        /// The emails to add.
        /// </param>
        /// <returns>
        /// The number of inserted emails.
        /// </returns>
        public int Insert(DataModel.Emails.Email[] emails)
        {
            int result;
            // Both Access engines run one insert per email, and the results are added up. The
            // other engines get a single multi-row statement.
            if ((databaseType == DatabaseType.Access) || (databaseType == DatabaseType.Access2007))
            {
                result = 0;

                // access does not support batch insert queries
                // -> execute for each email one query
                using (DbConnection dbConnection = CreateNewConnection(true))
                {
                    foreach (DataModel.Emails.Email email in emails)
                    {
                        DbCommand command = dbConnection.CreateCommand();
                        string query = queryBuilder.CreateInsertQueryWithParameters(tableName, _groupIdColumnName,
                                                                                    _emailAddressColumnName,
                                                                                    _userIdColumnName,
                                                                                    _descriptionColumnName,
                                                                                    _latitudeColumnName,
                                                                                    _longitudeColumnName,
                                                                                    _countryCodeColumnName,
                                                                                    _languageCodeColumnName);

                        command.CommandText = query;

                        double? latitude = email.Latitude;
                        double? longitude = email.Longitude;
                        Coordinate.ValidateCoordinate(ref latitude, ref longitude);

                        CreateParameter(command, email.GroupId, "@" + _groupIdColumnName);
                        CreateParameter(command, email.EmailAddress, "@" + _emailAddressColumnName);
                        CreateParameter(command, email.UserId.HasValue ? email.UserId.Value : -1, "@" + _userIdColumnName);
                        CreateParameter(command, email.Description, "@" + _descriptionColumnName);
                        CreateParameter(command, latitude, "@" + _latitudeColumnName);
                        CreateParameter(command, longitude, "@" + _longitudeColumnName);
                        CreateParameter(command, email.CountryCode, "@" + _countryCodeColumnName);
                        CreateParameter(command, email.LanguageCode, "@" + _languageCodeColumnName);

                        // Each ExecuteNonQuery is added to the running total, so the return value
                        // counts rows, not emails that were tried.
                        result += command.ExecuteNonQuery();
                    }
                }

                return result;
            }
            // use batch query
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();
                // The multi-row query uses the column name plus the row index as each parameter
                // name. The names set in the loop below must keep that suffix scheme. With an
                // empty array, the query text depends on the query builder.
                command.CommandText = queryBuilder.CreateInsertQueryWithParameters(tableName,
                                                                                    new[]
                                                                                    {
                                                                                        _groupIdColumnName,
                                                                                        _emailAddressColumnName,
                                                                                        _userIdColumnName,
                                                                                        _descriptionColumnName,
                                                                                        _latitudeColumnName,
                                                                                        _longitudeColumnName,
                                                                                        _countryCodeColumnName,
                                                                                        _languageCodeColumnName
                                                                                    },
                                                                                    emails.Length);
                for (int id = 0; id < emails.Length; id++)
                {
                    DataModel.Emails.Email email = emails[id];

                    double? latitude = email.Latitude;
                    double? longitude = email.Longitude;
                    Coordinate.ValidateCoordinate(ref latitude, ref longitude);

                    // The parameter names end in the row index, for example "@GroupId0",
                    // "@GroupId1", and so on. These must match the placeholders the query builder
                    // created for emails.Length rows.
                    CreateParameter(command, email.GroupId, "@" + _groupIdColumnName + id);
                    CreateParameter(command, email.EmailAddress, "@" + _emailAddressColumnName + id);
                    CreateParameter(command, email.UserId.HasValue ? email.UserId.Value : -1,
                                    "@" + _userIdColumnName + id);
                    CreateParameter(command, email.Description, "@" + _descriptionColumnName + id);
                    CreateParameter(command, latitude, "@" + _latitudeColumnName + id);
                    CreateParameter(command, longitude, "@" + _longitudeColumnName + id);
                    CreateParameter(command, email.CountryCode, "@" + _countryCodeColumnName + id);
                    CreateParameter(command, email.LanguageCode, "@" + _languageCodeColumnName + id);
                }

                // execute query
                result = command.ExecuteNonQuery();
            }

            return result;
        }

        /// <summary>
        /// Confirms an email address.
        /// </summary>
        /// <param name="guid">
        /// The Guid associated with the validation process.
        /// </param>
        /// <returns>
        /// The id of the email address or NaN.
        /// </returns>
        public int? ConfirmEmailAddress(Guid guid)
        {
            // The id stays null when the left join already finds a matching address in Emails. In
            // that case nothing is inserted, but the confirmation is still deleted.
            int? emailId = null;

            // create an instance of the data table
            var emailConfirmationsDataTable = new DataSetEAS.EmailConfirmationsDataTable();

            // generate table and column names; the variables are used to improve readability
            string emailConfirmationsTableName = DataTableAdapter<DataSetEAS.EmailConfirmationsDataTable>.tableName;
            string emailConfirmationsGroupIdColumnName = emailConfirmationsTableName + "." + EmailConfirmationsTableAdapter.GroupIdColumnName;
            string emailConfirmationsEmailAddressColumnName = emailConfirmationsTableName + "." + EmailConfirmationsTableAdapter.EmailAddressColumnName;
            string emailConfirmationsUserIdColumnName = emailConfirmationsTableName + "." + EmailConfirmationsTableAdapter.UserIdColumnName;
            string emailConfirmationsDescriptionColumnName = emailConfirmationsTableName + "." + EmailConfirmationsTableAdapter.DescriptionColumnName;
            string emailConfirmationsLatitudeColumnName = emailConfirmationsTableName + "." + EmailConfirmationsTableAdapter.LatitudeColumnName;
            string emailConfirmationsLongitudeColumnName = emailConfirmationsTableName + "." + EmailConfirmationsTableAdapter.LongitudeColumnName;
            string emailConfirmationsCountryCodeColumnName = emailConfirmationsTableName + "." + EmailConfirmationsTableAdapter.CountryCodeColumnName;
            string emailConfirmationsLanguageCodeColumnName = emailConfirmationsTableName + "." + EmailConfirmationsTableAdapter.LanguageCodeColumnName;
            string emailsGroupIdColumnName = DataTableAdapter<DataSetEAS.EmailsDataTable>.tableName + "." + _groupIdColumnName;
            string emailsEmailAddressColumnName = DataTableAdapter<DataSetEAS.EmailsDataTable>.tableName + "." + _emailAddressColumnName;
            string emailsIdColumnName = DataTableAdapter<DataSetEAS.EmailsDataTable>.tableName + "." + _idColumnName;

            // query to get the email confirmation for the given guid
            string emailConfirmationCondition = queryBuilder.CreateEqualsConditionWithParameter(emailConfirmationsDataTable.EmailGuidColumn.ColumnName);

            // prepare result table
            var resultTable = new DataTable();

            // create left join query on the two tables
            string leftJoinQuery =
                queryBuilder.CreateLeftJoinQuery(tableName, emailConfirmationsTableName,
                                                 emailsGroupIdColumnName + "=" + emailConfirmationsGroupIdColumnName +
                                                 " AND " + emailsEmailAddressColumnName + "=" +
                                                 emailConfirmationsEmailAddressColumnName);

            // create main query
            string mainQuery = queryBuilder.CreateSelectQuery(new[]
                                                                  {
                                                                      emailsIdColumnName,
                                                                      emailConfirmationsGroupIdColumnName,
                                                                      emailConfirmationsEmailAddressColumnName
                                                                  }, leftJoinQuery, emailConfirmationCondition,
                                                              distinct: true);

            // execute query
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();
                command.CommandText = mainQuery;
                // The guid is bound as its string form, which is the default "D" format with
                // hyphens and lowercase letters.
                CreateParameter(command, guid.ToString(), "@" + emailConfirmationsDataTable.EmailGuidColumn.ColumnName);

                using (DbDataAdapter dataAdapter = CreateDataAdapter())
                {
                    dataAdapter.SelectCommand = command;
                    dataAdapter.Fill(resultTable);
                }

                // No row means the guid matched no confirmation that joins to an existing email.
                // The insert copies the confirmation's fields straight into Emails using INSERT
                // ... SELECT. If the guid is unknown, the select yields nothing.
                if (resultTable.Rows.Count == 0)
                {
                    // create insert query for missing email address
                    string selectQuery = queryBuilder.CreateSelectQuery(new[]
                                                                            {
                                                                                emailConfirmationsGroupIdColumnName,
                                                                                emailConfirmationsEmailAddressColumnName,
                                                                                emailConfirmationsUserIdColumnName,
                                                                                emailConfirmationsDescriptionColumnName,
                                                                                emailConfirmationsLatitudeColumnName,
                                                                                emailConfirmationsLongitudeColumnName,
                                                                                emailConfirmationsCountryCodeColumnName,
                                                                                emailConfirmationsLanguageCodeColumnName
                                                                            }, emailConfirmationsTableName,
                                                                        emailConfirmationCondition);


                    string insertQuery =
                        queryBuilder.CreateInsertSelectQuery(tableName, new[]
                                                                            {
                                                                                _groupIdColumnName,
                                                                                _emailAddressColumnName,
                                                                                _userIdColumnName,
                                                                                _descriptionColumnName,
                                                                                _latitudeColumnName,
                                                                                _longitudeColumnName,
                                                                                _countryCodeColumnName,
                                                                                _languageCodeColumnName
                                                                            }, selectQuery);

                    // execute query
                    command = dbConnection.CreateCommand();
                    command.CommandText = insertQuery;
                    CreateParameter(command, guid.ToString(),
                                    "@" + emailConfirmationsDataTable.EmailGuidColumn.ColumnName);
                    // The insert and the id lookup run on the same connection, so the id read back
                    // belongs to this insert.
                    emailId = InsertAndReturnId(command, dbConnection);
                }

                // create delete query
                string deleteQuery = queryBuilder.CreateDeleteQuery(emailConfirmationsTableName,
                                                                    emailConfirmationCondition);

                // execute query
                command = dbConnection.CreateCommand();
                // The confirmation is deleted whether or not a row was inserted, so each guid can
                // be used only once.
                command.CommandText = deleteQuery;
                CreateParameter(command, guid.ToString(), "@" + emailConfirmationsDataTable.EmailGuidColumn.ColumnName);
                command.ExecuteNonQuery();
            }

            // return email id
            return emailId;
        }

        #endregion

        #region Update Emails

        /// <summary>
        /// Updates the specified email address in the database.
        /// </summary>
        /// <param name="email">
        /// The email to update.
        /// </param>
        /// <returns>
        /// The number of affected rows.
        /// </returns>
        public int UpdateQuery(DataModel.Emails.Email email)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();

                // gets a query condition to find the correct email
                string condition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName);
                string query = queryBuilder.CreateUpdateQueryWithParameters(tableName, new[]
                                                                                       {
                                                                                           _emailAddressColumnName,
                                                                                           _descriptionColumnName,
                                                                                           _latitudeColumnName,
                                                                                           _longitudeColumnName,
                                                                                           _countryCodeColumnName,
                                                                                           _languageCodeColumnName
                                                                                       },
                                                                            condition);

                command.CommandText = query;

                double? latitude = email.Latitude;
                double? longitude = email.Longitude;
                Coordinate.ValidateCoordinate(ref latitude, ref longitude);

                CreateParameter(command, email.EmailAddress, "@" + _emailAddressColumnName);
                CreateParameter(command, email.Description, "@" + _descriptionColumnName);
                CreateParameter(command, latitude, "@" + _latitudeColumnName);
                CreateParameter(command, longitude, "@" + _longitudeColumnName);
                CreateParameter(command, email.CountryCode, "@" + _countryCodeColumnName);
                CreateParameter(command, email.LanguageCode, "@" + _languageCodeColumnName);
                CreateParameter(command, email.Id, "@" + _idColumnName);

                // execute query
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Updates the specified email address in the database by using the email unique identifier as identification.
        /// </summary>
        /// <param name="email">
        /// The email to update.
        /// </param>
        /// <returns>
        /// The number of affected rows.
        /// </returns>
        public int UpdateQueryByUniqueIdentifier(DataModel.Emails.Email email)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();

                // gets a query condition to find the correct email
                string condition = queryBuilder.CreateEqualsConditionWithParameter(_uniqueIdentifierColumnName);
                string query = queryBuilder.CreateUpdateQueryWithParameters(tableName, new[]
                                                                                       {
                                                                                           _emailAddressColumnName,
                                                                                           _descriptionColumnName,
                                                                                           _latitudeColumnName,
                                                                                           _longitudeColumnName,
                                                                                           _groupIdColumnName,
                                                                                           _countryCodeColumnName,
                                                                                           _languageCodeColumnName
                                                                                       },
                                                                            condition);

                command.CommandText = query;

                double? latitude = email.Latitude;
                double? longitude = email.Longitude;
                Coordinate.ValidateCoordinate(ref latitude, ref longitude);

                CreateParameter(command, email.EmailAddress, "@" + _emailAddressColumnName);
                CreateParameter(command, email.Description, "@" + _descriptionColumnName);
                CreateParameter(command, latitude, "@" + _latitudeColumnName);
                CreateParameter(command, longitude, "@" + _longitudeColumnName);
                CreateParameter(command, email.GroupId, "@" + _groupIdColumnName);
                CreateParameter(command, email.CountryCode, "@" + _countryCodeColumnName);
                CreateParameter(command, email.LanguageCode, "@" + _languageCodeColumnName);
                CreateParameter(command, email.UniqueIdentifier, "@" + _uniqueIdentifierColumnName);

                // execute query
                return command.ExecuteNonQuery();
            }
        }

        #endregion

        #region Delete Emails

        /// <summary>
        /// Deletes the email address with the specified unique identifier from the database.
        /// </summary>
        /// <param name="uniqueIdentifier">
        /// The unique identifier of the email to delete.
        /// </param>
        /// <returns>
        /// The number of affected rows.
        /// </returns>
        public int DeleteEmailByUniqueIdentifier(string uniqueIdentifier)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();

                string condition = queryBuilder.CreateEqualsConditionWithParameter(
                    _uniqueIdentifierColumnName, "@" + _uniqueIdentifierColumnName);
                string deleteQuery = queryBuilder.CreateDeleteQuery(tableName, condition);

                // create delete query
                command.CommandText = deleteQuery;
                // This parameter name has no "@", unlike the placeholder in the condition. How it
                // binds depends on CreateParameter.
                CreateParameter(command, uniqueIdentifier, _uniqueIdentifierColumnName);

                // execute query
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes the specified emails from the database.
        /// </summary>
        /// <param name="idList">
        /// A list with ids of emails.
        /// </param>
        /// <returns>
        /// The number of deleted emails.
        /// </returns>
        public int DeleteEmailListById(List<int> idList)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();
                // The array is used only for its length, one placeholder per id.
                // CreateParameterList must add exactly idList.Count parameters in the same order.
                string condition = queryBuilder.CreateConditionWithInWithParameters(_idColumnName, new string[idList.Count], false, true);
                string deleteQuery = queryBuilder.CreateDeleteQuery(tableName, condition);

                // create delete query
                command.CommandText = deleteQuery;
                CreateParameterList(idList, command, _idColumnName);

                // execute query
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes the specified emails from the database.
        /// </summary>
        /// <param name="groupIdList">
        /// A list with ids of groups.
        /// </param>
        /// <returns>
        /// The number of deleted emails.
        /// </returns>
        // ReSharper disable InconsistentNaming
        public int DeleteByGroupId(List<int> groupIdList)
            // ReSharper restore InconsistentNaming
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();
                string condition = queryBuilder.CreateConditionWithInWithParameters(_groupIdColumnName, new string[groupIdList.Count], false, true);
                // The variable is reused, so it now holds the full delete statement, not just the
                // condition.
                condition = queryBuilder.CreateDeleteQuery(tableName, condition);

                // create delete query
                command.CommandText = condition;
                CreateParameterList(groupIdList, command, _groupIdColumnName);

                // execute query
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes the specified emails from the database.
        /// </summary>
        /// <param name="groupIds">
        /// The ids of the groups.
        /// </param>
        /// <param name="emailAddress">
        /// The email address.
        /// </param>
        /// <returns>
        /// The number of deleted emails.
        /// </returns>
        public int DeleteByGroupIdAndEmailAddress(List<int> groupIds, string emailAddress)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();

                // create condition
                string idCondition = queryBuilder.CreateConditionWithInWithParameters(_groupIdColumnName, new string[groupIds.Count]);
                // addCondition is false so that this part has no keyword of its own.
                // CombineConditions then joins the parts into a single condition.
                string mailCondition = queryBuilder.CreateEqualsConditionWithParameter(_emailAddressColumnName, addCondition: false);
                string condition = queryBuilder.CombineConditions(new List<string> { idCondition, mailCondition });

                string deleteQuery = queryBuilder.CreateDeleteQuery(tableName, condition);

                // add parameters
                command.CommandText = deleteQuery;
                CreateParameterList(groupIds, command, _groupIdColumnName);
                CreateParameter(command, emailAddress, "@" + _emailAddressColumnName);

                // execute query
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes the specified emails from the database.
        /// </summary>
        /// <param name="groupAliases">
        /// The aliases of the groups.
        /// </param>
        /// <param name="emailAddress">
        /// The email address.
        /// </param>
        /// <returns>
        /// The number of deleted emails.
        /// </returns>
        public int DeleteByGroupAliasAndEmailAddress(List<int> groupAliases, string emailAddress)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();

                // create group table adapter
                var groupsTableAdapter = new GroupsTableAdapter(databaseType);

                // create condition to find group ids by alias
                string groupAliasesCondition = queryBuilder.CreateConditionWithInWithParameters(
                    groupsTableAdapter.AliasColumnName, new string[groupAliases.Count]);

                // The group ids come from a subquery on Groups. Deleting by alias therefore needs
                // no separate round trip to look up the ids.
                string getGroupIdsQuery = queryBuilder.CreateSelectQuery(
                    new[] { groupsTableAdapter.IdColumnName }, DataTableAdapter<DataSetEAS.GroupsDataTable>.tableName, groupAliasesCondition);

                // create condition to find the correct emails
                string groupIdCondition = queryBuilder.CreateConditionWithIn(_groupIdColumnName, getGroupIdsQuery);
                string mailCondition = queryBuilder.CreateEqualsConditionWithParameter(_emailAddressColumnName, addCondition: false);

                // combine conditions
                string condition = queryBuilder.CombineConditions(new List<string> { groupIdCondition, mailCondition });

                string deleteQuery = queryBuilder.CreateDeleteQuery(tableName, condition);

                // add parameters
                command.CommandText = deleteQuery;
                // group alias parameter will be used for the inner query to give it a distinct name for the where parameter
                // as a column name (like "alias") cannot be used in parameter names
                CreateParameterList(groupAliases, command, groupsTableAdapter.AliasColumnName);
                CreateParameter(command, emailAddress, "@" + _emailAddressColumnName);

                // execute query
                return command.ExecuteNonQuery();
            }
        }

        #endregion

        #region Get Emails
        
        /// <summary>
        /// Gets the emails with the specified unique identifier from the database.
        /// </summary>
        /// <param name="uniqueIdentifier">
        /// The unique identifier of the email.
        /// </param>
        /// <returns>
        /// A list of emailss.
        /// </returns>
        public List<DataModel.Emails.Email> GetEmailsByUniqueIdentifier(string uniqueIdentifier)
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();

                // create parameter to add to the parameter collection
                CreateParameter(command, uniqueIdentifier, _uniqueIdentifierColumnName);

                // create condition
                string condition = queryBuilder.CreateEqualsConditionWithParameter(_uniqueIdentifierColumnName, "@" + _uniqueIdentifierColumnName);

                return GetEmailList(condition, command: command);
            }
        }
        
        /// <summary>
        /// Gets the emails with the specified ids from the database.
        /// </summary>
        /// <param name="idList">
        /// A list with ids of emails.
        /// </param>
        /// <returns>
        /// A list of emails.
        /// </returns>
        // ReSharper disable InconsistentNaming
        public List<DataModel.Emails.Email> GetEmailsById(List<int> idList)
            // ReSharper restore InconsistentNaming
        {
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();

                // create parameter to add to the parameter collection
                CreateParameterList(idList, command, _idColumnName);

                string condition = queryBuilder.CreateConditionWithInWithParameters(_idColumnName, new string[idList.Count]);

                return GetEmailList(condition, command: command);
            }
        }

        /// <summary>
        /// Gets the emails for the specified group ids from the database.
        /// </summary>
        /// <param name="groupIdList">
        /// A list with ids of groups.
        /// </param>
        /// <param name="startIndex">
        /// The (optional) index of the first email to be retrieved.
        /// </param>
        /// <param name="count">
        /// The (optional) total count of emails to be retrieved.
        /// </param>
        /// <returns>
        /// A list of emails.
        /// </returns>
        // ReSharper disable InconsistentNaming
        public List<DataModel.Emails.Email> GetEmailListByGroupIdList(List<int> groupIdList, int? startIndex = null, int? count = null)
            // ReSharper restore InconsistentNaming
        {
            // create condition to get only the emails of the specified groups
            string condition = queryBuilder.CreateConditionWithInWithParameters(_groupIdColumnName, new string[groupIdList.Count]);

            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();

                // create parameter to add to the parameter collection
                CreateParameterList(groupIdList, command, _groupIdColumnName);

                // default case: return all emails
                List<DataModel.Emails.Email> emailList = null;
                // Paging happens only when both startIndex and count are given. If only one is
                // given, the full list is returned.
                if (startIndex != null && count != null)
                {
                    var emailsTable = new DataSetEAS.EmailsDataTable();

                    // return the specified page
                    // example: we want three emails and an index of four (second page)
                    // -> TOP 7 gives us all emails because we want entry four to six
                    if (databaseType == DatabaseType.MySQL)
                    {
                        // use LIMIT
                        string query = $"SELECT * FROM {DataTableAdapter<DataSetEAS.EmailsDataTable>.tableName} ";
                        query += condition;
                        // MySQL's LIMIT takes an offset and a row count, so the database returns
                        // only the page itself. The values come from ints, so nothing but digits
                        // is placed in the query text.
                        query += $" LIMIT {startIndex.Value}, {count.Value};";
                        command.CommandText = query;

                        // execute query
                        using (DbDataAdapter dataAdapter = CreateDataAdapter())
                        {
                            dataAdapter.SelectCommand = command;
                            dataAdapter.Fill(emailsTable);
                        }

                        emailList = CreateEmailList(emailsTable);
                    }
                    else
                    {
                        // use TOP
                        string query = $"SELECT TOP {startIndex.Value + count.Value} * FROM {DataTableAdapter<DataSetEAS.EmailsDataTable>.tableName} ";
                        query += condition + ";";
                        command.CommandText = query;

                        // execute query
                        using (DbDataAdapter dataAdapter = CreateDataAdapter())
                        {
                            dataAdapter.SelectCommand = command;
                            dataAdapter.Fill(emailsTable);
                        }

                        emailList = CreateEmailList(emailsTable);

                        // return the specified page by getting a page from the returned list
                        // example: we want three emails and an index of four (second page)
                        // -> TOP 7 (index + count) gives us emails from the first to the seventh entry
                        // -> we need to get only the entries four to six
                        if (emailList != null && startIndex.Value < emailList.Count) // if value is valid the start index must be in the range
                        {
                            // get next value that is either the number of page emails or the remaining number of emails for the last page
                            int range = Math.Min(count.Value, emailList.Count - startIndex.Value);

                            return emailList.GetRange(startIndex.Value, range);
                        }

                        return null;
                    }
                }
                else
                {
                    emailList = GetEmailList(condition, command: command);
                }

                return emailList;
            }
        }

        /// <summary>
        /// Gets the emails for the specified group ids and email address from the database.
        /// </summary>
        /// <param name="groupIds">
        /// The ids of the groups.
        /// </param>
        /// <param name="emailAddress">
        /// The email address.
        /// </param>
        /// <returns>
        /// A list of emails.
        /// </returns>
        public List<DataModel.Emails.Email> GetEmailListByGroupIdAndEmailAddress(List<int> groupIds, string emailAddress)
        {
            // create conditions
            string idCondition = queryBuilder.CreateConditionWithInWithParameters(_groupIdColumnName, new string[groupIds.Count]);
            string mailCondition = queryBuilder.CreateEqualsConditionWithParameter(_emailAddressColumnName, addCondition: false);
            string condition = queryBuilder.CombineConditions(new List<string> { idCondition, mailCondition });

            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();

                // create parameters to add to the parameter collection
                CreateParameterList(groupIds, command, _groupIdColumnName);
                CreateParameter(command, emailAddress, "@" + _emailAddressColumnName);

                return GetEmailList(condition, command: command);
            }
        }

        /// <summary>
        /// Gets the emails for the specified group ids and email address from the database.
        /// </summary>
        /// <param name="groupId">
        /// The id of the group.
        /// </param>
        /// <param name="emailAddresses">
        /// A list with email addresses.
        /// </param>
        /// <returns>
        /// A list of emails.
        /// </returns>
        public List<DataModel.Emails.Email> GetEmailListByGroupIdAndEmailAddresses(int groupId, List<string> emailAddresses)
        {
            // create conditions
            string idCondition = queryBuilder.CreateEqualsConditionWithParameter(_groupIdColumnName);
            string mailCondition = queryBuilder.CreateConditionWithInWithParameters(_emailAddressColumnName, new string[emailAddresses.Count], addCondition: false);
            string condition = queryBuilder.CombineConditions(new List<string> { idCondition, mailCondition });

            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();

                // create parameters to add to the parameter collection
                CreateParameter(command, groupId, "@" + _groupIdColumnName);
                for (var index = 0; index < emailAddresses.Count; index++)
                {
                    string emailAddress = emailAddresses[index];
                    // The index suffix must match the numbered placeholders made for
                    // emailAddresses.Count values.
                    CreateParameter(command, emailAddress, "@" + _emailAddressColumnName + index);
                }

                return GetEmailList(condition, command: command);
            }
        }

        /// <summary>
        /// Gets the emails for the specified group aliases and email address from the database.
        /// </summary>
        /// <param name="groupAliases">
        /// The aliases of the groups.
        /// </param>
        /// <param name="emailAddress">
        /// The email address.
        /// </param>
        /// <returns>
        /// A list of emails.
        /// </returns>
        public List<DataModel.Emails.Email> GetEmailListByGroupAliasAndEmailAddress(List<int> groupAliases, string emailAddress)
        {
            // create group table adapter
            var groupsTableAdapter = new GroupsTableAdapter(databaseType);

            // create condition to find group ids by alias
            string groupCondition = queryBuilder.CreateConditionWithInWithParameters(
                groupsTableAdapter.AliasColumnName, new string[groupAliases.Count]);

            string getGroupIdsQuery = queryBuilder.CreateSelectQuery(
                new[] { groupsTableAdapter.IdColumnName }, DataTableAdapter<DataSetEAS.GroupsDataTable>.tableName, groupCondition);

            // create conditions
            string idCondition = queryBuilder.CreateConditionWithIn(_groupIdColumnName, getGroupIdsQuery);
            string mailCondition = queryBuilder.CreateEqualsConditionWithParameter(_emailAddressColumnName, addCondition: false);
            string condition = queryBuilder.CombineConditions(new List<string> { idCondition, mailCondition });

            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();

                // create parameters to add to the parameter collection
                CreateParameterList(groupAliases, command, groupsTableAdapter.AliasColumnName);
                CreateParameter(command, emailAddress, "@" + _emailAddressColumnName);

                return GetEmailList(condition, command: command);
            }
        }

        /// <summary>
        /// Gets the emails for the specified alert id and for which output is activated from the database.
        /// </summary>
        /// <param name="alertId">
        /// The id of the alert.
        /// </param>
        /// <param name="aseId">
        /// The (optional) id of the ASE.
        /// </param>
        /// <returns>
        /// A list of emails.
        /// </returns>
        public List<DataModel.Emails.Email> GetEmailListByActiveOutputIdList(int alertId, int? aseId = null)
        {
            var result = new List<DataModel.Emails.Email>();

            // prepare result data table
            var resultTable = new DataTable();

            // create conditions
            string alertIdCondition = queryBuilder.CreateEqualsConditionWithParameter(ActiveOutputTableAdapter.AlertIdColumnName, addCondition: false, forceUsingNamedParameters: true);
            string kindCondition = queryBuilder.CreateEqualsConditionWithParameter(ActiveOutputTableAdapter.KindColumnName, addCondition: false);
            string aseIdCondition = null;
            if (aseId != null)
            {
                aseIdCondition = queryBuilder.CreateEqualsConditionWithParameter(ActiveOutputTableAdapter.AseIdColumnName, addCondition: false);
            }
            // A null aseIdCondition is passed in when no ASE id is given. This relies on
            // CombineConditions skipping null parts.
            string condition = queryBuilder.CombineConditions(new List<string> { alertIdCondition, kindCondition, aseIdCondition });

            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                DbCommand command = dbConnection.CreateCommand();

                // create parameters to add to the parameter collection
                CreateParameter(command, alertId, "@" + ActiveOutputTableAdapter.AlertIdColumnName);
                // The kind filter keeps only active outputs of type email, so KindId is matched
                // against Emails.ID.
                CreateParameter(command, OutputTypeConverter.OutputTypeToString(OutputType.Email), "@" + ActiveOutputTableAdapter.KindColumnName);
                if (aseId != null)
                {
                    CreateParameter(command, aseId.Value, "@" + ActiveOutputTableAdapter.AseIdColumnName);
                }

                // create query
                string joinCommand = string.Format("{0} INNER JOIN {1} ON {2} = {3}"
                   , DataTableAdapter<DataSetEAS.EmailsDataTable>.tableName
                   , DataTableAdapter<DataSetEAS.ActiveOutputDataTable>.tableName
                   , DataTableAdapter<DataSetEAS.EmailsDataTable>.tableName + "." + _idColumnName
                   , DataTableAdapter<DataSetEAS.ActiveOutputDataTable>.tableName + "." + ActiveOutputTableAdapter.KindIdColumnName
                   );

                // Only the Emails columns are selected, so the fields read below come from the
                // Emails row, not from the joined table.
                string query = queryBuilder.CreateSelectQuery(new[] { DataTableAdapter<DataSetEAS.EmailsDataTable>.tableName + ".*" }, joinCommand, condition);

                command.CommandText = query;

                // execute query
                using (DbDataAdapter dataAdapter = CreateDataAdapter())
                {
                    dataAdapter.SelectCommand = command;
                    dataAdapter.Fill(resultTable);
                }

                if ((resultTable.Rows != null) && (resultTable.Rows.Count > 0))
                {
                    foreach (DataRow resultRow in resultTable.Rows)
                    {
                        // A row that fails conversion, for example a null group id cast to int, is
                        // logged and skipped. The rest of the list is still returned.
                        try
                        {
                            // create Email object
                            var email = new DataModel.Emails.Email(
                                (int)resultRow[_idColumnName],
                                resultRow[_latitudeColumnName] as double?,
                                resultRow[_longitudeColumnName] as double?,
                                null,
                                resultRow[_descriptionColumnName] as string,
                                resultRow[_countryCodeColumnName] as string,
                                resultRow[_languageCodeColumnName] as string,
                                (int)resultRow[_groupIdColumnName],
                                resultRow[_userIdColumnName] as int?,
                                resultRow[_emailAddressColumnName] as string
                                );

                            result.Add(email);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex);
                        }
                    }
                }
            }

            return result;
        }

        #endregion

        #region Create And Update Table

        /// <summary>
        /// Creates the Emails table in the database.
        /// </summary>
        /// <param name="dbConnection">
        /// If the method is used within a transaction a external connection can be used. This connection will not 
        /// be closed within the method.
        /// </param>
        /// <returns>
        /// A value indicating whether the creation succeeded (true) or failed (false).
        /// </returns>
        public override bool CreateTable(DbConnection dbConnection)
        {
            // The prefix is used only on MSSQL. Every other engine gets an empty prefix.
            var sqlServerPrefix = "";
            if (databaseType == DatabaseType.MSSQL)
            {
                sqlServerPrefix = "Emails_";
            }

            // On MSSQL the name gets a table prefix. Without the prefix, MSSQL would reject this
            // name if another table already has a constraint with the same name. Other engines use
            // the plain name "uc_" + group column + address column.
            string uniqueConstraintName = "uc_" + sqlServerPrefix + _groupIdColumnName + _emailAddressColumnName;
            string constraintQuery = queryBuilder.CreateUniqueConstraintQuery(uniqueConstraintName, new[] { _groupIdColumnName, _emailAddressColumnName });

            return CreateTable(new[] { constraintQuery }, dbConnection);
        }

        /// <summary>
        /// Upgrades the table to the version 1.1.0.0.
        /// </summary>
        /// <returns>
        /// A value indicating whether the update succeeded (true) or failed (false).
        /// </returns>
        public bool UpgradeTableTo1_1_0_0()
        {
            try
            {
                // there may be duplicated entries in the table; to delete these duplicates we need all entries
                // and a condition to sort the entries
                string orderCondition = queryBuilder.OrderBy(
                        new List<KeyValuePair<string, bool>>
                        {
                            new KeyValuePair<string, bool>(_groupIdColumnName, true),
                            new KeyValuePair<string, bool>(_emailAddressColumnName, true),
                        });

                using (DbConnection dbConnection = CreateNewConnection(true))
                {
                    DbCommand command = dbConnection.CreateCommand();

                    // A null condition selects every row, so the whole table is loaded into memory
                    // for the duplicate scan.
                    DataSetEAS.EmailsDataTable emailsTable = GetEmailDataTable(null, orderCondition, command);

                    if ((emailsTable != null) && (emailsTable.Rows != null) && (emailsTable.Rows.Count > 0))
                    {
                        // delete duplicated entries
                        var idsToDelete = new List<int>();
                        // The rows are sorted by group id and then address, so duplicates sit next
                        // to each other. Comparing each row with the next marks every copy after
                        // the first. With rows (1,a),(1,a),(1,a),(2,b), the second and third are
                        // marked and the first is kept.
                        for (int index = 0; index < emailsTable.Rows.Count - 1; index++)
                        {
                            var currentRow = emailsTable.Rows[index] as DataSetEAS.EmailsRow;
                            var nextRow = emailsTable.Rows[index + 1] as DataSetEAS.EmailsRow;

                            if ((currentRow != null) && (nextRow != null)
                                && (currentRow.GroupId == nextRow.GroupId)
                                && (currentRow.EmailAddress == nextRow.EmailAddress))
                            {
                                idsToDelete.Add(nextRow.ID);
                            }
                        }

                        if (idsToDelete.Count > 0)
                        {
                            // The duplicates have to be removed before the unique constraint is
                            // added below, or adding the constraint would fail on the existing
                            // rows.
                            DeleteEmailListById(idsToDelete);
                        }
                    }

                    // A new command is created because the old one still holds the select text and
                    // its parameters.
                    command = dbConnection.CreateCommand();

                    var sqlServerPrefix = "";
                    if (databaseType == DatabaseType.MSSQL)
                    {
                        sqlServerPrefix = "Emails_";
                    }

                    // This name must be built the same way as in CreateTable, so that both paths
                    // create a constraint with the same name.
                    string uniqueConstraintName = "uc_" + sqlServerPrefix + _groupIdColumnName + _emailAddressColumnName;
                    string constraintQuery = queryBuilder.CreateUniqueConstraintQuery(uniqueConstraintName, new[] { _groupIdColumnName, _emailAddressColumnName });

                    command.CommandText = queryBuilder.AlterTableConstraintQuery(tableName, constraintQuery, AlterTableType.Add);
                    command.ExecuteNonQuery();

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
        /// Upgrades the table to the version 2.0.0.0.
        /// </summary>
        /// <returns>
        /// A value indicating whether the update succeeded (true) or failed (false).
        /// </returns>
        public bool UpgradeTableTo2_0_0_0()
        {
            // this is another try to make the description field for the email multilined
            try
            {
                // this is only for mysql
                if (databaseType == DatabaseType.MySQL)
                {
                    using (DbConnection dbConnection = CreateNewConnection(true))
                    {
                        DbCommand command = dbConnection.CreateCommand();
                        var dataTable = new DataSetEAS.EmailsDataTable();

                        string column = queryBuilder.CreateColumn(dataTable.DescriptionColumn);
                        // MODIFY redefines the description column from the data table's current
                        // definition.
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Modify);
                        command.ExecuteNonQuery();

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
        /// Upgrades the table from version 3.0.0.0 to version 3.1.0.0.
        /// </summary>
        /// <returns>
        /// A value indicating whether the update succeeded (true) or failed (false).
        /// </returns>
        public bool UpgradeTableTo3_1_0_0()
        {
            try
            {
                using (DbConnection dbConnection = CreateNewConnection(true))
                {
                    DbCommand command = dbConnection.CreateCommand();
                    var dataTable = new DataSetEAS.EmailsDataTable();

                    // add latitude column
                    string column = queryBuilder.CreateColumn(dataTable.LatitudeColumn);
                    // Each column is added by its own statement. If the second fails, the first
                    // stays added and false is returned.
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    // add longitude column
                    command = dbConnection.CreateCommand();
                    column = queryBuilder.CreateColumn(dataTable.LongitudeColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();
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
        /// Upgrades the table from version 3.6.0.0 to version 3.7.0.0.
        /// </summary>
        /// <returns>
        /// A value indicating whether the update succeeded (true) or failed (false).
        /// </returns>
        public bool UpgradeTableTo3_7_0_0()
        {
            try
            {
                using (DbConnection dbConnection = CreateNewConnection(true))
                {
                    DbCommand command = dbConnection.CreateCommand();
                    var dataTable = new DataSetEAS.EmailsDataTable();

                    // add unique identifier column
                    string column = queryBuilder.CreateColumn(dataTable.UniqueIdentifier_Column);
                    // The column definition comes from the typed data table, so any change there
                    // changes the column this upgrade adds.
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();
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
        /// Upgrades the table from version 3.7.0.0 to version 3.8.0.0.
        /// </summary>
        /// <returns>
        /// A value indicating whether the update succeeded (true) or failed (false).
        /// </returns>
        public bool UpgradeTableTo3_8_0_0()
        {
            try
            {
                using (DbConnection dbConnection = CreateNewConnection(true))
                {
                    DbCommand command = dbConnection.CreateCommand();
                    var dataTable = new DataSetEAS.EmailsDataTable();

                    // add country code
                    string column = queryBuilder.CreateColumn(dataTable.CountryCodeColumn);
                    // Country and language are added one after the other. If the language step
                    // fails, the country column is left in place and false is returned.
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    // add language code
                    command = dbConnection.CreateCommand();
                    column = queryBuilder.CreateColumn(dataTable.LanguageCodeColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();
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

        #region Create Objects

        /// <summary>
        /// The command must come with its parameters already set. Only the command text is replaced
        /// here.
        /// </summary>
        private DataSetEAS.EmailsDataTable GetEmailDataTable(string condition, string orderBy, DbCommand command)
        {
            var emailTable = new DataSetEAS.EmailsDataTable();

            // create query
            string query = queryBuilder.CreateSelectQuery(rawTableName: tableName, condition: condition, orderBy: orderBy);

            command.CommandText = query;

            // execute query
            using (DbDataAdapter dataAdapter = CreateDataAdapter())
            {
                dataAdapter.SelectCommand = command;
                dataAdapter.Fill(emailTable);
            }

            return emailTable;
        }

        /// <summary>
        /// The default null command would fail in GetEmailDataTable, so every caller passes one.
        /// </summary>
        private List<DataModel.Emails.Email> GetEmailList(string condition = null, string orderBy = null, DbCommand command = null)
        {
            // query the emails from the database and create email objects
            DataSetEAS.EmailsDataTable emailTable = GetEmailDataTable(condition, orderBy, command);
            return CreateEmailList(emailTable);
        }

        private static DataModel.Emails.Email CreateEmail(DataSetEAS.EmailsRow row)
        {
            // Null coordinates are checked before the values are read, because the typed row's
            // getters throw on DBNull.
            double? latitude = row.IsLatitudeNull() ? (double?)null : row.Latitude;
            double? longitude = row.IsLongitudeNull() ? (double?)null : row.Longitude;
            var email = new DataModel.Emails.Email(row.ID, latitude, longitude, null, row.Description, row.CountryCode, row.LanguageCode,
                                                   row.GroupId, row.UserId, row.EmailAddress, row.UniqueIdentifier_);

            return email;
        }

        private static List<DataModel.Emails.Email> CreateEmailList(DataTable table)
        {
            var list = new List<DataModel.Emails.Email>();
            if ((table != null) && (table.Rows != null) && (table.Rows.Count > 0))
            {
                // Rows are cast to EmailsRow inside the query, so a table whose rows are not typed
                // EmailsRow throws here. CreateEmail never returns null, so the Where filter
                // passes every row through. An empty or null table gives an empty list, never
                // null.
                list.AddRange(((from DataSetEAS.EmailsRow emailTableRow in table.Rows
                                select CreateEmail(emailTableRow))).Where(email => email != null));
            }

            return list;
        }

        #endregion
    }
}
