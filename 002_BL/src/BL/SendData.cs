/*
 * Copies a SendData DTO into a new one tied to the given change detector. Timeout and protocol
 * type are copied, REST data is cloned by its own Clone, and TCP data through TcpData.Clone.
 */
using DTO;

namespace BL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class SendData
    {
        #region Methods

        internal static DTO.SendData Clone(DTO.SendData dtoRestApiData, ChangeDetector changeDetector)
        {
            return new DTO.SendData(changeDetector)
            {
                TimeoutSec = dtoRestApiData.TimeoutSec,
                ProtocolType = dtoRestApiData.ProtocolType,
                RestApiData = dtoRestApiData.RestApiData.Clone(changeDetector),
                TcpData = TcpData.Clone(dtoRestApiData.TcpData, changeDetector)
            };
        }

        #endregion
    }
}
