/*
 * Copies a property DTO under a new id and parent filter, keeping its definition names, value and
 * PropertyDef. The copy is attached to the given change detector.
 */
using DTO;

namespace BL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class Property
    {
        internal static DTO.Property Clone(DTO.Property property, int id, int filterId, ChangeDetector changeDetector)
        {
            var dtoClone = new DTO.Property(changeDetector)
            {
                Id = id,
                FilterDefName = property.FilterDefName,
                PropertyDefName = property.PropertyDefName,
                FilterId = filterId,
                PropertyValue = property.PropertyValue,
                PropertyDef = property.PropertyDef
            };

            return dtoClone;
        }
    }
}
