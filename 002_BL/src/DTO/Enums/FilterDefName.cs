/*
 * Names the filter definitions, numbered 0 to 31 with explicit values so each member keeps its
 * integer even if members are reordered.
 */
using System.Runtime.InteropServices;

namespace DTO.Enums
{
  [ComVisible(false)]
  public enum FilterDefName
  {
    Border = 0,
    Browsersize = 1,
    ChannelTemplate = 2,
    Crop = 3,
    DbConnection = 4,
    DbTable = 5,
    DbInsertQuery = 6,
    DbUpdateQuery = 7,
    Displaymode = 8,
    ExcelView = 9,
    FacebookGraphApi = 10,
    JustWait = 11,
    ReadDatabase = 12,
    Resize = 13,
    Rotate = 14,
    SurroundWith = 15,
    TdInsertQuery = 16,
    TdTable = 17,
    ThrowException = 18,
    TwitterHomeTimeLine = 19,
    TwitterSearch = 20,
    TwitterStreamParameters = 21,
    Wait = 22,
    /// <summary>
    /// Xslt is 23 here but 68 in PropertyDefName, so casting a value between the two enums does not
    /// keep the name.
    /// </summary>
    Xslt = 23,
    Encryption = 24,
    TextSurroundWith = 25,
    ApiParameters = 26,
    ApiOauth2 = 27,
    EmbeddedSource = 28,
    FindAndReplace = 29,
    DataSelection = 30,
    /// <summary>
    /// SetContentSize holds the highest value, so a new member would take 32.
    /// </summary>
    SetContentSize = 31
  }
}
