/*
 * Gathers static transfer helpers: local copy or move, copy to a mapped network share, upload
 * through WebClient, FTP name listing, and REST calls with optional OAuth2 bearer tokens.
 * DoHttpWebRequestWithOAuth2 sends one request through DoHttpWebRequest. On a 401 with OAuth2
 * enabled, it calls GetNewAccessToken, which POSTs the stored form body to the token endpoint and
 * stores the new access token and possibly a rotated refresh token in the Oauth2Data; the request
 * is then retried once. Callers see failures as ApplicationException or FileNotModifiedException.
 * The static SaveToDb flag decides whether token changes are flagged and the refresh token
 * rewritten.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using DTO;
using SyriVik;
using Cylerio.CommonLibrary.Extensions;
using Cylerio.CommonLibrary.Logging;
using Newtonsoft.Json.Linq;
using JalteDor;
using Authentication = DTO.Authentication;

namespace BL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class CommonIO
    {
        /// <summary>
        /// Process-wide switch read by GetNewAccessToken. When false, a new access token is still
        /// stored, but neither changed flag is set and Body keeps its old refresh token.
        /// </summary>
        public static bool SaveToDb = true;

        #region Methods

        public static void CopyFile(string targetPath, string inFile)
        {
            // Passing no source path means the input file is never deleted, so this overload
            // always copies.
            CopyFile(null, targetPath, inFile);
        }

        public static void CopyFile(string sourcePath, string targetPath, string inFile)
        {
            // Nothing happens when the target is null or is the same path string as the input.
            if (targetPath != null && inFile != targetPath)
            {
                try
                {
                    // The existing target is removed first because File.Copy without the overwrite
                    // flag fails on an existing file. File.Delete does not throw when the file is
                    // missing.
                    File.Delete(targetPath);
                    File.Copy(inFile, targetPath);
                    // When the source path differs from the input file, the input is removed after
                    // the copy, which turns the call into a move. When sourcePath equals inFile,
                    // it stays a copy.
                    if (sourcePath != null && inFile != sourcePath)
                    {
                        File.Delete(inFile);
                    }
                }
                catch (IOException ex)
                {
                    // Only IO and access errors are wrapped, naming the target path and keeping
                    // the original as inner exception; other exception types pass through
                    // unchanged.
                    throw new ApplicationException("IO-exception [" + ex.Message + "] creating targetfile [" + targetPath + "]", ex);
                }
                catch (UnauthorizedAccessException ex)
                {
                    throw new ApplicationException("Authorization-exception [" + ex.Message + "] creating targetfile (" + targetPath + ")",
                                                   ex);
                }
            }
        }

        public static void CopyFileToNetworkDrive(string sourcePath, string targetPath, string userName, string password)
        {
            if (targetPath != null && sourcePath != targetPath)
            {
                try
                {
                    // The share for the target's directory is mapped with the supplied credentials
                    // before the copy, which overwrites an existing file.
                    var targetDir = Path.GetDirectoryName(targetPath);
                    var net = new NetworkDrive {ShareName = targetDir};
                    net.MapDrive(userName, password);
                    try
                    {
                        File.Copy(sourcePath, targetPath, true);
                    }
                    finally
                    {
                        // Unmapping in finally releases the share even when the copy fails.
                        net.UnMapDrive();
                    }
                }
                catch (IOException ex)
                {
                    throw new ApplicationException("IO-exception [" + ex.Message + "] creating targetfile [" + targetPath + "]", ex);
                }
                catch (UnauthorizedAccessException ex)
                {
                    throw new ApplicationException("Authorization-exception [" + ex.Message + "] creating targetfile (" + targetPath + ")",
                                                   ex);
                }
            }
        }

        public static void UploadFile(string sourcePath, string targetPath, bool useAuthentication, string userId, string password)
        {
            var request = new WebClient();
            if (useAuthentication)
            {
                request.Credentials = new NetworkCredential(userId, password);
            }

            // WebClient.UploadFile takes the address first and the local file second. So
            // targetPath is the destination URI and sourcePath the file read from disk;
            // credentials are attached only when requested.
            request.UploadFile(targetPath, sourcePath);
        }

        public static string GetFileListOnFtpServer(string requestUriString, bool useAuthentication, string userId, string password)
        {
            var request = (FtpWebRequest)WebRequest.Create(requestUriString);
            // NLST asks the FTP server for bare entry names. The reply is returned unparsed as one
            // string, or null when the response has no stream.
            request.Method = "NLST";

            if (useAuthentication)
            {
                request.Credentials = new NetworkCredential(userId, password);
            }

            using (var responseStream = ((FtpWebResponse)request.GetResponse()).GetResponseStream())
            {
                if (responseStream != null)
                using (var reader = new StreamReader(responseStream))
                {
                    return reader.ReadToEnd();
                }
            }

            return null;
        }

        public static HttpWebResponse DoHttpWebRequestWithOAuth2(RestApiData restApiData, int? timeout, Proxy proxy,
            Authentication authentication, ref DateTime lastModified, CancellationToken token)
        {
            try
            {
                string accessToken = null;
                // The first attempt uses the stored access token, which may be stale. With OAuth2
                // off, no bearer header is added.
                if (restApiData.OAuth2Enabled)
                {
                     accessToken = restApiData.Oauth2Data.AccessToken;
                }

                return DoHttpWebRequest(restApiData, timeout, proxy, authentication, accessToken, ref lastModified);
            }
            catch (WebException we)
            {
                // Disposing the error response at the end releases it whichever branch throws.
                using (we.Response)
                {
                string message = null;
                if (we.Response != null)
                {
                    var httpResponse = (HttpWebResponse)we.Response;
                    var statusCode = httpResponse.StatusCode;

                    // A 401 with OAuth2 enabled triggers exactly one token refresh and retry. A
                    // 401 without OAuth2 falls through to the generic error below.
                    if (statusCode == HttpStatusCode.Unauthorized)
                    {
                        if (restApiData.OAuth2Enabled)
                        {
                            try
                            {
                                // A WebException from the token endpoint also lands in the catch
                                // below, so token failures are reported as OAuth2 Failed with the
                                // response body appended.
                                GetNewAccessToken(restApiData.Oauth2Data, token);

                                return
                                    DoHttpWebRequest(restApiData, timeout, proxy, authentication,
                                        restApiData.Oauth2Data.AccessToken, ref lastModified);
                            }
                            catch (WebException ex)
                            {
                                using (ex.Response)
                                {
                                var retryResponse = ex.Response as HttpWebResponse;
                                // HttpWebRequest raises WebException for 304, so a resource
                                // unchanged on the retry becomes FileNotModifiedException instead
                                // of an error.
                                if (retryResponse != null && retryResponse.StatusCode == HttpStatusCode.NotModified)
                                {
                                    throw new FileNotModifiedException(restApiData.Url + " has not modified since last time " + lastModified);
                                }
                                try
                                {
                                    if (ex.Response != null)
                                    {
                                        message = new StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                                    }
                                }
                                catch (Exception)
                                {
                                    throw new ApplicationException("OAuth2 Failed: " + ex.Message);
                                }
                                throw new ApplicationException("OAuth2 Failed: " + ex.Message + message);
                                }
                            }
                        }
                    }
                    else if (statusCode == HttpStatusCode.NotModified)
                    {
                        // A 304 on the first attempt, which can happen when lastModified was sent
                        // as If-Modified-Since, becomes FileNotModifiedException naming
                        // lastModified.
                        throw new FileNotModifiedException(restApiData.Url + " has not modified since last time " + lastModified);
                    }
                }
                // For any other status, or no response at all, the error body is read and appended
                // to the message. If reading it fails, the message alone is thrown.
                try
                {
                    if (we.Response != null)
                    {
                        message = new StreamReader(we.Response.GetResponseStream()).ReadToEnd();
                    }
                }
                catch (Exception)
                {
                    throw new ApplicationException(we.Message);
                }
                throw new ApplicationException(we.Message + message);
                }
            }
        }

        internal static void GetNewAccessToken(Oauth2Data oauth2Data, CancellationToken token)
        {
            // Cancellation is checked only here, before the request is built; once sent, the token
            // call runs to completion.
            token.ThrowIfCancellationRequested();

            // Both flags start false, so afterwards they show whether this call changed anything.
            oauth2Data.AccessTokenChanged = false;
            oauth2Data.RefreshTokenChanged = false;

            var u = new UriBuilder(oauth2Data.Url);
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(u.Uri);
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            string oldRefreshToken = null;

            // The stored Body is sent as the form-encoded UTF-8 payload, for example
            // grant_type=refresh_token&refresh_token=A. With no body, an empty POST is sent.
            if (oauth2Data.Body != null)
            {
                Logger.LogInformation("Requesting new access token.");
                var bytes = Encoding.UTF8.GetBytes(oauth2Data.Body);
                httpWebRequest.ContentLength = bytes.Length;
                var requestStream = httpWebRequest.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                requestStream.Close();
            }
            else
            {
                httpWebRequest.ContentLength = 0;
            }

            using (var response = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                var stream = response.GetResponseStream();
                if (stream != null)
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        var o = JObject.Parse(Convert.ToString(reader.ReadToEnd()));
                        // The access token is replaced from access_token in the JSON reply and
                        // becomes null if that key is absent.
                        oauth2Data.AccessToken = (string)o["access_token"];

                        if (SaveToDb)
                        {
                            oauth2Data.AccessTokenChanged = true;
                        }

                        if (SaveToDb)
                        {
                            try
                            {
                                // A rotated refresh token is written back only when the old value
                                // in Body and the new one in the reply are both non-blank and
                                // differ. With old A and new B, Body becomes the same query string
                                // with refresh_token=B, and RefreshTokenChanged turns true.
                                var x = (string)o["refresh_token"];
                                if (oauth2Data.Body != null)
                                {
                                    var nvc = HttpUtility.ParseQueryString(oauth2Data.Body);
                                    oldRefreshToken = nvc.Get("refresh_token");

                                    if (!string.IsNullOrWhiteSpace(oldRefreshToken) &&
                                        !string.IsNullOrWhiteSpace(x) &&
                                        oldRefreshToken != x)
                                    {
                                        nvc["refresh_token"] = x;
                                        // AllowSetChanged is off only while Body is reassigned,
                                        // and finally restores it even if the assignment throws.
                                        oauth2Data.AllowSetChanged = false;
                                        try
                                        {
                                            oauth2Data.Body = nvc.ToString();
                                            oauth2Data.RefreshTokenChanged = true;
                                            Logger.LogInformation("Refresh Token has changed.");
                                        }
                                        finally
                                        {
                                            oauth2Data.AllowSetChanged = true;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any failure while rotating the refresh token surfaces as
                                // ApplicationException, after the new access token has already
                                // been stored.
                                throw new ApplicationException("Error retrieving refresh token: " + ex.Message);
                            }
                        }
                    }
                }
            }
        }

        public static HttpWebResponse DoHttpWebRequest(
            RestApiData restApiData, int? timeout, 
            Proxy proxy,
            Authentication authentication, 
            string accessToken, ref DateTime lastModified)
        {
            var request = (HttpWebRequest)WebRequest.Create(restApiData.Url);
            if (timeout != null)
            {
                // Timeout is given in seconds and converted to milliseconds, so 30 becomes 30000;
                // null keeps the HttpWebRequest default.
                request.Timeout = 1000 * timeout.Value;
            }
            // DateTime.MinValue means no previous fetch, so no conditional header is sent.
            // Otherwise the server may answer 304.
            if (lastModified != DateTime.MinValue)
            {
                request.IfModifiedSince = lastModified;
            }

            if (authentication != null && authentication.AuthenticationEnabled)
            {
                request.Credentials = FileRequestUtil.CreateCredentials(authentication.UserId, authentication.PassWord);
            }

            string proxyAddress = null;
            string proxyUserName = null;
            string proxyPassword = null;
            if (proxy != null && proxy.ProxyEnabled)
            {
                var u = new UriBuilder(proxy.ProxyAddress);
                if (proxy.ProxyPort != null)
                {
                    u.Port = proxy.ProxyPort.Value;
                }
                // The proxy URI is rebuilt so that ProxyPort, when set, replaces the address's
                // port. Proxy credentials are passed only when proxy authentication is enabled.
                proxyAddress = u.Uri.ToString();

                if (proxy.ProxyAuthenticationEnabled)
                {
                    proxyUserName = proxy.ProxyUserName;
                    proxyPassword = proxy.ProxyPassword;
                }
            }

            // CreateProxy is called even when the proxy is disabled, then with all three values
            // null.
            request.Proxy = FileRequestUtil.CreateProxy(proxyAddress, proxyUserName, proxyPassword);
            
            if (!restApiData.Headers.IsNullOrBlanc())
            {
                // Headers are newline-separated Name: value lines, each split at its first colon
                // only, so values containing colons, such as times, survive. Carriage returns from
                // CRLF text are stripped, blank lines are skipped, and a line without a colon
                // throws.
                var headers = restApiData.Headers.Split('\n');

                for (int i = 0; i < headers.Length; i++)
                {
                    if(!string.IsNullOrWhiteSpace(headers[i]))
                    {
                        var s = headers[i].Split(new[] { ':' }, 2);
                        var header = s[0];
                        if (s.Length < 2)
                        {
                            throw new Exception("The following header has no value: " + header);
                        }
                        var value = s[1].Replace("\r", "");

                        // HttpWebRequest rejects restricted headers in its Headers collection, so
                        // these are mapped to typed properties, matched case-insensitively.
                        // Content-Length, Date, If-Modified-Since and Keep-Alive values must
                        // parse, or a FormatException is thrown.
                        if (header.ToLower() == "accept")
                        {
                            request.Accept = value;
                        }
                        else if (header.ToLower() == "connection")
                        {
                            request.Connection = value;
                        }
                        else if (header.ToLower() == "content-length")
                        {
                            request.ContentLength = long.Parse(value);
                        }
                        else if (header.ToLower() == "content-type")
                        {
                            request.ContentType = value;
                        }
                        else if (header.ToLower() == "date")
                        {
                            request.Date = DateTime.Parse(value);
                        }
                        else if (header.ToLower() == "expect")
                        {
                            request.Expect = value;
                        }
                        else if (header.ToLower() == "host")
                        {
                            request.Host = value;
                        }
                        else if (header.ToLower() == "if-modified-since")
                        {
                            request.IfModifiedSince = DateTime.Parse(value);
                        }
                        else if (header.ToLower() == "keep-alive")
                        {
                            request.KeepAlive = bool.Parse(value);
                        }
                        else if (header.ToLower() == "range")
                        {
                            // ignored
                        }
                        else if (header.ToLower() == "referer")
                        {
                            request.Referer = value;
                        }
                        else if (header.ToLower() == "transfer-encoding")
                        {
                            request.TransferEncoding = value;
                        }
                        else if (header.ToLower() == "user-agent")
                        {
                            request.UserAgent = value;
                        }
                        else if (header.ToLower() == "proxy-connection")
                        {
                            // ignored as this is implicitly defined when using a proxy
                        }
                        else
                        {
                            // Any other header goes into the Headers collection under its name as
                            // written.
                            request.Headers[s[0]] = value;
                        }
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(accessToken))
            {
                // Set after the configured headers, so the bearer token replaces any Authorization
                // line from Headers.
                request.Headers["Authorization"] = "Bearer " + accessToken;
            }

            // Only the exact upper-case verbs POST and PUT send a body; any other verb, including
            // lower-case post, is sent as GET.
            if (restApiData.Verb == "POST" || restApiData.Verb == "PUT")
            {
                request.Method = restApiData.Verb == "POST" ? "POST" : "PUT";

                var bytes = Encoding.UTF8.GetBytes(restApiData.Body);
                // ContentLength is the UTF-8 byte count of Body, replacing any Content-Length
                // header set above.
                request.ContentLength = bytes.Length;
                var requestStream = request.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                requestStream.Close();
            }
            else
            {
                request.Method = "GET";
            }

            // GetResponse throws WebException for error statuses and for 304, which
            // DoHttpWebRequestWithOAuth2 sorts out.
            return (HttpWebResponse)request.GetResponse();
        }

        #endregion
    }
}
