/*
 * Edits a job's transformation list. AddTransformation adds a transformation with the next free
 * Id, either at the end or right after a chosen one. AddDependency rewires
 * DependentTransformationId links and then calls FitTransformations. FitTransformations rebuilds
 * ExecLevel from the roots down, recursing one level at a time through FitTransformationsLoop, and
 * reorders the list so deeper levels come first.
 */
using DTO;
using DTO.Helpers;
using System;
using System.Linq;

namespace BL
{
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public static class Job
    {
        public static void AddTransformation(JobPermission jobPermission, ref global::DTO.Transformation newTransformation, int? idTfToLink)
        {
            // These are checked first because JobId feeds the permission check and
            // TransformationDef is read for the name and for the one-per-job rule below.
            if (newTransformation.JobId == 0)
                throw new Exception("Transformation JobId property should be defined");
            if (newTransformation.TransformationDef == null)
                throw new Exception("Transformation TransformationDef property should be defined");

            jobPermission.Check(newTransformation.JobId);

            // A job may hold at most one TwitterToDatabase transformation; a second one is refused
            // with a DevException that names the existing one.
            if (newTransformation.TransformationDef.TransformationDefNameAsEnum == DTO.Enums.TransformationDefName.TwitterToDatabase)
            {
                var existingTfTwitterToDatabase = jobPermission.Job.Transformations.Find(t => t.TransformationDef.TransformationDefNameAsEnum == DTO.Enums.TransformationDefName.TwitterToDatabase);
                if (existingTfTwitterToDatabase != null)
                    throw new Common.DevException(
                        $"Error creating {newTransformation.TransformationDef.TransformationDefNameAsEnum.GetDescription()} transformation; " +
                        $"Only one {DTO.Enums.TransformationDefName.TwitterToDatabase.GetDescription()} transformation is supported per job. " +
                        $"Job '{jobPermission.Job.JobName}' already has '{existingTfTwitterToDatabase.TransformationName}'"
                        );
            }

            newTransformation.TransformationName = newTransformation.TransformationDef.TransformationNameDefault;
            // The Id is one above the highest Id, not Count + 1, so ids freed by removals are not
            // reused: ids 1, 2 and 5 give 6, and an empty list gives 1.
            newTransformation.Id = (jobPermission.Job.Transformations.Count == 0) ? 1 : jobPermission.Job.Transformations.Max(t => t.Id) + 1;
            // Copied to a local because a ref parameter cannot be captured by the lambda below.
            var newTransformationId = newTransformation.Id;
            newTransformation.Destinations.ForEach(t => t.TransformationId = newTransformationId);

            // -1 appends at the end; otherwise the new transformation goes right after the linked
            // one, so a link at index 2 inserts at 3.
            int parentPos = -1;
            if (idTfToLink != null)
            {
                var tfToLink = jobPermission.Job.Transformations.Find(t => t.Id == idTfToLink.Value);
                if (tfToLink == null)
                    throw new Common.DevException($"Error adding transformation: Transformation ID={idTfToLink} not found in job ID={jobPermission.Job.Id}");

                parentPos = jobPermission.Job.Transformations.IndexOf(tfToLink);
            }

            if (parentPos == -1)
                jobPermission.Job.Transformations.Add(newTransformation);
            else
                jobPermission.Job.Transformations.Insert(parentPos + 1, newTransformation);

        }

        /// <summary>
        /// Returns false with errMsg set when newId is not in the job; otherwise it rewires the
        /// links, refits the job and returns true.
        /// </summary>
        public static bool AddDependency(JobPermission jobPermission, int newId, int oldId, out string errMsg)
        {
            errMsg = null;

            if (jobPermission.Job.Transformations.Find(tf => tf.Id == newId ) == null)
            {
                errMsg = $"Transformation ID={newId} cannot be found in Job ID={jobPermission.Job.Id}";
                return false;
            }

            // A positive oldId moves every dependant of oldId onto newId; zero or less makes newId
            // a root by clearing its dependency.
            if (oldId > 0)
            {
                foreach (var tf in jobPermission.Job.Transformations.FindAll(tf => tf.DependentTransformationId == oldId ))
                    tf.DependentTransformationId = newId;
            }
            else
            {
                foreach (var tf in jobPermission.Job.Transformations.FindAll(tf => tf.Id == newId ))
                    tf.DependentTransformationId = null;
            }
            
            FitTransformations(jobPermission.Job);

            return true;
        }



        public static void FitTransformations(
            DTO.Job job
            )
        {

            // Reset so that values from an earlier fit do not carry over.
            job.Transformations.ForEach(tf => tf.ExecLevel = 0);
            job.Transformations.ForEach(tf => tf.DiagramPosX = 0);

            // Without a root there is nowhere to start, so every ExecLevel stays 0 and the list
            // order is kept.
            if (job.Transformations.Find(t => t.DependentTransformationId == null) == null)
                return;

            var tfsRoots = job.Transformations.FindAll(t => t.DependentTransformationId == null);
            tfsRoots.Sort((tf1, tf2) => tf1.DiagramPosX.CompareTo(tf2.DiagramPosX));

            int dep = 0;
            FitTransformationsLoop(job, dep, tfsRoots);

            // Deeper levels come first and ties go by SequenceNumber, so levels 0, 2, 1 end as 2,
            // 1, 0; UpdateSequenceNumbers then runs on this final order.
            job.Transformations.Sort((t1, t2) =>
            {
                var result = t2.ExecLevel.CompareTo(t1.ExecLevel);
                if (result == 0)
                    result = t1.SequenceNumber.CompareTo(t2.SequenceNumber);

                return result;
            });


            job.Transformations.UpdateSequenceNumbers();
        }


        /// <summary>
        /// Handles one level per call: tfsParents sit at iLevel, their children get iLevel + 1, and
        /// each parent's children become the parents of the next call.
        /// </summary>
        public static void FitTransformationsLoop(
            DTO.Job job,
            int iLevel,
            System.Collections.Generic.List<global::DTO.Transformation> tfsParents
            )
        {
            if (tfsParents.Count == 0)
                return;

            tfsParents.ForEach(p => job.Transformations.FindAll(t => t.DependentTransformationId == p.Id).ForEach(t => t.ExecLevel = iLevel + 1));

            // For each transformation at this level, its first next-level child is moved to the
            // end of the list and given the parent's DiagramPosX.
            foreach (var tfChild in job.Transformations.FindAll(t => t.ExecLevel == iLevel))
            {
                var tfChilId = tfChild.Id;
                var tfChilDiagramPosX = tfChild.DiagramPosX;

                // Move one position to right to access associated transformation in next level
                var tfAssoc = job.Transformations.Find(t => t.ExecLevel == iLevel + 1 && t.DependentTransformationId == tfChilId);

                if (tfAssoc == null)
                    continue;

                job.Transformations.Remove(tfAssoc);
                job.Transformations.Add(tfAssoc);

                tfAssoc.DiagramPosX = tfChilDiagramPosX;

                // If next level does still contain transformations, no update is required
                if (job.Transformations.Find(t => t.ExecLevel == iLevel && t.DiagramPosX >= tfChilDiagramPosX) != null)
                    continue;
            }

            // For each parent, next-level items at or to the right of its X move to the end of the
            // list before the call recurses into its children.
            foreach (var tfParent in tfsParents)
            {
                // Set dependent transformation on X index according to parent transformation X Index
                var tfsDeps = job.Transformations.FindAll(t => t.ExecLevel == iLevel + 1 && tfsParents.Count > 0 && t.DiagramPosX >= tfParent.DiagramPosX);

                tfsDeps.ForEach(t =>
                {
                    job.Transformations.Remove(t);
                    job.Transformations.Add(t);
                });

                // Recurse
                var tfsDeps2 = job.Transformations.FindAll(t => t.DependentTransformationId == tfParent.Id);
                FitTransformationsLoop(job, iLevel + 1, tfsDeps2);

            }

            // The top call leaves ordering to FitTransformations; deeper calls sort by
            // DiagramPosX, and since List.Sort is not stable, items with equal positions may swap.
            if (iLevel == 0)
                return;


            job.Transformations.Sort((tf1, tf2) => tf1.DiagramPosX.CompareTo(tf2.DiagramPosX));
        }


    }
}
