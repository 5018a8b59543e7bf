using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace CalvoMex.ApiStream
{
    /// <summary>
    /// One connection to the Twitter Streaming API (statuses/filter): the post parameters are
    /// sent signed with OAuth 1.0a (HMAC-SHA1) from the raw tokens, and the answer is read one
    /// JSON object a line; each status goes to the handler. The API's base URL is read from the
    /// TWITTER_API_URL environment variable or else the TwitterApiUrl appSettings key, the
    /// setting the LinqToTwitter library reads.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TwitterAccess : IDisposable
    {
        private const string BaseUrlVariable = "TWITTER_API_URL";
        private const string BaseUrlAppSetting = "TwitterApiUrl";
        private const string FilterPath = "1.1/statuses/filter.json";

        private readonly string _consumerToken;
        private readonly string _consumerSecret;
        private readonly string _accessToken;
        private readonly string _accessTokenSecret;
        private readonly string _postParameters;
        private readonly Action<JSONObject, CancellationToken> _handleResult;
        private readonly object _lock = new object();
        private HttpWebRequest _request;
        private HttpWebResponse _response;
        private StreamReader _reader;

        public TwitterAccess(string consumerToken, string consumerSecret, string accessToken, string accessTokenSecret, string postParameters, Action<JSONObject, CancellationToken> handleResult)
        {
            _consumerToken = consumerToken ?? "";
            _consumerSecret = consumerSecret ?? "";
            _accessToken = accessToken ?? "";
            _accessTokenSecret = accessTokenSecret ?? "";
            _postParameters = postParameters ?? "";
            _handleResult = handleResult;
        }

        /// <summary>True once the stream has answered.</summary>
        public bool Initialised { get; private set; }

        /// <summary>Number of tweets Twitter did not deliver on this connection (its last limit notice).</summary>
        public int SkippedTweetsCount { get; private set; }

        /// <summary>
        /// Opens the stream. A refusal (e.g. 401 for wrong tokens, 406 without parameters) throws an
        /// ApplicationException with Twitter's answer; a network failure throws the WebException.
        /// </summary>
        public void Init()
        {
            string url = ReadBaseUrl() + FilterPath;
            List<KeyValuePair<string, string>> parameters = _postParameters.Split('&').Where(p => p.Length > 0).Select(p => p.Split(new[] { '=' }, 2))
                .Select(p => new KeyValuePair<string, string>(Decode(p[0]), p.Length > 1 ? Decode(p[1]) : "")).ToList();
            byte[] body = Encoding.ASCII.GetBytes(string.Join("&", parameters.Select(p => Encode(p.Key) + "=" + Encode(p.Value))));

            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.Headers[HttpRequestHeader.Authorization] = AuthorizationHeader(url, parameters);
            request.ContentLength = body.Length;
            // Twitter sends a blank line every 30 s; a stream silent for 90 s is dead.
            request.ReadWriteTimeout = 90000;
            lock (_lock)
            {
                _request = request;
            }
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(body, 0, body.Length);
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException exception) when (exception.Response is HttpWebResponse refusal)
            {
                string answer = (int)refusal.StatusCode + " " + refusal.StatusDescription + " ";
                using (refusal)
                using (var reader = new StreamReader(refusal.GetResponseStream(), Encoding.UTF8))
                {
                    answer += reader.ReadToEnd();
                }
                throw new ApplicationException("The Twitter stream refused the connection: " + answer, exception);
            }

            lock (_lock)
            {
                _response = response;
                _reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
            }
            Initialised = true;
        }

        /// <summary>
        /// Reads the stream until it ends or the token is cancelled (then OperationCanceledException).
        /// Statuses go to the handler, limit notices set SkippedTweetsCount, other notices and
        /// keep-alive lines are skipped.
        /// </summary>
        public void StartStream(CancellationToken token)
        {
            using (token.Register(CloseStream))
            {
                try
                {
                    string line;
                    while ((line = _reader.ReadLine()) != null)
                    {
                        token.ThrowIfCancellationRequested();
                        if (line.Trim().Length == 0)
                            continue;

                        JSONObject jsonObject = JSONObject.Parse(line);
                        if (jsonObject.HasProperty("limit"))
                        {
                            JSONObject track = jsonObject.GetProperty("limit").GetProperty("track");
                            if (track != null)
                                SkippedTweetsCount = int.Parse(track.str);
                        }
                        else if (jsonObject.HasProperty("id_str"))
                        {
                            _handleResult(jsonObject, token);
                        }
                    }
                }
                catch (Exception exception) when (exception is IOException || exception is WebException || exception is ObjectDisposedException)
                {
                    // A closed or broken connection ends this stream; the caller connects again.
                }
                token.ThrowIfCancellationRequested();
            }
        }

        /// <summary>Breaks the connection; a read in progress ends.</summary>
        public void CloseStream()
        {
            lock (_lock)
            {
                if (_request != null)
                    _request.Abort();
            }
        }

        public void Dispose()
        {
            CloseStream();
            lock (_lock)
            {
                if (_reader != null)
                    _reader.Dispose();
                if (_response != null)
                    _response.Close();
                _reader = null;
                _response = null;
            }
        }

        private static string ReadBaseUrl()
        {
            string url = Environment.GetEnvironmentVariable(BaseUrlVariable);
            if (string.IsNullOrWhiteSpace(url))
                url = ConfigurationManager.AppSettings[BaseUrlAppSetting];
            if (string.IsNullOrWhiteSpace(url))
                throw new InvalidOperationException("The Twitter API address is not set: set the environment variable " + BaseUrlVariable + " or the appSettings key " + BaseUrlAppSetting + ".");
            return url.EndsWith("/") ? url : url + "/";
        }

        /// <summary>The "OAuth …" header of RFC 5849: the signature covers the method, the URL and every parameter.</summary>
        private string AuthorizationHeader(string url, IEnumerable<KeyValuePair<string, string>> parameters)
        {
            var oauth = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("oauth_consumer_key", _consumerToken),
                new KeyValuePair<string, string>("oauth_nonce", Guid.NewGuid().ToString("N")),
                new KeyValuePair<string, string>("oauth_signature_method", "HMAC-SHA1"),
                new KeyValuePair<string, string>("oauth_timestamp", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString()),
                new KeyValuePair<string, string>("oauth_token", _accessToken),
                new KeyValuePair<string, string>("oauth_version", "1.0"),
            };
            string signed = string.Join("&", oauth.Concat(parameters).Select(p => Encode(p.Key) + "=" + Encode(p.Value)).OrderBy(p => p, StringComparer.Ordinal));
            string baseString = "POST&" + Encode(url) + "&" + Encode(signed);
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Encode(_consumerSecret) + "&" + Encode(_accessTokenSecret))))
            {
                oauth.Add(new KeyValuePair<string, string>("oauth_signature", Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)))));
            }
            return "OAuth " + string.Join(", ", oauth.Select(p => Encode(p.Key) + "=\"" + Encode(p.Value) + "\""));
        }

        /// <summary>Percent-encoding of RFC 3986: all but A-Z a-z 0-9 - . _ ~, as UTF-8 bytes.</summary>
        private static string Encode(string value)
        {
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(value ?? ""))
            {
                char c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '.' || c == '_' || c == '~')
                    sb.Append(c);
                else
                    sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        private static string Decode(string value)
        {
            return Uri.UnescapeDataString(value.Replace('+', ' '));
        }
    }
}
