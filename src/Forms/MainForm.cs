/*
 * The main window. Its buttons open the entry forms for a new incoming letter (Dairy) or a new
 * outgoing reply (Dispatch), the two register views and a small settings dialog for the Gemini API
 * key. Below them a grid lists the letters still pending reply, read through ExcelManager from the
 * Dairy register, and reread whenever a dialog closes. When the window is first shown it asks
 * UpdateManager for a newer version and offers it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DAFTAR_AI.Controls;
using DAFTAR_AI.Models;
using DAFTAR_AI.Properties;
using DAFTAR_AI.Services;
using DAFTAR_AI.Utilities;

namespace DAFTAR_AI.Forms
{
    /// <summary>
    /// Main window: entry points to every part of the program and the list of letters pending
    /// reply.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Handed to the Dairy, Dispatch and register dialogs opened from this window, and used
        /// here to find and read the Dairy register.
        /// </summary>
        private readonly DataManager dataManager;
        private readonly ExcelManager excelManager;

        /// <summary>
        /// InitializeComponent must run first because the theme calls and LoadPendingEntries use
        /// controls it creates. The list is loaded here, so a read error shows its message box
        /// before the window first appears.
        /// </summary>
        public MainForm(DataManager dataManager, ExcelManager excelManager)
        {
            InitializeComponent();
            this.dataManager = dataManager;
            this.excelManager = excelManager;

            // These theme values are assigned after InitializeComponent, so they replace the fonts
            // and colours the designer code sets on the title, caption and grid.
            ThemeManager.ApplyFormStyle(this);
            lblTitle.Font = ThemeManager.HeaderFont;
            lblTitle.ForeColor = ThemeManager.PrimaryColor;
            lblPending.ForeColor = ThemeManager.AccentColor;
            ThemeManager.ApplyDataGridViewStyle(dgvPending);

            LoadPendingEntries();
        }

        /// <summary>
        /// Rereads the letters pending reply from the Dairy register into the grid.
        /// </summary>
        private void LoadPendingEntries()
        {
            try
            {
                // The register path is asked for on every refresh rather than kept in a field.
                List<DairyEntry> pending = excelManager.GetPendingDairyEntries(dataManager.GetDairyRegisterPath());
                // A List<T> raises no change events, so the grid shows a snapshot. Rows change
                // only when a new list is assigned here, and the grid keeps just the five columns
                // it declares, matched by DataPropertyName.
                dgvPending.DataSource = pending;
                // For example, three pending entries give "3 letter(s) pending reply", and an
                // empty list gives "0 letter(s) pending reply".
                lblStatus.Text = $"{pending.Count} letter(s) pending reply";
                Logger.Log($"Main window lists {pending.Count} pending letters", Logger.LogLevel.Info);
            }
            catch (Exception ex)
            {
                // If the read itself fails, the grid and status line keep whatever they showed
                // before.
                Logger.Log($"Error loading pending letters: {ex.Message}", Logger.LogLevel.Error);
                MessageBox.Show($"Error loading pending letters: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Shows a dialog modally over this window, then refreshes the pending list.
        /// </summary>
        private void ShowDialogAndRefresh(Form dialog)
        {
            // A form shown with ShowDialog is not disposed when it closes, so the using block
            // releases it once ShowDialog returns.
            using (dialog)
            {
                // Passing this window as owner blocks input to it until the dialog closes, and
                // lets CenterParent dialogs centre over it.
                dialog.ShowDialog(this);
            }
            // The refresh runs whatever the dialog returned, Cancel included. LoadPendingEntries
            // handles its own errors, so they never reach the callers' catch blocks.
            LoadPendingEntries();
        }

        private void btnNewDairy_Click(object sender, EventArgs e)
        {
            // This catch covers failures in building or showing the dialog; the refresh after it
            // reports its own errors.
            try
            {
                Logger.Log("Opening new Dairy entry", Logger.LogLevel.Info);
                ShowDialogAndRefresh(new DairyEntryForm(dataManager, excelManager, null));
            }
            catch (Exception ex)
            {
                Logger.Log($"Error opening Dairy entry: {ex.Message}", Logger.LogLevel.Error);
                MessageBox.Show($"Error opening Dairy entry: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnNewDispatch_Click(object sender, EventArgs e)
        {
            try
            {
                Logger.Log("Opening new Dispatch entry", Logger.LogLevel.Info);
                // The cast fixes which DispatchEntryForm constructor the null third argument binds
                // to, so the call stays unambiguous.
                ShowDialogAndRefresh(new DispatchEntryForm(dataManager, excelManager, (DairyEntry)null));
            }
            catch (Exception ex)
            {
                Logger.Log($"Error opening Dispatch entry: {ex.Message}", Logger.LogLevel.Error);
                MessageBox.Show($"Error opening Dispatch entry: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnDairyRegister_Click(object sender, EventArgs e)
        {
            try
            {
                Logger.Log("Opening Dairy register", Logger.LogLevel.Info);
                // The same register form serves both registers; the RegisterType argument chooses
                // which one it shows.
                ShowDialogAndRefresh(new RegisterViewForm(dataManager, excelManager, RegisterType.Dairy));
            }
            catch (Exception ex)
            {
                Logger.Log($"Error opening Dairy register: {ex.Message}", Logger.LogLevel.Error);
                MessageBox.Show($"Error opening Dairy register: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnDispatchRegister_Click(object sender, EventArgs e)
        {
            try
            {
                Logger.Log("Opening Dispatch register", Logger.LogLevel.Info);
                ShowDialogAndRefresh(new RegisterViewForm(dataManager, excelManager, RegisterType.Dispatch));
            }
            catch (Exception ex)
            {
                Logger.Log($"Error opening Dispatch register: {ex.Message}", Logger.LogLevel.Error);
                MessageBox.Show($"Error opening Dispatch register: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            try
            {
                Logger.Log("Opening settings", Logger.LogLevel.Info);
                // The list is reread after this dialog too, through the shared helper, even though
                // the dialog only changes the key.
                ShowDialogAndRefresh(new ApiKeySettingsForm());
            }
            catch (Exception ex)
            {
                Logger.Log($"Error opening settings: {ex.Message}", Logger.LogLevel.Error);
                MessageBox.Show($"Error opening settings: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Checks once for a newer version when the window first appears and offers it.
        /// </summary>
        private async void MainForm_Shown(object sender, EventArgs e)
        {
            // This is an async void handler, so this catch is the only place its exceptions are
            // handled. Without it, a failure after the await would surface on the UI message loop.
            try
            {
                // The await resumes on the UI thread, so PromptForUpdate and any message box run
                // there. info is read only when available is true.
                var (available, info) = await UpdateManager.CheckForUpdatesAsync();
                if (available)
                {
                    Logger.Log($"Offering update {info.Version}", Logger.LogLevel.Info);
                    UpdateManager.PromptForUpdate(info);
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Error checking for updates: {ex.Message}", Logger.LogLevel.Error);
                MessageBox.Show($"Error checking for updates: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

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
        /// Five rows: the title, the button bar, the pending-list caption, the grid filling the rest
        /// and a status line.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.flpButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.btnNewDairy = new DAFTAR_AI.Controls.RoundedButton();
            this.btnNewDispatch = new DAFTAR_AI.Controls.RoundedButton();
            this.btnDairyRegister = new DAFTAR_AI.Controls.RoundedButton();
            this.btnDispatchRegister = new DAFTAR_AI.Controls.RoundedButton();
            this.btnSettings = new DAFTAR_AI.Controls.RoundedButton();
            this.lblPending = new System.Windows.Forms.Label();
            this.dgvPending = new System.Windows.Forms.DataGridView();
            this.colDairyNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDateReceived = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colReceivedFrom = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSubject = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDueDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lblStatus = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.flpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvPending)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.lblTitle, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.flpButtons, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblPending, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.dgvPending, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.lblStatus, 0, 4);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 55F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(884, 561);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.ForeColor = System.Drawing.Color.RoyalBlue;
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "DAFTAR AI - Letter Management";
            // 
            // flpButtons
            // 
            this.flpButtons.Controls.Add(this.btnNewDairy);
            this.flpButtons.Controls.Add(this.btnNewDispatch);
            this.flpButtons.Controls.Add(this.btnDairyRegister);
            this.flpButtons.Controls.Add(this.btnDispatchRegister);
            this.flpButtons.Controls.Add(this.btnSettings);
            this.flpButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flpButtons.Name = "flpButtons";
            this.flpButtons.Padding = new System.Windows.Forms.Padding(5, 5, 0, 0);
            this.flpButtons.TabIndex = 1;
            // 
            // btnNewDairy
            // 
            this.btnNewDairy.ButtonType = DAFTAR_AI.Controls.ButtonType.Primary;
            this.btnNewDairy.Name = "btnNewDairy";
            this.btnNewDairy.Size = new System.Drawing.Size(150, 34);
            this.btnNewDairy.TabIndex = 0;
            this.btnNewDairy.Text = "New Dairy Entry";
            this.btnNewDairy.Click += new System.EventHandler(this.btnNewDairy_Click);
            // 
            // btnNewDispatch
            // 
            this.btnNewDispatch.ButtonType = DAFTAR_AI.Controls.ButtonType.Primary;
            this.btnNewDispatch.Name = "btnNewDispatch";
            this.btnNewDispatch.Size = new System.Drawing.Size(150, 34);
            this.btnNewDispatch.TabIndex = 1;
            this.btnNewDispatch.Text = "New Dispatch Entry";
            this.btnNewDispatch.Click += new System.EventHandler(this.btnNewDispatch_Click);
            // 
            // btnDairyRegister
            // 
            this.btnDairyRegister.ButtonType = DAFTAR_AI.Controls.ButtonType.Secondary;
            this.btnDairyRegister.Name = "btnDairyRegister";
            this.btnDairyRegister.Size = new System.Drawing.Size(150, 34);
            this.btnDairyRegister.TabIndex = 2;
            this.btnDairyRegister.Text = "Dairy Register";
            this.btnDairyRegister.Click += new System.EventHandler(this.btnDairyRegister_Click);
            // 
            // btnDispatchRegister
            // 
            this.btnDispatchRegister.ButtonType = DAFTAR_AI.Controls.ButtonType.Secondary;
            this.btnDispatchRegister.Name = "btnDispatchRegister";
            this.btnDispatchRegister.Size = new System.Drawing.Size(150, 34);
            this.btnDispatchRegister.TabIndex = 3;
            this.btnDispatchRegister.Text = "Dispatch Register";
            this.btnDispatchRegister.Click += new System.EventHandler(this.btnDispatchRegister_Click);
            // 
            // btnSettings
            // 
            this.btnSettings.ButtonType = DAFTAR_AI.Controls.ButtonType.Secondary;
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(110, 34);
            this.btnSettings.TabIndex = 4;
            this.btnSettings.Text = "Settings";
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // lblPending
            // 
            this.lblPending.AutoSize = true;
            this.lblPending.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPending.ForeColor = System.Drawing.Color.DarkBlue;
            this.lblPending.Margin = new System.Windows.Forms.Padding(8, 6, 3, 0);
            this.lblPending.Name = "lblPending";
            this.lblPending.TabIndex = 2;
            this.lblPending.Text = "Letters pending reply";
            // 
            // dgvPending
            // 
            this.dgvPending.AllowUserToAddRows = false;
            this.dgvPending.AllowUserToDeleteRows = false;
            this.dgvPending.AutoGenerateColumns = false;
            this.dgvPending.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvPending.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvPending.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colDairyNo,
            this.colDateReceived,
            this.colReceivedFrom,
            this.colSubject,
            this.colDueDate});
            this.dgvPending.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvPending.Margin = new System.Windows.Forms.Padding(8);
            this.dgvPending.Name = "dgvPending";
            this.dgvPending.ReadOnly = true;
            this.dgvPending.RowHeadersVisible = false;
            this.dgvPending.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvPending.TabIndex = 3;
            // 
            // colDairyNo
            // 
            this.colDairyNo.DataPropertyName = "DairyNo";
            this.colDairyNo.HeaderText = "Dairy No";
            this.colDairyNo.Name = "colDairyNo";
            // 
            // colDateReceived
            // 
            this.colDateReceived.DataPropertyName = "DateReceived";
            this.colDateReceived.DefaultCellStyle = new System.Windows.Forms.DataGridViewCellStyle() { Format = "yyyy-MM-dd" };
            this.colDateReceived.HeaderText = "Date Received";
            this.colDateReceived.Name = "colDateReceived";
            // 
            // colReceivedFrom
            // 
            this.colReceivedFrom.DataPropertyName = "ReceivedFrom";
            this.colReceivedFrom.HeaderText = "Received From";
            this.colReceivedFrom.Name = "colReceivedFrom";
            // 
            // colSubject
            // 
            this.colSubject.DataPropertyName = "Subject";
            this.colSubject.FillWeight = 200F;
            this.colSubject.HeaderText = "Subject";
            this.colSubject.Name = "colSubject";
            // 
            // colDueDate
            // 
            this.colDueDate.DataPropertyName = "DueDate";
            this.colDueDate.DefaultCellStyle = new System.Windows.Forms.DataGridViewCellStyle() { Format = "yyyy-MM-dd" };
            this.colDueDate.HeaderText = "Due Date";
            this.colDueDate.Name = "colDueDate";
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.ForeColor = System.Drawing.Color.Gray;
            this.lblStatus.Margin = new System.Windows.Forms.Padding(8, 6, 3, 0);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.TabIndex = 4;
            this.lblStatus.Text = "Ready";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(884, 561);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = System.Drawing.SystemIcons.Application;
            this.MinimumSize = new System.Drawing.Size(800, 500);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DAFTAR AI";
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.flpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvPending)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel tableLayoutPanel1;
        private Label lblTitle;
        private FlowLayoutPanel flpButtons;
        private RoundedButton btnNewDairy;
        private RoundedButton btnNewDispatch;
        private RoundedButton btnDairyRegister;
        private RoundedButton btnDispatchRegister;
        private RoundedButton btnSettings;
        private Label lblPending;
        /// <summary>
        /// Bound to the list LoadPendingEntries reads; its columns are fixed here, so no column is
        /// generated from the other DairyEntry properties.
        /// </summary>
        private DataGridView dgvPending;
        private DataGridViewTextBoxColumn colDairyNo;
        private DataGridViewTextBoxColumn colDateReceived;
        private DataGridViewTextBoxColumn colReceivedFrom;
        /// <summary>
        /// In Fill mode the columns share the width by FillWeight. Subject has 200 and the other
        /// four have the default 100, out of 600 in all, so Subject gets a third of the width and
        /// each other column a sixth.
        /// </summary>
        private DataGridViewTextBoxColumn colSubject;
        private DataGridViewTextBoxColumn colDueDate;
        private Label lblStatus;
    }

    /// <summary>
    /// Settings dialog for the Gemini API key, which is kept encrypted in Settings.Default.ApiKey.
    /// </summary>
    internal class ApiKeySettingsForm : Form
    {
        public ApiKeySettingsForm()
        {
            InitializeComponent();
            ThemeManager.ApplyFormStyle(this);
            lblTitle.Font = ThemeManager.HeaderFont;
            lblTitle.ForeColor = ThemeManager.PrimaryColor;
            // The stored value is decrypted only for display; UseSystemPasswordChar on txtApiKey
            // keeps it masked in the box.
            txtApiKey.Text = SecurityHelper.DecryptString(Settings.Default.ApiKey);
        }

        /// <summary>
        /// Encrypts the key into the user settings, saves them and closes with DialogResult.OK.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Trimming drops stray spaces around a pasted key before it is encrypted. Save
                // writes the user settings to disk; without it, the new key would last only until
                // the program exits.
                Settings.Default.ApiKey = SecurityHelper.EncryptString(txtApiKey.Text.Trim());
                Settings.Default.Save();
                Logger.Log("Gemini API key saved", Logger.LogLevel.Info);
                // Setting DialogResult closes the modal dialog. On an error it stays unset, so the
                // dialog remains open for another try.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                Logger.Log($"Error saving settings: {ex.Message}", Logger.LogLevel.Error);
                MessageBox.Show($"Error saving settings: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Cancel closes the dialog without touching Settings.Default, so the stored key
                // stays as it was.
                DialogResult = DialogResult.Cancel;
            }
            catch (Exception ex)
            {
                Logger.Log($"Error closing settings: {ex.Message}", Logger.LogLevel.Error);
                MessageBox.Show($"Error closing settings: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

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
        /// Controls sit at fixed positions in a fixed-size dialog. AcceptButton makes Enter in the
        /// key box run btnSave_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblApiKey = new System.Windows.Forms.Label();
            this.txtApiKey = new System.Windows.Forms.TextBox();
            this.btnSave = new DAFTAR_AI.Controls.RoundedButton();
            this.btnCancel = new DAFTAR_AI.Controls.RoundedButton();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.ForeColor = System.Drawing.Color.RoyalBlue;
            this.lblTitle.Location = new System.Drawing.Point(20, 15);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Settings";
            // 
            // lblApiKey
            // 
            this.lblApiKey.AutoSize = true;
            this.lblApiKey.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblApiKey.Location = new System.Drawing.Point(22, 65);
            this.lblApiKey.Name = "lblApiKey";
            this.lblApiKey.TabIndex = 1;
            this.lblApiKey.Text = "Gemini API key:";
            // 
            // txtApiKey
            // 
            this.txtApiKey.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtApiKey.Location = new System.Drawing.Point(25, 88);
            this.txtApiKey.Name = "txtApiKey";
            this.txtApiKey.Size = new System.Drawing.Size(390, 25);
            this.txtApiKey.TabIndex = 2;
            this.txtApiKey.UseSystemPasswordChar = true;
            // 
            // btnSave
            // 
            this.btnSave.ButtonType = DAFTAR_AI.Controls.ButtonType.Primary;
            this.btnSave.Location = new System.Drawing.Point(225, 130);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(90, 30);
            this.btnSave.TabIndex = 3;
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.ButtonType = DAFTAR_AI.Controls.ButtonType.Secondary;
            this.btnCancel.Location = new System.Drawing.Point(325, 130);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(90, 30);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // ApiKeySettingsForm
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(440, 175);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblApiKey);
            this.Controls.Add(this.txtApiKey);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ApiKeySettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DAFTAR AI - Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private Label lblTitle;
        private Label lblApiKey;
        private TextBox txtApiKey;
        private RoundedButton btnSave;
        private RoundedButton btnCancel;
    }
}
