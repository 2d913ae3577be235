/*
 * User settings of the program. ApiKey holds the Gemini API key, encrypted with
 * SecurityHelper.EncryptString; Save() stores it in the user's configuration.
 */
using System.Configuration;

namespace DAFTAR_AI.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ApiKey
        {
            get { return (string)this["ApiKey"]; }
            set { this["ApiKey"] = value; }
        }
    }
}
