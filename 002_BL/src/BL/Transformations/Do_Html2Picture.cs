/*
 * Turns a URL or file reference into an image file by running an external helper program, guarded
 * by two layers of timeout. Start wraps the whole job and returns any exception as text, or an
 * empty string on success. DoHtml2Picture resolves and checks the URL, runs GetImageFromUri on a
 * separate STA thread, and joins that thread with a timeout derived from the source and the
 * filters. StartProcess builds the helper's command line from the source and the filters, starts
 * the helper, and polls it until it exits or is killed. The transformation and the token from the
 * constructor are shared by all the steps.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using NpNetUtils;
using DTO.Enums;

namespace BL.Transformations
{
    internal class Do_Html2Picture
    {
        readonly DTO.Transformation _dtoTransformation;
        readonly CancellationToken _token;
        /// <summary>
        /// File name of the helper program; StartProcess looks it up in the executing assembly's
        /// directory.
        /// </summary>
        string _applicationName = "HtmlToImageApplication.exe";

        public Do_Html2Picture(DTO.Transformation dtoTransformation, CancellationToken token)
        {
            _dtoTransformation = dtoTransformation;
            _token = token;
        }

        // start all steps
        internal string Start(string source, string target, DTO.Source accessSource)
        {
            // Callers get the exception text instead of an exception; an empty string means
            // success.
            string s = "";
            try
            {
                DoHtml2Picture(source, target, accessSource);
            }
            catch (Exception ex)
            {
                s = Common.ExceptionToString(ex);
            }
            return s;
        }

        private void DoHtml2Picture(string urlRef, string target, DTO.Source accessSource)
        {
            Exception threadException = null;

            // Cancellation is checked before the URL work and again before the thread starts.
            // After the thread starts, this method does not check the token again.
            _token.ThrowIfCancellationRequested();
            var urlString = Common.GetUrlReference(urlRef);
            Uri uri = new Uri(urlString, UriKind.Absolute);
            // A file URI skips the well-formed check; any other URI must be a well-formed absolute
            // URI string.
            if (!uri.IsFile && !Uri.IsWellFormedUriString(urlString, UriKind.Absolute))
                throw new ApplicationException("Invalid url: " + urlString);

            // An exception on the worker thread cannot reach this method directly, so the thread
            // stores it in threadException, and it is rethrown after the join.
            var thread = new System.Threading.Thread(() =>
            {
                try
                {
                    GetImageFromUri(uri, target, accessSource);
                }
                catch (Exception ex)
                {
                    threadException = ex;
                }
            });
            _token.ThrowIfCancellationRequested();
            // The apartment state must be set before Start.
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();

            // Each filter adds 5 seconds, and a Wait filter also adds its wait time. StartProcess
            // uses the same formula for its kill timeout. Example: TimeoutSec 30, with one
            // Browsersize filter and one Wait of 10, gives 30 + 5 + 5 + 10 = 50 seconds.
            int timeOutSec = accessSource.TimeoutSec;
            if (_dtoTransformation.Filters != null)
            {
                foreach (var filter in _dtoTransformation.Filters)
                {
                    timeOutSec += 5;
                    if (filter.FilterDefNameAsEnum == FilterDefName.Wait)
                        timeOutSec += Int32.Parse(filter.GetPropertyByEnum(PropertyDefName.WaitTimeSec).PropertyValue);
                }
            }
            // A thread that outlives the timeout is interrupted and given 30 more seconds. A
            // timeout exception is thrown either way; its message tells whether the thread ended
            // within that grace period.
            if (!thread.Join(TimeSpan.FromSeconds(timeOutSec)))
            {
                thread.Interrupt();
                if (thread.Join(TimeSpan.FromSeconds(30)))
                    throw new ApplicationException("time out occurred getting image of url: " + urlString + Environment.NewLine + "Action ended normally.");
                else
                {
                    throw new ApplicationException("time out occurred getting image of url: " + urlString + Environment.NewLine + "Unable to end action normally. If this happens more often please inform your system administrator. It's recommended to restart the service.");
                }
            }
            // A cancellation raised on the worker thread is dropped here, so that run ends without
            // an exception.
            if (threadException != null && !(threadException is OperationCanceledException))
                throw threadException;
        }



        private void GetImageFromUri(Uri uri, string destinationFilename, DTO.Source accessSource)
        {
            StartProcess(uri, destinationFilename, accessSource);

            // Success is judged by the output file existing; a helper that exits without writing
            // the file leads to this exception.
            if (!System.IO.File.Exists(destinationFilename))
                throw new ApplicationException("Unable to create file: [" + destinationFilename + "] from: [" + uri.ToString() + "]");
        }

        private bool StartProcess(Uri uri, string destinationFilename, DTO.Source accessSource)
        {
            bool succes = false;
            if (_applicationName == null) return false;

            // Positional arguments: output file, URL, whether a timeout counts as an error, and
            // the timeout in seconds. Both paths are quoted, so a value containing spaces stays
            // one argument.
            var arguments = String.Format("\"{0}\" \"{1}\" {2} {3}",
                EscapeQuoted(destinationFilename),
                EscapeQuoted(uri.OriginalString),
                accessSource.TimeoutError ? "yes" : "no",
                accessSource.TimeoutSec);

            // Same formula as the join timeout in DoHtml2Picture, so the helper is normally killed
            // before the thread join gives up.
            int processKillTimeout = accessSource.TimeoutSec;
            if (_dtoTransformation.Filters != null)
            {
                // Each Wait or Browsersize filter overwrites its option string, so only the last
                // one of each kind reaches the arguments. The wait times of all Wait filters still
                // add to processKillTimeout.
                string commandWait = null;
                string commandBrowserSize = null;
                foreach (var filter in _dtoTransformation.Filters)
                {
                    processKillTimeout += 5;
                    if (filter.FilterDefNameAsEnum == FilterDefName.Wait)
                    {
                        var waitTime = Int32.Parse(filter.GetPropertyByEnum(PropertyDefName.WaitTimeSec).PropertyValue);
                        processKillTimeout += waitTime;
                        commandWait = $" -t {waitTime}";
                    }
                    if (filter.FilterDefNameAsEnum == FilterDefName.Browsersize)
                    {
                        var width = Int32.Parse(filter.GetPropertyByEnum(PropertyDefName.Width).PropertyValue);
                        var height = Int32.Parse(filter.GetPropertyByEnum(PropertyDefName.Height).PropertyValue);
                        commandBrowserSize = $" -b {width} {height}";
                    }
                }
                // A null string appends nothing, so a missing filter adds no option. Example:
                // Browsersize 1024 x 768 and Wait 5 append " -b 1024 768 -t 5".
                arguments += commandBrowserSize + commandWait;
            }

            if (accessSource.AuthenticationEnabled)
                arguments += String.Format(" -a \"{0}\" \"{1}\"", EscapeQuoted(accessSource.UserId), EscapeQuoted(accessSource.PassWord));
            if (accessSource.ProxyEnabled)
            {
                // Address and port go together inside one quoted argument, separated by a space.
                arguments += String.Format(" -p \"{0} {1}\"", EscapeQuoted(accessSource.ProxyAddress), accessSource.ProxyPort);
                if (accessSource.ProxyAuthenticationEnabled)
                    arguments += String.Format(" \"{0}\" \"{1}\"", EscapeQuoted(accessSource.ProxyUserName), EscapeQuoted(accessSource.ProxyPassword));
            }

            // The helper path is the executing assembly's directory joined with _applicationName.
            var startInfo = new ProcessStartInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), _applicationName));
            startInfo.CreateNoWindow = true;
            startInfo.Arguments = arguments;
            using (var proc = new Process())
            {
                bool attemptToKillDone = false;
                try
                {
                    proc.StartInfo = startInfo;
                    proc.Start();
                    // The priority can only be set once the process is running, hence after Start.
                    proc.PriorityClass = ProcessPriorityClass.BelowNormal;
                    var endMoment = DateTime.Now + TimeSpan.FromSeconds(processKillTimeout);
                    // Polls once a second. After endMoment passes, the process is killed once, and
                    // the loop keeps waiting until it has exited. An exit after a kill leaves
                    // succes false.
                    do
                    {
                        proc.WaitForExit(1000);
                        if (proc.HasExited)
                        {
                            if (attemptToKillDone)
                                continue;
                            else
                            {
                                succes = true;
                                break;
                            }
                        }
                        if (DateTime.Now > endMoment && !attemptToKillDone)
                        {
                            System.Diagnostics.Trace.WriteLine(CLog.GetTimestamp() + " attempt to kill");
                            proc.Kill();
                            attemptToKillDone = true;
                        }
                    } while (!proc.HasExited);
                }
                catch (Exception ovex)
                {
                    // Failures to start, wait or kill are only traced; the method then returns
                    // false, and GetImageFromUri reports the missing file.
                    System.Diagnostics.Trace.WriteLine(CLog.DescribeException(ovex));
                }
                finally
                {
                    proc.Close();
                }
            }
            return succes;
        }

        // escapes a value that is placed between double quotes on the command line
        private static string EscapeQuoted(string value)
        {
            // Null and empty values are returned unchanged.
            if (String.IsNullOrEmpty(value))
                return value;
            // Each run of backslashes before a quote is doubled and the quote gets a backslash, so
            // a"b becomes a\"b. Trailing backslashes are then doubled so they cannot escape the
            // closing quote, so c:\dir\ becomes c:\dir\\.
            var escaped = Regex.Replace(value, @"(\\*)""", "$1$1\\\"");
            return Regex.Replace(escaped, @"(\\+)$", "$1$1");
        }
    }
}
