/*
 * Configured filter belonging to a transformation, holding its definition name, ordering number
 * and list of Property values, plus a link to the FilterDef that supplies its label. Each stored
 * setter calls SetChanged from DtoBase before storing, and only when the value differs. Members
 * marked XmlIgnore stay out of XML serialization, so the serialized form carries SequenceNumber,
 * FilterDefName and Properties but not the ids.
 */
using System.Collections.Generic;
using Cylerio.CommonLibrary.Extensions;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
namespace DTO
{
    [ComVisible(false)]
    public class Filter : DtoBase
    {
        public Filter()
        {
        }

        /// <summary>
        /// The ChangeDetector is handed to DtoBase unchanged.
        /// </summary>
        public Filter(ChangeDetector changeLog)
            : base(changeLog)
        {
        }


        private int _id;
        [XmlIgnore]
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

        private int _transformationId;
        [XmlIgnore]
        public int TransformationId
        {
            get
            {
                return _transformationId;
            }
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

        private string _filterDefName;
        public string FilterDefName
        {
            get
            {
                return _filterDefName;
            }
            set
            {
                if (value != _filterDefName)
                {
                    SetChanged();
                    _filterDefName = value;
                }
            }
        }

        [XmlIgnore]
        public DTO.Enums.FilterDefName FilterDefNameAsEnum
        {
            get
            {
                // Enum.Parse is case-sensitive here and throws if _filterDefName is null or is not
                // a defined FilterDefName name.
                return (DTO.Enums.FilterDefName)System.Enum.Parse(typeof(DTO.Enums.FilterDefName), _filterDefName);
            }
        }

        public List<Property> Properties { get; set; }

        [XmlIgnore]
        public FilterDef FilterDef { get; set; }
        [XmlIgnore]
        public string FilterDefLabel { get { return FilterDef.Label; } }

        public Property GetPropertyByEnum(DTO.Enums.PropertyDefName propertyDefName)
        {
            // Returns the first property whose parsed name equals the argument, or null when none
            // matches. Properties with unparsable names have a null enum and never match.
            // Properties must be assigned before this is called.
            return Properties.Find(p => p.PropertyDefNameAsEnum == propertyDefName);
        }

        [XmlIgnore]
        public bool Expanded { get; set; }

    }
}
