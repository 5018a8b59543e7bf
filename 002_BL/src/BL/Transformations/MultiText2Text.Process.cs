using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using DTO.Enums;
using Cylerio.CommonLibrary.Extensions;

namespace BL.Transformations
{
    /// <summary>
    /// Transformation: all files of all sources (wildcards allowed), in source order and by name,
    /// joined into one file between the header and footer of the SurroundWith (xml) or
    /// TextSurroundWith (text) filter. For xml the declaration of each part is left out.
    /// </summary>
    static partial class MultiText2Text
    {
        internal static void Process(DTO.Job dtoJob, DTO.Transformation dtoTransformation, CancellationToken token, bool overwriteTarget, bool isXml)
        {
            if (!Validate(dtoTransformation, isXml).IsNullOrBlanc()) return;

            Transformation.CreateDestinationFolder(dtoTransformation);

            bool targetExists = Common.TargetExists(dtoTransformation);
            if (!overwriteTarget && targetExists)
            {
                dtoTransformation.StatusAsEnum = TfStatus.Skipped;
                dtoTransformation.StatusInfo = "skipped";
                return;
            }
            Transformation.CleanDestinationFolder(dtoTransformation);

            // The status becomes Running only after the skip check, so a skipped run keeps
            // Skipped.
            dtoTransformation.StatusAsEnum = TfStatus.Running;
            dtoTransformation.StatusInfo = "Running since " + DateTime.Now.ToString("G");

            DTO.Filter surroundWith = dtoTransformation.Filters.Find(f => f.FilterDefNameAsEnum == (isXml ? FilterDefName.SurroundWith : FilterDefName.TextSurroundWith));
            string localCacheDir = Transformation.IsDestinationFolderDirectAccessible(dtoTransformation) ? dtoTransformation.DestinationDirectory : MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory).Value;
            string targetFileName = null;
            // The GUID keeps temp files of parallel runs of the same transformation apart.
            string tempFile = Path.Combine(MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory).Value, "np$" + dtoTransformation.Id.ToString("X") + "-" + Guid.NewGuid().ToString());
            try
            {
                using (StreamWriter writer = new StreamWriter(tempFile, false, Encoding.Default))
                {
                    if (surroundWith != null)
                        writer.WriteLine(surroundWith.GetPropertyByEnum(PropertyDefName.Header).PropertyValue);
                    foreach (DTO.Source source in dtoTransformation.Sources)
                    {
                        foreach (string sourceFile in SourceProcessor.GetMatchingSources(source))
                        {
                            token.ThrowIfCancellationRequested();
                            // The target name comes from the first matching source file only.
                            if (targetFileName == null)
                                targetFileName = Common.ApplyWildcardNaming(sourceFile, dtoTransformation.FileName, 1);
                            using (LocalCache cache = new LocalCache(sourceFile, dtoTransformation.Id, source, token, false))
                            using (StreamReader reader = Common.GetContainerStream(cache.CachedFileName))
                            {
                                string content = reader.ReadToEnd();
                                if (isXml)
                                    content = Regex.Replace(content, @"^\s*<\?xml[^>]*\?>\s*", "");
                                // Trailing line breaks are trimmed, so each part ends with exactly
                                // one line break.
                                writer.WriteLine(content.TrimEnd('\r', '\n'));
                            }
                        }
                    }
                    if (surroundWith != null)
                        writer.WriteLine(surroundWith.GetPropertyByEnum(PropertyDefName.Footer).PropertyValue);
                }
                // No matching source file is an error; the finally block still removes the temp
                // file.
                if (targetFileName == null)
                    throw new ApplicationException("Source not found.");
                string targetPath = Path.Combine(localCacheDir, targetFileName);
                // The target is overwritten, then moved into the destination folder when it is not
                // already there.
                File.Copy(tempFile, targetPath, true);
                Transformation.MoveToDestinationFolder(dtoTransformation, targetPath, targetFileName);
            }
            catch (Exception ex) when (!(ex is ApplicationException) && !(ex is OperationCanceledException))
            {
                // A source that cannot be read (web error, time out, file error) ends the
                // transformation in error, as in the filters of the other transformations.
                throw new ApplicationException(ex.Message, ex);
            }
            finally
            {
                // Runs on every path, so no temp file stays in the cache directory.
                File.Delete(tempFile);
            }

            dtoTransformation.StatusAsEnum = TfStatus.Ready;
            dtoTransformation.LastExecuted = DateTime.Now;
            dtoTransformation.StatusInfo = "Successfully executed: " + dtoTransformation.LastExecuted.Value.ToString("G");
        }

        internal static string Validate(DTO.Transformation transformation, bool isXml)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(Transformation.ValidateFileDestination(transformation, true));
            sb.Append(Transformation.ValidateSources(transformation));

            string repairedFilters = Transformation.RepairFilters(transformation);
            if (!repairedFilters.IsNullOrBlanc())
            {
                sb.AppendLine("Repaired: ");
                sb.AppendLine(repairedFilters);
            }
            else
            {
                foreach (DTO.Filter filter in transformation.Filters)
                {
                    sb.Append(Transformation.ValidateFilter(transformation, filter));
                    // Only the surround filter for the chosen mode is allowed: SurroundWith for
                    // xml, TextSurroundWith for text.
                    if (filter.FilterDefNameAsEnum != (isXml ? FilterDefName.SurroundWith : FilterDefName.TextSurroundWith))
                        sb.AppendLine("Unexpected filter found: " + filter.FilterDefName);
                }
            }

            if (sb.Length > 0)
            {
                transformation.StatusAsEnum = TfStatus.Invalid;
                transformation.StatusInfo = sb.ToString();
                return "Transformation [" + transformation.TransformationName + "] has errors:" + Environment.NewLine + sb.ToString();
            }
            return "";
        }
    }
}
