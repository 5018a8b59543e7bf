namespace BL.Filters
{
    /// <summary>
    /// The extension object that Xslt filters reach under the namespace "urn:NPXsltExtensions".
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class XsltExtensions
    {
    }
}
