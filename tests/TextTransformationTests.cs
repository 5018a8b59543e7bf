/*
 * Runs each kind of transformation end to end on files made in a per-test folder. NewJob builds a
 * job with one transformation through BL.Job.AddNewTransformation, and AddFilter and SetProperties
 * fill filter properties from pairs of PropertyDefName and text. Run saves and reloads the job and
 * calls TransformationProcessor.StartExecute on its first transformation. A test then reads the
 * files under out and the transformation's StatusAsEnum and StatusInfo. The constructor points the
 * cache directory setting into the folder and sets up a database with
 * TestDatabase.CreateMediaServer, and Dispose deletes the folder; TestHttpServer serves web
 * sources from the loopback address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using DTO.Enums;
using MySql.Data.MySqlClient;
using Xunit;

namespace Cylerio.Tests
{
    /// <summary>
    /// The text, XML and database transformations, each run through
    /// TransformationProcessor.StartExecute on a job built with BL.Job's calls and saved, on
    /// files the test makes; and the rules they rest on (sources, naming, dependencies,
    /// validation).
    /// </summary>
    [Collection("DataBaseSupport.DbInfo")]
    public class TextTransformationTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "texttests-" + Guid.NewGuid().ToString("N"));
        private readonly string _connectionString;

        public TextTransformationTests()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "cache"));
            // Kept for the Sql helper and the database jobs.
            _connectionString = TestDatabase.CreateMediaServer();
            // The cache directory is a stored setting, so it is read, changed and written back.
            DTO.MainConfiguration cacheDirectory = BL.MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory);
            cacheDirectory.Value = Path.Combine(_folder, "cache");
            BL.MainConfiguration.UpdateValue(cacheDirectory);
            // Filter ids start again in each test database: compiled stylesheets are not kept.
            BL.Filters.TextFilters.CacheXslCompiledTransform = false;
        }

        public void Dispose()
        {
            // Recursive, so the files the jobs wrote are removed too.
            Directory.Delete(_folder, true);
        }

        #region jobs

        [Fact]
        public void XmlToXml_AppliesXsltFindAndReplaceAndEncryptionInOrder()
        {
            // The title holds a literal "a.b" and an "axb" that a regular expression "a.b" would
            // also match.
            string source = Write("in.xml", "<news><item><title>a.b axb</title><date>02.01.2020</date></item></news>");
            DTO.Job job = NewJob(TransformationDefName.XmlToXml, source, "out.xml");
            DTO.Transformation tf = job.Transformations[0];
            // Copies each item's title and date into t and d; the np namespace is declared and
            // left out of the result.
            AddFilter(tf, FilterDefName.Xslt, PropertyDefName.Xslt,
                "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform' xmlns:np='urn:NPXsltExtensions' exclude-result-prefixes='np'>" +
                "<xsl:template match='/'><out><xsl:for-each select='news/item'><t><xsl:value-of select='title'/></t>" +
                "<d><xsl:value-of select='date'/></d></xsl:for-each></out></xsl:template></xsl:stylesheet>");
            // In the default search mode "a.b" matches only itself, so "axb" stays and "$B" is
            // written as is.
            AddFilter(tf, FilterDefName.FindAndReplace, PropertyDefName.FindString, "a.b", PropertyDefName.ReplaceString, "A$B");
            // In regexp mode, "02.01.2020" is rearranged by the three groups to "2020-01-02".
            AddFilter(tf, FilterDefName.FindAndReplace, PropertyDefName.FindString, @"(\d\d)\.(\d\d)\.(\d{4})", PropertyDefName.ReplaceString, "$3-$2-$1", PropertyDefName.SearchMode, "regexp");
            // Encrypts with AES-256 under key "key" and vector "iv", with PKCS7 padding.
            AddFilter(tf, FilterDefName.Encryption, PropertyDefName.EncAlgorithm, "AES256", PropertyDefName.EncKey, "key", PropertyDefName.EncInitializationVector, "iv", PropertyDefName.EncPaddingMode, "PKCS7");
            // A second Encryption filter, left with the properties it is created with; the result
            // below still decrypts in one AES pass.
            AddFilter(tf, FilterDefName.Encryption);

            // Passed by ref, since Run replaces the job with the reloaded one.
            tf = Run(ref job);

            Assert.Equal(TfStatus.Ready, tf.StatusAsEnum);
            // Key and vector are padded with '0' to 32 and 16 bytes: "key" plus 29 zeros and "iv"
            // plus 14.
            var aes = new AesCryptoServiceProvider { Key = Encoding.ASCII.GetBytes("key".PadRight(32, '0')), IV = Encoding.ASCII.GetBytes("iv".PadRight(16, '0')) };
            // The output file holds the cipher text as Base64.
            byte[] encrypted = Convert.FromBase64String(File.ReadAllText(Out("out.xml")));
            string text = Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(encrypted, 0, encrypted.Length));
            Assert.Contains("<t>A$B axb</t>", text);
            // Both replacements are in the decrypted text, so the XSLT ran first, then the
            // replacements, then encryption.
            Assert.Contains("<d>2020-01-02</d>", text);
        }

        [Fact]
        public void XmlToChn_FillsTheChannelTemplate_AndChnToChannel_CopiesItWithItsMediaFiles()
        {
            string template = Path.Combine(_folder, "template");
            Directory.CreateDirectory(template);
            // A header line and a slide line with bracketed XPath, filled once per matching item.
            File.WriteAllText(Path.Combine(template, "channeltemplate.chn"),
                "<channeltemplate><header>CHANNEL 1</header><slide tag='item'>SLIDE [title] [img/@src]</slide></channeltemplate>");
            File.WriteAllText(Path.Combine(template, "logo.png"), "png");
            // Three items; the third has an empty title and no image.
            string source = Write("in.xml", "<news><item><title>One</title><img src='logo.png'/></item><item><title>Two</title><img src='logo.png'/></item><item><title/></item></news>");
            DTO.Job job = NewJob(TransformationDefName.XmlToChn, source, "news.chn");
            // An identity stylesheet, so the template sees the source unchanged.
            AddFilter(job.Transformations[0], FilterDefName.Xslt, PropertyDefName.Xslt,
                "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:template match='@*|node()'><xsl:copy><xsl:apply-templates select='@*|node()'/></xsl:copy></xsl:template></xsl:stylesheet>");
            AddFilter(job.Transformations[0], FilterDefName.ChannelTemplate, PropertyDefName.Directory, template);

            Assert.Equal(TfStatus.Ready, Run(ref job).StatusAsEnum);
            // One slide per item, in order, with [title] and [img/@src] read relative to the item.
            // The third yields two empty values, giving "SLIDE" and two spaces.
            Assert.Equal(new[] { "CHANNEL 1", "SLIDE One logo.png", "SLIDE Two logo.png", "SLIDE  " }, File.ReadAllLines(Out("news.chn")));
            // The image the slides name is copied from the template folder next to the output.
            Assert.Equal("png", File.ReadAllText(Out("logo.png")));

            DTO.Job channelJob = NewJob(TransformationDefName.ChnToChannel, Out("news.chn"), "channel.chn");
            // The channel copy goes to a folder of its own.
            channelJob.Transformations[0].DestinationDirectory = Path.Combine(_folder, "channel");

            Assert.Equal(TfStatus.Ready, Run(ref channelJob).StatusAsEnum);
            Assert.Equal(File.ReadAllText(Out("news.chn")), File.ReadAllText(Path.Combine(_folder, "channel", "channel.chn")));
            // The channel file and the media it names both arrive.
            Assert.Equal("png", File.ReadAllText(Path.Combine(_folder, "channel", "logo.png")));
        }

        [Fact]
        public void MultipleXmlToSingleXml_AndMultipleTextToSingleText_JoinTheWildcardSources()
        {
            // Only the first part has an XML declaration.
            Write("in/p1.xml", "<?xml version=\"1.0\"?>\n<a>1</a>");
            Write("in/p2.xml", "<a>2</a>");
            DTO.Job job = NewJob(TransformationDefName.MultipleXmlToSingleXml, Path.Combine(_folder, "in", "p*.xml"), "all.xml");
            // The header brings its own declaration. The joined file below loads, so the first
            // part's declaration was not kept in the middle.
            AddFilter(job.Transformations[0], FilterDefName.SurroundWith, PropertyDefName.Header, "<?xml version=\"1.0\"?><all>", PropertyDefName.Footer, "</all>");

            Assert.Equal(TfStatus.Ready, Run(ref job).StatusAsEnum);
            var joined = new XmlDocument();
            joined.Load(Out("all.xml"));
            // The parts are joined as "1" then "2".
            Assert.Equal("12", joined.DocumentElement.InnerText);

            Write("in/t1.txt", "one");
            // The second part ends in a line break and the first does not; each still sits on its
            // own line between header and footer.
            Write("in/t2.txt", "two\n");
            // "?" matches a single character, which selects t1 and t2.
            job = NewJob(TransformationDefName.MultipleTextToSingleText, Path.Combine(_folder, "in", "t?.txt"), "all.txt");
            AddFilter(job.Transformations[0], FilterDefName.TextSurroundWith, PropertyDefName.Header, "BEGIN", PropertyDefName.Footer, "END");

            Assert.Equal(TfStatus.Ready, Run(ref job).StatusAsEnum);
            Assert.Equal(new[] { "BEGIN", "one", "two", "END" }, File.ReadAllLines(Out("all.txt")));

            // A source that cannot be read ends the run in error.
            using (var server = new TestHttpServer(context => context.Response.StatusCode = 404))
            {
                // The server answers 404 to every request.
                job = NewJob(TransformationDefName.MultipleTextToSingleText, server.Url + "missing.txt", "none.txt");
                DTO.Transformation tf = Run(ref job);
                Assert.Equal(TfStatus.EndedExceptionally, tf.StatusAsEnum);
                // The HTTP status is named in the status text.
                Assert.Contains("404", tf.StatusInfo);
            }
        }

        [Fact]
        public void JsonToXml_WritesTheXmlToTheDestination_NamedByTheWildcard()
        {
            // A key that is empty becomes an element named noname.
            string source = Write("feed.json", "{\"a\":{\"b\":\"1\",\"\":\"x\"}}");
            // The asterisk stands for the source name without extension, so feed.json gives
            // feed.xml.
            DTO.Job job = NewJob(TransformationDefName.JsonToXml, source, "*.xml");

            Assert.Equal(TfStatus.Ready, Run(ref job).StatusAsEnum);
            // The converted JSON sits under a root element named Xml.
            Assert.Equal("<Xml><a><b>1</b><noname>x</noname></a></Xml>", File.ReadAllText(Out("feed.xml")));
        }

        [Fact]
        public void DatabaseToXml_ReadsRows_AndXmlToDatabase_InsertsAndUpdatesThem()
        {
            // Parsed so its server, port, database and user can be copied to the job.
            var db = new MySqlConnectionStringBuilder(_connectionString);
            Sql("CREATE TABLE people (id INT PRIMARY KEY, name VARCHAR(50)); INSERT INTO people VALUES (1, 'Ann'), (2, 'Bob');");
            // No path, because the source is the database described below.
            DTO.Job job = NewJob(TransformationDefName.DatabaseToXml, "", "people.xml");
            DTO.Source source = job.Transformations[0].Sources[0];
            source.DatabaseType = DatabaseType.MySql.ToString();
            source.Server = db.Server;
            source.ServerPort = (int)db.Port;
            source.Database = db.Database;
            source.UserId = db.UserID;
            // Each row becomes a person element with one child per column.
            SetProperties(job.Transformations[0].Filters[0], PropertyDefName.DbSqlSelect, "SELECT id, name FROM people ORDER BY id", PropertyDefName.DbTableTag, "person");

            Assert.Equal(TfStatus.Ready, Run(ref job).StatusAsEnum);
            var read = new XmlDocument();
            read.Load(Out("people.xml"));
            Assert.Equal(new[] { "Ann", "Bob" }, read.SelectNodes("//person/name").Cast<XmlNode>().Select(n => n.InnerText));

            // Row 2 exists and row 3 does not; a comment sits between the elements of row 2.
            string xml = Write("rows.xml", "<rows><row><id>2</id><!-- renamed --><name>Bobby</name></row><row><id>3</id><name>Cid</name></row></rows>");
            // The element names in angle brackets are replaced by each record's values.
            job = NewXmlToDatabaseJob(xml, db, "INSERT INTO people (id, name) VALUES (<id>, '<name>')", "UPDATE people SET name = '<name>'");
            Assert.Equal(TfStatus.Ready, Run(ref job).StatusAsEnum);
            // Row 2 was updated and row 3 inserted, while row 1 is untouched.
            Assert.Equal("1 Ann|2 Bobby|3 Cid", Sql("SELECT GROUP_CONCAT(id, ' ', name ORDER BY id SEPARATOR '|') FROM people"));

            // The update query alone: a record that is not in the table is left out.
            xml = Write("rows2.xml", "<rows><row><id>1</id><name>Anna</name></row><row><id>4</id><name>Dan</name></row></rows>");
            // No insert query, only the update.
            job = NewXmlToDatabaseJob(xml, db, null, "UPDATE people SET name = '<name>'");
            Assert.Equal(TfStatus.Ready, Run(ref job).StatusAsEnum);
            // Anna replaces Ann, and Dan with id 4 is not added.
            Assert.Equal("1 Anna|2 Bobby|3 Cid", Sql("SELECT GROUP_CONCAT(id, ' ', name ORDER BY id SEPARATOR '|') FROM people"));
        }

        /// <summary>
        /// Builds an XmlToDatabase job for the people table, keyed on id, with the given queries; a
        /// null query adds no filter.
        /// </summary>
        private DTO.Job NewXmlToDatabaseJob(string xml, MySqlConnectionStringBuilder db, string insertQuery, string updateQuery)
        {
            DTO.Job job = NewJob(TransformationDefName.XmlToDatabase, xml, "");
            DTO.Transformation tf = job.Transformations[0];
            tf.DestinationDirectory = "";
            // The new transformation has exactly one DbConnection filter and one DbTable filter;
            // Single would throw otherwise.
            SetProperties(tf.Filters.Single(f => f.FilterDefNameAsEnum == FilterDefName.DbConnection),
                PropertyDefName.XdDbType, "MySQL", PropertyDefName.XdServer, db.Server, PropertyDefName.XdServerPort, db.Port.ToString(),
                PropertyDefName.XdDatabase, db.Database, PropertyDefName.XdUserId, db.UserID, PropertyDefName.XdPassword, "");
            // Records are the row elements, matched to table rows by the id column through the id
            // element.
            SetProperties(tf.Filters.Single(f => f.FilterDefNameAsEnum == FilterDefName.DbTable),
                PropertyDefName.XdTableName, "people", PropertyDefName.XdRecordElement, "<row>", PropertyDefName.XdIdColumn, "id", PropertyDefName.XdIdElement, "<id>");
            if (insertQuery != null)
                AddFilter(tf, FilterDefName.DbInsertQuery, PropertyDefName.XdInsertQuery, insertQuery);
            if (updateQuery != null)
                AddFilter(tf, FilterDefName.DbUpdateQuery, PropertyDefName.XdUpdateQuery, updateQuery);
            return job;
        }

        [Fact]
        public void DummyOperations_JustWaitEnds_ThrowExceptionEndsInErrorWithItsMessage()
        {
            DTO.Job job = NewJob(TransformationDefName.DummyOperations, null, null);
            // Waits one second.
            AddFilter(job.Transformations[0], FilterDefName.JustWait, PropertyDefName.WaitTimeSec, "1");
            DateTime start = DateTime.Now;

            Assert.Equal(TfStatus.Ready, Run(ref job).StatusAsEnum);
            // The run took at least as long as the wait.
            Assert.True(DateTime.Now - start >= TimeSpan.FromSeconds(1));

            job = NewJob(TransformationDefName.DummyOperations, null, null);
            // Fails on purpose with this message.
            AddFilter(job.Transformations[0], FilterDefName.ThrowException, PropertyDefName.Message, "Planned failure");
            DTO.Transformation tf = Run(ref job);

            Assert.Equal(TfStatus.EndedExceptionally, tf.StatusAsEnum);
            // The message reaches StatusInfo.
            Assert.Contains("Planned failure", tf.StatusInfo);
        }

        [Fact]
        public void RegisterEmbeddedSources_RegistersTheItems_AndFindsThemAgainOnTheNextRun()
        {
            string a = Write("a.txt", "A"), b = Write("b.txt", "B");
            // The container lists the two files' paths.
            string container = Write("list.xml", "<list><f>" + a + "</f><f>" + b + "</f></list>");
            DTO.Job job = NewJob(TransformationDefName.RegisterEmbeddedSources, container, "list.xml");
            job.Transformations[0].Sources[0].EsiXpath = "//f/text()";
            // Saved and reloaded so the source has the database id that GetBySourceId needs; Run
            // then runs the job as it is.
            BL.Job.Save(job, true, false);
            job = BL.Job.GetById(job.Id, int.MaxValue);
            int sourceId = job.Transformations[0].Sources[0].Id;

            // Two runs leave the same two items registered, so the second run adds no duplicates.
            for (int run = 0; run < 2; run++)
            {
                Assert.Equal(TfStatus.Ready, Run(ref job).StatusAsEnum);
                Assert.Equal(new[] { a, b }, DAL.EmbeddedItem.GetBySourceId(sourceId, 0).Select(i => i.Item).OrderBy(i => i));
            }
            // The container is written out unchanged.
            Assert.Equal(File.ReadAllText(container), File.ReadAllText(Out("list.xml")));
        }

        #endregion

        #region sources and naming

        [Fact]
        public void HttpSource_IsFetched_AndAnUnchangedSourceEndsAsNotModified()
        {
            // A fixed Last-Modified time in UTC.
            var lastModified = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var answers = new List<int>();
            using (var server = new TestHttpServer(context =>
            {
                string since = context.Request.Headers["If-Modified-Since"];
                // A request whose If-Modified-Since is at or after that time gets 304 with no
                // body; any other gets 200 with the feed.
                bool notModified = since != null && DateTime.Parse(since).ToUniversalTime() >= lastModified;
                answers.Add(notModified ? 304 : 200);
                context.Response.StatusCode = notModified ? 304 : 200;
                // "R" formats the time in the date form HTTP headers use.
                context.Response.Headers["Last-Modified"] = lastModified.ToString("R");
                if (!notModified)
                {
                    byte[] body = Encoding.UTF8.GetBytes("<feed>web</feed>");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
            }))
            {
                DTO.Job job = NewJob(TransformationDefName.XmlToXml, server.Url + "feed.xml", "feed.xml");
                // With this set, the source's time stamp is checked before fetching again.
                job.Transformations[0].CheckSourceTimestamp = true;

                DTO.Transformation tf = Run(ref job);
                Assert.Equal(TfStatus.Ready, tf.StatusAsEnum);
                Assert.Equal("<feed>web</feed>", File.ReadAllText(Out("feed.xml")));
                // Overwritten, so a rewrite by the second run would show.
                File.WriteAllText(Out("feed.xml"), "kept");

                // Runs again on the same objects, without saving.
                new BL.TransformationProcessor(job, tf).StartExecute(CancellationToken.None);

                // The second request carried If-Modified-Since and got 304.
                Assert.Equal(new[] { 200, 304 }, answers);
                Assert.Equal(TfStatus.Ready, tf.StatusAsEnum);
                // The status is Ready, and the output is left as it was.
                Assert.Equal("kept", File.ReadAllText(Out("feed.xml")));
            }
        }

        [Fact]
        public void HttpSource_ThatAnswersTooLate_EndsTheRunInErrorAfterItsTimeout()
        {
            // Each answer is held back for 4 seconds.
            using (var server = new TestHttpServer(context => Thread.Sleep(4000)))
            {
                DTO.Job job = NewJob(TransformationDefName.XmlToXml, server.Url + "slow.xml", "slow.xml");
                // A one-second timeout for the source.
                job.Transformations[0].Sources[0].TimeoutSec = 1;
                DateTime start = DateTime.Now;

                DTO.Transformation tf = Run(ref job);

                // The run returned before the answer came.
                Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(4), "the run waited for the source");
                // The web request's own time out or, when that comes later, the run's.
                Assert.Contains(tf.StatusAsEnum, new[] { TfStatus.EndedExceptionally, TfStatus.TimedOut });
                Assert.Contains("timed out", tf.StatusInfo, StringComparison.OrdinalIgnoreCase);
                // No output is written.
                Assert.False(File.Exists(Out("slow.xml")));
            }
        }

        [Fact]
        public void EmbeddedSourceItems_AreNamedByTheEsiNaming_AndTheContainerByTheWildcard()
        {
            string a = Write("a.txt", "A"), b = Write("b.txt", "B");
            string container = Write("list.xml", "<list><f>" + a + "</f><f>" + b + "</f></list>");
            // "*" takes the container's name and "#" a number, which gives list_1.xml.
            DTO.Job job = NewJob(TransformationDefName.FileCopy, container, "*_#.xml");
            DTO.Source source = job.Transformations[0].Sources[0];
            source.Esi = true;
            source.EsiXpath = "//f/text()";
            // Items are saved as item1.txt and item2.txt, in the order found.
            source.EsiNaming = "item#.txt";

            Assert.Equal(TfStatus.Ready, Run(ref job).StatusAsEnum);
            Assert.Equal("A", File.ReadAllText(Out("item1.txt")));
            Assert.Equal("B", File.ReadAllText(Out("item2.txt")));
            var copy = new XmlDocument();
            copy.Load(Out("list_1.xml"));
            // The copied container names the saved items instead of their paths.
            Assert.Equal(new[] { "item1.txt", "item2.txt" }, copy.SelectNodes("//f").Cast<XmlNode>().Select(n => n.InnerText));

            // A container that cannot be fetched ends the run in error, and the server goes on.
            using (var server = new TestHttpServer(context => context.Response.StatusCode = 404))
            {
                // The container's URL answers 404.
                job = NewJob(TransformationDefName.FileCopy, server.Url + "list.xml", "missing.xml");
                job.Transformations[0].Sources[0].Esi = true;
                job.Transformations[0].Sources[0].EsiXpath = "//f/text()";
                DTO.Transformation tf = Run(ref job);
                Assert.Equal(TfStatus.EndedExceptionally, tf.StatusAsEnum);
                Assert.Contains("404", tf.StatusInfo);
            }
        }

        [Fact]
        public void EmbeddedSourceFilter_SavesEachItemUnderItsNaming_AndCanPutItsDataInPlace()
        {
            string a = Write("a.txt", "A"), b = Write("b.txt", "B");
            string source = Write("in.xml", "<list><f>" + a + "</f><f>" + b + "</f></list>");
            DTO.Job job = NewJob(TransformationDefName.XmlToXml, source, "out.xml");
            // Each matched path is saved as e1.txt, e2.txt, and the XML itself passes through
            // unchanged.
            AddFilter(job.Transformations[0], FilterDefName.EmbeddedSource, PropertyDefName.EsSearchPattern, "//f/text()", PropertyDefName.EsNaming, "e#.txt");

            Assert.Equal(TfStatus.Ready, Run(ref job).StatusAsEnum);
            Assert.Equal("A", File.ReadAllText(Out("e1.txt")));
            Assert.Equal("B", File.ReadAllText(Out("e2.txt")));
            Assert.Equal(File.ReadAllText(source), File.ReadAllText(Out("out.xml")));

            job = NewJob(TransformationDefName.XmlToXml, source, "embedded.xml");
            // This save mode puts each item's data in place of its path.
            AddFilter(job.Transformations[0], FilterDefName.EmbeddedSource, PropertyDefName.EsSearchPattern, "//f/text()", PropertyDefName.EsSaveMode, "embed in parent");

            Assert.Equal(TfStatus.Ready, Run(ref job).StatusAsEnum);
            var embedded = new XmlDocument();
            embedded.Load(Out("embedded.xml"));
            // "A" and "B" replace the two paths.
            Assert.Equal("AB", embedded.DocumentElement.InnerText);
        }

        #endregion

        #region dependencies and validation

        [Fact]
        public void Dependency_TheLinkedTransformationRunsFirst_WithinTheTotalWaitTime()
        {
            string source = Write("feed.json", "{\"v\":\"1\"}");
            // The JSON step's file name is left empty here.
            DTO.Job job = NewJob(TransformationDefName.JsonToXml, source, "");
            // A second transformation, XmlToXml, that will read the first one's output.
            DTO.Transformation xml = BL.Job.AddNewTransformation(job, BL.TransformationDef.GetByNameAsEnum(TransformationDefName.XmlToXml), job.DataChangedDetector, true);
            xml.FileName = "result.xml";
            BL.Job.Save(job, true, false);
            // Reloaded so both transformations have database ids before they are connected.
            job = BL.Job.GetById(job.Id, int.MaxValue);
            DTO.Transformation json = job.Transformations.Single(t => t.TransformationDefName == TransformationDefName.JsonToXml.ToString());
            xml = job.Transformations.Single(t => t.TransformationDefName == TransformationDefName.XmlToXml.ToString());
            json.DestinationDirectory = "";
            // Connect sets json's DependentTransformationId to xml.Id and points xml's first
            // source at json's output path.
            BL.Transformation.Connect(json, xml);
            BL.Job.Save(job, true, false);
            job = BL.Job.GetById(job.Id, int.MaxValue);
            json = job.Transformations.Single(t => t.TransformationDefName == TransformationDefName.JsonToXml.ToString());
            xml = job.Transformations.Single(t => t.TransformationDefName == TransformationDefName.XmlToXml.ToString());

            Assert.Equal(xml.Id, json.DependentTransformationId);
            Assert.Equal(Path.Combine(json.DestinationDirectory, json.FileName), xml.Sources[0].SourcePath);
            // The XML step waits at most as long as the JSON step is estimated to take, while the
            // JSON step depends on nothing and waits 0.
            Assert.Equal(BL.Transformation.EstimateWaitTimeSec(json), BL.Common.CalcTotalMaxWaittime(job, xml));
            Assert.Equal(0, BL.Common.CalcTotalMaxWaittime(job, json));

            // What the scheduler does for the root: the required transformation first.
            new BL.TransformationProcessor(job, json).StartExecute(CancellationToken.None);
            // Runs after the JSON step and reads the file it wrote.
            new BL.TransformationProcessor(job, xml).StartExecute(CancellationToken.None);

            Assert.Equal(TfStatus.Ready, xml.StatusAsEnum);
            // The JSON value ends up in the XML step's result.
            Assert.Equal("<Xml><v>1</v></Xml>", File.ReadAllText(Out("result.xml")));
        }

        [Fact]
        public void Validate_ReportsUserErrors_AndTheRunEndsInErrorWithoutThrowing()
        {
            string source = Write("in.xml", "<a/>");
            var cases = new List<Tuple<DTO.Job, string>>();
            // No source path.
            DTO.Job job = NewJob(TransformationDefName.XmlToXml, "", "out.xml");
            cases.Add(Tuple.Create(job, "Sourcepath is empty."));
            job = NewJob(TransformationDefName.XmlToXml, source, "out.xml");
            // An unknown XSLT element makes the stylesheet invalid.
            AddFilter(job.Transformations[0], FilterDefName.Xslt, PropertyDefName.Xslt, "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:bogus/></xsl:stylesheet>");
            cases.Add(Tuple.Create(job, "Invalid xsl"));
            job = NewJob(TransformationDefName.XmlToXml, source, "out.xml");
            // No destination directory.
            job.Transformations[0].DestinationDirectory = "";
            cases.Add(Tuple.Create(job, "Destination directory is empty"));
            job = NewJob(TransformationDefName.RegisterEmbeddedSources, source, "out.xml");
            // No source at all.
            job.Transformations[0].Sources.Clear();
            cases.Add(Tuple.Create(job, "Source required."));

            foreach (var c in cases)
            {
                job = c.Item1;
                // Validate returns the messages as text.
                Assert.Contains(c.Item2, BL.Transformation.Validate(job.Transformations[0]), StringComparison.OrdinalIgnoreCase);
                DTO.Transformation tf = Run(ref job);
                // The run ends Invalid with the same message in StatusInfo, and no exception
                // reaches the test.
                Assert.Equal(TfStatus.Invalid, tf.StatusAsEnum);
                Assert.Contains(c.Item2, tf.StatusInfo, StringComparison.OrdinalIgnoreCase);
            }
            // None of the invalid jobs wrote output.
            Assert.False(File.Exists(Out("out.xml")));
        }

        #endregion

        #region helpers

        /// <summary>
        /// Creates any subfolder in the name, such as in/p1.xml, and returns the full path.
        /// </summary>
        private string Write(string name, string content)
        {
            string path = Path.Combine(_folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        private string Out(string name)
        {
            // The default destination of every job made by NewJob.
            return Path.Combine(_folder, "out", name);
        }

        private string Sql(string sql)
        {
            using (var connection = new MySqlConnection(_connectionString))
            {
                connection.Open();
                // Returns the first column of the first row as text; Convert.ToString gives an
                // empty string for null.
                return Convert.ToString(new MySqlCommand(sql, connection).ExecuteScalar());
            }
        }

        /// <summary>
        /// A job made with BL.Job's calls: one transformation of the type to out/fileName.
        /// </summary>
        private DTO.Job NewJob(TransformationDefName type, string sourcePath, string fileName)
        {
            var job = new DTO.Job
            {
                JobName = type.ToString(),
                Enabled = true,
                DefaultDestinationDirectory = Path.Combine(_folder, "out"),
                Transformations = new List<DTO.Transformation>()
            };
            // The new transformation takes its defaults from the type's definition, which can
            // include filters and a source.
            DTO.Transformation tf = BL.Job.AddNewTransformation(job, BL.TransformationDef.GetByNameAsEnum(type), job.DataChangedDetector, true);
            tf.FileName = fileName;
            // The path goes to the first source when the type has one.
            if (tf.Sources.Count > 0)
                tf.Sources[0].SourcePath = sourcePath;
            return job;
        }

        private static DTO.Filter AddFilter(DTO.Transformation tf, FilterDefName name, params object[] properties)
        {
            // The filter definition is looked up by name and added with the transformation's
            // change detector.
            DTO.Filter filter = BL.Transformation.AddFilter(tf, BL.FilterDef.GetByFilterDefNameAsEnum(name), tf.DataChangedDetector);
            SetProperties(filter, properties);
            return filter;
        }

        private static void SetProperties(DTO.Filter filter, params object[] properties)
        {
            // Arguments come in pairs: a PropertyDefName, then its value as a string.
            for (int i = 0; i < properties.Length; i += 2)
                filter.GetPropertyByEnum((PropertyDefName)properties[i]).PropertyValue = (string)properties[i + 1];
        }

        /// <summary>
        /// Saves the job, reads it back and runs its first transformation as the scheduler does.
        /// </summary>
        private static DTO.Transformation Run(ref DTO.Job job)
        {
            // An id of 0 or less means the job was never saved. A saved job runs as it is, without
            // saving later changes.
            if (job.Id <= 0)
            {
                BL.Job.Save(job, true, false);
                // The caller's job is replaced by the reloaded one, so the transformation returned
                // carries its database id.
                job = BL.Job.GetById(job.Id, int.MaxValue);
            }
            DTO.Transformation tf = job.Transformations[0];
            // The tests read results right after, so the run is over when StartExecute returns.
            new BL.TransformationProcessor(job, tf).StartExecute(CancellationToken.None);
            return tf;
        }

        /// <summary>
        /// An HTTP server on 127.0.0.1 that answers each request with the given handler.
        /// </summary>
        private sealed class TestHttpServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly string Url;

            public TestHttpServer(Action<HttpListenerContext> handler)
            {
                // Binding to port 0 lets the system pick a free port, which is read and then
                // released for HttpListener.
                var socket = new TcpListener(IPAddress.Loopback, 0);
                socket.Start();
                int port = ((IPEndPoint)socket.LocalEndpoint).Port;
                socket.Stop();
                // HttpListener prefixes must end with a slash.
                Url = "http://127.0.0.1:" + port + "/";
                _listener.Prefixes.Add(Url);
                _listener.Start();
                // A background thread, so it does not keep the test process alive.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            // Blocks until a request arrives. After Close it throws, which ends
                            // the loop through the outer catch.
                            HttpListenerContext context = _listener.GetContext();
                            // The response is closed after the handler, and an exception from the
                            // handler drops only that request.
                            try { handler(context); context.Response.Close(); }
                            catch (Exception) { }
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            public void Dispose()
            {
                // Stops the listener, which also ends the serving thread.
                _listener.Close();
            }
        }

        #endregion
    }
}
