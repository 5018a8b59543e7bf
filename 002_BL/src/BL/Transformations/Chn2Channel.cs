using DTO.Enums;
using DTO;
using Cylerio.CommonLibrary.Extensions;
using System.Text;
using System;
using Cylerio.CommonLibrary;
using System.Linq;
using System.Threading;

namespace BL.Transformations
{
    /// <summary>
    /// Validates and runs a transformation that copies channel data.
    /// </summary>
    internal static class Chn2Channel
    {
        /// <summary>
        /// Destination folders are created before the existence check, so they exist even when the
        /// run is skipped.
        /// </summary>
        internal static void Process(DTO.Job dtoJob, DTO.Transformation dtoTransformation, System.Threading.CancellationToken token, bool overwriteTarget)
        {
            if (Validate(dtoTransformation).IsNullOrBlanc()) // If validation ok
            {
                // Create Destination folders
                Transformation.CreateDestinationFolder(dtoTransformation);
                bool hasSourceTimestampFilter = !Transformation.IgnoreCheckSourceTimestamp && dtoTransformation.CheckSourceTimestamp;

                // Process source
                bool targetExists = Common.TargetExists(dtoTransformation);
                if (!overwriteTarget && targetExists)
                {
                    dtoTransformation.StatusAsEnum = TfStatus.Skipped; // Notify the caller that we skipped this transformation
                    dtoTransformation.StatusInfo = "skipped"; // Notify the caller that we skipped this transformation
                    return;    // Don't do anything
                }
                else
                {
                    // Clears the stored last-fetched values when the target is missing so a
                    // timestamp check cannot skip recreating it.
                    if (!targetExists && hasSourceTimestampFilter)
                        Transformation.ResetLastFetchedFields(dtoTransformation); // If the target does not exist, but we are given a LM filter, we need to invalidate the LM stored in the filter                

                    // Checks result, sets states. 
                    Transformation.CleanDestinationFolder(dtoTransformation);

                    var mySourceProcessor = new Action<DTO.Transformation, DTO.Source, System.Threading.CancellationToken>(SourceProcessor.ProcessSource);
                    mySourceProcessor(dtoTransformation, dtoTransformation.Sources[0], token);
                }
            }
        }

        /// <summary>
        /// Delegates destination and source checks to Transformation; this type accepts no filters
        /// at all.
        /// </summary>
        internal static string Validate(DTO.Transformation transformation)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Transformation.ValidateFileDestination(transformation, true));
            sb.Append(Transformation.ValidateSources(transformation));

            // Filters
            if (transformation.Filters.Count > 0)
                sb.AppendLine("No filters allowed");

            // Result
            if (sb.Length > 0)
            {
                transformation.StatusAsEnum = TfStatus.Invalid;
                transformation.StatusInfo = sb.ToString();
                return "Transformation [" + transformation.TransformationName + "] has errors:" + Environment.NewLine + sb.ToString();
            }
            else
                return "";
        }        
    }
}
