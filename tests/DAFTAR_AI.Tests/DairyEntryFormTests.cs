/*
 * The Dairy entry form as a user drives it: registering a new scanned letter, the fields a new
 * entry requires, editing an entry from the Dairy register (Options > Edit) with its effect on the
 * pending list, and Read, which runs OCR on the letter and asks the Gemini stand-in for a summary.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DAFTAR_AI.Forms;
using DAFTAR_AI.Models;
using DAFTAR_AI.Properties;
using DAFTAR_AI.Utilities;
using Xunit;

namespace DAFTAR_AI.Tests
{
    /// <summary>
    /// Drives DairyEntryForm and RegisterViewForm the way a user would, but without a mouse: Ui
    /// sets the forms' private fields by name and calls their click handlers by name. Each test
    /// then reads the Dairy register back through the same ExcelManager the forms write with. xUnit
    /// builds a new instance for each fact, so each test gets its own TestData. A DialogAnswerer
    /// records the message boxes raised during a click, and the tests compare those texts. Its
    /// OnForm callback fills in and saves the entry form that a register action opens modally.
    /// </summary>
    public class DairyEntryFormTests
    {
        private readonly TestData data = new TestData();

        /// <summary>
        /// Uses the same DataManager the forms receive, so the assertions read the very file the
        /// form saved to.
        /// </summary>
        private string Register => data.DataManager.GetDairyRegisterPath();

        /// <summary>
        /// Sets the sender and the subject, the two text fields that the save check requires.
        /// </summary>
        private static void Fill(Form form, string from, string subject)
        {
            Ui.Field<TextBox>(form, "txtReceivedFrom").Text = from;
            Ui.Field<TextBox>(form, "txtSubject").Text = subject;
        }

        [Fact]
        public void NewEntryCopiesTheLetterAndAddsAPendingRow()
        {
            string scan = data.MakeFile("notice.pdf", "scanned notice");
            // With null as the third argument the form registers a new letter rather than editing
            // one.
            var form = new DairyEntryForm(data.DataManager, data.ExcelManager, null);
            Ui.Field<TextBox>(form, "txtFilePath").Text = scan;
            Fill(form, "Collector Office", "Road repair");
            Ui.Field<ComboBox>(form, "cmbCategory").Text = "Legal";
            Ui.Field<TextBox>(form, "txtSummary").Text = "Tender for the bridge";

            Ui.Click(form, "btnSave_Click");

            Assert.Equal(DialogResult.OK, form.DialogResult);
            DairyEntry row = Assert.Single(data.ExcelManager.GetAllDairyEntries(Register));
            // The format is eight digits, then "-DR-", then eight uppercase hex digits, such as
            // 12345678-DR-1A2B3C4D.
            Assert.Matches(@"^\d{8}-DR-[0-9A-F]{8}$", row.DairyNo);
            // A busy day's letters all get their own numbers: a repeated number overwrites a row.
            Assert.Equal(300, Enumerable.Range(0, 300).Select(i => DairyEntry.GenerateDairyNo()).Distinct().Count());
            // Only sender, subject, category and summary were entered; ActionRequired "Yes" and
            // both "Pending" statuses are what a new entry gets on its own.
            Assert.Equal("Collector Office|Road repair|Legal|Tender for the bridge|Yes|Pending|Pending",
                $"{row.ReceivedFrom}|{row.Subject}|{row.Category}|{row.Summary}|{row.ActionRequired}|{row.ReplyStatus}|{row.FiledStatus}");
            Assert.Null(row.DueDate);
            // Both sides go through GetFullPath, so a relative folder path and the stored path
            // still compare equal; the next line checks the content to prove the letter was
            // copied.
            Assert.Equal(Path.GetFullPath(data.DataManager.GetDairyFolderPath()), Path.GetDirectoryName(Path.GetFullPath(row.LocalFilePath)));
            Assert.Equal("scanned notice", File.ReadAllText(row.LocalFilePath));
        }

        [Fact]
        public void ANewEntryNeedsTheLetterFileAndTheSender()
        {
            var form = new DairyEntryForm(data.DataManager, data.ExcelManager, null);
            Fill(form, "Collector Office", "Road repair");
            using (var dialogs = new DialogAnswerer())
            {
                // The first click has no file yet, so it fails on the file check.
                Ui.Click(form, "btnSave_Click");
                Ui.Field<TextBox>(form, "txtFilePath").Text = data.MakeFile("notice.pdf");
                // The sender is a single space, so whitespace counts as missing. The order of the
                // two messages shows the file is checked before the sender.
                Ui.Field<TextBox>(form, "txtReceivedFrom").Text = " ";
                Ui.Click(form, "btnSave_Click");

                Assert.Equal(new[] { "Please select the scanned letter file.", "Please enter Received From and Subject." }, dialogs.Messages);
            }
            // Neither failed save may close the form, write a row or leave a copied file behind.
            Assert.NotEqual(DialogResult.OK, form.DialogResult);
            Assert.Empty(data.ExcelManager.GetAllDairyEntries(Register));
            Assert.Empty(Directory.GetFiles(data.DataManager.GetDairyFolderPath()));
        }

        [Fact]
        public void EditFromTheRegisterUpdatesTheRowAndPutsItOnThePendingList()
        {
            // ActionRequired "No" keeps the letter off the pending list, as the next line
            // confirms. The due date is set so that the edit form opens with it checked.
            data.ExcelManager.AddDairyEntry(Register, new DairyEntry
            {
                DairyNo = "20240105-DR-A01", ReceivedFrom = "Collector Office", Subject = "Road repair", Category = "General",
                ActionRequired = "No", DueDate = new DateTime(2024, 2, 1), LocalFilePath = "notice.pdf"
            });
            Assert.Empty(data.ExcelManager.GetPendingDairyEntries(Register));
            var view = new RegisterViewForm(data.DataManager, data.ExcelManager, RegisterType.Dairy);
            view.Show();
            DairyEntry entry = data.ExcelManager.GetAllDairyEntries(Register).Single();

            using (var dialogs = new DialogAnswerer())
            {
                dialogs.OnForm = form =>
                {
                    // The edit form opens with the stored values.
                    Assert.Equal("No", Ui.Field<ComboBox>(form, "cmbActionRequired").SelectedItem);
                    Assert.True(Ui.Field<DateTimePicker>(form, "dtpDueDate").Checked);
                    Ui.Field<TextBox>(form, "txtSubject").Text = "Road repair in ward 4";
                    Ui.Field<ComboBox>(form, "cmbActionRequired").SelectedItem = "Yes";
                    // Unchecking the picker clears the due date, so the saved row has a null
                    // DueDate.
                    Ui.Field<DateTimePicker>(form, "dtpDueDate").Checked = false;
                    Ui.Click(form, "btnSave_Click");
                };
                // Passes the register's own entry to the Options > Edit handler.
                Ui.Call(view, "Edit_Click", entry);

                Assert.Equal(new[] { "Dairy entry 20240105-DR-A01 has been updated successfully." }, dialogs.Messages);
            }
            // Changing ActionRequired to "Yes" is enough to put the letter on the pending list.
            DairyEntry row = Assert.Single(data.ExcelManager.GetPendingDairyEntries(Register));
            // Fields left alone keep their values, including a file path that was never copied.
            Assert.Equal("Road repair in ward 4|Yes|Collector Office|notice.pdf", $"{row.Subject}|{row.ActionRequired}|{row.ReceivedFrom}|{row.LocalFilePath}");
            Assert.Null(row.DueDate);
            view.Close();
        }

        [Fact]
        public void ReadShowsTheLetterTextAndSummarisesItOnceAKeyIsSet()
        {
            // Renders the two lines of text into an image, so Read has real text for OCR to find.
            string png = data.MakeImage("letter.png", "The water tank repair is approved.\nWork starts on Monday morning.");
            var form = new DairyEntryForm(data.DataManager, data.ExcelManager, null);
            form.Show();
            Ui.Field<TextBox>(form, "txtFilePath").Text = png;
            TextBox letterText = Ui.Field<TextBox>(form, "txtLetterText");
            TextBox summary = Ui.Field<TextBox>(form, "txtSummary");

            try
            {
                // With no key set, OCR still fills the letter text, but the summary is refused
                // with a message.
                Settings.Default.ApiKey = "";
                using (var dialogs = new DialogAnswerer())
                {
                    Ui.Click(form, "btnRead_Click");
                    // The message arrives after the click handler returns, so the test waits for
                    // it instead of checking at once.
                    Assert.True(Ui.WaitUntil(() => dialogs.Messages.Count > 0));
                    Assert.Equal(new[] { "Please set your API key in Settings first." }, dialogs.Messages);
                }
                Assert.Contains("water tank repair", letterText.Text);
                Assert.Equal("", summary.Text);

                // The key is stored encrypted, as Settings expects.
                Settings.Default.ApiKey = SecurityHelper.EncryptString(TestData.GeminiKey);
                Ui.Click(form, "btnRead_Click");
                Assert.True(Ui.WaitUntil(() => summary.Text.Length > 0), "no summary");
                Assert.Contains("water tank repair is approved", summary.Text);
                Assert.Contains("Monday morning", summary.Text);
            }
            finally
            {
                // Settings.Default is shared across the whole test process, so the key is cleared
                // even when an assertion fails.
                Settings.Default.ApiKey = "";
                form.Close();
            }
        }
    }
}
