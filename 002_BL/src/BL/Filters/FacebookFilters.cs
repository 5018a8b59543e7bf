using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;
using DTO.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BL.Filters
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class FacebookFilters
    {
        /// <summary>
        /// Asks the Facebook posts service (main configuration FacebookUrl) for the Graph API
        /// parameter of the filter, with the access token of the source's OAuth2 data, and writes
        /// the JSON answer as XML to the destination. Returns the target path.
        /// </summary>
        internal static string ApplyFilters(DTO.Transformation dtoTransformation, DTO.Source accessSource, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            DTO.Filter filter = dtoTransformation.Filters[0];
            string localCacheDir = Transformation.IsDestinationFolderDirectAccessible(dtoTransformation) ? dtoTransformation.DestinationDirectory : MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory).Value;

            string targetPath = Path.Combine(localCacheDir, dtoTransformation.FileName);

            ApplyFilterGraphApi(accessSource, filter, targetPath, token);

            targetPath = Transformation.MoveToDestinationFolder(dtoTransformation, targetPath, dtoTransformation.FileName);

            return targetPath;
        }

        /// <summary>
        /// The request is the FacebookUrl followed by the Graph API parameter, e.g.
        /// "…/getPosts/me?fields=id,name,posts.fields(story)". A refused request (expired token,
        /// unknown field) ends with the message of Facebook's error answer.
        /// </summary>
        private static void ApplyFilterGraphApi(DTO.Source source, DTO.Filter filter, string targetPath, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            var restApiData = new DTO.RestApiData
            {
                Url = MainConfiguration.GetByKeyAsEnum(MainConfigKey.FacebookUrl).Value + filter.GetPropertyByEnum(PropertyDefName.FacebookGraphParameter).PropertyValue
            };
            var oauth2Source = source as DTO.OAuth2Source;
            string accessToken = oauth2Source == null ? null : oauth2Source.OAuth2SourceData.Oauth2Data.AccessToken;
            DateTime lastModified = DateTime.MinValue;
            string answer;
            try
            {
                using (var webResponse = CommonIO.DoHttpWebRequest(restApiData, source.TimeoutSec, source.DtoProxy, source.DtoAuthentication, accessToken, ref lastModified))
                using (var reader = new StreamReader(webResponse.GetResponseStream()))
                {
                    answer = reader.ReadToEnd();
                }
            }
            catch (WebException wex) when (wex.Response != null)
            {
                // Facebook answers {"error":{"message":"…","type":"OAuthException","code":190,…}}
                using (var reader = new StreamReader(wex.Response.GetResponseStream()))
                {
                    answer = reader.ReadToEnd();
                }
                throw new ApplicationException("Facebook: " + ((string)JObject.Parse(answer).SelectToken("error.message") ?? answer), wex);
            }

            token.ThrowIfCancellationRequested();
            JToken json = JToken.Parse(answer);
            TextFilters.ReplaceEmptyPropertyNames(json, "noname");
            XmlDocument xmlDocument = JsonConvert.DeserializeXmlNode(json.ToString(), "Xml");
            xmlDocument.Save(targetPath);
        }
    }
}
