/*
 * Checks a web server for a newer application version and, if the user agrees, opens the download
 * address in the default browser. Settings come from application configuration with built-in
 * defaults and are read once, when the class is first used. CheckForUpdatesAsync consults a
 * timestamp file to throttle checks, fetches update-info.json, records the check time and compares
 * the reported version with the running assembly's version. PromptForUpdate then shows the details
 * and hands off to the browser. Every failure is logged and reported as no update rather than
 * thrown.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Configuration;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace DAFTAR_AI.Utilities
{
    public class UpdateManager
    {
        /// <summary>
        /// One client is shared by all checks and reused for the life of the process.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();
        private static readonly string _currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        private static readonly string _updateUrl = ConfigurationManager.AppSettings["UpdateUrl"] ?? "https://jalnebex.store/updates/daftarai/";
        /// <summary>
        /// Convert.ToBoolean and Convert.ToInt32 throw on malformed settings, and because these are
        /// static initializers, that surfaces as a TypeInitializationException the first time the
        /// class is used.
        /// </summary>
        private static readonly bool _updateEnabled = Convert.ToBoolean(ConfigurationManager.AppSettings["UpdateEnabled"] ?? "true");
        private static readonly int _updateCheckInterval = Convert.ToInt32(ConfigurationManager.AppSettings["UpdateCheckInterval"] ?? "7");
        /// <summary>
        /// Matched case-insensitively in ShouldCheckForUpdates; Hours, Days and Weeks are
        /// recognized, and anything else counts as days.
        /// </summary>
        private static readonly string _updateCheckIntervalUnit = ConfigurationManager.AppSettings["UpdateCheckIntervalUnit"] ?? "Days";

        // Update information class
        public class UpdateInfo
        {
            public string Version { get; set; }
            public string ReleaseDate { get; set; }
            public string DownloadUrl { get; set; }
            public string ReleaseNotes { get; set; }
            public bool IsMandatory { get; set; }
            public string MinVersion { get; set; }
        }

        // Check for updates
        public static async Task<(bool UpdateAvailable, UpdateInfo UpdateInfo)> CheckForUpdatesAsync()
        {
            // When updates are disabled, the method returns before the timestamp file is read or
            // written.
            if (!_updateEnabled)
            {
                Logger.Log("Updates are disabled", Logger.LogLevel.Info);
                return (false, null);
            }

            try
            {
                // Check if we need to check for updates based on the interval
                if (!ShouldCheckForUpdates())
                {
                    Logger.Log("Skipping update check based on interval settings", Logger.LogLevel.Info);
                    return (false, null);
                }

                // Trailing slashes are trimmed, so a base address with or without one gives the
                // same file address.
                string updateInfoUrl = _updateUrl.TrimEnd('/') + "/update-info.json";
                
                Logger.Log($"Checking for updates at: {updateInfoUrl}", Logger.LogLevel.Info);
                
                HttpResponseMessage response = await _httpClient.GetAsync(updateInfoUrl);
                
                // A non-success status returns before the check time is saved, so the next start
                // tries again.
                if (!response.IsSuccessStatusCode)
                {
                    Logger.Log($"Failed to check for updates. Status code: {response.StatusCode}", Logger.LogLevel.Warning);
                    return (false, null);
                }

                string content = await response.Content.ReadAsStringAsync();
                // Missing JSON fields stay null; malformed JSON throws into the catch below, also
                // without saving the check time.
                UpdateInfo latestUpdateInfo = JsonConvert.DeserializeObject<UpdateInfo>(content);
                
                // Save the last check time
                SaveLastUpdateCheckTime();
                
                // Compare versions
                if (latestUpdateInfo != null && IsNewerVersion(latestUpdateInfo.Version, _currentVersion))
                {
                    Logger.Log($"Update available: {latestUpdateInfo.Version} (Current: {_currentVersion})", Logger.LogLevel.Info);
                    return (true, latestUpdateInfo);
                }
                else
                {
                    Logger.Log($"No updates available. Current version: {_currentVersion}", Logger.LogLevel.Info);
                    // The fetched info is returned even when it is not newer, so callers must go
                    // by the flag rather than by a non-null info.
                    return (false, latestUpdateInfo);
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Error checking for updates: {ex.Message}", Logger.LogLevel.Error);
                return (false, null);
            }
        }

        // Prompt user for update
        public static void PromptForUpdate(UpdateInfo updateInfo)
        {
            if (updateInfo == null) return;

            // The modal box blocks the calling thread until the user answers.
            DialogResult result = MessageBox.Show(
                $"A new version of DAFTAR AI is available!\n\n" +
                $"Current version: {_currentVersion}\n" +
                $"New version: {updateInfo.Version}\n" +
                $"Released: {updateInfo.ReleaseDate}\n\n" +
                $"Release Notes:\n{updateInfo.ReleaseNotes}\n\n" +
                $"Would you like to download and install this update now?",
                "Update Available",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Information);

            if (result == DialogResult.Yes)
            {
                DownloadAndInstallUpdate(updateInfo);
            }
        }

        // Download and install update
        private static void DownloadAndInstallUpdate(UpdateInfo updateInfo)
        {
            try
            {
                // Only web addresses may be opened, never local programs
                if (!Uri.TryCreate(updateInfo.DownloadUrl, UriKind.Absolute, out Uri downloadUri) ||
                    (downloadUri.Scheme != Uri.UriSchemeHttp && downloadUri.Scheme != Uri.UriSchemeHttps))
                {
                    // Anything that is not an absolute http or https address, such as a file path,
                    // is refused here and reported through the catch below.
                    throw new InvalidOperationException("The download address is not a valid web address.");
                }

                // Open the download URL in the default browser
                Process.Start(downloadUri.AbsoluteUri);
                
                // This message appears as soon as the browser is launched, not after the download
                // finishes.
                MessageBox.Show(
                    "The update is being downloaded in your browser. " +
                    "Please follow the instructions to install the update.",
                    "Downloading Update",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                Logger.Log($"Error downloading update: {ex.Message}", Logger.LogLevel.Error);
                
                // The fallback message points the user to the configured base update address.
                MessageBox.Show(
                    $"An error occurred while trying to download the update: {ex.Message}\n\n" +
                    $"Please visit {_updateUrl} to download the update manually.",
                    "Update Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        // Check if we should check for updates based on last check time and interval
        private static bool ShouldCheckForUpdates()
        {
            try
            {
                // The file holds a single round-trip timestamp written by SaveLastUpdateCheckTime,
                // in a folder separate from the trial state folder.
                string lastCheckFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DAFTAR_AI", "last_update_check.txt");
                
                // Check if file exists
                if (!File.Exists(lastCheckFile))
                {
                    return true;
                }
                
                // Read the last check time
                string lastCheckTimeStr = File.ReadAllText(lastCheckFile);
                
                // Parse the date
                if (!DateTime.TryParse(lastCheckTimeStr, out DateTime lastCheckTime))
                {
                    // An unreadable timestamp forces a check, and a successful check then rewrites
                    // the file.
                    return true;
                }
                
                // Calculate the next check time based on the unit
                DateTime nextCheckTime;
                switch (_updateCheckIntervalUnit.ToLower())
                {
                    case "hours":
                        nextCheckTime = lastCheckTime.AddHours(_updateCheckInterval);
                        break;
                    case "days":
                        // With the default of 7 days, a check recorded on day 1 at 09:00 allows
                        // the next one from day 8 at 09:00 local time.
                        nextCheckTime = lastCheckTime.AddDays(_updateCheckInterval);
                        break;
                    case "weeks":
                        // Weeks are converted to days: an interval of 2 gives 14 days after the
                        // last check.
                        nextCheckTime = lastCheckTime.AddDays(_updateCheckInterval * 7);
                        break;
                    default:
                        nextCheckTime = lastCheckTime.AddDays(_updateCheckInterval);
                        break;
                }
                
                // Check if it's time to check for updates
                return DateTime.Now >= nextCheckTime;
            }
            catch (Exception ex)
            {
                Logger.Log($"Error determining if we should check for updates: {ex.Message}", Logger.LogLevel.Error);
                // Any error answers true, so a broken timestamp file never blocks checks.
                return true;
            }
        }
        
        // Save the last check time
        private static void SaveLastUpdateCheckTime()
        {
            try
            {
                string appDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DAFTAR_AI");
                
                if (!Directory.Exists(appDataFolder))
                {
                    Directory.CreateDirectory(appDataFolder);
                }
                
                string lastCheckFile = Path.Combine(appDataFolder, "last_update_check.txt");
                // The round-trip format keeps the offset and full precision, and DateTime.TryParse
                // reads it back as local time for the comparison with DateTime.Now.
                File.WriteAllText(lastCheckFile, DateTime.Now.ToString("o"));
            }
            catch (Exception ex)
            {
                Logger.Log($"Error saving last update check time: {ex.Message}", Logger.LogLevel.Error);
            }
        }

        // Compare version strings
        private static bool IsNewerVersion(string newVersion, string currentVersion)
        {
            try
            {
                Version v1 = Version.Parse(newVersion);
                Version v2 = Version.Parse(currentVersion);
                
                return v1 > v2;
            }
            catch (Exception ex)
            {
                Logger.Log($"Error comparing versions: {ex.Message}", Logger.LogLevel.Error);
                // A null or unparsable version counts as not newer.
                return false;
            }
        }
    }
}
