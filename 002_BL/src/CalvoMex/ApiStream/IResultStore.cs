using System.Threading;

namespace CalvoMex.ApiStream
{
    /// <summary>
    /// Where a StreamCollector's results go (BL.ResultStore).
    /// </summary>
    public interface IResultStore
    {
        string Write(JSONObject jsonObject, CancellationToken token);

        void Close();
    }
}
