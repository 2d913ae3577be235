/*
 * Keeps a per-user activation flag and sets it after a successful online license check.
 * ActivateLicenseOnline posts the key and vendor credentials as a multipart form to the configured
 * activation endpoint. When the JSON reply has success true, it calls MarkAsActivated.
 * MarkAsActivated protects a fixed marker string with Windows DPAPI under the current-user scope
 * and stores it as Base64 text in the current user's registry. IsActivated reads that value back,
 * unprotects it and compares it with the same marker. Errors caught along these paths are logged
 * and turned into null, false or a failure tuple.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace DAFTAR_AI.Utilities
{
    public class LicenseManager
    {
        // --- Constants ---
        private const string RegistryBaseKey = @"Software\JalneBex\DaftarAI";
        /// <summary>
        /// Name of the registry value that holds the Base64 text of the protected flag; reads and
        /// writes must use the same name.
        /// </summary>
        private const string RegValActivationFlag = "ACST";
        /// <summary>
        /// Passed as extra entropy to both Protect and Unprotect, so changing it makes any
        /// previously stored flag fail to decrypt and IsActivated return false until activation
        /// runs again.
        /// </summary>
        private const string EntropyString = "ENTROPY_PLACEHOLDER";

        /// <summary>
        /// Read once when the class is first used; the LicenseActivationUrl app setting overrides
        /// the built-in endpoint, which is used only when the setting is absent.
        /// </summary>
        private static readonly string PaddleApiUrl_Activate = System.Configuration.ConfigurationManager.AppSettings["LicenseActivationUrl"] ?? "https://vendors.paddle.com/api/2.0/license/activate";

        // --- Encryption/Decryption (Uses ProtectedData) ---
        private byte[] EncryptData(string plainText)
        {
            // Null or empty input yields null, which WriteRegistryValue treats as nothing to
            // store.
            if (string.IsNullOrEmpty(plainText))
            {
                return null;
            }

            try
            {
                byte[] dataToEncrypt = Encoding.UTF8.GetBytes(plainText);
                byte[] entropy = Encoding.UTF8.GetBytes(EntropyString);
                // Scope: CurrentUser ties decryption to the same Windows user account
                return System.Security.Cryptography.ProtectedData.Protect(dataToEncrypt, entropy, System.Security.Cryptography.DataProtectionScope.CurrentUser);
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as null instead of thrown, so callers see the
                // same result as for empty input.
                Logger.Log($"Encryption failed: {ex.Message}", Logger.LogLevel.Error);
                return null;
            }
        }

        private string DecryptData(byte[] encryptedData)
        {
            // A missing or empty blob is treated like an unreadable one and returns null, which
            // IsActivated turns into false.
            if (encryptedData == null || encryptedData.Length == 0)
            {
                return null;
            }

            try
            {
                byte[] entropy = Encoding.UTF8.GetBytes(EntropyString);
                // Unprotect needs the same entropy bytes and the same Windows user as Protect; a
                // blob written under another account or with other entropy throws
                // CryptographicException here.
                byte[] decryptedBytes = System.Security.Cryptography.ProtectedData.Unprotect(encryptedData, entropy, System.Security.Cryptography.DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(decryptedBytes);
            }
            catch (System.Security.Cryptography.CryptographicException cryptoEx)
            {
                // Decryption failed (key mismatch, tampering, wrong user context)
                Logger.Log($"Decryption failed (Tampering suspected?): {cryptoEx.Message}", Logger.LogLevel.Error);
                return null;
            }
            catch (Exception ex)
            {
                Logger.Log($"Decryption failed: {ex.Message}", Logger.LogLevel.Error);
                return null;
            }
        }

        // --- Activation Status ---
        public bool IsActivated()
        {
            byte[] encryptedFlag = ReadRegistryValue(RegValActivationFlag);
            // ReadRegistryValue returns null for a missing key, a missing or empty value, or text
            // that is not valid Base64.
            if (encryptedFlag == null)
            {
                return false; // No flag found, not activated
            }

            // DecryptData returns null on any failure, and null never equals the marker, so an
            // altered or foreign value reads as not activated.
            string decryptedFlag = DecryptData(encryptedFlag);
            // Use a specific string for comparison robustness
            return decryptedFlag == "DAFTARAI_ACTIVATED_TRUE";
        }

        public void MarkAsActivated()
        {
            // Must match the string IsActivated compares against, character for character.
            string flagValue = "DAFTARAI_ACTIVATED_TRUE";
            byte[] encryptedFlag = EncryptData(flagValue);
            // A null result from EncryptData makes WriteRegistryValue return without writing
            // anything.
            WriteRegistryValue(RegValActivationFlag, encryptedFlag);
            Logger.Log("Application marked as activated.", Logger.LogLevel.Info);
        }

        // --- Registry Helpers ---
        private void WriteRegistryValue(string valueName, byte[] encryptedData)
        {
            if (encryptedData == null) return;
            try
            {
                // CreateSubKey opens the key or creates it, so the first activation also creates
                // the path under the current user's hive.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryBaseKey))
                {
                    if (key != null)
                    {
                        // Stored as a Base64 string value rather than binary; ReadRegistryValue
                        // reverses this with Convert.FromBase64String.
                        key.SetValue(valueName, Convert.ToBase64String(encryptedData), RegistryValueKind.String);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Registry write failed for {valueName}: {ex.Message}", Logger.LogLevel.Error);
            }
        }

        private byte[] ReadRegistryValue(string valueName)
        {
            try
            {
                // OpenSubKey opens read-only and returns null when the key does not exist, so a
                // fresh profile falls through to return null without logging.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryBaseKey))
                {
                    if (key != null)
                    {
                        // The as-cast yields null if the value is missing or is not a string, such
                        // as a binary value.
                        string base64Value = key.GetValue(valueName) as string;
                        if (!string.IsNullOrEmpty(base64Value))
                        {
                            // Malformed Base64 throws FormatException, which the catch below logs
                            // before null is returned.
                            return Convert.FromBase64String(base64Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Registry read failed for {valueName}: {ex.Message}", Logger.LogLevel.Error);
            }
            return null;
        }

        // --- Paddle Activation ---
        /// <param name="paddleVendorId">Your Paddle Vendor ID.</param>
        /// <param name="paddleApiKey">Your Paddle Vendor Auth Code (API Key).</param>
        /// <param name="paddleProductId">Your Paddle Product ID for this specific product.</param>
        /// <returns>A tuple: (bool success, string message)</returns>
        public async Task<(bool success, string message)> ActivateLicenseOnline(string licenseKey, string paddleVendorId, string paddleApiKey, string paddleProductId)
        {
            // The product ID is not among the checked values; the three checked ones must each
            // contain non-whitespace text.
            if (string.IsNullOrWhiteSpace(licenseKey) || string.IsNullOrWhiteSpace(paddleVendorId) || string.IsNullOrWhiteSpace(paddleApiKey))
            {
                 Logger.Log("Activation failed: Missing required parameters (Key, VendorID, APIKey).", Logger.LogLevel.Error);
                 return (false, "Missing required activation parameters");
            }

            using (HttpClient client = new HttpClient())
            {
                // The server identifies each value only by these form field names, so they are
                // sent exactly as written.
                var content = new MultipartFormDataContent();
                content.Add(new StringContent(paddleVendorId), "vendor_id");
                content.Add(new StringContent(paddleApiKey), "vendor_auth_code");
                content.Add(new StringContent(paddleProductId.ToString()), "product_id");
                content.Add(new StringContent(licenseKey), "license_code");

                try
                {
                    Logger.Log($"Attempting activation for ProductID: {paddleProductId}", Logger.LogLevel.Info);
                    // Any HTTP status comes back here without throwing; only transport failures
                    // raise HttpRequestException, which is handled below.
                    HttpResponseMessage response = await client.PostAsync(PaddleApiUrl_Activate, content);
                    string responseBody = await response.Content.ReadAsStringAsync();

                    Logger.Log($"Paddle API Response Status: {response.StatusCode}", Logger.LogLevel.Info);

                    // A 2xx status alone is not enough, because the JSON body must also carry
                    // success true.
                    if (response.IsSuccessStatusCode)
                    {
                        // Parsed as dynamic so members are looked up at runtime; a body that is
                        // not JSON throws JsonException, and a literal null body gives null.
                        dynamic result = JsonConvert.DeserializeObject(responseBody);
                        // Check for explicit success flag first
                        if (result != null && result.success == true)
                        {
                            Logger.Log("Paddle API reported successful activation.", Logger.LogLevel.Info);
                            // Within this method the local flag is written only here, so a failed
                            // or rejected attempt leaves IsActivated returning false.
                            MarkAsActivated(); // Mark locally upon success
                            return (true, "License activated successfully");
                        }
                        else
                        {
                            string errorMessage = "Activation failed (Unknown Paddle API reason).";
                            // Each level is checked for null, so a reply with success false and no
                            // error object falls back to the generic message.
                            if (result != null && result.error != null && result.error.message != null)
                            {
                                errorMessage = $"Activation failed: {result.error.message}";
                            }
                            Logger.Log(errorMessage, Logger.LogLevel.Warning);
                            return (false, errorMessage);
                        }
                    }
                    else
                    {
                        // HTTP Error (e.g., 404, 401, 422, 500)
                        string errorMessage = $"Paddle API HTTP Error: {response.StatusCode}";
                         Logger.Log(errorMessage, Logger.LogLevel.Error);
                        return (false, errorMessage);
                    }
                }
                catch (HttpRequestException httpEx)
                {
                    Logger.Log($"Network error during activation: {httpEx.Message}", Logger.LogLevel.Error);
                    // The caller gets a short user-facing message while the exception detail goes
                    // only to the log.
                    return (false, "Network error. Please check your internet connection.");
                }
                catch (JsonException jsonEx)
                {
                     Logger.Log($"Failed to parse Paddle API response: {jsonEx.Message}", Logger.LogLevel.Error);
                    return (false, "Invalid response from activation server");
                }
                catch (Exception ex)
                {
                     // Catches any other exception from the request or from reading the dynamic
                     // result, so the method returns a failure tuple instead of throwing.
                     Logger.Log($"Unexpected error during activation: {ex.Message}", Logger.LogLevel.Error);
                    return (false, "An unexpected error occurred during activation");
                }
            }
        }
    }
}
