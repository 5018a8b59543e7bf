using System.Xml.Serialization;

namespace LinqToTwitter.Common
{
    /// <summary>
    /// represents banner sizes
    /// </summary>
    [XmlType(Namespace = "LinqToTwitter")]
    public class BannerSize
    {
        /// <summary>
        /// Size label (e.g. mobile)
        /// </summary>
        public string Label { get; set; }
        /// <summary>
        /// Width, in pixels
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// Height, in pixels
        /// </summary>
        public int Height { get; set; }
        /// <summary>
        /// URL of image
        /// </summary>
        public string Url { get; set; }
    }
}
