/*
 * Holds the chosen target folder and the keep-structure flag, which the wizard reads. The folder
 * can be typed in or picked in a folder browser. Any text change, and each display of the step,
 * re-checks the folder through UpdateButtons.
 */
namespace FileRecovery.Components
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using FileRecovery.Classes;
    using CommonLibrary.Components.Steps;

    /// <summary>
    /// Wizard step between the results and the recovery: the folder that the checked files are written
    /// into, and whether their folder structure is kept. Next is enabled once the folder exists.
    /// </summary>
    public class ucTargetFolderStep : ucStep
    {
        private Label lblFolder; private TextBox tbFolder; private Button btnBrowse; private CheckBox cbKeepFolderStructure; private PictureBox pictureBox1;

        public string TargetFolder
        {
            get { return tbFolder.Text; }
        }

        public bool KeepFolderStructure
        {
            get { return cbKeepFolderStructure.Checked; }
        }

        public ucTargetFolderStep()
        {
            InitializeComponent();
            lblFolder.Text = StringTranslator.Translate(lblFolder.Text);
            btnBrowse.Text = StringTranslator.Translate(btnBrowse.Text);
            cbKeepFolderStructure.Text = StringTranslator.Translate(cbKeepFolderStructure.Text);
            // Every edit of the text, including one made by the Browse dialog, re-checks whether
            // the folder exists.
            tbFolder.TextChanged += (sender, e) => UpdateButtons();
            btnBrowse.Click += btnBrowse_Click;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                // The dialog opens at the folder already typed. Assigning its result to
                // tbFolder.Text fires TextChanged, which updates the buttons.
                dialog.SelectedPath = tbFolder.Text;
                // Passing the containing form as owner keeps the dialog modal to that window.
                if (dialog.ShowDialog(this.FindForm()) == DialogResult.OK)
                {
                    tbFolder.Text = dialog.SelectedPath;
                }
            }
        }

        private void UpdateButtons()
        {
            // Empty text is rejected first. Directory.Exists returns false for a path that does
            // not exist, is invalid, or cannot be accessed, so any of these leaves the button
            // disabled.
            base.BtnsEnableChange(true, tbFolder.Text.Length > 0 && Directory.Exists(tbFolder.Text));
        }

        public override void ShowStep()
        {
            // The check is repeated on each visit because the folder may have been created or
            // removed while the step was hidden.
            UpdateButtons();
            base.ShowStep();
        }

        private void InitializeComponent()
        {
            this.lblFolder = new System.Windows.Forms.Label();
            this.tbFolder = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.cbKeepFolderStructure = new System.Windows.Forms.CheckBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // lblFolder
            // 
            this.lblFolder.AutoSize = true;
            this.lblFolder.Location = new System.Drawing.Point(104, 50);
            this.lblFolder.Name = "lblFolder";
            this.lblFolder.Text = "Recover the checked files into the folder:";
            // 
            // tbFolder
            // 
            this.tbFolder.Location = new System.Drawing.Point(107, 68);
            this.tbFolder.Name = "tbFolder";
            this.tbFolder.Size = new System.Drawing.Size(339, 20);
            this.tbFolder.TabIndex = 0;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(452, 66);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(75, 23);
            this.btnBrowse.TabIndex = 1;
            this.btnBrowse.Text = "&Browse...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            // 
            // cbKeepFolderStructure
            // 
            this.cbKeepFolderStructure.AutoSize = true;
            this.cbKeepFolderStructure.Location = new System.Drawing.Point(107, 98);
            this.cbKeepFolderStructure.Name = "cbKeepFolderStructure";
            this.cbKeepFolderStructure.TabIndex = 2;
            this.cbKeepFolderStructure.Text = "Keep folder structure";
            this.cbKeepFolderStructure.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::FileRecovery.Properties.Resources.data_up;
            this.pictureBox1.Location = new System.Drawing.Point(50, 50);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            this.pictureBox1.TabStop = false;
            // 
            // ucTargetFolderStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.cbKeepFolderStructure);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.tbFolder);
            this.Controls.Add(this.lblFolder);
            this.Name = "ucTargetFolderStep";
            this.Size = new System.Drawing.Size(591, 509);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
