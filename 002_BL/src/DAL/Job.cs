/*
 * Reads, writes and deletes job rows and hands each job's transformations to the Transformation
 * data class. Each public method opens its own database context and passes it to an internal
 * overload, so nested calls within one operation share that context. Save probes for the row and
 * picks Insert or Update. Both increment the shared JobChangeCount configuration value, stamp it
 * on the job, save the child transformations, and only then write the new count back. ReaderToDto
 * maps a row, loads transformations one child level shallower while childLevel is above zero, and
 * ends by accepting changes on the DTO. Database errors are rethrown as ApplicationException with
 * the original as the inner exception.
 */
using DTO;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace DAL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class Job
    {
        /// <summary>
        /// childLevel 0 returns only the job row. Level 1 adds its transformations without their
        /// sources, filters or definition, and each further level reaches one step deeper.
        /// </summary>
        public static DTO.Job GetById(int id, int childLevel)
        {
            using (var dbContext = DataBaseSupport.CreateDbContext())
            {
                return GetById(id, dbContext, childLevel);
            }
        }

        /// <summary>
        /// Returns null when no row has the id. Any failure while executing or while mapping the
        /// row, including loading child transformations, surfaces as ApplicationException.
        /// </summary>
        internal static DTO.Job GetById(int id, DbContext dbContext, int childLevel)
        {
            string sqlString = "SELECT [ID], [JobName], [Description], [DefaultDestinationDirectory], [Enabled], [ChangeCount] FROM [Job] WHERE [ID] = @par1";

            using (var command = dbContext.CreateDbCommand(sqlString))
            {
                command.Parameters.Add(dbContext.CreateParameter("par1", System.Data.DbType.Int32, false, id));

                try
                {
                    using (var reader = command.ExecuteReader())
                    {
                        // A null result tells the caller, and Save in particular, that the job
                        // does not exist.
                        if (!reader.Read())
                            return null;

                        return ReaderToDto(reader, dbContext, childLevel);
                    }
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message, ex);
                }
            }
        }

        public static void Save(DTO.Job dtoJob, bool includeChildren)
        {
            using (var dbContext = DataBaseSupport.CreateDbContext())
            {
                Save(dtoJob, includeChildren, dbContext);
            }
        }

        /// <summary>
        /// An id of zero or less, or an id with no matching row, takes the insert path and receives
        /// a new identity; any other id is updated. Insert is called without includeChildren, so
        /// its default of true applies and transformations are saved on insert whatever the caller
        /// passed. Example: a DTO with Id 7 whose row no longer exists is inserted and leaves with
        /// a new Id.
        /// </summary>
        internal static void Save(DTO.Job dtoJob, bool includeChildren, DbContext dbContext)
        {
            if (dtoJob.Id <= 0 || GetById(dtoJob.Id, dbContext, 0) == null)
                Insert(dtoJob, dbContext);
            else
                Update(dtoJob, includeChildren, dbContext);
        }

        /// <summary>
        /// The counter is read and incremented before the row write but stored back only at the
        /// end, so the new value is written only after the row and any transformations were saved
        /// without an exception.
        /// </summary>
        private static void Update(DTO.Job dtoJob, bool includeChildren, DbContext dbContext)
        {
            // Increment JobChangeCount Main Configuration
            DTO.MainConfiguration mainConfChangeCount = MainConfiguration.GetByKey("JobChangeCount");
            // int.Parse throws if the stored value is not an integer, and that exception is not
            // rewrapped. Example: a stored "41" becomes 42; 42 is put on the job and later written
            // back to the configuration.
            int changes = int.Parse(mainConfChangeCount.Value);
            changes++;
            mainConfChangeCount.Value = changes.ToString();

            // Update job with changecount
            dtoJob.ChangeCount = changes;

            // Overwrites every editable column plus ChangeCount, keyed by ID. ChangeCount receives
            // the value one above the counter's previous stored value.
            string sqlString = @"UPDATE Job SET [JobName] = @par1, [Description] = @par2, [DefaultDestinationDirectory] = @par3, [Enabled] = @par4, [ChangeCount] = @par5 WHERE [ID] = @par6;";

            using (var command = dbContext.CreateDbCommand(sqlString))
            {
                command.Parameters.Add(dbContext.CreateParameter("par1", System.Data.DbType.String, false, dtoJob.JobName));
                command.Parameters.Add(dbContext.CreateParameter("par2", System.Data.DbType.String, true, dtoJob.Description));
                command.Parameters.Add(dbContext.CreateParameter("par3", System.Data.DbType.String, true, dtoJob.DefaultDestinationDirectory));
                command.Parameters.Add(dbContext.CreateParameter("par4", System.Data.DbType.Boolean, true, dtoJob.Enabled));
                command.Parameters.Add(dbContext.CreateParameter("par5", System.Data.DbType.Int32, false, dtoJob.ChangeCount));
                command.Parameters.Add(dbContext.CreateParameter("par6", System.Data.DbType.Int32, false, dtoJob.Id));

                try
                {
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message, ex);
                }
            }
            // With includeChildren false, only the job row changes and the stored transformations
            // are left exactly as they are.
            if (includeChildren)
            {
                // DeleteNotInJob compares by id after this save, when newly inserted
                // transformations already carry their database ids.
                Transformation.SaveTransformations(dtoJob, dbContext);

                // When updating includeChildren should always be true
                // then also include deleting transformations that doesn't exist in dtoJob.Transformations
                Transformation.DeleteNotInJob(dtoJob, dbContext);
            }

            // Save JobchangeCount
            MainConfiguration.UpdateValue(mainConfChangeCount, dbContext);
        }

        /// <summary>
        /// Writes the row, reads back its generated identity and then points every transformation's
        /// JobId at it before saving them, since the transformation insert writes the JobId held on
        /// each DTO.
        /// </summary>
        private static void Insert(DTO.Job dtoJob, DbContext dbContext, bool includeChildren = true)
        {
            // Increment JobChangeCount Main Configuration
            DTO.MainConfiguration mainConfChangeCount = MainConfiguration.GetByKey("JobChangeCount");
            int changes = int.Parse(mainConfChangeCount.Value);
            changes++;
            mainConfChangeCount.Value = changes.ToString();

            // Update job with changecount
            dtoJob.ChangeCount = changes;

            string sqlString = @"INSERT INTO Job ([JobName], [Description], [DefaultDestinationDirectory], [Enabled], [ChangeCount]) VALUES (@par1, @par2, @par3, @par4, @par5) ";

            using (var command = dbContext.CreateDbCommand(sqlString))
            {
                command.Parameters.Add(dbContext.CreateParameter("par1", System.Data.DbType.String, false, dtoJob.JobName));
                command.Parameters.Add(dbContext.CreateParameter("par2", System.Data.DbType.String, true, dtoJob.Description));
                command.Parameters.Add(dbContext.CreateParameter("par3", System.Data.DbType.String, true, dtoJob.DefaultDestinationDirectory));
                command.Parameters.Add(dbContext.CreateParameter("par4", System.Data.DbType.Boolean, true, dtoJob.Enabled));
                command.Parameters.Add(dbContext.CreateParameter("par5", System.Data.DbType.Int32, false, dtoJob.ChangeCount));

                try
                {
                    command.ExecuteNonQuery();
                    // GetIdentity is read on the same context straight after the insert. The DTO's
                    // Id is replaced in place, so the caller sees the new id.
                    dtoJob.Id = dbContext.GetIdentity();
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message, ex);
                }
            }

            // Runs even when includeChildren is false, so the DTO's transformations still
            // reference the new job id afterwards.
            dtoJob.Transformations.ForEach(t => t.JobId = dtoJob.Id);

            if (includeChildren)
            {
                Transformation.SaveTransformations(dtoJob, dbContext);
                // When inserting there shouldn't be any need for checking deletion of transformation, because job-id is new and nothing else should reference the job
            }

            // Save JobchangeCount
            MainConfiguration.UpdateValue(mainConfChangeCount, dbContext);
        }

        /// <summary>
        /// Returns all jobs in whatever order the database yields. An empty table gives an empty
        /// list, not null.
        /// </summary>
        public static List<DTO.Job> GetAll(int childLevel)
        {
            List<DTO.Job> jobs = new List<DTO.Job>();
            string sqlString = "SELECT [ID], [JobName], [Description], [DefaultDestinationDirectory], [Enabled], [ChangeCount] FROM [Job]";

            using (var dbContext = DataBaseSupport.CreateDbContext())
            {
                using (var command = dbContext.CreateDbCommand(sqlString))
                {
                    try
                    {
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // ReaderToDto may run child queries while this reader is still
                                // open. That is why it switches to separate contexts on MySQL and
                                // SQL Server.
                                jobs.Add(ReaderToDto(reader, dbContext, childLevel));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(ex.Message, ex);
                    }
                }
            }

            return jobs;
        }

        /// <summary>
        /// Enabled is compared with a bound true value, so rows whose Enabled is null are not
        /// returned.
        /// </summary>
        public static List<DTO.Job> GetAllEnabled(int childLevel)
        {
            List<DTO.Job> jobs = new List<DTO.Job>();
            string sqlString = "SELECT [ID], [JobName], [Description], [DefaultDestinationDirectory], [Enabled], [ChangeCount] FROM [Job] WHERE [Enabled] = @par1";

            using (var dbContext = DataBaseSupport.CreateDbContext())
            {
                using (var command = dbContext.CreateDbCommand(sqlString))
                {
                    try
                    {
                        command.Parameters.Add(dbContext.CreateParameter("par1", System.Data.DbType.Boolean, true, true));

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                jobs.Add(ReaderToDto(reader, dbContext, childLevel));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(ex.Message, ex);
                    }
                }
            }

            return jobs;
        }

        /// <summary>
        /// Same mapping as GetAll, but sorted by JobName using the database's collation.
        /// </summary>
        public static List<DTO.Job> GetAllOrderByName(int childLevel)
        {
            List<DTO.Job> jobs = new List<DTO.Job>();
            string sqlString = "SELECT [ID], [JobName], [Description], [DefaultDestinationDirectory], [Enabled], [ChangeCount] FROM [Job] ORDER BY [JobName]";

            using (var dbContext = DataBaseSupport.CreateDbContext())
            {
                using (var command = dbContext.CreateDbCommand(sqlString))
                {
                    try
                    {
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                jobs.Add(ReaderToDto(reader, dbContext, childLevel));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(ex.Message, ex);
                    }
                }
            }

            return jobs;
        }

        public static void Delete(DTO.Job dtoJob)
        {
            using (var dbContext = DataBaseSupport.CreateDbContext())
            {
                Delete(dtoJob, dbContext);
            }
        }

        /// <summary>
        /// The save takes the update path, where DeleteNotInJob finds no transformation left in the
        /// list and deletes each stored one with its children. The save also increments the change
        /// counter. The caller's DTO is modified and keeps an empty Transformations list.
        /// </summary>
        internal static void Delete(DTO.Job dtoJob, DbContext dbContext)
        {
            dtoJob.Transformations.Clear();   // Remove all transformations from the job
            Save(dtoJob, true, dbContext);      // Saving the job now deletes all its transformations with their children

            // Runs after the save, so no transformation row of this job remains when the job row
            // is removed.
            string sqlString = "DELETE FROM [Job] WHERE [ID] = @par1";

            using (var command = dbContext.CreateDbCommand(sqlString))
            {
                command.Parameters.Add(dbContext.CreateParameter("par1", System.Data.DbType.Int32, false, dtoJob.Id));

                try
                {
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Returns 0 both for a missing job and for a job whose count was reset, so this value
        /// alone does not distinguish the two.
        /// </summary>
        public static int GetChangeCount(int jobId)
        {
            using (var dbContext = DataBaseSupport.CreateDbContext())
            {
                using (var command = dbContext.CreateDbCommand("SELECT [ChangeCount] FROM [Job] WHERE [ID] = @par1"))
                {
                    command.Parameters.Add(dbContext.CreateParameter("par1", System.Data.DbType.Int32, false, jobId));

                    try
                    {
                        using (var reader = command.ExecuteReader())
                        {
                            return reader.Read() ? dbContext.GetInt(reader["ChangeCount"]) : 0;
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
        /// Zeroes ChangeCount on every job row in one statement. The JobChangeCount configuration
        /// value is not touched here.
        /// </summary>
        internal static void ResetChangeCount(DbContext dbContext)
        {
            string sqlString = "UPDATE Job SET [ChangeCount] = 0";

            using (var command = dbContext.CreateDbCommand(sqlString))
            {
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// The reader must already be positioned on a row. On MySQL and SQL Server, children come
        /// from the GetByJobId overload that opens its own context, because this reader still holds
        /// the caller's connection; other database types reuse the passed context. Children receive
        /// the job's DataChangedDetector, and AcceptChanges runs last, so the loaded values,
        /// children included, form the unchanged baseline.
        /// </summary>
        private static DTO.Job ReaderToDto(DbDataReader reader, DbContext dbContext, int childLevel)
        {
            DTO.Job dto = new DTO.Job
            {
                Id = dbContext.GetInt(reader["ID"]),
                JobName = dbContext.GetString(reader["JobName"]),
                Description = dbContext.GetMemo(reader["Description"]),
                DefaultDestinationDirectory = dbContext.GetString(reader["DefaultDestinationDirectory"]),
                Enabled = dbContext.GetBool(reader["Enabled"]),
                ChangeCount = dbContext.GetInt(reader["ChangeCount"])
            };

            if (childLevel > 0)
            {
                if (dbContext.CurrentDatabaseType == Cylerio.CommonLibrary.Database.DatabaseType.MySql ||
                    dbContext.CurrentDatabaseType == Cylerio.CommonLibrary.Database.DatabaseType.MsSql)
                {
                    dto.Transformations = DAL.Transformation.GetByJobId(dto.Id, childLevel - 1, dto.DataChangedDetector);
                }
                else
                {
                    dto.Transformations = DAL.Transformation.GetByJobId(dto.Id, dbContext, childLevel - 1, dto.DataChangedDetector);
                }
            }

            dto.AcceptChanges();
            return dto;
        }

        /// <summary>
        /// Sets Enabled to false on every job owning a transformation that has a source tied to
        /// this Twitter account's id. Errors here propagate unwrapped, unlike in the other methods.
        /// </summary>
        internal static void DisableJobsByTwitterAccount(DTO.TwitterAccount twitterAccount, DbContext dbContext)
        {
            string sqlString = @"UPDATE Job SET [Enabled] = @par2 WHERE Job.ID IN
        (SELECT JobID FROM Transformation WHERE Transformation.ID IN
                (SELECT TransformationID FROM Source WHERE TwitterAccountID = @par1)
       )";

            using (var command = dbContext.CreateDbCommand(sqlString))
            {
                command.Parameters.Add(dbContext.CreateParameter("par1", System.Data.DbType.Int32, false, twitterAccount.Id));
                command.Parameters.Add(dbContext.CreateParameter("par2", System.Data.DbType.Boolean, false, false));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// For an id above zero, the job must already exist or ApplicationException is thrown. Its
        /// stored transformations are deleted first, so the imported ones replace them instead of
        /// being merged. An id of zero or less goes straight to an insert.
        /// </summary>
        public static void ImportJob(DTO.Job job)
        {
            using (var dbContext = DataBaseSupport.CreateDbContext())
            {
                if (job.Id > 0)
                {
                    var dbJob = GetById(job.Id, dbContext, 0);
                    if (dbJob == null)
                        throw new ApplicationException("Job with id " + job.Id + " not found in database.");

                    // Delete all transformations (with children) so that everything is saved and not merged
                    Transformation.DeleteByJobId(job.Id, dbContext);
                }
                // Runs in the same context. Because the transformation rows are gone,
                // Transformation.Save finds no row for each imported transformation and inserts it
                // with a new id.
                Save(job, true, dbContext);
            }
        }
    }
}
