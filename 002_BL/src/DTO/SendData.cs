/*
 * Settings for sending data over HTTP or TCP: a protocol choice and a timeout, plus nested
 * RestApiData and TcpData. The tracked setters call SetChanged, store the value, then raise
 * NotifyPropertyChanged with the property name.
 */
using System.Runtime.InteropServices;
using DTO.Enums;

namespace DTO
{
    [ComVisible(false)]
    public class SendData : DtoBase
    {

        private int _timeOutSec;
        private DTO.Enums.ProtocolType _protocolType;

        public RestApiData RestApiData { get; set; }

        public TcpData TcpData { get; set; }

        public int TimeoutSec
        {
            get { return _timeOutSec; }
            set
            {
                if (value == _timeOutSec)
                {
                    return;
                }

                SetChanged();
                _timeOutSec = value;
                NotifyPropertyChanged("TimeoutSec");
            }
        }

        public DTO.Enums.ProtocolType ProtocolType
        {
            get { return _protocolType; }
            set
            {
                if (value == _protocolType)
                {
                    return;
                }

                SetChanged();
                _protocolType = value;
                NotifyPropertyChanged("ProtocolType");
            }
        }

        /// <summary>
        /// Defaults are written straight to the backing fields, so the 60-second timeout and the
        /// Http protocol are set without SetChanged or a notification.
        /// </summary>
        public SendData()
        {
            _timeOutSec = 60;
            _protocolType = ProtocolType.Http;
            RestApiData = new RestApiData();
            TcpData = new TcpData();
        }

        /// <summary>
        /// Both nested objects are built with the same detector this instance is given.
        /// </summary>
        public SendData(ChangeDetector dataChangedDetector) : base(dataChangedDetector)
        {
            _timeOutSec = 60;
            _protocolType = ProtocolType.Http;
            RestApiData = new RestApiData(dataChangedDetector);
            TcpData = new TcpData(dataChangedDetector);
        }
    }
}
