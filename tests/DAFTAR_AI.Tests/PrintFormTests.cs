/*
 * PrintForm: the pages drawn for a date range hold only that range's entries (the whole To day
 * included), a long register continues on a second page, and an empty range is told and nothing
 * is printed. Pages are rendered through a PreviewPrintController, as the Print Preview button's
 * dialog renders them; the printer stand-in (stubs/pdf-printer.sh) gives Mono a printer, and the
 * buttons' test reads the PDF it writes with pdftotext.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DAFTAR_AI.Forms;
using DAFTAR_AI.Models;
using Xunit;

namespace DAFTAR_AI.Tests
{
    public class PrintFormTests
    {
        private static readonly DateTime From = new DateTime(2025, 3, 10);
        private static readonly DateTime To = new DateTime(2025, 3, 20);

        private static void AddDairy(TestData data, string no, DateTime received)
        {
            data.ExcelManager.AddDairyEntry(data.DataManager.GetDairyRegisterPath(),
                new DairyEntry { DairyNo = no, DateReceived = received, ReceivedFrom = "Collector", Subject = "Subject " + no, Category = "General" });
        }

        /// <summary>
        /// Sets the pickers directly on a form that is never shown; LoadEntries later reads the
        /// range from them.
        /// </summary>
        private static PrintForm FormForRange(TestData data, string register, DateTime from, DateTime to)
        {
            var form = new PrintForm(data.DataManager, data.ExcelManager, register);
            Ui.Field<DateTimePicker>(form, "dtpFrom").Value = from;
            Ui.Field<DateTimePicker>(form, "dtpTo").Value = to;
            return form;
        }

        /// <summary>Loads the range and renders its pages as the preview does.</summary>
        private static PreviewPageInfo[] Render(PrintForm form, PrintPageEventHandler afterPage = null)
        {
            // LoadEntries is called by reflection, and true is required before rendering; the
            // empty-range test shows the path taken when nothing is found.
            Assert.True((bool)Ui.Call(form, "LoadEntries"));
            PrintDocument doc = Ui.Field<PrintDocument>(form, "printDocument");
            // Added after the form has built its document, so it is invoked after the handlers
            // already attached to PrintPage, once each page is drawn.
            if (afterPage != null) doc.PrintPage += afterPage;
            // PreviewPrintController renders pages to images instead of a printer, and
            // GetPreviewPageInfo returns one entry per page drawn.
            var controller = new PreviewPrintController();
            doc.PrintController = controller;
            doc.Print();
            return controller.GetPreviewPageInfo();
        }

        [Fact]
        public void PreviewShowsOnlyEntriesFromStartOfFromDayToEndOfToDay()
        {
            var data = new TestData();
            // One minute before From is excluded and midnight on From is included, although the
            // From picker is set to 10:00, so its time of day is ignored. 15:30 on the To day is
            // included, and the next day is not.
            AddDairy(data, "D-BEFORE", From.AddMinutes(-1));
            AddDairy(data, "D-FIRST", From);
            AddDairy(data, "D-LAST", To.AddHours(15.5));
            AddDairy(data, "D-AFTER", To.AddDays(1));

            using (var form = FormForRange(data, "Dairy", From.AddHours(10), To))
            {
                PreviewPageInfo[] pages = Render(form);

                Assert.Single(pages);
                Assert.Equal(new[] { "D-FIRST", "D-LAST" }, Ui.Field<List<string[]>>(form, "rows").Select(r => r[0]));
                // rowIndex counts rows drawn, so after one page it equals the two entries in
                // range.
                Assert.Equal(2, Ui.Field<int>(form, "rowIndex"));
            }
        }

        [Fact]
        public void LongRegisterContinuesOnSecondPage()
        {
            var data = new TestData();
            const int count = 60;
            for (int i = 1; i <= count; i++)
            {
                data.ExcelManager.AddDispatchEntry(data.DataManager.GetDispatchRegisterPath(),
                    new DispatchEntry { DispatchNo = "OUT-" + i, DateSent = From.AddDays(1), SentTo = "Office", Subject = "Reply " + i });
            }

            using (var form = FormForRange(data, "Dispatch", From, To))
            {
                var drawnAfterPage = new List<int>();
                // Records rowIndex after each page, giving how many rows were drawn by the end of
                // that page.
                PreviewPageInfo[] pages = Render(form, (s, e) => drawnAfterPage.Add(Ui.Field<int>(form, "rowIndex")));

                Assert.Equal(2, pages.Length);
                // The first page stops short of all 60 rows, and the second page finishes at 60,
                // so each row is drawn once across the two pages.
                Assert.InRange(drawnAfterPage[0], 1, count - 1);
                Assert.Equal(count, drawnAfterPage[1]);
            }
        }

        /// <summary>The printer stand-in's output folder: ~/PDF of the user in the password database.</summary>
        private static string PrinterFolder => Path.Combine(File.ReadLines("/etc/passwd").Select(l => l.Split(':'))
            .First(p => p[0] == Environment.UserName)[5], "PDF");

        /// <summary>The button of a dialog form with the given text, searched through its controls.</summary>
        private static Button FindButton(Control parent, string text)
        {
            // Ignores "&" mnemonic markers in button text, then searches child controls depth
            // first; returns null if no button matches.
            return parent.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == text) ??
                parent.Controls.Cast<Control>().Select(c => FindButton(c, text)).FirstOrDefault(b => b != null);
        }

        /// <summary>
        /// Print Preview, Print, then Print Preview again, each through its button and dialog: each
        /// preview draws the page in preview, the print draws it once to the printer, and the one new
        /// PDF holds the full number and dates of the entries, the page being landscape.
        /// </summary>
        [Theory]
        [InlineData("Dairy")]
        [InlineData("Dispatch")]
        public void PreviewAndPrintEachDoTheirOwnJobInEitherOrder(string register)
        {
            var data = new TestData();
            string[] expected;
            if (register == "Dairy")
            {
                var entry = new DairyEntry { DairyNo = DairyEntry.GenerateDairyNo(), DateReceived = From.AddDays(2), DueDate = To.AddDays(5),
                    ReceivedFrom = "District Collector Office, Revenue Department", Subject = "Annual report on the land records of every village",
                    Category = "General", ActionRequired = "Reply within a week" };
                data.ExcelManager.AddDairyEntry(data.DataManager.GetDairyRegisterPath(), entry);
                // Dates are expected in yyyy-MM-dd form: DateReceived two days after From, and
                // DueDate five days after To.
                expected = new[] { entry.DairyNo, "2025-03-12", "2025-03-25" };
            }
            else
            {
                data.ExcelManager.AddDispatchEntry(data.DataManager.GetDispatchRegisterPath(), new DispatchEntry { DispatchNo = "20250312-OUT-0042L",
                    DateSent = From.AddDays(2), SentTo = "District Collector Office", Subject = "Reply on the land records", ReplyToDairyNo = "20250311-DR-A1F" });
                expected = new[] { "20250312-OUT-0042L", "2025-03-12" };
            }
            Directory.CreateDirectory(PrinterFolder);
            // Existing PDFs are listed first, so the one written by this print can be told apart
            // afterwards.
            string[] before = Directory.GetFiles(PrinterFolder, "*.pdf");
            var previewDrawn = new List<bool>();
            var opened = new List<Form>();

            using (var form = FormForRange(data, register, From, To))
            using (var d = new DialogAnswerer())
            {
                PrintDocument doc = Ui.Field<PrintDocument>(form, "printDocument");
                // Records for each page drawn whether it was drawn in preview mode, giving the
                // order of preview and print.
                doc.PrintPage += (s, e) => previewDrawn.Add(doc.PrintController.IsPreview);
                d.OnForm = f =>
                {
                    opened.Add(f);
                    // A preview dialog is closed only after its page has been drawn, that is, once
                    // there is one drawing per opened dialog, waiting up to 10000 ms.
                    if (f is PrintPreviewDialog) Ui.WaitUntil(() => previewDrawn.Count == opened.Count, 10000);
                    FindButton(f, f is PrintPreviewDialog ? "Close" : "OK").PerformClick();
                };

                Ui.Click(form, "btnPreview_Click");
                Ui.Click(form, "btnPrint_Click");
                Ui.Click(form, "btnPreview_Click");

                Assert.Empty(d.Messages);
                // Preview, print, preview: the print in the middle draws once to the printer, and
                // each preview still renders in preview mode.
                Assert.Equal(new[] { true, false, true }, previewDrawn);
            }

            string pdf = null, text = "";
            // The PDF is written outside this process, so the test waits for the file to appear
            // and then for its text to contain the first expected value.
            Assert.True(Ui.WaitUntil(() => (pdf = Directory.GetFiles(PrinterFolder, "*.pdf").Except(before).FirstOrDefault()) != null));
            Assert.True(Ui.WaitUntil(() => (text = Run("pdftotext", $"-layout \"{pdf}\" -")).Contains(expected[0])), text);
            Assert.All(expected, t => Assert.Contains(t, text));
            // 841 by 595 points is A4 with its long side across, which shows the page was printed
            // in landscape.
            Assert.Contains("841 x 595 pts", Run("pdfinfo", $"\"{pdf}\""));
            // Exactly one new PDF exists, so neither preview sent a page to the printer.
            Assert.Single(Directory.GetFiles(PrinterFolder, "*.pdf").Except(before));
        }

        private static string Run(string program, string arguments)
        {
            var start = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(start))
            {
                // Standard output is read to the end before WaitForExit; waiting first could block
                // if the output fills the pipe.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void EmptyRangeIsToldAndNothingIsPrinted()
        {
            var data = new TestData();
            AddDairy(data, "D-AFTER", To.AddDays(1));
            var opened = new List<Form>();

            using (var form = FormForRange(data, "Dairy", From, To))
            using (var d = new DialogAnswerer { OnForm = f => { opened.Add(f); f.DialogResult = DialogResult.Cancel; } })
            {
                Ui.Click(form, "btnPrint_Click");

                // The only entry falls after the range, so Print shows just this message and
                // nothing is printed.
                Assert.Equal(new[] { "No entries found for the selected date range." }, d.Messages);
                Assert.Empty(opened);
            }
        }
    }
}
