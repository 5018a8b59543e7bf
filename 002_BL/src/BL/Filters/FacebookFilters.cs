using System;
using System.Threading;

namespace BL.Filters
{
    /// <summary>
    /// FacebookToXml: reads the Graph API and writes its answer as XML. Not written yet.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class FacebookFilters
    {
        internal static string ApplyFilters(DTO.Transformation dtoTransformation, DTO.Source accessSource, CancellationToken token)
        {
            throw new NotImplementedException("Reading Facebook (FacebookToXml) is not written yet.");
        }
    }
}
