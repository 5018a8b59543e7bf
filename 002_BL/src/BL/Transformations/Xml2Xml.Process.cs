using System;
using System.Text;
using System.Threading;
using DTO.Enums;
using Cylerio.CommonLibrary.Extensions;

namespace BL.Transformations
{
    /// <summary>
    /// Transformation: an xml file through its filters (Xslt, Encryption, FindAndReplace,
    /// EmbeddedSource), in their order, to another xml file.
    /// </summary>
    static partial class Xml2Xml
    {
        /// <summary>
        /// Same sequence as the file copy: validate, create the destination folder, skip an
        /// existing target unless overwriting, clean, then run the filters on each source.
        /// </summary>
        internal static void Process(DTO.Job dtoJob, DTO.Transformation dtoTransformation, CancellationToken token, bool overwriteTarget)
        {
            // Validate sets the Invalid status and its text itself.
            if (!Validate(dtoTransformation).IsNullOrBlanc()) return;

            // The folder must exist before the target check and the clean.
            Transformation.CreateDestinationFolder(dtoTransformation);

            // The global IgnoreCheckSourceTimestamp overrides this transformation's own setting.
            bool checkSourceTimeStamp = !Transformation.IgnoreCheckSourceTimestamp && dtoTransformation.CheckSourceTimestamp;

            bool targetExists = Common.TargetExists(dtoTransformation);
            // An existing target is skipped rather than failed when overwriting is off.
            if (!overwriteTarget && targetExists)
            {
                dtoTransformation.StatusAsEnum = TfStatus.Skipped;
                dtoTransformation.StatusInfo = "skipped";
                return;
            }
            // With no target left, the last-fetched marks are reset, so the timestamp check starts
            // afresh.
            if (!targetExists && checkSourceTimeStamp) Transformation.ResetLastFetchedFields(dtoTransformation);

            // Cleaning comes after the skip check, so a skipped run leaves the destination
            // untouched.
            Transformation.CleanDestinationFolder(dtoTransformation);

            // Sources run in list order, and each one gets the run's token.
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

            // After a repair, the repair report replaces the filter checks for this run.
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
                    // Each filter gets the general check, then the check for its type. Any type
                    // not listed here is an error.
                    switch (filter.FilterDefNameAsEnum)
                    {
                        case FilterDefName.Xslt:
                            sb.Append(Common.ValidateXsl(filter.GetPropertyByEnum(PropertyDefName.Xslt).PropertyValue));
                            break;
                        case FilterDefName.Encryption:
                            // An ApplicationException raised while reading the algorithm becomes a
                            // validation message and does not end the validation.
                            try
                            {
                                // Only AES256 requires a key.
                                if (BL.Filters.EncryptionAlgorithmConvertor.ToEnum(filter.GetPropertyByEnum(PropertyDefName.EncAlgorithm).PropertyValue) == EncryptionAlgorithm.AES256
                                    && filter.GetPropertyByEnum(PropertyDefName.EncKey).PropertyValue.IsNullOrBlanc())
                                    sb.AppendLine("Encryption key cannot be empty");
                            }
                            catch (ApplicationException ex)
                            {
                                sb.AppendLine(ex.Message);
                            }
                            break;
                        case FilterDefName.FindAndReplace:
                            // IsNullOrEmpty, not a blank check, so a find string of spaces only is
                            // accepted.
                            if (string.IsNullOrEmpty(filter.GetPropertyByEnum(PropertyDefName.FindString).PropertyValue))
                                sb.AppendLine("Find what cannot be empty");
                            else if (filter.GetPropertyByEnum(PropertyDefName.SearchMode).PropertyValue == "regexp")
                                sb.Append(Common.ValidateRegex(filter.GetPropertyByEnum(PropertyDefName.FindString).PropertyValue));
                            break;
                        case FilterDefName.EmbeddedSource:
                            sb.Append(BL.Filters.EmbeddedSourceFilter.Validate(filter));
                            break;
                        default:
                            sb.AppendLine("Unexpected filter found: " + filter.FilterDefName);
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

        /// <summary>XmlToXml needs no preparation on import.</summary>
        internal static string PrepareForImport(DTO.Transformation transformation)
        {
            return "";
        }
    }
}
