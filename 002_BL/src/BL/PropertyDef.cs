/*
 * Read-only lookups of property definitions, either all for one filter definition or one by both
 * names, passed straight to DAL.PropertyDef.
 */
using System.Collections.Generic;

namespace BL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class PropertyDef
    {
        public static List<DTO.PropertyDef> GetByFilterDefName(string filterDefName)
        {
            return DAL.PropertyDef.GetByFilterDefName(filterDefName);
        }

        public static DTO.PropertyDef GetByDefNames(string filterDefName, string propertyDefName)
        {
            return DAL.PropertyDef.GetByDefNames(filterDefName, propertyDefName);
        }
    }
}
