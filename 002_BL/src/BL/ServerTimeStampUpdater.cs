using System;
using System.Diagnostics;
using System.Threading;

namespace BL
{
    /// <summary>
    /// Writes the server timestamp at once and then every minute; IsMediaServerRunning treats a
    /// timestamp older than 60 seconds as the server being down.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ServerTimeStampUpdater
    {
        #region Constructor

        public ServerTimeStampUpdater()
        {
            try
            {
                // Should construction fail, _timer stays null and Dispose throws.
                _timer = new Timer(UpdateTimestamp, null, TimeSpan.FromSeconds(0), TimeSpan.FromMinutes(1));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Errors are only traced, so a failed write shows up as a stale timestamp. After Dispose
        /// nothing is written.
        /// </summary>
        public void UpdateTimestamp(object state)
        {
            lock (_writeLock)
            {
                if (_disposed)
                    return;
                try
                {
                    DAL.Common.UpdateTimestamp();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Waits for a write in progress, so none is cut off when the process ends.
        /// </summary>
        public void Dispose()
        {
            lock (_writeLock)
            {
                _disposed = true;
                _timer.Dispose();
            }
        }

        #endregion

        #region Fields

        private readonly Timer _timer;
        private readonly object _writeLock = new object();
        private bool _disposed;

        #endregion
    }
}
