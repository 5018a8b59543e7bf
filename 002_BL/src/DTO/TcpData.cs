/*
 * An IP address and port for a TCP target. Each setter ignores an equal value; otherwise it calls
 * SetChanged, stores the value and raises NotifyPropertyChanged with the property name.
 */
using System.Runtime.InteropServices;

namespace DTO
{
    [ComVisible(false)]
    public class TcpData : DtoBase
    {
        private string _ipAddress;
        private int _port;

        public string IpAddress
        {
            get { return _ipAddress; }
            set
            {
                if (value == _ipAddress)
                {
                    return;
                }

                SetChanged();
                _ipAddress = value;
                NotifyPropertyChanged("IpAddress");
            }
        }

        /// <summary>
        /// No range check: any int, including negative values or values above 65535, is stored.
        /// </summary>
        public int Port
        {
            get { return _port; }
            set
            {
                if (value == _port)
                {
                    return;
                }

                SetChanged();
                _port = value;
                NotifyPropertyChanged("Port");
            }
        }

        public TcpData()
        {

        }

        public TcpData(ChangeDetector dataChangedDetector) : base(dataChangedDetector)
        {
        }
    }
}
