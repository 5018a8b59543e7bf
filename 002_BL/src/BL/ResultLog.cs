using System.Collections.Generic;
using BL.Enums;
using DAL;
using DTO;
using DTO.Enums;

namespace BL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class ResultLog
    {
        /// <summary>
        /// The configured MaxLogSize is passed on to the data layer with every insert.
        /// </summary>
        public static void Insert(DTO.ResultLog resultLog)
        {
            DAL.ResultLog.Insert(resultLog, MainConfiguration.GetByKeyAsEnum(DTO.Enums.MainConfigKey.MaxLogSize).GetInt32Value);
        }

        ///<summary>Gets a DTO with all transformation result logs.</summary>
        ///<returns>A collection of <see cref="ResultLog"/>.</returns>
        public static IEnumerable<ResultLogWithParents> GetAllWithParents()
        {
            return DAL.ResultLog.GetAllWithParents();
        }

        ///<summary>Deletes a transformation result log with a specific id.</summary>
        ///<param name="id">An unique identifier for a transformation result log.</param>
        public static void DeleteById(int id)
        {
            DAL.ResultLog.DeleteById(id);
        }

        ///<summary>Deletes all transformation result logs.</summary>
        public static void DeleteAll()
        {
            DAL.ResultLog.DeleteAll();
        }
    }
}
