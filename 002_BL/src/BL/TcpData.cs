/*
 * Copies a TcpData DTO's IP address and port into a new instance bound to the given change
 * detector; SendData.Clone uses it.
 */
using DTO;

namespace BL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class TcpData
    {
        #region Methods

        internal static DTO.TcpData Clone(DTO.TcpData dtoTcpData, ChangeDetector changeDetector)
        {
            return new DTO.TcpData(changeDetector)
            {
                IpAddress = dtoTcpData.IpAddress,
                Port = dtoTcpData.Port
            };
        }

        #endregion
    }
}
