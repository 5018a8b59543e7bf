/*
 * Declares TextFilters, a static class with no members that is hidden from COM by
 * ComVisible(false).
 */
using DTO;
using DTO.Enums;
using DTO.Helpers;
using CalvoMex;
using NPOI.POIFS.Properties;
using OfficeOpenXml;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Common;
using DTO.Filters;

namespace BL.Filters
{
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public static class TextFilters
    {

    }
}
