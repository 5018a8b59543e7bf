using System;
using System.Runtime.InteropServices;

namespace DTO
{
    [ComVisible(false)]
    public partial class NewsfeedServerJob
    {
        /// <summary>
        /// Base settings shared by all job types. The derived copy constructors read these getters,
        /// so every property here must stay readable.
        /// </summary>
        public bool Enabled { get => enabled; set => enabled = value; }
        public Guid Id { get => id; set => id = value; }
        public string Name { get => name; set => name = value; }
        /// <summary>
        /// The source is stored in the field named url, although it may also be a file path.
        /// </summary>
        public string Source { get => url; set => url = value; }
        public string Destination { get => dst; set => dst = value; }
        /// <summary>
        /// No lower bound is enforced on the interval here.
        /// </summary>
        public TimeSpan PollingInterval { get => pollTime; set => pollTime = value; }
        public bool Authentication { get => authentication; set => authentication = value; }
        public string UserName { get => userName; set => userName = value; }
        public string Password { get => password; set => password = value; }

        /// <summary>
        /// Proxy properties
        /// </summary>
        public bool ProxyEnabled { get => proxyEnabled; set => proxyEnabled = value; }
        public string ProxyAddress { get => proxyAddress; set => proxyAddress = value; }
        public int ProxyPort { get => proxyPort; set => proxyPort = value; }
        public bool ProxyAuthenticationEnabled { get => proxyAuthenticationEnabled; set => proxyAuthenticationEnabled = value; }
        public string ProxyUsername { get => proxyUsername; set => proxyUsername = value; }
        public string ProxyPassword { get => proxyPassword; set => proxyPassword = value; }

        public JobType Type { get => type; set => type = value; }

        /// <summary>
        /// Strings stay null with this constructor, whereas the full constructor defaults the
        /// optional ones to empty strings.
        /// </summary>
        public NewsfeedServerJob()
        {
        }

        /// <summary>
        /// Initializes new instance of the job class with the specified parameters
        /// </summary>
        /// <param name="enabled">is the job enabled or not</param>
        /// <param name="id">the unique id</param>
        /// <param name="name">the name of the job</param>
        /// <param name="source">the source (url, filepath, etc.)</param>
        /// <param name="destination">the destination for the results</param>
        /// <param name="pollingInterval">the interval to get the feed</param>
        /// <param name="type">the type of the job</param>
        public NewsfeedServerJob(bool enabled, Guid id, string name, string source, string destination, TimeSpan pollingInterval, JobType type, 
            bool authentication = false, string userName = "", string password = "", 
            bool proxyEnabled = false , string proxyAddress = "", int proxyPort = 0, bool proxyAuthentication = false, string proxyUsername = "", string proxyPassword = "")
        {
            this.enabled = enabled;
            this.id = id;
            this.name = name;
            this.url = source;
            this.dst = destination;
            this.pollTime = pollingInterval;
            this.type = type;
            // The optional credentials default to false and empty strings, never null.
            this.authentication = authentication;
            this.userName = userName;
            this.password = password;

            // Proxy settings default to disabled, with an empty address and port 0. The
            // proxyAuthentication argument fills ProxyAuthenticationEnabled.
            this.proxyEnabled = proxyEnabled;
            this.proxyAddress = proxyAddress;
            this.proxyPort = proxyPort;
            this.proxyAuthenticationEnabled = proxyAuthentication;
            this.proxyUsername = proxyUsername;
            this.proxyPassword = proxyPassword;              
        }
    }
}
