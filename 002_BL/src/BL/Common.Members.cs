using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Cylerio.CommonLibrary.Extensions;
using JalteDor;
using SyriVik;

namespace BL
{
    /// <summary>
    /// The members of BL.Common that BL calls: ids and names for new objects, the naming of
    /// target files, path, url, xpath, regex and xsl checks, and the download of a source.
    /// </summary>
    public static partial class Common
    {
        public partial class ClipboardBackup
        {
            private Dictionary<string, object> _contents;
        }

        public enum DownloadMode
        {
            Target
        }

        #region exceptions, ids, names

        /// <summary>
        /// The full text of an exception: type, message and stack trace, then each inner exception.
        /// </summary>
        public static string ExceptionToString(Exception ex)
        {
            return ex == null ? "" : ex.ToString();
        }

        /// <summary>
        /// A new negative id that is not in the list. The data layer inserts rows with an id of
        /// 0 or less, so a new object gets a placeholder below every id present.
        /// </summary>
        public static int GetInitialId(List<int> ids)
        {
            return ids.Count == 0 ? -1 : Math.Min(0, ids.Min()) - 1;
        }

        /// <summary>
        /// The first of "prefix 1", "prefix 2", ... that is not in the list (case ignored).
        /// </summary>
        public static string GetNewName(List<string> names, string prefix)
        {
            for (int i = 1; ; i++)
            {
                string name = prefix + " " + i;
                if (!names.Exists(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)))
                    return name;
            }
        }

        /// <summary>
        /// The seconds to wait for the transformations that root depends on. They run side by
        /// side, each after its own required ones, so the budget is the longest chain. -1 means
        /// unbounded: a transformation in the chain cannot estimate its end (Twitter).
        /// </summary>
        public static int CalcTotalMaxWaittime(DTO.Job job, DTO.Transformation root)
        {
            int result = 0;
            foreach (DTO.Transformation tf in job.Transformations.Where(t => t.DependentTransformationId.Equals(root.Id)))
            {
                int own = Transformation.EstimateWaitTimeSec(tf);
                int below = CalcTotalMaxWaittime(job, tf);
                if (own == -1 || below == -1)
                    return -1;
                result = Math.Max(result, own + below);
            }
            return result;
        }

        #endregion

        #region naming

        /// <summary>
        /// The target file name from a naming pattern, with wildcards as in a copy command: in
        /// the name part '*' stands for the source's name and in the extension part for its
        /// extension, '?' for the source's character at that place, and '#' for the source
        /// number. A blank pattern keeps the source's file name. Example: "c:\in\a.txt" with
        /// "*_#.xml" and number 2 gives "a_2.xml".
        /// </summary>
        public static string ApplyWildcardNaming(string sourcePath, string pattern, int sourceNumber)
        {
            string sourceName = SourceFileName(sourcePath);
            if (pattern.IsNullOrBlanc())
                return sourceName;
            string patternName = Path.GetFileNameWithoutExtension(pattern);
            string patternExt = Path.GetExtension(pattern);
            string name = ApplyWildcards(patternName, Path.GetFileNameWithoutExtension(sourceName), sourceNumber);
            string ext = ApplyWildcards(patternExt, Path.GetExtension(sourceName), sourceNumber);
            string result = name + ext;
            if (result.IsNullOrBlanc() || result.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                throw new ApplicationException("Invalid naming [" + pattern + "] for source [" + sourcePath + "]");
            return result;
        }

        private static string ApplyWildcards(string pattern, string source, int sourceNumber)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == '*')
                    sb.Append(source.Substring(Math.Min(i, source.Length)));
                else if (c == '?')
                {
                    if (i < source.Length)
                        sb.Append(source[i]);
                }
                else if (c == '#')
                    sb.Append(sourceNumber);
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The file name of a path or url; a url without one gives its host.
        /// </summary>
        private static string SourceFileName(string sourcePath)
        {
            if (sourcePath.IsNullOrBlanc())
                return "";
            if (IsValidUrl(sourcePath))
            {
                var uri = new Uri(sourcePath);
                string fileName = Path.GetFileName(Uri.UnescapeDataString(uri.AbsolutePath));
                return fileName.IsNullOrBlanc() ? CreateValidFilename(uri.Host, '_') : CreateValidFilename(fileName, '_');
            }
            return Path.GetFileName(sourcePath);
        }

        /// <summary>
        /// The target name of an embedded item: the source's EsiNaming pattern applied to the
        /// item's path, with '#' as the item's number over all sources. Without a pattern the
        /// item keeps its own file name.
        /// </summary>
        public static string ApplyEsiNaming(string path, DTO.RealSource realSource)
        {
            return ApplyWildcardNaming(path, realSource.EsiNaming, realSource.GlobalItemNumber);
        }

        public static string CreateValidFilename(string name, char replaceWith)
        {
            char[] invalid = Path.GetInvalidFileNameChars().Concat(new[] { ':', '*', '?', '/', '\\' }).ToArray();
            return new string(name.Select(c => invalid.Contains(c) ? replaceWith : c).ToArray());
        }

        /// <summary>
        /// Does the output file of the transformation already exist? Only a directly reachable
        /// destination is looked at; a wildcard name is resolved against the single source.
        /// </summary>
        public static bool TargetExists(DTO.Transformation transformation)
        {
            if (transformation.DestinationDirectory.IsNullOrBlanc() || transformation.FileName.IsNullOrBlanc())
                return false;
            if (!Transformation.IsDestinationFolderDirectAccessible(transformation))
                return false;
            string fileName = transformation.FileName;
            if (fileName.IndexOfAny(new[] { '*', '?', '#' }) >= 0)
            {
                if (transformation.Sources.Count != 1 || transformation.Sources[0].SourcePath.IsNullOrBlanc()
                    || transformation.Sources[0].SourcePath.IndexOfAny(new[] { '*', '?' }) >= 0)
                    return false;
                fileName = ApplyWildcardNaming(transformation.Sources[0].SourcePath, fileName, 1);
            }
            return File.Exists(Path.Combine(transformation.DestinationDirectory, fileName));
        }

        #endregion

        #region checks

        /// <summary>
        /// "" when the path is a valid uri of the given kind, else a message line.
        /// </summary>
        public static string ValidatePath(string path, UriKind uriKind)
        {
            if (!path.IsNullOrBlanc() && Uri.TryCreate(path, uriKind, out _))
                return "";
            return "Invalid path [" + path + "]" + Environment.NewLine;
        }

        /// <summary>
        /// A file path without invalid characters.
        /// </summary>
        public static bool IsValidPath(string path, string basePath)
        {
            if (path.IsNullOrBlanc() || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                return false;
            try
            {
                Path.GetFullPath(path);
                return Path.GetFileName(path).IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A url, or a file path whose file name may hold the wildcards * and ?.
        /// </summary>
        public static bool IsValidSourcePath(string path)
        {
            if (path.IsNullOrBlanc())
                return false;
            if (IsValidUrl(path))
                return true;
            return IsValidPath(path.Replace('*', '_').Replace('?', '_'), "");
        }

        /// <summary>
        /// An absolute http, https or ftp url with a host. "http://" in front of a rooted path
        /// has an empty host and is no url.
        /// </summary>
        public static bool IsValidUrl(string url)
        {
            Uri uri;
            if (url.IsNullOrBlanc() || !Uri.TryCreate(url, UriKind.Absolute, out uri))
                return false;
            return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeFtp)
                   && !uri.Host.IsNullOrBlanc();
        }

        public static bool IsValidDirectory(string directory)
        {
            return IsValidPath(directory, "") && Path.IsPathRooted(directory) && Directory.Exists(directory);
        }

        public static string ValidateXpath(string xpath)
        {
            try
            {
                XPathExpression.Compile(xpath);
                return "";
            }
            catch (XPathException ex)
            {
                return "Invalid xpath [" + xpath + "]: " + ex.Message + Environment.NewLine;
            }
        }

        public static string ValidateRegex(string regex)
        {
            try
            {
                new Regex(regex);
                return "";
            }
            catch (ArgumentException ex)
            {
                return "Invalid regular expression [" + regex + "]: " + ex.Message + Environment.NewLine;
            }
        }

        /// <summary>
        /// "" when the text loads as a stylesheet, else the error.
        /// </summary>
        public static string ValidateXsl(string xsl)
        {
            try
            {
                new XslCompiledTransform().Load(new XmlTextReader(new StringReader(xsl ?? "")), new XsltSettings(true, true), new XmlUrlResolver());
                return "";
            }
            catch (Exception ex)
            {
                return "Invalid xsl: " + ex.Message + Environment.NewLine;
            }
        }

        /// <summary>
        /// One statement that starts with SELECT.
        /// </summary>
        public static bool IsValidSqlSelect(string select)
        {
            string s = (select ?? "").Trim().TrimEnd(';');
            return Regex.IsMatch(s, @"^select\s", RegexOptions.IgnoreCase) && !s.Contains(";");
        }

        #endregion

        #region conversions

        /// <summary>
        /// A colour from its name ("Black") or hex value ("#FF0000", "FF0000" or with alpha
        /// "80FF0000"); blank gives Color.Empty.
        /// </summary>
        public static Color GetColorFromNameOrHexValuestring(string value)
        {
            if (value.IsNullOrBlanc())
                return Color.Empty;
            string hex = value.Trim().TrimStart('#');
            if (Regex.IsMatch(hex, "^([0-9a-fA-F]{6}|[0-9a-fA-F]{8})$"))
            {
                int argb = int.Parse(hex, System.Globalization.NumberStyles.HexNumber);
                return hex.Length == 6 ? Color.FromArgb(255, Color.FromArgb(argb)) : Color.FromArgb(argb);
            }
            Color color = Color.FromName(value.Trim());
            if (!color.IsKnownColor)
                throw new ApplicationException("Invalid color [" + value + "]");
            return color;
        }

        /// <summary>
        /// A url from a source reference: a file path becomes a file url, a url without scheme
        /// gets http://.
        /// </summary>
        public static string GetUrlReference(string urlRef)
        {
            if (IsValidUrl(urlRef))
                return urlRef;
            if (Path.IsPathRooted(urlRef))
                return new Uri(urlRef).AbsoluteUri;
            Uri uri;
            if (Uri.TryCreate(urlRef, UriKind.Absolute, out uri))
                return uri.AbsoluteUri;
            return "http://" + urlRef;
        }

        /// <summary>
        /// The cells of a range such as "B2:D10" as (column, row) points, both counted from 1.
        /// An invalid range gives an empty array.
        /// </summary>
        public static Point[] RangeToCoordinates(string range)
        {
            string[] cells = (range ?? "").Split(':');
            var result = new List<Point>();
            foreach (string cell in cells)
            {
                Match m = Regex.Match(cell.Trim().Replace("$", ""), @"^([A-Za-z]{1,3})([0-9]{1,7})$");
                if (!m.Success)
                    return new Point[0];
                int column = m.Groups[1].Value.ToUpperInvariant().Aggregate(0, (n, c) => n * 26 + (c - 'A' + 1));
                result.Add(new Point(column, int.Parse(m.Groups[2].Value)));
            }
            return result.ToArray();
        }

        /// <summary>
        /// The enum member whose DescriptionAttribute (or else name) is the given text.
        /// </summary>
        public static T GetEnumFromDescription<T>(string description)
        {
            foreach (FieldInfo fi in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var attribute = (DescriptionAttribute)fi.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault();
                if ((attribute != null && attribute.Description == description) || fi.Name == description)
                    return (T)fi.GetValue(null);
            }
            throw new ArgumentException("No " + typeof(T).Name + " with description [" + description + "]");
        }

        public static string GetAssemblyAttribute(Assembly assembly, Enums.AssemblyAttribute attribute, string defaultValue)
        {
            string value = null;
            switch (attribute)
            {
                case Enums.AssemblyAttribute.Title: value = assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title; break;
                case Enums.AssemblyAttribute.Description: value = assembly.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description; break;
                case Enums.AssemblyAttribute.Configuration: value = assembly.GetCustomAttribute<AssemblyConfigurationAttribute>()?.Configuration; break;
                case Enums.AssemblyAttribute.Company: value = assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company; break;
                case Enums.AssemblyAttribute.Product: value = assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product; break;
                case Enums.AssemblyAttribute.Copyright: value = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright; break;
                case Enums.AssemblyAttribute.Trademark: value = assembly.GetCustomAttribute<AssemblyTrademarkAttribute>()?.Trademark; break;
                case Enums.AssemblyAttribute.Culture: value = assembly.GetName().CultureName; break;
                case Enums.AssemblyAttribute.Version: value = assembly.GetName().Version?.ToString(); break;
                case Enums.AssemblyAttribute.FileVersion: value = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version; break;
                case Enums.AssemblyAttribute.InformationalVersion: value = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion; break;
            }
            return value.IsNullOrBlanc() ? defaultValue : value;
        }

        #endregion

        #region browser

        /// <summary>
        /// The largest width and height of the screens.
        /// </summary>
        public static Size MaxScreenSize()
        {
            return new Size(Screen.AllScreens.Max(s => s.Bounds.Width), Screen.AllScreens.Max(s => s.Bounds.Height));
        }

        /// <summary>
        /// Pumps messages until the browser has loaded its page; false after timeoutSec.
        /// </summary>
        public static bool WaitForWebBrowserCompleted(WebBrowser webBrowser, int timeoutSec)
        {
            DateTime end = DateTime.Now.AddSeconds(timeoutSec);
            while (webBrowser.ReadyState != WebBrowserReadyState.Complete)
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return true;
        }

        #endregion

        #region source access

        /// <summary>
        /// A reader of a container file that takes the encoding from its byte order mark.
        /// </summary>
        public static StreamReader GetContainerStream(string file)
        {
            return new StreamReader(file, Encoding.Default, true);
        }

        /// <summary>
        /// Copies or downloads the source to target and returns target. Urls are fetched with the
        /// source's credentials, proxy and timeout; files on a share with credentials are reached
        /// by mapping it. With checkTimestamp the source is only fetched when it changed since
        /// source.LastFetched (else FileNotModifiedException), and LastFetched is updated. Any other
        /// failure is an ApplicationException.
        /// </summary>
        public static string DownloadSource(string sourcePath, int id, string target, DownloadMode mode, DTO.Source source, CancellationToken token, bool checkTimestamp)
        {
            token.ThrowIfCancellationRequested();
            try
            {
                DTO.Authentication authentication = source.DtoAuthentication;
                DateTime? lastFetched = checkTimestamp ? source.LastFetched : null;
                Uri uri = new Uri(sourcePath);
                if (uri.Scheme == Uri.UriSchemeFile)
                {
                    NetworkDrive networkDrive = null;
                    if (authentication != null && authentication.AuthenticationEnabled)
                    {
                        networkDrive = new NetworkDrive { ShareName = Path.GetDirectoryName(sourcePath) };
                        networkDrive.MapDrive(authentication.UserId, authentication.PassWord);
                    }
                    try
                    {
                        DateTime modified = File.GetLastWriteTime(sourcePath);
                        if (lastFetched.HasValue && modified <= lastFetched.Value)
                            throw new FileNotModifiedException(sourcePath + " has not been modified since " + lastFetched.Value);
                        File.Copy(sourcePath, target, true);
                        if (checkTimestamp)
                            source.LastFetched = modified;
                    }
                    finally
                    {
                        if (networkDrive != null)
                            networkDrive.UnMapDrive();
                    }
                    return target;
                }

                WebRequest request = WebRequest.Create(uri);
                if (source.TimeoutSec > 0)
                    request.Timeout = source.TimeoutSec * 1000;
                if (authentication != null && authentication.AuthenticationEnabled)
                    request.Credentials = FileRequestUtil.CreateCredentials(authentication.UserId, authentication.PassWord);
                DTO.Proxy proxy = source.DtoProxy;
                if (proxy != null && proxy.ProxyEnabled)
                {
                    var proxyUri = new UriBuilder(proxy.ProxyAddress);
                    if (proxy.ProxyPort != null)
                        proxyUri.Port = proxy.ProxyPort.Value;
                    request.Proxy = proxy.ProxyAuthenticationEnabled
                        ? FileRequestUtil.CreateProxy(proxyUri.Uri.ToString(), proxy.ProxyUserName, proxy.ProxyPassword)
                        : FileRequestUtil.CreateProxy(proxyUri.Uri.ToString(), null, null);
                }
                var httpRequest = request as HttpWebRequest;
                if (httpRequest != null && lastFetched.HasValue)
                    httpRequest.IfModifiedSince = lastFetched.Value;
                try
                {
                    using (token.Register(request.Abort))
                    using (WebResponse response = request.GetResponse())
                    {
                        var httpResponse = response as HttpWebResponse;
                        DateTime modified = httpResponse != null ? httpResponse.LastModified : DateTime.Now;
                        if (httpResponse == null && lastFetched.HasValue && response is FtpWebResponse ftpResponse && ftpResponse.LastModified <= lastFetched.Value)
                            throw new FileNotModifiedException(sourcePath + " has not been modified since " + lastFetched.Value);
                        FileRequestUtil.WriteStreamToFile(response.GetResponseStream(), target);
                        if (checkTimestamp)
                            source.LastFetched = modified;
                    }
                }
                catch (WebException ex) when (ex.Response is HttpWebResponse r && r.StatusCode == HttpStatusCode.NotModified)
                {
                    ex.Response.Dispose();
                    throw new FileNotModifiedException(sourcePath + " has not been modified since " + lastFetched);
                }
            }
            catch (FileNotModifiedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                (ex as WebException)?.Response?.Dispose();
                // Cancellation aborts the request; it is rethrown as such, not as a failed download.
                token.ThrowIfCancellationRequested();
                throw new ApplicationException("Failed to download source " + sourcePath + ". Error: " + ex.Message);
            }
            token.ThrowIfCancellationRequested();
            return target;
        }

        #endregion
    }
}
