using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using BL.Enums;
using CalvoMex.ApiStream;
using DTO.Enums;
using Cylerio.CommonLibrary.Extensions;

namespace BL.Transformations
{
    /// <summary>
    /// Transformation TwitterToDatabase: collects the Twitter stream of the source's account,
    /// filtered by the stream parameters, into the table of the insert query (BL.ResultStore)
    /// until the run's token is cancelled.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public static partial class Twitter2Database
    {
        internal static void Process(DTO.Job dtoJob, DTO.Transformation dtoTransformation, CancellationToken token, bool overwriteTarget)
        {
            // Validate already marks the transformation Invalid and records the errors, so a
            // failed validation just returns.
            if (!Validate(dtoTransformation).IsNullOrBlanc())
                return;

            // Validate has ensured exactly one source with a known account, so the index and the
            // cast cannot fail here.
            DTO.TwitterAccount twitterAccount = TwitterAccount.GetById((int)dtoTransformation.Sources[0].TwitterAccountId);
            LogWriter logWriter = new LogWriter(LogMode.Database);
            // Set by the collector's error callback and read after the stream ends, to explain why
            // it ended.
            Exception streamException = null;

            // The collector writes into this store, so StopCollecting must run before the using
            // block disposes it.
            using (ResultStore resultStore = new ResultStore(dtoTransformation))
            {
                // The collector reports how its stream ended; its own cancellation is no error.
                StreamCollector streamCollector = new StreamCollector(
                    MainConfiguration.GetByKeyAsEnum(MainConfigKey.TwitterConsumerKey).Value,
                    MainConfiguration.GetByKeyAsEnum(MainConfigKey.TwitterConsumerSecret).Value,
                    twitterAccount.AccessToken, twitterAccount.AccessTokenSecret,
                    GetPostParameters(dtoTransformation), resultStore,
                    (exception, collectToken) => { if (!collectToken.IsCancellationRequested) streamException = exception; });

                streamCollector.StartCollecting((jsonObject, collectToken) =>
                {
                    string error = resultStore.Write(jsonObject, collectToken);
                    // Write errors after cancellation are expected and not logged. Other write
                    // errors become warnings, and collecting goes on.
                    if (!error.IsNullOrBlanc() && !collectToken.IsCancellationRequested)
                        logWriter.WriteMessage(dtoTransformation.Id, "Unable to store Twitter data", error, SeverityFlag.Warning);
                });

                // Collects until the run's token is cancelled, or until the stream ends by itself.
                streamCollector.Wait(Timeout.Infinite, token);
                streamCollector.StopCollecting();
            }

            // A cancelled run ends with OperationCanceledException. Otherwise the stream ended by
            // itself, which always fails the run, with the collector's exception as the inner one
            // when there was one.
            token.ThrowIfCancellationRequested();
            throw new ApplicationException(streamException == null ? "The Twitter stream ended." : streamException.Message, streamException);
        }

        /// <summary>
        /// One source with a known Twitter account that no other enabled job's TwitterToDatabase
        /// transformation uses; the database connection, target table and insert query filters;
        /// stream parameters that track, follow or locate something.
        /// </summary>
        internal static string Validate(DTO.Transformation transformation)
        {
            StringBuilder sb = new StringBuilder();

            // Only the first failing source check is reported.
            if (transformation.Sources.Count == 0)
                sb.AppendLine("No source specified");
            else if (transformation.Sources.Count > 1)
                sb.AppendLine("Only one source allowed");
            else if (transformation.Sources[0].TwitterAccountId == null)
                sb.AppendLine("No Twitter account specified");
            else if (TwitterAccount.GetById((int)transformation.Sources[0].TwitterAccountId) == null)
                sb.AppendLine("Invalid Twitter account (unknown)");
            else
                sb.Append(Twitter2Xml.ValidateAccountNotInUse(transformation, transformation.Sources[0]));

            // After a repair, the repair report replaces the filter checks. It still makes the
            // transformation Invalid, because any text in sb does.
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

                // All three filters must be present, whatever the stream parameters hold.
                foreach (FilterDefName filterDefName in new[] { FilterDefName.DbConnection, FilterDefName.TdTable, FilterDefName.TdInsertQuery })
                    if (transformation.Filters.Find(f => f.FilterDefNameAsEnum == filterDefName) == null)
                        sb.AppendLine(FilterDef.GetByFilterDefNameAsEnum(filterDefName).Label + " filter missing.");

                // Twitter's filter stream needs at least one of track, follow and locations.
                DTO.Filter streamFilter = transformation.Filters.Find(f => f.FilterDefNameAsEnum == FilterDefName.TwitterStreamParameters);
                if (streamFilter == null ||
                    new[] { PropertyDefName.TwitterStreamTrack, PropertyDefName.TwitterStreamFollow, PropertyDefName.TwitterStreamLocations }
                        .All(p => (streamFilter.GetPropertyByEnum(p)?.PropertyValue).IsNullOrBlanc()))
                    sb.AppendLine("Stream parameters are empty. Enter phrases to track, users to follow or locations.");
            }

            // Any text, even only a repair report, marks the transformation Invalid.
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
        /// The stream parameters as the form-encoded body of the request, e.g.
        /// "filter_level=none&amp;track=city%20library".
        /// </summary>
        private static string GetPostParameters(DTO.Transformation transformation)
        {
            // Process calls this only after Validate has rejected a missing stream filter, so
            // streamFilter is not null here.
            DTO.Filter streamFilter = transformation.Filters.Find(f => f.FilterDefNameAsEnum == FilterDefName.TwitterStreamParameters);
            var parameters = new List<KeyValuePair<string, PropertyDefName>>
            {
                new KeyValuePair<string, PropertyDefName>("filter_level", PropertyDefName.TwitterStreamFilterLevel),
                new KeyValuePair<string, PropertyDefName>("language", PropertyDefName.TwitterStreamLanguage),
                new KeyValuePair<string, PropertyDefName>("follow", PropertyDefName.TwitterStreamFollow),
                new KeyValuePair<string, PropertyDefName>("track", PropertyDefName.TwitterStreamTrack),
                new KeyValuePair<string, PropertyDefName>("locations", PropertyDefName.TwitterStreamLocations),
            };
            // Pairs follow the list order, and blank properties are left out. Values are trimmed
            // and then percent-encoded, e.g. track " city library " becomes
            // "track=city%20library".
            return string.Join("&", parameters
                .Select(p => new { p.Key, Value = streamFilter.GetPropertyByEnum(p.Value)?.PropertyValue })
                .Where(p => !p.Value.IsNullOrBlanc())
                .Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value.Trim())));
        }
    }
}
