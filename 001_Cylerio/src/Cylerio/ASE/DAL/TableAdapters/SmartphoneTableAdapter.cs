/*
 * Reads and writes smartphone registrations in a table whose column names come from the typed
 * SmartphoneDataTable, turning Smartphone objects into parameterized SQL built by the inherited
 * queryBuilder and back. Writes pass coordinates through Coordinate.ValidateCoordinate and dates
 * through DatabaseManager.DateTimeInSeconds before binding them as named parameters. Reads fill a
 * typed table and convert each row with CreateSmartphone. Most reads join the smartphone-to-group
 * link table ordered by smartphone id, and CreateSmartphoneList2 folds one smartphone's repeated
 * rows into a single object with its group ids. Methods without a connection argument open and
 * dispose their own, while those taking a DbConnection use the caller's and do not dispose it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using System.Linq;
using System.Data.Common;
using System.Data;
using DataTableAdapter = Cylerio.CommonLibrary.Database.DataTableAdapter<Cylerio.ASE.DAL.DataSetEAS.SmartphoneDataTable>;
using Cylerio.ASE.CommonLibrary;

namespace Cylerio.ASE.DAL.TableAdapters
{
    /// <summary>
    /// Table adapter bound to the typed SmartphoneDataTable through its generic base, which
    /// supplies tableName, databaseType, queryBuilder, connection creation and the CreateParameter
    /// helpers used throughout. ComVisible(false) keeps the class out of COM type libraries.
    /// </summary>
    [ComVisible(false)]
    public class SmartphoneTableAdapter : DataTableAdapter
    {
        //general
        private const string _smartphoneAppIdColumnName = "SmartphoneAppId";
        //handled
        private readonly string _idColumnName;
        /// <summary>
        /// Column names are cached once per adapter from the typed table so that every query and
        /// parameter name follows the dataset schema. Parameter names are '@' plus these names,
        /// with a row index added in batch and IN-list queries. The constant above is not read from
        /// the typed table and is used only by the 3.8 upgrade.
        /// </summary>
        private readonly string _descriptionColumnName;
        private readonly string _kindColumnName;
        private readonly string _uniqueIdentifierColumnName;
        private readonly string _deviceIdColumnName;
        private readonly string _deviceNameColumnName;
        private readonly string _appIdColumnName;
        private readonly string _appVersionColumnName;
        private readonly string _creationDateTimeColumnName;
        private readonly string _latitudeColumnName;
        private readonly string _longitudeColumnName;
        private readonly string _radiusColumnName;
        private readonly string _locationDateTimeColumnName;
        private readonly string _numberOfFailsColumnName;
        private readonly string _lastTimeUpdatedColumnName;
        private readonly string _pushIdColumnName;
        private readonly string _countryCodeColumnName;
        private readonly string _languageCodeColumnName;
        private readonly string _smartphoneAppNameColumnName;

        /// <summary>
        /// Creates a typed table only to read its column names into the readonly fields. The
        /// database type goes to the base, and the MySQL and Access2007 branches below test it.
        /// </summary>
        public SmartphoneTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            DataSetEAS.SmartphoneDataTable smartphoneDataTable = new DataSetEAS.SmartphoneDataTable();
            _idColumnName = smartphoneDataTable.IdColumn.ColumnName;
            _descriptionColumnName = smartphoneDataTable.DescriptionColumn.ColumnName;
            _kindColumnName = smartphoneDataTable.KindColumn.ColumnName;
            _uniqueIdentifierColumnName = smartphoneDataTable.SmartphoneUniqueIdentifierColumn.ColumnName;
            _deviceIdColumnName = smartphoneDataTable.DeviceIdColumn.ColumnName;
            _deviceNameColumnName = smartphoneDataTable.DeviceNameColumn.ColumnName;
            _appIdColumnName = smartphoneDataTable.AppIdColumn.ColumnName;
            _appVersionColumnName = smartphoneDataTable.AppVersionColumn.ColumnName;
            _creationDateTimeColumnName = smartphoneDataTable.CreationDateTimeColumn.ColumnName;
            _latitudeColumnName = smartphoneDataTable.LatitudeColumn.ColumnName;
            _longitudeColumnName = smartphoneDataTable.LongitudeColumn.ColumnName;
            _radiusColumnName = smartphoneDataTable.RadiusColumn.ColumnName;
            _locationDateTimeColumnName = smartphoneDataTable.LocationDateTimeColumn.ColumnName;
            _numberOfFailsColumnName = smartphoneDataTable.NumberOfFailsColumn.ColumnName;
            _lastTimeUpdatedColumnName = smartphoneDataTable.LastTimeUpdatedColumn.ColumnName;
            _pushIdColumnName = smartphoneDataTable.PushIdColumn.ColumnName;
            _smartphoneAppNameColumnName = smartphoneDataTable.SmartphoneAppNameColumn.ColumnName;
            _countryCodeColumnName = smartphoneDataTable.CountryCodeColumn.ColumnName;
            _languageCodeColumnName = smartphoneDataTable.LanguageCodeColumn.ColumnName;

            // Sets the inherited KeepConnectionOpen flag; what it changes is defined in the base
            // class.
            KeepConnectionOpen = true;
        }

        public virtual int? InsertAndReturnId(Smartphone smartphone)
        {
            // The connection from CreateNewConnection belongs to this call, and the using block
            // disposes it once the new id has been read.
            using (DbConnection connection = CreateNewConnection(true))
            {
                //insert smartphone
                DbCommand command = connection.CreateCommand();
                // Id is not among the inserted columns, so the database assigns it. The command
                // and this same connection then go to the base InsertAndReturnId overload, which
                // returns the id as a nullable int.
                string query = queryBuilder.CreateInsertQueryWithParameters(tableName, _descriptionColumnName,
                    _kindColumnName, _uniqueIdentifierColumnName, _deviceIdColumnName, _deviceNameColumnName,
                    _appIdColumnName, _appVersionColumnName, _creationDateTimeColumnName, _latitudeColumnName,
                    _longitudeColumnName, _radiusColumnName, _locationDateTimeColumnName, _numberOfFailsColumnName,
                    _lastTimeUpdatedColumnName, _pushIdColumnName, _smartphoneAppNameColumnName, _countryCodeColumnName,
                    _languageCodeColumnName);
                command.CommandText = query;
                // The coordinates are copied into locals because ValidateCoordinate takes them by
                // ref and may replace them. Only the adjusted locals are written, and the
                // Smartphone's own Latitude and Longitude are left as they were.
                double? latitude = smartphone.Latitude;
                double? longitude = smartphone.Longitude;
                Coordinate.ValidateCoordinate(ref latitude, ref longitude);

                // Parameters are added in the same order as the column list above, each named '@'
                // plus its column. Keep both in step when adding a column.
                CreateParameter(command, smartphone.Description, "@" + _descriptionColumnName);
                // Kind is stored as the string from SmartphoneKindConvertor, the same form
                // CreateSmartphone turns back into the enum.
                CreateParameter(command, SmartphoneKindConvertor.ToString(smartphone.Kind), "@" + _kindColumnName);
                CreateParameter(command, smartphone.UniqueIdentifier, "@" + _uniqueIdentifierColumnName);
                CreateParameter(command, smartphone.DeviceId, "@" + _deviceIdColumnName);
                CreateParameter(command, smartphone.DeviceName, "@" + _deviceNameColumnName);
                CreateParameter(command, smartphone.AppId, "@" + _appIdColumnName);
                CreateParameter(command, smartphone.AppVersion, "@" + _appVersionColumnName);
                // Creation, location and last-update times are all stored as the value
                // DatabaseManager.DateTimeInSeconds returns for them.
                CreateParameter(command, DatabaseManager.DateTimeInSeconds(smartphone.CreationDateTime), "@" + _creationDateTimeColumnName);
                CreateParameter(command, latitude, "@" + _latitudeColumnName);
                CreateParameter(command, longitude, "@" + _longitudeColumnName);
                CreateParameter(command, smartphone.Radius, "@" + _radiusColumnName);
                CreateParameter(command, DatabaseManager.DateTimeInSeconds(smartphone.LocationDateTime), "@" + _locationDateTimeColumnName);
                CreateParameter(command, smartphone.NumberOfFails, "@" + _numberOfFailsColumnName);
                CreateParameter(command, DatabaseManager.DateTimeInSeconds(smartphone.LastTimeUpdated), "@" + _lastTimeUpdatedColumnName);
                // A null PushId is written as an empty string here.
                CreateParameter(command, smartphone.PushId ?? "", "@" + _pushIdColumnName);
                CreateParameter(command, smartphone.SmartphoneAppName, "@" + _smartphoneAppNameColumnName);
                CreateParameter(command, smartphone.CountryCode, "@" + _countryCodeColumnName);
                CreateParameter(command, smartphone.LanguageCode, "@" + _languageCodeColumnName);
                return InsertAndReturnId(command, connection);
            }
        }

        /// <summary>
        /// Opens its own connection for the batch, disposes it afterwards and returns what the
        /// connection overload returns.
        /// </summary>
        public int Insert(Smartphone[] smartphoneList)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                return Insert(smartphoneList, connection);
            }
        }

        /// <summary>
        /// Inserts every smartphone in the array on the caller's connection and returns the
        /// affected-row count reported by the provider. A null or empty array returns 0 before any
        /// command is created.
        /// </summary>
        public int Insert(Smartphone[] smartphoneList, DbConnection dbConnection)
        {
            if (smartphoneList == null || smartphoneList.Length == 0)
            {
                return 0;
            }

            // MySQL and Access2007 get one INSERT per smartphone, and the counts are summed. Every
            // other database type gets a single multi-row INSERT carrying all smartphones'
            // parameters.
            if (databaseType == DatabaseType.MySQL || databaseType == DatabaseType.Access2007)
            {
                int result = 0;
                foreach (Smartphone smartphone in smartphoneList)
                {
                    //insert smartphone
                    DbCommand command = dbConnection.CreateCommand();
                    // Each smartphone gets a fresh command, so its parameters can use the plain
                    // '@' plus column names without clashing with the previous row's.
                    string query = queryBuilder.CreateInsertQueryWithParameters(tableName, _descriptionColumnName,
                            _kindColumnName, _uniqueIdentifierColumnName, _deviceIdColumnName, _deviceNameColumnName,
                            _appIdColumnName, _appVersionColumnName, _creationDateTimeColumnName, _latitudeColumnName,
                            _longitudeColumnName, _radiusColumnName, _locationDateTimeColumnName, _numberOfFailsColumnName,
                            _lastTimeUpdatedColumnName, _pushIdColumnName, _smartphoneAppNameColumnName, _countryCodeColumnName,
                            _languageCodeColumnName);
                    command.CommandText = query;
                    double? latitude = smartphone.Latitude;
                    double? longitude = smartphone.Longitude;
                    Coordinate.ValidateCoordinate(ref latitude, ref longitude);

                    CreateParameter(command, smartphone.Description, "@" + _descriptionColumnName);
                    CreateParameter(command, SmartphoneKindConvertor.ToString(smartphone.Kind), "@" + _kindColumnName);
                    CreateParameter(command, smartphone.UniqueIdentifier, "@" + _uniqueIdentifierColumnName);
                    CreateParameter(command, smartphone.DeviceId, "@" + _deviceIdColumnName);
                    CreateParameter(command, smartphone.DeviceName, "@" + _deviceNameColumnName);
                    CreateParameter(command, smartphone.AppId, "@" + _appIdColumnName);
                    CreateParameter(command, smartphone.AppVersion, "@" + _appVersionColumnName);
                    CreateParameter(command, DatabaseManager.DateTimeInSeconds(smartphone.CreationDateTime), "@" + _creationDateTimeColumnName);
                    CreateParameter(command, latitude, "@" + _latitudeColumnName);
                    CreateParameter(command, longitude, "@" + _longitudeColumnName);
                    CreateParameter(command, smartphone.Radius, "@" + _radiusColumnName);
                    CreateParameter(command, DatabaseManager.DateTimeInSeconds(smartphone.LocationDateTime), "@" + _locationDateTimeColumnName);
                    CreateParameter(command, smartphone.NumberOfFails, "@" + _numberOfFailsColumnName);
                    CreateParameter(command, DatabaseManager.DateTimeInSeconds(smartphone.LastTimeUpdated), "@" + _lastTimeUpdatedColumnName);
                    CreateParameter(command, smartphone.PushId, "@" + _pushIdColumnName);
                    CreateParameter(command, smartphone.SmartphoneAppName, "@" + _smartphoneAppNameColumnName);
                    CreateParameter(command, smartphone.CountryCode, "@" + _countryCodeColumnName);
                    CreateParameter(command, smartphone.LanguageCode, "@" + _languageCodeColumnName);
                    // Counts accumulate across smartphones, so three rows each inserted once give
                    // a result of 3.
                    result += command.ExecuteNonQuery();
                }
                return result;
            }
            else
            {
                //insert smartphone
                DbCommand command = dbConnection.CreateCommand();
                // The builder gets the column list and the row count so the one statement covers
                // smartphoneList.Length rows. The parameters below are named column plus
                // zero-based row index to match.
                string query = queryBuilder.CreateInsertQueryWithParameters(tableName, new[] { _descriptionColumnName,
                    _kindColumnName, _uniqueIdentifierColumnName, _deviceIdColumnName, _deviceNameColumnName,
                    _appIdColumnName, _appVersionColumnName, _creationDateTimeColumnName, _latitudeColumnName,
                    _longitudeColumnName, _radiusColumnName, _locationDateTimeColumnName, _numberOfFailsColumnName,
                    _lastTimeUpdatedColumnName, _pushIdColumnName, _smartphoneAppNameColumnName, _countryCodeColumnName,
                    _languageCodeColumnName }, smartphoneList.Length, true);
                command.CommandText = query;

                // Example: with two smartphones the description column gets two parameters,
                // suffixed 0 and 1, and so does each of the other 17 columns, 36 parameters in all
                // on the one command.
                for (int i = 0; i < smartphoneList.Length; i++)
                {
                    Smartphone smartphone = smartphoneList[i];
                    double? latitude = smartphone.Latitude;
                    double? longitude = smartphone.Longitude;
                    Coordinate.ValidateCoordinate(ref latitude, ref longitude);

                    CreateParameter(command, smartphone.Description, "@" + _descriptionColumnName + i);
                    CreateParameter(command, SmartphoneKindConvertor.ToString(smartphone.Kind), "@" + _kindColumnName + i);
                    CreateParameter(command, smartphone.UniqueIdentifier, "@" + _uniqueIdentifierColumnName + i);
                    CreateParameter(command, smartphone.DeviceId, "@" + _deviceIdColumnName + i);
                    CreateParameter(command, smartphone.DeviceName, "@" + _deviceNameColumnName + i);
                    CreateParameter(command, smartphone.AppId, "@" + _appIdColumnName + i);
                    CreateParameter(command, smartphone.AppVersion, "@" + _appVersionColumnName + i);
                    CreateParameter(command, DatabaseManager.DateTimeInSeconds(smartphone.CreationDateTime), "@" + _creationDateTimeColumnName + i);
                    CreateParameter(command, latitude, "@" + _latitudeColumnName + i);
                    CreateParameter(command, longitude, "@" + _longitudeColumnName + i);
                    CreateParameter(command, smartphone.Radius, "@" + _radiusColumnName + i);
                    CreateParameter(command, DatabaseManager.DateTimeInSeconds(smartphone.LocationDateTime), "@" + _locationDateTimeColumnName + i);
                    CreateParameter(command, smartphone.NumberOfFails, "@" + _numberOfFailsColumnName + i);
                    CreateParameter(command, DatabaseManager.DateTimeInSeconds(smartphone.LastTimeUpdated), "@" + _lastTimeUpdatedColumnName + i);
                    CreateParameter(command, smartphone.PushId, "@" + _pushIdColumnName + i);
                    CreateParameter(command, smartphone.SmartphoneAppName, "@" + _smartphoneAppNameColumnName + i);
                    CreateParameter(command, smartphone.CountryCode, "@" + _countryCodeColumnName + i);
                    CreateParameter(command, smartphone.LanguageCode, "@" + _languageCodeColumnName + i);
                }
                // A single execution inserts the whole batch, and the return value is the
                // provider's affected-row count for that statement.
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Updates the rows whose unique identifier equals smartphone.UniqueIdentifier, on the
        /// caller's connection. CreationDateTime and the identifier itself are not in the SET list,
        /// so they keep their stored values, while LastTimeUpdated is taken from the object.
        /// </summary>
        public int UpdateByUniqueIdentifier(Smartphone smartphone, DbConnection dbConnection)
        {
            int result = 0;
            //update smartphone
            DbCommand command = dbConnection.CreateCommand();
            // No parameter name is passed for the condition. The value bound for it below is named
            // '@' plus the unique identifier column and is added after all SET parameters.
            string conditions = queryBuilder.CreateEqualsConditionWithParameter(_uniqueIdentifierColumnName, null);
            // The order of this list matches the order in which parameters are added below. Keep
            // the two in step when adding a column.
            List<string> updateParameters = new List<string>
            {
                _descriptionColumnName,
                _kindColumnName,
                _deviceIdColumnName,
                _deviceNameColumnName,
                _appIdColumnName,
                _appVersionColumnName,
                _latitudeColumnName,
                _longitudeColumnName,
                _radiusColumnName,
                _locationDateTimeColumnName,
                _numberOfFailsColumnName,
                _lastTimeUpdatedColumnName,
                _smartphoneAppNameColumnName,
                _pushIdColumnName,
                _countryCodeColumnName,
                _languageCodeColumnName,
            };

            string query = queryBuilder.CreateUpdateQueryWithParameters(tableName, updateParameters.ToArray(), conditions);
            command.CommandText = query;
            double? latitude = smartphone.Latitude;
            double? longitude = smartphone.Longitude;
            Coordinate.ValidateCoordinate(ref latitude, ref longitude);

            CreateParameter(command, smartphone.Description, "@" + _descriptionColumnName);
            CreateParameter(command, SmartphoneKindConvertor.ToString(smartphone.Kind), "@" + _kindColumnName);
            CreateParameter(command, smartphone.DeviceId, "@" + _deviceIdColumnName);
            CreateParameter(command, smartphone.DeviceName, "@" + _deviceNameColumnName);
            CreateParameter(command, smartphone.AppId, "@" + _appIdColumnName);
            CreateParameter(command, smartphone.AppVersion, "@" + _appVersionColumnName);
            CreateParameter(command, latitude, "@" + _latitudeColumnName);
            CreateParameter(command, longitude, "@" + _longitudeColumnName);
            CreateParameter(command, smartphone.Radius, "@" + _radiusColumnName);
            CreateParameter(command, DatabaseManager.DateTimeInSeconds(smartphone.LocationDateTime), "@" + _locationDateTimeColumnName);
            CreateParameter(command, smartphone.NumberOfFails, "@" + _numberOfFailsColumnName);
            CreateParameter(command, DatabaseManager.DateTimeInSeconds(smartphone.LastTimeUpdated), "@" + _lastTimeUpdatedColumnName);
            CreateParameter(command, smartphone.SmartphoneAppName, "@" + _smartphoneAppNameColumnName);
            // A null PushId is stored as an empty string, so an update never writes null into that
            // column.
            CreateParameter(command, smartphone.PushId ?? "", "@" + _pushIdColumnName);
            CreateParameter(command, smartphone.CountryCode, "@" + _countryCodeColumnName);
            CreateParameter(command, smartphone.LanguageCode, "@" + _languageCodeColumnName);
            CreateParameter(command, smartphone.UniqueIdentifier, "@" + _uniqueIdentifierColumnName);

            // Only positive counts are added, so a negative return from ExecuteNonQuery comes back
            // as 0. With one matching row the result is 1.
            int number = command.ExecuteNonQuery();
            if (number > 0)
            {
                result += number;
            }
            return result;
        }

        /// <summary>
        /// Updates each smartphone by its Id, one command per item on the caller's connection, and
        /// returns the sum of positive affected-row counts. With updatePushId false, the PushId
        /// column is left out of the SET list and gets no parameter, so stored push ids stay as
        /// they are.
        /// </summary>
        public int UpdateQuery(List<Smartphone> smartphoneList, DbConnection dbConnection, bool updatePushId = true)
        {
            int result = 0;

            foreach (Smartphone smartphone in smartphoneList)
            {
                //update smartphone
                DbCommand command = dbConnection.CreateCommand();
                string conditions = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName);
                List<string> updateParameters = new List<string>
                {
                    _descriptionColumnName,
                    _kindColumnName,
                    _deviceIdColumnName,
                    _deviceNameColumnName,
                    _appIdColumnName,
                    _appVersionColumnName,
                    _latitudeColumnName,
                    _longitudeColumnName,
                    _radiusColumnName,
                    _locationDateTimeColumnName,
                    _numberOfFailsColumnName,
                    _lastTimeUpdatedColumnName,
                    _smartphoneAppNameColumnName,
                    _countryCodeColumnName,
                    _languageCodeColumnName,
                };

                // PushId is appended last, and its parameter is also added after the others below,
                // so the list and parameter order still line up.
                if (updatePushId)
                {
                    updateParameters.Add(_pushIdColumnName);
                }

                string query = queryBuilder.CreateUpdateQueryWithParameters(tableName, updateParameters.ToArray(), conditions);
                command.CommandText = query;
                double? latitude = smartphone.Latitude;
                double? longitude = smartphone.Longitude;
                Coordinate.ValidateCoordinate(ref latitude, ref longitude);

                CreateParameter(command, smartphone.Description, "@" + _descriptionColumnName);
                CreateParameter(command, SmartphoneKindConvertor.ToString(smartphone.Kind), "@" + _kindColumnName);
                CreateParameter(command, smartphone.DeviceId, "@" + _deviceIdColumnName);
                CreateParameter(command, smartphone.DeviceName, "@" + _deviceNameColumnName);
                CreateParameter(command, smartphone.AppId, "@" + _appIdColumnName);
                CreateParameter(command, smartphone.AppVersion, "@" + _appVersionColumnName);
                CreateParameter(command, latitude, "@" + _latitudeColumnName);
                CreateParameter(command, longitude, "@" + _longitudeColumnName);
                CreateParameter(command, smartphone.Radius, "@" + _radiusColumnName);
                CreateParameter(command, DatabaseManager.DateTimeInSeconds(smartphone.LocationDateTime), "@" + _locationDateTimeColumnName);
                CreateParameter(command, smartphone.NumberOfFails, "@" + _numberOfFailsColumnName);
                // LastTimeUpdated is stamped with the current UTC time of this update, not the
                // value carried by the Smartphone object.
                CreateParameter(command, DatabaseManager.DateTimeInSeconds(DateTime.Now.ToUniversalTime()),
                                "@" + _lastTimeUpdatedColumnName);
                CreateParameter(command, smartphone.SmartphoneAppName, "@" + _smartphoneAppNameColumnName);
                CreateParameter(command, smartphone.CountryCode, "@" + _countryCodeColumnName);
                CreateParameter(command, smartphone.LanguageCode, "@" + _languageCodeColumnName);
                if (updatePushId)
                {
                    CreateParameter(command, smartphone.PushId ?? "", "@" + _pushIdColumnName);
                }
                // The Id parameter feeds the WHERE condition and is added after all SET
                // parameters.
                CreateParameter(command, smartphone.Id, "@" + _idColumnName);

                int number = command.ExecuteNonQuery();
                if (number > 0)
                {
                    result += number;
                }
            }
            return result;
		}

        /// <summary>
        /// Records a new position for every row with the given unique identifier. Latitude and
        /// longitude are written, both LocationDateTime and LastTimeUpdated take locationDateTime,
        /// and NumberOfFails goes back to 0. Returns the affected-row count.
        /// </summary>
        public int UpdateSmartphoneGisInformation(string uniqueIdentifier, double latitude, double longitude, DateTime locationDateTime)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                //update smartphone
                DbCommand command = connection.CreateCommand();
                string conditions = queryBuilder.CreateEqualsConditionWithParameter(_uniqueIdentifierColumnName);
                string query = queryBuilder.CreateUpdateQueryWithParameters(tableName, new[] { _latitudeColumnName, _longitudeColumnName,
                    _locationDateTimeColumnName, _lastTimeUpdatedColumnName, _numberOfFailsColumnName }, conditions);
                command.CommandText = query;

                CreateParameter(command, latitude, "@" + _latitudeColumnName);
                CreateParameter(command, longitude, "@" + _longitudeColumnName);
                CreateParameter(command, DatabaseManager.DateTimeInSeconds(locationDateTime), "@" + _locationDateTimeColumnName);
                // LastTimeUpdated takes the supplied location time, not the current clock time.
                CreateParameter(command, DatabaseManager.DateTimeInSeconds(locationDateTime), "@" + _lastTimeUpdatedColumnName);
                CreateParameter(command, 0, "@" + _numberOfFailsColumnName);
                CreateParameter(command, uniqueIdentifier, "@" + _uniqueIdentifierColumnName);
                
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Sets NumberOfFails to the same value on every row whose Id is in idList, using one
        /// statement on its own connection, and returns the affected-row count.
        /// </summary>
        public int UpdateNumberOfFailsQuery(List<int> idList, int numberOfFails)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                //update smartphone
                DbCommand command = connection.CreateCommand();
                // The string array only tells the builder how many IN-list placeholders are
                // needed, and its entries stay null. CreateParameterList supplies the values under
                // names based on the Id column.
                string conditions = queryBuilder.CreateConditionWithInWithParameters(_idColumnName, new string[idList.Count], false, true);
                string query = queryBuilder.CreateUpdateQueryWithParameters(tableName, new[] { _numberOfFailsColumnName }, conditions);
                command.CommandText = query;

                CreateParameter(command, numberOfFails, "@" + _numberOfFailsColumnName);
                CreateParameterList(idList, command, _idColumnName);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes all rows whose Id is in idList with one IN-list statement on the caller's
        /// connection. A null or empty list returns -1, which callers can tell apart from 0 rows
        /// deleted, and no command is created.
        /// </summary>
        public int DeleteSmartphoneListById(List<int> idList, DbConnection dbConnection)
        {
            if (idList == null || idList.Count == 0)
            {
                return -1;
            }

            DbCommand command = dbConnection.CreateCommand();
            string conditions = queryBuilder.CreateConditionWithInWithParameters(_idColumnName, new string[idList.Count], false, true);
            string query = queryBuilder.CreateDeleteQuery(tableName, conditions);
            command.CommandText = query;
            CreateParameterList(idList, command, _idColumnName);

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// The same check runs before a connection is opened, so an empty request never touches the
        /// database.
        /// </summary>
        public int DeleteSmartphoneListById(List<int> idList)
        {
            if (idList == null || idList.Count == 0)
            {
                return -1;
            }

            using (DbConnection connection = CreateNewConnection(true))
            {
                return DeleteSmartphoneListById(idList, connection);
            }
        }

        /// <summary>
        /// Deletes every row with this unique identifier on its own connection and returns the
        /// affected-row count. The column carries a plain index, not a unique one, so more than one
        /// row can go.
        /// </summary>
        public int DeleteByUniqueIdentifier(string uniqueIdentifier)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                string conditions = queryBuilder.CreateEqualsConditionWithParameter(_uniqueIdentifierColumnName);
                string query = queryBuilder.CreateDeleteQuery(tableName, conditions);
                command.CommandText = query;
                CreateParameter(command, uniqueIdentifier, "@" + _uniqueIdentifierColumnName);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns null for a null or empty list, and otherwise the matching smartphones with their
        /// group ids. Parameters are bound before GetSmartphoneDataTable sets CommandText; setting
        /// the text does not remove parameters already on the command.
        /// </summary>
        public List<Smartphone> GetSmartphoneListById(List<int> idList, DbConnection dbConnection)
        {
            if (idList != null && idList.Count > 0)
            {
                string conditions = queryBuilder.CreateConditionWithInWithParameters(_idColumnName, new string[idList.Count], false, true);
                DbCommand command = dbConnection.CreateCommand();
                CreateParameterList(idList, command, _idColumnName);
                return GetSmartphoneList(conditions, null, command);
            }
            return null;
        }

        /// <summary>
        /// Returns the smartphones linked to any of the given groups, each with the group ids found
        /// in the join. A page is returned when both startIndex and count are given, and every
        /// match otherwise.
        /// </summary>
        public List<Smartphone> GetSmartphoneListByGroupIdList(List<int> groupIdList, int? startIndex = null, int? count = null)
        {
            // The link table is created only for its table and column names. The smartphone table
            // gets an extra group id column so each joined row can carry its group.
            DataSetEAS.KP_Smartphones_GroupsDataTable skDataTable = new DataSetEAS.KP_Smartphones_GroupsDataTable();
            string groupIdColumnName = skDataTable.GroupIdColumn.ColumnName;
            DataSetEAS.SmartphoneDataTable durationDataTable = new DataSetEAS.SmartphoneDataTable();
            durationDataTable.Columns.Add(skDataTable.GroupIdColumn.ColumnName, typeof(int));

            //create dataset
            DataSet dataSet = new DataSet("dataSet");
            dataSet.Tables.Add(durationDataTable);
            // Constraint checking is off for the dataset holding the table, because the join
            // yields one row per smartphone and group pair and the same smartphone appears on
            // several rows.
            dataSet.EnforceConstraints = false;

            // The condition is qualified with the link table name, so the IN list filters on that
            // table's group id column.
            string conditions = queryBuilder.CreateConditionWithInWithParameters(skDataTable.TableName, groupIdColumnName, new string[groupIdList.Count], false, true);

            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                // Group id values are bound under names based on the group id column, matching the
                // placeholders of the condition built above.
                CreateParameterList(groupIdList, command, groupIdColumnName);

                if (startIndex.HasValue && count.HasValue)
                {
                    if (databaseType == DatabaseType.MySQL)
                    {
                        // MySQL pages in SQL with LIMIT startIndex, count, so 20 and 10 skip 20
                        // rows and take the next 10. Those are joined rows, one per smartphone and
                        // group pair, counted before CreateSmartphoneList2 merges them. ORDER BY
                        // smartphone id then group id keeps each smartphone's rows adjacent, which
                        // the merge needs.
                        string mySqlQuery = string.Format("SELECT {0}.*,{2}.{4} FROM {2} INNER JOIN {0} ON {2}.{3}={0}.{1} {5} ORDER BY {1},{2}.{4} LIMIT {6}, {7};", tableName, _idColumnName, skDataTable.TableName, skDataTable.SmartphoneIdColumn.ColumnName, groupIdColumnName, conditions, startIndex.Value, count.Value);
                        command.CommandText = mySqlQuery;
                        using (DbDataAdapter smartphoneDataAdapter = CreateDataAdapter())
                        {
                            smartphoneDataAdapter.SelectCommand = command;
                            smartphoneDataAdapter.Fill(durationDataTable);
                        }
                        return CreateSmartphoneList2(durationDataTable);
                    }
                    else
                    {
                        // Other databases have no offset here. All matching rows are read and the
                        // page is cut out in memory below, after the rows are merged per
                        // smartphone, so startIndex and count are counted in smartphones.
                        string query = string.Format("SELECT {0}.*,{2}.{4} FROM {2} RIGHT JOIN {0} ON {2}.{3}={0}.{1} {5} ORDER BY {1},{2}.{4};", tableName, _idColumnName, skDataTable.TableName, skDataTable.SmartphoneIdColumn.ColumnName, groupIdColumnName, conditions);
                        command.CommandText = query;
                        using (DbDataAdapter smartphoneDataAdapter = CreateDataAdapter())
                        {
                            smartphoneDataAdapter.SelectCommand = command;
                            smartphoneDataAdapter.Fill(durationDataTable);
                        }
                        // Rows are merged first, so the paging below works on whole smartphones.
                        List<Smartphone> fullList = CreateSmartphoneList2(durationDataTable);
                        if (fullList != null)
                        {
                            if (startIndex.Value < fullList.Count)
                            {
                                // The range is clamped to what is left. For
                                // example, 25 items, startIndex 20 and count 10 gives Min(10, 5) =
                                // 5.
                                int maxNeeded = Math.Min(count.Value, (fullList.Count - startIndex.Value));
                                return fullList.GetRange(startIndex.Value, maxNeeded);
                            }
                            else
                            {
                                // A startIndex at or beyond the number of smartphones gives null,
                                // not an empty list.
                                return null;
                            }
                        }
                    }
                }
	            else
	            {
                    // When unpaged, every joined row is read and merged. Because of the inner
                    // join, smartphones in none of the listed groups do not appear.
                    string query = string.Format("SELECT {0}.*,{2}.{4} FROM {2} INNER JOIN {0} ON {2}.{3}={0}.{1} {5} ORDER BY {1},{2}.{4};", tableName, _idColumnName, skDataTable.TableName, skDataTable.SmartphoneIdColumn.ColumnName, groupIdColumnName, conditions);
                    command.CommandText = query;
                    using (DbDataAdapter smartphoneDataAdapter = CreateDataAdapter())
                    {
                        smartphoneDataAdapter.SelectCommand = command;
                        smartphoneDataAdapter.Fill(durationDataTable);
                    }
                    return CreateSmartphoneList2(durationDataTable);
	            }
            }
            return null;
        }

        /// <summary>
        /// Finds smartphones whose PushId is in the list, using its own connection. Parameters are
        /// named push id column plus index, from 0 to Count-1, one per IN-list placeholder.
        /// </summary>
        public List<Smartphone> GetSmartphoneListByPushIdList(List<string> pushIdList)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                string conditions = queryBuilder.CreateConditionWithInWithParameters(_pushIdColumnName, new string[pushIdList.Count], false, true);
                for (int i = 0; i < pushIdList.Count; i++)
                {
                    CreateParameter(command, pushIdList[i], "@" + _pushIdColumnName + i);
                }

                return GetSmartphoneList(conditions, null, command);
            }
        }

        /// <summary>
        /// Wraps the single identifier in a list. A list comes back because the index on that
        /// column is not declared unique, so several rows can share an identifier.
        /// </summary>
        public List<Smartphone> GetSmartphoneListByUniqueIdentifier(string uniqueIdentifier)
        {
            return GetSmartphoneListByUniqueIdentifiers(new List<string> { uniqueIdentifier });
        }

        public List<Smartphone> GetSmartphoneListByUniqueIdentifiers(List<string> uniqueIdentifier)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                return GetSmartphoneListByUniqueIdentifiers(uniqueIdentifier, connection);
            }
        }

        /// <summary>
        /// Null or empty input returns null before any command is made. Otherwise one IN-list query
        /// runs on the caller's connection, and the rows are merged with their group ids.
        /// </summary>
        public List<Smartphone> GetSmartphoneListByUniqueIdentifiers(List<string> uniqueIdentifier, DbConnection dbConnection)
        {
            if (uniqueIdentifier == null || uniqueIdentifier.Count == 0)
            {
                return null;
            }

            string conditions = queryBuilder.CreateConditionWithInWithParameters(_uniqueIdentifierColumnName, new string[uniqueIdentifier.Count], false, true);

            DbCommand command = dbConnection.CreateCommand();
            for (int i = 0; i < uniqueIdentifier.Count; i++)
            {
                // Identifier values are bound as unique identifier column plus index, 0 to
                // Count-1, matching the IN-list placeholders.
                CreateParameter(command, uniqueIdentifier[i], "@" + _uniqueIdentifierColumnName + i);
            }

            return GetSmartphoneList(conditions, null, command);
        }

        /// <summary>
        /// Lists smartphones that have an active output row for the given alert and output type,
        /// optionally limited to one aseId, ordered by app name. No group column is read, so
        /// CreateSmartphoneList builds one object per row without filling GroupIdList.
        /// </summary>
        public List<Smartphone> GetSmartphoneListByActiveOutputIdList(int alertId, OutputType outputType, int? aseId = null)
        {
            DataSetEAS.SmartphoneDataTable durationDataTable = new DataSetEAS.SmartphoneDataTable();

            //create dataset
            DataSet dataSet = new DataSet("dataSet");
            dataSet.Tables.Add(durationDataTable);
            dataSet.EnforceConstraints = false;

            //alertId
            string alertIdCondition = queryBuilder.CreateEqualsConditionWithParameter(ActiveOutputTableAdapter.AlertIdColumnName, null, false, true);
            // This column is written with its table name, so the parameter name is given
            // explicitly as '@' plus the bare column name, which is the name the kind value is
            // bound under below.
            string kindCondition = queryBuilder.CreateEqualsConditionWithParameter(DataTableAdapter<DataSetEAS.ActiveOutputDataTable>.tableName + "." + ActiveOutputTableAdapter.KindColumnName, "@" + ActiveOutputTableAdapter.KindColumnName, false, false);

            // Stays null when aseId has no value, and CombineConditions receives that null entry.
            string aseIdCondition = null;
            if (aseId.HasValue)
            {
                aseIdCondition = queryBuilder.CreateEqualsConditionWithParameter(ActiveOutputTableAdapter.AseIdColumnName, null, false, false);
            }

            string conditions = queryBuilder.CombineConditions(new List<string> { alertIdCondition, kindCondition, aseIdCondition }, true);

            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                //alertId
                CreateParameter(command, alertId, "@" + ActiveOutputTableAdapter.AlertIdColumnName);

                // The output type is matched in its string form from OutputTypeConverter.
                CreateParameter(command, OutputTypeConverter.OutputTypeToString(outputType), "@" + ActiveOutputTableAdapter.KindColumnName);

                if (aseId.HasValue)
                {
                    CreateParameter(command, aseId.Value, "@" + ActiveOutputTableAdapter.AseIdColumnName);
                }

                // Active output rows point at a smartphone through their KindId column, which is
                // joined to the smartphone Id.
                string joinTables = String.Format("{0} INNER JOIN {1} ON {2} = {3}", tableName, DataTableAdapter<DataSetEAS.ActiveOutputDataTable>.tableName, tableName + "." + _idColumnName, DataTableAdapter<DataSetEAS.ActiveOutputDataTable>.tableName + "." + ActiveOutputTableAdapter.KindIdColumnName);
                string query = queryBuilder.CreateSelectQuery(new[] { tableName + ".*" }, joinTables, conditions, "ORDER BY " + _smartphoneAppNameColumnName);

                command.CommandText = query;

                using (DbDataAdapter smartphoneDataAdapter = CreateDataAdapter())
                {
                    smartphoneDataAdapter.SelectCommand = command;
                    smartphoneDataAdapter.Fill(durationDataTable);
                }
            }
            // Only smartphone columns were selected, so the typed table holds one row per matching
            // active output.
            return CreateSmartphoneList(durationDataTable);
        }

        /// <summary>
        /// Returns smartphones whose fail count has reached numberOfFails. The query asks for
        /// values greater than numberOfFails - 1, so for whole counts and a limit of 3 the
        /// parameter is 2 and rows with 3 or more fails match.
        /// </summary>
        public List<Smartphone> GetInvalidSmartphoneList(int numberOfFails)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                string conditions = string.Format("WHERE {0} > @{0}", _numberOfFailsColumnName);
                CreateParameter(command, numberOfFails - 1, "@" + _numberOfFailsColumnName);

                return GetSmartphoneList(conditions, null, command);
            }
        }

		/// <summary>
		/// Returns smartphones not updated within the last expirationTime days. The cutoff is the
		/// current UTC time minus that many days, and only rows with LastTimeUpdated strictly
		/// before it match. With 30 the cutoff is 30 days ago, and a row updated exactly at the
		/// cutoff is not returned.
		/// </summary>
		public List<Smartphone> GetExpiredSmartphoneList(int expirationTime)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();
                DateTime d = DateTime.UtcNow;
                d = d.Subtract(new TimeSpan(expirationTime, 0, 0, 0));
                string conditions = string.Format("WHERE {0} < @{0}", _lastTimeUpdatedColumnName);
                // The cutoff is converted with DateTimeInSeconds, the same conversion used when
                // dates are written, so the comparison is on like values.
                CreateParameter(command, DatabaseManager.DateTimeInSeconds(d), "@" + _lastTimeUpdatedColumnName);

                return GetSmartphoneList(conditions, null, command);
            }
        }

        /// <summary>
        /// Returns just the Id values of rows matching the identifiers, in the order the database
        /// returns them, using a plain DataTable rather than the typed one. Null or empty input
        /// gives null, and no match gives an empty list.
        /// </summary>
        public List<int> GetSmartphoneIdListByUniqueIdentifiers(List<string> uniqueIdentifier, DbConnection dbConnection)
        {
            if (uniqueIdentifier == null || uniqueIdentifier.Count == 0)
            {
                return null;
            }

            List<int> result = new List<int>();
            DataTable table = new DataTable();
            string sql = string.Format("SELECT {0} FROM {1} ", _idColumnName, tableName);
            sql += queryBuilder.CreateConditionWithInWithParameters(_uniqueIdentifierColumnName, new string[uniqueIdentifier.Count], false, true);
            sql += ";";
            DbCommand command = dbConnection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < uniqueIdentifier.Count; i++)
            {
                CreateParameter(command, uniqueIdentifier[i], "@" + _uniqueIdentifierColumnName + i);
            }

            using (DbDataAdapter dataAdapter = CreateDataAdapter())
            {
                dataAdapter.SelectCommand = command;
                dataAdapter.Fill(table);
                foreach (DataRow row in table.Rows)
                {
                    // The value is unboxed straight to int, so the Id column must come back as a
                    // 32-bit integer.
                    result.Add((int)row[_idColumnName]);
                }
            }

            return result;
        }

        /// <summary>
        /// Creates the table plus an index named UniqueIdentifier_Index on the unique identifier
        /// column. MySQL gets the index inside CREATE TABLE through the base overload. Other
        /// databases get a separate CREATE INDEX, run only when the base reports the table created,
        /// and an exception from it is not caught here.
        /// </summary>
        public override bool CreateTable(DbConnection dbConnection)
        {
            if (databaseType == DatabaseType.MySQL)
            {
                string uniqueIdentifierIndex = string.Format("INDEX {0} ({1})", "UniqueIdentifier_Index", _uniqueIdentifierColumnName);
                return base.CreateTable(new[] { uniqueIdentifierIndex }, dbConnection);
            }
            else
            {
                bool result = base.CreateTable(dbConnection);
                if (result)
                {
                    DbCommand command = dbConnection.CreateCommand();
                    command.CommandText = string.Format("CREATE INDEX {0} ON {1} ({2});", "UniqueIdentifier_Index", tableName, _uniqueIdentifierColumnName);
                    command.ExecuteNonQuery();
                }
                return result;
            }
        }

        /// <summary>
        /// Adds the Radius column and then the unique identifier index on its own connection. Any
        /// exception is logged and false is returned. If adding Radius fails, the index is not
        /// attempted, so true means both statements ran.
        /// </summary>
        public bool UpgradeTableTo3_7_0_0()
        {
            try
            {
                using (DbConnection connection = CreateNewConnection(true))
                {
                    DataSetEAS.SmartphoneDataTable smartphoneDataTable = new DataSetEAS.SmartphoneDataTable();
                    //Add radius
                    DbCommand command = connection.CreateCommand();
                    string column = queryBuilder.CreateColumn(smartphoneDataTable.RadiusColumn);
                    command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                    command.ExecuteNonQuery();

                    //Add uniqueIdentifier index
                    command = connection.CreateCommand();
                    // MySQL adds the index through ALTER TABLE, and other databases use a separate
                    // CREATE INDEX statement.
                    if (databaseType == DatabaseType.MySQL)
                    {
                        command.CommandText = string.Format("ALTER TABLE {0} ADD INDEX {1} ({2})", tableName, "UniqueIdentifier_Index", _uniqueIdentifierColumnName);
                    }
                    else
                    {
                        command.CommandText = string.Format("CREATE INDEX {0} ON {1} ({2});", "UniqueIdentifier_Index", tableName, _uniqueIdentifierColumnName);
                    }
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
        /// Adds CountryCode, LanguageCode and SmartphoneAppName, then replaces app ids with app
        /// names. Each step has its own try, so a failure is logged and the next step still runs,
        /// and the method still returns true. It returns false only when the outer block throws.
        /// </summary>
        public bool UpgradeTableTo3_8_0_0(SmartphoneAppsTableAdapter smartphoneAppsTableAdapter)
        {
            try
            {
                using (DbConnection connection = CreateNewConnection(true))
                {
                    DbCommand command = connection.CreateCommand();

                    DataSetEAS.SmartphoneDataTable smartphoneDataTable = new DataSetEAS.SmartphoneDataTable();
                    //Add CountryCode & LanguageCode columns
                    try
                    {
                        string column = queryBuilder.CreateColumn(smartphoneDataTable.CountryCodeColumn);
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }

                    try
                    {
                        command = connection.CreateCommand();
                        string column = queryBuilder.CreateColumn(smartphoneDataTable.LanguageCodeColumn);
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }

                    // Adding the name column, copying the names and dropping the old id column
                    // share one try, in that order. The copy needs the new column, and the drop
                    // comes only after the copy, so a failure at any point leaves the old id
                    // column in place.
                    try
                    {
                        command = connection.CreateCommand();
                        string column = queryBuilder.CreateColumn(smartphoneDataTable.SmartphoneAppNameColumn);
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, column, AlterTableType.Add);
                        command.ExecuteNonQuery();

                        //update SmartphoneAppName
                        List<SmartphoneApp> appList = smartphoneAppsTableAdapter.GetSmartphoneAppList(connection);
                        foreach (SmartphoneApp smartphoneApp in appList)
                        {
                            command = connection.CreateCommand();
                            // For each app, every row holding that app's id receives its
                            // UniqueAppName. Rows whose id matches no listed app are not touched.
                            command.CommandText = string.Format("UPDATE {0} SET {1}=@{1} WHERE {2}=@{2};", tableName, _smartphoneAppNameColumnName, _smartphoneAppIdColumnName);
                            CreateParameter(command, smartphoneApp.UniqueAppName, "@" + _smartphoneAppNameColumnName);
                            CreateParameter(command, smartphoneApp.Id, "@" + _smartphoneAppIdColumnName);
                            command.ExecuteNonQuery();
                        }

                        //drop SmartphoneAppId column
                        command = connection.CreateCommand();
                        command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, _smartphoneAppIdColumnName, AlterTableType.Drop);
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }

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
        /// Fills the joined table for the given condition and merges the rows per smartphone with
        /// their group ids.
        /// </summary>
        private List<Smartphone> GetSmartphoneList(string condition, string orderBy, DbCommand command)
        {
            DataSetEAS.SmartphoneDataTable durationDataTable = GetSmartphoneDataTable(condition, orderBy, command);
            return CreateSmartphoneList2(durationDataTable);
        }

        /// <summary>
        /// Reads smartphone rows matching the condition together with their group ids. The link
        /// table is RIGHT JOINed to the smartphone table, so a smartphone with no group still
        /// yields one row with a null group id, and one with three groups yields three rows.
        /// </summary>
        private DataSetEAS.SmartphoneDataTable GetSmartphoneDataTable(string condition, string orderBy, DbCommand command)
        {
            DataSetEAS.SmartphoneDataTable durationDataTable = new DataSetEAS.SmartphoneDataTable();
            durationDataTable.Columns.Add(SmartphonesGroupsTableAdapter.GroupIdColumnName, typeof(int));

            //create dataset
            DataSet dataSet = new DataSet("dataSet");
            dataSet.Tables.Add(durationDataTable);
            dataSet.EnforceConstraints = false;

            // The condition is spliced in as raw SQL text after the join. Callers pass a full
            // clause, as GetInvalidSmartphoneList does, and keep values in parameters. Sorting by
            // smartphone id then group id keeps each smartphone's rows together for the merge.
            string query = string.Format("SELECT {0}.*,{2}.{4} FROM {2} RIGHT JOIN {0} ON {2}.{3}={0}.{1} {5} ORDER BY {1},{2}.{4};", tableName, _idColumnName, SmartphonesGroupsTableAdapter.TableName, SmartphonesGroupsTableAdapter.SmartphoneIdColumnName, SmartphonesGroupsTableAdapter.GroupIdColumnName, condition);
            // CommandText is set here, so callers only bind parameters on the command beforehand.
            command.CommandText = query;
            using (DbDataAdapter smartphoneDataAdapter = CreateDataAdapter())
            {
                smartphoneDataAdapter.SelectCommand = command;
                smartphoneDataAdapter.Fill(durationDataTable);
            }

            return durationDataTable;
        }

        /// <summary>
        /// Converts each row into a Smartphone and drops rows that CreateSmartphone could not
        /// convert. A null or empty table gives an empty list, never null.
        /// </summary>
        private static List<Smartphone> CreateSmartphoneList(DataSetEAS.SmartphoneDataTable table)
        {
            List<Smartphone> list = new List<Smartphone>();
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                list.AddRange(table.Rows.Cast<DataSetEAS.SmartphoneRow>().Select(CreateSmartphone).Where(smartphone => smartphone != null));
            }

            return list;
        }

        /// <summary>
        /// Folds consecutive rows with the same Id into one Smartphone whose GroupIdList collects
        /// the non-null group ids. Rows must arrive sorted by Id, as the queries' ORDER BY ensures,
        /// or one smartphone would come back as several objects. Example: (5, group 1), (5, group
        /// 2), (7, null) gives smartphone 5 with [1, 2] and smartphone 7 with an empty list.
        /// </summary>
        private static List<Smartphone> CreateSmartphoneList2(DataSetEAS.SmartphoneDataTable table)
        {
            List<Smartphone> list = new List<Smartphone>();
            Smartphone currentSmartphone = null;
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                foreach (DataSetEAS.SmartphoneRow row in table.Rows)
                {
                    int smartphoneId = row.Id;
                    if (currentSmartphone != null && currentSmartphone.Id == smartphoneId)
                    {
                        //this is a group continuation
                        if (!row.IsNull(SmartphonesGroupsTableAdapter.GroupIdColumnName))
                        {
                            currentSmartphone.GroupIdList.Add((int)row[SmartphonesGroupsTableAdapter.GroupIdColumnName]);
                        }
                    }
                    else
                    {
                        //this is a new one
                        currentSmartphone = CreateSmartphone(row);
                        if (currentSmartphone != null)
                        {
                            currentSmartphone.GroupIdList = new List<int>();
                            if (!row.IsNull(SmartphonesGroupsTableAdapter.GroupIdColumnName))
                            {
                                currentSmartphone.GroupIdList.Add((int)row[SmartphonesGroupsTableAdapter.GroupIdColumnName]);
                            }
                            list.Add(currentSmartphone);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Turns one typed row into a Smartphone. Null coordinates and radius stay null, while null
        /// dates become DateTime.MinValue. Any exception, such as a typed accessor meeting a
        /// database null in another column, is logged and null is returned so the list builders
        /// skip the row.
        /// </summary>
        private static Smartphone CreateSmartphone(DataSetEAS.SmartphoneRow row)
        {
            try
            {
                double? latitude = !row.IsLatitudeNull() ? new double?(row.Latitude) : null;
                double? longitude = !row.IsLongitudeNull() ? new double?(row.Longitude) : null;
                double? radius = !row.IsRadiusNull() ? new double?(row.Radius) : null;

                DateTime time = DateTime.MinValue;
                if (!row.IsLocationDateTimeNull())
                {
                    time = row.LocationDateTime;
                }

                DateTime creationTime = DateTime.MinValue;
                if (!row.IsCreationDateTimeNull())
                {
                    creationTime = row.CreationDateTime;
                }

                DateTime lastTimeUpdated = DateTime.MinValue;
                if (!row.IsLastTimeUpdatedNull())
                {
                    lastTimeUpdated = row.LastTimeUpdated;
                }

                // The stored kind string goes back to the enum through the same convertor whose
                // ToString is used on every write.
                SmartphoneKind kind = SmartphoneKindConvertor.ToEnum(row.Kind);

                return new Smartphone(row.Id, latitude, longitude, radius, row.Description, row.CountryCode, row.LanguageCode, kind, row.SmartphoneUniqueIdentifier, row.DeviceId, row.DeviceName, row.AppId, row.AppVersion, row.PushId, creationTime, time, lastTimeUpdated, row.NumberOfFails, row.SmartphoneAppName);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }
    }
}
