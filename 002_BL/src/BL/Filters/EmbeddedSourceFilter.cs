using System;
using System.Text;
using System.Threading;
using DTO.Enums;
using Cylerio.CommonLibrary.Extensions;

namespace BL.Filters
{
    /// <summary>
    /// The EmbeddedSource filter: finds the items a container names (by xpath or regexp) and
    /// fetches them by its download mode. Validate checks the search settings; fetching the
    /// items is not written yet.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class EmbeddedSourceFilter
    {
        internal static void ApplyFilter(DTO.Transformation dtoTransformation, DTO.Filter filter, DTO.Source dtoSource, string cachedSource, CancellationToken token)
        {
            throw new NotImplementedException("The EmbeddedSource filter is not written yet.");
        }

        internal static string Validate(DTO.Filter filter)
        {
            var sb = new StringBuilder();
            string pattern = filter.GetPropertyByEnum(PropertyDefName.EsSearchPattern).PropertyValue;
            if (pattern.IsNullOrBlanc())
                sb.AppendLine("Search pattern cannot be empty");
            else if (filter.GetPropertyByEnum(PropertyDefName.EsSearchMode).PropertyValue == "regexp")
                sb.Append(Common.ValidateRegex(pattern));
            else
                sb.Append(Common.ValidateXpath(pattern));
            return sb.ToString();
        }
    }
}
