/*
 * One setting value of a configured filter, identified by its property definition name and stored
 * as a string in PropertyValue, with typed views as an enum and as a boolean. Setters call
 * SetChanged from DtoBase before storing, and only when the value differs. PropertyValueAsBool
 * writes through PropertyValue, so it takes the same path. Among the members declared here, only
 * PropertyDefName and PropertyValue lack XmlIgnore, so they alone appear in XML serialization.
 */
using System;
using Cylerio.CommonLibrary.Extensions;
using System.Xml.Serialization;
using DTO.Enums;
using System.Runtime.InteropServices;
namespace DTO
{
    [ComVisible(false)]
    public class Property : DtoBase
    {
        public Property()
        {
        }

        /// <summary>
        /// The ChangeDetector is handed to DtoBase unchanged.
        /// </summary>
        public Property(ChangeDetector changeLog)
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

        private string _filterDefName;
        [XmlIgnore]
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

        private string _propertyDefName;
        public string PropertyDefName
        {
            get
            {
                return _propertyDefName;
            }
            set
            {
                if (value != _propertyDefName)
                {
                    SetChanged();
                    _propertyDefName = value;
                }
            }
        }

        [XmlIgnore]
        public PropertyDefName? PropertyDefNameAsEnum
        {
            get
            {
                // Any parse failure (null, empty or an unknown name) yields null instead of an
                // exception, so callers such as Filter.GetPropertyByEnum can compare without a try
                // block.
                try
                {
                    return (PropertyDefName)Enum.Parse(typeof(PropertyDefName), _propertyDefName);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        private int _filterId;
        [XmlIgnore]
        public int FilterId
        {
            get
            {
                return _filterId;
            }
            set
            {
                if (value != _filterId)
                {
                    SetChanged();
                    _filterId = value;
                }
            }
        }

        private string _propertyValue;
        public string PropertyValue
        {
            get
            {
                return _propertyValue;
            }
            set
            {
                if (value != _propertyValue)
                {
                    SetChanged();
                    _propertyValue = value;
                }
            }
        }

        [XmlIgnore]
        public PropertyDef PropertyDef { get; set; }


        [XmlIgnore]
        public bool PropertyValueAsBool
        {
            get
            {
                // The comparison is case-insensitive, so "true" and "TRUE" both give true and any
                // other text gives false. A null PropertyValue throws.
                return PropertyValue.Equals("True", StringComparison.InvariantCultureIgnoreCase);
            }
            set
            {
                // bool.ToString yields "True" or "False", which the getter reads back.
                PropertyValue = value.ToString();
            }
        }
    }
}
