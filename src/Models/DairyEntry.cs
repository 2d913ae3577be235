/*
 * Holds one incoming letter's register fields. A new entry is dated now, with its reply, filed and
 * dispatch statuses set to Pending, and GenerateDairyNo supplies its number.
 */
using System;

namespace DAFTAR_AI.Models
{
    public class DairyEntry
    {
        public string DairyNo { get; set; }
        public DateTime DateReceived { get; set; }
        public string ReceivedFrom { get; set; }
        public string Subject { get; set; }
        public string Category { get; set; }
        public string Summary { get; set; }
        public string ActionRequired { get; set; }
        public DateTime? DueDate { get; set; }
        public string ReplyStatus { get; set; }
        public string DispatchNo { get; set; }
        public string FiledStatus { get; set; }
        public string DispatchStatus { get; set; }
        public string LocalFilePath { get; set; }

        public DairyEntry()
        {
            DateReceived = DateTime.Now;
            ReplyStatus = "Pending";
            FiledStatus = "Pending";
            DispatchStatus = "Pending";
        }

        /// <summary>
        /// Builds yyyyMMdd-DR-XXXXXXXX from the current local date and the first eight characters of
        /// a new GUID, uppercased. These are hexadecimal digits, so the suffix uses only 0-9 and A-F.
        /// </summary>
        public static string GenerateDairyNo()
        {
            // Generate a dairy number with date prefix and random suffix
            string datePrefix = DateTime.Now.ToString("yyyyMMdd");
            string randomSuffix = Guid.NewGuid().ToString().Substring(0, 8).ToUpper();
            return $"{datePrefix}-DR-{randomSuffix}";
        }
    }
} 
