/*
 * Declares MainConfiguration as a static class hidden from COM.
 */
using Cylerio.CommonLibrary.Extensions;
using System.Data.SqlClient;
using System.Runtime.InteropServices;

namespace BL
{
    [ComVisible(false)]
    public static class MainConfiguration
    {
    }

}
