/*
 * Prints one register (Dairy or Dispatch) for a date range. The user picks From and To dates; the
 * entries dated from the start of the From day through the end of the To day are read through
 * ExcelManager and drawn by printDocument as a landscape table, one row per entry, continued on as
 * many pages as needed. Print Preview shows the pages in a PrintPreviewDialog; Print asks for the
 * printer in a PrintDialog and sends the pages to it. An empty range is reported and nothing is
 * printed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using DAFTAR_AI.Controls;
using DAFTAR_AI.Services;
using DAFTAR_AI.Utilities;

namespace DAFTAR_AI.Forms
{
    /// <summary>
    /// Date-range print dialog for one register. registerType is the text "Dairy" or "Dispatch",
    /// as RegisterViewForm passes it; anything other than "Dispatch" prints the Dairy register.
    /// </summary>
    public class PrintForm : Form
    {
        private readonly DataManager dataManager;
        private readonly ExcelManager excelManager;
        private readonly bool isDispatch;

        /// <summary>
        /// Column headings and their relative widths; the widths are shares of the page's printable
        /// width.
        /// </summary>
        private readonly string[] columnHeaders;
        private readonly float[] columnWeights;

        /// <summary>
        /// Columns of numbers and dates, printed in full: each is as wide as its widest text, its
        /// heading included, and the other columns share the rest of the width by their weights.
        /// </summary>
        private readonly int[] fullColumns;

        /// <summary>
        /// Cell texts of the entries in the chosen range, one array per printed row, filled by
        /// LoadEntries and read by PrintPage.
        /// </summary>
        private List<string[]> rows = new List<string[]>();

        /// <summary>
        /// Index of the next row to draw. BeginPrint resets it, so a preview followed by a print
        /// starts again from the first row.
        /// </summary>
        private int rowIndex;

        /// <summary>Range of the last LoadEntries, shown under the title of every page.</summary>
        private DateTime rangeFrom, rangeTo;

        public PrintForm(DataManager dataManager, ExcelManager excelManager, string registerType)
        {
            InitializeComponent();
            this.dataManager = dataManager;
            this.excelManager = excelManager;
            isDispatch = registerType == "Dispatch";

            if (isDispatch)
            {
                columnHeaders = new[] { "Dispatch No", "Date Sent", "Sent To", "Subject", "Category", "Reply To Dairy No" };
                columnWeights = new[] { 1.4f, 1.0f, 2.0f, 3.0f, 1.0f, 1.4f };
                fullColumns = new[] { 0, 1, 5 };
            }
            else
            {
                columnHeaders = new[] { "Dairy No", "Date Received", "Received From", "Subject", "Category",
                    "Action Required", "Due Date", "Reply Status", "Filed Status", "Dispatch Status" };
                columnWeights = new[] { 1.2f, 1.0f, 1.6f, 2.4f, 1.0f, 1.4f, 1.0f, 1.0f, 1.0f, 1.1f };
                fullColumns = new[] { 0, 1, 6 };
            }

            this.Text = $"DAFTAR AI - Print {RegisterTitle}";
            lblTitle.Text = $"Print {RegisterTitle}";
            printDocument.DocumentName = RegisterTitle;
            // Every page is printed landscape. Mono ignores landscape asked per page.
            printDocument.DefaultPageSettings.Landscape = true;

            // From defaults to the first of this month, To to today.
            dtpFrom.Value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            dtpTo.Value = DateTime.Today;

            ThemeManager.ApplyFormStyle(this);
            lblTitle.Font = ThemeManager.HeaderFont;
            lblTitle.ForeColor = ThemeManager.PrimaryColor;
        }

        private string RegisterTitle => isDispatch ? "Dispatch Register" : "Dairy Register";

        /// <summary>
        /// Reads the entries from the start of the From day through the last tick of the To day
        /// (ExcelManager compares full date-times) into rows. Shows "No entries found ..." and
        /// returns false when the range holds none.
        /// </summary>
        private bool LoadEntries()
        {
            rangeFrom = dtpFrom.Value.Date;
            rangeTo = dtpTo.Value.Date.AddDays(1).AddTicks(-1);

            if (isDispatch)
            {
                rows = excelManager.GetDispatchEntriesByDateRange(dataManager.GetDispatchRegisterPath(), rangeFrom, rangeTo)
                    .Select(d => new[] { d.DispatchNo, d.DateSent.ToString("yyyy-MM-dd"), d.SentTo, d.Subject, d.Category, d.ReplyToDairyNo })
                    .ToList();
            }
            else
            {
                rows = excelManager.GetDairyEntriesByDateRange(dataManager.GetDairyRegisterPath(), rangeFrom, rangeTo)
                    .Select(d => new[] { d.DairyNo, d.DateReceived.ToString("yyyy-MM-dd"), d.ReceivedFrom, d.Subject, d.Category,
                        d.ActionRequired, d.DueDate?.ToString("yyyy-MM-dd") ?? "-", d.ReplyStatus, d.FiledStatus, d.DispatchStatus })
                    .ToList();
            }

            Logger.Log($"Print: {rows.Count} {RegisterTitle} entries between {rangeFrom:yyyy-MM-dd} and {rangeTo:yyyy-MM-dd}", Logger.LogLevel.Info);
            if (rows.Count == 0)
            {
                MessageBox.Show("No entries found for the selected date range.", "Print", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }

        private void btnPreview_Click(object sender, EventArgs e)
        {
            try
            {
                if (!LoadEntries()) return;
                // Mono's preview draws through a controller left on the document by Print, and leaves
                // its own there: starting from none, it draws the pages with its own.
                printDocument.PrintController = null;
                using (PrintPreviewDialog preview = new PrintPreviewDialog())
                {
                    preview.Document = printDocument;
                    preview.Width = 1000;
                    preview.Height = 700;
                    preview.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error showing print preview: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in btnPreview_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            try
            {
                if (!LoadEntries()) return;
                using (PrintDialog dialog = new PrintDialog())
                {
                    dialog.Document = printDocument;
                    if (dialog.ShowDialog(this) != DialogResult.OK) return;
                }
                // The printer's own controller, as .NET's default, in place of the one a preview left.
                printDocument.PrintController = new PrintControllerWithStatusDialog(new StandardPrintController());
                printDocument.Print();
                Logger.Log($"Printed {rows.Count} {RegisterTitle} entries", Logger.LogLevel.Info);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error printing: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in btnPrint_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void printDocument_BeginPrint(object sender, PrintEventArgs e)
        {
            rowIndex = 0;
        }

        /// <summary>
        /// Draws the title, the range and the column headings, then as many rows as fit above the
        /// bottom margin, starting at rowIndex. Numbers and dates print in full, other texts are cut
        /// to their columns. HasMorePages asks for another page while rows remain.
        /// </summary>
        private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;
                // Mono's printer Graphics places text in points whatever the page unit, while its
                // preview follows the page unit: a printed page is laid out in points, so text and
                // lines agree on both.
                float scale = 1f;
                if (!printDocument.PrintController.IsPreview)
                {
                    g.PageUnit = GraphicsUnit.Point;
                    scale = 72f / 100f;
                }
                else if (e.MarginBounds.Right > e.PageBounds.Width)
                {
                    // Mono previews on a portrait image of the paper: the landscape page is shrunk
                    // to the image's width, so the preview shows the printed page.
                    float shrink = (float)e.PageBounds.Width / (e.MarginBounds.Right + e.PageSettings.Margins.Right);
                    g.ScaleTransform(shrink, shrink);
                }
                // The landscape page less its margins (Mono's PageBounds stays portrait).
                RectangleF bounds = new RectangleF(e.MarginBounds.Left * scale, e.MarginBounds.Top * scale,
                    e.MarginBounds.Width * scale, e.MarginBounds.Height * scale);
                using (Font titleFont = new Font("Segoe UI", 14F, FontStyle.Bold))
                using (Font rangeFont = new Font("Segoe UI", 9F, FontStyle.Regular))
                using (Font headerFont = new Font("Segoe UI", 8.5F, FontStyle.Bold))
                using (Font cellFont = new Font("Segoe UI", 8F, FontStyle.Regular))
                using (SolidBrush titleBrush = new SolidBrush(ThemeManager.PrimaryColor))
                using (SolidBrush headerBack = new SolidBrush(ThemeManager.HeaderBackColor))
                using (SolidBrush headerText = new SolidBrush(ThemeManager.AccentColor))
                {
                    float y = bounds.Top;
                    g.DrawString(RegisterTitle, titleFont, titleBrush, bounds.Left, y);
                    y += titleFont.GetHeight(g) + 2;
                    g.DrawString($"From {rangeFrom:yyyy-MM-dd} to {rangeTo:yyyy-MM-dd}", rangeFont, Brushes.Black, bounds.Left, y);
                    y += rangeFont.GetHeight(g) + 8;

                    float[] widths = ColumnWidths(g, bounds.Width, headerFont, cellFont);
                    float rowHeight = cellFont.GetHeight(g) + 6;

                    DrawRow(g, columnHeaders, widths, bounds.Left, y, headerFont.GetHeight(g) + 8, headerFont, headerText, headerBack);
                    y += headerFont.GetHeight(g) + 8;

                    while (rowIndex < rows.Count && y + rowHeight <= bounds.Bottom)
                    {
                        DrawRow(g, rows[rowIndex], widths, bounds.Left, y, rowHeight, cellFont, Brushes.Black, null);
                        y += rowHeight;
                        rowIndex++;
                    }
                }
                e.HasMorePages = rowIndex < rows.Count;
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                MessageBox.Show($"Error drawing print page: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in printDocument_PrintPage: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Widths of the columns across the given width: the full columns fit their widest text of
        /// all the rows, so they are alike on every page, and the others share the rest.
        /// </summary>
        private float[] ColumnWidths(Graphics g, float width, Font headerFont, Font cellFont)
        {
            float[] widths = new float[columnHeaders.Length];
            foreach (int i in fullColumns)
            {
                widths[i] = rows.Select(r => g.MeasureString(r[i] ?? "", cellFont).Width)
                    .Concat(new[] { g.MeasureString(columnHeaders[i], headerFont).Width }).Max() + 8;
            }
            float rest = width - widths.Sum();
            float restWeight = columnWeights.Where((w, i) => !fullColumns.Contains(i)).Sum();
            for (int i = 0; i < widths.Length; i++)
            {
                if (!fullColumns.Contains(i)) widths[i] = rest * columnWeights[i] / restWeight;
            }
            return widths;
        }

        /// <summary>
        /// One table row: each cell is a bordered rectangle of its column's width, with its text
        /// cut to fit inside it by FitText.
        /// </summary>
        private static void DrawRow(Graphics g, string[] cells, float[] widths, float x, float y, float height,
            Font font, Brush textBrush, Brush backBrush)
        {
            float textTop = y + (height - font.GetHeight(g)) / 2;
            for (int i = 0; i < widths.Length; i++)
            {
                if (backBrush != null) g.FillRectangle(backBrush, x, y, widths[i], height);
                g.DrawRectangle(Pens.Gray, x, y, widths[i], height);
                g.DrawString(FitText(g, cells[i] ?? "", font, widths[i] - 6), font, textBrush, x + 3, textTop);
                x += widths[i];
            }
        }

        /// <summary>
        /// Shortens text wider than the given width and ends it with "...". The text is cut here
        /// rather than by drawing it into a clipping rectangle, because Mono's printer Graphics has
        /// an empty visible clip and drops text drawn into a layout rectangle.
        /// </summary>
        private static string FitText(Graphics g, string text, Font font, float width)
        {
            if (g.MeasureString(text, font).Width <= width) return text;
            while (text.Length > 0 && g.MeasureString(text + "...", font).Width > width)
            {
                text = text.Substring(0, text.Length - 1);
            }
            return text + "...";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// A title, the From and To pickers in a row, and the Print Preview, Print and Close
        /// buttons beneath, and the printDocument whose events draw the pages.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblFrom = new System.Windows.Forms.Label();
            this.dtpFrom = new System.Windows.Forms.DateTimePicker();
            this.lblTo = new System.Windows.Forms.Label();
            this.dtpTo = new System.Windows.Forms.DateTimePicker();
            this.btnPreview = new DAFTAR_AI.Controls.RoundedButton();
            this.btnPrint = new DAFTAR_AI.Controls.RoundedButton();
            this.btnClose = new DAFTAR_AI.Controls.RoundedButton();
            this.printDocument = new System.Drawing.Printing.PrintDocument();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Bold);
            this.lblTitle.ForeColor = System.Drawing.Color.RoyalBlue;
            this.lblTitle.Location = new System.Drawing.Point(20, 15);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Text = "Print Register";
            // 
            // lblFrom
            // 
            this.lblFrom.AutoSize = true;
            this.lblFrom.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.lblFrom.Location = new System.Drawing.Point(22, 75);
            this.lblFrom.Name = "lblFrom";
            this.lblFrom.Text = "From:";
            // 
            // dtpFrom
            // 
            this.dtpFrom.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.dtpFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpFrom.Location = new System.Drawing.Point(70, 71);
            this.dtpFrom.Name = "dtpFrom";
            this.dtpFrom.Size = new System.Drawing.Size(130, 25);
            this.dtpFrom.TabIndex = 0;
            // 
            // lblTo
            // 
            this.lblTo.AutoSize = true;
            this.lblTo.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.lblTo.Location = new System.Drawing.Point(222, 75);
            this.lblTo.Name = "lblTo";
            this.lblTo.Text = "To:";
            // 
            // dtpTo
            // 
            this.dtpTo.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.dtpTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpTo.Location = new System.Drawing.Point(255, 71);
            this.dtpTo.Name = "dtpTo";
            this.dtpTo.Size = new System.Drawing.Size(130, 25);
            this.dtpTo.TabIndex = 1;
            // 
            // btnPreview
            // 
            this.btnPreview.Location = new System.Drawing.Point(20, 125);
            this.btnPreview.Name = "btnPreview";
            this.btnPreview.Size = new System.Drawing.Size(120, 32);
            this.btnPreview.TabIndex = 2;
            this.btnPreview.Text = "Print Preview";
            this.btnPreview.ButtonType = DAFTAR_AI.Controls.ButtonType.Primary;
            this.btnPreview.Click += new System.EventHandler(this.btnPreview_Click);
            // 
            // btnPrint
            // 
            this.btnPrint.Location = new System.Drawing.Point(150, 125);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(110, 32);
            this.btnPrint.TabIndex = 3;
            this.btnPrint.Text = "Print";
            this.btnPrint.ButtonType = DAFTAR_AI.Controls.ButtonType.Primary;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(275, 125);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(110, 32);
            this.btnClose.TabIndex = 4;
            this.btnClose.Text = "Close";
            this.btnClose.ButtonType = DAFTAR_AI.Controls.ButtonType.Secondary;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // printDocument
            // 
            this.printDocument.BeginPrint += new System.Drawing.Printing.PrintEventHandler(this.printDocument_BeginPrint);
            this.printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument_PrintPage);
            // 
            // PrintForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(410, 180);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblFrom);
            this.Controls.Add(this.dtpFrom);
            this.Controls.Add(this.lblTo);
            this.Controls.Add(this.dtpTo);
            this.Controls.Add(this.btnPreview);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PrintForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Print Register";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private Label lblTitle;
        private Label lblFrom;
        private DateTimePicker dtpFrom;
        private Label lblTo;
        private DateTimePicker dtpTo;
        private RoundedButton btnPreview;
        private RoundedButton btnPrint;
        private RoundedButton btnClose;
        /// <summary>
        /// Draws the rows loaded by LoadEntries; both the preview and the print use it.
        /// </summary>
        private PrintDocument printDocument;
    }
}
