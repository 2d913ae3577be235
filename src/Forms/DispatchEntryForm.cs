/*
 * Records outgoing letters in the Dispatch register. Built from a Dairy entry, it records the
 * existing reply to that letter: the reply file is copied into the Dispatch folder, a numbered
 * dispatch row linked to the letter is added, and the letter is marked replied and filed. Built
 * from no letter (null), it records an outgoing letter that answers none. Built from a Dispatch
 * entry, it edits every field but the number and marks the linked letter's dispatch as done.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DAFTAR_AI.Controls;
using DAFTAR_AI.Models;
using DAFTAR_AI.Services;
using DAFTAR_AI.Utilities;

namespace DAFTAR_AI.Forms
{
    /// <summary>
    /// Dialog for a new dispatch (a reply to a letter, or a standalone one) or for editing an
    /// existing dispatch. It closes with DialogResult.OK once the registers have been written.
    /// </summary>
    public class DispatchEntryForm : Form
    {
        /// <summary>
        /// Supplies the register paths and the Dispatch folder path, and copies chosen files into
        /// that folder through SaveDispatchFile.
        /// </summary>
        private readonly DataManager dataManager;
        /// <summary>
        /// Writes the dispatch rows and the linked letter's reply or dispatch status into the
        /// registers.
        /// </summary>
        private readonly ExcelManager excelManager;
        /// <summary>
        /// The letter being answered by a new dispatch; null for a standalone one or when editing.
        /// </summary>
        private readonly DairyEntry letter;
        /// <summary>
        /// The dispatch being edited; null when a new dispatch is being recorded.
        /// </summary>
        private readonly DispatchEntry dispatchEntry;

        /// <summary>
        /// New dispatch: the reply to <paramref name="entry"/>, whose sender, subject and category
        /// prefill the form, or a standalone outgoing letter when it is null.
        /// </summary>
        public DispatchEntryForm(DataManager dataManager, ExcelManager excelManager, DairyEntry entry)
        {
            // The controls are created here, so this call must come before any field, text or item
            // is set on them.
            InitializeComponent();
            this.dataManager = dataManager;
            this.excelManager = excelManager;
            this.letter = entry;
            // Fills the category list before the category text is set below. Both constructors
            // call it at the same point.
            ApplyStyle();

            this.Text = entry != null ? "DAFTAR AI - Dispatch Reply" : "DAFTAR AI - New Dispatch Entry";
            lblTitle.Text = entry != null ? $"Dispatch Reply to {entry.DairyNo}" : "New Dispatch Entry";
            // The number is issued on save, and the date is the day of recording.
            txtDispatchNo.Text = "(assigned on save)";
            // A new dispatch is always dated the day it is recorded. The date picker stays
            // disabled here and is enabled only in the edit constructor.
            dtpDateSent.Value = DateTime.Now;
            dtpDateSent.Enabled = false;
            // In new mode the link comes from the letter passed in. The edit constructor leaves
            // this box editable, so a link can be added, changed or cleared there.
            txtReplyToDairyNo.ReadOnly = true;

            // For a standalone dispatch these null-conditional reads give null, which leaves the
            // boxes empty for the user to fill.
            txtSentTo.Text = entry?.ReceivedFrom;
            txtSubject.Text = entry?.Subject;
            // The category falls back in order: the letter's category, then the DefaultCategory
            // setting, then "General". For example, a standalone entry with no setting gets
            // "General". Only null falls through, so an empty category on the letter stays empty.
            cmbCategory.Text = entry?.Category ?? ConfigurationManager.AppSettings["DefaultCategory"] ?? "General";
            // Left empty for a standalone dispatch; SaveNew then stores a null link.
            txtReplyToDairyNo.Text = entry?.DairyNo;
        }

        /// <summary>
        /// Edit: loads every field of <paramref name="entry"/>; its number stays fixed.
        /// </summary>
        public DispatchEntryForm(DataManager dataManager, ExcelManager excelManager, DispatchEntry entry)
        {
            InitializeComponent();
            this.dataManager = dataManager;
            this.excelManager = excelManager;
            this.dispatchEntry = entry;
            ApplyStyle();

            this.Text = "DAFTAR AI - Edit Dispatch Entry";
            lblTitle.Text = "Edit Dispatch Entry";
            txtDispatchNo.Text = entry.DispatchNo;
            // The picker keeps its default enabled state in this constructor, so the stored date
            // can be changed.
            dtpDateSent.Value = entry.DateSent;
            txtSentTo.Text = entry.SentTo;
            txtSubject.Text = entry.Subject;
            cmbCategory.Text = entry.Category;
            txtReplyToDairyNo.Text = entry.ReplyToDairyNo;
            // The stored path is shown so that SaveEdit can tell whether the user picked a
            // different file.
            txtFilePath.Text = entry.LocalFilePath;
            txtSummary.Text = entry.Summary;
        }

        /// <summary>
        /// Theme colours and fonts, and the category list from the Categories setting.
        /// </summary>
        private void ApplyStyle()
        {
            ThemeManager.ApplyFormStyle(this);
            lblTitle.Font = ThemeManager.HeaderFont;
            lblTitle.ForeColor = ThemeManager.PrimaryColor;
            this.Icon = SystemIcons.Application;
            // A missing Categories setting leaves "General" as the only list item.
            string categories = ConfigurationManager.AppSettings["Categories"] ?? "General";
            // The list is split on commas, trimmed, and empty pieces are dropped. For example,
            // "General, Finance,,Legal" gives General, Finance and Legal. The combo box still
            // accepts typed text that is not in the list.
            cmbCategory.Items.AddRange(categories.Split(',').Select(c => c.Trim()).Where(c => c.Length > 0).ToArray());
        }

        /// <summary>
        /// Lets the user pick the reply file.
        /// </summary>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    dialog.Title = "Select Reply File";
                    dialog.Filter = "PDF, Word and image files|*.pdf;*.doc;*.docx;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.bmp|All files|*.*";
                    // The dialog is owned by this form so it stays in front of it. On Cancel the
                    // current path is kept.
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        txtFilePath.Text = dialog.FileName;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error selecting file: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in DispatchEntryForm btnBrowse_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Writes the new or edited dispatch and the linked letter's status, then closes with OK.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // The mode follows which constructor ran: no dispatch being edited means a new one
                // is saved.
                bool saved = dispatchEntry == null ? SaveNew() : SaveEdit();
                // A false result means validation failed and a message was shown, so the form
                // stays open for a correction. An exception is reported below and also leaves the
                // form open.
                if (saved)
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error saving dispatch: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in DispatchEntryForm btnSave_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Requires the reply file, copies it into the Dispatch folder and adds a numbered row.
        /// For a reply, AddDispatchEntry keeps the number already stored for that letter, so the
        /// letter is marked with the entry's number as it stands after that call.
        /// </summary>
        private bool SaveNew()
        {
            string sourcePath = txtFilePath.Text.Trim();
            // The file check runs before anything is copied or written. A path typed by hand that
            // does not exist is rejected here.
            if (string.IsNullOrEmpty(sourcePath) || !File.Exists(sourcePath))
            {
                MessageBox.Show("Please select the reply file.", "Missing Information", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // The row stores the path returned for the copy in the Dispatch folder, not the source
            // path the user chose.
            string savedPath = dataManager.SaveDispatchFile(sourcePath);
            string category = cmbCategory.Text.Trim();
            DispatchEntry newEntry = new DispatchEntry
            {
                DispatchNo = DispatchEntry.GenerateDispatchNo(category),
                SentTo = txtSentTo.Text.Trim(),
                Subject = txtSubject.Text.Trim(),
                Summary = txtSummary.Text.Trim(),
                Category = category,
                LocalFilePath = savedPath,
                ReplyToDairyNo = letter?.DairyNo
            };

            excelManager.AddDispatchEntry(dataManager.GetDispatchRegisterPath(), newEntry);
            // Only a reply touches the Dairy register. A standalone dispatch writes just the
            // Dispatch row.
            if (letter != null)
            {
                excelManager.UpdateDairyEntryWithReply(dataManager.GetDairyRegisterPath(), letter.DairyNo, newEntry.DispatchNo);
            }
            Logger.Log($"Recorded dispatch {newEntry.DispatchNo}" + (letter != null ? $" replying to {letter.DairyNo}" : ""), Logger.LogLevel.Info);
            return true;
        }

        /// <summary>
        /// Writes the edited fields back. A newly chosen file outside the Dispatch folder is
        /// copied in first; a reply link marks that letter's dispatch as done.
        /// </summary>
        private bool SaveEdit()
        {
            string filePath = txtFilePath.Text.Trim();
            // A copy is made only for a non-empty path that differs from the stored one and does
            // not already lie in the Dispatch folder. An unchanged path, or a file picked from
            // that folder, is kept as it is.
            if (filePath.Length > 0 && filePath != dispatchEntry.LocalFilePath && !IsInDispatchFolder(filePath))
            {
                filePath = dataManager.SaveDispatchFile(filePath);
            }

            string replyTo = txtReplyToDairyNo.Text.Trim();
            // The date is read back because the picker is enabled in edit mode.
            dispatchEntry.DateSent = dtpDateSent.Value;
            dispatchEntry.SentTo = txtSentTo.Text.Trim();
            dispatchEntry.Subject = txtSubject.Text.Trim();
            dispatchEntry.Summary = txtSummary.Text.Trim();
            dispatchEntry.Category = cmbCategory.Text.Trim();
            // An emptied box becomes null, so clearing the link or file path removes it from the
            // row rather than storing an empty string.
            dispatchEntry.ReplyToDairyNo = replyTo.Length > 0 ? replyTo : null;
            dispatchEntry.LocalFilePath = filePath.Length > 0 ? filePath : null;

            excelManager.UpdateDispatchEntry(dataManager.GetDispatchRegisterPath(), dispatchEntry);
            // With the link cleared, the Dairy register is left untouched.
            if (dispatchEntry.ReplyToDairyNo != null)
            {
                excelManager.UpdateDairyEntryDispatchStatus(dataManager.GetDairyRegisterPath(), dispatchEntry.ReplyToDairyNo, dispatchEntry.DispatchNo);
            }
            Logger.Log($"Edited dispatch {dispatchEntry.DispatchNo}", Logger.LogLevel.Info);
            return true;
        }

        /// <summary>
        /// True when the file already lies directly in the Dispatch folder.
        /// </summary>
        private bool IsInDispatchFolder(string path)
        {
            // The trailing separator is trimmed because GetDirectoryName returns none. For
            // example, a folder of "C:\Data\Dispatch\" becomes "C:\Data\Dispatch", which matches
            // "C:\Data\Dispatch\r.pdf". A file in "C:\Data\Dispatch\old" does not match.
            string folder = Path.GetFullPath(dataManager.GetDispatchFolderPath()).TrimEnd(Path.DirectorySeparatorChar);
            string directory = Path.GetDirectoryName(Path.GetFullPath(path));
            // Windows paths are compared without regard to case, so a folder spelled in different
            // case still counts as the same folder.
            return string.Equals(directory, folder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Closes without writing anything.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // The designer also sets this button as CancelButton, so Escape takes the same
                // path.
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error closing form: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in DispatchEntryForm btnCancel_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Frees the designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Title on top, the dispatch fields in the middle and Save/Cancel at the bottom.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.pnlFields = new System.Windows.Forms.Panel();
            this.lblDispatchNo = new System.Windows.Forms.Label();
            this.txtDispatchNo = new System.Windows.Forms.TextBox();
            this.lblDateSent = new System.Windows.Forms.Label();
            this.dtpDateSent = new System.Windows.Forms.DateTimePicker();
            this.lblSentTo = new System.Windows.Forms.Label();
            this.txtSentTo = new System.Windows.Forms.TextBox();
            this.lblSubject = new System.Windows.Forms.Label();
            this.txtSubject = new System.Windows.Forms.TextBox();
            this.lblCategory = new System.Windows.Forms.Label();
            this.cmbCategory = new System.Windows.Forms.ComboBox();
            this.lblReplyToDairyNo = new System.Windows.Forms.Label();
            this.txtReplyToDairyNo = new System.Windows.Forms.TextBox();
            this.lblFile = new System.Windows.Forms.Label();
            this.txtFilePath = new System.Windows.Forms.TextBox();
            this.btnBrowse = new DAFTAR_AI.Controls.RoundedButton();
            this.lblSummary = new System.Windows.Forms.Label();
            this.txtSummary = new System.Windows.Forms.TextBox();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnSave = new DAFTAR_AI.Controls.RoundedButton();
            this.btnCancel = new DAFTAR_AI.Controls.RoundedButton();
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
            this.lblTitle.Text = "Dispatch Entry";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlFields
            // 
            this.pnlFields.Controls.Add(this.lblDispatchNo);
            this.pnlFields.Controls.Add(this.txtDispatchNo);
            this.pnlFields.Controls.Add(this.lblDateSent);
            this.pnlFields.Controls.Add(this.dtpDateSent);
            this.pnlFields.Controls.Add(this.lblSentTo);
            this.pnlFields.Controls.Add(this.txtSentTo);
            this.pnlFields.Controls.Add(this.lblSubject);
            this.pnlFields.Controls.Add(this.txtSubject);
            this.pnlFields.Controls.Add(this.lblCategory);
            this.pnlFields.Controls.Add(this.cmbCategory);
            this.pnlFields.Controls.Add(this.lblReplyToDairyNo);
            this.pnlFields.Controls.Add(this.txtReplyToDairyNo);
            this.pnlFields.Controls.Add(this.lblFile);
            this.pnlFields.Controls.Add(this.txtFilePath);
            this.pnlFields.Controls.Add(this.btnBrowse);
            this.pnlFields.Controls.Add(this.lblSummary);
            this.pnlFields.Controls.Add(this.txtSummary);
            this.pnlFields.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFields.Name = "pnlFields";
            this.pnlFields.TabIndex = 1;
            // 
            // lblDispatchNo
            // 
            this.lblDispatchNo.AutoSize = true;
            this.lblDispatchNo.Location = new System.Drawing.Point(15, 18);
            this.lblDispatchNo.Name = "lblDispatchNo";
            this.lblDispatchNo.Text = "Dispatch No:";
            // 
            // txtDispatchNo
            // 
            this.txtDispatchNo.Location = new System.Drawing.Point(145, 15);
            this.txtDispatchNo.Name = "txtDispatchNo";
            this.txtDispatchNo.ReadOnly = true;
            this.txtDispatchNo.Size = new System.Drawing.Size(200, 23);
            this.txtDispatchNo.TabStop = false;
            // 
            // lblDateSent
            // 
            this.lblDateSent.AutoSize = true;
            this.lblDateSent.Location = new System.Drawing.Point(15, 53);
            this.lblDateSent.Name = "lblDateSent";
            this.lblDateSent.Text = "Date Sent:";
            // 
            // dtpDateSent
            // 
            this.dtpDateSent.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpDateSent.CustomFormat = "yyyy-MM-dd";
            this.dtpDateSent.Location = new System.Drawing.Point(145, 50);
            this.dtpDateSent.Name = "dtpDateSent";
            this.dtpDateSent.Size = new System.Drawing.Size(200, 23);
            this.dtpDateSent.TabIndex = 0;
            // 
            // lblSentTo
            // 
            this.lblSentTo.AutoSize = true;
            this.lblSentTo.Location = new System.Drawing.Point(15, 88);
            this.lblSentTo.Name = "lblSentTo";
            this.lblSentTo.Text = "Sent To:";
            // 
            // txtSentTo
            // 
            this.txtSentTo.Location = new System.Drawing.Point(145, 85);
            this.txtSentTo.Name = "txtSentTo";
            this.txtSentTo.Size = new System.Drawing.Size(480, 23);
            this.txtSentTo.TabIndex = 1;
            // 
            // lblSubject
            // 
            this.lblSubject.AutoSize = true;
            this.lblSubject.Location = new System.Drawing.Point(15, 123);
            this.lblSubject.Name = "lblSubject";
            this.lblSubject.Text = "Subject:";
            // 
            // txtSubject
            // 
            this.txtSubject.Location = new System.Drawing.Point(145, 120);
            this.txtSubject.Name = "txtSubject";
            this.txtSubject.Size = new System.Drawing.Size(480, 23);
            this.txtSubject.TabIndex = 2;
            // 
            // lblCategory
            // 
            this.lblCategory.AutoSize = true;
            this.lblCategory.Location = new System.Drawing.Point(15, 158);
            this.lblCategory.Name = "lblCategory";
            this.lblCategory.Text = "Category:";
            // 
            // cmbCategory
            // 
            this.cmbCategory.Location = new System.Drawing.Point(145, 155);
            this.cmbCategory.Name = "cmbCategory";
            this.cmbCategory.Size = new System.Drawing.Size(200, 23);
            this.cmbCategory.TabIndex = 3;
            // 
            // lblReplyToDairyNo
            // 
            this.lblReplyToDairyNo.AutoSize = true;
            this.lblReplyToDairyNo.Location = new System.Drawing.Point(15, 193);
            this.lblReplyToDairyNo.Name = "lblReplyToDairyNo";
            this.lblReplyToDairyNo.Text = "Reply To Dairy No:";
            // 
            // txtReplyToDairyNo
            // 
            this.txtReplyToDairyNo.Location = new System.Drawing.Point(145, 190);
            this.txtReplyToDairyNo.Name = "txtReplyToDairyNo";
            this.txtReplyToDairyNo.Size = new System.Drawing.Size(200, 23);
            this.txtReplyToDairyNo.TabIndex = 4;
            // 
            // lblFile
            // 
            this.lblFile.AutoSize = true;
            this.lblFile.Location = new System.Drawing.Point(15, 228);
            this.lblFile.Name = "lblFile";
            this.lblFile.Text = "Reply File:";
            // 
            // txtFilePath
            // 
            this.txtFilePath.Location = new System.Drawing.Point(145, 225);
            this.txtFilePath.Name = "txtFilePath";
            this.txtFilePath.Size = new System.Drawing.Size(375, 23);
            this.txtFilePath.TabIndex = 5;
            // 
            // btnBrowse
            // 
            this.btnBrowse.ButtonType = DAFTAR_AI.Controls.ButtonType.Secondary;
            this.btnBrowse.Location = new System.Drawing.Point(530, 222);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(95, 28);
            this.btnBrowse.TabIndex = 6;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // lblSummary
            // 
            this.lblSummary.AutoSize = true;
            this.lblSummary.Location = new System.Drawing.Point(15, 263);
            this.lblSummary.Name = "lblSummary";
            this.lblSummary.Text = "Summary:";
            // 
            // txtSummary
            // 
            this.txtSummary.Location = new System.Drawing.Point(145, 260);
            this.txtSummary.Multiline = true;
            this.txtSummary.Name = "txtSummary";
            this.txtSummary.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSummary.Size = new System.Drawing.Size(480, 130);
            this.txtSummary.TabIndex = 7;
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnSave);
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(640, 55);
            this.pnlButtons.TabIndex = 2;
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
            // DispatchEntryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(640, 510);
            this.Controls.Add(this.pnlFields);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.pnlButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DispatchEntryForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DAFTAR AI - Dispatch Entry";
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
        private Panel pnlFields;
        private Label lblDispatchNo;
        /// <summary>
        /// Read-only: the number is issued on save and never changed by an edit.
        /// </summary>
        private TextBox txtDispatchNo;
        private Label lblDateSent;
        /// <summary>
        /// Disabled for a new dispatch and enabled for an edit; its value is written back only by
        /// SaveEdit.
        /// </summary>
        private DateTimePicker dtpDateSent;
        private Label lblSentTo;
        private TextBox txtSentTo;
        private Label lblSubject;
        private TextBox txtSubject;
        private Label lblCategory;
        /// <summary>
        /// Editable text rather than a fixed list, since the designer keeps the default drop-down
        /// style; the trimmed text is what gets saved.
        /// </summary>
        private ComboBox cmbCategory;
        private Label lblReplyToDairyNo;
        /// <summary>
        /// Read-only for a new dispatch and editable when editing; an emptied box clears the link.
        /// </summary>
        private TextBox txtReplyToDairyNo;
        private Label lblFile;
        /// <summary>
        /// Can also be typed into directly. SaveNew requires the file to exist, while SaveEdit
        /// accepts an empty box.
        /// </summary>
        private TextBox txtFilePath;
        private RoundedButton btnBrowse;
        private Label lblSummary;
        private TextBox txtSummary;
        private Panel pnlButtons;
        private RoundedButton btnSave;
        private RoundedButton btnCancel;
    }
}
