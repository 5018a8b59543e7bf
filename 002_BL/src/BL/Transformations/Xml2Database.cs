using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using DAL;
using DTO;
using DTO.Enums;
using Cylerio.CommonLibrary.Extensions;

namespace BL.Transformations
{
    /// <summary>
    /// Validates and runs a transformation that loads XML records into a database table using the
    /// configured insert and/or update queries.
    /// </summary>
    internal static class Xml2Database
    {
        /// <summary>
        /// dtoJob is not read here; the status fields of dtoTransformation carry the outcome back
        /// to the caller.
        /// </summary>
        internal static void Process(DTO.Job dtoJob, DTO.Transformation dtoTransformation, System.Threading.CancellationToken token, bool overwriteTarget)
        {
            if (Validate(dtoTransformation).IsNullOrBlanc()) // If validation ok
            {
                // The global ignore switch overrides the per-transformation CheckSourceTimestamp
                // setting.
                bool hasSourceTimestampFilter = !Transformation.IgnoreCheckSourceTimestamp && dtoTransformation.CheckSourceTimestamp;

                // Process source
                bool targetExists = Common.TargetExists(dtoTransformation);
                // An existing target is kept unless the caller asks to overwrite; the
                // transformation is then marked Skipped rather than failed.
                if (!overwriteTarget && targetExists)
                {
                    dtoTransformation.StatusAsEnum = TfStatus.Skipped; // Notify the caller that we skipped this transformation
                    dtoTransformation.StatusInfo = "skipped";
                    return;    // Don't do anything
                }
                else
                {
                    // Stored last-fetched values would otherwise make the source look unchanged
                    // and nothing would be written to the missing target.
                    if (!targetExists && hasSourceTimestampFilter)
                        Transformation.ResetLastFetchedFields(dtoTransformation); // If the target does not exist, but we are given a LM filter, we need to invalidate the LM stored in the filter                

                    // Checks result, sets states. 
                    Transformation.CleanDestinationFolder(dtoTransformation);

                    // Only the first source is processed; ValidateSources is expected to have
                    // checked the source list.
                    var mySourceProcessor = new Action<DTO.Transformation, DTO.Source, System.Threading.CancellationToken>(SourceProcessor.ProcessSource);
                    mySourceProcessor(dtoTransformation, dtoTransformation.Sources[0], token);
                }
            }
        }

        /// <summary>
        /// Returns an empty string when valid; otherwise sets the status to Invalid and returns the
        /// error text prefixed with the transformation name.
        /// </summary>
        internal static string Validate(DTO.Transformation transformation)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Transformation.ValidateFileDestination(transformation, true));
            sb.Append(Transformation.ValidateSources(transformation));

            // When filters were repaired, the per-filter checks are skipped for this pass and the
            // repair report itself makes the result non-empty, so the run does not proceed.
            string repairResult = Transformation.RepairFilters(transformation);
            if (!repairResult.IsNullOrBlanc())
            {
                sb.AppendLine("Repaired: ");
                sb.AppendLine(repairResult);
            }
            else
            {
                foreach (DTO.Filter f in transformation.Filters)
                    sb.Append(Transformation.ValidateFilter(transformation, f));

                if (transformation.Filters.Find(f => f.FilterDefNameAsEnum == FilterDefName.DbConnection) == null)
                    sb.AppendLine(FilterDef.GetByFilterDefNameAsEnum(FilterDefName.DbConnection).Label + " filter missing.");

                if (transformation.Filters.Find(f => f.FilterDefNameAsEnum == FilterDefName.DbTable) == null)
                    sb.AppendLine(FilterDef.GetByFilterDefNameAsEnum(FilterDefName.DbTable).Label + " filter missing.");

                DTO.Filter insF = transformation.Filters.Find(f => f.FilterDefNameAsEnum == FilterDefName.DbInsertQuery);
                DTO.Filter updF = transformation.Filters.Find(f => f.FilterDefNameAsEnum == FilterDefName.DbUpdateQuery);
                // Either query alone is enough; both may be given.
                if (insF == null && updF == null)
                    sb.AppendLine("Query filter missing. An insert and/or update query is required.");
            }

            // Any appended text, including a repair report, counts as an error.
            if (sb.Length > 0)
            {
                transformation.StatusAsEnum = TfStatus.Invalid;
                transformation.StatusInfo = sb.ToString();
                return "Transformation [" + transformation.TransformationName + "] has errors:" + Environment.NewLine + sb.ToString();
            }
            else
                return "";
        }

        /// <summary>
        /// Reads connection, table and query settings from the filters and loads the XML file at
        /// realsource into the table.
        /// </summary>
        internal static void ExecuteXdFilters(DTO.Transformation transformation, string realsource)
        {
            // Assumes Validate passed; a missing DbConnection or DbTable filter would cause a null
            // dereference here.
            DTO.Filter dbConnF = transformation.Filters.Find(f => f.FilterDefNameAsEnum == FilterDefName.DbConnection);

            // Database connection
            string dbType = dbConnF.GetPropertyByEnum(PropertyDefName.XdDbType).PropertyValue;
            string dbServer = dbConnF.GetPropertyByEnum(PropertyDefName.XdServer).PropertyValue;
            string dbServerPort = dbConnF.GetPropertyByEnum(PropertyDefName.XdServerPort).PropertyValue;

            int iPort = 0;
            // An empty or non-numeric port leaves iPort at 0.
            int.TryParse(dbServerPort, out iPort);

            string dbName = dbConnF.GetPropertyByEnum(PropertyDefName.XdDatabase).PropertyValue;
            string dbPw = dbConnF.GetPropertyByEnum(PropertyDefName.XdDbPassword).PropertyValue;
            string wgPath = dbConnF.GetPropertyByEnum(PropertyDefName.XdWorkgroupFile).PropertyValue;
            string dbUser = dbConnF.GetPropertyByEnum(PropertyDefName.XdUserId).PropertyValue;
            string dbPath = dbConnF.GetPropertyByEnum(PropertyDefName.XdPassword).PropertyValue;

            // Table
            DTO.Filter dbTableF = transformation.Filters.Find(f => f.FilterDefNameAsEnum == FilterDefName.DbTable);
            string recordElement = dbTableF.GetPropertyByEnum(PropertyDefName.XdRecordElement).PropertyValue;
            // Strips one leading '<' and one trailing '>' so "<item>" and "item" name the same
            // element.
            recordElement = Regex.Replace(recordElement, "^\\<", ""); recordElement = Regex.Replace(recordElement, "\\>$", "");
            string idElement = dbTableF.GetPropertyByEnum(PropertyDefName.XdIdElement).PropertyValue;
            idElement = Regex.Replace(idElement, "^\\<", ""); idElement = Regex.Replace(idElement, "\\>$", "");
            string idColumn = dbTableF.GetPropertyByEnum(PropertyDefName.XdIdColumn).PropertyValue;
            string idDataType = dbTableF.GetPropertyByEnum(PropertyDefName.XdIdDatatype).PropertyValue;

            // Query
            DTO.Filter insQueryF = transformation.Filters.Find(f => f.FilterDefNameAsEnum == FilterDefName.DbInsertQuery);
            // Validate allows one of the two query filters to be absent, yet both are dereferenced
            // here.
            string iqFilter = insQueryF.GetPropertyByEnum(PropertyDefName.XdInsertQuery).PropertyValue;
            DTO.Filter updQueryF = transformation.Filters.Find(f => f.FilterDefNameAsEnum == FilterDefName.DbUpdateQuery);
            string uqFilter = updQueryF.GetPropertyByEnum(PropertyDefName.XdUpdateQuery).PropertyValue;

            // Execute Filters
            DatabaseType dbTypeEnum = Common.GetEnumFromDescription<DatabaseType>(dbType);
            XmlDocument realSourceXmlDoc = new XmlDocument();
            // Load failures are rethrown with the source path so the error message names the file.
            try { realSourceXmlDoc.Load(realsource); }
            catch (Exception ex) { throw new ApplicationException("Could not load source " + realsource + "\n\nError:\n" + ex.Message); }

            var resultMsg = DataBaseSupport.UpdateTableFromXml(realSourceXmlDoc, dbTypeEnum, dbServer, iPort, dbName, dbPw, wgPath, dbUser, dbPath, iqFilter, uqFilter, transformation.Sources[0].TimeoutSec, recordElement, idElement, idColumn, idDataType);
            // A non-blank message from the database layer is treated as failure.
            if (!string.IsNullOrWhiteSpace(resultMsg))
                throw new ApplicationException(resultMsg);
        }
    }
}
