/*
 * The register view as a user drives it: listing and searching both registers, the Summary button,
 * opening a letter's file through the File link, deleting entries, marking a letter filed without
 * reply, View Related Dairy from a reply, and the Refresh and Close buttons after they are swapped
 * for rounded ones. Mono 6.8 on Debian never hands Process.Start(file) to xdg-open, so the letter
 * files here are small executable scripts that Mono starts directly and that record their own path.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DAFTAR_AI.Controls;
using DAFTAR_AI.Forms;
using DAFTAR_AI.Models;
using Xunit;

namespace DAFTAR_AI.Tests
{
    /// <summary>
    /// Each test gets its own instance of this class, so the TestData field gives every test a
    /// fresh working folder with empty registers. No register content carries over from one test to
    /// the next.
    /// </summary>
    public class RegisterViewFormTests
    {
        /// <summary>
        /// Both numbers share the DR prefix. Second alone contains B02, which lets the dairy search
        /// for "B02" and the dispatch search for "DR-B02" each match one entry.
        /// </summary>
        private const string First = "20240105-DR-A01";
        private const string Second = "20240106-DR-B02";
        /// <summary>
        /// TestData makes the working folder current and lays out both registers before any helper
        /// below writes to them.
        /// </summary>
        private readonly TestData data = new TestData();

        /// <summary>
        /// Writes the letter straight into the dairy register file, without going through the form.
        /// The defaults give every letter the same sender, subject, category and summary, so the
        /// search test overrides all four to tell its two letters apart.
        /// </summary>
        private void AddLetter(string no, string file = null, string from = "Collector Office", string subject = "Road repair",
            string category = "General", string summary = "Tender for the bridge")
        {
            data.ExcelManager.AddDairyEntry(data.DataManager.GetDairyRegisterPath(), new DairyEntry
            {
                DairyNo = no, ReceivedFrom = from, Subject = subject, Category = category, Summary = summary,
                ActionRequired = "Yes", LocalFilePath = file
            });
        }

        /// <summary>
        /// Links the reply to a letter only by ReplyToDairyNo. The letter does not have to exist,
        /// and the list and delete tests add replies to letters that were never written.
        /// </summary>
        private void AddReply(string no, string dairyNo, string file = null)
        {
            data.ExcelManager.AddDispatchEntry(data.DataManager.GetDispatchRegisterPath(), new DispatchEntry
            {
                DispatchNo = no, ReplyToDairyNo = dairyNo, SentTo = "Collector Office", Subject = "Reply", LocalFilePath = file
            });
        }

        /// <summary>
        /// Shows the form without making it modal, so the test keeps control and can drive it.
        /// Callers wrap it in using so it is disposed at the end.
        /// </summary>
        private RegisterViewForm Open(RegisterType type)
        {
            var form = new RegisterViewForm(data.DataManager, data.ExcelManager, type);
            form.Show();
            return form;
        }

        /// <summary>
        /// dgvRegister is a private field of the form, so it is read through reflection.
        /// </summary>
        private static DataGridView Grid(Form form) => Ui.Field<DataGridView>(form, "dgvRegister");

        /// <summary>The numbers of the rows the grid shows, in order.</summary>
        private static List<string> Numbers(Form form)
        {
            // A row's bound item is either a DairyEntry or a DispatchEntry. Any other kind of item
            // fails the cast and ends the test with an exception.
            return Grid(form).Rows.Cast<DataGridViewRow>()
                .Select(r => r.DataBoundItem is DairyEntry d ? d.DairyNo : ((DispatchEntry)r.DataBoundItem).DispatchNo).ToList();
        }

        /// <summary>
        /// Gives back the entry object bound to that row, which is the argument the private click
        /// handlers take.
        /// </summary>
        private static T Row<T>(Form form, int row) => (T)Grid(form).Rows[row].DataBoundItem;

        /// <summary>
        /// Calls the grid's private handler directly with the column index and row number. The
        /// sender is the grid itself, so no mouse hit-testing is involved.
        /// </summary>
        private static void ClickCell(Form form, string column, int row)
        {
            Ui.Call(form, "dgvRegister_CellContentClick", Grid(form), new DataGridViewCellEventArgs(Grid(form).Columns[column].Index, row));
        }

        /// <summary>
        /// The log sits in the per-test working folder, so each test's log starts out absent.
        /// </summary>
        private string OpenedLog => Path.Combine(data.Folder, "opened.log");

        /// <summary>A letter file that, when started, appends its own path to OpenedLog.</summary>
        private string MakeLetterFile(string name)
        {
            // A shell script with a .pdf or .docx name. $0 is the path the script was started
            // with, so each run appends that path as one line of the log.
            string path = data.MakeFile(name, $"#!/bin/sh\necho \"$0\" >> '{OpenedLog}'\n");
            // WaitForExit makes sure the execute bit is set before the form tries to start the
            // file.
            Process.Start(new ProcessStartInfo("chmod", $"+x \"{path}\"") { UseShellExecute = false }).WaitForExit();
            return path;
        }

        /// <summary>Waits until the letter file at this path has been started.</summary>
        private bool Opened(string path)
        {
            // The script runs in another process, so this polls for up to ten seconds. A log line
            // must equal the path exactly, which means the form has to start the file by the same
            // full path.
            return Ui.WaitUntil(() => File.Exists(OpenedLog) && File.ReadAllLines(OpenedLog).Contains(path), 10000);
        }

        [Fact]
        public void DairyRegisterListsTheLettersWithTheirFileNames()
        {
            // The register stores the full path, while the grid's file column shows only the file
            // name.
            AddLetter(First, data.MakeFile("notice.pdf"));
            AddLetter(Second);

            // Kept alive around the form so any message box it raises is answered instead of
            // blocking the test.
            using (new DialogAnswerer())
            using (var form = Open(RegisterType.Dairy))
            {
                Assert.Equal(new[] { First, Second }, Numbers(form));
                Assert.Equal("notice.pdf", Grid(form).Rows[0].Cells["LocalFilePath"].FormattedValue);
            }
        }

        [Fact]
        public void DairySearchMatchesNumberSenderSubjectCategoryAndSummary()
        {
            AddLetter(First, from: "Collector Office", subject: "Road repair", category: "General", summary: "Bridge tender");
            AddLetter(Second, from: "Tehsil Office", subject: "Water supply", category: "Legal", summary: "Pipeline audit");

            using (new DialogAnswerer())
            using (var form = Open(RegisterType.Dairy))
            {
                TextBox search = Ui.Field<TextBox>(form, "txtSearch");
                // Each term matches exactly one field of one letter, in a different letter case:
                // number, sender, subject, category, then summary. Setting Text alone filters the
                // grid, with no wait before the check.
                foreach (var (text, expected) in new[] { ("B02", Second), ("collector", First), ("WATER", Second), ("general", First), ("audit", Second) })
                {
                    search.Text = text;
                    Assert.Equal(new[] { expected }, Numbers(form));
                }
                // Clearing the search brings back every letter in its original order.
                search.Text = "";
                Assert.Equal(new[] { First, Second }, Numbers(form));
            }
        }

        [Fact]
        public void ViewSummaryShowsTheLettersSummary()
        {
            AddLetter(First, summary: "Meeting on Monday about school buses");

            using (var answers = new DialogAnswerer())
            using (var form = Open(RegisterType.Dairy))
            {
                // The summary is the only message box shown, and its text is exactly the stored
                // summary.
                ClickCell(form, "ViewSummary", 0);
                Assert.Equal(new[] { "Meeting on Monday about school buses" }, answers.Messages);
            }
        }

        [Fact]
        public void TheFileLinkOpensTheLettersFile()
        {
            string file = MakeLetterFile("open-me.pdf");
            AddLetter(First, file);

            using (var answers = new DialogAnswerer())
            using (var form = Open(RegisterType.Dairy))
            {
                ClickCell(form, "LocalFilePath", 0);
                Assert.True(Opened(file));
                // No message box means the file was found and started without the form asking
                // anything.
                Assert.Empty(answers.Messages);
            }
        }

        [Fact]
        public void AMissingFileIsNotSwappedForAnotherWithoutAsking()
        {
            string folder = data.DataManager.GetDairyFolderPath();
            // The missing file sits in the working folder, not the dairy folder. The dairy folder
            // holds two decoys: a .docx whose name contains 7 inside A17, and a .pdf with the same
            // extension as the missing file.
            string missing = Path.Combine(data.Folder, "7.pdf"), unrelated = Path.Combine(folder, "20240105_101600_memo.pdf");
            MakeLetterFile(Path.Combine(folder, "20240105_101500_A17_notice.docx"));
            MakeLetterFile(unrelated);
            AddLetter(First, missing);

            // Every message box is answered No, including the offer to use the same-type file.
            using (var answers = new DialogAnswerer { Answer = text => DialogResult.No })
            using (var form = Open(RegisterType.Dairy))
            {
                // Neither a name that merely contains "7" nor a file of the same type is taken as
                // the letter; the same-type file is only offered, and No keeps the row as it was.
                ClickCell(form, "LocalFilePath", 0);
                Assert.Equal(missing, data.ExcelManager.GetAllDairyEntries(data.DataManager.GetDairyRegisterPath()).Single().LocalFilePath);
                Assert.Contains(unrelated, answers.Messages[0]);
                Assert.StartsWith("File not found: 7.pdf", answers.Messages.Last());
            }
        }

        [Fact]
        public void DeleteRemovesTheLetterAfterYes()
        {
            AddLetter(First);
            AddLetter(Second);

            using (var answers = new DialogAnswerer())
            using (var form = Open(RegisterType.Dairy))
            {
                // The default Yes answers the delete confirmation. The handler then refreshes the
                // grid and reports the deletion in a message box.
                Ui.Call(form, "Delete_Click", Row<DairyEntry>(form, 0));

                Assert.Equal(new[] { Second }, Numbers(form));
                Assert.Equal("Entry has been deleted.", answers.Messages.Last());
            }
            // This runs after the form is disposed, so it checks the register file itself rather
            // than what the grid showed.
            Assert.Equal(new[] { Second }, data.ExcelManager.GetAllDairyEntries(data.DataManager.GetDairyRegisterPath()).Select(e => e.DairyNo));
        }

        [Fact]
        public void MarkAsFiledClosesTheLetterWithoutReply()
        {
            AddLetter(First);

            using (new DialogAnswerer())
            using (var form = Open(RegisterType.Dairy))
            {
                Ui.Call(form, "MarkFiledNoReply_Click", Row<DairyEntry>(form, 0));

                DairyEntry shown = Row<DairyEntry>(form, 0);
                // The three statuses are joined into one string so a single assertion reports all
                // of them together.
                Assert.Equal("Not Required|Filed No Reply|Not Required", $"{shown.ReplyStatus}|{shown.FiledStatus}|{shown.DispatchStatus}");
            }
            // Once filed without reply, the letter no longer counts as pending.
            Assert.Empty(data.ExcelManager.GetPendingDairyEntries(data.DataManager.GetDairyRegisterPath()));
        }

        [Fact]
        public void DispatchRegisterListsRepliesAndSearchFindsThemByLetterNumber()
        {
            AddReply("1G", First);
            AddReply("2L", Second);

            using (new DialogAnswerer())
            using (var form = Open(RegisterType.Dispatch))
            {
                Assert.Equal(new[] { "1G", "2L" }, Numbers(form));
                // Neither reply number contains DR-B02, so 2L can only be matched by the letter
                // number it replies to.
                Ui.Field<TextBox>(form, "txtSearch").Text = "DR-B02";
                Assert.Equal(new[] { "2L" }, Numbers(form));
            }
        }

        [Fact]
        public void AReplyWithoutItsOwnFileOpensTheLettersFile()
        {
            string file = MakeLetterFile("original-letter.pdf");
            AddLetter(First, file);
            // The reply has no file of its own, so the File link has to fall back on the file of
            // letter First.
            AddReply("1G", First);

            using (var answers = new DialogAnswerer())
            using (var form = Open(RegisterType.Dispatch))
            {
                ClickCell(form, "LocalFilePath", 0);
                Assert.True(Opened(file));
                Assert.Empty(answers.Messages);
            }
        }

        [Fact]
        public void ViewRelatedDairyOpensTheLetterAndShowsItInTheDairyRegister()
        {
            string file = MakeLetterFile("related-letter.pdf");
            AddLetter(First, file);
            // The summary of Second mentions First. Seeing only First in the dairy view therefore
            // shows it is filtered to the related letter, not to any text match.
            AddLetter(Second, summary: $"Reminder on letter {First}");
            AddReply("1G", First);
            List<string> shown = null;

            using (var answers = new DialogAnswerer())
            using (var form = Open(RegisterType.Dispatch))
            {
                // The dairy view opens as a modal form. The callback records its rows and closes
                // it so the handler's call can return.
                answers.OnForm = dairyForm => { shown = Numbers(dairyForm); dairyForm.Close(); };
                Ui.Call(form, "ViewRelatedDairy_Click", Row<DispatchEntry>(form, 0));

                Assert.True(Opened(file));
                // The confirmation question is the only message box, and it is answered Yes by
                // default.
                Assert.Equal(new[] { $"Do you want to view the details of Dairy entry {First}?" }, answers.Messages);
                Assert.Equal(new[] { First }, shown);
            }
        }

        [Fact]
        public void DeleteRemovesTheReplyAfterYes()
        {
            AddReply("1G", First);
            AddReply("2L", Second);

            using (new DialogAnswerer())
            using (var form = Open(RegisterType.Dispatch))
            {
                // Deletes the second row, reply 2L, leaving only 1G in the grid and in the
                // register file.
                Ui.Call(form, "Delete_Dispatch_Click", Row<DispatchEntry>(form, 1));
                Assert.Equal(new[] { "1G" }, Numbers(form));
            }
            Assert.Equal(new[] { "1G" }, data.ExcelManager.GetAllDispatchEntries(data.DataManager.GetDispatchRegisterPath()).Select(e => e.DispatchNo));
        }

        [Fact]
        public void TheRoundedRefreshAndCloseButtonsKeepTheirActions()
        {
            using (new DialogAnswerer())
            using (var form = Open(RegisterType.Dairy))
            {
                // The letter is added after the form has loaded, so it reaches the grid through
                // Refresh re-reading the register.
                AddLetter(First);
                // Find searches nested containers too. Single requires exactly one control with
                // this name, and IsType requires exactly RoundedButton. PerformClick runs whatever
                // Click handlers the swapped-in button carries.
                Assert.IsType<RoundedButton>(form.Controls.Find("btnRefresh", true).Single()).PerformClick();
                Assert.Equal(new[] { First }, Numbers(form));

                Assert.IsType<RoundedButton>(form.Controls.Find("btnClose", true).Single()).PerformClick();
                // Closing a form shown without being modal disposes it, so IsDisposed confirms
                // that Close took effect.
                Assert.True(form.IsDisposed);
            }
        }
    }
}
