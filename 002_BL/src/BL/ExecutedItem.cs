/*
 * Forwards each executed-item operation unchanged to the DAL.ExecutedItem method of the same name.
 * It adds no checks, caching or error handling, so the data layer's behavior on missing or
 * duplicate rows applies as is. All members are internal, for use inside this assembly only.
 */
using System;
using System.Collections.Generic;

namespace BL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ExecutedItem
    {
        #region Methods

        internal static void Insert(DTO.ExecutedItem executedItem)
        {
            DAL.ExecutedItem.Insert(executedItem);
        }

        internal static bool ItemExists(int transformationId, string uniqueId)
        {
            return DAL.ExecutedItem.ItemExists(transformationId, uniqueId);
        }

        internal static List<string> GetByTransformationId(int transformationId)
        {
            return DAL.ExecutedItem.GetByTransformationId(transformationId);
        }

        internal static void DeleteByTransformationIdAndUniqueId(int transformationId, string uniqueId)
        {
            DAL.ExecutedItem.DeleteByTransformationIdAndUniqueId(transformationId, uniqueId);
        }

        internal static void DeleteByTransformationId(int transformationId)
        {
            DAL.ExecutedItem.DeleteByTransformationId(transformationId);
        }

        /// <summary>
        /// CacheCleaner calls this with the current UTC time minus a filter's expiration interval
        /// in days.
        /// </summary>
        internal static void DeleteByTransformationIdAndExpirationDateTime(int transformationId, DateTime expirationDateTime)
        {
            DAL.ExecutedItem.DeleteByTransformationIdAndExpirationDateTime(transformationId, expirationDateTime);
        }

        #endregion
    }
}
