/*
 * Checks that a Twitter2Xml transformation's source carries the filters it needs, each at a fixed
 * slot. FilterCheckSyntax reads the filter's kind and hands it to a matching check. Each check
 * finds the job source that matches the transformation's first source and tests the filter kind at
 * one slot. A missing filter is written as an ERROR paragraph to the shared checkSyntaxResult
 * rather than thrown, so one call can gather several findings.
 */
using DotNetRun;
using DTO;
using DTO.Enums;
using DTO.Helpers;
using OfficeOpenXml;
using System;
using System.Data.SqlClient;
using System.Linq;

namespace BL.Transformations
{
    /// <summary>
    /// The class holds no state, so the checks can run in any order and depend only on the job, the
    /// transformation and the result passed in.
    /// </summary>
    static class Twitter2Xml
    {


        /// <summary>
        /// Sends each filter to its own check. ResultStore needs no check, and any other filter
        /// type throws.
        /// </summary>
        public static void FilterCheckSyntax(
            DTO.Job job,
            DTO.Transformation transformation,
            DTO.Filter filter,
            int idxFilter,
            DotNetRun.Script.CheckSyntaxResult checkSyntaxResult)
        {
            // The switch uses the enum form of the filter kind, while the default case reports the
            // string FilterDefName.
            switch (filter.FilterDef.FilterDefNameAsEnum)
            {
                case DTO.Enums.FilterDefName.TwitterStreamParameters:
                    FilterCheckSyntax_TwitterStreamParameters(job, transformation, filter, idxFilter, checkSyntaxResult);
                    break;

                case DTO.Enums.FilterDefName.TwitterApplicationTokens:
                    FilterCheckSyntax_TwitterApplicationTokens(job, transformation, filter, idxFilter, checkSyntaxResult);
                    break;

                case DTO.Enums.FilterDefName.SequenceNumber:
                    FilterCheckSyntax_SequenceNumber(job, transformation, filter, idxFilter, checkSyntaxResult);
                    break;

                case DTO.Enums.FilterDefName.DbConnection:
                    FilterCheckSyntax_DbConnection(job, transformation, filter, idxFilter, checkSyntaxResult);
                    break;

                case DTO.Enums.FilterDefName.ResultStore:
                    // A ResultStore filter passes without adding any paragraph to
                    // checkSyntaxResult.
                    FilterCheckSyntax_NoAction(job, transformation, filter, idxFilter, checkSyntaxResult);
                    break;

                default:
                    throw new BL.DevException(filter.FilterDef.FilterDefName + ": This transformation is not supported by Twitter2Xml");
            };

        }


        static void FilterCheckSyntax_TwitterStreamParameters(
            DTO.Job job,
            DTO.Transformation transformation,
            DTO.Filter filter,
            int idxFilter,
            DotNetRun.Script.CheckSyntaxResult checkSyntaxResult)
        {
            // The tokens filter is expected at slot 0 of the matching source's filters.
            var index = 0;
            var source = transformation.Sources.FirstOrDefault();
            // Throws when no job source shares the first source's TwitterAccountId, or when the
            // transformation has no sources.
            var s2 = job.Sources.Where(s => s.TwitterAccountId.Equals(source.TwitterAccountId)).First();

            // This check does not test the filter count first, so a matching source with no
            // filters throws here instead of adding a finding.
            if (s2.Filters[index].FilterDef.FilterDefNameAsEnum != DTO.Enums.FilterDefName.TwitterApplicationTokens)
            {
                // The finding is only added to checkSyntaxResult, and the method returns normally.
                checkSyntaxResult.AppendParagraph($"Twitter application tokens filter is missing '{transformation.TransformationName}' transformation in '{source.SourceName}' source", BL.MessageLevel.ERROR);

            }
        }

        static void FilterCheckSyntax_SequenceNumber(
            DTO.Job job,
            DTO.Transformation transformation,
            DTO.Filter filter,
            int idxFilter,
            DotNetRun.Script.CheckSyntaxResult checkSyntaxResult)
        {
            // The sequence number filter is expected at slot 1. Unlike the other checks, the
            // source is looked up by Id here.
            var index = 1;
            var source = transformation.Sources.FirstOrDefault();

            // Find answers null when no job source has this Id, and the test below reports that as
            // a missing filter.
            var s2 = job.Sources.Find(s => s.Id == source.Id);

            // The tests run in order: null, then count, then kind, so slot 1 is read only when the
            // source has at least two filters; for example, a source with one filter gives Count
            // 1, which is <= 1, so the paragraph is added.
            if (s2 == null || s2.Filters.Count() <= index || s2.Filters[index].FilterDef.FilterDefNameAsEnum != DTO.Enums.FilterDefName.SequenceNumber)
                checkSyntaxResult.AppendParagraph($"Sequence number filter is missing in '{transformation.TransformationName}.{source.SourceName}' source", BL.MessageLevel.ERROR);
        }


        static void FilterCheckSyntax_DbConnection(
            DTO.Job job,
            DTO.Transformation transformation,
            DTO.Filter filter,
            int idxFilter,
            DotNetRun.Script.CheckSyntaxResult checkSyntaxResult)
        {
            // The database connection filter is expected at slot 5. The indexer throws when the
            // source has fewer than six filters.
            var index = 5;

            var source = transformation.Sources.FirstOrDefault();
            // This is the same TwitterAccountId lookup as the stream-parameters check; when
            // several job sources share the account, the first one in the list is checked.
            var s2 = job.Sources.Where(s => s.TwitterAccountId.Equals(source.TwitterAccountId)).First();

            if (s2.Filters[index].FilterDef.FilterDefNameAsEnum != DTO.Enums.FilterDefName.DbConnection)
            {
                // The source is named through the transformation's source, not the matched job
                // source s2.
                checkSyntaxResult.AppendParagraph($"DB Connection filter is missing in '{transformation.TransformationName}.{source.SourceName}' source", BL.MessageLevel.ERROR);
                return;
            }

        }

        /// <summary>
        /// Used for filters that need no syntax check.
        /// </summary>
        static void FilterCheckSyntax_NoAction(
        DTO.Job job,
        DTO.Transformation transformation,
        DTO.Filter filter,
        int idxFilter,
        DotNetRun.Script.CheckSyntaxResult checkSyntaxResult)
        {
        }

        /// <summary>
        /// Like FilterCheckSyntax_NoAction, this leaves checkSyntaxResult unchanged, so a tokens
        /// filter adds no finding.
        /// </summary>
        static void FilterCheckSyntax_TwitterApplicationTokens(
             DTO.Job job,
             DTO.Transformation transformation,
             DTO.Filter filter,
             int idxFilter,
             DotNetRun.Script.CheckSyntaxResult checkSyntaxResult)
        {
        }

    }
}
