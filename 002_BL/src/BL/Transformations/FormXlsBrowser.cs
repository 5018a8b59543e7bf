using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Cylerio.CommonLibrary.Extensions;
using BL.Enums;
using DTO.Enums;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using BorderStyle = NPOI.SS.UserModel.BorderStyle;
using HorizontalAlignment = NPOI.SS.UserModel.HorizontalAlignment;

namespace BL.Transformations
{
    /// <summary>
    /// Form that shows an Excel worksheet (.xls or .xlsx) and saves it as a picture. Do_Xls2Picture
    /// runs it on its own STA thread. The workbook is read with NPOI; the worksheet and range of the
    /// ExcelView filter (or the active sheet and its used cells) are drawn with their column widths,
    /// row heights, fills, borders, fonts and alignment, with or without gridlines and zeros, into
    /// a bitmap that is saved as PNG to the destination file. Then the form closes; errors are
    /// logged and leave no file.
    /// </summary>
    [ComVisible(false)]
    public class FormXlsBrowser : Form
    {
        #region Properties
        private readonly DTO.Transformation _dtoTransformation;

        private readonly string _xlsFile;

        private readonly string _destinationFile;

        /// <summary>
        /// Lets the off-screen form appear without taking focus from the active window.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }
        #endregion Properties

        #region Constructors
        public FormXlsBrowser(DTO.Transformation dtoTransformation, string xlsFile, string destinationFile)
        {
            InitializeComponent();
            _dtoTransformation = dtoTransformation;
            _xlsFile = xlsFile;
            _destinationFile = destinationFile;
        }
        #endregion Constructors

        #region Form events
        /// <summary>
        /// Close runs after success and after failure alike, so the form never stays open.
        /// </summary>
        private void FormXlsBrowser_Shown(object sender, EventArgs e)
        {
            try
            {
                using (Bitmap bitmap = DrawWorksheet())
                {
                    bitmap.Save(_destinationFile, ImageFormat.Png);
                }
            }
            catch (Exception ex)
            {
                // A bitmap saved only in part is removed, so a failure leaves no file.
                if (File.Exists(_destinationFile))
                    File.Delete(_destinationFile);
                var logger = new LogWriter(LogMode.Database);
                logger.WriteMessage(_dtoTransformation.Id, ex.Message, ex.ToString(), SeverityFlag.FatalOnTransformationLevel);
            }
            Close();
        }
        #endregion Form events

        #region Drawing
        private Bitmap DrawWorksheet()
        {
            IWorkbook workbook;
            // FileShare.ReadWrite allows reading a workbook that another process still has open
            // for writing.
            using (var stream = new FileStream(_xlsFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                workbook = WorkbookFactory.Create(stream);
            }

            // The ExcelView filter chooses sheet, range, gridlines and zeros; without it (or with
            // empty values) the workbook's own active sheet, used range and view settings count.
            DTO.Filter view = _dtoTransformation.Filters.Find(f => f.FilterDefNameAsEnum == FilterDefName.ExcelView);
            string worksheet = GetViewProperty(view, PropertyDefName.ExcelWorksheet);
            string range = GetViewProperty(view, PropertyDefName.ExcelRange);

            // GetSheet returns null for an unknown name, which the next check turns into an error.
            ISheet sheet = worksheet.IsNullOrBlanc() ? workbook.GetSheetAt(workbook.ActiveSheetIndex) : workbook.GetSheet(worksheet);
            if (sheet == null)
                throw new ApplicationException("Worksheet not found: " + worksheet);

            bool displayGridlines = GetViewBool(view, PropertyDefName.ExcelDisplayGridlines, sheet.DisplayGridlines);
            bool displayZeros = GetViewBool(view, PropertyDefName.ExcelDisplayZeros, sheet.DisplayZeros);

            // For example, "B2:D10" gives rows 1–9 and columns 1–3, all zero-based.
            CellRangeAddress area = range.IsNullOrBlanc() ? GetUsedRange(sheet) : CellRangeAddress.ValueOf(range.Trim());
            if (area == null)
                throw new ApplicationException("Worksheet is empty: " + sheet.SheetName);

            // Pixel edges of every column and row of the area.
            int columns = area.LastColumn - area.FirstColumn + 1;
            // For example, rows 1–9 give 9 rows; the edge arrays then hold one more entry than
            // there are rows or columns, starting at 0.
            int rows = area.LastRow - area.FirstRow + 1;
            var x = new int[columns + 1];
            var y = new int[rows + 1];
            for (int c = 0; c < columns; c++)
                x[c + 1] = x[c] + (sheet.IsColumnHidden(area.FirstColumn + c) ? 0 : (int)Math.Round(sheet.GetColumnWidthInPixels(area.FirstColumn + c)));
            for (int r = 0; r < rows; r++)
            {
                IRow row = sheet.GetRow(area.FirstRow + r);
                float points = row == null ? sheet.DefaultRowHeightInPoints : (row.ZeroHeight ? 0 : row.HeightInPoints);
                // Points are converted to pixels at 96 dpi. For example, 15 pt gives 20 px.
                y[r + 1] = y[r] + (int)Math.Round(points * 96 / 72);
            }
            if (x[columns] == 0 || y[rows] == 0)
                throw new ApplicationException("Range has no visible cells: " + range);

            // Cells covered by a merged region (other than its first cell) are not drawn; the first
            // cell is drawn over the whole region.
            var mergedAreas = new Dictionary<long, CellRangeAddress>();
            var coveredCells = new HashSet<long>();
            for (int i = 0; i < sheet.NumMergedRegions; i++)
            {
                CellRangeAddress merged = sheet.GetMergedRegion(i);
                // Merged regions are looked up by their top-left cell.
                mergedAreas[Key(merged.FirstRow, merged.FirstColumn)] = merged;
                for (int r = merged.FirstRow; r <= merged.LastRow; r++)
                    for (int c = merged.FirstColumn; c <= merged.LastColumn; c++)
                        if (r != merged.FirstRow || c != merged.FirstColumn)
                            coveredCells.Add(Key(r, c));
            }

            // The bitmap is exactly as large as the visible columns and rows of the area.
            var bitmap = new Bitmap(x[columns], y[rows], PixelFormat.Format32bppArgb);
            bitmap.SetResolution(96, 96);
            var formatter = new DataFormatter(CultureInfo.CurrentCulture);
            IFormulaEvaluator evaluator = workbook.GetCreationHelper().CreateFormulaEvaluator();
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                if (displayGridlines)
                {
                    // Each gridline sits on the last pixel of its column or row, the same pixel
                    // the right and bottom borders use.
                    using (var pen = new Pen(Color.FromArgb(208, 215, 229)))
                    {
                        for (int c = 1; c <= columns; c++)
                            g.DrawLine(pen, x[c] - 1, 0, x[c] - 1, y[rows]);
                        for (int r = 1; r <= rows; r++)
                            g.DrawLine(pen, 0, y[r] - 1, x[columns], y[r] - 1);
                    }
                }

                for (int r = 0; r < rows; r++)
                {
                    IRow row = sheet.GetRow(area.FirstRow + r);
                    if (row == null)
                        continue;
                    for (int c = 0; c < columns; c++)
                    {
                        ICell cell = row.GetCell(area.FirstColumn + c);
                        if (cell == null || coveredCells.Contains(Key(cell.RowIndex, cell.ColumnIndex)))
                            continue;

                        // The cell's rectangle, over the whole merged region where it starts one.
                        int lastC = c, lastR = r;
                        CellRangeAddress merged;
                        if (mergedAreas.TryGetValue(Key(cell.RowIndex, cell.ColumnIndex), out merged))
                        {
                            // A region that reaches past the area is cut at the area's last column
                            // and row.
                            lastC = Math.Min(merged.LastColumn - area.FirstColumn, columns - 1);
                            lastR = Math.Min(merged.LastRow - area.FirstRow, rows - 1);
                        }
                        var rect = Rectangle.FromLTRB(x[c], y[r], x[lastC + 1], y[lastR + 1]);
                        // Cells in hidden columns or zero-height rows have no pixels to draw.
                        if (rect.Width == 0 || rect.Height == 0)
                            continue;

                        ICellStyle style = cell.CellStyle;
                        if (style.FillPattern == FillPattern.SolidForeground)
                        {
                            using (var brush = new SolidBrush(GetColor(style.FillForegroundColorColor, Color.White)))
                                g.FillRectangle(brush, rect);
                        }
                        else if (merged != null)
                        {
                            // hides the gridlines inside the merged region
                            g.FillRectangle(Brushes.White, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
                        }
                        DrawBorders(g, style, rect);

                        string text = GetCellText(cell, formatter, evaluator, displayZeros);
                        if (text.Length == 0)
                            continue;

                        // Text that is left aligned and not wrapped runs on over the empty cells to
                        // its right, as Excel shows it.
                        bool isNumber = GetResultType(cell) == CellType.Numeric;
                        HorizontalAlignment alignment = style.Alignment;
                        if (alignment == HorizontalAlignment.General)
                            alignment = isNumber ? HorizontalAlignment.Right : (GetResultType(cell) == CellType.Boolean ? HorizontalAlignment.Center : HorizontalAlignment.Left);
                        var textRect = rect;
                        if (alignment == HorizontalAlignment.Left && !style.WrapText && merged == null)
                        {
                            int next = c + 1;
                            // The text runs on until the first non-empty cell, the first cell
                            // inside a merged region, or the end of the area.
                            while (next < columns && IsEmpty(row.GetCell(area.FirstColumn + next)) && !coveredCells.Contains(Key(cell.RowIndex, area.FirstColumn + next)))
                                next++;
                            textRect = Rectangle.FromLTRB(x[c], y[r], x[next], y[lastR + 1]);
                        }
                        DrawText(g, workbook, style, text, textRect, alignment);
                    }
                }
            }
            return bitmap;
        }

        private static void DrawText(Graphics g, IWorkbook workbook, ICellStyle style, string text, Rectangle rect, HorizontalAlignment alignment)
        {
            IFont font = style.GetFont(workbook);
            FontStyle fontStyle = FontStyle.Regular;
            if (font.IsBold) fontStyle |= FontStyle.Bold;
            if (font.IsItalic) fontStyle |= FontStyle.Italic;
            if (font.IsStrikeout) fontStyle |= FontStyle.Strikeout;
            if (font.Underline != FontUnderlineType.None) fontStyle |= FontStyle.Underline;

            Color color = Color.Black;
            // The font's colour depends on the file format; an HSSFFont only occurs in an
            // HSSFWorkbook, which makes the cast hold.
            if (font is XSSFFont)
                color = GetColor(((XSSFFont)font).GetXSSFColor(), Color.Black);
            else if (font is HSSFFont)
                color = GetColor(((HSSFFont)font).GetHSSFColor((HSSFWorkbook)workbook), Color.Black);

            // A font height of zero falls back to 11 points.
            using (var drawFont = new Font(font.FontName, (float)(font.FontHeightInPoints > 0 ? font.FontHeightInPoints : 11), fontStyle, GraphicsUnit.Point))
            using (var brush = new SolidBrush(color))
            using (var format = new StringFormat())
            {
                format.Trimming = StringTrimming.None;
                if (!style.WrapText)
                    format.FormatFlags |= StringFormatFlags.NoWrap;
                format.Alignment = alignment == HorizontalAlignment.Right ? StringAlignment.Far
                    : (alignment == HorizontalAlignment.Center || alignment == HorizontalAlignment.CenterSelection ? StringAlignment.Center : StringAlignment.Near);
                // Anything other than Top or Center is drawn at the bottom.
                format.LineAlignment = style.VerticalAlignment == VerticalAlignment.Top ? StringAlignment.Near
                    : (style.VerticalAlignment == VerticalAlignment.Center ? StringAlignment.Center : StringAlignment.Far);
                // This leaves 2 px of padding on each side and keeps the text off the bottom
                // gridline.
                var textRect = new RectangleF(rect.X + 2, rect.Y, rect.Width - 4, rect.Height - 1);
                // The clip keeps text that has no room from spilling past its cell or its run-on
                // rectangle.
                g.SetClip(rect);
                g.DrawString(text, drawFont, brush, textRect, format);
                g.ResetClip();
            }
        }

        private static void DrawBorders(Graphics g, ICellStyle style, Rectangle rect)
        {
            DrawBorder(g, style.BorderTop, rect.Left, rect.Top, rect.Right - 1, rect.Top);
            DrawBorder(g, style.BorderBottom, rect.Left, rect.Bottom - 1, rect.Right - 1, rect.Bottom - 1);
            DrawBorder(g, style.BorderLeft, rect.Left, rect.Top, rect.Left, rect.Bottom - 1);
            DrawBorder(g, style.BorderRight, rect.Right - 1, rect.Top, rect.Right - 1, rect.Bottom - 1);
        }

        private static void DrawBorder(Graphics g, BorderStyle border, int x1, int y1, int x2, int y2)
        {
            if (border == BorderStyle.None)
                return;
            // Thick and Double are drawn 3 px wide, every Medium style 2 px, and all others 1 px.
            float width = border == BorderStyle.Thick || border == BorderStyle.Double ? 3 : (border == BorderStyle.Medium || border.ToString().StartsWith("Medium") ? 2 : 1);
            using (var pen = new Pen(Color.Black, width))
                g.DrawLine(pen, x1, y1, x2, y2);
        }

        // The text Excel shows for the cell: formatted value, formula result, "" for a hidden zero.
        private static string GetCellText(ICell cell, DataFormatter formatter, IFormulaEvaluator evaluator, bool displayZeros)
        {
            CellType type = GetResultType(cell);
            // For a formula, NumericCellValue is the cached result, so a formula that results in
            // zero is hidden too.
            if (!displayZeros && type == CellType.Numeric && cell.NumericCellValue == 0)
                return "";
            if (cell.CellType != CellType.Formula)
                return formatter.FormatCellValue(cell);
            try
            {
                return formatter.FormatCellValue(cell, evaluator);
            }
            catch (Exception)
            {
                // A formula NPOI cannot evaluate shows its last stored result.
                switch (type)
                {
                    case CellType.Numeric:
                        return formatter.FormatRawCellContents(cell.NumericCellValue, cell.CellStyle.DataFormat, cell.CellStyle.GetDataFormatString());
                    case CellType.Boolean:
                        return cell.BooleanCellValue ? "TRUE" : "FALSE";
                    case CellType.String:
                        return cell.StringCellValue;
                    default:
                        return "";
                }
            }
        }

        private static CellType GetResultType(ICell cell)
        {
            return cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
        }

        private static bool IsEmpty(ICell cell)
        {
            return cell == null || cell.CellType == CellType.Blank || (cell.CellType == CellType.String && cell.StringCellValue.Length == 0);
        }

        // From the first to the last row and column that hold a cell.
        private static CellRangeAddress GetUsedRange(ISheet sheet)
        {
            int firstColumn = int.MaxValue, lastColumn = -1, firstRow = -1, lastRow = -1;
            for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row == null || row.FirstCellNum < 0)
                    continue;
                if (firstRow < 0)
                    firstRow = r;
                lastRow = r;
                firstColumn = Math.Min(firstColumn, row.FirstCellNum);
                // LastCellNum is one past the last cell, so 1 is subtracted.
                lastColumn = Math.Max(lastColumn, row.LastCellNum - 1);
            }
            // Null means the sheet has no cells; the caller reports it as empty.
            return firstRow < 0 ? null : new CellRangeAddress(firstRow, lastRow, firstColumn, lastColumn);
        }

        private static Color GetColor(IColor color, Color defaultColor)
        {
            byte[] rgb = null;
            if (color is XSSFColor)
            {
                var xssfColor = (XSSFColor)color;
                if (xssfColor.IsAuto)
                    return defaultColor;
                rgb = xssfColor.RGBWithTint;
                // an indexed color of the standard palette
                HSSFColor paletteColor;
                // When a colour has no RGB value, its index is looked up in the standard palette.
                if (rgb == null && HSSFColor.GetIndexHash().TryGetValue(xssfColor.Indexed, out paletteColor))
                    rgb = paletteColor.RGB;
            }
            else if (color is HSSFColor)
            {
                var hssfColor = (HSSFColor)color;
                // The automatic colour gives the default: black for text and white for fills.
                if (hssfColor.Indexed == HSSFColor.Automatic.Index)
                    return defaultColor;
                rgb = hssfColor.RGB;
            }
            // Only the last three bytes are read, so both an RGB and an ARGB array give red, green
            // and blue.
            return rgb == null || rgb.Length < 3 ? defaultColor : Color.FromArgb(rgb[rgb.Length - 3], rgb[rgb.Length - 2], rgb[rgb.Length - 1]);
        }

        private static string GetViewProperty(DTO.Filter view, PropertyDefName name)
        {
            DTO.Property property = view == null ? null : view.GetPropertyByEnum(name);
            return property == null || property.PropertyValue == null ? "" : property.PropertyValue;
        }

        private static bool GetViewBool(DTO.Filter view, PropertyDefName name, bool defaultValue)
        {
            bool value;
            // A value that is empty or cannot be parsed falls back to the sheet's own setting.
            return bool.TryParse(GetViewProperty(view, name).Trim(), out value) ? value : defaultValue;
        }

        private static long Key(int row, int column)
        {
            // The row sits in the upper bits and the column in the lower 16. For example, row 3,
            // column 2 gives 196610.
            return ((long)row << 16) | (uint)column;
        }
        #endregion Drawing

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // FormXlsBrowser
            // 
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(330, 303);
            ControlBox = false;
            Location = new System.Drawing.Point(-2000, -2000);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormXlsBrowser";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "Media preview";
            Shown += FormXlsBrowser_Shown;
            ResumeLayout(false);
        }
        #endregion Windows Form Designer generated code
    }
}
