/*
 * Holds two constants: a default user agent string and a help page address.
 */
namespace LinqToTwitter.Common
{
    public class L2TKeys
    {
        public const string DefaultUserAgent = "LINQ-To-Twitter/4.0";
        public const string FaqHelpUrl = "https://github.com/JoeMayo/LinqToTwitter/wiki/LINQ-to-Twitter-FAQ";
    }
}
