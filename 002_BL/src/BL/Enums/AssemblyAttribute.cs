/*
 * Names eleven items of assembly metadata, from Title to InformationalVersion, each fixed to an
 * explicit integer from 0 to 10.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace BL.Enums
{
  [ComVisible(false)]
  public enum AssemblyAttribute
  {
    Title = 0,
    Description = 1,
    Configuration = 2,
    Company = 3,
    Product = 4,
    Copyright = 5,
    Trademark = 6,
    Culture = 7,
    Version = 8,
    FileVersion = 9,
    InformationalVersion = 10
  }
}
