/*
 * Stores two office registers as single-sheet Excel workbooks through EPPlus: received letters on
 * a sheet named "Dairy Register" and outgoing dispatches on a sheet named "Dispatch Register".
 * Each public method opens the workbook at the given path and finds its sheet by that exact name.
 * It then scans rows from 2 downward, matching on the number in column 1, or on the reply link in
 * column 6 of the dispatch sheet, and either writes cells and saves or builds model objects. No
 * state is kept between calls, so the create methods must run first to lay down the sheets and
 * header rows. Linking a reply takes two calls: a dispatch row records the diary number it
 * answers, and the diary row is then marked through UpdateDairyEntryWithReply or
 * UpdateDairyEntryDispatchStatus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using DAFTAR_AI.Models;
using DAFTAR_AI.Utilities;

namespace DAFTAR_AI.Services
{
    /// <summary>
    /// Manages Excel registers for Dairy and Dispatch entries
    /// </summary>
    public class ExcelManager
    {
        public ExcelManager()
        {
        }
        
        /// <summary>
        /// Helper method to parse Excel date values safely
        /// </summary>
        private DateTime ParseExcelDate(object value)
        {
            // A missing cell yields the current clock time rather than an error, so a blank
            // received or sent date reads back as the moment the register was loaded.
            if (value == null)
                return DateTime.Now;
                
            // A value already typed as DateTime is returned as is. Numeric text is tried before
            // date text because a date cell can come back as its serial number. The fractional
            // part of that number is the time of day, so a value ending in .5 means noon.
            if (value is DateTime dateTimeValue)
                return dateTimeValue;
                
            // Try to parse as OADate (Excel serial date)
            if (double.TryParse(value.ToString(), out double oaDate))
                return DateTime.FromOADate(oaDate);
                
            // Try to parse as string date
            if (DateTime.TryParse(value.ToString(), out DateTime dateValue))
                return dateValue;
                
            // Text that is neither a number nor a date also becomes the current time, so one
            // unreadable cell cannot stop a full read. A number outside the range FromOADate
            // accepts throws instead, and the exception reaches the caller's catch block.
            return DateTime.Now; // Default fallback
        }
        
        /// <summary>
        /// Helper method to parse Excel date values safely for nullable dates
        /// </summary>
        private DateTime? ParseExcelDateNullable(object value)
        {
            // Keeps a blank cell distinct from a real date. This lets the date-range readers skip
            // undated or empty rows and lets Due_Date stay empty.
            if (value == null)
                return null;
                
            // Uses the same parsing order as ParseExcelDate: a typed DateTime first, then a serial
            // number, then date text.
            if (value is DateTime dateTimeValue)
                return dateTimeValue;
                
            // Try to parse as OADate (Excel serial date)
            if (double.TryParse(value.ToString(), out double oaDate))
                return DateTime.FromOADate(oaDate);
                
            // Try to parse as string date
            if (DateTime.TryParse(value.ToString(), out DateTime dateValue))
                return dateValue;
                
            // Only text that parses neither way ends here. Out-of-range serial numbers still throw
            // from FromOADate.
            return null; // Return null if parsing fails
        }
        
        /// <summary>
        /// Creates a new Dairy Register Excel file
        /// </summary>
        /// <param name="filePath">Path where the Excel file will be saved</param>
        public void CreateDairyRegister(string filePath)
        {
            // Any failure while creating the register is logged and rethrown, so the caller
            // decides how to report it.
            try
            {
                // Ensure directory exists
                string directory = Path.GetDirectoryName(filePath);
                // Missing parent folders are created so the register can be saved into a folder
                // that does not exist yet. CreateDirectory builds every missing level of the path
                // in one call.
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                
                // A blank in-memory package is built and then written with SaveAs. Any file
                // already at the path is replaced, together with all the entries it held.
                using (var package = new ExcelPackage())
                {
                    // Add worksheet
                    var worksheet = package.Workbook.Worksheets.Add("Dairy Register");
                    
                    // Add headers
                    worksheet.Cells[1, 1].Value = "Dairy_No";
                    // Every other method reads and writes these columns by position, not by header
                    // text. Renaming a header changes nothing, but moving a column would misplace
                    // data in every reader and writer.
                    worksheet.Cells[1, 2].Value = "Date_Received";
                    worksheet.Cells[1, 3].Value = "Received_From";
                    worksheet.Cells[1, 4].Value = "Subject";
                    worksheet.Cells[1, 5].Value = "Category";
                    worksheet.Cells[1, 6].Value = "Summary";
                    worksheet.Cells[1, 7].Value = "Action_Required";
                    worksheet.Cells[1, 8].Value = "Due_Date";
                    worksheet.Cells[1, 9].Value = "Reply_Status";
                    worksheet.Cells[1, 10].Value = "Dispatch_No";
                    worksheet.Cells[1, 11].Value = "Filed_Status";
                    worksheet.Cells[1, 12].Value = "Dispatch_Status";
                    worksheet.Cells[1, 13].Value = "Local_File_Path";
                    
                    // Style the header row
                    using (var range = worksheet.Cells[1, 1, 1, 13])
                    {
                        // Only the header cells are styled. Data rows keep the default look apart
                        // from the date formats applied when entries are written.
                        range.Style.Font.Bold = true;
                        range.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                        range.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightBlue);
                        range.Style.Font.Color.SetColor(System.Drawing.Color.DarkBlue);
                    }
                    
                    // Auto-fit columns
                    worksheet.Cells.AutoFitColumns();
                    
                    // Save the file
                    package.SaveAs(new FileInfo(filePath));
                }
                
                Logger.Log($"Created Dairy Register at {filePath}", Logger.LogLevel.Info);
            }
            catch (Exception ex)
            {
                Logger.Log($"Error creating Dairy Register: {ex.Message}", Logger.LogLevel.Error);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }
        
        /// <summary>
        /// Creates a new Dispatch Register Excel file
        /// </summary>
        /// <param name="filePath">Path where the Excel file will be saved</param>
        public void CreateDispatchRegister(string filePath)
        {
            try
            {
                // Ensure directory exists
                string directory = Path.GetDirectoryName(filePath);
                // Same folder handling as the diary register: the whole missing path is created
                // before saving.
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                
                // As with the diary register, SaveAs replaces any existing file at this path.
                using (var package = new ExcelPackage())
                {
                    // Add worksheet
                    var worksheet = package.Workbook.Worksheets.Add("Dispatch Register");
                    
                    // Add headers
                    worksheet.Cells[1, 1].Value = "Dispatch_No";
                    // Column 6 links a dispatch to the diary entry it answers. AddDispatchEntry
                    // searches this column to decide whether to overwrite an existing row, and
                    // both readers load it into ReplyToDairyNo.
                    worksheet.Cells[1, 2].Value = "Date_Sent";
                    worksheet.Cells[1, 3].Value = "Sent_To";
                    worksheet.Cells[1, 4].Value = "Subject";
                    worksheet.Cells[1, 5].Value = "Summary";
                    worksheet.Cells[1, 6].Value = "Reply_To_Dairy_No";
                    worksheet.Cells[1, 7].Value = "Local_File_Path";
                    // Category is the last column. Both readers substitute "General" when this
                    // cell has no value.
                    worksheet.Cells[1, 8].Value = "Category";
                    
                    // Style the header row
                    using (var range = worksheet.Cells[1, 1, 1, 8])
                    {
                        range.Style.Font.Bold = true;
                        range.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                        range.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightBlue);
                        range.Style.Font.Color.SetColor(System.Drawing.Color.DarkBlue);
                    }
                    
                    // Auto-fit columns
                    worksheet.Cells.AutoFitColumns();
                    
                    // Save the file
                    package.SaveAs(new FileInfo(filePath));
                }
                
                Logger.Log($"Created Dispatch Register at {filePath}", Logger.LogLevel.Info);
            }
            catch (Exception ex)
            {
                Logger.Log($"Error creating Dispatch Register: {ex.Message}", Logger.LogLevel.Error);
                throw;
            }
        }
        
        /// <summary>
        /// Adds a new entry to the Dairy Register
        /// </summary>
        /// <param name="filePath">Path to the Dairy Register Excel file</param>
        /// <param name="entry">Dairy entry to add</param>
        public void AddDairyEntry(string filePath, DairyEntry entry)
        {
            try
            {
                // The package is bound to the file, so package.Save writes back over the same
                // file. The whole workbook is loaded and rewritten on every call. The file must
                // already contain a sheet named exactly "Dairy Register", as made by
                // CreateDairyRegister.
                using (var package = new ExcelPackage(new FileInfo(filePath)))
                {
                    var worksheet = package.Workbook.Worksheets["Dairy Register"];
                    
                    // Check if entry already exists
                    int? existingRow = null;
                    // Dimension is null on a sheet with no cells at all. The fallback of 1 makes
                    // both scans below do nothing and sends the entry to row 2. Otherwise Rows
                    // counts from the header row down to the last used row.
                    var rowCount = worksheet.Dimension?.Rows ?? 1;
                    // Adding a number that already exists overwrites that row instead of creating
                    // a duplicate, so this method works as add-or-update. The comparison is on the
                    // cell's text and is exact and case-sensitive.
                    for (int row = 2; row <= rowCount; row++)
                    {
                        if (worksheet.Cells[row, 1].Value?.ToString() == entry.DairyNo)
                        {
                            existingRow = row;
                            break;
                        }
                    }
                    
                    // Use the existing row or find the next empty row
                    int rowIndex;
                    if (existingRow.HasValue)
                    {
                        rowIndex = existingRow.Value;
                        Logger.Log($"Updating existing Dairy entry at row {rowIndex}", Logger.LogLevel.Info);
                    }
                    else
                    {
                        // Find the next empty row
                        rowIndex = 2; // Start after header
                        bool foundEmptyRow = false;
                        // Before appending, the first row with a blank Dairy_No is reused.
                        // Example: if rows 2 to 5 are filled except row 3, the entry goes to row
                        // 3. If all are filled, it goes to rowCount 5 + 1 = row 6.
                        for (int row = 2; row <= rowCount; row++)
                        {
                            // Only column 1 decides whether a row is free. Any leftover cells in
                            // such a row are overwritten below, because all thirteen columns are
                            // written.
                            if (string.IsNullOrWhiteSpace(worksheet.Cells[row, 1].Value?.ToString()))
                            {
                                rowIndex = row;
                                foundEmptyRow = true;
                                Logger.Log($"Found empty row at {rowIndex}", Logger.LogLevel.Info);
                                break;
                            }
                        }
                        
                        // If no empty row found, add at the end
                        if (!foundEmptyRow)
                        {
                            // Appending one past the last used row keeps the new entry directly
                            // under the existing data.
                            rowIndex = rowCount + 1;
                            Logger.Log($"Adding new Dairy entry at row {rowIndex}", Logger.LogLevel.Info);
                        }
                    }
                    
                    // Add data
                    worksheet.Cells[rowIndex, 1].Value = entry.DairyNo;
                    // Every column is written from the passed entry, even for an existing row. On
                    // update, reply status, dispatch number, filed status and path are replaced by
                    // whatever the entry carries, including nulls.
                    worksheet.Cells[rowIndex, 2].Value = entry.DateReceived;
                    worksheet.Cells[rowIndex, 3].Value = entry.ReceivedFrom;
                    worksheet.Cells[rowIndex, 4].Value = entry.Subject;
                    worksheet.Cells[rowIndex, 5].Value = entry.Category;
                    worksheet.Cells[rowIndex, 6].Value = entry.Summary;
                    worksheet.Cells[rowIndex, 7].Value = entry.ActionRequired;
                    worksheet.Cells[rowIndex, 8].Value = entry.DueDate;
                    worksheet.Cells[rowIndex, 9].Value = entry.ReplyStatus;
                    worksheet.Cells[rowIndex, 10].Value = entry.DispatchNo;
                    worksheet.Cells[rowIndex, 11].Value = entry.FiledStatus;
                    // Column 12 receives DispatchStatus and column 13 receives LocalFilePath.
                    // Every reader in this class loads them from the same positions.
                    worksheet.Cells[rowIndex, 12].Value = entry.DispatchStatus;
                    worksheet.Cells[rowIndex, 13].Value = entry.LocalFilePath;
                    
                    // Format date cells
                    worksheet.Cells[rowIndex, 2].Style.Numberformat.Format = "yyyy-MM-dd";
                    // The received date always gets a date format. Due_Date is optional: when it
                    // is null the cell value is cleared and no format is applied, so the cell
                    // shows nothing.
                    if (entry.DueDate.HasValue)
                    {
                        worksheet.Cells[rowIndex, 8].Style.Numberformat.Format = "yyyy-MM-dd";
                    }
                    
                    package.Save();
                }
                
                Logger.Log($"Added/Updated Dairy entry {entry.DairyNo} to register", Logger.LogLevel.Info);
            }
            catch (Exception ex)
            {
                Logger.Log($"Error adding Dairy entry to register: {ex.Message}", Logger.LogLevel.Error);
                // Errors are logged and rethrown unchanged, so an unsaved change is never reported
                // as success.
                throw;
            }
        }
        
        /// <summary>
        /// Adds a new entry to the Dispatch Register
        /// </summary>
        /// <param name="filePath">Path to the Dispatch Register Excel file</param>
        /// <param name="entry">Dispatch entry to add</param>
        public void AddDispatchEntry(string filePath, DispatchEntry entry)
        {
            try
            {
                // The file must hold a sheet named exactly "Dispatch Register", as made by
                // CreateDispatchRegister. The whole workbook is loaded and saved back on each
                // call.
                using (var package = new ExcelPackage(new FileInfo(filePath)))
                {
                    var worksheet = package.Workbook.Worksheets["Dispatch Register"];
                    
                    // Check if an entry already exists for this Dairy entry
                    var rowCount = worksheet.Dimension?.Rows ?? 1;
                    // Without a match below, existingRow stays null and the entry is treated as
                    // new.
                    int? existingRow = null;
                    
                    // Check if we're creating a reply dispatch entry (with Reply_To_Dairy_No)
                    if (!string.IsNullOrEmpty(entry.ReplyToDairyNo))
                    {
                        // Only replies are checked for duplicates. A dispatch answering a diary
                        // number that already has a dispatch row overwrites that row, so each
                        // diary entry keeps at most one linked dispatch. Entries with no
                        // ReplyToDairyNo always get a new row, and their DispatchNo is never
                        // compared with existing rows.
                        for (int row = 2; row <= rowCount; row++)
                        {
                            // Match on the Reply_To_Dairy_No column
                            if (worksheet.Cells[row, 6].Value?.ToString() == entry.ReplyToDairyNo)
                            {
                                // The stored number wins and is written back into the caller's
                                // entry object, so after the call entry.DispatchNo holds the
                                // number actually in the sheet. The proposed number is kept only
                                // when that cell is empty. Example: row 4 holds dispatch 7
                                // replying to diary 12. Adding a reply to diary 12 numbered 9
                                // rewrites row 4 and leaves entry.DispatchNo at 7.
                                existingRow = row;
                                // Use the existing Dispatch_No for this entry
                                entry.DispatchNo = worksheet.Cells[row, 1].Value?.ToString() ?? entry.DispatchNo;
                                break;
                            }
                        }
                    }
                    
                    // Use the existing row or find the next empty row
                    int rowIndex;
                    if (existingRow.HasValue)
                    {
                        rowIndex = existingRow.Value;
                        Logger.Log($"Updating existing Dispatch entry at row {rowIndex}", Logger.LogLevel.Info);
                    }
                    else
                    {
                        // Find the next empty row
                        rowIndex = 2; // Start after header
                        bool foundEmptyRow = false;
                        // Same free-row search as the diary: the first row with a blank
                        // Dispatch_No, or else one past the last used row.
                        for (int row = 2; row <= rowCount; row++)
                        {
                            if (string.IsNullOrWhiteSpace(worksheet.Cells[row, 1].Value?.ToString()))
                            {
                                rowIndex = row;
                                foundEmptyRow = true;
                                Logger.Log($"Found empty row at {rowIndex}", Logger.LogLevel.Info);
                                break;
                            }
                        }
                        
                        // If no empty row found, add at the end
                        if (!foundEmptyRow)
                        {
                            rowIndex = rowCount + 1;
                            Logger.Log($"Adding new Dispatch entry at row {rowIndex}", Logger.LogLevel.Info);
                        }
                    }
                    
                    // Add data
                    worksheet.Cells[rowIndex, 1].Value = entry.DispatchNo;
                    // All eight columns are overwritten. A reply that replaces an earlier row
                    // therefore also replaces that row's date, recipient, subject, summary, file
                    // path and category.
                    worksheet.Cells[rowIndex, 2].Value = entry.DateSent;
                    worksheet.Cells[rowIndex, 3].Value = entry.SentTo;
                    worksheet.Cells[rowIndex, 4].Value = entry.Subject;
                    worksheet.Cells[rowIndex, 5].Value = entry.Summary;
                    worksheet.Cells[rowIndex, 6].Value = entry.ReplyToDairyNo;
                    worksheet.Cells[rowIndex, 7].Value = entry.LocalFilePath;
                    worksheet.Cells[rowIndex, 8].Value = entry.Category;
                    
                    // Format date cell
                    worksheet.Cells[rowIndex, 2].Style.Numberformat.Format = "yyyy-MM-dd";
                    
                    package.Save();
                }
                
                if (entry.ReplyToDairyNo != null)
                {
                    Logger.Log($"Added/Updated Dispatch entry {entry.DispatchNo} for Dairy entry {entry.ReplyToDairyNo}", Logger.LogLevel.Info);
                }
                else
                {
                    Logger.Log($"Added Dispatch entry {entry.DispatchNo} to register", Logger.LogLevel.Info);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and rethrown. Because the entry object may already have taken
                // an existing DispatchNo above, the caller should not assume the object is
                // unchanged after a failure.
                Logger.Log($"Error adding Dispatch entry to register: {ex.Message}", Logger.LogLevel.Error);
                throw;
            }
        }
        
        /// <summary>
        /// Updates an existing Dairy Register entry with reply information
        /// </summary>
        /// <param name="filePath">Path to the Dairy Register Excel file</param>
        /// <param name="dairyNo">Dairy number to update</param>
        /// <param name="dispatchNo">Dispatch number of reply</param>
        public void UpdateDairyEntryWithReply(string filePath, string dairyNo, string dispatchNo)
        {
            try
            {
                // This search reads worksheet.Dimension.Rows directly, so the sheet is expected to
                // hold at least its header row.
                using (var package = new ExcelPackage(new FileInfo(filePath)))
                {
                    var worksheet = package.Workbook.Worksheets["Dairy Register"];
                    
                    // Find the entry by Dairy_No
                    int? rowIndex = null;
                    for (int row = 2; row <= worksheet.Dimension.Rows; row++)
                    {
                        // The first row whose Dairy_No text matches is taken, and any later
                        // duplicates are left untouched.
                        if (worksheet.Cells[row, 1].Value?.ToString() == dairyNo)
                        {
                            rowIndex = row;
                            break;
                        }
                    }
                    
                    // Marking a reply sets four cells together: Reply_Status "Replied", the
                    // answering dispatch number, Filed_Status "Filed With Reply", and "Done" in
                    // column 12. GetPendingDairyEntries and GetValidDispatchStatus test for these
                    // exact strings, so a spelling change here must be made there too.
                    if (rowIndex.HasValue)
                    {
                        // Update reply status, dispatch number, and filed status
                        worksheet.Cells[rowIndex.Value, 9].Value = "Replied";
                        worksheet.Cells[rowIndex.Value, 10].Value = dispatchNo;
                        worksheet.Cells[rowIndex.Value, 11].Value = "Filed With Reply";
                        // Also update the dispatch status
                        worksheet.Cells[rowIndex.Value, 12].Value = "Done";
                        
                        package.Save();
                        Logger.Log($"Updated Dairy entry {dairyNo} with reply {dispatchNo}", Logger.LogLevel.Info);
                    }
                    else
                    {
                        // A missing number is only logged as a warning and nothing is saved. The
                        // call returns normally, so the caller gets no signal beyond the log.
                        Logger.Log($"Could not find Dairy entry {dairyNo} to update", Logger.LogLevel.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Error updating Dairy entry with reply: {ex.Message}", Logger.LogLevel.Error);
                throw;
            }
        }
        
        /// <summary>
        /// Updates a Dairy Entry's dispatch status
        /// </summary>
        /// <param name="filePath">Path to the Dairy Register Excel file</param>
        /// <param name="dairyNo">Dairy number to update</param>
        /// <param name="dispatchNo">Dispatch number of reply</param>
        public void UpdateDairyEntryDispatchStatus(string filePath, string dairyNo, string dispatchNo)
        {
            try
            {
                using (var package = new ExcelPackage(new FileInfo(filePath)))
                {
                    var worksheet = package.Workbook.Worksheets["Dairy Register"];
                    
                    // Find the entry by Dairy_No
                    int? rowIndex = null;
                    // The row is found by its Dairy_No text. The scan expects the header row to
                    // exist, just like the other single-entry updates.
                    for (int row = 2; row <= worksheet.Dimension.Rows; row++)
                    {
                        if (worksheet.Cells[row, 1].Value?.ToString() == dairyNo)
                        {
                            rowIndex = row;
                            break;
                        }
                    }
                    
                    // This is lighter than UpdateDairyEntryWithReply: it stores the dispatch
                    // number and sets column 12 to "Done" but leaves Reply_Status and Filed_Status
                    // alone. An entry whose statuses still read "Pending" stays in
                    // GetPendingDairyEntries after this call.
                    if (rowIndex.HasValue)
                    {
                        // Update dispatch number and status
                        worksheet.Cells[rowIndex.Value, 10].Value = dispatchNo;
                        worksheet.Cells[rowIndex.Value, 12].Value = "Done";
                        
                        package.Save();
                        Logger.Log($"Updated Dairy entry {dairyNo} dispatch status to Dispatched", Logger.LogLevel.Info);
                    }
                    else
                    {
                        // As with the other narrow updates, an unknown number is only logged, and
                        // the method returns without saving.
                        Logger.Log($"Could not find Dairy entry {dairyNo} to update dispatch status", Logger.LogLevel.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Error updating Dairy entry dispatch status: {ex.Message}", Logger.LogLevel.Error);
                throw;
            }
        }
        
        /// <summary>
        /// Gets all Dairy Entries from a specified date range
        /// </summary>
        /// <param name="filePath">Path to the Dairy Register Excel file</param>
        /// <param name="startDate">Start date of the range</param>
        /// <param name="endDate">End date of the range</param>
        /// <returns>List of Dairy entries</returns>
        public List<DairyEntry> GetDairyEntriesByDateRange(string filePath, DateTime startDate, DateTime endDate)
        {
            var entries = new List<DairyEntry>();
            
            try
            {
                using (var package = new ExcelPackage(new FileInfo(filePath)))
                {
                    var worksheet = package.Workbook.Worksheets["Dairy Register"];
                    // A sheet with no cells gives rowCount 1, so the loop is skipped and an empty
                    // list is returned.
                    var rowCount = worksheet.Dimension?.Rows ?? 1;
                    
                    for (int row = 2; row <= rowCount; row++)
                    {
                        var dateReceived = ParseExcelDateNullable(worksheet.Cells[row, 2].Value);
                        // Both bounds are inclusive and compared as full date-times, not whole
                        // days. If endDate carries 00:00, an entry stamped 10:00 on that same day
                        // is left out. Rows with a blank or unreadable date are skipped, which
                        // also drops empty rows.
                        if (dateReceived.HasValue && dateReceived.Value >= startDate && dateReceived.Value <= endDate)
                        {
                            // Unlike GetAllDairyEntries, column 12 is returned as stored, without
                            // passing through GetValidDispatchStatus, so old or unexpected status
                            // text can appear in these results.
                            var entry = new DairyEntry
                            {
                                DairyNo = worksheet.Cells[row, 1].Value?.ToString(),
                                DateReceived = dateReceived.Value,
                                ReceivedFrom = worksheet.Cells[row, 3].Value?.ToString(),
                                Subject = worksheet.Cells[row, 4].Value?.ToString(),
                                Category = worksheet.Cells[row, 5].Value?.ToString(),
                                Summary = worksheet.Cells[row, 6].Value?.ToString(),
                                ActionRequired = worksheet.Cells[row, 7].Value?.ToString(),
                                DueDate = ParseExcelDateNullable(worksheet.Cells[row, 8].Value),
                                ReplyStatus = worksheet.Cells[row, 9].Value?.ToString(),
                                DispatchNo = worksheet.Cells[row, 10].Value?.ToString(),
                                FiledStatus = worksheet.Cells[row, 11].Value?.ToString(),
                                DispatchStatus = worksheet.Cells[row, 12].Value?.ToString(),
                                LocalFilePath = worksheet.Cells[row, 13].Value?.ToString()
                            };
                            entries.Add(entry);
                        }
                    }
                }
                
                Logger.Log($"Retrieved {entries.Count} dairy entries between {startDate:yyyy-MM-dd} and {endDate:yyyy-MM-dd}", Logger.LogLevel.Info);
                // The list is built in sheet order, top to bottom, and is not sorted by date.
                return entries;
            }
            catch (Exception ex)
            {
                Logger.Log($"Error retrieving dairy entries by date range: {ex.Message}", Logger.LogLevel.Error);
                throw;
            }
        }
        
        /// <summary>
        /// Gets all Dispatch Entries from a specified date range
        /// </summary>
        /// <param name="filePath">Path to the Dispatch Register Excel file</param>
        /// <param name="startDate">Start date of the range</param>
        /// <param name="endDate">End date of the range</param>
        /// <returns>List of Dispatch entries</returns>
        public List<DispatchEntry> GetDispatchEntriesByDateRange(string filePath, DateTime startDate, DateTime endDate)
        {
            var entries = new List<DispatchEntry>();
            
            try
            {
                using (var package = new ExcelPackage(new FileInfo(filePath)))
                {
                    var worksheet = package.Workbook.Worksheets["Dispatch Register"];
                    var rowCount = worksheet.Dimension?.Rows ?? 1;
                    
                    for (int row = 2; row <= rowCount; row++)
                    {
                        // Rows are filtered on the sent date with the same inclusive,
                        // time-sensitive bounds as the diary range query. Undated rows are
                        // skipped.
                        var dateSent = ParseExcelDateNullable(worksheet.Cells[row, 2].Value);
                        if (dateSent.HasValue && dateSent.Value >= startDate && dateSent.Value <= endDate)
                        {
                            // A Category cell with no value reads back as "General", so every
                            // returned entry has a category.
                            var entry = new DispatchEntry
                            {
                                DispatchNo = worksheet.Cells[row, 1].Value?.ToString(),
                                DateSent = dateSent.Value,
                                SentTo = worksheet.Cells[row, 3].Value?.ToString(),
                                Subject = worksheet.Cells[row, 4].Value?.ToString(),
                                Summary = worksheet.Cells[row, 5].Value?.ToString(),
                                ReplyToDairyNo = worksheet.Cells[row, 6].Value?.ToString(),
                                LocalFilePath = worksheet.Cells[row, 7].Value?.ToString(),
                                Category = worksheet.Cells[row, 8].Value?.ToString() ?? "General"
                            };
                            entries.Add(entry);
                        }
                    }
                }
                
                Logger.Log($"Retrieved {entries.Count} dispatch entries between {startDate:yyyy-MM-dd} and {endDate:yyyy-MM-dd}", Logger.LogLevel.Info);
                return entries;
            }
            catch (Exception ex)
            {
                Logger.Log($"Error retrieving dispatch entries by date range: {ex.Message}", Logger.LogLevel.Error);
                throw;
            }
        }
        
        /// <summary>
        /// Updates a Dairy Entry to status "Filed No Reply" for entries without dispatch
        /// </summary>
        /// <param name="filePath">Path to the Dairy Register Excel file</param>
        /// <param name="dairyNo">Dairy No to update</param>
        public void UpdateDairyEntryToFiled(string filePath, string dairyNo)
        {
            try
            {
                using (var package = new ExcelPackage(new FileInfo(filePath)))
                {
                    var worksheet = package.Workbook.Worksheets["Dairy Register"];
                    
                    // Find the entry by Dairy_No
                    int? rowIndex = null;
                    // The first row whose Dairy_No matches is updated. The scan expects at least
                    // the header row.
                    for (int row = 2; row <= worksheet.Dimension.Rows; row++)
                    {
                        if (worksheet.Cells[row, 1].Value?.ToString() == dairyNo)
                        {
                            rowIndex = row;
                            break;
                        }
                    }
                    
                    // Closing a letter without a reply sets Reply_Status and column 12 to "Not
                    // Required" and Filed_Status to "Filed No Reply", and leaves Dispatch_No as it
                    // was. Because neither status still reads "Pending", GetPendingDairyEntries
                    // stops returning the entry.
                    if (rowIndex.HasValue)
                    {
                        // Update reply status, filed status, and dispatch status for no-reply entries
                        worksheet.Cells[rowIndex.Value, 9].Value = "Not Required";
                        worksheet.Cells[rowIndex.Value, 11].Value = "Filed No Reply";
                        worksheet.Cells[rowIndex.Value, 12].Value = "Not Required";
                        
                        package.Save();
                        Logger.Log($"Updated Dairy entry {dairyNo} to Filed No Reply", Logger.LogLevel.Info);
                    }
                    else
                    {
                        // An unknown number is logged and nothing is saved. The method does not
                        // throw for it.
                        Logger.Log($"Could not find Dairy entry {dairyNo} to update", Logger.LogLevel.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Error updating Dairy entry to Filed No Reply: {ex.Message}", Logger.LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Gets all Dairy Entries from a specified file
        /// </summary>
        /// <param name="filePath">Path to the Dairy Register Excel file</param>
        /// <returns>List of Dairy entries</returns>
        public List<DairyEntry> GetAllDairyEntries(string filePath)
        {
            var entries = new List<DairyEntry>();
            
            try
            {
                using (var package = new ExcelPackage(new FileInfo(filePath)))
                {
                    // The sheet is looked up by its exact name, so the file must come from
                    // CreateDairyRegister or carry a sheet with the same name.
                    var worksheet = package.Workbook.Worksheets["Dairy Register"];
                    
                    // Check if worksheet has data
                    if (worksheet.Dimension == null)
                    {
                        Logger.Log("Dairy Register is empty", Logger.LogLevel.Info);
                        // A sheet with no cells at all returns an empty list here instead of
                        // failing on Dimension in the loop below.
                        return entries;
                    }
                    
                    // Start from row 2 (after headers)
                    for (int row = 2; row <= worksheet.Dimension.Rows; row++)
                    {
                        // Check if this row has data (check if Dairy_No is not empty)
                        string dairyNo = worksheet.Cells[row, 1].Value?.ToString();
                        // Rows with a blank Dairy_No produce no entry. These are the same gaps
                        // that AddDairyEntry fills before appending.
                        if (string.IsNullOrWhiteSpace(dairyNo))
                            continue; // Skip empty rows
                            
                        // The received date uses ParseExcelDate, so a blank or unreadable date
                        // becomes the current time rather than null, while Due_Date stays
                        // nullable. Column 12 passes through GetValidDispatchStatus, so callers
                        // only see Pending, Done or Not Required there.
                        var entry = new DairyEntry
                        {
                            DairyNo = dairyNo,
                            DateReceived = ParseExcelDate(worksheet.Cells[row, 2].Value),
                            ReceivedFrom = worksheet.Cells[row, 3].Value?.ToString(),
                            Subject = worksheet.Cells[row, 4].Value?.ToString(),
                            Category = worksheet.Cells[row, 5].Value?.ToString(),
                            Summary = worksheet.Cells[row, 6].Value?.ToString(),
                            ActionRequired = worksheet.Cells[row, 7].Value?.ToString(),
                            DueDate = ParseExcelDateNullable(worksheet.Cells[row, 8].Value),
                            ReplyStatus = worksheet.Cells[row, 9].Value?.ToString(),
                            DispatchNo = worksheet.Cells[row, 10].Value?.ToString(),
                            FiledStatus = worksheet.Cells[row, 11].Value?.ToString(),
                            DispatchStatus = GetValidDispatchStatus(worksheet.Cells[row, 12].Value?.ToString()),
                            LocalFilePath = worksheet.Cells[row, 13].Value?.ToString()
                        };
                        entries.Add(entry);
                    }
                }
                
                Logger.Log($"Retrieved {entries.Count} Dairy entries from register", Logger.LogLevel.Info);
                // Entries come back in sheet order, and blank rows leave no placeholders.
                return entries;
            }
            catch (Exception ex)
            {
                Logger.Log($"Error retrieving Dairy entries: {ex.Message}", Logger.LogLevel.Error);
                throw;
            }
        }
        
        /// <summary>
        /// Gets all Dispatch Entries from a specified file
        /// </summary>
        /// <param name="filePath">Path to the Dispatch Register Excel file</param>
        /// <returns>List of Dispatch entries</returns>
        public List<DispatchEntry> GetAllDispatchEntries(string filePath)
        {
            var entries = new List<DispatchEntry>();
            
            try
            {
                using (var package = new ExcelPackage(new FileInfo(filePath)))
                {
                    // The sheet must be named exactly "Dispatch Register". An empty sheet returns
                    // an empty list below.
                    var worksheet = package.Workbook.Worksheets["Dispatch Register"];
                    
                    // Check if worksheet has data
                    if (worksheet.Dimension == null)
                    {
                        Logger.Log("Dispatch Register is empty", Logger.LogLevel.Info);
                        return entries;
                    }
                    
                    // Start from row 2 (after headers)
                    for (int row = 2; row <= worksheet.Dimension.Rows; row++)
                    {
                        // Check if this row has data (check if Dispatch_No is not empty)
                        string dispatchNo = worksheet.Cells[row, 1].Value?.ToString();
                        // Rows without a Dispatch_No are skipped, matching the free rows that
                        // AddDispatchEntry reuses.
                        if (string.IsNullOrWhiteSpace(dispatchNo))
                            continue; // Skip empty rows

                        var replyToDairyNo = worksheet.Cells[row, 6].Value?.ToString();
                        // Each row writes two Info log lines, one for the raw cell and one for the
                        // built entry, so a large register produces a long log on every full read.
                        Logger.Log($"Row {row} ReplyToDairyNo from Excel: '{replyToDairyNo}'", Logger.LogLevel.Info);
                        
                        // The sent date goes through ParseExcelDate, so a blank date becomes the
                        // current time. Category falls back to "General" when the cell has no
                        // value.
                        var entry = new DispatchEntry
                        {
                            DispatchNo = dispatchNo,
                            DateSent = ParseExcelDate(worksheet.Cells[row, 2].Value),
                            SentTo = worksheet.Cells[row, 3].Value?.ToString(),
                            Subject = worksheet.Cells[row, 4].Value?.ToString(),
                            Summary = worksheet.Cells[row, 5].Value?.ToString(),
                            ReplyToDairyNo = replyToDairyNo,
                            LocalFilePath = worksheet.Cells[row, 7].Value?.ToString(),
                            Category = worksheet.Cells[row, 8].Value?.ToString() ?? "General"
                        };

                        Logger.Log($"Entry ReplyToDairyNo property: '{entry.ReplyToDairyNo}'", Logger.LogLevel.Info);
                        entries.Add(entry);
                    }
                }
                
                Logger.Log($"Retrieved {entries.Count} Dispatch entries from register", Logger.LogLevel.Info);
                return entries;
            }
            catch (Exception ex)
            {
                Logger.Log($"Error retrieving Dispatch entries: {ex.Message}", Logger.LogLevel.Error);
                throw;
            }
        }
        
        /// <summary>
        /// Gets all Dairy Entries with pending replies
        /// </summary>
        /// <param name="filePath">Path to the Dairy Register Excel file</param>
        /// <returns>List of pending Dairy entries</returns>
        public List<DairyEntry> GetPendingDairyEntries(string filePath)
        {
            try
            {
                // The whole register is read and filtered in memory on every call.
                var allEntries = GetAllDairyEntries(filePath);
                // All conditions must hold, and the comparisons are exact and case-sensitive:
                // Reply_Status and Filed_Status must both be "Pending", and Action_Required must
                // be "Yes" or "NA". A blank status, a "No" in Action_Required, or different letter
                // case excludes the row.
                var pendingEntries = allEntries.Where(e => 
                    e.ReplyStatus == "Pending" && 
                    e.FiledStatus == "Pending" && 
                    (e.ActionRequired == "Yes" || e.ActionRequired == "NA")).ToList();
                
                Logger.Log($"Retrieved {pendingEntries.Count} pending Dairy entries", Logger.LogLevel.Info);
                return pendingEntries;
            }
            catch (Exception ex)
            {
                Logger.Log($"Error retrieving pending Dairy entries: {ex.Message}", Logger.LogLevel.Error);
                // Errors from the full read are logged again here before being rethrown, so one
                // failure can leave two error lines.
                throw;
            }
        }

        /// <summary>
        /// Updates a Dairy Entry's file path
        /// </summary>
        /// <param name="filePath">Path to the Dairy Register Excel file</param>
        /// <param name="dairyNo">Dairy number to update</param>
        /// <param name="newFilePath">New file path</param>
        public void UpdateDairyEntryFilePath(string filePath, string dairyNo, string newFilePath)
        {
            try
            {
                using (var package = new ExcelPackage(new FileInfo(filePath)))
                {
                    var worksheet = package.Workbook.Worksheets["Dairy Register"];
                    
                    // Find the entry by Dairy_No
                    int? rowIndex = null;
                    // The row is found by its Dairy_No text. Only the first match changes.
                    for (int row = 2; row <= worksheet.Dimension.Rows; row++)
                    {
                        if (worksheet.Cells[row, 1].Value?.ToString() == dairyNo)
                        {
                            rowIndex = row;
                            break;
                        }
                    }
                    
                    // Column 13 is the position AddDairyEntry writes LocalFilePath to and the
                    // readers load it from. Only the stored text changes; no file on disk is
                    // touched.
                    if (rowIndex.HasValue)
                    {
                        // Update file path
                        worksheet.Cells[rowIndex.Value, 13].Value = newFilePath;
                        
                        package.Save();
                        Logger.Log($"Updated Dairy entry {dairyNo} file path to {newFilePath}", Logger.LogLevel.Info);
                    }
                    else
                    {
                        Logger.Log($"Could not find Dairy entry {dairyNo} to update file path", Logger.LogLevel.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Error updating Dairy entry file path: {ex.Message}", Logger.LogLevel.Error);
                throw;
            }
        }
        
        /// <summary>
        /// Updates a Dispatch Entry's file path
        /// </summary>
        /// <param name="filePath">Path to the Dispatch Register Excel file</param>
        /// <param name="dispatchNo">Dispatch number to update</param>
        /// <param name="newFilePath">New file path</param>
        public void UpdateDispatchEntryFilePath(string filePath, string dispatchNo, string newFilePath)
        {
            try
            {
                using (var package = new ExcelPackage(new FileInfo(filePath)))
                {
                    var worksheet = package.Workbook.Worksheets["Dispatch Register"];
                    
                    // Find the entry by Dispatch_No
                    int? rowIndex = null;
                    // The row is found by its Dispatch_No text. Only the first match changes.
                    for (int row = 2; row <= worksheet.Dimension.Rows; row++)
                    {
                        if (worksheet.Cells[row, 1].Value?.ToString() == dispatchNo)
                        {
                            rowIndex = row;
                            break;
                        }
                    }
                    
                    // Column 7 holds the local file path on the dispatch sheet. The path is stored
                    // as given and no file is moved or checked.
                    if (rowIndex.HasValue)
                    {
                        // Update file path
                        worksheet.Cells[rowIndex.Value, 7].Value = newFilePath;
                        
                        package.Save();
                        Logger.Log($"Updated Dispatch entry {dispatchNo} file path to {newFilePath}", Logger.LogLevel.Info);
                    }
                    else
                    {
                        Logger.Log($"Could not find Dispatch entry {dispatchNo} to update file path", Logger.LogLevel.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Error updating Dispatch entry file path: {ex.Message}", Logger.LogLevel.Error);
                throw;
            }
        }
        
        /// <summary>
        /// Deletes a Dairy Entry
        /// </summary>
        /// <param name="filePath">Path to the Dairy Register Excel file</param>
        /// <param name="dairyNo">Dairy number to delete</param>
        public void DeleteDairyEntry(string filePath, string dairyNo)
        {
            try
            {
                using (var package = new ExcelPackage(new FileInfo(filePath)))
                {
                    var worksheet = package.Workbook.Worksheets["Dairy Register"];
                    
                    // Find the entry by Dairy_No
                    int? rowIndex = null;
                    // The first row with a matching Dairy_No is removed. A duplicate further down
                    // would remain.
                    for (int row = 2; row <= worksheet.Dimension.Rows; row++)
                    {
                        if (worksheet.Cells[row, 1].Value?.ToString() == dairyNo)
                        {
                            rowIndex = row;
                            break;
                        }
                    }
                    
                    // DeleteRow shifts every later row up by one, so row numbers are not stable
                    // between calls, which is why each method finds its row afresh by number. A
                    // dispatch row whose Reply_To_Dairy_No points at the deleted entry is left
                    // unchanged.
                    if (rowIndex.HasValue)
                    {
                        // Delete the row
                        worksheet.DeleteRow(rowIndex.Value);
                        
                        package.Save();
                        Logger.Log($"Deleted Dairy entry {dairyNo}", Logger.LogLevel.Info);
                    }
                    else
                    {
                        // Deleting an unknown number is logged and otherwise ignored, so a
                        // repeated delete does not throw.
                        Logger.Log($"Could not find Dairy entry {dairyNo} to delete", Logger.LogLevel.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Error deleting Dairy entry: {ex.Message}", Logger.LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Validates and ensures dispatch status is one of the allowed values
        /// </summary>
        /// <param name="status">Status value to validate</param>
        /// <returns>Valid status value</returns>
        private string GetValidDispatchStatus(string status)
        {
            // Null or empty text maps to "Pending". The three current values pass through, and
            // "Dispatched" maps to "Done". Anything else, including different letter case such as
            // "done", falls back to "Pending". Only reads are normalised; the sheet keeps its
            // stored text until the row is written again.
            if (string.IsNullOrEmpty(status))
                return "Pending";
                
            // Only allow the standard values
            if (status == "Pending" || status == "Done" || status == "Not Required")
                return status;
                
            // Migrate from old values
            if (status == "Dispatched")
                return "Done";
                
            // Default to Pending for any unknown status
            return "Pending";
        }
        
        /// <summary>
        /// Updates an existing Dairy Entry
        /// </summary>
        /// <param name="filePath">Path to the Dairy Register Excel file</param>
        /// <param name="entry">Dairy entry to update</param>
        public void UpdateDairyEntry(string filePath, DairyEntry entry)
        {
            try
            {
                using (var package = new ExcelPackage(new FileInfo(filePath)))
                {
                    var worksheet = package.Workbook.Worksheets["Dairy Register"];
                    
                    // Find the entry by Dairy_No
                    int? rowIndex = null;
                    // The lookup key is entry.DairyNo, so this method cannot renumber an entry. To
                    // change the number, delete the entry and add it again.
                    for (int row = 2; row <= worksheet.Dimension.Rows; row++)
                    {
                        if (worksheet.Cells[row, 1].Value?.ToString() == entry.DairyNo)
                        {
                            rowIndex = row;
                            break;
                        }
                    }
                    
                    // Reply_Status, Dispatch_No and Filed_Status in columns 9 to 11 are not
                    // written. Edits made here therefore cannot undo a reply or filing recorded by
                    // the dedicated update methods.
                    if (rowIndex.HasValue)
                    {
                        // Update editable fields
                        worksheet.Cells[rowIndex.Value, 2].Value = entry.DateReceived;
                        worksheet.Cells[rowIndex.Value, 3].Value = entry.ReceivedFrom;
                        worksheet.Cells[rowIndex.Value, 4].Value = entry.Subject;
                        worksheet.Cells[rowIndex.Value, 5].Value = entry.Category;
                        worksheet.Cells[rowIndex.Value, 6].Value = entry.Summary;
                        worksheet.Cells[rowIndex.Value, 7].Value = entry.ActionRequired;
                        worksheet.Cells[rowIndex.Value, 8].Value = entry.DueDate;
                        worksheet.Cells[rowIndex.Value, 12].Value = entry.DispatchStatus;
                        worksheet.Cells[rowIndex.Value, 13].Value = entry.LocalFilePath;
                        
                        // Format date cells
                        worksheet.Cells[rowIndex.Value, 2].Style.Numberformat.Format = "yyyy-MM-dd";
                        // A null DueDate clears the cell. A date gets the same display format as
                        // the received date.
                        if (entry.DueDate.HasValue)
                        {
                            worksheet.Cells[rowIndex.Value, 8].Style.Numberformat.Format = "yyyy-MM-dd";
                        }
                        
                        package.Save();
                        Logger.Log($"Updated Dairy entry {entry.DairyNo}", Logger.LogLevel.Info);
                    }
                    else
                    {
                        Logger.Log($"Could not find Dairy entry {entry.DairyNo} to update", Logger.LogLevel.Warning);
                        // Unlike the narrower update methods, which only log, a missing entry is
                        // an error here. The catch below logs it a second time before rethrowing.
                        throw new Exception($"Could not find Dairy entry {entry.DairyNo} to update");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Error updating Dairy entry: {ex.Message}", Logger.LogLevel.Error);
                throw;
            }
        }
        
        /// <summary>
        /// Updates an existing Dispatch Entry
        /// </summary>
        /// <param name="filePath">Path to the Dispatch Register Excel file</param>
        /// <param name="entry">Dispatch entry to update</param>
        public void UpdateDispatchEntry(string filePath, DispatchEntry entry)
        {
            try
            {
                using (var package = new ExcelPackage(new FileInfo(filePath)))
                {
                    var worksheet = package.Workbook.Worksheets["Dispatch Register"];
                    
                    // Find the entry by Dispatch_No
                    int? rowIndex = null;
                    // The lookup key is entry.DispatchNo, which therefore cannot be changed
                    // through this method.
                    for (int row = 2; row <= worksheet.Dimension.Rows; row++)
                    {
                        if (worksheet.Cells[row, 1].Value?.ToString() == entry.DispatchNo)
                        {
                            rowIndex = row;
                            break;
                        }
                    }
                    
                    // Every column except Dispatch_No is replaced, including the reply link in
                    // column 6, so a dispatch can be relinked here. The diary rows it used to
                    // answer or now answers are not updated by this method.
                    if (rowIndex.HasValue)
                    {
                        // Update fields
                        worksheet.Cells[rowIndex.Value, 2].Value = entry.DateSent;
                        worksheet.Cells[rowIndex.Value, 3].Value = entry.SentTo;
                        worksheet.Cells[rowIndex.Value, 4].Value = entry.Subject;
                        worksheet.Cells[rowIndex.Value, 5].Value = entry.Summary;
                        worksheet.Cells[rowIndex.Value, 6].Value = entry.ReplyToDairyNo;
                        worksheet.Cells[rowIndex.Value, 7].Value = entry.LocalFilePath;
                        // A null Category is stored as an empty cell, which the readers then
                        // report as "General".
                        worksheet.Cells[rowIndex.Value, 8].Value = entry.Category;
                        
                        // Format date cell
                        worksheet.Cells[rowIndex.Value, 2].Style.Numberformat.Format = "yyyy-MM-dd";
                        
                        package.Save();
                        Logger.Log($"Updated Dispatch entry {entry.DispatchNo}", Logger.LogLevel.Info);
                    }
                    else
                    {
                        Logger.Log($"Could not find Dispatch entry {entry.DispatchNo} to update", Logger.LogLevel.Warning);
                        // A missing dispatch number throws, and the catch below logs it a second
                        // time before rethrowing.
                        throw new Exception($"Could not find Dispatch entry {entry.DispatchNo} to update");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Error updating Dispatch entry: {ex.Message}", Logger.LogLevel.Error);
                throw;
            }
        }
        
        /// <summary>
        /// Deletes a Dispatch Entry
        /// </summary>
        /// <param name="filePath">Path to the Dispatch Register Excel file</param>
        /// <param name="dispatchNo">Dispatch number to delete</param>
        public void DeleteDispatchEntry(string filePath, string dispatchNo)
        {
            try
            {
                using (var package = new ExcelPackage(new FileInfo(filePath)))
                {
                    var worksheet = package.Workbook.Worksheets["Dispatch Register"];
                    
                    // Find the entry by Dispatch_No
                    int? rowIndex = null;
                    // The first row with a matching Dispatch_No is removed, and later rows shift
                    // up by one.
                    for (int row = 2; row <= worksheet.Dimension.Rows; row++)
                    {
                        if (worksheet.Cells[row, 1].Value?.ToString() == dispatchNo)
                        {
                            rowIndex = row;
                            break;
                        }
                    }
                    
                    // Removing a dispatch leaves the diary row that pointed to it with its
                    // Dispatch_No and reply statuses as they were.
                    if (rowIndex.HasValue)
                    {
                        // Delete the row
                        worksheet.DeleteRow(rowIndex.Value);
                        
                        package.Save();
                        Logger.Log($"Deleted Dispatch entry {dispatchNo}", Logger.LogLevel.Info);
                    }
                    else
                    {
                        // An unknown number is only logged, so deleting twice is harmless.
                        Logger.Log($"Could not find Dispatch entry {dispatchNo} to delete", Logger.LogLevel.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Error deleting Dispatch entry: {ex.Message}", Logger.LogLevel.Error);
                throw;
            }
        }
    }
}
