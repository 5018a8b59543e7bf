/*
 * Reads, writes and deletes transformation rows and coordinates their sources, filters,
 * properties, result logs and executed items through the matching data classes. Reads use a
 * self-join to fetch the name of the transformation each one depends on. For SendData
 * transformations, the JSON held in the DestinationDirectory column is turned into a SendData
 * object; ReaderToDto then loads sources, filters and the definition one child level down. Save
 * probes for the row to choose Insert or Update. SaveTransformations orders a job's
 * transformations so that a new one is inserted before stored ones waiting on its temporary id,
 * and then rewrites those dependents with the real id. Deletion removes child rows first and the
 * transformation row after them.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using DTO;
using DTO.Enums;
using System.Diagnostics;
using Newtonsoft.Json;

namespace DAL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class Transformation
    {
        /// <summary>
        /// changeLog is handed to every transformation DTO built here and passed on to the source
        /// and filter reads. Internal callers pass null.
        /// </summary>
        public static DTO.Transformation GetById(int id, int childLevel, ChangeDetector changeLog)
        {
            using (var dbContext = DataBaseSupport.CreateDbContext())
            {
                return GetById(id, dbContext, childLevel, changeLog);
            }
        }

        /// <summary>
        /// The LEFT JOIN keeps transformations without a dependency; their
        /// DependentTransformationName comes back null. Returns null when no row has the id.
        /// </summary>
        internal static DTO.Transformation GetById(int id, DbContext dbContext, int childLevel, ChangeDetector changeLog)
        {
            string sqlString = @"SELECT Tf.ID,
    Tf.JobID,
    Tf.SequenceNumber,
    Tf.TransformationDefName,
    Tf.TransformationName,
    Tf.Description,
    Tf.AutoLink,
    Tf.DestinationDirectory,
    Tf.FileName,
    Tf.PollingInterval,
    Tf.DependentTransformationID,
    Tf.AuthenticationEnabled,
    Tf.UserId,
    Tf.Password,
    Tf.CheckSourceTimestamp,
    DepTf.TransformationName AS DependentTransformationName
    FROM [Transformation] Tf
    LEFT JOIN [Transformation] AS DepTf ON Tf.DependentTransformationID = DepTf.ID
   WHERE Tf.ID = @par1";
            using (var command = dbContext.CreateDbCommand(sqlString))
            {
                command.Parameters.Add(dbContext.CreateParameter("par1", System.Data.DbType.Int32, false, id));

                try
                {
                    using (var reader = command.ExecuteReader())
                    {
                        if (!reader.Read())
                            return null;

                        return ReaderToDto(reader, dbContext, childLevel, changeLog);
                    }
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Always uses the caller's context; there is no self-opening overload for filters here.
        /// </summary>
        public static List<DTO.Filter> GetFilters(DTO.Transformation dtoTransformation, DbContext dbContext, int childLevel, ChangeDetector changeLog)
        {
            return Filter.GetByTransformationId(dtoTransformation.Id, dbContext, childLevel, changeLog);
        }

        public static List<DTO.Source> GetSources(DTO.Transformation dtoTransformation, int childLevel, ChangeDetector changeLog)
        {
            using (var dbContext = DataBaseSupport.CreateDbContext())
            {
                return GetSources(dtoTransformation, dbContext, childLevel, changeLog);
            }
        }

        /// <summary>
        /// Opens one context for the transformation and, when includeSourcesAndFilters is true,
        /// saves its sources and filters in that same context.
        /// </summary>
        public static void Save(DTO.Transformation dtoTransformation, bool includeSourcesAndFilters)
        {
            using (var dbContext = DataBaseSupport.CreateDbContext())
            {
                Save(dtoTransformation, dbContext, includeSourcesAndFilters);
            }
        }

        /// <summary>
        /// An id of zero or less, or an id without a row, is inserted and receives a new id;
        /// otherwise the row is updated. The probe uses childLevel 0 and a null changeLog, so only
        /// the row itself is read.
        /// </summary>
        internal static void Save(DTO.Transformation dtoTransformation, DbContext dbContext, bool includeSourcesAndFilters)
        {
            if (dtoTransformation.Id <= 0 || GetById(dtoTransformation.Id, dbContext, 0, null) == null)
                Insert(dtoTransformation, dbContext, includeSourcesAndFilters);
            else
                Update(dtoTransformation, dbContext, includeSourcesAndFilters);
        }

        internal static List<DTO.Source> GetSources(DTO.Transformation dtoTransformation, DbContext dbContext, int childLevel, ChangeDetector changeLog)
        {
            return Source.GetByTransformationId(dtoTransformation.Id, dbContext, childLevel, changeLog);
        }

        /// <summary>
        /// The JobId already on the DTO is written as is, so it must be set first, as Job.Insert
        /// does. TransformationDef must be set on the DTO, because the value bound to the seventh
        /// parameter depends on it.
        /// </summary>
        private static void Insert(DTO.Transformation dtoTransformation, DbContext dbContext, bool includeSourcesAndFilters)
        {
            string sqlString = @"INSERT INTO Transformation (" +
                "[JobId], " +
                "[SequenceNumber], " +
                "[TransformationDefName], " +
                "[TransformationName], " +
                "[Description], " +
                "[AutoLink], " +
                "[DestinationDirectory], " +
                "[FileName], " +
                "[PollingInterval], " +
                "[DependentTransformationId], " +
                "[AuthenticationEnabled], " +
                "[UserId], " +
                "[Password], " +
                "[CheckSourceTimestamp]" +
                ") VALUES (@par1, @par2, @par3, @par4, @par5, @par6, @par7, @par8, @par9, @par10, @par11, @par12, @par13, @par14) ";

            using (var command = dbContext.CreateDbCommand(sqlString))
            {
                command.Parameters.Add(dbContext.CreateParameter("par1", System.Data.DbType.Int32, false, dtoTransformation.JobId));
                command.Parameters.Add(dbContext.CreateParameter("par2", System.Data.DbType.Int32, false, dtoTransformation.SequenceNumber));
                command.Parameters.Add(dbContext.CreateParameter("par3", System.Data.DbType.String, false, dtoTransformation.TransformationDefName));
                command.Parameters.Add(dbContext.CreateParameter("par4", System.Data.DbType.String, false, dtoTransformation.TransformationName));
                command.Parameters.Add(dbContext.CreateParameter("par5", System.Data.DbType.String, true, dtoTransformation.Description));
                command.Parameters.Add(dbContext.CreateParameter("par6", System.Data.DbType.Boolean, false, dtoTransformation.AutoLink));
                // For SendData, the DestinationDirectory column stores the serialized SendData
                // object instead of a path, and the DestinationDirectory property is not written.
                // Every other definition stores the path.
                if(dtoTransformation.TransformationDef.TransformationDefNameAsEnum == TransformationDefName.SendData)
                {
                    // XML columns no longer used in SQL Server, replaced with JSON column
                    string json = JsonConvert.SerializeObject(dtoTransformation.SendData);
                    command.Parameters.Add(dbContext.CreateParameter("par7", System.Data.DbType.String, true, json));
                }
                else
                    command.Parameters.Add(dbContext.CreateParameter("par7", System.Data.DbType.String, true, dtoTransformation.DestinationDirectory));
                command.Parameters.Add(dbContext.CreateParameter("par8", System.Data.DbType.String, true, dtoTransformation.FileName));
                // PollingInterval is a nullable DateTime and is bound as a DateTime, not as a
                // span.
                command.Parameters.Add(dbContext.CreateParameter("par9", System.Data.DbType.DateTime, true, dtoTransformation.PollingInterval));
                // Null means no dependency. SaveTransformations replaces temporary dependency ids
                // before this point for the transformations it remaps.
                command.Parameters.Add(dbContext.CreateParameter("par10", System.Data.DbType.Int32, true, dtoTransformation.DependentTransformationId));
                command.Parameters.Add(dbContext.CreateParameter("par11", System.Data.DbType.Boolean, false, dtoTransformation.AuthenticationEnabled));
                command.Parameters.Add(dbContext.CreateParameter("par12", System.Data.DbType.String, true, dtoTransformation.UserId));
                command.Parameters.Add(dbContext.CreateParameter("par13", System.Data.DbType.String, true, dtoTransformation.PassWord));
                command.Parameters.Add(dbContext.CreateParameter("par14", System.Data.DbType.Boolean, false, dtoTransformation.CheckSourceTimestamp));

                try
                {
                    command.ExecuteNonQuery();
                    // Read straight after the insert on the same context. The DTO's Id is replaced
                    // in place, which SaveTransformations relies on to learn the new id.
                    dtoTransformation.Id = dbContext.GetIdentity();
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message, ex);
                }
            }

            // With includeSourcesAndFilters false, the new id is on the DTO, but the children keep
            // their old TransformationId and are not saved.
            if (!includeSourcesAndFilters)
                return;

            // The children are repointed at the new id before the save lists run, so each child
            // row is written under this transformation.
            dtoTransformation.Sources.ForEach(s => s.TransformationId = dtoTransformation.Id);
            dtoTransformation.Filters.ForEach(f => f.TransformationId = dtoTransformation.Id);

            Source.SaveList(dtoTransformation, dbContext);
            Filter.SaveList(dtoTransformation, dbContext);
        }

        /// <summary>
        /// Rewrites every column, including JobID, keyed by the DTO's Id, so changing JobId on the
        /// DTO moves the row to that job.
        /// </summary>
        private static void Update(DTO.Transformation dtoTransformation, DbContext dbContext, bool includeSourcesAndFilters)
        {
            System.Text.StringBuilder sbSQL = new System.Text.StringBuilder();

            sbSQL.Append(
                "UPDATE [Transformation]" + 
                " SET " +
                " [JobID] = @par1, " +
                " [SequenceNumber] = @par2, " +
                " [TransformationDefName] = @par3," +
                " [TransformationName] = @par4, " +
                " [Description] = @par5, " +
                " [AutoLink] = @par6, " +
                " [DestinationDirectory] = @par7, " +
                " [FileName] = @par8, " +
                " [PollingInterval] = @par9, " +
                " [DependentTransformationId] = @par10 , " +
                " [AuthenticationEnabled] = @par11 , " +
                " [UserId] = @par12 , " +
                " [Password] = @par13 , " +
                " [CheckSourceTimestamp] = @par14 " +
                " WHERE [ID] = @par15;");

            using (var command = dbContext.CreateDbCommand(sbSQL.ToString()))
            {
                command.Parameters.Add(dbContext.CreateParameter("par1", System.Data.DbType.Int32, false, dtoTransformation.JobId));
                command.Parameters.Add(dbContext.CreateParameter("par2", System.Data.DbType.Int32, false, dtoTransformation.SequenceNumber));
                command.Parameters.Add(dbContext.CreateParameter("par3", System.Data.DbType.String, false, dtoTransformation.TransformationDefName));
                command.Parameters.Add(dbContext.CreateParameter("par4", System.Data.DbType.String, false, dtoTransformation.TransformationName));
                command.Parameters.Add(dbContext.CreateParameter("par5", System.Data.DbType.String, true, dtoTransformation.Description));
                command.Parameters.Add(dbContext.CreateParameter("par6", System.Data.DbType.Boolean, false, dtoTransformation.AutoLink));
                // Same column sharing as in Insert: SendData JSON or a directory path in
                // DestinationDirectory, depending on the definition.
                if (dtoTransformation.TransformationDef.TransformationDefNameAsEnum == TransformationDefName.SendData)
                {
                    // XML columns no longer used in SQL Server, replaced with JSON column
                    string json = JsonConvert.SerializeObject(dtoTransformation.SendData);
                    command.Parameters.Add(dbContext.CreateParameter("par7", System.Data.DbType.String, true, json));
                }
                else
                    command.Parameters.Add(dbContext.CreateParameter("par7", System.Data.DbType.String, true, dtoTransformation.DestinationDirectory));
                command.Parameters.Add(dbContext.CreateParameter("par8", System.Data.DbType.String, true, dtoTransformation.FileName));
                command.Parameters.Add(dbContext.CreateParameter("par9", System.Data.DbType.DateTime, true, dtoTransformation.PollingInterval));
                command.Parameters.Add(dbContext.CreateParameter("par10", System.Data.DbType.Int32, true, dtoTransformation.DependentTransformationId));
                command.Parameters.Add(dbContext.CreateParameter("par11", System.Data.DbType.Boolean, false, dtoTransformation.AuthenticationEnabled));
                command.Parameters.Add(dbContext.CreateParameter("par12", System.Data.DbType.String, true, dtoTransformation.UserId));
                command.Parameters.Add(dbContext.CreateParameter("par13", System.Data.DbType.String, true, dtoTransformation.PassWord));
                command.Parameters.Add(dbContext.CreateParameter("par14", System.Data.DbType.Boolean, false, dtoTransformation.CheckSourceTimestamp));
                command.Parameters.Add(dbContext.CreateParameter("par15", System.Data.DbType.Int32, false, dtoTransformation.Id));

                try
                {
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message, ex);
                }
            }
            // Unlike Insert, the children's TransformationId is not reassigned, because the
            // transformation keeps its id on update.
            if (!includeSourcesAndFilters)
                return;
            Source.SaveList(dtoTransformation, dbContext);
            Filter.SaveList(dtoTransformation, dbContext);
        }

        // Saves transformations in an order that resolves the dependencies between them
        internal static void SaveTransformations(DTO.Job dtoJob, DbContext dbContext)
        {
            // The lock object is static, so the ordering and id rewriting of concurrent job saves
            // in this process never interleave.
            lock (DummyObjectForLocking)
            {
                // Works on a copy so that removing saved items leaves dtoJob.Transformations
                // intact. The DTOs themselves are shared, so new ids and rewritten dependencies
                // show up on the job.
                List<DTO.Transformation> transformations = new List<DTO.Transformation>(dtoJob.Transformations);

                while (transformations.Count > 0)
                {
                    // A stored transformation (Id above zero) is picked when its dependency is
                    // null, zero or positive, and is not the id of a still-unsaved transformation
                    // in the list. Example: A (Id 5, depends on 0) and B (Id 0, no dependency). A
                    // is blocked by B, so B goes first through the branch below.
                    DTO.Transformation transformation = transformations.Find(t => t.Id > 0 && (t.DependentTransformationId.GetValueOrDefault(0) >= 0)
                        && !transformations.Exists(o => o.Id <= 0 && o.Id == t.DependentTransformationId));

                    if (transformation != null)
                    {
                        Save(transformation, dbContext, true);
                        transformations.Remove(transformation);
                    }
                    else
                    {
                        // Only when no stored transformation qualifies is a new one (Id zero or
                        // less) with a non-negative dependency inserted. In the example, B is
                        // inserted and gets, say, 12.
                        transformation = transformations.Find(t => t.Id <= 0 && (t.DependentTransformationId.GetValueOrDefault(0) >= 0));

                        if (transformation != null)
                        {
                            // oldId is the temporary id that the waiting dependents still hold.
                            int oldId = transformation.Id;
                            Save(transformation, dbContext, true);
                            int newId = transformation.Id;
                            transformations.Remove(transformation);

                            // Only items still waiting in the list are rewritten. In the example,
                            // A's dependency changes from 0 to 12, and the next pass updates A.
                            transformations.FindAll(tf => tf.DependentTransformationId == oldId).ForEach(tf => tf.DependentTransformationId = newId);
                        }
                        else if (transformations.Count > 0)
                        {
                            // Reached only when every remaining transformation depends on a
                            // negative id, or waits on a new transformation that itself depends on
                            // a negative id.
                            throw new ApplicationException("Corruption detected in job-definition. One or more dependant transformations could not be resolved");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the job's stored transformations with childLevel int.MaxValue, which also reads
        /// their sources, filters and deeper children. Each one whose id is absent from the DTO's
        /// list is then deleted. A DTO transformation still carrying a temporary id matches no
        /// stored row.
        /// </summary>
        internal static void DeleteNotInJob(DTO.Job dtoJob, DbContext dbContext)
        {
            List<DTO.Transformation> transformations = GetByJobId(dtoJob.Id, dbContext, int.MaxValue, null);

            foreach (var trInDb in transformations)
            {
                int idInDb = trInDb.Id;
                if (!dtoJob.Transformations.Exists(e => e.Id == idInDb))
                {
                    DeleteById(idInDb, dbContext);
                }
            }
        }

        /// <summary>
        /// Deletes every stored transformation of the job, with their children. The job row itself
        /// stays.
        /// </summary>
        public static void DeleteByJobId(int jobId, DbContext dbContext)
        {
            List<DTO.Transformation> transformations = GetByJobId(jobId, dbContext, int.MaxValue, null);

            foreach (var trInDb in transformations)
            {
                DeleteById(trInDb.Id, dbContext);
            }
        }


        /// <summary>
        /// Sources, filters (properties first) and result logs are deleted before the step row, so
        /// no child row is left pointing at a missing step.
        /// </summary>
        private static void DeleteById(int idInDb, DbContext dbContext)
        {
            Source.DeleteByTransformationId(idInDb, dbContext);
            Property.DeleteByTransformationId(idInDb, dbContext);
            Filter.DeleteByTransformationId(idInDb, dbContext);
            ResultLog.DeleteByTransformationId(idInDb, dbContext);
            string sqlString = "DELETE FROM [Transformation] WHERE [Transformation].[ID] = @par1";

            using (var command = dbContext.CreateDbCommand(sqlString))
            {
                command.Parameters.Add(dbContext.CreateParameter("par1", System.Data.DbType.Int32, false, idInDb));

                try
                {
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message, ex);
                }
            }

            // Executed items go last, through a call that takes no context, unlike the deletes
            // above.
            ExecutedItem.DeleteByTransformationId(idInDb);
        }

        /// <summary>
        /// Opens its own context. Job.ReaderToDto uses this overload on MySQL and SQL Server, where
        /// its reader still holds the caller's connection.
        /// </summary>
        internal static List<DTO.Transformation> GetByJobId(int jobId, int childLevel, ChangeDetector changeLog)
        {
            using (var dbContext = DataBaseSupport.CreateDbContext())
            {
                return GetByJobId(jobId, dbContext, childLevel, changeLog);
            }
        }

        /// <summary>
        /// Rows come back ordered by SequenceNumber, and each passes through ReaderToDto with the
        /// same childLevel and changeLog. A job without transformations gives an empty list.
        /// </summary>
        internal static List<DTO.Transformation> GetByJobId(int jobId, DbContext dbContext, int childLevel, ChangeDetector changeLog)
        {
            List<DTO.Transformation> transformations = new List<DTO.Transformation>();
            DTO.Transformation dtoTransformation;
            string sqlString = @"SELECT Tf.ID,
    Tf.JobID,
    Tf.SequenceNumber,
    Tf.TransformationDefName,
    Tf.TransformationName,
    Tf.Description,
    Tf.AutoLink,
    Tf.DestinationDirectory,
    Tf.FileName,
    Tf.PollingInterval,
    Tf.DependentTransformationID,
    DepTf.TransformationName AS DependentTransformationName,
    Tf.AuthenticationEnabled,
    Tf.UserId,
    Tf.Password,
    Tf.CheckSourceTimestamp  FROM [Transformation] Tf
  LEFT JOIN [Transformation] AS DepTf ON Tf.DependentTransformationID = DepTf.ID
  WHERE Tf.JobId = @par1  ORDER BY Tf.SequenceNumber;";

            using (var command = dbContext.CreateDbCommand(sqlString))
            {
                command.Parameters.Add(dbContext.CreateParameter("par1", System.Data.DbType.Int32, false, jobId));

                try
                {
                    using (var reader = command.ExecuteReader())
                    {
                        while(reader.Read())
                        {
                            dtoTransformation = ReaderToDto(reader, dbContext, childLevel, changeLog);

                            transformations.Add(dtoTransformation);
                        }
                        return transformations;
                    }
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Called only when the transformation's childLevel was above zero, so a transformation
        /// read at level 0 gets no sources, filters or TransformationDef here. TransformationDef is
        /// looked up by the stored name, without the context.
        /// </summary>
        private static void ReadRelatedData(DTO.Transformation transformation, DbContext dbContext, int childLevel, ChangeDetector changeLog)
        {
            transformation.Sources = GetSources(transformation, dbContext, childLevel, changeLog);
            transformation.Filters = GetFilters(transformation, dbContext, childLevel, changeLog);
            transformation.TransformationDef = TransformationDef.GetByTransformationDefName(transformation.TransformationDefName);
        }

        /// <summary>
        /// changeLog goes to the DTO constructor. PollingInterval and DependentTransformationId are
        /// checked for DBNull and cast directly. AuthenticationEnabled and CheckSourceTimestamp
        /// read as false when null. DestinationDirectory is read into one of two places, depending
        /// on the definition name, and related data is loaded last.
        /// </summary>
        private static DTO.Transformation ReaderToDto(DbDataReader reader, DbContext dbContext, int childLevel, ChangeDetector changeLog)
        {
            DTO.Transformation dto = new DTO.Transformation(changeLog)
            {
                Id = dbContext.GetInt(reader["ID"]),
                JobId = dbContext.GetInt(reader["JobId"]),
                SequenceNumber = dbContext.GetInt(reader["SequenceNumber"]),
                TransformationDefName = dbContext.GetString(reader["TransformationDefName"]),
                TransformationName = dbContext.GetString(reader["TransformationName"]),
                Description = dbContext.GetMemo(reader["Description"]),
                AutoLink = dbContext.GetBool(reader["AutoLink"]),
                FileName = dbContext.GetString(reader["FileName"]),
                PollingInterval = reader.IsDBNull(reader.GetOrdinal("PollingInterval")) ? (DateTime?)null : (DateTime?)reader["PollingInterval"],
                DependentTransformationId = reader.IsDBNull(reader.GetOrdinal("DependentTransformationId")) ? (int?)null : (int?)reader["DependentTransformationId"],
                DependentTransformationName = dbContext.GetString(reader["DependentTransformationName"]),
                AuthenticationEnabled = !reader.IsDBNull(reader.GetOrdinal("AuthenticationEnabled")) && dbContext.GetBool(reader["AuthenticationEnabled"]),
                UserId = dbContext.GetString(reader["UserId"]),
                PassWord = dbContext.GetString(reader["Password"]),
                CheckSourceTimestamp = !reader.IsDBNull(reader.GetOrdinal("CheckSourceTimestamp")) && dbContext.GetBool(reader["CheckSourceTimestamp"])
            };


            // An ordinal, case-sensitive comparison of the stored name against the enum's name
            // decides between the JSON reading and the plain path.
            if (dto.TransformationDefName == TransformationDefName.SendData.ToString())
            {
                string jsonData = dbContext.GetString(reader["DestinationDirectory"]);
                // Null or empty JSON leaves SendData as the DTO provides it and
                // DestinationDirectory unassigned.
                if (!string.IsNullOrEmpty(jsonData))
                {
                    try
                    {
                        // XML columns no longer used in SQL Server, replaced with JSON column
                        DTO.SendData sendData = Newtonsoft.Json.JsonConvert.DeserializeObject<DTO.SendData>(jsonData);
                        // Each nested settings object gets the transformation's
                        // DataChangedDetector. If RestApiData, its Oauth2Data or TcpData is null,
                        // an assignment throws, the catch below writes a trace line, and SendData
                        // is not assigned.
                        if(sendData != null)
                        {
                            sendData.DataChangedDetector = dto.DataChangedDetector;
                            sendData.RestApiData.DataChangedDetector = dto.DataChangedDetector;
                            sendData.RestApiData.Oauth2Data.DataChangedDetector = dto.DataChangedDetector;
                            sendData.TcpData.DataChangedDetector = dto.DataChangedDetector;
                            dto.SendData = sendData;
                        }
                    }
                    catch (Exception ex)
                    {
                        // JSON that cannot be read does not fail the read: a trace line is written
                        // and the transformation is returned without SendData.
                        Trace.WriteLine("Transformation::ReaderToDto: Exception " + ex.Message);
                    }
                }
            }
            else
                dto.DestinationDirectory = dbContext.GetString(reader["DestinationDirectory"]);

            if (childLevel > 0)
            {
                if(dbContext.CurrentDatabaseType == Cylerio.CommonLibrary.Database.DatabaseType.MySql ||
                    dbContext.CurrentDatabaseType == Cylerio.CommonLibrary.Database.DatabaseType.MsSql)
                {
                    // Workaround for MySql error "There is already an open DataReader associated with this Connection which must be closed first"
                    // Create a new connection to make a temporary call
                    using (var connection = DataBaseSupport.CreateDbContext())
                    {
                        ReadRelatedData(dto, connection, childLevel - 1, changeLog);
                    }
                }
                else
                    ReadRelatedData(dto, dbContext, childLevel - 1, changeLog);
            }

            return dto;
        }

        /// <summary>
        /// Shared by every SaveTransformations call in the process, not created per job.
        /// </summary>
        private static readonly object DummyObjectForLocking = new object();
    }
}
