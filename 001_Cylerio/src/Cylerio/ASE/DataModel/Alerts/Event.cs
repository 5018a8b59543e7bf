using System;

namespace Cylerio.ASE.DataModel.Alerts
{
    /// <summary>
    /// An event logged for an alert (its message id), e.g. the "Global" summary.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Event
    {
        /// <summary>
        /// Stamps the event with DateTime.Now, the local time of this machine, not UTC; use the
        /// other constructor to give the time yourself.
        /// </summary>
        public Event(int id, string alertId, string kind, string description)
            : this(id, alertId, kind, description, DateTime.Now)
        {
        }

        public Event(int id, string alertId, string kind, string description, DateTime dateTime)
        {
            Id = id;
            AlertId = alertId;
            Kind = kind;
            Description = description;
            DateTime = dateTime;
        }

        public int Id { get; set; }
        public string AlertId { get; set; }
        public string Kind { get; set; }
        public string Description { get; set; }
        public DateTime DateTime { get; set; }
    }
}
