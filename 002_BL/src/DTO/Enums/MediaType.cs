/*
 * Kinds of source media, from DataBase to WebPage; default(MediaType) is DataBase.
 */
using System.Runtime.InteropServices;

namespace DTO.Enums
{
  [ComVisible(false)]
  public enum MediaType
  {
    DataBase = 0,
    Dummy = 1,
    Excel = 2,
    Facebook = 3,
    Image = 4,
    SourceContainer = 5,
    Text = 6,
    Twitter = 7,
    WebPage = 8
  }
}
