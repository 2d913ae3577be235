/*
 * Asks for a licence key and activates it online through LicenseManager, with the vendor id, auth
 * code and product id taken from the appSettings PaddleVendorId, PaddleAuthCode and
 * PaddleProductId. A successful activation closes the dialog with DialogResult.OK; a refusal shows
 * the reason and leaves the dialog open for another try. Cancel closes it with DialogResult.Cancel.
 */
using System;
using System.Configuration;
using System.Windows.Forms;
using DAFTAR_AI.Controls;
using DAFTAR_AI.Utilities;

namespace DAFTAR_AI.Forms
{
    /// <summary>
    /// Licence activation dialog; only a successful online activation returns DialogResult.OK.
    /// </summary>
    public class ActivationForm : Form
    {
        public ActivationForm()
        {
            InitializeComponent();
            // The theme is applied after InitializeComponent, so it overrides the designer's fonts
            // and colours, and the title and status settings below override the theme again.
            ThemeManager.ApplyFormStyle(this);
            lblTitle.Font = ThemeManager.HeaderFont;
            lblTitle.ForeColor = ThemeManager.PrimaryColor;
            lblStatus.ForeColor = ThemeManager.AccentColor;
        }

        /// <summary>
        /// Sends the key to the activation server. The dialog closes only when the server accepts
        /// it; otherwise its message is shown and the buttons are enabled again.
        /// </summary>
        private async void btnActivate_Click(object sender, EventArgs e)
        {
            try
            {
                // Disabling Activate stops a second activation from starting while the first one
                // is still awaited. It is also the AcceptButton, so Enter would otherwise start it
                // too.
                btnActivate.Enabled = false;
                lblStatus.Text = "Activating...";
                Logger.Log("Licence activation requested", Logger.LogLevel.Info);

                // ConfigurationManager returns null for a missing key, and such nulls are passed
                // on to ActivateLicenseOnline as they are.
                string vendorId = ConfigurationManager.AppSettings["PaddleVendorId"];
                string authCode = ConfigurationManager.AppSettings["PaddleAuthCode"];
                string productId = ConfigurationManager.AppSettings["PaddleProductId"];
                // Leading and trailing spaces are removed from the key before it is sent. The call
                // gives back a success flag and a message, and the message is shown in either
                // case.
                var (ok, message) = await new LicenseManager().ActivateLicenseOnline(txtLicenseKey.Text.Trim(), vendorId, authCode, productId);

                lblStatus.Text = message;
                if (ok)
                {
                    Logger.Log("Licence activated", Logger.LogLevel.Info);
                    MessageBox.Show("DAFTAR AI has been activated. Thank you!", "Activation Successful",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // When the form is shown with ShowDialog, setting DialogResult closes it, and
                    // ShowDialog returns OK to the caller.
                    DialogResult = DialogResult.OK;
                }
                else
                {
                    Logger.Log($"Licence activation refused: {message}", Logger.LogLevel.Warning);
                    // The dialog stays open after a refusal, so the key can be corrected and
                    // Activate clicked again.
                    MessageBox.Show(message, "Activation Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                // Failures while reading settings or calling the server end up here; the dialog
                // stays open, and the status line still reads "Activating...".
                Logger.Log($"Error activating licence: {ex.Message}", Logger.LogLevel.Error);
                MessageBox.Show($"Error activating licence: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // This runs on every path. After a success the form is already closing.
                btnActivate.Enabled = true;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Logger.Log("Licence activation cancelled", Logger.LogLevel.Info);
                // This closes the dialog the same way as a success, but the caller sees Cancel.
                DialogResult = DialogResult.Cancel;
            }
            catch (Exception ex)
            {
                Logger.Log($"Error closing activation dialog: {ex.Message}", Logger.LogLevel.Error);
                MessageBox.Show($"Error closing activation dialog: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never creates components, so only the base disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Title, prompt, key box, status line and the two buttons, at fixed places in a fixed
        /// dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblPrompt = new System.Windows.Forms.Label();
            this.txtLicenseKey = new System.Windows.Forms.TextBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnActivate = new DAFTAR_AI.Controls.RoundedButton();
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
            this.lblTitle.Text = "Activate DAFTAR AI";
            // 
            // lblPrompt
            // 
            this.lblPrompt.AutoSize = true;
            this.lblPrompt.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPrompt.Location = new System.Drawing.Point(22, 65);
            this.lblPrompt.Name = "lblPrompt";
            this.lblPrompt.TabIndex = 1;
            this.lblPrompt.Text = "Licence key:";
            // 
            // txtLicenseKey
            // 
            this.txtLicenseKey.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtLicenseKey.Location = new System.Drawing.Point(25, 88);
            this.txtLicenseKey.Name = "txtLicenseKey";
            this.txtLicenseKey.Size = new System.Drawing.Size(390, 25);
            this.txtLicenseKey.TabIndex = 2;
            // 
            // lblStatus
            // 
            this.lblStatus.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.ForeColor = System.Drawing.Color.DarkBlue;
            this.lblStatus.Location = new System.Drawing.Point(22, 122);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(395, 56);
            this.lblStatus.TabIndex = 3;
            this.lblStatus.Text = "Enter the licence key you received with your purchase.";
            // 
            // btnActivate
            // 
            this.btnActivate.ButtonType = DAFTAR_AI.Controls.ButtonType.Primary;
            this.btnActivate.Location = new System.Drawing.Point(225, 185);
            this.btnActivate.Name = "btnActivate";
            this.btnActivate.Size = new System.Drawing.Size(90, 30);
            this.btnActivate.TabIndex = 4;
            this.btnActivate.Text = "Activate";
            this.btnActivate.Click += new System.EventHandler(this.btnActivate_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.ButtonType = DAFTAR_AI.Controls.ButtonType.Secondary;
            this.btnCancel.Location = new System.Drawing.Point(325, 185);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(90, 30);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // ActivationForm
            // 
            this.AcceptButton = this.btnActivate;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(440, 230);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblPrompt);
            this.Controls.Add(this.txtLicenseKey);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnActivate);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = System.Drawing.SystemIcons.Application;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ActivationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DAFTAR AI - Activation";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private Label lblTitle;
        private Label lblPrompt;
        /// <summary>
        /// This box is read only when Activate is clicked.
        /// </summary>
        private TextBox txtLicenseKey;
        /// <summary>
        /// Shows the last server answer, so a refusal stays visible after its message box closes.
        /// </summary>
        private Label lblStatus;
        private RoundedButton btnActivate;
        private RoundedButton btnCancel;
    }
}
