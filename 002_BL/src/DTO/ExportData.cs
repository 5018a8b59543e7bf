/*
 * Carries a list of jobs and a version string together; Jobs starts as an empty list, but its
 * setter stores whatever it gets, null included.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DTO
{
    [ComVisible(false)]
    public class ExportData
    {
        private List<DTO.Job> _jobs = new List<DTO.Job>();
        private string _version;

        public List<DTO.Job> Jobs
        {
            get { return _jobs; }
            set { _jobs = value; }
        }

        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }
    }
}
