using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Cylerio.CommonLibrary.Logging;
using MySql.Data.MySqlClient;

namespace Cylerio.CommonLibrary.Database
{
	/// <summary>
	/// Base of a table adapter over the typed table T: connections and parameters of the database
	/// type, the insert that returns the new id, the table's DDL built from T's columns and its dump
	/// to XML.
	/// </summary>
	[ComVisible(false)]
	public class DataTableAdapter<T> : IDataTableAdapter where T : DataTable, new()
	{
		#region Fields
		/// <summary>
		/// The name of T's table; one per typed table.
		/// </summary>
		protected static string tableName;
		protected DatabaseType databaseType;
		protected QueryBuilder queryBuilder;
		private readonly DatabaseFactory databaseFactory;
		#endregion

		#region Constructors
		static DataTableAdapter()
		{
			tableName = new T().TableName;
		}

		public DataTableAdapter(DatabaseType databaseType)
		{
			this.databaseType = databaseType;
			queryBuilder = new QueryBuilder(databaseType);
			databaseFactory = new DatabaseFactory(databaseType);
			Adapter = CreateDataAdapter();
			MaxNumberOfTries = 1;
		}
		#endregion

		#region Properties
		public bool KeepConnectionOpen { get; set; }
		public string ConnectionString { get; set; }
		/// <summary>
		/// How often opening a connection is tried while the server has too many connections.
		/// </summary>
		public int MaxNumberOfTries { get; set; }
		public DbDataAdapter Adapter { get; protected set; }
		#endregion

		#region Connections and commands
		/// <summary>
		/// Returns an open connection to ConnectionString that the caller disposes.
		/// </summary>
		public DbConnection CreateNewConnection(bool keepConnectionOpen = true)
		{
			DbConnection connection = databaseFactory.CreateDbConnection();
			connection.ConnectionString = ConnectionString;
			int count = 0;
			while (true)
			{
				try
				{
					connection.Open();
					return connection;
				}
				catch (MySqlException ex)
				{
					// 1040: too many connections; every other error is thrown at once.
					count++;
					if (ex.Number != 1040 || count >= MaxNumberOfTries)
					{
						connection.Dispose();
						throw;
					}
					Logger.LogError(ex.Message);
					Thread.Sleep(100);
				}
			}
		}

		public DbCommand CreateCommand()
		{
			return databaseFactory.CreateDbCommand();
		}

		public DbDataAdapter CreateDataAdapter()
		{
			return databaseFactory.CreateDbDataAdapter();
		}
		#endregion

		#region Parameters
		/// <summary>
		/// Adds a parameter with this name and value to the command; null becomes DBNull.
		/// </summary>
		public DbParameter CreateParameter(DbCommand command, object value, string name)
		{
			DbParameter parameter = command.CreateParameter();
			parameter.ParameterName = name;
			parameter.Value = value ?? DBNull.Value;
			command.Parameters.Add(parameter);
			return parameter;
		}

		public DbParameter CreateParameter(DbCommand command, object value, string name, DbType dbType)
		{
			DbParameter parameter = CreateParameter(command, value, name);
			parameter.DbType = dbType;
			return parameter;
		}

		/// <summary>
		/// A parameter named "@" + the column name, not yet added to a command.
		/// </summary>
		public DbParameter CreateParameter(string columnName)
		{
			DbParameter parameter = databaseFactory.CreateDbCommand().CreateParameter();
			parameter.ParameterName = "@" + columnName;
			parameter.SourceColumn = columnName;
			return parameter;
		}

		public DbParameter CreateParameter(DataColumn column)
		{
			DbParameter parameter = CreateParameter(column.ColumnName);
			parameter.IsNullable = column.AllowDBNull;
			return parameter;
		}

		public void CreateParameters(DbCommand command, params KeyValuePair<DataColumn, object>[] columnValues)
		{
			foreach (KeyValuePair<DataColumn, object> columnValue in columnValues)
				CreateAndAddParameter(command, columnValue.Key, columnValue.Value);
		}

		public DbParameter CreateAndAddParameter(DbCommand command, DataColumn column, object value)
		{
			return CreateParameter(command, value, "@" + column.ColumnName);
		}

		/// <summary>
		/// Adds one parameter per list entry, named "@" + column name + index.
		/// </summary>
		public void CreateParameterList<TV>(IList<TV> list, DbCommand command, string columnName)
		{
			for (int i = 0; i < list.Count; i++)
				CreateParameter(command, list[i], "@" + columnName + i);
		}
		#endregion

		#region Queries
		/// <summary>
		/// Runs the insert command, then reads the id it created on the same connection (and
		/// transaction). Null when the insert added no row.
		/// </summary>
		public int? InsertAndReturnId(DbCommand command, DbConnection connection)
		{
			command.Connection = connection;
			if (command.ExecuteNonQuery() <= 0)
				return null;
			using (DbCommand identityCommand = connection.CreateCommand())
			{
				identityCommand.Transaction = command.Transaction;
				identityCommand.CommandText = queryBuilder.CreateSelectIdentityQuery();
				object id = identityCommand.ExecuteScalar();
				if (id == null || id == DBNull.Value)
					return null;
				return Convert.ToInt32(id);
			}
		}
		#endregion

		#region Tables
		public virtual bool CreateTable(DbConnection dbConnection)
		{
			return CreateTable(null, dbConnection);
		}

		public bool CreateTable(string[] constraints, DbConnection dbConnection)
		{
			return CreateTable(constraints, new T(), dbConnection);
		}

		/// <summary>
		/// Creates the table from the columns of the typed table (types, lengths, nullability,
		/// auto-increment, primary key) and the given constraints; null constraints are left out.
		/// Errors are logged and give false.
		/// </summary>
		public bool CreateTable(string[] constraints, DataTable dataTable, DbConnection dbConnection)
		{
			try
			{
				List<string> columns = new List<string>();
				foreach (DataColumn column in dataTable.Columns)
					columns.Add(queryBuilder.CreateColumn(column, Array.IndexOf(dataTable.PrimaryKey, column) >= 0));
				List<string> constraintList = new List<string>();
				if (constraints != null)
					foreach (string constraint in constraints)
						if (!string.IsNullOrEmpty(constraint))
							constraintList.Add(constraint);
				using (DbCommand command = dbConnection.CreateCommand())
				{
					command.CommandText = queryBuilder.CreateTableQuery(dataTable.TableName, columns.ToArray(), constraintList.ToArray());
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

		public bool DeleteTable(DbConnection dbConnection)
		{
			try
			{
				using (DbCommand command = dbConnection.CreateCommand())
				{
					command.CommandText = queryBuilder.CreateDropTableQuery(tableName);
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
		/// Writes the table's rows with their schema to an XML file beside fileName whose name ends
		/// in the table name ("dump.xml" gives "dump_Groups.xml"), so that every table of a
		/// database can be dumped with one file name.
		/// </summary>
		public void PrintToXml(string fileName)
		{
			T dataTable = new T();
			using (DbConnection connection = CreateNewConnection())
			using (DbCommand command = connection.CreateCommand())
			using (DbDataAdapter adapter = CreateDataAdapter())
			{
				command.CommandText = queryBuilder.CreateSelectQuery(null, tableName);
				adapter.SelectCommand = command;
				adapter.Fill(dataTable);
			}
			string directory = Path.GetDirectoryName(Path.GetFullPath(fileName));
			string file = Path.GetFileNameWithoutExtension(fileName) + "_" + tableName + Path.GetExtension(fileName);
			dataTable.WriteXml(Path.Combine(directory, file), XmlWriteMode.WriteSchema);
		}
		#endregion
	}
}
