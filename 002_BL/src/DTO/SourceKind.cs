/*
 * Source kinds: Legacy, General, RestApi or OAuth2; default(SourceKind) is Legacy.
 */
using System.Runtime.InteropServices;

namespace DTO
{
  [ComVisible(false)]
  public enum SourceKind
  {
    Legacy = 0,
    General = 1,
    RestApi = 2,
    OAuth2 = 3
  }
}
