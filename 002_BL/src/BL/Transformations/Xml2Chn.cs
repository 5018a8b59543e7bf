/*
 * Builds one channel-template XML file from XML sources through XSLT filters. Process runs in this
 * order: Validate, create the destination folder, skip if the target exists and overwriting is
 * off, reset last-fetched fields for a new target when timestamps are checked, clean the folder,
 * then process. Only the first entry of Sources is handed to SourceProcessor. Validation needs at
 * least one filter and accepts only Xslt, ChannelTemplate and EmbeddedSource filters.
 */
using DTO;
using DTO.Enums;
using Cylerio.CommonLibrary.Extensions;
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml.Xsl;

namespace BL.Transformations
{
    /// <summary>
    /// Transformation: a number of xml files to one channeltemplate xml file (via xslt)
    /// </summary>
    internal static class Xml2Chn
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
            SourceProcessor.ProcessSource(dtoTransformation, dtoTransformation.Sources[0], token);
        }

        internal static string Validate(DTO.Transformation transformation)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(Transformation.ValidateFileDestination(transformation, true));
            sb.Append(Transformation.ValidateSources(transformation));

            // An empty filter list is reported directly, and both the repair step and the
            // per-filter checks are skipped.
            if (transformation.Filters.Count == 0) sb.AppendLine("No filter(s) found");
            else
            {
                string repairedFilters = Transformation.RepairFilters(transformation);
                if (!repairedFilters.IsNullOrBlanc())
                {
                    sb.AppendLine("Repaired: ");
                    sb.AppendLine(repairedFilters);
                }
                else
                {
                    // Tracks whether a ChannelTemplate filter has been seen, so filter order
                    // matters: Xslt filters are accepted only before it, and a second
                    // ChannelTemplate is rejected. For example, Xslt then ChannelTemplate passes,
                    // while ChannelTemplate then Xslt adds an error.
                    bool foundChannelTemplate = false;
                    foreach (DTO.Filter filter in transformation.Filters)
                    {
                        sb.Append(Transformation.ValidateFilter(transformation, filter));

                        if (filter.FilterDefNameAsEnum == FilterDefName.Xslt)
                        {
                            if (foundChannelTemplate)
                                sb.AppendLine("xslt-filter not possible after Channeltemplate");
                            else
                            {
                                // For each accepted Xslt filter, its stylesheet path is checked by
                                // Common.ValidateXsl, and the returned text joins the error list.
                                string xslfile = filter.GetPropertyByEnum(PropertyDefName.Xslt).PropertyValue;

                                sb.Append(Common.ValidateXsl(xslfile));
                                continue;
                            }
                                    
                        }

                        else if (filter.FilterDefNameAsEnum == FilterDefName.ChannelTemplate)
                        {

                            if (foundChannelTemplate)
                                sb.AppendLine("Only one Channeltemplate allowed");
                            else
                            {
                                try
                                {
                                    // The Directory property must parse as an absolute URI. The
                                    // Uri constructor throws on a relative or malformed value, and
                                    // the exception message is added to the errors instead of
                                    // escaping.
                                    new Uri(filter.GetPropertyByEnum(PropertyDefName.Directory).PropertyValue, UriKind.Absolute);
                                }
                                catch (Exception ex)
                                {
                                    sb.AppendLine("The directory is not a valid absolute uri: " + ex.Message);
                                }
                            }
                            // This is set even for a duplicate, so every later ChannelTemplate is
                            // also reported.
                            foundChannelTemplate = true;

                        }
                        else if (filter.FilterDefNameAsEnum == FilterDefName.EmbeddedSource)
                        {
                            // EmbeddedSource filters are checked by EmbeddedSourceFilter.Validate
                            // and may appear before or after the channel template.
                            sb.Append(BL.Filters.EmbeddedSourceFilter.Validate(filter));
                        }
                        else
                        {
                            sb.AppendLine("Unexpected filter found: " + filter.FilterDefName);
                        }
                    }
                }
            }


            // Any collected text, including a repair report, marks the transformation Invalid and
            // is stored as StatusInfo. The returned message puts the transformation name in front
            // as a heading.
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
