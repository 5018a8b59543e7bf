/*
 * Stores an OAuth2 request URL and body, with change tracking on those two, plus an access token
 * and two flags kept as plain properties.
 */
using System.Runtime.InteropServices;

namespace DTO
{
    [ComVisible(false)]
    public class Oauth2Data : DtoBase
    {
        private string _url;
        private string _body;

        public string Url
        {
            get { return _url; }
            set
            {
                if (value == _url)
                {
                    return;
                }

                this.SetChanged();
                _url = value;
                NotifyPropertyChanged("Url");
            }
        }

        public string Body
        {
            get { return _body; }
            set
            {
                if (value == _body)
                {
                    return;
                }

                this.SetChanged();
                _body = value;
                NotifyPropertyChanged("Body");
            }
        }

        /// <summary>
        /// AccessToken and the two flags bypass SetChanged and NotifyPropertyChanged.
        /// </summary>
        public string AccessToken { get; set; }
        public bool AccessTokenChanged { get; set; }
        public bool RefreshTokenChanged { get; set; }

        public Oauth2Data()
        {

        }

        public Oauth2Data(ChangeDetector dataChangedDetector) : base(dataChangedDetector)
        {

        }

        /// <summary>
        /// Copies Body, Url and AccessToken only, so AccessTokenChanged and RefreshTokenChanged
        /// start false on the copy whatever they are here. Body and Url pass through the setters,
        /// so SetChanged runs on the new instance for each one that is non-null; a null value
        /// matches the empty field and returns early.
        /// </summary>
        public Oauth2Data Clone(ChangeDetector changeDetector)
        {
            Oauth2Data oauth2Data = new Oauth2Data(changeDetector);
            oauth2Data.Body = Body;
            oauth2Data.Url = Url;
            oauth2Data.AccessToken = AccessToken;
            return oauth2Data;
        }

    }
}
