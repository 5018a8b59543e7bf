/*
 * Runs one transformation against its source and records the outcome in the transformation's
 * status fields. The source kind picks the path: a filler source for source-less transformations,
 * direct filter application for database and social-feed transformations, a token-refreshed URL
 * for OAuth2, a downloaded temp file for REST APIs, or matching files and URLs otherwise. In the
 * file case, ESI containers are scanned by XPath or regex for embedded item paths, and each item
 * is numbered and run through Filters.Main. The container is then rewritten with the results.
 * FindEmbeddedSources and UpdateAndSaveContainerSource_ must select items the same way, because
 * items are matched to the results by position.
 */
using DTO;
using DTO.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using Cylerio.CommonLibrary.Extensions;
using System.Web;
using MediaServerConstants;
using Cylerio.CommonLibrary.Logging;

namespace BL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class SourceProcessor
    {
        internal static void ProcessSource(DTO.Transformation dtoTransformation,
                                           DTO.Source dtoSource,
                                           CancellationToken token)
        {
            // The status stays Running until the end of this method, which turns Running into
            // Ready. Filters and cancellation checks can set other states on the way.
            dtoTransformation.StatusAsEnum = TfStatus.Running;
            dtoTransformation.StatusInfo = "Running since " + DateTime.Now.ToString("G");

            // The EsiXml-filter has no explicit Source, so we have to fake one.
            if (dtoSource == null)
            {
                // When the source is a container file, the EsiXml-filter is the first filter. At this moment we don't know the container name.
                // And the real Source we might find out later might be different from the faked one. 
                var sourceToUse = new DTO.Source { SourceName = "dummy source" };
                // Only DummyOperations gets a read timeout, taken from the SourceReadTimeOut
                // setting, with TimeoutError enabled.
                if (dtoTransformation.TransformationDef.TransformationDefNameAsEnum == TransformationDefName.DummyOperations)
                {
                    sourceToUse.TimeoutSec = MainConfiguration.GetByKeyAsEnum(MainConfigKey.SourceReadTimeOut).GetInt32Value;
                    sourceToUse.TimeoutError = true;
                }
                // The early return skips the final Running to Ready step, so the status is
                // whatever the filters left.
                Filters.Main.ApplyFiltersToRealSource(dtoTransformation, sourceToUse, new RealSource(), token);
                return;
            }

            // Re-registering starts from an empty set of embedded items for this source.
            if (dtoTransformation.TransformationDef.TransformationDefNameAsEnum == TransformationDefName.RegisterEmbeddedSources)
            {
                // Remove the embedded clutter created by a previous execution of this very transformation
                EmbeddedItem.DeleteBySourceId(dtoSource.Id);
            }

            // These transformations fetch their own data, so the filters get an empty RealSource
            // together with the real source settings.
            if (dtoTransformation.TransformationDef.TransformationDefNameAsEnum == TransformationDefName.DatabaseToXml
             || dtoTransformation.TransformationDef.TransformationDefNameAsEnum == TransformationDefName.FacebookToXml
             || dtoTransformation.TransformationDef.TransformationDefNameAsEnum == TransformationDefName.TwitterToXml)
            {
                Filters.Main.ApplyFiltersToRealSource(dtoTransformation, dtoSource, new RealSource(), token);
            }
            else if (dtoSource.Kind == SourceKind.OAuth2)
            {
                // If the source is not an OAuth2Source or has no OAuth2 data, nothing is processed
                // and the transformation still ends as Ready.
                var oauth2Source = dtoSource as OAuth2Source;
                if (oauth2Source != null && oauth2Source.OAuth2SourceData != null)
                {
                    try
                    {
                        CommonIO.GetNewAccessToken(oauth2Source.OAuth2SourceData.Oauth2Data, token);
                        // A new refresh token is saved to the database at once, and the flag is
                        // cleared only after that save.
                        if (oauth2Source.OAuth2SourceData.Oauth2Data.RefreshTokenChanged)
                        {
                            using (var dbContext = DAL.DataBaseSupport.CreateDbContext())
                            {
                                Logger.LogInformation("Saving source: " + oauth2Source.SourceName);
                                DAL.Source.UpdateOAuth2SourceData(oauth2Source, dbContext);
                                oauth2Source.OAuth2SourceData.Oauth2Data.RefreshTokenChanged = false;
                            }
                        }

                        // Adds or replaces the AccessToken query parameter. For example,
                        // ".../feed?x=1" becomes ".../feed?x=1&AccessToken=<token>".
                        var sourceUri = new UriBuilder(oauth2Source.OAuth2SourceData.Url);
                        var query = HttpUtility.ParseQueryString(sourceUri.Query);
                        query["AccessToken"] = oauth2Source.OAuth2SourceData.Oauth2Data.AccessToken;
                        sourceUri.Query = query.ToString();
                        var url = sourceUri.ToString();

                        var realSource = new RealSource {ContainerPath = url, SourcePath = url, TargetPath = ""};
                        Filters.Main.ApplyFiltersToRealSource(dtoTransformation, dtoSource, realSource, token);
                    }
                    catch (WebException wex)
                    {
                        // Disposes the error response whether or not its body can be read.
                        using (wex.Response)
                        {
                        string responseData = null;
                        try
                        {
                            var webResponse = wex.Response;
                            if (webResponse != null)
                                responseData = new StreamReader(webResponse.GetResponseStream()).ReadToEnd();
                        }
                        catch (Exception)
                        {
                            // If the response body cannot be read, the error is reported without
                            // it.
                            throw new ApplicationException("OAuth2 Failed: " + wex.Message);
                        }
                        // The server's response body, if any, is added straight after the web
                        // error text to help diagnose OAuth2 rejections.
                        throw new ApplicationException("OAuth2 Failed: " + wex.Message + responseData);
                        }
                    }
                }
            }
            else if (dtoSource.Kind == SourceKind.RestApi)
            {
                var cacheDir = MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory).Value;
                // Unique cache file name per run: the transformation id in hex plus a GUID. For
                // example, id 26 gives "np$1A-<guid>".
                var fileName = string.Format("np${0:X}-{1}", dtoTransformation.Id, Guid.NewGuid());
                var newFile = Path.Combine(cacheDir, fileName);
                try
                {
                    bool checkSourceTimestamp = false;
                    // The global IgnoreCheckSourceTimestamp switch overrides the transformation's
                    // own setting and turns timestamp checks off.
                    if (!Transformation.IgnoreCheckSourceTimestamp)
                    {
                        checkSourceTimestamp = dtoTransformation.CheckSourceTimestamp;
                    } 
                    DownloadFile(token, dtoSource, newFile, checkSourceTimestamp);
                    dtoSource.IsDownloaded = true;
                    
                    var realSource = new RealSource { SourcePath = newFile };
                    Filters.Main.ApplyFiltersToRealSource(dtoTransformation, dtoSource, realSource, token);
                }
                finally
                {
                    // The downloaded copy is removed even when the download or the filters throw.
                    File.Delete(newFile);
                }
            }
            else
            {
                // A blank source path gives no containers, so the loop is skipped and the status
                // becomes Ready.
                var matchingSources = GetMatchingSources(dtoSource);
                int globalItemNumber = 0;
                int sourceNumber = 0;
                foreach (var containerFile in matchingSources)
                {
                    // Cancellation is checked between containers. A container that has started is
                    // finished first.
                    if (token.IsCancellationRequested)
                    {
                        dtoTransformation.StatusAsEnum = TfStatus.Canceled;
                        dtoTransformation.StatusInfo = "Transformation canceled";
                        return;
                    }

                    // The container itself is processed last.
                    sourceNumber++;

                    // ESI applies only to General and Legacy sources. Other kinds with Esi set are
                    // processed as plain files.
                    List<RealSource> realSources = new List<RealSource>();
                    // Stays empty for non-ESI sources. In the ESI case it holds the container path
                    // itself, not the name of the local cache copy.
                    string cachedFile = "";
                    if (dtoSource.Esi && (dtoSource.Kind == SourceKind.General || dtoSource.Kind == SourceKind.Legacy))
                    {
                        cachedFile = containerFile;
                        // A blank EsiXpath means the EsiRegexp pattern is used instead.
                        // UpdateAndSaveContainerSource makes the same choice.
                        bool isRegExpr = dtoSource.EsiXpath.IsNullOrBlanc();
                        string searchItem = isRegExpr ? dtoSource.EsiRegexp : dtoSource.EsiXpath;
                        // The container is read from a local copy that is released after scanning.
                        using (var fileCache = new LocalCache(cachedFile, dtoSource.TransformationId, dtoSource))
                        {
                            realSources = FindEmbeddedSources(fileCache.CachedFileName, dtoSource, isRegExpr, searchItem);
                        }
                    }
                    else
                    {
                        // .. or the container itself.
                        realSources.Add(new RealSource {ContainerPath = containerFile, SourcePath = containerFile, TargetPath = ""});
                    }

                    // localItemNumber restarts for every container while globalItemNumber keeps
                    // counting. For example, containers with 3 and 2 items give local numbers 1–3
                    // and 1–2 and global numbers 1–5.
                    int localItemNumber = 0;
                    foreach (RealSource realSource in realSources)
                    {
                        // A filter can set Canceled. This stops at once, without rewriting the
                        // container.
                        if (dtoTransformation.StatusAsEnum == TfStatus.Canceled)
                            return;

                        realSource.ContainerPath = containerFile;
                        realSource.SourceNumber = sourceNumber;

                        localItemNumber++;
                        realSource.LocalItemNumber = localItemNumber;
                        globalItemNumber++;
                        realSource.GlobalItemNumber = globalItemNumber;
                        realSource.EsiNaming = dtoSource.EsiNaming;
                        // If this path was registered by another source of the same job, that
                        // source's settings are used for this item.
                        var sourceToUse = FindOriginalSource(dtoTransformation.JobId, dtoSource, realSource.SourcePath);
                        
                        try
                        {
                            // The filters return the path of the produced output, which is later
                            // written back into the container in place of the original reference.
                            realSource.TargetPath = Filters.Main.ApplyFiltersToRealSource(dtoTransformation, sourceToUse, realSource, token);
                            // The status itself does not stop the loop. It is only reported to the
                            // database, and later items are still processed.
                            if (dtoTransformation.StatusAsEnum == TfStatus.EndedExceptionally)
                            {
                                // Make sure users are informed of status changes during filter executions
                                new LogWriter(BL.Enums.LogMode.Database)
                                    .WriteMessage(dtoTransformation.Id, dtoTransformation.StatusInfo, "", BL.Enums.SeverityFlag.FatalOnTransformationLevel);
                            }
                        }
                        catch (MyLocalException ex)
                        {
                            // A MyLocalException affects only this item. It is logged as a warning
                            // and the loop continues.
                            new LogWriter(BL.Enums.LogMode.Database)
                                .WriteMessage(dtoTransformation.Id, ex.Message, Common.ExceptionToString(ex), BL.Enums.SeverityFlag.Warning);
                            // The "***" prefix tells UpdateAndSaveContainerSource_ to write this
                            // error text into the XPath-selected node instead of a file name.
                            realSource.TargetPath = "*** error: " + ex.Message;
                        }
                    }

                    // Update and write the container file if this source was made available locally
                    if (dtoSource.Esi && (dtoSource.Kind == SourceKind.General || dtoSource.Kind == SourceKind.Legacy))
                    {
                        // Runs after every item of the container has a TargetPath, because the
                        // rewrite matches items to nodes or lines by position.
                        UpdateAndSaveContainerSource(cachedFile, realSources, dtoTransformation, dtoSource, sourceNumber, token);
                    }
                }
            }

            // Only a run still marked Running counts as successful. Canceled or exceptional
            // endings keep their status text.
            if (dtoTransformation.StatusAsEnum == TfStatus.Running)
            {
                dtoTransformation.StatusAsEnum = TfStatus.Ready;
                dtoTransformation.LastExecuted = DateTime.Now;
                dtoTransformation.StatusInfo = "Successfully executed: " + dtoTransformation.LastExecuted.Value.ToString("G");
            }
        }

        /// <summary>
        /// Returns one RealSource per embedded reference, in document order. A blank pattern gives
        /// an empty list. With XPath, the node's Value is used, so the expression has to select
        /// attribute or text nodes, because element nodes have no Value. Nodes with a blank Value
        /// are skipped.
        /// </summary>
        internal static List<RealSource> FindEmbeddedSources(string containerFile, DTO.Source source, bool isRegExpr, string searchPattern)
        {
            var result = new List<RealSource>();
            if (!searchPattern.IsNullOrBlanc())
            {
                if (!isRegExpr)
                {
                    try
                    {
                        var xDoc = new XmlDocument();
                        xDoc.Load(containerFile);
                        var nsmgr = GetAllNamespaces(xDoc);
                        XmlNodeList sourceNodes = xDoc.SelectNodes(searchPattern, nsmgr);
                        if (sourceNodes != null)
                            result.AddRange(from XmlNode node in sourceNodes where (!node.Value.IsNullOrBlanc()) select new RealSource(){ContainerPath = containerFile, SourcePath = node.Value});
                    }
                    catch (Exception ex)
                    {
                        // Any load or XPath error, including invalid XML, is turned into a
                        // MyLocalException carrying the original message.
                        throw new MyLocalException("Exception applying xpath-filter (FindEmbeddedSources): " + ex.Message);
                    }
                }
                else
                {
                    var rx = new Regex(searchPattern);
                    using (StreamReader sr = Common.GetContainerStream(containerFile))
                    {
                        while (!sr.EndOfStream)
                        {
                            // Splits adjacent tags onto separate pieces so each tag is tested on
                            // its own. For example, "<a href='x'><img src='y'>" becomes two atoms.
                            string line = sr.ReadLine().Replace("><", ">" + Environment.NewLine + "<");
                            foreach (var lineAtom in line.Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries))
                            {
                                if (!lineAtom.IsNullOrBlanc())
                                {
                                    if (rx.IsMatch(lineAtom))
                                    {
                                        // Capture group 1 of the first match in the atom is the
                                        // path, HTML-decoded. For example, "a&amp;b.jpg" becomes
                                        // "a&b.jpg". Each atom yields at most one path.
                                        string fileName = HttpUtility.HtmlDecode(rx.Match(lineAtom).Result("$1"));
                                        result.Add(new RealSource() { ContainerPath = containerFile, SourcePath = fileName});
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Falls back to currentSource when no embedded item is registered for this job and path,
        /// or when it was registered by this same source. Otherwise the registering source is
        /// loaded fully (child level Int32.MaxValue) with the current change detector.
        /// </summary>
        internal static DTO.Source FindOriginalSource(int jobId, DTO.Source currentSource, string sourcePath)
        {
            DTO.EmbeddedItem embeddedItem = EmbeddedItem.GetByJobIdAndItem(jobId, sourcePath);
            return embeddedItem == null || embeddedItem.SourceId == currentSource.Id ? currentSource : Source.GetById(embeddedItem.SourceId, Int32.MaxValue, currentSource.DataChangedDetector);
        }

        /// <summary>
        /// lastModified is both input and output: it goes into the request and comes back set to
        /// the response's Last-Modified value after the body has been written to targetPath.
        /// </summary>
        internal static void GetData(RestApiData restApiData, int? timeout, Proxy proxy, Authentication authentication, string targetPath, string accessToken, ref DateTime lastModified, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            using (var webResponse = CommonIO.DoHttpWebRequest(restApiData, timeout, proxy, authentication, accessToken, ref lastModified))
            {
                SyriVik.FileRequestUtil.WriteStreamToFile(webResponse.GetResponseStream(), targetPath);
                lastModified = webResponse.LastModified;
            }
        }

        internal static void DownloadFile(CancellationToken token, DTO.Source source, string targetPath, bool checkSourceTimestamp)
        {
            try
            {
                RestApiData restApiData = source.RestApiData;
                // When timestamps are not checked, DateTime.MinValue is sent. Otherwise the last
                // fetch time is sent, and the call replaces it with the server's Last-Modified
                // value.
                DateTime S_download_datetime = checkSourceTimestamp && source.LastFetched != null ? source.LastFetched.Value : DateTime.MinValue;
                DownloadFile(token, 
                             targetPath,
                             restApiData,
                             source.TimeoutSec,
                             source.DtoProxy,
                             source.DtoAuthentication,
                             ref S_download_datetime);
                // The source is saved when OAuth2 tokens changed or when the timestamp check is
                // on. Temporary sources are never saved. The token flags are cleared only after a
                // successful save.
                if (((restApiData != null && restApiData.Oauth2Data != null && (restApiData.Oauth2Data.AccessTokenChanged || restApiData.Oauth2Data.RefreshTokenChanged))
                    || checkSourceTimestamp) && !source.IsTemporary)
                {
                    source.LastFetched = S_download_datetime;
                    using (var dbContext = DAL.DataBaseSupport.CreateDbContext())
                    {
                        Logger.LogInformation("Saving source: " + source.SourceName);
                        DAL.Source.Save(source, dbContext);
                        if (restApiData != null && restApiData.Oauth2Data != null)
                        {
                            restApiData.Oauth2Data.AccessTokenChanged = false;
                            restApiData.Oauth2Data.RefreshTokenChanged = false;
                        }
                    }
                }
            }
            catch (SyriVik.FileNotModifiedException fnmEx)
            {
                // Caught before the general handler so that "not modified" keeps its own exception
                // type and is not turned into a download failure.
                throw new SyriVik.FileNotModifiedException(fnmEx.Message);
            }
            catch (Exception ex)
            {
                // Every other failure, including cancellation, is reported as an
                // ApplicationException naming the source.
                throw new ApplicationException("Failed to download source " + source.SourceName + ". Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Same flow as GetData, but the request goes through the OAuth2-aware helper, which also
        /// receives the cancellation token.
        /// </summary>
        internal static void DownloadFile(CancellationToken token, string targetPath, RestApiData restApiData, int? timeout, Proxy proxy, Authentication authentication, ref DateTime lastModified)
        {
            token.ThrowIfCancellationRequested();
            using (var webResponse = CommonIO.DoHttpWebRequestWithOAuth2(restApiData, timeout, proxy, authentication, ref lastModified, token))
            {
                SyriVik.FileRequestUtil.WriteStreamToFile(webResponse.GetResponseStream(), targetPath);
                lastModified = webResponse.LastModified;
            }
        }

        internal static List<string> GetMatchingSources(DTO.Source source)
        {
            var result = new List<string>();
            var fileSource = source.SourcePath;
            
            if (fileSource.IsNullOrBlanc())
                return result;
            
            if (!Common.IsValidSourcePath(fileSource))
                throw new ApplicationException("The path is not a valid filepath or url.");

            if (Common.IsValidUrl(fileSource))
            {
                result.Add(fileSource);
                return result;
            }

            if (!fileSource.Contains(":") && Common.IsValidUrl("http://" + fileSource))
            {
                fileSource = "http://" + fileSource;
                result.Add(fileSource);
                return result;
            }

            JalteDor.NetworkDrive networkDrive = null;
            string directory = Path.GetDirectoryName(fileSource);
            try
            {
                // A share is mapped with the source's credentials only when authentication is on
                // and the directory cannot be reached as it is.
                if (source.AuthenticationEnabled)
                {
                    var java = new DirectoryInfo(directory);
                    if (!java.Exists)
                    {
                        networkDrive = new JalteDor.NetworkDrive { ShareName = directory };
                        networkDrive.MapDrive(source.UserId, source.PassWord);
                    }
                }
            }
            catch (Win32Exception wex)
            {
                throw new ApplicationException("Failed to map network drive: " + wex.Message, wex);
            }

            try
            {
                var directoryInfo = new DirectoryInfo(directory);
                if (directoryInfo.Exists)
                {
                    // The file-name part of the path is the search pattern. For example,
                    // "\\srv\in\*.cat" lists every .cat file in "\\srv\in".
                    var fileInfoList = directoryInfo.EnumerateFiles(Path.GetFileName(fileSource)).OrderBy(fi => fi.Name);
                
                    //EnumerateFiles supports * and ? wildcards
                    foreach (var fileInfo in fileInfoList)
                    {
                        result.Add(fileInfo.FullName);
                    }

                    if (result.Count == 0)
                        throw new ApplicationException("Source not found.");
                }
                else
                {
                    throw new ApplicationException("The source path does not exist or is not accessible.");
                }
            }
            finally
            {
                // A mapped share is always unmapped, including when no files are found.
                if (networkDrive != null)
                    networkDrive.UnMapDrive();
            }
            return result;
        }


        // Use the real source to update the container, which can be found in its original location or in cachedSource.
        // cachedSource will usually be equal to containerSource when a filter not applying to ESI-items triggers an
        // update of the container file. Even though cachedSource will be used in this case, nothing from it is copied
        // into the container.
        internal static void UpdateAndSaveContainerSource(string containerFile, 
                                                          List<RealSource> realSources,
                                                          DTO.Transformation transformation,
                                                          DTO.Source source,
                                                          int sourceNumber,
                                                          CancellationToken token)
        {
            // When SourceNumber is a parameter in a wildcard source, it must be updated before proceeding with the target name.
            string targetName = Common.ApplyWildcardNaming(containerFile, transformation.FileName, sourceNumber);
            // Embedded sources with names copied from the container file must keep the extension.
            if (!Path.HasExtension(targetName) && Path.HasExtension(containerFile))
                targetName += Path.GetExtension(containerFile);

            // Writes to the destination directly when it can be reached, otherwise to the cache
            // directory. MoveToDestinationFolder is then given the result.
            var targetDirectory = Transformation.IsDestinationFolderDirectAccessible(transformation)
                                  ? transformation.DestinationDirectory 
                                  : MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory).Value;

            // The modified container gets a name that reflects the transformation that modified it.
            var targetContainer = Path.Combine(targetDirectory, targetName);

            // Registration leaves the container unchanged: a cached copy is written to the target,
            // overwriting any existing file.
            if (transformation.TransformationDef.TransformationDefNameAsEnum == TransformationDefName.RegisterEmbeddedSources)
            {
                using (LocalCache cachedFile = new LocalCache(containerFile, transformation.Id, source, token))
                {
                    File.Copy(cachedFile.CachedFileName, targetContainer, true);
                }
            }
            else
            {
                // If an xpath is specified for source, it must be used. In that case the value of EsiRegexp cannot be used in this method.
                // If an xpath is not specified for source, it is assumed that a regexp have been specified for source, and that the tranformation
                // is connected to a Core-filter. And even if it has,FindEmbeddedSources will already have established the relevant regexp.
                bool isRegExpr = source.EsiXpath.IsNullOrBlanc();
                string searchPattern = isRegExpr ? source.EsiRegexp : source.EsiXpath;

                // Called with both flags false, so each reference is replaced by the file name of
                // its produced output and no data is inserted.
                UpdateAndSaveContainerSource_(containerFile, targetContainer, realSources, isRegExpr, searchPattern, false, false); 
            }

            Transformation.MoveToDestinationFolder(transformation, targetContainer, targetName);
        }

        /// <summary>
        /// Writes containerFile to targetContainer with the i-th selected reference replaced by the
        /// i-th RealSource. In insert mode the reference is replaced by Data, otherwise by the file
        /// name of TargetPath. The selection must match the one FindEmbeddedSources made, or the
        /// pairs are misaligned.
        /// </summary>
        internal static void UpdateAndSaveContainerSource_(string containerFile, string targetContainer, List<RealSource> realSources, bool isRegExpr, string searchPattern, bool insertInContainerFile, bool sourceIsXml)
        {
            if (!isRegExpr)
            {
                try
                {
                    var xDoc = new XmlDocument();
                    xDoc.Load(containerFile);

                    var nsmgr = GetAllNamespaces(xDoc);

                    XmlNodeList selectedNodes = xDoc.SelectNodes(searchPattern, nsmgr);
                    // Uses the same blank-value filter as FindEmbeddedSources so that index i
                    // refers to the same reference in both.
                    List<XmlNode> sourceNodes = selectedNodes == null ? null : (from XmlNode node in selectedNodes where (!node.Value.IsNullOrBlanc()) select node).ToList();
                    if (sourceNodes != null)
                    {
                        // Extra nodes or extra sources beyond the shorter list are left unchanged.
                        var loopCount = Math.Min(sourceNodes.Count, realSources.Count);
                        for (int i = 0; i < loopCount; i++)
                        {
                            if (realSources[i].TargetPath.StartsWith("***"))
                            {
                                sourceNodes[i].Value = realSources[i].TargetPath;
                                continue;
                            }

                            // It is important to ensure the consistency of the sources when updating the container file.
                            // The condition is tough because two identical named sources in a single source would fault the test, even
                            // if there was nothing wrong with them. But that would most certainly not happen in a .cat-file and even if
                            // it did, it would be caught below, when the correct number of items are written to the updated container.
                            if (realSources[i].SourcePath != sourceNodes[i].Value)
                                throw new MyLocalException("source changed");

                            if (insertInContainerFile)
                            {
                                // Data inserted in the container is not encoded, so it is wrapped in CDATA unless the source is xml.
                                XmlNode createNode = null;
                                if (sourceIsXml)
                                {
                                    XmlDocumentFragment xf = xDoc.CreateDocumentFragment();
                                    // Setting InnerXml parses Data, so it must be well-formed XML
                                    // when sourceIsXml is true.
                                    xf.InnerXml = realSources[i].Data;
                                    createNode = xf;
                                }
                                else
                                {
                                    createNode = xDoc.CreateCDataSection(realSources[i].Data);
                                }
                                if (sourceNodes[i].NodeType == XmlNodeType.Text)
                                {
                                    // For a selected text node, all of its parent's children are
                                    // replaced by the new node. RemoveAll on an element also
                                    // removes its attributes.
                                    XmlNode parentNode = sourceNodes[i].ParentNode;
                                    if (parentNode != null)
                                    {
                                        parentNode.RemoveAll();
                                        parentNode.AppendChild(createNode);
                                    }
                                }
                                else
                                {
                                    sourceNodes[i].InnerXml = createNode.OuterXml;
                                }
                            }
                            else
                            {
                                // For example, TargetPath "C:\out\img_1.jpg" is written as
                                // "img_1.jpg".
                                sourceNodes[i].Value = Path.GetFileName(realSources[i].TargetPath);
                            }
                        }
                    }
                    // The document is saved even when nothing was selected, so the target always
                    // receives a copy of the container.
                    xDoc.Save(targetContainer);
                }
                catch (Exception ex)
                {
                    // A failure of any kind, including the "source changed" check, is turned into
                    // a MyLocalException.
                    throw new MyLocalException("Exception applying xpath-filter (UpdateAndSaveContainerSource): " + ex.Message);
                }
            }
            else if (!searchPattern.IsNullOrBlanc())
            {
                // A blank regex pattern skips this branch, so no target file is written.
                var rx = new Regex(searchPattern);

                using (StreamReader sr = Common.GetContainerStream(containerFile))
                using (StreamWriter sw = new StreamWriter(targetContainer, false, System.Text.Encoding.Default))
                {
                    // Important to iterate over the container file (and not over the realSources) to avoid adding an extra line,
                    // just because the file (which may not be modified by EsiRegexp_Io) have n linefeeds at the end.
                    var fileNumber = -1;
                    while (!sr.EndOfStream)
                    {
                        // Splits lines in the same way as FindEmbeddedSources so that fileNumber
                        // counts matches in the same order. Each atom is written on its own line,
                        // so joined tags come out split.
                        string line = sr.ReadLine().Replace("><", ">" + Environment.NewLine + "<");
                        foreach (var lineAtom in line.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            if (lineAtom.IsNullOrBlanc() || !rx.IsMatch(lineAtom))
                            {
                                sw.WriteLine(lineAtom);
                                continue;
                            }

                            // Zero-based index of this match within realSources.
                            fileNumber++;

                            //We have to unescape any filenames embedded in HTML-strings (like src="This%20text...")
                            string fileName = HttpUtility.HtmlDecode(rx.Match(lineAtom).Result("$1"));
                            // .Replace(x,y) replaces all occurences of x in the string ..
                            string updatedLine = lineAtom.Replace(fileName, insertInContainerFile ? realSources[fileNumber].Data : Path.GetFileName(realSources[fileNumber].TargetPath));
                            // Every occurrence of the decoded name in the atom is replaced, not
                            // only the captured one.
                            sw.WriteLine(updatedLine);
                        }
                    }
                }
            }
        }

        // Returns all namespaces
        internal static XmlNamespaceManager GetAllNamespaces(XmlDocument xDoc)
        {
            // The manager shares the document's name table, which XPath queries on xDoc require.
            var nsmgr = new XmlNamespaceManager(xDoc.NameTable);

            // http://www.w3schools.com/xsl/func_contains.asp
            // http://stackoverflow.com/questions/9163136/how-do-i-get-the-xmlnamespacemanager-for-an-xmldocument
            var nav = xDoc.CreateNavigator();
            if (nav != null)
                while (nav.MoveToFollowing(System.Xml.XPath.XPathNodeType.Element))
                {
                    //Get all the namespaces with defining elements
                    foreach (var entry in nav.GetNamespacesInScope(XmlNamespaceScope.Local))
                    {
                        var key = entry.Key;
                        // The default namespace has no prefix, so it is registered as "DEFAULT".
                        // XPath patterns must then use that prefix for unprefixed elements, for
                        // example "//DEFAULT:item/@href".
                        if (string.IsNullOrEmpty(key)) key = "DEFAULT";
                        nsmgr.AddNamespace(key, entry.Value);
                    }
                }
            return nsmgr;
        }
    }
}
