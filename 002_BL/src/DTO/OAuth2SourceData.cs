/*
 * Holds a URL and a nested Oauth2Data; Clone copies both into a new instance tied to a given
 * ChangeDetector.
 */
using System.Runtime.InteropServices;

namespace DTO
{
    [ComVisible(false)]
    public class OAuth2SourceData : DtoBase
    {
        private string _url;
        public string Url
        {
            get { return _url; }
            set
            {
                // Only when the value differs, calls SetChanged before storing and raises
                // NotifyPropertyChanged with "Url" afterwards.
                if (value == _url)
                {
                    return;
                }

                this.SetChanged();
                _url = value;
                NotifyPropertyChanged("Url");
            }
        }

        public Oauth2Data Oauth2Data { get; set; }

       

        public OAuth2SourceData()
        {
                Oauth2Data = new Oauth2Data();
        }

        public OAuth2SourceData(ChangeDetector changeLog) : base(changeLog)
        {
            Oauth2Data = new Oauth2Data(changeLog);
        }

        /// <summary>
        /// Url goes through the setter, and Oauth2Data is deep-cloned with the same detector.
        /// </summary>
        public OAuth2SourceData Clone(ChangeDetector changeDetector)
        {
            OAuth2SourceData oauth2SourceData = new OAuth2SourceData(changeDetector);
            oauth2SourceData.Url = Url;
            oauth2SourceData.Oauth2Data = Oauth2Data.Clone(changeDetector);
            return oauth2SourceData;
        }
    }
}
