/*
 * A WebBrowser subclass that sends four window messages to default handling instead of the
 * browser's own. It can point the connection proxy at a DTO.Source's proxy through WinInetInterop,
 * and it builds Basic authorization header lines from a source's credentials.
 */
using System;
using System.Text;
using System.Net;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using DTO;
using Microsoft.Win32.SafeHandles;


namespace BL {
   [ComVisible(false)]
   public class WebBrowserEx : WebBrowser {

      /// <summary>
      /// Null when this instance has set no proxy, so clearing it only restores the system proxy
      /// after a set.
      /// </summary>
      WebProxy _proxy;

      public WebBrowserEx() {
      }

      protected override void WndProc(ref Message m) {
         switch (m.Msg) {
            // Messages 33, 513, 516 and 519 go to DefWndProc, bypassing WebBrowser.WndProc; every
            // other message is handled as usual.
            case 33:
            case 513:
            case 516:
            case 519:
               base.DefWndProc(ref m);
               break;
            default:
               base.WndProc(ref m);
               break;
         }
      }

      WebProxy Proxy {
         get {
            return _proxy;
         }
         set {
            if (value != null) {
               _proxy = value;

               // Passes "host:port" from the proxy URI.
               WinInetInterop.SetConnectionProxy(_proxy.Address.Host + ":" + _proxy.Address.Port.ToString());
            }
            else {
               if (_proxy != null) {
                  WinInetInterop.RestoreSystemProxy();
                  _proxy = null;
               }
            }
         }
      }

      public void SetProxy(DTO.Source accessSource) {
         if (accessSource != null && accessSource.ProxyEnabled) {
            // Uses port 80 when the source has no proxy port.
            Proxy = new WebProxy(accessSource.ProxyAddress, accessSource.ProxyPort ?? 80);
         }
         else {
            Proxy = null;
         }
      }

      /// <summary>
      /// Returns CRLF-terminated header lines, or an empty string for a null source or when no
      /// flags are set. Credentials are "user:password" in ASCII, then Base64; for example, "a" and
      /// "b" give "Authorization: Basic YTpi".
      /// </summary>
      public string CreateAdditionalHeadersFromSource(DTO.Source accessSource) {
         string headers = "";

         if (accessSource != null && accessSource.AuthenticationEnabled) {
            string authCredentials = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(accessSource.UserId + ":" + accessSource.PassWord));
            headers += "Authorization: Basic " + authCredentials + "\r\n";
         }

         if (accessSource != null && accessSource.ProxyEnabled && accessSource.ProxyAuthenticationEnabled) {
            string authCredentials = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(accessSource.ProxyUserName + ":" + accessSource.ProxyPassword));
            headers += "Proxy-Authorization: Basic " + authCredentials + "\r\n";
         }

         return headers;
      }
   }
}
