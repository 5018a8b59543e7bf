using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using DTO.Constants;
using DTO.Enums;
using Cylerio.CommonLibrary.Extensions;

namespace BL.Filters
{
    /// <summary>
    /// The EmbeddedSource filter: finds the items (file names or urls) embedded in the file by
    /// the xpath or regexp of the filter, downloads each one and saves it as a file of its own
    /// (named by EsNaming, beside the target) or puts its data in place of the reference.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class EmbeddedSourceFilter
    {
        /// <summary>
        /// The EsSaveMode value that puts downloaded data into the file; any other value saves
        /// separate files.
        /// </summary>
        private const string SaveModeEmbed = "embed in parent";

        /// <summary>
        /// Works on file itself: with "embed in parent" or EsChangeSourceData the references in
        /// file are replaced by the data or by the names of the saved files.
        /// </summary>
        internal static void ApplyFilter(DTO.Transformation dtoTransformation, DTO.Filter filter, DTO.Source dtoSource, string file, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            bool embed = filter.GetPropertyByEnum(PropertyDefName.EsSaveMode).PropertyValue == SaveModeEmbed;
            // Boolean.Parse accepts only "True" or "False", in any case and with surrounding
            // spaces; anything else throws.
            bool changeSourceData = Boolean.Parse(filter.GetPropertyByEnum(PropertyDefName.EsChangeSourceData).PropertyValue);
            string naming = filter.GetPropertyByEnum(PropertyDefName.EsNaming).PropertyValue;
            // Exact, case-sensitive comparison: any EsSearchMode other than "regexp" is taken as
            // xpath.
            bool isRegExpr = filter.GetPropertyByEnum(PropertyDefName.EsSearchMode).PropertyValue == "regexp";
            string searchPattern = filter.GetPropertyByEnum(PropertyDefName.EsSearchPattern).PropertyValue;
            string downloadMode = filter.GetPropertyByEnum(PropertyDefName.EsDownloadMode).PropertyValue;
            bool json = downloadMode == DownloadModeConstants.RestApiJson;

            List<DTO.RealSource> items = SourceProcessor.FindEmbeddedSources(file, dtoSource, isRegExpr, searchPattern);
            string cacheDir = MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory).Value;
            int itemNumber = 0;
            foreach (DTO.RealSource item in items)
            {
                token.ThrowIfCancellationRequested();
                itemNumber++;
                // All items count as one source, numbered from 1 in the order FindEmbeddedSources
                // returns them; local and global numbers are the same, so naming by either gives
                // the same names.
                item.SourceNumber = 1;
                item.LocalItemNumber = itemNumber;
                item.GlobalItemNumber = itemNumber;
                item.EsiNaming = naming;

                // A new file in the cache for each item, with the transformation id in hex, e.g.
                // id 255 gives np$FF-<guid>.
                string downloaded = Path.Combine(cacheDir, "np$" + filter.TransformationId.ToString("X") + "-" + Guid.NewGuid().ToString());
                try
                {
                    Download(filter, dtoSource, item.SourcePath, downloadMode, downloaded, token);
                    if (json)
                        File.WriteAllText(downloaded, JsonToXml(File.ReadAllText(downloaded)));
                    if (embed)
                    {
                        // In embed mode TargetPath keeps the original reference.
                        item.TargetPath = item.SourcePath;
                        using (StreamReader reader = Common.GetContainerStream(downloaded))
                            item.Data = reader.ReadToEnd();
                    }
                    else
                    {
                        string targetName = Common.ApplyEsiNaming(item.SourcePath, item);
                        // Only a name without an extension gets .xml; a name with another
                        // extension keeps it.
                        if (json && !Path.HasExtension(targetName))
                            targetName += ".xml";
                        // Copies straight into the destination when it is directly reachable, else
                        // into the cache; File.Copy overwrites a file of the same name, and
                        // MoveToDestinationFolder gives the final path kept in TargetPath.
                        string targetPath = Path.Combine(Transformation.IsDestinationFolderDirectAccessible(dtoTransformation) ? dtoTransformation.DestinationDirectory : cacheDir, targetName);
                        File.Copy(downloaded, targetPath, true);
                        item.TargetPath = Transformation.MoveToDestinationFolder(dtoTransformation, targetPath, targetName);
                    }
                }
                finally
                {
                    // The download is always deleted, also when downloading or copying throws; the
                    // targets are copies of it.
                    File.Delete(downloaded);
                }
            }

            // The file is rewritten only when there were items and either embed or
            // EsChangeSourceData; the update goes to a new cache file first and is then copied
            // over file.
            if (items.Count > 0 && (embed || changeSourceData))
            {
                string updated = Path.Combine(cacheDir, "np$" + filter.TransformationId.ToString("X") + "-" + Guid.NewGuid().ToString());
                SourceProcessor.UpdateAndSaveContainerSource_(file, updated, items, isRegExpr, searchPattern, embed, json);
                File.Copy(updated, file, true);
                File.Delete(updated);
            }
        }

        /// <summary>
        /// Simple: the item is the url or path itself, read with the source's credentials and
        /// proxy. Parameter: the item is appended to EsUrl. RestApi/RestApiJson: a request to
        /// EsUrl + item with the filter's verb, headers, body and OAuth 2 mode.
        /// </summary>
        private static void Download(DTO.Filter filter, DTO.Source dtoSource, string item, string downloadMode, string targetPath, CancellationToken token)
        {
            string url = filter.GetPropertyByEnum(PropertyDefName.EsUrl).PropertyValue;
            if (downloadMode == DownloadModeConstants.Simple || downloadMode == DownloadModeConstants.Parameter)
            {
                // Parameter mode escapes the item, e.g. "a b" is appended as "a%20b"; Simple uses
                // the item unescaped as the whole path.
                string path = downloadMode == DownloadModeConstants.Simple ? item : url + Uri.EscapeDataString(item);
                // DownloadSource must return the target path it was given; any other result counts
                // as failure.
                if (targetPath != Common.DownloadSource(path, filter.TransformationId, targetPath, Common.DownloadMode.Target, dtoSource, token, false))
                    throw new ApplicationException("Could not download embedded source " + path);
                return;
            }

            // Here the item is appended to EsUrl unescaped, unlike Parameter mode.
            DTO.RestApiData restApiData = new DTO.RestApiData
            {
                Url = url + item,
                Verb = filter.GetPropertyByEnum(PropertyDefName.ApiVerb).PropertyValue,
                Headers = filter.GetPropertyByEnum(PropertyDefName.ApiHeaders).PropertyValue,
                Body = filter.GetPropertyByEnum(PropertyDefName.ApiBody).PropertyValue
            };
            string oauth2Mode = filter.GetPropertyByEnum(PropertyDefName.EsOauth2Mode).PropertyValue;
            // "parent" reuses the source's OAuth 2 data only when the source has REST data;
            // otherwise, as with any other mode but "custom", no OAuth 2 is used.
            if (oauth2Mode == "parent" && dtoSource.RestApiData != null)
            {
                restApiData.OAuth2Enabled = true;
                restApiData.Oauth2Data = dtoSource.RestApiData.Oauth2Data;
            }
            else if (oauth2Mode == "custom")
            {
                restApiData.OAuth2Enabled = true;
                restApiData.Oauth2Data = new DTO.Oauth2Data
                {
                    Url = filter.GetPropertyByEnum(PropertyDefName.ApiOauth2Url).PropertyValue,
                    Body = filter.GetPropertyByEnum(PropertyDefName.ApiOauth2Body).PropertyValue,
                    AccessToken = filter.GetPropertyByEnum(PropertyDefName.ApiOauth2AccessToken).PropertyValue
                };
            }
            // DownloadFile needs lastModified by reference; its value is not read afterwards.
            DateTime lastModified = DateTime.MinValue;
            SourceProcessor.DownloadFile(token, targetPath, restApiData, dtoSource.TimeoutSec, dtoSource.DtoProxy, dtoSource.DtoAuthentication, ref lastModified);
            // The custom token may be renewed during the request; writing it back to the filter
            // property lets the next item's request start from it.
            if (oauth2Mode == "custom")
                filter.GetPropertyByEnum(PropertyDefName.ApiOauth2AccessToken).PropertyValue = restApiData.Oauth2Data.AccessToken;
        }

        private static string JsonToXml(string jsonText)
        {
            Newtonsoft.Json.Linq.JToken json = Newtonsoft.Json.Linq.JToken.Parse(jsonText);
            // Empty JSON property names become "noname" before conversion, since an XML element
            // needs a name; the root element is "Xml".
            TextFilters.ReplaceEmptyPropertyNames(json, "noname");
            return Newtonsoft.Json.JsonConvert.DeserializeXmlNode(json.ToString(), "Xml").OuterXml;
        }

        /// <summary>
        /// "" or the errors of the filter's settings, one per line.
        /// </summary>
        public static string Validate(DTO.Filter filter)
        {
            StringBuilder sb = new StringBuilder();
            string searchPattern = filter.GetPropertyByEnum(PropertyDefName.EsSearchPattern).PropertyValue;
            // Regexp and xpath patterns go to their own validators, whose text is appended as it
            // is.
            if (searchPattern.IsNullOrBlanc())
                sb.AppendLine("Embedded source: search pattern is empty");
            else if (filter.GetPropertyByEnum(PropertyDefName.EsSearchMode).PropertyValue == "regexp")
                sb.Append(Common.ValidateRegex(searchPattern));
            else
                sb.Append(Common.ValidateXpath(searchPattern));

            string downloadMode = filter.GetPropertyByEnum(PropertyDefName.EsDownloadMode).PropertyValue;
            // Every mode but Simple builds its request on EsUrl, so it must be set.
            if (downloadMode != DownloadModeConstants.Simple && filter.GetPropertyByEnum(PropertyDefName.EsUrl).PropertyValue.IsNullOrBlanc())
                sb.AppendLine("Embedded source: url is empty");
            if (filter.GetPropertyByEnum(PropertyDefName.EsOauth2Mode).PropertyValue == "custom" && filter.GetPropertyByEnum(PropertyDefName.ApiOauth2Url).PropertyValue.IsNullOrBlanc())
                sb.AppendLine("Embedded source: OAuth 2 access token url is empty");

            if (filter.GetPropertyByEnum(PropertyDefName.EsSaveMode).PropertyValue != SaveModeEmbed)
            {
                // EsNaming is tried on a sample item; a name that is not a valid path, or an
                // ApplicationException from the naming, is reported.
                DTO.RealSource realSource = new DTO.RealSource { ContainerPath = "dummy.xml", SourcePath = "dummy.txt", EsiNaming = filter.GetPropertyByEnum(PropertyDefName.EsNaming).PropertyValue };
                try
                {
                    if (!Common.IsValidPath(Common.ApplyEsiNaming(realSource.SourcePath, realSource), ""))
                        sb.AppendLine("Embedded source: invalid naming");
                }
                catch (ApplicationException ex)
                {
                    sb.AppendLine("Embedded source: " + ex.Message);
                }
            }
            return sb.ToString();
        }
    }
}
