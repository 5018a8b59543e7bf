/*
 * Checks DatabaseManager's schema lifecycle against a MySQL server. Each test takes a database
 * from TestDatabase.Create, builds a manager on its connection string and calls Initialize before
 * any other call on it. It then calls CreateDb, ValidateDatabase, TestDbConnection or PrintTables.
 * Results are judged through the manager (DbStatus, ErrorInfo, status events, adapters) and also
 * over separate raw MySqlConnection queries, so a check does not rest on the adapters alone.
 * CreateDatabase is the shared setup, and AseJobsTests calls it too.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DAL;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.CommonLibrary.Database;
using MySql.Data.MySqlClient;
using Xunit;

namespace Cylerio.Tests
{
    /// <summary>
    /// 001_Cylerio: the schema lifecycle of DatabaseManager and the table dump, against MariaDB.
    /// </summary>
    public class AseDalTests
    {
        /// <summary>A DatabaseManager on a fresh database, initialised and created as a fresh install does.</summary>
        internal static DatabaseManager CreateDatabase(out string connectionString)
        {
            // The out parameter hands this connection string back, so callers can open their own
            // connections beside the manager.
            connectionString = TestDatabase.Create();
            // MaxNumOfTries is set in the initialiser, so it is in place before Initialize runs.
            var manager = new DatabaseManager(connectionString, DatabaseType.MySQL) { MaxNumOfTries = 3 };
            // ErrorInfo becomes the assertion message, so a failed Initialize reports the
            // manager's own error text.
            Assert.True(manager.Initialize(), manager.ErrorInfo);
            manager.CreateDb();
            // CreateDb returns nothing, so DbStatus.Ready is the sign it finished.
            Assert.Equal(DbStatus.Ready, manager.DbStatus);
            return manager;
        }

        /// <summary>
        /// Lists the tables with SHOW TABLES, whose first column holds each name. The server's
        /// order is not relied on, so callers sort before comparing.
        /// </summary>
        private static List<string> Tables(string connectionString)
        {
            var tables = new List<string>();
            using (var connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                using (var reader = new MySqlCommand("SHOW TABLES", connection).ExecuteReader())
                    while (reader.Read())
                        tables.Add(reader.GetString(0));
            }
            return tables;
        }

        [Fact]
        public void CreateDbMakesEveryTableAndTheVersionRowAndValidateFindsIt()
        {
            string connectionString = TestDatabase.Create();
            var manager = new DatabaseManager(connectionString, DatabaseType.MySQL);
            var statuses = new List<DbStatus>();
            // Subscribed before Initialize, so every status change from then on is recorded in
            // order.
            manager.DbStatusChanged += (sender, e) => statuses.Add(e.DbStatus);
            Assert.True(manager.Initialize());
            manager.CreateDb();

            // Exactly Busy then Ready: Initialize raised no change here, and CreateDb raised two.
            Assert.Equal(new List<DbStatus> { DbStatus.Busy, DbStatus.Ready }, statuses);
            // Alerts_Gisinformation is added by name. Were it a table of the typed dataset, it
            // would appear twice and the comparison would fail.
            var expected = new DataSetEAS().Tables.Cast<System.Data.DataTable>().Select(t => t.TableName).Concat(new[] { "Alerts_Gisinformation" });
            Assert.Equal(expected.OrderBy(t => t), Tables(connectionString).OrderBy(t => t));
            // Reads the Version key of the GlobalSettings section, which must be one row holding
            // Constants.CurrentVersion.
            var version = manager.AseConfigurationTableAdapter.GetConfigSettings("GlobalSettings", new[] { "Version" });
            Assert.Equal(Constants.CurrentVersion.ToString(), Assert.Single(version).ConfigValue);

            // ValidateDatabase finds the current version: nothing to upgrade, no second version row.
            Assert.True(manager.ValidateDatabase());
            Assert.Equal(DbStatus.Ready, manager.DbStatus);
            // Still one Version row, so validating an up-to-date database wrote none.
            Assert.Single(manager.AseConfigurationTableAdapter.GetConfigSettings("GlobalSettings", new[] { "Version" }));
        }

        [Fact]
        public void UpgradeOfA3_0DatabaseDropsTheSitesKeywordColumn()
        {
            string connectionString;
            // The returned manager is dropped; only the connection string is kept.
            CreateDatabase(out connectionString);
            // Sites as a 3.0 database has it: its SmsAccountId dropped by the 3.0 upgrade, Keyword still there, no Smartphone yet.
            using (var connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                // The UPDATE has no WHERE, so it sets every ASEConfiguration row. A fresh install
                // holds only the Version row, as the PrintTables test checks, so this marks the
                // database as 3.0.1.0.
                new MySqlCommand("ALTER TABLE Sites DROP COLUMN Smartphone, ADD COLUMN Keyword VARCHAR(50); UPDATE ASEConfiguration SET ConfigValue = '3.0.1.0'", connection).ExecuteNonQuery();
            }

            // A second manager, so nothing held by the first one affects the upgrade.
            var manager = new DatabaseManager(connectionString, DatabaseType.MySQL);
            Assert.True(manager.Initialize());
            // Its return value is not checked; the outcome is read from the schema below.
            manager.ValidateDatabase();
            using (var connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                // GROUP_CONCAT joins whichever of the two names exist. "Smartphone" alone means
                // Smartphone was added back and Keyword dropped. With both left the names would be
                // joined by a comma, and with neither the result would be null.
                Assert.Equal("Smartphone", new MySqlCommand("SELECT GROUP_CONCAT(COLUMN_NAME) FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'Sites' AND COLUMN_NAME IN ('Smartphone', 'Keyword')", connection).ExecuteScalar());
            }
        }

        [Fact]
        public void CreateDbOnAFilledDatabaseDropsTheOldTablesFirst()
        {
            string connectionString;
            var manager = CreateDatabase(out connectionString);
            // A non-null id shows a Groups row was written before the database is created again.
            Assert.NotNull(manager.GroupsTableAdapter.InsertAndReturnId("Old", null, 1, null, ProgramType.All));

            var again = new DatabaseManager(connectionString, DatabaseType.MySQL);
            Assert.True(again.Initialize());
            // CreateDb on the same, already filled database, through a new manager.
            again.CreateDb();
            // The old group is gone, so the tables were dropped and made anew rather than kept.
            Assert.Empty(again.GroupsTableAdapter.GetGroups());
        }

        [Fact]
        public void AWrongConnectionStringGivesNotConnectedWithTheError()
        {
            // Nothing listens on port 1 of the loopback, and Connection Timeout is 3 seconds, so
            // the connection fails fast.
            var manager = new DatabaseManager("Server=127.0.0.1;Port=1;Uid=root;Pwd=;SslMode=None;Connection Timeout=3;", DatabaseType.MySQL);
            DbStatusEventArgs raised = null;
            manager.DbStatusChanged += (sender, e) => raised = e;
            // Initialize succeeds even with an unreachable server; the failure first shows in
            // TestDbConnection.
            Assert.True(manager.Initialize());

            Assert.False(manager.TestDbConnection());
            Assert.Equal(DbStatus.NotConnected, manager.DbStatus);
            Assert.False(string.IsNullOrEmpty(manager.ErrorInfo));
            Assert.Equal(DbStatus.NotConnected, raised.DbStatus);
            // The event carries the same status and error text the manager exposes afterwards.
            Assert.Equal(manager.ErrorInfo, raised.ErrorInfo);
        }

        [Fact]
        public void PrintTablesWritesEachTableToAnXmlFileThatReadsBack()
        {
            string connectionString;
            var manager = CreateDatabase(out connectionString);
            int? id = manager.GroupsTableAdapter.InsertAndReturnId("Firemen", "All firemen", 7, null, ProgramType.MS);
            // A folder of its own, so the file count below sees only the dump; finally deletes it
            // even when an assertion fails.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // PrintTables writes one file per table, named from this path as dump_ plus the
                // table name plus .xml, as the reads below show.
                manager.PrintTables(Path.Combine(folder, "dump.xml"));

                // One file for each table in the database.
                Assert.Equal(Tables(connectionString).Count, Directory.GetFiles(folder).Length);
                var groups = new DataSetEAS.GroupsDataTable();
                groups.ReadXml(Path.Combine(folder, "dump_Groups.xml"));
                var row = Assert.Single(groups);
                Assert.Equal(id, row.ID);
                Assert.Equal("Firemen", row.GroupName);
                Assert.Equal(7, row.Alias);
                // ProgramType is stored as its name text, "MS".
                Assert.Equal("MS", row.ProgramType);
                var configuration = new DataSetEAS.ASEConfigurationDataTable();
                configuration.ReadXml(Path.Combine(folder, "dump_ASEConfiguration.xml"));
                // A fresh install holds just the Version configuration row.
                Assert.Equal("Version", Assert.Single(configuration).ConfigKey);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
