/*
 * Finds the TfFilter pairing a transformation definition name with a filter definition name and
 * sets its Label from the matching FilterDef.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ServiceModel;
using System.Transactions;
using System.Runtime.InteropServices;

using DalteRixNetUtils;
using DTO;


namespace DAL
{
    [ComVisible(false)]
    public static partial class TfFilter
    {
        public static DTO.TfFilter GetByTransformationDefAndFilterDef(string transformationDefName, string filterDefName)
        {
            IEnumerable<DTO.TfFilter> list =
                GetList().Where(fd => fd.TransformationDefName == transformationDefName);

            // First throws InvalidOperationException when no entry under this transformation name
            // has this filter name.
            DTO.TfFilter tf = list.First(tf1 => tf1.FilterDefName == filterDefName);

            // alias added
            tf.Label = FilterDef.GetByFilterDefName(tf.FilterDefName).Label;

            return tf;
        }
    }
}
