/*
 * The main window as a user meets it: the list of letters pending reply and its refresh after a
 * dialog closes, the settings dialog storing the Gemini API key encrypted, and the update offer when
 * the window is first shown.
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
    public class MainFormTests
    {
        /// <summary>
        /// The time of the last update check is kept in this file under LocalApplicationData.
        /// </summary>
        private static readonly string LastCheckFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DAFTAR_AI", "last_update_check.txt");

        /// <summary>Records an update check just now, so showing the window offers no update.</summary>
        private static void UpdateCheckedJustNow()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LastCheckFile));
            // The directory is created first because it may not exist yet. The "o" round-trip
            // format keeps the full time.
            File.WriteAllText(LastCheckFile, DateTime.Now.ToString("o"));
        }

        [Fact]
        public void PendingList_ShowsPendingLetter_AndDropsItAfterFilingAndRefresh()
        {
            var data = new TestData();
            var letter = new DairyEntry { DairyNo = DairyEntry.GenerateDairyNo(), ReceivedFrom = "District Office", Subject = "Budget query", ActionRequired = "Yes" };
            data.ExcelManager.AddDairyEntry(data.DataManager.GetDairyRegisterPath(), letter);
            // With a check recorded just now, showing the window offers no update, so no
            // unexpected dialog opens during the test.
            UpdateCheckedJustNow();

            using (var form = new MainForm(data.DataManager, data.ExcelManager))
            {
                form.Show();
                var grid = Ui.Field<DataGridView>(form, "dgvPending");
                Assert.Equal(new[] { letter.DairyNo }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["colDairyNo"].Value));
                Assert.Equal("Budget query", grid.Rows[0].Cells["colSubject"].Value);

                // Filing changes only the register on disk; the grid keeps its row until the list
                // is refreshed.
                data.ExcelManager.UpdateDairyEntryToFiled(data.DataManager.GetDairyRegisterPath(), letter.DairyNo);
                // Opening and closing the Dairy register refreshes the list.
                using (var answers = new DialogAnswerer { OnForm = dialog => dialog.Close() })
                {
                    Ui.Click(form, "btnDairyRegister_Click");
                }
                // No rows remain, so the list was reloaded from the register after the Dairy
                // register closed.
                Assert.Equal(0, grid.Rows.Count);
            }
        }

        [Fact]
        public void Settings_SavesApiKeyEncrypted()
        {
            var data = new TestData();
            // A fresh GUID makes the key unique, so a value left over from another run cannot pass
            // the test.
            string key = "gemini-" + Guid.NewGuid().ToString("N");
            UpdateCheckedJustNow();

            using (var form = new MainForm(data.DataManager, data.ExcelManager))
            using (var answers = new DialogAnswerer())
            {
                form.Show();
                // Set after Show, so the handler answers only the settings dialog that the click
                // opens.
                answers.OnForm = dialog =>
                {
                    Ui.Field<TextBox>(dialog, "txtApiKey").Text = key;
                    Ui.Click(dialog, "btnSave_Click");
                };
                Ui.Click(form, "btnSettings_Click");
            }

            // Reload rereads the saved settings, so the assertions check what was persisted and
            // not only a value in memory.
            Settings.Default.Reload();
            Assert.NotEqual(key, Settings.Default.ApiKey);
            Assert.Equal(key, SecurityHelper.DecryptString(Settings.Default.ApiKey));
        }

        [Fact]
        public void Shown_OffersUpdateFromServer()
        {
            var data = new TestData();
            // Deleting the record of the last check makes showing the window run an update check.
            if (File.Exists(LastCheckFile)) File.Delete(LastCheckFile);

            using (var context = new TestThreadContext())
            using (var form = new MainForm(data.DataManager, data.ExcelManager))
            using (var answers = new DialogAnswerer { Answer = text => DialogResult.No })
            {
                form.Show();
                // The check runs asynchronously, so the test keeps the thread context running
                // until the offer's message arrives.
                Assert.True(context.WaitUntil(() => answers.Messages.Count > 0));
                Assert.Contains("New version: 1.1.0.0", answers.Messages[0]);
                Assert.Contains("local update stand-in", answers.Messages[0]);
            }
        }
    }
}
