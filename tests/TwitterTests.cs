/*
 * Runs the Twitter jobs end to end against a local HTTP server that answers with the sample
 * statuses. TwitterApi starts that server once for the test class and sets TWITTER_API_URL so the
 * code under test calls it. Each test first calls TestDatabase.CreateMediaServer, saves an account
 * through SaveAccount (which also resets the consumer key and secret), builds a job with NewJob
 * and its helpers, reloads it with Save and runs it with Run or a cancellable task. Results are
 * checked in the written XML file, in the rows of a MySQL target database, or in the status and
 * StatusInfo of the transformation object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using MySql.Data.MySqlClient;
using Xunit;

namespace Cylerio.Tests
{
    /// <summary>
    /// The stand-in Twitter API (stubs/ApiServer) on 127.0.0.1 for the Twitter tests, with the
    /// sample data in Data/twitter; TWITTER_API_URL points the Twitter client at it.
    /// </summary>
    public sealed class TwitterApi : IDisposable
    {
        /// <summary>
        /// Credentials the tests pass to the server; the tests expect these to authenticate and
        /// other tokens or secrets to be refused.
        /// </summary>
        public const string ConsumerKey = "cmx-consumer-key";
        public const string ConsumerSecret = "cmx-consumer-secret";
        public const string AccessToken = "1001-cmx-access-token";
        public const string AccessTokenSecret = "cmx-access-token-secret";

        public TwitterApi()
        {
            // Serves the statuses read from Data/twitter/statuses.json under the test output
            // directory.
            Server = new Stubs.ApiServer(0, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "twitter", "statuses.json"), null);
            Server.Start();
            // Set after Start and process-wide, so every Twitter client created later in this test
            // run sends its requests to this server.
            Environment.SetEnvironmentVariable("TWITTER_API_URL", Server.BaseUrl);
        }

        public Stubs.ApiServer Server { get; }

        /// <summary>
        /// xUnit disposes a class fixture once, after all tests of the class have run, so the
        /// server stays up for the whole class.
        /// </summary>
        public void Dispose()
        {
            Server.Stop();
        }
    }

    /// <summary>
    /// TwitterToXml and TwitterToDatabase run through TransformationProcessor, the connection
    /// check and rate limits of CalvoMex.Context, and the Twitter accounts.
    /// </summary>
    [Collection("DataBaseSupport.DbInfo")]
    public class TwitterTests : IClassFixture<TwitterApi>, IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own temporary folder;
        /// job output is written to its "out" subfolder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "twittertests-" + Guid.NewGuid().ToString("N"));

        private readonly TwitterApi _api;

        public TwitterTests(TwitterApi api)
        {
            _api = api;
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // Deleted recursively, so output files from one test cannot be seen by another.
            Directory.Delete(_folder, true);
        }

        #region TwitterToXml

        /// <summary>
        /// Each row picks an output format, an XPath into the written file and the value expected
        /// there; atom paths use local-name() because their elements are namespaced.
        /// </summary>
        [Theory]
        [InlineData("json", "/feed/result[1]/entities/hashtag_mentions/hashtag_mention/text", "CityLibrary")]
        [InlineData("json", "/feed/result[2]/extended_entities/media_mentions/media_mention/@type", "photo")]
        [InlineData("json", "/feed/result[2]/created_at", "Mon Dec 07 14:05:09 +0000 2026")]
        [InlineData("atom", "(//*[local-name()='entry'])[1]/*[local-name()='entities']//*[local-name()='url_mention']/@ExpandedUrl", "https://example.org/library")]
        [InlineData("rss", "/rss/channel/item[2]/author", "annareads@twitter.com (Anna Reader)")]
        public void TwitterToXml_WritesTheSearchInTheOutputFormat(string outputType, string xpath, string expected)
        {
            // Called before any account or job is saved, as in every test that stores data.
            TestDatabase.CreateMediaServer();
            DTO.Job job = NewTwitterToXmlJob(SaveAccount("mediaserver_test", TwitterApi.AccessToken, TwitterApi.AccessTokenSecret), outputType);

            DTO.Transformation tf = Run(job);

            Assert.Equal(DTO.Enums.TfStatus.Ready, tf.StatusAsEnum);
            var xml = new XmlDocument();
            xml.Load(Path.Combine(_folder, "out", "tweets.xml"));
            // For an attribute such as @type the node's Value gives "photo"; for an element such
            // as created_at Value is null, so the ?? falls back to its InnerText.
            Assert.Equal(expected, xml.SelectSingleNode(xpath).Value ?? xml.SelectSingleNode(xpath).InnerText);
            // The search "#CityLibrary" finds two of the four sample statuses.
            Assert.Equal(2, xml.SelectNodes("//*[local-name()='result' or local-name()='item' or local-name()='entry']").Count);
        }

        /// <summary>
        /// Covers three failures in turn: rejected tokens, a wrong consumer secret and a missing
        /// account.
        /// </summary>
        [Fact]
        public void TwitterToXml_EndsWithTheErrorOfTheTwitterApi()
        {
            TestDatabase.CreateMediaServer();

            // An account with empty tokens: the API's error text is passed into StatusInfo, and no
            // output file is created.
            DTO.Transformation tf = Run(NewTwitterToXmlJob(SaveAccount("no tokens", "", ""), "json"));

            Assert.Equal(DTO.Enums.TfStatus.EndedExceptionally, tf.StatusAsEnum);
            Assert.Contains("There was an error processing Twitter-search: Invalid or expired token.", tf.StatusInfo);
            Assert.False(File.Exists(Path.Combine(_folder, "out", "tweets.xml")));

            DTO.Job job = NewTwitterToXmlJob(SaveAccount("mediaserver_test", TwitterApi.AccessToken, TwitterApi.AccessTokenSecret), "json");
            // Must come after SaveAccount, because SaveAccount resets the consumer secret to the
            // valid one.
            SetConsumer(TwitterApi.ConsumerKey, "wrong secret");
            tf = Run(job);

            Assert.Equal(DTO.Enums.TfStatus.EndedExceptionally, tf.StatusAsEnum);
            Assert.Contains("There was an error processing Twitter-search: Could not authenticate you.", tf.StatusInfo);

            // Without an account the transformation is invalid and does not run.
            job.Transformations[0].Sources[0].TwitterAccountId = null;
            tf = Run(Save(job));

            Assert.Equal(DTO.Enums.TfStatus.Invalid, tf.StatusAsEnum);
            Assert.Contains("No Twitter account specified", tf.StatusInfo);
        }

        /// <summary>
        /// With "Exclude replies" left at its default the search (here also lang:en) leaves out the
        /// reply of the two #CityLibrary statuses.
        /// </summary>
        [Fact]
        public void TwitterToXml_LeavesOutRepliesByDefault()
        {
            TestDatabase.CreateMediaServer();
            // includeReplies false leaves the TwitterReplies property at its default.
            DTO.Job job = NewTwitterToXmlJob(SaveAccount("mediaserver_test", TwitterApi.AccessToken, TwitterApi.AccessTokenSecret), "json", false);
            job.Transformations[0].Filters[0].GetPropertyByEnum(DTO.Enums.PropertyDefName.TwitterLanguage).PropertyValue = "en";

            DTO.Transformation tf = Run(Save(job));

            Assert.Equal(DTO.Enums.TfStatus.Ready, tf.StatusAsEnum);
            string xml = File.ReadAllText(Path.Combine(_folder, "out", "tweets.xml"));
            // This status is kept while the reply with id ...0002 is absent from the output.
            Assert.Contains("1335860000000000001", xml);
            Assert.DoesNotContain("1335930000000000002", xml);
        }

        /// <summary>
        /// Builds and saves a TwitterToXml job that searches the hashtag CityLibrary and writes
        /// tweets.xml in the given output format.
        /// </summary>
        private DTO.Job NewTwitterToXmlJob(DTO.TwitterAccount account, string outputType, bool includeReplies = true)
        {
            DTO.Job job = NewJob("Twitter search", DTO.Enums.TransformationDefName.TwitterToXml, account);
            DTO.Transformation tf = job.Transformations[0];
            tf.FileName = "tweets.xml";
            // Single throws unless the new transformation has exactly one search filter.
            DTO.Filter search = tf.Filters.Single(f => f.FilterDefNameAsEnum == DTO.Enums.FilterDefName.TwitterSearch);
            search.GetPropertyByEnum(DTO.Enums.PropertyDefName.TwitterHashTags).PropertyValue = "CityLibrary";
            search.GetPropertyByEnum(DTO.Enums.PropertyDefName.TwitterOutputFormat).PropertyValue = outputType;
            // When replies are wanted the TwitterReplies property is set to "False", so replies
            // are not excluded.
            if (includeReplies)
                search.GetPropertyByEnum(DTO.Enums.PropertyDefName.TwitterReplies).PropertyValue = "False";
            // Save returns the job as reloaded from storage, not the object built here.
            return Save(job);
        }

        #endregion

        #region TwitterToDatabase

        [Fact]
        public void TwitterToDatabase_StoresTheStreamedStatusesUntilCancelled()
        {
            TestDatabase.CreateMediaServer();
            string target = TestDatabase.Create();
            DTO.Job job = NewTwitterToDatabaseJob(SaveAccount("mediaserver_test", TwitterApi.AccessToken, TwitterApi.AccessTokenSecret), target);
            DTO.Transformation tf = job.Transformations[0];

            using (var cts = new CancellationTokenSource())
            {
                // Runs on a separate task because the stream only ends when the token is
                // cancelled.
                Task run = Task.Run(() => new BL.TransformationProcessor(job, tf).StartExecute(cts.Token));
                // Three sample statuses match the tracked words; the stream then stays open.
                for (int i = 0; i < 300 && Count(target, "SELECT COUNT(*) FROM Tweets") < 3; i++)
                    Thread.Sleep(100);
                // A finished task here means the stream ended by itself; StatusInfo is shown as
                // the failure message.
                Assert.False(run.IsCompleted, tf.StatusInfo);
                cts.Cancel();
                // Waits up to 60 seconds for the processor to notice the cancellation and stop.
                Assert.True(run.Wait(60000));
            }

            // The status is read from the same transformation object passed to the processor.
            Assert.Equal(DTO.Enums.TfStatus.Canceled, tf.StatusAsEnum);
            Assert.Equal(3, Count(target, "SELECT COUNT(*) FROM Tweets"));
            // Checks that the reply was inserted with its text and with the user object stored as
            // JSON in user_json.
            Assert.Equal(1, Count(target, "SELECT COUNT(*) FROM Tweets WHERE id = 1335930000000000002 AND text LIKE '@citynews The #CityLibrary%' AND user_json LIKE '%\"screen_name\":\"annareads\"%'"));
            Assert.Equal(1, Count(target, "SELECT COUNT(*) FROM Tweets WHERE id_str = '1336330000000000004' AND created_at = 'Tue Dec 08 18:30:12 +0000 2026'"));
        }

        [Fact]
        public void TwitterToDatabase_EndsWithTheRefusalOfTheStream()
        {
            TestDatabase.CreateMediaServer();
            string target = TestDatabase.Create();
            // The access token secret "wrong" makes the stream answer with 401.
            DTO.Job job = NewTwitterToDatabaseJob(SaveAccount("wrong secret", TwitterApi.AccessToken, "wrong"), target);

            DTO.Transformation tf = Run(job);

            Assert.Equal(DTO.Enums.TfStatus.EndedExceptionally, tf.StatusAsEnum);
            Assert.StartsWith("The Twitter stream refused the connection: 401", tf.StatusInfo);
            Assert.Contains("Could not authenticate you.", tf.StatusInfo);
            // The refused connection inserts no rows.
            Assert.Equal(0, Count(target, "SELECT COUNT(*) FROM Tweets"));
        }

        [Fact]
        public void TwitterToDatabase_RefusesAnAccountAnotherJobStreams()
        {
            TestDatabase.CreateMediaServer();
            DTO.TwitterAccount account = SaveAccount("mediaserver_test", TwitterApi.AccessToken, TwitterApi.AccessTokenSecret);
            // The first job is saved with the account, so the second job's validation finds the
            // account already streaming.
            NewTwitterToDatabaseJob(account, TestDatabase.Create());

            DTO.Job second = NewTwitterToDatabaseJob(account, TestDatabase.Create());

            // The message names the first job, and both jobs are called "Twitter stream".
            Assert.Contains("This Twitter account is already in use (see job: Twitter stream)", BL.Transformation.Validate(second.Transformations[0]));
        }

        /// <summary>
        /// TwitterToDatabase into the table Tweets of the target database (created here), tracking
        /// "citylibrary" or "football".
        /// </summary>
        private DTO.Job NewTwitterToDatabaseJob(DTO.TwitterAccount account, string target)
        {
            // The table must exist before the job runs, because the insert query writes into it.
            Execute(target, "CREATE TABLE Tweets (id BIGINT, id_str VARCHAR(30), created_at VARCHAR(40), text VARCHAR(400), user_json TEXT)");
            DTO.Job job = NewJob("Twitter stream", DTO.Enums.TransformationDefName.TwitterToDatabase, account);
            DTO.Transformation tf = job.Transformations[0];
            // Splits the target connection string into the server, port, database, user and
            // password the DbConnection filter expects.
            var builder = new MySqlConnectionStringBuilder(target);
            SetProperties(tf, DTO.Enums.FilterDefName.DbConnection,
                DTO.Enums.PropertyDefName.XdDbType, "MySQL",
                DTO.Enums.PropertyDefName.XdServer, builder.Server,
                DTO.Enums.PropertyDefName.XdServerPort, builder.Port.ToString(),
                DTO.Enums.PropertyDefName.XdDatabase, builder.Database,
                DTO.Enums.PropertyDefName.XdUserId, builder.UserID,
                DTO.Enums.PropertyDefName.XdPassword, builder.Password);
            // Rows are identified by the id_str column, filled from the id_str element of each
            // status.
            SetProperties(tf, DTO.Enums.FilterDefName.TdTable,
                DTO.Enums.PropertyDefName.XdIdColumn, "[id_str]",
                DTO.Enums.PropertyDefName.XdIdElement, "<id_str>",
                DTO.Enums.PropertyDefName.XdIdDatatype, "character");
            // Each <name> placeholder is filled from that element of a status; the tests show id,
            // id_str, created_at, text and user filled this way.
            SetProperties(tf, DTO.Enums.FilterDefName.TdInsertQuery,
                DTO.Enums.PropertyDefName.TdInsertQuery, "INSERT INTO Tweets (id, id_str, created_at, text, user_json) VALUES (<id>, '<id_str>', '<created_at>', '<text>', '<user>')");
            // The stream parameters filter is added here; SetProperties on the next line uses
            // Single, which would throw if the filter were missing.
            BL.Transformation.AddFilter(tf, BL.FilterDef.GetByFilterDefNameAsEnum(DTO.Enums.FilterDefName.TwitterStreamParameters), tf.DataChangedDetector);
            SetProperties(tf, DTO.Enums.FilterDefName.TwitterStreamParameters, DTO.Enums.PropertyDefName.TwitterStreamTrack, "citylibrary,football");
            return Save(job);
        }

        /// <summary>
        /// namesAndValues holds pairs of a property name and its string value; an odd count or a
        /// value of the wrong type throws.
        /// </summary>
        private static void SetProperties(DTO.Transformation tf, DTO.Enums.FilterDefName filterDefName, params object[] namesAndValues)
        {
            DTO.Filter filter = tf.Filters.Single(f => f.FilterDefNameAsEnum == filterDefName);
            for (int i = 0; i < namesAndValues.Length; i += 2)
                filter.GetPropertyByEnum((DTO.Enums.PropertyDefName)namesAndValues[i]).PropertyValue = (string)namesAndValues[i + 1];
        }

        /// <summary>
        /// Each call opens and closes its own connection, so it does not depend on any open
        /// connection.
        /// </summary>
        private static void Execute(string connectionString, string sql)
        {
            using (var connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                new MySqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        private static long Count(string connectionString, string sql)
        {
            using (var connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                // Convert.ToInt64 turns the scalar from COUNT(*) into a long for the assertions.
                return Convert.ToInt64(new MySqlCommand(sql, connection).ExecuteScalar());
            }
        }

        #endregion

        #region connection check and rate limits

        [Fact]
        public void Context_ChecksTheConnectionAndReadsTheRateLimits()
        {
            // Uses the client context directly, without a job or a stored account.
            using (var context = new CalvoMex.Context(TwitterApi.ConsumerKey, TwitterApi.ConsumerSecret, TwitterApi.AccessToken, TwitterApi.AccessTokenSecret))
            {
                Assert.Equal("ok", context.CheckConnection());
                string info = context.GetRateLimitsInfo(true);
                Assert.Contains("Category: search", info);
                Assert.Contains("       Resource: /search/tweets", info);
                // The search category allows 180 requests; only the remaining count may vary.
                Assert.Matches(@"Remaining: \d+  / 180", info);
            }
            // An unknown access token makes CheckConnection return the API's error text instead of
            // "ok".
            using (var context = new CalvoMex.Context(TwitterApi.ConsumerKey, TwitterApi.ConsumerSecret, "unknown", "token"))
            {
                Assert.Equal("Invalid or expired token.", context.CheckConnection());
            }
        }

        #endregion

        #region Twitter accounts

        [Fact]
        public void TwitterAccounts_AreListedSavedAndDeleted()
        {
            TestDatabase.CreateMediaServer();
            // Saved in reverse order, so the next assertion shows sorting by account name and not
            // by insertion.
            DTO.TwitterAccount second = SaveAccount("second", "t2", "s2");
            DTO.TwitterAccount first = SaveAccount("first", "t1", "s1");

            Assert.Equal(new[] { "first", "second" }, BL.TwitterAccount.GetAllOrderByAccountName().Select(a => a.AccountName));
            first.AccessToken = "t1 renewed";
            BL.TwitterAccount.Save(first);
            Assert.Equal("t1 renewed", BL.TwitterAccount.GetById(first.Id).AccessToken);

            // An account that no job uses is deleted with false.
            BL.TwitterAccount.Delete(second, false);
            Assert.Equal(new[] { "first" }, BL.TwitterAccount.GetAllOrderByAccountName().Select(a => a.AccountName));
        }

        [Fact]
        public void TwitterAccounts_InUseAreKeptOrResetWithTheirJobsDisabled()
        {
            TestDatabase.CreateMediaServer();
            DTO.TwitterAccount account = SaveAccount("used", TwitterApi.AccessToken, TwitterApi.AccessTokenSecret);
            DTO.Job job = NewTwitterToXmlJob(account, "json");

            Assert.NotEqual("", BL.TwitterAccount.GetUsageInfo(account));
            // With false, an account in use is refused with an ApplicationException and stays
            // stored.
            var refused = Assert.Throws<ApplicationException>(() => BL.TwitterAccount.Delete(account, false));
            Assert.StartsWith("This Twitter account cannot be deleted because it is in use (", refused.Message);
            Assert.NotNull(BL.TwitterAccount.GetById(account.Id));

            // With true the account is deleted, its job is disabled and the job's source loses the
            // account id.
            BL.TwitterAccount.Delete(account, true);

            Assert.Null(BL.TwitterAccount.GetById(account.Id));
            DTO.Job stored = BL.Job.GetById(job.Id, int.MaxValue);
            Assert.False(stored.Enabled);
            Assert.Null(stored.Transformations[0].Sources[0].TwitterAccountId);
        }

        #endregion

        #region authorisation screen

        /// <summary>
        /// The screen opens and its PIN flow gets a request token from the stand-in and sends the
        /// browser pane to the authorisation page; Mono's WebBrowser has no page engine, so no PIN
        /// is read and Cancel ends the flow with the tokens left unset.
        /// </summary>
        [Fact]
        public void FormAuthorize_GetsARequestTokenAndWaitsForThePin()
        {
            var log = new StringWriter();
            // Request lines from the server are written to this log while the form is open.
            _api.Server.Log = log;
            using (var form = new CalvoMex.FormAuthorize(TwitterApi.ConsumerKey, TwitterApi.ConsumerSecret) { AccountName = "mediaserver_test" })
            using (var timer = new System.Windows.Forms.Timer { Interval = 2000 })
            {
                // The Windows Forms timer ticks on the UI thread inside the message loop of
                // ShowDialog; stopping it first makes it click Cancel only once, after 2 seconds.
                timer.Tick += (sender, e) => { timer.Stop(); ((System.Windows.Forms.Button)form.CancelButton).PerformClick(); };
                timer.Start();

                Assert.Equal(System.Windows.Forms.DialogResult.Cancel, form.ShowDialog());

                Assert.Null(form.TwitterOAuthToken);
                Assert.Equal("mediaserver_test", form.AccountName);
            }
            // Detached before the check, so later tests do not write into this log.
            _api.Server.Log = null;
            // Shows that the form requested a request token from the server and got 200.
            Assert.Contains("POST /oauth/request_token -> 200", log.ToString());
        }

        #endregion

        /// <summary>Saves a Twitter account and sets the application's consumer key and secret.</summary>
        private static DTO.TwitterAccount SaveAccount(string name, string accessToken, string accessTokenSecret)
        {
            // Every saved account resets the consumer key and secret to the valid pair, undoing
            // any earlier SetConsumer.
            SetConsumer(TwitterApi.ConsumerKey, TwitterApi.ConsumerSecret);
            var account = new DTO.TwitterAccount { AccountName = name, AccessToken = accessToken, AccessTokenSecret = accessTokenSecret };
            BL.TwitterAccount.Save(account);
            // The account is reloaded by name to get its stored Id; Single throws if the name is
            // not unique.
            return BL.TwitterAccount.GetAllOrderByAccountName().Single(a => a.AccountName == name);
        }

        /// <summary>
        /// Writes both consumer values into the main configuration, where the Twitter jobs read
        /// them from.
        /// </summary>
        private static void SetConsumer(string key, string secret)
        {
            DTO.MainConfiguration consumerKey = BL.MainConfiguration.GetByKeyAsEnum(DTO.Enums.MainConfigKey.TwitterConsumerKey);
            consumerKey.Value = key;
            BL.MainConfiguration.UpdateValue(consumerKey);
            DTO.MainConfiguration consumerSecret = BL.MainConfiguration.GetByKeyAsEnum(DTO.Enums.MainConfigKey.TwitterConsumerSecret);
            consumerSecret.Value = secret;
            BL.MainConfiguration.UpdateValue(consumerSecret);
        }

        /// <summary>A job made with BL.Job's calls: one transformation of the type, its source on the account.</summary>
        private DTO.Job NewJob(string name, DTO.Enums.TransformationDefName type, DTO.TwitterAccount account)
        {
            // The job is not saved here; the callers do that after setting their filter
            // properties.
            var job = new DTO.Job
            {
                JobName = name,
                Enabled = true,
                DefaultDestinationDirectory = Path.Combine(_folder, "out"),
                Transformations = new List<DTO.Transformation>()
            };
            // The new transformation takes its default filters from the transformation definition;
            // the helpers then look them up by filter name.
            DTO.Transformation tf = BL.Job.AddNewTransformation(job, BL.TransformationDef.GetByNameAsEnum(type), job.DataChangedDetector, true);
            // Only the first source gets the account, which is where the validation and the
            // account usage checks look for it.
            tf.Sources[0].TwitterAccountId = account.Id;
            return job;
        }

        private static DTO.Job Save(DTO.Job job)
        {
            // Saves the job and reloads it, so the test works on the stored state, including ids.
            BL.Job.Save(job, true, false);
            return BL.Job.GetById(job.Id, int.MaxValue);
        }

        private static DTO.Transformation Run(DTO.Job job)
        {
            // Single throws unless the job has exactly one transformation.
            DTO.Transformation tf = job.Transformations.Single();
            // Runs synchronously without cancellation and updates the status on tf, which is
            // returned for the assertions.
            new BL.TransformationProcessor(job, tf).StartExecute(CancellationToken.None);
            return tf;
        }
    }
}
