/*
 * Runs a source-only transformation using the same sequence as the others. Process stops when
 * Validate reports errors and skips when a target exists and overwriting is off. Otherwise it
 * cleans the destination and passes the first source to SourceProcessor.ProcessSource. Validate
 * rejects any filter, and it requires the first source to have a positive Id.
 */
using System;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Cylerio.CommonLibrary.Extensions;
using NpNetUtils;
using DTO.Enums;

namespace BL.Transformations
{
    internal static class RegisterEmbeddedSourceItems
    {
        internal static void Process(DTO.Job dtoJob, DTO.Transformation dtoTransformation, CancellationToken token, bool overwriteTarget)
        {
            if (!Validate(dtoTransformation).IsNullOrBlanc())
                return;
            Transformation.CreateDestinationFolder(dtoTransformation);
            // Unlike Picture2Picture, the last-fetched fields are never reset here.
            if (!overwriteTarget && Common.TargetExists(dtoTransformation))
            {
                dtoTransformation.StatusAsEnum = TfStatus.Skipped;
                dtoTransformation.StatusInfo = "skipped";
                return;
            }
            Transformation.CleanDestinationFolder(dtoTransformation);
            // Only the first source is processed.
            SourceProcessor.ProcessSource(dtoTransformation, dtoTransformation.Sources[0], token);
        }


        //***** helpers *****
        internal static string Validate(DTO.Transformation transformation)
        {
            //repair & validate
            var message = new System.Text.StringBuilder();
            message.Append(Transformation.ValidateFileDestination(transformation, true));
            message.Append(Transformation.ValidateSources(transformation));
            // An Id of 0 or below means the source has no stored record yet; a missing source is
            // already reported by ValidateSources.
            if (transformation.Sources.Count > 0 && transformation.Sources[0].Id <= 0)
                message.Append(@"The job must be saved before you can test this transformation");

            // A repair report is itself an error. Only when nothing was repaired does a non-empty
            // filter list become an error.
            var repaired = Transformation.RepairFilters(transformation);
            if (!repaired.IsNullOrBlanc())
            {
                message.AppendLine(@"Repaired: ");
                message.AppendLine(repaired);
            }
            else if (transformation.Filters.Count > 0)
                message.AppendLine("Filters not allowed for this transformation");

            // The missing-Id text is appended without a line break, so the next message follows it
            // on the same line.
            if (message.Length > 0)
            {
                transformation.StatusAsEnum = TfStatus.Invalid;
                transformation.StatusInfo = message.ToString();
                return "Transformation [" + transformation.TransformationName + "] has errors:" +
                        Environment.NewLine + message.ToString();
            }

            return "";
        }
    }

}
