// Stand-in for the LinqToTwitter library, which is not served (see README.md beside this file).
// The entity types that CalvoMex.Context reads, filled from the v1.1 JSON the API server sends.
// Only the members the callers use are here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace LinqToTwitter
{
    public enum SearchType
    {
        Search
    }

    public enum ResultType
    {
        Mixed
    }

    public enum TweetMode
    {
        Extended
    }

    public enum HelpType
    {
        RateLimits
    }

    /// <summary>
    /// A search/tweets query and its answer. The input members (Type, Query, Count, IncludeEntities,
    /// ResultType, TweetMode) hold the values the query asked for.
    /// </summary>
    public class Search
    {
        public SearchType Type { get; set; }
        public string Query { get; set; }
        public int Count { get; set; }
        public bool IncludeEntities { get; set; }
        public ResultType ResultType { get; set; }
        public TweetMode TweetMode { get; set; }
        public SearchMetaData SearchMetaData { get; set; }
        public List<Status> Statuses { get; set; }

        internal static Search FromJson(JObject json)
        {
            var search = new Search();
            var statuses = json["statuses"] as JArray;
            search.Statuses = statuses == null ? new List<Status>() : statuses.OfType<JObject>().Select(Status.FromJson).ToList();
            var meta = json["search_metadata"] as JObject;
            if (meta != null)
                search.SearchMetaData = new SearchMetaData
                {
                    Query = (string)meta["query"],
                    RefreshUrl = (string)meta["refresh_url"],
                };
            return search;
        }
    }

    public class SearchMetaData
    {
        public string Query { get; set; }
        public string RefreshUrl { get; set; }
    }

    public class Status
    {
        public ulong StatusID { get; set; }
        public DateTime CreatedAt { get; set; }
        public User User { get; set; }
        public string Text { get; set; }
        public string FullText { get; set; }
        public string Source { get; set; }
        public Entities Entities { get; set; }
        public Entities ExtendedEntities { get; set; }
        public Coordinate Coordinates { get; set; }
        public Annotation Annotation { get; set; }
        public Place Place { get; set; }
        public bool PossiblySensitive { get; set; }
        public int RetweetCount { get; set; }
        public ulong CurrentUserRetweet { get; set; }
        public string InReplyToScreenName { get; set; }
        public ulong InReplyToUserID { get; set; }
        public ulong InReplyToStatusID { get; set; }

        internal static Status FromJson(JObject json)
        {
            var status = new Status
            {
                StatusID = Json.ULong(json["id"]),
                CreatedAt = Json.Date(json["created_at"]),
                Text = (string)json["text"],
                FullText = (string)json["full_text"],
                Source = (string)json["source"],
                PossiblySensitive = Json.Bool(json["possibly_sensitive"]),
                RetweetCount = (int)Json.ULong(json["retweet_count"]),
                InReplyToScreenName = (string)json["in_reply_to_screen_name"],
                InReplyToUserID = Json.ULong(json["in_reply_to_user_id"]),
                InReplyToStatusID = Json.ULong(json["in_reply_to_status_id"]),
                User = json["user"] is JObject user ? User.FromJson(user) : null,
                Entities = json["entities"] is JObject entities ? Entities.FromJson(entities) : null,
                ExtendedEntities = json["extended_entities"] is JObject extended ? Entities.FromJson(extended) : null,
                Place = json["place"] is JObject place ? Place.FromJson(place) : null,
                Annotation = json["annotation"] is JObject annotation ? Annotation.FromJson(annotation) : null,
            };
            if (json["current_user_retweet"] is JObject retweet)
                status.CurrentUserRetweet = Json.ULong(retweet["id"]);
            // GeoJSON order: [longitude, latitude]
            if (json["coordinates"] is JObject coordinates && coordinates["coordinates"] is JArray point && point.Count == 2)
                status.Coordinates = new Coordinate
                {
                    Type = (string)coordinates["type"],
                    Longitude = (double)point[0],
                    Latitude = (double)point[1],
                };
            return status;
        }
    }

    public class User
    {
        public string ScreenNameResponse { get; set; }
        public string UserIDResponse { get; set; }
        public string Name { get; set; }
        public string ProfileImageUrl { get; set; }
        public string ProfileImageUrlHttps { get; set; }
        public string LangResponse { get; set; }
        public int FollowersCount { get; set; }
        public bool DefaultProfileImage { get; set; }

        internal static User FromJson(JObject json)
        {
            return new User
            {
                ScreenNameResponse = (string)json["screen_name"],
                UserIDResponse = (string)json["id_str"] ?? (string)json["id"],
                Name = (string)json["name"],
                ProfileImageUrl = (string)json["profile_image_url"],
                ProfileImageUrlHttps = (string)json["profile_image_url_https"],
                LangResponse = (string)json["lang"],
                FollowersCount = (int)Json.ULong(json["followers_count"]),
                DefaultProfileImage = Json.Bool(json["default_profile_image"]),
            };
        }
    }

    public class Entities
    {
        public List<HashTagEntity> HashTagEntities { get; set; }
        public List<MediaEntity> MediaEntities { get; set; }
        public List<UrlEntity> UrlEntities { get; set; }
        public List<UserMentionEntity> UserMentionEntities { get; set; }

        internal static Entities FromJson(JObject json)
        {
            return new Entities
            {
                HashTagEntities = Json.List(json["hashtags"], e => new HashTagEntity
                {
                    Text = (string)e["text"],
                    Indices = e["indices"] is JArray indices ? indices.Select(i => (int)i).ToList() : null,
                }),
                MediaEntities = Json.List(json["media"], e => new MediaEntity
                {
                    ID = Json.ULong(e["id"]),
                    MediaUrl = (string)e["media_url"],
                    MediaUrlHttps = (string)e["media_url_https"],
                    Type = (string)e["type"],
                }),
                UrlEntities = Json.List(json["urls"], e => new UrlEntity
                {
                    Url = (string)e["url"],
                    DisplayUrl = (string)e["display_url"],
                    ExpandedUrl = (string)e["expanded_url"],
                }),
                UserMentionEntities = Json.List(json["user_mentions"], e => new UserMentionEntity
                {
                    Id = Json.ULong(e["id"]),
                    Name = (string)e["name"],
                    ScreenName = (string)e["screen_name"],
                }),
            };
        }
    }

    public class HashTagEntity
    {
        public string Text { get; set; }
        public List<int> Indices { get; set; }
    }

    public class MediaEntity
    {
        public ulong ID { get; set; }
        public string MediaUrl { get; set; }
        public string MediaUrlHttps { get; set; }
        public string Type { get; set; }
    }

    public class UrlEntity
    {
        public string Url { get; set; }
        public string DisplayUrl { get; set; }
        public string ExpandedUrl { get; set; }
    }

    public class UserMentionEntity
    {
        public ulong Id { get; set; }
        public string Name { get; set; }
        public string ScreenName { get; set; }
    }

    public class Coordinate
    {
        public string Type { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class Annotation
    {
        public string Type { get; set; }
        public Dictionary<string, string> Attributes { get; set; }
        public Dictionary<string, string> Elements { get; set; }

        internal static Annotation FromJson(JObject json)
        {
            return new Annotation
            {
                Type = (string)json["type"],
                Attributes = Json.Dictionary(json["attributes"]),
                Elements = Json.Dictionary(json["elements"]),
            };
        }
    }

    public class Place
    {
        public string Country { get; set; }
        public string CountryCode { get; set; }
        public string FullName { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }

        internal static Place FromJson(JObject json)
        {
            return new Place
            {
                Country = (string)json["country"],
                CountryCode = (string)json["country_code"],
                FullName = (string)json["full_name"],
                Name = (string)json["name"],
                Url = (string)json["url"],
            };
        }
    }

    /// <summary>
    /// A help query; for HelpType.RateLimits the categories asked for in Resources and their limits.
    /// </summary>
    public class Help
    {
        public HelpType Type { get; set; }
        public string Resources { get; set; }
        public Dictionary<string, List<RateLimits>> RateLimits { get; set; }

        internal static Help FromJson(JObject json)
        {
            var help = new Help { RateLimits = new Dictionary<string, List<RateLimits>>() };
            if (json["resources"] is JObject categories)
                foreach (var category in categories.Properties())
                    help.RateLimits[category.Name] = category.Value is JObject resources
                        ? resources.Properties().Select(r => new RateLimits
                        {
                            Resource = r.Name,
                            Limit = (int)Json.ULong(r.Value["limit"]),
                            Remaining = (int)Json.ULong(r.Value["remaining"]),
                        }).ToList()
                        : new List<RateLimits>();
            return help;
        }
    }

    public class RateLimits
    {
        public string Resource { get; set; }
        public int Limit { get; set; }
        public int Remaining { get; set; }
    }

    /// <summary>Reading of the JSON values the way Twitter writes them.</summary>
    internal static class Json
    {
        internal static ulong ULong(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
                return 0;
            return ulong.Parse(token.ToString(), CultureInfo.InvariantCulture);
        }

        internal static bool Bool(JToken token)
        {
            return token != null && token.Type == JTokenType.Boolean && (bool)token;
        }

        /// <summary>Twitter's created_at, e.g. "Wed Aug 27 13:08:45 +0000 2008".</summary>
        internal static DateTime Date(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
                return DateTime.MinValue;
            if (token.Type == JTokenType.Date)
                return ((DateTime)token).ToUniversalTime();
            return DateTime.ParseExact((string)token, "ddd MMM dd HH:mm:ss zzz yyyy", CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal);
        }

        internal static List<T> List<T>(JToken token, Func<JToken, T> read)
        {
            return token is JArray array ? array.Select(read).ToList() : null;
        }

        internal static Dictionary<string, string> Dictionary(JToken token)
        {
            return token is JObject json ? json.Properties().ToDictionary(p => p.Name, p => p.Value.ToString()) : null;
        }
    }
}
