/*
 * Sets the on-disk layout for filed documents and copies incoming files into it. The constructor
 * picks a root folder on D: when that drive exists, otherwise on C:, and derives two document
 * folders and two Excel register paths from it. InitializeDataStructure creates whatever is
 * missing and delegates workbook creation to ExcelManager. SaveDairyFile and SaveDispatchFile copy
 * a source file into their folder under a timestamped name that does not clash with existing
 * files, and return the new path. The getters expose the same paths so other code shares one
 * layout.
 */
using System;
using System.IO;
using DAFTAR_AI.Utilities;

namespace DAFTAR_AI.Services
{
    /// <summary>
    /// Service for managing data storage structure and file operations
    /// </summary>
    public class DataManager
    {
        /// <summary>
        /// All paths are fixed in the constructor and never change afterward.
        /// </summary>
        private readonly string rootFolderPath;
        private readonly string dairyFolderPath;
        private readonly string dispatchFolderPath;
        private readonly string dairyRegisterPath;
        private readonly string dispatchRegisterPath;

        public DataManager()
        {
            // Define the main paths
            // Use a fallback path if D drive is not available
            string driveLetter = "D:";
            // Only whether the D: root exists is tested; write access is not checked here.
            if (!Directory.Exists(driveLetter + "\\"))
            {
                driveLetter = "C:";
                Logger.Log("D drive not found, using C drive instead", Logger.LogLevel.Warning);
            }
            
            // For example D:\DAFTAR AI Data, with the Dairy and Dispatch folders beneath it and
            // both workbooks directly in the root.
            rootFolderPath = Path.Combine(driveLetter + "\\", "DAFTAR AI Data");
            dairyFolderPath = Path.Combine(rootFolderPath, "Dairy");
            dispatchFolderPath = Path.Combine(rootFolderPath, "Dispatch");
            dairyRegisterPath = Path.Combine(rootFolderPath, "Diary_Register.xlsx"); // Standard spelling
            dispatchRegisterPath = Path.Combine(rootFolderPath, "Dispetch_Register.xlsx");
            
            Logger.Log($"Data will be stored in: {rootFolderPath}", Logger.LogLevel.Info);
        }

        /// <summary>
        /// Ensures that the data structure exists (folders and registers)
        /// </summary>
        public bool InitializeDataStructure()
        {
            try
            {
                Logger.Log("Initializing data structure...", Logger.LogLevel.Info);
                Logger.Log($"Root folder path: {rootFolderPath}", Logger.LogLevel.Info);
                
                // Create root directory if it doesn't exist
                if (!Directory.Exists(rootFolderPath))
                {
                    Logger.Log($"Creating root folder: {rootFolderPath}", Logger.LogLevel.Info);
                    Directory.CreateDirectory(rootFolderPath);
                    Logger.Log($"Root folder created: {Directory.Exists(rootFolderPath)}", Logger.LogLevel.Info);
                }

                // Create subdirectories if they don't exist
                if (!Directory.Exists(dairyFolderPath))
                {
                    Logger.Log($"Creating Dairy folder: {dairyFolderPath}", Logger.LogLevel.Info);
                    Directory.CreateDirectory(dairyFolderPath);
                    Logger.Log($"Dairy folder created: {Directory.Exists(dairyFolderPath)}", Logger.LogLevel.Info);
                }
                
                if (!Directory.Exists(dispatchFolderPath))
                {
                    Logger.Log($"Creating Dispatch folder: {dispatchFolderPath}", Logger.LogLevel.Info);
                    Directory.CreateDirectory(dispatchFolderPath);
                    Logger.Log($"Dispatch folder created: {Directory.Exists(dispatchFolderPath)}", Logger.LogLevel.Info);
                }
                
                // Create excel registers if they don't exist
                ExcelManager excelManager = new ExcelManager();
                
                // Existing registers are never recreated or overwritten, so the entries they hold
                // survive restarts.
                if (!File.Exists(dairyRegisterPath))
                {
                    Logger.Log($"Creating Dairy Register: {dairyRegisterPath}", Logger.LogLevel.Info);
                    excelManager.CreateDairyRegister(dairyRegisterPath);
                    Logger.Log($"Dairy Register created: {File.Exists(dairyRegisterPath)}", Logger.LogLevel.Info);
                }
                
                if (!File.Exists(dispatchRegisterPath))
                {
                    Logger.Log($"Creating Dispatch Register: {dispatchRegisterPath}", Logger.LogLevel.Info);
                    excelManager.CreateDispatchRegister(dispatchRegisterPath);
                    Logger.Log($"Dispatch Register created: {File.Exists(dispatchRegisterPath)}", Logger.LogLevel.Info);
                }
                
                // Ensure data structure is valid
                if (Directory.Exists(rootFolderPath) && 
                    Directory.Exists(dairyFolderPath) && 
                    Directory.Exists(dispatchFolderPath) &&
                    File.Exists(dairyRegisterPath) && 
                    File.Exists(dispatchRegisterPath))
                {
                    Logger.Log("Data structure initialization completed successfully", Logger.LogLevel.Info);
                    // Returns true only when every folder and both workbooks exist after the steps
                    // above, whether they were created now or already existed.
                    return true;
                }
                else
                {
                    Logger.Log("Data structure initialization incomplete - some files or folders could not be created", Logger.LogLevel.Warning);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Error initializing data structure: {ex.Message}", Logger.LogLevel.Error);
                Logger.Log($"Exception details: {ex}", Logger.LogLevel.Error); // Log the full exception details
                // Errors are logged and reported as false instead of thrown, so callers must check
                // the result.
                return false;
            }
        }

        /// <summary>
        /// Saves a file to the Dairy folder
        /// </summary>
        /// <param name="sourcePath">Source file path</param>
        /// <returns>Path of the saved file</returns>
        public string SaveDairyFile(string sourcePath)
        {
            try
            {
                string fileName = Path.GetFileName(sourcePath);
                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(sourcePath);
                string extension = Path.GetExtension(sourcePath);
                
                // Add timestamp to filename to avoid conflicts
                string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                // The original name is kept whole after the local timestamp, e.g. letter.pdf
                // becomes yyyyMMdd_HHmmss_letter.pdf.
                string newFileName = $"{timestamp}_{fileName}";
                // The name is only checked, not reserved; File.Copy below refuses to overwrite, so
                // a file that appears in between makes it throw an IOException.
                string destinationPath = Path.Combine(dairyFolderPath, newFileName);
                
                // Ensure no file with the same name exists (edge case)
                if (File.Exists(destinationPath))
                {
                    int i = 1;
                    do
                    {
                        // On a clash within the same second, a counter goes before the extension:
                        // yyyyMMdd_HHmmss_letter_1.pdf, then _2, and so on until a free name is
                        // found.
                        newFileName = $"{timestamp}_{fileNameWithoutExtension}_{i}{extension}";
                        destinationPath = Path.Combine(dairyFolderPath, newFileName);
                        i++;
                    } while (File.Exists(destinationPath));
                }
                
                // Copy the file
                File.Copy(sourcePath, destinationPath, false);
                
                Logger.Log($"File saved to Dairy folder: {destinationPath}", Logger.LogLevel.Info);
                return destinationPath;
            }
            catch (Exception ex)
            {
                Logger.Log($"Error saving file to Dairy folder: {ex.Message}", Logger.LogLevel.Error);
                // Unlike InitializeDataStructure, errors are rethrown after logging, so callers
                // see the original exception with its stack trace.
                throw;
            }
        }

        /// <summary>
        /// Saves a file to the Dispatch folder
        /// </summary>
        /// <param name="sourcePath">Source file path</param>
        /// <returns>Path of the saved file</returns>
        public string SaveDispatchFile(string sourcePath)
        {
            try
            {
                // Same naming and collision rules as SaveDairyFile, applied to the Dispatch
                // folder.
                string fileName = Path.GetFileName(sourcePath);
                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(sourcePath);
                string extension = Path.GetExtension(sourcePath);
                
                // Add timestamp to filename to avoid conflicts
                string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                string newFileName = $"{timestamp}_{fileName}";
                string destinationPath = Path.Combine(dispatchFolderPath, newFileName);
                
                // Ensure no file with the same name exists (edge case)
                if (File.Exists(destinationPath))
                {
                    int i = 1;
                    do
                    {
                        newFileName = $"{timestamp}_{fileNameWithoutExtension}_{i}{extension}";
                        destinationPath = Path.Combine(dispatchFolderPath, newFileName);
                        i++;
                    } while (File.Exists(destinationPath));
                }
                
                // Copy the file
                File.Copy(sourcePath, destinationPath, false);
                
                Logger.Log($"File saved to Dispatch folder: {destinationPath}", Logger.LogLevel.Info);
                return destinationPath;
            }
            catch (Exception ex)
            {
                Logger.Log($"Error saving file to Dispatch folder: {ex.Message}", Logger.LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Plain accessors for the paths fixed in the constructor; nothing here checks that they
        /// exist.
        /// </summary>
        public string GetDairyRegisterPath() => dairyRegisterPath;
        public string GetDispatchRegisterPath() => dispatchRegisterPath;
        public string GetDairyFolderPath() => dairyFolderPath;
        public string GetDispatchFolderPath() => dispatchFolderPath;
        public string GetRootFolderPath() => rootFolderPath;
    }
}
