/*
 * Describes a newsfeed job that adds a template string to the common job settings.
 */
using System;
using System.Runtime.InteropServices;

namespace DTO
{
    [ComVisible(false)]
    public partial class RssFeedJob : NewsfeedServerJob
    {
        public string Template { get => template; set => template = value; }

        public RssFeedJob()
        {
        }

        /// <summary>
        /// Copies every setting from the given job one by one, including credentials and proxy
        /// details, and then stores the template.
        /// </summary>
        public RssFeedJob(NewsfeedServerJob nfsJob, string template) : base(nfsJob.Enabled, nfsJob.Id, nfsJob.Name, nfsJob.Source, nfsJob.Destination, nfsJob.PollingInterval, nfsJob.Type, nfsJob.Authentication, nfsJob.UserName, nfsJob.Password, nfsJob.ProxyEnabled, nfsJob.ProxyAddress, nfsJob.ProxyPort, nfsJob.ProxyAuthenticationEnabled, nfsJob.ProxyUsername, nfsJob.ProxyPassword)
        {
            this.template = template;
        }
    }
}
