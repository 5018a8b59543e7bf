using System;

namespace DTO
{
    /// <summary>
    /// Backing fields and job types of a job read from a legacy Newsfeed Server job list.
    /// </summary>
    public partial class NewsfeedServerJob
    {
        /// <summary>
        /// The order is fixed: BL.ImportExport indexes its description array with these values.
        /// </summary>
        public enum JobType
        {
            RssFeedJob,
            HtmlPageJob,
            WebImageJob,
            ChannelJob,
            ExcelJob
        }

        private bool enabled;
        private Guid id;
        private string name;
        private string url;
        private string dst;
        private TimeSpan pollTime;
        private bool authentication;
        private string userName;
        private string password;
        private bool proxyEnabled;
        private string proxyAddress;
        private int proxyPort;
        private bool proxyAuthenticationEnabled;
        private string proxyUsername;
        private string proxyPassword;
        private JobType type;
    }

    public partial class WebImageJob
    {
        private bool cutImage;
        private System.Drawing.Rectangle rect;
    }

    public partial class HtmlPageJob
    {
        private bool scaleImage;
        private int browserWidth;
        private int browserHeight;
        private int waitTime;
    }

    public partial class ExcelJob
    {
        private string sheetName;
        private string minimum;
        private string maximum;
    }

    public partial class RssFeedJob
    {
        private string template;
    }
}
