/*
 * Tracks a seven-day trial per Windows user by storing encrypted values in two places: a registry
 * key under the current user holds the installation identifier and the first-run time, and a file
 * under local application data holds the expiry time and a checksum. Every stored value is
 * protected with DPAPI for the current user plus a fixed entropy string, and the file's whole text
 * is protected a second time. InitializeTrialIfFirstRun must run before ValidateTrial, because
 * validation reports tampering whenever any piece is missing. Validation decrypts everything,
 * recomputes the checksum from the first-run time and identifier, then compares the clock against
 * the stored dates.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows.Forms;

namespace DAFTAR_AI.Utilities
{
    /// <summary>
    /// Result of checking if a trial period is valid
    /// </summary>
    public class TrialCheckResult
    {
        /// <summary>
        /// ValidateTrial starts every result as InvalidTampered and changes it only when all checks
        /// pass or the trial has expired.
        /// </summary>
        public TrialStatus Status { get; set; }
        /// <summary>
        /// Set only for Active results and otherwise left at zero; the value is rounded up, so 2.1
        /// days left reports 3.
        /// </summary>
        public int DaysRemaining { get; set; }
    }
    
    /// <summary>
    /// Manages the trial period for the application with multiple storage mechanisms
    /// to prevent easy evasion.
    /// </summary>
    public class TrialManager
    {
        // Configuration
        private const int TrialDays = 7;
        /// <summary>
        /// Changing either path hides existing trial data, so the next start treats the machine as
        /// a first run and writes fresh values.
        /// </summary>
        private const string RegistryBaseKey = @"Software\JalneBex\DaftarAI";
        private const string AppDataFolderName = @"JalneBex\DaftarAI";
        private const string AppDataFileName = @"trialstate.dat";
        /// <summary>
        /// Mixed into every DPAPI call and into the checksum input; data protected with one entropy
        /// value cannot be unprotected with another, so changing it makes every existing install
        /// fail decryption.
        /// </summary>
        private const string EntropyString = "ENTROPY_PLACEHOLDER"; // Keep this secret
        
        // Registry Keys
        private const string RegValFirstRunTicks = "TRD1";
        /// <summary>
        /// The first-run time and installation identifier live only in the registry and are never
        /// written to the state file.
        /// </summary>
        private const string RegValInstallID = "TID";
        
        // AppData Keys (used within the AppData file)
        private const string AppDataKeyExpiryTicks = "ExpiryTicks";
        /// <summary>
        /// Line keys inside the decrypted state file, each followed by a colon and Base64 text.
        /// </summary>
        private const string AppDataKeyChecksum = "Checksum";
        
        /// <summary>
        /// Encrypts a string using DPAPI with the application's specific entropy
        /// </summary>
        private byte[] EncryptData(string plainText)
        {
            // Null or empty input yields null, and callers treat null as nothing to write:
            // WriteRegistryValue skips it and WriteAppDataValues stores an empty field.
            if (string.IsNullOrEmpty(plainText)) return null;
            
            try
            {
                byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                byte[] entropyBytes = Encoding.UTF8.GetBytes(EntropyString);
                // CurrentUser scope ties the ciphertext to the current Windows user, so
                // DecryptData running under another account fails.
                return ProtectedData.Protect(plainBytes, entropyBytes, DataProtectionScope.CurrentUser);
            }
            catch (Exception ex)
            {
                Logger.Log($"Encryption failed: {ex.Message}", Logger.LogLevel.Error);
                // Failure returns null rather than throwing, so initialization continues and
                // simply writes nothing for this value.
                return null;
            }
        }
        
        /// <summary>
        /// Decrypts a byte array back to string using DPAPI with the application's specific entropy
        /// </summary>
        private string DecryptData(byte[] encryptedData)
        {
            // Null or empty input returns null, which ValidateTrial treats the same as a failed
            // decryption.
            if (encryptedData == null || encryptedData.Length == 0) return null;
            
            try
            {
                byte[] entropyBytes = Encoding.UTF8.GetBytes(EntropyString);
                // Throws CryptographicException if the bytes were altered, were protected under
                // another user, or were protected with different entropy.
                byte[] plainBytes = ProtectedData.Unprotect(encryptedData, entropyBytes, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(plainBytes);
            }
            catch (CryptographicException ex)
            {
                 // Both catch branches return null, so callers need only one null check for every
                 // kind of failure.
                 Logger.Log($"Decryption failed (Tampering suspected?): {ex.Message}", Logger.LogLevel.Error);
                 // Treat decryption failure as a sign of tampering
                 return null;
            }
            catch (Exception ex)
            {
                Logger.Log($"Decryption failed: {ex.Message}", Logger.LogLevel.Error);
                return null; // General decryption failure
            }
        }
        
        /// <summary>
        /// Calculates a SHA256 checksum for integrity verification
        /// </summary>
        private string CalculateChecksum(long firstRunTicks, string installationId)
        {
            // Returns an empty string instead of a hash when the identifier is missing.
            if (string.IsNullOrEmpty(installationId)) return string.Empty;
            
            // The hash input joins the ticks, identifier and entropy with hyphens, e.g.
            // 638000000000000000-identifier-entropy; the ticks must be formatted the same way at
            // initialization and at validation for the hashes to match.
            string combined = $"{firstRunTicks}-{installationId}-{EntropyString}";
            using (SHA256 sha256Hash = SHA256.Create())
            {
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(combined));
                // Base64 of the 32-byte digest, always 44 characters; this text is what gets
                // encrypted and stored in the file.
                return Convert.ToBase64String(bytes);
            }
        }
        
        /// <summary>
        /// Write encrypted value to Registry
        /// </summary>
        private void WriteRegistryValue(string valueName, byte[] encryptedData)
        {
            // Null data, which comes from a failed encryption, leaves any existing registry value
            // untouched.
            if (encryptedData == null) return;
            
            try
            {
                // CreateSubKey opens the key when it exists and creates it otherwise.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryBaseKey))
                {
                    if (key != null)
                    {
                        // The ciphertext is stored as Base64 text in a string value, which
                        // ReadRegistryValue decodes back to bytes.
                        key.SetValue(valueName, Convert.ToBase64String(encryptedData), RegistryValueKind.String);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Registry write failed for {valueName}: {ex.Message}", Logger.LogLevel.Error);
            }
        }
        
        /// <summary>
        /// Read encrypted value from Registry
        /// </summary>
        private byte[] ReadRegistryValue(string valueName)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryBaseKey))
                {
                    // A value of another registry type or an empty string counts as absent; a
                    // Base64 decoding error lands in the catch, and both cases return null.
                    if (key != null && key.GetValue(valueName) is string base64Value && !string.IsNullOrEmpty(base64Value))
                    {
                        return Convert.FromBase64String(base64Value);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Registry read failed for {valueName}: {ex.Message}", Logger.LogLevel.Error);
            }
            return null;
        }
        
        /// <summary>
        /// Get the full path to the AppData state file
        /// </summary>
        private string GetAppDataFilePath()
        {
            string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppDataFolderName);
            // CreateDirectory does nothing when the folder already exists, so it is safe to call
            // on every read and write.
            Directory.CreateDirectory(folderPath); // Ensure directory exists
            return Path.Combine(folderPath, AppDataFileName);
        }
        
        /// <summary>
        /// Write encrypted values to AppData file
        /// </summary>
        private void WriteAppDataValues(byte[] encryptedExpiryTicks, byte[] encryptedChecksum)
        {
             try
             {
                // Combine encrypted byte arrays into a storable format (e.g., base64 concatenated)
                string expiryBase64 = encryptedExpiryTicks != null ? Convert.ToBase64String(encryptedExpiryTicks) : "";
                // A null part becomes an empty field, which ReadAppDataValues skips, so the file
                // then fails its required-key check. The decrypted text has two lines of the form
                // ExpiryTicks:Base64 and Checksum:Base64, and each value is already
                // DPAPI-protected before the outer layer is added.
                string checksumBase64 = encryptedChecksum != null ? Convert.ToBase64String(encryptedChecksum) : "";
                
                // Simple format: Key1:Value1\nKey2:Value2
                string content = $"{AppDataKeyExpiryTicks}:{expiryBase64}\n{AppDataKeyChecksum}:{checksumBase64}";
                
                // Encrypt the whole content again for storage
                byte[] contentToStore = EncryptData(content);

                // If the outer encryption fails, the file on disk is left as it was.
                if (contentToStore != null)
                {
                    File.WriteAllBytes(GetAppDataFilePath(), contentToStore);
                }
             }
             catch (Exception ex)
             {
                Logger.Log($"AppData write failed: {ex.Message}", Logger.LogLevel.Error);
             }
        }
        
        /// <summary>
        /// Read encrypted values from AppData file
        /// </summary>
        private Dictionary<string, byte[]> ReadAppDataValues()
        {
            var values = new Dictionary<string, byte[]>();
            try
            {
                string filePath = GetAppDataFilePath();
                // A missing file returns null, the same signal as a corrupt one, so callers cannot
                // tell a first run from a deleted file.
                if (!File.Exists(filePath)) return null;
                
                byte[] fileData = File.ReadAllBytes(filePath);
                string decryptedContent = DecryptData(fileData);

                // Failure of the outer decryption also returns null at this point.
                if (string.IsNullOrEmpty(decryptedContent)) return null;
                
                using (StringReader reader = new StringReader(decryptedContent))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                         // Splitting with a limit of two keeps any further colons in the value;
                         // Base64 text never contains a colon.
                         string[] parts = line.Split(new[] { ':' }, 2);
                         if (parts.Length == 2 && !string.IsNullOrEmpty(parts[1]))
                         {
                             try 
                             {
                                 // A repeated key overwrites the earlier entry, so the last line
                                 // wins.
                                 values[parts[0]] = Convert.FromBase64String(parts[1]);
                             }
                             catch (FormatException) {
                                 // Base64 decoding error
                                 Logger.Log($"Base64 format error in AppData - possible tampering", Logger.LogLevel.Warning);
                             }
                         }
                    }
                }
                // Basic check for required keys
                if (values.ContainsKey(AppDataKeyExpiryTicks) && values.ContainsKey(AppDataKeyChecksum))
                {
                     // Returned only when both required keys decoded; any extra keys are kept but
                     // never read by callers.
                     return values;
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"AppData read failed: {ex.Message}", Logger.LogLevel.Error);
            }
            return null; // Return null if file missing, decryption failed, or keys missing
        }
        
        /// <summary>
        /// Initialize trial data if this is the first run. Writes to Registry and AppData.
        /// </summary>
        public void InitializeTrialIfFirstRun()
        {
            // Only the registry identifier and a readable state file decide whether to skip; the
            // first-run registry value is not checked here.
            var registryInstallID = ReadRegistryValue(RegValInstallID);
            var appDataValues = ReadAppDataValues(); // Contains AppDataKeyExpiryTicks, AppDataKeyChecksum
            
            // If all key data exists and seems valid, assume already initialized
            if (registryInstallID != null && appDataValues != null)
            {
                 Logger.Log("Trial data found. Skipping initialization.", Logger.LogLevel.Info);
                 return; 
            }
            
            // If either piece is missing, every value below is regenerated with a new identifier
            // and start time, overwriting whatever remains of the old trial.
            Logger.Log("Initializing trial data...", Logger.LogLevel.Info);
            
            DateTime firstRun = DateTime.UtcNow;
            // Expiry is fixed at initialization: a first run at 10:00 UTC on day 1 gives an expiry
            // at 10:00 UTC on day 8.
            DateTime expiryDate = firstRun.AddDays(TrialDays);
            string installationId = Guid.NewGuid().ToString();
            // The checksum binds the first-run ticks to the identifier, and validation reads both
            // back from the registry to recompute it.
            string checksum = CalculateChecksum(firstRun.Ticks, installationId);
            
            // Encrypt values for storage
            byte[] encryptedFirstRunTicks = EncryptData(firstRun.Ticks.ToString());
            byte[] encryptedInstallationId = EncryptData(installationId);
            byte[] encryptedExpiryTicks = EncryptData(expiryDate.Ticks.ToString());
            byte[] encryptedChecksum = EncryptData(checksum);

            // Write to both locations (write first run ticks only to registry)
            WriteRegistryValue(RegValInstallID, encryptedInstallationId);
            WriteRegistryValue(RegValFirstRunTicks, encryptedFirstRunTicks);
            // Each write logs and swallows its own errors; if any piece fails to land,
            // ValidateTrial later finds it missing and reports InvalidTampered.
            WriteAppDataValues(encryptedExpiryTicks, encryptedChecksum);
            
             Logger.Log("Trial data initialized.", Logger.LogLevel.Info);
        }
        
        /// <summary>
        /// Validates the trial status by checking Registry and AppData.
        /// </summary>
        public TrialCheckResult ValidateTrial()
        {
            // Every early return below keeps this default, so only a full pass through all checks
            // yields Active or Expired.
            var result = new TrialCheckResult { Status = TrialStatus.InvalidTampered }; // Default to tampered
            
            // Read from both sources
            var regInstallIDEnc = ReadRegistryValue(RegValInstallID);
            var regFirstRunTicksEnc = ReadRegistryValue(RegValFirstRunTicks);
            var appDataVals = ReadAppDataValues(); // Contains encrypted ExpiryTicksStr and ChecksumStr
            
            // Check if any source is missing (trial could have been manually started/reset)
            if (regInstallIDEnc == null || regFirstRunTicksEnc == null || appDataVals == null)
            {
                 // Any missing piece, including a trial that was never initialized, ends here as
                 // InvalidTampered.
                 Logger.Log("Trial validation failed: Missing data from Registry or AppData.", Logger.LogLevel.Warning);
                 return result; // Invalid/Tampered status
            }
            
            // Decrypt values
            string installIDStr = DecryptData(regInstallIDEnc);
            string firstRunTicksStr = DecryptData(regFirstRunTicksEnc);
            // ReadAppDataValues returns null unless both keys are present, so these lookups find
            // values whenever this point is reached.
            byte[] expiryTicksEnc = appDataVals.ContainsKey(AppDataKeyExpiryTicks) ? appDataVals[AppDataKeyExpiryTicks] : null;
            byte[] checksumEnc = appDataVals.ContainsKey(AppDataKeyChecksum) ? appDataVals[AppDataKeyChecksum] : null;
            string expiryTicksStr = DecryptData(expiryTicksEnc);
            string fileChecksumStr = DecryptData(checksumEnc);
            
            // Check decryption and parsing
            if (installIDStr == null || firstRunTicksStr == null || expiryTicksStr == null || fileChecksumStr == null)
            {
                Logger.Log("Trial validation failed: Decryption failed for one or more items.", Logger.LogLevel.Warning);
                 return result; // Likely Tampered / Crypto corruption
            }
            
            long initialTicks, expiryTicks;
            // Decrypted text that is not a whole number ends the check as tampered.
            if (!long.TryParse(firstRunTicksStr, out initialTicks) || !long.TryParse(expiryTicksStr, out expiryTicks))
            {
                Logger.Log("Trial validation failed: Could not parse Ticks.", Logger.LogLevel.Warning);
                return result; // Tampered
            }
            
            // The ticks are read as UTC because initialization took them from DateTime.UtcNow.
            DateTime firstRunDate = new DateTime(initialTicks, DateTimeKind.Utc);
            DateTime expiryDate = new DateTime(expiryTicks, DateTimeKind.Utc);
            
            // Validate checksum
            string calculatedChecksum = CalculateChecksum(firstRunDate.Ticks, installIDStr);
            // Changing the registry's first-run time or identifier, or pairing them with a state
            // file from another install, makes the recomputed hash differ from the stored one.
            if (calculatedChecksum != fileChecksumStr)
            {
                 Logger.Log("Trial validation failed: Checksum mismatch.", Logger.LogLevel.Warning);
                 result.Status = TrialStatus.InvalidTampered; // Tampered
                 return result;
            }

            // Check if trial expired BASED ON STORED EXPIRY DATE
            DateTime currentTime = DateTime.UtcNow;
            
            // Add a small buffer (e.g., 5 mins) for clock difference tolerance if system clock jumps slightly
             if (currentTime < firstRunDate.AddMinutes(-5)) 
             {
                 // A clock more than five minutes before the recorded first run counts as
                 // tampering: with a first run at 10:00 UTC, a clock reading 09:54 fails and 09:56
                 // passes.
                 Logger.Log($"Trial validation failed: Clock tampering suspected.", Logger.LogLevel.Warning);
                 result.Status = TrialStatus.InvalidTampered;
                 return result;
             }

            // At exactly the expiry instant the trial is still active; only later times are
            // Expired.
            if (currentTime > expiryDate)
            {
                Logger.Log($"Trial validation failed: Trial expired on {expiryDate}.", Logger.LogLevel.Info);
                result.Status = TrialStatus.Expired;
                return result;
            }
            
            // Trial is valid
            Logger.Log($"Trial validation success: Trial active until {expiryDate}.", Logger.LogLevel.Info);
            result.Status = TrialStatus.Active;
            // Reads the clock again instead of reusing currentTime, then rounds up: 1.2 days left
            // reports 2, and 0.01 days left reports 1.
            result.DaysRemaining = (int)Math.Ceiling((expiryDate - DateTime.UtcNow).TotalDays);
            return result;
        }
    }
}
