using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Cylerio.CommonLibrary.Extensions;
using DTO.Enums;

namespace BL.Filters
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class SendDataFilters
    {
        /// <summary>
        /// Sends the source's data to the target of the transformation's SendData settings, as one
        /// item identified by the source path or, with a DataSelection search pattern, one item per
        /// match identified by the group named in UniqueIdentifier (else by the whole match). In
        /// execution mode "once" each item sent is recorded as an executed item and not sent again;
        /// in cache mode "source" the records of items no longer in the source are deleted after
        /// each run, in cache mode "time" after ExpirationInterval days (CacheCleaner).
        /// </summary>
        internal static void ApplyFilters(DTO.Transformation dtoTransformation, DTO.Source accessSource, DTO.RealSource realSource, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            string data;
            DTO.Source dtoOriginalSource = SourceProcessor.FindOriginalSource(dtoTransformation.JobId, accessSource, realSource.SourcePath);
            bool checkIfSourceIsModified = false;
            if (!Transformation.IgnoreCheckSourceTimestamp)
                checkIfSourceIsModified = dtoTransformation.CheckSourceTimestamp;
            using (LocalCache cache = new LocalCache(realSource.SourcePath, dtoTransformation.Id, dtoOriginalSource, token, checkIfSourceIsModified))
            using (StreamReader s = Common.GetContainerStream(cache.CachedFileName))
            {
                data = s.ReadToEnd();
            }

            DTO.Filter filter = dtoTransformation.Filters.Find(f => f.FilterDefNameAsEnum == FilterDefName.DataSelection);
            string findString = filter == null ? "" : filter.GetPropertyByEnum(PropertyDefName.FindString).PropertyValue;
            string uniqueIdentifier = filter == null ? "" : filter.GetPropertyByEnum(PropertyDefName.UniqueIdentifier).PropertyValue;
            bool once = filter != null && filter.GetPropertyByEnum(PropertyDefName.ExecutionMode).PropertyValue == "once";

            // unique id -> data
            var items = new List<KeyValuePair<string, string>>();
            if (findString.IsNullOrBlanc())
                items.Add(new KeyValuePair<string, string>(realSource.SourcePath, data));
            else
                foreach (Match match in Regex.Matches(data, findString))
                    items.Add(new KeyValuePair<string, string>(uniqueIdentifier.IsNullOrBlanc() ? match.Value : match.Groups[uniqueIdentifier].Value, match.Value));

            foreach (var item in items)
            {
                token.ThrowIfCancellationRequested();
                if (once && ExecutedItem.ItemExists(dtoTransformation.Id, item.Key))
                    continue;
                Send(dtoTransformation.SendData, item.Value, token);
                if (once)
                    ExecutedItem.Insert(new DTO.ExecutedItem { TransformationId = dtoTransformation.Id, UniqueId = item.Key, ExecutionDateTime = DateTime.UtcNow });
            }

            if (once && filter.GetPropertyByEnum(PropertyDefName.CacheMode).PropertyValue == "source")
                foreach (string uniqueId in ExecutedItem.GetByTransformationId(dtoTransformation.Id))
                    if (!items.Exists(i => i.Key == uniqueId))
                        ExecutedItem.DeleteByTransformationIdAndUniqueId(dtoTransformation.Id, uniqueId);
        }

        /// <summary>
        /// TCP: connects to TcpData's address and writes the data (UTF-8). HTTP: posts (or puts)
        /// the data as the body of a request built from RestApiData, with its headers and OAuth2
        /// token. A refused connection ends in an ApplicationException.
        /// </summary>
        private static void Send(DTO.SendData sendData, string data, CancellationToken token)
        {
            if (sendData.ProtocolType == DTO.Enums.ProtocolType.Tcp)
            {
                using (var tcpClient = new TcpClient())
                {
                    try
                    {
                        if (!tcpClient.ConnectAsync(sendData.TcpData.IpAddress, sendData.TcpData.Port).Wait(sendData.TimeoutSec * 1000, token))
                            throw new TimeoutException("Timed out after " + sendData.TimeoutSec + " seconds.");
                        tcpClient.SendTimeout = sendData.TimeoutSec * 1000;
                        byte[] bytes = Encoding.UTF8.GetBytes(data);
                        tcpClient.GetStream().Write(bytes, 0, bytes.Length);
                    }
                    catch (Exception ex) when (!(ex is OperationCanceledException))
                    {
                        Exception reason = ex is AggregateException ? ex.InnerException : ex;
                        throw new ApplicationException("Unable to send data to " + sendData.TcpData.IpAddress + ":" + sendData.TcpData.Port + ": " + reason.Message, reason);
                    }
                }
            }
            else
            {
                DTO.RestApiData restApiData = sendData.RestApiData.Clone(null);
                restApiData.Body = data;
                DateTime lastModified = DateTime.MinValue;
                using (CommonIO.DoHttpWebRequestWithOAuth2(restApiData, sendData.TimeoutSec, null, null, ref lastModified, token))
                {
                }
            }
        }
    }
}
