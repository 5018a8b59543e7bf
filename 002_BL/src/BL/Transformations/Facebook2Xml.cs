/*
 * Runs a transformation that reads Facebook Graph API data into XML. Process calls Validate first
 * and goes on only when it returns an empty string. It then creates the destination folder and
 * skips the run if a target already exists and overwriting is off. Otherwise it cleans the
 * destination and hands the one source to SourceProcessor.ProcessSource. Validate gathers error
 * lines in a StringBuilder, and any text at all marks the transformation Invalid.
 */
using System.Text;
using DTO.Enums;
using DTO;
using Cylerio.CommonLibrary.Extensions;

namespace BL.Transformations
{
    internal static class Facebook2Xml
    {
        internal static void Process(DTO.Job dtoJob, DTO.Transformation dtoTransformation, System.Threading.CancellationToken token, bool overwriteTarget)
        {
            // Validate has already set the Invalid status and StatusInfo when it returns text, so
            // Process has nothing left to do in that case.
            if (Validate(dtoTransformation).IsNullOrBlanc()) // If validation ok
            {
                // Create Destination folders
                Transformation.CreateDestinationFolder(dtoTransformation);

                // Process source
                if (!overwriteTarget && Common.TargetExists(dtoTransformation))
                {
                    // The destination folder was created just above, so it exists even when the
                    // run is skipped.
                    dtoTransformation.StatusAsEnum = TfStatus.Skipped; // Notify the caller that we skipped this transformation
                    dtoTransformation.StatusInfo = "skipped"; // Notify the caller that we skipped this transformation
                    return;    // Don't do anything
                }
                else
                {
                    // Checks result, sets states. 
                    Transformation.CleanDestinationFolder(dtoTransformation);

                    // Validate passes only with exactly one source, so Sources[0] is that source.
                    var mySourceProcessor = new System.Action<DTO.Transformation, DTO.Source, System.Threading.CancellationToken>(SourceProcessor.ProcessSource);
                    mySourceProcessor(dtoTransformation, dtoTransformation.Sources[0], token);
                }
            }
        }

        internal static string Validate(DTO.Transformation transformation)
        {
            StringBuilder sb = new StringBuilder();
            // Chn2Channel and Xml2Database pass true here, while this validator passes false.
            sb.Append(Transformation.ValidateFileDestination(transformation, false));

            // The source count must be exactly one, so both zero and two or more add an error
            // line.
            if (transformation.Sources.Count == 0)
                sb.AppendLine("No source specified");
            else
                if (transformation.Sources.Count > 1)
                sb.AppendLine("Only one source allowed");
                        
            // Filters
            if (transformation.Filters.Count == 0)
                sb.AppendLine("No filter specified");
            else
            if (transformation.Filters.Count > 1)
                sb.AppendLine("Only one filter allowed");
            else
            {
                // A non-empty repair report counts as an error: it goes into sb, so this run is
                // marked Invalid even though the filters were changed.
                string repairResult = Transformation.RepairFilters(transformation);
                if (!repairResult.IsNullOrBlanc())
                {
                    sb.AppendLine("Repaired: ");
                    sb.AppendLine(repairResult);
                }
                else
                {
                    DTO.Filter f = transformation.Filters[0];
                    // Only a FacebookGraphApi filter gets its parameter checked. A single filter
                    // of any other type passes with no further check.
                    if (f.FilterDefNameAsEnum == FilterDefName.FacebookGraphApi)
                    {
                        // Filters: Graph APi | Validate parameter is not empty
                        if ((f.GetPropertyByEnum(PropertyDefName.FacebookGraphParameter).PropertyValue ?? "").IsNullOrBlanc())
                            sb.AppendLine("Graph API parameter is empty. Enter a valid parameter (use Facebooks Graph API Explorer).");
                    }
                }                
            }

            // Result
            if (sb.Length > 0)
            {
                transformation.StatusAsEnum = TfStatus.Invalid;
                transformation.StatusInfo = sb.ToString();
                // Callers treat any non-empty return as a failure, and the same text without the
                // header is also kept in StatusInfo.
                return "Transformation [" + transformation.TransformationName + "] has errors:" + System.Environment.NewLine + sb.ToString();
            }
            else
                return "";
        }
    }
}
