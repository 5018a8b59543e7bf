/*
 * Runs one transformation of a job on a background task with a time limit, and reports progress
 * through the OnResultready event. StartExecute links the caller's token with a private timeout
 * source and starts ExecuteTf on that token. It then waits for the estimated time; if that runs
 * out, it cancels and waits 60 more seconds. ExecuteTf picks the processor from the definition
 * name. The shared DTO.Transformation carries the status and status text that both methods write
 * and the caller reads afterwards.
 */
namespace BL
{
	using Cylerio.CommonLibrary.Logging;
	using System;
	using System.Threading;
	using System.Threading.Tasks;

#pragma warning disable CS0618 // Typ eller medlem är inaktuell
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
#pragma warning restore CS0618 // Typ eller medlem är inaktuell
	public partial class TransformationProcessor
	{
		/// <summary>
		/// Written by ExecuteTf on the background task and by StartExecute on the calling thread;
		/// its StatusAsEnum and StatusInfo are the outcome the caller reads after StartExecute
		/// returns.
		/// </summary>
		private DTO.Transformation DtoTransformation { get; set; }
		private DTO.Job DtoJob { get; set; }

		/// <summary>
		/// Raised for start, end, timeout and error messages with the transformation id, a short
		/// text, a long text and a severity.
		/// </summary>
		public event Resultsender OnResultready;

		private void WriteResult(int id, string shortInfo, string longInfo, BL.Enums.SeverityFlag logFlags)
		{
			OnResultready?.Invoke(id, shortInfo, longInfo, logFlags);
		}

		public TransformationProcessor(DTO.Job job, DTO.Transformation transformation)	{
			this.DtoJob = job;
			this.DtoTransformation = transformation;
		}

		public void StartExecute(CancellationToken callerToken)
		{
			// A token that is already canceled ends the run here, without starting a task or
			// raising any event.
			if (callerToken.IsCancellationRequested)
			{
				DtoTransformation.StatusAsEnum = DTO.Enums.TfStatus.Canceled;
				DtoTransformation.StatusInfo = "Canceled before execution started.";
				return;
			}

			// Create a new CancellationTokenSource so that we can cancel this execution if it should take too long.
			using CancellationTokenSource transformationTimedOutCancellationTokenSource = new CancellationTokenSource();
			try
			{
				using CancellationTokenSource linkedTaskCts = CancellationTokenSource.CreateLinkedTokenSource(callerToken, transformationTimedOutCancellationTokenSource.Token);
				DtoTransformation.StatusAsEnum = DTO.Enums.TfStatus.Running;
				DtoTransformation.StatusInfo = "Running since " + DateTime.Now.ToString("G");

				WriteResult(DtoTransformation.Id, "Started: " + DtoTransformation.TransformationName, "", Enums.SeverityFlag.Information);

				// overwriteTarget is true when the transformation never ran, has no polling
				// interval, or its interval has elapsed; only the hour, minute and second of
				// PollingInterval count. Example: LastExecuted 10:00:00 plus an interval of
				// 00:15:00 gives 10:15:00, so the value is true at 10:20 and false at 10:05.
				Task prodTask = Task.Factory.StartNew(
					() => ExecuteTf(this.DtoJob, DtoTransformation, linkedTaskCts.Token,
						DtoTransformation.LastExecuted == null ||
						DtoTransformation.PollingInterval == null ||
						((DateTime)DtoTransformation.LastExecuted).Add(
							new TimeSpan(((DateTime)(DtoTransformation.PollingInterval)).Hour,
								((DateTime)(DtoTransformation.PollingInterval)).Minute,
								((DateTime)(DtoTransformation.PollingInterval)).Second)).CompareTo(DateTime.Now) <= 0),
						linkedTaskCts.Token,
						TaskCreationOptions.LongRunning | TaskCreationOptions.AttachedToParent,
						TaskScheduler.Default);

				int waitSec = Transformation.EstimateWaitTimeSec(DtoTransformation);
				try
				{
					// A wait of -1 stays -1 milliseconds, which Task.Wait treats as no limit; any
					// other value is seconds, so 30 becomes 30000.
					int msToWait = waitSec == -1 ? waitSec : waitSec * 1000;

					// Wait for execution to be completed or timed out
					if (prodTask.Wait(millisecondsTimeout: msToWait))
					{
						// Ready is set only by ExecuteTf when the processor left the status at
						// Running; any other status is reported as ended with issues, with
						// StatusInfo sent as the long text and again as its own message.
						if (DtoTransformation.StatusAsEnum == DTO.Enums.TfStatus.Ready)
						{
							WriteResult(DtoTransformation.Id, "Ended: " + DtoTransformation.TransformationName, "", Enums.SeverityFlag.Information);
						}
						else
						{
							WriteResult(DtoTransformation.Id, "Ended with issues: " + DtoTransformation.TransformationName, DtoTransformation.StatusInfo, Enums.SeverityFlag.Information);
							WriteResult(DtoTransformation.Id, DtoTransformation.StatusInfo, "", Enums.SeverityFlag.Information);
						}
					}
					else
					{
						DtoTransformation.StatusAsEnum = DTO.Enums.TfStatus.TimedOut;
						DtoTransformation.StatusInfo = "Timed out after " + waitSec + " seconds.";
						WriteResult(DtoTransformation.Id, "Timed out or canceled after " + waitSec + " seconds: " + DtoTransformation.TransformationName, "", Enums.SeverityFlag.Warning);
						// Canceling the timeout source also cancels the linked token the
						// transformation received, so a processor that observes it can stop within
						// the 60 seconds waited next.
						try
						{
							// Cancel the running transformation.
							transformationTimedOutCancellationTokenSource.Cancel();
						}
						catch (ObjectDisposedException) { /*Ignore*/}

						// Wait for a number of seconds for the process to be executed
						if (!prodTask.Wait(60_000))
						{
							// Seems that process could not be stopped.
							DtoTransformation.StatusAsEnum = DTO.Enums.TfStatus.EndedExceptionally;
							DtoTransformation.StatusInfo = "Timed out, but process could not be stopped. You should restart the application.";
							// No catch below handles an ApplicationException, so this one leaves
							// StartExecute with the status EndedExceptionally.
							throw new ApplicationException("Transformation could not be stopped. To prevent unexpected results please restart the application.");
						}
						// Reached when the task finished within 60 seconds; if it ended by
						// throwing, Wait throws instead, and the catches below replace the
						// TimedOut status, for example with Canceled.
						DtoTransformation.StatusAsEnum = DTO.Enums.TfStatus.TimedOut;
						DtoTransformation.StatusInfo = "Timed out. Process canceled.";
					}
				}
				catch (ObjectDisposedException)
				{
					// Transformation canceled
					DtoTransformation.StatusAsEnum = DTO.Enums.TfStatus.Canceled;
					DtoTransformation.StatusInfo = "Execution canceled";
				}
				catch (OperationCanceledException)
				{
					// Transformation canceled
					DtoTransformation.StatusAsEnum = DTO.Enums.TfStatus.Canceled;
					DtoTransformation.StatusInfo = "Transformation canceled";
				}
				catch (AggregateException ae)
				{
					// Every inner exception is marked handled by returning true, so Handle never
					// rethrows.
					ae.Flatten().Handle(e =>
					{
						if (e is OperationCanceledException)
						{
							// Transformation canceled
							DtoTransformation.StatusAsEnum = DTO.Enums.TfStatus.Canceled;
							DtoTransformation.StatusInfo = "Operation canceled";
							return true;
						}
						else if (e is ObjectDisposedException)
						{
							// Transformation canceled
							DtoTransformation.StatusAsEnum = DTO.Enums.TfStatus.Canceled;
							DtoTransformation.StatusInfo = "Execution canceled";
							return true;
						}
						else if (!(e is ApplicationException) || DtoTransformation.StatusAsEnum == DTO.Enums.TfStatus.FatalException)
						{
							// Any exception that is not an ApplicationException, or any exception
							// once the status is FatalException, is reported as fatal and written
							// to the Windows event log. The whole process then ends with exit code
							// 16.
							WriteResult(DtoTransformation.Id, e.Message, e.ToString(), Enums.SeverityFlag.FatalOnApplicationLevel);
							new LogWriter(Enums.LogMode.WindowsEventLog).WriteMessage(DtoTransformation.Id, e.Message, e.ToString(), Enums.SeverityFlag.FatalOnApplicationLevel);
							System.Environment.Exit(16);
						}

						// Only an ApplicationException while the status is not FatalException gets
						// here; the run ends exceptionally and the application keeps running.
						DtoTransformation.StatusAsEnum = DTO.Enums.TfStatus.EndedExceptionally;
						DtoTransformation.StatusInfo = e.Message;

						// Ett exception kastat från en tf-process har nu hanterats.
						WriteResult(DtoTransformation.Id, e.Message, e.ToString(), Enums.SeverityFlag.FatalOnTransformationLevel);

						return true; //Indicate that the exception was handled and doesn't have to be re-thrown
					});
				}
				catch (Exception e) when (!(e is ApplicationException))
				{
					// Exceptions that Wait throws directly and that are not ApplicationException
					// end the run exceptionally; an ApplicationException passes on to the caller.
					DtoTransformation.StatusAsEnum = DTO.Enums.TfStatus.EndedExceptionally;
					DtoTransformation.StatusInfo = e.Message;
				}
			}
			catch (ObjectDisposedException)
			{
				// Transformation canceled
				DtoTransformation.StatusAsEnum = DTO.Enums.TfStatus.Canceled;
				DtoTransformation.StatusInfo = "Execution canceled";
			}

			return;
		}

		private static void ExecuteTf(
			DTO.Job dtoJob,
			DTO.Transformation dtoTransformation,
			CancellationToken token,
			bool overwriteTarget)
		{
			Logger.LogInformation("Execute transformation " + dtoTransformation.TransformationName);

			switch (dtoTransformation.TransformationDef.TransformationDefNameAsEnum)
			{
				case DTO.Enums.TransformationDefName.ChnToChannel:
					Transformations.Chn2Channel.Process(dtoJob, dtoTransformation, token, overwriteTarget);
					break;

				case DTO.Enums.TransformationDefName.DatabaseToXml:
					Transformations.Database2Xml.Process(dtoJob, dtoTransformation, token, overwriteTarget);
					break;

				case DTO.Enums.TransformationDefName.DummyOperations:
					Transformations.DummyOperations.Process(dtoJob, dtoTransformation, token, overwriteTarget);
					break;

				case DTO.Enums.TransformationDefName.ExcelToPicture:
					Transformations.Excel2Picture.Process(dtoJob, dtoTransformation, token, overwriteTarget);
					break;

				case DTO.Enums.TransformationDefName.FacebookToXml:
					Transformations.Facebook2Xml.Process(dtoJob, dtoTransformation, token, overwriteTarget);
					break;

				case DTO.Enums.TransformationDefName.MultipleXmlToSingleXml:
					// MultipleXmlToSingleXml and MultipleTextToSingleText share MultiText2Text;
					// the last argument is true here and false for the text variant.
					BL.Transformations.MultiText2Text.Process(dtoJob, dtoTransformation, token, overwriteTarget, true);
					break;

				case DTO.Enums.TransformationDefName.FileCopy:
					BL.Transformations.FileCopy.Process(dtoJob, dtoTransformation, token, overwriteTarget);
					break;

				case DTO.Enums.TransformationDefName.HtmlToPicture:
					BL.Transformations.Webpage2Picture.Process(dtoJob, dtoTransformation, token, overwriteTarget);
					break;

				case DTO.Enums.TransformationDefName.PictureToPicture:
					BL.Transformations.Picture2Picture.Process(dtoJob, dtoTransformation, token, overwriteTarget);
					break;

				case DTO.Enums.TransformationDefName.RegisterEmbeddedSources:
					BL.Transformations.RegisterEmbeddedSourceItems.Process(dtoJob, dtoTransformation, token, overwriteTarget);
					break;

				case DTO.Enums.TransformationDefName.XmlToChn:
					BL.Transformations.Xml2Chn.Process(dtoJob, dtoTransformation, token, overwriteTarget);
					break;

				case DTO.Enums.TransformationDefName.XmlToDatabase:
					BL.Transformations.Xml2Database.Process(dtoJob, dtoTransformation, token, overwriteTarget);
					break;

				case DTO.Enums.TransformationDefName.XmlToXml:
					BL.Transformations.Xml2Xml.Process(dtoJob, dtoTransformation, token, overwriteTarget);
					break;

				case DTO.Enums.TransformationDefName.TwitterToDatabase:
					BL.Transformations.Twitter2Database.Process(dtoJob, dtoTransformation, token, overwriteTarget);
					break;

				case DTO.Enums.TransformationDefName.TwitterToXml:
					BL.Transformations.Twitter2Xml.Process(dtoJob, dtoTransformation, token, overwriteTarget);
					break;

				case DTO.Enums.TransformationDefName.MultipleTextToSingleText:
					BL.Transformations.MultiText2Text.Process(dtoJob, dtoTransformation, token, overwriteTarget, false);
					break;

				case DTO.Enums.TransformationDefName.JsonToXml:
					BL.Transformations.JsonToXml.Process(dtoJob, dtoTransformation, token, overwriteTarget);
					break;

				case DTO.Enums.TransformationDefName.SendData:
					// Unlike the other processors, SendData is not given overwriteTarget.
					BL.Transformations.SendData.Process(dtoJob, dtoTransformation, token);
					break;

				default:
					// An unknown definition name throws; StartExecute receives the exception
					// wrapped in an AggregateException from Wait.
					throw new MyFatalException();
			}
			// A processor reports its own outcome by moving the status away from Running;
			// otherwise the run counts as successful and is marked Ready with the time.
			if (dtoTransformation.StatusAsEnum == DTO.Enums.TfStatus.Running)
			{
				dtoTransformation.StatusAsEnum = DTO.Enums.TfStatus.Ready;
				dtoTransformation.StatusInfo = "Executed successfully: " + DateTime.Now.ToLongTimeString();
			}
		}
	}
}
