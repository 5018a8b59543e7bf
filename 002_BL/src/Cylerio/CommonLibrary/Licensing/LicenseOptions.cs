using System;

namespace Cylerio.CommonLibrary.Licensing
{
    [Flags]
    public enum LicenseOptions : ulong
    {
        None = 0
    }
}
