/*
 * Business rules over a DTO.JobCc's job list. Saving hands each job to Job.Save. Adding creates a
 * job whose id and name do not clash with existing ones. Validation gathers every job's message
 * into one text. Sorting orders jobs and their nested lists, then renumbers each job's
 * transformations.
 */
using DTO;
using DTO.Enums;
using System;
using System.Text;

namespace BL
{
    public static class JobCc
    {
        public static void Save(DTO.JobCc dtoJobCc, bool includeChildren, bool overwriteOtherChanges)
        {
            dtoJobCc.Jobs.ForEach(b => Job.Save(b, includeChildren, overwriteOtherChanges));
        }

        /// <summary>
        /// Adds a new job with a unique name and id.
        /// </summary>
        public static DTO.Job AddNewJob(DTO.JobCc dtoJobCc, DTO.ChangeDetector changeLog)
        {
            // The new job is created with the caller's change detector.
            DTO.Job newJob = new DTO.Job(changeLog);

            //set unique id
            newJob.Id = Common.GetInitialId(dtoJobCc.Jobs.ConvertAll(j => j.Id));

            //set unique name
            newJob.JobName = Common.GetNewName(dtoJobCc.Jobs.ConvertAll(j => j.JobName), "Job");

            // The configured publication directory becomes the job's default destination.
            newJob.DefaultDestinationDirectory = MainConfiguration.GetByKeyAsEnum(MainConfigKey.PublicationDirectory).Value;

            dtoJobCc.Jobs.Add(newJob);
            // The container is marked changed so the added job is picked up by a later save.
            dtoJobCc.SetChanged();

            return newJob;
        }


        public static string Validate(DTO.JobCc dtoMediaServer)
        {
            StringBuilder sb = new StringBuilder();
            // An empty list still yields a message; the loop below then adds nothing, so the
            // result is non-empty.
            if (dtoMediaServer.Jobs.Count == 0)
            {
                sb.AppendLine("no jobs defined");
            }
            foreach (DTO.Job job in dtoMediaServer.Jobs)
            {
                string jobMessage = Job.Validate(job);
                // Jobs that return blank text add no line, so a fully valid set gives an empty
                // string.
                if (!string.IsNullOrWhiteSpace(jobMessage))
                {
                    sb.AppendLine(jobMessage);
                }
            }
            return sb.ToString();
        }

        public static void SortAndRenumberJobs(DTO.JobCc jobCc)
        {
            // Jobs are ordered by name using string.CompareTo, which compares culture-sensitively.
            jobCc.Jobs.Sort((j1, j2) => j1.JobName.CompareTo(j2.JobName));
            foreach (var job in jobCc.Jobs)
            {
                // Transformations, sources and filters are ordered by their current sequence
                // numbers.
                job.Transformations.Sort((t1, t2) => t1.SequenceNumber.CompareTo(t2.SequenceNumber));
                foreach (var transformation in job.Transformations)
                {
                    transformation.Sources.Sort((s1, s2) => s1.SequenceNumber.CompareTo(s2.SequenceNumber));
                    transformation.Filters.Sort((f1, f2) => f1.SequenceNumber.CompareTo(f2.SequenceNumber));
                }
            }
            //renumber sequence number
            foreach (var job in jobCc.Jobs)
            {
                // Renumbering runs in a second pass, after every job has been sorted.
                Job.SortAndRenumberTransformations(job);
            }
        }

    }
}
