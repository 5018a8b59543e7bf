/*
 * Transport choices, Tcp or Http; default(ProtocolType) is Tcp.
 */
using System.Runtime.InteropServices;

namespace DTO.Enums
{
  [ComVisible(false)]
  public enum ProtocolType
  {
    Tcp = 0,
    Http = 1
  }
}
