/*
 * Reads, checks and writes configuration entries kept through DAL.MainConfiguration, each
 * identified by the name of a MainConfigKey member. GetByKeyAsEnum fills one static field per
 * cached key on first read, and UpdateValue writes to the data layer and then puts the written
 * object into that same field, so later reads return it without a query. ClearCachedValues empties
 * every field, so the next read of each key goes back to the data layer. ValidateStoredValues
 * first rewrites stored entries (placeholder folders, then "np$"-prefixed values), then runs every
 * stored entry through ValidateKeyValue, collecting messages into one string instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Linq;

using DTO.Enums;
using Cylerio.CommonLibrary.Extensions;

namespace BL
{
	/// <summary>
	/// Class for Main Configuration
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public static class MainConfiguration
	{
		#region Cache
		/// <summary>
		/// Each field holds the entry last read or written for one key, and null means it has not
		/// been loaded since start or the last ClearCachedValues; keys such as JobChangeCount and
		/// ServiceConnectTimestamp have no field, so every read of them queries the data layer.
		/// </summary>
		private static DTO.MainConfiguration _mcPublicationDirectory = null;
		private static DTO.MainConfiguration _mcCacheDirectory = null;
		private static DTO.MainConfiguration _mcExportDirectory = null;
		private static DTO.MainConfiguration _mcDisplayAuthenticationSettings = null;
		private static DTO.MainConfiguration _mcDisplayProxySettings = null;
		private static DTO.MainConfiguration _mcJobChangePollingInterval = null;
		private static DTO.MainConfiguration _mcDatabaseVersion = null;
		private static DTO.MainConfiguration _mcFilters = null;
		private static DTO.MainConfiguration _mcSourceReadTimeOut = null;
		private static DTO.MainConfiguration _mcMaxLogSize = null;
		private static DTO.MainConfiguration _mcCacheExpiringTime = null;
		private static DTO.MainConfiguration _mcTwitterConsumerKey = null;
		private static DTO.MainConfiguration _mcTwitterConsumerSecret = null;
		private static DTO.MainConfiguration _mcConsumptionKey = null;
		private static DTO.MainConfiguration _mcConsumptionEnabled = null;
		private static DTO.MainConfiguration _mcInternetCacheDirectory = null;
		private static DTO.MainConfiguration _mcFacebookUrl = null;
		#endregion

		/// <summary>
		/// A cache hit returns the stored object itself, so changing its Value in place without
		/// calling UpdateValue changes what later callers see; a null result from the data layer is
		/// stored as null, so the next call for that key queries again.
		/// </summary>
		public static DTO.MainConfiguration GetByKeyAsEnum(DTO.Enums.MainConfigKey key)
		{
            if (key == DTO.Enums.MainConfigKey.CacheDirectory && _mcCacheDirectory != null) return _mcCacheDirectory;
			if (key == DTO.Enums.MainConfigKey.CacheExpiringTime && _mcCacheExpiringTime != null) return _mcCacheExpiringTime;
			if (key == DTO.Enums.MainConfigKey.DatabaseVersion && _mcDatabaseVersion != null) return _mcDatabaseVersion;
			if (key == DTO.Enums.MainConfigKey.DisplayAuthenticationSettings && _mcDisplayAuthenticationSettings != null) return _mcDisplayAuthenticationSettings;
			if (key == DTO.Enums.MainConfigKey.DisplayProxySettings && _mcDisplayProxySettings != null) return _mcDisplayProxySettings;
			if (key == DTO.Enums.MainConfigKey.ExportDirectory && _mcExportDirectory != null) return _mcExportDirectory;
			if (key == DTO.Enums.MainConfigKey.Filters && _mcFilters != null) return _mcFilters;
			if (key == DTO.Enums.MainConfigKey.JobChangePollingInterval && _mcJobChangePollingInterval != null) return _mcJobChangePollingInterval;
			if (key == DTO.Enums.MainConfigKey.MaxLogSize && _mcMaxLogSize != null) return _mcMaxLogSize;
			if (key == DTO.Enums.MainConfigKey.PublicationDirectory && _mcPublicationDirectory != null) return _mcPublicationDirectory;
			if (key == DTO.Enums.MainConfigKey.SourceReadTimeOut && _mcSourceReadTimeOut != null) return _mcSourceReadTimeOut;
			if (key == DTO.Enums.MainConfigKey.TwitterConsumerKey && _mcTwitterConsumerKey != null) return _mcTwitterConsumerKey;
			if (key == DTO.Enums.MainConfigKey.TwitterConsumerSecret && _mcTwitterConsumerSecret != null) return _mcTwitterConsumerSecret;
			if (key == DTO.Enums.MainConfigKey.ConsumptionEnabled && _mcConsumptionEnabled != null) return _mcConsumptionEnabled;
			if (key == DTO.Enums.MainConfigKey.ConsumptionKey && _mcConsumptionKey != null) return _mcConsumptionKey;
			if (key == DTO.Enums.MainConfigKey.InternetCacheDirectory && _mcInternetCacheDirectory != null) return _mcInternetCacheDirectory;
			if (key == DTO.Enums.MainConfigKey.FacebookUrl && _mcFacebookUrl != null) return _mcFacebookUrl;

			// Only two keys get a defaultValue; every other key passes null. 1439999 is the
			// largest CacheExpiringTime that ValidateKeyValue accepts (it must be below 1440000),
			// and -1 is the smallest accepted MaxLogSize.
			string defaultValue = null;
			if (key == DTO.Enums.MainConfigKey.CacheExpiringTime)
				defaultValue = "1439999";
			else if (key == DTO.Enums.MainConfigKey.MaxLogSize)
				defaultValue = "-1";

			// key.ToString() yields the enum member name, for example "CacheDirectory", which is
			// the same string UpdateValue compares entry keys against.
			DTO.MainConfiguration mc = DAL.MainConfiguration.GetByKey(key.ToString(), defaultValue);

            // Only keys with a cache field are stored here; for any other key the entry is
            // returned without being kept.
            if (key == DTO.Enums.MainConfigKey.CacheDirectory)
                _mcCacheDirectory = mc;
			else if (key == DTO.Enums.MainConfigKey.CacheExpiringTime)
				_mcCacheExpiringTime = mc;
			else if (key == DTO.Enums.MainConfigKey.DatabaseVersion)
				_mcDatabaseVersion = mc;
			else if (key == DTO.Enums.MainConfigKey.DisplayAuthenticationSettings)
				_mcDisplayAuthenticationSettings = mc;
			else if (key == DTO.Enums.MainConfigKey.DisplayProxySettings)
				_mcDisplayProxySettings = mc;
			else if (key == DTO.Enums.MainConfigKey.ExportDirectory)
				_mcExportDirectory = mc;
			else if (key == DTO.Enums.MainConfigKey.Filters)
				_mcFilters = mc;
			else if (key == DTO.Enums.MainConfigKey.JobChangePollingInterval)
				_mcJobChangePollingInterval = mc;
			else if (key == DTO.Enums.MainConfigKey.MaxLogSize)
				_mcMaxLogSize = mc;
			else if (key == DTO.Enums.MainConfigKey.PublicationDirectory)
				_mcPublicationDirectory = mc;
			else if (key == DTO.Enums.MainConfigKey.SourceReadTimeOut)
				_mcSourceReadTimeOut = mc;
			else if (key == DTO.Enums.MainConfigKey.TwitterConsumerKey)
				_mcTwitterConsumerKey = mc;
			else if (key == DTO.Enums.MainConfigKey.TwitterConsumerSecret)
				_mcTwitterConsumerSecret = mc;
			else if (key == DTO.Enums.MainConfigKey.ConsumptionEnabled)
				_mcConsumptionEnabled = mc;
			else if (key == DTO.Enums.MainConfigKey.ConsumptionKey)
				_mcConsumptionKey = mc;
			else if (key == DTO.Enums.MainConfigKey.InternetCacheDirectory)
				_mcInternetCacheDirectory = mc;
			else if (key == DTO.Enums.MainConfigKey.FacebookUrl)
				_mcFacebookUrl = mc;
			return mc;
		}

		/// <summary>
		/// Checks if all values for all keys are in the database and checks their values.
		/// </summary>
		/// <returns>Blank if everything is ok, else a string describing the problem.</returns>
		public static string ValidateStoredValues()
		{
			// The two try blocks are separate, so a failure while rewriting special values is
			// reported and validation of the stored entries still runs; an empty string comes back
			// when nothing was appended.
			var errors = new System.Text.StringBuilder();

			try
			{
				// The placeholders are replaced first so that the directory checks in
				// ValidateKeyValue test real paths rather than text such as "[INSTALLPATH]\cache".
				ReplaceSpecialFolders();
				ReplaceUnencryptedValues();
			}
			catch (Exception ex)
			{
				errors.AppendLine("Unable to handle special values in MainConfiguration: " + ex.Message);
			}

			try
			{
				foreach (DTO.MainConfiguration mainConfiguration in GetAll())
				{
					// check that the key exists
					MainConfigKey theKkey;
					// This parse is case-sensitive, whereas ValidateKeyValue ignores case, so a
					// key that differs from the enum name only in letter case is reported here as
					// unknown and never validated.
					if (!Enum.TryParse(mainConfiguration.Key, out theKkey))
					{
						errors.AppendLine("Unknown key in MainConfiguration: " + mainConfiguration.Key);
						continue;
					}

					// check the stored value
					String value = BL.MainConfiguration.ValidateKeyValue(mainConfiguration);
					// A non-blank message from ValidateKeyValue means the value failed its check;
					// the message is appended unchanged.
					if (!value.IsNullOrBlanc())
					{
                        errors.AppendLine(value);
						continue;
					}
				}

			}
			catch (Exception ex)
			{
				// An exception thrown inside the loop, such as the "Invalid key"
				// ApplicationException or a FormatException from the timestamp check, ends the
				// loop; entries not yet visited go unchecked, while messages already appended are
				// kept.
				errors.AppendLine("Error reading MainConfiguration: " + ex.Message);
			}

			return errors.ToString();
		}

		/// <summary>
		/// Because &amp;&amp; short-circuits, only entries flagged Encrypted are tested for the
		/// prefix; a null Value on such an entry makes StartsWith throw, which ValidateStoredValues
		/// catches and reports.
		/// </summary>
		public static void ReplaceUnencryptedValues()
		{
			// if a value should be encrypted but is stored unencrypted, encrypt it
			foreach (DTO.MainConfiguration mainConfiguration in GetAll())
			{
				if (mainConfiguration.Encrypted && mainConfiguration.Value.StartsWith("np$"))
				{
					// Substring(3) strips the three-character "np$" marker, so "np$abc" has "abc"
					// encrypted with DAL.MainConfiguration.ValueSecret before it is written back.
					mainConfiguration.Value = mainConfiguration.Value.Substring(3).Encrypted(DAL.MainConfiguration.ValueSecret);
					UpdateValue(mainConfiguration);
				}
			}
		}

		/// <summary>
		/// Only these four keys are scanned, and they are read through GetByKeyAsEnum, so cached
		/// entries are used when present and loaded entries are cached.
		/// </summary>
		public static void ReplaceSpecialFolders()
		{
			// replace special values in SomeKeys BEFORE checking them for validity
			foreach (DTO.Enums.MainConfigKey mainConfigKey in new DTO.Enums.MainConfigKey[] { DTO.Enums.MainConfigKey.CacheDirectory, DTO.Enums.MainConfigKey.ExportDirectory, DTO.Enums.MainConfigKey.Filters, DTO.Enums.MainConfigKey.PublicationDirectory })
			{
				DTO.MainConfiguration mainConfiguration = BL.MainConfiguration.GetByKeyAsEnum(mainConfigKey);

				// [INSTALLPATH] becomes the directory holding the entry assembly's file.
				if (mainConfiguration.Value.Contains("[INSTALLPATH]"))
				{
					string installPath = System.Reflection.Assembly.GetEntryAssembly().Location;
					installPath = System.IO.Path.GetDirectoryName(installPath);
					mainConfiguration.Value = mainConfiguration.Value.Replace("[INSTALLPATH]", installPath);
					// Each replacement is saved at once, so a value containing both placeholders
					// is written twice; the second check below sees the value after the first
					// replacement.
					BL.MainConfiguration.UpdateValue(mainConfiguration);
				}

				if (mainConfiguration.Value.Contains("[COMMONAPPDATA]"))
				{
					string dataPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
					mainConfiguration.Value = mainConfiguration.Value.Replace("[COMMONAPPDATA]", dataPath);
					BL.MainConfiguration.UpdateValue(mainConfiguration);
				}
			}
		}

		/// <summary>
		/// Passing value checks a candidate value against the entry's key; leaving it null checks
		/// the entry's stored Value. The result is "" on success and a message otherwise, and a key
		/// that parses but has no case below throws instead of returning.
		/// </summary>
		public static String ValidateKeyValue(DTO.MainConfiguration mainConfiguration, String value = null)
		{
			string errorMessage = "";

			if (value == null)
				value = mainConfiguration.Value;

			MainConfigKey theKey;
			// The parse ignores case here, so "cachedirectory" matches CacheDirectory.
			if (!Enum.TryParse(mainConfiguration.Key, true, out theKey))
				return "Invalid key: " + mainConfiguration.Key;

			switch (theKey)
			{
				case MainConfigKey.CacheDirectory: // check that the directory exists
					// Directory.Exists returns false rather than throwing for null, empty or
					// malformed paths, so such values produce the message.
					if (!System.IO.Directory.Exists(value))
						errorMessage = "Cache directory is invalid.";
					break;

				case MainConfigKey.CacheExpiringTime:
					int cacheExpiringTime;
					// The value counts minutes: 999:23:59 as days, hours and minutes is 999*1440 +
					// 23*60 + 59 = 1439999, hence the upper limit of 1440000 (exclusive).
					if (!(int.TryParse(value, out cacheExpiringTime) && cacheExpiringTime >= 0 && cacheExpiringTime < 1440000))
						errorMessage = "Cache expiring time is invalid: must be 000:00:00 to 999:23:59";
					break;

				case MainConfigKey.ExportDirectory: // check that the directory exists
					if (!System.IO.Directory.Exists(value))
						errorMessage = "Export directory is invalid.";
					break;

				case MainConfigKey.Filters: // check that the directory exists
					if (!System.IO.Directory.Exists(value))
						errorMessage = "Filters directory is invalid.";
					break;

				case MainConfigKey.JobChangeCount: // check that the value is an int and not < 0
                    int jobChangeCount;
					if (!(int.TryParse(value, out jobChangeCount) && jobChangeCount >= 0))
						errorMessage = "Job change count is invalid. Must be 0 or > 0.";
					break;

				case MainConfigKey.JobChangePollingInterval: // check that the value is an int and not < 1
                    int jobChangePollingInterval;
					if (!(int.TryParse(value, out jobChangePollingInterval) && jobChangePollingInterval >= 1))
						errorMessage = "Job change polling interval is invalid. Must be > 0.";
					break;

				case MainConfigKey.PublicationDirectory: // check that the directory exists
					if (!System.IO.Directory.Exists(value))
						errorMessage = "Publication directory is invalid.";
					break;

				case MainConfigKey.SourceReadTimeOut: // check that the value is an int and >= 1
                    int sourceReadTimeOut;
					if (!(int.TryParse(value, out sourceReadTimeOut) && sourceReadTimeOut >= 1))
						errorMessage = "Source read timeout default is invalid. Must be > 0.";
					break;

				case MainConfigKey.MaxLogSize: // check that the value is an int and >= -1
                    int maxLogSize;
					// -1 is accepted alongside 0 and positive sizes, matching the default supplied
					// for MaxLogSize in GetByKeyAsEnum.
					if (!(int.TryParse(value, out maxLogSize) && maxLogSize >= -1))
						errorMessage = "Maximum size of logdata is invalid. Must be -1, 0 or > 0.";
					break;

				case MainConfigKey.TwitterConsumerKey:
					// The Twitter and Facebook entries only need to be non-blank; their content is
					// not checked further.
					if (value.IsNullOrBlanc())
						errorMessage = "Twitter consumer key is empty.";
					break;

				case MainConfigKey.TwitterConsumerSecret:
					if (value.IsNullOrBlanc())
						errorMessage = "Twitter consumer secret is empty.";
					break;

                //As Long == Int64
                case MainConfigKey.ServiceConnectTimestamp:
					// Convert.ToInt64 returns 0 for a null string, so null passes, while
					// non-numeric or out-of-range text throws FormatException or OverflowException
					// out of this method.
					if (Convert.ToInt64(value) < 0)
						errorMessage = "Service Connect Timestamp is invalid. Must be 0 or > 0.";
					break;

				case MainConfigKey.FacebookUrl:
					if (value.IsNullOrBlanc())
						errorMessage = "Facebook Url key is empty.";
					break;

				// These keys are accepted with any value.
				case MainConfigKey.DatabaseVersion:
				case MainConfigKey.DisplayAuthenticationSettings:
				case MainConfigKey.DisplayProxySettings:
				case MainConfigKey.ConsumptionEnabled:
				case MainConfigKey.ConsumptionKey:
				case MainConfigKey.InternetCacheDirectory:
					break;

				default:
					// Any other member of MainConfigKey ends up here, so adding an enum member
					// without a case makes ValidateStoredValues stop at the first stored entry
					// with that key.
					throw new ApplicationException("Invalid key");
            }

            return errorMessage;
		}

		public static List<DTO.MainConfiguration> GetAll()
		{
			// Not cached: each call reads from the data layer, and the list includes entries whose
			// keys are not MainConfigKey names.
			return DAL.MainConfiguration.GetAll();
		}

		public static List<DTO.MainConfiguration> GetAllKnown()
        {
            MainConfigKey theKey;
            // Uses the case-sensitive parse, the same one ValidateStoredValues uses; theKey only
            // receives the discarded parse result.
            return DAL.MainConfiguration.GetAll().FindAll(m => Enum.TryParse(m.Key, out theKey));
		}

		public static void UpdateValue(DTO.MainConfiguration mainConfiguration)
		{
			// The data layer is written first, so if it throws, the cache keeps its previous
			// entry. The key comparisons below are exact and case-sensitive, so a key that differs
			// only in case is written but leaves the cached field unchanged.
			DAL.MainConfiguration.UpdateValue(mainConfiguration);
            if (mainConfiguration.Key == DTO.Enums.MainConfigKey.CacheDirectory.ToString())
                _mcCacheDirectory = mainConfiguration;
			else if (mainConfiguration.Key == DTO.Enums.MainConfigKey.CacheExpiringTime.ToString())
				_mcCacheExpiringTime = mainConfiguration;
			else if (mainConfiguration.Key == DTO.Enums.MainConfigKey.DatabaseVersion.ToString())
				_mcDatabaseVersion = mainConfiguration;
			else if (mainConfiguration.Key == DTO.Enums.MainConfigKey.DisplayAuthenticationSettings.ToString())
				_mcDisplayAuthenticationSettings = mainConfiguration;
			else if (mainConfiguration.Key == DTO.Enums.MainConfigKey.DisplayProxySettings.ToString())
				_mcDisplayProxySettings = mainConfiguration;
			else if (mainConfiguration.Key == DTO.Enums.MainConfigKey.ExportDirectory.ToString())
				_mcExportDirectory = mainConfiguration;
			else if (mainConfiguration.Key == DTO.Enums.MainConfigKey.Filters.ToString())
				_mcFilters = mainConfiguration;
			else if (mainConfiguration.Key == DTO.Enums.MainConfigKey.JobChangePollingInterval.ToString())
				_mcJobChangePollingInterval = mainConfiguration;
			else if (mainConfiguration.Key == DTO.Enums.MainConfigKey.MaxLogSize.ToString())
				_mcMaxLogSize = mainConfiguration;
			else if (mainConfiguration.Key == DTO.Enums.MainConfigKey.PublicationDirectory.ToString())
				_mcPublicationDirectory = mainConfiguration;
			else if (mainConfiguration.Key == DTO.Enums.MainConfigKey.SourceReadTimeOut.ToString())
				_mcSourceReadTimeOut = mainConfiguration;
			else if (mainConfiguration.Key == DTO.Enums.MainConfigKey.TwitterConsumerKey.ToString())
				_mcTwitterConsumerKey = mainConfiguration;
			else if (mainConfiguration.Key == DTO.Enums.MainConfigKey.TwitterConsumerSecret.ToString())
				_mcTwitterConsumerSecret = mainConfiguration;
			else if (mainConfiguration.Key == MainConfigKey.ConsumptionEnabled.ToString())
				_mcConsumptionEnabled = mainConfiguration;
			else if (mainConfiguration.Key == MainConfigKey.ConsumptionKey.ToString())
				_mcConsumptionKey = mainConfiguration;
			else if (mainConfiguration.Key == MainConfigKey.InternetCacheDirectory.ToString())
				_mcInternetCacheDirectory = mainConfiguration;
			else if (mainConfiguration.Key == MainConfigKey.FacebookUrl.ToString())
				_mcFacebookUrl = mainConfiguration;
		}

		public static void ClearCachedValues()
		{
			// Uncached keys are unaffected, and nothing is reloaded here; each field fills again
			// on its next GetByKeyAsEnum call.
			_mcPublicationDirectory = null;
			_mcCacheDirectory = null;
			_mcExportDirectory = null;
			_mcDisplayAuthenticationSettings = null;
			_mcDisplayProxySettings = null;
			_mcJobChangePollingInterval = null;
			_mcDatabaseVersion = null;
			_mcFilters = null;
			_mcSourceReadTimeOut = null;
			_mcMaxLogSize = null;
			_mcCacheExpiringTime = null;
			_mcTwitterConsumerKey = null;
			_mcTwitterConsumerSecret = null;
			_mcConsumptionEnabled = null;
			_mcConsumptionKey = null;
			_mcInternetCacheDirectory = null;
			_mcFacebookUrl = null;
		}
	}
}
