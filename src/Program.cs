/*
 * Entry point. Before the main window opens, the licence and trial gate runs: an activated copy
 * goes straight on; otherwise the trial is started on first run and validated. An active trial
 * tells the days left and offers activation, and the program goes on whatever the answer. An
 * expired or tampered trial says so and opens the activation dialog; only a successful activation
 * lets the program go on, anything else ends it. Then the data folders and registers are made
 * ready and the main window runs.
 */
using System;
using System.Windows.Forms;
using DAFTAR_AI.Forms;
using DAFTAR_AI.Services;
using DAFTAR_AI.Utilities;

namespace DAFTAR_AI
{
    /// <summary>
    /// Starts the program behind the licence and trial gate.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Logger.Log("Application starting", Logger.LogLevel.Info);

            try
            {
                if (!PassesLicenceGate())
                {
                    Logger.Log("Application closing: no active trial and no activation", Logger.LogLevel.Warning);
                    return;
                }

                var dataManager = new DataManager();
                if (!dataManager.InitializeDataStructure())
                {
                    Logger.Log("Data structure could not be initialized; closing", Logger.LogLevel.Error);
                    MessageBox.Show("The data folders and registers could not be created. The application will close.",
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                Logger.Log("Opening main window", Logger.LogLevel.Info);
                Application.Run(new MainForm(dataManager, new ExcelManager()));
                Logger.Log("Application closed", Logger.LogLevel.Info);
            }
            catch (Exception ex)
            {
                Logger.Log($"Fatal error: {ex.Message}", Logger.LogLevel.Error);
                MessageBox.Show($"Error starting DAFTAR AI: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// True when the copy is activated, the trial is active, or an expired or tampered trial
        /// is followed by a successful activation.
        /// </summary>
        private static bool PassesLicenceGate()
        {
            if (new LicenseManager().IsActivated())
            {
                Logger.Log("Licence is activated", Logger.LogLevel.Info);
                return true;
            }

            var trial = new TrialManager();
            trial.InitializeTrialIfFirstRun();
            TrialCheckResult result = trial.ValidateTrial();
            Logger.Log($"Trial status: {result.Status}, days remaining: {result.DaysRemaining}", Logger.LogLevel.Info);

            if (result.Status == TrialStatus.Active)
            {
                DialogResult answer = MessageBox.Show(
                    $"You are using the trial version of DAFTAR AI. {result.DaysRemaining} days left in your trial.\n\nActivate now?",
                    "Trial Version", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                if (answer == DialogResult.Yes)
                {
                    using (var activation = new ActivationForm())
                    {
                        Logger.Log($"Activation during trial ended with {activation.ShowDialog()}", Logger.LogLevel.Info);
                    }
                }
                return true;
            }

            string reason = result.Status == TrialStatus.Expired
                ? "Your trial period has expired."
                : "The trial information is invalid or has been tampered with.";
            Logger.Log($"Trial not usable: {reason}", Logger.LogLevel.Warning);
            MessageBox.Show($"{reason}\n\nPlease activate DAFTAR AI to continue.", "Activation Required",
                MessageBoxButtons.OK, MessageBoxIcon.Warning);

            using (var activation = new ActivationForm())
            {
                bool activated = activation.ShowDialog() == DialogResult.OK;
                Logger.Log(activated ? "Activated after trial check" : "Activation not completed", Logger.LogLevel.Info);
                return activated;
            }
        }
    }
}
