using System;

namespace Cylerio.ASE.CommonLibrary
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum DbStatus
    {
        /// <summary>
        /// NotConnected is the zero value, so a default or unset DbStatus reads as not connected.
        /// </summary>
        NotConnected,
        Busy,
        Ready
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class DbStatusEventArgs : EventArgs
    {
        public DbStatusEventArgs(DbStatus dbStatus, string errorInfo)
        {
            DbStatus = dbStatus;
            ErrorInfo = errorInfo;
        }

        public DbStatus DbStatus { get; private set; }
        public string ErrorInfo { get; private set; }
    }
}
