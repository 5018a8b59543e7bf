/*
 * Builds a copy of a filter DTO under a new id and transformation, and clones each of its
 * properties through Property.Clone so the copies point at the new filter.
 */
using System.Collections.Generic;
using DTO;

namespace BL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class Filter
    {
        /// <summary>
        /// The clone and every cloned property share the given changeDetector. Each property gets
        /// id 0 and takes dtoClone.Id as its filter id, so the id passed here must already be the
        /// one the new filter will keep.
        /// </summary>
        internal static DTO.Filter Clone(DTO.Filter filter, int id, int transformationId, ChangeDetector changeDetector)
        {
            var dtoClone = new DTO.Filter(changeDetector)
                {
                    Id = id,
                    FilterDefName = filter.FilterDefName,
                    Properties = new List<DTO.Property>(),
                    SequenceNumber = filter.SequenceNumber,
                    TransformationId = transformationId
                };
            dtoClone.FilterDef = filter.FilterDef;

            foreach (DTO.Property property in filter.Properties)
            {
                dtoClone.Properties.Add(Property.Clone(property, 0, dtoClone.Id, changeDetector));
            }
            return dtoClone;
        }
    }
}
