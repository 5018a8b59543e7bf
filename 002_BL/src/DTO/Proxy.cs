/*
 * Plain holder for proxy settings: an enable flag, an address, an optional port, and an
 * authentication flag with a user name and password. No property validates or transforms its
 * value. ProxyPort is nullable, so an unset port can be told apart from 0.
 */
using Cylerio.CommonLibrary.Extensions;
using System.Runtime.InteropServices;
namespace DTO
{
    [ComVisible(false)]
    public class Proxy
    {
        private string _proxyAddress;
        public bool ProxyEnabled
        {
            get;
            set;
        }

        public string ProxyAddress
        {
            get { return _proxyAddress; }
            set { _proxyAddress = value; }
        }

        public int? ProxyPort
        {
            get;
            set;
        }

        public bool ProxyAuthenticationEnabled
        {
            get;
            set;
        }

        private string _proxyUserName;
        public string ProxyUserName
        {
            get { return _proxyUserName; }
            set { _proxyUserName = value; }
        }

        private string _proxyPassword;
        public string ProxyPassword
        {
            get { return _proxyPassword; }
            set { _proxyPassword = value; }
        }
    }


}
