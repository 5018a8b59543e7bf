/*
 * Runs an hourly background cleanup for as long as the object lives. Each tick runs three passes
 * in a fixed order: expired GUID-named files under the configured cache directory, expired files
 * in several temp and browser-cache folders plus the configured internet cache folder, and old
 * executed-item records of send transformations. Each pass catches and logs its own failure to the
 * Windows event log, so one failing pass does not stop the next. Dispose closes the timer and
 * nulls the field, which the file loops check so that a running pass stops early.
 */
using BL.Enums;
using DTO;
using DTO.Enums;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using System.Timers;

namespace BL
{
	[System.Runtime.InteropServices.ComVisible(false)]
    public class CacheCleaner : IDisposable
	{
		private Timer _pollingTimer;

		public CacheCleaner()
		{            
            // The interval is one hour in milliseconds (3,600,000). AutoReset repeats the tick
            // until Dispose closes the timer, and ticks arrive on a thread-pool thread.
            _pollingTimer = new Timer(new TimeSpan(1, 0, 0).TotalMilliseconds) {AutoReset = true};
            _pollingTimer.Elapsed += PollingTimerElapsed;
            _pollingTimer.Start();
		}

		private void PollingTimerElapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
                CleanUp();
		        CleanUpInternetFiles();
				CleanUpExecutedItems();
	        }
	        catch (Exception ex)
	        {
				new LogWriter(LogMode.WindowsEventLog)
					.WriteMessage(0, "Unable to cleanup cache directory.", ex.Message, SeverityFlag.Warning);
	        }
		}

		private void CleanUp()
		{
			try
			{
				// CacheExpiringTime is read in minutes. With 60, a file last accessed 61 minutes
				// ago is deleted and one accessed 59 minutes ago is kept.
				var expirationtime = 
					TimeSpan.FromMinutes(MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheExpiringTime).GetInt32Value);

				var cacheDir = new DirectoryInfo(MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory).Value);
				// The recursive wildcard only pre-filters by rough GUID shape. The regex decides,
				// case-insensitively: an optional np$ with hex digits and a dash, then a strict
				// 8-4-4-4-12 hex GUID, then an optional extension.
				var files = cacheDir.GetFiles("*????????-????-????-????-????????????.*", SearchOption.AllDirectories).ToList();

				var re = new Regex("^(np\\$[0-9a-f]{0,}-){0,1}[0-9a-f]{8}-([0-9a-f]{4}-){3}[0-9a-f]{12}(\\..*){0,1}$", RegexOptions.IgnoreCase);

				foreach (var file in files)
				{
					if (!re.IsMatch(file.Name))
					{
						continue;
					}

					var lastAccess = file.LastAccessTime;
					if (DateTime.Now.Subtract(lastAccess).CompareTo(expirationtime) > 0)
					{
						try
						{
							// Locked or forbidden files are skipped without a log and tried again
							// on the next tick.
							file.Delete();
						}
						catch (IOException) { }
						catch (SecurityException) { }
						catch (UnauthorizedAccessException) { }
					}

					// Dispose nulls the timer field, so a pass already running stops after the
					// current file instead of walking the whole tree.
					if (_pollingTimer == null)
					{
						return;
					}
				}
			}
			catch (Exception ex)
			{
				new LogWriter(LogMode.WindowsEventLog).WriteMessage(0, "Unable to cleanup cache directory.", ex.Message, SeverityFlag.Warning);
			}
		}

		private void CleanUpInternetFiles()
		{
			try
			{
				//This should not be necessary Tmp and INetCache should never be used, but there have been installations that seemed to use Windows...\Temp.
				CleanUpCacheFolder("C:\\Windows\\Temp\\");
				// An exception escaping CleanUpCacheFolder, such as from a folder that cannot be
				// listed, skips the folders after it in this pass.
				CleanUpCacheFolder("C:\\Windows\\Syswow64\\config\\systemprofile\\AppData\\Local\\Microsoft\\Windows\\INetCache\\IE\\");

				var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
				CleanUpCacheFolder(Path.Combine(appDataPath, "Temp\\"));
				CleanUpCacheFolder(Path.Combine(appDataPath, "Microsoft\\Windows\\INetCache\\IE\\"));

				//Make sure that internetcache does not end up in C: 
                //This is the one that is important.
				var downloadFolderPath = MainConfiguration.GetByKeyAsEnum(MainConfigKey.InternetCacheDirectory).Value;
				CleanUpCacheFolder(downloadFolderPath);
			}
			catch (Exception ex)
			{
				new LogWriter(LogMode.WindowsEventLog).WriteMessage(0, "Unable to cleanup cache directory.", ex.Message, SeverityFlag.Warning);
			}
		}

		private void CleanUpExecutedItems()
		{
			try
			{
				// Only SendData transformations whose filters have ExecutionMode once and
				// CacheMode time are purged; all others keep their executed items.
				var jobs = Job.GetAll(3);
				foreach (var tfJob in jobs)
				{
					var transformations = tfJob.Transformations;
					foreach (var tf in transformations)
					{
						if (tf.TransformationDefName != TransformationDefName.SendData.ToString())
						{
							continue;
						}
						var filters = tf.Filters;
						foreach (var filter in filters)
						{
							if(filter.GetPropertyByEnum(PropertyDefName.ExecutionMode).PropertyValue != "once" ||
							   filter.GetPropertyByEnum(PropertyDefName.CacheMode).PropertyValue != "time")
							{
								continue;
							}
							
							// ExpirationInterval is read as whole days, so 7 gives a cutoff of the
							// current UTC time minus seven days. A non-numeric value throws, and
							// the outer catch then ends the pass for all remaining jobs.
							var cleanupInterval = int.Parse(filter.GetPropertyByEnum(PropertyDefName.ExpirationInterval).PropertyValue);
							var utcNow = DateTime.UtcNow;
							var expirationDateTime = utcNow.Subtract(new TimeSpan(cleanupInterval, 0, 0, 0));

							ExecutedItem.DeleteByTransformationIdAndExpirationDateTime(tf.Id, expirationDateTime);
						}
					}
				}
			}
			catch (Exception ex)
			{
				new LogWriter(LogMode.WindowsEventLog)
					.WriteMessage(0, "Unable to cleanup cache directory.", ex.Message, SeverityFlag.Warning);
			}
		}

		private void CleanUpCacheFolder(String cacheFolder)
		{
			var expirationtime =
					TimeSpan.FromMinutes(MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheExpiringTime).GetInt32Value);
		

			// A blank path, as from an unset configuration value, or a folder that does not exist
			// is a no-op.
			if (string.IsNullOrWhiteSpace(cacheFolder))
			{
				return;
			}

			var cacheDir = new DirectoryInfo(cacheFolder);
			if (!cacheDir.Exists)
			{
				return;
			}

			// Only files directly in the folder are examined; subfolders are left alone.
			var files = cacheDir.GetFiles().ToList();

			foreach (var file in files)
			{
				var lastAccess = file.LastAccessTime;
				if (DateTime.Now.Subtract(lastAccess).CompareTo(expirationtime) > 0)
				{
					try
					{
						file.Delete();
					}
					catch (IOException ex)
					{
						Trace.WriteLine(ex.Message);
					}
					catch (SecurityException ex)
					{
						Trace.WriteLine(ex.Message);
					}
					catch (UnauthorizedAccessException ex)
					{
						Trace.WriteLine(ex.Message);
					}
				}

				if (_pollingTimer == null)
				{
					return;
				}
			}
		}

	    #region IDisposable Members

		public void Dispose()
		{
			if (_pollingTimer == null)
			{
				return;
			}

			// Close stops further ticks. Nulling the field lets a second Dispose return at once
			// and tells the cleanup loops to stop.
			_pollingTimer.Close();
			_pollingTimer = null;
		}

	    #endregion
	}
}
