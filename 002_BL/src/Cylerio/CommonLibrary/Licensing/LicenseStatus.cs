using System;
using System.Runtime.InteropServices;

namespace Cylerio.CommonLibrary.Licensing
{
    /// <summary>
    /// Bits combine, e.g. 3 is HashValid and ProductValid.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum LicenseStatus
    {
        Unknown = 0,
        HashValid = 1,
        ProductValid = 2,
        ExpirationValid = 4,
        OptionsValid = 8,
        Validated = 16
    }
}
