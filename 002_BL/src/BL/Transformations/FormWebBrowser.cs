/*
 * Loads a web page into an off-screen browser form, runs a transformation's filters one step at a
 * time, then renders the page into a bitmap and optionally saves it as BMP. On Load, a leading
 * Browsersize filter is applied before navigation, the page is loaded with the source's proxy and
 * headers, and the filter chain starts once loading completes. Each filter schedules the next
 * through the shared timer, and _filterIndex tracks progress. When the index runs past the list,
 * CreatePicture captures the page and closes the form. Errors during loading or a timer step are
 * logged with the transformation id, or traced if there is none, and also close the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Cylerio.CommonLibrary.Extensions;
using BL.Enums;
using MediaServerConstants;
using DTO;
using DTO.Enums;
using System.Diagnostics;

namespace BL.Transformations
{
    /// <summary>
    /// Webbrowser used for creating a webpage picture.
    /// </summary>
    [ComVisible(false)]
    public class FormWebBrowser : Form
    {
        /// <summary>
        /// Default capture size comes from the largest screen; for example, a 1920x1080 screen
        /// gives 1916x1041 until a Browsersize filter replaces it.
        /// </summary>
        private int _browserWidth = Common.MaxScreenSize().Width - 4;  // screen width less border of 2 pixels on each side
        private int _browserHeight = Common.MaxScreenSize().Height - 39;  // screen height less the windows menubar

        #region Properties (3)
        /// <summary>
        /// Assigned only in CreatePicture, so it stays null when the form closes on an error.
        /// </summary>
        public Bitmap BrowserBitmap;

        private readonly string _tempTargetFile;

        private readonly DTO.Transformation _dtoTransformation;

        private readonly DTO.Source _accessSource;

        /// <summary>
        /// -1 means there are no filters; otherwise it is the index of the next filter to apply,
        /// and ApplyNextMediaFilter treats -1 or a value past the end as finished.
        /// </summary>
        private int _filterIndex;

        private readonly string _mediaSource;

        private readonly int _timeoutSec;

        /// <summary>
        /// When false, a load timeout is ignored and capture continues as long as the document body
        /// exists.
        /// </summary>
        private readonly bool _timeoutError;

        /// <summary>
        /// Returning true lets the form appear without taking focus from the active window.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        public bool EnableSendToBack { get; set; }
        #endregion Properties

        #region Constructors (1)

        public FormWebBrowser(DTO.Transformation transformation, DTO.Source accessSource, string mediaSource, string tempTargetfile)
        {
            InitializeComponent();

            webBrowser.Dock = DockStyle.Fill;
            webBrowser.MinimumSize = new Size(20, 20);
            webBrowser.ScriptErrorsSuppressed = true;

            // Initial size only; a Browsersize filter overwrites ClientSize later.
            ClientSize = new Size(1024, 768);  
            
            _dtoTransformation = transformation;
            _accessSource = accessSource;
            _tempTargetFile = tempTargetfile;

            if (transformation == null || _dtoTransformation.Filters.Count == 0)
            {
                _filterIndex = -1;
            }
            else
            {
                _filterIndex = 0;
            }
            _mediaSource = mediaSource;
            _timeoutSec = accessSource.TimeoutSec;
            _timeoutError = accessSource.TimeoutError;
            EnableSendToBack = true;
        }
        #endregion Constructors

        #region Form events
        private void FormWebBrowser_Load(object sender, EventArgs e)
        {
            try
            {
                // Add the appname to the title if it is not already there.
                if (!Text.StartsWith(Constants.ApplicationName))
                    Text = Constants.ApplicationName + " - " + Text;

                if (_dtoTransformation != null && _dtoTransformation.Filters.Count > 0)
                {
                    var filter = _dtoTransformation.Filters[0];
                    // Only the first filter is checked here, so the page lays out at the requested
                    // size before navigation; advancing the index keeps the chain from applying it
                    // a second time.
                    if (filter.FilterDefNameAsEnum == FilterDefName.Browsersize)
                    {
                        ApplyBrowserSizeFilter(filter);
                        _filterIndex++;
                    }
                }
                Navigate(_accessSource);

                // A timeout throws only when _timeoutError is set; otherwise a partially loaded
                // page may still be captured.
                if (!Common.WaitForWebBrowserCompleted(webBrowser, _timeoutSec))
                    if (_timeoutError) throw new ApplicationException("Timeout occurred loading webpage");

                if (webBrowser.Document == null || webBrowser.Document.Body == null)
                    throw new ApplicationException("Unable to load webpage");
                // With no filters, the index is -1, so this goes straight to CreatePicture.
                ApplyNextMediaFilter();
            }
            catch (Exception ex)
            {
                if (_dtoTransformation != null)
                {
                    var logger = new LogWriter(LogMode.Database);
                    logger.WriteMessage(_dtoTransformation.Id, ex.Message, ex.ToString(), SeverityFlag.FatalOnTransformationLevel);
                }
                else
                {
                    Trace.WriteLine("FormWebBrowser::FormWebBrowser_Load: " + ex);
                }
                // Closing after a failure ends the capture with BrowserBitmap left null.
                Close();
            }
        }

        private void FormWebBrowser_Shown(object sender, EventArgs e)
        {
            if (EnableSendToBack) SendToBack();
        }

        private void TimerToNextFilterTick(object sender, EventArgs e)
        {
            // The handler is removed before the step runs because ContinueWithNextFilter
            // subscribes it again each time, which keeps at most one subscription.
            timerToNextFilter.Tick -= TimerToNextFilterTick;
            try
            {
                ApplyNextMediaFilter();
            }
            catch (Exception ex)
            {
                var logger = new LogWriter(LogMode.Database);
                logger.WriteMessage(_dtoTransformation.Id, ex.Message, ex.ToString(), SeverityFlag.FatalOnTransformationLevel); 
                Close();
            }
        }
        #endregion Form events


        /// <summary>
        /// Navigates the browser to the media source.
        /// </summary>
        private void Navigate(DTO.Source accessSource)
        {
            // Only absolute URIs are accepted; the exception is caught and logged by the Load
            // handler.
            if (!Uri.IsWellFormedUriString(_mediaSource, UriKind.Absolute))
                throw new ApplicationException("this source [" + _mediaSource + "] is not a well formed uri");
            var uri = new Uri(_mediaSource);

            // Navigate
            webBrowser.SetProxy(accessSource);
            var additionalheaders = webBrowser.CreateAdditionalHeadersFromSource(accessSource);
            webBrowser.ScriptErrorsSuppressed = true;
            webBrowser.Navigate(uri, "", null, additionalheaders);
        }

        #region Browserfilters
        private void ApplyNextMediaFilter()
        {
            // Example: with three filters where the first is Browsersize, Load sets the index to
            // 1, successive ticks apply filters 1 and 2, and index 3 leads to CreatePicture.
            if (_filterIndex >= 0 && _filterIndex < _dtoTransformation.Filters.Count)
            {
                ApplyMediaFilter(_dtoTransformation.Filters[_filterIndex]);
                _filterIndex++;
            }
            else CreatePicture();
        }
        private void ApplyMediaFilter(DTO.Filter gfilter)
        {
            FilterDefName index = gfilter.FilterDefNameAsEnum;
            switch (index)
            {
                case FilterDefName.Browsersize:
                    ApplyBrowserSizeFilter(gfilter);
                    ContinueWithNextFilter(0);
                    break;
                case FilterDefName.Wait:
                    // apply delay on next applymediafilter
                    int waitTimeSec = int.Parse(gfilter.GetPropertyByEnum(PropertyDefName.WaitTimeSec).PropertyValue);
                    ContinueWithNextFilter(waitTimeSec);
                    break;
                default:
                    ContinueWithNextFilter(0);
                    break;
            }
        }
        private void ApplyBrowserSizeFilter(DTO.Filter gfilter)
        {
            _browserWidth = int.Parse(gfilter.GetPropertyByEnum(PropertyDefName.Width).PropertyValue);
            _browserHeight = int.Parse(gfilter.GetPropertyByEnum(PropertyDefName.Height).PropertyValue);
            // Sizes are clamped to at least 116x30, so a requested width of 50 becomes 116.
            _browserWidth = Math.Max(116, _browserWidth); 
            _browserHeight = Math.Max(30, _browserHeight);
            // Setting ClientSize resizes the docked browser with the form.
            ClientSize = new Size(_browserWidth, _browserHeight);
            AutoScroll = false;
        }

        private void ContinueWithNextFilter(int delaySec)
        {
            // A delay of 0 becomes a 1 ms interval, because Timer.Interval must be positive.
            timerToNextFilter.Interval = Math.Max(1, delaySec * 1000); // at least 1 millisecond
            timerToNextFilter.Tick += TimerToNextFilterTick;
            timerToNextFilter.Start();
        }


        /// <summary>
        /// Creates the picture
        /// </summary>
        private void CreatePicture()
        {

            // Hiding overflow removes scrollbars from the rendered image.
            webBrowser.Document.Body.Style += "overflow:hidden;";
            
            // The scroll size is only traced; the bitmap size is taken from the values below.
            int width = webBrowser.Document.Body.ScrollRectangle.Width;
            int height = webBrowser.Document.Body.ScrollRectangle.Height;
            Trace.WriteLine("FormWebBrowser::CreatePicture: Scroll Width: " + width + " Height: " + height);

            // draw the picture
            width = Math.Max(webBrowser.ClientSize.Width,  _browserWidth);
            height = Math.Max(webBrowser.ClientSize.Height, _browserHeight);
            // Each side is the larger of the browser's client size and the requested size; for
            // example, a client width of 1024 with _browserWidth 1916 gives a bitmap 1916 wide.
            BrowserBitmap = new Bitmap(width, height);
            // The browser's ActiveX instance paints into the bitmap, with white as the background
            // colour.
            NativeMethods.GetImage(webBrowser.ActiveXInstance, BrowserBitmap,Color.White);
            // Saving is skipped for a blank path, and the bitmap remains available through
            // BrowserBitmap either way.
            if (!_tempTargetFile.IsNullOrBlanc())
            {
                BrowserBitmap.Save(_tempTargetFile, ImageFormat.Bmp);
            }
            // Closing after capture ends the form's work.
            Close();
        }

        #endregion Browserfilters

        #region Windows Form Designer generated code (2)
        private IContainer components;
        /// <summary>
        /// Docked to fill the form, so resizing the form resizes the rendered page.
        /// </summary>
        public WebBrowserEx webBrowser;
        /// <summary>
        /// A single timer drives every filter step; it belongs to components and is disposed with
        /// it.
        /// </summary>
        private System.Windows.Forms.Timer timerToNextFilter;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components exists once InitializeComponent has run, and disposing it also disposes
            // the timer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormWebBrowser));
            timerToNextFilter = new System.Windows.Forms.Timer(components);
            webBrowser = new WebBrowserEx();
            SuspendLayout();
            // 
            // webBrowser
            // 
            webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            webBrowser.Location = new System.Drawing.Point(0, 0);
            webBrowser.Margin = new Padding(0);
            webBrowser.Name = "webBrowser";
            webBrowser.ScriptErrorsSuppressed = true;
            webBrowser.ScrollBarsEnabled = false;
            webBrowser.Size = new Size(330, 303);
            webBrowser.TabIndex = 3;
            webBrowser.TabStop = false;
            // 
            // FormWebBrowser
            // 
            AutoScaleMode = AutoScaleMode.None;
            AutoScroll = true;
            BackColor = Color.Black;
            CausesValidation = false;
            ClientSize = new Size(330, 303);
            ControlBox = false;
            Controls.Add(webBrowser);
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            Location = new System.Drawing.Point(-2000, -2000);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormWebBrowser";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Show;
            StartPosition = FormStartPosition.Manual;
            Text = "Media preview";
            Load += FormWebBrowser_Load;
            Shown += FormWebBrowser_Shown;
            ResumeLayout(false);
        }
        #endregion Windows Form Designer generated code
    }
}
