/*
 * Job holding a list of transformations plus a name, description, enabled flag and default
 * destination directory. Setters that store a different value call SetChanged from DtoBase after
 * storing; ChangeCount and Expanded do not. Those two carry XmlIgnore, so they are left out of XML
 * serialization while the other properties are written.
 */
using System;
using System.Collections.Generic;
using Cylerio.CommonLibrary.Extensions;
using System.Xml.Serialization;
using DTO.Enums;
using System.Runtime.InteropServices;
namespace DTO
{
    [ComVisible(false)]
    public class Job : DtoBase
    {
        public Job()
        {
        }

        /// <summary>
        /// The ChangeDetector goes only to DtoBase; the transformations list is not given it.
        /// </summary>
        public Job(ChangeDetector changeLog)
            : base(changeLog)
        {
        }


        private List<Transformation> _transformations = new List<Transformation>();
        public List<Transformation> Transformations
        {
            get
            {
                return _transformations;
            }
            set
            {
                // Reference comparison: adding to or removing from the existing list bypasses this
                // setter and calls no SetChanged.
                if (value != _transformations)
                {
                    _transformations = value;
                    SetChanged();
                }
            }
        }

        private string _defaultDestinationDirectory;
        [MaxLength(65535)]
        public string DefaultDestinationDirectory
        {
            get
            {
                return _defaultDestinationDirectory;
            }
            set
            {
                // Trailing backslashes are removed before comparing, so assigning "C:\out\" over a
                // stored "C:\out" counts as unchanged and calls no SetChanged. The stored value is
                // the trimmed text passed through WithMaxLength(65535). Null cannot be assigned,
                // since TrimEnd is called on it.
                if (value.TrimEnd('\\') != _defaultDestinationDirectory)
                {
                    _defaultDestinationDirectory = value.TrimEnd('\\').WithMaxLength(65535);
                    SetChanged();
                }
            }
        }

        private string _jobName;
        [MaxLength(80)]
        public string JobName
        {
            get
            {
                return _jobName;
            }
            set
            {
                if (value != _jobName)
                {
                    // The guard compares the raw value, while the stored value goes through
                    // CutOff(80).
                    _jobName = value.CutOff(80);
                    SetChanged();
                }
            }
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
                    _id = value;
                    SetChanged();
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
                    _description = value;
                    SetChanged();
                }
            }
        }

        private bool _enabled;
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                if (value != _enabled)
                {
                    _enabled = value;
                    SetChanged();
                }
            }
        }

        private int _changeCount;
        [XmlIgnore]
        public int ChangeCount
        {
            get
            {
                return _changeCount;
            }
            set
            {
                if (value != _changeCount)
                {
                    // Stored without SetChanged.
                    _changeCount = value;
                }
            }
        }

        [XmlIgnore]
        public bool Expanded { get; set; }

    }
}
