using System.Collections.Generic;

namespace BL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class TfFilter
    {
        ///<summary>Gets transformation filters by a specified transformation definition name</summary>
        ///<param name="transformationDefName">The transformation definition name of the transformation filters.</param>
        ///<returns>A collection of <see cref="DTO.TfFilter"/>.</returns>
        public static List<DTO.TfFilter> GetByTransformationDefName(string transformationDefName)
        {
            // The result is passed through from the data layer unchanged.
            return DAL.TfFilter.GetByTransformationDefName(transformationDefName);
        }

        /// <summary>
        /// Finds the filter that links the named transformation definition to the named filter
        /// definition.
        /// </summary>
        public static DTO.TfFilter GetByTransformationAndFilterDefName(string transformationDefName, string filterDefName)
        {
            return DAL.TfFilter.GetByTransformationAndFilterDefName(transformationDefName, filterDefName);
        }
    }
}
