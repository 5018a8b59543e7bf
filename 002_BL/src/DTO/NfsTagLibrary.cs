/*
 * Holds the string names used as tags: a root element, five job kinds, and per-job settings such
 * as source, destination, polling interval, credentials, proxy, crop rectangle, scaling, browser
 * size, wait time, sheet name and range limits. Each is a const, so its value is copied into any
 * assembly that reads it when that assembly is built, and changing one requires rebuilding those
 * assemblies.
 */
using System.Runtime.InteropServices;

namespace DTO
{
  [ComVisible(false)]
  public static class NfsTagLibrary
  {
    public const string RootElementTag = "items";
    /// <summary>
    /// The five job tags have values unlike their constant names, for example RssFeedTag is
    /// JobXmlDownloadAndConvertToChannel, so search data by the value.
    /// </summary>
    public const string RssFeedTag = "JobXmlDownloadAndConvertToChannel";
    public const string HtmlPageTag = "JobHtmlDownloadAndConvertToImage";
    public const string WebImageTag = "JobImageDownloadAndConvert";
    public const string ChannelTag = "JobChannelReplication";
    public const string ExcelTag = "JobExcelDownloadAndConvertToImage";
    public const string EnabledTag = "Enabled";
    public const string NameTag = "Name";
    public const string IdTag = "Id";
    /// <summary>
    /// SourceTag's value is Url and DestinationTag's is Dst.
    /// </summary>
    public const string SourceTag = "Url";
    public const string DestinationTag = "Dst";
    public const string PollingIntervalTag = "PollTime";
    public const string AuthenticationEnabledTag = "Authentication";
    public const string UserNameTag = "UserName";
    public const string PasswordTag = "Password";
    public const string ProxyEnabledTag = "ProxyEnabled";
    public const string ProxyAddressTag = "ProxyAddress";
    public const string ProxyPortTag = "ProxyPort";
    public const string ProxyAuthenticationEnabledTag = "ProxyAuthenticationEnabled";
    public const string ProxyUserNameTag = "ProxyUserName";
    public const string ProxyPasswordTag = "ProxyPassword";
    public const string TemplateTag = "Template";
    public const string CutImageTag = "CutImage";
    public const string RectangleTag = "Rect";
    public const string XTag = "X";
    public const string YTag = "Y";
    public const string WidthTag = "Width";
    public const string HeightTag = "Height";
    public const string ScaleImageTag = "ScaleImage";
    public const string BrowserWidthTag = "BrowserWidth";
    public const string BrowserHeightTag = "BrowserHeight";
    public const string WaitTimeTag = "WaitTime";
    public const string SheetNameTag = "SheetName";
    public const string MinimumTag = "Minimum";
    public const string MaximumTag = "Maximum";
  }
}
