/*
 * PrintForm: the pages drawn for a date range hold only that range's entries (the whole To day
 * included), a long register continues on a second page, and an empty range is told and nothing
 * is printed. Pages are rendered through a PreviewPrintController, as the Print Preview button's
 * dialog renders them; the printer stand-in (stubs/pdf-printer.sh) gives Mono a printer.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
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
            Assert.True((bool)Ui.Call(form, "LoadEntries"));
            PrintDocument doc = Ui.Field<PrintDocument>(form, "printDocument");
            if (afterPage != null) doc.PrintPage += afterPage;
            var controller = new PreviewPrintController();
            doc.PrintController = controller;
            doc.Print();
            return controller.GetPreviewPageInfo();
        }

        [Fact]
        public void PreviewShowsOnlyEntriesFromStartOfFromDayToEndOfToDay()
        {
            var data = new TestData();
            AddDairy(data, "D-BEFORE", From.AddMinutes(-1));
            AddDairy(data, "D-FIRST", From);
            AddDairy(data, "D-LAST", To.AddHours(15.5));
            AddDairy(data, "D-AFTER", To.AddDays(1));

            using (var form = FormForRange(data, "Dairy", From.AddHours(10), To))
            {
                PreviewPageInfo[] pages = Render(form);

                Assert.Single(pages);
                Assert.Equal(new[] { "D-FIRST", "D-LAST" }, Ui.Field<List<string[]>>(form, "rows").Select(r => r[0]));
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
                PreviewPageInfo[] pages = Render(form, (s, e) => drawnAfterPage.Add(Ui.Field<int>(form, "rowIndex")));

                Assert.Equal(2, pages.Length);
                Assert.InRange(drawnAfterPage[0], 1, count - 1);
                Assert.Equal(count, drawnAfterPage[1]);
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

                Assert.Equal(new[] { "No entries found for the selected date range." }, d.Messages);
                Assert.Empty(opened);
            }
        }
    }
}
