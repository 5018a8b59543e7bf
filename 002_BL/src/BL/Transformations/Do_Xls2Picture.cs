/*
 * Renders a spreadsheet source to a picture file by running a form on a separate STA thread. Start
 * works out whether the source timestamp is checked and calls DoXls2Picture. DoXls2Picture takes a
 * local copy of the source through LocalCache and runs GetImageFromXls on a worker thread under a
 * timeout. It then rethrows any failure from the worker on the calling thread and saves the source
 * record. The cancellation token from the constructor is checked before the cache is built and
 * again before the thread starts.
 */
using System;
using System.IO;
using System.Management;
using System.Threading;
using System.Windows.Forms;
using DAL;
using DTO;
using DTO.Enums;
using Form = System.Windows.Forms.Form;
using Source = DAL.Source;

namespace BL.Transformations
{
    internal class Do_Xls2Picture
    {
        private readonly DTO.Transformation _dtoTransformation;
        private readonly CancellationToken _token;

        public Do_Xls2Picture(DTO.Transformation dtoTransformation, CancellationToken token)
        {
            _dtoTransformation = dtoTransformation;
            _token = token;
        }

        internal string Start(DTO.Source accessSource, int id, string source, string target)
        {
            var checkSourceTimestamp = false;
            // The global ignore flag overrides the per-transformation setting, so the timestamp is
            // checked only when that flag is off and the transformation asks for it.
            if (!Transformation.IgnoreCheckSourceTimestamp) checkSourceTimestamp = _dtoTransformation.CheckSourceTimestamp;
            DoXls2Picture(accessSource, id, source, target, checkSourceTimestamp);
            // Failures surface as exceptions, never through the returned string, which is always
            // empty.
            return "";
        }

        private void DoXls2Picture(DTO.Source accessSource, int id, string source, string target, bool checkSourceTimestamp)
        {
            _token.ThrowIfCancellationRequested();
            using (var listTempFiles = new LocalCache(source, id, accessSource, _token, checkSourceTimestamp))
            {
                var localSource = listTempFiles.CachedFileName;
                // An exception cannot cross from the lambda to this thread, so it is stored here
                // and rethrown after Join; cancellation exceptions are dropped instead.
                System.Exception threadException = null;
                var threadDoPrint = new Thread(() =>
                {
                    try
                    {
                        GetImageFromXls(localSource, target);
                    }
                    catch (System.Exception e)
                    {
                        threadException = e;
                    }
                });

                _token.ThrowIfCancellationRequested();
                // A Windows Forms message loop needs a single-threaded apartment, and the
                // apartment state must be set before Start.
                threadDoPrint.SetApartmentState(ApartmentState.STA);
                threadDoPrint.Start();
                // The wait is never shorter than 30 seconds: a TimeoutSec of 10 gives 30, and one
                // of 120 gives 120.
                var timeout = Math.Max(30, accessSource.TimeoutSec);
                if (!threadDoPrint.Join(TimeSpan.FromSeconds(timeout)))
                {
                    // Interrupt takes effect only when the thread blocks in a wait; the extra
                    // 30-second Join decides which of the two timeout messages is thrown, and both
                    // end this call with an exception.
                    threadDoPrint.Interrupt();
                    if (threadDoPrint.Join(TimeSpan.FromSeconds(30)))
                        throw new ApplicationException("time out occurred getting image of xls: " + localSource + Environment.NewLine + "Action ended normally.");
                    throw new ApplicationException("time out occurred getting image of xls: " + localSource + Environment.NewLine +
                                                   "Unable to end normally. If this keeps happening please inform your system administrator. It's recommended to restart the service.");
                }

                if (threadException != null && !(threadException is OperationCanceledException))
                    throw threadException;

                // The source record is saved only once the render has succeeded, only when
                // timestamps are checked, and never for temporary sources.
                if (checkSourceTimestamp && !accessSource.IsTemporary)
                    using (var dbContext = DataBaseSupport.CreateDbContext())
                    {
                        DAL.Source.Save(accessSource, dbContext);
                    }
            }
        }

        private void GetImageFromXls(string xlsSource, string destinationFilename)
        {
            // Application.Run blocks until the form closes, and success is then judged only by
            // whether the destination file exists.
            Application.Run(new FormXlsBrowser(_dtoTransformation, xlsSource, destinationFilename));
            if (!File.Exists(destinationFilename))
                throw new ApplicationException("Unable to create file: [" + destinationFilename + "] from: [" + xlsSource + "]");
        }
    }
}
