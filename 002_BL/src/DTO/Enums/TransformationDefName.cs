/*
 * Names transformation definitions by source and target kind, numbered 0 to 17;
 * default(TransformationDefName) is ChnToChannel.
 */
using System.Runtime.InteropServices;

namespace DTO.Enums
{
  [ComVisible(false)]
  public enum TransformationDefName
  {
    ChnToChannel = 0,
    DatabaseToXml = 1,
    DummyOperations = 2,
    ExcelToPicture = 3,
    FacebookToXml = 4,
    FileCopy = 5,
    HtmlToPicture = 6,
    MultipleXmlToSingleXml = 7,
    PictureToPicture = 8,
    RegisterEmbeddedSources = 9,
    TwitterToDatabase = 10,
    TwitterToXml = 11,
    XmlToChn = 12,
    XmlToDatabase = 13,
    XmlToXml = 14,
    /// <summary>
    /// From here on members break the alphabetical order of 0 to 14 and simply take the next
    /// numbers, so member order is not a sort key.
    /// </summary>
    MultipleTextToSingleText = 15,
    JsonToXml = 16,
    SendData = 17
  }
}
