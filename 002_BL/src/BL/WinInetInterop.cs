using System;
using System.Runtime.InteropServices;

namespace BL
{
    /// <summary>
    /// Sets the proxy of the WinInet connection that the WebBrowser control uses, for this
    /// process (InternetSetOption with INTERNET_OPTION_PER_CONNECTION_OPTION; Windows only).
    /// </summary>
    [ComVisible(false)]
    internal static class WinInetInterop
    {
        private const int InternetOptionPerConnectionOption = 75;
        private const int InternetPerConnFlags = 1;
        private const int InternetPerConnProxyServer = 2;
        private const int ProxyTypeDirect = 1;
        private const int ProxyTypeProxy = 2;

        [StructLayout(LayoutKind.Sequential)]
        private struct PerConnOption
        {
            public int Option;
            public IntPtr Value;
        }

        /// <summary>
        /// Layout must match the native option list; Size holds this struct's own size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PerConnOptionList
        {
            public int Size;
            public IntPtr Connection;
            public int OptionCount;
            public int OptionError;
            public IntPtr Options;
        }

        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool InternetSetOption(IntPtr hInternet, int option, IntPtr buffer, int bufferLength);

        public static bool SetConnectionProxy(string proxyServer)
        {
            return SetOptions(ProxyTypeDirect | ProxyTypeProxy, proxyServer);
        }

        public static bool RestoreSystemProxy()
        {
            // Only the flags option is sent, so the stored proxy server string is not changed.
            return SetOptions(ProxyTypeDirect, null);
        }

        private static bool SetOptions(int flags, string proxyServer)
        {
            // Two slots are always written. With a null server, OptionCount 1 leaves the second
            // slot unread.
            int optionSize = Marshal.SizeOf(typeof(PerConnOption));
            IntPtr options = Marshal.AllocCoTaskMem(optionSize * 2);
            // The server string comes from HGlobal and the options from CoTaskMem; each is freed
            // with its matching call in finally.
            IntPtr server = proxyServer == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(proxyServer);
            IntPtr list = IntPtr.Zero;
            try
            {
                Marshal.StructureToPtr(new PerConnOption { Option = InternetPerConnFlags, Value = new IntPtr(flags) }, options, false);
                Marshal.StructureToPtr(new PerConnOption { Option = InternetPerConnProxyServer, Value = server }, options + optionSize, false);
                var optionList = new PerConnOptionList
                {
                    Size = Marshal.SizeOf(typeof(PerConnOptionList)),
                    OptionCount = proxyServer == null ? 1 : 2,
                    Options = options
                };
                list = Marshal.AllocCoTaskMem(optionList.Size);
                Marshal.StructureToPtr(optionList, list, false);
                // False means the call failed. Because SetLastError is set,
                // Marshal.GetLastWin32Error gives the reason.
                return InternetSetOption(IntPtr.Zero, InternetOptionPerConnectionOption, list, optionList.Size);
            }
            finally
            {
                // list is still zero if its allocation failed.
                if (list != IntPtr.Zero) Marshal.FreeCoTaskMem(list);
                Marshal.FreeCoTaskMem(options);
                if (server != IntPtr.Zero) Marshal.FreeHGlobal(server);
            }
        }
    }
}
