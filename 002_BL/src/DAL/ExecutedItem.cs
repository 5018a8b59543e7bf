using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace DAL
{
    /// <summary>
    /// The items a transformation has already handled (by unique id), so that an "execute once"
    /// filter skips them on later runs.
    /// </summary>
    [ComVisible(false)]
    public static class ExecutedItem
    {
        /// <summary>
        /// An item without an execution time is stored with the current UTC time.
        /// </summary>
        public static void Insert(DTO.ExecutedItem executedItem)
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                using (DbCommand cmd = dbContext.CreateDbCommand("INSERT INTO [ExecutedItem] ([TransformationID], [UniqueID], [ExecutionDate]) VALUES (@par1, @par2, @par3)"))
                {
                    cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, executedItem.TransformationId));
                    cmd.Parameters.Add(dbContext.CreateParameter("par2", DbType.String, false, executedItem.UniqueId));
                    // The expiration delete compares ExecutionDate with a UTC time, so a supplied
                    // ExecutionDateTime should be UTC as well.
                    cmd.Parameters.Add(dbContext.CreateParameter("par3", DbType.DateTime, false, executedItem.ExecutionDateTime ?? DateTime.UtcNow));
                    try
                    {
                        cmd.ExecuteNonQuery();
                        // The identity is read on the same context straight after the insert, so
                        // no other command may run between the two.
                        executedItem.Id = dbContext.GetIdentity();
                    }
                    catch (Exception ex)
                    {
                        // Every failure reaches the caller as ApplicationException, with the
                        // provider's message and the original exception as InnerException.
                        throw new ApplicationException(ex.Message, ex);
                    }
                }
            }
        }

        public static bool ItemExists(int transformationId, string uniqueId)
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                using (DbCommand cmd = dbContext.CreateDbCommand("SELECT [ID] FROM [ExecutedItem] WHERE [TransformationID] = @par1 AND [UniqueID] = @par2"))
                {
                    cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, transformationId));
                    cmd.Parameters.Add(dbContext.CreateParameter("par2", DbType.String, false, uniqueId));
                    try
                    {
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            // Only whether a row exists counts. Duplicate rows for the pair still
                            // give true, and no row is read.
                            return reader.HasRows;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(ex.Message, ex);
                    }
                }
            }
        }

        /// <summary>
        /// The unique ids handled by the transformation, oldest first.
        /// </summary>
        public static List<string> GetByTransformationId(int transformationId)
        {
            List<string> list = new List<string>();
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                // Rows are sorted by ID, not by ExecutionDate. Insert keeps a caller's time when
                // one is given, so the two orders can differ.
                using (DbCommand cmd = dbContext.CreateDbCommand("SELECT [UniqueID] FROM [ExecutedItem] WHERE [TransformationID] = @par1 ORDER BY [ID]"))
                {
                    cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, transformationId));
                    try
                    {
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read()) list.Add(dbContext.GetString(reader["UniqueID"]));
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(ex.Message, ex);
                    }
                }
            }
            // The list is empty, never null, when the transformation has no items.
            return list;
        }

        public static void DeleteByTransformationIdAndUniqueId(int transformationId, string uniqueId)
        {
            Execute("DELETE FROM [ExecutedItem] WHERE [TransformationID] = @par1 AND [UniqueID] = @par2", transformationId, DbType.String, uniqueId);
        }

        public static void DeleteByTransformationId(int transformationId)
        {
            // This text has no @par2, so Execute adds no second parameter, and the type and null
            // here are never used.
            Execute("DELETE FROM [ExecutedItem] WHERE [TransformationID] = @par1", transformationId, DbType.String, null);
        }

        /// <summary>
        /// Deletes the items executed before expirationDateTime (UTC, like the stored times).
        /// </summary>
        public static void DeleteByTransformationIdAndExpirationDateTime(int transformationId, DateTime expirationDateTime)
        {
            // The comparison is strict, so an item executed exactly at expirationDateTime is kept.
            Execute("DELETE FROM [ExecutedItem] WHERE [TransformationID] = @par1 AND [ExecutionDate] < @par2", transformationId, DbType.DateTime, expirationDateTime);
        }

        /// <summary>
        /// Runs a delete on the transformation id (@par1) and, when the text names it, a second
        /// value (@par2).
        /// </summary>
        private static void Execute(string sqlCmd, int transformationId, DbType secondType, object second)
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                using (DbCommand cmd = dbContext.CreateDbCommand(sqlCmd))
                {
                    cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, transformationId));
                    // A plain text search decides whether a second parameter is added. A command
                    // without @par2 gets only @par1.
                    if (sqlCmd.Contains("@par2"))
                        cmd.Parameters.Add(dbContext.CreateParameter("par2", secondType, false, second));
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
        }
    }
}
