/*
 * The Dispatch entry form as a user drives it: dispatching the reply to a letter from the Dairy
 * register (Options > Dispatch, and the right-click Process Dispatch for a letter that already has
 * a reply), a new outgoing letter that answers none, and editing a reply from the Dispatch
 * register (Options > Edit).
 */
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DAFTAR_AI.Forms;
using DAFTAR_AI.Models;
using Xunit;

namespace DAFTAR_AI.Tests
{
    /// <summary>
    /// Each test starts from one Dairy letter with category Legal and ActionRequired "Yes". It
    /// either opens the Dispatch entry form directly or goes through a register view's handlers. It
    /// then checks both the Dispatch row that was written and how the letter's Dairy row changed. A
    /// new dispatch number is the saved counter followed by a letter for the category: "L" for
    /// Legal and "G" for the default General. Numbers that already exist are kept on update.
    /// </summary>
    public class DispatchEntryFormTests
    {
        /// <summary>
        /// The Dairy number of the single letter that every test starts with.
        /// </summary>
        private const string Letter = "20240105-DR-A01";
        private readonly TestData data = new TestData();

        private string Dairy => data.DataManager.GetDairyRegisterPath();
        private string Dispatch => data.DataManager.GetDispatchRegisterPath();

        /// <summary>
        /// Runs before each fact, since xUnit makes a new instance for each one, so LetterRow
        /// always finds exactly one letter.
        /// </summary>
        public DispatchEntryFormTests()
        {
            data.ExcelManager.AddDairyEntry(Dairy, new DairyEntry
            {
                DairyNo = Letter, ReceivedFrom = "Collector Office", Subject = "Road repair", Category = "Legal", ActionRequired = "Yes"
            });
        }

        /// <summary>
        /// The next dispatch number as saved in the configuration file, where GenerateDispatchNo
        /// reads it (Mono does not reload ConfigurationManager.AppSettings after a save).
        /// </summary>
        private static int SavedCounter()
        {
            return int.Parse(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["NextDispatchNumber"].Value);
        }

        /// <summary>
        /// Single also fails the test if a dispatch added a second Dairy row instead of updating
        /// the letter.
        /// </summary>
        private DairyEntry LetterRow() => data.ExcelManager.GetAllDairyEntries(Dairy).Single();

        private void AssertInDispatchFolder(string path, string text)
        {
            Assert.Equal(Path.GetFullPath(data.DataManager.GetDispatchFolderPath()), Path.GetDirectoryName(Path.GetFullPath(path)));
            Assert.Equal(text, File.ReadAllText(path));
        }

        [Fact]
        public void DispatchFromTheDairyRegisterRecordsTheReplyAndClosesTheLetter()
        {
            // Read before saving, so with a saved value of 12 the new reply is expected to be
            // "12L".
            int next = SavedCounter();
            string reply = data.MakeFile("reply.pdf", "our reply");
            var view = new RegisterViewForm(data.DataManager, data.ExcelManager, RegisterType.Dairy);
            view.Show();

            using (var dialogs = new DialogAnswerer())
            {
                dialogs.OnForm = form =>
                {
                    // Only the file and the summary are entered. Sender, subject and category come
                    // from the letter, as the row check below shows.
                    Ui.Field<TextBox>(form, "txtFilePath").Text = reply;
                    Ui.Field<TextBox>(form, "txtSummary").Text = "Repair approved";
                    Ui.Click(form, "btnSave_Click");
                };
                // Calls the Options > Dispatch handler with the letter, as the menu would.
                Ui.Call(view, "Dispatch_Click", LetterRow());

                Assert.Equal(new[] { "Dispatch entry created successfully." }, dialogs.Messages);
            }
            DispatchEntry row = Assert.Single(data.ExcelManager.GetAllDispatchEntries(Dispatch));
            // ReplyToDairyNo links the reply back to the letter it answers.
            Assert.Equal($"{next}L|Collector Office|Road repair|Legal|Repair approved|{Letter}",
                $"{row.DispatchNo}|{row.SentTo}|{row.Subject}|{row.Category}|{row.Summary}|{row.ReplyToDairyNo}");
            AssertInDispatchFolder(row.LocalFilePath, "our reply");
            DairyEntry letter = LetterRow();
            // Saving the reply closes the letter: Replied, Filed With Reply, Done, and the new
            // dispatch number copied across.
            Assert.Equal($"Replied|Filed With Reply|Done|{next}L", $"{letter.ReplyStatus}|{letter.FiledStatus}|{letter.DispatchStatus}|{letter.DispatchNo}");
            view.Close();
        }

        [Fact]
        public void ProcessDispatchOfALetterWithAReplyKeepsTheStoredNumber()
        {
            // The letter already has reply 7L, which is what makes Process Dispatch update rather
            // than create.
            data.ExcelManager.AddDispatchEntry(Dispatch, new DispatchEntry { DispatchNo = "7L", ReplyToDairyNo = Letter, SentTo = "Collector Office" });
            var view = new RegisterViewForm(data.DataManager, data.ExcelManager, RegisterType.Dairy);
            view.Show();
            // ProcessDispatch_Click is called with no entry argument, so the letter is chosen by
            // selecting its grid row.
            Ui.Field<DataGridView>(view, "dgvRegister").Rows[0].Selected = true;

            using (var dialogs = new DialogAnswerer())
            {
                dialogs.OnForm = form =>
                {
                    Ui.Field<TextBox>(form, "txtFilePath").Text = data.MakeFile("second reply.pdf", "second reply");
                    Ui.Click(form, "btnSave_Click");
                };
                Ui.Click(view, "ProcessDispatch_Click");

                // This path saves without any success message, unlike Options > Dispatch.
                Assert.Empty(dialogs.Messages);
            }
            DispatchEntry row = Assert.Single(data.ExcelManager.GetAllDispatchEntries(Dispatch));
            // The existing row is updated in place, and the counter is not used.
            Assert.Equal("7L", row.DispatchNo);
            AssertInDispatchFolder(row.LocalFilePath, "second reply");
            Assert.Equal("Replied|7L", $"{LetterRow().ReplyStatus}|{LetterRow().DispatchNo}");
            view.Close();
        }

        [Fact]
        public void ANewDispatchNeedsItsFileAndAnswersNoLetter()
        {
            int next = SavedCounter();
            // The cast picks the constructor that takes a letter; passing null means the dispatch
            // answers no letter.
            var form = new DispatchEntryForm(data.DataManager, data.ExcelManager, (DairyEntry)null);
            Ui.Field<TextBox>(form, "txtSentTo").Text = "Health Department";
            Ui.Field<TextBox>(form, "txtSubject").Text = "Vaccination camp";
            using (var dialogs = new DialogAnswerer())
            {
                Ui.Click(form, "btnSave_Click");
                // Without a file, the only complaint is the missing file, and nothing is written.
                Assert.Equal(new[] { "Please select the reply file." }, dialogs.Messages);
            }
            Assert.Empty(data.ExcelManager.GetAllDispatchEntries(Dispatch));

            Ui.Field<TextBox>(form, "txtFilePath").Text = data.MakeFile("camp.pdf", "camp letter");
            // The same form is saved again once the file is set.
            Ui.Click(form, "btnSave_Click");

            Assert.Equal(DialogResult.OK, form.DialogResult);
            DispatchEntry row = Assert.Single(data.ExcelManager.GetAllDispatchEntries(Dispatch));
            // No category was chosen, so it defaults to General and the number ends in "G".
            Assert.Equal($"{next}G|Health Department|Vaccination camp|General", $"{row.DispatchNo}|{row.SentTo}|{row.Subject}|{row.Category}");
            Assert.True(string.IsNullOrEmpty(row.ReplyToDairyNo));
            AssertInDispatchFolder(row.LocalFilePath, "camp letter");
            // The letter is untouched: still Pending, with no dispatch number.
            Assert.Equal("Pending|", $"{LetterRow().ReplyStatus}|{LetterRow().DispatchNo}");
        }

        [Fact]
        public void EditOfAReplyCopiesTheNewFileAndMarksTheLetterDispatched()
        {
            // An existing reply to the letter, with its own number.
            data.ExcelManager.AddDispatchEntry(Dispatch, new DispatchEntry { DispatchNo = "7L", ReplyToDairyNo = Letter, SentTo = "Collector Office", Subject = "Reply" });
            string signed = data.MakeFile("signed.pdf", "signed reply");
            var view = new RegisterViewForm(data.DataManager, data.ExcelManager, RegisterType.Dispatch);
            view.Show();

            using (var dialogs = new DialogAnswerer())
            {
                dialogs.OnForm = form =>
                {
                    Ui.Field<TextBox>(form, "txtSubject").Text = "Reply on road repair";
                    Ui.Field<TextBox>(form, "txtFilePath").Text = signed;
                    Ui.Click(form, "btnSave_Click");
                };
                // Calls the Dispatch register's Options > Edit handler with the stored reply.
                Ui.Call(view, "Edit_Dispatch_Click", data.ExcelManager.GetAllDispatchEntries(Dispatch).Single());

                Assert.Equal(new[] { "Dispatch entry 7L has been updated successfully." }, dialogs.Messages);
            }
            DispatchEntry row = Assert.Single(data.ExcelManager.GetAllDispatchEntries(Dispatch));
            // The number and the link to the letter survive the edit; only the subject changes.
            Assert.Equal($"7L|Reply on road repair|Collector Office|{Letter}", $"{row.DispatchNo}|{row.Subject}|{row.SentTo}|{row.ReplyToDairyNo}");
            // The newly chosen file is copied into the Dispatch folder.
            AssertInDispatchFolder(row.LocalFilePath, "signed reply");
            DairyEntry letter = LetterRow();
            // The edit marks the letter as dispatched under 7L, but its ReplyStatus stays Pending,
            // unlike the Options > Dispatch path.
            Assert.Equal("Done|7L|Pending", $"{letter.DispatchStatus}|{letter.DispatchNo}|{letter.ReplyStatus}");
            view.Close();
        }
    }
}
