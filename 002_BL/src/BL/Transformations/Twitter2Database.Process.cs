using System;
using System.Text;
using System.Threading;
using DTO.Enums;
using Cylerio.CommonLibrary.Extensions;

namespace BL.Transformations
{
    /// <summary>
    /// Transformation: the tweets of a Twitter account's stream into a database table (through
    /// BL.ResultStore). It needs a source with a Twitter account and the DbConnection, TdTable and
    /// TdInsertQuery filters.
    /// </summary>
    public static partial class Twitter2Database
    {
        internal static void Process(DTO.Job dtoJob, DTO.Transformation dtoTransformation, CancellationToken token, bool overwriteTarget)
        {
            if (!Validate(dtoTransformation).IsNullOrBlanc()) return;
            SourceProcessor.ProcessSource(dtoTransformation, dtoTransformation.Sources[0], token);
        }

        internal static string Validate(DTO.Transformation transformation)
        {
            StringBuilder sb = new StringBuilder();
            if (transformation.Sources.Count != 1)
                sb.AppendLine("Exactly one source required.");
            else if (!transformation.Sources[0].TwitterAccountId.HasValue)
                sb.AppendLine("No Twitter account selected.");

            string repairedFilters = Transformation.RepairFilters(transformation);
            if (!repairedFilters.IsNullOrBlanc())
            {
                sb.AppendLine("Repaired: ");
                sb.AppendLine(repairedFilters);
            }
            else
            {
                foreach (FilterDefName required in new[] { FilterDefName.DbConnection, FilterDefName.TdTable, FilterDefName.TdInsertQuery })
                {
                    if (!transformation.Filters.Exists(f => f.FilterDefNameAsEnum == required))
                        sb.AppendLine("Filter required: " + required);
                }
                foreach (DTO.Filter filter in transformation.Filters)
                    sb.Append(Transformation.ValidateFilter(transformation, filter));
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
