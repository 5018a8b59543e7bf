using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DTO.Enums;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Cylerio.Tests
{
    /// <summary>
    /// The picture jobs (PictureToPicture, HtmlToPicture, ExcelToPicture) run through
    /// TransformationProcessor.StartExecute on a saved job, and their validation messages.
    /// </summary>
    [Collection("DataBaseSupport.DbInfo")]
    public class PictureTests : IDisposable
    {
        /// <summary>
        /// A unique folder per test class instance keeps parallel or repeated runs from sharing
        /// output.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "picturetests-" + Guid.NewGuid().ToString("N"));

        public PictureTests()
        {
            Directory.CreateDirectory(_folder);
            TestDatabase.CreateMediaServer();
        }

        public void Dispose()
        {
            // This removes the source files and the out folder recursively.
            Directory.Delete(_folder, true);
        }

        #region PictureToPicture

        [Fact]
        public void PictureToPicture_Png_BorderThenRotateWithResizedCanvas()
        {
            // 100x50 blue with a red 10x10 square top left.
            string source = SavePicture("in.png", ImageFormat.Png, 100, 50, g => g.FillRectangle(Brushes.Red, 0, 0, 10, 10));
            DTO.Job job = NewJob(TransformationDefName.PictureToPicture, source, "out.png");
            AddFilter(job, FilterDefName.Border, PropertyDefName.BorderThickness, "4", PropertyDefName.BorderColor, "Lime");
            AddFilter(job, FilterDefName.Rotate, PropertyDefName.RotateAngle, "90", PropertyDefName.RotateResizeMode, "Resize canvas");

            DTO.Transformation tf = Run(job);

            AssertReady(tf);
            using (var result = new Bitmap(Path.Combine(_folder, "out", "out.png")))
            {
                // 108x58 with the border, turned a quarter clockwise: the red square is top right.
                Assert.Equal(new Size(58, 108), result.Size);
                AssertColor(Color.Lime, result.GetPixel(1, 1));
                // The red square lies at 4..13 in both axes once the border is added. A quarter
                // turn clockwise maps (x, y) to (57 - y, x), so it lands at x 44..53 and y 4..13,
                // and (48, 8) is inside it.
                AssertColor(Color.Red, result.GetPixel(48, 8));
                AssertColor(Color.Blue, result.GetPixel(29, 54));
            }
        }

        [Fact]
        public void PictureToPicture_Jpeg_CropResizeRotateCroppedAndDisplaymode()
        {
            // 200x100: red left half, blue right half.
            string source = SavePicture("in.jpg", ImageFormat.Jpeg, 200, 100, g => g.FillRectangle(Brushes.Red, 0, 0, 100, 100));
            DTO.Job job = NewJob(TransformationDefName.PictureToPicture, source, "out.jpg");
            AddFilter(job, FilterDefName.Crop, PropertyDefName.CropX, "50", PropertyDefName.CropY, "0", PropertyDefName.Width, "100", PropertyDefName.Height, "100");
            AddFilter(job, FilterDefName.Resize, PropertyDefName.Width, "50", PropertyDefName.Height, "50");
            AddFilter(job, FilterDefName.Rotate, PropertyDefName.RotateAngle, "180", PropertyDefName.RotateResizeMode, "Crop image");
            // Mono cannot store the display mode in a new bitmap; the job still ends well.
            AddFilter(job, FilterDefName.Displaymode, PropertyDefName.Displaymode, "Stretch");

            DTO.Transformation tf = Run(job);

            AssertReady(tf);
            using (var result = new Bitmap(Path.Combine(_folder, "out", "out.jpg")))
            {
                Assert.Equal(new Size(50, 50), result.Size);
                // Cropping from x 50 with width 100 keeps red at 0..49 and blue at 50..99. Halving
                // gives red 0..24 and blue 25..49. The half turn swaps them, so blue is at 0..24
                // and red at 25..49. Both probes stay away from the edge at 25, where JPEG blurs
                // the colours.
                AssertColor(Color.Blue, result.GetPixel(8, 25));
                AssertColor(Color.Red, result.GetPixel(42, 25));
            }
        }

        #endregion

        #region HtmlToPicture

        [Fact]
        public void HtmlToPicture_RendersThePageAtTheBrowserSize()
        {
            const string page = "<html><body style='margin:0;background:#00ff00'><div style='width:100px;height:100px;background:#ff0000'></div></body></html>";
            using (var server = new PageServer(page))
            {
                DTO.Job job = NewJob(TransformationDefName.HtmlToPicture, server.Url, "page.png");
                job.Transformations[0].Sources[0].TimeoutSec = 60;
                AddFilter(job, FilterDefName.Browsersize, PropertyDefName.Width, "400", PropertyDefName.Height, "300");
                AddFilter(job, FilterDefName.Wait, PropertyDefName.WaitTimeSec, "1");
                AddFilter(job, FilterDefName.Resize, PropertyDefName.Width, "200", PropertyDefName.Height, "150");

                DTO.Transformation tf = Run(job);

                AssertReady(tf);
                // This shows the picture came from this server's page.
                Assert.True(server.Requests > 0);
                using (var result = new Bitmap(Path.Combine(_folder, "out", "page.png")))
                {
                    Assert.Equal(new Size(200, 150), result.Size);
                    // The 400x300 page is halved, so the 100x100 red div covers 0..49 and the rest
                    // is the #00ff00 body, which equals Lime.
                    AssertColor(Color.Red, result.GetPixel(25, 25));
                    AssertColor(Color.Lime, result.GetPixel(150, 100));
                }
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void HtmlToPicture_PageThatDoesNotAnswerInTime_IsAnErrorOrPicturedAsLoaded(bool timeoutError)
        {
            // accepts the connection and never answers
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
                DTO.Job job = NewJob(TransformationDefName.HtmlToPicture, url, "page.png");
                // Kept short so each case ends within seconds.
                job.Transformations[0].Sources[0].TimeoutSec = 3;
                job.Transformations[0].Sources[0].TimeoutError = timeoutError;

                DTO.Transformation tf = Run(job);

                // A timeout may end as either status. Without TimeoutError, whatever has loaded is
                // pictured.
                if (timeoutError)
                    Assert.Contains(tf.StatusAsEnum, new[] { TfStatus.TimedOut, TfStatus.EndedExceptionally });
                else
                    AssertReady(tf);
                Assert.Equal(!timeoutError, File.Exists(Path.Combine(_folder, "out", "page.png")));
            }
            finally
            {
                listener.Stop();
            }
        }

        #endregion

        #region ExcelToPicture

        [Theory]
        [InlineData("xls")]
        [InlineData("xlsx")]
        public void ExcelToPicture_DrawsTheRangeOfTheChosenSheet(string extension)
        {
            string source = Path.Combine(_folder, "in." + extension);
            SaveWorkbook(extension == "xls" ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook(), source);
            DTO.Job job = NewJob(TransformationDefName.ExcelToPicture, source, "sheet.png");
            AddFilter(job, FilterDefName.ExcelView, PropertyDefName.ExcelWorksheet, "Data", PropertyDefName.ExcelRange, "A1:B2",
                PropertyDefName.ExcelDisplayGridlines, "True", PropertyDefName.ExcelDisplayZeros, "False");

            DTO.Transformation tf = Run(job);

            AssertReady(tf);
            using (var result = new Bitmap(Path.Combine(_folder, "out", "sheet.png")))
            {
                // columns of 10 and 20 characters (70 and 140 pixels), rows of 30 points (40 pixels)
                Assert.Equal(new Size(210, 80), result.Size);
                // B2 spans x 70..209 and y 40..79.
                AssertColor(Color.Red, result.GetPixel(175, 60));
                // A2 holds 0, which is not shown: no dark pixel in the cell, gridline at its edge.
                for (int x = 1; x < 68; x++)
                    for (int y = 41; y < 79; y++)
                        Assert.True(result.GetPixel(x, y).GetBrightness() > 0.5f, "dark pixel at " + x + "," + y);
                // At x 69, just inside the A2/B2 border, the gridline is expected because
                // ExcelDisplayGridlines is True.
                Assert.NotEqual(Color.White.ToArgb(), result.GetPixel(69, 60).ToArgb());
            }
        }

        [Fact]
        public void ExcelToPicture_MissingWorksheet_EndsInErrorAndLogsTheReason()
        {
            string source = Path.Combine(_folder, "in.xlsx");
            SaveWorkbook(new XSSFWorkbook(), source);
            DTO.Job job = NewJob(TransformationDefName.ExcelToPicture, source, "sheet.png");
            AddFilter(job, FilterDefName.ExcelView, PropertyDefName.ExcelWorksheet, "Missing");

            DTO.Transformation tf = Run(job);

            // A missing sheet passes validation and fails only while the file is being made, so
            // the status is EndedExceptionally rather than Invalid, and the reason goes to the
            // result log.
            Assert.Equal(TfStatus.EndedExceptionally, tf.StatusAsEnum);
            Assert.Contains("Unable to create file", tf.StatusInfo);
            Assert.Contains(BL.ResultLog.GetAllWithParents(), log => log.Info == "Worksheet not found: Missing");
            Assert.False(File.Exists(Path.Combine(_folder, "out", "sheet.png")));
        }

        // sheet "First" (active) and sheet "Data": A1 "Name", B1 "Value", A2 0, B2 red fill
        private static void SaveWorkbook(IWorkbook workbook, string path)
        {
            workbook.CreateSheet("First").CreateRow(0).CreateCell(0).SetCellValue("not this one");
            ISheet sheet = workbook.CreateSheet("Data");
            // Widths are in 1/256 of a character, so these are 10 and 20 characters.
            sheet.SetColumnWidth(0, 10 * 256);
            sheet.SetColumnWidth(1, 20 * 256);
            IRow header = sheet.CreateRow(0);
            // 30 points at 96 dpi is 40 pixels.
            header.HeightInPoints = 30;
            header.CreateCell(0).SetCellValue("Name");
            header.CreateCell(1).SetCellValue("Value");
            IRow row = sheet.CreateRow(1);
            row.HeightInPoints = 30;
            row.CreateCell(0).SetCellValue(0);
            ICellStyle red = workbook.CreateCellStyle();
            red.FillPattern = FillPattern.SolidForeground;
            red.FillForegroundColor = NPOI.HSSF.Util.HSSFColor.Red.Index;
            row.CreateCell(1).CellStyle = red;
            // This row 3 lies outside A1:B2 and must not widen the picture.
            sheet.CreateRow(2).CreateCell(0).SetCellValue("outside the range");
            // The active sheet is "First", so the picture can only show "Data" if the worksheet
            // filter chooses by name.
            workbook.SetActiveSheet(0);
            using (var file = File.Create(path))
                workbook.Write(file);
        }

        #endregion

        #region validation

        [Theory]
        [InlineData(TransformationDefName.PictureToPicture, "crop", "Size (width x height) out of range (Minimum 1 x 1)")]
        [InlineData(TransformationDefName.PictureToPicture, "displaymode", "Invalid displaymode: ter")]
        [InlineData(TransformationDefName.PictureToPicture, "nosource", "Source required.")]
        [InlineData(TransformationDefName.HtmlToPicture, "crop", "Size (width x height) out of range (Minimum 1 x 1)")]
        [InlineData(TransformationDefName.HtmlToPicture, "displaymode", "Invalid displaymode: ter")]
        [InlineData(TransformationDefName.ExcelToPicture, "worksheet", "Worksheetname is invalid")]
        [InlineData(TransformationDefName.PictureToPicture, "text", "Size (width x height) out of range (Minimum 1 x 1)")]
        [InlineData(TransformationDefName.HtmlToPicture, "text", "Size (width x height) out of range (Minimum 1 x 1)")]
        [InlineData(TransformationDefName.ExcelToPicture, "text", "Size (width x height) out of range (Minimum 1 x 1)")]
        public void Validation_ReportsTheErrorAndWritesNothing(TransformationDefName kind, string fault, string message)
        {
            // Validation must reject the job before the source is read, so an unreachable port, or
            // a PNG given to ExcelToPicture, is enough here.
            string source = kind == TransformationDefName.HtmlToPicture
                ? "http://127.0.0.1:1/"
                : SavePicture("in.png", ImageFormat.Png, 20, 20, g => { });
            DTO.Job job = NewJob(kind, source, "out.png");
            if (fault == "crop")
                AddFilter(job, FilterDefName.Crop, PropertyDefName.CropX, "0", PropertyDefName.CropY, "0", PropertyDefName.Width, "0", PropertyDefName.Height, "10");
            if (fault == "displaymode")
                AddFilter(job, FilterDefName.Displaymode, PropertyDefName.Displaymode, "ter");
            if (fault == "text")
                AddFilter(job, FilterDefName.Resize, PropertyDefName.Width, "wide", PropertyDefName.Height, "10");
            if (fault == "worksheet")
                AddFilter(job, FilterDefName.ExcelView, PropertyDefName.ExcelWorksheet, "a/b");
            var messages = new List<string>();

            // Sources are dropped only after the job is saved and read back, so the stored job
            // stays valid and only the run sees none.
            DTO.Transformation tf = Run(job, messages, fault == "nosource");

            Assert.Equal(TfStatus.Invalid, tf.StatusAsEnum);
            Assert.Contains(message, tf.StatusInfo);
            // The message must appear both in StatusInfo and through OnResultready.
            Assert.Contains(messages, m => m.Contains(message));
            Assert.False(File.Exists(Path.Combine(_folder, "out", "out.png")));
        }

        #endregion

        #region helpers

        /// <summary>
        /// A job made with BL.Job's calls: one transformation of the kind, from the source to
        /// out/fileName.
        /// </summary>
        private DTO.Job NewJob(TransformationDefName kind, string source, string fileName)
        {
            var job = new DTO.Job
            {
                JobName = kind.ToString(),
                Enabled = true,
                DefaultDestinationDirectory = Path.Combine(_folder, "out"),
                Transformations = new List<DTO.Transformation>()
            };
            // The code expects the new transformation to already hold one source.
            DTO.Transformation tf = BL.Job.AddNewTransformation(job, BL.TransformationDef.GetByNameAsEnum(kind), job.DataChangedDetector, true);
            tf.FileName = fileName;
            tf.Sources[0].SourcePath = source;
            return job;
        }

        /// <summary>
        /// Adds a filter with its default properties through BL.Transformation.AddFilter and
        /// sets the given (name, value) pairs.
        /// </summary>
        private static void AddFilter(DTO.Job job, FilterDefName name, params object[] values)
        {
            DTO.Filter filter = BL.Transformation.AddFilter(job.Transformations[0], BL.FilterDef.GetByFilterDefNameAsEnum(name), job.DataChangedDetector);
            // Values must alternate a PropertyDefName and a string. An odd count or other types
            // throw here.
            for (int i = 0; i < values.Length; i += 2)
                filter.GetPropertyByEnum((PropertyDefName)values[i]).PropertyValue = (string)values[i + 1];
        }

        /// <summary>
        /// Saves the job, reads it back and runs its transformation as the scheduler does.
        /// </summary>
        private static DTO.Transformation Run(DTO.Job job, List<string> messages = null, bool withoutSource = false)
        {
            BL.Job.Save(job, true, false);
            // The run uses the stored job, not the object built in memory.
            job = BL.Job.GetById(job.Id, int.MaxValue);
            DTO.Transformation tf = job.Transformations.Single();
            if (withoutSource)
                tf.Sources.Clear();
            var processor = new BL.TransformationProcessor(job, tf);
            if (messages != null)
                processor.OnResultready += (id, info, data, severity) => messages.Add(info);
            // The status is set on tf, which is returned to the caller for the asserts.
            processor.StartExecute(CancellationToken.None);
            return tf;
        }

        private string SavePicture(string name, ImageFormat format, int width, int height, Action<Graphics> draw)
        {
            string path = Path.Combine(_folder, name);
            using (var bitmap = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // Blue is the background that every test's colour checks rely on.
                    g.Clear(Color.Blue);
                    draw(g);
                }
                bitmap.Save(path, format);
            }
            return path;
        }

        private static void AssertReady(DTO.Transformation tf)
        {
            // On failure, the status and its info are shown.
            Assert.True(tf.StatusAsEnum == TfStatus.Ready, tf.StatusAsEnum + ": " + tf.StatusInfo);
        }

        // JPEG and scaling change colors a little
        private static void AssertColor(Color expected, Color actual)
        {
            // Probe points sit away from colour edges, so a difference of under 60 per channel is
            // enough.
            Assert.True(Math.Abs(expected.R - actual.R) < 60 && Math.Abs(expected.G - actual.G) < 60 && Math.Abs(expected.B - actual.B) < 60,
                "expected " + expected + ", got " + actual);
        }

        /// <summary>
        /// Serves one page on 127.0.0.1 (a free port) until disposed.
        /// </summary>
        private sealed class PageServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            private readonly byte[] _page;
            public readonly string Url;
            public int Requests;

            public PageServer(string page)
            {
                _page = Encoding.UTF8.GetBytes(page);
                // HttpListener needs an explicit port in its prefix, so a free port is taken from
                // the operating system and released again. Another process could claim it before
                // the HttpListener starts.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = "http://127.0.0.1:" + port + "/";
                _listener.Prefixes.Add(Url);
                _listener.Start();
                _listener.BeginGetContext(Answer, null);
            }

            private void Answer(IAsyncResult result)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.EndGetContext(result);
                    // The next request is accepted before this one is served, so requests can
                    // overlap.
                    _listener.BeginGetContext(Answer, null);
                }
                catch (Exception)
                {
                    // After Close, EndGetContext throws, and the callback stops without rearming.
                    return; // stopped
                }
                // Callbacks run on pool threads while the test reads Requests.
                Interlocked.Increment(ref Requests);
                context.Response.ContentType = "text/html";
                context.Response.OutputStream.Write(_page, 0, _page.Length);
                context.Response.Close();
            }

            public void Dispose()
            {
                _listener.Close();
            }
        }

        #endregion
    }
}
