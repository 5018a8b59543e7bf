using System;
using System.Threading;

namespace BL.Filters
{
    /// <summary>
    /// TwitterToXml and TwitterToDatabase: a Twitter search or stream through CalvoMex. Not
    /// written yet.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class TwitterFilters
    {
        internal static string ApplyFilters(DTO.Transformation dtoTransformation, DTO.Source accessSource, CancellationToken token)
        {
            throw new NotImplementedException("Reading Twitter (TwitterToXml, TwitterToDatabase) is not written yet.");
        }
    }
}
