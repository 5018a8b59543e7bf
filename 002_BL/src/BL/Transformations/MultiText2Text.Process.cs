using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using DTO.Enums;
using Cylerio.CommonLibrary.Extensions;

namespace BL.Transformations
{
    /// <summary>
    /// Transformation: every file of every source joined into one output, between the header
    /// and footer of the SurroundWith (XML) or TextSurroundWith (text) filter. XML sources give
    /// their root element, text sources their whole text.
    /// </summary>
    static partial class MultiText2Text
    {
        internal static void Process(DTO.Job dtoJob, DTO.Transformation dtoTransformation, CancellationToken token, bool overwriteTarget, bool isXml)
        {
            if (!Validate(dtoTransformation, isXml).IsNullOrBlanc()) return;

            Transformation.CreateDestinationFolder(dtoTransformation);

            bool checkSourceTimeStamp = !Transformation.IgnoreCheckSourceTimestamp && dtoTransformation.CheckSourceTimestamp;
            bool targetExists = Common.TargetExists(dtoTransformation);
            if (!overwriteTarget && targetExists)
            {
                dtoTransformation.StatusAsEnum = TfStatus.Skipped;
                dtoTransformation.StatusInfo = "skipped";
                return;
            }
            if (!targetExists && checkSourceTimeStamp) Transformation.ResetLastFetchedFields(dtoTransformation);

            Transformation.CleanDestinationFolder(dtoTransformation);

            DTO.Filter surround = dtoTransformation.Filters.Find(f => f.FilterDefNameAsEnum == (isXml ? FilterDefName.SurroundWith : FilterDefName.TextSurroundWith));
            var content = new StringBuilder();
            if (surround != null)
                content.AppendLine(surround.GetPropertyByEnum(PropertyDefName.Header).PropertyValue);
            foreach (DTO.Source source in dtoTransformation.Sources)
            {
                foreach (string file in SourceProcessor.GetMatchingSources(source))
                {
                    token.ThrowIfCancellationRequested();
                    using (var cache = new LocalCache(file, dtoTransformation.Id, source, token))
                    {
                        if (isXml)
                        {
                            var xmlDocument = new XmlDocument { XmlResolver = null };
                            xmlDocument.Load(cache.CachedFileName);
                            if (xmlDocument.DocumentElement != null)
                                content.AppendLine(xmlDocument.DocumentElement.OuterXml);
                        }
                        else
                        {
                            using (StreamReader reader = Common.GetContainerStream(cache.CachedFileName))
                                content.AppendLine(reader.ReadToEnd());
                        }
                    }
                }
            }
            if (surround != null)
                content.Append(surround.GetPropertyByEnum(PropertyDefName.Footer).PropertyValue);

            string workFolder = Transformation.IsDestinationFolderDirectAccessible(dtoTransformation) ? dtoTransformation.DestinationDirectory : MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory).Value;
            string fileName = dtoTransformation.FileName;
            string workPath = Path.Combine(workFolder, fileName);
            File.WriteAllText(workPath, content.ToString());
            Transformation.MoveToDestinationFolder(dtoTransformation, workPath, fileName);
            dtoTransformation.LastExecuted = DateTime.Now;
        }

        internal static string Validate(DTO.Transformation transformation, bool isXml)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Transformation.ValidateFileDestination(transformation, false));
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
                    if (filter.FilterDefNameAsEnum != (isXml ? FilterDefName.SurroundWith : FilterDefName.TextSurroundWith))
                        sb.AppendLine("This filtertype is not allowed: " + filter.FilterDefName);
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
