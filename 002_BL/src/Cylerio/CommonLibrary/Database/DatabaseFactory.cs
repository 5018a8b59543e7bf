using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using MySql.Data.MySqlClient;

namespace Cylerio.CommonLibrary.Database
{
	/// <summary>
	/// Creates the connections, commands, adapters and parameters of the provider that serves a
	/// database type.
	/// </summary>
	[ComVisible(false)]
	public class DatabaseFactory
	{
		#region Fields
		private readonly DbProviderFactory factory;
		#endregion

		#region Constructors
		public DatabaseFactory(DatabaseType databaseType)
		{
			DatabaseType = databaseType;
			// MySql and MsSql get their own clients. Every other database type falls back to OLE
			// DB.
			switch (databaseType)
			{
				case DatabaseType.MySql:
					factory = MySqlClientFactory.Instance;
					break;
				case DatabaseType.MsSql:
					factory = SqlClientFactory.Instance;
					break;
				default:
					factory = OleDbFactory.Instance;
					break;
			}
		}
		#endregion

		#region Properties
		public DatabaseType DatabaseType { get; private set; }
		#endregion

		#region Programming interface
		public DbConnection CreateDbConnection()
		{
			return factory.CreateConnection();
		}

		public DbCommand CreateDbCommand()
		{
			return factory.CreateCommand();
		}

		public DbDataAdapter CreateDbDataAdapter()
		{
			return factory.CreateDataAdapter();
		}

		/// <summary>
		/// Every property is set from the arguments, so callers must pass the defaults they want.
		/// </summary>
		public DbParameter CreateParameter(string parameterName, DbType dbType, int size, ParameterDirection direction, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, bool isNullable, object value)
		{
			DbParameter parameter = factory.CreateParameter();
			parameter.ParameterName = parameterName;
			parameter.DbType = dbType;
			parameter.Size = size;
			// Precision and Scale go through IDbDataParameter, which declares them for every
			// provider.
			parameter.Direction = direction;
			((IDbDataParameter)parameter).Precision = precision;
			((IDbDataParameter)parameter).Scale = scale;
			parameter.SourceColumn = sourceColumn;
			parameter.SourceVersion = sourceVersion;
			parameter.IsNullable = isNullable;
			parameter.Value = value;
			return parameter;
		}
		#endregion
	}
}
