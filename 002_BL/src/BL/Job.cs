/*
 * Business operations on DTO.Job object graphs: loading and saving through the DAL with a
 * change-count check, adding, copying and cloning transformations, validating, exporting to XML
 * and importing from it, and computing levels and diagram coordinates. Transformations in a job
 * are linked when one's DependentTransformationId holds another's Id. CalcExecLevels turns these
 * links into levels, which SortAndRenumberTransformations and CalcDiagramPositions then use.
 * Import runs these steps for each job in order: deserialization, a version check,
 * PrepareForImport, Validate and DACs.Job.ImportJob. It collects messages rather than throwing
 * them to the caller.
 */
using System;
using DACs = DAL;
using System.Collections.Generic;
using System.Linq;
using DTO;
using System.Text;
using System.Runtime.InteropServices;
using Cylerio.CommonLibrary.Extensions;

namespace BL {
   [ComVisible(false)]
   public static class Job {

      #region Get / Save / GetChangeCount
      /// <summary>
      /// Retrieves a job with the specified id (eventually including all its sub-objects)
      /// </summary>
      /// <param name="id">The id</param>
      /// <param name="childLevel">The depth of sub-objects to include</param>
      /// <returns></returns>
      public static DTO.Job GetById(int id, int childLevel) {
         return DACs.Job.GetById(id, childLevel);
      }

      /// <summary>
      /// Optimistic concurrency: unless overwriteOtherChanges is set, the stored change count must
      /// equal the DTO's. For example, a job loaded at count 4 while the store is at 5 throws
      /// MyLocalException and nothing is written. The last-fetched fields of every transformation
      /// are reset before the DAL save.
      /// </summary>
      public static void Save(DTO.Job dtoJob, bool includeChildren, bool overwriteOtherChanges) {
         if (!overwriteOtherChanges && GetChangeCount(dtoJob.Id) != dtoJob.ChangeCount) throw new MyLocalException("Job data has been changed by another process. Save is canceled.");
         ResetLastFetchedFields(dtoJob);
         DACs.Job.Save(dtoJob, includeChildren);
      }

      private static int GetChangeCount(int jobId) {
         return DACs.Job.GetChangeCount(jobId);
      }
      #endregion

      /// <summary>
      /// This function defines a new transformation to the job and adds the obligatory child objects to this transformation.
      /// </summary>
      /// <param name="dtoJob"></param>
      /// <param name="dtoTransformationDef"></param>
      /// <returns></returns>
      public static DTO.Transformation AddNewTransformation(DTO.Job dtoJob, DTO.TransformationDef dtoTransformationDef, DTO.ChangeDetector changeLog, bool includeObligateChildren) {
         // The id comes from Common.GetInitialId over the job's existing transformation ids, and
         // the name is made unique among existing names with the prefix "Transformation".
         DTO.Transformation tf = Transformation.New(dtoJob, dtoTransformationDef, changeLog);
         tf.JobId = dtoJob.Id;
         tf.Id = Common.GetInitialId(dtoJob.Transformations.ConvertAll(t => t.Id));
         tf.TransformationName = Common.GetNewName(dtoJob.Transformations.ConvertAll(t => t.TransformationName), "Transformation");
         // Places the new transformation after the others: with 3 existing ones it gets 40, past
         // the usual 10, 20, 30.
         tf.SequenceNumber = dtoJob.Transformations.Count * 10 + 10;
         tf.Filters = new List<DTO.Filter>();
         tf.Sources = new List<DTO.Source>();
         tf.TransformationDefName = dtoTransformationDef.TransformationDefName;
         tf.TransformationDef = dtoTransformationDef;
         // DummyOperations and TwitterToDatabase transformations do not take the job's default
         // destination directory.
         if (dtoTransformationDef.TransformationDefNameAsEnum != DTO.Enums.TransformationDefName.DummyOperations
             && dtoTransformationDef.TransformationDefNameAsEnum != DTO.Enums.TransformationDefName.TwitterToDatabase) {
            tf.DestinationDirectory = dtoJob.DefaultDestinationDirectory;
         }
         dtoJob.Transformations.Add(tf);
         dtoJob.SetChanged();
         // Obligatory sources and filters are only added on request, after the transformation is
         // already in the job.
         if (includeObligateChildren) {
            Transformation.AddObligateSources(tf);
            Transformation.AddObligateFilters(tf);
         }
         return tf;
      }

      #region GetAll, Delete, Copy
      public static List<DTO.Job> GetAll(int childLevel) {
         return DAL.Job.GetAll(childLevel);
      }

      public static List<DTO.Job> GetAllEnabled(int childLevel) {
         return DAL.Job.GetAllEnabled(childLevel);
      }

      public static List<DTO.Job> GetAllOrderByName(int childLevel) {
         return DAL.Job.GetAllOrderByName(childLevel);
      }

      public static void Delete(DTO.Job dtoJob) {
         DAL.Job.Delete(dtoJob);
      }

      public static void SaveAsCopy(DTO.Job sourceJob) {
         // Reloads the job from the store at full depth instead of using sourceJob, so unsaved
         // edits on sourceJob are not copied. The copy is disabled, and its job, source, filter
         // and property ids become 0.
         DTO.Job newJob = GetById(sourceJob.Id, int.MaxValue);
         newJob.JobName = newJob.JobName + " (copy)";
         newJob.Enabled = false;
         newJob.Id = 0;
         foreach (DTO.Transformation tf in newJob.Transformations) {
            // Transformation ids and their dependency ids are negated together so links still
            // point inside the copy. For example, 12 depending on 7 becomes -12 depending on -7,
            // while a null or 0 dependency stays as it is.
            tf.Id *= -1;
            tf.DependentTransformationId = tf.DependentTransformationId * -1;
            foreach (DTO.Source s in tf.Sources) {
               s.Id = 0;
               // Uses the already negated id so each source follows its transformation.
               s.TransformationId = tf.Id;
               s.EmbeddedItems.Clear();
            }
            foreach (DTO.Filter f in tf.Filters) {
               f.Id = 0;
               f.TransformationId = tf.Id;
               foreach (DTO.Property p in f.Properties) {
                  p.Id = 0;
                  p.FilterId = f.Id;
               }
            }
         }
         // Saves with overwriteOtherChanges true, so no change-count comparison is made for the
         // copy.
         Save(newJob, true, true);
      }

      public static DTO.Transformation AddTfAsCopy(DTO.Job job, int id, DTO.Transformation transformation) {
         // The caller supplies the new id, and the clone is appended with the next sequence number
         // (count * 10 + 10).
         DTO.Transformation newTf = BL.Transformation.Clone(transformation, id, job.Id, transformation.DataChangedDetector);
         newTf.SequenceNumber = job.Transformations.Count * 10 + 10;
         job.Transformations.Add(newTf);
         return newTf;
      }

      #endregion

      /// <summary>
      /// Performs some checks on this job.
      /// Sets Status/StatusInfo of all transformations.
      /// </summary>
      /// <param name="job"></param>
      /// <returns>All invalidation messages from the transformations</returns>
      /// <exception cref="Exception"></exception>
      public static string Validate(DTO.Job job) {
         // Collects job-level and transformation-level messages, so an empty result means the job
         // passed every check.
         StringBuilder sb = new StringBuilder();
         if (job.Transformations.Count == 0) sb.AppendLine("no transformations defined");

         // TwitterToDatabase transformations are only accepted when every transformation in the
         // job has that type. For example, 2 of 3 adds the message.
         int cntT2d = job.Transformations.Count(tf => tf.TransformationDef.TransformationDefNameAsEnum == DTO.Enums.TransformationDefName.TwitterToDatabase);
         if (cntT2d > 0 && job.Transformations.Count != cntT2d) sb.AppendLine("Twitter to database transformations cannot be combined with other transformation types.");

         foreach (DTO.Transformation tf in job.Transformations) {
            StringBuilder sbTf = new StringBuilder();
            if (tf.TransformationDef.TransformationDefNameAsEnum != DTO.Enums.TransformationDefName.TwitterToDatabase) {
               // Apart from TwitterToDatabase ones, each transformation needs a polling interval
               // or a dependent transformation to be started.
               if (!tf.PollingInterval.HasValue && !tf.DependentTransformationId.GetValueOrDefault(0).ToBoolean()) sbTf.AppendLine("Pollinginterval and Dependent transformation are both empty");
            }
            sbTf.Append(BL.Transformation.Validate(tf));
            // As a side effect, each transformation's status is set: Idle with empty info, or
            // Invalid with its messages, which are also added to the job result.
            if (sbTf.Length == 0) {
               tf.StatusAsEnum = DTO.Enums.TfStatus.Idle;
               tf.StatusInfo = "";
            }
            else {
               tf.StatusAsEnum = DTO.Enums.TfStatus.Invalid;
               tf.StatusInfo = sbTf.ToString();
               sb.AppendLine(sbTf.ToString());
            }
         }
         return sb.ToString();
      }

      /// <summary>
      /// Makes the Job ready for importing into db (NOT: (for exporting to file)).
      /// Changes negative IDs to positive. Generates various names.
      /// </summary>
      /// <param name="job"></param>
      /// <returns></returns>
      public static string PrepareForImport(DTO.Job job) {
         // A missing job name is made unique against the names of all stored jobs. For each
         // transformation, the job id and change detector are filled in and the definition is
         // looked up by name. An unknown name throws ApplicationException, which Import reports
         // for that job only.
         StringBuilder sbErrors = new StringBuilder();
         if (string.IsNullOrWhiteSpace(job.JobName)) {
            List<DTO.Job> allJobs = GetAll(0);
            job.JobName = Common.GetNewName(allJobs.ConvertAll(j => j.JobName), "Job");
         }
         int newId = -1;   // negative id of TransformationId is a placeholder for 'autonumber' field
         foreach (DTO.Transformation tf in job.Transformations) {
            tf.JobId = job.Id;
            tf.DataChangedDetector = job.DataChangedDetector;
            tf.TransformationDef = DAL.TransformationDef.GetByTransformationDefName(tf.TransformationDefName);
            if (tf.TransformationDef == null)
               throw new ApplicationException($"invalid transformation defined: {tf.TransformationDefName}");
            if (string.IsNullOrWhiteSpace(tf.TransformationName) || tf.TransformationName == "(none)")
               tf.TransformationName = Common.GetNewName(job.Transformations.ConvertAll(t => t.TransformationName), "Transformation");

            int oldId = tf.Id;
            // Ids of 0 or more get the next negative id not yet used in the job, and dependents
            // are redirected to it. For example, with ids 1 and 2, where 2 depends on 1: 1 becomes
            // -1 and 2's dependency becomes -1; then -1 is taken, so 2 becomes -2.
            if (oldId >= 0) {
               while (job.Transformations.FindAll(t => t.Id == newId).Count > 0) --newId;
               tf.Id = newId;
               job.Transformations.FindAll(t => t.DependentTransformationId == oldId).ForEach(t => t.DependentTransformationId = newId);
            }

            sbErrors.Append(BL.Transformation.PrepareForImport(tf));
            // A null source path becomes an empty string, and a blank source name gets a unique
            // generated one.
            foreach (DTO.Source s in tf.Sources) {
               s.DataChangedDetector = job.DataChangedDetector;
               if (s.SourcePath == null)
                  s.SourcePath = "";
               if (string.IsNullOrWhiteSpace(s.SourceName))
                  s.SourceName = Common.GetNewName(tf.Sources.ConvertAll(t => t.SourceName), "Source");
            }

         }
         return sbErrors.ToString();
      }

      /// <summary>
      /// Runs filter repair on every transformation and adds "Repaired: " and the repair text only
      /// for those where something changed. The builder stays empty if nothing was repaired.
      /// </summary>
      public static StringBuilder Repair(DTO.Job job) {
         StringBuilder sb = new StringBuilder();
         foreach (DTO.Transformation tf in job.Transformations) {
            string s = BL.Transformation.RepairFilters(tf);
            if (!s.IsNullOrBlanc()) {
               sb.AppendLine("Repaired: ");
               sb.AppendLine(s);
            }
         }

         return sb;
      }

      /// <summary>
      /// Fixed-point pass. All levels start at 0, then each linked transformation is set to its
      /// dependency's level plus one until a full pass changes nothing. For example, with B
      /// depending on A and C on B, the result is A=0, B=1, C=2, and 2 is returned. This needs
      /// every nonzero dependency id to name a transformation in the job and the links to form no
      /// cycle; TfCanLink rejects links that would close one.
      /// </summary>
      private static int CalcExecLevels(DTO.Job job) {
         job.Transformations.ForEach(tf => tf.ExecLevel = 0);
         int maxExecLevel = 0;
         bool dirty = true;
         while (dirty) {
            dirty = false;
            foreach (DTO.Transformation tf in job.Transformations) {
               int currentDepTfId = tf.DependentTransformationId.GetValueOrDefault(0);
               if (currentDepTfId != 0) {
                  DTO.Transformation tfDep = job.Transformations.Find(t => t.Id == currentDepTfId);
                  if (tf.ExecLevel != tfDep.ExecLevel + 1) {
                     tf.ExecLevel = tfDep.ExecLevel + 1;
                     maxExecLevel = Math.Max(maxExecLevel, tf.ExecLevel);
                     dirty = true;
                  }
               }
            }
         }
         return maxExecLevel;
      }

      public static void CalcDiagramPositions(DTO.Job job) {
         // Locks on the job object, as UpdateAutoLinkFilenames does, so both never change the same
         // job at once.
         lock (job) {
            int maxExecLevel = CalcExecLevels(job);
            SortAndRenumberTransformations(job);
            foreach (DTO.Transformation tf in job.Transformations) {
               // Higher levels are drawn higher, with rows 90 apart and level 0 pushed down
               // another 10. For example, with maxExecLevel 2: level 2 gets y 0, level 1 gets 90
               // and level 0 gets 190.
               tf.DiagramPosY = (maxExecLevel - tf.ExecLevel) * (75 + 15) + (tf.ExecLevel == 0 ? 10 : 0);
            }

            // calc initial x-positions
            job.Transformations.ForEach(tf => tf.DiagramPosX = 0);
            // Levels are placed from 0 upward, so the transformations a level depends on already
            // have their X when it is sorted by them. The loop variable is copied into iLevel for
            // the lambdas.
            for (int execLevel = 0; execLevel <= maxExecLevel; execLevel++) {
               int iLevel = execLevel;
               DTO.Transformation[] tfsInLevel = job.Transformations.FindAll(t => t.ExecLevel == iLevel).ToArray();
               Array.Sort(tfsInLevel,
                  (t1, t2) => {
                     if (iLevel == 0) return t1.SequenceNumber.CompareTo(t2.SequenceNumber);
                     DTO.Transformation pt1 = job.Transformations.Find(t => t.Id == t1.DependentTransformationId);
                     DTO.Transformation pt2 = job.Transformations.Find(t => t.Id == t2.DependentTransformationId);
                     int crit = pt1.DiagramPosX.CompareTo(pt2.DiagramPosX);
                     if (crit == 0)
                        crit = t1.SequenceNumber.CompareTo(t2.SequenceNumber);
                     return crit;
                  }
               );
               for (int j = 0; j < tfsInLevel.Length; j++) {
                  // Spaces the transformations 150 apart from 50: 50, 200, 350, and so on.
                  tfsInLevel[j].DiagramPosX = j * (75 + 75) + 50;
               }
            }

            // Repeats until nothing moves. Going from level max-1 down to 0, each transformation
            // is centred under the ones depending on it. If their middle lies to the right, it and
            // every transformation at its level at or right of it shift right. If the middle lies
            // to the left, the dependents from the leftmost one rightwards shift instead. For
            // example, a transformation at 50 with dependents at 200 and 350 has middle 275, so it
            // and those after it move 225. X values only ever grow.
            bool dirty = true;
            while (dirty) {
               dirty = false;
               // correct x-positions based on parent tfs
               for (int iTopLevel = maxExecLevel - 1; iTopLevel >= 0; iTopLevel--) {
                  int iExecLevel = iTopLevel;
                  DTO.Transformation[] tfsInLevel = job.Transformations.FindAll(t => t.ExecLevel == iExecLevel).ToArray();
                  Array.Sort(tfsInLevel, (tf1, tf2) => tf1.DiagramPosX.CompareTo(tf2.DiagramPosX));
                  foreach (DTO.Transformation tf in tfsInLevel) {
                     int tfChilId = tf.Id;
                     int tfChildDiagramPosX = tf.DiagramPosX;

                     DTO.Transformation[] tfParents = job.Transformations.FindAll(t => t.ExecLevel == (iExecLevel + 1) && t.DependentTransformationId == tfChilId).ToArray();
                     Array.Sort(tfParents, (tf1, tf2) => tf1.DiagramPosX.CompareTo(tf2.DiagramPosX));

                     List<DTO.Transformation> tfsInLevelAfter = job.Transformations.FindAll(t => t.ExecLevel == iExecLevel && t.DiagramPosX >= tfChildDiagramPosX);
                     List<DTO.Transformation> tfsInLevelBelowNext = job.Transformations.FindAll(t => t.ExecLevel == (iExecLevel + 1) && tfParents.Length > 0 && t.DiagramPosX >= tfParents[0].DiagramPosX);
                     if (tfParents.Length > 0) {
                        int newX = (tfParents[0].DiagramPosX + tfParents[tfParents.Length - 1].DiagramPosX) / 2;  // calc middle
                        if (newX > tf.DiagramPosX) {
                           int xOffset = newX - tf.DiagramPosX;

                           foreach (DTO.Transformation tfAfter in tfsInLevelAfter) tfAfter.DiagramPosX += xOffset;   // shift way over to middle of trans
                           dirty = true;
                        }
                        else if (newX < tf.DiagramPosX) {
                           int xOffset = (tf.DiagramPosX - newX);

                           foreach (DTO.Transformation tfBelow in tfsInLevelBelowNext) tfBelow.DiagramPosX += xOffset;   // shift way over to middle of trans
                           dirty = true;
                        }
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// Decides whether tfDragging may take tfTarget as its dependency. An existing link returns
      /// includeExistingLink. Otherwise the target's dependency chain is walked, and reaching
      /// tfDragging returns false because the link would close a cycle. For example, if B depends
      /// on A, dragging A onto B is refused.
      /// </summary>
      public static bool TfCanLink(DTO.Job job, DTO.Transformation tfDragging, DTO.Transformation tfTarget, bool includeExistingLink) {
         if (tfDragging == null) return false;
         if (tfTarget == null) return false;
         if (tfDragging.Id == tfTarget.Id) return false;
         if (tfDragging.DependentTransformationId == tfTarget.Id) return includeExistingLink;

         DTO.Transformation tfT = tfTarget;
         while (tfT != null) {
            // The chain ends at a transformation with no dependency, or at an id not in the job
            // once Find returns null, and either case allows the link.
            if (tfT.DependentTransformationId.GetValueOrDefault() == 0) return true;
            int depId = tfT.DependentTransformationId.GetValueOrDefault(0);
            if (depId == tfDragging.Id) return false;
            tfT = job.Transformations.Find(t => t.Id == depId);
         }
         return true;
      }

      public static void SortAndRenumberTransformations(DTO.Job job) {
         // Sorts by level in descending order and then by the old sequence number. It renumbers
         // 10, 20, 30 and so on, and renumbers each transformation's sources and filters too.
         CalcExecLevels(job);
         job.Transformations.Sort((t1, t2) => {
            int crit = t2.ExecLevel.CompareTo(t1.ExecLevel);
            if (crit == 0) crit = t1.SequenceNumber.CompareTo(t2.SequenceNumber);
            return crit;
         });
         int seqNr = 0;
         foreach (DTO.Transformation tf in job.Transformations) {
            ++seqNr;
            tf.SequenceNumber = seqNr * 10;
            Transformation.SortAndRenumberSources(tf);
            Transformation.SortAndRenumberFilters(tf);
         }
      }

      /// <summary>
      /// Returns a clone of this job. 
      /// </summary>
      /// <returns></returns>
      public static DTO.Job Clone(DTO.JobCc jobCc, DTO.Job job) {
         // Only the listed job fields are copied, and the id is chosen among the ids of the jobs
         // in jobCc.
         DTO.Job clone = new DTO.Job {
            Id = Common.GetInitialId(jobCc.Jobs.ConvertAll(j => j.Id)),
            DefaultDestinationDirectory = job.DefaultDestinationDirectory,
            Description = job.Description,
            JobName = job.JobName,
            Transformations = new List<DTO.Transformation>(job.Transformations.Count)
         };
         // If there are transformations in this job
         if (job.Transformations.Count > 0) {
            // we need an offset to synchronize the tf-id's
            int offsetTfId = job.Transformations.ConvertAll(t => t.Id).Max() + 1;
            foreach (DTO.Transformation t in job.Transformations) {
               // Cloned with the source job's id; JobId is set to the clone's id two lines below.
               DTO.Transformation newTransformation = BL.Transformation.Clone(t, t.Id - offsetTfId, job.Id, clone.DataChangedDetector);
               if (newTransformation.DependentTransformationId.GetValueOrDefault(0) != 0)
                  newTransformation.DependentTransformationId = newTransformation.DependentTransformationId - offsetTfId;
               newTransformation.JobId = clone.Id;
               // LastExecuted is reset so the copies carry no run history.
               newTransformation.LastExecuted = DateTime.MinValue;
               clone.Transformations.Add(newTransformation);
            }
         }
         return clone;
      }

      public static DTO.Transformation AddClone(DTO.Job job, DTO.Transformation transformation, DTO.ChangeDetector changeDetector) {
         // Builds a copy with a fresh id but does not add it to the job; the caller does that.
         DTO.Transformation tfNew = new DTO.Transformation(changeDetector) {
            Id = Common.GetInitialId(job.Transformations.ConvertAll(t => t.Id)),
            JobId = job.Id,
            TransformationDefName = transformation.TransformationDefName,
            TransformationName = transformation.TransformationName,
            Description = transformation.Description,
            DestinationDirectory = transformation.DestinationDirectory,
            FileName = transformation.FileName,
            PollingInterval = transformation.PollingInterval,
            TransformationDef = transformation.TransformationDef
         };
         // copying a Transformation within a job will keept it's dependence
         if (job.Id == transformation.JobId) {
            tfNew.DependentTransformationId = job.Id == transformation.JobId ? transformation.DependentTransformationId : 0;
            tfNew.DependentTransformationName = transformation.DependentTransformationName;
            tfNew.SequenceNumber = transformation.SequenceNumber + 5;
         }
         // copy all sources
         foreach (DTO.Source s in transformation.Sources)
            tfNew.Sources.Add(Source.Clone(s, 0, tfNew.Id, changeDetector));
         // copy all filters
         foreach (DTO.Filter f in transformation.Filters)
            tfNew.Filters.Add(Filter.Clone(f, 0, tfNew.Id, changeDetector));

         return tfNew;
      }

      public static void UpdateAutoLinkFilenames(DTO.Job job) {
         lock (job) {
            // Only auto-linked transformations whose file name contains "-" and that have a
            // dependency are touched. For each, the link is made manual and then auto again with
            // its dependency.
            foreach (DTO.Transformation tf in job.Transformations.Where(t => t.AutoLink)) {
               if (tf.FileName.Contains("-")) {
                  int tfDepId = tf.DependentTransformationId.GetValueOrDefault(0);
                  if (tfDepId != 0) {
                     DTO.Transformation tfDep = job.Transformations.Find(t => t.Id == tfDepId);
                     BL.Transformation.MakeLinkManual(tf, tfDep); // just to get clean starting point for auto-link
                     BL.Transformation.MakeLinkAuto(tf, tfDep);
                  }
               }
            }
         }
      }

      /// <summary>
      /// Writes the specified serialized job (not yet saved) to the specified filepath.
      /// </summary>
      /// <param name="job"></param>
      /// <param name="fileName"></param>
      public static void Export(DTO.Job job, string fileName) {
         // The file holds the job with Id -1 inside an ExportData that also carries the current
         // database version. StreamWriter replaces any existing file.
         int jobId = job.Id;
         job.Id = -1;
         DTO.ExportData exportData = new DTO.ExportData();
         exportData.Jobs.Add(job);
         exportData.Version = MainConfiguration.GetByKeyAsEnum(DTO.Enums.MainConfigKey.DatabaseVersion).Value;
         try {
            var ser = new System.Xml.Serialization.XmlSerializer(typeof(DTO.ExportData));
            using (System.IO.TextWriter writer = new System.IO.StreamWriter(fileName)) {
               ser.Serialize(writer, exportData);
            }
         }
         finally {
            // Runs in finally, so the id is restored and AcceptChanges is called on the job even
            // when serialization throws.
            job.Id = jobId;
            job.AcceptChanges();
         }
      }

      /// <summary>
      /// From the given export file content:
      /// - deserializes, then
      /// - creates filenames, transf.names etc. that are not defined, 
      /// - and stores all them all incl. dependencies into the db.
      /// </summary>
      /// <param name="xmlInput"></param>
      /// <returns></returns>
      public static void Import(string xmlInput, out List<DTO.Job> jobsSucceeded, out string errors, bool stopOnInvalidate = false) {
         jobsSucceeded = new List<DTO.Job>();
         try {
            var ser = new System.Xml.Serialization.XmlSerializer(typeof(DTO.ExportData));
            DTO.ExportData exportData;
            using (System.IO.TextReader reader = new System.IO.StringReader(xmlInput)) {
               exportData = (DTO.ExportData)ser.Deserialize(reader);
            }
            // Version rule: import is allowed when the import's major version is lower, or when
            // the majors match and its minor is at most the database's; build and revision are
            // ignored. For example, with a database at 3.2: 2.9, 3.1 and 3.2.9 pass, while 3.3 and
            // 4.0 are rejected with no job imported.
            Version versionImport = new Version(exportData.Version);
            string currentDbVersion = MainConfiguration.GetByKeyAsEnum(DTO.Enums.MainConfigKey.DatabaseVersion).Value;
            Version versionDb = new Version(currentDbVersion);
            bool okToImport = false;
            if (versionImport.Major < versionDb.Major) okToImport = true;
            else if (versionImport.Major == versionDb.Major && versionImport.Minor <= versionDb.Minor) okToImport = true;
            if (!okToImport) {
               errors = $"The version of the imported data ({exportData.Version}) is higher than the version of the media server db ({currentDbVersion})";
               return;
            }

            StringBuilder sb = new StringBuilder();
            // Each job is handled on its own, and an exception only adds its message to the
            // errors. With stopOnInvalidate, jobs with prepare or validation messages are skipped;
            // without it they are imported disabled.
            foreach (DTO.Job job in exportData.Jobs) {
               try {
                  string str = PrepareForImport(job);
                  sb.Append(str);
                  if (!string.IsNullOrEmpty(str) && stopOnInvalidate) continue;
                  string strValidate = Validate(job);
                  sb.Append(strValidate);
                  // Combines both message sets so the checks below see either kind.
                  str += strValidate;
                  if (!string.IsNullOrEmpty(str) && stopOnInvalidate) continue;
                  if (!string.IsNullOrEmpty(str)) job.Enabled = false;
                  DACs.Job.ImportJob(job);
                  job.AcceptChanges();
                  jobsSucceeded.Add(job);
               }
               catch (Exception ex) {
                  sb.AppendLine(ex.Message);
               }
            }
            errors = sb.ToString();
         }
         catch (Exception ex) {
            errors = ex.Message;
         }
      }

      public static void ResetLastFetchedFields(DTO.Job job) {
         // Save calls this before writing.
         foreach (DTO.Transformation tf in job.Transformations) {
            BL.Transformation.ResetLastFetchedFields(tf);
         }
      }
   }
}
