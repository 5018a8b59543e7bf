/*
 * Groups jobs under a name as a DtoBase. Replacing the Jobs list or renaming calls SetChanged, and
 * the optional ChangeDetector is handed to the base.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Cylerio.CommonLibrary.Extensions;

namespace DTO
{
    [ComVisible(false)]
    public class JobCc : DtoBase
    {
        private List<Job> _jobs = new List<DTO.Job>();
        
        private string _name;

        public JobCc()
        {
        } 

        public JobCc(ChangeDetector changeLog) : base(changeLog)
        {
        }

        /// <summary>
        /// The guard compares references, so adding or removing jobs inside the current list never
        /// reaches SetChanged; only assigning a different list does.
        /// </summary>
        public List<Job> Jobs
        {
            get {  return _jobs; }
            set
            {
                if (value == _jobs)
                {
                    return;
                }
                _jobs = value;

                SetChanged();
            }
        }

        [MaxLength(80)]
        public string Name
        {
            get { return _name; }
            set
            {
                if (value == _name)
                {
                    return;
                }

                // Limited to 80 characters. Like Jobs, renaming calls SetChanged, but
                // Expanded is not tracked.
                _name = value.CutOff(80);

                SetChanged();
            }
        }

        public bool Expanded { get; set; }
    }
}
