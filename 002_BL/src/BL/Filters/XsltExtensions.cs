namespace BL.Filters
{
    /// <summary>
    /// The extension object that Xslt filters reach as "urn:NPXsltExtensions". Which functions
    /// the stored stylesheets call is not known; none is defined yet.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class XsltExtensions
    {
    }
}
