/*
 * Log entry with an id, a timestamp, free-form Data and an integer Severity. Only Info is altered
 * on assignment: it is passed through CutOff(255), matching its MaxLength(255) attribute.
 */
using System;
using Cylerio.CommonLibrary.Extensions;
using System.Runtime.InteropServices;

namespace DTO
{
    [ComVisible(false)]
    public class EventLog
    {
        public int Id { get; set; }
        public DateTime DateTime { get; set; }
        [MaxLength(255)]
        public string Info
        {
            get
            {
                return _info;
            }
            set
            {
                _info = value.CutOff(255);
            }
        }
        private string _info;
        public string Data { get; set; }
        public int Severity { get; set; }
    }
}
