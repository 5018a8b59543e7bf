using System;
using System.Text;
using System.Text.RegularExpressions;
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
        /// Requires one valid source, at most one filter and a complete target; returns an empty
        /// string when valid.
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
                else
                {
                    // DataSelection: the search pattern is a regular expression, the unique
                    // identifier the name of one of its groups.
                    var filter = transformation.Filters[0];
                    var findString = filter.GetPropertyByEnum(PropertyDefName.FindString).PropertyValue;
                    var uniqueIdentifier = filter.GetPropertyByEnum(PropertyDefName.UniqueIdentifier).PropertyValue;
                    if (!findString.IsNullOrBlanc())
                    {
                        var regexError = Common.ValidateRegex(findString);
                        message.Append(regexError);
                        if (regexError.IsNullOrBlanc() && !uniqueIdentifier.IsNullOrBlanc() && Array.IndexOf(new Regex(findString).GetGroupNames(), uniqueIdentifier) < 0)
                            message.AppendLine("Unique identifier must be the name of a group in the search pattern.");
                    }
                }
            }

            DTO.SendData sendData = transformation.SendData;
            if (sendData == null)
                message.AppendLine("No target specified");
            else
            {
                if (sendData.TimeoutSec < 1)
                    message.AppendLine("Timeout value must be at least 1 second.");
                if (sendData.ProtocolType == ProtocolType.Tcp)
                {
                    if (sendData.TcpData.IpAddress.IsNullOrBlanc())
                        message.AppendLine("IP address is empty.");
                    if (sendData.TcpData.Port < 1 || sendData.TcpData.Port > 65535)
                        message.AppendLine("Port must be between 1 and 65535.");
                }
                else
                {
                    if (sendData.RestApiData.Url.IsNullOrBlanc())
                        message.AppendLine("Url is empty.");
                    if (sendData.RestApiData.Verb != "POST" && sendData.RestApiData.Verb != "PUT")
                        message.AppendLine("Verb must be POST or PUT to send data.");
                    if (sendData.RestApiData.OAuth2Enabled && sendData.RestApiData.Oauth2Data.Url.IsNullOrBlanc())
                        message.AppendLine("OAuth2 Url is empty.");
                }
            }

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
