/*
 * Runs a transformation whose filters start with browser settings and end with picture settings,
 * using the same validate, skip-or-clean, then process sequence as the other transformations.
 * Validate enforces the filter order with a phase counter that only moves forward: Browsersize and
 * Wait first, then Rotate, Crop, Resize, SetContentSize and Border, then a closing Displaymode. A
 * filter that does not fit the current phase moves the counter on and is checked again by the next
 * phase in the same pass. A single filter can therefore pass through all three phases.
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
    internal static class Webpage2Picture
    {

        internal static void Process(DTO.Job dtoJob, DTO.Transformation dtoTransformation, CancellationToken token, bool overwriteTarget)
        {
            if (!Validate(dtoTransformation).IsNullOrBlanc())
                return;

            Transformation.CreateDestinationFolder(dtoTransformation);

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

            // A repair report counts as an error, so the order and value checks run only when the
            // filters need no repair.
            var repaired = Transformation.RepairFilters(transformation);
            if (!repaired.IsNullOrBlanc())
            {
                message.AppendLine(@"Repaired: ");
                message.AppendLine(repaired);
            }
            else
            {
                // phase is never decremented, so a filter of an earlier group that appears later
                // gets position errors. Example: with Browsersize, Rotate, Wait, Rotate moves
                // phase to 2. Wait then fails the phase 2 types, moves phase to 3, and is reported
                // as unexpected.
                int phase = 1;

                foreach (var filter in transformation.Filters)
                {
                    // ValidateFilter runs on every filter regardless of phase, before the order
                    // checks.
                    message.Append(Transformation.ValidateFilter(transformation, filter));

                    if (phase == 1)
                    {
                        //Browserfilters go first
                        if (filter.FilterDefNameAsEnum == FilterDefName.Browsersize)
                        {
                            // A non-numeric value is reported like an out-of-range one;
                            // RepairFilters does not check values.
                            int width, height;
                            // Width must be at least 116 and height at least 30; for example, 800
                            // x 20 fails on the height.
                            if (!Int32.TryParse(filter.GetPropertyByEnum(PropertyDefName.Width).PropertyValue, out width) || !Int32.TryParse(filter.GetPropertyByEnum(PropertyDefName.Height).PropertyValue, out height) || width < 116 || height < 30)
                                message.AppendLine("Browsersize (width x height) out of range (Minimum 116 x 30)");
                        }

                        else if (filter.FilterDefNameAsEnum == FilterDefName.Wait)
                        {
                            int waitTimeSec;
                            // Zero is rejected as well as negative values.
                            if (!Int32.TryParse(filter.GetPropertyByEnum(PropertyDefName.WaitTimeSec).PropertyValue, out waitTimeSec) || waitTimeSec <= 0)
                                message.AppendLine("Waittime must be a positive integer");
                        }

                        else
                            phase = 2; //picture-filters may come next
                    }

                    // Not an else branch: the filter that ended phase 1 is checked by phase 2 in
                    // the same pass.
                    if (phase == 2)
                    {
                        if (filter.FilterDefNameAsEnum == FilterDefName.Rotate)
                        {
                            int angle;
                            if (!Int32.TryParse(filter.GetPropertyByEnum(PropertyDefName.RotateAngle).PropertyValue, out angle) || Math.Abs(angle) > 360)
                                message.AppendLine("Angle out of range (from -360 to +360)");
                        }

                        else if (filter.FilterDefNameAsEnum == FilterDefName.Crop)
                        {
                            int x, y;
                            if (!Int32.TryParse(filter.GetPropertyByEnum(PropertyDefName.CropX).PropertyValue, out x) || !Int32.TryParse(filter.GetPropertyByEnum(PropertyDefName.CropY).PropertyValue, out y) || x < -32767 || x > 32768 || y < -32767 || y > 32768)
                                message.AppendLine("Crop x, y out of range (from -32767 to +32768)");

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
                            phase = 3; //Displaymode may follow at last
                    }

                    //Displaymode goes last
                    if (phase == 3)
                    {
                        // Reached by the filter that moved phase to 3 and by every later filter,
                        // so only Displaymode filters may appear from that point on.
                        if (filter.FilterDefNameAsEnum == FilterDefName.Displaymode)
                        {
                            var mode = filter.GetPropertyByEnum(PropertyDefName.Displaymode).PropertyValue;
                            // Contains uses exact string equality, so the mode must match one of
                            // these five names including case.
                            if (!new[] { "Center", "Normal", "Stretch", "Tile", "Zoom" }.Contains(mode))
                                message.AppendLine(String.Format("Invalid displaymode: {0}", mode));
                        }
                        else
                        {
                            message.AppendLine(String.Format("Unexpected filter on this position: {0}", filter.FilterDefName));
                            message.AppendLine(String.Format("Browserfilters go first, followed by picture-filters and Displaymode at the end.{0}", filter.FilterDefName));
                        }
                    }
                }
            }

            // Any appended text, including a ValidateFilter message, marks the transformation
            // Invalid.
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
