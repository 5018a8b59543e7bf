/*
 * Thin business-layer wrappers that pass embedded-item reads, inserts and deletes straight to the
 * data layer, keyed by job, source or item path. No logic is added here, so results and failures
 * come directly from DAL.EmbeddedItem.
 */
using System.Collections.Generic;
using DTO;

namespace BL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class EmbeddedItem
    {
        /// <summary>
        /// childLevel is passed through unchanged, and the data layer decides how deep related
        /// objects are loaded.
        /// </summary>
        internal static List<DTO.EmbeddedItem> GetByJobId(int jobId, int childLevel)
        {
            return DAL.EmbeddedItem.GetByJobId(jobId, childLevel);
        }
        internal static List<DTO.EmbeddedItem> GetBySourceId(int sourceId, int childLevel)
        {
            return DAL.EmbeddedItem.GetBySourceId(sourceId, childLevel);
        }
        internal static void Insert(DTO.EmbeddedItem embeddedItem)
        {
            DAL.EmbeddedItem.Insert(embeddedItem);
        }
        internal static void Delete(DTO.EmbeddedItem embeddedItem)
        {
            DAL.EmbeddedItem.Delete(embeddedItem);
        }
        /// <summary>
        /// Hands the whole list of embedded file names to the data layer in one call, tagged with
        /// both the job and the source it came from.
        /// </summary>
        internal static void ProcessEmbeddedItems(IEnumerable<string> embeddedFilenames, int jobId, int sourceId)
        {
            DAL.EmbeddedItem.ProcessList(embeddedFilenames, jobId, sourceId);
        }
        internal static void DeleteByJobId(int jobId)
        {
            DAL.EmbeddedItem.DeleteByJobId(jobId);
        }
        internal static void DeleteBySourceId(int sourceId)
        {
            DAL.EmbeddedItem.DeleteBySourceId(sourceId);
        }
        internal static bool ItemExists(int sourceId, string item)
        {
            return DAL.EmbeddedItem.ItemExists(sourceId, item);
        }
        /// <summary>
        /// SourceProcessor.FindOriginalSource calls this and treats a null result as "no registered
        /// embedded item for this path in this job".
        /// </summary>
        internal static DTO.EmbeddedItem GetByJobIdAndItem(int jobId, string sourcePath)
        {
            return DAL.EmbeddedItem.GetByJobIdAndItem(jobId, sourcePath);
        }
    }
}
