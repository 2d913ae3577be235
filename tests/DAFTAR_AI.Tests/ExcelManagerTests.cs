/*
 * The register rules the forms rest on: ExcelManager's header layout, add-or-update of letters and
 * replies, the reply/dispatch/filed status updates and the pending list they feed, status
 * normalisation on read, the date-range readers and UpdateDairyEntry's error path; also
 * DispatchEntry.GenerateDispatchNo's numbering and DataManager.SaveDairyFile's file names.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using DAFTAR_AI.Models;
using DAFTAR_AI.Services;
using OfficeOpenXml;
using Xunit;

namespace DAFTAR_AI.Tests
{
    public class ExcelManagerTests
    {
        /// <summary>
        /// xUnit builds a new instance of the test class for each test, so this field gives every
        /// test its own TestData and, through it, the ExcelManager and the register paths the
        /// properties below read from it.
        /// </summary>
        private readonly TestData data = new TestData();
        private ExcelManager Excel => data.ExcelManager;
        private string Dairy => data.DataManager.GetDairyRegisterPath();
        private string Dispatch => data.DataManager.GetDispatchRegisterPath();

        /// <summary>
        /// Letters default to ActionRequired "Yes", which keeps them on the pending list until a
        /// reply or filing takes them off. A null received date becomes the current time, so every
        /// letter has a date unless the test blanks the cell afterwards.
        /// </summary>
        private static DairyEntry Letter(string no, string action = "Yes", DateTime? received = null)
        {
            return new DairyEntry { DairyNo = no, Subject = "Subject " + no, ActionRequired = action, DateReceived = received ?? DateTime.Now };
        }

        /// <summary>
        /// Joins reply status, dispatch number, filed status and dispatch status with bars, so one
        /// assertion checks all four. An empty dispatch number shows as two bars in a row, as in
        /// "Not Required||Filed No Reply|Not Required".
        /// </summary>
        private static string Statuses(DairyEntry e) => $"{e.ReplyStatus}|{e.DispatchNo}|{e.FiledStatus}|{e.DispatchStatus}";

        /// <summary>Changes one cell the way a user editing the workbook in Excel would.</summary>
        private static void SetCell(string path, string sheet, int row, int column, object value)
        {
            // Opens and saves the workbook directly, outside ExcelManager, so the next
            // ExcelManager call reads the edited file. Row and column are 1-based, and row 1 holds
            // the headers.
            using (var package = new ExcelPackage(new FileInfo(path)))
            {
                package.Workbook.Worksheets[sheet].Cells[row, column].Value = value;
                package.Save();
            }
        }

        /// <summary>
        /// The counter as saved in the configuration file. Mono's RefreshSection does not reload
        /// ConfigurationManager.AppSettings, so the file is read afresh.
        /// </summary>
        private static string SavedCounter()
        {
            // OpenExeConfiguration reads the configuration file of the running executable from
            // disk, so each call sees the value as last saved.
            return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["NextDispatchNumber"].Value;
        }

        [Fact]
        public void DairyHeadersNameTheColumnsEntriesAreWrittenTo()
        {
            Excel.AddDairyEntry(Dairy, new DairyEntry { DairyNo = "D1", DispatchStatus = "Done", LocalFilePath = "letter.pdf" });

            using (var package = new ExcelPackage(new FileInfo(Dairy)))
            {
                var sheet = package.Workbook.Worksheets["Dairy Register"];
                // Maps each header text in row 1 to its column number, so the assertions find
                // columns by name and not by position. ToDictionary would throw if two headers had
                // the same text.
                var column = Enumerable.Range(1, sheet.Dimension.Columns).ToDictionary(c => sheet.Cells[1, c].Text);
                Assert.Equal("Done", sheet.Cells[2, column["Dispatch_Status"]].Text);
                Assert.Equal("letter.pdf", sheet.Cells[2, column["Local_File_Path"]].Text);
            }
        }

        [Fact]
        public void AKnownNumberUpdatesItsRowAndANewOneFillsTheFirstBlankRow()
        {
            // D1, D2 and D3 take data rows 2 to 4. Adding D1 again rewrites row 2 in place.
            // Blanking row 3's number leaves that row free, so D4 fills it: the order read back is
            // D1, D4, D3.
            foreach (string no in new[] { "D1", "D2", "D3" }) Excel.AddDairyEntry(Dairy, Letter(no));
            var corrected = Letter("D1");
            corrected.Subject = "Corrected";
            Excel.AddDairyEntry(Dairy, corrected);
            SetCell(Dairy, "Dairy Register", 3, 1, null);
            Excel.AddDairyEntry(Dairy, Letter("D4"));

            var entries = Excel.GetAllDairyEntries(Dairy);
            Assert.Equal(new[] { "D1", "D4", "D3" }, entries.Select(e => e.DairyNo));
            Assert.Equal("Corrected", entries[0].Subject);
        }

        [Fact]
        public void ASecondReplyToALetterReplacesTheFirstAndUnlinkedEntriesAppend()
        {
            // 1G and 4G name no letter and are appended. 2G replies to D1, and 3G replies to D1 as
            // well, so 3G takes over 2G's row with its own subject.
            Excel.AddDispatchEntry(Dispatch, new DispatchEntry { DispatchNo = "1G", Subject = "Circular" });
            Excel.AddDispatchEntry(Dispatch, new DispatchEntry { DispatchNo = "2G", ReplyToDairyNo = "D1", Subject = "First reply" });
            var second = new DispatchEntry { DispatchNo = "3G", ReplyToDairyNo = "D1", Subject = "Second reply" };
            Excel.AddDispatchEntry(Dispatch, second);
            Excel.AddDispatchEntry(Dispatch, new DispatchEntry { DispatchNo = "4G", Subject = "Notice" });

            // The entry passed in is changed as well: it takes the number of the row it replaced,
            // 2G, instead of keeping 3G.
            Assert.Equal("2G", second.DispatchNo);
            var entries = Excel.GetAllDispatchEntries(Dispatch);
            Assert.Equal(new[] { "1G", "2G", "4G" }, entries.Select(e => e.DispatchNo));
            Assert.Equal("Second reply", entries[1].Subject);
        }

        [Fact]
        public void ReplyDispatchAndFiledUpdatesSetTheirStatusesAndThePendingList()
        {
            // Pairs of letter number and ActionRequired: "Yes", "NA" and "No" are each tried, and
            // S, T and F are then changed by one update each.
            foreach (var (no, action) in new[] { ("P", "Yes"), ("N", "NA"), ("R", "No"), ("S", "Yes"), ("T", "Yes"), ("F", "NA") })
            {
                Excel.AddDairyEntry(Dairy, Letter(no, action));
            }

            Excel.UpdateDairyEntryWithReply(Dairy, "S", "5G");
            Excel.UpdateDairyEntryDispatchStatus(Dairy, "T", "6G");
            Excel.UpdateDairyEntryToFiled(Dairy, "F");

            var all = Excel.GetAllDairyEntries(Dairy).ToDictionary(e => e.DairyNo);
            // A reply fills all four fields. A dispatch alone marks only the dispatch as Done and
            // leaves the reply Pending. Filing without a reply marks reply and dispatch as not
            // required.
            Assert.Equal("Replied|5G|Filed With Reply|Done", Statuses(all["S"]));
            Assert.Equal("Pending|6G|Pending|Done", Statuses(all["T"]));
            Assert.Equal("Not Required||Filed No Reply|Not Required", Statuses(all["F"]));
            // T stays pending because its reply status is still Pending. R, marked "No", never
            // appears. S and F drop out once replied or filed, and P and N remain.
            Assert.Equal(new[] { "P", "N", "T" }, Excel.GetPendingDairyEntries(Dairy).Select(e => e.DairyNo));
        }

        [Fact]
        public void ReadingNormalisesOldAndUnknownDispatchStatuses()
        {
            // Each tuple holds the number, the stored status and the status expected on read.
            // "Dispatched" reads as "Done", while lower-case "done" does not match and reads as
            // "Pending", as does null.
            var cases = new[] { ("A", "Dispatched", "Done"), ("B", "done", "Pending"), ("C", "Not Required", "Not Required"), ("D", null, "Pending") };
            foreach (var (no, stored, _) in cases)
            {
                Excel.AddDairyEntry(Dairy, new DairyEntry { DairyNo = no, DispatchStatus = stored });
            }

            Assert.Equal(cases.Select(c => c.Item3), Excel.GetAllDairyEntries(Dairy).Select(e => e.DispatchStatus));
        }

        [Fact]
        public void DateRangesIncludeBothBoundsAndSkipUndatedRows()
        {
            // Days 9 and 21 fall just outside a range from day 10 to day 20, and days 10 and 20
            // sit on its bounds.
            foreach (int day in new[] { 9, 10, 20, 21 })
            {
                Excel.AddDairyEntry(Dairy, Letter("D" + day, received: new DateTime(2024, 1, day)));
                Excel.AddDispatchEntry(Dispatch, new DispatchEntry { DispatchNo = "S" + day, DateSent = new DateTime(2024, 1, day) });
            }
            Excel.AddDairyEntry(Dairy, Letter("Undated"));
            Excel.AddDispatchEntry(Dispatch, new DispatchEntry { DispatchNo = "Undated" });
            // The four dated rows fill rows 2 to 5, so row 6 is the undated entry. Its column 2,
            // holding the date written by the add, is cleared.
            SetCell(Dairy, "Dairy Register", 6, 2, null);
            SetCell(Dispatch, "Dispatch Register", 6, 2, null);

            Assert.Equal(new[] { "D10", "D20" }, Excel.GetDairyEntriesByDateRange(Dairy, new DateTime(2024, 1, 10), new DateTime(2024, 1, 20)).Select(e => e.DairyNo));
            // With DateTime.MaxValue as the upper bound, the undated row still falls outside, so a
            // blank date is skipped rather than treated as matching.
            Assert.Equal(new[] { "D21" }, Excel.GetDairyEntriesByDateRange(Dairy, new DateTime(2024, 1, 21), DateTime.MaxValue).Select(e => e.DairyNo));
            Assert.Equal(new[] { "S10", "S20" }, Excel.GetDispatchEntriesByDateRange(Dispatch, new DateTime(2024, 1, 10), new DateTime(2024, 1, 20)).Select(e => e.DispatchNo));
            Assert.Equal(new[] { "S21" }, Excel.GetDispatchEntriesByDateRange(Dispatch, new DateTime(2024, 1, 21), DateTime.MaxValue).Select(e => e.DispatchNo));
        }

        [Fact]
        public void OnlyTheFullUpdateFailsForAnUnknownNumber()
        {
            Excel.AddDairyEntry(Dairy, Letter("D1"));

            // Only UpdateDairyEntry throws for an unknown number. The three status updates return
            // without error and change nothing, as the single unchanged row below shows.
            Assert.Throws<Exception>(() => Excel.UpdateDairyEntry(Dairy, Letter("Missing")));
            Excel.UpdateDairyEntryWithReply(Dairy, "Missing", "1G");
            Excel.UpdateDairyEntryDispatchStatus(Dairy, "Missing", "1G");
            Excel.UpdateDairyEntryToFiled(Dairy, "Missing");

            Assert.Equal("Pending||Pending|Pending", Statuses(Assert.Single(Excel.GetAllDairyEntries(Dairy))));
        }

        [Fact]
        public void DispatchNumbersTakeTheCategorySuffixAndAdvanceTheSavedCounter()
        {
            // If the saved counter is N, Legal yields "NL", the unrecognised category yields a
            // bare N+1, and the saved counter ends at N+2.
            int next = int.Parse(SavedCounter());

            string legal = DispatchEntry.GenerateDispatchNo("Legal");
            string unknown = DispatchEntry.GenerateDispatchNo("Sports");

            Assert.Equal($"{next}L {next + 1} {next + 2}", $"{legal} {unknown} {SavedCounter()}");
        }

        [Fact]
        public void SavedLetterFilesAreTimestampedAndNumberedOnAClash()
        {
            string source = data.MakeFile("letter.pdf", "new");
            DateTime now = DateTime.Now;
            // Stamps for now and the next two seconds cover any second in which SaveDairyFile can
            // run, so its own stamp clashes with an existing file and "_1" is added before the
            // extension.
            var stamps = Enumerable.Range(0, 3).Select(s => now.AddSeconds(s).ToString("yyyyMMdd_HHmmss")).ToList();
            foreach (string stamp in stamps)
            {
                File.WriteAllText(Path.Combine(data.DataManager.GetDairyFolderPath(), $"{stamp}_letter.pdf"), "old");
            }

            string saved = data.DataManager.SaveDairyFile(source);

            Assert.Contains(Path.GetFileName(saved), stamps.Select(stamp => $"{stamp}_letter_1.pdf"));
            // The file holds "new", so it is a copy of the source and not one of the existing
            // "old" files.
            Assert.Equal("new", File.ReadAllText(saved));
        }
    }
}
