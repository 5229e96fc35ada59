/*
 * Scans every partition of selectedDrive for deleted files on a background worker, collecting them
 * in Items with running totals, while a 50 ms timer on the UI thread copies those shared fields
 * into labels. ShowStep must run first: it resets Items, the totals and the stop flag, then starts
 * the timer and the worker. When the fast scan ends, a sector-wise full scan may follow on a
 * second worker, appending lost files to the same Items. SetAllControlsToStop closes the step,
 * moving the wizard back if Items stayed empty and forward otherwise. The stop flag is polled by
 * both workers and forwarded by the timer to the file system in use.
 */
namespace FileRecovery.Components
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using FileRecovery.Classes;
    using CommonLibrary.Components.Steps;

    public class ucFastScanStep : ucStep
    {
        /// <summary>
        /// Results of the step: deleted files from the fast scan and, after a full scan, lost files
        /// too. A new list is made on each ShowStep.
        /// </summary>
        public List<ResultItem> Items;
        /// <summary>
        /// Sum of the sizes of all items added to Items.
        /// </summary>
        public long TotalDeletedSize;
        /// <summary>
        /// Sum of the sizes of every nonempty file seen, deleted or not, plus every lost file added
        /// by the full scan.
        /// </summary>
        public long TotalSize;
        private System.ComponentModel.BackgroundWorker worker;
        private System.ComponentModel.BackgroundWorker fullScanWorker;
        /// <summary>
        /// The single stop signal. The workers poll it, and the timer passes it on to the file
        /// system being scanned.
        /// </summary>
        private bool isCanceled;
        private Timer timer;
        /// <summary>
        /// Count of nonempty files seen, including those not added to Items, so it is never less
        /// than Items.Count.
        /// </summary>
        private long totalFiles;
        /// <summary>
        /// File system of the partition being scanned, set by whichever worker runs and read by the
        /// timer, which shows its entry count and passes it the stop flag. It is null until the
        /// first partition is opened, and the timer then shows 0 entries.
        /// </summary>
        private FileSystem currentFileSystem;
        private System.ComponentModel.IContainer components;
        private ProgressBar pbScan;
        private Label lblProgress;
        private Label lblEntriesCount;
        private PictureBox pictureBox1;
        private Label lblScanPartition;
        private Label lblTotalElements;
        private Button btnStop;
        private Label lblDeletedElements;
        private CommonLibrary.Components.ucBufferedPanel pnlFullScan;
        private Label lblFullScan;
        private Label lblFound;
        private CommonLibrary.Components.ucHorizontalSeparator ucHorizontalSeparator1;
        private Label lblSignatures;
        /// <summary>
        /// Caption of the partition being scanned, written by the workers and shown by the timer.
        /// </summary>
        private string partitionNameScan = "";

        public Drive selectedDrive { get; set; }

        //Language constants
        private string sScanDiskPartition = StringTranslator.Translate("Scan disk partition: {0}");
        private string sFoundElements = StringTranslator.Translate("Found entries: {0}");
        /// <summary>
        /// Placeholders are filled by timer_Tick: {0} is a count and {1} a size text from
        /// Utils.SizeToStr.
        /// </summary>
        private string sTotalElements = StringTranslator.Translate("Total files: {0} [{1}]");
        private string sDeletedElements = StringTranslator.Translate("Deleted files: {0} [{1}]");
        private string sStopConfirmationTitle = StringTranslator.Translate("Confirmation");
        private string sStopConfirmationText = StringTranslator.Translate("Are you sure you want to stop progress?");
        /// <summary>
        /// {2} is the whole-number percentage computed in timer_Tick.
        /// </summary>
        private string sFullScan = StringTranslator.Translate("Full scan: {0} of {1} ({2}%) sectors finished.");
        private string sSignatures = StringTranslator.Translate("Signatures in db: {0}");

        /// <summary>
        /// Designer text is passed through StringTranslator at run time. The Stop and disposal
        /// handlers are attached once here, while the timer and workers are made anew in each
        /// ShowStep.
        /// </summary>
        public ucFastScanStep()
        {
            InitializeComponent();
            lblProgress.Text = StringTranslator.Translate(lblProgress.Text); //Translate not supported on designer
            btnStop.Text = StringTranslator.Translate(btnStop.Text);
            this.Disposed += ucFastScanStep_Disposed;
            btnStop.Click += btnStop_Click;
        }

        /// <summary>
        /// Stopping needs confirmation, and the button is then disabled so the flag is set only
        /// once. The workers notice it at their next check, not at once.
        /// </summary>
        private void btnStop_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, sStopConfirmationText, sStopConfirmationTitle, MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                isCanceled = true;
                btnStop.Enabled = false;
            }
        }

        /// <summary>
        /// Disposal counts as a stop, so workers still running end their loops, and stopping the
        /// timer ends its writes to the labels.
        /// </summary>
        void ucFastScanStep_Disposed(object sender, EventArgs e)
        {
            isCanceled = true;
            if (timer != null)
            {
                timer.Stop();
            }
        }

        public override void ShowStep()
        {
            // State is reset before the timer starts, because timer_Tick reads Items.Count and
            // would fail on a null list.
            Items = new List<ResultItem>();
            pnlFullScan.Visible = false;
            TotalDeletedSize = 0;
            TotalSize = 0;
            totalFiles = 0;
            isCanceled = false;
            partitionNameScan = "";
            currentFileSystem = null;

            // Both wizard buttons stay disabled until SetAllControlsToStop enables one of them.
            base.BtnsEnableChange(false, false);

            // The bar gets no values during either scan. It is filled to Maximum only when the
            // step completes with results.
            pbScan.Style = ProgressBarStyle.Marquee;
            btnStop.Enabled = true;

            //Timer to refresh values
            timer = new Timer();
            timer.Interval = 50;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();

            //Background worker to perform operation
            worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += new System.ComponentModel.DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.RunWorkerAsync();

            base.ShowStep();
        }

        /// <summary>
        /// Runs on the UI thread every 50 ms. Apart from forwarding isCanceled, it only reads the
        /// fields the workers write.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            lblScanPartition.Text = string.Format(sScanDiskPartition, partitionNameScan);
            lblEntriesCount.Text = string.Format(sFoundElements, currentFileSystem == null ? 0 : currentFileSystem.Files.Count);
            lblTotalElements.Text = string.Format(sTotalElements, totalFiles, Utils.SizeToStr(TotalSize));
            lblDeletedElements.Text = string.Format(sDeletedElements, Items.Count, Utils.SizeToStr(TotalDeletedSize));
            if (currentFileSystem != null)
            {
                currentFileSystem.isCanceled = isCanceled;
                if (currentFileSystem.fullScan != null)
                {
                    // Integer percentage, with Math.Max avoiding a division by zero while the
                    // sector total is 0. For example, 999 of 1000 sectors gives 99900 / 1000 = 99,
                    // and 0 total sectors gives 0.
                    ulong percentageSectors = (currentFileSystem.fullScan.sectorsDone * 100) / Math.Max((ulong)1, currentFileSystem.fullScan.totalDiskSectors);
                    lblFound.Text = string.Format(sFoundElements, currentFileSystem.fullScan.lostFiles.Count);
                    lblFullScan.Text = string.Format(sFullScan, currentFileSystem.fullScan.sectorsDone, currentFileSystem.fullScan.totalDiskSectors, percentageSectors);
                    lblSignatures.Text = string.Format(sSignatures, SigHelper.FileSignatures.Count); 
                }
            }
        }

        /// <summary>
        /// Builds the folder path of an entry by walking ParentDirectoryID links upward, prepending
        /// each parent's name and skipping the root; the entry's own name is not included. Example:
        /// file 9 in 7 "Photos", whose parent is 3 "Home", whose parent is root 1 with no parent in
        /// entries, gives "Photos", then "Home" + separator + "Photos", and root 1 adds nothing. An
        /// unknown reference yields an empty string.
        /// </summary>
        private string GetPath(ulong reference, ulong rootid, Dictionary<ulong, FileSystemElement> entries)
        {
            string result = "";
            if (entries.ContainsKey(reference))
            {
                FileSystemElement e = entries[reference];
                while(entries.ContainsKey(e.ParentDirectoryID))
                {
                    e = entries[e.ParentDirectoryID];
                    if (e.FileReference != rootid)
                    {
                        result = e.Name + (result.Length > 0 ? Path.DirectorySeparatorChar.ToString() : "") + result;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Common disable/enable buttons when scan finish
        /// </summary>
        private void SetAllControlsToStop()
        {
            try
            {
                // With no results, only Back is enabled. The user is told unless they stopped the
                // scan, and the wizard returns to the previous step.
                if (Items.Count == 0)
                {
                    base.BtnsEnableChange(true, false);
                    if (!isCanceled)
                    {
                        System.Windows.Forms.MessageBox.Show(this.FindForm(), StringTranslator.Translate("Could not find the deleted files or File System is not supported."));
                    }
                    timer.Stop();
                    GetWizard().Back();
                }
                else
                {
                    // With results, only Next is enabled and the bar is filled. One last tick
                    // after the timer stops shows the final counts, and then the wizard moves on.
                    base.BtnsEnableChange(false, true);
                    pbScan.Style = ProgressBarStyle.Continuous;
                    pbScan.Value = pbScan.Maximum;
                    btnStop.Enabled = false;
                    timer.Stop();
                    timer_Tick(timer, null);
                    base.StepBottomText = StringTranslator.Translate("Scan is completed. Now preparing file list, please wait...");
                    GetWizard().Next();
                }
            }
            catch { }
        }

        void worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // A full scan starts without asking when the fast scan found nothing. Otherwise the
            // user chooses, and declining finishes the step at once. After Stop, none starts.
            bool doFullScan = Items.Count == 0 && !isCanceled;
            if (!doFullScan && !isCanceled && MessageBox.Show(this.FindForm(), StringTranslator.Translate("We can find more files if you perform a full disk scan.") + "\r\n" + StringTranslator.Translate("Notice: Full scan can take several hours."), StringTranslator.Translate("Execute sector-wise search?"), MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                doFullScan = true;
            }
            else if (!doFullScan)
            {
                SetAllControlsToStop();
            }

            if (doFullScan)
            {
                // Shown only for a full scan. Its labels are filled by timer_Tick once fullScan
                // exists on the current file system.
                pnlFullScan.Visible = true;

                fullScanWorker = new System.ComponentModel.BackgroundWorker();
                fullScanWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(fullScanWorker_DoWork);
                fullScanWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(fullScanWorker_RunWorkerCompleted);
                fullScanWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Ends the step however the full scan finished, including after Stop.
        /// </summary>
        void fullScanWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            SetAllControlsToStop();
        }

        /// <summary>
        /// Returns the name of the partition's first logical drive, or the partition's own Name
        /// when it has none.
        /// </summary>
        string GetDriveName(PartitionDrive drive)
        {
            string str = drive.Name;
            foreach (LogicalDrive ldrive in drive.GetLogicalDrives())
            {
                str = ldrive.Name;
                break; //Get first
            }
            return str;
        }

        /// <summary>
        /// A second pass over the same partitions. Items, counts and totals keep their fast-scan
        /// values and grow from there.
        /// </summary>
        void fullScanWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            foreach (PartitionDrive pdrive in this.selectedDrive.GetPartitions())
            {
                this.partitionNameScan = pdrive.Caption;
                FileSystem fileSystem = pdrive.GetFileSystem();
                currentFileSystem = fileSystem;
                // Lost files are read from currentFileSystem.fullScan after this call returns.
                fileSystem.BeginFullScan();
                string drivename = GetDriveName(pdrive);
                foreach(LostFileInfo info in currentFileSystem.fullScan.lostFiles.Values)
                {
                    // Unlike the fast scan, no extension filter applies. Every lost file with a
                    // nonzero size becomes a deleted element starting at its sector, is added to
                    // Items and counts in both totals.
                    if (info.Size > 0)
                    {
                        totalFiles++;

                        FileSystemElement elem = new FileSystemElement();
                        elem.FileReference = info.FileReference;
                        elem.FirstFileSector = info.SectorNumber;
                        elem.Name = info.FileName;
                        elem.IsDeleted = true;
                        elem.IsFile = true;
                        elem.Size = (long)info.Size;

                        // Every lost file gets the fixed path "Lost Files" rather than a GetPath
                        // result.
                        ResultItem item = new ResultItem()
                        {
                            Element = elem,
                            FileSystem = fileSystem,
                            IsChecked = false,
                            Path = "Lost Files",
                            Type = Helper.ExtensionsHelper.GetDescription(elem.Extension).Description,
                            Drive = drivename,
                            Category = Helper.ExtensionsHelper.GetDescription(elem.Extension).Category
                        };
                        Items.Add(item);
                        TotalDeletedSize += (long)info.Size;
                        TotalSize += (long)info.Size;
                    }
                }

                // Stop is checked here only between partitions. While a partition is scanned, the
                // flag reaches its file system only through timer_Tick.
                if (isCanceled)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// The fast pass reads each partition's whole entry table, keyed by file reference, and
        /// then walks it once.
        /// </summary>
        void worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            foreach (PartitionDrive pdrive in this.selectedDrive.GetPartitions())
            {
                pdrive.Clear();
                this.partitionNameScan = pdrive.Caption;
                FileSystem fileSystem = pdrive.GetFileSystem();
                currentFileSystem = fileSystem;
                Dictionary<ulong, FileSystemElement> entries = currentFileSystem.GetFiles(pdrive.Caption);
                string drivename = GetDriveName(pdrive);
                foreach (FileSystemElement elem in entries.Values)
                {
                    // Only files with data count. Deleted files are kept only when
                    // MainForm.ExtensionExists accepts their extension, and all other files still
                    // add to totalFiles and TotalSize.
                    if (elem.IsFile && elem.Size > 0)
                    {
                        totalFiles++;
                        if (elem.IsDeleted && MainForm.ExtensionExists(elem.Extension))
                        {
                            // The path comes from GetPath over the same entries dictionary, so it
                            // is relative to the partition root.
                            ResultItem item = new ResultItem()
                            {
                                Element = elem, 
                                FileSystem = fileSystem,
                                IsChecked = false, 
                                Path = GetPath(elem.FileReference, currentFileSystem.RootDirectoryID, entries), 
                                Type = Helper.ExtensionsHelper.GetDescription(elem.Extension).Description,
                                Drive = drivename,
                                Category = Helper.ExtensionsHelper.GetDescription(elem.Extension).Category
                            };
                            Items.Add(item);
                            TotalDeletedSize += elem.Size;
                        }
                        TotalSize += elem.Size;
                    }
                    // Checked after every entry, so Stop ends the loop after the current entry,
                    // and the outer check then skips the remaining partitions.
                    if (isCanceled)
                    {
                        break;
                    }
                }

                if (isCanceled)
                {
                    break;
                }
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

        /// <summary>
        /// Designer layout. pnlFullScan is created visible here, but ShowStep hides it until a full
        /// scan starts.
        /// </summary>
        private void InitializeComponent()
        {
            this.pbScan = new System.Windows.Forms.ProgressBar();
            this.lblProgress = new System.Windows.Forms.Label();
            this.lblEntriesCount = new System.Windows.Forms.Label();
            this.lblScanPartition = new System.Windows.Forms.Label();
            this.lblTotalElements = new System.Windows.Forms.Label();
            this.lblDeletedElements = new System.Windows.Forms.Label();
            this.btnStop = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pnlFullScan = new CommonLibrary.Components.ucBufferedPanel();
            this.lblSignatures = new System.Windows.Forms.Label();
            this.ucHorizontalSeparator1 = new CommonLibrary.Components.ucHorizontalSeparator();
            this.lblFound = new System.Windows.Forms.Label();
            this.lblFullScan = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pnlFullScan.SuspendLayout();
            this.SuspendLayout();
            // 
            // pbScan
            // 
            this.pbScan.Location = new System.Drawing.Point(107, 66);
            this.pbScan.Name = "pbScan";
            this.pbScan.Size = new System.Drawing.Size(339, 23);
            this.pbScan.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pbScan.TabIndex = 0;
            // 
            // lblProgress
            // 
            this.lblProgress.AutoSize = true;
            this.lblProgress.Location = new System.Drawing.Point(104, 50);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size(75, 13);
            this.lblProgress.TabIndex = 1;
            this.lblProgress.Text = "Scan progress";
            // 
            // lblEntriesCount
            // 
            this.lblEntriesCount.AutoSize = true;
            this.lblEntriesCount.Location = new System.Drawing.Point(104, 115);
            this.lblEntriesCount.Name = "lblEntriesCount";
            this.lblEntriesCount.Size = new System.Drawing.Size(85, 13);
            this.lblEntriesCount.TabIndex = 2;
            this.lblEntriesCount.Text = "Found elements:";
            // 
            // lblScanPartition
            // 
            this.lblScanPartition.AutoSize = true;
            this.lblScanPartition.Location = new System.Drawing.Point(104, 102);
            this.lblScanPartition.Name = "lblScanPartition";
            this.lblScanPartition.Size = new System.Drawing.Size(75, 13);
            this.lblScanPartition.TabIndex = 4;
            this.lblScanPartition.Text = "Scan partition:";
            // 
            // lblTotalElements
            // 
            this.lblTotalElements.AutoSize = true;
            this.lblTotalElements.Location = new System.Drawing.Point(104, 128);
            this.lblTotalElements.Name = "lblTotalElements";
            this.lblTotalElements.Size = new System.Drawing.Size(79, 13);
            this.lblTotalElements.TabIndex = 5;
            this.lblTotalElements.Text = "Total elements:";
            // 
            // lblDeletedElements
            // 
            this.lblDeletedElements.AutoSize = true;
            this.lblDeletedElements.Location = new System.Drawing.Point(104, 141);
            this.lblDeletedElements.Name = "lblDeletedElements";
            this.lblDeletedElements.Size = new System.Drawing.Size(92, 13);
            this.lblDeletedElements.TabIndex = 7;
            this.lblDeletedElements.Text = "Deleted elements:";
            // 
            // btnStop
            // 
            this.btnStop.Image = global::FileRecovery.Properties.Resources.media_stop_red;
            this.btnStop.Location = new System.Drawing.Point(452, 66);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(75, 23);
            this.btnStop.TabIndex = 6;
            this.btnStop.Text = "&Stop";
            this.btnStop.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnStop.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnStop.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::FileRecovery.Properties.Resources.data_view;
            this.pictureBox1.Location = new System.Drawing.Point(50, 50);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // pnlFullScan
            // 
            this.pnlFullScan.Controls.Add(this.lblSignatures);
            this.pnlFullScan.Controls.Add(this.ucHorizontalSeparator1);
            this.pnlFullScan.Controls.Add(this.lblFound);
            this.pnlFullScan.Controls.Add(this.lblFullScan);
            this.pnlFullScan.Location = new System.Drawing.Point(50, 182);
            this.pnlFullScan.Name = "pnlFullScan";
            this.pnlFullScan.Size = new System.Drawing.Size(477, 97);
            this.pnlFullScan.TabIndex = 8;
            // 
            // lblSignatures
            // 
            this.lblSignatures.AutoSize = true;
            this.lblSignatures.Location = new System.Drawing.Point(54, 39);
            this.lblSignatures.Name = "lblSignatures";
            this.lblSignatures.Size = new System.Drawing.Size(86, 13);
            this.lblSignatures.TabIndex = 8;
            this.lblSignatures.Text = "Signatures in db:";
            // 
            // ucHorizontalSeparator1
            // 
            this.ucHorizontalSeparator1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ucHorizontalSeparator1.Location = new System.Drawing.Point(57, 0);
            this.ucHorizontalSeparator1.Name = "ucHorizontalSeparator1";
            this.ucHorizontalSeparator1.Size = new System.Drawing.Size(420, 2);
            this.ucHorizontalSeparator1.TabIndex = 7;
            // 
            // lblFound
            // 
            this.lblFound.AutoSize = true;
            this.lblFound.Location = new System.Drawing.Point(54, 26);
            this.lblFound.Name = "lblFound";
            this.lblFound.Size = new System.Drawing.Size(85, 13);
            this.lblFound.TabIndex = 6;
            this.lblFound.Text = "Found elements:";
            // 
            // lblFullScan
            // 
            this.lblFullScan.AutoSize = true;
            this.lblFullScan.Location = new System.Drawing.Point(54, 13);
            this.lblFullScan.Name = "lblFullScan";
            this.lblFullScan.Size = new System.Drawing.Size(49, 13);
            this.lblFullScan.TabIndex = 5;
            this.lblFullScan.Text = "Full scan";
            // 
            // ucFastScanStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlFullScan);
            this.Controls.Add(this.lblDeletedElements);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.lblTotalElements);
            this.Controls.Add(this.lblScanPartition);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblEntriesCount);
            this.Controls.Add(this.lblProgress);
            this.Controls.Add(this.pbScan);
            this.Name = "ucFastScanStep";
            this.Size = new System.Drawing.Size(591, 509);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pnlFullScan.ResumeLayout(false);
            this.pnlFullScan.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
