using System;
using System.Text;
using System.Threading;
using DTO.Enums;
using Cylerio.CommonLibrary.Extensions;

namespace BL.Transformations
{
    /// <summary>
    /// Transformation: each source is sent by the transformation's DTO.SendData settings (HTTP
    /// or TCP) through SendDataFilters. It writes no file, so it takes no overwrite flag.
    /// </summary>
    internal static class SendData
    {
        internal static void Process(DTO.Job dtoJob, DTO.Transformation dtoTransformation, CancellationToken token)
        {
            if (!Validate(dtoTransformation).IsNullOrBlanc()) return;
            foreach (DTO.Source source in dtoTransformation.Sources)
            {
                SourceProcessor.ProcessSource(dtoTransformation, source, token);
            }
        }

        internal static string Validate(DTO.Transformation transformation)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Transformation.ValidateSources(transformation));
            DTO.SendData sendData = transformation.SendData;
            if (sendData == null)
                sb.AppendLine("No send settings defined.");
            else if (sendData.ProtocolType == ProtocolType.Http && (sendData.RestApiData == null || sendData.RestApiData.Url.IsNullOrBlanc()))
                sb.AppendLine("Url is empty.");
            else if (sendData.ProtocolType == ProtocolType.Tcp && sendData.TcpData == null)
                sb.AppendLine("No TCP settings defined.");

            if (sb.Length > 0)
            {
                transformation.StatusAsEnum = TfStatus.Invalid;
                transformation.StatusInfo = sb.ToString();
                return "Transformation [" + transformation.TransformationName + "] has errors:" + Environment.NewLine + sb.ToString();
            }
            return "";
        }
    }
}
