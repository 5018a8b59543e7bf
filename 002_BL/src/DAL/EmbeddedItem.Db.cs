using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace DAL
{
    /// <summary>
    /// The items (file names or URLs) found inside a container source of a job, each recorded
    /// with the source it came from. Items have no children, so childLevel only follows the
    /// calling convention of the other DAL classes.
    /// </summary>
    [ComVisible(false)]
    public static class EmbeddedItem
    {
        /// <summary>
        /// Shared by every query. GetList reads these columns by name.
        /// </summary>
        private const string SelectColumns = "SELECT [ID], [JobId], [SourceId], [Item], [LastFetched] FROM [EmbeddedItem] ";

        public static List<DTO.EmbeddedItem> GetByJobId(int jobId, int childLevel)
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                // item is null because this text has no @par2, so GetList binds only @par1.
                return GetList(SelectColumns + "WHERE [JobId] = @par1 ORDER BY [ID]", jobId, null, dbContext);
            }
        }

        public static List<DTO.EmbeddedItem> GetBySourceId(int sourceId, int childLevel)
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                return GetBySourceId(sourceId, dbContext, childLevel);
            }
        }

        internal static List<DTO.EmbeddedItem> GetBySourceId(int sourceId, DbContext dbContext, int childLevel)
        {
            return GetList(SelectColumns + "WHERE [SourceId] = @par1 ORDER BY [ID]", sourceId, null, dbContext);
        }

        /// <summary>
        /// Returns the first item of the job with this exact path, or null when none is recorded.
        /// </summary>
        public static DTO.EmbeddedItem GetByJobIdAndItem(int jobId, string item)
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                // ORDER BY ID makes "first" the row with the lowest ID.
                List<DTO.EmbeddedItem> list = GetList(SelectColumns + "WHERE [JobId] = @par1 AND [Item] = @par2 ORDER BY [ID]", jobId, item, dbContext);
                return list.Count == 0 ? null : list[0];
            }
        }

        public static bool ItemExists(int sourceId, string item)
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                // Matching is by source and exact item text, not by job.
                return GetList(SelectColumns + "WHERE [SourceId] = @par1 AND [Item] = @par2", sourceId, item, dbContext).Count > 0;
            }
        }

        /// <summary>
        /// An item without a fetch time is stored with the current time.
        /// </summary>
        public static void Insert(DTO.EmbeddedItem embeddedItem)
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                Insert(embeddedItem, dbContext);
            }
        }

        private static void Insert(DTO.EmbeddedItem embeddedItem, DbContext dbContext)
        {
            // Parameters are added in placeholder order, because an OLE DB provider binds by
            // position, not by name.
            using (DbCommand cmd = dbContext.CreateDbCommand("INSERT INTO [EmbeddedItem] ([JobId], [SourceId], [Item], [LastFetched]) VALUES (@par1, @par2, @par3, @par4)"))
            {
                cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, embeddedItem.JobId));
                cmd.Parameters.Add(dbContext.CreateParameter("par2", DbType.Int32, false, embeddedItem.SourceId));
                cmd.Parameters.Add(dbContext.CreateParameter("par3", DbType.String, false, embeddedItem.Item));
                // A null LastFetched is stored as the current local time.
                cmd.Parameters.Add(dbContext.CreateParameter("par4", DbType.DateTime, true, embeddedItem.LastFetched ?? DateTime.Now));
                try
                {
                    cmd.ExecuteNonQuery();
                    // The identity is read on the same context, right after the insert.
                    embeddedItem.Id = dbContext.GetIdentity();
                }
                catch (Exception ex)
                {
                    // Provider errors are rethrown as ApplicationException with the original as
                    // the inner exception.
                    throw new ApplicationException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Records the items found for a source of a job; items already recorded for that source
        /// are left as they are.
        /// </summary>
        public static void ProcessList(IEnumerable<string> items, int jobId, int sourceId)
        {
            // One context serves the whole list, so the existence check sees rows inserted earlier
            // in this loop, and an item repeated in items is stored once.
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                foreach (string item in items)
                {
                    // Null and blank entries are skipped.
                    if (string.IsNullOrWhiteSpace(item))
                        continue;
                    if (GetList(SelectColumns + "WHERE [SourceId] = @par1 AND [Item] = @par2", sourceId, item, dbContext).Count > 0)
                        continue;
                    // LastFetched is left null, so Insert stores the current time.
                    Insert(new DTO.EmbeddedItem { JobId = jobId, SourceId = sourceId, Item = item }, dbContext);
                }
            }
        }

        public static void Delete(DTO.EmbeddedItem embeddedItem)
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                // Only the Id of embeddedItem is used.
                Execute("DELETE FROM [EmbeddedItem] WHERE [ID] = @par1", embeddedItem.Id, dbContext);
            }
        }

        public static void DeleteByJobId(int jobId)
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                Execute("DELETE FROM [EmbeddedItem] WHERE [JobId] = @par1", jobId, dbContext);
            }
        }

        public static void DeleteBySourceId(int sourceId)
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                DeleteBySourceId(sourceId, dbContext);
            }
        }

        internal static void DeleteBySourceId(int sourceId, DbContext dbContext)
        {
            Execute("DELETE FROM [EmbeddedItem] WHERE [SourceId] = @par1", sourceId, dbContext);
        }

        private static void Execute(string sqlCmd, int id, DbContext dbContext)
        {
            using (DbCommand cmd = dbContext.CreateDbCommand(sqlCmd))
            {
                cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, id));
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Reads the rows selected on an id (@par1) and, when the text names it, an item (@par2).
        /// </summary>
        private static List<DTO.EmbeddedItem> GetList(string sqlCmd, int id, string item, DbContext dbContext)
        {
            List<DTO.EmbeddedItem> list = new List<DTO.EmbeddedItem>();
            using (DbCommand cmd = dbContext.CreateDbCommand(sqlCmd))
            {
                cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, id));
                // @par2 is bound only when the text names it, so this one reader serves both the
                // one-parameter and the two-parameter queries.
                if (sqlCmd.Contains("@par2"))
                    cmd.Parameters.Add(dbContext.CreateParameter("par2", DbType.String, false, item));
                try
                {
                    using (DbDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            list.Add(new DTO.EmbeddedItem
                            {
                                Id = dbContext.GetInt(reader["ID"]),
                                JobId = dbContext.GetInt(reader["JobId"]),
                                SourceId = dbContext.GetInt(reader["SourceId"]),
                                Item = dbContext.GetMemo(reader["Item"]),
                                LastFetched = dbContext.GetDateNullable(reader["LastFetched"])
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message, ex);
                }
            }
            // Empty when no rows match, never null.
            return list;
        }
    }
}
