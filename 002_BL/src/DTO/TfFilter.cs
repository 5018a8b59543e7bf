/*
 * Plain record linking a transformation definition to a filter definition, with a label and the
 * two flags DuplicateFilterAllowed and Obligate.
 */
using DTO.Enums;
using Cylerio.CommonLibrary.Extensions;
using System.Runtime.InteropServices;
namespace DTO
{
    [ComVisible(false)]
    public class TfFilter
    {
        public TfFilter()
        {
        }

        public string TransformationDefName { get; set; }

        public string FilterDefName { get; set; }

        public string Label { get; set; }

        public bool DuplicateFilterAllowed { get; set; }

        public bool Obligate { get; set; }

    }

}
