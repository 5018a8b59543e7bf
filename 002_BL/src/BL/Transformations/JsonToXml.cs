using System;
using System.Text;
using System.Threading;
using DTO.Enums;
using Cylerio.CommonLibrary.Extensions;

namespace BL.Transformations
{
    /// <summary>
    /// Transformation: a JSON source to an XML file, optionally surrounded by a header and footer
    /// (SurroundWith). The conversion is TextFilters.ApplyJsonToXmlConversion.
    /// </summary>
    internal static class JsonToXml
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
                    if (filter.FilterDefNameAsEnum != FilterDefName.SurroundWith)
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
