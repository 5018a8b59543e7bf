/*
 * Validates and runs a transformation that turns an Excel source into a picture. Process returns
 * without further work whenever Validate reports anything, because Validate has already stored the
 * Invalid status and its messages on the transformation. Otherwise Process prepares the
 * destination folder and skips the run when an existing target must not be overwritten. It then
 * hands only the first source to SourceProcessor. Validate gathers the destination, source and
 * filter checks into one message, with extra rules for the ExcelView, Crop and Resize filters.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;

using DTO;
using DTO.Enums;

using Cylerio.CommonLibrary.Extensions;


namespace BL.Transformations
{
	internal static class Excel2Picture
	{
		internal static void Process(DTO.Job dtoJob, DTO.Transformation dtoTransformation, CancellationToken token, bool overwriteTarget)
		{
			if (!Validate(dtoTransformation).IsNullOrBlanc())
				return;

			Transformation.CreateDestinationFolder(dtoTransformation);
			var checkSourceTimestamp = !Transformation.IgnoreCheckSourceTimestamp && dtoTransformation.CheckSourceTimestamp;
			var targetExists = Common.TargetExists(dtoTransformation);
			if (!overwriteTarget && targetExists)
			{
				dtoTransformation.StatusAsEnum = TfStatus.Skipped;
				dtoTransformation.StatusInfo = "skipped";
				return;
			}

			if (!targetExists && checkSourceTimestamp)
				Transformation.ResetLastFetchedFields(dtoTransformation);

			// Cleaning comes only after the skip test, so a skipped transformation leaves its
			// existing target untouched.
			Transformation.CleanDestinationFolder(dtoTransformation);
			// Only the first source is rendered; any further entries in Sources are not used here.
			SourceProcessor.ProcessSource(dtoTransformation, dtoTransformation.Sources[0], token);
		}

		internal static string Validate(DTO.Transformation transformation)
		{
			var result = new StringBuilder();
			result.Append(Transformation.ValidateFileDestination(transformation, true));
			result.Append(Transformation.ValidateSources(transformation));
			if (transformation.Filters.Count != 0)
			{
				var repairResult = Transformation.RepairFilters(transformation);

				// Any repair text makes the result non-empty, so the transformation ends up
				// Invalid, and the per-filter checks below are skipped on that pass.
				if (!repairResult.IsNullOrBlanc())
				{
					result.AppendLine("Repaired: ");
					result.AppendLine(repairResult);
				}
				else
				{
					for (var i = 0; i < transformation.Filters.Count; i++)
					{
						var filter = transformation.Filters[i];
						result.Append(Transformation.ValidateFilter(transformation, filter));

						if (filter.FilterDefNameAsEnum == FilterDefName.ExcelView)
						{
							// An ExcelView filter at any index other than 0 is reported, but its
							// worksheet and range are still checked.
							if (i != 0)
                                result.AppendLine("This filter must be the first filter: " + filter.FilterDefLabel);

							string worksheet = filter.GetPropertyByEnum(PropertyDefName.ExcelWorksheet).PropertyValue;
							if (!worksheet.IsNullOrBlanc())
							{
								// A worksheet name longer than 31 characters or containing any of
								// these characters is rejected; for example "Q1/Q2" fails on the
								// slash.
								string specialchars = "/\\*?[]";
								if (worksheet.Length > 31 || worksheet.ToCharArray().Any(c => specialchars.ToCharArray().Contains(c)))
                                    result.AppendLine("Worksheetname is invalid");
							}

							string range = filter.GetPropertyByEnum(PropertyDefName.ExcelRange).PropertyValue;
							// A blank range is allowed, but a non-blank one must convert to
							// exactly two coordinates.
							if (!range.IsNullOrBlanc() && Common.RangeToCoordinates(range).Length != 2)
                                result.AppendLine("Range-value invalid");
						}
						else if (filter.FilterDefNameAsEnum == FilterDefName.Crop)
						{
							// An empty or non-numeric crop or size entry is reported like an
							// out-of-range one.
							int x, y, width, height;
							// The bounds are inclusive: x = -32767 and y = 32768 pass, while x =
							// -32768 fails.
							if (!int.TryParse(filter.GetPropertyByEnum(PropertyDefName.CropX).PropertyValue, out x) || !int.TryParse(filter.GetPropertyByEnum(PropertyDefName.CropY).PropertyValue, out y) || x < -32767 || x > 32768 || y < -32767 || y > 32768)
                                result.AppendLine("Crop x and y must have values between -32767 and +32768");

							if (!int.TryParse(filter.GetPropertyByEnum(PropertyDefName.Width).PropertyValue, out width) || !int.TryParse(filter.GetPropertyByEnum(PropertyDefName.Height).PropertyValue, out height) || width < 1 || height < 1)
                                result.AppendLine("Size (width x height) out of range (Minimum 1 x 1)");
						}
						else if (filter.FilterDefNameAsEnum == FilterDefName.Resize)
						{
							int width, height;
							if (!int.TryParse(filter.GetPropertyByEnum(PropertyDefName.Width).PropertyValue, out width) || !int.TryParse(filter.GetPropertyByEnum(PropertyDefName.Height).PropertyValue, out height) || width < 1 || height < 1)
                                result.AppendLine("Size (width x height) out of range (Minimum 1 x 1)");
						}
					}
				}
			}

			// Any text from the destination, source, repair or filter checks counts as an error,
			// and the status is written here so that Process can simply return.
			if (result.Length > 0)
			{
				transformation.StatusAsEnum = TfStatus.Invalid;
				transformation.StatusInfo = result.ToString();
				return "Transformation [" + transformation.TransformationName + "] has errors:" + Environment.NewLine +
					   result;
			}

			// An empty string is how Process recognises a valid transformation.
			return "";
		}
	}
}
