/*
 * Declares SourceProcessor as a static class hidden from COM.
 */
using Cylerio.CommonLibrary.Extensions;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using RegulaControls;

namespace BL
{
    [ComVisible(false)]
    public static class SourceProcessor
    {
    }
}
