using System;
using System.Runtime.InteropServices;

namespace DTO
{
  /// <summary>
  /// Turns the Kind stored in the Source table back into a SourceKind. The column holds the
  /// member name (or its number); a blank or unknown value reads as Legacy.
  /// </summary>
  [ComVisible(false)]
  public static class SourceKindConvertor
  {
    public static SourceKind ConvertToEnum(string kind)
    {
      SourceKind sourceKind;
      if (Enum.TryParse(kind, true, out sourceKind) && Enum.IsDefined(typeof(SourceKind), sourceKind))
      {
        return sourceKind;
      }
      return SourceKind.Legacy;
    }
  }
}
