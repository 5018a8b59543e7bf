namespace BL.Transformations
{
    /// <summary>
    /// Limits of the Twitter API for the max-count property: a search returns at most 100
    /// tweets, a home timeline at most 200 (SearchTweetsMaxCount2 + 1).
    /// </summary>
    internal static class Search
    {
        internal const int SearchTweetsMaxCount = 100;
        internal const int SearchTweetsMaxCount2 = 199;
    }
}
