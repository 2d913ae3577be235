/*
 * Protects short secrets such as the Gemini API key with DPAPI for the current user and stores
 * them as Base64 text, as LicenseManager does with its activation flag.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace DAFTAR_AI.Utilities
{
    public static class SecurityHelper
    {
        /// <summary>
        /// Returns the protected text as Base64, or an empty string for empty input.
        /// </summary>
        public static string EncryptString(string plainText)
        {
            if (string.IsNullOrEmpty(plainText)) return string.Empty;
            byte[] protectedBytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(protectedBytes);
        }

        /// <summary>
        /// Returns the plain text, or an empty string when the text is empty or cannot be decrypted.
        /// </summary>
        public static string DecryptString(string encryptedText)
        {
            if (string.IsNullOrEmpty(encryptedText)) return string.Empty;
            try
            {
                byte[] plainBytes = ProtectedData.Unprotect(Convert.FromBase64String(encryptedText), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(plainBytes);
            }
            catch (Exception ex)
            {
                Logger.Log($"Decryption of a stored setting failed: {ex.Message}", Logger.LogLevel.Error);
                return string.Empty;
            }
        }
    }
}
