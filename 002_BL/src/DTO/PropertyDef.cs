/*
 * Static definition of one filter setting: its owning filter name, name, data type, order, label,
 * tooltip, default value, Items text and visibility.
 */
using System;
using DTO.Enums;
using System.Runtime.InteropServices;
namespace DTO
{
    [ComVisible(false)]
    public class PropertyDef
    {
        public PropertyDef()
        { 
        }

        public string FilterDefName { get; set; }

        public string PropertyDefName { get; set; }

        public string DataType { get; set; }

        public DataType DataTypeAsEnum
        {
            get
            {
                // Throws if DataType is null or is not a defined DataType name.
                return (DataType)Enum.Parse(typeof(DataType), DataType);
            }
        }

        public int SequenceNumber { get; set; }

        public string Label { get; set; }

        public string Tooltip { get; set; }

        public string DefaultValue { get; set; }

        public string Items { get; set; }

        public bool Visible { get; set; }

    }

}
