/*
 * Describes a REST call: URL, verb, headers, body, an OAuth2 switch and nested Oauth2Data. Its
 * setters return early on equal values and otherwise call SetChanged before storing, but unlike
 * TcpData and SendData they raise no NotifyPropertyChanged. Oauth2Data itself is an untracked
 * auto-property. Clone produces an independent copy bound to a given detector.
 */
using System.Runtime.InteropServices;

namespace DTO
{
    [ComVisible(false)]
    public class RestApiData : DtoBase
    {
        private string _url;
        private string _verb;
        private string _headers;
        private string _body;
        private bool _oAuth2Enabled;

        public string Url
        {
            get { return _url; }
            set
            {
                if (value == _url)
                {
                    return;
                }

                SetChanged();
                _url = value;
            }
        }

        public string Verb
        {
            get { return _verb; }
            set
            {
                if (value == _verb)
                {
                    return;
                }

                SetChanged();
                _verb = value;
            }
        }

        public string Headers
        {
            get { return _headers; }
            set
            {
                if (value == _headers)
                {
                    return;
                }

                SetChanged();
                _headers = value;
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
            }
        }

        public bool OAuth2Enabled
        {
            get { return _oAuth2Enabled; }
            set
            {
                if (value == _oAuth2Enabled)
                {
                    return;
                }

                this.SetChanged();
                _oAuth2Enabled = value;
            }
        }
        public Oauth2Data Oauth2Data { get; set; }

      
        /// <summary>
        /// Verb is set through its setter, so a new instance starts with GET and SetChanged is
        /// called once during construction.
        /// </summary>
        public RestApiData()
        {
            Verb = "GET";
            Oauth2Data = new Oauth2Data();
        }

        public RestApiData(ChangeDetector dataChangedDetector) : base(dataChangedDetector)
        {
            Verb = "GET";
            Oauth2Data = new Oauth2Data(dataChangedDetector);
        }

        /// <summary>
        /// Verb is copied after the constructor has already set GET, so a GET source makes the
        /// setter return early. Oauth2Data is cloned with the same detector rather than shared.
        /// </summary>
        public RestApiData Clone(ChangeDetector changeDetector)
        {
            RestApiData newRestApiData = new RestApiData(changeDetector);
            newRestApiData.Body = Body;
            newRestApiData.Headers = Headers;
            newRestApiData.Url = Url;
            newRestApiData.Verb = Verb;
            newRestApiData.OAuth2Enabled = OAuth2Enabled;
            newRestApiData.Oauth2Data = Oauth2Data.Clone(changeDetector);
            return newRestApiData;
        }

    }
}
