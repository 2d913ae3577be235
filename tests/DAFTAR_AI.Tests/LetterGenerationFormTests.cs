/*
 * LetterGenerationForm opened from the Dairy register as the user does: Reply drafts a letter
 * through the Gemini stand-in and dispatches it, Prepare Reply saves only a draft file, and a wrong
 * or missing API key saves nothing.
 */
using System;
using System.Collections.Generic;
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
    public class LetterGenerationFormTests
    {
        /// <summary>
        /// Each test gets its own TestData, since xUnit creates a new instance of the class per
        /// test.
        /// </summary>
        private readonly TestData data = new TestData();

        /// <summary>Registers an incoming letter that awaits a reply, with its file in the Dairy folder.</summary>
        private DairyEntry RegisterLetter()
        {
            // ActionRequired "Yes" puts the letter on the pending list. Its file path is the one
            // SaveDairyFile returns, so the entry points at a file inside the Dairy folder.
            var entry = new DairyEntry
            {
                DairyNo = DairyEntry.GenerateDairyNo(), ReceivedFrom = "District Office", Subject = "Annual audit",
                Category = "Finance", Summary = "The auditor asks for a meeting.", ActionRequired = "Yes",
                LocalFilePath = data.DataManager.SaveDairyFile(data.MakeFile("audit.pdf"))
            };
            data.ExcelManager.AddDairyEntry(data.DataManager.GetDairyRegisterPath(), entry);
            return entry;
        }

        /// <summary>
        /// Runs the steps on the letter form once its modal loop runs (outside the answerer's timer
        /// tick, so message boxes they raise get answered), then closes it if the steps did not.
        /// </summary>
        private static void Drive(DialogAnswerer answerer, Action<Form> steps)
        {
            // BeginInvoke queues the steps on the form's message loop. If they leave DialogResult
            // at None, as when saving fails, Close ends the modal loop so the register's call
            // returns and the test can go on.
            answerer.OnForm = form => form.BeginInvoke(new Action(() =>
            {
                steps(form);
                if (form.DialogResult == DialogResult.None) form.Close();
            }));
        }

        private static void Generate(Form form, string instructions)
        {
            Ui.Field<TextBox>(form, "txtUserInstructions").Text = instructions;
            Ui.Click(form, "btnGenerate_Click");
            // Returns only once the Generate button is enabled again, which is taken as the end of
            // generation.
            Ui.WaitUntil(() => Ui.Field<Button>(form, "btnGenerate").Enabled);
        }

        /// <summary>
        /// Reads the register back from disk, so assertions see what was saved and not the
        /// in-memory entry. Single throws if the number is missing or appears twice.
        /// </summary>
        private DairyEntry Reread(DairyEntry entry) =>
            data.ExcelManager.GetAllDairyEntries(data.DataManager.GetDairyRegisterPath()).Single(e => e.DairyNo == entry.DairyNo);

        [Fact]
        public void Reply_DispatchesTheGeneratedLetterAndClosesTheLetter()
        {
            DairyEntry entry = RegisterLetter();
            // The key is stored encrypted with SecurityHelper, the same form in which the settings
            // dialog saves it.
            Settings.Default.ApiKey = SecurityHelper.EncryptString(TestData.GeminiKey);
            using (var register = new RegisterViewForm(data.DataManager, data.ExcelManager, RegisterType.Dairy))
            using (var answerer = new DialogAnswerer())
            {
                Drive(answerer, form =>
                {
                    // The reference image is added straight to the form's list, bypassing any file
                    // dialog. Its text turns up in the saved letter, which shows that references
                    // reach the generator.
                    Ui.Field<List<string>>(form, "referenceFiles").Add(data.MakeImage("minutes.png", "Minutes of the audit meeting"));
                    Generate(form, "We will attend the meeting on 5 May.");
                    Ui.Click(form, "btnSave_Click");
                });
                // Called directly with the entry, Reply_Click opens the letter form modally, and
                // that triggers the steps given to Drive.
                Ui.Call(register, "Reply_Click", entry);
                Assert.Contains(answerer.Messages, m => m.StartsWith("Reply saved and dispatched"));
            }

            DispatchEntry dispatch = data.ExcelManager.GetAllDispatchEntries(data.DataManager.GetDispatchRegisterPath()).Single();
            Assert.Equal(entry.DairyNo, dispatch.ReplyToDairyNo);
            // Subject is "Re: " plus the letter's subject, and SentTo is taken from the letter's
            // ReceivedFrom.
            Assert.Equal("Re: Annual audit", dispatch.Subject);
            Assert.Equal("District Office", dispatch.SentTo);
            string file = Directory.GetFiles(data.DataManager.GetDispatchFolderPath(), "*.html").Single();
            Assert.Equal(file, dispatch.LocalFilePath);
            string html = File.ReadAllText(file);
            Assert.StartsWith("<!DOCTYPE html>", html);
            Assert.Contains("We will attend the meeting on 5 May.", html);
            Assert.Contains("Minutes of the audit meeting", html);
            // The generator returns the letter wrapped in a ```html fence, so a saved file without
            // backticks shows the fence is stripped before saving.
            Assert.DoesNotContain("```", html);

            DairyEntry replied = Reread(entry);
            Assert.Equal(("Replied", "Filed With Reply", "Done", dispatch.DispatchNo),
                (replied.ReplyStatus, replied.FiledStatus, replied.DispatchStatus, replied.DispatchNo));
            Assert.DoesNotContain(data.ExcelManager.GetPendingDairyEntries(data.DataManager.GetDairyRegisterPath()), e => e.DairyNo == entry.DairyNo);
        }

        [Fact]
        public void PrepareReply_WritesTheDraftAndLeavesTheRegistersAlone()
        {
            DairyEntry entry = RegisterLetter();
            Settings.Default.ApiKey = SecurityHelper.EncryptString(TestData.GeminiKey);
            string draft = Path.Combine(data.Folder, "draft.html");
            using (var register = new RegisterViewForm(data.DataManager, data.ExcelManager, RegisterType.Dairy))
            using (var answerer = new DialogAnswerer())
            {
                register.Show();
                // PrepareReply_Click is given no entry, so the only registered letter is chosen by
                // selecting the grid's first row.
                Ui.Field<DataGridView>(register, "dgvRegister").Rows[0].Selected = true;
                Drive(answerer, form =>
                {
                    Generate(form, "Ask for the audit to be moved to June.");
                    // Calling WriteLetter with a path bypasses any save dialog. The draft goes to
                    // the test folder and not to the Dispatch folder.
                    Ui.Call(form, "WriteLetter", draft);
                });
                Ui.Click(register, "PrepareReply_Click");
            }

            string html = File.ReadAllText(draft);
            Assert.StartsWith("<!DOCTYPE html>", html);
            Assert.Contains("Ask for the audit to be moved to June.", html);
            Assert.Empty(data.ExcelManager.GetAllDispatchEntries(data.DataManager.GetDispatchRegisterPath()));
            Assert.Equal("Pending", Reread(entry).ReplyStatus);
        }

        [Fact]
        public void Reply_WithAWrongKeyShowsTheInvalidKeyMessageAndSavesNothing()
        {
            DairyEntry entry = RegisterLetter();
            // With a rejected key, Generate shows the invalid-key message. Save then finds no
            // letter, and Drive closes the form because DialogResult is still None.
            Settings.Default.ApiKey = SecurityHelper.EncryptString("wrong-key");
            using (var register = new RegisterViewForm(data.DataManager, data.ExcelManager, RegisterType.Dairy))
            using (var answerer = new DialogAnswerer())
            {
                Drive(answerer, form =>
                {
                    Generate(form, "We will attend.");
                    Ui.Click(form, "btnSave_Click");
                });
                Ui.Call(register, "Reply_Click", entry);
                Assert.Equal(new[] { "Error: Invalid API key. Please check your API key in Settings.", "Please generate a letter first." },
                    answerer.Messages);
            }

            Assert.Empty(data.ExcelManager.GetAllDispatchEntries(data.DataManager.GetDispatchRegisterPath()));
            Assert.Empty(Directory.GetFiles(data.DataManager.GetDispatchFolderPath()));
            Assert.Equal("Pending", Reread(entry).ReplyStatus);
        }

        [Fact]
        public void Reply_WithoutAnApiKeyAsksForOne()
        {
            DairyEntry entry = RegisterLetter();
            // No OnForm is set, so the single message expected shows that Reply_Click stops before
            // opening the letter form.
            Settings.Default.ApiKey = "";
            using (var register = new RegisterViewForm(data.DataManager, data.ExcelManager, RegisterType.Dairy))
            using (var answerer = new DialogAnswerer())
            {
                Ui.Call(register, "Reply_Click", entry);
                Assert.Equal(new[] { "Please set your API key in Settings first." }, answerer.Messages);
            }
        }
    }
}
