/*
 * Encryption choices, Base64 or AES256; default(EncryptionAlgorithm) is Base64.
 */
using System.Runtime.InteropServices;

namespace DTO.Enums
{
  [ComVisible(false)]
  public enum EncryptionAlgorithm
  {
    Base64 = 0,
    AES256 = 1
  }
}
