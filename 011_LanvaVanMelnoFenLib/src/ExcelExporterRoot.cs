/*
 * Builds Excel workbooks with EPPlus and either saves them where the user picks or writes them to
 * the temp folder for a print preview. StartExport and PrintPreview collect options from a save
 * dialog, a report-selection dialog or the AdditionalSetup callback, then call
 * WriteToExcelInternal, which runs the virtual WriteToExcel directly or inside a progress dialog.
 * A subclass's WriteToExcel must call CreateWorkBook before CreateWorksheet, because the worksheet
 * is added to the package that call creates; it must call CreateWorksheet before any row helper,
 * and Save last. The writing helpers share CurrentRowIndex, so each one styles or fills whatever
 * row that index points at.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using OfficeOpenXml.Style;

namespace LanvaVan.MelnoFen.Lib {

    public partial class ExcelExporterRoot {
        /// <summary>
        /// WriteShapeHeader and WriteShapeHeaderDetails give their drawings the two shape names, so
        /// SetShapeSize can later find them by name; the font values size shape text and the
        /// GetWidth default font.
        /// </summary>
        protected const string DEFAULT_FONT = "Calibri";
        protected const int DEFAULT_FONT_SIZE = 11;
        protected const int DEFAULT_FONT_SIZE_HEADER = 14;
        protected const string DEFAULT_NAME_SHAPE_DETAILS = "shape-details";
        protected const string DEFAULT_NAME_SHAPE_HEADER = "shape-header";

        /// <summary>
        /// Both formats are applied as Excel number formats through SetFormat, not as .NET
        /// formatting of the values.
        /// </summary>
        private const string _DATE_FORMAT = "dd/MM/yyyy";
        private const string _TIMESTAMP_FORMAT = "dd/MM/yyyy hh:mm:ss";

        /// <summary>
        /// WriteToExcelInternal sets this to a new supporter when progress is shown and to null
        /// otherwise. ShowProgress, ReportProgress and IsCancellationPending read it, so they
        /// reflect the most recent write.
        /// </summary>
        private AsyncProcessProgressSupporter _asyncProcessProgressSupporter;
        /// <summary>
        /// Assigned only by CreateWorkBook; Workbook, CreateWorksheet and Save dereference it, so
        /// they fail until CreateWorkBook has run.
        /// </summary>
        private ExcelPackage _package;
        /// <summary>
        /// StartExport appends these after the built-in filters, so the order of adding fixes each
        /// filter's FilterIndex.
        /// </summary>
        private readonly List<string> _additionalFilefilters = new List<string>();
        /// <summary>
        /// ExecuteFormDialogSelectReport lists these after the default and with-details entries.
        /// </summary>
        private readonly List<string> _reportPresets = new List<string>();

        /// <summary>
        /// Runs before anything is written; returning false stops the export or preview. It may set
        /// FileNameFromAdditionalSetup.
        /// </summary>
        public delegate bool HandleAdditionalSetup(ExcelExporterRoot excelExporter);

        /// <summary>
        /// In PrintPreview a non-blank value replaces the workbook title and is then rewritten as a
        /// temp-folder path ending in ".xlsx".
        /// </summary>
        public string FileNameFromAdditionalSetup { get; set; } = string.Empty;

        /// <summary>
        /// SelectedExport 1 is the default export, as IsDefaultExport checks.
        /// </summary>
        public ExcelExporterRoot() {
            SelectedExport = 1;
            CreateTimestampSubDirectory = true;
            ExportDirectory = string.Empty;
        }

        public HandleAdditionalSetup AdditionalSetup { get; set; }
        public bool CreateTimestampSubDirectory { get; set; }
        /// <summary>
        /// Every row-styling helper acts on this row, so set CurrentRowIndex before calling them.
        /// </summary>
        protected ExcelRow CurrentRow => Worksheet.Row(CurrentRowIndex);
        protected int CurrentRowIndex { get; set; }
        /// <summary>
        /// A subclass returns true here to force the progress dialog even when the caller passes
        /// showProgress false.
        /// </summary>
        protected virtual bool EnforceWithProgress => false;
        public string ExportDirectory { get; protected set; }
        protected bool ExportOptionExcelAddIn { get; set; }
        public bool ExportOptionWithDetails { get; set; }
        protected bool IsDefaultExport => SelectedExport == 1;
        public bool IsPrintPreview { get; set; }
        public bool OptionExcelAddInEnabled { get; set; }
        public bool OptionWithDetailsEnabled { get; set; }
        public int SelectedExport { get; set; }
        /// <summary>
        /// True whenever the last WriteToExcelInternal call ran with progress, because the
        /// supporter is not cleared afterwards.
        /// </summary>
        protected bool ShowProgress => _asyncProcessProgressSupporter.IsNotNull();
        protected ExcelWorkbook Workbook => _package.Workbook;
        public ExcelWorksheet Worksheet { get; private set; }

        public void AddFileFilter(string filter) {
            // Both checks throw through Condition, so an empty filter or one already added never
            // reaches the list.
            Condition.ArgumentIs(filter, (Predicate<string>)(f => !string.IsNullOrEmpty(f)), nameof(filter), "must not be null/empty value");
            Condition.ArgumentIs(filter, (Predicate<string>)(f => !_additionalFilefilters.Contains(f)), nameof(filter), "must not be contained in filter");
            _additionalFilefilters.Add(filter);
        }

        /// <summary>
        /// Every preset is checked against the stored ones before any is added, so a rejected call
        /// adds nothing.
        /// </summary>
        public void AddPresets(params string[] presets) {
            Condition.ArgumentIsNotNull(presets, nameof(presets));
            Condition.ArgumentsAreNotEmpty(presets, nameof(presets), "either set of filters is empty");
            Condition.ArgumentsAre(presets, (Predicate<string>)(p => !_reportPresets.Contains(p)), nameof(presets), "preset must not be contained");
            _reportPresets.AddRange(presets);
        }

        /// <summary>
        /// An existing file is deleted so the package starts empty. The calc mode reads
        /// ExportOptionExcelAddIn, which StartExport sets before writing begins.
        /// </summary>
        public void CreateWorkBook(string file) {
            FileInfo filename = new FileInfo(file);
            if (filename.Exists) {
                filename.Delete();
            }
            _package = new ExcelPackage(filename);
            Workbook.CalcMode = ExportOptionExcelAddIn ? ExcelCalcMode.Manual : ExcelCalcMode.Automatic;
        }

        /// <summary>
        /// The new sheet becomes the target of every helper. Summary rows sit above their detail
        /// rows, the page is set to A4 landscape, and the footer is added.
        /// </summary>
        public void CreateWorksheet(string caption) {
            Worksheet = _package.Workbook.Worksheets.Add(caption);
            Worksheet.OutLineSummaryBelow = false;
            ConfigureLandscape();
            AssignFooter();
        }

        /// <summary>
        /// The large default height leaves width as the only real limit on scaling.
        /// </summary>
        public void FitToPages(int pagesWitdh, int pagesHeight = 9999) {
            Worksheet.PrinterSettings.FitToPage = true;
            Worksheet.PrinterSettings.FitToWidth = pagesWitdh;
            Worksheet.PrinterSettings.FitToHeight = pagesHeight;
        }

        public void FormatAsDetailData() {
            CurrentRow.Style.Font.Size = 9.0f;
            CurrentRow.Style.VerticalAlignment = ExcelVerticalAlignment.Top;
        }

        /// <summary>
        /// Column numbers are EPPlus 1-based indexes.
        /// </summary>
        public void HideColumns(params int[] columns) {
            foreach (var column in columns) {
                Worksheet.Column(column).Hidden = true;
            }
        }

        public bool PrintPreview(string workbookTitle, bool showProgress) {
            IsPrintPreview = true;
            // The title is made into a valid file name under the temp folder, e.g. "Report" gives
            // the temp path plus "Report.xlsx". An older preview file with that name is removed
            // first.
            string tmpFilename = Path.GetTempPath() + Util.ToValidFileName(workbookTitle) + ".xlsx";
            ExportDirectory = Path.GetDirectoryName(tmpFilename);
            var successful = true;
            if (File.Exists(tmpFilename)) {
                successful = TryDeleteTmpFile(tmpFilename);
            }
            // The choice step runs only when there is something to choose: the details option,
            // presets, or a callback. A callback takes precedence over the selection dialog.
            if (OptionWithDetailsEnabled || _reportPresets.Any() || AdditionalSetup.IsNotNull()) {
                successful = AdditionalSetup.IsNotNull() ? AdditionalSetup(this) : ExecuteFormDialogSelectReport();
                if (successful && !string.IsNullOrWhiteSpace(FileNameFromAdditionalSetup)) {
                    workbookTitle = FileNameFromAdditionalSetup;
                    FileNameFromAdditionalSetup = Path.GetTempPath() + Util.ToValidFileName(FileNameFromAdditionalSetup) + ".xlsx";
                }
            }
            if (successful) {
                // With progress, a cancelled write counts as failure even though
                // WriteToExcelInternal returned true.
                showProgress = showProgress || EnforceWithProgress;
                if ((successful = WriteToExcelInternal(tmpFilename, showProgress)) && showProgress) {
                    successful = successful && !IsCancellationPending();
                }
                if (successful) {
                    // The finished file goes to the two-string PrintPreview overload together with
                    // the possibly replaced title.
                    return PrintPreview(string.IsNullOrWhiteSpace(FileNameFromAdditionalSetup) ? tmpFilename : FileNameFromAdditionalSetup, workbookTitle);
                }
            }
            return false;
        }

        /// <summary>
        /// Adds the auditing filter and report name together so the save dialog and the selection
        /// dialog both offer it. AddFileFilter throws on the duplicate filter if this is called
        /// twice.
        /// </summary>
        public void PublishReportPresetAuditing() {
            AddFileFilter(Properties.Resources.FileFilterExcelExportAuditing);
            _reportPresets.Add(Properties.Resources.TextReportAuditing);
        }

        /// <summary>
        /// A count of 0 adds nothing; any count above 2 behaves like 2.
        /// </summary>
        public void PublishReportPresets(uint count) {
            if (count >= 1) {
                AddFileFilter(Properties.Resources.FileFilterExcelExportPreset1);
                _reportPresets.Add(Properties.Resources.TextReportPreset1);
            }
            if (count >= 2) {
                AddFileFilter(Properties.Resources.FileFilterExcelExportPreset2);
                _reportPresets.Add(Properties.Resources.TextReportPreset2);
            }
        }

        /// <summary>
        /// Does nothing when no progress supporter is active.
        /// </summary>
        public void ReportProgress(int step, string text) {
            _asyncProcessProgressSupporter?.ReportProgress(step, text);
        }

        public void ReportProgress(int max, int absolute, string text) {
            _asyncProcessProgressSupporter?.ReportProgress(max, absolute, text);
        }

        /// <summary>
        /// Writes the package to the file passed to CreateWorkBook.
        /// </summary>
        public void Save() {
            _package.Save();
        }

        /// <summary>
        /// Filter indexes are 1-based: 1 is the default export, 2 is details when that option is
        /// enabled, and the add-in filter comes next, then the added filters. With both options
        /// enabled, picking index 3 sets the add-in option and clears details.
        /// </summary>
        public bool StartExport(string title, string filename, bool showProgress) {
            SaveFileDialog ofd = new SaveFileDialog() { Title = title, FileName = Util.ToValidFileName(filename), Filter = Properties.Resources.FileFilterExcel, AddExtension = true };
            bool success;
            if (OptionWithDetailsEnabled) {
                ofd.Filter += $"|{Properties.Resources.FileFilterDetails}";
            }
            if (OptionExcelAddInEnabled) {
                ofd.Filter += $"|{Properties.Resources.FileFilterExcelAddIn}";
            }
            foreach (string filter in _additionalFilefilters) {
                ofd.Filter += $"|{filter}";
            }
            if (ofd.ShowDialog() == DialogResult.OK) {
                try {
                    success = true;
                    string directory = Path.GetDirectoryName(ofd.FileName);
                    if (CreateTimestampSubDirectory) {
                        // The timestamp folder name is DateTime.Now.ToString() passed through
                        // Util.ToValidFileName, created beside the chosen file.
                        directory += $@"\{Util.ToValidFileName(DateTime.Now.ToString())}";
                        Directory.CreateDirectory(directory);
                    }
                    ExportDirectory = directory;
                    // The workbook keeps the chosen file name but moves into the timestamp folder
                    // when one was created.
                    string workbookFile = $@"{directory}\{Path.GetFileName(ofd.FileName)}";
                    SelectedExport = ofd.FilterIndex;
                    ExportOptionWithDetails = OptionWithDetailsEnabled && (ofd.FilterIndex == 2);
                    ExportOptionExcelAddIn = OptionExcelAddInEnabled && (ofd.FilterIndex == (OptionWithDetailsEnabled ? 3 : 2));
                    showProgress = showProgress || EnforceWithProgress;
                    if (AdditionalSetup != null) {
                        success = AdditionalSetup(this);
                    }
                    // A false AdditionalSetup result skips writing. A cancelled progress run fails
                    // just as in PrintPreview.
                    if ((success = success && WriteToExcelInternal(workbookFile, showProgress)) && showProgress) {
                        success = success && !IsCancellationPending();
                    }
                    if (success) {
                        // The finished workbook is opened with the shell's default handler for the
                        // file.
                        System.Diagnostics.Process.Start(workbookFile);
                    }
                    return success;
                }
                catch (Exception ex) {
                    // Any exception is shown in a message box and the method returns false.
                    MessageBox.Show(ex.ToString());
                }
            }
            return false;
        }

        public void WriteHeaderRow(int column, params string[] headers) {
            // Headers always go to row 1, starting at the given column and moving one column to
            // the right for each header.
            CurrentRowIndex = 1;
            // header 
            for (int i = 0; i < headers.Length; i++) {
                Worksheet.Cells[CurrentRowIndex, column + i].Value = headers[i];
            }
            // The gray fill and header styles apply to the whole row, not only the filled cells.
            SetBackgroundColor(Color.LightGray);
            CurrentRow.Height = 30.0;
            CurrentRow.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            CurrentRow.Style.Font.Bold = true;
            CurrentRow.Style.Font.Size = 14f;
            // The index moves up by two, so row 2 stays blank and data starts at row 3.
            ++CurrentRowIndex;
            ++CurrentRowIndex;
        }

        /// <summary>
        /// Subclasses put the workbook content here; WriteToExcelInternal calls it with the target
        /// path, inside the progress delegate when progress is shown.
        /// </summary>
        public virtual void WriteToExcel(string file) { }

        protected static SizeF GetSize(string text, Font font, Graphics graphics) {
            return graphics.MeasureString(text, font);
        }

        /// <summary>
        /// Each label gets ":     \t" and then more tabs until its measured width reaches the
        /// widest padded label, so the values line up in the shape. Results are produced lazily as
        /// the caller enumerates.
        /// </summary>
        protected IEnumerable<Tuple<string, string>> AdjustText(Tuple<string, string>[] headerLines, Font font) {
            Graphics measure = new Form().CreateGraphics();
            // The widest label sets the target; e.g. with "Id" and "Customer", only the "Id" entry
            // gains extra tabs.
            float max = headerLines.Select(t => GetSize(t.Item1 + ":     \t", font, measure).Width).Max();
            foreach (var details in headerLines) {
                string padded = details.Item1 + ":     \t";
                while (GetSize(padded, font, measure).Width < max) {
                    padded += "\t";
                }
                yield return new Tuple<string, string>(padded, details.Item2);
            }
        }

        protected void ConfigureLandscape() {
            Worksheet.PrinterSettings.PaperSize = ePaperSize.A4;
            Worksheet.PrinterSettings.Orientation = eOrientation.Landscape;
            AssignDefaultMargins();
            // The print scale is fixed at 80 percent here; ConfigurePortrait takes it as a
            // parameter.
            Worksheet.PrinterSettings.Scale = 80;
        }

        protected void ConfigurePortrait(int scale = 80) {
            Worksheet.PrinterSettings.PaperSize = ePaperSize.A4;
            Worksheet.PrinterSettings.Orientation = eOrientation.Portrait;
            AssignDefaultMargins();
            Worksheet.PrinterSettings.Scale = scale;
        }

        /// <summary>
        /// Compares sheet names with exact, case-sensitive string equality.
        /// </summary>
        protected bool ExistsWorkSheet(string name) {
            return Workbook.Worksheets.Any(s => s.Name == name);
        }

        protected void Expand(int row) {
            Worksheet.Row(row).Collapsed = false;
        }

        protected void FitWidthToPages(int pages) {
            Worksheet.PrinterSettings.FitToWidth = pages;
            Worksheet.PrinterSettings.FitToHeight = 9999;
            Worksheet.PrinterSettings.FitToPage = true;
        }

        protected void FormatAsSubtotal() {
            SetBackgroundColor(Color.WhiteSmoke);
        }

        protected double GetWidth(string text, Font font = null, Graphics graphics = null) {
            // Without a font, Calibri 11 in pixel units is used; without a graphics object, one is
            // created from a new Form.
            font = font ?? new Font(DEFAULT_FONT, DEFAULT_FONT_SIZE, FontStyle.Regular, GraphicsUnit.Pixel);
            if (graphics == null) {
                graphics = (new Form()).CreateGraphics();
            }
            return GetSize(text, font, graphics).Width;
        }

        protected bool IsCancellationPending() {
            // Returns false when no progress supporter exists.
            return _asyncProcessProgressSupporter.GetIfNotNull(tr => tr.CancellationPending, false);
        }

        protected void SetBackgroundColor(Color color) {
            // The solid fill covers the whole current row.
            CurrentRow.Style.Fill.PatternType = ExcelFillStyle.Solid;
            CurrentRow.Style.Fill.BackgroundColor.SetColor(color);
        }

        protected void SetColumnWidth(int column, int width) {
            Worksheet.Column(column).Width = width;
        }

        protected void SetColumnWidthAutoFit(int fromColumn, int toColumn) {
            for (int i = fromColumn; i <= toColumn; i++) {
                Worksheet.Column(i).AutoFit();
            }
        }

        /// <summary>
        /// widths[0] goes to column 1, widths[1] to column 2, and so on.
        /// </summary>
        protected void SetColumnWidths(params int[] widths) {
            for (int i = 0; i < widths.Length; i++) {
                Worksheet.Column(i + 1).Width = widths[i];
            }
        }

        protected void SetDateFormat(int fromRow, int fromColumn, int toRow, int toColumn) {
            SetFormat(fromRow, fromColumn, toRow, toColumn, _DATE_FORMAT);
        }

        protected void SetFormat(int fromRow, int fromColumn, int toRow, int toColumn, string format) {
            Worksheet.Cells[fromRow, fromColumn, toRow, toColumn].Style.Numberformat.Format = format;
        }

        protected void SetHorizontalAlignement(int fromRow, int fromCol, int toRow, int toCol, ExcelHorizontalAlignment alignment) {
            Worksheet.Cells[fromRow, fromCol, toRow, toCol].Style.HorizontalAlignment = alignment;
        }

        /// <summary>
        /// The row's outline level is capped at 7, but the cell gets the uncapped value. E.g.
        /// outlineLevel 9 with no outlineLevelValue gives a row level of 7 and writes 9 in the
        /// cell.
        /// </summary>
        protected void SetOutlineLevel(int column, int outlineLevel, bool collapsed, bool leaf, int outlineLevelValue = -1) {
            if (outlineLevelValue == -1) {
                outlineLevelValue = outlineLevel;
            }
            CurrentRow.OutlineLevel = Math.Min(outlineLevel, 7);
            CurrentRow.Collapsed  = collapsed;
            // Leaf rows get detail formatting; other rows get the subtotal fill.
            if (leaf) {
                FormatAsDetailData();
            } else {
                FormatAsSubtotal();
            }
            Worksheet.Cells[CurrentRowIndex, column].Value = outlineLevelValue;
        }

        protected void SetPagelayoutView() {
            Worksheet.View.PageLayoutView = true;
        }

        protected void SetShapeSize(string shape, int pixelWidth, int pixelHeight) {
            Worksheet.Drawings[shape].SetSize(pixelWidth, pixelHeight);
        }

        protected void SetStyleBold(params int[] rows) {
            foreach (var row in rows) {
                Worksheet.Row(row).Style.Font.Bold = true;
            }
        }

        protected void SetStyleColumnHeader() {
            SetBackgroundColor(Color.LightGray);
            CurrentRow.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            CurrentRow.Style.Font.Bold = true;
        }

        protected void SetStyleDetailRow() {
            CurrentRow.Style.Font.Italic = true;
            // The size drops by 2 from whatever it currently is, so each extra call shrinks the
            // font again.
            CurrentRow.Style.Font.Size -= 2;
        }

        protected void SetStyleStrikeOut(params int[] rows) {
            foreach (var row in rows) {
                Worksheet.Row(row).Style.Font.Strike = true;
            }
        }

        protected void SetTimeStampFormat(int fromRow, int fromColumn, int toRow, int toColumn) {
            SetFormat(fromRow, fromColumn, toRow, toColumn, _TIMESTAMP_FORMAT);
        }

        protected void WriteDates(int column, params DateTime[] data) {
            // Formats the whole span first, e.g. column 4 with three dates formats columns 4 to 6
            // of the current row.
            SetFormat(CurrentRowIndex, column, CurrentRowIndex, column + data.Length - 1, _DATE_FORMAT);
            for (int i = 0; i < data.Length; i++) {
                // DateTime.MinValue and MaxValue mean "no date": the cell stays empty but keeps
                // the date format.
                if ((data[i] != DateTime.MinValue) && (data[i] != DateTime.MaxValue)) {
                    Worksheet.Cells[CurrentRowIndex, column + i].Value = data[i];
                }
            }
        }

        protected void WriteShapeHeader(int firstColumn, int lastColumn, params string[] items) {
            ExcelShape shape = Worksheet.Drawings.AddShape(DEFAULT_NAME_SHAPE_HEADER, eShapeStyle.Rect);
            shape.Border.Width = 1;
            shape.Border.Fill.Color = Color.LightGray;
            shape.Fill.Color = Color.LightGray;
            shape.From.Column = firstColumn;
            shape.From.Row = 0;
            // The shape covers the top rows, and CurrentRowIndex 3 below points writing past them.
            shape.To.Row = 2;
            shape.To.Column = lastColumn;

            // Items are joined with single spaces. Aggregate without a seed throws when items is
            // empty.
            string text = items.Aggregate((current, next) => current + " " + next);
            ExcelParagraph paragraph =  shape.RichText.Add(text);
            Font font = new Font(new FontFamily(DEFAULT_FONT), DEFAULT_FONT_SIZE_HEADER, FontStyle.Bold, GraphicsUnit.Pixel);

            paragraph.Color = Color.Black;
            paragraph.SetFromFont(font);
            CurrentRowIndex = 3;
        }

        protected void WriteShapeHeaderDetails(Tuple<string, string>[] details, int fromRow, int firstColumn, int lastColumn) {
            ExcelShape shape = Worksheet.Drawings.AddShape(DEFAULT_NAME_SHAPE_DETAILS, eShapeStyle.Rect);
            shape.Border.Width = 2;
            shape.Border.Fill.Color = Color.White;
            shape.Fill.Color = Color.White;
            shape.From.Column = firstColumn;
            shape.From.Row = fromRow;
            // With four details the shape spans fromRow to fromRow plus 5, and CurrentRowIndex
            // then moves up by 7 from its current value, not from fromRow.
            shape.To.Row = fromRow + details.Length + 1;
            shape.To.Column = lastColumn;

            Font font = new Font(DEFAULT_FONT, DEFAULT_FONT_SIZE, FontStyle.Regular);
            details = AdjustText(details, font).ToArray();
            foreach (Tuple<string, string> detail in details) {
                // Each detail becomes one line: padded label, value, then a newline.
                string text = detail.Item1 + detail.Item2 + "\n";
                ExcelParagraph paragraph = shape.RichText.Add(text);
                paragraph.Color = Color.Black;
                paragraph.SetFromFont(font);
            }
            CurrentRowIndex += details.Length + 3;
        }

        protected void WriteStrings(int column, params string[] array) {
            for (int i = 0; i < array.Length; i++) {
                Worksheet.Cells[CurrentRowIndex, column + i].Value = array[i];
            }
        }

        protected void WriteStringsWrapText(int column, params string[] array) {
            WriteStrings(column, array);
            for (int i = 0; i < array.Length; i++) {
                Worksheet.Cells[CurrentRowIndex, column + i].Style.WrapText = true;
            }
        }

        protected void WriteTimeStamps(int column, params DateTime[] data) {
            SetFormat(CurrentRowIndex, column, CurrentRowIndex, column + data.Length - 1, _TIMESTAMP_FORMAT);
            for (int i = 0; i < data.Length; i++) {
                // Unlike WriteDates, MinValue and MaxValue are written as they are.
                Worksheet.Cells[CurrentRowIndex, column + i].Value = data[i];
            }
        }

        private void AssignDefaultMargins() {
            // EPPlus margins are in inches, so centimetre values are divided by 2.54; e.g. the 1.5
            // cm top margin is about 0.59 inch.
            Worksheet.PrinterSettings.TopMargin = 1.5m / 2.54m;
            Worksheet.PrinterSettings.LeftMargin = 0.5m / 2.54m;
            Worksheet.PrinterSettings.RightMargin = 0.5m / 2.54m;
            Worksheet.PrinterSettings.BottomMargin = 1.0m / 2.54m;
            Worksheet.PrinterSettings.FooterMargin = 0.2m / 2.54m;
        }

        private void AssignFooter() {
            ExcelHeaderFooter footer = Worksheet.HeaderFooter;
            // &D, &T, &P and &N are Excel footer codes for date, time, page number and page count,
            // placed into the resource format strings.
            footer.OddFooter.LeftAlignedText = string.Format(Properties.Resources.TextPageTimeStampFooter, "&D &T");
            footer.OddFooter.RightAlignedText = string.Format(Properties.Resources.TextPageCounterFooter, "&P", "&N");
        }

        private bool ExecuteFormDialogSelectReport() {
            FormDialogSelectReport dialog = new FormDialogSelectReport();

            // Entries are listed in order: default first, with-details second when enabled, then
            // presets. That is why SelectedReport 2 means details.
            dialog.AddRange(Properties.Resources.TextReportDefault);
            if (OptionWithDetailsEnabled) {
                dialog.AddRange(Properties.Resources.TextReportWithDetails);
            }
            if (_reportPresets.Any()) {
                dialog.AddRange(_reportPresets.ToArray());
            }
            if (dialog.ShowDialog() == DialogResult.OK) {
                SelectedExport = dialog.SelectedReport;
                // Only the details option is set here; the add-in option is left as it was.
                ExportOptionWithDetails = OptionWithDetailsEnabled && (dialog.SelectedReport == 2);
                return true;
            }
            return false;
        }

        private bool TryDeleteTmpFile(string filename) {
            try {
                // Attributes are reset first so a read-only temp file can still be deleted.
                File.SetAttributes(filename, FileAttributes.Normal);
                File.Delete(filename);
                return true;
            }
            catch (Exception ex) {
                MessageBox.Show(ex.ToString());
            }
            return false;
        }

        private bool WriteToExcelInternal(string file, bool showProgress) {
            try {
                if (showProgress) {
                    // A fresh supporter is created for each write. After WriteToExcel finishes,
                    // progress is reported as 100 of 100 with a German "opening" message.
                    _asyncProcessProgressSupporter = new AsyncProcessProgressSupporter("Excel-Export");
                    _asyncProcessProgressSupporter.StartWithProgressDialog(() => {
                        WriteToExcel(file);
                        _asyncProcessProgressSupporter.ReportProgress(100, 100, "Excel-Export wird geöffnet...");
                    });
                } else {
                    // Clearing the supporter turns ReportProgress calls into no-ops and makes
                    // IsCancellationPending return false.
                    _asyncProcessProgressSupporter = null;
                    WriteToExcel(file);
                }
                return true;
            }
            catch (Exception ex) {
                // Exceptions caught here are shown to the user, and the caller receives false.
                MessageBox.Show(ex.ToString());
            }
            return false;
        }
    }
}
