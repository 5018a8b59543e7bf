namespace CalvoMex
{
    /// <summary>
    /// Layout of the XML that Context.TweetSearchToXml writes: the plain result list ("json",
    /// the same value as Undefined), an RSS channel or an Atom feed.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum XmlOutputFormat
    {
        Undefined,
        Rss,
        Atom,
        Json = Undefined
    }
}
