/*
 * Writes timestamped lines to DAFTAR_AI.log in the program's folder under local application data,
 * the folder UpdateManager keeps its check time in. Logging never throws: a line that cannot be
 * written is dropped.
 */
using System;
using System.IO;

namespace DAFTAR_AI.Utilities
{
    /// <summary>
    /// Application-wide log used by every service and form
    /// </summary>
    public static class Logger
    {
        public enum LogLevel
        {
            Debug,
            Info,
            Warning,
            Error
        }

        private static readonly object logLock = new object();
        private static readonly string logFilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DAFTAR_AI", "DAFTAR_AI.log");

        /// <summary>
        /// Appends one line such as "2026-01-31 10:15:00 [Info] message" to the log file.
        /// </summary>
        public static void Log(string message, LogLevel level)
        {
            try
            {
                lock (logLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(logFilePath));
                    File.AppendAllText(logFilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{level}] {message}{Environment.NewLine}");
                }
            }
            catch
            {
                // A log line must never stop the program.
            }
        }
    }
}
