/*
 * Stores and reads geographic points (latitude, longitude, optional radius and a name), each
 * tagged with an output kind and a kind id, in the GIS information table. Inserts pass coordinates
 * through Coordinate.ValidateCoordinate before binding them. SQL and Access 2007 get one
 * parameterized insert per object, and other database types get a single multi-row insert. Deletes
 * and reads filter on the kind string plus an IN list of kind ids, and reads split the ids into
 * batches of 1000. Update replaces the rows for the first object's kind and kind id by deleting
 * them, inserting the whole list and reading the rows back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.InteropServices;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.DataModel.Alerts.Location;

namespace Cylerio.ASE.DAL.TableAdapters
{
    [ComVisible(false)]
    public class GisInformationTableAdapter : DataTableAdapter<DataSetEAS.GisInformationDataTable>
    {
        #region Fields

        /// <summary>
        /// Column names are taken from the typed dataset table, so query text and parameter names
        /// follow the dataset schema rather than literal strings.
        /// </summary>
        private readonly string _idColumnName;
        private readonly string _kindColumnName;
        private readonly string _kindIdColumnName;
        private readonly string _latitudeColumnName;
        private readonly string _longitudeColumnName;
        private readonly string _radiusColumnName;
        private readonly string _nameColumnName;

        #endregion

        #region Constructors

        /// <summary>
        /// The table built here is only used to read its column names. The database type goes to
        /// the base class, and Insert later checks it to choose between per-row and multi-row
        /// inserts.
        /// </summary>
        public GisInformationTableAdapter(DatabaseType databaseType) : base(databaseType)
        {
            var table = new DataSetEAS.GisInformationDataTable();

            _idColumnName = table.IdColumn.ColumnName;
            _kindColumnName = table.KindColumn.ColumnName;
            _kindIdColumnName = table.KindIdColumn.ColumnName;
            _latitudeColumnName = table.LatitudeColumn.ColumnName;
            _longitudeColumnName = table.LongitudeColumn.ColumnName;
            _radiusColumnName = table.RadiusColumn.ColumnName;
            _nameColumnName = table.NameColumn.ColumnName;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Builds a one-row insert for the given connection. The Id column is left out of the
        /// column list, so its value comes from the database. Each placeholder is "@" followed by
        /// the column name, and the parameters below use the same names.
        /// </summary>
        private DbCommand CreateInsertCommand(DbConnection dbConnection, GisInformationObject gisInformationObject)
        {
            DbCommand dbCommand = dbConnection.CreateCommand();
            string query = string.Format(
                @"INSERT INTO {0} ({1},{2},{3},{4},{5},{6}) VALUES (@{1},@{2},@{3},@{4},@{5},@{6});", 
                tableName, _kindColumnName, _kindIdColumnName, _latitudeColumnName, _longitudeColumnName, 
                _radiusColumnName, _nameColumnName);
            dbCommand.CommandText = query;

            double? latitude = gisInformationObject.Latitude;
            double? longitude = gisInformationObject.Longitude;

            // Latitude and longitude are passed by ref, so the values bound below are the ones
            // left after validation, not necessarily the object's own values.
            Coordinate.ValidateCoordinate(ref latitude, ref longitude);

            // Kind is stored as a string. Reads turn it back into an OutputType with
            // OutputTypeConverter.StringToOutputType.
            CreateParameter(dbCommand, OutputTypeConverter.OutputTypeToString(gisInformationObject.Kind),
                            "@" + _kindColumnName);
            CreateParameter(dbCommand, gisInformationObject.KindId, "@" + _kindIdColumnName);
            CreateParameter(dbCommand, latitude, "@" + _latitudeColumnName);
            CreateParameter(dbCommand, longitude, "@" + _longitudeColumnName);
            CreateParameter(dbCommand, gisInformationObject.Radius, "@" + _radiusColumnName);
            CreateParameter(dbCommand, gisInformationObject.Name, "@" + _nameColumnName);

            return dbCommand;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the number of affected rows. A null or empty list returns 0 without opening a
        /// connection.
        /// </summary>
        public virtual int Insert(List<GisInformationObject> gisInformationObjects)
        {
            if (gisInformationObjects == null || gisInformationObjects.Count == 0) return 0;

            int result;
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                // One command per object, with the counts summed. For example, three objects that
                // each insert one row give 3.
                if (databaseType == DatabaseType.Sql || databaseType == DatabaseType.Access2007)
                {
                    result = 0;
                    foreach (GisInformationObject gisInformationObject in gisInformationObjects)
                    {
                        DbCommand dbCommand = CreateInsertCommand(dbConnection, gisInformationObject);
                        result = result + dbCommand.ExecuteNonQuery();
                    }
                }
                else
                {
                    // Builds one statement for all objects. The parameter names get the row index
                    // appended, so the second object's latitude is bound as the latitude column
                    // name with 1 appended. These names have to line up with the placeholders the
                    // query builder produces for this row count.
                    DbCommand dbCommand = dbConnection.CreateCommand();
                    string query = queryBuilder.CreateInsertQueryWithParameters(
                        tableName, new[] { _kindColumnName, _kindIdColumnName, _latitudeColumnName,
                    _longitudeColumnName, _radiusColumnName, _nameColumnName}, gisInformationObjects.Count, true);
                    dbCommand.CommandText = query;
                    for (int i = 0; i < gisInformationObjects.Count; i++)
                    {
                        GisInformationObject gisInformationObject = gisInformationObjects[i];

                        double? latitude = gisInformationObject.Latitude;
                        double? longitude = gisInformationObject.Longitude;

                        Coordinate.ValidateCoordinate(ref latitude, ref longitude);

                        CreateParameter(dbCommand, OutputTypeConverter.OutputTypeToString(gisInformationObject.Kind),
                                        "@" + _kindColumnName + i);
                        CreateParameter(dbCommand, gisInformationObject.KindId, "@" + _kindIdColumnName + i);
                        CreateParameter(dbCommand, latitude, "@" + _latitudeColumnName + i);
                        CreateParameter(dbCommand, longitude, "@" + _longitudeColumnName + i);
                        CreateParameter(dbCommand, gisInformationObject.Radius, "@" + _radiusColumnName + i);
                        CreateParameter(dbCommand, gisInformationObject.Name, "@" + _nameColumnName + i);
                    }
                    // Only this single execution's reported count is returned for the whole batch.
                    result = dbCommand.ExecuteNonQuery();
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes the rows whose kind matches and whose kind id is any of the listed ids, using a
        /// connection that the caller supplies and disposes. Null or empty ids return -1 instead of
        /// 0, without touching the database.
        /// </summary>
        public int DeleteByKindAndKindId(OutputType kind, List<int> kindIds, DbConnection dbConnection)
        {
            if (kindIds == null || kindIds.Count == 0) return -1;

            DbCommand dbCommand = dbConnection.CreateCommand();

            string cond1 = string.Format(@"WHERE {0}=@{0}", _kindColumnName);
            // Produces an IN list with one placeholder per id. The parameters below are named with
            // the kind id column plus a zero-based index to match it.
            string cond2 = queryBuilder.CreateConditionWithInWithParameters(_kindIdColumnName, kindIds.Count, false, false);
            // cond1 already carries the WHERE keyword, so the combined string is passed to
            // CreateDeleteQuery as the complete condition.
            string condition = queryBuilder.CombineConditions(new List<string> {cond1, cond2}, true);

            string query = queryBuilder.CreateDeleteQuery(tableName, condition);
            dbCommand.CommandText = query;

            CreateParameter(dbCommand, OutputTypeConverter.OutputTypeToString(kind), "@" + _kindColumnName);

            int i = 0;
            foreach (int kindId in kindIds)
            {
                CreateParameter(dbCommand, kindId, "@" + _kindIdColumnName + i);
                i++;
            }

            return dbCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Same delete, on a connection it opens and disposes itself. The -1 result for empty input
        /// is kept.
        /// </summary>
        public int DeleteByKindAndKindId(OutputType kind, List<int> kindIds)
        {
            if (kindIds == null || kindIds.Count == 0) return -1;

            int rowCount;
            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                rowCount = DeleteByKindAndKindId(kind, kindIds, dbConnection);
            }
            return rowCount;
        }

        /// <summary>
        /// Returns null for null or empty ids, but an empty list when no rows match.
        /// </summary>
        public List<GisInformationObject> GetGisInformationObjectListByKind(OutputType kind, List<int> kindIds)
        {
            if (kindIds == null || kindIds.Count == 0)
            {
                return null;
            }
            var dataTable = new DataSetEAS.GisInformationDataTable();

            var dataSet = new DataSet("dataSet");
            dataSet.Tables.Add(dataTable);
            dataSet.EnforceConstraints = false;

            using (DbConnection dbConnection = CreateNewConnection(true))
            {
                var intLists = new List<List<int>>();
                List<int> intList = new List<int>();
                // Splits the ids into batches of at most 1000, starting a new list whenever i is a
                // multiple of 1000. For example, 2500 ids give batches of 1000, 1000 and 500, each
                // read with its own query on the same connection.
                for (int i = 0; i < kindIds.Count; i++)
                {
                    if (i%1000 == 0)
                    {
                        intList = new List<int>();
                        intLists.Add(intList);
                    }
                    intList.Add(kindIds[i]);
                }

                var result = new List<GisInformationObject>();
                
                foreach (List<int> ints in intLists)
                {
                    if (ints.Count == 0) continue;
                    // A fresh command per batch keeps parameters from one batch out of the next,
                    // and the index j restarts at 0 to match the new IN list.
                    DbCommand dbCommand = dbConnection.CreateCommand();

                    string cond1 = string.Format(@"WHERE {0}=@{0}", _kindColumnName);
                    string cond2 = queryBuilder.CreateConditionWithInWithParameters(
                        _kindIdColumnName, ints.Count, false, false);

                    string condition = queryBuilder.CombineConditions(new List<string> {cond1, cond2}, true);
                    CreateParameter(
                        dbCommand, OutputTypeConverter.OutputTypeToString(kind), "@" + _kindColumnName);

                    int j = 0;
                    foreach (int kindId in ints)
                    {
                        CreateParameter(dbCommand, kindId, "@" + _kindIdColumnName + j);
                        j++;
                    }

                    // Only parameters are set on the command here. GetGisInformationDataTable
                    // writes the select text from the condition.
                    result.AddRange(GetGisInformationObjectList(condition, null, dbCommand));
                }

                return result;
            }
        }

        /// <summary>
        /// Needs at least one element, since it reads index 0. Only the first object's kind and
        /// kind id decide which rows are deleted and read back, while every object in the list is
        /// inserted. The delete, the insert and the read each open their own connection. The
        /// returned objects carry the Id values the table holds after the insert.
        /// </summary>
        public List<GisInformationObject> Update(List<GisInformationObject> gisInformationObjects)
        {
            GisInformationObject gisInformationObject0 = gisInformationObjects[0];
            DeleteByKindAndKindId(gisInformationObject0.Kind, new List<int> {gisInformationObject0.KindId});

            Insert(gisInformationObjects);

            return GetGisInformationObjectListByKind(gisInformationObject0.Kind, new List<int> {gisInformationObject0.KindId});
        }

        /// <summary>
        /// Runs the select and converts the filled rows into objects.
        /// </summary>
        private List<GisInformationObject> GetGisInformationObjectList(string condition, string orderBy, DbCommand command)
        {
            DataSetEAS.GisInformationDataTable table = GetGisInformationDataTable(condition, orderBy, command);
            return CreateGisInformationObjectList(table);
        }

        /// <summary>
        /// The table is placed in a DataSet with EnforceConstraints turned off, so Fill does not
        /// apply the typed table's constraints to the fetched rows. Any text already on the command
        /// is replaced by the generated select.
        /// </summary>
        private DataSetEAS.GisInformationDataTable GetGisInformationDataTable(string condition, string orderBy, DbCommand command)
        {
            var table = new DataSetEAS.GisInformationDataTable();
            var dataSet = new DataSet("dataSet");
            dataSet.Tables.Add(table);
            dataSet.EnforceConstraints = false;

            string query = queryBuilder.CreateSelectQuery(null, tableName, condition, orderBy);
            command.CommandText = query;
            using (DbDataAdapter dataAdapter = CreateDataAdapter())
            {
                dataAdapter.SelectCommand = command;
                dataAdapter.Fill(table);
            }
            return table;
        }

        /// <summary>
        /// Returns an empty list, not null, when there are no rows. Rows that
        /// CreateGisInformationObject rejects come back as null and are filtered out here.
        /// </summary>
        private static List<GisInformationObject> CreateGisInformationObjectList(DataSetEAS.GisInformationDataTable table)
        {
            var result = new List<GisInformationObject>();

            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                result.AddRange(table.Rows.Cast<DataSetEAS.GisInformationRow>()
                    .Select(CreateGisInformationObject).Where(socialMediaAccount => socialMediaAccount != null));
            }
            return result;
        }

        /// <summary>
        /// Returns null for a row missing latitude or longitude. A null radius becomes a null
        /// double. Any exception while building the object, such as reading another null column
        /// through the typed row, is logged and yields null, so that row is skipped and the rest of
        /// the read goes on.
        /// </summary>
        private static GisInformationObject CreateGisInformationObject(DataSetEAS.GisInformationRow row)
        {
            try
            {
                if (!row.IsLatitudeNull() && !row.IsLongitudeNull())
                {
                    double latitude = row.Latitude;
                    double longitude = row.Longitude;
                    double? radius = row.IsRadiusNull() ? null : (double?) row.Radius;
                    var outputType = OutputTypeConverter.StringToOutputType(row.Kind);
                    return new GisInformationObject(row.Id, row.Name, outputType, row.KindId, latitude, longitude, radius);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }

        #endregion
    }
}
