using System;
using System.Text;
using System.Threading;
using DTO.Enums;
using Cylerio.CommonLibrary.Extensions;

namespace BL.Transformations
{
    /// <summary>
    /// Transformation: each XML source through its text filters (Xslt, Encryption,
    /// FindAndReplace, EmbeddedSource, in order) to an XML file.
    /// </summary>
    static partial class Xml2Xml
    {
        internal static void Process(DTO.Job dtoJob, DTO.Transformation dtoTransformation, CancellationToken token, bool overwriteTarget)
        {
            if (!Validate(dtoTransformation).IsNullOrBlanc()) return;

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
            foreach (DTO.Source source in dtoTransformation.Sources)
            {
                SourceProcessor.ProcessSource(dtoTransformation, source, token);
            }
        }

        internal static string Validate(DTO.Transformation transformation)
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
                    switch (filter.FilterDefNameAsEnum)
                    {
                        case FilterDefName.Xslt:
                            sb.Append(Common.ValidateXsl(filter.GetPropertyByEnum(PropertyDefName.Xslt).PropertyValue));
                            break;
                        case FilterDefName.EmbeddedSource:
                            sb.Append(BL.Filters.EmbeddedSourceFilter.Validate(filter));
                            break;
                        case FilterDefName.Encryption:
                        case FilterDefName.FindAndReplace:
                            break;
                        default:
                            sb.AppendLine("This filtertype is not allowed: " + filter.FilterDefName);
                            break;
                    }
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

        /// <summary>
        /// An imported XmlToXml transformation is checked for stylesheets that do not load.
        /// </summary>
        internal static string PrepareForImport(DTO.Transformation transformation)
        {
            StringBuilder sb = new StringBuilder();
            foreach (DTO.Filter filter in transformation.Filters.FindAll(f => f.FilterDefNameAsEnum == FilterDefName.Xslt))
            {
                DTO.Property xslt = filter.GetPropertyByEnum(PropertyDefName.Xslt);
                if (xslt != null)
                    sb.Append(Common.ValidateXsl(xslt.PropertyValue));
            }
            return sb.ToString();
        }
    }
}
