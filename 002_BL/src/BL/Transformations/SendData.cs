using System;
using System.Text;
using System.Threading;
using Cylerio.CommonLibrary.Extensions;
using DTO.Enums;

namespace BL.Transformations
{
    /// <summary>
    /// Sends the data of its source to the target that its SendData settings describe: a TCP
    /// address (TcpData) or an HTTP/REST endpoint (RestApiData). It writes no destination file.
    /// </summary>
    internal static class SendData
    {
        internal static void Process(DTO.Job dtoJob, DTO.Transformation dtoTransformation, CancellationToken token)
        {
            if (!Validate(dtoTransformation).IsNullOrBlanc())
                return;

            SourceProcessor.ProcessSource(dtoTransformation, dtoTransformation.Sources[0], token);
        }

        /// <summary>
        /// Requires one valid source, at most one filter and a target address or URL; returns an
        /// empty string when valid.
        /// </summary>
        internal static string Validate(DTO.Transformation transformation)
        {
            var message = new StringBuilder();
            message.Append(Transformation.ValidateSources(transformation));

            if (transformation.Filters.Count > 1)
                message.AppendLine("Only one filter allowed");
            else if (transformation.Filters.Count == 1)
            {
                var repaired = Transformation.RepairFilters(transformation);
                if (!repaired.IsNullOrBlanc())
                {
                    message.AppendLine(@"Repaired: ");
                    message.AppendLine(repaired);
                }
            }

            DTO.SendData sendData = transformation.SendData;
            if (sendData == null)
                message.AppendLine("No target specified");
            else if (sendData.ProtocolType == ProtocolType.Tcp)
            {
                if (sendData.TcpData.IpAddress.IsNullOrBlanc())
                    message.AppendLine("IP address is empty.");
                if (sendData.TcpData.Port == 0)
                    message.AppendLine("Port is empty.");
            }
            else if (sendData.RestApiData.Url.IsNullOrBlanc())
                message.AppendLine("Url is empty.");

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
