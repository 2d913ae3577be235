/*
 * Shows either the incoming (Dairy) or the outgoing (Dispatch) register in one read-only grid and
 * runs per-entry actions from it. The constructor fixes the register type. ConfigureDataGridView
 * builds that type's columns, and LoadData reads every entry through ExcelManager from the path
 * DataManager supplies. The result is kept in dairyEntries or dispatchEntries as the master list
 * that search and filtering rebind from. Grid clicks go through dgvRegister_CellContentClick to
 * file opening, summary display or a per-row action menu. Every action that writes the spreadsheet
 * or opens a modal child form ends by calling LoadData, so the grid is reread from disk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DAFTAR_AI.Models;
using DAFTAR_AI.Properties;
using DAFTAR_AI.Services;
using DAFTAR_AI.Utilities;
using DAFTAR_AI.Controls;

namespace DAFTAR_AI.Forms
{
    /// <summary>
    /// An instance is tied to one register for its whole life through registerType. Every branch in
    /// the form tests that field rather than the type of the bound list, so the field, the columns
    /// and the loaded list must always agree.
    /// </summary>
    public class RegisterViewForm : Form
    {
        /// <summary>
        /// Register and folder paths are asked of DataManager at each use rather than stored here,
        /// so every read and write uses whatever path it reports at that moment.
        /// </summary>
        private readonly DataManager dataManager;
        /// <summary>
        /// All reads, updates and deletes of register rows go through this object. The form itself
        /// only probes the file system for attachments and starts them with Process.Start.
        /// </summary>
        private readonly ExcelManager excelManager;
        private readonly RegisterType registerType;

        // Store entries for filtering
        private List<DairyEntry> dairyEntries;
        /// <summary>
        /// Unfiltered master copies from the last LoadData. Only the list matching registerType is
        /// ever filled; the other stays null. Search and FilterByDairyNo build their views from
        /// these lists, and LoadData reassigns them on every refresh, so a reload discards any
        /// filtered view.
        /// </summary>
        private List<DispatchEntry> dispatchEntries;

        /// <summary>
        /// Designer controls must exist before anything else touches them, and the fields must be
        /// assigned before InitializeForm, because column building and loading both branch on
        /// registerType and call the two managers.
        /// </summary>
        public RegisterViewForm(DataManager dataManager, ExcelManager excelManager, RegisterType registerType)
        {
            InitializeComponent();
            this.dataManager = dataManager;
            this.excelManager = excelManager;
            this.registerType = registerType;

            // Set form properties
            this.Text = $"DAFTAR AI - {(registerType == RegisterType.Dairy ? "Dairy" : "Dispatch")} Register";
            this.Icon = SystemIcons.Application;
            this.StartPosition = FormStartPosition.CenterParent;

            // Apply theme
            ThemeManager.ApplyFormStyle(this);
            
            // Runs last on purpose: it reads registerType and both managers set just above. Moved
            // earlier, LoadData would call methods on null managers and its catch would show the
            // load error dialog.
            InitializeForm();

            // Rounded buttons and theme colours go on after ConfigureDataGridView has run.
            ApplyCustomStyles();
        }

        /// <summary>
        /// Handlers are attached after the columns are rebuilt and before LoadData. This way the
        /// first binding already gets file-name formatting, and DataBindingComplete fires for it.
        /// </summary>
        private void InitializeForm()
        {
            // Set title based on register type
            lblTitle.Text = $"{(registerType == RegisterType.Dairy ? "Dairy" : "Dispatch")} Register";
            
            // Set register file path
            lblRegisterPath.Text = "Register Path: ";
            
            // Configure DataGridView
            ConfigureDataGridView();
            
            // Add event handlers for file link display
            dgvRegister.CellFormatting += DgvRegister_CellFormatting;
            // DataBindingComplete fires every time DataSource is replaced: on each LoadData, on
            // each search keystroke and in FilterByDairyNo. The handler therefore runs often.
            dgvRegister.DataBindingComplete += DgvRegister_DataBindingComplete;
            
            // Load data
            LoadData();
        }

        // Handle cell formatting to display only filename for file paths
        private void DgvRegister_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Only the displayed value is changed; the cell's Value keeps the full stored path.
            // For example, "C:\Registers\Incoming\notice.pdf" is drawn as "notice.pdf", while a
            // click still reads the full path from Value. The row and column checks skip header
            // cells, whose indexes are -1.
            try
            {
                // Check if this is the LocalFilePath column
                if (e.ColumnIndex >= 0 && dgvRegister.Columns[e.ColumnIndex].Name == "LocalFilePath" && e.RowIndex >= 0)
                {
                    // Get the full file path
                    string fullPath = dgvRegister.Rows[e.RowIndex].Cells[e.ColumnIndex].Value?.ToString();
                    
                    // Null or empty paths are left alone, so the cell falls back to the grid's
                    // normal display. Setting FormattingApplied tells the grid the value is final
                    // and needs no further conversion.
                    if (!string.IsNullOrEmpty(fullPath))
                    {
                        // Extract just the filename
                        string fileName = Path.GetFileName(fullPath);
                        
                        // Set the formatted value to just the filename
                        e.Value = fileName;
                        e.FormattingApplied = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // This event fires for every painted cell. Errors are only logged, and nothing is
                // shown to the user from here.
                Logger.Log("Error in DgvRegister_CellFormatting: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Acts only on a Dispatch grid that has the ReplyToDairyNo column. It re-asserts that
        /// column's visibility and binding, asks the grid to redraw it, and then writes one log
        /// line per row. Because this runs after every rebind, each search keystroke on the
        /// dispatch register produces a log line for every visible row.
        /// </summary>
        private void DgvRegister_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            try
            {
                // Check if this is the Dispatch register and the ReplyToDairyNo column exists
                if (registerType == RegisterType.Dispatch && dgvRegister.Columns.Contains("ReplyToDairyNo"))
                {
                    // Make sure the column is visible
                    dgvRegister.Columns["ReplyToDairyNo"].Visible = true;
                    
                    // Force refresh of this column
                    dgvRegister.Columns["ReplyToDairyNo"].DataPropertyName = "ReplyToDairyNo";
                    
                    // Invalidate the column to force redrawing
                    dgvRegister.InvalidateColumn(dgvRegister.Columns["ReplyToDairyNo"].Index);
                    
                    // Check if any rows have values
                    for (int i = 0; i < dgvRegister.Rows.Count; i++)
                    {
                        // Lookup by column name is safe here because
                        // Columns.Contains("ReplyToDairyNo") was checked before the loop. A null
                        // cell value becomes a null string through the ?. operator.
                        string value = dgvRegister.Rows[i].Cells["ReplyToDairyNo"].Value?.ToString();
                        Logger.Log($"Row {i} ReplyToDairyNo: {value}", Logger.LogLevel.Info);
                        
                        if (!string.IsNullOrEmpty(value))
                        {
                            // Found a non-empty value, log it
                            Logger.Log($"Found non-empty ReplyToDairyNo: {value}", Logger.LogLevel.Info);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failure here never blocks the binding that
                // has just finished.
                Logger.Log("Error in DgvRegister_DataBindingComplete: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Column Name values are what the handlers look up ("LocalFilePath", "ViewSummary",
        /// "TakeAction", "ReplyToDairyNo"), so renaming one breaks those lookups. Each
        /// DataPropertyName must match a property on DairyEntry or DispatchEntry, or that column
        /// stays blank.
        /// </summary>
        private void ConfigureDataGridView()
        {
            // Clear existing columns
            dgvRegister.Columns.Clear();
            // Without this, setting DataSource would add a column for every public property of the
            // entry type next to the hand-built ones. Clearing first also removes any columns set
            // up by the designer.
            dgvRegister.AutoGenerateColumns = false; // Disable auto-generation
            
            // Set basic properties
            dgvRegister.AllowUserToAddRows = false;
            dgvRegister.AllowUserToDeleteRows = false;
            // Cells cannot be edited in place; changes go through the entry forms. Link and button
            // cells still raise CellContentClick in a read-only grid, which is how the actions are
            // reached.
            dgvRegister.ReadOnly = true;
            // The right-click menu handlers read SelectedRows[0]. SelectedRows only holds rows
            // when whole rows are selected, so another selection mode would leave them reporting
            // "Please select a row first."
            dgvRegister.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvRegister.RowHeadersVisible = false;
            dgvRegister.BackgroundColor = Color.White;
            dgvRegister.BorderStyle = BorderStyle.None;
            dgvRegister.ColumnHeadersDefaultCellStyle.BackColor = Color.LightBlue;
            dgvRegister.ColumnHeadersDefaultCellStyle.ForeColor = Color.DarkBlue;
            dgvRegister.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            dgvRegister.DefaultCellStyle.Font = new Font("Segoe UI", 9F, FontStyle.Regular);
            dgvRegister.AlternatingRowsDefaultCellStyle.BackColor = Color.AliceBlue;
            
            // Define columns based on register type
            if (registerType == RegisterType.Dairy)
            {
                // Dairy register columns
                dgvRegister.Columns.Add(new DataGridViewTextBoxColumn() 
                { 
                    Name = "DairyNo", 
                    HeaderText = "Dairy No", 
                    DataPropertyName = "DairyNo",
                    Width = 120
                });
                
                // The format string applies only when the bound value is a DateTime, and renders
                // it as four-digit year, month and day separated by hyphens.
                dgvRegister.Columns.Add(new DataGridViewTextBoxColumn() 
                { 
                    Name = "DateReceived", 
                    HeaderText = "Date Received", 
                    DataPropertyName = "DateReceived",
                    Width = 100,
                    DefaultCellStyle = new DataGridViewCellStyle() { Format = "yyyy-MM-dd" }
                });
                
                dgvRegister.Columns.Add(new DataGridViewTextBoxColumn() 
                { 
                    Name = "ReceivedFrom", 
                    HeaderText = "Received From", 
                    DataPropertyName = "ReceivedFrom",
                    Width = 150 
                });
                
                dgvRegister.Columns.Add(new DataGridViewTextBoxColumn()
                {
                    Name = "Subject",
                    HeaderText = "Subject",
                    DataPropertyName = "Subject",
                    Width = 200
                });
                
                dgvRegister.Columns.Add(new DataGridViewTextBoxColumn() 
                { 
                    Name = "Category", 
                    HeaderText = "Category", 
                    DataPropertyName = "Category",
                    Width = 100
                });
                
                dgvRegister.Columns.Add(new DataGridViewTextBoxColumn()
                {
                    Name = "ActionRequired",
                    HeaderText = "Action Required",
                    DataPropertyName = "ActionRequired",
                    Width = 100
                });
                
                // NullValue makes a missing due date show "-" instead of an empty cell.
                dgvRegister.Columns.Add(new DataGridViewTextBoxColumn()
                {
                    Name = "DueDate",
                    HeaderText = "Due Date",
                    DataPropertyName = "DueDate",
                    Width = 100,
                    DefaultCellStyle = new DataGridViewCellStyle() { Format = "yyyy-MM-dd", NullValue = "-" }
                });

                dgvRegister.Columns.Add(new DataGridViewTextBoxColumn()
                {
                    Name = "ReplyStatus",
                    HeaderText = "Reply Status",
                    DataPropertyName = "ReplyStatus",
                    Width = 100
                });

                dgvRegister.Columns.Add(new DataGridViewTextBoxColumn()
                {
                    Name = "FiledStatus",
                    HeaderText = "Filed Status",
                    DataPropertyName = "FiledStatus",
                    Width = 100
                });

                // After this come the File link column (bound to the full path but shown as a file
                // name by DgvRegister_CellFormatting) and two button columns. The button columns
                // use UseColumnTextForButtonValue, so every row shows the same caption and the
                // click is identified only by column index.
                dgvRegister.Columns.Add(new DataGridViewTextBoxColumn()
                {
                    Name = "DispatchStatus",
                    HeaderText = "Dispatch Status",
                    DataPropertyName = "DispatchStatus",
                    Width = 100
                });
                
                // Add file link column
                dgvRegister.Columns.Add(new DataGridViewLinkColumn() 
                { 
                    Name = "LocalFilePath", 
                    HeaderText = "File", 
                    DataPropertyName = "LocalFilePath",
                    UseColumnTextForLinkValue = false,
                    Width = 150
                });

                // Add view summary button
                dgvRegister.Columns.Add(new DataGridViewButtonColumn() 
                { 
                    Name = "ViewSummary", 
                    HeaderText = "Summary", 
                    Text = "View", 
                    UseColumnTextForButtonValue = true,
                    Width = 80
                });
                
                // Add take action button
                dgvRegister.Columns.Add(new DataGridViewButtonColumn() 
                { 
                    Name = "TakeAction", 
                    HeaderText = "Take Action", 
                    Text = "Options", 
                    UseColumnTextForButtonValue = true,
                    Width = 100
                });

                // Add context menu for additional options
                ContextMenuStrip contextMenu = new ContextMenuStrip();
                // These right-click items use the (sender, EventArgs) overloads, which act on
                // SelectedRows[0]. That is the selected row, which the grid does not move to the
                // row under the pointer on right-click. Only the Dairy register gets this menu;
                // Dispatch rows have only the Options button menu.
                contextMenu.Items.Add("Mark Filed (No Reply)", null, MarkFiledNoReply_Click);
                contextMenu.Items.Add("Prepare Reply", null, PrepareReply_Click);
                contextMenu.Items.Add("Process Dispatch (Upload Existing Reply)", null, ProcessDispatch_Click);
                contextMenu.Items.Add("Reply", null, Reply_Click);
                // Attached to the whole grid, so it opens anywhere in the grid, including empty
                // space, and each handler has to check the selection itself.
                dgvRegister.ContextMenuStrip = contextMenu;
            }
            else
            {
                // Dispatch register columns
                dgvRegister.Columns.Add(new DataGridViewTextBoxColumn() 
                { 
                    Name = "DispatchNo", 
                    HeaderText = "Dispatch No", 
                    DataPropertyName = "DispatchNo",
                    Width = 120
                });
                
                // Same date rendering as DateReceived on the Dairy side. Non-DateTime values are
                // shown unformatted.
                dgvRegister.Columns.Add(new DataGridViewTextBoxColumn() 
                { 
                    Name = "DateSent", 
                    HeaderText = "Date Sent", 
                    DataPropertyName = "DateSent",
                    Width = 100,
                    DefaultCellStyle = new DataGridViewCellStyle() { Format = "yyyy-MM-dd" }
                });
                
                dgvRegister.Columns.Add(new DataGridViewTextBoxColumn() 
                { 
                    Name = "SentTo", 
                    HeaderText = "Sent To", 
                    DataPropertyName = "SentTo",
                    Width = 150 
                });
                
                dgvRegister.Columns.Add(new DataGridViewTextBoxColumn()
                {
                    Name = "Subject",
                    HeaderText = "Subject",
                    DataPropertyName = "Subject",
                    Width = 200
                });
                
                // Add reply to dairy no column
                dgvRegister.Columns.Add(new DataGridViewTextBoxColumn()
                {
                    Name = "ReplyToDairyNo",
                    HeaderText = "Reply To Dairy No",
                    DataPropertyName = "ReplyToDairyNo",
                    Width = 120
                });
                
                // Add file link column with better configuration
                DataGridViewLinkColumn fileColumn = new DataGridViewLinkColumn() 
                { 
                    Name = "LocalFilePath", 
                    HeaderText = "File", 
                    DataPropertyName = "LocalFilePath",
                    Width = 150,
                    UseColumnTextForLinkValue = false // This is important for clickable links
                };
                // UseColumnTextForLinkValue false makes each link show its own bound path,
                // shortened by the CellFormatting handler, instead of one shared caption. With
                // TrackVisitedState false, links keep the same colour after being clicked.
                dgvRegister.Columns.Add(fileColumn);
                // Set once the column is in the grid: Mono's setter fails on a column without one.
                fileColumn.TrackVisitedState = false;

                // Add view summary button
                dgvRegister.Columns.Add(new DataGridViewButtonColumn() 
                { 
                    Name = "ViewSummary", 
                    HeaderText = "Summary", 
                    Text = "View", 
                    UseColumnTextForButtonValue = true,
                    Width = 80
                });

                // Add take action button
                dgvRegister.Columns.Add(new DataGridViewButtonColumn() 
                { 
                    Name = "TakeAction", 
                    HeaderText = "Take Action", 
                    Text = "Options", 
                    UseColumnTextForButtonValue = true,
                    Width = 100
                });
            }
        }

        /// <summary>
        /// Rereads the whole register from the spreadsheet on every call and replaces both the
        /// master list and the DataSource. Any search text stays in txtSearch, but the grid shows
        /// every entry again until the text next changes.
        /// </summary>
        private void LoadData()
        {
            try
            {
                // Get status label from designer
                lblStatus.Text = "Loading data...";
                // Lets the status label repaint before the synchronous spreadsheet read holds the
                // UI thread. It also dispatches any other pending window messages at this point.
                Application.DoEvents(); // Allow UI to update
                
                // DataManager is asked for the path each time, so the label and the data always
                // come from the same path for this load.
                if (registerType == RegisterType.Dairy)
                {
                    // Get dairy register path
                    string dairyRegisterPath = dataManager.GetDairyRegisterPath();
                    
                    // Load dairy entries from Excel register
                    dairyEntries = excelManager.GetAllDairyEntries(dairyRegisterPath);
                    
                    // Set data source
                    dgvRegister.DataSource = new BindingList<DairyEntry>(dairyEntries);
                    
                    // Update register path label
                    lblRegisterPath.Text = $"Register Path: {dairyRegisterPath}";
                }
                else
                {
                    // Get dispatch register path
                    string dispatchRegisterPath = dataManager.GetDispatchRegisterPath();
                    
                    // Load dispatch entries from Excel register
                    dispatchEntries = excelManager.GetAllDispatchEntries(dispatchRegisterPath);
                    
                    // Debug logging for ReplyToDairyNo values
                    foreach (var entry in dispatchEntries)
                    {
                        // Writes one log line per dispatch entry on every load, with the value
                        // quoted so that empty and whitespace values are distinguishable in the
                        // log.
                        Logger.Log($"Dispatch entry {entry.DispatchNo} ReplyToDairyNo: '{entry.ReplyToDairyNo}'", Logger.LogLevel.Info);
                    }
                    
                    // Set data source
                    dgvRegister.DataSource = new BindingList<DispatchEntry>(dispatchEntries);
                    
                    // Update register path label
                    lblRegisterPath.Text = $"Register Path: {dispatchRegisterPath}";
                }
                
                // Update status
                lblStatus.Text = $"Loaded {dgvRegister.Rows.Count} entries";
            }
            catch (Exception ex)
            {
                // The entry list and DataSource are only assigned after a successful read. On
                // failure, the previous list and grid contents stay as they were, and only the
                // status text changes.
                MessageBox.Show($"Error loading data: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in LoadData: " + ex.Message, Logger.LogLevel.Error);
                lblStatus.Text = "Error loading data";
            }
        }

        /// <summary>
        /// Header clicks have RowIndex -1 and are ignored. Any link column is treated as the file
        /// column, and this test is made by column type before the two button columns are checked
        /// by name.
        /// </summary>
        private void dgvRegister_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.RowIndex >= 0)
                {
                    // Check if clicked on the file link column
                    if (dgvRegister.Columns[e.ColumnIndex] is DataGridViewLinkColumn)
                    {
                        // Reads Value, not FormattedValue, so OpenFile receives the full stored
                        // path even though the cell shows only the file name.
                        string filePath = dgvRegister.Rows[e.RowIndex].Cells[e.ColumnIndex].Value?.ToString();
                        OpenFile(filePath, e.RowIndex);
                    }
                    // Check if clicked on the ViewSummary button
                    else if (dgvRegister.Columns.Contains("ViewSummary") && e.ColumnIndex == dgvRegister.Columns["ViewSummary"].Index)
                    {
                        string summary = "";
                        
                        // DataBoundItem is the entry object in the current BindingList, so this
                        // works the same on a search-filtered view as on the full list.
                        if (registerType == RegisterType.Dairy)
                        {
                            summary = (dgvRegister.Rows[e.RowIndex].DataBoundItem as DairyEntry)?.Summary;
                        }
                        else
                        {
                            summary = (dgvRegister.Rows[e.RowIndex].DataBoundItem as DispatchEntry)?.Summary;
                        }
                        
                        if (!string.IsNullOrEmpty(summary))
                        {
                            MessageBox.Show(summary, "Summary", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            MessageBox.Show("No summary available for this entry.", "Summary", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                    // Check if clicked on the TakeAction button
                    else if (dgvRegister.Columns.Contains("TakeAction") && e.ColumnIndex == dgvRegister.Columns["TakeAction"].Index)
                    {
                        // A new menu is built on each click. Each lambda captures the clicked
                        // row's entry, so these actions apply to that row whatever is selected,
                        // unlike the right-click menu.
                        if (registerType == RegisterType.Dairy)
                        {
                            DairyEntry entry = dgvRegister.Rows[e.RowIndex].DataBoundItem as DairyEntry;
                            if (entry != null)
                            {
                                // Create context menu for this entry
                                ContextMenuStrip contextMenu = new ContextMenuStrip();
                                
                                ToolStripMenuItem replyItem = new ToolStripMenuItem("Reply");
                                // Reply_Click opens LetterGenerationForm with true as its last
                                // argument, while PrepareReply_Click passes false. The two paths
                                // differ only in that flag and in how the entry is found.
                                replyItem.Click += (s, args) => Reply_Click(entry);
                                contextMenu.Items.Add(replyItem);
                                
                                ToolStripMenuItem dispatchItem = new ToolStripMenuItem("Dispatch");
                                dispatchItem.Click += (s, args) => Dispatch_Click(entry);
                                contextMenu.Items.Add(dispatchItem);
                                
                                ToolStripMenuItem editItem = new ToolStripMenuItem("Edit");
                                editItem.Click += (s, args) => Edit_Click(entry);
                                contextMenu.Items.Add(editItem);
                                
                                ToolStripMenuItem deleteItem = new ToolStripMenuItem("Delete");
                                deleteItem.Click += (s, args) => Delete_Click(entry);
                                contextMenu.Items.Add(deleteItem);
                                
                                // Runs the same method as the right-click "Mark Filed (No Reply)"
                                // item, including its confirmation prompt.
                                ToolStripMenuItem markFiledItem = new ToolStripMenuItem("Mark as Filed");
                                markFiledItem.Click += (s, args) => MarkFiledNoReply_Click(entry);
                                contextMenu.Items.Add(markFiledItem);
                                
                                // Cursor.Position is in screen coordinates, which is what this
                                // ContextMenuStrip.Show overload expects, so the menu opens at the
                                // pointer. Once closed, the menu is disposed after its click has run.
                                contextMenu.Closed += (s, args) => BeginInvoke(new Action(contextMenu.Dispose));
                                contextMenu.Show(Cursor.Position);
                            }
                        }
                        else
                        {
                            DispatchEntry entry = dgvRegister.Rows[e.RowIndex].DataBoundItem as DispatchEntry;
                            if (entry != null)
                            {
                                // Create context menu for this entry
                                ContextMenuStrip contextMenu = new ContextMenuStrip();
                                
                                // "View Related Dairy" is offered only when the dispatch row names
                                // a dairy number to look up.
                                if (!string.IsNullOrEmpty(entry.ReplyToDairyNo))
                                {
                                    ToolStripMenuItem viewRelatedItem = new ToolStripMenuItem("View Related Dairy");
                                    viewRelatedItem.Click += (s, args) => ViewRelatedDairy_Click(entry);
                                    contextMenu.Items.Add(viewRelatedItem);
                                }
                                
                                ToolStripMenuItem editItem = new ToolStripMenuItem("Edit");
                                editItem.Click += (s, args) => Edit_Dispatch_Click(entry);
                                contextMenu.Items.Add(editItem);
                                
                                ToolStripMenuItem deleteItem = new ToolStripMenuItem("Delete");
                                deleteItem.Click += (s, args) => Delete_Dispatch_Click(entry);
                                contextMenu.Items.Add(deleteItem);
                                
                                contextMenu.Closed += (s, args) => BeginInvoke(new Action(contextMenu.Dispose));
                                contextMenu.Show(Cursor.Position);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers errors raised while reading the row or building the menus. Exceptions
                // from menu actions happen later, when an item is clicked, and are handled by
                // those methods' own try/catch.
                MessageBox.Show($"Error opening file: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in dgvRegister_CellContentClick: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// The event-handler overload only turns the current selection into a DairyEntry and then
        /// hands off. The as cast yields null if the grid is bound to dispatch rows, which gives
        /// the "Invalid selection." path.
        /// </summary>
        private void MarkFiledNoReply_Click(object sender, EventArgs e)
        {
            try
            {
                // Check if we have a selected row
                if (dgvRegister.SelectedRows.Count == 0)
                {
                    MessageBox.Show("Please select a row first.", "No Selection", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                
                // Get selected dairy entry
                DairyEntry entry = dgvRegister.SelectedRows[0].DataBoundItem as DairyEntry;
                if (entry == null)
                {
                    MessageBox.Show("Invalid selection.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                MarkFiledNoReply_Click(entry);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error marking entry as filed: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in MarkFiledNoReply_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }
        
        /// <summary>
        /// Nothing is written unless the user answers Yes. The update is keyed by DairyNo against
        /// the current register path. The grid is reloaded before the success message, so the
        /// changed status is already visible behind that message.
        /// </summary>
        private void MarkFiledNoReply_Click(DairyEntry entry)
        {
            try
            {
                // Confirm action
                if (MessageBox.Show(
                    $"Are you sure you want to mark Dairy entry {entry.DairyNo} as 'Filed No Reply'?",
                    "Confirm Action",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Update the entry with Filed No Reply status
                    excelManager.UpdateDairyEntryToFiled(dataManager.GetDairyRegisterPath(), entry.DairyNo);
                    
                    // Refresh data
                    LoadData();
                    
                    // Show confirmation
                    MessageBox.Show(
                        "Entry has been marked as 'Filed No Reply'.",
                        "Success",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error marking entry as filed: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in MarkFiledNoReply_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }
        
        /// <summary>
        /// Validates the selection first, then checks that an API key setting exists before opening
        /// LetterGenerationForm. Any exit through a return leaves the grid untouched.
        /// </summary>
        private void PrepareReply_Click(object sender, EventArgs e)
        {
            try
            {
                // Check if we have a selected row
                if (dgvRegister.SelectedRows.Count == 0)
                {
                    MessageBox.Show("Please select a row first.", "No Selection", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                
                // Get selected dairy entry
                DairyEntry entry = dgvRegister.SelectedRows[0].DataBoundItem as DairyEntry;
                if (entry == null)
                {
                    MessageBox.Show("Invalid selection.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Get API key
                string apiKey = Settings.Default.ApiKey;
                if (string.IsNullOrEmpty(apiKey))
                {
                    MessageBox.Show("Please set your API key in Settings first.", "API Key Required", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                
                // Decrypt the API key
                apiKey = SecurityHelper.DecryptString(apiKey);
                
                // Show letter generation form
                using (LetterGenerationForm letterForm = new LetterGenerationForm(dataManager, excelManager, apiKey, entry, false))
                {
                    // ShowDialog(this) blocks until the letter form closes. The reload then runs
                    // whatever the dialog result, before the using block disposes the form.
                    letterForm.ShowDialog(this);
                    
                    // Refresh data
                    LoadData();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error preparing reply: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in PrepareReply_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Opens DispatchEntryForm for the selected dairy entry. Unlike Dispatch_Click, it reloads
        /// whatever the dialog result and shows no success message.
        /// </summary>
        private void ProcessDispatch_Click(object sender, EventArgs e)
        {
            try
            {
                // Check if we have a selected row
                if (dgvRegister.SelectedRows.Count == 0)
                {
                    MessageBox.Show("Please select a row first.", "No Selection", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                
                // Get selected dairy entry
                DairyEntry entry = dgvRegister.SelectedRows[0].DataBoundItem as DairyEntry;
                if (entry == null)
                {
                    MessageBox.Show("Invalid selection.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                
                // Show dispatch entry form
                using (DispatchEntryForm dispatchForm = new DispatchEntryForm(dataManager, excelManager, entry))
                {
                    dispatchForm.ShowDialog(this);
                    
                    // Refresh data
                    LoadData();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error processing dispatch: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in ProcessDispatch_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// A full reread through LoadData, which also clears any search-filtered view from the
        /// grid.
        /// </summary>
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            // Refresh data
            LoadData();
        }

        /// <summary>
        /// Returns the original path when it is null or empty, when the file still exists, when
        /// nothing is found, or when any exception occurs. Otherwise it returns the path found in
        /// this register's own folder, after writing that path to the first entry that matches. The
        /// entry is matched first by exact stored path, then by file name alone. An exception while
        /// updating, for example from a null master list, drops to the catch and returns the
        /// original path even though a file was found.
        /// </summary>
        private string TryFixFilePath(string originalPath)
        {
            try
            {
                Logger.Log($"Attempting to fix file path: {originalPath}", Logger.LogLevel.Info);
                
                if (string.IsNullOrEmpty(originalPath))
                {
                    Logger.Log("Original path is null or empty", Logger.LogLevel.Warning);
                    return originalPath;
                }
                
                // First check if file exists at original path
                if (File.Exists(originalPath))
                {
                    Logger.Log($"File exists at original path: {originalPath}", Logger.LogLevel.Info);
                    return originalPath;
                }
                
                // Extract just the filename from the path
                string fileName = Path.GetFileName(originalPath);
                Logger.Log($"Extracted filename: {fileName}", Logger.LogLevel.Info);
                // Stays empty when FindFileInFolder finds nothing, because that method returns
                // string.Empty rather than null in every failure case.
                string fixedPath = "";

                // Look in appropriate folder based on register type
                string folder = "";
                if (registerType == RegisterType.Dairy)
                {
                    folder = dataManager.GetDairyFolderPath();
                    Logger.Log($"Searching in Dairy folder: {folder}", Logger.LogLevel.Info);
                    fixedPath = FindFileInFolder(folder, fileName);
                }
                else
                {
                    folder = dataManager.GetDispatchFolderPath();
                    Logger.Log($"Searching in Dispatch folder: {folder}", Logger.LogLevel.Info);
                    fixedPath = FindFileInFolder(folder, fileName);
                }

                // If found, update the register and return the new path
                if (!string.IsNullOrEmpty(fixedPath) && File.Exists(fixedPath))
                {
                    if (registerType == RegisterType.Dairy)
                    {
                        // Find the entry - try multiple methods
                        DairyEntry entry = null;
                        
                        // Method 1: Try exact match with LocalFilePath
                        foreach (var dairyEntry in dairyEntries)
                        {
                            // == on strings is an ordinal, case-sensitive comparison, so a stored
                            // path differing only in letter case falls through to the file-name
                            // match below.
                            if (dairyEntry.LocalFilePath == originalPath)
                            {
                                entry = dairyEntry;
                                break;
                            }
                        }
                        
                        // Method 2: If no match, try filename match
                        if (entry == null)
                        {
                            // With several entries sharing one file name, only the first in
                            // register order is updated.
                            string targetFileName = Path.GetFileName(originalPath);
                            foreach (var dairyEntry in dairyEntries)
                            {
                                if (dairyEntry.LocalFilePath != null && 
                                    Path.GetFileName(dairyEntry.LocalFilePath) == targetFileName)
                                {
                                    entry = dairyEntry;
                                    break;
                                }
                            }
                        }
                        
                        // The spreadsheet is written before the in-memory entry. If the write
                        // throws, the bound entry keeps its old path and the catch returns the
                        // original path.
                        if (entry != null)
                        {
                            // Update the Excel file directly
                            excelManager.UpdateDairyEntryFilePath(dataManager.GetDairyRegisterPath(), entry.DairyNo, fixedPath);
                            entry.LocalFilePath = fixedPath;
                            Logger.Log($"Fixed file path for Dairy entry {entry.DairyNo}: {originalPath} -> {fixedPath}", Logger.LogLevel.Info);
                        }
                    }
                    else
                    {
                        // Find the entry - try multiple methods
                        DispatchEntry entry = null;
                        
                        // Method 1: Try exact match with LocalFilePath
                        foreach (var dispatchEntry in dispatchEntries)
                        {
                            if (dispatchEntry.LocalFilePath == originalPath)
                            {
                                entry = dispatchEntry;
                                break;
                            }
                        }
                        
                        // Method 2: If no match, try filename match
                        if (entry == null)
                        {
                            string targetFileName = Path.GetFileName(originalPath);
                            foreach (var dispatchEntry in dispatchEntries)
                            {
                                if (dispatchEntry.LocalFilePath != null && 
                                    Path.GetFileName(dispatchEntry.LocalFilePath) == targetFileName)
                                {
                                    entry = dispatchEntry;
                                    break;
                                }
                            }
                        }
                        
                        if (entry != null)
                        {
                            // Update the Excel file directly
                            excelManager.UpdateDispatchEntryFilePath(dataManager.GetDispatchRegisterPath(), entry.DispatchNo, fixedPath);
                            entry.LocalFilePath = fixedPath;
                            Logger.Log($"Fixed file path for Dispatch entry {entry.DispatchNo}: {originalPath} -> {fixedPath}", Logger.LogLevel.Info);
                        }
                    }
                    
                    // Returned even when no entry matched, so the caller can still open the found
                    // file without any row having been updated.
                    return fixedPath;
                }
                
                return originalPath;
            }
            catch (Exception ex)
            {
                Logger.Log("Error in TryFixFilePath: " + ex.Message, Logger.LogLevel.Error);
                return originalPath;
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The local string shadows the registerType field within this block. PrintForm receives
        /// the register as the text "Dairy" or "Dispatch" rather than as the enum.
        /// </summary>
        private void btnPrint_Click(object sender, EventArgs e)
        {
            try
            {
                // Get the register type to print
                string registerType = this.registerType == RegisterType.Dairy ? "Dairy" : "Dispatch";
                
                // Open the print form
                using (PrintForm printForm = new PrintForm(dataManager, excelManager, registerType))
                {
                    // Shown modally without an owner argument, so it is not parented to this form
                    // the way the other dialogs are.
                    printForm.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error opening print form: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in btnPrint_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Swaps the plain buttons for RoundedButton instances and applies ThemeManager fonts and
        /// colours. Controls.Find with true searches nested panels too, so controls are found
        /// wherever the layout puts them.
        /// </summary>
        private void ApplyCustomStyles()
        {
            try
            {
                // Add button styling
                ReplaceWithRoundedButton(btnClose, ButtonType.Secondary);
                ReplaceWithRoundedButton(btnRefresh, ButtonType.Primary);
                // The search-button block runs only when a control with that name exists and is a
                // Button; otherwise it is skipped without error.
                if (this.Controls.Find("btnSearch", true).Length > 0)
                {
                    if (this.Controls.Find("btnSearch", true)[0] is Button searchButton)
                    {
                        ReplaceWithRoundedButton(searchButton, ButtonType.Primary);
                    }
                }
                
                // Style title label
                if (lblTitle != null)
                {
                    lblTitle.Font = ThemeManager.HeaderFont;
                    lblTitle.ForeColor = ThemeManager.PrimaryColor;
                }
                
                // Style register path label
                if (lblRegisterPath != null)
                {
                    lblRegisterPath.ForeColor = ThemeManager.AccentColor;
                    // Builds a new Font from the current one with Italic as its only style, so any
                    // bold or other style on the label is replaced, not added to.
                    lblRegisterPath.Font = new Font(lblRegisterPath.Font, FontStyle.Italic);
                }
                
                // Style search box
                if (txtSearch != null)
                {
                    txtSearch.BorderStyle = BorderStyle.FixedSingle;
                    txtSearch.BackColor = Color.White;
                }
                
                // Apply DataGridView styling
                if (dgvRegister != null)
                {
                    // Runs after ConfigureDataGridView has already set header and row colours, so
                    // whatever ThemeManager sets here takes precedence.
                    ThemeManager.ApplyDataGridViewStyle(dgvRegister);
                }
                
                // Style status label
                if (this.Controls.Find("lblStatus", true).Length > 0)
                {
                    // Found by name rather than through the lblStatus field, and only restyled if
                    // the match really is a Label.
                    Label statusLabel = this.Controls.Find("lblStatus", true)[0] as Label;
                    if (statusLabel != null)
                    {
                        statusLabel.ForeColor = ThemeManager.PrimaryColor;
                        statusLabel.Font = new Font(statusLabel.Font, FontStyle.Bold);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Error applying custom styles: " + ex.Message, Logger.LogLevel.Error);
            }
        }
        
        // Helper method to replace a standard button with a rounded button
        private void ReplaceWithRoundedButton(Button oldButton, ButtonType buttonType)
        {
            // Copies layout, identity and click handlers onto a new RoundedButton, then removes
            // the old button from its parent. Controls.Add appends the new button at the end of
            // the parent's collection, so its z-order and docking order can differ from the old
            // one's.
            try
            {
                // Both null guards return silently. A button that is not yet placed in a parent is
                // left unchanged.
                if (oldButton == null) return;
                
                Control parent = oldButton.Parent;
                if (parent == null) return;
                
                RoundedButton newButton = new RoundedButton
                {
                    Name = oldButton.Name,
                    Text = oldButton.Text,
                    Size = oldButton.Size,
                    Location = oldButton.Location,
                    Anchor = oldButton.Anchor,
                    Dock = oldButton.Dock,
                    TabIndex = oldButton.TabIndex,
                    Tag = oldButton.Tag,
                    ButtonType = buttonType,
                    BorderRadius = 8
                };
                
                // Copy event handlers
                foreach (Delegate d in ControlExtensions.GetEventHandlers(oldButton, "Click"))
                {
                    // Each handler is cast to EventHandler. A handler of another delegate type
                    // throws InvalidCastException here, before the old button is removed, so the
                    // catch leaves the original button in place.
                    newButton.Click += (EventHandler)d;
                }
                
                // Removal comes after every property and handler has been copied, so a failure
                // earlier in this method never leaves the parent without a button.
                parent.Controls.Remove(oldButton);
                parent.Controls.Add(newButton);
            }
            catch (Exception ex)
            {
                Logger.Log("Error replacing button: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Same selection checks as the other right-click handlers, then it hands off to the entry
        /// overload that the Options menu uses directly.
        /// </summary>
        private void Reply_Click(object sender, EventArgs e)
        {
            try
            {
                // This is a context menu item event handler for the DataGridView
                if (dgvRegister.SelectedRows.Count == 0)
                {
                    MessageBox.Show("Please select a row first.", "No Selection", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                
                // Get selected entry
                DairyEntry entry = dgvRegister.SelectedRows[0].DataBoundItem as DairyEntry;
                
                if (entry == null)
                {
                    MessageBox.Show("Invalid selection.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                
                // Call the existing implementation with the entry
                Reply_Click(entry);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error processing reply: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in Reply_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Same key check as PrepareReply_Click, but it opens LetterGenerationForm with true as the
        /// last argument. The grid reloads after the dialog closes, whatever its result.
        /// </summary>
        private void Reply_Click(DairyEntry entry)
        {
            try
            {
                // Get API key
                string apiKey = Settings.Default.ApiKey;
                if (string.IsNullOrEmpty(apiKey))
                {
                    MessageBox.Show("Please set your API key in Settings first.", "API Key Required", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                
                // Decrypt the API key
                apiKey = SecurityHelper.DecryptString(apiKey);
                
                // Show letter generation form
                using (LetterGenerationForm letterForm = new LetterGenerationForm(dataManager, excelManager, apiKey, entry, true))
                {
                    letterForm.ShowDialog(this);
                    
                    // Refresh data
                    LoadData();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error processing reply: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in Reply_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Reloads and shows the success message only when DispatchEntryForm closes with
        /// DialogResult.OK. Cancelling leaves the grid as it was.
        /// </summary>
        private void Dispatch_Click(DairyEntry entry)
        {
            try
            {
                // Show dispatch entry form
                using (DispatchEntryForm dispatchForm = new DispatchEntryForm(dataManager, excelManager, entry))
                {
                    if (dispatchForm.ShowDialog(this) == DialogResult.OK)
                    {
                        // Refresh the data grid to show updated status
                        LoadData();
                        
                        MessageBox.Show("Dispatch entry created successfully.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error creating dispatch: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in Dispatch_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// DairyEntryForm receives the existing entry. The title is set after construction but
        /// before ShowDialog, so it overrides whatever title the form sets for itself.
        /// </summary>
        private void Edit_Click(DairyEntry entry)
        {
            try
            {
                // Show dairy entry form in edit mode
                using (DairyEntryForm editForm = new DairyEntryForm(dataManager, excelManager, entry))
                {
                    // Customize the title to indicate edit mode with specific entry
                    editForm.Text = $"DAFTAR AI - Edit Dairy Entry {entry.DairyNo}";
                    
                    // Only OK triggers a reload. The entry used in the message is the pre-reload
                    // object, which LoadData has already replaced in the grid's list.
                    if (editForm.ShowDialog(this) == DialogResult.OK)
                    {
                        // Refresh data
                        LoadData();
                        
                        // Show confirmation message
                        MessageBox.Show($"Dairy entry {entry.DairyNo} has been updated successfully.", 
                            "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error editing entry: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in Edit_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Deletion is keyed by DairyNo against the current register path and runs only on Yes. The
        /// reload follows immediately, so the row is gone before the success message appears.
        /// </summary>
        private void Delete_Click(DairyEntry entry)
        {
            try
            {
                // Confirm deletion
                if (MessageBox.Show(
                    $"Are you sure you want to delete Dairy entry {entry.DairyNo}? This action cannot be undone.",
                    "Confirm Deletion",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    // Delete from Excel register
                    excelManager.DeleteDairyEntry(dataManager.GetDairyRegisterPath(), entry.DairyNo);
                    
                    // Refresh data
                    LoadData();
                    
                    // Show confirmation
                    MessageBox.Show(
                        "Entry has been deleted.",
                        "Success",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error deleting entry: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in Delete_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Shares DispatchEntryForm with the dairy dispatch flow, but is built from a
        /// DispatchEntry. The title change marks it as editing that entry number.
        /// </summary>
        private void Edit_Dispatch_Click(DispatchEntry entry)
        {
            try
            {
                // Show dispatch entry form in edit mode
                using (DispatchEntryForm editForm = new DispatchEntryForm(dataManager, excelManager, entry))
                {
                    // Customize the title to indicate edit mode with specific entry
                    editForm.Text = $"DAFTAR AI - Edit Dispatch Entry {entry.DispatchNo}";
                    
                    if (editForm.ShowDialog(this) == DialogResult.OK)
                    {
                        // Refresh data
                        LoadData();
                        
                        // Show confirmation message
                        MessageBox.Show($"Dispatch entry {entry.DispatchNo} has been updated successfully.", 
                            "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error editing entry: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in Edit_Dispatch_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Same confirm, delete, reload order as the dairy version, keyed by DispatchNo against the
        /// dispatch register path.
        /// </summary>
        private void Delete_Dispatch_Click(DispatchEntry entry)
        {
            try
            {
                // Confirm deletion
                if (MessageBox.Show(
                    $"Are you sure you want to delete Dispatch entry {entry.DispatchNo}? This action cannot be undone.",
                    "Confirm Deletion",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    // Delete from Excel register
                    excelManager.DeleteDispatchEntry(dataManager.GetDispatchRegisterPath(), entry.DispatchNo);
                    
                    // Refresh data
                    LoadData();
                    
                    // Show confirmation
                    MessageBox.Show(
                        "Entry has been deleted.",
                        "Success",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error deleting entry: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in Delete_Dispatch_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Tries, in order, and returns the first hit: the bare file name resolved against the
        /// current directory, then folderPath plus the file name, then any file whose name contains
        /// the name with its prefix stripped, then any file with the same extension. It returns
        /// string.Empty, never null, when the folder is missing, when nothing matches, or on an
        /// exception.
        /// </summary>
        private string FindFileInFolder(string folderPath, string fileName)
        {
            try
            {
                Logger.Log($"Searching for file: {fileName} in folder: {folderPath}", Logger.LogLevel.Info);
                
                // Check if file exists at original path
                if (File.Exists(fileName))
                {
                    Logger.Log($"File exists at original path: {fileName}", Logger.LogLevel.Info);
                    return fileName;
                }
                
                // Check if file exists in the folder
                string potentialPath = Path.Combine(folderPath, fileName);
                if (File.Exists(potentialPath))
                {
                    Logger.Log($"Found exact match: {potentialPath}", Logger.LogLevel.Info);
                    return potentialPath;
                }

                // Try to find by filename only
                if (!Directory.Exists(folderPath))
                {
                    Logger.Log($"Folder does not exist: {folderPath}", Logger.LogLevel.Warning);
                    return string.Empty;
                }
                
                // Without a SearchOption, GetFiles lists only the folder's top level, so files in
                // subfolders are never candidates.
                string[] files = Directory.GetFiles(folderPath);
                Logger.Log($"Found {files.Length} files in folder", Logger.LogLevel.Info);
                
                // Strip any prefix from the filename (like "20250402_43_")
                string cleanFileName = fileName;
                // Drops everything up to the second underscore. For "A1_07_notice.pdf", the first
                // '_' is at 2 and the second at 5, which is below 15, so the name becomes
                // "notice.pdf". "my_file.pdf" has no second underscore (IndexOf gives -1) and
                // "a_b_" ends at it (3 is not below 3), so both stay unchanged.
                if (fileName.Contains("_"))
                {
                    int firstUnderscore = fileName.IndexOf('_');
                    int secondUnderscore = fileName.IndexOf('_', firstUnderscore + 1);
                    if (secondUnderscore > 0 && secondUnderscore < fileName.Length - 1)
                    {
                        cleanFileName = fileName.Substring(secondUnderscore + 1);
                        Logger.Log($"Cleaned filename: {cleanFileName}", Logger.LogLevel.Info);
                    }
                }
                
                // Look for partial matches first
                foreach (string file in files)
                {
                    // String.Contains is ordinal and case-sensitive, and the first listed file
                    // that matches wins, so "NOTICE.pdf" does not match "notice.pdf" at this step.
                    if (Path.GetFileName(file).Contains(cleanFileName))
                    {
                        Logger.Log($"Found matching file: {file}", Logger.LogLevel.Info);
                        return file;
                    }
                }
                
                // Look for any file with similar extension as fallback
                string extension = Path.GetExtension(fileName);
                if (!string.IsNullOrEmpty(extension))
                {
                    Logger.Log($"Trying to match by extension: {extension}", Logger.LogLevel.Info);
                    // This match is on extension alone, so any file of that type in the folder
                    // qualifies. Which one is returned depends only on the order GetFiles lists
                    // them in.
                    string[] filesWithExtension = Directory.GetFiles(folderPath, "*" + extension);
                    if (filesWithExtension.Length > 0)
                    {
                        Logger.Log($"Found file with matching extension: {filesWithExtension[0]}", Logger.LogLevel.Info);
                        return filesWithExtension[0];
                    }
                }
                
                Logger.Log($"No matching file found for {fileName} in {folderPath}", Logger.LogLevel.Warning);
                return string.Empty;
            }
            catch (Exception ex)
            {
                Logger.Log("Error in FindFileInFolder: " + ex.Message, Logger.LogLevel.Error);
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns true only when a file was handed to Process.Start without error. An empty path
        /// on a dispatch row falls back to its linked dairy entry's file. A missing file triggers a
        /// search of both folders, and a found file is opened and, when rowIndex is at least 0,
        /// written back to that row and to the spreadsheet.
        /// </summary>
        private bool OpenFile(string filePath, int rowIndex)
        {
            try
            {
                Logger.Log($"Attempting to open file: {filePath}", Logger.LogLevel.Info);
                
                // If no file path is provided, try to find related files
                if (string.IsNullOrEmpty(filePath))
                {
                    // For dispatch entries, check if this is linked to a dairy entry
                    if (registerType == RegisterType.Dispatch)
                    {
                        // Get the selected dispatch entry
                        var entry = dgvRegister.Rows[rowIndex].DataBoundItem as DispatchEntry;
                        // The recursive call passes -1 so that the dairy file's path, if it has to
                        // be searched for, is never written onto this dispatch row.
                        if (entry != null && !string.IsNullOrEmpty(entry.ReplyToDairyNo))
                        {
                            // Find the original dairy entry
                            string dairyPath = dataManager.GetDairyRegisterPath();
                            // Reads the entire dairy register from disk for this one lookup.
                            // DairyNo is compared exactly and the first match is used.
                            DairyEntry originalDairy = excelManager.GetAllDairyEntries(dairyPath)
                                .FirstOrDefault(d => d.DairyNo == entry.ReplyToDairyNo);
                                
                            if (originalDairy != null && !string.IsNullOrEmpty(originalDairy.LocalFilePath))
                            {
                                Logger.Log($"Using related dairy file path: {originalDairy.LocalFilePath}", Logger.LogLevel.Info);
                                return OpenFile(originalDairy.LocalFilePath, -1);
                            }
                        }
                    }
                    
                    MessageBox.Show("No file path specified for this entry.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                
                // Check if the file exists
                if (File.Exists(filePath))
                {
                    try
                    {
                        // Open the file with the default application
                        Logger.Log($"Opening file: {filePath}", Logger.LogLevel.Info);
                        // On .NET Framework, Process.Start(string) uses the shell, so the file
                        // opens in whatever application Windows associates with its extension.
                        System.Diagnostics.Process.Start(filePath);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Logger.Log($"Error opening file: {ex.Message}", Logger.LogLevel.Error);
                        MessageBox.Show($"Error opening file: {ex.Message}\n\nFile path: {filePath}\n\nPlease check if you have an application associated with this file type.", 
                            "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
                
                // File doesn't exist - try to find it elsewhere
                Logger.Log($"File not found at: {filePath}", Logger.LogLevel.Info);
                
                // Both folders are searched whatever the register type, so a dispatch row can be
                // matched to a file in the dairy folder and the other way round.
                string dairyFolder = dataManager.GetDairyFolderPath();
                string dispatchFolder = dataManager.GetDispatchFolderPath();
                
                // Try alternate locations
                List<string> searchPaths = new List<string>();
                // Used only for the not-found message. It lists folder-plus-name candidates,
                // although the search below scans every file in both folders.
                List<string> attemptedPaths = new List<string>();
                
                attemptedPaths.Add(filePath);
                
                // Dairy files are added before dispatch files, so for equally good matches a
                // dairy-folder file is picked first.
                if (Directory.Exists(dairyFolder))
                {
                    searchPaths.AddRange(Directory.GetFiles(dairyFolder));
                    attemptedPaths.Add(Path.Combine(dairyFolder, Path.GetFileName(filePath)));
                }
                
                if (Directory.Exists(dispatchFolder))
                {
                    searchPaths.AddRange(Directory.GetFiles(dispatchFolder));
                    attemptedPaths.Add(Path.Combine(dispatchFolder, Path.GetFileName(filePath)));
                }
                
                // Try to find by filename only
                string fileName = Path.GetFileName(filePath);
                string fileNameWithoutExt = Path.GetFileNameWithoutExtension(filePath);
                string extension = Path.GetExtension(filePath);
                
                Logger.Log($"Searching for file: {fileName} (without ext: {fileNameWithoutExt}, ext: {extension})", Logger.LogLevel.Info);
                
                // The first pass needs the whole file name to match, ignoring letter case.
                string foundFile = searchPaths.FirstOrDefault(f => Path.GetFileName(f).Equals(fileName, StringComparison.OrdinalIgnoreCase));
                
                // If not exact match, try partial match
                if (string.IsNullOrEmpty(foundFile))
                {
                    // The second pass is case-sensitive and takes the name as SaveDairyFile and
                    // SaveDispatchFile write it: for a missing "notice.pdf",
                    // "20240105_101500_notice.pdf" or "20240105_101500_notice_1.pdf" matches, but
                    // not "A17_notice.pdf" or "notice_old.docx".
                    foundFile = searchPaths.FirstOrDefault(f => Regex.IsMatch(Path.GetFileName(f),
                        @"^\d{8}_\d{6}_" + Regex.Escape(fileNameWithoutExt) + @"(_\d+)?" + Regex.Escape(extension) + "$"));
                }
                
                // As a last resort, try matching by extension
                if (string.IsNullOrEmpty(foundFile) && !string.IsNullOrEmpty(extension))
                {
                    // Last pass: any file with the same extension, compared without regard to
                    // case. Its name may be unrelated, so it is used only if the user agrees.
                    foundFile = searchPaths.FirstOrDefault(f => 
                        Path.GetExtension(f).Equals(extension, StringComparison.OrdinalIgnoreCase));
                    if (foundFile != null && MessageBox.Show($"{fileName} was not found. Open {foundFile} instead and keep it as this entry's file?",
                        "File Not Found", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        foundFile = null;
                    }
                }
                
                if (!string.IsNullOrEmpty(foundFile) && File.Exists(foundFile))
                {
                    // Found a file with matching name or extension
                    try
                    {
                        Logger.Log($"Found similar file: {foundFile}", Logger.LogLevel.Info);
                        // The file is opened before any write-back. If Process.Start throws,
                        // neither the row nor the spreadsheet is changed.
                        System.Diagnostics.Process.Start(foundFile);
                        
                        // Update registry with correct path
                        if (rowIndex >= 0)
                        {
                            if (registerType == RegisterType.Dairy)
                            {
                                DairyEntry entry = dgvRegister.Rows[rowIndex].DataBoundItem as DairyEntry;
                                if (entry != null)
                                {
                                    // The bound entry is updated before the spreadsheet, so the
                                    // grid shows the new path at once and keeps it in memory even
                                    // if the spreadsheet write fails.
                                    entry.LocalFilePath = foundFile;
                                    excelManager.UpdateDairyEntryFilePath(dataManager.GetDairyRegisterPath(), entry.DairyNo, foundFile);
                                    Logger.Log($"Updated file path for Dairy entry {entry.DairyNo}: {foundFile}", Logger.LogLevel.Info);
                                }
                            }
                            else
                            {
                                DispatchEntry entry = dgvRegister.Rows[rowIndex].DataBoundItem as DispatchEntry;
                                if (entry != null)
                                {
                                    entry.LocalFilePath = foundFile;
                                    excelManager.UpdateDispatchEntryFilePath(dataManager.GetDispatchRegisterPath(), entry.DispatchNo, foundFile);
                                    Logger.Log($"Updated file path for Dispatch entry {entry.DispatchNo}: {foundFile}", Logger.LogLevel.Info);
                                }
                            }
                        }
                        
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Logger.Log($"Error opening found file: {ex.Message}", Logger.LogLevel.Error);
                        MessageBox.Show($"Error opening file: {ex.Message}\n\nFile path: {foundFile}", 
                            "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
                
                // If we get here, we couldn't find the file
                StringBuilder sb = new StringBuilder();
                sb.AppendLine($"File not found: {fileName}");
                sb.AppendLine();
                sb.AppendLine("The system searched in the following locations:");
                foreach (string path in attemptedPaths)
                {
                    sb.AppendLine($"- {path}");
                }
                sb.AppendLine();
                sb.AppendLine($"Dairy folder: {dairyFolder}");
                sb.AppendLine($"Dispatch folder: {dispatchFolder}");
                sb.AppendLine();
                sb.AppendLine("Please check if the file has been moved or deleted.");
                
                MessageBox.Show(sb.ToString(), "File Not Found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch (Exception ex)
            {
                // Also catches errors raised while listing either folder, which leave the search
                // unfinished and show the path that was asked for.
                Logger.Log($"Error in OpenFile: {ex.Message}", Logger.LogLevel.Error);
                MessageBox.Show($"Error opening file: {ex.Message}\n\nFile path: {filePath}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// The guard covers callers other than the Options menu, which only offers this item when
        /// ReplyToDairyNo is set. The linked entry is read fresh from the dairy register, and the
        /// first exact DairyNo match is used.
        /// </summary>
        private void ViewRelatedDairy_Click(DispatchEntry entry)
        {
            try
            {
                if (string.IsNullOrEmpty(entry.ReplyToDairyNo))
                {
                    MessageBox.Show("This dispatch entry is not linked to any dairy entry.", "Information", 
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                
                // Get the dairy register path
                string dairyRegisterPath = dataManager.GetDairyRegisterPath();
                
                // Find the related dairy entry
                DairyEntry dairyEntry = excelManager.GetAllDairyEntries(dairyRegisterPath)
                    .FirstOrDefault(d => d.DairyNo == entry.ReplyToDairyNo);
                    
                if (dairyEntry == null)
                {
                    MessageBox.Show($"Could not find dairy entry with number {entry.ReplyToDairyNo}.", 
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                
                // Show the dairy details
                if (!string.IsNullOrEmpty(dairyEntry.LocalFilePath))
                {
                    // OpenFile's result is ignored, so the follow-up question is asked even when
                    // the file could not be opened.
                    OpenFile(dairyEntry.LocalFilePath, -1); // Use -1 to avoid trying to update database
                }
                
                // Optionally, show dialog with option to switch to dairy register
                if (MessageBox.Show($"Do you want to view the details of Dairy entry {entry.ReplyToDairyNo}?", 
                    "View Dairy Entry", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Open the Dairy register form and navigate to that entry
                    using (RegisterViewForm dairyForm = new RegisterViewForm(dataManager, excelManager, RegisterType.Dairy))
                    {
                        // Filtering before ShowDialog works because the new form's constructor has
                        // already run LoadData and filled dairyEntries.
                        dairyForm.FilterByDairyNo(entry.ReplyToDairyNo);
                        dairyForm.ShowDialog(this);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error viewing related dairy entry: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in ViewRelatedDairy_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        // Filter the register by dairy number
        public void FilterByDairyNo(string dairyNo)
        {
            // Does nothing on a dispatch form. An empty number rebinds the full master list;
            // otherwise only entries whose DairyNo equals it exactly are shown.
            try
            {
                if (registerType != RegisterType.Dairy)
                {
                    return; // Only applicable for dairy register
                }
                
                if (string.IsNullOrEmpty(dairyNo))
                {
                    // Reset to show all entries
                    dgvRegister.DataSource = new BindingList<DairyEntry>(dairyEntries);
                }
                else
                {
                    // Filter to show only the entry with the matching dairy number
                    var filteredEntries = dairyEntries.FindAll(entry => entry.DairyNo == dairyNo);
                    // FindAll builds a new list, so dairyEntries keeps every entry for later
                    // searches.
                    dgvRegister.DataSource = new BindingList<DairyEntry>(filteredEntries);
                }
                
                // Update status and selection
                this.lblStatus.Text = $"Showing {dgvRegister.Rows.Count} entries";
                
                // Show the dairy number in the search box
                if (txtSearch != null)
                {
                    // The search handler is detached meanwhile, so its substring search over five
                    // fields does not replace the exact match above.
                    txtSearch.TextChanged -= txtSearch_TextChanged;
                    txtSearch.Text = dairyNo;
                    txtSearch.TextChanged += txtSearch_TextChanged;
                }
                
                // Select the first row
                if (dgvRegister.Rows.Count > 0)
                {
                    // Selecting row 0 gives the right-click handlers, which read SelectedRows[0],
                    // an entry to act on at once.
                    dgvRegister.Rows[0].Selected = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Error in FilterByDairyNo: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Runs on every keystroke. The text is trimmed and lower-cased, then matched as a
        /// substring against lower-cased fields. A null field counts as no match through ?? false.
        /// When the master list is null, FindAll throws, and the catch only logs it, so the grid
        /// keeps its previous contents.
        /// </summary>
        private void txtSearch_TextChanged(object sender, EventArgs e)
        {
            try
            {
                string searchText = txtSearch.Text.Trim().ToLower();
                
                // An empty or all-space search rebinds the full master list, without rereading the
                // spreadsheet.
                if (string.IsNullOrEmpty(searchText))
                {
                    // Reset to show all entries
                    if (registerType == RegisterType.Dairy)
                    {
                        dgvRegister.DataSource = new BindingList<DairyEntry>(dairyEntries);
                    }
                    else
                    {
                        dgvRegister.DataSource = new BindingList<DispatchEntry>(dispatchEntries);
                    }
                }
                else
                {
                    // Filter based on search text
                    if (registerType == RegisterType.Dairy)
                    {
                        // Summary takes part in the match although it has no grid column, so a row
                        // can match on text that is not shown.
                        var filteredEntries = dairyEntries.FindAll(entry =>
                            (entry.DairyNo?.ToLower().Contains(searchText) ?? false) ||
                            (entry.ReceivedFrom?.ToLower().Contains(searchText) ?? false) ||
                            (entry.Subject?.ToLower().Contains(searchText) ?? false) ||
                            (entry.Category?.ToLower().Contains(searchText) ?? false) ||
                            (entry.Summary?.ToLower().Contains(searchText) ?? false)
                        );
                        dgvRegister.DataSource = new BindingList<DairyEntry>(filteredEntries);
                    }
                    else
                    {
                        // The dispatch search includes ReplyToDairyNo, so typing a dairy number
                        // also finds the dispatches that reply to it.
                        var filteredEntries = dispatchEntries.FindAll(entry =>
                            (entry.DispatchNo?.ToLower().Contains(searchText) ?? false) ||
                            (entry.SentTo?.ToLower().Contains(searchText) ?? false) ||
                            (entry.Subject?.ToLower().Contains(searchText) ?? false) ||
                            (entry.ReplyToDairyNo?.ToLower().Contains(searchText) ?? false) ||
                            (entry.Summary?.ToLower().Contains(searchText) ?? false)
                        );
                        dgvRegister.DataSource = new BindingList<DispatchEntry>(filteredEntries);
                    }
                }
                
                // Update status
                this.lblStatus.Text = $"Showing {dgvRegister.Rows.Count} entries";
            }
            catch (Exception ex)
            {
                Logger.Log("Error in txtSearch_TextChanged: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// components is never assigned by InitializeComponent, so the branch is skipped and only
        /// the base Form disposal runs.
        /// </summary>
        protected override void  Dispose(bool disposing)
        {
   	        if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Lays out four rows: a 50-pixel title, a 40-pixel search bar, the grid filling the rest,
        /// and a 40-pixel footer. The grid settings made here are largely replaced by
        /// ConfigureDataGridView. Only CellContentClick is wired here; the formatting and binding
        /// handlers are added in InitializeForm.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.btnPrint = new System.Windows.Forms.Button();
            this.btnFixPaths = new System.Windows.Forms.Button();
            this.txtSearch = new System.Windows.Forms.TextBox();
            this.lblSearch = new System.Windows.Forms.Label();
            this.dgvRegister = new System.Windows.Forms.DataGridView();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.lblRegisterPath = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvRegister)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.White;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.lblTitle, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.dgvRegister, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 0, 3);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(984, 561);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.ForeColor = System.Drawing.Color.RoyalBlue;
            this.lblTitle.Location = new System.Drawing.Point(429, 9);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(126, 30);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Register View";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnRefresh);
            this.panel1.Controls.Add(this.btnPrint);
            this.panel1.Controls.Add(this.txtSearch);
            this.panel1.Controls.Add(this.lblSearch);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 53);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(978, 34);
            this.panel1.TabIndex = 1;
            // 
            // btnRefresh
            // 
            this.btnRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRefresh.BackColor = System.Drawing.Color.RoyalBlue;
            this.btnRefresh.FlatAppearance.BorderSize = 0;
            this.btnRefresh.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRefresh.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRefresh.ForeColor = System.Drawing.Color.White;
            this.btnRefresh.Location = new System.Drawing.Point(888, 4);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(80, 25);
            this.btnRefresh.TabIndex = 2;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.UseVisualStyleBackColor = false;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // btnPrint
            // 
            this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPrint.BackColor = System.Drawing.Color.RoyalBlue;
            this.btnPrint.FlatAppearance.BorderSize = 0;
            this.btnPrint.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPrint.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnPrint.ForeColor = System.Drawing.Color.White;
            this.btnPrint.Location = new System.Drawing.Point(798, 4);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(80, 25);
            this.btnPrint.TabIndex = 3;
            this.btnPrint.Text = "Print";
            this.btnPrint.UseVisualStyleBackColor = false;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // btnFixPaths
            // 
            this.btnFixPaths.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFixPaths.BackColor = System.Drawing.Color.RoyalBlue;
            this.btnFixPaths.FlatAppearance.BorderSize = 0;
            this.btnFixPaths.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnFixPaths.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnFixPaths.ForeColor = System.Drawing.Color.White;
            this.btnFixPaths.Location = new System.Drawing.Point(708, 4);
            this.btnFixPaths.Name = "btnFixPaths";
            this.btnFixPaths.Size = new System.Drawing.Size(80, 25);
            this.btnFixPaths.TabIndex = 4;
            this.btnFixPaths.Text = "Fix Paths";
            this.btnFixPaths.UseVisualStyleBackColor = false;
            this.btnFixPaths.Visible = false;
            // 
            // txtSearch
            // 
            this.txtSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSearch.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtSearch.Location = new System.Drawing.Point(63, 4);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new System.Drawing.Size(729, 25);
            this.txtSearch.TabIndex = 1;
            this.txtSearch.TextChanged += new System.EventHandler(this.txtSearch_TextChanged);
            // 
            // lblSearch
            // 
            this.lblSearch.AutoSize = true;
            this.lblSearch.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSearch.Location = new System.Drawing.Point(10, 7);
            this.lblSearch.Name = "lblSearch";
            this.lblSearch.Size = new System.Drawing.Size(47, 17);
            this.lblSearch.TabIndex = 0;
            this.lblSearch.Text = "Search";
            // 
            // dgvRegister
            // 
            this.dgvRegister.AllowUserToAddRows = false;
            this.dgvRegister.AllowUserToDeleteRows = false;
            this.dgvRegister.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvRegister.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvRegister.Location = new System.Drawing.Point(10, 100);
            this.dgvRegister.Margin = new System.Windows.Forms.Padding(10);
            this.dgvRegister.Name = "dgvRegister";
            this.dgvRegister.ReadOnly = true;
            this.dgvRegister.Size = new System.Drawing.Size(964, 411);
            this.dgvRegister.TabIndex = 2;
            this.dgvRegister.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvRegister_CellContentClick);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.lblRegisterPath);
            this.panel2.Controls.Add(this.lblStatus);
            this.panel2.Controls.Add(this.btnClose);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(3, 524);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(978, 34);
            this.panel2.TabIndex = 3;
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.ForeColor = System.Drawing.Color.Gray;
            this.lblStatus.Location = new System.Drawing.Point(10, 9);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(38, 15);
            this.lblStatus.TabIndex = 1;
            this.lblStatus.Text = "Ready";
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.BackColor = System.Drawing.Color.RoyalBlue;
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.ForeColor = System.Drawing.Color.White;
            this.btnClose.Location = new System.Drawing.Point(888, 4);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(80, 25);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // lblRegisterPath
            // 
            this.lblRegisterPath.AutoSize = true;
            this.lblRegisterPath.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRegisterPath.ForeColor = System.Drawing.Color.DarkBlue;
            this.lblRegisterPath.Location = new System.Drawing.Point(200, 10);
            this.lblRegisterPath.Name = "lblRegisterPath";
            this.lblRegisterPath.Size = new System.Drawing.Size(83, 13);
            this.lblRegisterPath.TabIndex = 2;
            this.lblRegisterPath.Text = "Register Path: ";
            // 
            // RegisterViewForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(984, 561);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MinimumSize = new System.Drawing.Size(800, 600);
            this.Name = "RegisterViewForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Register View";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvRegister)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Kept for the Dispose override, which frees it only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel tableLayoutPanel1;
        private Label lblTitle;
        private Panel panel1;
        private Button btnRefresh;
        private Button btnPrint;
        private Button btnFixPaths;
        /// <summary>
        /// Its TextChanged handler drives all searching, and FilterByDairyNo sets its text, which
        /// triggers that handler.
        /// </summary>
        private TextBox txtSearch;
        private Label lblSearch;
        /// <summary>
        /// One grid serves both registers; its columns are built once per form by
        /// ConfigureDataGridView.
        /// </summary>
        private DataGridView dgvRegister;
        private Panel panel2;
        private Label lblStatus;
        private Button btnClose;
        private Label lblRegisterPath;
    }
}
