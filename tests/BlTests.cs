using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using Xunit;

namespace Cylerio.Tests
{
    /// <summary>
    /// The media server's start, its external interface, a FileCopy run and the status query,
    /// each on a database of its own.
    /// </summary>
    [Collection("DataBaseSupport.DbInfo")]
    public class BlTests : IDisposable
    {
        /// <summary>
        /// Each test gets a new class instance, so each test has its own folder. Dispose removes it
        /// together with its contents.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "bltests-" + Guid.NewGuid().ToString("N"));

        public BlTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }


        #region server start

        [Fact]
        public void ServerStart_WritesTheHeartbeatAndStopsAtTheLicenceCheck()
        {
            string connectionString = TestDatabase.CreateMediaServer();
            var externalInterface = new RensaLin.ExternalInterface();
            externalInterface.Initialize("MySql", connectionString);
            Assert.Contains("<Error>MediaServer is not running</Error>", externalInterface.IsMediaServerRunning());

            ServerRun run = RunServer(connectionString);

            Assert.NotEqual(0, run.ExitCode);
            Assert.Contains("Database: Ok", run.Output);
            Assert.DoesNotContain("Error reading MainConfiguration", run.Output);
            Assert.Contains("The server stopped: This application needs a valid license key.", run.Error);
            // The reply now depends on the heartbeat the server wrote, so it reads OK although the
            // process has already stopped.
            Assert.Contains("<Result>OK</Result>", externalInterface.IsMediaServerRunning());
        }

        [Fact]
        public void ServerStart_OnAMissingDatabase_StopsWithTheDbInfoReason()
        {
            // The random suffix gives a database name that does not exist on the server.
            string connectionString = TestDatabase.ServerConnectionString + "Database=missing" + Guid.NewGuid().ToString("N").Substring(0, 8) + ";";

            ServerRun run = RunServer(connectionString);

            Assert.NotEqual(0, run.ExitCode);
            Assert.Contains("The database cannot be used: Unable to open database", run.Error);
            Assert.DoesNotContain("Scheduler starting", run.Output);
        }

        private class ServerRun
        {
            public int ExitCode;
            public string Output;
            public string Error;
        }

        /// <summary>
        /// Runs a copy of the built server with the connection string in its config, as a user
        /// starts it: MONO_IOMAP=all mono DorvaDor.exe.
        /// </summary>
        private ServerRun RunServer(string connectionString)
        {
            string serverFolder = Path.Combine(_folder, "server");
            // The server runs from a copy, so editing its config never touches the build output.
            CopyFolder(ServerBuildFolder(), serverFolder);
            string configFile = Path.Combine(serverFolder, "DorvaDor.exe.config");
            var config = new XmlDocument();
            config.Load(configFile);
            ((XmlElement)config.SelectSingleNode("/configuration/connectionStrings/add[@name='MySql']")).SetAttribute("connectionString", connectionString);
            config.Save(configFile);

            var startInfo = new ProcessStartInfo("mono", "DorvaDor.exe")
            {
                WorkingDirectory = serverFolder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // The same environment the server gets when a user starts it.
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(startInfo))
            {
                // Both streams are read asynchronously before the wait starts. If the child fills
                // one pipe's buffer while nobody reads it, it blocks, and the wait would run into
                // the timeout.
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEndAsync();
                // 120000 ms is two minutes. A server that is still up by then is killed so the
                // test run does not hang.
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                    Assert.True(false, "the server did not stop");
                }
                // The exit code and the two read tasks are only taken after the process has ended,
                // so both texts are complete.
                return new ServerRun { ExitCode = process.ExitCode, Output = output.Result, Error = error.Result };
            }
        }

        /// <summary>
        /// 002_BL/Server/bin/&lt;configuration&gt;/net48, the configuration being the tests' own.
        /// </summary>
        private static string ServerBuildFolder()
        {
            // BaseDirectory ends in a separator, which is trimmed so that Parent is the
            // configuration folder and Name is the framework folder, for example bin/Debug/net48.
            var testFolder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            string configuration = testFolder.Parent.Name;
            DirectoryInfo root = testFolder;
            // The walk goes up until it finds Cylerio.sln, so the tests must run from a folder
            // below the solution.
            while (!File.Exists(Path.Combine(root.FullName, "Cylerio.sln")))
                root = root.Parent;
            return Path.Combine(root.FullName, "002_BL", "Server", "bin", configuration, testFolder.Name);
        }

        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string folder in Directory.GetDirectories(from))
                CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
        }

        #endregion

        #region external interface

        [Fact]
        public void ExternalInterface_StoresChangesAndDeletesAnExportedJob()
        {
            string connectionString = TestDatabase.CreateMediaServer();
            var externalInterface = new RensaLin.ExternalInterface();
            Assert.Equal("<XML><Initialize /><Result>OK</Result></XML>", externalInterface.Initialize("MySql", connectionString));
            DTO.Job job = NewFileCopyJob("Exported job");
            string exportFile = Path.Combine(_folder, "job.xml");
            BL.Job.Export(job, exportFile);

            string reply = externalInterface.UpdateJob(File.ReadAllText(exportFile));

            Assert.Contains("<Result>OK</Result>", reply);
            int jobId = int.Parse(ReplyValue(reply, "/XML/UpdateJob/JobIds/JobId"));
            Assert.Equal("Exported job", BL.Job.GetById(jobId, 0).JobName);

            // The outside program changes the job: the same file with the job's id and a new name.
            var changed = new XmlDocument();
            changed.Load(exportFile);
            // The job's own id in the file makes UpdateJob change that job instead of adding a new
            // one. The same returned id and the single job below show this.
            changed.SelectSingleNode("/ExportData/Jobs/Job/Id").InnerText = jobId.ToString();
            changed.SelectSingleNode("/ExportData/Jobs/Job/JobName").InnerText = "Changed job";
            reply = externalInterface.UpdateJob(changed.OuterXml);

            Assert.Equal(jobId.ToString(), ReplyValue(reply, "/XML/UpdateJob/JobIds/JobId"));
            List<DTO.Job> jobs = BL.Job.GetAll(int.MaxValue);
            Assert.Equal("Changed job", jobs.Single().JobName);
            // The change must replace the transformation, not append a second one.
            Assert.Single(jobs.Single().Transformations);

            Assert.Equal("<XML><DeleteJob /><Result>OK</Result></XML>", externalInterface.DeleteJob(jobId));
            Assert.Empty(BL.Job.GetAll(0));
        }

        [Fact]
        public void ExternalInterface_AnswersBadInputWithNok()
        {
            var externalInterface = new RensaLin.ExternalInterface();

            // The type is checked before the connection, so a valid database still gives NOK.
            string reply = externalInterface.Initialize("Oracle", TestDatabase.CreateMediaServer());
            Assert.Contains("<Error>Unknown database type [Oracle]</Error>", reply);
            Assert.Contains("<Result>NOK</Result>", reply);

            // The XML is cut off. It must be answered with an error list and no job ids.
            reply = externalInterface.UpdateJob("<ExportData><Jobs>");
            Assert.Contains("<ErrorList><Error>", reply);
            Assert.Contains("<Result>NOK</Result>", reply);
            Assert.DoesNotContain("<JobIds>", reply);
        }

        private static string ReplyValue(string reply, string xpath)
        {
            var document = new XmlDocument();
            document.LoadXml(reply);
            return document.SelectSingleNode(xpath).InnerText;
        }

        #endregion

        #region FileCopy and the status query

        [Fact]
        public void FileCopy_CopiesTheSourceAndSkipsAnExistingTarget()
        {
            TestDatabase.CreateMediaServer();
            string source = Path.Combine(_folder, "in.txt");
            File.WriteAllText(source, "first");
            DTO.Job job = NewFileCopyJob("Copy job");
            job.Transformations[0].Sources[0].SourcePath = source;
            BL.Job.Save(job, true, false);
            job = BL.Job.GetById(job.Id, int.MaxValue);
            DTO.Transformation fileCopy = job.Transformations.Single();
            var messages = new List<string>();
            var processor = new BL.TransformationProcessor(job, fileCopy);
            processor.OnResultready += (id, info, data, severity) => messages.Add(info);

            processor.StartExecute(CancellationToken.None);

            string target = Path.Combine(_folder, "out", "copy.txt");
            Assert.Equal("first", File.ReadAllText(target));
            Assert.Equal(DTO.Enums.TfStatus.Ready, fileCopy.StatusAsEnum);
            Assert.StartsWith("Successfully executed", fileCopy.StatusInfo);
            Assert.Contains("Ended: Transformation 1", messages);

            // Within the polling interval the run does not overwrite the target.
            File.WriteAllText(source, "second");
            // The first run set LastExecuted, and the second run comes within the hour, so it is
            // skipped.
            processor.StartExecute(CancellationToken.None);

            Assert.Equal("first", File.ReadAllText(target));
            Assert.Equal(DTO.Enums.TfStatus.Skipped, fileCopy.StatusAsEnum);

            // A source that is gone ends the run in error with the reason, not in an exception.
            File.Delete(source);
            // Clearing LastExecuted lets the next run go ahead despite the polling interval.
            fileCopy.LastExecuted = null;
            processor.StartExecute(CancellationToken.None);

            Assert.Equal(DTO.Enums.TfStatus.EndedExceptionally, fileCopy.StatusAsEnum);
            Assert.Equal("Source not found.", fileCopy.StatusInfo);
        }

        [Fact]
        public void JobGetStatusInfo_AnswersFromThePriorityList()
        {
            TestDatabase.CreateMediaServer();
            DTO.Job job = NewFileCopyJob("Status job");
            job.Id = 7;
            DTO.Transformation tf = job.Transformations[0];
            tf.StatusAsEnum = DTO.Enums.TfStatus.Running;
            // The '|' and '^' here are reserved characters. The reply must carry them as '_',
            // giving "Running_since_now".
            tf.StatusInfo = "Running|since^now";
            FillPriorityList(job, tf);
            try
            {
                var scheduler = new BL.Scheduler();

                Assert.Equal(tf.Id + "|" + tf.Status + "|Running_since_now", scheduler.JobGetStatusInfo(7));
                // An id with no priority item is answered with an empty string, not an error.
                Assert.Equal("", scheduler.JobGetStatusInfo(8));
            }
            finally
            {
                // _priorityList is static. It is reset so that no later test in the process sees
                // this item.
                typeof(BL.Scheduler).GetField("_priorityList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
        }

        [Fact]
        public void JobChange_ReplacesAnItemThatNeverStarted()
        {
            TestDatabase.CreateMediaServer();
            DTO.Job job = NewFileCopyJob("Changed job");
            BL.Job.Save(job, true, false);
            FillPriorityList(job, job.Transformations[0]);
            FieldInfo priorityList = typeof(BL.Scheduler).GetField("_priorityList", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                typeof(BL.Scheduler).GetMethod("UpdatePriorityList", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(new BL.Scheduler(BL.Enums.LogMode.Database), new object[] { CancellationToken.None, 0 });

                // The job was saved but never started, so the update swaps its item instead of
                // adding one. The list must still hold exactly one.
                Assert.Single((IList)priorityList.GetValue(null));
            }
            finally
            {
                priorityList.SetValue(null, null);
            }
        }

        /// <summary>
        /// What the scheduler loop does past the licence check: one priority item per root
        /// transformation.
        /// </summary>
        private static void FillPriorityList(DTO.Job job, DTO.Transformation tf)
        {
            Type itemType = typeof(BL.Scheduler).Assembly.GetType("BL.PriorityItem");
            // PriorityItem's constructor is non-public, so it can only be reached through
            // reflection with these binding flags.
            object item = Activator.CreateInstance(itemType, BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { job, tf, (DateTime?)DateTime.Now, false, false }, null);
            // The field needs a List of the internal item type, so the list is built with
            // MakeGenericType.
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
            list.Add(item);
            typeof(BL.Scheduler).GetField("_priorityList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, list);
        }

        #endregion

        /// <summary>
        /// A job made with BL.Job's calls: one FileCopy transformation to out/copy.txt, hourly.
        /// </summary>
        private DTO.Job NewFileCopyJob(string name)
        {
            var job = new DTO.Job
            {
                JobName = name,
                Enabled = true,
                DefaultDestinationDirectory = Path.Combine(_folder, "out"),
                Transformations = new List<DTO.Transformation>()
            };
            DTO.Transformation tf = BL.Job.AddNewTransformation(job, BL.TransformationDef.GetByNameAsEnum(DTO.Enums.TransformationDefName.FileCopy), job.DataChangedDetector, true);
            tf.FileName = "copy.txt";
            // Only the time of day, 1:00:00, is read as the interval here, which makes the job
            // hourly.
            tf.PollingInterval = new DateTime(2000, 1, 1, 1, 0, 0);
            tf.Sources[0].SourcePath = Path.Combine(_folder, "in.txt");
            return job;
        }
    }
}
