// Stand-in for the Twitter web API (v1.1), which can't be reached from here (see README.md beside
// this file). Answers from the Twitter data file:
//   "credentials": [{consumer_key, consumer_secret, access_token, access_token_secret, user_id, screen_name}]
//   "rate_limits": {category: {resource: limit}}   e.g. {"search": {"/search/tweets": 180}}
//   "statuses":    [v1.1 statuses in extended form (full_text, entities, metadata.result_type, …)]
// Every API request must carry an OAuth 1.0a HMAC-SHA1 signature made with a known consumer key and
// access token, as Twitter requires; a missing, unknown or wrongly signed one gets Twitter's error JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public partial class ApiServer
    {
        private readonly Dictionary<string, RateWindow> _rateWindows = new Dictionary<string, RateWindow>();
        private readonly Dictionary<string, RequestToken> _requestTokens = new Dictionary<string, RequestToken>();
        private readonly Random _random = new Random();

        private class RateWindow
        {
            internal DateTime Start;
            internal int Used;
        }

        private class RequestToken
        {
            internal JObject Account;
            internal string Secret;
            internal string Pin;
        }

        #region search/tweets

        private int TwitterSearch(Request request, HttpListenerResponse response)
        {
            JObject account = Authenticate(request, response, out int status);
            if (account == null)
                return status;
            CountCall(account, "search", "/search/tweets");

            string q = request["q"];
            if (String.IsNullOrWhiteSpace(q))
                return TwitterError(response, 400, 25, "Query parameters are missing.");
            int count = Math.Min(100, Math.Max(1, request["count"] == null ? 15 : Int32.Parse(request["count"], CultureInfo.InvariantCulture)));
            string resultType = (request["result_type"] ?? "mixed").ToLowerInvariant();
            bool includeEntities = request["include_entities"] != "false" && request["include_entities"] != "0";
            bool extended = request["tweet_mode"] == "extended";

            Func<JObject, bool> matches = QueryMatcher(q);
            // Every status in the data file is searched whatever its age, whereas Twitter's
            // standard search reaches back only about seven days. The since_id, max_id, until,
            // geocode and lang parameters are ignored here, though Twitter applies them.
            var found = Statuses()
                .Where(matches)
                .Where(s => resultType == "mixed" || ResultTypeOf(s) == resultType)
                .OrderBy(s => ResultTypeOf(s) == "popular" ? 0 : 1)
                .ThenByDescending(s => (ulong)s["id"])
                .Take(count)
                .Select(s => Shape(s, extended, includeEntities, false))
                .ToList();

            string maxId = found.Count == 0 ? "0" : found.Max(s => (ulong)s["id"]).ToString(CultureInfo.InvariantCulture);
            string encodedQuery = Encode(q).Replace("%20", "+");
            // completed_in and since_id are fixed values here; Twitter reports the time taken and
            // echoes the since_id asked for.
            var answer = new JObject
            {
                ["statuses"] = new JArray(found),
                ["search_metadata"] = new JObject
                {
                    ["completed_in"] = 0.001,
                    ["max_id"] = UInt64.Parse(maxId),
                    ["max_id_str"] = maxId,
                    ["query"] = encodedQuery,
                    ["refresh_url"] = "?since_id=" + maxId + "&q=" + encodedQuery + "&result_type=" + resultType + "&include_entities=" + (includeEntities ? "1" : "0"),
                    ["count"] = count,
                    ["since_id"] = 0,
                    ["since_id_str"] = "0",
                },
            };
            return AnswerJson(response, 200, answer);
        }

        private IEnumerable<JObject> Statuses()
        {
            return (_twitter?["statuses"] as JArray ?? new JArray()).OfType<JObject>();
        }

        private static string ResultTypeOf(JObject status)
        {
            return ((string)status.SelectToken("metadata.result_type") ?? "recent").ToLowerInvariant();
        }

        private static string TextOf(JObject status)
        {
            return (string)status["full_text"] ?? (string)status["text"] ?? "";
        }

        /// <summary>
        /// Twitter's search syntax: terms must all match; "a OR b" either; "-term" must not;
        /// "exact phrase"; from:name and to:name; lang:xx, geocode:lat,long,radius(km|mi),
        /// since:yyyy-mm-dd, filter:retweets and filter:replies. A word matches a whole word of the
        /// text, case ignored.
        /// </summary>
        private static Func<JObject, bool> QueryMatcher(string q)
        {
            var groups = new List<List<Func<JObject, bool>>>();
            bool or = false;
            foreach (Match token in Regex.Matches(q, "-?\"[^\"]*\"|\\S+"))
            {
                if (token.Value == "OR")
                {
                    or = groups.Count > 0;
                    continue;
                }
                Func<JObject, bool> term = QueryTerm(token.Value);
                if (or)
                    groups[groups.Count - 1].Add(term);
                else
                    groups.Add(new List<Func<JObject, bool>> { term });
                or = false;
            }
            return status => groups.All(alternatives => alternatives.Any(term => term(status)));
        }

        private static Func<JObject, bool> QueryTerm(string token)
        {
            if (token.Length > 1 && token[0] == '-')
            {
                Func<JObject, bool> inner = QueryTerm(token.Substring(1));
                return status => !inner(status);
            }
            if (token.StartsWith("from:", StringComparison.OrdinalIgnoreCase))
                return status => String.Equals((string)status.SelectToken("user.screen_name"), token.Substring(5), StringComparison.OrdinalIgnoreCase);
            if (token.StartsWith("to:", StringComparison.OrdinalIgnoreCase))
                return status => String.Equals((string)status["in_reply_to_screen_name"], token.Substring(3), StringComparison.OrdinalIgnoreCase);
            if (token.StartsWith("lang:", StringComparison.OrdinalIgnoreCase))
                return status => String.Equals((string)status["lang"], token.Substring(5), StringComparison.OrdinalIgnoreCase);
            if (token.StartsWith("since:", StringComparison.OrdinalIgnoreCase))
            {
                DateTime since = DateTime.ParseExact(token.Substring(6), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
                return status => CreatedAt(status) >= since;
            }
            if (token.StartsWith("geocode:", StringComparison.OrdinalIgnoreCase))
            {
                string[] parts = token.Substring(8).Split(',');
                double latitude = Double.Parse(parts[0], CultureInfo.InvariantCulture), longitude = Double.Parse(parts[1], CultureInfo.InvariantCulture);
                double radiusKm = Double.Parse(parts[2].Substring(0, parts[2].Length - 2), CultureInfo.InvariantCulture) * (parts[2].EndsWith("mi", StringComparison.OrdinalIgnoreCase) ? 1.609344 : 1);
                return status =>
                {
                    double[] point = PointOf(status);
                    return point != null && DistanceKm(point[1], point[0], latitude, longitude) <= radiusKm;
                };
            }
            if (token.Equals("filter:retweets", StringComparison.OrdinalIgnoreCase))
                return status => status["retweeted_status"] != null && status["retweeted_status"].Type != JTokenType.Null;
            if (token.Equals("filter:replies", StringComparison.OrdinalIgnoreCase))
                return status => status["in_reply_to_status_id"] != null && status["in_reply_to_status_id"].Type != JTokenType.Null;
            Regex word = WordRegex(token.Trim('"'));
            return status => word.IsMatch(TextOf(status));
        }

        private static DateTime CreatedAt(JObject status)
        {
            return DateTimeOffset.ParseExact((string)status["created_at"], "ddd MMM dd HH:mm:ss zzz yyyy", CultureInfo.InvariantCulture).UtcDateTime;
        }

        /// <summary>
        /// The status's place as [longitude, latitude]: its coordinates, else the middle of its
        /// place's bounding box; null when it has neither.
        /// </summary>
        private static double[] PointOf(JObject status)
        {
            if (status.SelectToken("coordinates.coordinates") is JArray point)
                return new[] { (double)point[0], (double)point[1] };
            if (status.SelectToken("place.bounding_box.coordinates[0]") is JArray box && box.Count > 0)
                return new[] { box.Average(c => (double)c[0]), box.Average(c => (double)c[1]) };
            return null;
        }

        /// <summary>Great-circle distance (haversine, earth radius 6371 km).</summary>
        private static double DistanceKm(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            double toRadians = Math.PI / 180;
            double a = Math.Pow(Math.Sin((latitude2 - latitude1) * toRadians / 2), 2) +
                Math.Cos(latitude1 * toRadians) * Math.Cos(latitude2 * toRadians) * Math.Pow(Math.Sin((longitude2 - longitude1) * toRadians / 2), 2);
            return 2 * 6371 * Math.Asin(Math.Sqrt(a));
        }

        private static Regex WordRegex(string words)
        {
            return new Regex("(?<!\\w)" + Regex.Replace(Regex.Escape(words.Trim()), "(\\\\ )+", "\\s+") + "(?!\\w)", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// A status as an answer sends it: extended (full_text) or compatibility form (text cut at
        /// 140 characters, truncated; in the stream with extended_tweet), with or without entities.
        /// </summary>
        private static JObject Shape(JObject status, bool extended, bool includeEntities, bool stream)
        {
            var copy = (JObject)status.DeepClone();
            string full = TextOf(status);
            if (extended)
            {
                copy.Remove("text");
                copy["full_text"] = full;
            }
            else
            {
                copy.Remove("full_text");
                copy.Remove("display_text_range");
                bool truncated = full.Length > 140;
                // Twitter's compatibility text also ends with a t.co link to the full status after
                // the ellipsis; this stub adds none.
                copy["text"] = truncated ? full.Substring(0, 139) + "\u2026" : full;
                copy["truncated"] = truncated;
                if (truncated && stream)
                    copy["extended_tweet"] = new JObject
                    {
                        ["full_text"] = full,
                        ["entities"] = status["entities"]?.DeepClone(),
                        ["extended_entities"] = status["extended_entities"]?.DeepClone(),
                    };
            }
            if (!includeEntities)
            {
                copy.Remove("entities");
                copy.Remove("extended_entities");
            }
            return copy;
        }

        #endregion

        #region application/rate_limit_status

        private int TwitterRateLimitStatus(Request request, HttpListenerResponse response)
        {
            JObject account = Authenticate(request, response, out int status);
            if (account == null)
                return status;
            CountCall(account, "application", "/application/rate_limit_status");

            string[] wanted = request["resources"]?.Split(',').Select(r => r.Trim()).ToArray();
            var resources = new JObject();
            var limits = _twitter["rate_limits"] as JObject ?? new JObject();
            foreach (var category in limits.Properties().Where(c => wanted == null || wanted.Contains(c.Name)))
            {
                var entries = new JObject();
                foreach (var resource in ((JObject)category.Value).Properties())
                {
                    RateWindow window = Window(account, resource.Name);
                    entries[resource.Name] = new JObject
                    {
                        ["limit"] = (int)resource.Value,
                        ["remaining"] = Math.Max(0, (int)resource.Value - window.Used),
                        ["reset"] = Epoch(window.Start.AddMinutes(15)),
                    };
                }
                resources[category.Name] = entries;
            }
            return AnswerJson(response, 200, new JObject
            {
                ["rate_limit_context"] = new JObject { ["access_token"] = (string)account["access_token"] },
                ["resources"] = resources,
            });
        }

        /// <summary>
        /// Counts a call in the account's 15-minute window of a resource that has a limit in the data
        /// file, for the remaining calls the rate limit status answers.
        /// </summary>
        private void CountCall(JObject account, string category, string resource)
        {
            // Calls are only counted: a call past the limit is still answered, whereas Twitter
            // refuses it with 429 and error code 88.
            if (_twitter.SelectToken("rate_limits." + category)?[resource] == null)
                return;
            lock (_lock)
                Window(account, resource).Used++;
        }

        private RateWindow Window(JObject account, string resource)
        {
            lock (_lock)
            {
                string key = (string)account["access_token"] + " " + resource;
                if (!_rateWindows.TryGetValue(key, out RateWindow window) || window.Start.AddMinutes(15) <= DateTime.UtcNow)
                    _rateWindows[key] = window = new RateWindow { Start = DateTime.UtcNow };
                return window;
            }
        }

        private static long Epoch(DateTime utc)
        {
            return (long)(utc - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        #endregion

        #region statuses/filter (stream)

        /// <summary>
        /// The filter stream: writes each status that matches track (comma-separated phrases, each
        /// phrase's words all in the text), follow (user ids) or locations (bounding boxes
        /// sw-long,sw-lat,ne-long,ne-lat around its place), and is in one of the languages when they
        /// are given, as one JSON object a line, then keeps the connection open with blank keep-alive
        /// lines until the client closes it or the server stops.
        /// </summary>
        private int TwitterStream(Request request, HttpListenerResponse response)
        {
            JObject account = Authenticate(request, response, out int status);
            if (account == null)
                return status;

            var phrases = (request["track"] ?? "").Split(',').Where(p => p.Trim().Length > 0)
                .Select(p => p.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(WordRegex).ToList()).ToList();
            var follow = (request["follow"] ?? "").Split(',').Select(f => f.Trim()).Where(f => f.Length > 0).ToList();
            double[] corners = (request["locations"] ?? "").Split(',').Where(c => c.Trim().Length > 0).Select(c => Double.Parse(c, CultureInfo.InvariantCulture)).ToArray();
            var boxes = Enumerable.Range(0, corners.Length / 4).Select(i => corners.Skip(4 * i).Take(4).ToArray()).ToList();
            var languages = (request["language"] ?? "").Split(',').Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
            if (phrases.Count == 0 && follow.Count == 0 && boxes.Count == 0)
                return Answer(response, 406, "text/plain", "No filter parameters found. Expect at least one parameter: follow track locations");

            response.StatusCode = 200;
            response.ContentType = "application/json; charset=utf-8";
            response.SendChunked = true;
            try
            {
                // The matching statuses in the data file are sent all at once, lowest id first,
                // whereas Twitter's stream sends only statuses posted after the client connects.
                foreach (JObject s in Statuses().OrderBy(s => (ulong)s["id"]))
                {
                    // track is matched against the text alone; Twitter also matches it in expanded
                    // and display URLs and in screen names.
                    bool tracked = phrases.Any(words => words.All(w => w.IsMatch(TextOf(s))));
                    bool followed = follow.Contains((string)s.SelectToken("user.id_str")) || follow.Contains((string)s["in_reply_to_user_id_str"]);
                    double[] point = PointOf(s);
                    bool located = point != null && boxes.Any(b => point[0] >= b[0] && point[1] >= b[1] && point[0] <= b[2] && point[1] <= b[3]);
                    if ((tracked || followed || located) && (languages.Count == 0 || languages.Contains((string)s["lang"])))
                        WriteLine(response, Shape(s, false, true, true).ToString(Formatting.None));
                }
                // Keep-alive lines go out every 5 seconds here; Twitter sends one about every 30
                // seconds.
                while (!_stopped.WaitOne(5000))
                    WriteLine(response, "");
            }
            catch (Exception exception) when (exception is HttpListenerException || exception is System.IO.IOException || exception is ObjectDisposedException || exception is InvalidOperationException)
            {
                // the client has closed the stream
            }
            return 200;
        }

        private static void WriteLine(HttpListenerResponse response, string line)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(line + "\r\n");
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Flush();
        }

        #endregion

        #region OAuth 1.0a

        /// <summary>Step 1 of the PIN flow: a request token for a known, correctly signing consumer.</summary>
        private int OAuthRequestToken(Request request, HttpListenerResponse response)
        {
            Dictionary<string, string> oauth = OAuthParameters(request);
            if (oauth == null)
                return TwitterError(response, 400, 215, "Bad Authentication data.");
            JObject account = Credentials().FirstOrDefault(c => (string)c["consumer_key"] == Get(oauth, "oauth_consumer_key"));
            if (account == null || !SignatureValid(request, oauth, (string)account["consumer_secret"], ""))
                return TwitterError(response, 401, 32, "Could not authenticate you.");

            string token = RandomText(24), secret = RandomText(32);
            lock (_lock)
                _requestTokens[token] = new RequestToken { Account = account, Secret = secret };
            return Answer(response, 200, "application/x-www-form-urlencoded", "oauth_token=" + token + "&oauth_token_secret=" + secret + "&oauth_callback_confirmed=true");
        }

        /// <summary>Step 2: the authorization page; it grants the request token and shows the PIN in a code element.</summary>
        private int OAuthAuthorize(Request request, HttpListenerResponse response)
        {
            RequestToken pending;
            lock (_lock)
                _requestTokens.TryGetValue(request["oauth_token"] ?? "", out pending);
            if (pending == null)
                return Answer(response, 403, "text/html", "<html><body><h2>Whoa there!</h2><p>There is no request token for this page. That's the special key we need from applications asking to use your Twitter account.</p></body></html>");

            // The token is granted as soon as this page is fetched, whereas Twitter first has the
            // user sign in and press Authorize.
            lock (_lock)
                pending.Pin = pending.Pin ?? _random.Next(1000000, 10000000).ToString(CultureInfo.InvariantCulture);
            return Answer(response, 200, "text/html",
                "<html><body><div id=\"oauth_pin\"><p>You've granted access to the application as @" + WebUtility.HtmlEncode((string)pending.Account["screen_name"] ?? "") +
                ".</p><p>Next, return to the application and enter this PIN to complete the authorization process:</p><p><kbd aria-describedby=\"code-desc\"><code>" +
                pending.Pin + "</code></kbd></p></div></body></html>");
        }

        /// <summary>Step 3: the granted request token and its PIN (oauth_verifier) give the account's access token.</summary>
        private int OAuthAccessToken(Request request, HttpListenerResponse response)
        {
            Dictionary<string, string> oauth = OAuthParameters(request);
            if (oauth == null)
                return TwitterError(response, 400, 215, "Bad Authentication data.");
            RequestToken pending;
            lock (_lock)
                _requestTokens.TryGetValue(Get(oauth, "oauth_token") ?? "", out pending);
            if (pending == null || (string)pending.Account["consumer_key"] != Get(oauth, "oauth_consumer_key"))
                return Answer(response, 401, "text/plain", "Invalid request token.");
            if (!SignatureValid(request, oauth, (string)pending.Account["consumer_secret"], pending.Secret))
                return TwitterError(response, 401, 32, "Could not authenticate you.");
            string verifier = Get(oauth, "oauth_verifier") ?? request["oauth_verifier"];
            if (pending.Pin == null || verifier != pending.Pin)
                return Answer(response, 401, "text/plain", "Error processing your OAuth request: Invalid oauth_verifier parameter");

            lock (_lock)
                _requestTokens.Remove(Get(oauth, "oauth_token"));
            JObject account = pending.Account;
            return Answer(response, 200, "application/x-www-form-urlencoded",
                "oauth_token=" + Encode((string)account["access_token"]) + "&oauth_token_secret=" + Encode((string)account["access_token_secret"]) +
                "&user_id=" + Encode((string)account["user_id"]) + "&screen_name=" + Encode((string)account["screen_name"]));
        }

        /// <summary>
        /// The data file's account whose consumer key and access token signed the request, or null
        /// after the error answer (215 no OAuth header, 32 unknown consumer or bad signature, 89 unknown token).
        /// </summary>
        private JObject Authenticate(Request request, HttpListenerResponse response, out int status)
        {
            status = 0;
            Dictionary<string, string> oauth = OAuthParameters(request);
            if (oauth == null || String.IsNullOrEmpty(Get(oauth, "oauth_consumer_key")))
            {
                status = TwitterError(response, 400, 215, "Bad Authentication data.");
                return null;
            }
            var consumers = Credentials().Where(c => (string)c["consumer_key"] == Get(oauth, "oauth_consumer_key")).ToList();
            if (consumers.Count == 0)
            {
                status = TwitterError(response, 401, 32, "Could not authenticate you.");
                return null;
            }
            JObject account = consumers.FirstOrDefault(c => (string)c["access_token"] == Get(oauth, "oauth_token"));
            if (account == null)
            {
                status = TwitterError(response, 401, 89, "Invalid or expired token.");
                return null;
            }
            if (!SignatureValid(request, oauth, (string)account["consumer_secret"], (string)account["access_token_secret"]))
            {
                status = TwitterError(response, 401, 32, "Could not authenticate you.");
                return null;
            }
            return account;
        }

        private IEnumerable<JObject> Credentials()
        {
            return (_twitter?["credentials"] as JArray ?? new JArray()).OfType<JObject>();
        }

        /// <summary>The parameters of the "Authorization: OAuth k="v", …" header, or null.</summary>
        private static Dictionary<string, string> OAuthParameters(Request request)
        {
            string header = request.Authorization;
            if (header == null || !header.StartsWith("OAuth ", StringComparison.OrdinalIgnoreCase))
                return null;
            return Regex.Matches(header.Substring(6), "([\\w\\-\\.%~]+)=\"([^\"]*)\"").Cast<Match>()
                .Where(m => m.Groups[1].Value != "realm")
                .ToDictionary(m => Uri.UnescapeDataString(m.Groups[1].Value), m => Uri.UnescapeDataString(m.Groups[2].Value));
        }

        private static string Get(Dictionary<string, string> values, string key)
        {
            return values.TryGetValue(key, out string value) ? value : null;
        }

        /// <summary>HMAC-SHA1 over method, URL and all parameters (RFC 5849 section 3.4).</summary>
        private static bool SignatureValid(Request request, Dictionary<string, string> oauth, string consumerSecret, string tokenSecret)
        {
            // oauth_timestamp and oauth_nonce are never checked, so an old or repeated request
            // passes; Twitter refuses a timestamp far from its clock with error 135.
            if (Get(oauth, "oauth_signature_method") != "HMAC-SHA1" || Get(oauth, "oauth_signature") == null)
                return false;
            string parameters = String.Join("&", oauth.Where(p => p.Key != "oauth_signature")
                .Concat(request.QueryParameters).Concat(request.BodyParameters)
                .Select(p => Encode(p.Key) + "=" + Encode(p.Value))
                .OrderBy(p => p, StringComparer.Ordinal));
            string host = request.Host.EndsWith(":80") ? request.Host.Substring(0, request.Host.Length - 3) : request.Host;
            // The base string always uses http and the Host header, so a request signed for
            // Twitter's https address fails here with error 32.
            string baseString = request.Method.ToUpperInvariant() + "&" + Encode("http://" + host + request.Path) + "&" + Encode(parameters);
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Encode(consumerSecret) + "&" + Encode(tokenSecret ?? ""))))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString))) == oauth["oauth_signature"];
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

        private string RandomText(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            lock (_lock)
                return new string(Enumerable.Range(0, length).Select(_ => chars[_random.Next(chars.Length)]).ToArray());
        }

        #endregion

        private static int TwitterError(HttpListenerResponse response, int status, int code, string message)
        {
            return AnswerJson(response, status, new JObject
            {
                ["errors"] = new JArray(new JObject { ["code"] = code, ["message"] = message }),
            });
        }
    }
}
