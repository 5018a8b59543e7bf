using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
namespace DTO
{
    /// <summary>
    /// One source of a transformation: where its data comes from (file, URL, database, Twitter
    /// account, REST API or OAuth2) and how it is fetched. Sources share the change detector of
    /// their job.
    /// </summary>
    [ComVisible(false)]
    [XmlInclude(typeof(OAuth2Source))]
    public class Source : DtoBase
    {
        /// <summary>
        /// XmlSerializer needs a parameterless constructor. This one gives the source no change
        /// detector, but still a non-null RestApiData.
        /// </summary>
        public Source()
        {
            RestApiData = new RestApiData();
        }

        public Source(ChangeDetector changeLog)
            : base(changeLog)
        {
            // RestApiData is given the same detector so its edits count as changes to this source.
            RestApiData = new RestApiData(changeLog);
        }

        private int _id;
        /// <summary>
        /// Id and TransformationId are left out of the XML, so a serialized source carries no
        /// database keys.
        /// </summary>
        [XmlIgnore]
        public int Id
        {
            get { return _id; }
            set
            {
                // Every setter below follows this rule: SetChanged runs only when the value really
                // differs, and before the field is written. Setting the same value again leaves
                // the detector alone. Strings compare by content, and nullable values treat null
                // as equal only to null.
                if (value != _id)
                {
                    SetChanged();
                    _id = value;
                }
            }
        }

        private int _transformationId;
        [XmlIgnore]
        public int TransformationId
        {
            get { return _transformationId; }
            set
            {
                if (value != _transformationId)
                {
                    SetChanged();
                    _transformationId = value;
                }
            }
        }

        private int _sequenceNumber;
        public int SequenceNumber
        {
            get { return _sequenceNumber; }
            set
            {
                if (value != _sequenceNumber)
                {
                    SetChanged();
                    _sequenceNumber = value;
                }
            }
        }

        private string _sourceName;
        public string SourceName
        {
            get { return _sourceName; }
            set
            {
                if (value != _sourceName)
                {
                    SetChanged();
                    _sourceName = value;
                }
            }
        }

        private bool _autoLink;
        public bool AutoLink
        {
            get { return _autoLink; }
            set
            {
                if (value != _autoLink)
                {
                    SetChanged();
                    _autoLink = value;
                }
            }
        }

        private string _sourcePath;
        public string SourcePath
        {
            get { return _sourcePath; }
            set
            {
                if (value != _sourcePath)
                {
                    SetChanged();
                    _sourcePath = value;
                }
            }
        }

        private bool _esi;
        public bool Esi
        {
            get { return _esi; }
            set
            {
                if (value != _esi)
                {
                    SetChanged();
                    _esi = value;
                }
            }
        }

        private string _esiXpath;
        public string EsiXpath
        {
            get { return _esiXpath; }
            set
            {
                if (value != _esiXpath)
                {
                    SetChanged();
                    _esiXpath = value;
                }
            }
        }

        private string _esiRegexp;
        public string EsiRegexp
        {
            get { return _esiRegexp; }
            set
            {
                if (value != _esiRegexp)
                {
                    SetChanged();
                    _esiRegexp = value;
                }
            }
        }

        private string _esiNaming;
        public string EsiNaming
        {
            get { return _esiNaming; }
            set
            {
                if (value != _esiNaming)
                {
                    SetChanged();
                    _esiNaming = value;
                }
            }
        }

        private bool _authenticationEnabled;
        public bool AuthenticationEnabled
        {
            get { return _authenticationEnabled; }
            set
            {
                if (value != _authenticationEnabled)
                {
                    SetChanged();
                    _authenticationEnabled = value;
                }
            }
        }

        private string _userId;
        public string UserId
        {
            get { return _userId; }
            set
            {
                if (value != _userId)
                {
                    SetChanged();
                    _userId = value;
                }
            }
        }

        private string _passWord;
        public string PassWord
        {
            get { return _passWord; }
            set
            {
                if (value != _passWord)
                {
                    SetChanged();
                    _passWord = value;
                }
            }
        }

        private bool _proxyEnabled;
        public bool ProxyEnabled
        {
            get { return _proxyEnabled; }
            set
            {
                if (value != _proxyEnabled)
                {
                    SetChanged();
                    _proxyEnabled = value;
                }
            }
        }

        private string _proxyAddress;
        public string ProxyAddress
        {
            get { return _proxyAddress; }
            set
            {
                if (value != _proxyAddress)
                {
                    SetChanged();
                    _proxyAddress = value;
                }
            }
        }

        private int? _proxyPort;
        public int? ProxyPort
        {
            get { return _proxyPort; }
            set
            {
                if (value != _proxyPort)
                {
                    SetChanged();
                    _proxyPort = value;
                }
            }
        }

        private bool _proxyAuthenticationEnabled;
        public bool ProxyAuthenticationEnabled
        {
            get { return _proxyAuthenticationEnabled; }
            set
            {
                if (value != _proxyAuthenticationEnabled)
                {
                    SetChanged();
                    _proxyAuthenticationEnabled = value;
                }
            }
        }

        private string _proxyUserName;
        public string ProxyUserName
        {
            get { return _proxyUserName; }
            set
            {
                if (value != _proxyUserName)
                {
                    SetChanged();
                    _proxyUserName = value;
                }
            }
        }

        private string _proxyPassword;
        public string ProxyPassword
        {
            get { return _proxyPassword; }
            set
            {
                if (value != _proxyPassword)
                {
                    SetChanged();
                    _proxyPassword = value;
                }
            }
        }

        private int _timeoutSec;
        public int TimeoutSec
        {
            get { return _timeoutSec; }
            set
            {
                if (value != _timeoutSec)
                {
                    SetChanged();
                    _timeoutSec = value;
                }
            }
        }

        private bool _timeoutError;
        public bool TimeoutError
        {
            get { return _timeoutError; }
            set
            {
                if (value != _timeoutError)
                {
                    SetChanged();
                    _timeoutError = value;
                }
            }
        }

        /// <summary>
        /// Clone does not copy LastFetched, so a copy starts with no fetch time.
        /// </summary>
        private DateTime? _lastFetched;
        public DateTime? LastFetched
        {
            get { return _lastFetched; }
            set
            {
                if (value != _lastFetched)
                {
                    SetChanged();
                    _lastFetched = value;
                }
            }
        }

        private string _server;
        public string Server
        {
            get { return _server; }
            set
            {
                if (value != _server)
                {
                    SetChanged();
                    _server = value;
                }
            }
        }

        private int? _serverPort;
        public int? ServerPort
        {
            get { return _serverPort; }
            set
            {
                if (value != _serverPort)
                {
                    SetChanged();
                    _serverPort = value;
                }
            }
        }

        private string _database;
        public string Database
        {
            get { return _database; }
            set
            {
                if (value != _database)
                {
                    SetChanged();
                    _database = value;
                }
            }
        }

        private string _databasePassword;
        public string DatabasePassword
        {
            get { return _databasePassword; }
            set
            {
                if (value != _databasePassword)
                {
                    SetChanged();
                    _databasePassword = value;
                }
            }
        }

        private string _workgroupfile;
        public string Workgroupfile
        {
            get { return _workgroupfile; }
            set
            {
                if (value != _workgroupfile)
                {
                    SetChanged();
                    _workgroupfile = value;
                }
            }
        }

        private string _databaseType;
        public string DatabaseType
        {
            get { return _databaseType; }
            set
            {
                if (value != _databaseType)
                {
                    SetChanged();
                    _databaseType = value;
                }
            }
        }

        private int? _twitterAccountId;
        public int? TwitterAccountId
        {
            get { return _twitterAccountId; }
            set
            {
                if (value != _twitterAccountId)
                {
                    SetChanged();
                    _twitterAccountId = value;
                }
            }
        }

        private SourceKind _kind;
        public SourceKind Kind
        {
            get { return _kind; }
            set
            {
                if (value != _kind)
                {
                    SetChanged();
                    _kind = value;
                }
            }
        }

        /// <summary>
        /// The stored DatabaseType name as enum; null when it is blank or no known type.
        /// </summary>
        [XmlIgnore]
        public DTO.Enums.DatabaseType? DatabaseTypeAsEnum
        {
            get
            {
                DTO.Enums.DatabaseType databaseType;
                // Case is ignored, and null or blank text gives null. A text of digits such as "7"
                // also parses, to that number, whether or not a member has it.
                if (Enum.TryParse(DatabaseType, true, out databaseType))
                {
                    return databaseType;
                }
                return null;
            }
            set
            {
                // The member name is stored, so reading back gives the same value; null clears the
                // text.
                DatabaseType = value.HasValue ? value.Value.ToString() : null;
            }
        }

        /// <summary>
        /// The constructors set it, but it may be set to null later; Clone allows for that.
        /// </summary>
        public RestApiData RestApiData { get; set; }

        /// <summary>
        /// Set while a run works on a copy that is never saved (for example the dummy source).
        /// </summary>
        [XmlIgnore]
        public bool IsTemporary { get; set; }

        /// <summary>
        /// This property and the ones below are run state. They are not serialized, not copied by
        /// Clone and never reported through SetChanged.
        /// </summary>
        [XmlIgnore]
        public bool IsDownloaded { get; set; }

        [XmlIgnore]
        public string CachedFileName { get; set; }

        /// <summary>
        /// The list starts empty. The setter takes whatever is given, null included, and marks no
        /// change.
        /// </summary>
        private List<EmbeddedItem> _embeddedItems = new List<EmbeddedItem>();
        [XmlIgnore]
        public List<EmbeddedItem> EmbeddedItems
        {
            get { return _embeddedItems; }
            set
            {
                _embeddedItems = value;
            }
        }

        /// <summary>
        /// The authentication settings of this source as one object.
        /// </summary>
        [XmlIgnore]
        public Authentication DtoAuthentication
        {
            get
            {
                // A new object is built on each read, so changes made to it do not reach this
                // source.
                return new Authentication { AuthenticationEnabled = AuthenticationEnabled, UserId = UserId, PassWord = PassWord };
            }
        }

        /// <summary>
        /// The proxy settings of this source as one object.
        /// </summary>
        [XmlIgnore]
        public Proxy DtoProxy
        {
            get
            {
                // This is also built fresh on each read, so proxy edits must go to the source's
                // own properties.
                return new Proxy
                {
                    ProxyEnabled = ProxyEnabled,
                    ProxyAddress = ProxyAddress,
                    ProxyPort = ProxyPort,
                    ProxyAuthenticationEnabled = ProxyAuthenticationEnabled,
                    ProxyUserName = ProxyUserName,
                    ProxyPassword = ProxyPassword
                };
            }
        }

        /// <summary>
        /// Id and TransformationId come from the arguments, so the copy can belong to another
        /// transformation. Everything else that is stored is copied.
        /// </summary>
        public virtual Source Clone(int id, int transformationId, ChangeDetector changeDetector)
        {
            // The copy is built on the given detector. Each assignment below that differs from the
            // new object's default goes through SetChanged on that detector.
            Source source = new Source(changeDetector);
            source.Id = id;
            source.TransformationId = transformationId;
            source.SequenceNumber = SequenceNumber;
            source.SourceName = SourceName;
            source.AutoLink = AutoLink;
            source.SourcePath = SourcePath;
            source.Esi = Esi;
            source.EsiXpath = EsiXpath;
            source.EsiRegexp = EsiRegexp;
            source.EsiNaming = EsiNaming;
            source.AuthenticationEnabled = AuthenticationEnabled;
            source.UserId = UserId;
            source.PassWord = PassWord;
            source.ProxyEnabled = ProxyEnabled;
            source.ProxyAddress = ProxyAddress;
            source.ProxyPort = ProxyPort;
            source.ProxyAuthenticationEnabled = ProxyAuthenticationEnabled;
            source.ProxyUserName = ProxyUserName;
            source.ProxyPassword = ProxyPassword;
            source.TimeoutSec = TimeoutSec;
            source.TimeoutError = TimeoutError;
            source.Server = Server;
            source.ServerPort = ServerPort;
            source.Database = Database;
            source.DatabasePassword = DatabasePassword;
            source.Workgroupfile = Workgroupfile;
            source.DatabaseType = DatabaseType;
            source.TwitterAccountId = TwitterAccountId;
            source.Kind = Kind;
            // RestApiData is cloned onto the new detector, so the copy shares no object with the
            // original; null stays null.
            source.RestApiData = RestApiData == null ? null : RestApiData.Clone(changeDetector);
            return source;
        }
    }
}
