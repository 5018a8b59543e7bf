using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Extensions;
using Cylerio.CommonLibrary.Licensing;
using Cylerio.CommonLibrary.Parsers;
using Xunit;

namespace Cylerio.Tests
{
    /// <summary>
    /// Each test touches the license file, a MySQL/MariaDB database or the string helpers, and
    /// restores what it changed.
    /// </summary>
    public class CommonLibraryTests
    {
        [Fact]
        public void LicenseCheckRefusesWithoutFileAndWithAnInvalidKey()
        {
            // The path comes from a fresh License. Deleting first makes the check start without a
            // file, whatever an earlier run left there.
            string file = new License().LicenseFile;
            File.Delete(file);
            // With no file, RunTimeCheck throws rather than returning false.
            ApplicationException missing = Assert.Throws<ApplicationException>(() => License.RunTimeCheck());
            Assert.Equal("This application needs a valid license key.", missing.Message);

            // A file with every field present but a key that does not validate. RunTimeCheck then
            // returns false instead of throwing.
            File.WriteAllText(file,
                "License key     : ABCDE-FGHIJ-KLMNO-PQRST-UVWXY-Z0123-45678" + Environment.NewLine +
                "Product name    : Media Server" + Environment.NewLine +
                "Client/user     : Test client" + Environment.NewLine +
                "Expiration date : 20991231" + Environment.NewLine +
                "Options         : 11111 11111 11111 11111 11111 11111 1" + Environment.NewLine);
            try
            {
                Assert.False(License.RunTimeCheck());
            }
            finally
            {
                // The file is removed even when the assertion fails, so later runs start without a
                // license.
                File.Delete(file);
            }
        }

        [Fact]
        public void QueryBuilderTableIsAcceptedByMariaDb()
        {
            QueryBuilder builder = new QueryBuilder(DatabaseType.MySql);
            DatabaseFactory factory = new DatabaseFactory(DatabaseType.MySql);
            using (var connection = factory.CreateDbConnection())
            {
                connection.ConnectionString = TestDatabase.Create();
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = builder.CreateTableQuery("Sample", new[]
                {
                    builder.CreateColumn(DbType.Int32, "Id", false, true, true),
                    builder.CreateColumn(DbType.String, "Name", false, 50),
                    builder.CreateColumn(DbType.Boolean, "Active", false),
                    builder.CreateColumn(DbType.DateTime, "Created", true),
                    builder.CreateColumn(DbType.Double, "Latitude", true)
                });
                command.ExecuteNonQuery();

                string[] columns = { "Name", "Active", "Created", "Latitude" };
                command.CommandText = builder.CreateInsertQueryWithParameters("Sample", columns);
                // The apostrophe in the name has to survive both the parameterised insert and the
                // literal built by CreateEqualsCondition. Finding exactly one row shows that both
                // handled it.
                object[] values = { "O'Brien", true, new DateTime(2026, 3, 5, 9, 7, 3), 47.5 };
                DbType[] types = { DbType.String, DbType.Boolean, DbType.DateTime, DbType.Double };
                for (int i = 0; i < columns.Length; i++)
                    command.Parameters.Add(factory.CreateParameter("@" + columns[i], types[i], 0, ParameterDirection.Input, 0, 0, null, DataRowVersion.Current, true, values[i]));
                command.ExecuteNonQuery();

                // The same command is reused for the select, so the insert's parameters must go
                // first.
                command.Parameters.Clear();
                command.CommandText = builder.CreateSelectQuery(null, "Sample", builder.CreateEqualsCondition("Name", "O'Brien"));
                DataTable table = new DataTable();
                var adapter = factory.CreateDbDataAdapter();
                adapter.SelectCommand = command;
                adapter.Fill(table);
                Assert.Single(table.Rows);
                // Convert.ToInt32 accepts the boolean column whether it reads back as a bool or as
                // a number type.
                Assert.Equal(1, Convert.ToInt32(table.Rows[0]["Active"]));
                // The time has seconds in it, so the column must keep seconds for the values to
                // match.
                Assert.Equal(new DateTime(2026, 3, 5, 9, 7, 3), table.Rows[0]["Created"]);
                Assert.Equal(47.5, table.Rows[0]["Latitude"]);
            }
        }

        [Fact]
        public void EncryptedValueDecryptsAndTemplateIsFilled()
        {
            string secret = "a secret";
            string cipher = "jdbc:server=127.0.0.1".Encrypted(secret);
            Assert.NotEqual("jdbc:server=127.0.0.1", cipher);
            Assert.Equal("jdbc:server=127.0.0.1", cipher.Decrypted(secret));

            TemplateParser parser = new TemplateParser(new Dictionary<string, object> { { "when", new DateTime(2026, 12, 14) }, { "who", "world" } });
            // "##name:format##" inserts the value through the composite format given after the
            // colon. With 2026-12-14 and {0:yyyy-MM-dd} that gives "2026-12-14".
            parser.Template = "Hello ##who##, ##when:{0:yyyy-MM-dd}##";
            Assert.Equal("Hello world, 2026-12-14", parser.Parse());
            parser.Template = "##whom## ##who##";
            // An unknown name is left in the text as written, markers included.
            Assert.Equal("##whom## world", parser.Parse());
        }
    }
}
