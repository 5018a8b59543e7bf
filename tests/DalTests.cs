using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using DAL;
using DTO;
using DTO.Enums;
using MySql.Data.MySqlClient;
using Xunit;

namespace Cylerio.Tests
{
    /// <summary>
    /// The data layer of the media server against MariaDB, through DAL's public calls.
    /// DataBaseSupport.DbInfo is static, so every test that sets it is in this one collection.
    /// </summary>
    [Collection("DataBaseSupport.DbInfo")]
    public class DalTests
    {
        /// <summary>A new database with the tables of the schema script; DAL works on it.</summary>
        private static DbInfo NewDatabase()
        {
            // The first GetDbInfo only gives CreateDbTables a DbInfo for the still empty database.
            string connectionString = TestDatabase.Create();
            DataBaseSupport.DbInfo = DataBaseSupport.GetDbInfo(DTO.Enums.DatabaseType.MySql, connectionString);
            DataBaseSupport.CreateDbTables(DataBaseSupport.DbInfo);
            // Read again after the tables exist, so DbValid and VersionFound describe the new
            // schema. The result is also kept as the static DbInfo that DAL uses.
            return DataBaseSupport.DbInfo = DataBaseSupport.GetDbInfo(DTO.Enums.DatabaseType.MySql, connectionString);
        }

        /// <summary>
        /// Runs one command and returns the first column of the first row. Several statements
        /// separated by ';' can go in one call. Without a connection string it uses the static
        /// DbInfo's database.
        /// </summary>
        private static object Sql(string sql, string connectionString = null)
        {
            using (var connection = new MySqlConnection(connectionString ?? DataBaseSupport.DbInfo.ConnectionString))
            {
                connection.Open();
                return new MySqlCommand(sql, connection).ExecuteScalar();
            }
        }

        private static long Count(string table)
        {
            // The table name is put between backquotes, MySQL's identifier quotes. Callers pass
            // only fixed names.
            return Convert.ToInt64(Sql("SELECT COUNT(*) FROM `" + table + "`"));
        }

        /// <summary>A job with two transformations, each with a source and a filter with two properties.</summary>
        private static DTO.Job NewJob(string name)
        {
            var job = new DTO.Job { JobName = name, Enabled = true, DefaultDestinationDirectory = "/srv/out" };
            // All children share the job's change detector, so a change anywhere in the tree shows
            // in the job's HasChanges.
            ChangeDetector changes = job.DataChangedDetector;
            for (int i = 1; i <= 2; i++)
            {
                // Negative ids mark unsaved steps. Step 2's DependentTransformationId of -1 refers
                // to step 1 before the save; after the save it must hold step 1's stored id.
                var transformation = new DTO.Transformation(changes)
                {
                    Id = -i,
                    SequenceNumber = i * 10,
                    TransformationDefName = "XmlToXml",
                    TransformationDef = DAL.TransformationDef.GetByTransformationDefName("XmlToXml"),
                    TransformationName = "step " + i,
                    DependentTransformationId = i == 2 ? -1 : (int?)null
                };
                // Only source 2 is a REST source; its Url has to come back after a save.
                var source = new DTO.Source(changes) { SourceName = "source " + i, Kind = i == 1 ? SourceKind.General : SourceKind.RestApi, SourcePath = "/srv/in" + i + ".xml", TimeoutSec = 30 };
                source.RestApiData.Url = "http://127.0.0.1/api/" + i;
                transformation.Sources.Add(source);
                var filter = new DTO.Filter(changes) { FilterDefName = "FindAndReplace", SequenceNumber = 10, Properties = new List<DTO.Property>() };
                filter.Properties.Add(new DTO.Property(changes) { FilterDefName = "FindAndReplace", PropertyDefName = "FindString", PropertyValue = "find" + i });
                filter.Properties.Add(new DTO.Property(changes) { FilterDefName = "FindAndReplace", PropertyDefName = "ReplaceString", PropertyValue = "replace" + i });
                transformation.Filters.Add(filter);
                job.Transformations.Add(transformation);
            }
            return job;
        }

        [Fact]
        public void DatabaseIsCreatedCheckedAndRefusedOnAWrongConnection()
        {
            string connectionString = TestDatabase.Create();
            DbInfo empty = DataBaseSupport.GetDbInfo(DTO.Enums.DatabaseType.MySql, connectionString);
            // A database with no tables yet is found but not valid.
            Assert.False(empty.DbValid);
            Assert.StartsWith("Unable to read data", empty.CheckResult);

            DataBaseSupport.DbInfo = empty;
            DataBaseSupport.CreateDbTables(empty);
            DbInfo created = DataBaseSupport.GetDbInfo(DTO.Enums.DatabaseType.MySql, connectionString);
            Assert.True(created.DbValid, created.CheckResult);
            // 0.25 is the schema version the current code creates and expects.
            Assert.Equal("0.25", created.VersionFound);
            Assert.Equal("Ok", created.CheckResult);

            // The server string has the database appended directly, so it must end with a
            // separator.
            DbInfo wrong = DataBaseSupport.GetDbInfo(DTO.Enums.DatabaseType.MySql, TestDatabase.ServerConnectionString + "Database=nosuchdatabase;");
            Assert.False(wrong.DbFound);
            Assert.False(wrong.DbValid);
            Assert.StartsWith("Unable to open database", wrong.CheckResult);
        }

        [Fact]
        public void DatabaseOfVersion024IsUpgradedTo025()
        {
            DbInfo dbInfo = NewDatabase();
            // What DbConvertor24To25 drops and adds, put back as a 0.24 database had it.
            Sql("CREATE TABLE FacebookAccount (ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY, AccountName VARCHAR(50));" +
                "ALTER TABLE Source ADD FacebookAccountID INT NULL;" +
                "DELETE FROM MainConfiguration WHERE `Key` = 'FacebookUrl';" +
                "INSERT INTO MainConfiguration (`Key`, `Value`, Encrypted) VALUES ('FacebookAppId', '1', 0), ('FacebookAppSecret', '2', 0);" +
                "UPDATE MainConfiguration SET `Value` = '0.24' WHERE `Key` = 'DatabaseVersion'");
            // A 0.24 database is refused as it stands but can be converted.
            DbInfo old = DataBaseSupport.GetDbInfo(DTO.Enums.DatabaseType.MySql, dbInfo.ConnectionString);
            Assert.False(old.DbValid);
            Assert.True(old.DbCanBeConverted);

            // TryConvert updates the DbInfo passed by ref, which the checks below read.
            DataBaseSupport.TryConvert(false, ref old);

            Assert.True(old.DbValid, old.CheckResult);
            Assert.Equal("0.25", old.VersionFound);
            Assert.Equal("https://connect-api.example/getPosts/", DAL.MainConfiguration.GetByKey("FacebookUrl").Value);
            // With a default, a missing key gives an entry with Id -1 instead of the exception
            // that GetByKey without a default throws.
            Assert.Equal(-1, DAL.MainConfiguration.GetByKey("FacebookAppId", "none").Id);
            // Counts the Facebook columns left in FacebookAccount and Source. Zero means the table
            // is gone and the Source column dropped.
            Assert.Equal(0L, Convert.ToInt64(Sql("SELECT COUNT(*) FROM information_schema.columns WHERE table_schema = DATABASE() AND table_name IN ('FacebookAccount', 'Source') AND column_name LIKE 'Facebook%'")));
        }

        [Fact]
        public void MainConfigurationIsReadUpdatedAndDecrypted()
        {
            DbInfo dbInfo = NewDatabase();
            // Every MainConfigKey name has exactly one row and no other keys exist. Both sides are
            // sorted, so row order does not matter.
            Assert.Equal(Enum.GetNames(typeof(MainConfigKey)).OrderBy(k => k), DAL.MainConfiguration.GetAll().Select(m => m.Key).OrderBy(k => k));
            DTO.MainConfiguration timeout = DAL.MainConfiguration.GetByKey("SourceReadTimeOut");
            timeout.Value = "45";
            DAL.MainConfiguration.UpdateValue(timeout);
            Assert.Equal(45, DAL.MainConfiguration.GetByKey("SourceReadTimeOut").GetInt32Value);
            Assert.Throws<ApplicationException>(() => DAL.MainConfiguration.GetByKey("NoSuchKey"));

            // The heartbeat stamp is a MainConfiguration value too.
            DAL.Common.UpdateTimestamp();
            // The stamp is in Unix seconds; five seconds either side allows for a slow run.
            Assert.InRange(DAL.Common.GetTimestamp(), DateTime.UtcNow.ToUnixTime() - 5, DateTime.UtcNow.ToUnixTime() + 5);

            // The 0.21 -> 0.22 step stores ConsumptionKey encrypted; it reads back in clear.
            Sql("DELETE FROM MainConfiguration WHERE `Key` = 'ConsumptionKey'; UPDATE MainConfiguration SET `Value` = '0.21' WHERE `Key` = 'DatabaseVersion'");
            DbInfo old = DataBaseSupport.GetDbInfo(DTO.Enums.DatabaseType.MySql, dbInfo.ConnectionString);
            DataBaseSupport.TryConvert(false, ref old);
            Assert.Equal("0.22", old.VersionFound);
            // The raw stored value is flagged encrypted and differs from the clear text that
            // GetByKey returns.
            Assert.NotEqual("http://validation.example/license", Sql("SELECT `Value` FROM MainConfiguration WHERE `Key` = 'ConsumptionKey' AND Encrypted = 1"));
            Assert.Equal("http://validation.example/license", DAL.MainConfiguration.GetByKey("ConsumptionKey").Value);
        }

        [Fact]
        public void JobIsSavedReadChangedListedAndDeletedWithItsChildren()
        {
            NewDatabase();
            DTO.Job job = NewJob("news");
            DAL.Job.Save(job, true);
            DAL.Job.Save(new DTO.Job { JobName = "disabled", Enabled = false }, true);
            // JobChangeCount in MainConfiguration counts saves of any job. The job saved first
            // carries 1, while the disabled job's save moved the counter to 2.
            Assert.Equal(1, job.ChangeCount);

            DTO.Job loaded = DAL.Job.GetById(job.Id, 4);
            Assert.Equal(new[] { "step 1", "step 2" }, loaded.Transformations.Select(t => t.TransformationName));
            Assert.Equal(loaded.Transformations[0].Id, loaded.Transformations[1].DependentTransformationId);
            Assert.Equal("/srv/in1.xml", loaded.Transformations[0].Sources[0].SourcePath);
            Assert.Equal(SourceKind.RestApi, loaded.Transformations[1].Sources[0].Kind);
            Assert.Equal("http://127.0.0.1/api/2", loaded.Transformations[1].Sources[0].RestApiData.Url);
            Assert.Equal(new[] { "find2", "replace2" }, loaded.Transformations[1].Filters[0].Properties.Select(p => p.PropertyValue));
            // A job just loaded reports no changes, so a save only follows real edits.
            Assert.False(loaded.HasChanges());

            loaded.JobName = "renamed";
            loaded.Transformations[0].Sources[0].SourcePath = "/srv/changed.xml";
            loaded.Transformations[1].Filters[0].Properties[0].PropertyValue = "changed";
            DAL.Job.Save(loaded, true);
            DTO.Job reloaded = DAL.Job.GetById(job.Id, 4);
            Assert.Equal("renamed", reloaded.JobName);
            Assert.Equal("/srv/changed.xml", reloaded.Transformations[0].Sources[0].SourcePath);
            Assert.Equal("changed", reloaded.Transformations[1].Filters[0].Properties[0].PropertyValue);
            // The third save overall sets the counter to 3, and the renamed job carries that
            // value.
            Assert.Equal(3, DAL.Job.GetChangeCount(job.Id));
            Assert.Equal("3", DAL.MainConfiguration.GetByKey("JobChangeCount").Value);

            // The disabled job is not listed.
            Assert.Equal(new[] { job.Id }, DAL.Job.GetAllEnabled(0).Select(j => j.Id));

            // Deleting the job removes its steps, sources, filters and properties, so all four
            // tables end empty.
            DAL.Job.Delete(reloaded);
            Assert.Null(DAL.Job.GetById(job.Id, 0));
            foreach (string table in new[] { "Transformation", "Source", "Filter", "Property" })
                Assert.Equal(0L, Count(table));
        }

        [Fact]
        public void LogsAreWrittenListedDeletedAndPruned()
        {
            NewDatabase();
            for (int i = 1; i <= 15; i++)
                DAL.EventLog.Insert(new DTO.EventLog { DateTime = DateTime.Now, Info = "event " + i, Data = "data", Severity = 1 }, 10);
            // With at most 10, each insert removes the rows more than 10 ids back: 5 to 15 remain.
            List<DTO.EventLog> events = DAL.EventLog.GetAll().OrderBy(e => e.Id).ToList();
            Assert.Equal(11, events.Count);
            Assert.Equal("event 5", events[0].Info);
            DAL.EventLog.DeleteById(events[0].Id);
            Assert.Equal(10, DAL.EventLog.GetAll().Count());
            DAL.EventLog.DeleteAll();
            Assert.Empty(DAL.EventLog.GetAll());

            DTO.Job job = NewJob("logged");
            DAL.Job.Save(job, true);
            foreach (string info in new[] { "done", "failed" })
                DAL.ResultLog.Insert(new DTO.ResultLog { TransformationId = job.Transformations[0].Id, DateTime = DateTime.Now, Info = info, Severity = 2 }, -1);
            List<ResultLogWithParents> results = DAL.ResultLog.GetAllWithParents().ToList();
            Assert.Equal(new[] { "logged", "logged" }, results.Select(r => r.JobName));
            Assert.Equal("step 1", results[0].TransformationName);
            DAL.ResultLog.DeleteById(results[0].Id);
            Assert.Single(DAL.ResultLog.GetAllWithParents());
            DAL.ResultLog.DeleteAll();
            Assert.Empty(DAL.ResultLog.GetAllWithParents());
        }

        [Fact]
        public void UserDatabaseIsReadAndUpdatedFromXmlRecords()
        {
            string connectionString = TestDatabase.Create();
            // UpdateTableFromXml and GetDataTable take server, port, database, user and password
            // separately, so the test connection string is split up.
            var cs = new MySqlConnectionStringBuilder(connectionString);
            // The explicit connection string is needed because this database has no schema tables
            // and the static DbInfo is not set to it. Title holds at most 10 characters, so item
            // 3's 20-character title cannot be stored.
            Sql("CREATE TABLE Media (ID INT NOT NULL PRIMARY KEY, Title VARCHAR(10) NOT NULL, Year INT NULL); INSERT INTO Media VALUES (1, 'Old', 1990)", connectionString);
            var xml = new XmlDocument();
            xml.LoadXml("<items><item><id>1</id><title>First</title><year>2001</year></item>" +
                        "<item><id>2</id><title>Second</title><year>2002</year></item>" +
                        "<item><id>3</id><title>Far too long a title</title><year>2003</year></item></items>");

            // Row 1 already exists and is updated from "Old" to "First". Row 2 is inserted. Row 3
            // fails on its title, and the report names the Title column.
            string report = DataBaseSupport.UpdateTableFromXml(xml, DTO.Enums.DatabaseType.MySql, cs.Server, (int)cs.Port, cs.Database, null, null, cs.UserID, cs.Password,
                "INSERT INTO [Media] ([ID], [Title], [Year]) VALUES (<id>, <title>, <year>)", "UPDATE [Media] SET [Title] = <title>, [Year] = <year>",
                30, "item", "id", "[ID]", "numeric");
            Assert.Contains("Title", report);

            DataTable table = DataBaseSupport.GetDataTable(DTO.Enums.DatabaseType.MySql, cs.Server, (int)cs.Port, cs.Database, null, null, cs.UserID, cs.Password,
                "SELECT ID, Title, Year FROM Media ORDER BY ID", 30);
            // Only the rows that fit are stored; item 3 left nothing behind.
            Assert.Equal(new[] { "1 First 2001", "2 Second 2002" }, table.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)));
        }

        [Fact]
        public void TablesAreBackedUpToXmlAndFilledBack()
        {
            NewDatabase();
            DTO.Job job = NewJob("backed up");
            DAL.Job.Save(job, true);
            DAL.PropertyDefault.Save(new DTO.PropertyDefault { FilterDefName = "FindAndReplace", PropertyDefName = "FindString", DefaultValue = "x" });
            string[] tables = { "MainConfiguration", "Job", "Transformation", "Source", "TwitterAccount", "Filter", "Property", "PropertyDefault" };
            var backup = new Dictionary<string, DataTable>();
            foreach (string table in tables)
            {
                var dataSet = new DataSet();
                using (XmlReader reader = DAL.Common.XmlReaderFromTable(table, table == "PropertyDefault" ? "FilterDefName, PropertyDefName" : "ID"))
                    dataSet.ReadXml(reader, XmlReadMode.ReadSchema);
                backup[table] = dataSet.Tables[table];
            }

            // All four kinds are deleted, MainConfiguration included, so every listed table is
            // empty.
            DAL.Common.DeleteTablesByKind(true, true, true, true);
            Assert.All(tables, table => Assert.Equal(0L, Count(table)));

            // The tables are filled in list order, with each table after those its rows refer to:
            // Job before Transformation, and Transformation before Source and Filter.
            foreach (string table in tables)
                DAL.Common.FillTableFromDataTable(backup[table]);
            DTO.Job restored = DAL.Job.GetById(job.Id, 4);
            Assert.Equal("backed up", restored.JobName);
            Assert.Equal("http://127.0.0.1/api/2", restored.Transformations[1].Sources[0].RestApiData.Url);
            Assert.Equal("replace1", restored.Transformations[0].Filters[0].Properties[1].PropertyValue);
            using (var dbContext = DataBaseSupport.CreateDbContext())
                Assert.Equal("x", DAL.PropertyDefault.GetByKeys("FindAndReplace", "FindString", dbContext).DefaultValue);
            // The version row comes back from the backup like any other setting.
            Assert.Equal("0.25", DAL.MainConfiguration.GetByKey("DatabaseVersion").Value);
        }
    }
}
