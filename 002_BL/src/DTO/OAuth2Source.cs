/*
 * Specialises Source for OAuth2. Both constructors set Kind to OAuth2, mark the source as not
 * temporary and attach an OAuth2SourceData. The constructor that takes a ChangeDetector hands that
 * same detector to the nested data, and Clone builds a fresh copy bound to a detector the caller
 * chooses.
 */
using System.Runtime.InteropServices;

namespace DTO
{
    [ComVisible(false)]
    public class OAuth2Source : DTO.Source
    {
        public OAuth2SourceData OAuth2SourceData { get; set; }

        public OAuth2Source()
        {
            Kind = SourceKind.OAuth2;
            this.OAuth2SourceData = new OAuth2SourceData();
            IsTemporary = false;
        }

        public OAuth2Source(ChangeDetector changeLog) : base(changeLog)
        {
            Kind = SourceKind.OAuth2;
            this.OAuth2SourceData = new OAuth2SourceData(changeLog);
            IsTemporary = false;
        }

        /// <summary>
        /// Id and TransformationId come from the arguments; every other setting is copied from this
        /// instance. Strings and values are assigned as they are, while RestApiData and
        /// OAuth2SourceData are cloned with the new detector, so the copy gets its own nested
        /// objects instead of sharing the original's. Kind is set again even though the constructor
        /// already sets it.
        /// </summary>
        public override DTO.Source Clone(int id, int transformationId, ChangeDetector changeDetector)
        {
            OAuth2Source oauth2Ds = new OAuth2Source(changeDetector);
            oauth2Ds.Id = id;
            oauth2Ds.TransformationId = transformationId;
            oauth2Ds.SequenceNumber = SequenceNumber;
            oauth2Ds.SourceName = SourceName;
            oauth2Ds.SourcePath = SourcePath;
            oauth2Ds.Esi = Esi;
            oauth2Ds.EsiXpath = EsiXpath;
            oauth2Ds.EsiRegexp = EsiRegexp;
            oauth2Ds.AuthenticationEnabled = AuthenticationEnabled;
            oauth2Ds.UserId = UserId;
            oauth2Ds.PassWord = PassWord;
            oauth2Ds.ProxyEnabled = ProxyEnabled;
            oauth2Ds.ProxyAddress = ProxyAddress;
            oauth2Ds.ProxyPort = ProxyPort;
            oauth2Ds.ProxyAuthenticationEnabled = ProxyAuthenticationEnabled;
            oauth2Ds.ProxyUserName = ProxyUserName;
            oauth2Ds.ProxyPassword = ProxyPassword;
            oauth2Ds.TimeoutSec = TimeoutSec;
            oauth2Ds.TimeoutError = TimeoutError;
            oauth2Ds.Server = Server;
            oauth2Ds.ServerPort = ServerPort;
            oauth2Ds.Database = Database;
            oauth2Ds.DatabasePassword = DatabasePassword;
            oauth2Ds.Workgroupfile = Workgroupfile;
            oauth2Ds.DatabaseType = DatabaseType;
            oauth2Ds.TwitterAccountId = TwitterAccountId;

            oauth2Ds.Kind = Kind;

            oauth2Ds.RestApiData = RestApiData.Clone(changeDetector);
            oauth2Ds.OAuth2SourceData = OAuth2SourceData.Clone(changeDetector);

            return oauth2Ds;
        }

    }
}
