using System;
using System.Threading;

namespace BL.Filters
{
    /// <summary>
    /// SendData: sends the source by the transformation's DTO.SendData settings (HTTP through
    /// RestApiData or TCP through TcpData). The sending is not written yet.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class SendDataFilters
    {
        internal static void ApplyFilters(DTO.Transformation dtoTransformation, DTO.Source accessSource, DTO.RealSource realSource, CancellationToken token)
        {
            throw new NotImplementedException("Sending data (SendData) is not written yet.");
        }
    }
}
