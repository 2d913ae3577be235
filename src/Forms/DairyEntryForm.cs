/*
 * Registers a new incoming letter in the Dairy register, or edits an existing entry. For a new
 * entry the user picks the scanned letter (PDF or image), can have it read by OCR in English or
 * Hindi and summarised by the LLM, fills in the register fields and saves: the file is copied into
 * the Dairy folder through DataManager and the row is added through ExcelManager. Given an entry,
 * the form edits its fields and writes them back with ExcelManager.UpdateDairyEntry; the scanned
 * letter controls are then hidden.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DAFTAR_AI.Controls;
using DAFTAR_AI.Models;
using DAFTAR_AI.Properties;
using DAFTAR_AI.Services;
using DAFTAR_AI.Utilities;

namespace DAFTAR_AI.Forms
{
    /// <summary>
    /// Dialog for a new Dairy entry (entry null) or for editing an existing one. It closes with
    /// DialogResult.OK once the register has been written, and with Cancel otherwise.
    /// </summary>
    public class DairyEntryForm : Form
    {
        /// <summary>
        /// Tesseract language codes in the order of the language ComboBox items (English, Hindi).
        /// </summary>
        private static readonly string[] LanguageCodes = { "eng", "hin" };

        /// <summary>
        /// Provides the Dairy register path and copies a new letter's file into the Dairy folder
        /// when it is saved.
        /// </summary>
        private readonly DataManager dataManager;
        /// <summary>
        /// Writes the register rows: AddDairyEntry for a new entry and UpdateDairyEntry for an
        /// edited one.
        /// </summary>
        private readonly ExcelManager excelManager;
        /// <summary>
        /// The entry being edited, or null when a new letter is being registered.
        /// </summary>
        private readonly DairyEntry entry;

        /// <summary>
        /// Fills the lists, then either loads the entry's fields (edit) or prepares an empty form
        /// with the scanned letter controls (new).
        /// </summary>
        public DairyEntryForm(DataManager dataManager, ExcelManager excelManager, DairyEntry entry)
        {
            // This must come first, because every control used below is created inside
            // InitializeComponent.
            InitializeComponent();
            this.dataManager = dataManager;
            this.excelManager = excelManager;
            this.entry = entry;

            ThemeManager.ApplyFormStyle(this);
            lblTitle.Font = ThemeManager.HeaderFont;
            lblTitle.ForeColor = ThemeManager.PrimaryColor;
            this.Icon = SystemIcons.Application;

            // Categories come from the appSettings list; the box stays editable so an entry whose
            // category is not in the list keeps it.
            string categories = ConfigurationManager.AppSettings["Categories"] ?? "General";
            // Each comma-separated part is trimmed and empty parts are dropped; for example,
            // "Inward, ,Notice " gives the items Inward and Notice.
            cmbCategory.Items.AddRange(categories.Split(',').Select(c => c.Trim()).Where(c => c.Length > 0).ToArray());
            // cmbActionRequired is a DropDownList, so these three values are the only ones it can
            // select.
            cmbActionRequired.Items.AddRange(new object[] { "Yes", "No", "NA" });
            cmbLanguage.Items.AddRange(new object[] { "English", "Hindi" });
            // Index 0 is English and maps to LanguageCodes[0], "eng". The items and LanguageCodes
            // must stay in the same order.
            cmbLanguage.SelectedIndex = 0;

            if (entry != null)
            {
                this.Text = "DAFTAR AI - Edit Dairy Entry";
                lblTitle.Text = "Edit Dairy Entry";
                // The scanned letter cannot be replaced or read again when editing.
                grpLetter.Visible = false;
                // The hidden group's height (230 in the designer) is taken off the client height,
                // so the fields panel, which fills the remaining space, does not grow into an
                // empty band.
                this.ClientSize = new Size(this.ClientSize.Width, this.ClientSize.Height - grpLetter.Height);

                txtReceivedFrom.Text = entry.ReceivedFrom;
                txtSubject.Text = entry.Subject;
                cmbCategory.Text = entry.Category;
                // If the stored value is not Yes, No or NA, nothing gets selected; Save then keeps
                // the entry's existing value.
                cmbActionRequired.SelectedItem = entry.ActionRequired;
                // The picker always needs a date, so today's date fills it when the entry has
                // none, and the check box alone records the missing date.
                dtpDueDate.Value = entry.DueDate ?? DateTime.Today;
                dtpDueDate.Checked = entry.DueDate.HasValue;
                txtSummary.Text = entry.Summary;
            }
            else
            {
                this.Text = "DAFTAR AI - New Dairy Entry";
                lblTitle.Text = "New Dairy Entry";
                // The default category may not be in the list; the editable box keeps it as typed
                // text.
                cmbCategory.Text = ConfigurationManager.AppSettings["DefaultCategory"] ?? "General";
                // A new entry starts on the first choice, "Yes".
                cmbActionRequired.SelectedIndex = 0;
                dtpDueDate.Value = DateTime.Today;
                dtpDueDate.Checked = false;
            }
        }

        /// <summary>
        /// Lets the user pick the scanned letter (PDF or image).
        /// </summary>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    dialog.Title = "Select Scanned Letter";
                    dialog.Filter = "PDF and image files|*.pdf;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.bmp|All files|*.*";
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // Only the path is stored here; the file is read by Read Letter and copied
                        // by Save.
                        txtFilePath.Text = dialog.FileName;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error selecting file: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in btnBrowse_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Reads the chosen file with OCR (synchronously, under a wait cursor) into Letter Text,
        /// then asks the LLM for a summary with the stored API key. Without a key the OCR text is
        /// kept and the user is told to set one.
        /// </summary>
        private async void btnRead_Click(object sender, EventArgs e)
        {
            try
            {
                string path = txtFilePath.Text.Trim();
                // The path box can be edited by hand, so the file's existence is checked again
                // here.
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    MessageBox.Show("Please select the scanned letter file first.", "No File", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                btnRead.Enabled = false;
                Cursor = Cursors.WaitCursor;
                OcrProcessor ocr = new OcrProcessor();
                // If nothing is selected (index -1), Math.Max falls back to index 0, English.
                ocr.SetLanguage(LanguageCodes[Math.Max(cmbLanguage.SelectedIndex, 0)]);
                // The OCR runs on the UI thread, so the window does not respond until it returns;
                // the wait cursor shows that.
                string text = ocr.PerformOcr(path);
                // The cursor is reset before the API key check, so the warning below appears with
                // the normal cursor.
                Cursor = Cursors.Default;
                txtLetterText.Text = text;
                // A null OCR result is logged as 0 characters.
                Logger.Log($"OCR read {text?.Length ?? 0} characters from {path}", Logger.LogLevel.Info);

                // The stored setting goes through SecurityHelper.DecryptString, and only a
                // non-empty result is used as the key.
                string apiKey = SecurityHelper.DecryptString(Settings.Default.ApiKey);
                if (string.IsNullOrEmpty(apiKey))
                {
                    MessageBox.Show("Please set your API key in Settings first.", "API Key Missing", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // This return still runs the finally block, which enables Read Letter again.
                    return;
                }

                Cursor = Cursors.WaitCursor;
                // Awaiting the summary keeps the window responsive during the request. The result
                // replaces anything already typed in Summary.
                txtSummary.Text = await new LlmService(apiKey).GenerateSummaryAsync(text);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error reading letter: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in btnRead_Click: " + ex.Message, Logger.LogLevel.Error);
            }
            finally
            {
                Cursor = Cursors.Default;
                // This runs on every path, including the early returns, so Read Letter can always
                // be clicked again.
                btnRead.Enabled = true;
            }
        }

        /// <summary>
        /// Edit: writes the fields into the entry and updates its row. New: requires the letter
        /// file, Received From and Subject, copies the file into the Dairy folder and adds a row.
        /// Either way the form closes with OK.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                string receivedFrom = txtReceivedFrom.Text.Trim();
                string subject = txtSubject.Text.Trim();
                // Received From and Subject are checked before anything else, so no letter file is
                // copied for an entry that would be refused.
                if (receivedFrom.Length == 0 || subject.Length == 0)
                {
                    MessageBox.Show("Please enter Received From and Subject.", "Missing Information", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // When editing, target is the caller's own entry object, so the assignments below
                // change it directly, even if the register write then fails.
                DairyEntry target = entry;
                if (target == null)
                {
                    string sourcePath = txtFilePath.Text.Trim();
                    // Only a new entry needs the file; an edited entry keeps its stored path.
                    if (string.IsNullOrEmpty(sourcePath) || !File.Exists(sourcePath))
                    {
                        MessageBox.Show("Please select the scanned letter file.", "Missing Information", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    // The constructor dates the entry and sets its statuses to Pending.
                    target = new DairyEntry
                    {
                        DairyNo = DairyEntry.GenerateDairyNo(),
                        LocalFilePath = dataManager.SaveDairyFile(sourcePath)
                    };
                }

                // These assignments are shared by the new and edit paths; text values are stored
                // trimmed.
                target.ReceivedFrom = receivedFrom;
                target.Subject = subject;
                // Category is read from Text, not SelectedItem, so a typed category that is not in
                // the list is saved.
                target.Category = cmbCategory.Text.Trim();
                // When nothing is selected, the target keeps its current value; for a new entry
                // that is whatever the DairyEntry constructor set.
                target.ActionRequired = cmbActionRequired.SelectedItem?.ToString() ?? target.ActionRequired;
                // .Date drops the time of day; an unchecked picker gives null.
                target.DueDate = dtpDueDate.Checked ? dtpDueDate.Value.Date : (DateTime?)null;
                target.Summary = txtSummary.Text.Trim();

                // The branch is chosen by entry rather than target, because target is never null
                // at this point.
                if (entry == null)
                {
                    excelManager.AddDairyEntry(dataManager.GetDairyRegisterPath(), target);
                    Logger.Log($"Added Dairy entry {target.DairyNo}", Logger.LogLevel.Info);
                }
                else
                {
                    excelManager.UpdateDairyEntry(dataManager.GetDairyRegisterPath(), target);
                    Logger.Log($"Edited Dairy entry {target.DairyNo}", Logger.LogLevel.Info);
                }

                // Setting OK closes a modal form; Close is called as well.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                // The form stays open with its values, so Save can be tried again. For a new entry
                // that retry generates a new Dairy number and calls SaveDairyFile again.
                MessageBox.Show($"Error saving entry: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in DairyEntryForm btnSave_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Closes without writing anything.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // The caller sees Cancel; nothing has been copied or written.
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error closing form: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in DairyEntryForm btnCancel_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Frees the designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned, so only the base disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Title on top, then the scanned letter group (file, language, Read, letter text), the
        /// register fields filling the middle, and Save/Cancel at the bottom.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.grpLetter = new System.Windows.Forms.GroupBox();
            this.lblFile = new System.Windows.Forms.Label();
            this.txtFilePath = new System.Windows.Forms.TextBox();
            this.btnBrowse = new DAFTAR_AI.Controls.RoundedButton();
            this.lblLanguage = new System.Windows.Forms.Label();
            this.cmbLanguage = new System.Windows.Forms.ComboBox();
            this.btnRead = new DAFTAR_AI.Controls.RoundedButton();
            this.lblLetterText = new System.Windows.Forms.Label();
            this.txtLetterText = new System.Windows.Forms.TextBox();
            this.pnlFields = new System.Windows.Forms.Panel();
            this.lblReceivedFrom = new System.Windows.Forms.Label();
            this.txtReceivedFrom = new System.Windows.Forms.TextBox();
            this.lblSubject = new System.Windows.Forms.Label();
            this.txtSubject = new System.Windows.Forms.TextBox();
            this.lblCategory = new System.Windows.Forms.Label();
            this.cmbCategory = new System.Windows.Forms.ComboBox();
            this.lblActionRequired = new System.Windows.Forms.Label();
            this.cmbActionRequired = new System.Windows.Forms.ComboBox();
            this.lblDueDate = new System.Windows.Forms.Label();
            this.dtpDueDate = new System.Windows.Forms.DateTimePicker();
            this.lblSummary = new System.Windows.Forms.Label();
            this.txtSummary = new System.Windows.Forms.TextBox();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnSave = new DAFTAR_AI.Controls.RoundedButton();
            this.btnCancel = new DAFTAR_AI.Controls.RoundedButton();
            this.grpLetter.SuspendLayout();
            this.pnlFields.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblTitle.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Bold);
            this.lblTitle.ForeColor = System.Drawing.Color.RoyalBlue;
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(640, 50);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Dairy Entry";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // grpLetter
            // 
            this.grpLetter.Controls.Add(this.lblFile);
            this.grpLetter.Controls.Add(this.txtFilePath);
            this.grpLetter.Controls.Add(this.btnBrowse);
            this.grpLetter.Controls.Add(this.lblLanguage);
            this.grpLetter.Controls.Add(this.cmbLanguage);
            this.grpLetter.Controls.Add(this.btnRead);
            this.grpLetter.Controls.Add(this.lblLetterText);
            this.grpLetter.Controls.Add(this.txtLetterText);
            this.grpLetter.Dock = System.Windows.Forms.DockStyle.Top;
            this.grpLetter.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.grpLetter.Name = "grpLetter";
            this.grpLetter.Size = new System.Drawing.Size(640, 230);
            this.grpLetter.TabIndex = 1;
            this.grpLetter.TabStop = false;
            this.grpLetter.Text = "Scanned Letter";
            // 
            // lblFile
            // 
            this.lblFile.AutoSize = true;
            this.lblFile.Location = new System.Drawing.Point(12, 28);
            this.lblFile.Name = "lblFile";
            this.lblFile.Text = "Letter File:";
            // 
            // txtFilePath
            // 
            this.txtFilePath.Location = new System.Drawing.Point(130, 25);
            this.txtFilePath.Name = "txtFilePath";
            this.txtFilePath.Size = new System.Drawing.Size(390, 23);
            this.txtFilePath.TabIndex = 0;
            // 
            // btnBrowse
            // 
            this.btnBrowse.ButtonType = DAFTAR_AI.Controls.ButtonType.Secondary;
            this.btnBrowse.Location = new System.Drawing.Point(530, 22);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(95, 28);
            this.btnBrowse.TabIndex = 1;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // lblLanguage
            // 
            this.lblLanguage.AutoSize = true;
            this.lblLanguage.Location = new System.Drawing.Point(12, 64);
            this.lblLanguage.Name = "lblLanguage";
            this.lblLanguage.Text = "Language:";
            // 
            // cmbLanguage
            // 
            this.cmbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLanguage.Location = new System.Drawing.Point(130, 61);
            this.cmbLanguage.Name = "cmbLanguage";
            this.cmbLanguage.Size = new System.Drawing.Size(150, 23);
            this.cmbLanguage.TabIndex = 2;
            // 
            // btnRead
            // 
            this.btnRead.ButtonType = DAFTAR_AI.Controls.ButtonType.Primary;
            this.btnRead.Location = new System.Drawing.Point(290, 58);
            this.btnRead.Name = "btnRead";
            this.btnRead.Size = new System.Drawing.Size(120, 28);
            this.btnRead.TabIndex = 3;
            this.btnRead.Text = "Read Letter";
            this.btnRead.Click += new System.EventHandler(this.btnRead_Click);
            // 
            // lblLetterText
            // 
            this.lblLetterText.AutoSize = true;
            this.lblLetterText.Location = new System.Drawing.Point(12, 98);
            this.lblLetterText.Name = "lblLetterText";
            this.lblLetterText.Text = "Letter Text:";
            // 
            // txtLetterText
            // 
            this.txtLetterText.Location = new System.Drawing.Point(130, 95);
            this.txtLetterText.Multiline = true;
            this.txtLetterText.Name = "txtLetterText";
            this.txtLetterText.ReadOnly = true;
            this.txtLetterText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtLetterText.Size = new System.Drawing.Size(495, 120);
            this.txtLetterText.TabIndex = 4;
            // 
            // pnlFields
            // 
            this.pnlFields.Controls.Add(this.lblReceivedFrom);
            this.pnlFields.Controls.Add(this.txtReceivedFrom);
            this.pnlFields.Controls.Add(this.lblSubject);
            this.pnlFields.Controls.Add(this.txtSubject);
            this.pnlFields.Controls.Add(this.lblCategory);
            this.pnlFields.Controls.Add(this.cmbCategory);
            this.pnlFields.Controls.Add(this.lblActionRequired);
            this.pnlFields.Controls.Add(this.cmbActionRequired);
            this.pnlFields.Controls.Add(this.lblDueDate);
            this.pnlFields.Controls.Add(this.dtpDueDate);
            this.pnlFields.Controls.Add(this.lblSummary);
            this.pnlFields.Controls.Add(this.txtSummary);
            this.pnlFields.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFields.Name = "pnlFields";
            this.pnlFields.TabIndex = 2;
            // 
            // lblReceivedFrom
            // 
            this.lblReceivedFrom.AutoSize = true;
            this.lblReceivedFrom.Location = new System.Drawing.Point(15, 18);
            this.lblReceivedFrom.Name = "lblReceivedFrom";
            this.lblReceivedFrom.Text = "Received From:";
            // 
            // txtReceivedFrom
            // 
            this.txtReceivedFrom.Location = new System.Drawing.Point(133, 15);
            this.txtReceivedFrom.Name = "txtReceivedFrom";
            this.txtReceivedFrom.Size = new System.Drawing.Size(492, 23);
            this.txtReceivedFrom.TabIndex = 0;
            // 
            // lblSubject
            // 
            this.lblSubject.AutoSize = true;
            this.lblSubject.Location = new System.Drawing.Point(15, 53);
            this.lblSubject.Name = "lblSubject";
            this.lblSubject.Text = "Subject:";
            // 
            // txtSubject
            // 
            this.txtSubject.Location = new System.Drawing.Point(133, 50);
            this.txtSubject.Name = "txtSubject";
            this.txtSubject.Size = new System.Drawing.Size(492, 23);
            this.txtSubject.TabIndex = 1;
            // 
            // lblCategory
            // 
            this.lblCategory.AutoSize = true;
            this.lblCategory.Location = new System.Drawing.Point(15, 88);
            this.lblCategory.Name = "lblCategory";
            this.lblCategory.Text = "Category:";
            // 
            // cmbCategory
            // 
            this.cmbCategory.Location = new System.Drawing.Point(133, 85);
            this.cmbCategory.Name = "cmbCategory";
            this.cmbCategory.Size = new System.Drawing.Size(200, 23);
            this.cmbCategory.TabIndex = 2;
            // 
            // lblActionRequired
            // 
            this.lblActionRequired.AutoSize = true;
            this.lblActionRequired.Location = new System.Drawing.Point(15, 123);
            this.lblActionRequired.Name = "lblActionRequired";
            this.lblActionRequired.Text = "Action Required:";
            // 
            // cmbActionRequired
            // 
            this.cmbActionRequired.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbActionRequired.Location = new System.Drawing.Point(133, 120);
            this.cmbActionRequired.Name = "cmbActionRequired";
            this.cmbActionRequired.Size = new System.Drawing.Size(120, 23);
            this.cmbActionRequired.TabIndex = 3;
            // 
            // lblDueDate
            // 
            this.lblDueDate.AutoSize = true;
            this.lblDueDate.Location = new System.Drawing.Point(15, 158);
            this.lblDueDate.Name = "lblDueDate";
            this.lblDueDate.Text = "Due Date:";
            // 
            // dtpDueDate
            // 
            this.dtpDueDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpDueDate.CustomFormat = "yyyy-MM-dd";
            this.dtpDueDate.ShowCheckBox = true;
            this.dtpDueDate.Location = new System.Drawing.Point(133, 155);
            this.dtpDueDate.Name = "dtpDueDate";
            this.dtpDueDate.Size = new System.Drawing.Size(200, 23);
            this.dtpDueDate.TabIndex = 4;
            // 
            // lblSummary
            // 
            this.lblSummary.AutoSize = true;
            this.lblSummary.Location = new System.Drawing.Point(15, 193);
            this.lblSummary.Name = "lblSummary";
            this.lblSummary.Text = "Summary:";
            // 
            // txtSummary
            // 
            this.txtSummary.Location = new System.Drawing.Point(133, 190);
            this.txtSummary.Multiline = true;
            this.txtSummary.Name = "txtSummary";
            this.txtSummary.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSummary.Size = new System.Drawing.Size(492, 150);
            this.txtSummary.TabIndex = 5;
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnSave);
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(640, 55);
            this.pnlButtons.TabIndex = 3;
            // 
            // btnSave
            // 
            this.btnSave.ButtonType = DAFTAR_AI.Controls.ButtonType.Primary;
            this.btnSave.Location = new System.Drawing.Point(415, 12);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(100, 32);
            this.btnSave.TabIndex = 0;
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.ButtonType = DAFTAR_AI.Controls.ButtonType.Secondary;
            this.btnCancel.Location = new System.Drawing.Point(525, 12);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 32);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // DairyEntryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(640, 690);
            this.Controls.Add(this.pnlFields);
            this.Controls.Add(this.grpLetter);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.pnlButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DairyEntryForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DAFTAR AI - Dairy Entry";
            this.grpLetter.ResumeLayout(false);
            this.grpLetter.PerformLayout();
            this.pnlFields.ResumeLayout(false);
            this.pnlFields.PerformLayout();
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Designer container; nothing is added to it, so Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Label lblTitle;
        /// <summary>
        /// Scanned letter controls, shown only for a new entry.
        /// </summary>
        private GroupBox grpLetter;
        private Label lblFile;
        /// <summary>
        /// This box can be edited by hand, so both Read Letter and Save check that the file exists.
        /// </summary>
        private TextBox txtFilePath;
        private RoundedButton btnBrowse;
        private Label lblLanguage;
        /// <summary>
        /// A DropDownList whose item index selects the Tesseract code in LanguageCodes.
        /// </summary>
        private ComboBox cmbLanguage;
        private RoundedButton btnRead;
        private Label lblLetterText;
        /// <summary>
        /// Read-only OCR output; Save does not write it into the entry.
        /// </summary>
        private TextBox txtLetterText;
        private Panel pnlFields;
        private Label lblReceivedFrom;
        private TextBox txtReceivedFrom;
        private Label lblSubject;
        private TextBox txtSubject;
        private Label lblCategory;
        /// <summary>
        /// An editable box (not a DropDownList), so any typed text becomes the category.
        /// </summary>
        private ComboBox cmbCategory;
        private Label lblActionRequired;
        /// <summary>
        /// A DropDownList limited to Yes, No and NA.
        /// </summary>
        private ComboBox cmbActionRequired;
        private Label lblDueDate;
        /// <summary>
        /// Optional due date: its check box unchecked means no due date (null).
        /// </summary>
        private DateTimePicker dtpDueDate;
        private Label lblSummary;
        /// <summary>
        /// Filled by the LLM summary but still editable; its trimmed text is saved as the entry's
        /// Summary.
        /// </summary>
        private TextBox txtSummary;
        private Panel pnlButtons;
        private RoundedButton btnSave;
        private RoundedButton btnCancel;
    }
}
