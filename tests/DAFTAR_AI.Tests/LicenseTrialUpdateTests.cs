/*
 * The start-up gate and the update check: the activation dialog against the licence stand-in
 * (which refuses every key) and with no key, the trial as Program.Main drives it (first run, then a
 * removed first-run value that a restart must not repair), and the update check against the update
 * stand-in with its interval throttle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DAFTAR_AI.Forms;
using DAFTAR_AI.Utilities;
using Microsoft.Win32;
using Xunit;

namespace DAFTAR_AI.Tests
{
    public class LicenseTrialUpdateTests
    {
        private const string RegistryKey = @"Software\JalneBex\DaftarAI";

        /// <summary>Types the key into the form, presses Activate and returns the messages shown.</summary>
        private static List<string> PressActivate(ActivationForm form, string key)
        {
            using (var context = new TestThreadContext())
            using (var answers = new DialogAnswerer())
            {
                Ui.Field<TextBox>(form, "txtLicenseKey").Text = key;
                Ui.Click(form, "btnActivate_Click");
                Assert.True(context.WaitUntil(() => answers.Messages.Count > 0));
                return answers.Messages;
            }
        }

        [Fact]
        public void ActivationForm_KeyRefusedByServer_ShowsReasonAndStaysNotActivated()
        {
            using (var form = new ActivationForm())
            {
                string message = PressActivate(form, "ABCD-1234-EFGH")[0];
                Assert.Contains("'ABCD-1234-EFGH'", message);
                Assert.Contains("not recognised", message);
                Assert.NotEqual(DialogResult.OK, form.DialogResult);
                Assert.False(new LicenseManager().IsActivated());
            }
        }

        [Fact]
        public void ActivationForm_EmptyKey_ReportsMissingParameters()
        {
            using (var form = new ActivationForm())
            {
                Assert.Equal("Missing required activation parameters", PressActivate(form, "  ")[0]);
                Assert.NotEqual(DialogResult.OK, form.DialogResult);
            }
        }

        /// <summary>Deletes a file below LocalApplicationData if it exists.</summary>
        private static void DeleteIfThere(string folder, string file)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), folder, file);
            if (File.Exists(path)) File.Delete(path);
        }

        /// <summary>Removes every trace of an earlier trial, so the next start is a first run.</summary>
        private static void ResetTrial()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKey, true))
            {
                key?.DeleteValue("TID", false);
                key?.DeleteValue("TRD1", false);
            }
            DeleteIfThere(@"JalneBex\DaftarAI", "trialstate.dat");
        }

        [Fact]
        public void Trial_FirstRun_IsActiveWithSevenDays()
        {
            ResetTrial();
            var trial = new TrialManager();
            trial.InitializeTrialIfFirstRun();
            TrialCheckResult result = trial.ValidateTrial();
            Assert.Equal(TrialStatus.Active, result.Status);
            Assert.Equal(7, result.DaysRemaining);
        }

        [Fact]
        public void Trial_FirstRunValueRemoved_IsTamperedEvenAfterRestart()
        {
            ResetTrial();
            new TrialManager().InitializeTrialIfFirstRun();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKey, true))
            {
                key.DeleteValue("TRD1");
            }

            // The next start runs the same two calls as Program.Main.
            var trial = new TrialManager();
            trial.InitializeTrialIfFirstRun();
            Assert.Equal(TrialStatus.InvalidTampered, trial.ValidateTrial().Status);
        }

        [Fact]
        public async System.Threading.Tasks.Task UpdateCheck_FindsNewerVersion_ThenSkipsWithinInterval()
        {
            DeleteIfThere("DAFTAR_AI", "last_update_check.txt");

            var (available, info) = await UpdateManager.CheckForUpdatesAsync();
            Assert.True(available);
            Assert.Equal("1.1.0.0", info.Version);
            Assert.Equal("http://127.0.0.1:8402/downloads/DAFTAR_AI-1.1.0.0.zip", info.DownloadUrl);

            var (again, againInfo) = await UpdateManager.CheckForUpdatesAsync();
            Assert.False(again);
            Assert.Null(againInfo);
        }
    }
}
