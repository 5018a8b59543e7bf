using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using CalvoMex;
using DTO.Enums;
using Cylerio.CommonLibrary.Extensions;

namespace BL.Filters
{
    /// <summary>
    /// TwitterToXml: the Twitter search of the TwitterSearch filter, run with the source's Twitter
    /// account through CalvoMex.Context and written as XML in the filter's output type.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class TwitterFilters
    {
        /// <summary>
        /// Only the first filter of the transformation is used. Any filter other than TwitterSearch
        /// ends the run with an error.
        /// </summary>
        internal static string ApplyFilters(DTO.Transformation dtoTransformation, DTO.Source accessSource, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            DTO.Filter filter = dtoTransformation.Filters[0];
            if (filter.FilterDefNameAsEnum != FilterDefName.TwitterSearch)
                throw new ApplicationException("Unsupported filter for Twitter: " + filter.FilterDefName);

            // The source must have a Twitter account; its tokens are used together with the
            // consumer key and secret from the main configuration.
            DTO.TwitterAccount twitterAccount = TwitterAccount.GetById((int)accessSource.TwitterAccountId);
            // The parse ignores case, and an empty or unknown output format throws.
            XmlOutputFormat xmlOutputFormat = (XmlOutputFormat)Enum.Parse(typeof(XmlOutputFormat), GetValue(filter, PropertyDefName.TwitterOutputFormat), true);
            // An empty or non-numeric maximum count throws here, before any search is run.
            int maxCount = int.Parse(GetValue(filter, PropertyDefName.TwitterMaxCount));

            XmlDocument xmlDocument;
            // The context is disposed as soon as the search returns, before anything is written.
            using (Context context = new Context(MainConfiguration.GetByKeyAsEnum(MainConfigKey.TwitterConsumerKey).Value,
                                                 MainConfiguration.GetByKeyAsEnum(MainConfigKey.TwitterConsumerSecret).Value,
                                                 twitterAccount.AccessToken, twitterAccount.AccessTokenSecret))
            {
                xmlDocument = context.TweetSearchToXml(GetSearchQuery(filter), maxCount, xmlOutputFormat);
            }
            // Cancellation is checked again after the search, so a cancelled run writes no file.
            token.ThrowIfCancellationRequested();

            // If the destination folder can be reached directly, the file is written there;
            // otherwise it goes to the cache directory and MoveToDestinationFolder moves it.
            string localCacheDir = Transformation.IsDestinationFolderDirectAccessible(dtoTransformation) ? dtoTransformation.DestinationDirectory : MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory).Value;
            string targetPath = Path.Combine(localCacheDir, dtoTransformation.FileName);
            xmlDocument.Save(targetPath);

            return Transformation.MoveToDestinationFolder(dtoTransformation, targetPath, dtoTransformation.FileName);
        }

        /// <summary>
        /// The filter's criteria in Twitter's search syntax: all words, the exact phrase, each
        /// "any of" list joined by OR, excluded words, language, place, the :) :( ? marks, the
        /// retweet and reply exclusions and the maximum age.
        /// </summary>
        private static string GetSearchQuery(DTO.Filter filter)
        {
            List<string> terms = new List<string>();
            terms.AddRange(GetWords(filter, PropertyDefName.TwitterAllWords));
            // Quotes inside the phrase are removed so they cannot end the phrase's own quotes
            // early.
            string phrase = GetValue(filter, PropertyDefName.TwitterExactPhrase).Replace("\"", "").Trim();
            if (phrase.Length > 0)
                terms.Add("\"" + phrase + "\"");
            AddAnyOf(terms, filter, PropertyDefName.TwitterAnyWord, "");
            AddAnyOf(terms, filter, PropertyDefName.TwitterHashTags, "#");
            AddAnyOf(terms, filter, PropertyDefName.TwitterFromAccounts, "from:");
            AddAnyOf(terms, filter, PropertyDefName.TwitterToAccounts, "to:");
            AddAnyOf(terms, filter, PropertyDefName.TwitterMentionedAccounts, "@");
            // For example, "spam ad" gives "-spam -ad".
            terms.AddRange(GetWords(filter, PropertyDefName.TwitterExcludeWords).Select(w => "-" + w));

            string language = GetValue(filter, PropertyDefName.TwitterLanguage).Trim();
            if (language.Length > 0)
                terms.Add("lang:" + language);
            string geoCode = GetValue(filter, PropertyDefName.TwitterGeoCode).Trim();
            if (geoCode.Length > 0)
                terms.Add("geocode:" + geoCode);

            if (IsTrue(filter, PropertyDefName.TwitterPositive))
                terms.Add(":)");
            if (IsTrue(filter, PropertyDefName.TwitterNegative))
                terms.Add(":(");
            if (IsTrue(filter, PropertyDefName.TwitterQuestion))
                terms.Add("?");
            if (IsTrue(filter, PropertyDefName.TwitterRetweets))
                terms.Add("-filter:retweets");
            if (IsTrue(filter, PropertyDefName.TwitterReplies))
                terms.Add("-filter:replies");

            // The value is a number of days and int.Parse throws on anything else. For example,
            // "7" gives since: seven days before today's UTC date, as yyyy-MM-dd.
            string maxAge = GetValue(filter, PropertyDefName.TwitterAge);
            if (!maxAge.IsNullOrBlanc())
                terms.Add("since:" + DateTime.UtcNow.Date.AddDays(-int.Parse(maxAge)).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));

            return string.Join(" ", terms);
        }

        private static void AddAnyOf(List<string> terms, DTO.Filter filter, PropertyDefName propertyDefName, string prefix)
        {
            string[] words = GetWords(filter, propertyDefName);
            if (words.Length > 0)
                terms.Add(string.Join(" OR ", words.Select(w => prefix + w)));
        }

        private static string[] GetWords(DTO.Filter filter, PropertyDefName propertyDefName)
        {
            // Spaces and tabs separate words, and runs of them give no empty words.
            return GetValue(filter, propertyDefName).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static bool IsTrue(DTO.Filter filter, PropertyDefName propertyDefName)
        {
            // Only "true" in any case counts; every other value, including empty, is false.
            return GetValue(filter, propertyDefName).Equals("true", StringComparison.InvariantCultureIgnoreCase);
        }

        private static string GetValue(DTO.Filter filter, PropertyDefName propertyDefName)
        {
            // A null property value reads as "", so the callers can trim and split without null
            // checks.
            return filter.GetPropertyByEnum(propertyDefName).PropertyValue ?? "";
        }
    }
}
