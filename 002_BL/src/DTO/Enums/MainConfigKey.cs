/*
 * Keys for main configuration settings such as directories, expiry and timeouts, polling, log
 * size, Twitter consumer credentials, consumption options and a Facebook URL, numbered 0 to 18.
 */
using System.Runtime.InteropServices;

namespace DTO.Enums
{
  [ComVisible(false)]
  public enum MainConfigKey
  {
    CacheDirectory = 0,
    CacheExpiringTime = 1,
    DatabaseVersion = 2,
    DisplayAuthenticationSettings = 3,
    DisplayProxySettings = 4,
    ExportDirectory = 5,
    Filters = 6,
    JobChangeCount = 7,
    JobChangePollingInterval = 8,
    MaxLogSize = 9,
    PublicationDirectory = 10,
    SourceReadTimeOut = 11,
    TwitterConsumerKey = 12,
    TwitterConsumerSecret = 13,
    ServiceConnectTimestamp = 14,
    ConsumptionEnabled = 15,
    ConsumptionKey = 16,
    InternetCacheDirectory = 17,
    /// <summary>
    /// Highest key is 18; a new key would take 19.
    /// </summary>
    FacebookUrl = 18
  }
}
