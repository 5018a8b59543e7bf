using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace JalteDor
{
    /// <summary>
    /// Connects to a network share with other credentials for the length of a file operation.
    /// On Windows this is WNetAddConnection2/WNetCancelConnection2 of mpr.dll; elsewhere a share
    /// is a mounted folder and there is nothing to connect.
    /// </summary>
    [ComVisible(false)]
    public class NetworkDrive
    {
        public string ShareName { get; set; }

        private bool _connected;

        public void MapDrive(string userName, string password)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return;
            var resource = new NetResource { Type = 1 /* RESOURCETYPE_DISK */, RemoteName = ShareName };
            int result = WNetAddConnection2(resource, password, userName, 0);
            if (result != 0)
                throw new Win32Exception(result);
            _connected = true;
        }

        public void UnMapDrive()
        {
            if (!_connected)
                return;
            WNetCancelConnection2(ShareName, 0, true);
            _connected = false;
        }

        [StructLayout(LayoutKind.Sequential)]
        private class NetResource
        {
            public int Scope;
            public int Type;
            public int DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }

        [DllImport("mpr.dll")]
        private static extern int WNetAddConnection2(NetResource netResource, string password, string userName, int flags);

        [DllImport("mpr.dll")]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);
    }
}
