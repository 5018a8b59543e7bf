using System;
using System.Runtime.InteropServices;

namespace Cylerio.CommonLibrary.Licensing
{
    /// <summary>
    /// A flag set over 64 bits; None is the empty set.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum LicenseOptions : ulong
    {
        None = 0
    }
}
