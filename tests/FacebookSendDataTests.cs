using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using Xunit;

namespace Cylerio.Tests
{
    /// <summary>
    /// FacebookToXml against the ApiServer stand-in, and SendData to TCP and HTTP listeners on
    /// 127.0.0.1, each run through TransformationProcessor.StartExecute on a saved job.
    /// </summary>
    [Collection("DataBaseSupport.DbInfo")]
    public class FacebookSendDataTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own folder, which Dispose
        /// removes.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "fbsdtests-" + Guid.NewGuid().ToString("N"));

        public FacebookSendDataTests()
        {
            Directory.CreateDirectory(_folder);
            // Each test starts on a new media server database.
            TestDatabase.CreateMediaServer();
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void FacebookToXml_WritesThePostsAsXml_AndEndsWithFacebooksMessageOnARefusedToken()
        {
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "facebook", "posts.json");
            using (var server = new Stubs.ApiServer(0, null, data))
            {
                server.Start();
                DTO.MainConfiguration facebookUrl = BL.MainConfiguration.GetByKeyAsEnum(DTO.Enums.MainConfigKey.FacebookUrl);
                // The stub answers under its BaseUrl with "getPosts/" appended, the same shape as
                // the stored default.
                facebookUrl.Value = server.BaseUrl + "getPosts/";
                BL.MainConfiguration.UpdateValue(facebookUrl);
                DTO.Job job = NewJob(DTO.Enums.TransformationDefName.FacebookToXml);
                DTO.Transformation tf = job.Transformations[0];
                tf.FileName = "posts.xml";
                // The step's initial sources are replaced by one OAuth2 source that carries the
                // page token.
                tf.Sources.Clear();
                var source = (DTO.OAuth2Source)BL.Transformation.AddSource(tf, DTO.SourceKind.OAuth2, tf.DataChangedDetector);
                source.OAuth2SourceData.Oauth2Data.AccessToken = "EAAtestpagetoken1";
                // The step is taken from the reloaded job, since the objects built above hold no
                // stored ids.
                job = SaveAndReload(job);
                tf = job.Transformations.Single();

                Run(job, tf);

                Assert.Equal(DTO.Enums.TfStatus.Ready, tf.StatusAsEnum);
                var xml = new XmlDocument();
                // Output goes to out/ under the job's default destination, under the step's
                // FileName.
                xml.Load(Path.Combine(_folder, "out", "posts.xml"));
                Assert.Equal("City Library", xml.SelectSingleNode("/Xml/name").InnerText);
                Assert.Equal(new[] { "City Library updated their status.", "City Library added 3 new photos.", "City Library updated their cover photo." },
                    xml.SelectNodes("/Xml/posts/data/story").Cast<XmlNode>().Select(n => n.InnerText));

                ((DTO.OAuth2Source)tf.Sources[0]).OAuth2SourceData.Oauth2Data.AccessToken = "EAAexpired";
                Run(job, tf);

                Assert.Equal(DTO.Enums.TfStatus.EndedExceptionally, tf.StatusAsEnum);
                // Facebook's own error text ends up in StatusInfo.
                Assert.Contains("Facebook: Invalid OAuth access token.", tf.StatusInfo);
            }
        }

        [Fact]
        public void SendData_OverTcp_SendsEachSelectedItemOnce_AndReportsARefusedConnection()
        {
            // Port 0 lets the system choose a free port, which LocalEndpoint reports.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var received = new BlockingCollection<string>();
            // Each connection is read to its end and queued as one item, so every item must arrive
            // on its own connection, closed after sending. AcceptTcpClient throws once the
            // listener stops, which ends the thread.
            var accepting = new Thread(() =>
            {
                try
                {
                    while (true)
                        using (TcpClient client = listener.AcceptTcpClient())
                            received.Add(new StreamReader(client.GetStream()).ReadToEnd());
                }
                catch (Exception)
                {
                    // the listener is stopped
                }
            });
            accepting.Start();
            string input = Path.Combine(_folder, "in.txt");
            File.WriteAllText(input, "1;alpha\n2;beta\n");
            DTO.Job job = NewJob(DTO.Enums.TransformationDefName.SendData);
            DTO.Transformation tf = job.Transformations[0];
            tf.Sources[0].SourcePath = input;
            tf.SendData.ProtocolType = DTO.Enums.ProtocolType.Tcp;
            tf.SendData.TcpData.IpAddress = "127.0.0.1";
            tf.SendData.TcpData.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            DTO.Filter selection = BL.Transformation.AddFilter(tf, BL.FilterDef.GetByFilterDefNameAsEnum(DTO.Enums.FilterDefName.DataSelection), tf.DataChangedDetector);
            // The named group "id" is what UniqueIdentifier refers to. With ExecutionMode "once",
            // an id already sent is not sent again.
            selection.GetPropertyByEnum(DTO.Enums.PropertyDefName.FindString).PropertyValue = @"(?<id>\d+);\w+";
            selection.GetPropertyByEnum(DTO.Enums.PropertyDefName.UniqueIdentifier).PropertyValue = "id";
            selection.GetPropertyByEnum(DTO.Enums.PropertyDefName.ExecutionMode).PropertyValue = "once";
            job = SaveAndReload(job);
            tf = job.Transformations.Single();
            try
            {
                Run(job, tf);

                Assert.Equal(DTO.Enums.TfStatus.Ready, tf.StatusAsEnum);
                Assert.Equal(new[] { "1;alpha", "2;beta" }, Take(received, 2));

                // The second run sends only the item that is new in the source.
                File.AppendAllText(input, "3;gamma\n");
                Run(job, tf);

                Assert.Equal(DTO.Enums.TfStatus.Ready, tf.StatusAsEnum);
                Assert.Equal(new[] { "3;gamma" }, Take(received, 1));
                // Half a second for a resend that should never come.
                Assert.False(received.TryTake(out string more, 500), "resent: " + more);

                // Cache mode "source": an item gone from the source is forgotten and sent again
                // when it comes back.
                File.WriteAllText(input, "1;alpha\n3;gamma\n");
                Run(job, tf);
                File.WriteAllText(input, "1;alpha\n2;beta\n3;gamma\n");
                Run(job, tf);

                Assert.Equal(DTO.Enums.TfStatus.Ready, tf.StatusAsEnum);
                Assert.Equal(new[] { "2;beta" }, Take(received, 1));
                Assert.False(received.TryTake(out more, 500), "resent: " + more);
            }
            finally
            {
                // Stop ends the accept loop; Join waits for the thread before the
                // refused-connection run below.
                listener.Stop();
                accepting.Join();
            }

            // Item 4 is new, so a send is attempted, but nothing listens any more.
            File.AppendAllText(input, "4;delta\n");
            Run(job, tf);

            Assert.Equal(DTO.Enums.TfStatus.EndedExceptionally, tf.StatusAsEnum);
            Assert.Contains("Unable to send data to 127.0.0.1:" + tf.SendData.TcpData.Port + ": Connection refused", tf.StatusInfo);
        }

        [Fact]
        public async System.Threading.Tasks.Task SendData_OverHttp_PostsTheSourceWithTheHeaders()
        {
            var listener = new HttpListener();
            // HttpListener prefixes need a concrete port, so a free one is found through a
            // TcpListener first.
            int port = FreePort();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            string input = Path.Combine(_folder, "in.json");
            File.WriteAllText(input, "{\"temperature\": 21}");
            DTO.Job job = NewJob(DTO.Enums.TransformationDefName.SendData);
            DTO.Transformation tf = job.Transformations[0];
            tf.Sources[0].SourcePath = input;
            tf.SendData.ProtocolType = DTO.Enums.ProtocolType.Http;
            tf.SendData.RestApiData.Url = "http://127.0.0.1:" + port + "/readings";
            tf.SendData.RestApiData.Verb = "POST";
            // Headers are separated by '\n'. The Content-Type line becomes the request's
            // ContentType.
            tf.SendData.RestApiData.Headers = "Content-Type: application/json\nX-Station: north";
            job = SaveAndReload(job);
            tf = job.Transformations.Single();
            try
            {
                // The listener answers 200 once it has read the request.
                var request = listener.GetContextAsync().ContinueWith(context =>
                {
                    HttpListenerRequest posted = context.Result.Request;
                    string seen = posted.HttpMethod + " " + posted.Url.AbsolutePath + " " + posted.ContentType + " " + posted.Headers["X-Station"] + " " + new StreamReader(posted.InputStream).ReadToEnd();
                    context.Result.Response.Close();
                    return seen;
                });
                Run(job, tf);

                Assert.Equal(DTO.Enums.TfStatus.Ready, tf.StatusAsEnum);
                // Method, path, content type, custom header and body, joined with spaces.
                Assert.Equal("POST /readings application/json north {\"temperature\": 21}", await request);
            }
            finally
            {
                listener.Close();
            }
        }

        /// <summary>
        /// A job made with BL.Job's calls: one transformation of the given kind (with its obligate
        /// source and filters) writing to out/.
        /// </summary>
        private DTO.Job NewJob(DTO.Enums.TransformationDefName kind)
        {
            var job = new DTO.Job
            {
                JobName = kind.ToString(),
                Enabled = true,
                DefaultDestinationDirectory = Path.Combine(_folder, "out"),
                Transformations = new List<DTO.Transformation>()
            };
            BL.Job.AddNewTransformation(job, BL.TransformationDef.GetByNameAsEnum(kind), job.DataChangedDetector, true);
            return job;
        }

        /// <summary>Saves the job and loads it again.</summary>
        private static DTO.Job SaveAndReload(DTO.Job job)
        {
            BL.Job.Save(job, true, false);
            return BL.Job.GetById(job.Id, int.MaxValue);
        }

        private static void Run(DTO.Job job, DTO.Transformation tf)
        {
            new BL.TransformationProcessor(job, tf).StartExecute(CancellationToken.None);
        }

        /// <summary>
        /// Waits up to 5 s for each item. When time runs out it returns fewer items, so the
        /// assertion shows what did arrive.
        /// </summary>
        private static string[] Take(BlockingCollection<string> received, int count)
        {
            var items = new List<string>();
            while (items.Count < count && received.TryTake(out string item, 5000))
                items.Add(item);
            return items.ToArray();
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // The port is free again after Stop, so the caller can bind it; another process could
            // take it first.
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
