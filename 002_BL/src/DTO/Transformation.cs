using System;
using System.Collections.Generic;
using System.Linq;
using Cylerio.CommonLibrary.Extensions;
using System.Xml.Serialization;
using DTO.Enums;
using System.Runtime.InteropServices;
namespace DTO
{
    [ComVisible(false)]
    public class Transformation : DtoBase
    {
        public Transformation() 
        {
            // The parameterless path creates SendData without a ChangeDetector.
            SendData = new SendData();
        }

        public Transformation(ChangeDetector changeLog)
            : base(changeLog)
        {
            // The same ChangeDetector goes to both DtoBase and the new SendData.
            SendData = new SendData(changeLog);
        }

        private int _id;
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (value != _id)
                {
                    SetChanged();
                    _id = value;
                }
            }
        }

        private int _jobId;
        [XmlIgnore]
        public int JobId
        {
            get
            {
                return _jobId;
            }
            set
            {
                if (value != _jobId)
                {
                    SetChanged();
                    _jobId = value;
                }
            }
        }

        private List<Source> _sources = new List<Source>();
        public List<Source> Sources
        {
            get
            {
                return _sources;
            }
            set
            {
                // Reference comparison: editing the existing list in place does not call
                // SetChanged.
                if (value != _sources)
                {
                    SetChanged();
                    _sources = value;
                }
            }
        }

        private List<Filter> _filters = new List<Filter>();
        public List<Filter> Filters
        {
            get
            {
                return _filters;
            }
            set
            {
                if (value != _filters)
                {
                    SetChanged();
                    _filters = value;
                }
            }
        }

        private string _destinationDirectory;
        [MaxLength(65535)]
        public string DestinationDirectory
        {
            get
            {
                return _destinationDirectory;
            }
            set
            {
                if (value != _destinationDirectory)
                {
                    SetChanged();
                    // Null becomes "" and trailing backslashes are removed, so "D:\out\" is stored
                    // as "D:\out". The guard compares the untrimmed value, so reassigning
                    // "D:\out\" afterwards still calls SetChanged.
                    _destinationDirectory = (value ?? "").TrimEnd('\\');
                }
            }
        }

        private int _sequenceNumber;
        public int SequenceNumber
        {
            get
            {
                return _sequenceNumber;
            }
            set
            {
                if (value != _sequenceNumber)
                {
                    SetChanged();
                    _sequenceNumber = value;
                }
            }
        }

        private bool _autoLink;
        public bool AutoLink
        {
            get
            {
                return _autoLink;
            }
            set
            {
                if (value != _autoLink)
                {
                    SetChanged();
                    _autoLink = value;
                }
            }
        }

        /// <summary>
        /// Default text used until a definition name is assigned.
        /// </summary>
        private string _transformationDefName = "<transformation name>";
        public string TransformationDefName
        {
            get
            {
                return _transformationDefName;
            }
            set
            {
                if (value != _transformationDefName)
                {
                    SetChanged();
                    _transformationDefName = value;
                }
            }
        }

        private string _transformationName = "(none)";
        [MaxLength(50)]
        public string TransformationName
        {
            get
            {
                // A stored name that is null or that IsNullOrBlanc flags reads as "(none)".
                return _transformationName.IsNullOrBlanc() ? "(none)" : _transformationName;
            }
            set
            {
                if (value != _transformationName)
                {
                    SetChanged();
                    // Null becomes "" before CutOff(50). The guard compares the raw value.
                    _transformationName = (value ?? "").CutOff(50);
                }
            }
        }

        private string _description;
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (value != _description)
                {
                    SetChanged();
                    _description = value;
                }
            }
        }

        private string _fileName;
        [MaxLength(65535)]
        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                if (value != _fileName)
                {
                    SetChanged();
                    // Null is stored as "", so FileName stays non-null once it has been assigned.
                    _fileName = (value ?? "");
                }
            }
        }

        private DateTime? _pollingInterval;
        public DateTime? PollingInterval
        {
            get
            {
                return _pollingInterval;
            }
            set
            {
                if (value != _pollingInterval)
                {
                    SetChanged();
                    _pollingInterval = value;
                }
            }
        }

        [XmlIgnore]
        public DateTime PollingIntervalNotNullable
        {
            get
            {
                // An unset interval reads as 2000-01-01 00:00:00, whose zero time of day the
                // setter below maps back to null.
                if (_pollingInterval.HasValue)
                {
                    return _pollingInterval.Value;
                }
                return new DateTime(2000, 1, 1, 0, 0, 0);
            }
            set
            {
                // Only the time of day is tested, so any value at exactly 00:00:00 clears the
                // interval whatever its date. For example, 2000-01-01 00:00:00 gives null, while
                // 2000-01-01 00:15:00 is stored as is.
                if (value.Hour == 0 && value.Minute == 0 && value.Second == 0)
                {
                    if (PollingInterval != null)
                    {
                        // The PollingInterval setter also calls SetChanged when it stores a
                        // different value.
                        SetChanged();
                        PollingInterval = null;
                    }
                }
                else if (PollingInterval != value)
                {
                    SetChanged();
                    PollingInterval = value;
                }
            }
        }

        private int? _dependentTransformationId;
        public int? DependentTransformationId
        {
            get
            {
                return _dependentTransformationId;
            }
            set
            {
                if (value != _dependentTransformationId)
                {
                    SetChanged();
                    _dependentTransformationId = value;
                }
            }
        }

        [XmlIgnore]
        public int DependentTransformationIdNotNullable
        {
            get
            {
                // Null reads as 0, which the setter maps back to null.
                if (_dependentTransformationId != null)
                {
                    return (int)_dependentTransformationId;
                }
                return 0;
            }
            set
            {
                // 0 stands for no dependency: assigning 0 clears DependentTransformationId, while
                // assigning 7 stores 7.
                if (value == 0)
                {
                    if (DependentTransformationId != null)
                    {
                        SetChanged();
                        DependentTransformationId = null;
                    }
                }
                else if (DependentTransformationId != value)
                {
                    SetChanged();
                    DependentTransformationId = value;
                }
            }
        }

        /// <summary>
        /// Runtime state, starting as "Idle", which is read as an enum through StatusAsEnum.
        /// </summary>
        private string _status = "Idle";
        [XmlIgnore]
        public string Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }

        [XmlIgnore]
        public TfStatus StatusAsEnum
        {
            get
            {
                TfStatus tFstatus;
                // The parse is case-insensitive, so "idle" and "Idle" give the same value. Text
                // that does not parse, including null, gives TfStatus.Unknown.
                if (Enum.TryParse(Status, true, out tFstatus))
                {
                    return tFstatus;
                }
                return TfStatus.Unknown;
            }
            set
            {
                // Stores the enum's name, which the getter parses back.
                Status = value.ToString();
            }
        }

        private string _statusInfo;
        [XmlIgnore]
        public string StatusInfo
        {
            get
            {
                return _statusInfo;
            }
            set
            {
                // Passed through CutOff(255) without SetChanged.
                _statusInfo = value.CutOff(255);
            }
        }

        private string _dependentTransformationName;
        [XmlIgnore]
        public string DependentTransformationName
        {
            get
            {
                return _dependentTransformationName;
            }
            set
            {
                _dependentTransformationName = value;
            }
        }

        private TransformationDef _transformationDef;
        [XmlIgnore]
        public TransformationDef TransformationDef
        {
            get
            {
                return _transformationDef;
            }
            set
            {
                _transformationDef = value;
            }
        }

        private DateTime? _lastExecuted;
        [XmlIgnore]
        public DateTime? LastExecuted
        {
            get
            {
                return _lastExecuted;
            }
            set
            {
                _lastExecuted = value;
            }
        }

        private int _execLevel;
        [XmlIgnore]
        public int ExecLevel
        {
            get
            {
                return _execLevel;
            }
            set
            {
                // Stored without SetChanged.
                if (value != _execLevel)
                {
                    _execLevel = value;
                }
            }
        }

        [XmlIgnore]
        public int DiagramPosX { get; set; }

        [XmlIgnore]
        public int DiagramPosY { get; set; }

        [XmlIgnore]
        public bool Expanded { get; set; }

        private bool _authenticationEnabled;
        public bool AuthenticationEnabled
        {
            get
            {
                return _authenticationEnabled;
            }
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
        [MaxLength(255)]
        public string UserId
        {
            get
            {
                return _userId;
            }
            set
            {
                if (value != _userId)
                {
                    SetChanged();
                    // Null becomes "" and passes through WithMaxLength(255). The guard compares
                    // the raw value.
                    _userId = (value ?? "").WithMaxLength(255);
                }
            }
        }

        private string _passWord;
        [MaxLength(255)]
        public string PassWord
        {
            get
            {
                return _passWord;
            }
            set
            {
                if (value != _passWord)
                {
                    SetChanged();
                    // Same treatment as UserId: null becomes "", and the limit is 255.
                    _passWord = (value ?? "").WithMaxLength(255);
                }
            }
        }

        private bool _checkSourceTimestamp;
        public bool CheckSourceTimestamp
        {
            get
            {
                return _checkSourceTimestamp;
            }
            set
            {
                if (value != _checkSourceTimestamp)
                {
                    SetChanged();
                    _checkSourceTimestamp = value;
                }
            }
        }

        /// <summary>
        /// The setter replaces it without SetChanged, and both constructors assign it, so it starts
        /// non-null.
        /// </summary>
        public SendData SendData { get; set; }

        public bool AutoLinkAllowedAsSource
        {
            get
            {
                // All returns true for an empty Sources list, so a transformation with no sources
                // qualifies. A single RestApi or OAuth2 source makes it false.
                return Sources.All(source => source.Kind != SourceKind.RestApi && source.Kind != SourceKind.OAuth2);
            }
        }

        public bool AutoLinkAllowedAsDestination
        {
            get
            {
                // Requires TransformationDef to be set and its name to parse. Only definitions
                // named SendData are refused.
                return TransformationDef.TransformationDefNameAsEnum != DTO.Enums.TransformationDefName.SendData;
            }

        }

    }
}
