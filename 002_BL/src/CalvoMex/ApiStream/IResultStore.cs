using System.Runtime.InteropServices;
using System.Threading;

namespace CalvoMex.ApiStream
{
    /// <summary>
    /// Where the JSON objects of a StreamCollector are kept (BL.ResultStore).
    /// </summary>
    [ComVisible(false)]
    public interface IResultStore
    {
        /// <summary>Stores one object; answers the error text, empty when none.</summary>
        string Write(JSONObject jsonObject, CancellationToken token);

        void Close();
    }
}
