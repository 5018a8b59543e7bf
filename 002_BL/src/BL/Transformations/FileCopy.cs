/*
 * Copies sources to a file destination without any filters. After Validate passes, the destination
 * folder is created and an existing target is left alone unless overwriteTarget is set. Then the
 * folder is cleaned and every source is passed in turn to SourceProcessor with the same
 * cancellation token.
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
    /// Just do a filecopy
    /// </summary>
    internal static class FileCopy
    {
        internal static void Process(DTO.Job dtoJob, DTO.Transformation dtoTransformation, CancellationToken token, bool overwriteTarget)
        {
            if (!Validate(dtoTransformation).IsNullOrBlanc()) return;

            Transformation.CreateDestinationFolder(dtoTransformation);
            
            // Timestamp checking applies only when the global IgnoreCheckSourceTimestamp switch is
            // off and this transformation asks for it.
            bool checkSourceTimeStamp = !Transformation.IgnoreCheckSourceTimestamp && dtoTransformation.CheckSourceTimestamp;

            bool targetExists = Common.TargetExists(dtoTransformation);
            if (!overwriteTarget && targetExists)
            {
                dtoTransformation.StatusAsEnum = TfStatus.Skipped;
                dtoTransformation.StatusInfo = "skipped";
                return;
            }
            // This runs only when no target exists yet and timestamp checking is on. An existing
            // target that is being overwritten keeps its last-fetched fields.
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

            // Any filter at all makes the transformation invalid, so Filters must be an empty
            // list.
            if (transformation.Filters.Count > 0) sb.AppendLine("No filters allowed for this transformation");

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
