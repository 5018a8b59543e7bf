/*
 * Business-layer operations on a transformation DTO and its child sources and filters: creating,
 * cloning and repairing them, validating them, linking two transformations and handling the
 * destination folder. Most methods change the DTO in place and flag it through SetChanged or the
 * shared ChangeDetector. Validation methods return accumulated message lines, where an empty
 * string means valid. Definitions and configuration come from DAL and the FilterDef, PropertyDef,
 * TfFilter and MainConfiguration helpers. Sequence numbers are kept in steps of ten. Auto-linking
 * couples two transformations through a generated file in the configured cache directory, whose
 * path must stay equal (case-insensitive) on both sides for Disconnect and MakeLinkManual to find
 * the pair.
 */
using System;
using Cylerio.CommonLibrary.Extensions;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using DTO;

namespace BL
{
    [ComVisible(false)]
    public static class Transformation
    {
        public static bool IgnoreCheckSourceTimestamp;

        #region sources
        /// <summary>
        /// Creates a source of the requested kind and appends it to the transformation, which is
        /// then marked changed. The OAuth2 kind gets the OAuth2Source subtype so its OAuth2 data
        /// exists. Id and name come from Common helpers fed with the current ids and names
        /// ("Source" is the name base). The sequence number places the new source after the
        /// existing ones: with 3 sources it gets 3*10+10 = 40.
        /// </summary>
        public static DTO.Source AddSource(DTO.Transformation transformation, SourceKind kind, ChangeDetector changeLog)
        {
            DTO.Source newSource = kind == SourceKind.OAuth2
                ? new DTO.OAuth2Source(changeLog)
                : new DTO.Source(changeLog);
            newSource.Id = Common.GetInitialId(transformation.Sources.ConvertAll<int>(s => s.Id));
            newSource.TransformationId = transformation.Id;
            newSource.SequenceNumber = (transformation.Sources.Count) * 10 + 10;
            newSource.SourceName = Common.GetNewName(transformation.Sources.ConvertAll<string>(s => s.SourceName), "Source");
            // The default timeout comes from main configuration. The TwitterToDatabase branch
            // below replaces it with -1, which EstimateWaitTimeSec returns directly for that type.
            newSource.TimeoutSec = MainConfiguration.GetByKeyAsEnum(DTO.Enums.MainConfigKey.SourceReadTimeOut).GetInt32Value;
            newSource.TimeoutError = true;
            newSource.Kind = kind;
            DTO.TransformationDef transformationDef = transformation.TransformationDef;
            // A definition that allows only indirect sources gets the Esi flag set from the start,
            // so ValidateSources will demand an xpath or a regexp for it.
            if (!transformationDef.DirectSourcesAllowed && transformationDef.IndirectSourcesAllowed)
                newSource.Esi = true;
            if (transformationDef.TransformationDefNameAsEnum == DTO.Enums.TransformationDefName.TwitterToDatabase)
                newSource.TimeoutSec = -1;
            transformation.Sources.Add(newSource);
            transformation.SetChanged();
            return newSource;
        }
        #endregion sources

        #region main

        /// <summary>
        /// Builds an unsaved transformation for the job with empty source and filter lists. Default
        /// sources and filters are not added here; AddObligateSources and AddObligateFilters do
        /// that as separate steps.
        /// </summary>
        internal static DTO.Transformation New(DTO.Job dtoJob, DTO.TransformationDef dtoTransformationDef, ChangeDetector changeLog)
        {
            DTO.Transformation transformation = new DTO.Transformation(changeLog)
            {
                JobId = dtoJob.Id,
                TransformationDefName = dtoTransformationDef.TransformationDefName,
                TransformationDef = dtoTransformationDef,
                Sources = new List<DTO.Source>(),
                Filters = new List<DTO.Filter>()
            };
            // Only TwitterToDatabase gets a preset PollingInterval, held as a DateTime. Other
            // types keep whatever the DTO constructor gives.
            if (transformation.TransformationDef.TransformationDefNameAsEnum == DTO.Enums.TransformationDefName.TwitterToDatabase)
            {
                transformation.PollingInterval = new DateTime(2000, 1, 1, 0, 1, 30);
            }
            return transformation;
        }

        /// <summary>
        /// Pass-through to DAL; childLevel is handed on unchanged.
        /// </summary>
        public static DTO.Transformation GetById(int transformationId, int childLevel, ChangeDetector changeLog)
        {
            return DAL.Transformation.GetById(transformationId, childLevel, changeLog);
        }

        public static List<DTO.Source> GetSources(DTO.Transformation transformation, int childLevel, ChangeDetector changeLog)
        {
            return DAL.Transformation.GetSources(transformation, childLevel, changeLog);
        }

        /// <summary>
        /// Copies the scalar settings into a new DTO with the given id and job id, bound to the
        /// given change detector. TransformationDef is assigned, not cloned. Sources and filters
        /// are cloned with id 0 and re-parented to clone.Id. SendData is cloned only when present.
        /// </summary>
        public static DTO.Transformation Clone(DTO.Transformation transformation, int id, int jobId, ChangeDetector changeDetector)
        {
            DTO.Transformation clone = new DTO.Transformation(changeDetector)
            {
                Id = id,
                JobId = jobId,
                SequenceNumber = transformation.SequenceNumber,
                TransformationDefName = transformation.TransformationDefName,
                TransformationName = transformation.TransformationName,
                Description = transformation.Description,
                DestinationDirectory = transformation.DestinationDirectory,
                FileName = transformation.FileName,
                PollingInterval = transformation.PollingInterval,
                DependentTransformationId = transformation.DependentTransformationId,
                DependentTransformationName = transformation.DependentTransformationName,
                TransformationDef = transformation.TransformationDef,
                AuthenticationEnabled = transformation.AuthenticationEnabled,
                UserId = transformation.UserId,
                PassWord = transformation.PassWord,
                CheckSourceTimestamp = transformation.CheckSourceTimestamp,
            };

            if (transformation.SendData != null)
            {
                clone.SendData = SendData.Clone(transformation.SendData, changeDetector);
            }
            // The initializer does not set Sources or Filters, so the DTO constructor must already
            // provide non-null lists for these Add calls.
            foreach (DTO.Source src in transformation.Sources)
            {
                clone.Sources.Add(Source.Clone(src, 0, clone.Id, changeDetector));
            }
            foreach (DTO.Filter filter in transformation.Filters)
            {
                clone.Filters.Add(Filter.Clone(filter, 0, clone.Id, changeDetector));
            }
            return clone;
        }

        /// <summary>
        /// Unlike AddSource, this keeps the copied source's own change detector, leaves the Id as
        /// Source.Clone sets it, and does not call SetChanged on the transformation. Only the
        /// sequence number is recomputed to append the copy: with 2 sources it gets 30.
        /// </summary>
        public static DTO.Source AddSourceAsCopy(DTO.Transformation transformation, DTO.Source source)
        {
            DTO.Source newSource = Source.Clone(source, 0, transformation.Id, source.DataChangedDetector);
            newSource.SequenceNumber = (transformation.Sources.Count) * 10 + 10;
            transformation.Sources.Add(newSource);
            return newSource;
        }

        /// <summary>
        /// Estimates the run time in seconds as a sum of timeouts and waits. TwitterToDatabase
        /// instead returns the first source's timeout as is (-1 from AddSource), so that type needs
        /// at least one source.
        /// </summary>
        public static int EstimateWaitTimeSec(DTO.Transformation transformation)
        {
            if (transformation.TransformationDef.TransformationDefNameAsEnum == DTO.Enums.TransformationDefName.TwitterToDatabase)
                return transformation.Sources[0].TimeoutSec;

            // Starts at 1 second. SendData adds its own send timeout on top.
            int result = 1;
            if (transformation.TransformationDef.TransformationDefNameAsEnum == DTO.Enums.TransformationDefName.SendData)
                result += transformation.SendData.TimeoutSec;
            // With no sources, the configured default read timeout is counted once instead.
            int totalSourceWaitTimeSec = transformation.Sources.Count > 0
                                   ? transformation.Sources.Sum(s => s.TimeoutSec)
                                   : MainConfiguration.GetByKeyAsEnum(DTO.Enums.MainConfigKey.SourceReadTimeOut).GetInt32Value;
            result += totalSourceWaitTimeSec;
            // Each filter adds 1 second. Wait-type filters also add their WaitTimeSec property,
            // made positive with Math.Abs; int.Parse throws if that value is not an integer.
            // Example: sources of 30 and 20, one Wait filter with "-5" and one other filter give 1
            // + 50 + (5+1) + 1 = 58.
            foreach (DTO.Filter filter in transformation.Filters)
            {
                if (filter.FilterDef.FilterDefNameAsEnum == DTO.Enums.FilterDefName.JustWait || filter.FilterDef.FilterDefNameAsEnum == DTO.Enums.FilterDefName.Wait)
                    result += Math.Abs(int.Parse(filter.GetPropertyByEnum(DTO.Enums.PropertyDefName.WaitTimeSec).PropertyValue));
                result += 1;
            }
            return result;
        }
        #endregion main
        #region repairables
        /// <summary>
        /// Brings the filters in line with their definitions and returns a log of each change. A
        /// non-empty log also sets the status to Repaired, with the log as StatusInfo.
        /// </summary>
        public static string RepairFilters(DTO.Transformation transformation)
        {
            StringBuilder sbResult = new StringBuilder();

            //remove non existing  filters
            transformation.Filters.RemoveAll(fltr =>
            {
                if (fltr.FilterDef == null ||
                    !Enum.TryParse(fltr.FilterDef.FilterDefName, true, out DTO.Enums.FilterDefName fltrNameAsEnum))
                {
                    sbResult.AppendLine($"Invalid filtertype: [{fltr.FilterDefName}]; filter removed");
                    transformation.SetChanged();
                    return true;
                }
                return false;
            });
            //check filters, remove superfluous or insert missing parms, set defaults
            foreach (DTO.Filter filter in transformation.Filters)
            {
                // The definition is looked up again by enum, and its PropertyDefs order becomes
                // the required order of the filter's properties.
                DTO.FilterDef filterDef = FilterDef.GetByFilterDefNameAsEnum(filter.FilterDef.FilterDefNameAsEnum);
                List<DTO.PropertyDef> propertyDefs = filterDef.PropertyDefs;
                List<DTO.Property> properties = filter.Properties;
                // For each definition index i, the matching property is moved to position i. A
                // missing one is inserted at i with Id -1 and the default value. Earlier positions
                // are already settled when i is reached.
                for (int i = 0; i < propertyDefs.Count; i++)
                {
                    string propDefName = filterDef.PropertyDefs[i].PropertyDefName;
                    int foundAtPosition = properties.FindIndex(fop => fop.PropertyDef.PropertyDefName == propDefName);
                    if (foundAtPosition != i)
                    {
                        if (foundAtPosition == -1)
                        {
                            sbResult.AppendLine($"Transformation: [{transformation.TransformationName}], Filter: [{filterDef.FilterDefName}], Property added: [{propDefName}]");
                            properties.Insert(i, new DTO.Property(transformation.DataChangedDetector)
                            {
                                Id = -1,
                                FilterDefName = propertyDefs[i].FilterDefName,
                                PropertyDefName = propertyDefs[i].PropertyDefName,
                                FilterId = filter.Id,
                                PropertyValue = propertyDefs[i].DefaultValue,
                                PropertyDef = propertyDefs[i],
                            });
                            filter.SetChanged();
                        }
                        else if (foundAtPosition != i)
                        {
                            sbResult.AppendLine($"Transformation: [{transformation.TransformationName}], Filter: [{filterDef.FilterDefName}], Property reordered: [{propDefName}]");
                            // Reversing the span from i to the found index brings the found
                            // property to i. The properties in between end up reversed and are
                            // sorted out on later iterations. Example with defs [A,B,C] and
                            // properties [B,C,A]: at i=0, A is at 2, Reverse(0,3) gives [A,C,B];
                            // at i=1, B is at 2, Reverse(1,2) gives [A,B,C].
                            properties.Reverse(i, foundAtPosition - i + 1);
                            filter.SetChanged();
                        }
                    }
                }
                // After the loop, the first propertyDefs.Count entries match the definitions. Any
                // surplus entries are at the end and are cut off.
                if (properties.Count > propertyDefs.Count)
                {
                    sbResult.AppendLine($"Transformation: [{transformation.TransformationName}], unsupported filter(s) removed");
                    properties.RemoveRange(propertyDefs.Count, properties.Count - propertyDefs.Count);
                    filter.SetChanged();
                }
            }
            // The status is left untouched when nothing was logged.
            if (!sbResult.ToString().IsNullOrBlanc())
            {
                transformation.StatusAsEnum = DTO.Enums.TfStatus.Repaired;
                transformation.StatusInfo = sbResult.ToString();
            }
            return sbResult.ToString();
        }
        #endregion repairables

        #region validations
        #region save filedestination
        /// <summary>
        /// Checks the destination directory and file name and returns one line per problem. When
        /// placeholderAllowed is set, the file name is first expanded with wildcard naming against
        /// a sample source path, so the checks below see the concrete name.
        /// </summary>
        internal static string ValidateFileDestination(DTO.Transformation transformation, bool placeholderAllowed)
        {
            #region validate placeholder (nameOrWildcardInfo)
            StringBuilder sb = new StringBuilder();
            string adaptedFileName = transformation.FileName;
            if (placeholderAllowed && !adaptedFileName.IsNullOrBlanc())
            {
                string sourcePath = null;
                // Sample path for the expansion. Zero or several sources give a fixed dummy path.
                // A single source gives its REST or OAuth2 URL, or its path with '*' and '?'
                // turned into '_' so no wildcard reaches the naming. If Kind is OAuth2 but the
                // object is not an OAuth2Source, the path stays null.
                if (transformation.Sources.Count != 1)
                {
                    sourcePath = "c:\\dummy.txt";
                }
                else
                {
                    if (transformation.Sources[0].Kind == SourceKind.RestApi)
                    {
                        sourcePath = transformation.Sources[0].RestApiData.Url;
                    }
                    else if (transformation.Sources[0].Kind == SourceKind.OAuth2)
                    {
                        if (transformation.Sources[0] is DTO.OAuth2Source oAuth2Source)
                        {
                            sourcePath = oAuth2Source.OAuth2SourceData.Url;
                        }
                    }
                    else
                    {
                        sourcePath = transformation.Sources[0].SourcePath?.Replace('*', '_').Replace('?', '_');
                    }
                }
                // Naming errors of type ApplicationException become messages, and adaptedFileName
                // keeps the unexpanded name for the checks below. Other exception types propagate.
                try
                {
                    adaptedFileName = Common.ApplyWildcardNaming(sourcePath, adaptedFileName, 1);
                }
                catch (ApplicationException exc)
                {
                    sb.AppendLine(exc.Message);
                }
            }
            #endregion validate wildcardNaming
            #region validate destinationDirectory
            // XmlToDatabase may leave the directory empty unless its first source has a file mask
            // or the Esi flag. That branch reads Sources[0], so it needs at least one source.
            if (transformation.DestinationDirectory.IsNullOrBlanc())
            {
                if (transformation.TransformationDef.TransformationDefNameAsEnum != DTO.Enums.TransformationDefName.XmlToDatabase)
                    sb.AppendLine("Destination directory is empty");
                else
                {
                    if ((transformation.Sources[0].SourcePath ?? "").Contains("?") || (transformation.Sources[0].SourcePath ?? "").Contains("*") || transformation.Sources[0].Esi)
                        sb.AppendLine("Destination directory required for sourcepath with filemask, or embedded source items");
                }
            }
            else
            {
                // The invalid-path set does not cover wildcards, so '?' and '*' are added.
                // Common.ValidatePath then adds its own messages for an absolute path.
                char[] invalidChars = Path.GetInvalidPathChars()
                                          .Concat("?*".ToCharArray())
                                          .ToArray();
                if (transformation.DestinationDirectory.ToCharArray().Any(c => invalidChars.Contains(c)))
                    sb.AppendLine("Invalid character(s) in destination directory");
                sb.Append(Common.ValidatePath(transformation.DestinationDirectory, UriKind.Absolute));
            }
            #endregion validate destinationDirectory
            #region validate filename
            // The file name follows the same rules, applied to the expanded name.
            // GetInvalidFileNameChars also covers path separators such as '/', and the name is
            // validated as a relative path.
            if (adaptedFileName.IsNullOrBlanc())
            {
                if (transformation.TransformationDef.TransformationDefNameAsEnum != DTO.Enums.TransformationDefName.XmlToDatabase)
                    sb.AppendLine("Destination filename is empty");
                else
                {
                    if ((transformation.Sources[0].SourcePath ?? "").Contains("?") || (transformation.Sources[0].SourcePath ?? "").Contains("*") || transformation.Sources[0].Esi)
                        sb.AppendLine("Destination filename required for sourcepath with filemask, or embedded source items");
                }
            }
            else
            {
                char[] invalidChars = Path.GetInvalidFileNameChars()
                                          .Concat("?*".ToCharArray())
                                          .ToArray();
                if (adaptedFileName.ToCharArray().Any(c => invalidChars.Contains(c)))
                    sb.AppendLine("Invalid character(s) in filename");
                sb.Append(Common.ValidatePath(adaptedFileName, UriKind.Relative));
            }
            #endregion validate filename
            return sb.ToString();
        }
        #endregion save filedestination
        #region save sources
        /// <summary>
        /// Checks the source count first. Per-source checks run only when the count is acceptable,
        /// so a count error is then the only message.
        /// </summary>
        internal static string ValidateSources(DTO.Transformation transformation)
        {
            StringBuilder sb = new StringBuilder();
            if (transformation.Sources.Count < 1 && transformation.TransformationDef.MustHaveSource)
                sb.AppendLine("Source required.");
            else if (transformation.Sources.Count > 1 && !transformation.TransformationDef.MultipleSourcesAllowed)
                sb.AppendLine("Multiple sources not allowed.");
            else
            {
                foreach (DTO.Source source in transformation.Sources)
                {
                    // REST sources need a URL, plus an OAuth2 URL when OAuth2 is enabled. OAuth2
                    // sources always need both URLs. Every other kind is checked as a path source
                    // with optional authentication and proxy settings.
                    if (source.Kind == SourceKind.RestApi)
                    {
                        if (source.RestApiData.Url.IsNullOrBlanc())
                            sb.Append($"Source [{source.SourceName}]: ").AppendLine("Url is empty.");
                        if (source.RestApiData.OAuth2Enabled)
                        {
                            if (source.RestApiData.Oauth2Data.Url.IsNullOrBlanc())
                                sb.Append($"Source [{source.SourceName}]: ").AppendLine("OAuth2 Url is empty.");
                        }
                    }
                    else if (source.Kind == SourceKind.OAuth2)
                    {
                        if (source is DTO.OAuth2Source oAuth2Source)
                        {
                            if (oAuth2Source.OAuth2SourceData.Url.IsNullOrBlanc())
                                sb.Append($"Source [{source.SourceName}]: ").AppendLine("Url is empty.");
                            if (oAuth2Source.OAuth2SourceData.Oauth2Data.Url.IsNullOrBlanc())
                                sb.Append($"Source [{source.SourceName}]: ").AppendLine("OAuth2 Url is empty.");
                        }
                    }
                    else
                    {
                        if (source.SourcePath.IsNullOrBlanc())
                            sb.Append($"Source [{source.SourceName}]: ").AppendLine("Sourcepath is empty.");
                        if (!Common.IsValidSourcePath(source.SourcePath))
                            sb.Append($"Source [{source.SourceName}]: ").AppendLine("Source path is not a valid filepath or url.");
                        if (source.AuthenticationEnabled && source.UserId.IsNullOrBlanc())
                            sb.Append($"Source [{source.SourceName}]: ").AppendLine("Authentication is enabled but userid is empty.");
                        if (source.ProxyAuthenticationEnabled && source.ProxyUserName.IsNullOrBlanc())
                            sb.Append($"Source [{source.SourceName}]: ").AppendLine("Proxy authentication is enabled but userid is empty.");
                        if (source.ProxyEnabled && source.ProxyAddress.IsNullOrBlanc())
                            sb.Append($"Source [{source.SourceName}]: ").AppendLine("Proxy is enabled but proxy address is empty.");
                        if (source.ProxyEnabled && source.ProxyPort == 0)
                            sb.Append($"Source [{source.SourceName}]: ").AppendLine("Proxy is enabled but proxy port is empty.");
                        // An Esi source needs exactly one of xpath and regexp. Whichever is given
                        // is then checked by the matching Common validator.
                        if (source.Esi)
                        {
                            if (source.EsiXpath.IsNullOrBlanc() && source.EsiRegexp.IsNullOrBlanc())
                                sb.AppendLine("xpath or regexp must have a value.");
                            else if (!source.EsiXpath.IsNullOrBlanc() && !source.EsiRegexp.IsNullOrBlanc())
                                sb.AppendLine("xpath or regexp must have a value, but not both.");
                            else if (!source.EsiXpath.IsNullOrBlanc())
                                sb.Append(Common.ValidateXpath(source.EsiXpath));
                            else
                                sb.Append(Common.ValidateRegex(source.EsiRegexp));
                            // Tests EsiNaming by applying it to a RealSource whose path has '*'
                            // and '?' replaced by '_', while ContainerPath keeps the original
                            // path. The resulting name must be a valid path.
                            if (!source.SourcePath.IsNullOrBlanc())
                            {
                                string sourceFile = source.SourcePath.Replace('*', '_').Replace('?', '_');
                                DTO.RealSource realsource =
                                    new DTO.RealSource()
                                    {
                                        ContainerPath = source.SourcePath,
                                        EsiNaming = source.EsiNaming,
                                        SourcePath = source.SourcePath.Replace('*', '_').Replace('?', '_')
                                    };
                                if (!Common.IsValidPath(Common.ApplyEsiNaming(sourceFile, realsource), ""))
                                {
                                    sb.AppendLine($"Invalid Naming in source {source.SourceName}");
                                }
                            }
                        }
                    }
                    // This check runs for every source kind, including REST and OAuth2.
                    if (source.TimeoutSec < 1)
                        sb.AppendLine("Timeout value must be at least 1 second.");
                }
            }
            return sb.ToString();
        }
        #endregion save sources
        #region filters
        /// <summary>
        /// Reports a duplicate when the filter's type is not allowed more than once and two or more
        /// filters with its definition name are present. The checked filter counts only if it is
        /// already in transformation.Filters. The TfFilter lookup is dereferenced directly, so the
        /// transformation and filter combination must exist.
        /// </summary>
        internal static string ValidateFilter(DTO.Transformation transformation, DTO.Filter filter)
        {
            StringBuilder sb = new StringBuilder();
            string myFilterDefName = filter.FilterDefName;
            if (!TfFilter.GetByTransformationAndFilterDefName(transformation.TransformationDefName, myFilterDefName).DuplicateFilterAllowed)
            {
                List<DTO.Filter> foundFilters = transformation.Filters.FindAll(f => f.FilterDefName == myFilterDefName);
                if (foundFilters.Count > 1)
                {
                    sb.AppendLine($"Duplicate filters of type {myFilterDefName} not allowed.");
                }
            }
            return sb.ToString();
        }
        #endregion
        #endregion validations
        #region destination management
        /// <summary>
        /// Deletes this transformation's generated files from a local destination folder,
        /// subfolders included. Nothing happens when the directory is blank, when the URI is not a
        /// file URI, or when authentication is enabled. A relative path makes the Uri constructor
        /// throw.
        /// </summary>
        public static void CleanDestinationFolder(DTO.Transformation transformation)
        {
            if (transformation.DestinationDirectory.IsNullOrBlanc()) return;
            Uri uri = new Uri(transformation.DestinationDirectory);
            if (uri.Scheme == Uri.UriSchemeFile && !transformation.AuthenticationEnabled)
            {
                if (Directory.Exists(transformation.DestinationDirectory))
                {
                    DirectoryInfo di = new DirectoryInfo(transformation.DestinationDirectory);
                    // The file mask preselects names ending in a GUID-shaped part. The regex then
                    // keeps only names that start with "np$", the Id in hex, a hyphen and the
                    // GUID, optionally followed by an extension. Id 26 gives the prefix "np$1A-";
                    // IgnoreCase also accepts "np$1a-".
                    List<FileInfo> filesToDelete = di.GetFiles("*????????-????-????-????-????????????.*", SearchOption.AllDirectories).ToList();
                    string pattern = @"^np\$" + transformation.Id.ToString("X") +
                                     @"-[0-9a-f]{8}-([0-9a-f]{4}-){3}[0-9a-f]{12}(\..*){0,1}$";
                    Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
                    foreach (FileInfo fi in filesToDelete)
                    {
                        if (regex.IsMatch(fi.Name))
                        {
                            // Failures to delete are swallowed, so one locked or protected file
                            // stays in place without stopping the rest.
                            try
                            {
                                fi.Delete();
                            }
                            catch (IOException)
                            {
                            }
                            catch (System.Security.SecurityException)
                            {
                            }
                            catch (UnauthorizedAccessException)
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes sure a non-FTP destination directory exists. With authentication enabled, the
        /// share is mapped with the transformation's credentials only for this step and unmapped in
        /// finally, even when creation fails. The second Exists check turns a creation that left no
        /// directory into an error. Every exception, including URI parse errors, is rethrown as an
        /// ApplicationException that carries only the message.
        /// </summary>
        public static void CreateDestinationFolder(DTO.Transformation transformation)
        {
            try
            {
                string directory = transformation.DestinationDirectory;
                Uri uri = new Uri(directory);
                if (uri.Scheme != Uri.UriSchemeFtp)
                {
                    JalteDor.NetworkDrive nwd = null;
                    if (transformation.AuthenticationEnabled)
                    {
                        nwd = new JalteDor.NetworkDrive { ShareName = directory };
                        nwd.MapDrive(transformation.UserId, transformation.PassWord);
                    }
                    try
                    {
                        if (!Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }
                        if (!Directory.Exists(directory))
                        {
                            throw new ApplicationException($"Target directory does not exist [{directory}]");
                        }
                    }
                    finally
                    {
                        if (nwd != null)
                        {
                            nwd.UnMapDrive();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                throw new ApplicationException(exc.Message);
            }
        }

        /// <summary>
        /// Direct access means neither FTP nor credentials are involved. A null or relative
        /// directory makes the Uri constructor throw.
        /// </summary>
        public static bool IsDestinationFolderDirectAccessible(DTO.Transformation transformation)
        {
            Uri uri = new Uri(transformation.DestinationDirectory);
            if (uri.Scheme == Uri.UriSchemeFtp)
                return false;
            if (transformation.AuthenticationEnabled)
                return false;
            return true;
        }

        /// <summary>
        /// Returns where the file ends up. For FTP it is uploaded, and for a file URI with
        /// authentication it is copied to the network drive. In both cases the local source file is
        /// deleted in finally, even when the transfer throws. Otherwise nothing is moved and
        /// sourcePath itself is returned.
        /// </summary>
        public static string MoveToDestinationFolder(DTO.Transformation transformation, string sourcePath, string targetFilename)
        {
            string destinationPath = Path.Combine(transformation.DestinationDirectory, targetFilename);
            Uri uri = new Uri(destinationPath);
            bool needsCleanup = false;
            try
            {
                if (uri.Scheme == Uri.UriSchemeFtp)
                {
                    needsCleanup = true;
                    CommonIO.UploadFile(sourcePath, destinationPath, transformation.AuthenticationEnabled,
                        transformation.UserId,
                        transformation.PassWord);
                }
                else if (uri.Scheme == Uri.UriSchemeFile && transformation.AuthenticationEnabled)
                {
                    needsCleanup = true;
                    CommonIO.CopyFileToNetworkDrive(sourcePath, destinationPath, transformation.UserId,
                        transformation.PassWord);
                }
                else
                {
                    return sourcePath;
                }
            }
            finally
            {
                if (needsCleanup)
                {
                    File.Delete(sourcePath);
                }
            }
            return destinationPath;
        }
        #endregion destination management
        #region sorting and renumbering
        /// <summary>
        /// Sorts by current sequence number and renumbers 10, 20, 30. Example: [int.MaxValue, 20,
        /// 15] becomes [15, 20, MaxValue], renumbered to 10, 20, 30. List.Sort is not stable, so
        /// equal numbers may end in either order.
        /// </summary>
        public static void SortAndRenumberSources(DTO.Transformation transformation)
        {
            transformation.Sources.Sort(
                delegate (DTO.Source s1, DTO.Source s2) { return s1.SequenceNumber.CompareTo(s2.SequenceNumber); });
            int sequenceNumber = 0;
            foreach (DTO.Source source in transformation.Sources)
            {
                sequenceNumber++;
                source.SequenceNumber = sequenceNumber * 10;
            }
        }

        public static void SortAndRenumberFilters(DTO.Transformation transformation)
        {
            transformation.Filters.Sort(
                delegate (DTO.Filter f1, DTO.Filter f2) { return f1.SequenceNumber.CompareTo(f2.SequenceNumber); });
            int sequenceNumber = 0;
            foreach (DTO.Filter filter in transformation.Filters)
            {
                sequenceNumber++;
                filter.SequenceNumber = sequenceNumber * 10;
            }
        }
        #endregion
        #region add obligate considerations

        /// <summary>
        /// Gives each listed transformation type one General source; types not listed, such as
        /// DummyOperations, get none. Existing sources are not checked, so a second call adds
        /// another source.
        /// </summary>
        internal static void AddObligateSources(DTO.Transformation dtoTransformation)
        {
            switch (dtoTransformation.TransformationDef.TransformationDefNameAsEnum)
            {
                case DTO.Enums.TransformationDefName.ChnToChannel:
                case DTO.Enums.TransformationDefName.DatabaseToXml:
                case DTO.Enums.TransformationDefName.ExcelToPicture:
                case DTO.Enums.TransformationDefName.FacebookToXml:
                case DTO.Enums.TransformationDefName.FileCopy:
                case DTO.Enums.TransformationDefName.HtmlToPicture:
                case DTO.Enums.TransformationDefName.MultipleXmlToSingleXml:
                case DTO.Enums.TransformationDefName.PictureToPicture:
                case DTO.Enums.TransformationDefName.RegisterEmbeddedSources:
                case DTO.Enums.TransformationDefName.TwitterToDatabase:
                case DTO.Enums.TransformationDefName.TwitterToXml:
                case DTO.Enums.TransformationDefName.XmlToChn:
                case DTO.Enums.TransformationDefName.XmlToDatabase:
                case DTO.Enums.TransformationDefName.XmlToXml:
                case DTO.Enums.TransformationDefName.MultipleTextToSingleText:
                case DTO.Enums.TransformationDefName.JsonToXml:
                case DTO.Enums.TransformationDefName.SendData: //enabled sendData to have at least one source
                    AddSource(dtoTransformation, SourceKind.General, dtoTransformation.DataChangedDetector);
                    break;
            }
        }

        /// <summary>
        /// Adds one filter for every TfFilter marked Obligate for this definition, in the order
        /// TfFilter returns them.
        /// </summary>
        internal static void AddObligateFilters(DTO.Transformation transformation)
        {
            foreach (DTO.TfFilter tfFilter in TfFilter.GetByTransformationDefName(transformation.TransformationDefName).Where(tff => tff.Obligate))
            {
                AddFilter(transformation, FilterDef.GetByFilterDefName(tfFilter.FilterDefName), transformation.DataChangedDetector);
            }
        }

        /// <summary>
        /// Appends a filter with a full property set holding the definitions' default values, then
        /// marks the transformation changed. Each property id is computed from the properties added
        /// so far, and PropertyDef is fetched again by the two names. With 2 existing filters, the
        /// new one gets sequence number 30.
        /// </summary>
        public static DTO.Filter AddFilter(DTO.Transformation transformation, DTO.FilterDef filterDef, ChangeDetector changeLog)
        {
            DTO.Filter newFilter = new DTO.Filter(changeLog);
            newFilter.Id = Common.GetInitialId(transformation.Filters.ConvertAll<int>(f => f.Id));
            newFilter.TransformationId = transformation.Id;
            newFilter.FilterDef = filterDef;
            newFilter.FilterDefName = filterDef.FilterDefName;
            newFilter.Properties = new List<DTO.Property>();
            newFilter.SequenceNumber = (transformation.Filters.Count) * 10 + 10;
            foreach (DTO.PropertyDef propertyDef in PropertyDef.GetByFilterDefName(newFilter.FilterDef.FilterDefName))
            {
                DTO.Property newProperty = new DTO.Property(changeLog)
                {
                    Id = Common.GetInitialId(newFilter.Properties.ConvertAll<int>(p => p.Id)),
                    FilterId = newFilter.Id,
                    FilterDefName = propertyDef.FilterDefName,
                    PropertyDefName = propertyDef.PropertyDefName,
                    PropertyValue = propertyDef.DefaultValue,
                    PropertyDef = PropertyDef.GetByDefNames(propertyDef.FilterDefName, propertyDef.PropertyDefName)
                };
                newFilter.Properties.Add(newProperty);
            }
            transformation.Filters.Add(newFilter);
            transformation.SetChanged();
            return newFilter;
        }
        #endregion
        #region connections

        /// <summary>
        /// Removes the dependency of this transformation. Without a dependency id (null or 0) it
        /// returns at once. An auto link is undone on both sides: the transformation referenced by
        /// DependentTransformationId loses the source that points at this output, and this
        /// transformation's destination is cleared.
        /// </summary>
        public static void Disconnect(DTO.Job currentJob, DTO.Transformation transformation)
        {
            if (transformation.DependentTransformationId.GetValueOrDefault(0) == 0)
                return;
            if (transformation.AutoLink)
            {
                // The referenced transformation must be in the same job, or MyFatalException is
                // thrown before anything is changed.
                DTO.Transformation upperTf = currentJob.Transformations.Find(t => t.Id == transformation.DependentTransformationId.GetValueOrDefault(0));
                if (upperTf == null) throw new MyFatalException();
                string destinationPath = Path.Combine(transformation.DestinationDirectory, transformation.FileName);
                DTO.Source upperSource = upperTf.Sources.Find(s => s.AutoLink && s.SourcePath.Equals(destinationPath, StringComparison.InvariantCultureIgnoreCase));
                if (upperSource != null)
                {
                    // Where multiple sources are allowed, the linked source is removed. Otherwise
                    // the single source slot is kept but emptied and unlinked.
                    if (upperTf.TransformationDef.MultipleSourcesAllowed)
                        upperTf.Sources.Remove(upperSource);
                    else
                    {
                        upperSource.SourcePath = "";
                        upperSource.AutoLink = false;
                    }
                }
                transformation.AutoLink = false;
                transformation.DestinationDirectory = "";
                transformation.FileName = "";
            }
            // These two steps run for manual and auto links alike. int.MaxValue puts the
            // transformation after all others in any ordering by sequence number.
            transformation.DependentTransformationId = null;
            transformation.SequenceNumber = int.MaxValue;
        }

        /// <summary>
        /// Records tfDependent as the dependency of tfUpper. An auto link is made only when tfUpper
        /// has no output yet or already writes an "np$" file in the cache directory, and
        /// tfDependent either accepts multiple sources or has a source that is empty or points at
        /// an "np$" file in the cache. Otherwise the link stays manual. The dependency id is set
        /// before MakeLinkAuto, so it stays set if MakeLinkAuto throws.
        /// </summary>
        public static void Connect(DTO.Transformation tfUpper, DTO.Transformation tfDependent)
        {
            tfUpper.DependentTransformationId = tfDependent.Id;
            string cacheDir = MainConfiguration.GetByKeyAsEnum(DTO.Enums.MainConfigKey.CacheDirectory).Value;
            if ((tfUpper.DestinationDirectory.IsNullOrBlanc() && tfUpper.FileName.IsNullOrBlanc())
                    ||
                    (tfUpper.DestinationDirectory.Equals(cacheDir, StringComparison.InvariantCultureIgnoreCase) &&
                    tfUpper.FileName.StartsWith("np$")))
            {
                if (tfDependent.TransformationDef.MultipleSourcesAllowed
                        || tfDependent.Sources.Exists(s => s.SourcePath.IsNullOrBlanc() || s.SourcePath.StartsWith(Path.Combine(cacheDir, "np$"), StringComparison.InvariantCultureIgnoreCase)))
                    MakeLinkAuto(tfUpper, tfDependent);
            }
            tfUpper.SequenceNumber = int.MaxValue;
        }

        /// <summary>
        /// Every guard throws before anything is changed, so a rejected auto link leaves both
        /// transformations as they were.
        /// </summary>
        public static void MakeLinkAuto(DTO.Transformation tfUpper, DTO.Transformation tfDependent)
        {
            if (tfUpper.TransformationDef.DefaultDestinationExtension.IsNullOrBlanc())
                throw new ApplicationException("Cannot autolink from a transformation that has no outputfile.");
            if (tfDependent.TransformationDef.DefaultSourceExtension.IsNullOrBlanc())
                throw new ApplicationException("Cannot autolink to a transformation that has no sourcefile.");
            if (!tfDependent.TransformationDef.DirectSourcesAllowed && !tfDependent.TransformationDef.IndirectSourcesAllowed)
                throw new ApplicationException("Cannot autolink to a transformation that cannot have a source.");
            if (!tfDependent.TransformationDef.MultipleSourcesAllowed)
            {
                if (tfDependent.Sources.Exists(s => s.AutoLink))
                    throw new ApplicationException("Cannot have multiple autolink connections to this dependent transformation. Link will be set to manual.");
            }
            if (!tfDependent.AutoLinkAllowedAsSource)
                throw new ApplicationException("Source can not be linked.");
            string cacheDir = MainConfiguration.GetByKeyAsEnum(DTO.Enums.MainConfigKey.CacheDirectory).Value;
            if (!Common.IsValidDirectory(cacheDir))
                throw new ApplicationException("Cannot autolink. Cache-directory in main configuration is invalid.");
            tfUpper.DestinationDirectory = cacheDir;
            // Generated name from job id, transformation id and the default extension: job 7,
            // transformation 12 and ".xml" give "np$j7t12.xml" in the cache directory.
            tfUpper.FileName =
                "np$j" + tfUpper.JobId +
                "t" + tfUpper.Id +
                tfUpper.TransformationDef.DefaultDestinationExtension;
            tfUpper.AutoLink = true;
            string sourcePath = Path.Combine(tfUpper.DestinationDirectory, tfUpper.FileName);
            DTO.Source sourceDependent = null;
            // Picks the dependent source to point at that file. A single-source type with an
            // existing source has its first source overwritten. Otherwise the first source already
            // on this path (case-insensitive) is reused, then the first empty one, and only then a
            // new General source is added.
            if (!tfDependent.TransformationDef.MultipleSourcesAllowed && tfDependent.Sources.Count > 0)
            {
                sourceDependent = tfDependent.Sources[0];
            }
            else
            {
                sourceDependent = tfDependent.Sources.Find(s => s.SourcePath != null && s.SourcePath.Equals(sourcePath, StringComparison.InvariantCultureIgnoreCase));
                if (sourceDependent == null)
                {
                    sourceDependent = tfDependent.Sources.Find(s => s.SourcePath.IsNullOrBlanc());
                }
                if (sourceDependent == null)
                {
                    sourceDependent = AddSource(tfDependent, SourceKind.General, tfDependent.DataChangedDetector);
                }
            }
            sourceDependent.SourcePath = sourcePath;
            sourceDependent.AutoLink = true;
        }

        /// <summary>
        /// Turns an auto link into a manual one. The dependent source keeps its path and only loses
        /// the AutoLink flag, so it still reads the same file. The match uses tfUpper's current
        /// directory and file name.
        /// </summary>
        public static void MakeLinkManual(DTO.Transformation tfUpper, DTO.Transformation tfDependent)
        {
            tfUpper.AutoLink = false;
            DTO.Source sourceDependent = tfDependent.Sources.Find(s => s.AutoLink && s.SourcePath.Equals(Path.Combine(tfUpper.DestinationDirectory, tfUpper.FileName), StringComparison.InvariantCultureIgnoreCase));
            if (sourceDependent != null)
                sourceDependent.AutoLink = false;
        }

        #endregion connections
        #region validate
        /// <summary>
        /// Runs the type-specific validator and stores the outcome in the status. Both
        /// multi-to-single types share MultiText2Text, with true for the XML variant and false for
        /// the text variant. Types without a case throw ArgumentException.
        /// </summary>
        public static string Validate(DTO.Transformation transformation)
        {
            DTO.Enums.TransformationDefName tName = transformation.TransformationDef.TransformationDefNameAsEnum;

            string result;
            switch (tName)
            {
                case DTO.Enums.TransformationDefName.ChnToChannel:
                    result = BL.Transformations.Chn2Channel.Validate(transformation);
                    break;
                case DTO.Enums.TransformationDefName.DatabaseToXml:
                    result = BL.Transformations.Database2Xml.Validate(transformation);
                    break;
                case DTO.Enums.TransformationDefName.DummyOperations:
                    result = BL.Transformations.DummyOperations.Validate(transformation);
                    break;
                case DTO.Enums.TransformationDefName.ExcelToPicture:
                    result = BL.Transformations.Excel2Picture.Validate(transformation);
                    break;
                case DTO.Enums.TransformationDefName.FacebookToXml:
                    result = BL.Transformations.Facebook2Xml.Validate(transformation);
                    break;
                case DTO.Enums.TransformationDefName.FileCopy:
                    result = BL.Transformations.FileCopy.Validate(transformation);
                    break;
                case DTO.Enums.TransformationDefName.HtmlToPicture:
                    result = BL.Transformations.Webpage2Picture.Validate(transformation);
                    break;
                case DTO.Enums.TransformationDefName.MultipleXmlToSingleXml:
                    result = BL.Transformations.MultiText2Text.Validate(transformation, true);
                    break;
                case DTO.Enums.TransformationDefName.PictureToPicture:
                    result = BL.Transformations.Picture2Picture.Validate(transformation);
                    break;
                case DTO.Enums.TransformationDefName.RegisterEmbeddedSources:
                    result = BL.Transformations.RegisterEmbeddedSourceItems.Validate(transformation);
                    break;
                case DTO.Enums.TransformationDefName.XmlToChn:
                    result = BL.Transformations.Xml2Chn.Validate(transformation);
                    break;
                case DTO.Enums.TransformationDefName.XmlToDatabase:
                    result = BL.Transformations.Xml2Database.Validate(transformation);
                    break;
                case DTO.Enums.TransformationDefName.XmlToXml:
                    result = BL.Transformations.Xml2Xml.Validate(transformation);
                    break;
                case DTO.Enums.TransformationDefName.TwitterToXml:
                    result = BL.Transformations.Twitter2Xml.Validate(transformation);
                    break;
                case DTO.Enums.TransformationDefName.TwitterToDatabase:
                    result = BL.Transformations.Twitter2Database.Validate(transformation);
                    break;
                case DTO.Enums.TransformationDefName.MultipleTextToSingleText:
                    result = BL.Transformations.MultiText2Text.Validate(transformation, false);
                    break;
                case DTO.Enums.TransformationDefName.JsonToXml:
                    result = BL.Transformations.JsonToXml.Validate(transformation);
                    break;
                case DTO.Enums.TransformationDefName.SendData:
                    result = BL.Transformations.SendData.Validate(transformation);
                    break;
                default:
                    throw new ArgumentException("Invalid Transformation type");
            }
            // A clean result only lifts an Invalid status back to Idle, so other statuses such as
            // Repaired remain. Any message sets Invalid, with the messages as StatusInfo.
            if (result.IsNullOrBlanc())
            {
                if (transformation.StatusAsEnum == DTO.Enums.TfStatus.Invalid)
                {
                    transformation.StatusAsEnum = DTO.Enums.TfStatus.Idle;
                    transformation.StatusInfo = "";
                }
            }
            else
            {
                transformation.StatusAsEnum = DTO.Enums.TfStatus.Invalid;
                transformation.StatusInfo = result;
            }
            return result;
        }
        #endregion validate
        #region serialisation
        #region import
        /// <summary>
        /// Binds imported filters to this transformation's change detector and resolves their
        /// FilterDef and PropertyDefs from DAL by name. Any unknown filter or property name throws
        /// and stops the import.
        /// </summary>
        public static string PrepareForImport(DTO.Transformation transformation)
        {
            string result = "";
            foreach (DTO.Filter filter in transformation.Filters)
            {
                filter.DataChangedDetector = transformation.DataChangedDetector;
                filter.FilterDef = DAL.FilterDef.GetByFilterDefName(filter.FilterDefName);
                if (filter.FilterDef == null)
                    throw new ApplicationException($"filter {filter.FilterDefName} is not valid");
                filter.Properties.ForEach(fProperty =>
                {
                    fProperty.FilterDefName = filter.FilterDefName;
                    fProperty.PropertyDef = DAL.PropertyDef.GetByDefNames(filter.FilterDefName, fProperty.PropertyDefName);
                    if (fProperty.PropertyDef == null)
                        throw new ApplicationException($"filter property {fProperty.PropertyDefName} is not valid");
                });
            }
            // Only XmlToXml has an extra import step. Every other type returns an empty string.
            switch (transformation.TransformationDef.TransformationDefNameAsEnum)
            {
                case DTO.Enums.TransformationDefName.XmlToXml:
                    result = BL.Transformations.Xml2Xml.PrepareForImport(transformation);
                    break;
                default:
                    break;
            }
            return result;
        }
        #endregion import
        #endregion serialisation
        #region misc
        /// <summary>
        /// Clears LastFetched on every source, with no other state changed.
        /// </summary>
        public static void ResetLastFetchedFields(DTO.Transformation transformation)
        {
            foreach (DTO.Source source in transformation.Sources)
                source.LastFetched = null;
        }

        /// <summary>
        /// OAuth2 sources are allowed only for HtmlToPicture.
        /// </summary>
        public static bool IsOauth2SourceAllowed(DTO.Transformation transformation)
        {
            return transformation.TransformationDef.TransformationDefNameAsEnum == DTO.Enums.TransformationDefName.HtmlToPicture;
        }

        /// <summary>
        /// REST API sources are allowed for every type except the four listed here.
        /// </summary>
        public static bool IsRestApiSourceAllowed(DTO.Transformation transformation)
        {
            switch (transformation.TransformationDef.TransformationDefNameAsEnum)
            {
                case DTO.Enums.TransformationDefName.FacebookToXml:
                case DTO.Enums.TransformationDefName.HtmlToPicture:
                case DTO.Enums.TransformationDefName.TwitterToDatabase:
                case DTO.Enums.TransformationDefName.TwitterToXml:
                    return false;
                default:
                    return true;
            }
        }
        #endregion misc
    }
}
