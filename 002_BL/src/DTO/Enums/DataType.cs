/*
 * Value kinds a setting can take, from Bool to String; default(DataType) is Bool.
 */
using System.Runtime.InteropServices;

namespace DTO.Enums
{
  [ComVisible(false)]
  public enum DataType
  {
    Bool = 0,
    Color = 1,
    Directory = 2,
    DropDown = 3,
    DropDownList = 4,
    File = 5,
    Integer = 6,
    Memo = 7,
    Password = 8,
    String = 9
  }
}
