using System;
using System.Globalization;

namespace BL.Filters
{
    /// <summary>
    /// The extension object that Xslt filters reach under the namespace "urn:NPXsltExtensions",
    /// for what XSLT 1.0 cannot do by itself: the current time, date formatting and replacing text.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class XsltExtensions
    {
        /// <summary>
        /// The current local time in the given .NET format, e.g. "yyyy-MM-dd HH:mm".
        /// </summary>
        public string Now(string format)
        {
            return DateTime.Now.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A date/time text (any format DateTime can parse, e.g. RFC 822 or ISO 8601) in the given
        /// .NET format; the text unchanged when it is no date.
        /// </summary>
        public string FormatDateTime(string value, string format)
        {
            DateTime dateTime;
            if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
                return value;
            return dateTime.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The text with every occurrence of find replaced by replaceWith.
        /// </summary>
        public string Replace(string text, string find, string replaceWith)
        {
            if (string.IsNullOrEmpty(find))
                return text;
            return text.Replace(find, replaceWith);
        }
    }
}
