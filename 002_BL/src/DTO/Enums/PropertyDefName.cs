/*
 * Names configurable properties, numbered 0 to 97 with explicit values and grouped mostly by
 * prefix: border, crop, database, Excel, Twitter search and stream, Xd, Enc, Api, Es and
 * find-and-replace settings. Some names also appear in FilterDefName with other integers, such as
 * Displaymode, which is 9 here and 8 there, so casting between the two enums does not keep the
 * name. Explicit numbers keep each member's integer fixed if lines are moved.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace DTO.Enums
{
  [ComVisible(false)]
  public enum PropertyDefName
  {
    BorderColor = 0,
    BorderStyle = 1,
    BorderThickness = 2,
    CropX = 3,
    CropY = 4,
    DbSqlSelect = 5,
    DbTableTag = 6,
    /// <summary>
    /// Description is an enum member here, not the System.ComponentModel attribute imported above;
    /// no member in this enum carries that attribute.
    /// </summary>
    Description = 7,
    Directory = 8,
    Displaymode = 9,
    ExcelDisplayGridlines = 10,
    ExcelRange = 11,
    ExcelWorksheet = 12,
    ExcelDisplayZeros = 13,
    ExcelUpdateLinks = 14,
    ExcelRefreshConnections = 15,
    Footer = 16,
    FacebookGraphParameter = 17,
    Header = 18,
    Height = 19,
    Message = 20,
    RotateAngle = 21,
    RotateColor = 22,
    RotateResizeMode = 23,
    TdInsertQuery = 24,
    TwitterAge = 25,
    TwitterAllWords = 26,
    TwitterAnyWord = 27,
    TwitterExactPhrase = 28,
    TwitterExcludeWords = 29,
    TwitterFromAccounts = 30,
    TwitterGeoCode = 31,
    TwitterHashTags = 32,
    TwitterLanguage = 33,
    TwitterMaxCount = 34,
    TwitterMentionedAccounts = 35,
    TwitterNegative = 36,
    TwitterOutputFormat = 37,
    TwitterPositive = 38,
    TwitterQuestion = 39,
    TwitterReplies = 40,
    TwitterRetweets = 41,
    TwitterStreamCount = 42,
    TwitterStreamFilterLevel = 43,
    TwitterStreamFollow = 44,
    TwitterStreamLanguage = 45,
    TwitterStreamLocations = 46,
    TwitterStreamReplies = 47,
    TwitterStreamTrack = 48,
    TwitterStreamWith = 49,
    TwitterToAccounts = 50,
    WaitTimeSec = 51,
    Width = 52,
    XdDatabase = 53,
    XdDbPassword = 54,
    XdDbType = 55,
    XdIdColumn = 56,
    XdIdDatatype = 57,
    XdIdElement = 58,
    XdInsertQuery = 59,
    XdPassword = 60,
    XdRecordElement = 61,
    XdServer = 62,
    XdServerPort = 63,
    XdTableName = 64,
    XdUpdateQuery = 65,
    XdUserId = 66,
    XdWorkgroupFile = 67,
    Xslt = 68,
    /// <summary>
    /// From EncAction on, members come in groups appended with rising numbers after the earlier run
    /// ending at Xslt (68).
    /// </summary>
    EncAction = 69,
    EncAlgorithm = 70,
    EncInitializationVector = 71,
    EncKey = 72,
    EncCipherMode = 73,
    EncPaddingMode = 74,
    ApiHeaders = 75,
    ApiVerb = 76,
    ApiBody = 77,
    ApiOauth2Url = 78,
    ApiOauth2AccessToken = 79,
    ApiOauth2Body = 80,
    EsNaming = 81,
    EsChangeSourceData = 82,
    EsSearchMode = 83,
    EsSearchPattern = 84,
    EsDownloadMode = 85,
    EsUrl = 86,
    EsOauth2Mode = 87,
    /// <summary>
    /// CaseSensitive through ReplaceString (88 to 92) carry no prefix, and EsSaveMode (93) follows
    /// them, so the Es group spans values that are not adjacent.
    /// </summary>
    CaseSensitive = 88,
    WordOnly = 89,
    SearchMode = 90,
    FindString = 91,
    ReplaceString = 92,
    EsSaveMode = 93,
    ExecutionMode = 94,
    UniqueIdentifier = 95,
    CacheMode = 96,
    /// <summary>
    /// ExpirationInterval holds the highest value; a new member would take 98.
    /// </summary>
    ExpirationInterval = 97
  }
}
