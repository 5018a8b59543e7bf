/*
 * Reads and writes rows of the smartphone apps table as SmartphoneApp objects. Each SQL statement
 * is built with the inherited queryBuilder, and values are bound as "@"-prefixed parameters named
 * after the typed table's columns. Public methods without a DbConnection argument open one with
 * CreateNewConnection and dispose it. The overloads that take a DbConnection neither open nor
 * dispose it, so the caller can run several lookups on one connection. Reads go through
 * GetSmartphoneAppsDataTable, which fills a typed SmartphoneAppsDataTable, and
 * CreateSmartphoneAppList, which turns its rows into SmartphoneApp objects. UpgradeTableTo3_3_0_0
 * adds the iPhone password column to an existing table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.InteropServices;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.DataModel.Smartphones;
using static Cylerio.ASE.DAL.DataSetEAS;

namespace Cylerio.ASE.DAL.TableAdapters
{
	[ComVisible(false)]
	public class SmartphoneAppsTableAdapter : DataTableAdapter<SmartphoneAppsDataTable>
	{
		// Column name fields
		private readonly string _idColumnName;
		private readonly string _nameColumnName;
		private readonly string _aliasColumnName;
		private readonly string _iPhoneCertificateColumnName;
		private readonly string _iPhonePasswordColumnName;
		private readonly string _androidApiKeyColumnName;
		private readonly string _windowsPackageSIDColumnName;
		private readonly string _windowsCrypticKeyColumnName;
		private readonly string _uniqueAppNameColumnName;

		#region Constructor

		public SmartphoneAppsTableAdapter(DatabaseType databaseType) : base(databaseType)
		{
			SmartphoneAppsDataTable table = new SmartphoneAppsDataTable();
			_idColumnName = table.IdColumn.ColumnName;
			_nameColumnName = table.SmartphoneAppNameColumn.ColumnName;
			_aliasColumnName = table.AliasColumn.ColumnName;
			_iPhoneCertificateColumnName = table.IphoneCertificateColumn.ColumnName;
			_iPhonePasswordColumnName = table.IphonePasswordColumn.ColumnName;
			_androidApiKeyColumnName = table.AndroidApiKeyColumn.ColumnName;
			_windowsPackageSIDColumnName = table.WindowsPackageSIDColumn.ColumnName;
			_windowsCrypticKeyColumnName = table.WindowsCrypticKeyColumn.ColumnName;
			_uniqueAppNameColumnName = table.UniqueAppNameColumn.ColumnName;
			KeepConnectionOpen = true;
		}

		#endregion

		#region Query Methods

		/// <summary>
		/// Inserts the specified <see cref="SmartphoneApp"/> to database.
		/// </summary>
		/// <param name="smartphoneApp">The <see cref="SmartphoneApp"/> to insert.</param>
		/// <returns>a nullable int id</returns>
		public virtual int? InsertAndReturnId(SmartphoneApp smartphoneApp)
		{
			// Id is left out of the column list so the database assigns it; the base overload
			// InsertAndReturnId(command, connection) runs the command and supplies the id that is
			// returned.
			using (DbConnection dbConnection = CreateNewConnection(true))
			{
				DbCommand command = dbConnection.CreateCommand();

				string commandQuery = queryBuilder.CreateInsertQueryWithParameters(tableName, _nameColumnName, _aliasColumnName, _iPhoneCertificateColumnName, _iPhonePasswordColumnName, _androidApiKeyColumnName, _windowsPackageSIDColumnName, _windowsCrypticKeyColumnName, _uniqueAppNameColumnName);
				command.CommandText = commandQuery;

				// Parameter names are "@" plus the column name, added for the same eight columns
				// listed in the insert query above.
				CreateParameter(command, smartphoneApp.Name, "@" + _nameColumnName);
				CreateParameter(command, smartphoneApp.Alias, "@" + _aliasColumnName);
				CreateParameter(command, smartphoneApp.IPhoneCertificate, "@" + _iPhoneCertificateColumnName);
				CreateParameter(command, smartphoneApp.IPhonePassword, "@" + _iPhonePasswordColumnName);
				CreateParameter(command, smartphoneApp.AndroidApiKey, "@" + _androidApiKeyColumnName);
				CreateParameter(command, smartphoneApp.WindowsPackageSid, "@" + _windowsPackageSIDColumnName);
				CreateParameter(command, smartphoneApp.WindowsCrypticKey, "@" + _windowsCrypticKeyColumnName);
				CreateParameter(command, smartphoneApp.UniqueAppName, "@" + _uniqueAppNameColumnName);

				int? id = InsertAndReturnId(command, dbConnection);
				return id;
			}
		}

		/// <summary>
		/// Update the specified <see cref="SmartphoneApp"/> in database.
		/// </summary>
		/// <param name="smartphoneApp">The <see cref="SmartphoneApp"/> to update.</param>
		/// <returns>number of affected rows</returns>
		public virtual int UpdateQuery(SmartphoneApp smartphoneApp)
		{
			using (DbConnection dbConnection = CreateNewConnection(true))
			{
				DbCommand command = dbConnection.CreateCommand();

				// The WHERE clause matches on the Id parameter bound last below, so an Id that
				// matches no row updates nothing and the method returns 0.
				string idCondition = queryBuilder.CreateEqualsConditionWithParameter(_idColumnName);

				// Every data column except Id is listed here; each pair carries a column name and
				// a null value.
				string commandQuery = queryBuilder.CreateUpdateQueryWithParameters(tableName, new[] { new KeyValuePair<string, string>(_nameColumnName, null), new KeyValuePair<string, string>(_aliasColumnName, null), new KeyValuePair<string, string>(_iPhoneCertificateColumnName, null), new KeyValuePair<string, string>(_iPhonePasswordColumnName, null), new KeyValuePair<string, string>(_androidApiKeyColumnName, null), new KeyValuePair<string, string>(_windowsPackageSIDColumnName, null), new KeyValuePair<string, string>(_windowsCrypticKeyColumnName, null), new KeyValuePair<string, string>(_uniqueAppNameColumnName, null) }, idCondition);
				command.CommandText = commandQuery;

				CreateParameter(command, smartphoneApp.Name, "@" + _nameColumnName);
				CreateParameter(command, smartphoneApp.Alias, "@" + _aliasColumnName);
				CreateParameter(command, smartphoneApp.IPhoneCertificate, "@" + _iPhoneCertificateColumnName);
				CreateParameter(command, smartphoneApp.IPhonePassword, "@" + _iPhonePasswordColumnName);
				CreateParameter(command, smartphoneApp.AndroidApiKey, "@" + _androidApiKeyColumnName);
				CreateParameter(command, smartphoneApp.WindowsPackageSid, "@" + _windowsPackageSIDColumnName);
				CreateParameter(command, smartphoneApp.WindowsCrypticKey, "@" + _windowsCrypticKeyColumnName);
				CreateParameter(command, smartphoneApp.UniqueAppName, "@" + _uniqueAppNameColumnName);
				CreateParameter(command, smartphoneApp.Id, "@" + _idColumnName);

				int numberOfAffectedRows = command.ExecuteNonQuery();
				return numberOfAffectedRows;
			}
		}

		/// <summary>
		/// Delete the smartphoneApps in database with the specified id:s.
		/// </summary>
		/// <param name="idList">The list of ids.</param>
		/// <returns>number of affected rows</returns>
		public virtual int DeleteQuery(List<int> idList)
		{
			// A null or empty list returns 0 before any connection is opened, so a DELETE is never
			// built without ids.
			if (idList == null || idList.Count == 0)
				return 0;
			using (DbConnection dbConnection = CreateNewConnection(true))
			{
				DbCommand command = dbConnection.CreateCommand();

				// Ids are boxed because CreateConditionWithIn takes an object array; they go into
				// the condition text itself, so no parameter is added to this command.
				List<object> objectList = new List<object>(from id in idList
														   select (object)id);

				string condition = queryBuilder.CreateConditionWithIn(_idColumnName, objectList.ToArray());

				string commandQuery = queryBuilder.CreateDeleteQuery(tableName, condition);
				command.CommandText = commandQuery;

				int numberOfAffectedRows = command.ExecuteNonQuery();
				return numberOfAffectedRows;
			}
		}

		/// <summary>
		/// Gets a list of <see cref="SmartphoneApp"/> with the specified ids.
		/// </summary>
		/// <param name="idList">The list of ids.</param>
		/// <returns>A <see cref="List{SmartphoneApp}"/>.</returns>
		public List<SmartphoneApp> GetSmartphoneListById(List<int> idList)
		{
			using (DbConnection dbConnection = CreateNewConnection(true))
			{
				var command = dbConnection.CreateCommand();
				string condition = null;
				// When idList is null or empty the condition stays null and the select runs
				// unfiltered, the same query GetSmartphoneAppList issues, so every app is returned
				// rather than none.
				if (idList != null && idList.Count > 0)
				{
					// The string array holds only nulls, so what it passes is its length, one slot
					// per id; CreateParameterList binds the ids on the same command.
					condition = queryBuilder.CreateConditionWithInWithParameters(_idColumnName, new string[idList.Count]);
					CreateParameterList(idList, command, _idColumnName);
				}
				SmartphoneAppsDataTable dataTable = GetSmartphoneAppsDataTable(condition, null, command);
				return CreateSmartphoneAppList(dataTable);
			}
		}

		/// <summary>
		/// Returns a list of <see cref="SmartphoneApp"/> with the specified <paramref name="uniqueAppName"/>.
		/// </summary>
		/// <param name="uniqueAppName">The unique app name to search for.</param>
		/// <returns>A <see cref="List{SmartphoneApp}"/>.</returns>
		public List<SmartphoneApp> GetSmartphoneListByUniqueAppName(string uniqueAppName)
		{
			// Opens and disposes its own connection around the overload below.
			using (DbConnection dbConnection = CreateNewConnection(true))
			{
				return GetSmartphoneListByUniqueAppName(uniqueAppName, dbConnection);
			}
		}

		/// <summary>
		/// Runs on a caller-owned connection and leaves it open; unlike
		/// GetSmartphoneAppIdByUniqueAppName it has no null check, and it returns a list because
		/// nothing here limits the match to one row.
		/// </summary>
		public List<SmartphoneApp> GetSmartphoneListByUniqueAppName(string uniqueAppName, DbConnection dbConnection)
		{
			var command = dbConnection.CreateCommand();

			string condition = queryBuilder.CreateEqualsConditionWithParameter(_uniqueAppNameColumnName);
			CreateParameter(command, uniqueAppName, "@" + _uniqueAppNameColumnName);

			SmartphoneAppsDataTable dataTable = GetSmartphoneAppsDataTable(condition, null, command);
			return CreateSmartphoneAppList(dataTable);
		}

		/// <summary>
		/// Gets the id of a smartphone app with the specified <paramref name="uniqueAppName"/> using the given <paramref name="dbConnection"/>.
		/// Returns -1 if <paramref name="uniqueAppName"/> is null or if no data was found.
		/// </summary>
		public int GetSmartphoneAppIdByUniqueAppName(string uniqueAppName, DbConnection dbConnection)
		{
			if (uniqueAppName == null)
			{
				return -1;
			}

			DataTable dataTable = new DataTable();

			var command = dbConnection.CreateCommand();

			// Only the Id column is selected into an untyped DataTable, so the typed row mapping
			// is not used; the condition compares against the parameter bound on the next line.
			string commandQuery = string.Format("SELECT {0} FROM {1} ", _idColumnName, tableName)
								   + queryBuilder.CreateEqualsConditionWithParameter(_uniqueAppNameColumnName) + ";";
			CreateParameter(command, uniqueAppName, "@" + _uniqueAppNameColumnName);
			command.CommandText = commandQuery;

			using (var adapter = CreateDataAdapter())
			{
				adapter.SelectCommand = command;
				adapter.Fill(dataTable);
				// The loop returns on its first iteration, so with several matching rows only the
				// first row's id is taken, and the cast needs the value to arrive as a boxed int.
				// With no rows the loop is skipped and -1 is returned.
				foreach (DataRow row in dataTable.Rows)
				{
					return (int)row[_idColumnName];
				}
			}
			return -1;
		}

		/// <summary>
		/// Gets all <see cref="SmartphoneApp"/> in the specified <paramref name="dbConnection"/>.
		/// </summary>
		public List<SmartphoneApp> GetSmartphoneAppList(DbConnection dbConnection)
		{
			// The caller's connection stays open; a null condition and a null order select every
			// row.
			var command = dbConnection.CreateCommand();
			SmartphoneAppsDataTable dataTable = GetSmartphoneAppsDataTable(null, null, command);
			return CreateSmartphoneAppList(dataTable);
		}

		#endregion

		/// <summary>
		/// Adds the column defined by the typed table's IphonePasswordColumn to the existing table.
		/// Any exception, such as the database rejecting the ALTER, is logged and reported as false
		/// instead of propagating; true means the statement ran.
		/// </summary>
		public bool UpgradeTableTo3_3_0_0()
		{
			try
			{
				using (DbConnection dbConnection = CreateNewConnection(true))
				{
					DbCommand command = dbConnection.CreateCommand();
					SmartphoneAppsDataTable appDataTable = new SmartphoneAppsDataTable();
					string newColumn = queryBuilder.CreateColumn(appDataTable.IphonePasswordColumn);

					command.CommandText = queryBuilder.AlterTableColumnQuery(tableName, newColumn, AlterTableType.Add);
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


		#region Helper Methods

		/// <summary>
		/// The shared select path: the caller supplies the command, which may already carry the
		/// parameters the condition refers to, and its CommandText is overwritten here.
		/// </summary>
		private SmartphoneAppsDataTable GetSmartphoneAppsDataTable(string condition, string orderBy, DbCommand command)
		{
			SmartphoneAppsDataTable dataTable = new SmartphoneAppsDataTable();
			DataSet dataSet = new DataSet("dataSet");
			dataSet.Tables.Add(dataTable);
			// The table sits in a DataSet only so that constraint checking can be switched off;
			// with EnforceConstraints false, Fill does not throw ConstraintException for rows that
			// break the typed table's constraints.
			dataSet.EnforceConstraints = false;

			string query = queryBuilder.CreateSelectQuery(null, tableName, condition, orderBy);
			command.CommandText = query;

			using (var adapter = CreateDataAdapter())
			{
				adapter.SelectCommand = command;
				adapter.Fill(dataTable);
			}
			return dataTable;
		}

		private List<SmartphoneApp> CreateSmartphoneAppList(SmartphoneAppsDataTable table)
		{
			List<SmartphoneApp> resultList = new List<SmartphoneApp>();
			// A null or empty table yields an empty list, never null.
			if (table != null && table.Rows != null && table.Rows.Count > 0)
			{
				foreach (SmartphoneAppsRow row in table.Rows)
				{
					SmartphoneApp app = CreateSmartphoneApp(row);
					if (app != null)
					{
						resultList.Add(app);
					}
				}
			}
			return resultList;
		}

		private SmartphoneApp CreateSmartphoneApp(SmartphoneAppsRow row)
		{
			// Alias is nullable, so the column is tested with IsNull before reading row.Alias,
			// whose typed accessor throws StrongTypingException on DBNull; a NULL alias gives
			// null, and a stored 4 gives 4.
			int? alias = (row.IsNull(_aliasColumnName))
							  ? null
							  : new Nullable<int>(row.Alias);

			return new SmartphoneApp(row.Id, alias, row.SmartphoneAppName, row.IphoneCertificate, row.IphonePassword, row.AndroidApiKey, row.WindowsPackageSID, row.WindowsCrypticKey, row.UniqueAppName);
		}

		#endregion
	}
}
