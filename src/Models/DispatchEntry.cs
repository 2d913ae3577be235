/*
 * Holds one outgoing reply and issues its number. GenerateDispatchNo reads the counter from
 * application settings, adds a category suffix, writes the incremented counter back to the
 * executable's configuration file and returns the number. New entries take the DefaultCategory
 * setting, or General when it is absent.
 */
using System;
using System.Configuration;

namespace DAFTAR_AI.Models
{
    public class DispatchEntry
    {
        public string DispatchNo { get; set; }
        public DateTime DateSent { get; set; }
        public string SentTo { get; set; }
        public string Subject { get; set; }
        public string Summary { get; set; }
        public string ReplyToDairyNo { get; set; }
        public string LocalFilePath { get; set; }
        public string Category { get; set; }

        public DispatchEntry()
        {
            DateSent = DateTime.Now;
            Category = ConfigurationManager.AppSettings["DefaultCategory"] ?? "General";
        }

        /// <summary>
        /// For example, NextDispatchNumber 42, Categories "General,Legal", CategorySuffixes "G,L"
        /// and category Legal give index 1, so the call returns 42L and stores 43. Every call
        /// advances the counter, whether or not the number is used.
        /// </summary>
        public static string GenerateDispatchNo(string category = null)
        {
            // Get next dispatch number from config. It is read from the configuration file itself:
            // Mono's RefreshSection does not reload AppSettings after the save below.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            int nextNumber;
            // A missing setting counts as 1, and an unparseable one is also treated as 1.
            if (!int.TryParse(config.AppSettings.Settings["NextDispatchNumber"]?.Value ?? "1", out nextNumber))
            {
                nextNumber = 1;
            }
            
            // Check if the category is provided and has a specific suffix
            string suffix = "";
            if (!string.IsNullOrEmpty(category))
            {
                string categoriesStr = ConfigurationManager.AppSettings["Categories"];
                string suffixesStr = ConfigurationManager.AppSettings["CategorySuffixes"];
                
                if (!string.IsNullOrEmpty(categoriesStr) && !string.IsNullOrEmpty(suffixesStr))
                {
                    // The lists are split on commas without trimming and matched by exact,
                    // case-sensitive position. So "General, Legal" stores " Legal", and category
                    // Legal gets no suffix. A category whose position lies past the end of the
                    // suffix list also gets none.
                    string[] categories = categoriesStr.Split(',');
                    string[] suffixes = suffixesStr.Split(',');
                    
                    int index = Array.IndexOf(categories, category);
                    if (index >= 0 && index < suffixes.Length)
                    {
                        suffix = suffixes[index];
                    }
                }
            }
            
            // Update the next dispatch number in the config
            KeyValueConfigurationElement nextSetting = config.AppSettings.Settings["NextDispatchNumber"];
            if (nextSetting == null)
            {
                config.AppSettings.Settings.Add("NextDispatchNumber", (nextNumber + 1).ToString());
            }
            else
            {
                nextSetting.Value = (nextNumber + 1).ToString();
            }
            // Saving writes the executable's configuration file, which the next call reads. On .NET,
            // RefreshSection also makes AppSettings see the new counter rather than the cached value.
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
            
            // Generate the dispatch number with suffix
            return $"{nextNumber}{suffix}";
        }
        
        // For backward compatibility
        public static string GenerateLegacyDispatchNo()
        {
            // Builds the older yyyyMMdd-DP-XXX form the same way as the register number, from
            // three uppercased GUID characters.
            string datePrefix = DateTime.Now.ToString("yyyyMMdd");
            string randomSuffix = Guid.NewGuid().ToString().Substring(0, 3).ToUpper();
            return $"{datePrefix}-DP-{randomSuffix}";
        }
    }
} 
