/*
 * Runs one transformation by picking a filter family and recording the outcome on the
 * transformation object. A result entry is appended first, then the chosen filter work runs in a
 * callback given to AddOrUpdateFilterNotificationsOrResults with that entry's Id, and the value it
 * yields is stored on the entry. StatusAsEnum goes from PerformingTransformation to
 * EndedAsDesired, or to a stop or failure state in the catch block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

using BL.Filters;
using DAL;
using DTO;
using DTO.Enums;


namespace BL.Filters
{
    [ComVisible(false)]
    public static partial class Main
    {
        public static void ExecutePerformTransformation(DTO.Transformation dtoTransformation, Source accessSource, Source realSource, CancellationToken outerCt)
        {
            // Added before any filter runs, so the entry is present even when processing ends by
            // an exception; its Result is filled only on success.
            FilterNotificationOrResult finalResult = new FilterNotificationOrResult(dtoTransformation.TransformationDef.SequenceNumber, true, null);
            dtoTransformation.FilterNotificationOrResults.Add(finalResult);

            // Linking to outerCt lets the caller's cancellation reach the filters, while this
            // method can cancel the linked token in the finally block without touching the
            // caller's source.
            using (CancellationTokenSource linkedCts =
                CancellationTokenSource.CreateLinkedTokenSource(outerCt))
            {
                dtoTransformation.StatusAsEnum = TfStatus.PerformingTransformation;

                try
                {
                    var result = AddOrUpdateFilterNotificationsOrResults(() =>
                    {
                        string ret;
                        // These two transformation names are checked before the media type, so
                        // JsonToXml and SendData take their routes whatever MediaType the
                        // definition carries.
                        if (dtoTransformation.TransformationDef.TransformationDefNameAsEnum == TransformationDefName.JsonToXml) //text
                        {
                            ret = TextFilters.ApplyJsonToXmlConversion(dtoTransformation,
                                accessSource, realSource, linkedCts.Token);
                        }
                        else if (dtoTransformation.TransformationDef.TransformationDefNameAsEnum == TransformationDefName.SendData) //text
                        {
                            SendDataFilters.ApplyFilters(dtoTransformation, accessSource, realSource, linkedCts.Token);
                            // SendData yields no text, so the entry's Result becomes null.
                            ret = null;
                        }
                        else
                        {
                            MediaType mediaType = dtoTransformation.TransformationDef.MediaType;
                            switch (mediaType)
                            {
                                case MediaType.Image:
                                    ret = MediaFilters.ApplyFilters(dtoTransformation, accessSource, realSource, linkedCts.Token);
                                    break;

                                case MediaType.WebPage:
                                    ret = WebpageFilters.ApplyFilters(dtoTransformation, accessSource, realSource, linkedCts.Token);
                                    break;

                                case MediaType.DataBase:
                                    ret = DatabaseFilters.ApplyFilters(dtoTransformation, accessSource, linkedCts.Token);
                                    break;

                                case MediaType.Facebook:
                                    ret = FacebookFilters.ApplyFilters(dtoTransformation, accessSource, linkedCts.Token);
                                    break;

                                case MediaType.Text:
                                    ret = TextFilters.ApplyFilters(dtoTransformation, accessSource, realSource, linkedCts.Token);
                                    break;

                                case MediaType.SourceContainer:
                                    // The container's path is handed over as a one-folder list
                                    // whose files become new jobs; the path itself is returned as
                                    // the result.
                                    DAL.EmbeddedItem.ProcessEmbeddedItems(new List<string>() { realSource.SourcePath }, dtoTransformation.JobId, accessSource.Id);
                                    ret = realSource.SourcePath;
                                    break;

                                case MediaType.Excel:
                                    ret = ExcelFilters.ApplyFilters(dtoTransformation, accessSource, realSource, linkedCts.Token);
                                    break;

                                case MediaType.Dummy:
                                    DummyFilters.ApplyFilters(dtoTransformation, linkedCts.Token);
                                    ret = "";
                                    break;

                                case MediaType.Twitter:
                                    ret = TwitterFilters.ApplyFilters(dtoTransformation, accessSource, linkedCts.Token);
                                    break;

                                // FatalException is set before throwing, but the general branch of
                                // the catch below then overwrites it with EndedExceptionally and
                                // appends the exception text.
                                default:
                                    dtoTransformation.StatusAsEnum = TfStatus.FatalException;
                                    dtoTransformation.StatusInfo = "Unknown media-type: " + dtoTransformation.TransformationDef.MediaType.ToString();
                                    throw new ApplicationException(dtoTransformation.StatusInfo);
                            }
                        }

                        // Reached only when the chosen filter returned without throwing.
                        dtoTransformation.StatusAsEnum = TfStatus.EndedAsDesired;

                        return ret;

                    }, dtoTransformation, finalResult.Id).Result;

                    finalResult.Result = result;
                }
                catch (Exception ex)
                {
                    // Cancellation, a disposed object and an unmodified file are absorbed and the
                    // method returns normally; any other exception is rethrown.
                    if (ex is OperationCanceledException)
                    {
                        dtoTransformation.StatusAsEnum = TfStatus.StoppedFromOutside;
                        // a bit more memory
                        dtoTransformation.StatusInfo = null;
                    }
                    else if (ex is ObjectDisposedException)
                    {
                        // The status is left as it was, PerformingTransformation unless the filter
                        // changed it.
                        dtoTransformation.StatusInfo = null;
                    }
                    else if (ex is DalteRixNetUtils.FileNotModifiedException)
                    {
                        // Only traced; status and StatusInfo keep their current values.
                        Trace.WriteLine(ex.Message);
                    }
                    else
                    {
                        // StatusInfo is appended to, not replaced, so text already written by the
                        // filter stays.
                        dtoTransformation.StatusAsEnum = TfStatus.EndedExceptionally;
                        // a bit more memory
                        dtoTransformation.StatusInfo += DAL.Common.ExceptionToString(ex);

                        throw; // zapisany status jest wazny dla zewnetrznego watku !!!
                    }
                }
                finally
                {
                    // Runs on every exit, success included, stopping any work still observing the
                    // linked token before the source is disposed.
                    linkedCts.Cancel(); // if watching is still on..
                }
            }
        }
    }
}
