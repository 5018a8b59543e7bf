using System;
using System.Threading;
using BL;
using BL.Enums;

namespace DorvaDor
{
    /// <summary>
    /// The media server: checks the database named in DorvaDor.exe.config, writes the heartbeat
    /// that ExternalInterface.IsMediaServerRunning reads, and runs the Scheduler until Ctrl-C.
    /// The Scheduler starts with the licence check; without a valid licence the server ends there
    /// with its message.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            DTO.DbInfo dbInfo = DbInfo.GetDbInfo();
            Console.WriteLine("Database: " + dbInfo.CheckResult);
            if (!dbInfo.DbValid)
            {
                Console.Error.WriteLine("The database cannot be used: " + dbInfo.CheckResult);
                return 2;
            }
            DAL.DataBaseSupport.DbInfo = dbInfo;

            string configurationErrors = MainConfiguration.ValidateStoredValues();
            if (!string.IsNullOrWhiteSpace(configurationErrors))
                Console.WriteLine("Main configuration: " + configurationErrors);

            var heartbeat = new ServerTimeStampUpdater();
            // The timer writes the first stamp on a pool thread; this write makes sure it is
            // there before the Scheduler starts.
            heartbeat.UpdateTimestamp(null);

            using (var cts = new CancellationTokenSource())
            {
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    cts.Cancel();
                };
                try
                {
                    var scheduler = new Scheduler(LogMode.Database | LogMode.WindowsEventLog);
                    Console.WriteLine("Scheduler starting; Ctrl-C stops it.");
                    scheduler.LaunchScheduler(cts.Token, true);
                    return 0;
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("The server stopped: " + ex.Message);
                    return 1;
                }
                finally
                {
                    heartbeat.Dispose();
                }
            }
        }
    }
}
