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
        /// Errors are only traced, so a failed write shows up as a stale timestamp.
        /// </summary>
        public void UpdateTimestamp(object state)
        {
            try
            {
                DAL.Common.UpdateTimestamp();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
            _timer.Dispose();
        }

        #endregion

        #region Fields

        private readonly Timer _timer;

        #endregion
    }
}
