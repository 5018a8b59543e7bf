using System.Collections.Generic;
using BL.Enums;
using DAL;
using DTO;
using DTO.Enums;

namespace BL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class EventLog
    {
        public static void Insert(DTO.EventLog eventLog)
        {
            // MaxLogSize is read from configuration on every insert and passed to the data layer.
            DAL.EventLog.Insert(eventLog, MainConfiguration.GetByKeyAsEnum(DTO.Enums.MainConfigKey.MaxLogSize).GetInt32Value);
        }

        ///<summary>Gets a DTO with all event logs.</summary>
        ///<returns>A collection of <see cref="EventLog"/>.</returns>
        public static IEnumerable<DTO.EventLog> GetAll()
        {
            return DAL.EventLog.GetAll();
        }

        ///<summary>Deletes an event log with a specific id.</summary>
        ///<param name="id">An unique identifier for a event log.</param>
        public static void DeleteById(int id)
        {
            DAL.EventLog.DeleteById(id);
        }

        ///<summary>Deletes all event logs.</summary>
        public static void DeleteAll()
        {
            DAL.EventLog.DeleteAll();
        }
    }
}
