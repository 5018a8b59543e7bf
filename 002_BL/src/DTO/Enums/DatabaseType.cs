/*
 * Supported database kinds, each with a Description attribute holding display text that reflection
 * over DescriptionAttribute can read; default(DatabaseType) is Access.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace DTO.Enums
{
  [ComVisible(false)]
  public enum DatabaseType
  {
    [Description("Microsoft Access (.mdb)")]
    Access = 0,
    [Description("Microsoft Access 2007 (.accdb)")]
    Access2007 = 1,
    [Description("Microsoft SQL Server")]
    MsSql = 2,
    [Description("MySQL")]
    MySql = 3
  }
}
