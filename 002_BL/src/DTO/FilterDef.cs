/*
 * Static definition of a filter type, made of its name, label, description and the PropertyDef
 * list describing its settings. PropertyDefs starts as an empty list, so items can be added
 * without assigning one, though the setter accepts null.
 */
using System;
using System.Collections.Generic;
using DTO.Enums;
using System.Runtime.InteropServices;
namespace DTO
{
    [ComVisible(false)]
    public class FilterDef
    {
        public FilterDef()
        { }

        public string FilterDefName { get; set; }


        public FilterDefName FilterDefNameAsEnum
        {
            get
            {
                // Throws if FilterDefName is null or is not a defined enum name.
                return (FilterDefName)Enum.Parse(typeof(FilterDefName), FilterDefName);
            }
        }

        public string Label { get; set; }

        public string Description { get; set; }

        private List<PropertyDef> _propertyDefs = new List<PropertyDef>();
        public List<PropertyDef> PropertyDefs
        {
            get
            {
                return _propertyDefs;
            }
            set
            {
                _propertyDefs = value;
            }
        }
    }

}
