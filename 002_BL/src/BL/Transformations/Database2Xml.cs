/*
 * Runs a transformation that reads one database source. Process calls Validate first and stops if
 * it returns text. It then creates the destination folder, skips the run when a target exists and
 * overwriting is off, and otherwise cleans the folder and passes the single source and the token
 * to SourceProcessor.ProcessSource. Validate collects every problem into one message rather than
 * stopping at the first, marks the transformation Invalid with that text, and returns it. It needs
 * exactly one source and one filter: source checks depend on the database type, and the filter
 * needs a table tag and a select that Common.IsValidSqlSelect accepts.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Threading;
using Cylerio.CommonLibrary.Extensions;
using NpNetUtils;
using DTO.Enums;

namespace BL.Transformations
{
    internal static class Database2Xml
    {
        internal static void Process(DTO.Job dtoJob, DTO.Transformation dtoTransformation, CancellationToken token, bool overwriteTarget)
        {
            // On failure Validate has already set StatusAsEnum and StatusInfo, so returning here
            // leaves the transformation marked Invalid without running it.
            if (!Validate(dtoTransformation).IsNullOrBlanc())
                return;

            // The folder is created before the existence check, but it is cleaned only after that
            // check, so a skipped run keeps the previous output.
            Transformation.CreateDestinationFolder(dtoTransformation);

            if (!overwriteTarget && Common.TargetExists(dtoTransformation))
            {
                dtoTransformation.StatusAsEnum = TfStatus.Skipped;
                dtoTransformation.StatusInfo = "skipped";
                return;
            }
            Transformation.CleanDestinationFolder(dtoTransformation);

            // Indexing Sources[0] holds because Validate rejects any source count other than one.
            SourceProcessor.ProcessSource(dtoTransformation, dtoTransformation.Sources[0], token);
        }


        //***** helpers *****
        internal static string Validate(DTO.Transformation transformation)
        {
            //repair & validate
            var message = new System.Text.StringBuilder();
            message.Append(Transformation.ValidateFileDestination(transformation, false));

            if (transformation.Sources.Count == 0)
                message.AppendLine("No source specified");
            else if (transformation.Sources.Count > 1)
                message.AppendLine("Only one source allowed");
            else
            {
                var source = transformation.Sources[0];
                // Access and Access2007 sources name a file, so the path is checked. MsSql and
                // MySql need a server and a database name instead. Any other type is rejected.
                switch (source.DatabaseTypeAsEnum)
                {
                    case DatabaseType.Access:
                        if (!Common.IsValidPath(source.Database, ""))
                            message.AppendLine(String.Format("Database is not valid: [{0}].", source.Database));
                        // The workgroup file is optional and is checked only when one is given.
                        if (!source.Workgroupfile.IsNullOrBlanc() && !Common.IsValidPath(source.Workgroupfile, ""))
                            message.AppendLine(String.Format("Workgroup is not valid: [{0}].", source.Workgroupfile));
                        break;
                    case DatabaseType.Access2007:
                        if (!Common.IsValidPath(source.Database, ""))
                            message.AppendLine(String.Format("Database is not valid: [{0}].", source.Database));
                        break;
                    case DatabaseType.MsSql:
                        if (source.Server.IsNullOrBlanc())
                            message.AppendLine("Servername cannot be empty.");
                        if (source.Database.IsNullOrBlanc())
                            message.AppendLine("Database cannot be empty.");
                        break;
                    case DatabaseType.MySql:
                        if (source.Server.IsNullOrBlanc())
                            message.AppendLine("Servername cannot be empty.");
                        if (source.Database.IsNullOrBlanc())
                            message.AppendLine("Database cannot be empty.");
                        break;
                    default:
                        message.AppendLine("Invalid databasetype.");
                        break;
                }
                // These checks run for every database type, after the type-specific ones.
                if (!source.PassWord.IsNullOrBlanc() && source.UserId.IsNullOrBlanc())
                    message.AppendLine(@"Password without a userid.");
                if (source.TimeoutSec < 1)
                    message.AppendLine("Timeout must be > 0.");
            }

            if (transformation.Filters.Count == 0)
                message.AppendLine("No filter specified");
            else if (transformation.Filters.Count > 1)
                message.AppendLine("Only one filter allowed");
            else
            {
                // A repair report counts as an error, so the table tag and select are checked only
                // on a later run, once RepairFilters changes nothing.
                var repaired = Transformation.RepairFilters(transformation);
                if (!repaired.IsNullOrBlanc())
                {
                    message.AppendLine(@"Repaired: ");
                    message.AppendLine(repaired);
                }
                else
                {
                    var filter = transformation.Filters[0];
                    // A null property value becomes an empty string, so IsValidSqlSelect always
                    // gets a string.
                    var select = filter.GetPropertyByEnum(PropertyDefName.DbSqlSelect).PropertyValue ?? "";
                    if ((filter.GetPropertyByEnum(PropertyDefName.DbTableTag).PropertyValue ?? "").IsNullOrBlanc())
                        message.AppendLine("Table tag cannot be empty");
                    if (!Common.IsValidSqlSelect(select))
                        message.AppendLine("Invalid sql select command");
                }
            }

            // Any appended text makes the transformation Invalid, including text from
            // ValidateFileDestination alone.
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
