/*
 * Runs a test transformation whose filters may only be JustWait or ThrowException. Process first
 * calls Validate. Validate gathers every problem into one text, marks the transformation Invalid
 * and returns a message, so any non-blank result stops the run before the destination folder is
 * touched. A valid transformation has its destination folder cleaned and is then handed to
 * SourceProcessor once, with null in place of a source object.
 */
using DTO;
using DTO.Enums;
using Cylerio.CommonLibrary.Extensions;
using System;
using System.Text;
using System.Threading;

namespace BL.Transformations
{
    /// <summary>
    /// Just to test
    /// </summary>
    internal static class DummyOperations
    {
        internal static void Process(DTO.Job dtoJob, DTO.Transformation dtoTransformation, CancellationToken token, bool overwriteTarget)
        {
            // Validate has already stored the Invalid status and its reason on the transformation,
            // so returning here leaves that state as the result.
            if (!Validate(dtoTransformation).IsNullOrBlanc()) return;
            Transformation.CleanDestinationFolder(dtoTransformation);
            SourceProcessor.ProcessSource(dtoTransformation, null, token);
        }

        internal static string Validate(DTO.Transformation transformation)
        {
            StringBuilder sb = new StringBuilder();
            if (!transformation.DestinationDirectory.IsNullOrBlanc()) sb.AppendLine("Destination directory not allowed");
            if (!transformation.FileName.IsNullOrBlanc()) sb.AppendLine("Destination filename not allowed");

            sb.Append(Transformation.ValidateSources(transformation));

            // A non-blank repair report counts as an error by itself. The filters are then not
            // checked one by one, and because the report makes the builder non-empty, the
            // transformation still ends Invalid.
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

                    if (filter.FilterDefNameAsEnum == FilterDefName.JustWait)
                    {
                    }
                    else if (filter.FilterDefNameAsEnum == FilterDefName.ThrowException)
                    {
                        // A ThrowException filter needs a non-blank Message property. JustWait has
                        // no extra check.
                        if (filter.GetPropertyByEnum(PropertyDefName.Message).PropertyValue.IsNullOrBlanc())
                            sb.AppendLine("Message cannot be empty");
                    }
                    else sb.AppendLine("This filtertype is not allowed: " + filter.FilterDefName);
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
