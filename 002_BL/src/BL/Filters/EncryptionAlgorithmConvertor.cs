using System;
using DTO.Enums;

namespace BL.Filters
{
    /// <summary>
    /// The stored name of an encryption algorithm ("Base64", "AES256") as its enum value.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class EncryptionAlgorithmConvertor
    {
        public static EncryptionAlgorithm ToEnum(string name)
        {
            EncryptionAlgorithm result;
            if (!Enum.TryParse((name ?? "").Trim(), true, out result) || !Enum.IsDefined(typeof(EncryptionAlgorithm), result))
                throw new ApplicationException("Unknown encryption algorithm [" + name + "]");
            return result;
        }
    }
}
