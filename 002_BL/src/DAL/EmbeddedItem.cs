/*
 * Turns the files found in folders into new jobs, each holding one "ClassifyAndCopy"
 * transformation whose "ClassifyFileByFileName" filter gets the file's name and directory. The
 * public method loads the Config list once, resolves each folder through
 * PathGetPreviousAlterantivePathIfExists, records a numbered status message and passes the
 * folder's files to the private overload. Failures while building transformations are collected
 * across all folders and thrown together as one ExternalHandlerException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

using DTO;
using DalteRixNetUtils;


namespace DAL
{
    [ComVisible(false)]
    public static partial class EmbeddedItem
    {
        /// <summary>
        /// Shared by every call and cleared at the start of each public call, so it holds only the
        /// latest run's messages.
        /// </summary>
        static List<string> _folderStatusMessages = new List<string>();

        public static void ProcessEmbeddedItems(List<string> folders, int jobId, int containerSourceId)
        {
            var exceptions = new List<Exception>();

            _folderStatusMessages.Clear();

            // Filled only while still null; ids are read from 1 upward until GetKeyNameById
            // returns null, and an id whose value is null is skipped without stopping the loop.
            if (Config.ItemsNotToBeDeletedFromEmbeds == null)
            {
                int j = 1;
                Config.ItemsNotToBeDeletedFromEmbeds = new List<string>();

                do
                {
                    string keyName = GetKeyNameById(j);
                    if (keyName == null)
                        break;

                    string keyValue = GetKeyValueById(j);
                    if (keyValue != null)
                        Config.ItemsNotToBeDeletedFromEmbeds.Add(keyValue);

                    j++;

                } while (true);
            }
            
            // i numbers folders and offsets containerSourceId, growing only after a folder is
            // processed. Example: A processed gives "1 : ..." and id+1; B with "UnusedFolder ?!"
            // gives "2 : UnusedFolder ?!"; C processed then also gets "2 : ..." and id+2.
            int i = 1;
            foreach (string folder in folders)
            {
                if (string.IsNullOrWhiteSpace(folder))
                    continue;

                PathAndStatus pas = PathGetPreviousAlterantivePathIfExists(folder);

                _folderStatusMessages.Add(string.IsNullOrWhiteSpace(pas.StatusMessage) ? "" : (i + " : " + pas.StatusMessage));

                // Only these two exact messages skip the folder; a null or whitespace-only message
                // lets it through.
                if (pas.StatusMessage == "UnusedFolder ?!" || pas.StatusMessage == "")
                    continue;

                // Only files directly inside the folder are listed; an exception here is not
                // collected and ends the whole call.
                string[] devicesFileNames = Directory.GetFiles(pas.Path, "*.*");

                var devicesFilesPaths = new List<string>(devicesFileNames);

                ProcessEmbeddedItems(devicesFilesPaths, jobId, containerSourceId + i, exceptions);

                i++;
            }

            Debug.WriteLine("Embedded items:" + folders.Count);

            if (exceptions.Count != 0)
            {
                DVar dvar;
                DVar.TryMake(out dvar, "Throwing 'ExternalHandlerException' with some 'exceptions.Count':'" + exceptions.Count + "', first 'ex':'" + exceptions.First().Message + "'");
                Common.Log(dvar);

                const string message = "Not all embedded items could be processed.";

                var exception = new ExternalHandlerException(message, exceptions);

                throw exception;
            }
        }

        /// <summary>
        /// jobId is passed by value, so each folder starts again from the caller's value; within
        /// one call, starting from 40, three new files become jobs 41, 42 and 43.
        /// </summary>
        static void ProcessEmbeddedItems(List<string> embeddedItems, int jobId, int containerSourceId, List<Exception> exceptions)
        {
            foreach (string thisEmbedded in embeddedItems)
            {
                string fileName = Path.GetFileNameWithoutExtension(thisEmbedded);

                // The duplicate check uses the current jobId, which after the first new file is
                // the last created job's id.
                if (AlreadyExists(jobId, thisEmbedded)) continue;

                jobId = GetNextJobId(jobId);
                var aJob = new DTO.Job
                {
                    Id = jobId,
                    AutomaticLaunchAfterAdd = true,
                    NearestToGrandparentPartOfBaseName = "embedded" + jobId,
                    ContainerSourceId = containerSourceId,
                };
                // Saved outside the try, so a failing job save is not collected, while a job whose
                // transformation fails stays saved.
                DtoBase.Save(aJob);

                try
                {
                    var aTransformation = new DTO.Transformation
                    {
                        JobId = aJob.Id,
                        TransformationDef = TransformationDef.GetByTransformationDefName("ClassifyAndCopy"),
                        SequenceNumber = 1
                    };
                    var aSource = new Source
                    {
                        TransformationId = aTransformation.Id,
                        SequenceNumber = 1,
                        LeftPartOfBaseName = "source-1"
                    };
                    aSource.TheData = thisEmbedded;
                    aTransformation.Sources.Add(aSource);

                    var aFilter = new DTO.Filter
                    {
                        TransformationId = aTransformation.Id,
                        FilterDef = FilterDef.GetByFilterDefName("ClassifyFileByFileName"),
                        FilterDefName = "ClassifyFileByFileName",
                        Label = "ClassifyFileByFileName"
                    };

                    var aProperty = new Property();

                    // Each property is set both by fixed id and by name lookup; Denominator gets
                    // the file name without extension and Uris its directory.
                    aProperty.PropertyDefId = 101; // "Denominator");
                    aProperty.PropertyDefNameAsEnum =
                        DAL.PropertyDef.GetByFilterDefNameAndPropertyDefName(aFilter.FilterDefName, "Denominator")
                            .PropertyDefNameAsEnum;
                    aProperty.Value = fileName;
                    aFilter.Properties.Add(aProperty);

                    aProperty = new Property();
                    aProperty.PropertyDefId = 102;
                    aProperty.PropertyDefNameAsEnum =
                        DAL.PropertyDef.GetByFilterDefNameAndPropertyDefName(aFilter.FilterDefName,
                            "Uris")
                            .PropertyDefNameAsEnum;
                    aProperty.Value = Path.GetDirectoryName(thisEmbedded);
                    aFilter.Properties.Add(aProperty);

                    aTransformation.Filters.Add(aFilter);

                    DtoBase.Save(aTransformation);
                    jobId = aJob.Id;
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }
        }

        static int GetNextJobId(int feeder)
        {
            return feeder + 1;
        }
    }
}
