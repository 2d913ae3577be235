/*
 * Drafts a reply to one incoming (Dairy) letter with the Gemini model through LlmService. The user
 * picks a model, may edit the system instructions, writes his own instructions, may add the
 * letter's OCR text and further reference files (read through OcrProcessor), and presses Generate;
 * the HTML letter that comes back is shown in an editable text box. RegisterViewForm opens the form
 * in one of two modes: Reply (isReply true) saves the letter into the Dispatch folder, enters it in
 * the Dispatch register and marks the Dairy entry replied; Prepare Reply (isReply false) only saves
 * the letter as a draft file where the user chooses and changes no register.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using DAFTAR_AI.Controls;
using DAFTAR_AI.Models;
using DAFTAR_AI.Services;
using DAFTAR_AI.Utilities;

namespace DAFTAR_AI.Forms
{
    /// <summary>
    /// Letter drafting dialog for one Dairy entry. The generated letter lives only in txtLetter
    /// until one of the save paths writes it to a file.
    /// </summary>
    public class LetterGenerationForm : Form
    {
        /// <summary>
        /// Loaded into the editable system instructions box, so changes made there last only for
        /// this dialog. It asks for HTML, which is why the reply is fence-stripped and saved as an
        /// .html file.
        /// </summary>
        private const string DefaultSystemInstructions =
            "You are an assistant drafting official correspondence for an office. Write a formal reply letter " +
            "to the letter described in the reference material, following the user's instructions. Return the " +
            "letter as a complete HTML document (<!DOCTYPE html> with <html>, <head> and <body>) ready to print, " +
            "with date, subject line, salutation, body and closing, and no text outside the HTML.";

        private readonly DataManager dataManager;
        private readonly ExcelManager excelManager;
        /// <summary>
        /// Built per dialog from the API key passed to the constructor.
        /// </summary>
        private readonly LlmService llmService;
        /// <summary>
        /// Supplies the reference text, the OCR source file and the data written into the dispatch
        /// row.
        /// </summary>
        private readonly DairyEntry entry;
        /// <summary>
        /// True for Reply (Save and Dispatch), false for Prepare Reply (Save Draft).
        /// </summary>
        private readonly bool isReply;
        /// <summary>
        /// Full paths of the extra reference files, in the order shown in lstReferences.
        /// </summary>
        private readonly List<string> referenceFiles = new List<string>();

        public LetterGenerationForm(DataManager dataManager, ExcelManager excelManager, string apiKey, DairyEntry entry, bool isReply)
        {
            InitializeComponent();
            this.dataManager = dataManager;
            this.excelManager = excelManager;
            this.entry = entry;
            this.isReply = isReply;
            // The key is only handed to the service here. Problems with it show up when Generate
            // is pressed.
            llmService = new LlmService(apiKey);

            this.Text = isReply ? $"DAFTAR AI - Reply to {entry.DairyNo}" : $"DAFTAR AI - Prepare Reply {entry.DairyNo}";
            this.Icon = SystemIcons.Application;
            lblTitle.Text = isReply ? $"Reply to {entry.DairyNo}" : $"Prepare Reply {entry.DairyNo}";
            btnSave.Text = isReply ? "Save and Dispatch" : "Save Draft";

            // Model names come from the service. The combo is a drop-down list, so only these can
            // be chosen.
            cmbModel.Items.AddRange(llmService.GetAvailableModels());
            cmbModel.SelectedItem = llmService.GetDefaultModel();
            txtSystemInstructions.Text = DefaultSystemInstructions;
            // Built once from the entry. The box is read-only, so this text is always the base
            // reference.
            txtReference.Text = $"Subject: {entry.Subject}{Environment.NewLine}Summary: {entry.Summary}";

            ThemeManager.ApplyFormStyle(this);
            lblTitle.Font = ThemeManager.HeaderFont;
            lblTitle.ForeColor = ThemeManager.PrimaryColor;
            Logger.Log($"Letter generation opened for {entry.DairyNo} ({(isReply ? "reply" : "draft")})", Logger.LogLevel.Info);
        }

        /// <summary>
        /// Sends the instructions and references to the model. A result starting with "Error" (for
        /// example an invalid API key) is shown to the user and leaves no letter; otherwise the
        /// letter is shown without its code fence.
        /// </summary>
        private async void btnGenerate_Click(object sender, EventArgs e)
        {
            try
            {
                // Generate is disabled so a second click cannot start an overlapping request while
                // the awaits run. The finally block turns it back on, even after the early return
                // on an error result.
                btnGenerate.Enabled = false;
                Cursor = Cursors.WaitCursor;

                // A local copy is used so the OCR text is added to the request without changing
                // the reference box.
                string reference = txtReference.Text;
                if (chkIncludeOcr.Checked)
                {
                    string letterPath = entry.LocalFilePath;
                    // OCR runs on a worker thread so the window stays responsive. The path is read
                    // into a local before the lambda.
                    string letterText = await Task.Run(() => new OcrProcessor().PerformOcr(letterPath));
                    reference += Environment.NewLine + "Letter text:" + Environment.NewLine + letterText;
                }

                List<string> additionalReferences = new List<string>();
                // The list is copied because Add and Remove stay clickable during the awaits.
                // Enumerating the live list while it changed would throw.
                foreach (string file in referenceFiles.ToArray())
                {
                    // Files are read one at a time, so the texts reach the model in the same order
                    // as the list.
                    additionalReferences.Add(await Task.Run(() => new OcrProcessor().PerformOcr(file)));
                }

                // SelectedItem as string is null when no model is selected.
                string result = await llmService.GenerateLetterAsync(txtSystemInstructions.Text, txtUserInstructions.Text,
                    reference, cmbModel.SelectedItem as string, additionalReferences);

                // The service reports failures as text, so the prefix check is what separates an
                // error message from a letter.
                if (result.StartsWith("Error"))
                {
                    txtLetter.Text = string.Empty;
                    Logger.Log($"Letter generation failed for {entry.DairyNo}: {result}", Logger.LogLevel.Warning);
                    MessageBox.Show(result, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // CRLF is reduced to LF first so the second replace cannot double it. For example,
                // "a\r\nb\nc" becomes "a\nb\nc" and then "a\r\nb\r\nc", which the multiline box
                // shows as three lines.
                txtLetter.Text = StripCodeFence(result).Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
                Logger.Log($"Letter generated for {entry.DairyNo}", Logger.LogLevel.Info);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error generating letter: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in btnGenerate_Click: " + ex.Message, Logger.LogLevel.Error);
            }
            finally
            {
                btnGenerate.Enabled = true;
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Drops a leading code fence line such as "```html" and, when present, the closing fence.
        /// </summary>
        private static string StripCodeFence(string text)
        {
            string letter = text.Trim();
            if (!letter.StartsWith("```"))
            {
                return letter;
            }
            // The whole fence line is dropped, including any "\r" before its "\n". For example,
            // "```html\n<html>…</html>\n```" becomes "<html>…</html>". A lone "```" with no line
            // break becomes empty.
            int lineEnd = letter.IndexOf('\n');
            letter = lineEnd < 0 ? string.Empty : letter.Substring(lineEnd + 1).TrimEnd();
            if (letter.EndsWith("```"))
            {
                letter = letter.Substring(0, letter.Length - 3);
            }
            return letter.Trim();
        }

        private void btnAddReference_Click(object sender, EventArgs e)
        {
            try
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    dialog.Title = "Add Reference Files";
                    dialog.Filter = "Documents (*.pdf;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.bmp)|*.pdf;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.bmp|All files (*.*)|*.*";
                    dialog.Multiselect = true;
                    if (dialog.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                    foreach (string file in dialog.FileNames)
                    {
                        // The same full path is not added twice; the check is an exact string
                        // comparison.
                        if (!referenceFiles.Contains(file))
                        {
                            referenceFiles.Add(file);
                            // The list shows only the file name. The full path is kept at the same
                            // index in referenceFiles.
                            lstReferences.Items.Add(Path.GetFileName(file));
                            Logger.Log($"Reference file added: {file}", Logger.LogLevel.Info);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error adding reference files: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in btnAddReference_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        private void btnRemoveReference_Click(object sender, EventArgs e)
        {
            try
            {
                int index = lstReferences.SelectedIndex;
                if (index < 0)
                {
                    MessageBox.Show("Please select a reference file first.", "No Selection", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                Logger.Log($"Reference file removed: {referenceFiles[index]}", Logger.LogLevel.Info);
                // Both lists lose the same index, which keeps them aligned.
                referenceFiles.RemoveAt(index);
                lstReferences.Items.RemoveAt(index);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error removing reference file: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in btnRemoveReference_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Save and Dispatch (Reply) or Save Draft (Prepare Reply); both need a generated letter.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Whitespace-only text counts as no letter.
                if (string.IsNullOrWhiteSpace(txtLetter.Text))
                {
                    MessageBox.Show("Please generate a letter first.", "No Letter", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (isReply)
                {
                    // The reply path sets the dialog result itself, so nothing more follows here.
                    SaveAndDispatch();
                    return;
                }

                using (SaveFileDialog dialog = new SaveFileDialog())
                {
                    dialog.Title = "Save Draft";
                    dialog.Filter = "HTML files (*.html)|*.html";
                    // Suggests a name from the Dairy number. The form stays open after a draft is
                    // saved, so it can be saved again.
                    dialog.FileName = $"Reply_{entry.DairyNo}.html";
                    if (dialog.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                    WriteLetter(dialog.FileName);
                    MessageBox.Show($"Draft saved to {dialog.FileName}", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error saving letter: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in btnSave_Click: " + ex.Message, Logger.LogLevel.Error);
            }
        }

        /// <summary>
        /// Writes the letter as it stands in the text box to the given file.
        /// </summary>
        private void WriteLetter(string path)
        {
            // Writes the box as the user last edited it, not the raw model output. An existing
            // file is replaced.
            File.WriteAllText(path, txtLetter.Text);
            Logger.Log($"Letter for {entry.DairyNo} written to {path}", Logger.LogLevel.Info);
        }

        /// <summary>
        /// Copies the letter into the Dispatch folder, adds the dispatch row replying to the entry
        /// and marks the entry replied, then closes the dialog with OK. AddDispatchEntry may replace
        /// the new dispatch number with the one already stored for this letter, so the number is
        /// read back from the entry after it.
        /// </summary>
        private void SaveAndDispatch()
        {
            // A folder with a random name lets the file carry the fixed name Reply_{DairyNo}.html
            // without clashing with other temporary files.
            string tempFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(tempFolder);
            try
            {
                string tempFile = Path.Combine(tempFolder, $"Reply_{entry.DairyNo}.html");
                WriteLetter(tempFile);
                // The returned path inside the Dispatch folder is what the row stores. The
                // temporary copy is removed in the finally block.
                string savedPath = dataManager.SaveDispatchFile(tempFile);

                DispatchEntry dispatch = new DispatchEntry
                {
                    DispatchNo = DispatchEntry.GenerateDispatchNo(entry.Category),
                    SentTo = entry.ReceivedFrom,
                    Subject = "Re: " + entry.Subject,
                    Summary = string.IsNullOrWhiteSpace(txtUserInstructions.Text) ? $"Reply to {entry.DairyNo}" : txtUserInstructions.Text.Trim(),
                    Category = entry.Category,
                    LocalFilePath = savedPath,
                    ReplyToDairyNo = entry.DairyNo
                };
                excelManager.AddDispatchEntry(dataManager.GetDispatchRegisterPath(), dispatch);
                excelManager.UpdateDairyEntryWithReply(dataManager.GetDairyRegisterPath(), entry.DairyNo, dispatch.DispatchNo);
                Logger.Log($"Reply {dispatch.DispatchNo} dispatched for {entry.DairyNo}", Logger.LogLevel.Info);

                MessageBox.Show($"Reply saved and dispatched as {dispatch.DispatchNo}.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // No Close call is needed: setting DialogResult ends a dialog shown with
                // ShowDialog.
                DialogResult = DialogResult.OK;
            }
            finally
            {
                // Runs on success and after an exception alike, removing the temporary folder
                // together with its file.
                Directory.Delete(tempFolder, true);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // This is the button labelled Close, so any letter not yet saved is dropped.
                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error closing: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("Error in btnCancel_Click: " + ex.Message, Logger.LogLevel.Error);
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
        /// Inputs on the left (model, instructions, reference, extra files, Generate), the letter on
        /// the right, and the save and cancel buttons at the bottom right.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblModel = new System.Windows.Forms.Label();
            this.cmbModel = new System.Windows.Forms.ComboBox();
            this.lblSystemInstructions = new System.Windows.Forms.Label();
            this.txtSystemInstructions = new System.Windows.Forms.TextBox();
            this.lblUserInstructions = new System.Windows.Forms.Label();
            this.txtUserInstructions = new System.Windows.Forms.TextBox();
            this.lblReference = new System.Windows.Forms.Label();
            this.txtReference = new System.Windows.Forms.TextBox();
            this.chkIncludeOcr = new System.Windows.Forms.CheckBox();
            this.lblReferences = new System.Windows.Forms.Label();
            this.lstReferences = new System.Windows.Forms.ListBox();
            this.btnAddReference = new DAFTAR_AI.Controls.RoundedButton();
            this.btnRemoveReference = new DAFTAR_AI.Controls.RoundedButton();
            this.btnGenerate = new DAFTAR_AI.Controls.RoundedButton();
            this.lblLetter = new System.Windows.Forms.Label();
            this.txtLetter = new System.Windows.Forms.TextBox();
            this.btnSave = new DAFTAR_AI.Controls.RoundedButton();
            this.btnCancel = new DAFTAR_AI.Controls.RoundedButton();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Bold);
            this.lblTitle.ForeColor = System.Drawing.Color.RoyalBlue;
            this.lblTitle.Location = new System.Drawing.Point(20, 12);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Text = "Reply";
            // 
            // lblModel
            // 
            this.lblModel.AutoSize = true;
            this.lblModel.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.lblModel.Location = new System.Drawing.Point(20, 63);
            this.lblModel.Name = "lblModel";
            this.lblModel.Text = "Model";
            // 
            // cmbModel
            // 
            this.cmbModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbModel.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.cmbModel.Location = new System.Drawing.Point(130, 60);
            this.cmbModel.Name = "cmbModel";
            this.cmbModel.Size = new System.Drawing.Size(350, 25);
            this.cmbModel.TabIndex = 0;
            // 
            // lblSystemInstructions
            // 
            this.lblSystemInstructions.AutoSize = true;
            this.lblSystemInstructions.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.lblSystemInstructions.Location = new System.Drawing.Point(20, 95);
            this.lblSystemInstructions.Name = "lblSystemInstructions";
            this.lblSystemInstructions.Text = "System Instructions";
            // 
            // txtSystemInstructions
            // 
            this.txtSystemInstructions.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtSystemInstructions.Location = new System.Drawing.Point(20, 115);
            this.txtSystemInstructions.Multiline = true;
            this.txtSystemInstructions.Name = "txtSystemInstructions";
            this.txtSystemInstructions.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSystemInstructions.Size = new System.Drawing.Size(460, 90);
            this.txtSystemInstructions.TabIndex = 1;
            // 
            // lblUserInstructions
            // 
            this.lblUserInstructions.AutoSize = true;
            this.lblUserInstructions.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.lblUserInstructions.Location = new System.Drawing.Point(20, 215);
            this.lblUserInstructions.Name = "lblUserInstructions";
            this.lblUserInstructions.Text = "User Instructions";
            // 
            // txtUserInstructions
            // 
            this.txtUserInstructions.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtUserInstructions.Location = new System.Drawing.Point(20, 235);
            this.txtUserInstructions.Multiline = true;
            this.txtUserInstructions.Name = "txtUserInstructions";
            this.txtUserInstructions.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtUserInstructions.Size = new System.Drawing.Size(460, 90);
            this.txtUserInstructions.TabIndex = 2;
            // 
            // lblReference
            // 
            this.lblReference.AutoSize = true;
            this.lblReference.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.lblReference.Location = new System.Drawing.Point(20, 335);
            this.lblReference.Name = "lblReference";
            this.lblReference.Text = "Reference (the letter)";
            // 
            // txtReference
            // 
            this.txtReference.BackColor = System.Drawing.Color.AliceBlue;
            this.txtReference.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtReference.Location = new System.Drawing.Point(20, 355);
            this.txtReference.Multiline = true;
            this.txtReference.Name = "txtReference";
            this.txtReference.ReadOnly = true;
            this.txtReference.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtReference.Size = new System.Drawing.Size(460, 70);
            this.txtReference.TabIndex = 3;
            // 
            // chkIncludeOcr
            // 
            this.chkIncludeOcr.AutoSize = true;
            this.chkIncludeOcr.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkIncludeOcr.Location = new System.Drawing.Point(20, 432);
            this.chkIncludeOcr.Name = "chkIncludeOcr";
            this.chkIncludeOcr.TabIndex = 4;
            this.chkIncludeOcr.Text = "Include letter text (OCR)";
            // 
            // lblReferences
            // 
            this.lblReferences.AutoSize = true;
            this.lblReferences.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.lblReferences.Location = new System.Drawing.Point(20, 460);
            this.lblReferences.Name = "lblReferences";
            this.lblReferences.Text = "Additional Reference Files";
            // 
            // lstReferences
            // 
            this.lstReferences.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lstReferences.Location = new System.Drawing.Point(20, 480);
            this.lstReferences.Name = "lstReferences";
            this.lstReferences.Size = new System.Drawing.Size(350, 80);
            this.lstReferences.TabIndex = 5;
            // 
            // btnAddReference
            // 
            this.btnAddReference.ButtonType = DAFTAR_AI.Controls.ButtonType.Secondary;
            this.btnAddReference.Location = new System.Drawing.Point(380, 480);
            this.btnAddReference.Name = "btnAddReference";
            this.btnAddReference.Size = new System.Drawing.Size(100, 30);
            this.btnAddReference.TabIndex = 6;
            this.btnAddReference.Text = "Add";
            this.btnAddReference.Click += new System.EventHandler(this.btnAddReference_Click);
            // 
            // btnRemoveReference
            // 
            this.btnRemoveReference.ButtonType = DAFTAR_AI.Controls.ButtonType.Secondary;
            this.btnRemoveReference.Location = new System.Drawing.Point(380, 518);
            this.btnRemoveReference.Name = "btnRemoveReference";
            this.btnRemoveReference.Size = new System.Drawing.Size(100, 30);
            this.btnRemoveReference.TabIndex = 7;
            this.btnRemoveReference.Text = "Remove";
            this.btnRemoveReference.Click += new System.EventHandler(this.btnRemoveReference_Click);
            // 
            // btnGenerate
            // 
            this.btnGenerate.ButtonType = DAFTAR_AI.Controls.ButtonType.Primary;
            this.btnGenerate.Location = new System.Drawing.Point(20, 575);
            this.btnGenerate.Name = "btnGenerate";
            this.btnGenerate.Size = new System.Drawing.Size(460, 35);
            this.btnGenerate.TabIndex = 8;
            this.btnGenerate.Text = "Generate";
            this.btnGenerate.Click += new System.EventHandler(this.btnGenerate_Click);
            // 
            // lblLetter
            // 
            this.lblLetter.AutoSize = true;
            this.lblLetter.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.lblLetter.Location = new System.Drawing.Point(500, 63);
            this.lblLetter.Name = "lblLetter";
            this.lblLetter.Text = "Generated Letter (HTML)";
            // 
            // txtLetter
            // 
            this.txtLetter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLetter.Font = new System.Drawing.Font("Consolas", 9F);
            this.txtLetter.Location = new System.Drawing.Point(500, 85);
            this.txtLetter.Multiline = true;
            this.txtLetter.Name = "txtLetter";
            this.txtLetter.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtLetter.Size = new System.Drawing.Size(480, 525);
            this.txtLetter.TabIndex = 9;
            this.txtLetter.WordWrap = false;
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.ButtonType = DAFTAR_AI.Controls.ButtonType.Primary;
            this.btnSave.Location = new System.Drawing.Point(700, 630);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(150, 35);
            this.btnSave.TabIndex = 10;
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.ButtonType = DAFTAR_AI.Controls.ButtonType.Secondary;
            this.btnCancel.Location = new System.Drawing.Point(860, 630);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(120, 35);
            this.btnCancel.TabIndex = 11;
            this.btnCancel.Text = "Close";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // LetterGenerationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 680);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblModel);
            this.Controls.Add(this.cmbModel);
            this.Controls.Add(this.lblSystemInstructions);
            this.Controls.Add(this.txtSystemInstructions);
            this.Controls.Add(this.lblUserInstructions);
            this.Controls.Add(this.txtUserInstructions);
            this.Controls.Add(this.lblReference);
            this.Controls.Add(this.txtReference);
            this.Controls.Add(this.chkIncludeOcr);
            this.Controls.Add(this.lblReferences);
            this.Controls.Add(this.lstReferences);
            this.Controls.Add(this.btnAddReference);
            this.Controls.Add(this.btnRemoveReference);
            this.Controls.Add(this.btnGenerate);
            this.Controls.Add(this.lblLetter);
            this.Controls.Add(this.txtLetter);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.MinimumSize = new System.Drawing.Size(1016, 719);
            this.Name = "LetterGenerationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Letter Generation";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private Label lblTitle;
        private Label lblModel;
        /// <summary>
        /// A drop-down list, so the model cannot be typed freely.
        /// </summary>
        private ComboBox cmbModel;
        private Label lblSystemInstructions;
        private TextBox txtSystemInstructions;
        private Label lblUserInstructions;
        /// <summary>
        /// Sent to the model, and also used as the dispatch summary when a reply is saved.
        /// </summary>
        private TextBox txtUserInstructions;
        private Label lblReference;
        /// <summary>
        /// Read-only primary reference: the letter's subject and summary.
        /// </summary>
        private TextBox txtReference;
        /// <summary>
        /// When checked, every Generate runs OCR on the entry's own file again and adds that text
        /// to the reference.
        /// </summary>
        private CheckBox chkIncludeOcr;
        private Label lblReferences;
        /// <summary>
        /// Shows file names at the same indexes as referenceFiles.
        /// </summary>
        private ListBox lstReferences;
        private RoundedButton btnAddReference;
        private RoundedButton btnRemoveReference;
        /// <summary>
        /// Disabled while a generation is running.
        /// </summary>
        private RoundedButton btnGenerate;
        private Label lblLetter;
        /// <summary>
        /// The generated letter, editable before saving; empty until a generation succeeds.
        /// </summary>
        private TextBox txtLetter;
        /// <summary>
        /// "Save and Dispatch" for a reply, "Save Draft" for a prepared reply.
        /// </summary>
        private RoundedButton btnSave;
        private RoundedButton btnCancel;
    }
}
