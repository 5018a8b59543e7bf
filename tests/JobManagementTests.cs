using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using BL.Enums;
using Cylerio.CommonLibrary.Licensing;
using DTO.Enums;
using Xunit;

namespace Cylerio.Tests
{
    /// <summary>
    /// Job editing and storage, job and configuration import/export, the legacy job list, the main
    /// configuration, logs, cache cleaning, property defaults and the usage report, each on a
    /// database of its own.
    /// </summary>
    [Collection("DataBaseSupport.DbInfo")]
    public class JobManagementTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "jobtests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// One detector from a throwaway JobCc is shared by every object the tests create.
        /// </summary>
        private readonly DTO.ChangeDetector _cd = new DTO.JobCc().DataChangedDetector;

        public JobManagementTests()
        {
            Directory.CreateDirectory(_folder);
            Directory.CreateDirectory(Path.Combine(_folder, "cache"));
            Directory.CreateDirectory(Path.Combine(_folder, "publish"));
            TestDatabase.CreateMediaServer();
            // PropertyDef keeps its list between calls. Resetting makes it read this test's
            // database.
            DAL.PropertyDef.ResetList();
            SetConfig(MainConfigKey.CacheDirectory, Path.Combine(_folder, "cache"));
            SetConfig(MainConfigKey.PublicationDirectory, Path.Combine(_folder, "publish"));
            SetConfig(MainConfigKey.ExportDirectory, _folder);
            SetConfig(MainConfigKey.Filters, _folder);
            SetConfig(MainConfigKey.TwitterConsumerKey, "key");
            SetConfig(MainConfigKey.TwitterConsumerSecret, "secret");
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private static void SetConfig(MainConfigKey key, string value)
        {
            DTO.MainConfiguration mc = BL.MainConfiguration.GetByKeyAsEnum(key);
            mc.Value = value;
            BL.MainConfiguration.UpdateValue(mc);
        }

        private static string DataFile(params string[] parts)
        {
            return Path.Combine(new[] { Path.GetDirectoryName(typeof(JobManagementTests).Assembly.Location), "Data" }.Concat(parts).ToArray());
        }

        /// <summary>A new job as the GUI builds it: an XML to XML step fed by a file copy over the cache.</summary>
        private DTO.Job NewLinkedJob(DTO.JobCc jobCc, out DTO.Transformation upper, out DTO.Transformation dependent)
        {
            DTO.Job job = BL.JobCc.AddNewJob(jobCc, _cd);
            upper = BL.Job.AddNewTransformation(job, BL.TransformationDef.GetByNameAsEnum(TransformationDefName.FileCopy), _cd, true);
            upper.Sources[0].SourcePath = Path.Combine(_folder, "in.xml");
            // Both are cleared so the link goes through the cache: after Connect, upper writes a
            // cache file that dependent reads as its source.
            upper.FileName = "";
            upper.DestinationDirectory = "";
            dependent = BL.Job.AddNewTransformation(job, BL.TransformationDef.GetByNameAsEnum(TransformationDefName.XmlToXml), _cd, true);
            dependent.FileName = "out.xml";
            // Only the time of day counts as the interval: 00:01:00 is one minute.
            dependent.PollingInterval = new DateTime(2000, 1, 1, 0, 1, 0);
            // Connect stores the dependent step's id on the upper step.
            BL.Transformation.Connect(upper, dependent);
            return job;
        }

        /// <summary>The fields an export carries, with the dependency named instead of numbered.</summary>
        private static string Describe(DTO.Job job)
        {
            // The dependency is written as the other step's name, so jobs with different ids
            // (stored, reloaded, copied, imported) can compare equal.
            var sb = new StringBuilder(job.JobName + "|" + job.Description + "|" + job.DefaultDestinationDirectory + "\n");
            foreach (DTO.Transformation tf in job.Transformations.OrderBy(t => t.SequenceNumber))
            {
                sb.Append(tf.SequenceNumber + "|" + tf.TransformationDefName + "|" + tf.TransformationName + "|" + tf.DestinationDirectory + "|" + tf.FileName + "|" + tf.PollingInterval + "|"
                          + job.Transformations.Find(t => t.Id == tf.DependentTransformationId)?.TransformationName + "\n");
                foreach (DTO.Source s in tf.Sources) sb.Append("  source " + s.SourceName + "|" + s.SourcePath + "|" + s.TimeoutSec + "\n");
                foreach (DTO.Filter f in tf.Filters) sb.Append("  filter " + f.FilterDefName + "|" + string.Join(",", f.Properties.Select(p => p.PropertyDefName + "=" + p.PropertyValue)) + "\n");
            }
            return sb.ToString();
        }

        #region job editing and storage

        [Fact]
        public void EditedJob_IsSavedWithItsLinks_AndASaveOfAStaleCopyIsRefused()
        {
            var jobCc = new DTO.JobCc(_cd);
            DTO.Job job = NewLinkedJob(jobCc, out DTO.Transformation upper, out DTO.Transformation dependent);
            Assert.Equal("Job 1", job.JobName);
            Assert.Equal(Path.Combine(_folder, "publish"), job.DefaultDestinationDirectory);
            Assert.Equal(dependent.Id, upper.DependentTransformationId);
            Assert.True(upper.AutoLink);
            Assert.Equal(Path.Combine(_folder, "cache", upper.FileName), dependent.Sources[0].SourcePath);
            Assert.Equal("", BL.JobCc.Validate(jobCc));

            BL.JobCc.SortAndRenumberJobs(jobCc);
            Assert.Equal(new[] { upper, dependent }, job.Transformations);
            BL.JobCc.Save(jobCc, true, false);
            // Ids are negative until the first save gives them stored values.
            Assert.True(job.Id > 0);

            // The cache file is named after the ids the steps have once they are stored.
            DTO.Job stored = BL.Job.GetById(job.Id, int.MaxValue);
            // The cache file is renamed after the stored ids: "np$j" + job id + "t" + step id +
            // ".$$$". For job 4 and step 7 that is "np$j4t7.$$$".
            BL.Job.UpdateAutoLinkFilenames(stored);
            DTO.Transformation storedUpper = stored.Transformations.Single(t => t.TransformationDefName == "FileCopy");
            DTO.Transformation storedDependent = stored.Transformations.Single(t => t.TransformationDefName == "XmlToXml");
            Assert.Equal("np$j" + job.Id + "t" + storedUpper.Id + ".$$$", storedUpper.FileName);
            Assert.Equal(Path.Combine(_folder, "cache", storedUpper.FileName), storedDependent.Sources[0].SourcePath);
            Assert.Equal(storedDependent.Id, storedUpper.DependentTransformationId);
            BL.Job.Save(stored, true, false);

            DTO.Job reloaded = BL.Job.GetById(job.Id, int.MaxValue);
            Assert.Equal(Describe(stored), Describe(reloaded));

            // The job in hand holds the change count of its first save, which the save above moved on.
            job.Description = "changed here";
            // The save compares ChangeCount with the stored count and refuses a copy that is
            // behind.
            var refused = Assert.Throws<BL.MyLocalException>(() => BL.Job.Save(job, true, false));
            Assert.Equal("Job data has been changed by another process. Save is canceled.", refused.Message);
            reloaded.Description = "changed there";
            BL.Job.Save(reloaded, true, false);
            Assert.Equal("changed there", BL.Job.GetById(job.Id, 0).Description);
        }

        [Fact]
        public void CopiesOfJobsAndSteps_KeepTheirLinks()
        {
            var jobCc = new DTO.JobCc(_cd);
            DTO.Job job = NewLinkedJob(jobCc, out DTO.Transformation upper, out DTO.Transformation dependent);
            BL.JobCc.Save(jobCc, true, false);

            // The copy gets " (copy)" after its name, a new id, and starts disabled.
            BL.Job.SaveAsCopy(job);
            List<DTO.Job> all = BL.Job.GetAllOrderByName(int.MaxValue);
            Assert.Equal(new[] { "Job 1", "Job 1 (copy)" }, all.Select(j => j.JobName));
            DTO.Job copy = all[1];
            Assert.False(copy.Enabled);
            Assert.NotEqual(job.Id, copy.Id);
            Assert.Equal(Describe(job).Replace("Job 1|", "Job 1 (copy)|"), Describe(copy));

            // Clone stays in memory, with negative ids on the job and every step.
            DTO.Job clone = BL.Job.Clone(jobCc, job);
            Assert.True(clone.Id < 0);
            Assert.All(clone.Transformations, t => Assert.True(t.Id < 0));
            Assert.Equal(Describe(job), Describe(clone));

            DTO.Transformation tfCopy = BL.Job.AddTfAsCopy(job, -1, dependent);
            // Steps 10 and 20 exist, so the copy comes next at 30.
            Assert.Equal(30, tfCopy.SequenceNumber);
            Assert.Equal(dependent.Sources[0].SourcePath, tfCopy.Sources[0].SourcePath);
            DTO.Transformation sibling = BL.Job.AddClone(job, upper, _cd);
            // The clone sits right after the step it copies (10 gives 15) and keeps its link.
            Assert.Equal(upper.SequenceNumber + 5, sibling.SequenceNumber);
            Assert.Equal(upper.DependentTransformationId, sibling.DependentTransformationId);
        }

        [Fact]
        public void ConnectAfterAManualLink_TakesOverTheCacheFedSource()
        {
            var jobCc = new DTO.JobCc(_cd);
            DTO.Job job = NewLinkedJob(jobCc, out DTO.Transformation upper, out DTO.Transformation dependent);
            string cachePath = dependent.Sources[0].SourcePath;

            // The manual flag is set both on the upper step and on the dependent step's source.
            BL.Transformation.MakeLinkManual(upper, dependent);
            Assert.False(upper.AutoLink);
            Assert.False(dependent.Sources[0].AutoLink);

            // A second step linked to the same single-source step takes over its cache-fed source.
            DTO.Transformation other = BL.Job.AddNewTransformation(job, BL.TransformationDef.GetByNameAsEnum(TransformationDefName.FileCopy), _cd, true);
            other.DestinationDirectory = "";
            // Dependent has a single source, so the newly connected step takes it over and points
            // it at its own cache file.
            BL.Transformation.Connect(other, dependent);
            Assert.True(other.AutoLink);
            Assert.Equal(Path.Combine(_folder, "cache", other.FileName), dependent.Sources[0].SourcePath);
            Assert.NotEqual(cachePath, dependent.Sources[0].SourcePath);

            // Disconnecting clears the link, the dependent step's source path and the cache name
            // on the upper step.
            BL.Transformation.Disconnect(job, other);
            Assert.Null(other.DependentTransformationId);
            Assert.Equal("", dependent.Sources[0].SourcePath);
            Assert.Equal("", other.FileName);
        }

        [Fact]
        public void LinkRules_RefuseCyclesAndStepsWithoutFiles()
        {
            var jobCc = new DTO.JobCc(_cd);
            DTO.Job job = NewLinkedJob(jobCc, out DTO.Transformation upper, out DTO.Transformation dependent);
            // Linking dependent to upper would make a cycle. Upper to dependent, the link they
            // already have, is refused with false and allowed with true.
            Assert.False(BL.Job.TfCanLink(job, dependent, upper, false));
            Assert.False(BL.Job.TfCanLink(job, upper, dependent, false));
            Assert.True(BL.Job.TfCanLink(job, upper, dependent, true));

            DTO.Transformation dummy = BL.Job.AddNewTransformation(job, BL.TransformationDef.GetByNameAsEnum(TransformationDefName.DummyOperations), _cd, true);
            Assert.True(BL.Job.TfCanLink(job, dummy, upper, false));
            var ex = Assert.Throws<ApplicationException>(() => BL.Transformation.MakeLinkAuto(dummy, dependent));
            Assert.Equal("Cannot autolink from a transformation that has no outputfile.", ex.Message);

            // A step without an output file is linked by hand only.
            ex = Assert.Throws<ApplicationException>(() => BL.Transformation.Connect(dummy, upper));
            Assert.Equal(upper.Id, dummy.DependentTransformationId);
            Assert.False(dummy.AutoLink);

            // Deepest step first, numbered 10, 20, 30.
            BL.Job.SortAndRenumberTransformations(job);
            Assert.Equal(new[] { dummy, upper, dependent }, job.Transformations);
            Assert.Equal(new[] { 10, 20, 30 }, job.Transformations.Select(t => t.SequenceNumber));
            BL.Job.CalcDiagramPositions(job);
            // Y positions step by 90 and then 100; X is 50 for every step.
            Assert.Equal(new[] { 0, 90, 190 }, job.Transformations.Select(t => t.DiagramPosY));
            Assert.All(job.Transformations, t => Assert.Equal(50, t.DiagramPosX));
        }

        [Fact]
        public void Validate_ReportsEachStepsFaults_AndRepairPutsFilterPropertiesRight()
        {
            var jobCc = new DTO.JobCc(_cd);
            // Each message, even the only one, ends with a line break.
            Assert.Equal("no jobs defined" + Environment.NewLine, BL.JobCc.Validate(jobCc));
            DTO.Job job = BL.JobCc.AddNewJob(jobCc, _cd);
            Assert.StartsWith("no transformations defined", BL.Job.Validate(job));

            DTO.Transformation tf = BL.Job.AddNewTransformation(job, BL.TransformationDef.GetByNameAsEnum(TransformationDefName.XmlToXml), _cd, true);
            string errors = BL.Job.Validate(job);
            Assert.Contains("Pollinginterval and Dependent transformation are both empty", errors);
            Assert.Contains("Source [Source 1]: Sourcepath is empty.", errors);
            // Validate also marks the step Invalid.
            Assert.Equal(TfStatus.Invalid, tf.StatusAsEnum);
            DTO.Source oauth = BL.Transformation.AddSource(tf, DTO.SourceKind.OAuth2, _cd);
            Assert.IsType<DTO.OAuth2Source>(oauth);
            // A new source is numbered after the existing one: name "Source 2", sequence 20,
            // timeout 30.
            Assert.Equal(("Source 2", 20, 30), (oauth.SourceName, oauth.SequenceNumber, oauth.TimeoutSec));
            Assert.Contains("Multiple sources not allowed.", BL.Job.Validate(job));
            // Removed so the rest of the test sees only filter faults.
            tf.Sources.Remove(oauth);

            DTO.Filter filter = BL.Transformation.AddFilter(tf, BL.FilterDef.GetByFilterDefNameAsEnum(FilterDefName.Crop), _cd);
            filter.Properties.Reverse();
            // After Reverse, index 0 is Height, so Height is dropped. An unknown property and an
            // unknown filter are then added.
            filter.Properties.RemoveAt(0);
            filter.Properties.Add(new DTO.Property(_cd) { PropertyDefName = "Unknown", PropertyDef = new DTO.PropertyDef { PropertyDefName = "Unknown" } });
            tf.Filters.Add(new DTO.Filter(_cd) { FilterDefName = "Nothing", Properties = new List<DTO.Property>() });
            string repaired = BL.Job.Repair(job).ToString();
            Assert.Contains("Invalid filtertype: [Nothing]; filter removed", repaired);
            Assert.Equal(new[] { "Crop" }, tf.Filters.Select(f => f.FilterDefName));
            Assert.Contains("Property added: [Height]", repaired);
            Assert.Contains("unsupported filter(s) removed", repaired);
            // Repair restores the defined order and gives the re-added Height its default, 240.
            Assert.Equal(new[] { "CropX", "CropY", "Width", "Height" }, filter.Properties.Select(p => p.PropertyDefName));
            Assert.Equal("240", filter.Properties[3].PropertyValue);
            Assert.Equal(TfStatus.Repaired, tf.StatusAsEnum);

            DTO.Job second = BL.JobCc.AddNewJob(jobCc, _cd);
            Assert.Equal("Job 2", second.JobName);
            Assert.True(second.Id < 0 && second.Id != job.Id);
            second.JobName = "A job";
            BL.JobCc.SortAndRenumberJobs(jobCc);
            // Jobs sort by name, so "A job" comes before "Job 1".
            Assert.Equal(new[] { second, job }, jobCc.Jobs);
            Assert.Equal(10, tf.SequenceNumber);
            Assert.True(BL.Job.AddNewTransformation(job, BL.TransformationDef.GetByNameAsEnum(TransformationDefName.RegisterEmbeddedSources), _cd, true).Sources[0].Esi);
        }

        #endregion

        #region job export and import

        [Fact]
        public void ExportedJob_ImportsAsAnEqualJob()
        {
            var jobCc = new DTO.JobCc(_cd);
            DTO.Job job = NewLinkedJob(jobCc, out _, out DTO.Transformation dependent);
            // The stylesheet text goes into the Xslt filter's property at index 1.
            BL.Transformation.AddFilter(dependent, BL.FilterDef.GetByFilterDefNameAsEnum(FilterDefName.Xslt), _cd).Properties[1].PropertyValue = File.ReadAllText(DataFile("nfs", "channel.xsl"));
            BL.JobCc.Save(jobCc, true, false);
            DTO.Job stored = BL.Job.GetById(job.Id, int.MaxValue);
            string file = Path.Combine(_folder, "job.xml");

            BL.Job.Export(stored, file);
            // Import stores a new job; the exported one stays as it is.
            BL.Job.Import(File.ReadAllText(file), out List<DTO.Job> imported, out string errors);

            Assert.True(errors == "", errors);
            DTO.Job importedJob = Assert.Single(imported);
            Assert.NotEqual(stored.Id, importedJob.Id);
            Assert.Equal(Describe(stored), Describe(BL.Job.GetById(importedJob.Id, int.MaxValue)));
        }

        [Fact]
        public void Import_RefusesANewerVersionAndAMalformedFile()
        {
            // Any version above the database's 0.25 rejects the whole file.
            string newer = "<?xml version=\"1.0\"?><ExportData><Jobs><Job><JobName>x</JobName></Job></Jobs><Version>0.26</Version></ExportData>";
            BL.Job.Import(newer, out List<DTO.Job> imported, out string errors);
            Assert.Empty(imported);
            Assert.Equal("The version of the imported data (0.26) is higher than the version of the media server db (0.25)", errors);

            BL.Job.Import("<ExportData><Jobs>", out imported, out errors);
            Assert.Empty(imported);
            // The XML deserializer's message is passed on as the error.
            Assert.StartsWith("There is an error in XML document", errors);

            string unknownStep = "<?xml version=\"1.0\"?><ExportData><Jobs><Job><JobName>x</JobName><Transformations><Transformation><TransformationDefName>Nothing</TransformationDefName></Transformation></Transformations></Job></Jobs><Version>0.25</Version></ExportData>";
            BL.Job.Import(unknownStep, out imported, out errors);
            Assert.Empty(imported);
            Assert.Equal("invalid transformation defined: Nothing" + Environment.NewLine, errors);
            // A job with an unknown step is not stored at all.
            Assert.Empty(BL.Job.GetAll(0));
        }

        #endregion

        #region configuration backup and legacy job list

        [Fact]
        public void ConfigurationBackup_RestoresJobsSettingsAndLogs()
        {
            var jobCc = new DTO.JobCc(_cd);
            DTO.Job job = NewLinkedJob(jobCc, out _, out _);
            BL.JobCc.Save(jobCc, true, false);
            string before = Describe(BL.Job.GetById(job.Id, int.MaxValue));
            new BL.LogWriter(LogMode.Database).WriteMessage(0, "kept in the backup", "", SeverityFlag.Warning);
            string file = Path.Combine(_folder, "backup.xml");
            var progress = new List<string>();

            // The callback gets one text per table as it goes.
            BL.ImportExport.ExportConfiguration(file, true, true, true, true, (text, percent, more) => progress.Add(text));
            BL.Job.Delete(BL.Job.GetById(job.Id, int.MaxValue));
            BL.EventLog.DeleteAll();
            // Changed after the export, so the import must bring back 30.
            SetConfig(MainConfigKey.SourceReadTimeOut, "99");
            BL.ImportExport.ImportConfiguration(file, true, true, true, true, (text, percent, more) => progress.Add(text));

            // Cached values would still hold "99" after the import.
            BL.MainConfiguration.ClearCachedValues();
            Assert.Equal("30", BL.MainConfiguration.GetByKeyAsEnum(MainConfigKey.SourceReadTimeOut).Value);
            Assert.Equal(before, Describe(BL.Job.GetById(job.Id, int.MaxValue)));
            // A restored job starts with ChangeCount 0.
            Assert.Equal(0, BL.Job.GetById(job.Id, 0).ChangeCount);
            Assert.Equal("kept in the backup", Assert.Single(BL.EventLog.GetAll()).Info);
            Assert.Contains("Exporting: Property", progress);
            Assert.Contains("Importing: PropertyDefault", progress);

            string jobsOnly = Path.Combine(_folder, "jobs.xml");
            BL.ImportExport.ExportConfiguration(jobsOnly, false, true, false, false, (text, percent, more) => { });
            // This file has jobs only. An import asking for settings too fails and names
            // MainConfiguration among the missing tables.
            var ex = Assert.Throws<ApplicationException>(() => BL.ImportExport.ImportConfiguration(jobsOnly, true, true, false, false, (text, percent, more) => { }));
            Assert.Contains("Missing tables: " + Environment.NewLine + "MainConfiguration", ex.Message);
        }

        [Fact]
        public void LegacyJobList_BecomesADisabledJobWithOneStepPerJobType()
        {
            XmlDocument document = BL.ImportExport.LoadXmlDocument(DataFile("nfs", "joblist.xml"));
            // Points the template at the test's copy of the stylesheet; its text must end up in
            // the Xslt filter.
            document.SelectSingleNode("//Template").InnerText = DataFile("nfs", "channel.xsl");
            List<DTO.NewsfeedServerJob> nfsJobs = BL.ImportExport.CreateNfsJoblistFromXmlDocument(document);
            DTO.Job job = BL.ImportExport.CreateJobFromNfsJobList(nfsJobs);

            Assert.False(job.Enabled);
            Assert.Equal(new[] { "XmlToChn", "HtmlToPicture", "PictureToPicture", "ChnToChannel", "ExcelToPicture" }, job.Transformations.Select(t => t.TransformationDefName));
            Assert.Equal(new[] { "News feed", "Front page", "Weather map", "Channel copy", "Figures" }, job.Transformations.Select(t => t.TransformationName));
            DTO.Transformation rss = job.Transformations[0];
            Assert.Equal("/srv/publish", rss.DestinationDirectory);
            Assert.Equal("news.chn", rss.FileName);
            Assert.Equal(new DateTime(2000, 1, 1, 0, 5, 0), rss.PollingInterval);
            Assert.Equal("http://127.0.0.1/news.xml", rss.Sources.Single().SourcePath);
            Assert.Equal(File.ReadAllText(DataFile("nfs", "channel.xsl")), rss.Filters.Single().GetPropertyByEnum(PropertyDefName.Xslt).PropertyValue);
            DTO.Transformation html = job.Transformations[1];
            Assert.Equal(new[] { "Wait", "Browsersize", "Crop" }, html.Filters.Select(f => f.FilterDefName));
            Assert.Equal(new[] { "3", "1024", "768", "10", "20", "300", "200" }, html.Filters.SelectMany(f => f.Properties).Select(p => p.PropertyValue));
            Assert.Empty(job.Transformations[2].Filters);
            Assert.Empty(job.Transformations[3].Filters);
            Assert.Equal(new[] { "Sales", "A1:D9", "true" }, job.Transformations[4].Filters.Single().Properties.Select(p => p.PropertyValue));

            // The job the GUI then saves.
            BL.Job.Save(job, true, false);
            Assert.Equal(5, BL.Job.GetById(job.Id, int.MaxValue).Transformations.Count);

            // A file whose root element is wrong is refused, as is a file that does not exist.
            var ex = Assert.Throws<ApplicationException>(() => BL.ImportExport.CreateNfsJoblistFromXmlDocument(BL.ImportExport.LoadXmlDocument(DataFile("nfs", "notajoblist.xml"))));
            Assert.Equal("Invalid xml document: the root element does not match a Newsfeed Server configuration file.", ex.Message);
            Assert.Throws<ApplicationException>(() => BL.ImportExport.LoadXmlDocument(DataFile("nfs", "missing.xml")));
        }

        #endregion

        #region main configuration

        [Fact]
        public void MainConfiguration_CachesUpdatesAndValidatesItsValues()
        {
            DTO.MainConfiguration timeout = BL.MainConfiguration.GetByKeyAsEnum(MainConfigKey.SourceReadTimeOut);
            // The same instance comes back from the cache.
            Assert.Same(timeout, BL.MainConfiguration.GetByKeyAsEnum(MainConfigKey.SourceReadTimeOut));
            timeout.Value = "45";
            BL.MainConfiguration.UpdateValue(timeout);
            BL.MainConfiguration.ClearCachedValues();
            Assert.Equal(45, BL.MainConfiguration.GetByKeyAsEnum(MainConfigKey.SourceReadTimeOut).GetInt32Value);
            Assert.Equal("-1", BL.MainConfiguration.GetByKeyAsEnum(MainConfigKey.MaxLogSize).Value);

            Assert.Equal("Cache directory is invalid.", BL.MainConfiguration.ValidateKeyValue(BL.MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory), Path.Combine(_folder, "none")));
            Assert.Equal("Invalid key: Nothing", BL.MainConfiguration.ValidateKeyValue(new DTO.MainConfiguration { Key = "Nothing", Value = "" }));

            // "[COMMONAPPDATA]" is replaced by the CommonApplicationData folder when stored values
            // are checked.
            SetConfig(MainConfigKey.ExportDirectory, "[COMMONAPPDATA]/cylerio-test");
            // 0 is refused; the interval must be above 0.
            SetConfig(MainConfigKey.JobChangePollingInterval, "0");
            string result = BL.MainConfiguration.ValidateStoredValues();

            BL.MainConfiguration.ClearCachedValues();
            // A value marked encrypted and still in plain text ("np$...") is now stored encrypted.
            Assert.Equal("http://validation.example/license", BL.MainConfiguration.GetByKeyAsEnum(MainConfigKey.ConsumptionKey).Value);
            Assert.Equal(0, BL.MainConfiguration.GetAll().Count(m => m.Value.StartsWith("np$")));
            string commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            Assert.Equal(commonAppData + "/cylerio-test", BL.MainConfiguration.GetByKeyAsEnum(MainConfigKey.ExportDirectory).Value);
            // One message per bad value, each followed by a line break.
            Assert.Equal("Export directory is invalid." + Environment.NewLine + "Job change polling interval is invalid. Must be > 0." + Environment.NewLine, result);
        }

        #endregion

        #region logs

        [Fact]
        public void LogWriter_WritesResultAndEventLogsAndTellsTheUserInterface()
        {
            var jobCc = new DTO.JobCc(_cd);
            DTO.Job job = NewLinkedJob(jobCc, out DTO.Transformation upper, out _);
            BL.JobCc.Save(jobCc, true, false);
            var shown = new List<string>();
            var writer = new BL.LogWriter(LogMode.Database | LogMode.UserInterface | LogMode.WindowsEventLog);
            writer.OnMessage += (id, info, data, severity) => shown.Add(id + " " + info + " " + severity);

            writer.WriteMessage(upper.Id, "step done", "details", SeverityFlag.Information);
            writer.WriteMessage(0, "server note", "more", SeverityFlag.Warning);
            // Feedback goes only to the user interface and is not stored.
            writer.WriteMessage(upper.Id, "only shown", "", SeverityFlag.Feedback);

            // A step id writes to the result log; id 0 writes to the event log.
            Assert.Equal(new[] { upper.Id + " step done Information", "0 server note Warning", upper.Id + " only shown Feedback" }, shown);
            DTO.ResultLogWithParents result = Assert.Single(BL.ResultLog.GetAllWithParents());
            Assert.Equal(new[] { "Job 1", upper.TransformationName, "step done" }, new[] { result.JobName, result.TransformationName, result.Info });
            Assert.Equal((int)SeverityFlag.Information, result.Severity);
            DTO.EventLog eventLog = Assert.Single(BL.EventLog.GetAll());
            Assert.Equal(new[] { "server note", "more" }, new[] { eventLog.Info, eventLog.Data });

            // A second row shows that DeleteById removes only the row it names.
            writer.WriteMessage(0, "second note", "", SeverityFlag.Information);
            BL.EventLog.DeleteById(eventLog.Id);
            Assert.Equal("second note", Assert.Single(BL.EventLog.GetAll()).Info);
            BL.ResultLog.DeleteById(result.Id);
            Assert.Empty(BL.ResultLog.GetAllWithParents());
            writer.WriteMessage(upper.Id, "again", "", SeverityFlag.Warning);
            BL.ResultLog.DeleteAll();
            BL.EventLog.DeleteAll();
            Assert.Empty(BL.ResultLog.GetAllWithParents());
            Assert.Empty(BL.EventLog.GetAll());
        }

        #endregion

        #region cache cleaning and property defaults

        [Fact]
        public void CacheCleaner_RemovesExpiredCacheFilesAndOldExecutedItems()
        {
            // With this setting, files last accessed two hours ago are expired and files just
            // written are not.
            SetConfig(MainConfigKey.CacheExpiringTime, "60");
            string cache = Path.Combine(_folder, "cache");
            // Only cache files whose names start with "np$" are removed. The user's file stays
            // even when expired.
            string expired = Path.Combine(cache, "np$1A-" + Guid.NewGuid() + ".xml");
            string fresh = Path.Combine(cache, "np$1B-" + Guid.NewGuid() + ".xml");
            string expiredOther = Path.Combine(cache, "user-file.xml");
            foreach (string f in new[] { expired, fresh, expiredOther }) File.WriteAllText(f, "x");
            File.SetLastAccessTime(expired, DateTime.Now.AddHours(-2));
            File.SetLastAccessTime(expiredOther, DateTime.Now.AddHours(-2));
            // The download folder is emptied of every expired file; the user's own temp folders
            // (under LocalApplicationData) are pointed into the test folder.
            string internetCache = Directory.CreateDirectory(Path.Combine(_folder, "inet")).FullName;
            SetConfig(MainConfigKey.InternetCacheDirectory, internetCache);
            File.WriteAllText(Path.Combine(internetCache, "old.html"), "x");
            File.WriteAllText(Path.Combine(internetCache, "new.html"), "x");
            File.SetLastAccessTime(Path.Combine(internetCache, "old.html"), DateTime.Now.AddHours(-2));
            string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _folder);

            var jobCc = new DTO.JobCc(_cd);
            DTO.Job job = BL.JobCc.AddNewJob(jobCc, _cd);
            DTO.Transformation sendData = BL.Job.AddNewTransformation(job, BL.TransformationDef.GetByNameAsEnum(TransformationDefName.SendData), _cd, true);
            DTO.Filter selection = BL.Transformation.AddFilter(sendData, BL.FilterDef.GetByFilterDefNameAsEnum(FilterDefName.DataSelection), _cd);
            selection.GetPropertyByEnum(PropertyDefName.ExecutionMode).PropertyValue = "once";
            selection.GetPropertyByEnum(PropertyDefName.CacheMode).PropertyValue = "time";
            // Items 8 days old are past the 7-day interval; items 6 days old are not.
            selection.GetPropertyByEnum(PropertyDefName.ExpirationInterval).PropertyValue = "7";
            BL.Job.Save(job, true, false);
            DAL.ExecutedItem.Insert(new DTO.ExecutedItem { TransformationId = sendData.Id, UniqueId = "old", ExecutionDateTime = DateTime.UtcNow.AddDays(-8) });
            DAL.ExecutedItem.Insert(new DTO.ExecutedItem { TransformationId = sendData.Id, UniqueId = "recent", ExecutionDateTime = DateTime.UtcNow.AddDays(-6) });

            // What the hourly timer runs.
            using (var cleaner = new BL.CacheCleaner())
            {
                try
                {
                    // Calls the private timer handler directly with null sender and arguments;
                    // renaming it breaks this call.
                    typeof(BL.CacheCleaner).GetMethod("PollingTimerElapsed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cleaner, new object[] { null, null });
                }
                finally
                {
                    // The variable is process-wide, so it is put back even when the handler
                    // throws.
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
                }
            }

            Assert.False(File.Exists(expired));
            Assert.True(File.Exists(fresh));
            Assert.True(File.Exists(expiredOther));
            Assert.Equal(new[] { "new.html" }, Directory.GetFiles(internetCache).Select(Path.GetFileName));
            Assert.Equal(new[] { "recent" }, DAL.ExecutedItem.GetByTransformationId(sendData.Id));
        }

        [Fact]
        public void PropertyDefaults_AreStoredOnFirstUse_AndResetToTheBuiltInValues()
        {
            Assert.Equal(new[] { "CropX", "CropY", "Width", "Height" }, BL.PropertyDef.GetByFilterDefName("Crop").Select(p => p.PropertyDefName));
            Assert.Equal(new[] { "Border", "Crop", "Resize" }, BL.TfFilter.GetByTransformationDefName("PictureToPicture").Select(t => t.FilterDefName).Intersect(new[] { "Border", "Crop", "Resize" }).OrderBy(n => n));
            Assert.Equal("Crop", BL.FilterDef.GetByFilterDefNameAsEnum(FilterDefName.Crop).Label);
            Assert.Equal("Channel to channel", BL.TransformationDef.GetByNameAsEnum(TransformationDefName.ChnToChannel).Label);

            // The earlier reads are the first use; after them the built-in default for Crop's
            // Width, 320, is found stored.
            DTO.PropertyDefault stored = DAL.PropertyDefault.GetByKeys("Crop", "Width", DAL.DataBaseSupport.CreateDbContext());
            Assert.Equal("320", stored.DefaultValue);
            stored.DefaultValue = "640";
            DAL.PropertyDefault.Save(stored);
            // Without the reset, the cached list would still give 320.
            DAL.PropertyDef.ResetList();
            Assert.Equal("640", BL.PropertyDef.GetByDefNames("Crop", "Width").DefaultValue);

            // Reset deletes the stored defaults, so the built-in value applies again.
            BL.PropertyDefault.Reset();
            Assert.Null(DAL.PropertyDefault.GetByKeys("Crop", "Width", DAL.DataBaseSupport.CreateDbContext()));
            DAL.PropertyDef.ResetList();
            Assert.Equal("320", BL.PropertyDef.GetByDefNames("Crop", "Width").DefaultValue);
        }

        #endregion

        #region usage report

        [Fact]
        public void ConsumptionChecker_PostsTheEncryptedUsageRecord()
        {
            // Two jobs stored, which the record must count.
            BL.JobCc.Save(new DTO.JobCc(_cd) { Jobs = { new DTO.Job { JobName = "a" }, new DTO.Job { JobName = "b" } } }, false, false);
            var license = new License { Client = "Test client", LicenseKey = "ABCDE-FGHIJ-KLMNO-PQRST-UVWXY-Z0123-45678", ExpirationDate = new DateTime(2030, 6, 30) };
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/usage/");
                listener.Start();
                // Listening starts before the checker exists, because the checker posts without
                // being called.
                var received = listener.GetContextAsync();
                var checker = new BL.ConsumptionChecker(license, "http://127.0.0.1:" + port + "/usage/");
                try
                {
                    Assert.True(received.Wait(20000), "nothing arrived");
                    HttpListenerContext context = received.Result;
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    context.Response.Close();
                    Assert.Equal("POST", context.Request.HttpMethod);
                    Assert.Equal("application/json", context.Request.ContentType);

                    // Decrypt is private and called through reflection. Its text can end in '\0'
                    // padding, which is trimmed before parsing.
                    string json = ((string)typeof(BL.ConsumptionChecker).GetMethod("Decrypt", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(checker, new object[] { body })).TrimEnd('\0');
                    var record = Newtonsoft.Json.Linq.JObject.Parse(json);
                    Assert.Equal("Test client", (string)record["companyname"]);
                    Assert.Equal(license.LicenseKey, (string)record["licensecode"]);
                    // The date is compared in DateTime.ToString's current-culture form.
                    Assert.Equal(new DateTime(2030, 6, 30).ToString(), (string)record["expirationdate"]);
                    Assert.Equal("mediaserver", (string)record["application"]);
                    Assert.Equal(Environment.MachineName, (string)record["servername"]);
                    Assert.Equal(2, (int)record["numberofjobs"]);
                    Assert.NotNull(record["version"]);
                }
                finally
                {
                    checker.Dispose();
                }
            }
        }

        #endregion
    }
}
