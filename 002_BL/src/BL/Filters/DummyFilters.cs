using System;
using System.Threading;
using DTO.Enums;

namespace BL.Filters
{
    /// <summary>
    /// The filters of DummyOperations: JustWait pauses for its WaitTimeSec, ThrowException ends
    /// the transformation with its message.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class DummyFilters
    {
        internal static void ApplyFilters(DTO.Transformation dtoTransformation, CancellationToken token)
        {
            foreach (DTO.Filter filter in dtoTransformation.Filters)
            {
                token.ThrowIfCancellationRequested();
                switch (filter.FilterDefNameAsEnum)
                {
                    case FilterDefName.JustWait:
                        int waitTimeSec = Math.Abs(int.Parse(filter.GetPropertyByEnum(PropertyDefName.WaitTimeSec).PropertyValue));
                        if (token.WaitHandle.WaitOne(waitTimeSec * 1000))
                            token.ThrowIfCancellationRequested();
                        break;
                    case FilterDefName.ThrowException:
                        throw new ApplicationException(filter.GetPropertyByEnum(PropertyDefName.Message).PropertyValue);
                    default:
                        throw new ApplicationException("unsupported Filter: [" + filter.FilterDefName + "]");
                }
            }
        }
    }
}
