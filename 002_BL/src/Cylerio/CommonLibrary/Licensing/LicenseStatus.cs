using System;

namespace Cylerio.CommonLibrary.Licensing
{
    [Flags]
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
