/*
 * Describes a web image job for rendering a page, adding an image scaling flag, browser width and
 * height, and a wait time. The shorter constructor forwards to the full one.
 */
using System.Runtime.InteropServices;

namespace DTO
{
    [ComVisible(false)]
    public partial class HtmlPageJob : WebImageJob
    {
        public bool ScaleImage { get => scaleImage; set => scaleImage = value; }
        public int BrowserWidth { get => browserWidth; set => browserWidth = value; }
        public int BrowserHeight { get => browserHeight; set => browserHeight = value; }
        public int WaitTime { get => waitTime; set => waitTime = value; }

        public HtmlPageJob()
        {
        }

        /// <summary>
        /// Chains to the full constructor, passing the given job's own CutImage and Rectangle, so
        /// only the browser settings need to be supplied.
        /// </summary>
        public HtmlPageJob(WebImageJob nfsJob, bool scaleImage, int browserWidth, int browserHeight, int waitTime) : this (nfsJob, nfsJob.CutImage, nfsJob.Rectangle, scaleImage, browserWidth, browserHeight, waitTime)
        {
        }

        /// <summary>
        /// The base constructor copies every shared job setting. Only the four page-specific values
        /// are stored here.
        /// </summary>
        public HtmlPageJob(NewsfeedServerJob nfsJob, bool cutImage, System.Drawing.Rectangle rectangle, bool scaleImage, int browserWidth, int browserHeight, int waitTime) : base(nfsJob, cutImage, rectangle)
        {
            this.scaleImage = scaleImage;
            this.browserWidth = browserWidth;
            this.browserHeight = browserHeight;
            this.waitTime = waitTime;
        }
    }
}
