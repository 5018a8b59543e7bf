/*
 * Dispatches syntax checks for Xml2Database filters and defines its input options.
 * FilterCheckSyntax routes the connection, table, insert-query and update-query filter kinds to
 * their own checkers and throws a DevException for any other kind. Xml2DatabaseInputOptions
 * carries settings with defaults: index tag names, items per index header, storing efficiency 1,
 * buffer count 1000 and item tag names.
 */
using DotNetRun;
using DTO;
using DTO.Enums;
using DTO.Helpers;
using NpLib;
using System.Collections.Generic;

namespace BL.Transformations
{
    static partial class Xml2Database
    {

        public static void FilterCheckSyntax(
            DTO.Job job,
            DTO.Transformation transformation,
            DTO.Filter filter,
            int idxFilter,
            DotNetRun.Script.CheckSyntaxResult checkSyntaxResult)
        {
            switch (filter.FilterDef.FilterDefNameAsEnum)
            {
                case DTO.Enums.FilterDefName.DbConnection:
                    FilterCheckSyntax_DbConnection(job, transformation, filter, idxFilter, checkSyntaxResult);
                    break;
                case DTO.Enums.FilterDefName.DbTable:
                    FilterCheckSyntax_DbTable(job, transformation, filter, idxFilter, checkSyntaxResult);
                    break;
                case DTO.Enums.FilterDefName.DbInsertQuery:
                    FilterCheckSyntax_DbInsertQuery(job, transformation, filter, idxFilter, checkSyntaxResult);
                    break;
                case DTO.Enums.FilterDefName.DbUpdateQuery:
                    FilterCheckSyntax_DbUpdateQuery(job, transformation, filter, idxFilter, checkSyntaxResult);
                    break;

                default:
                    throw new BL.DevException(filter.FilterDef.FilterDefName + ": This transformation is not supported by MultiText2Text");
            };



        }
    }

    public class Xml2DatabaseInputOptions
    {
        /// <summary>
        /// Index building is on exactly when at least one index tag name is set;
        /// IndexBuildingUsingTags applies the same test.
        /// </summary>
        public bool IndexBuilding => XmlIndexTagNames.Count > 0;
        public bool IndexBuildingUsingTags => XmlIndexTagNames.Count > 0;
        public List<string> XmlIndexTagNames = new List<string>();
        /// <summary>
        /// Null leaves the number of items per index header unset.
        /// </summary>
        public int? ItemsPerIndexHeader = null;
        public int StoringEfficiency = 1;
        public int BufferCount = 1000;
        public List<string> ItemTagNames = new List<string>();
    };

}
