/*
 * Runs a transformation's filters for one real source on a background task with a time limit, and
 * for image sources applies border, crop, resize, rotate and display-mode steps before writing the
 * result. ApplyFiltersToRealSource chooses the filter family from the transformation definition
 * name and then the media type. It waits an estimated time and cancels through a linked token when
 * that time runs out. The outcome is recorded in the transformation's StatusAsEnum and StatusInfo
 * rather than thrown, except for fatal cases. MediaFilters.ApplyFilters picks the work folder and
 * file name, calls ApplyFilterSteps, moves the file to its destination and returns the path as
 * preview content.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using BL;
using BL.Filters;
using DAL;
using DTO;
using DTO.Enums;
using Cylerio.CommonLibrary.Extensions;
using JalteDor;

namespace BL.Filters
{
    /// <summary>
    /// COM-visible.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class Main
    {
        /// <summary>
        /// Returns the preview content of the chosen filter family: a file path, text, null for
        /// SendData, or "" when canceled or timed out. Handled failures leave their result in the
        /// transformation's status fields. It throws ApplicationException when the filters cannot
        /// be stopped, and MyFatalException on an ObjectDisposedException while the task is still
        /// running.
        /// </summary>
        internal static string ApplyFiltersToRealSource(DTO.Transformation dtoTransformation, DTO.Source accessSource, DTO.RealSource realSource, CancellationToken token)
        {
            // A request canceled before any work starts is reported as Canceled with an empty
            // preview, and no task is created.
            if (token.IsCancellationRequested)
            {
                dtoTransformation.StatusAsEnum = TfStatus.Canceled;
                dtoTransformation.StatusInfo = "Transformation canceled";
                return "";
            }

            string previewFile = "";
            // Declared outside the try so that both ObjectDisposedException handlers can inspect
            // the task's state.
            Task<string> task = null;

            try
            {
                // This private source is canceled only by the timeout path below, so a timeout can
                // be told apart from a cancellation by the caller.
                using (CancellationTokenSource cts = new CancellationTokenSource())
                {
                    // The filters observe this linked token, which fires on either the caller's
                    // token or the internal timeout source.
                    using (CancellationTokenSource linkedCts = CancellationTokenSource.CreateLinkedTokenSource(token, cts.Token))
                    {
                        // LongRunning hints to the scheduler that a dedicated thread should be
                        // used. AttachedToParent makes an enclosing parent task wait for this one.
                        // If the linked token is already canceled, the task never runs and Wait
                        // throws an AggregateException, which the handler below absorbs without
                        // changing the status.
                        task = Task.Factory.StartNew(() =>
                        {
                            // The definition name is checked before the media type, so JsonToXml
                            // and SendData run regardless of the MediaType value.
                            if (dtoTransformation.TransformationDef.TransformationDefNameAsEnum == TransformationDefName.JsonToXml)
                            {
                                return TextFilters.ApplyJsonToXmlConversion(dtoTransformation, accessSource,realSource, linkedCts.Token);
                            }
                            else if (dtoTransformation.TransformationDef.TransformationDefNameAsEnum == TransformationDefName.SendData)
                            {
                                // SendData produces no preview, so previewFile ends up null rather
                                // than "".
                                SendDataFilters.ApplyFilters(dtoTransformation, accessSource, realSource, linkedCts.Token); //no return value needed
                                return null;
                            }
                            else
                            {
                                switch (dtoTransformation.TransformationDef.MediaType)
                                {
                                    case MediaType.Image:
                                        return MediaFilters.ApplyFilters(dtoTransformation, accessSource, realSource, linkedCts.Token);
                                    case MediaType.WebPage:
                                        return WebpageFilters.ApplyFilters(dtoTransformation, accessSource, realSource, linkedCts.Token);
                                    case MediaType.DataBase:
                                        // The database, Facebook and Twitter filters get no
                                        // realSource, only the transformation and the access
                                        // source.
                                        return DatabaseFilters.ApplyFilters(dtoTransformation, accessSource, linkedCts.Token);
                                    case MediaType.Facebook:
                                        return FacebookFilters.ApplyFilters(dtoTransformation, accessSource, linkedCts.Token);
                                    case MediaType.Text:
                                        return TextFilters.ApplyFilters(dtoTransformation, accessSource, realSource, linkedCts.Token);
                                    case MediaType.SourceContainer:
                                        //there are no filters to cope with SourceContainer!
                                        EmbeddedItem.ProcessEmbeddedItems(new List<string> { realSource.SourcePath }, dtoTransformation.JobId, accessSource.Id);
                                        // Embedded items are processed without the token, so this
                                        // branch cannot be canceled, and the source path is
                                        // returned unchanged as the preview.
                                        return realSource.SourcePath;
                                    case MediaType.Excel:
                                        return ExcelFilters.ApplyFilters(dtoTransformation, accessSource, realSource, linkedCts.Token);
                                    case MediaType.Dummy:
                                        // Dummy filters only get the transformation and the token,
                                        // and their preview is always "".
                                        DummyFilters.ApplyFilters(dtoTransformation, linkedCts.Token); //no return-value needed
                                        return "";
                                    case MediaType.Twitter:
                                        return TwitterFilters.ApplyFilters(dtoTransformation, accessSource, linkedCts.Token);
                                    default:
                                        // These status values do not survive. The exception
                                        // reaches the AggregateException handler below, which
                                        // clears StatusInfo, sets EndedExceptionally and appends
                                        // the exception text.
                                        dtoTransformation.StatusAsEnum = TfStatus.FatalException;
                                        dtoTransformation.StatusInfo = "Unknown media-type: " + dtoTransformation.TransformationDef.MediaType.ToString();
                                        throw new ApplicationException(dtoTransformation.StatusInfo);
                                }
                            }
                        }, linkedCts.Token, TaskCreationOptions.LongRunning | TaskCreationOptions.AttachedToParent, TaskScheduler.Default);

                        try
                        {
                            // Timeout in milliseconds is waitTimeSec * 1000, so an estimate of 30
                            // gives a 30000 ms wait. A faulted task makes Wait throw an
                            // AggregateException, which is handled below.
                            int waitTimeSec = Transformation.EstimateWaitTimeSec(dtoTransformation);
                            if (task.Wait(waitTimeSec * 1000)) // task.Wait will return if the task completes OR if the timeout elapses (the filters will continue to work).
                            {
                                previewFile = task.Result; //the value of the last step applied
                            }
                            else
                            {
                                // If the caller has already canceled, the linked token has fired
                                // anyway, so the internal source is canceled only for a genuine
                                // timeout.
                                if (!token.IsCancellationRequested)
                                {
                                    cts.Cancel(); //filterprocess must be cancelled
                                }

                                bool ended;
                                try
                                {
                                    // Gives the filters up to one more minute to notice
                                    // cancellation before they are treated as unstoppable.
                                    ended = task.Wait(1000 * 60);
                                }
                                catch (AggregateException)
                                {
                                    // The filters ended cancelled or faulted; Wait marks a fault as
                                    // observed, so it does not also fault the parent task.
                                    ended = true;
                                }
                                // If the filters are still running after the grace period, the
                                // transformation is marked EndedExceptionally and the method
                                // throws.
                                if (!ended)
                                {
                                    dtoTransformation.StatusAsEnum = TfStatus.EndedExceptionally; // too bad: could also be caused by timeout.
                                    dtoTransformation.StatusInfo = "Unable to stop running filter process";
                                    throw new ApplicationException(dtoTransformation.StatusInfo);
                                }

                                // The caller's own token decides whether this ended as a cancel or
                                // a timeout, since both paths cancel the linked token.
                                if (token.IsCancellationRequested)
                                {
                                    dtoTransformation.StatusAsEnum = TfStatus.Canceled;
                                    dtoTransformation.StatusInfo = "Transformation canceled";
                                    return "";
                                }
                                else
                                {
                                    dtoTransformation.StatusAsEnum = TfStatus.TimedOut;
                                    // Appends rather than replaces, so earlier status text is
                                    // kept. previewFile stays "" and is returned after the using
                                    // blocks close.
                                    dtoTransformation.StatusInfo += "Timeout applying filter(s)" + System.Environment.NewLine;
                                }
                            }
                        }
                        catch (ObjectDisposedException ex)
                        {
                            // An ObjectDisposedException is escalated only while the task is still
                            // running. Otherwise it is ignored and the current previewFile is
                            // returned.
                            if (task != null)
                            {
                                if (task.Status == TaskStatus.Running)
                                {
                                    dtoTransformation.StatusAsEnum = TfStatus.FatalException;
                                    dtoTransformation.StatusInfo = "A task could not be completed";
                                    throw new MyFatalException(dtoTransformation.StatusInfo, ex);
                                }
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // Leaves previewFile at its current value, normally "".
                            dtoTransformation.StatusAsEnum = TfStatus.Canceled;
                            dtoTransformation.StatusInfo = "Filter operations canceled";
                        }
                        catch (AggregateException ex)
                        {
                            // StatusInfo is emptied first so that only the texts of the inner
                            // exceptions gathered below end up in it.
                            dtoTransformation.StatusInfo = "";
                            // Every inner exception returns true, so Handle never rethrows. Only
                            // exceptions outside the three listed kinds change the status, to
                            // EndedExceptionally.
                            ex.Flatten().Handle(e =>
                                {
                                    if (e is OperationCanceledException)
                                    {
                                        return true;
                                    }
                                    if (e is ObjectDisposedException)
                                    {
                                        return true;
                                    }
                                    // A FileNotModifiedException is traced and otherwise treated
                                    // as a normal end, so the status is not touched.
                                    if (e is SyriVik.FileNotModifiedException)
                                    {
                                        System.Diagnostics.Trace.WriteLine(e.Message);
                                        return true;
                                    }
                                    //something else went wrong
                                    dtoTransformation.StatusAsEnum = TfStatus.EndedExceptionally;
                                    dtoTransformation.StatusInfo += Common.ExceptionToString(e);
                                    return true;
                                }
                            );
                        }
                    }//lcts
                }//cts

            }
            catch (ObjectDisposedException ex)
            {
                // Catches an ObjectDisposedException raised while disposing the token sources,
                // with the same rule as above: fatal only if the task is still running.
                if (task != null)
                {
                    if (task.Status == TaskStatus.Running)
                    {
                        dtoTransformation.StatusAsEnum = TfStatus.FatalException;
                        dtoTransformation.StatusInfo = "A task could not be completed.";
                        throw new MyFatalException(dtoTransformation.StatusInfo, ex);
                    }
                }
            }

            return previewFile;
        }
    }
    /// <summary>
    /// COM-visible.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class MediaFilters
    {
        /// <summary>
        /// Runs the image filters on a locally cached copy of the source and returns the final
        /// target path. realSource.TargetPath is set twice, first to the work path and then to the
        /// path returned by MoveToDestinationFolder.
        /// </summary>
        internal static string ApplyFilters(DTO.Transformation dtoTransformation, DTO.Source accessSource, DTO.RealSource realSource, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            bool testTimestamp = false;

            // The global IgnoreCheckSourceTimestamp flag overrides the per-transformation setting.
            // When it is set, testTimestamp stays false.
            if (!Transformation.IgnoreCheckSourceTimestamp)
            {
                testTimestamp = dtoTransformation.CheckSourceTimestamp; //default false unless set in transformation
            }

            // localCache is disposed only after the filters, the move and the database save have
            // finished.
            using (LocalCache localCache = new LocalCache(realSource.SourcePath, dtoTransformation.Id, accessSource, token, testTimestamp))
            {
                // This cached path is both the filter input and the base name for the wildcard or
                // ESI naming below. The work folder is the destination directory when it is
                // directly accessible, otherwise the configured cache directory.
                string cachedFileInCacheDir = localCache.CachedFileName;

                //first decide the folder to work in!

                string workFolder = Transformation.IsDestinationFolderDirectAccessible(dtoTransformation) ? dtoTransformation.DestinationDirectory : MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory).Value;

                // do re-namings according to sourcedef-properties, and esi.
                string workFileName;
                // ESI sources are named from the real source. Other sources apply the
                // transformation's FileName pattern with the source number.
                if (!accessSource.Esi)
                {
                    workFileName = Common.ApplyWildcardNaming(cachedFileInCacheDir, dtoTransformation.FileName, realSource.SourceNumber);
                }
                else
                {
                    workFileName = Common.ApplyEsiNaming(cachedFileInCacheDir, realSource);
                }

                // Example: a work name of "photo" becomes "photo.jpg", while "photo.png" is left
                // unchanged.
                if (!Path.HasExtension(workFileName))
                {
                    //workaround for bug in function "ImageUtils.SaveImage".
                    workFileName += ".jpg";
                }

                // Work path that ApplyFilterSteps writes to before the file is moved.
                realSource.TargetPath = Path.Combine(workFolder, workFileName);

                //do the filters
                ApplyFilterSteps(cachedFileInCacheDir, realSource.TargetPath, dtoTransformation, token);

                // TargetPath is replaced by the path returned from the move, and that path becomes
                // the preview.
                realSource.TargetPath = Transformation.MoveToDestinationFolder(dtoTransformation, realSource.TargetPath, workFileName);

                //if use test-timestamp, update the test-value in the source-record in DB
                if (testTimestamp && !accessSource.IsTemporary)
                {
                    // The source is saved only when the timestamp was tested and the source is not
                    // temporary, using a fresh DbContext.
                    using (DbContext dbContext = DataBaseSupport.CreateDbContext())
                    {
                        DAL.Source.Save(accessSource, dbContext);
                    }
                }

                // The caller stores this string as previewFile.
                return realSource.TargetPath; //will return as preview-content
            }
        }

        /// <summary>
        /// Do all the filter steps defined
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="targetPath"></param>
        /// <param name="dtoTransformation"></param>
        /// <param name="token"></param>
        internal static void ApplyFilterSteps(string sourcePath, string targetPath, DTO.Transformation dtoTransformation, CancellationToken token)
        {
            // Loads sourcePath once and runs each filter on the result of the previous one, in the
            // order of dtoTransformation.Filters. The final image is always written to targetPath,
            // even when no filter changed it.
            token.ThrowIfCancellationRequested();

            //load the original image
            //image isn't filtered-through: need to save to new name/ext. only if value isn't null!
            Image image = ImageUtils.LoadImageFromFile(sourcePath);
            // The outer finally disposes whichever image is current at the end, including after a
            // failed parse or save.
            try
            {

            //define the filter steps using the library functions

            foreach (DTO.Filter filter in dtoTransformation.Filters)
            {
                // Cancellation is checked between steps, but not inside a step.
                token.ThrowIfCancellationRequested();

                // Filter names without a case here are skipped, because the switch has no default
                // branch.
                switch (filter.FilterDefNameAsEnum)
                {
                    case FilterDefName.Border:
                        // int.Parse throws FormatException on a non-numeric property value, which
                        // ends the whole filter run.
                        int thickness = int.Parse(filter.GetPropertyByEnum(PropertyDefName.BorderThickness).PropertyValue);
                        System.Drawing.Color color = Common.GetColorFromNameOrHexValuestring(filter.GetPropertyByEnum(PropertyDefName.BorderColor).PropertyValue);

                        // A thickness of zero or less, or an empty color, leaves the image
                        // unchanged.
                        if (thickness > 0 && color != System.Drawing.Color.Empty)
                        {
                            // Example: a 100x50 image with thickness 4 gets a 108x58 canvas.
                            Image borderedImage = new Bitmap(image.Width + (thickness * 2), image.Height + (thickness * 2));
                            using (Graphics gfx = Graphics.FromImage(borderedImage))
                            using (Pen pen = new Pen(color, thickness))
                            {
                                // The pen is centered on its path, so drawing at thickness/2 makes
                                // a stroke of width thickness cover the margin. With thickness 4
                                // the rectangle is at (2,2), sized 104x54, and its stroke spans
                                // pixels 0 to 4 on each edge. The original image is drawn at
                                // (4,4).
                                gfx.DrawRectangle(pen, new Rectangle(thickness / 2, thickness / 2, borderedImage.Width - thickness, borderedImage.Height - thickness));
                                gfx.DrawImage(image, thickness, thickness);
                            }
                            // The old image is disposed by hand here because this case builds its
                            // new bitmap itself instead of using ReplaceImage.
                            image.Dispose();
                            image = borderedImage;
                        }
                        break;
                    case FilterDefName.Crop:
                        int cropx = int.Parse(filter.GetPropertyByEnum(PropertyDefName.CropX).PropertyValue);
                        int cropy = int.Parse(filter.GetPropertyByEnum(PropertyDefName.CropY).PropertyValue);
                        int cropwidth = int.Parse(filter.GetPropertyByEnum(PropertyDefName.Width).PropertyValue);
                        int cropheight = int.Parse(filter.GetPropertyByEnum(PropertyDefName.Height).PropertyValue);
                        // The crop rectangle is taken as given: X and Y are the top-left corner,
                        // followed by the width and height properties.
                        Rectangle crop = new Rectangle(cropx, cropy, cropwidth, cropheight);

                        // ReplaceImage disposes the previous image only when CutImage returned a
                        // different instance.
                        image = ReplaceImage(image, ImageUtils.CutImage(image, crop));
                        break;
                    case FilterDefName.Resize:
                        int width = int.Parse(filter.GetPropertyByEnum(PropertyDefName.Width).PropertyValue);
                        int height = int.Parse(filter.GetPropertyByEnum(PropertyDefName.Height).PropertyValue);

                        // Width and Height are the same property names that Crop uses, read from
                        // this filter's own properties.
                        image = ReplaceImage(image, ImageUtils.ScaleImage(image, width, height));
                        break;
                    case FilterDefName.Rotate:
                        int angle = int.Parse(filter.GetPropertyByEnum(PropertyDefName.RotateAngle).PropertyValue);
                        string resizeMode = filter.GetPropertyByEnum(PropertyDefName.RotateResizeMode).PropertyValue;
                        // Reuses the color variable declared in the Border case, because all cases
                        // of a C# switch share one scope.
                        color = Common.GetColorFromNameOrHexValuestring(filter.GetPropertyByEnum(PropertyDefName.RotateColor).PropertyValue);

                        image = ReplaceImage(image, ImageUtils.RotateImage(image, angle, resizeMode, color));
                        break;
                    case FilterDefName.Displaymode:
                        string displaymode = filter.GetPropertyByEnum(PropertyDefName.Displaymode).PropertyValue;
/*
Values for the property 0x9C9E (type 0xE), written as unicode:
"BPOS=_" where _ is replaced by one character with value: "0"=Stretch "1"=Normal (or anything not specified) "2"=%Tile "3"=%Center
*/
                        byte val = 49; //Normal
                        // The comparison ignores case. An unmatched value keeps the default of 49
                        // set above.
                        switch (displaymode.ToUpper())
                        {
                            case "STRETCH": val = 48;
                                break;
                            case "NORMAL": val = 49;
                                break;
                            case "TILE": val = 50;
                                break;
                            case "CENTER": val = 51;
                                break;
                            // ZOOM has no value of its own and gets the same value as NORMAL.
                            case "ZOOM": val = 49;
                                break;
                        }

                        // Only val changes between calls; the rest of the byte array is fixed.
                        System.Drawing.Imaging.PropertyItem propItem = ImageUtils.CreatePropertyItem(0x9C9E, 0xE, 1, new byte[] { (byte)0x42, (byte)0x00, (byte)0x50, (byte)0x00, (byte)0x4F, (byte)0x00, (byte)0x53, (byte)0x00, (byte)0x3D, (byte)0x00, val, (byte)0x00, (byte)0x00, (byte)0x00 });
                        // use SetPropertyItem (adds or modifies the property item):
                        try
                        {
                            // SetPropertyItem replaces an existing item with the same id, so
                            // repeated Displaymode filters leave only the last value.
                            image.SetPropertyItem(propItem);
                        }
                        catch (NotSupportedException ex)
                        {
                            // Mono's libgdiplus takes no property items on a new bitmap (after
                            // Border, Crop, Resize or Rotate): the picture is saved without it.
                            System.Diagnostics.Trace.WriteLine("Displaymode not stored in [" + targetPath + "]: " + ex.Message);
                        }

                        break;
                }
            }

            //always save the changes, it may be a preview...
            string tempFile = System.IO.Path.GetTempFileName();
            // GetTempFileName creates the file on disk. ChangeExtension only changes the string,
            // so both paths must be deleted afterwards.
            string tempBaseFile = tempFile;
            string newExt = System.IO.Path.GetExtension(targetPath);
            // The temporary file gets the target's extension, for example ".jpg", before it is
            // saved.
            tempFile = System.IO.Path.ChangeExtension(tempFile, newExt);

            try
            {
                ImageUtils.SaveImage(image, tempFile);
                // The save goes to the temporary path and is then copied, overwriting any existing
                // file at targetPath.
                System.IO.File.Copy(tempFile, targetPath, true);
            }
            catch (Exception ex)
            {
                // Any failure in the save or the copy is wrapped with the target path, and the
                // original exception is kept as the inner exception.
                throw new ApplicationException("Error saving image-file [" + targetPath + "]" + System.Environment.NewLine + "Message: " + ex.Message, ex);
            }
            finally
            {
                // File.Delete does not throw when the file does not exist, so this cleanup also
                // works after a failed save.
                System.IO.File.Delete(tempFile);
                System.IO.File.Delete(tempBaseFile);
            }
            }
            finally
            {
                image.Dispose();
            }
        }

        /// <summary>
        /// Returns newImage and disposes oldImage unless both are the same object. Without this
        /// check, a helper that returns its input unchanged would have the image disposed while it
        /// is still in use.
        /// </summary>
        private static Image ReplaceImage(Image oldImage, Image newImage)
        {
            if (!ReferenceEquals(oldImage, newImage))
            {
                oldImage.Dispose();
            }
            return newImage;
        }

    }
}
