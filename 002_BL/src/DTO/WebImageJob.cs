/*
 * Describes a newsfeed job that yields an image and may crop it to a rectangle. The cropping
 * applies when the crop flag is set.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DTO
{
    [ComVisible(false)]
    public partial class WebImageJob : NewsfeedServerJob
    {
        public bool CutImage { get => cutImage; set => cutImage = value; }
        public Rectangle Rectangle { get => rect; set => rect = value; }

        public WebImageJob()
        {
        }

        /// <summary>
        /// Copies all common settings from the given job, including authentication and proxy
        /// values, and then stores the crop flag and rectangle.
        /// </summary>
        public WebImageJob(NewsfeedServerJob nfsJob, bool cutImage, Rectangle rectangle) : base(nfsJob.Enabled, nfsJob.Id, nfsJob.Name, nfsJob.Source, nfsJob.Destination, nfsJob.PollingInterval, nfsJob.Type, nfsJob.Authentication, nfsJob.UserName, nfsJob.Password, nfsJob.ProxyEnabled, nfsJob.ProxyAddress, nfsJob.ProxyPort, nfsJob.ProxyAuthenticationEnabled, nfsJob.ProxyUsername, nfsJob.ProxyPassword)
        {
            this.cutImage = cutImage;
            rect = rectangle;
        }
    }
}
