namespace BL.Transformations
{
    /// <summary>
    /// Twitter's limits on the number of tweets one request answers: search/tweets gives at
    /// most 100, the home timeline at most 200 (SearchTweetsMaxCount2 + 1).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    internal static class Search
    {
        internal const int SearchTweetsMaxCount = 100;
        internal const int SearchTweetsMaxCount2 = 199;
    }
}
