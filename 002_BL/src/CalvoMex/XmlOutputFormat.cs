namespace CalvoMex
{
    /// <summary>
    /// The XML layout of a tweet search: the json-style feed (Undefined, also named Json), RSS or
    /// Atom.
    /// </summary>
    public enum XmlOutputFormat
    {
        Undefined = 0,
        Rss = 1,
        Atom = 2,
        Json = Undefined
    }
}
