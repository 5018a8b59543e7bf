/*
 * Runs transformations on a timer, either for one given job or, in service mode, for all enabled
 * jobs, and lets another process read their status over a named pipe. LaunchScheduler builds a
 * static priority list of root transformations. Every 200 ms it starts the first item whose start
 * time has passed on a long-running task. That task runs the item's prerequisites through
 * RunTfAndRequiredTfs, then the item itself, and then RePlacePrioItem reschedules it by its
 * polling interval. In service mode the loop also polls a job change counter, and
 * UpdatePriorityList swaps out items of changed or deleted jobs. The list is shared by the loop,
 * the tasks and JobGetStatusInfo, and code that changes it locks the list object itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

using DTO;
using DTO.Enums;
using BL.Enums;
using Cylerio.CommonLibrary.Extensions;
using Cylerio.CommonLibrary.Licensing;

namespace BL
{
	/// <summary>
	/// Scheduler class
	/// </summary>
	[ComVisible(false)]
	public class Scheduler : IJobGetStatusInfo
	{
		public readonly LogWriter LogWriter;
		/// <summary>
		/// Static, so the instance the service host creates for each pipe call reads the same list
		/// as the running scheduler. RePlacePrioItem keeps it ordered by StartTime, and the list
		/// object itself serves as the lock.
		/// </summary>
		private static List<PriorityItem> _priorityList;
		/// <summary>
		/// Null in service mode; set only by the single-job constructor, and the loop tests it to
		/// choose between the two modes.
		/// </summary>
		private readonly DTO.Job _dtoJob;
		/// <summary>
		/// Time of the last read of the job change counter; the next read waits
		/// _jobChangePollingIntervalSec seconds past it.
		/// </summary>
		private DateTime _lastJobChangeCheck;
		private readonly int _jobChangePollingIntervalSec;
		/// <summary>
		/// Change counter value the current list was built from; jobs whose ChangeCount is higher
		/// than this are treated as changed.
		/// </summary>
		private int _lastJobChangeCount;

		#region Scheduler Singleton Pipe Communication with ScheduledTask.Status Monitor

		/// <summary>
		/// this is used by the adhoc GUI (Single) process to check the status of this Scheduler Server process for a given Job
		/// </summary>
		/// <param name="jobId"></param>
		/// <returns></returns>
		public string JobGetStatusInfo(int jobId)
		{
			// Returns records shaped "id|status|info" joined by '^', for example "7|Running|a_b"
			// for a transformation 7 whose info is "a|b". Both separators are replaced with '_'
			// inside the info so the reader can split on them. An unknown job, an empty list or a
			// job without transformations gives "".
			string sInfo;
			try
			{
				if (_priorityList == null || _priorityList.Count == 0)
				{
					sInfo = "";
				}
				else
				{
					PriorityItem p = _priorityList.FirstOrDefault(pp => pp.Job.Id == jobId);
					if (p == null)
					{
						sInfo = "";
					}
					else
					{
						DTO.Job j = p.Job;
						if (j == null || j.Transformations == null || j.Transformations.Count == 0)
						{
							sInfo = "";
						}
						else
						{
							var sb = new StringBuilder();
							foreach (DTO.Transformation t in j.Transformations)
							{
								// The length is checked before each append, so the text can end
								// slightly past 64000 characters; later transformations are then
								// left out.
								if (sb.Length > 64000)
								{
									break;
								}
								sb.Append(t.Id).Append("|");
								sb.Append(t.Status ?? "").Append("|");
								sb.Append((t.StatusInfo ?? "").Replace('|', '_').Replace('^', '_').CutOff(1024)).Append("^");
							}
							// Removes the separator after the last record.
							sInfo = sb.ToString().TrimEnd('^');
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are sent back as the reply text, so the pipe caller gets a message
				// instead of a fault.
				sInfo = "Exception reading jobstatus: " + ex.Message;
			}
			return sInfo;
		}

		#endregion

		/// <summary>
		/// Parameterless constructor used when the service host creates instances of Scheduler to
		/// answer pipe calls; it leaves every field unset.
		/// </summary>
		public Scheduler()
		{
		}

		/// <summary>
		/// Service-mode constructor: with no job given, _dtoJob stays null and the loop loads all
		/// enabled jobs and watches the change counter.
		/// </summary>
		public Scheduler(BL.Enums.LogMode logmode)
		{
			LogWriter = new LogWriter(logmode);
			_jobChangePollingIntervalSec = MainConfiguration.GetByKeyAsEnum(MainConfigKey.JobChangePollingInterval).GetInt32Value;
			_lastJobChangeCount = MainConfiguration.GetByKeyAsEnum(MainConfigKey.JobChangeCount).GetInt32Value;
		}

		/// <summary>
		/// Single-job constructor: clears the shared list and resets every transformation of the
		/// job to Idle before anything is scheduled.
		/// </summary>
		public Scheduler(BL.Enums.LogMode logmode, DTO.Job dtoJob)
		{
			_priorityList = null;
			LogWriter = new LogWriter(logmode);
			_dtoJob = dtoJob;
			// The job object is locked here and wherever its transformation list is walked,
			// because scheduled tasks and status readers reach the same instance.
			lock (_dtoJob)
			{
				//ResetStatus op alle transformaties van deze job.
				_dtoJob.Transformations.ForEach(tf =>
				{
					tf.LastExecuted = null;
					tf.StatusAsEnum = TfStatus.Idle;
					tf.StatusInfo = "Waiting to be scheduled.";
				});
			}
		}

		public void LaunchScheduler(CancellationToken schedulerCallerToken, bool remote)
		{
			// A failed license check stops the scheduler before any list or pipe is created.
			if (!License.RunTimeCheck())
			{
				throw new ApplicationException("License invalid");
			}
			LogWriter.WriteMessage(0, "Scheduler started", "", SeverityFlag.Information);

			// The list must exist before the loop locks on it and before the pipe endpoint can
			// answer status calls.
			InitPriorityList();

			using (new CacheCleaner())
			{
				ServiceHost webServiceHost;
				// The remote flag only chooses which of the two pipe base addresses is hosted; the
				// endpoint below is added relative to it.
				if (remote)
				{
					webServiceHost = new ServiceHost(typeof(Scheduler), //serviceType
					                                 new Uri[] { new Uri("net.pipe://localhost/cylerio/DorvaDor") });
				}
				else
				{
					webServiceHost = new ServiceHost(typeof(Scheduler), //serviceType
					                                 new Uri[] { new Uri("net.pipe://localhost/cylerio/ZalneTia") });
				}
				using (webServiceHost)
				{
					// The endpoint is only added and opened on a freshly created host; otherwise
					// the scheduler still runs, but status requests are not served.
					if (webServiceHost.State == CommunicationState.Created)
					{
						webServiceHost.AddServiceEndpoint(typeof(IJobGetStatusInfo), // contractType
						                                  new NetNamedPipeBinding(), //binding NetNamedPipeBinding is a predefined binding | system.serviceModel.Bindings
						                                  "PipeJobGetStatusInfo"); //endpointAddress
						webServiceHost.Open();
					}
					else
					{
						LogWriter.WriteMessage(0, "Unable to communicate with scheduler. Status info cannot be updated", "", SeverityFlag.Warning);
					}

					var bFirstLoop = true;
					// WaitOne(200) returns true once the token is cancelled, so the loop ends
					// within about 200 ms of cancellation and otherwise runs every 200 ms.
					while (!schedulerCallerToken.WaitHandle.WaitOne(200))
					{
						try
						{
							// bFirstLoop is set to false only by the catch block below, so the
							// list is rebuilt from scratch on the pass after an exception.
							if (!bFirstLoop)
							{
								InitPriorityList();
								bFirstLoop = true;
							}
							PriorityItem prioItem;
							lock (_priorityList)
							{
								// Because the list is sorted by StartTime, the first match is the
								// due item with the earliest start. IsRunning is set inside the
								// same lock so a later pass cannot start the item a second time.
								prioItem = _priorityList.FirstOrDefault(p => !p.IsRunning && !p.ToBeRemoved && p.StartTime.HasValue && p.StartTime.Value.CompareTo(DateTime.Now) < 0);
								if (prioItem != null)
								{
									prioItem.IsRunning = true;
								}
							}
							if (prioItem != null)
							{
								//prioitem wordt op false gezet na het beëindigen van de lopende transformatie en afvoeren in RePlacePrioItem.
								if (prioItem.Task != null && !(prioItem.Task.IsCompleted))
								{
									throw new MyFatalException();
								}
								prioItem.Task = Task.Factory.StartNew(() =>
								{
									try
									{
										// By setting the parameter to schedulerCallerToken the code will abort if the application will be shut down.
										CancellationToken runAndRerunToken = schedulerCallerToken;
										// Twitter transformations run on the item's own token
										// source, so UpdatePriorityList and WaitForPriorityList
										// can stop just that item; all others stop only with the
										// whole scheduler.
										if (prioItem.Transformation.TransformationDef.TransformationDefNameAsEnum == TransformationDefName.TwitterToDatabase)
										{
											// If the transformation is a twitter crawler the process uses a linked token which makes it possible to only abort the running twitter transformation.
											runAndRerunToken = prioItem.CancellationTokenSource.Token;
										}
										RunTfAndRequiredTfs(prioItem.Job, prioItem.Transformation, runAndRerunToken);
									}
									catch (OperationCanceledException)
									{
										//cancellation signaled: no further logging necessary
									}
									catch (Exception ex)
									{
										LogWriter.WriteMessage(prioItem.Transformation.Id,
										                       ex.Message,
										                       Common.ExceptionToString(ex),
										                       SeverityFlag.FatalOnTransformationLevel);
									}
									// Reached after success, cancellation or a logged error alike,
									// so the item is always rescheduled or dropped once its run
									// ends.
									RePlacePrioItem(prioItem);
								}, //action
								                              schedulerCallerToken, //cancellationToken
								                              TaskCreationOptions.LongRunning | TaskCreationOptions.AttachedToParent, //creationOptions
								                              TaskScheduler.Default); //scheduler
							}
							if (_dtoJob == null) //only for scheduler server (Service) 
							{
								// Example: with a 30-second interval and a last check at 10:00:00,
								// the counter is not read again until after 10:00:30.
								if (_lastJobChangeCheck.AddSeconds(_jobChangePollingIntervalSec) >= DateTime.Now)
								{
									continue;
								}
								_lastJobChangeCheck = DateTime.Now;
								int lastJobChangeCount = MainConfiguration.GetByKeyAsEnum(MainConfigKey.JobChangeCount).GetInt32Value;
								if (_lastJobChangeCount == lastJobChangeCount)
								{
									continue;
								}
								// The old count is passed so UpdatePriorityList can pick the jobs
								// changed since then; the new count is stored only after the
								// update succeeds.
								UpdatePriorityList(schedulerCallerToken, _lastJobChangeCount);
								_lastJobChangeCount = lastJobChangeCount;
							}
						}
						catch (Exception ex)
						{
							LogWriter.WriteMessage(0, ex.Message, Common.ExceptionToString(ex), SeverityFlag.FatalOnApplicationLevel);
							// When the failure came with cancellation, the loop ends instead of
							// rebuilding the list.
							if (schedulerCallerToken.IsCancellationRequested)
							{
								//can be situation: scheduler window has been closed
								break;
							}
							LogWriter.WriteMessage(0, "Scheduler will be initialized and restarted", "", SeverityFlag.FatalOnApplicationLevel);
							bFirstLoop = false; //InitPriorityList
						}
					}
					LogWriter.WriteMessage(0, "Scheduler stopped", "", SeverityFlag.Information);
					// Runs after the loop ends, while the host and cache cleaner are still in
					// scope, so running transformations get time to finish first.
					WaitForPriorityList();
					Thread.Sleep(1500);
				}
			}
		}
        
		/// <summary>
		/// Waits for running tasks to end, then cancels those that don't, and waits again. The wait
		/// is the largest estimate of the running items, and at least 5 seconds.
		/// </summary>
		private void WaitForPriorityList()
		{
			var iMaxWaittime = 5;
			lock(_priorityList)
			{
				foreach (PriorityItem p in _priorityList.Where(p => p.Task != null && !p.Task.IsCompleted))
				{
					var x = Transformation.EstimateWaitTimeSec(p.Transformation);
					// An estimate of -1 cancels the item at once and counts as 45 seconds; for
					// example, estimates of 10 and -1 give a 45-second wait.
					if (x == -1)
					{
						try
						{
							if (!p.CancellationTokenSource.IsCancellationRequested)
							{
								p.CancellationTokenSource.Cancel();
							}
						}
						catch (ObjectDisposedException)
						{
						}
						x = 45;
					}
					iMaxWaittime = Math.Max(iMaxWaittime, x);
				}
			}
			if (!_priorityList.Exists(p => p.Task != null && !p.Task.IsCompleted))
			{
				return;
			}
			try
			{
				Task[] ts = Array.ConvertAll(_priorityList.FindAll(p => p.Task != null && !p.Task.IsCompleted).ToArray(),
					e => e.Task);
				// now let's wait for the tasks to complete:
				if (!Task.WaitAll(ts, iMaxWaittime * 1000))
				{
					//not all tasks ended nicely, we try to cancel them
					lock(_priorityList)
					{
						foreach (PriorityItem p in _priorityList.Where(p => p.Task != null && !p.Task.IsCompleted))
						{
							try
							{
								if (p.CancellationTokenSource != null && !p.CancellationTokenSource.IsCancellationRequested)
								{
									p.CancellationTokenSource.Cancel();
								}
							}
							catch (ObjectDisposedException)
							{
							}
						}
						// The second wait releases the list lock, because finishing tasks call
						// RePlacePrioItem, which must lock the list before they can end.
						if (!WaitAllOutsideLock(_priorityList, ts.Where(t => t != null && !t.IsCompleted).ToArray(), iMaxWaittime * 1000))
						{
							// This exception is caught by the catch (Exception) below and only
							// logged, so shutdown goes on.
							throw new ApplicationException("Unable to end one or more running tasks in the scheduler." + Environment.NewLine
								+ "If you see this message more often you should restart the application and review any transformations that might cause problems.");
						}
					}
				}
			}
			catch (ObjectDisposedException)
			{
			}
			catch (OperationCanceledException)
			{
				//cancellation signaled: no further logging necessary
			}
			catch (AggregateException aex)
			{
				(aex.Flatten()).Handle(ae =>
				{
					if (ae is OperationCanceledException)
					{
						//cancellation signaled: no further logging necessary
						return true;
					}
					// A fatal exception from a task, such as a duplicate start, is also handed to
					// its own handler with a Windows event log writer before the usual log entry.
					if (ae is MyFatalException)
						MyFatalException.HandleFatal(ae as MyFatalException, new LogWriter(BL.Enums.LogMode.WindowsEventLog));
					LogWriter.WriteMessage(0, ae.Message, ae.ToString(), SeverityFlag.FatalOnTransformationLevel);
					return true;  // returning true means error is handled
				});
			}
			catch (Exception ex)
			{
				LogWriter.WriteMessage(0, ex.Message, ex.ToString(), SeverityFlag.FatalOnJobLevel);
			}
		}

		private void InitPriorityList()
		{
			// Replaces the shared list with a new object and locks that new object; a rebuild
			// therefore drops every item still running or queued.
			_priorityList = new List<PriorityItem>();
			lock (_priorityList)
			{
				if (_dtoJob != null)
				{
					lock (_dtoJob)
					{
						// Only root transformations, those with no DependentTransformationId or 0,
						// are scheduled; the others run only as prerequisites through
						// RunTfAndRequiredTfs.
						foreach (DTO.Transformation t in _dtoJob.Transformations.Where(t => t.DependentTransformationId.GetValueOrDefault(0) == 0))
						{
							_priorityList.Add(new PriorityItem(_dtoJob, t, DateTime.Now, false, false));
						}
					}
				}
				else
				{
					// The counter is read before the jobs are loaded, so a change made during
					// loading shows up as a newer count on the next poll.
					_lastJobChangeCount = MainConfiguration.GetByKeyAsEnum(MainConfigKey.JobChangeCount).GetInt32Value;
					AddJobsToPriorityList(Job.GetAllEnabled(Int32.MaxValue));
					_lastJobChangeCheck = DateTime.Now;
				}
			}
		}

		/// <summary>
		/// Updates the jobconfiguration in the priority(list
		/// Removed/disabled jobs will be removed from the priority list
		/// New/updated jobs will be inserted in the priority list
		/// </summary>
		/// <param name="token">the token that signals that we should stop</param>
		/// <param name="lastJobChangeCount">the previous jobChangeCount</param>
		private void UpdatePriorityList(CancellationToken token, int lastJobChangeCount)
		{
			if (token.IsCancellationRequested)
			{
				return;
			}
			LogWriter.WriteMessage(0, "> Retrieving updated jobconfiguration(s)", "", SeverityFlag.Information);
			LogWriter.WriteMessage(0, "> last changecount: " + lastJobChangeCount, "", SeverityFlag.DebugInfo);
			// Loads every job, enabled or not, so deleted jobs can be told apart from disabled
			// ones.
			List<DTO.Job> allJobs = Job.GetAll(0);
			lock (_priorityList)
			{
				foreach (PriorityItem prioItem in _priorityList)
				{
					// Marks an item when its job no longer exists or has a ChangeCount above the
					// previous count. Marked items are never picked again by the loop.
					if (!allJobs.Exists(allJob => allJob.Id == prioItem.Transformation.JobId) 
						|| allJobs.Exists(allJob => allJob.Id == prioItem.Transformation.JobId && allJob.ChangeCount > lastJobChangeCount))
					{
						LogWriter.WriteMessage(prioItem.Transformation.Id, "> removing transformation: " + prioItem.Transformation.TransformationName, "", SeverityFlag.DebugInfo);
						prioItem.ToBeRemoved = true;
					}
				}
				foreach (DTO.Job job in allJobs.Where(j => _priorityList.Exists(p => p.Transformation.JobId == j.Id && p.ToBeRemoved)))
				{
					LogWriter.WriteMessage(0, "> removing job: " + job.JobName, "", SeverityFlag.Information);
				}

				LogWriter.WriteMessage(0, "> waiting for ending transformations", "", SeverityFlag.DebugInfo);

				var tasks = new Queue<Task>();
				var maxPrioItemTimeWait = 5;
				foreach (PriorityItem p in _priorityList.Where(p => p.ToBeRemoved))
				{
					if (p.Task != null)
					{
						tasks.Enqueue(p.Task);
					}
					var iCount = Transformation.EstimateWaitTimeSec(p.Transformation);
					maxPrioItemTimeWait = Math.Max(maxPrioItemTimeWait, iCount);
					// Twitter items are cancelled through their own token and get at least 60
					// seconds to stop.
					if (p.Transformation.TransformationDef.TransformationDefNameAsEnum == TransformationDefName.TwitterToDatabase)
					{
						LogWriter.WriteMessage(p.Transformation.Id, "Canceling transformation " + p.Transformation.TransformationName, "", SeverityFlag.DebugInfo);
						try
						{
							p.CancellationTokenSource.Cancel();
						}
						catch (ObjectDisposedException)
						{
						}
						maxPrioItemTimeWait = Math.Max(maxPrioItemTimeWait, 60);
					}
					// For XmlToChn and XmlToXml transformations, the stored compiled XSLT of each
					// Xslt filter is removed by filter id.
					foreach (DTO.Transformation tfTemp in p.Job.Transformations)
					{
						if (tfTemp.TransformationDef.TransformationDefNameAsEnum == TransformationDefName.XmlToChn ||
						    tfTemp.TransformationDef.TransformationDefNameAsEnum == TransformationDefName.XmlToXml)
						{
							foreach (DTO.Filter xslFilter in tfTemp.Filters)
							{
								if (xslFilter.FilterDefNameAsEnum == FilterDefName.Xslt)
								{
									Filters.TextFilters.RemoveXslCompiledTransform(xslFilter.Id);
								}
							}
						}
					}
				}
				if (tasks.Count > 0)
				{
					try
					{
						// Waiting releases the list lock so that the finishing tasks can enter
						// RePlacePrioItem; the lock is taken again before the list is read.
						if (!WaitAllOutsideLock(_priorityList, tasks.ToArray(), maxPrioItemTimeWait * 1000))
						{
							foreach (PriorityItem p in _priorityList.Where(p => p.ToBeRemoved))
							{
								// After the first timeout, every marked item whose task is still
								// running is cancelled, then the same wait is repeated once.
								if (p.Task != null && !p.Task.IsCompleted && !p.CancellationTokenSource.IsCancellationRequested)
								{
									p.CancellationTokenSource.Cancel();
								}
							}
							// now let's give them some more time and wait for the tasks to complete:
							if (!WaitAllOutsideLock(_priorityList, tasks.ToArray(), maxPrioItemTimeWait * 1000))
							{
								// application moet afgesloten en connection releasen of transfo's ontkoppelen
								var sb = new StringBuilder();
								sb.AppendLine("One or more transformations could not be stopped normally while refreshing the prioritylist.");
								// betere info opleveren:
								foreach (PriorityItem p in _priorityList.Where(p => p.ToBeRemoved && p.Task != null && !p.Task.IsCompleted))
								{
									sb.AppendLine("> " + p.Transformation.TransformationName);
									sb.AppendLine("> Status: " + p.Task.Status);
									if (p.Task.Exception != null)
									{
										sb.AppendLine("> Exception: " + p.Task.Exception.Message);
										sb.AppendLine("> Base exception: " + p.Task.Exception.GetBaseException().Message);
									}
								}
								LogWriter.WriteMessage(0, sb.ToString(), "", SeverityFlag.FatalOnApplicationLevel);
								// Items that still won't stop end the update with a fatal
								// exception, which the catch below passes on unchanged.
								throw new MyFatalException("To release resources the application has to end.");
							}
						}
					}
					catch (AggregateException aex)
					{
						(aex.Flatten()).Handle(ae =>
						{
							if (ae is OperationCanceledException)
							{
								//cancellation signaled: no further logging necessary
								return true;
							}
							LogWriter.WriteMessage(0, ae.Message, ae.ToString(), SeverityFlag.FatalOnJobLevel);
							return true;  // returning true means error is handled
						});
					}
					catch(MyFatalException) 
					{
						//throw it to unwrap everything
						throw;
					}
					catch (Exception ex)
					{
						// Any other failure is wrapped as fatal; the main loop logs it and
						// rebuilds the list on its next pass.
						throw new MyFatalException("Internal error in Scheduler",ex);
					}
				}
				_priorityList.RemoveAll(prioItem => prioItem.ToBeRemoved);
				// Example with previous count 12: an enabled job at 13 is removed and re-added; a
				// job at 10 is left alone; a deleted job, or a disabled one at 14, is removed and
				// not re-added.
				allJobs.RemoveAll(job => !job.Enabled || !(job.ChangeCount > lastJobChangeCount));
				AddJobsToPriorityList(allJobs);
			}
			LogWriter.WriteMessage(0, "> ready", "", SeverityFlag.Information);
		}

		private void AddJobsToPriorityList(List<DTO.Job> jobsToAdd)
		{
			if (jobsToAdd.Count == 0)
			{
				LogWriter.WriteMessage(0, "> no jobs to add to the priority-list", "", SeverityFlag.Information);
				return;
			}
			jobsToAdd.ForEach(jobToAdd =>
			{
				// Each job may appear in the list only once, so a job already present is treated
				// as a fatal inconsistency.
				if (_priorityList.Exists(prioItem => prioItem.Transformation.JobId == jobToAdd.Id))
				{
					throw new MyFatalException();
				}
				// The job is read again by id, and the database copy, not the passed object, is
				// the one scheduled.
				DTO.Job job = DAL.Job.GetById(jobToAdd.Id, Int32.MaxValue);
				if (job == null || !job.Enabled)
				{
					LogWriter.WriteMessage(0, "> job not found or disabled in the database: " + jobToAdd.JobName, "", SeverityFlag.Information);
					return;
				}
				EmbeddedItem.DeleteByJobId(job.Id); //uit elk geval opruimen na een eventuele vorige crash
				foreach (DTO.Transformation t in job.Transformations.Where(t => t.DependentTransformationId.GetValueOrDefault(0) == 0))
				{
					_priorityList.Add(new PriorityItem(job, t, DateTime.Now, false, false));
				}
				LogWriter.WriteMessage(0, "> job added to scheduler: " + job.JobName, "", SeverityFlag.Information);
			});
		}

		/// <summary>
		/// removes or replaces a prioItem in the priority-list
		/// </summary>
		/// <param name="prioItem"></param>
		private void RePlacePrioItem(PriorityItem prioItem)
		{
			// A missing polling interval throws before the list is touched.
			if (prioItem.Transformation.PollingInterval == null)
			{
				throw new MyLocalException("No pollinginterval found in transformation " + prioItem.Transformation.TransformationName + ".");
			}
			// Only the hour, minute and second parts of the interval are added; a 01:30:00
			// interval starts the next run 1.5 hours from now.
			prioItem.StartTime = DateTime.Now.Add(new TimeSpan(prioItem.Transformation.PollingInterval.Value.Hour,
			                                                   prioItem.Transformation.PollingInterval.Value.Minute,
			                                                   prioItem.Transformation.PollingInterval.Value.Second));
			lock (_priorityList)
			{
				// Items marked by UpdatePriorityList are dropped here instead of being
				// rescheduled.
				if (prioItem.ToBeRemoved)
				{
					_priorityList.Remove(prioItem);
				}
				else if (_priorityList.Remove(prioItem))
				{
					// Inserts before the first item with an equal or later start, keeping the list
					// sorted; [10:00, 10:05, 10:20] with 10:05 inserts at index 1. Running to
					// Count inclusive appends the item when no later start exists.
					for (var i = 0; i <= _priorityList.Count; i++)
					{
						if (i < _priorityList.Count) 
						{
							if ((prioItem.StartTime <= _priorityList[i].StartTime))
							{
								_priorityList.Insert(i, prioItem);
								break;
							}
						}
						else
						{
							_priorityList.Add(prioItem);
							break;
						}
					}
					// Cleared only when the item was still in the list; an item missing after a
					// rebuild is neither re-added nor reset.
					prioItem.IsRunning = false;
				}
			}
		}

		/// <summary>
		/// The caller must hold the monitor on lockObject. It is released for the wait and taken
		/// again in finally, even when WaitAll throws.
		/// </summary>
		private static bool WaitAllOutsideLock(object lockObject, Task[] tasks, int millisecondsTimeout)
		{
			Monitor.Exit(lockObject);
			try
			{
				return Task.WaitAll(tasks, millisecondsTimeout);
			}
			finally
			{
				Monitor.Enter(lockObject);
			}
		}

		/// <summary>
		/// Runs every transformation whose DependentTransformationId equals tfRoot's id in
		/// parallel, each with its own prerequisites, and only then runs tfRoot. Example: if A and
		/// B depend on R and C depends on A, C runs before A, A and B run side by side, then R.
		/// </summary>
		private void RunTfAndRequiredTfs(DTO.Job dtoJob, DTO.Transformation tfRoot, CancellationToken tokenCaller)
		{
			// We check if the token is already about to be cancelled. If it is, we cancel our work.
			tokenCaller.ThrowIfCancellationRequested();
			try
			{
				using (var timeOutSource = new CancellationTokenSource())
				{
					// Prerequisites are cancelled either by the caller or by the timeout source,
					// while tfRoot later runs only on the caller's token, so a timeout never stops
					// the root.
					using (var linkedCtsRequiredTfs = CancellationTokenSource.CreateLinkedTokenSource(tokenCaller, timeOutSource.Token)) // Secondary linked token to cancel tasks already up an running after tfroot is completed.
					{
						tfRoot.StatusAsEnum = TfStatus.WaitingToStart;
						tfRoot.StatusInfo = "Waiting to start...";
						var tfTasks = new List<TfTask>();
						lock (dtoJob)
						{
							foreach (DTO.Transformation tfRequired in dtoJob.Transformations.Where(t => t.DependentTransformationId.Equals(tfRoot.Id)))
							{
								var taskRequired = new TfTask(() =>
								{
									RunTfAndRequiredTfs(dtoJob, tfRequired, linkedCtsRequiredTfs.Token);
								},
								                              linkedCtsRequiredTfs.Token,
								                              TaskCreationOptions.AttachedToParent)
								{
									Transformation = tfRequired
								};
								tfTasks.Add(taskRequired);
								taskRequired.Start();
								tfRoot.StatusInfo = "Waiting for dependent transformations...";
							}
						}
						// Waits a total of CalcTotalMaxWaittime seconds for the required
						// transformations (-1: without limit). When that time runs out, only the
						// timeout source is cancelled, which stops the required transformations but
						// not the caller.
						var iTotalMaxWaittime = Common.CalcTotalMaxWaittime(dtoJob, tfRoot);
						// The status is set, but the method goes on; prerequisite tasks started on
						// a cancelled token do not run.
						if (linkedCtsRequiredTfs.Token.IsCancellationRequested)
						{
							tfRoot.StatusAsEnum = TfStatus.Canceled;
							tfRoot.StatusInfo = "Canceled before execution started.";
						}
						if (tfTasks.Count > 0)
						{
							try
							{
								Task[] awaitee = tfTasks.ToArray();
								// WaitAll throws an AggregateException when a prerequisite failed;
								// the handlers below log it, and tfRoot still runs afterwards.
								if (!Task.WaitAll(awaitee, iTotalMaxWaittime == -1 ? Timeout.Infinite : iTotalMaxWaittime * 1000))
								{
									try
									{
										timeOutSource.Cancel();
									}
									catch (ObjectDisposedException)
									{
									}
									LogWriter.WriteMessage(tfRoot.Id,
									                       "Processing of the required transformations for [" + tfRoot.TransformationName +
									                       "] timed out. Processing is canceled and the main transformation will try to continue.",
									                       "",
									                       SeverityFlag.FatalOnTransformationLevel);

									//wait a minute for canceled processes:
									awaitee = tfTasks.ToArray();
									// Prerequisites still running after the extra minute get
									// status Unknown, and only these remain in tfTasks.
									if (!Task.WaitAll(awaitee, 60000))
									{
										string s = "Unable to stop one or more canceled transformations:";
										// tasks not ended nicely, fingers crossed.......
										lock (tfTasks)
										{
											foreach (TfTask tf in tfTasks)
											{
												if (!tf.IsCompleted)
												{
													tf.Transformation.StatusAsEnum = TfStatus.Unknown;
													tf.Transformation.StatusInfo = "Transformation could not be canceled.";
													s += Environment.NewLine + "> " + tf.Transformation.TransformationName;
												}
											}
											s += Environment.NewLine + "To prevent memory leaks the application must be restarted.";
											LogWriter.WriteMessage(tfRoot.Id, s, "", SeverityFlag.FatalOnApplicationLevel);
											tfTasks.RemoveAll(t => t.IsCompleted);
										}
									}
								}
							}
							catch (ObjectDisposedException)
							{
								//ok even if we cound not cancel it there is nothing unusual here
							}
							catch (OperationCanceledException)
							{
								//cancellation signaled: no further logging necessary
							}
							catch (AggregateException aex)
							{
								(aex.Flatten()).Handle(ae =>
								{
									if (ae is OperationCanceledException)
									{
										//cancellation signaled: no further logging necessary
										return true;
									}
									LogWriter.WriteMessage(tfRoot.Id, ae.Message, ae.ToString(), SeverityFlag.FatalOnTransformationLevel);
									return true;  // returning true means error is handled
								});
							}
							catch (Exception ex)
							{
								LogWriter.WriteMessage(0, ex.Message, ex.ToString(), SeverityFlag.FatalOnTransformationLevel);
							}
						}
						// Any task left unfinished here makes the run fatal, so tfRoot is not
						// started.
						tfTasks.RemoveAll(t => t.IsCompleted);
						//tfTasks now should only contains tasks that could not be canceled.
						if (tfTasks.Count > 0)
						{
							//let's kill this bad boy to prevent memory leaks:
							throw new MyFatalException();
						}
						// Now we can run tfRoot
						var tp = new TransformationProcessor(dtoJob, tfRoot);
						// Results reported by the processor are written through this scheduler's
						// log writer.
						tp.OnResultready += LogWriter.WriteMessage;
						tp.StartExecute(tokenCaller);
					}
				}
			}
			catch(ObjectDisposedException)
			{
			}
		}
	}
}
