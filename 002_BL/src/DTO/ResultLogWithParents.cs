/*
 * Extends ResultLog with the job and transformation names. Both setters store null as "" and pass
 * the text through WithMaxLength, using limits that match their MaxLength attributes (80 and 50).
 * IComparable orders entries by Id, so sorting a list of them gives ascending Id order.
 */
using System;
using Cylerio.CommonLibrary.Extensions;
using System.Runtime.InteropServices;
namespace DTO
{
    [ComVisible(false)]
    public class ResultLogWithParents : ResultLog, IComparable
    {
        public ResultLogWithParents()
        {
        }

        private string _jobName;
        [MaxLength(80)]
        public string JobName
        {
            get
            {
                return _jobName;
            }
            set
            {
                _jobName = (value ?? "").WithMaxLength(80);
            }
        }

        private string _transformationName;
        [MaxLength(50)]
        public string TransformationName
        {
            get
            {
                return _transformationName;
            }
            set
            {
                _transformationName = (value ?? "").WithMaxLength(50);
            }
        }

        public int CompareTo(object obj)
        {
            // Null or an object of any other type compares as equal (returns 0), so such items get
            // no defined order relative to the others.
            ResultLogWithParents resultLogWithParents = obj as ResultLogWithParents;
            if(resultLogWithParents != null)
            {
                return this.Id.CompareTo(resultLogWithParents.Id);
            }
            return 0;
        }

    }
}
