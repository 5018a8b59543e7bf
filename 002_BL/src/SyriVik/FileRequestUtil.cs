using System;
using System.IO;
using System.Net;

namespace SyriVik
{
    /// <summary>
    /// Credentials, proxy and file writing for web requests of sources.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class FileRequestUtil
    {
        /// <summary>
        /// "domain\user" is split into domain and user name.
        /// </summary>
        public static ICredentials CreateCredentials(string userName, string password)
        {
            int slash = (userName ?? "").IndexOf('\\');
            return slash > 0
                ? new NetworkCredential(userName.Substring(slash + 1), password, userName.Substring(0, slash))
                : new NetworkCredential(userName, password);
        }

        /// <summary>
        /// The proxy at address, with credentials when a user name is given. Without an address
        /// the system proxy is used.
        /// </summary>
        public static IWebProxy CreateProxy(string address, string userName, string password)
        {
            if (string.IsNullOrWhiteSpace(address))
                return WebRequest.DefaultWebProxy;
            var proxy = new WebProxy(address);
            if (!string.IsNullOrWhiteSpace(userName))
                proxy.Credentials = CreateCredentials(userName, password);
            return proxy;
        }

        /// <summary>
        /// Writes the stream to path, replacing the file.
        /// </summary>
        public static void WriteStreamToFile(Stream stream, string path)
        {
            using (var file = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                stream.CopyTo(file);
            }
        }
    }
}
