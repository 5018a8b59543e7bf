/*
 * Runs a transformation that turns an existing picture into a new picture. It follows the same
 * sequence as the other transformations: validate, prepare the folder, skip or clean, then pass
 * the first source to SourceProcessor.ProcessSource. When no target exists and source-timestamp
 * checking is on, the last-fetched fields are reset before the folder is cleaned. Validate lets
 * Rotate, Crop, Resize, SetContentSize and Border appear anywhere. A Displaymode filter is
 * accepted only as the final filter, and only with a mode listed in its property definition.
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
    internal static class Picture2Picture
    {

        internal static void Process(DTO.Job dtoJob, DTO.Transformation dtoTransformation, CancellationToken token, bool overwriteTarget)
        {
            if (!Validate(dtoTransformation).IsNullOrBlanc())
                return;

            Transformation.CreateDestinationFolder(dtoTransformation);

            // The global IgnoreCheckSourceTimestamp switch overrides the transformation's own
            // CheckSourceTimestamp setting.
            bool checkSourceTimestamp = !Transformation.IgnoreCheckSourceTimestamp && dtoTransformation.CheckSourceTimestamp;
            bool targetExists = Common.TargetExists(dtoTransformation);
            // Both operands are bools, so & gives the same result here as &&. If the run goes
            // ahead, the last-fetched fields are reset only when no target exists and timestamp
            // checking is on.
            if (!overwriteTarget & targetExists)
            {
                dtoTransformation.StatusAsEnum = TfStatus.Skipped;
                dtoTransformation.StatusInfo = "skipped";
                return;
            }
            else if (!targetExists & checkSourceTimestamp)
                Transformation.ResetLastFetchedFields(dtoTransformation);
            Transformation.CleanDestinationFolder(dtoTransformation);

            // Only the first source is processed.
            SourceProcessor.ProcessSource(dtoTransformation, dtoTransformation.Sources[0], token);
        }


        //***** helpers *****
        internal static string Validate(DTO.Transformation transformation)
        {
            //repair & validate
            var message = new System.Text.StringBuilder();
            // Passes true where Database2Xml passes false. Source checks are left to
            // ValidateSources instead of being done here.
            message.Append(Transformation.ValidateFileDestination(transformation, true));
            message.Append(Transformation.ValidateSources(transformation));

            // A repair report counts as an error, so the value checks below run only when the
            // filters need no repair.
            var repaired = Transformation.RepairFilters(transformation);
            if (!repaired.IsNullOrBlanc())
            {
                message.AppendLine(@"Repaired: ");
                message.AppendLine(repaired);
            }
            else
            {
                foreach (var filter in transformation.Filters)
                {
                    if (filter.FilterDefNameAsEnum == FilterDefName.Rotate)
                    {
                        int angle;
                        // A non-integer value and an angle beyond 360 either way share one
                        // message. For example, 450 or "abc" fail, while -360 passes.
                        if (!Int32.TryParse(filter.GetPropertyByEnum(PropertyDefName.RotateAngle).PropertyValue, out angle) || Math.Abs(angle) > 360)
                            message.AppendLine("Angle must be an integer between -360 and +360 (degrees)");
                    }

                    else if (filter.FilterDefNameAsEnum == FilterDefName.Crop)
                    {
                        int x, y;
                        // Crop offsets must lie within -32767 to 32768 inclusive. Width and Height
                        // must both parse and be at least 1.
                        if (!Int32.TryParse(filter.GetPropertyByEnum(PropertyDefName.CropX).PropertyValue, out x) || !Int32.TryParse(filter.GetPropertyByEnum(PropertyDefName.CropY).PropertyValue, out y) || x < -32767 || x > 32768 || y < -32767 || y > 32768)
                            message.AppendLine("Crop x and y must have values between -32767 and +32768");

                        int width, height;
                        if (!Int32.TryParse(filter.GetPropertyByEnum(PropertyDefName.Width).PropertyValue, out width) || !Int32.TryParse(filter.GetPropertyByEnum(PropertyDefName.Height).PropertyValue, out height) || width < 1 || height < 1)
                            message.AppendLine("Size (width x height) out of range (Minimum 1 x 1)");
                    }
                    else if (filter.FilterDefNameAsEnum == FilterDefName.Resize)
                    {
                        int width, height;
                        if (!Int32.TryParse(filter.GetPropertyByEnum(PropertyDefName.Width).PropertyValue, out width) || !Int32.TryParse(filter.GetPropertyByEnum(PropertyDefName.Height).PropertyValue, out height) || width < 1 || height < 1)
                            message.AppendLine("Size (width x height) out of range (Minimum 1 x 1)");

                    }
                    else if (filter.FilterDefNameAsEnum != FilterDefName.SetContentSize && filter.FilterDefNameAsEnum != FilterDefName.Border)
                    {
                        // Only filters other than the five picture types reach here. Such a filter
                        // is accepted only if it is Displaymode and sits at the last index;
                        // anything else produces both position messages.
                        if (filter.FilterDefNameAsEnum == FilterDefName.Displaymode && transformation.Filters.IndexOf(filter) == transformation.Filters.Count - 1)
                        {
                            // Items is split on commas without trimming, so the mode must match an
                            // item exactly, including any spaces.
                            var mode = filter.GetPropertyByEnum(PropertyDefName.Displaymode).PropertyValue;
                            // Unlike Webpage2Picture, the mode is checked against the property
                            // definition's item list (one of its comma-separated items).
                            if (!filter.GetPropertyByEnum(PropertyDefName.Displaymode).PropertyDef.Items.Split(',').Contains(mode))
                                message.AppendLine(String.Format("Invalid displaymode: {0}", mode));
                        }
                        else
                        {
                            message.AppendLine(String.Format("Unexpected filter on this position: {0}", filter.FilterDefName));
                            message.AppendLine(String.Format("Picturefilters come first. Displaymode can only be the last filter.{0}", filter.FilterDefName));
                        }

                    }
                }
            }

            // Any appended text, including a repair report, marks the transformation Invalid.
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
