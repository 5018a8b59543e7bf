using System;
using MySql.Data.MySqlClient;

namespace Cylerio.Tests
{
    /// <summary>
    /// The private MariaDB server that test.sh starts; each test takes a new empty database on it.
    /// </summary>
    public static class TestDatabase
    {
        public static string ServerConnectionString
        {
            get
            {
                string server = Environment.GetEnvironmentVariable("CYLERIO_TEST_DB");
                if (string.IsNullOrEmpty(server))
                    throw new InvalidOperationException("CYLERIO_TEST_DB is not set: run the tests with test.sh");
                return server;
            }
        }

        /// <summary>Creates an empty database and returns the connection string that opens it.</summary>
        public static string Create()
        {
            string name = "t" + Guid.NewGuid().ToString("N").Substring(0, 16);
            using (MySqlConnection connection = new MySqlConnection(ServerConnectionString))
            {
                connection.Open();
                new MySqlCommand("CREATE DATABASE " + name, connection).ExecuteNonQuery();
            }
            return ServerConnectionString + "Database=" + name + ";";
        }

        /// <summary>
        /// Creates a database with the media server's tables (BL.DbInfo.CreateDbTables), which the
        /// data layer then uses, and returns its connection string.
        /// </summary>
        public static string CreateMediaServer()
        {
            string connectionString = Create();
            DAL.DataBaseSupport.DbInfo = BL.DbInfo.GetDbInfo(DTO.Enums.DatabaseType.MySql, connectionString);
            BL.DbInfo.CreateDbTables(DAL.DataBaseSupport.DbInfo);
            DAL.DataBaseSupport.DbInfo = BL.DbInfo.GetDbInfo(DTO.Enums.DatabaseType.MySql, connectionString);
            BL.MainConfiguration.ClearCachedValues();
            return connectionString;
        }
    }
}
