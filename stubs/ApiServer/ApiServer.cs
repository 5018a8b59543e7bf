// Stand-in for the Twitter web API and the Facebook posts service, which can't be reached from
// here (see README.md beside this file). A loopback HTTP server on 127.0.0.1 that answers only from
// the data files it is given: a Twitter file (credentials, rate limits, statuses) and a Facebook
// file (access tokens, Graph nodes). Tests start it in-process; ApiServer.exe runs it alone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public partial class ApiServer : IDisposable
    {
        private readonly int _requestedPort;
        private readonly string _twitterDataFile;
        private readonly string _facebookDataFile;
        private readonly ManualResetEvent _stopped = new ManualResetEvent(false);
        private readonly object _lock = new object();
        private HttpListener _listener;
        private Thread _acceptThread;
        private JObject _twitter;
        private JObject _facebook;
        private TextWriter _log;

        /// <param name="port">Port on 127.0.0.1; 0 chooses a free one.</param>
        /// <param name="twitterDataFile">Twitter data (JSON), or null when no Twitter requests are answered.</param>
        /// <param name="facebookDataFile">Facebook data (JSON), or null when no Facebook requests are answered.</param>
        public ApiServer(int port, string twitterDataFile, string facebookDataFile)
        {
            _requestedPort = port;
            _twitterDataFile = twitterDataFile;
            _facebookDataFile = facebookDataFile;
        }

        /// <summary>"http://127.0.0.1:port/" once started.</summary>
        public string BaseUrl { get; private set; }

        /// <summary>Where each request is written as one line ("GET /path?query -> 200"); none when null.</summary>
        public TextWriter Log
        {
            get { return _log; }
            set { _log = value == null ? null : TextWriter.Synchronized(value); }
        }

        public void Start()
        {
            _twitter = ReadData(_twitterDataFile);
            _facebook = ReadData(_facebookDataFile);
            for (int attempt = 0; ; attempt++)
            {
                int port = _requestedPort != 0 ? _requestedPort : FreePort();
                var listener = new HttpListener();
                // This server speaks plain HTTP only, while the Twitter API answers only over
                // HTTPS, so a client must be given BaseUrl rather than Twitter's address.
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try
                {
                    listener.Start();
                }
                catch (HttpListenerException) when (_requestedPort == 0 && attempt < 5)
                {
                    continue;
                }
                _listener = listener;
                BaseUrl = "http://127.0.0.1:" + port + "/";
                break;
            }
            _stopped.Reset();
            _acceptThread = new Thread(Accept) { IsBackground = true, Name = "ApiServer" };
            _acceptThread.Start();
        }

        public void Stop()
        {
            if (_listener == null)
                return;
            _stopped.Set();
            _listener.Close();
            _acceptThread.Join(5000);
            _listener = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private static JObject ReadData(string path)
        {
            if (path == null)
                return null;
            using (var reader = new JsonTextReader(File.OpenText(path)) { DateParseHandling = DateParseHandling.None })
                return JObject.Load(reader);
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Accept()
        {
            while (!_stopped.WaitOne(0))
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception) when (_stopped.WaitOne(0))
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    continue;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = new Request(context.Request);
            int status;
            try
            {
                status = Route(request, context.Response);
            }
            catch (Exception exception)
            {
                status = Answer(context.Response, 500, "text/plain", exception.ToString());
            }
            Log?.WriteLine(request.Method + " " + context.Request.RawUrl + (request.Body.Length > 0 ? " [" + request.Body + "]" : "") + " -> " + status);
            try
            {
                context.Response.Close();
            }
            catch (Exception)
            {
                // the client has gone
            }
        }

        private int Route(Request request, HttpListenerResponse response)
        {
            string path = request.Path;
            if (path.StartsWith("/getPosts", StringComparison.Ordinal))
                return FacebookPosts(request, response);
            switch (path)
            {
                case "/1.1/search/tweets.json":
                    return TwitterSearch(request, response);
                case "/1.1/application/rate_limit_status.json":
                    return TwitterRateLimitStatus(request, response);
                case "/1.1/statuses/filter.json":
                    if (request.Method == "POST")
                        return TwitterStream(request, response);
                    break;
                case "/oauth/request_token":
                    return OAuthRequestToken(request, response);
                case "/oauth/authorize":
                    return OAuthAuthorize(request, response);
                case "/oauth/access_token":
                    return OAuthAccessToken(request, response);
            }
            // Every other path gets the answer Twitter gives an unknown page, including Twitter
            // endpoints that are not imitated here.
            return TwitterError(response, 404, 34, "Sorry, that page does not exist.");
        }

        private static int Answer(HttpListenerResponse response, int status, string contentType, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = contentType + "; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            return status;
        }

        private static int AnswerJson(HttpListenerResponse response, int status, JToken json)
        {
            return Answer(response, status, "application/json", json.ToString(Formatting.None));
        }

        /// <summary>A request with its parameters decoded: query string, and the body when form-encoded.</summary>
        private class Request
        {
            internal Request(HttpListenerRequest request)
            {
                Method = request.HttpMethod;
                string raw = request.RawUrl;
                int question = raw.IndexOf('?');
                Path = Uri.UnescapeDataString(question < 0 ? raw : raw.Substring(0, question));
                QueryParameters = ParseForm(question < 0 ? "" : raw.Substring(question + 1));
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    Body = reader.ReadToEnd();
                BodyParameters = (request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase)
                    ? ParseForm(Body) : new List<KeyValuePair<string, string>>();
                Host = (request.Headers["Host"] ?? "127.0.0.1").ToLowerInvariant();
                Authorization = request.Headers["Authorization"];
            }

            internal string Method { get; }
            internal string Path { get; }
            internal string Body { get; }
            internal string Host { get; }
            internal string Authorization { get; }
            internal List<KeyValuePair<string, string>> QueryParameters { get; }
            internal List<KeyValuePair<string, string>> BodyParameters { get; }

            /// <summary>The named parameter from the query or the form body, or null.</summary>
            internal string this[string name]
            {
                get
                {
                    return QueryParameters.Concat(BodyParameters).Where(p => p.Key == name).Select(p => p.Value).FirstOrDefault();
                }
            }

            private static List<KeyValuePair<string, string>> ParseForm(string text)
            {
                return text.Split('&').Where(p => p.Length > 0).Select(p => p.Split(new[] { '=' }, 2))
                    .Select(p => new KeyValuePair<string, string>(Decode(p[0]), p.Length > 1 ? Decode(p[1]) : ""))
                    .ToList();
            }

            private static string Decode(string value)
            {
                return Uri.UnescapeDataString(value.Replace('+', ' '));
            }
        }
    }
}
