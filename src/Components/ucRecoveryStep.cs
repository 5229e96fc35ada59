/*
 * Writes the checked scan results to TargetFolder on a background worker while a 50 ms timer shows
 * the count, the current file and the bytes recovered. Items, TargetFolder and KeepFolderStructure
 * must be set before ShowStep, which reads Items.Count to size the progress bar. Stop, and a trial
 * check after each file, set isCanceled, which the worker passes to each item's file system and
 * which ends its loop. On completion only Next is enabled, and any error that stopped the worker
 * is shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using FileRecovery.Classes;
using CommonLibrary.Components.Steps;

namespace FileRecovery.Components
{
    public class ucRecoveryStep : ucStep
    {
        public List<FileRecovery.Classes.ResultItem> Items { get; set; }
        public bool KeepFolderStructure { get; set; }
        public string TargetFolder { get; set; }
        System.Windows.Forms.Timer timer;
        private System.ComponentModel.BackgroundWorker worker;
        /// <summary>
        /// Item being recovered, set by the worker and read by the timer and by Stop.
        /// </summary>
        private FileRecovery.Classes.ResultItem currentItem;
        /// <summary>
        /// Files processed so far, counted after each RecoverFile call returns. It is the progress
        /// bar value and never exceeds Items.Count.
        /// </summary>
        private int recoveredFiles;
        private bool isCanceled;

        private string sStopConfirmationTitle = StringTranslator.Translate("Confirmation");
        private string sStopConfirmationText = StringTranslator.Translate("Are you sure you want to stop progress?");

        public ucRecoveryStep()
        {
            KeepFolderStructure = false;
            TargetFolder = string.Empty;
            isCanceled = false;
            InitializeComponent();
            btnStop.Text = StringTranslator.Translate(btnStop.Text);
            btnStop.Click += btnStop_Click;

            // Created once here, started only in ShowStep and stopped when the worker completes.
            timer = new Timer();
            timer.Interval = 50;
            timer.Tick += new EventHandler(timer_Tick);
        }

        /// <summary>
        /// Besides setting the flag the worker polls, Stop flags the current item's file system
        /// directly, so the recovery in progress gets the signal without waiting for the worker's
        /// next check.
        /// </summary>
        private void btnStop_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, sStopConfirmationText, sStopConfirmationTitle, MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                isCanceled = true;
                if (currentItem != null)
                {
                    currentItem.FileSystem.isCanceled = true;
                }
                btnStop.Enabled = false;
            }
        }

        /// <summary>
        /// The size label shows the bytes recovered of the current file both as text and as a raw
        /// number, against the file's size. The path label adds the item's folder only when the
        /// folder structure is kept.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            if (Items != null)
            {
                lblTotalFiles.Text = System.String.Format("Total files: {0} of {1}", recoveredFiles, Items.Count);
                pbProgress.Value = recoveredFiles;
            }
            if (currentItem != null)
            {
                lblCurrentFile.Text = System.String.Format("Current File: {0}", currentItem.Element.Name);
                lblSize.Text = System.String.Format("Size: {0} ({1}) of {2}", Utils.SizeToStr(currentItem.FileSystem.RecoveredProgress), currentItem.FileSystem.RecoveredProgress, Utils.SizeToStr(currentItem.Element.Size));
                lblPath.Text = System.String.Format("Path: {0}", TargetFolder + (KeepFolderStructure ? Path.DirectorySeparatorChar + currentItem.Path : ""));
            }
        }

        public override void ShowStep()
        {
            base.BtnsEnableChange(false, false);
            base.ShowStep();

            // The bar has one step per entry in Items, and the timer sets its value to
            // recoveredFiles.
            pbProgress.Maximum = Items.Count;
            pbProgress.Value = 0;
            recoveredFiles = 0;

            // Done before any path is built, since every path below joins TargetFolder to another
            // part with its own separator.
            TargetFolder = StringRemovePathSeparator.RemoveLastPathSeparator(TargetFolder);

            //Timer to refresh values
            this.timer.Start();

            //Background worker to perform operation
            this.worker = new System.ComponentModel.BackgroundWorker();
            this.worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.worker_DoWork);
            this.worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);
            this.worker.RunWorkerAsync();
        }

        void worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Only Next is enabled. A last tick shows the final counts after the timer stops; an
            // error that ended the recovery is shown.
            base.BtnsEnableChange(false, true);
            timer.Stop();
            timer_Tick(null, null);
            if (e.Error != null)
            {
                MessageBox.Show(this.FindForm(), e.Error.Message, StringTranslator.Translate("Error"));
            }
        }

        //Do the recovery operation
        void worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Items are processed in list order. An item is recovered only if it is checked, its
            // first sector's byte offset lies inside the file system and no stop is pending.
            // Example: sector 1000 at 512 bytes per sector starts at 512000, so that item is
            // recovered only when Length exceeds 512000.
            foreach (ResultItem item in Items)
            {
                if (item.IsChecked && (item.Element.FirstFileSector * item.FileSystem.BytesPerSector) < (ulong)item.FileSystem.Length && !isCanceled)
                {
                    currentItem = item;
                    string filepath = TargetFolder;
                    if (KeepFolderStructure)
                    {
                        // If the folder cannot be checked or created, the exception is swallowed
                        // and filepath stays TargetFolder, so the file lands in the target root.
                        try
                        {
                            if (!Directory.Exists(filepath + Path.DirectorySeparatorChar + item.Path))
                            {
                                Directory.CreateDirectory(filepath + Path.DirectorySeparatorChar + item.Path);
                            }
                            filepath += Path.DirectorySeparatorChar + item.Path;
                        }
                        catch { }
                    }

                    // Invalid characters are removed, and then a numeric prefix is added until the
                    // name is free. If "a.jpg" is taken, the file becomes "(1)_a.jpg", then
                    // "(2)_a.jpg" if that is taken too.
                    string cleanFileName = StringPathInvalidCharsRemove.PathInvalidCharsRemove(item.Element.Name);
                    string baseCleanFileName = cleanFileName;
                    int j = 1;
                    while (File.Exists(filepath + Path.DirectorySeparatorChar + baseCleanFileName))
                    {
                        baseCleanFileName = "(" + j.ToString() + ")_" + cleanFileName;
                        j++;
                    }
                    cleanFileName = baseCleanFileName;
                    string outputFile = filepath + Path.DirectorySeparatorChar + cleanFileName;

                    // RecoverFile writes to outputFile and may also hand back a memory stream,
                    // which is closed here.
                    System.IO.MemoryStream output = null;
                    item.FileSystem.RecoverFile(item.Element, outputFile, out output);
                    if (output != null)
                    {
                        output.Close();
                    }
                    recoveredFiles++;

                    // After each file, an expired trial stops the run just as Stop does.
                    if (!isCanceled)
                    {
                        isCanceled = CommonLibrary.Classes.Limitation.GetInstance().TrialExpired(FileRecovery.Properties.Resources.app, 0);
                    }
                }
                // Runs for every item, skipped ones included, so the stop reaches each file system
                // the loop passes before it breaks.
                item.FileSystem.isCanceled = isCanceled;
                if (isCanceled)
                {
                    break;
                }
            }
        }

        #region Designer

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lblTotalFiles;
        private System.Windows.Forms.ProgressBar pbProgress;
        private System.Windows.Forms.Label lblCurrentFile;
        private System.Windows.Forms.Label lblSize;
        private System.Windows.Forms.Label lblPath;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.PictureBox pictureBox1;


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Designer layout. pbProgress gets its Maximum in ShowStep.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTotalFiles = new System.Windows.Forms.Label();
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.lblCurrentFile = new System.Windows.Forms.Label();
            this.lblSize = new System.Windows.Forms.Label();
            this.lblPath = new System.Windows.Forms.Label();
            this.btnStop = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTotalFiles
            // 
            this.lblTotalFiles.AutoSize = true;
            this.lblTotalFiles.Location = new System.Drawing.Point(104, 50);
            this.lblTotalFiles.Name = "lblTotalFiles";
            this.lblTotalFiles.Size = new System.Drawing.Size(55, 13);
            this.lblTotalFiles.TabIndex = 0;
            this.lblTotalFiles.Text = "Total files:";
            // 
            // pbProgress
            // 
            this.pbProgress.Location = new System.Drawing.Point(107, 66);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(339, 23);
            this.pbProgress.TabIndex = 1;
            // 
            // lblCurrentFile
            // 
            this.lblCurrentFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCurrentFile.AutoEllipsis = true;
            this.lblCurrentFile.Location = new System.Drawing.Point(107, 103);
            this.lblCurrentFile.Name = "lblCurrentFile";
            this.lblCurrentFile.Size = new System.Drawing.Size(545, 13);
            this.lblCurrentFile.TabIndex = 2;
            this.lblCurrentFile.Text = "Current File:";
            // 
            // lblSize
            // 
            this.lblSize.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSize.AutoEllipsis = true;
            this.lblSize.Location = new System.Drawing.Point(107, 129);
            this.lblSize.Name = "lblSize";
            this.lblSize.Size = new System.Drawing.Size(545, 13);
            this.lblSize.TabIndex = 3;
            this.lblSize.Text = "Size:";
            // 
            // lblPath
            // 
            this.lblPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPath.AutoEllipsis = true;
            this.lblPath.Location = new System.Drawing.Point(107, 116);
            this.lblPath.Name = "lblPath";
            this.lblPath.Size = new System.Drawing.Size(545, 13);
            this.lblPath.TabIndex = 4;
            this.lblPath.Text = "Path:";
            // 
            // btnStop
            // 
            this.btnStop.Image = global::FileRecovery.Properties.Resources.media_stop_red;
            this.btnStop.Location = new System.Drawing.Point(452, 66);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(75, 23);
            this.btnStop.TabIndex = 7;
            this.btnStop.Text = "&Stop";
            this.btnStop.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnStop.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnStop.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::FileRecovery.Properties.Resources.data_up;
            this.pictureBox1.Location = new System.Drawing.Point(50, 50);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            this.pictureBox1.TabIndex = 8;
            this.pictureBox1.TabStop = false;
            // 
            // ucRecoveryStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.lblPath);
            this.Controls.Add(this.lblSize);
            this.Controls.Add(this.lblCurrentFile);
            this.Controls.Add(this.pbProgress);
            this.Controls.Add(this.lblTotalFiles);
            this.Name = "ucRecoveryStep";
            this.Size = new System.Drawing.Size(712, 440);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
