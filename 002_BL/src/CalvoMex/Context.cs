/*
 * Wraps a LinqToTwitter TwitterContext built from single-user OAuth credentials and offers three
 * operations: a text report of rate limits, a connection probe, and a tweet search turned into an
 * XmlDocument. The search path runs from TweetSearchToXml to StatusTweets2Xml, which picks one of
 * three static builders by the requested XmlOutputFormat: a JSON-shaped layout, RSS 2.0 or Atom.
 * The RSS builder writes flat items; the Atom and JSON-shaped builders also call WriteEntities
 * twice per status, for the normal and the extended entity blocks. The only instance state is
 * _context, assigned in the constructor and released in Dispose; every builder creates a fresh
 * document per call.
 */
using LinqToTwitter;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

namespace CalvoMex
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public partial class Context : IDisposable
    {
        #region Constructors

        /// <summary>
        /// Puts the four OAuth values into an in-memory credential store for one user account; the
        /// TwitterContext built from it becomes _context, which every query method below reads.
        /// </summary>
        public Context(string consumerKey, string consumerSecret, string accessToken, string accessTokenSecret)
        {
            SingleUserAuthorizer auth = new SingleUserAuthorizer
            {
                CredentialStore = new SingleUserInMemoryCredentialStore
                {
                    ConsumerKey = consumerKey,
                    ConsumerSecret = consumerSecret,
                    AccessToken = accessToken,
                    AccessTokenSecret = accessTokenSecret,
                },
            };

            // Any failure while creating the context is rethrown as an ApplicationException with a
            // prefixed message and the original kept as inner exception, so callers catch a single
            // type.
            try
            {
                _context = new TwitterContext(auth);
            }
            catch (Exception exception)
            {
                throw new ApplicationException("Unable to create Twitter-context. " + exception.Message, exception);
            }
        }

        /// <summary>
        /// Releases the wrapped TwitterContext; the null check lets Dispose run without error when
        /// the field holds no context.
        /// </summary>
        public void Dispose()
        {
            if (_context != null)
                _context.Dispose();
        }

        #endregion


        /// <summary>
        /// Gets the current rate limits from Twitter
        /// </summary>
        public string GetRateLimitsInfo(bool all)
        {
            // Builds a plain-text report, one block per rate-limit category, returned as a single
            // string.
            StringBuilder stb = new StringBuilder();

            // The header uses local time and the current culture's short date and time patterns,
            // so its wording varies by machine settings.
            stb.AppendLine($"Rate limits for the current Twitter account d.d. {DateTime.Now.ToShortDateString()}, {DateTime.Now.ToShortTimeString()}");
            stb.AppendLine();

            IQueryable<Help> helpResult = _context.Help;
            // Asks Twitter's help endpoint for rate limits of the application, search and account
            // resource families only; SingleOrDefault expects at most one Help object and throws
            // if more come back.
            Help help = helpResult.Where(x => x.Type == HelpType.RateLimits && x.Resources == "application,search,account").SingleOrDefault();

            // RateLimits maps each category name to its list of per-resource limits; each category
            // gets a dashed banner, then one indented pair of lines per resource.
            foreach (var kvp in help.RateLimits)
            {
                stb.AppendLine("--------------------------------------------------");
                // The embedded newline plus AppendLine leaves a blank line above the category
                // label inside the banner.
                stb.AppendLine(String.Format("\nCategory: {0}", kvp.Key));
                stb.AppendLine("--------------------------------------------------");

                foreach (RateLimits rl in kvp.Value)
                {
                    stb.AppendLine("       Resource: " + rl.Resource);
                    // Prints remaining over total, e.g. a resource allowing 180 calls with 2 used
                    // prints "Remaining: 178  / 180".
                    stb.AppendLine("       Remaining: " + rl.Remaining.ToString() + "  / " + rl.Limit.ToString());
                    stb.AppendLine();
                }
            }

            return stb.ToString();
        }

        /// <summary>
        /// Probes the connection by running a real one-result search for "test"; it returns "ok" on
        /// success and the exception message otherwise, so callers compare the result with "ok"
        /// instead of catching.
        /// </summary>
        public string CheckConnection()
        {
            string result;

            try
            {
                IQueryable<Search> searchResult = _context.Search;
                // Single throws when the query yields no Search object; that case is reported
                // through the message like any network or authorization error.
                var tweet = searchResult.Where(search => search.Type == SearchType.Search && search.Query == "test" && search.Count == 1).Single();
                result = "ok";
            }
            catch (Exception exception)
            {
                result = exception.Message;
            }

            return result;
        }

        /// <summary>
        /// Runs one search and converts the Search result to XML in the chosen format; a null,
        /// empty or whitespace-only search string raises "Invalid filter" before any request.
        /// </summary>
        public XmlDocument TweetSearchToXml(string twitterSearch, int twitterMaxCount, XmlOutputFormat xmlOutputFormat)
        {
            XmlDocument xmlResult;

            if (!String.IsNullOrWhiteSpace(twitterSearch))
            {
                try
                {
                    // Requests entities, mixed (popular plus recent) results, extended tweet mode
                    // and at most twitterMaxCount statuses; the query is built lazily and only
                    // sent when SingleOrDefault runs below.
                    IQueryable<Search> searchResult =
                        from search in _context.Search
                        where search.Type == SearchType.Search && search.Query == twitterSearch && search.IncludeEntities == true && search.Count == twitterMaxCount  && search.ResultType == ResultType.Mixed  && search.TweetMode == TweetMode.Extended
                        select search;

                    // Because the request executes here, inside the try, server errors surface as
                    // TwitterQueryException and are rewrapped; other exceptions, including any
                    // from the XML builders, propagate unchanged.
                    xmlResult = StatusTweets2Xml(searchResult.SingleOrDefault(), xmlOutputFormat);
                }
                catch (TwitterQueryException tqe)
                {
                    throw new ApplicationException("There was an error processing Twitter-search: " + tqe.Message);
                }
            }
            else
                throw new ApplicationException("Invalid filter");

            return xmlResult;
        }

        #region Helpers

        /// <summary>
        /// Undefined selects the JSON-shaped layout, Rss and Atom select their builders; any other
        /// enum value throws ArgumentOutOfRangeException naming the parameter and carrying the
        /// value's text.
        /// </summary>
        private static XmlDocument StatusTweets2Xml(Search search, XmlOutputFormat xmlOutputFormat)
        {
            if (xmlOutputFormat == XmlOutputFormat.Undefined) 
                return CreateXmlFromJson(search);
            if (xmlOutputFormat == XmlOutputFormat.Rss)
                return CreateXmlFromRss(search);
            if (xmlOutputFormat == XmlOutputFormat.Atom)
                return CreateXmlFromAtom(search);

            throw new ArgumentOutOfRangeException("xmlOutputFormat", xmlOutputFormat.ToString());
        }

        /// <summary>
        /// Builds an Atom feed: a header with id, links, title and updated time, then one entry per
        /// status with Twitter-specific elements under the twitter prefix.
        /// </summary>
        private static XmlDocument CreateXmlFromAtom(Search search)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", ""));

            var nFeed = xmlDoc.AppendChild(xmlDoc.CreateElement("feed"));
            nFeed.Attributes.Append(xmlDoc.CreateAttribute("xml:lang")).Value = "en-US";
            // Namespace declarations are added as attributes in the xmlns namespace so later calls
            // such as CreateElement("twitter:geo", ...) find the prefixes already declared on the
            // root.
            nFeed.Attributes.Append(xmlDoc.CreateAttribute("xmlns", "georss", "http://www.w3.org/2000/xmlns/")).Value = "http://www.georss.org/georss";
            nFeed.Attributes.Append(xmlDoc.CreateAttribute("xmlns", "twitter", "http://www.w3.org/2000/xmlns/")).Value = "http://api.twitter.com/";
            nFeed.Attributes.Append(xmlDoc.CreateAttribute("xmlns")).Value = "http://www.w3.org/2005/Atom";
            nFeed.Attributes.Append(xmlDoc.CreateAttribute("xmlns", "openSearch", "http://www.w3.org/2000/xmlns/")).Value = "http://a9.com/-/spec/opensearch/1.1/";
            nFeed.Attributes.Append(xmlDoc.CreateAttribute("xmlns", "google", "http://www.w3.org/2000/xmlns/")).Value = "http://base.google.com/ns/1.0";

            // The feed id is a tag URI ending in the raw query text.
            nFeed.AppendChild(xmlDoc.CreateElement("id")).InnerText = "tag:search.twitter.com,2005:search/" + search.Query;
            var nFeedLink = nFeed.AppendChild(xmlDoc.CreateElement("link"));
            nFeedLink.Attributes.Append(xmlDoc.CreateAttribute("rel")).InnerText = "alternate";
            // Each href is empty when the search carries no SearchMetaData, otherwise built from
            // the query or, for the refresh link, by appending RefreshUrl to the atom endpoint.
            nFeedLink.Attributes.Append(xmlDoc.CreateAttribute("href")).InnerText = search.SearchMetaData == null ? "" : "http://search.twitter.com/search?q=" + search.Query;
            nFeedLink.Attributes.Append(xmlDoc.CreateAttribute("type")).InnerText = "text/html";
            var nFeedLinkSelf = nFeed.AppendChild(xmlDoc.CreateElement("link"));
            nFeedLinkSelf.Attributes.Append(xmlDoc.CreateAttribute("rel")).InnerText = "self";
            nFeedLinkSelf.Attributes.Append(xmlDoc.CreateAttribute("href")).InnerText = search.SearchMetaData == null ? "" : "http://search.twitter.com/search.atom?q=" + search.Query;
            nFeedLinkSelf.Attributes.Append(xmlDoc.CreateAttribute("type")).InnerText = "application/atom+xml";
            nFeed.AppendChild(xmlDoc.CreateElement("title")).InnerText = search.Query + " - Twitter Search";
            var nSearch = nFeed.AppendChild(xmlDoc.CreateElement("link"));
            nSearch.Attributes.Append(xmlDoc.CreateAttribute("rel")).InnerText = "search";
            nSearch.Attributes.Append(xmlDoc.CreateAttribute("href")).InnerText = search.SearchMetaData == null ? "" : "http://twitter.com/opensearch.xml";
            nSearch.Attributes.Append(xmlDoc.CreateAttribute("type")).InnerText = "application/opensearchdescription+xml";
            var nFeedLinkRefresh = nFeed.AppendChild(xmlDoc.CreateElement("link"));
            nFeedLinkRefresh.Attributes.Append(xmlDoc.CreateAttribute("rel")).InnerText = "refresh";
            nFeedLinkRefresh.Attributes.Append(xmlDoc.CreateAttribute("href")).InnerText = search.SearchMetaData == null ? "" : "http://search.twitter.com/search.atom" + search.SearchMetaData.RefreshUrl;
            nFeedLinkRefresh.Attributes.Append(xmlDoc.CreateAttribute("type")).InnerText = "application/atom+xml";
            // The feed's updated time is the first status's CreatedAt, or empty when there are no
            // statuses; in the pattern, T and Z are copied as literal characters.
            nFeed.AppendChild(xmlDoc.CreateElement("updated")).InnerText = search.Statuses == null || search.Statuses.Count == 0 ? "" : search.Statuses[0].CreatedAt.ToString("yyyy-MM-ddTHH:mm:ssZ");

            // A null status list leaves a feed with only the header elements.
            if (search.Statuses != null)
                foreach (Status st in search.Statuses)
                {
                    var nEntry = nFeed.AppendChild(xmlDoc.CreateElement("entry"));
                    // Entry ids are the same tag prefix followed by the numeric status id.
                    nEntry.AppendChild(xmlDoc.CreateElement("id")).InnerText = "tag:search.twitter.com,2005:" + st.StatusID.ToString();
                    nEntry.AppendChild(xmlDoc.CreateElement("published")).InnerText = st.CreatedAt.ToString("yyyy-MM-ddTHH:mm:ssZ");
                    var nEntryLink = nEntry.AppendChild(xmlDoc.CreateElement("link"));
                    nEntryLink.Attributes.Append(xmlDoc.CreateAttribute("rel")).InnerText = "alternate";
                    // With no user the screen-name segment of the link is left empty rather than
                    // omitted.
                    nEntryLink.Attributes.Append(xmlDoc.CreateAttribute("href")).InnerText = "http://twitter.com/" + (st.User == null ? "" : st.User.ScreenNameResponse) + "/statuses/" + st.StatusID.ToString();
                    nEntryLink.Attributes.Append(xmlDoc.CreateAttribute("type")).InnerText = "text/html";
                    // Prefers Text and falls back to FullText, which is where the extended tweet
                    // mode requested by TweetSearchToXml carries the body.
                    nEntry.AppendChild(xmlDoc.CreateElement("title")).InnerText = st.Text ?? st.FullText ?? "";
                    nEntry.AppendChild(xmlDoc.CreateElement("updated")).InnerText = st.CreatedAt.ToString("yyyy-MM-ddTHH:mm:ssZ");
                    var nEntryValue = nEntry.AppendChild(xmlDoc.CreateElement("link"));
                    nEntryValue.Attributes.Append(xmlDoc.CreateAttribute("rel")).InnerText = "image";
                    nEntryValue.Attributes.Append(xmlDoc.CreateAttribute("href")).InnerText = st.User == null ? "" : st.User.ProfileImageUrl ?? "";
                    nEntryValue.Attributes.Append(xmlDoc.CreateAttribute("type")).InnerText = "image/png";

                    // Both entity blocks are always written, so every entry has an entities and an
                    // extended_entities element even when the status has neither.
                    WriteEntities(xmlDoc, nEntry, "entities", st.Entities);
                    WriteEntities(xmlDoc, nEntry, "extended_entities", st.ExtendedEntities);

                    // Writes "latitude longitude" with six decimals, e.g. 19.4326 and -99.1332
                    // give "19.432600 -99.133200"; a status without coordinates gets "0.000000
                    // 0.000000".
                    nEntry.AppendChild(xmlDoc.CreateElement("twitter:geo", "http://api.twitter.com/")).AppendChild(xmlDoc.CreateElement("georss:point", "http://www.georss.org/georss")).InnerText = st.Coordinates == null ? "0.000000 0.000000" : st.Coordinates.Latitude.ToString("0.000000") + " " + st.Coordinates.Longitude.ToString("0.000000");
                    // The result type comes from the whole search, not the status, so every entry
                    // carries the same value.
                    nEntry.AppendChild(xmlDoc.CreateElement("twitter:metadata", "http://api.twitter.com/")).AppendChild(xmlDoc.CreateElement("twitter:result_type", "http://api.twitter.com/")).InnerText = search.ResultType.ToString();
                    // The source element wraps an anchor whose href is fixed and whose text is the
                    // status Source value.
                    var nSource = nEntry.AppendChild(xmlDoc.CreateElement("twitter:source", "http://api.twitter.com/")).AppendChild(xmlDoc.CreateElement("a"));
                    nSource.Attributes.Append(xmlDoc.CreateAttribute("href")).InnerText = "http://twitter.com/";
                    nSource.InnerText = st.Source ?? "";
                    nEntry.AppendChild(xmlDoc.CreateElement("twitter:lang", "http://api.twitter.com/")).InnerText = st.User == null ? "" : st.User.LangResponse ?? "";
                    var nAuthor = nEntry.AppendChild(xmlDoc.CreateElement("author"));
                    var screenName = st.User == null ? "" : st.User.ScreenNameResponse ?? "";
                    var displayName = st.User == null ? "" : st.User.Name ?? "";
                    // Author name is "screen (display)", e.g. screen name "abc" and name "Abc"
                    // give "abc (Abc)"; with no user it becomes " ()".
                    nAuthor.AppendChild(xmlDoc.CreateElement("name")).InnerText = screenName + " (" + displayName + ")";
                    nAuthor.AppendChild(xmlDoc.CreateElement("uri")).InnerText = "http://twitter.com/" + screenName;
                }

            return xmlDoc;
        }

        /// <summary>
        /// Builds an RSS 2.0 document: a channel with title, description, link, refresh URL and
        /// build time, then one item per status.
        /// </summary>
        private static XmlDocument CreateXmlFromRss(Search search)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", ""));

            var nRss = xmlDoc.AppendChild(xmlDoc.CreateElement("rss"));
            nRss.Attributes.Append(xmlDoc.CreateAttribute("xmlns", "twitter", "http://www.w3.org/2000/xmlns/")).Value = "http://api.twitter.com/";
            nRss.Attributes.Append(xmlDoc.CreateAttribute("xmlns", "media", "http://www.w3.org/2000/xmlns/")).Value = "http://search.yahoo.com/mrss";
            nRss.Attributes.Append(xmlDoc.CreateAttribute("xmlns", "opensearch", "http://www.w3.org/2000/xmlns/")).Value = "http://a9.com/-/spec/opensearch/1.1/";
            nRss.Attributes.Append(xmlDoc.CreateAttribute("xmlns", "google", "http://www.w3.org/2000/xmlns/")).Value = "http://base.google.com/ns/1.0";
            nRss.Attributes.Append(xmlDoc.CreateAttribute("version")).InnerText = "2.0";

            var nChannel = nRss.AppendChild(xmlDoc.CreateElement("channel"));
            nChannel.AppendChild(xmlDoc.CreateElement("title")).InnerText = search.Query + " - Twitter Search";
            nChannel.AppendChild(xmlDoc.CreateElement("description")).InnerText = search.Query + " - Twitter Search";
            // The channel link uses SearchMetaData.Query, while the title and description above
            // use the Search object's own Query.
            nChannel.AppendChild(xmlDoc.CreateElement("link")).InnerText = search.SearchMetaData == null ? "" : "http://search.twitter.com/search?q=" + search.SearchMetaData.Query;
            nChannel.AppendChild(xmlDoc.CreateElement("twitter:refresh_url", "http://api.twitter.com/")).InnerText = search.SearchMetaData == null ? "" : "http://search.twitter.com/search.rss" + search.SearchMetaData.RefreshUrl;
            // The channel pubDate is the build time in UTC, in the culture-independent RFC 1123
            // layout that the item dates use too.
            nChannel.AppendChild(xmlDoc.CreateElement("pubDate")).InnerText = DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture);

            // Each status becomes one item carrying text, link, date, author, profile image and
            // result type.
            foreach (Status status in search.Statuses)
            {
                var nItem = nChannel.AppendChild(xmlDoc.CreateElement("item"));
                nItem.AppendChild(xmlDoc.CreateElement("title")).InnerText = status.Text ?? status.FullText ?? "";
                // A link is produced only when a screen name is known and the status id is
                // nonzero; otherwise it is empty, and the guid below reuses the same string.
                var link = (status.User != null && status.User.ScreenNameResponse != null && status.StatusID != 0) ? "http://twitter.com/" + status.User.ScreenNameResponse + "/statuses/" + status.StatusID.ToString() : "";
                nItem.AppendChild(xmlDoc.CreateElement("link")).InnerText = link;
                nItem.AppendChild(xmlDoc.CreateElement("description")).InnerText = status.Text ?? status.FullText ?? "";
                // The "r" pattern appends GMT without converting, so CreatedAt is moved to UTC
                // first to keep the stated zone correct.
                nItem.AppendChild(xmlDoc.CreateElement("pubDate")).InnerText = status.CreatedAt.ToUniversalTime().ToString("r", CultureInfo.InvariantCulture);
                nItem.AppendChild(xmlDoc.CreateElement("guid")).InnerText = link;
                var screenName = status.User == null ? "" : status.User.ScreenNameResponse ?? "";
                var displayName = status.User == null ? "" : status.User.Name ?? "";
                nItem.AppendChild(xmlDoc.CreateElement("author")).InnerText = screenName + "@twitter.com" + " (" + displayName + ")";
                // The profile image URL feeds both media:content and google:image_link; size and
                // type attributes are fixed values, not read from the image.
                var url = status.User == null ? "" : status.User.ProfileImageUrl ?? "";
                var nEntryValue = nItem.AppendChild(xmlDoc.CreateElement("media:content", "http://search.yahoo.com/mrss"));
                nEntryValue.Attributes.Append(xmlDoc.CreateAttribute("url")).InnerText = url;
                nEntryValue.Attributes.Append(xmlDoc.CreateAttribute("width")).InnerText = "48";
                nEntryValue.Attributes.Append(xmlDoc.CreateAttribute("height")).InnerText = "48";
                nEntryValue.Attributes.Append(xmlDoc.CreateAttribute("type")).InnerText = "image/jpg";
                nItem.AppendChild(xmlDoc.CreateElement("google:image_link", "http://base.google.com/ns/1.0")).InnerText = url;
                nItem.AppendChild(xmlDoc.CreateElement("twitter:metadata", "http://api.twitter.com/")).AppendChild(xmlDoc.CreateElement("twitter:result_type", "http://api.twitter.com/")).InnerText = search.ResultType.ToString();

            }

            return xmlDoc;
        }

        /// <summary>
        /// Builds the layout used for Undefined format: a feed root with one result element per
        /// status whose child names follow Twitter's JSON search fields.
        /// </summary>
        private static XmlDocument CreateXmlFromJson(Search search)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", ""));
            var nRoot = xmlDoc.AppendChild(xmlDoc.CreateElement("feed"));

            foreach (Status status in search.Statuses)
            {
                var nResult = nRoot.AppendChild(xmlDoc.CreateElement("result"));

                // Twitter's own layout in UTC, e.g. "Fri Jan 13 14:08:59 +0000 2012".
                nResult.AppendChild(xmlDoc.CreateElement("created_at")).InnerText = status.CreatedAt.ToUniversalTime().ToString("ddd MMM dd HH:mm:ss '+0000' yyyy", new CultureInfo("en-US"));
                // The user fields fall back to empty strings when the status has no user, so each
                // result keeps the same element set.
                nResult.AppendChild(xmlDoc.CreateElement("from_user")).InnerText = status.User == null ? "" : status.User.ScreenNameResponse ?? "";
                // from_user_id and from_user_id_str both receive the same string id.
                nResult.AppendChild(xmlDoc.CreateElement("from_user_id")).InnerText = status.User == null ? "" : status.User.UserIDResponse ?? "";
                nResult.AppendChild(xmlDoc.CreateElement("from_user_id_str")).InnerText = status.User == null ? "" : status.User.UserIDResponse ?? "";
                nResult.AppendChild(xmlDoc.CreateElement("from_user_name")).InnerText = status.User == null ? "" : status.User.Name ?? "";
                
                // geo always exists; latitude, longitude and Type are empty when there are no
                // coordinates, and the numbers use default ToString formatting.
                var nGeo = nResult.AppendChild(xmlDoc.CreateElement("geo"));
                var nCoordinates = nGeo.AppendChild(xmlDoc.CreateElement("coordinates"));
                nCoordinates.Attributes.Append(xmlDoc.CreateAttribute("latitude")).InnerText = status.Coordinates == null ? "" : status.Coordinates.Latitude.ToString();
                nCoordinates.Attributes.Append(xmlDoc.CreateAttribute("longitude")).InnerText = status.Coordinates == null ? "" : status.Coordinates.Longitude.ToString();
                nGeo.Attributes.Append(xmlDoc.CreateAttribute("Type")).InnerText = status.Coordinates == null ? "" : status.Coordinates.Type ?? "";

                // id and id_str hold the same decimal status id.
                nResult.AppendChild(xmlDoc.CreateElement("id")).InnerText = status.StatusID.ToString();
                nResult.AppendChild(xmlDoc.CreateElement("id_str")).InnerText = status.StatusID.ToString();
                nResult.AppendChild(xmlDoc.CreateElement("metadata")).AppendChild(xmlDoc.CreateElement("result_type")).InnerText = search.ResultType.ToString();

                // The user element is always present but only gets content when User is non-null;
                // profile_image_url_https is a child element while the other user fields are
                // attributes.
                var nUser = nResult.AppendChild(xmlDoc.CreateElement("user"));
                if (status.User != null)
                {
                    nUser.Attributes.Append(xmlDoc.CreateAttribute("name")).InnerText = status.User.Name ?? "";
                    nUser.Attributes.Append(xmlDoc.CreateAttribute("profile_image_url")).InnerText = status.User.ProfileImageUrl ?? "";
                    nUser.AppendChild(xmlDoc.CreateElement("profile_image_url_https")).InnerText = status.User.ProfileImageUrlHttps ?? "";
                    nUser.Attributes.Append(xmlDoc.CreateAttribute("followers_count")).InnerText = status.User.FollowersCount.ToString();
                    nUser.Attributes.Append(xmlDoc.CreateAttribute("screen_name")).InnerText = status.User.ScreenNameResponse ?? "";
                    nUser.Attributes.Append(xmlDoc.CreateAttribute("default_profile_image")).InnerText = status.User.DefaultProfileImage.ToString();
                }

                nResult.AppendChild(xmlDoc.CreateElement("Source")).InnerText = status.Source ?? "";
                // text prefers Text and falls back to FullText, while full_text holds FullText
                // alone, so in extended mode both can show the same body.
                nResult.AppendChild(xmlDoc.CreateElement("text")).InnerText = status.Text ?? status.FullText ?? "";
                nResult.AppendChild(xmlDoc.CreateElement("full_text")).InnerText = status.FullText ?? "";
                nResult.AppendChild(xmlDoc.CreateElement("to_user")).InnerText = status.InReplyToScreenName ?? "";
                // The numeric reply ids are written with plain ToString, with no empty-string
                // fallback like the text fields.
                nResult.AppendChild(xmlDoc.CreateElement("to_user_id")).InnerText = status.InReplyToUserID.ToString();
                nResult.AppendChild(xmlDoc.CreateElement("in_reply_to_status_id")).InnerText = status.InReplyToStatusID.ToString();

                // Same entity blocks as the Atom entries, nested under each result.
                WriteEntities(xmlDoc, nResult, "entities", status.Entities);
                WriteEntities(xmlDoc, nResult, "extended_entities", status.ExtendedEntities);

                // annotation is always written; when present its attribute and element
                // dictionaries become XML attributes named after their keys, and CreateAttribute
                // throws XmlException for a key that is not a valid XML name.
                var nAnnotation = nResult.AppendChild(xmlDoc.CreateElement("annotation"));
                if (status.Annotation != null)
                {
                    nAnnotation.Attributes.Append(xmlDoc.CreateAttribute("type")).InnerText = status.Annotation.Type ?? "";
                    var nAttributes = nAnnotation.AppendChild(xmlDoc.CreateElement("attributes"));

                    if (status.Annotation.Attributes != null)
                        foreach (var kvp in status.Annotation.Attributes)
                        {
                            nAttributes.Attributes.Append(xmlDoc.CreateAttribute(kvp.Key)).InnerText = kvp.Value ?? "";
                        }

                    var nElements = nAnnotation.AppendChild(xmlDoc.CreateElement("elements"));
                    if (status.Annotation.Elements != null)
                        foreach (var kvp in status.Annotation.Elements)
                        {
                            nElements.Attributes.Append(xmlDoc.CreateAttribute(kvp.Key)).InnerText = kvp.Value ?? "";
                        }
                }

                // place is always written and filled only when the status has a Place; missing
                // place fields become empty strings.
                var nPlace = nResult.AppendChild(xmlDoc.CreateElement("place"));
                if (status.Place != null)
                {
                    nPlace.Attributes.Append(xmlDoc.CreateAttribute("country")).InnerText = status.Place.Country ?? "";
                    nPlace.Attributes.Append(xmlDoc.CreateAttribute("countryCode")).InnerText = status.Place.CountryCode ?? "";
                    nPlace.Attributes.Append(xmlDoc.CreateAttribute("fullName")).InnerText = status.Place.FullName ?? "";
                    nPlace.Attributes.Append(xmlDoc.CreateAttribute("name")).InnerText = status.Place.Name ?? "";
                    nPlace.Attributes.Append(xmlDoc.CreateAttribute("url")).InnerText = status.Place.Url ?? "";
                }

                // The boolean and numeric fields are written with ToString, so booleans appear as
                // "True" or "False".
                nResult.AppendChild(xmlDoc.CreateElement("possibly_sensitive")).InnerText = status.PossiblySensitive.ToString();
                nResult.AppendChild(xmlDoc.CreateElement("retweet_count")).InnerText = status.RetweetCount.ToString();
                nResult.AppendChild(xmlDoc.CreateElement("current_user_retweet")).InnerText = status.CurrentUserRetweet.ToString();
            }

            return xmlDoc;
        }

        /// <summary>Adds entities to the xml</summary>
        /// <param name="xmlDoc">Xml document</param>
        /// <param name="nEntry">node entry</param>
        /// <param name="entitiesName">Name of entities on output</param>
        /// <param name="entities">Entities from twitter</param>
        private static void WriteEntities(XmlDocument xmlDoc, XmlNode nEntry, string entitiesName, Entities entities)
        {
            // The wrapper named entitiesName is appended first, so the caller's output has the
            // block even when entities is null; it then holds four groups in fixed order, each
            // present even if its source list is null.
            var nEntities = nEntry.AppendChild(xmlDoc.CreateElement(entitiesName));

            if (entities != null)
            {
                var nHashTags = nEntities.AppendChild(xmlDoc.CreateElement("hashtag_mentions"));
                if (entities.HashTagEntities != null)
                    foreach (HashTagEntity hashTag in entities.HashTagEntities)
                    {
                        // Each hashtag becomes a hashtag_mention with its text and, when present,
                        // its indices.
                        var nHashTag = nHashTags.AppendChild(xmlDoc.CreateElement("hashtag_mention"));
                        nHashTag.AppendChild(xmlDoc.CreateElement("text")).InnerText = hashTag.Text ?? "";
                        if (hashTag.Indices != null)
                        {
                            var nIndices = nHashTag.AppendChild(xmlDoc.CreateElement("indices"));
                            // One index element per stored value, e.g. a hashtag spanning
                            // positions 10 to 15 yields index 10 and index 15.
                            foreach (int index in hashTag.Indices)
                                nIndices.AppendChild(xmlDoc.CreateElement("index")).InnerText = index.ToString();
                        }
                    }

                var nMedias = nEntities.AppendChild(xmlDoc.CreateElement("media_mentions"));
                if (entities.MediaEntities != null)
                    foreach (MediaEntity media in entities.MediaEntities)
                    {
                        // Media entries are written as attributes: numeric id, plain and https
                        // URLs and the media type.
                        var nMedia = nMedias.AppendChild(xmlDoc.CreateElement("media_mention"));
                        nMedia.Attributes.Append(xmlDoc.CreateAttribute("id")).InnerText = media.ID.ToString();
                        nMedia.Attributes.Append(xmlDoc.CreateAttribute("url")).InnerText = media.MediaUrl ?? "";
                        nMedia.Attributes.Append(xmlDoc.CreateAttribute("url_https")).InnerText = media.MediaUrlHttps ?? "";
                        nMedia.Attributes.Append(xmlDoc.CreateAttribute("type")).InnerText = media.Type ?? "";
                    }

                var nUrls = nEntities.AppendChild(xmlDoc.CreateElement("url_mentions"));
                if (entities.UrlEntities != null)
                    foreach (UrlEntity url in entities.UrlEntities)
                    {
                        var nUrl = nUrls.AppendChild(xmlDoc.CreateElement("url_mention"));
                        nUrl.Attributes.Append(xmlDoc.CreateAttribute("display_url")).InnerText = url.DisplayUrl ?? "";
                        // These two attribute names are Pascal-case, unlike display_url beside
                        // them, so readers of the output must match them exactly.
                        nUrl.Attributes.Append(xmlDoc.CreateAttribute("Url")).InnerText = url.Url ?? "";
                        nUrl.Attributes.Append(xmlDoc.CreateAttribute("ExpandedUrl")).InnerText = url.ExpandedUrl ?? "";
                    }

                var nUsers = nEntities.AppendChild(xmlDoc.CreateElement("user_mentions"));
                if (entities.UserMentionEntities != null)
                    foreach (UserMentionEntity user in entities.UserMentionEntities)
                    {
                        // Mentioned users carry numeric id, display name and screen name, each
                        // missing string becoming empty.
                        var nUser = nUsers.AppendChild(xmlDoc.CreateElement("user_mention"));
                        nUser.Attributes.Append(xmlDoc.CreateAttribute("id")).InnerText = user.Id.ToString();
                        nUser.Attributes.Append(xmlDoc.CreateAttribute("name")).InnerText = user.Name ?? "";
                        nUser.Attributes.Append(xmlDoc.CreateAttribute("screen_name")).InnerText = user.ScreenName ?? "";
                    }
            }
        }
        #endregion
    }
}
