/*
 * Wraps a LinqToTwitter TwitterContext that is built from single-user OAuth credentials. It offers
 * three operations: a plain-text rate-limit report, a connection probe that asks for one tweet,
 * and a tweet search returned as an XmlDocument. The search path runs from TweetSearchToXml
 * through a Search query to StatusTweets2Xml. That method picks one of three static builders by
 * XmlOutputFormat: an Atom-style feed, an RSS 2.0 channel, or a flat tree whose element names
 * follow the search JSON fields. The builders share no state and each creates its own document.
 * The only shared state is the context field, which the constructor creates and Dispose releases,
 * so every query must run between those two calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using LinqToTwitter;

namespace CalvoMex
{
    /// <summary>
    /// Kept hidden from COM even if the assembly is COM-visible. The class implements IDisposable
    /// because it owns the TwitterContext held in its field.
    /// </summary>
    [ComVisible(false)]
    public class Context: IDisposable
    {
        /// <summary>
        /// Assigned once in the constructor and read by every query method. Dispose is the only
        /// place that releases it.
        /// </summary>
        private readonly TwitterContext _context;

        /// <summary>
        /// The four strings go straight into an in-memory credential set without any check for null
        /// or empty values. The result is wrapped in a SingleUserAuthorizer, which is the form
        /// TwitterContext accepts.
        /// </summary>
        public Context(string consumerKey, string consumerSecret, string accessToken, string accessTokenSecret)
        {
            var x = new SingleUserAuthorizer
                    {
                        #region Vars (Consumer, OAuth and AccessTokens)

                        Credentials = new InMemoryCredentials
                                      {
                                          //Keys (Consumer, OAuth and AccessTokens)
                                          ConsumerKey = consumerKey, //Consumer Key
                                          ConsumerSecret = consumerSecret, //Consumer Secret
                                          OAuthToken = accessToken, //OAuth Token
                                          AccessToken = accessTokenSecret //Access Token
                                      }

                        #endregion
                    };
            // Context creation is the only step inside the try. The authorizer setup above runs
            // before it and is not wrapped.
            try
            {
                _context = new TwitterContext(x);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as an ApplicationException. Its message is prefixed with
                // a fixed text and the original exception is kept as the inner exception, so
                // callers can catch one type and still see the cause.
                throw new ApplicationException("Unable to create Twitter-context. " + ex.Message, ex);
            }
        }

        /// <summary>
        /// The class has no finalizer. Callers should dispose it, for example with a using block,
        /// to release the context.
        /// </summary>
        public void Dispose()
        {
            if (_context != null) _context.Dispose();
        }


        /// <summary>
        /// Builds a text report from a single rate-limit help query. The output is a header line,
        /// then one banner per category, then an indented Resource line and a Remaining/Limit line
        /// for each resource in that category.
        /// </summary>
        public string GetRateLimitsInfo(bool all)
        {
            var sb = new StringBuilder();
            // The timestamp uses local time and the current culture's short date and time formats,
            // so its layout depends on the machine running the code.
            sb.AppendLine("Rate limits for the current Twitter account d.d. " + DateTime.Now.ToShortDateString() + ", " + DateTime.Now.ToShortTimeString());
            sb.AppendLine();

            // The query is deferred and does not run until SingleOrDefault below. It asks only for
            // the resource families listed in the comma-separated Resources string.
            var twitterResponse =
                from resp in _context.Help
                where resp.Type == HelpType.RateLimits
                      && resp.Resources == "application,search,account"
                select resp;

            // SingleOrDefault gives null when no response comes back and throws when more than one
            // does. The loop below reads RateLimits from the result directly.
            var helpResponse = twitterResponse.SingleOrDefault();

            // Each dictionary key is a category name, and its list holds the resources inside that
            // category. Categories appear in the order the dictionary enumerates them.
            foreach (KeyValuePair<string, List<RateLimits>> list in helpResponse.RateLimits)
            {
                sb.AppendLine("--------------------------------------------------");
                // The leading newline inside the string, together with AppendLine, puts a blank
                // line between the dashes and the "Category: search" text.
                sb.AppendLine(string.Format("\nCategory: {0}", list.Key));
                sb.AppendLine("--------------------------------------------------");
                foreach (RateLimits limit in list.Value)
                {
                    sb.AppendLine("       Resource: " + limit.Resource);
                    // Gives lines such as "Remaining: 175  / 180": the calls still left in the
                    // current window, then the window's total.
                    sb.AppendLine("       Remaining: " + limit.Remaining + "  / " + limit.Limit);
                    sb.AppendLine();
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reports connection health as a string instead of throwing. It returns "ok" on success
        /// and otherwise the caught exception's message, so callers compare the result with "ok".
        /// </summary>
        public string CheckConnection()
        {
            try
            {
                // A minimal search is used as the probe: the fixed query text "test" with a count
                // of 1. Any response shows that authentication and the network path work.
                var tw = from tweet in _context.Search
                         where tweet.Type == SearchType.Search
                               && tweet.Query == "test"
                               && tweet.Count == 1
                         select tweet;

                // Single forces the deferred query to run. Each Search result is one response
                // object that holds its statuses, so this checks that exactly one response
                // arrived. Errors from the network, from authentication, or from an unexpected
                // count all end in the catch below.
                tw.Single();
                return "ok";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Runs one search and converts the response to XML in the format requested. A null, empty
        /// or whitespace-only query is rejected with "Invalid filter" before any request is made.
        /// twitterMaxCount is passed on as the Count filter without a range check.
        /// </summary>
        public XmlDocument TweetSearchToXml(string twitterSearch, int twitterMaxCount, XmlOutputFormat xmlOutputFormat)
        {
            Search searchResponse;
            XmlDocument result;
            if (!string.IsNullOrWhiteSpace(twitterSearch))
            {
                try
                {
                    // IncludeEntities is requested because the Atom and default builders write
                    // hashtag, media, URL and user mentions. ResultType.Mixed asks for both recent
                    // and popular tweets.
                    var tweets = from tweet in _context.Search
                                 where tweet.Type == SearchType.Search
                                       && tweet.Query == twitterSearch
                                       && tweet.IncludeEntities == true
                                       && tweet.Count == twitterMaxCount
                                       && tweet.ResultType == ResultType.Mixed
                                 select tweet;
                    // The query runs here. SingleOrDefault yields null if no response object comes
                    // back, and that value is passed on to the builder unchanged.
                    searchResponse = tweets.SingleOrDefault();
                    result = StatusTweets2Xml(searchResponse, xmlOutputFormat);
                }
                catch (TwitterQueryException ex)
                {
                    // Only TwitterQueryException is translated, and only its message is carried
                    // over, with no inner exception. Other exceptions, including those thrown
                    // while building the XML, propagate unchanged.
                    throw new ApplicationException("There was an error processing Twitter-search: " + ex.Message);
                }
            }
            else
                throw new ApplicationException("Invalid filter");

            return result;
        }

        /// <summary>
        /// Selects a builder by format: Default gives the JSON-shaped tree, Rss gives an RSS
        /// channel and Atom gives an Atom feed. Any other value, such as an integer cast to the
        /// enum, throws ArgumentOutOfRangeException with the value's name as its message.
        /// </summary>
        private static XmlDocument StatusTweets2Xml(Search search, XmlOutputFormat xmlOutputFormat)
        {
            switch (xmlOutputFormat)
            {
                case XmlOutputFormat.Default:
                    return CreateXmlFromJson(search);
                case XmlOutputFormat.Rss:
                    return CreateXmlFromRss(search);
                case XmlOutputFormat.Atom:
                    return CreateXmlFromAtom(search);
                default:
                    throw new ArgumentOutOfRangeException("xmlOutputFormat", xmlOutputFormat.ToString());
            }
        }

        /// <summary>
        /// The complexity warning is suppressed for this long method. It builds a root feed element
        /// with namespace declarations, feed-level id, links, title and updated elements, and then
        /// one entry per status.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private static XmlDocument CreateXmlFromAtom(Search search)
        {
            var doc = new XmlDocument();
            // An empty standalone argument leaves the standalone attribute out of the XML
            // declaration.
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", String.Empty));
            XmlNode feed = doc.AppendChild(doc.CreateElement("feed"));

            //Add Attributes
            XmlAttribute feedAttribute = feed.Attributes.Append(doc.CreateAttribute("xml:lang"));
            feedAttribute.Value = "en-US";

            // An attribute with prefix xmlns in the reserved xmlns namespace declares a prefix.
            // Elements created later with the same namespace URI, such as twitter:geo and
            // georss:point, take that declared prefix.
            feedAttribute = feed.Attributes.Append(doc.CreateAttribute("xmlns", "georss", "http://www.w3.org/2000/xmlns/"));
            feedAttribute.Value = "http://www.georss.org/georss";

            feedAttribute = feed.Attributes.Append(doc.CreateAttribute("xmlns", "twitter", "http://www.w3.org/2000/xmlns/"));
            feedAttribute.Value = "http://api.twitter.com/";

            feedAttribute = feed.Attributes.Append(doc.CreateAttribute("xmlns"));
            feedAttribute.Value = "http://www.w3.org/2005/Atom";

            feedAttribute = feed.Attributes.Append(doc.CreateAttribute("xmlns", "openSearch", "http://www.w3.org/2000/xmlns/"));
            feedAttribute.Value = "http://a9.com/-/spec/opensearch/1.1/";

            feedAttribute = feed.Attributes.Append(doc.CreateAttribute("xmlns", "google", "http://www.w3.org/2000/xmlns/"));
            feedAttribute.Value = "http://base.google.com/ns/1.0";

            XmlNode xmlIdNode = feed.AppendChild(doc.CreateElement("id"));
            // The feed id is a tag URI ending in the query text. A null query leaves the suffix
            // empty.
            xmlIdNode.InnerText = "tag:search.twitter.com,2005:search/" + (search.Query ?? "");

            XmlNode link = feed.AppendChild(doc.CreateElement("link"));
            XmlAttribute linkAttribute = link.Attributes.Append(doc.CreateAttribute("rel"));
            linkAttribute.InnerText = "alternate";
            linkAttribute = link.Attributes.Append(doc.CreateAttribute("href"));
            // The href is filled only when the response carries SearchMetaData. Otherwise the
            // attribute is still written, with an empty value, and the same rule applies to the
            // self, search and refresh links below.
            linkAttribute.InnerText = (search.SearchMetaData != null) ? ("http://search.twitter.com/search?q=" + search.Query ?? "") : "";
            linkAttribute = link.Attributes.Append(doc.CreateAttribute("type"));
            linkAttribute.InnerText = "text/html";

            XmlNode link2 = feed.AppendChild(doc.CreateElement("link"));
            XmlAttribute linkAttribute2 = link2.Attributes.Append(doc.CreateAttribute("rel"));
            linkAttribute2.InnerText = "self";
            linkAttribute2 = link2.Attributes.Append(doc.CreateAttribute("href"));
            linkAttribute2.InnerText = (search.SearchMetaData != null) ? ("http://search.twitter.com/search.atom?q=" + search.Query ?? "") : "";
            linkAttribute2 = link2.Attributes.Append(doc.CreateAttribute("type"));
            linkAttribute2.InnerText = "application/atom+xml";

            XmlNode title = feed.AppendChild(doc.CreateElement("title"));
            title.InnerText = (search.Query ?? "") + " - Twitter Search";

            XmlNode link3 = feed.AppendChild(doc.CreateElement("link"));
            XmlAttribute linkAttribute3 = link3.Attributes.Append(doc.CreateAttribute("rel"));
            linkAttribute3.InnerText = "search";
            linkAttribute3 = link3.Attributes.Append(doc.CreateAttribute("href"));
            linkAttribute3.InnerText = (search.SearchMetaData == null) ? "" : "http://twitter.com/opensearch.xml";
            linkAttribute3 = link3.Attributes.Append(doc.CreateAttribute("type"));
            linkAttribute3.InnerText = "application/opensearchdescription+xml";


            XmlNode link4 = feed.AppendChild(doc.CreateElement("link"));
            XmlAttribute linkAttribute4 = link4.Attributes.Append(doc.CreateAttribute("rel"));
            linkAttribute4.InnerText = "refresh";
            linkAttribute4 = link4.Attributes.Append(doc.CreateAttribute("href"));
            // The refresh link is the Atom search base followed by the metadata's RefreshUrl,
            // which is used as a ready query string.
            linkAttribute4.InnerText = (search.SearchMetaData != null) ? ("http://search.twitter.com/search.atom" + search.SearchMetaData.RefreshUrl ?? "") : "";
            linkAttribute4 = link4.Attributes.Append(doc.CreateAttribute("type"));
            linkAttribute4.InnerText = "application/atom+xml";

            XmlNode updated = feed.AppendChild(doc.CreateElement("updated"));
            // The feed's updated value comes from the first status in the order the search
            // returned them, and is empty when there are none. CreatedAt is printed as stored,
            // with T and Z copied literally, for example "2012-01-13T11:08:59Z".
            updated.InnerText = (search.Statuses == null || search.Statuses.Count == 0) ? "" : search.Statuses[0].CreatedAt.ToString("yyyy-MM-ddTHH:mm:ssZ");
            // A null status list yields a feed with header elements and no entries.
            if (search.Statuses != null)
                foreach (var status in search.Statuses)
                {
                    XmlNode entry = feed.AppendChild(doc.CreateElement("entry"));

                    XmlNode entryId = entry.AppendChild(doc.CreateElement("id"));
                    // The entry id is a tag URI ending in the status id.
                    entryId.InnerText = "tag:search.twitter.com,2005:" + status.StatusID ?? "";

                    XmlNode entryPublished = entry.AppendChild(doc.CreateElement("published"));
                    entryPublished.InnerText = status.CreatedAt.ToString("yyyy-MM-ddTHH:mm:ssZ");

                    XmlNode entryLink = entry.AppendChild(doc.CreateElement("link"));
                    XmlAttribute entryLinkAttribute = entryLink.Attributes.Append(doc.CreateAttribute("rel"));
                    entryLinkAttribute.InnerText = "alternate";
                    entryLinkAttribute = entryLink.Attributes.Append(doc.CreateAttribute("href"));
                    // The status permalink joins the author's screen name and the status id. With
                    // no user, the screen-name segment is empty.
                    entryLinkAttribute.InnerText = "http://twitter.com/" + (status.User == null ? "" : status.User.Identifier.ScreenName) + "/statuses/" + status.StatusID ?? "";
                    entryLinkAttribute = entryLink.Attributes.Append(doc.CreateAttribute("type"));
                    entryLinkAttribute.InnerText = "text/html";

                    XmlNode entryTitle = entry.AppendChild(doc.CreateElement("title"));
                    entryTitle.InnerText = status.Text ?? "";

                    XmlNode entryUpdated = entry.AppendChild(doc.CreateElement("updated"));
                    entryUpdated.InnerText = status.CreatedAt.ToString("yyyy-MM-ddTHH:mm:ssZ");

                    XmlNode entryProfImage = entry.AppendChild(doc.CreateElement("link"));
                    XmlAttribute entryProfImageAttribute = entryProfImage.Attributes.Append(doc.CreateAttribute("rel"));
                    entryProfImageAttribute.InnerText = "image";
                    entryProfImageAttribute = entryProfImage.Attributes.Append(doc.CreateAttribute("href"));
                    entryProfImageAttribute.InnerText = (status.User == null) ? "" : (status.User.ProfileImageUrl ?? "");
                    entryProfImageAttribute = entryProfImage.Attributes.Append(doc.CreateAttribute("type"));
                    entryProfImageAttribute.InnerText = "image/png";

                    // The entities element is always written. Its four groups appear only when
                    // Entities is non-null, and a group with a null list stays as an empty
                    // element.
                    XmlNode entryEntities = entry.AppendChild(doc.CreateElement("entities"));
                    if (status.Entities != null)
                    {
                        XmlNode hashtag_mentions = entryEntities.AppendChild(doc.CreateElement("hashtag_mentions"));
                        if (status.Entities.HashTagMentions != null)
                            foreach (var hashtag in status.Entities.HashTagMentions)
                            {
                                XmlNode hashtag_mention = hashtag_mentions.AppendChild(doc.CreateElement("hashtag_mention"));
                                hashtag_mention.InnerText = hashtag.Tag ?? "";
                            }

                        XmlNode media_mentions = entryEntities.AppendChild(doc.CreateElement("media_mentions"));
                        if (status.Entities.MediaMentions != null)
                            foreach (var media in status.Entities.MediaMentions)
                            {
                                XmlNode media_mention = media_mentions.AppendChild(doc.CreateElement("media_mention"));
                                // Each media mention is written as attributes only: its numeric
                                // id, its plain and https URLs, and its media type.
                                XmlAttribute media_mentionAttribute = media_mention.Attributes.Append(doc.CreateAttribute("id"));
                                media_mentionAttribute.InnerText = media.ID.ToString();
                                media_mentionAttribute = media_mention.Attributes.Append(doc.CreateAttribute("url"));
                                media_mentionAttribute.InnerText = media.MediaUrl ?? "";
                                media_mentionAttribute = media_mention.Attributes.Append(doc.CreateAttribute("url_https"));
                                media_mentionAttribute.InnerText = media.MediaUrlHttps ?? "";
                                media_mentionAttribute = media_mention.Attributes.Append(doc.CreateAttribute("type"));
                                media_mentionAttribute.InnerText = media.Type ?? "";
                            }

                        XmlNode url_mentions = entryEntities.AppendChild(doc.CreateElement("url_mentions"));
                        if (status.Entities.UrlMentions != null)
                            foreach (var url in status.Entities.UrlMentions)
                            {
                                XmlNode url_mention = url_mentions.AppendChild(doc.CreateElement("url_mention"));
                                // The attribute names Url and ExpandedUrl start with capitals,
                                // unlike display_url. The default builder writes the same names,
                                // so the two outputs match.
                                XmlAttribute url_mentionAttribute = url_mention.Attributes.Append(doc.CreateAttribute("display_url"));
                                url_mentionAttribute.InnerText = url.DisplayUrl ?? "";
                                url_mentionAttribute = url_mention.Attributes.Append(doc.CreateAttribute("Url"));
                                url_mentionAttribute.InnerText = url.Url ?? "";
                                url_mentionAttribute = url_mention.Attributes.Append(doc.CreateAttribute("ExpandedUrl"));
                                url_mentionAttribute.InnerText = url.ExpandedUrl ?? "";
                            }

                        XmlNode user_mentions = entryEntities.AppendChild(doc.CreateElement("user_mentions"));
                        if (status.Entities.UserMentions != null)
                            foreach (var user in status.Entities.UserMentions)
                            {
                                XmlNode user_mention = user_mentions.AppendChild(doc.CreateElement("user_mention"));
                                XmlAttribute user_mentionAttribute = user_mention.Attributes.Append(doc.CreateAttribute("id"));
                                user_mentionAttribute.InnerText = user.Id.ToString();
                                user_mentionAttribute = user_mention.Attributes.Append(doc.CreateAttribute("name"));
                                user_mentionAttribute.InnerText = user.Name ?? "";
                                user_mentionAttribute = user_mention.Attributes.Append(doc.CreateAttribute("screen_name"));
                                user_mentionAttribute.InnerText = user.ScreenName ?? "";
                            }
                    }

                    // The geo point is written as "latitude longitude", each with six decimals,
                    // for example "19.432608 -99.133209". Without coordinates the text is
                    // "0.000000 0.000000", so the element is always present.
                    XmlNode twitter_geo = entry.AppendChild(doc.CreateElement("twitter:geo", "http://api.twitter.com/"));
                    XmlNode twitter_geo_point = twitter_geo.AppendChild(doc.CreateElement("georss:point", "http://www.georss.org/georss"));
                    twitter_geo_point.InnerText = (status.Coordinates == null) ? "0.000000 0.000000" : (status.Coordinates.Latitude.ToString("0.000000") + " " + status.Coordinates.Longitude.ToString("0.000000"));

                    XmlNode twitter_metadata = entry.AppendChild(doc.CreateElement("twitter:metadata", "http://api.twitter.com/"));
                    XmlNode twitter_metadata_result_type = twitter_metadata.AppendChild(doc.CreateElement("twitter:result_type", "http://api.twitter.com/"));
                    // The result type is a search-level value, so every entry repeats the same
                    // text, for example the Mixed type requested in TweetSearchToXml.
                    twitter_metadata_result_type.InnerText = search.ResultType.ToString();

                    // The anchor has a fixed href, and the status Source is set as InnerText. Any
                    // markup in Source is therefore escaped instead of becoming child nodes.
                    XmlNode source = entry.AppendChild(doc.CreateElement("twitter:source", "http://api.twitter.com/"));
                    XmlNode sourceLink = source.AppendChild(doc.CreateElement("a"));
                    XmlAttribute sourceLinkAttribute = sourceLink.Attributes.Append(doc.CreateAttribute("href"));
                    sourceLinkAttribute.InnerText = "http://twitter.com/";
                    sourceLink.InnerText = status.Source ?? "";

                    XmlNode twitterlang = entry.AppendChild(doc.CreateElement("twitter:lang", "http://api.twitter.com/"));
                    // The entry language comes from the author's profile language, not from the
                    // tweet. It is empty when there is no user.
                    twitterlang.InnerText = (status.User == null) ? "" : (status.User.LangResponse ?? "");

                    XmlNode author = entry.AppendChild(doc.CreateElement("author"));
                    // The trailing ?? also covers an Identifier whose ScreenName is null, so
                    // username is never null when it is concatenated below.
                    string username = ((status.User == null || status.User.Identifier == null) ? "" : status.User.Identifier.ScreenName) ?? "";
                    string loginname = (status.User == null) ? "" : (status.User.Name ?? "");

                    XmlNode authorName = author.AppendChild(doc.CreateElement("name"));
                    // Gives names such as "someuser (Some User)". When the user is missing, this
                    // falls back to " ()".
                    authorName.InnerText = username + " (" + loginname + ")";
                    XmlNode authorUri = author.AppendChild(doc.CreateElement("uri"));
                    // The author uri is the profile address for the screen name. An empty username
                    // leaves just the site root.
                    authorUri.InnerText = "http://twitter.com/" + username;
                }

            return doc;
        }

        /// <summary>
        /// Builds an RSS 2.0 document: an rss root with namespace prefixes, one channel with title,
        /// description, link, refresh URL and publication date, and then one item per status
        /// carrying author, image and result-type metadata.
        /// </summary>
        private static XmlDocument CreateXmlFromRss(Search search)
        {
            var doc = new XmlDocument();

            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", String.Empty));
            XmlNode rss = doc.AppendChild(doc.CreateElement("rss"));

            //Add Attributes
            XmlAttribute rssAttribute = rss.Attributes.Append(doc.CreateAttribute("xmlns", "twitter", "http://www.w3.org/2000/xmlns/"));
            rssAttribute.Value = "http://api.twitter.com/";

            rssAttribute = rss.Attributes.Append(doc.CreateAttribute("xmlns", "media", "http://www.w3.org/2000/xmlns/"));
            rssAttribute.Value = "http://search.yahoo.com/mrss";

            rssAttribute = rss.Attributes.Append(doc.CreateAttribute("xmlns", "opensearch", "http://www.w3.org/2000/xmlns/"));
            rssAttribute.Value = "http://a9.com/-/spec/opensearch/1.1/";

            rssAttribute = rss.Attributes.Append(doc.CreateAttribute("xmlns", "google", "http://www.w3.org/2000/xmlns/"));
            rssAttribute.Value = "http://base.google.com/ns/1.0";

            // The version attribute is set through InnerText, which for an attribute sets the same
            // value as Value.
            rssAttribute = rss.Attributes.Append(doc.CreateAttribute("version"));
            rssAttribute.InnerText = "2.0";

            XmlNode channel = rss.AppendChild(doc.CreateElement("channel"));

            XmlNode title = channel.AppendChild(doc.CreateElement("title"));
            title.InnerText = (search.Query ?? "") + " - Twitter Search";

            XmlNode description = channel.AppendChild(doc.CreateElement("description"));
            // Description and title carry the same "query - Twitter Search" text.
            description.InnerText = (search.Query ?? "") + " - Twitter Search";

            XmlNode link = channel.AppendChild(doc.CreateElement("link"));
            // This link takes the query echoed back in SearchMetaData rather than search.Query, so
            // it reflects what the service reports.
            link.InnerText = (search.SearchMetaData != null) ? ("http://search.twitter.com/search?q=" + search.SearchMetaData.Query ?? "") : "";

            XmlNode refresh_url = channel.AppendChild(doc.CreateElement("twitter:refresh_url", "http://api.twitter.com/"));
            // The refresh URL is the RSS search base followed by the metadata's RefreshUrl, and is
            // empty when metadata is absent.
            refresh_url.InnerText = (search.SearchMetaData != null) ? ("http://search.twitter.com/search.rss" + search.SearchMetaData.RefreshUrl ?? "") : "";

            XmlNode pubDate = channel.AppendChild(doc.CreateElement("pubDate"));
            // The channel date is the time of generation, not of any tweet. The "r" pattern
            // gives the culture-independent RFC 1123 layout.
            pubDate.InnerText = DateTime.UtcNow.ToString("r");

            // The loop reads Statuses with no null check, so it expects the response to carry a
            // status list.
            foreach (var status in search.Statuses)
            {
                XmlNode item = channel.AppendChild(doc.CreateElement("item"));

                XmlNode itemTitle = item.AppendChild(doc.CreateElement("title"));
                itemTitle.InnerText = status.Text ?? "";

                // The permalink is built only when the user, identifier, screen name and status id
                // are all present, and is otherwise an empty string. Example: screen name
                // "someuser" and id "123" give ".../someuser/statuses/123".
                string link2 = (status.User == null || status.User.Identifier == null || status.User.Identifier.ScreenName == null || status.StatusID == null) ? "" :
                               ("http://twitter.com/" + status.User.Identifier.ScreenName + "/statuses/" + status.StatusID);

                XmlNode itemLink = item.AppendChild(doc.CreateElement("link"));
                itemLink.InnerText = link2;

                XmlNode itemDescription = item.AppendChild(doc.CreateElement("description"));
                itemDescription.InnerText = status.Text ?? "";

                XmlNode itemPubDate = item.AppendChild(doc.CreateElement("pubDate"));
                // Converted to UTC, then printed with the culture-independent "r" pattern, like the
                // channel date.
                itemPubDate.InnerText = status.CreatedAt.ToUniversalTime().ToString("r");

                XmlNode itemGuid = item.AppendChild(doc.CreateElement("guid"));
                // The permalink doubles as the item guid, so items without a permalink share an
                // empty guid.
                itemGuid.InnerText = link2;

                string username = ((status.User == null || status.User.Identifier == null) ? "" : status.User.Identifier.ScreenName) ?? "";
                string loginname = (status.User == null) ? "" : (status.User.Name ?? "");

                XmlNode itemAuthor = item.AppendChild(doc.CreateElement("author"));
                itemAuthor.InnerText = username + "@twitter.com (" + loginname + ")";
                var profImage = (status.User == null) ? "" : (status.User.ProfileImageUrl ?? "");
                // The author's profile image is attached as media content with a fixed 48 by 48
                // size and a fixed image/jpg type, whatever the real image is. The same URL is
                // repeated in an image_link element just below.
                XmlNode mediacontent = item.AppendChild(doc.CreateElement("media:content", "http://search.yahoo.com/mrss"));
                XmlAttribute mediacontentAttribyte = mediacontent.Attributes.Append(doc.CreateAttribute("url"));
                mediacontentAttribyte.InnerText = profImage;
                mediacontentAttribyte = mediacontent.Attributes.Append(doc.CreateAttribute("width"));
                mediacontentAttribyte.InnerText = "48";
                mediacontentAttribyte = mediacontent.Attributes.Append(doc.CreateAttribute("height"));
                mediacontentAttribyte.InnerText = "48";
                mediacontentAttribyte = mediacontent.Attributes.Append(doc.CreateAttribute("type"));
                mediacontentAttribyte.InnerText = "image/jpg";

                mediacontent = item.AppendChild(doc.CreateElement("google:image_link", "http://base.google.com/ns/1.0"));
                mediacontent.InnerText = profImage;

                // Each item repeats the search-level result type, as the Atom entries do.
                XmlNode item_twitter_metadata = item.AppendChild(doc.CreateElement("twitter:metadata", "http://api.twitter.com/"));
                XmlNode item_twitter_metadata_result_type = item_twitter_metadata.AppendChild(doc.CreateElement("twitter:result_type", "http://api.twitter.com/"));
                item_twitter_metadata_result_type.InnerText = search.ResultType.ToString();
            }
            return doc;
        }

        /// <summary>
        /// Builds a flat tree: a feed root with one result element per status, with element names
        /// that mirror the search JSON fields. Missing sub-objects give empty elements or empty
        /// attributes instead of omitted ones, so the shape stays fixed. The loop reads Statuses
        /// without a null check.
        /// </summary>
        private static XmlDocument CreateXmlFromJson(Search search)
        {
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", String.Empty));
            var json = doc.AppendChild(doc.CreateElement("feed"));

            foreach (var status in search.Statuses)
            {
                var results = json.AppendChild(doc.CreateElement("result"));

                var created_at = results.AppendChild(doc.CreateElement("created_at"));
                // Converted to UTC first, and then formatted with en-US culture so the day and
                // month names are English whatever the server culture is. The "+0000" offset is
                // literal text, which is correct only because of the conversion.
                created_at.InnerText = status.CreatedAt.ToUniversalTime().ToString("ddd MMM dd HH:mm:ss '+0000' yyyy", new System.Globalization.CultureInfo("en-US")); // 'Fri Jan 13 11:08:59 +0000 2012'

                var from_user = results.AppendChild(doc.CreateElement("from_user"));
                from_user.InnerText = status.User != null ? (status.User.Identifier.ScreenName ?? "") : "";

                var from_user_id = results.AppendChild(doc.CreateElement("from_user_id"));
                // from_user_id takes Identifier.ID and from_user_id_str takes Identifier.UserID.
                // Both are empty when there is no user or identifier.
                from_user_id.InnerText = ((status.User != null) && (status.User.Identifier != null)) ? (status.User.Identifier.ID ?? "") : "";

                var from_user_id_str = results.AppendChild(doc.CreateElement("from_user_id_str"));
                from_user_id_str.InnerText = ((status.User != null) && (status.User.Identifier != null)) ? (status.User.Identifier.UserID ?? "") : "";

                var from_user_name = results.AppendChild(doc.CreateElement("from_user_name"));
                from_user_name.InnerText = status.User != null ? (status.User.Name ?? "") : "";

                // The coordinates element holds latitude and longitude attributes, and the
                // coordinate Type sits on geo itself. The numbers use default ToString, so the
                // decimal separator follows the current culture.
                var geo = results.AppendChild(doc.CreateElement("geo"));
                var coordinates = geo.AppendChild(doc.CreateElement("coordinates"));
                var latitude = coordinates.Attributes.Append(doc.CreateAttribute("latitude"));
                latitude.InnerText = (status.Coordinates != null) ? status.Coordinates.Latitude.ToString() : "";
                var longitude = coordinates.Attributes.Append(doc.CreateAttribute("longitude"));
                longitude.InnerText = (status.Coordinates != null) ? status.Coordinates.Longitude.ToString() : "";
                var geotype = geo.Attributes.Append(doc.CreateAttribute("Type"));
                geotype.InnerText = (status.Coordinates != null) ? (status.Coordinates.Type ?? "") : "";

                var id = results.AppendChild(doc.CreateElement("id"));
                // id takes the status ID and id_str takes the StatusID, mirroring the JSON pair.
                id.InnerText = status.ID ?? "";

                var id_str = results.AppendChild(doc.CreateElement("id_str"));
                id_str.InnerText = status.StatusID ?? "";

                var metadata = results.AppendChild(doc.CreateElement("metadata"));
                var result_type = metadata.AppendChild(doc.CreateElement("result_type"));
                result_type.InnerText = search.ResultType.ToString();

                // The user element is always written, but its content appears only when a user is
                // present. Most values are attributes, while the https image URL is a child
                // element.
                var user = results.AppendChild(doc.CreateElement("user"));
                if (status.User != null)
                {
                    var userName = user.Attributes.Append(doc.CreateAttribute("name"));
                    userName.InnerText = status.User.Name ?? "";
                    var userImage = user.Attributes.Append(doc.CreateAttribute("profile_image_url"));
                    userImage.InnerText = status.User.ProfileImageUrl ?? "";
                    var user_profile_image_url_https = user.AppendChild(doc.CreateElement("profile_image_url_https"));
                    user_profile_image_url_https.InnerText = status.User.ProfileImageUrlHttps ?? "";
                    var user_followers_count = user.Attributes.Append(doc.CreateAttribute("followers_count"));
                    user_followers_count.InnerText = status.User.FollowersCount.ToString();
                    var user_screen_name = user.Attributes.Append(doc.CreateAttribute("screen_name"));
                    user_screen_name.InnerText = status.User.Identifier.ScreenName ?? "";
                    var user_default_profile_image = user.Attributes.Append(doc.CreateAttribute("default_profile_image"));
                    // Boolean values are written with ToString, which gives "True" or "False".
                    user_default_profile_image.InnerText = status.User.DefaultProfileImage.ToString();
                }
                var sourceText = results.AppendChild(doc.CreateElement("Source"));
                sourceText.InnerText = status.Source ?? "";
                var text = results.AppendChild(doc.CreateElement("text"));
                text.InnerText = status.Text ?? "";
                var to_user = results.AppendChild(doc.CreateElement("to_user"));
                // The three reply fields stay empty for tweets that are not replies.
                to_user.InnerText = status.InReplyToScreenName ?? "";
                var to_user_id = results.AppendChild(doc.CreateElement("to_user_id"));
                to_user_id.InnerText = status.InReplyToUserID ?? "";
                var in_reply_to_status_id = results.AppendChild(doc.CreateElement("in_reply_to_status_id"));
                in_reply_to_status_id.InnerText = status.InReplyToStatusID ?? "";
                // Entities use the same element and attribute names as the Atom builder, so both
                // outputs can be read the same way.
                var entities = results.AppendChild(doc.CreateElement("entities"));
                if (status.Entities != null)
                {
                    var hashtag_mentions = entities.AppendChild(doc.CreateElement("hashtag_mentions"));
                    if (status.Entities.HashTagMentions != null)
                        foreach (var parent in status.Entities.HashTagMentions)
                        {
                            var mention = hashtag_mentions.AppendChild(doc.CreateElement("hashtag_mention"));
                            mention.InnerText = parent.Tag ?? "";
                        }

                    var media_mentions = entities.AppendChild(doc.CreateElement("media_mentions"));
                    if (status.Entities.MediaMentions != null)
                        foreach (var parent in status.Entities.MediaMentions)
                        {
                            var media_mention = media_mentions.AppendChild(doc.CreateElement("media_mention"));
                            var id0 = media_mention.Attributes.Append(doc.CreateAttribute("id"));
                            id0.InnerText = parent.ID.ToString();
                            var url = media_mention.Attributes.Append(doc.CreateAttribute("url"));
                            url.InnerText = parent.MediaUrl ?? "";
                            var url_https = media_mention.Attributes.Append(doc.CreateAttribute("url_https"));
                            url_https.InnerText = parent.MediaUrlHttps ?? "";
                            var media_type = media_mention.Attributes.Append(doc.CreateAttribute("type"));
                            media_type.InnerText = parent.Type ?? "";
                        }

                    var url_mentions = entities.AppendChild(doc.CreateElement("url_mentions"));
                    if (status.Entities.UrlMentions != null)
                        foreach (var parent in status.Entities.UrlMentions)
                        {
                            var url = url_mentions.AppendChild(doc.CreateElement("url_mention"));
                            var url0 = url.Attributes.Append(doc.CreateAttribute("display_url"));
                            url0.InnerText = parent.DisplayUrl ?? "";
                            var url1 = url.Attributes.Append(doc.CreateAttribute("Url"));
                            url1.InnerText = parent.Url ?? "";
                            var url2 = url.Attributes.Append(doc.CreateAttribute("ExpandedUrl"));
                            url2.InnerText = parent.ExpandedUrl ?? "";
                        }

                    var user_mentions = entities.AppendChild(doc.CreateElement("user_mentions"));
                    if (status.Entities.UserMentions != null)
                        foreach (var parent in status.Entities.UserMentions)
                        {
                            var user_mention = user_mentions.AppendChild(doc.CreateElement("user_mention"));
                            var id0 = user_mention.Attributes.Append(doc.CreateAttribute("id"));
                            id0.InnerText = parent.Id.ToString();
                            var name = user_mention.Attributes.Append(doc.CreateAttribute("name"));
                            name.InnerText = parent.Name ?? "";
                            var screen_name = user_mention.Attributes.Append(doc.CreateAttribute("screen_name"));
                            screen_name.InnerText = parent.ScreenName ?? "";
                        }
                }
                // The annotation element is always written. Each key in its Attributes and
                // Elements dictionaries becomes an attribute name through CreateAttribute, so
                // every key must be a valid XML name. Both dictionaries become attributes, not
                // child elements.
                var annotation = results.AppendChild(doc.CreateElement("annotation"));
                if (status.Annotation != null)
                {
                    var annotation_type = annotation.Attributes.Append(doc.CreateAttribute("type"));
                    annotation_type.InnerText = status.Annotation.Type ?? "";
                    var annotation_attributes = annotation.AppendChild(doc.CreateElement("attributes"));
                    if (status.Annotation.Attributes != null)
                        foreach (var pair in status.Annotation.Attributes)
                        {
                            var attribute = annotation_attributes.Attributes.Append(doc.CreateAttribute(pair.Key));
                            attribute.InnerText = pair.Value ?? "";
                        }
                    var annotation_elements = annotation.AppendChild(doc.CreateElement("elements"));
                    if (status.Annotation.Elements != null)
                        foreach (var pair in status.Annotation.Elements)
                        {
                            var element = annotation_elements.Attributes.Append(doc.CreateAttribute(pair.Key));
                            element.InnerText = pair.Value ?? "";
                        }
                }
                // The place element is always written, with country, code, names and url
                // attributes only when a place exists.
                var place = results.AppendChild(doc.CreateElement("place"));
                if (status.Place != null)
                {
                    var placeCountry = place.Attributes.Append(doc.CreateAttribute("country"));
                    placeCountry.InnerText = status.Place.Country ?? "";
                    var placeCountryCode = place.Attributes.Append(doc.CreateAttribute("countryCode"));
                    placeCountryCode.InnerText = status.Place.CountryCode ?? "";
                    var placeFullName = place.Attributes.Append(doc.CreateAttribute("fullName"));
                    placeFullName.InnerText = status.Place.FullName ?? "";
                    var placeName = place.Attributes.Append(doc.CreateAttribute("name"));
                    placeName.InnerText = status.Place.Name ?? "";
                    var placeUrl = place.Attributes.Append(doc.CreateAttribute("url"));
                    placeUrl.InnerText = status.Place.Url ?? "";
                }
                var possibly_sensitive = results.AppendChild(doc.CreateElement("possibly_sensitive"));
                // Written with ToString, so the boolean gives "True" or "False" and the retweet
                // count gives a plain integer.
                possibly_sensitive.InnerText = status.PossiblySensitive.ToString();
                var retweet_count = results.AppendChild(doc.CreateElement("retweet_count"));
                retweet_count.InnerText = status.RetweetCount.ToString();

                var current_user_retweet = results.AppendChild(doc.CreateElement("current_user_retweet"));
                // Written with ToString whatever the property's type is, so its text follows that
                // type's own formatting.
                current_user_retweet.InnerText = status.CurrentUserRetweet.ToString();
            }
            return doc;
        }
    }
}
