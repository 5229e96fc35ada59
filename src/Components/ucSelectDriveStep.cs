/*
 * Fills a three-level tree of disks, partitions and logical drives from WMI, and stores each drive
 * object in its node's Tag. SelectedDrive reads that Tag back. Every selection change and every
 * display of the step pass whether a node is selected to BtnsEnableChange, so the wizard's button
 * state follows the tree.
 */
namespace FileRecovery.Components
{
    using System.Windows.Forms;
    using FileRecovery.Classes;
    using CommonLibrary.Components.Steps;

    /// <summary>
    /// First wizard step: this machine's disks with their partitions and the logical drives on them;
    /// the chosen one is SelectedDrive.
    /// </summary>
    public class ucSelectDriveStep : ucStep
    {
        private Label lblSelect; private PictureBox pictureBox1; private CommonLibrary.Components.ucBufferedTreeView tvDrives;

        public Drive SelectedDrive
        {
            // Every node's Tag holds a Drive subclass, so this cast works the same for disks,
            // partitions and logical drives.
            get { return tvDrives.SelectedNode == null ? null : (Drive)tvDrives.SelectedNode.Tag; }
        }

        public ucSelectDriveStep()
        {
            InitializeComponent();
            // The label's designer text passes through StringTranslator, which currently returns
            // it unchanged.
            lblSelect.Text = StringTranslator.Translate(lblSelect.Text);
            // The button state is re-evaluated each time the selection moves to another node.
            tvDrives.AfterSelect += (sender, e) => base.BtnsEnableChange(false, SelectedDrive != null);
        }

        /// <summary>
        /// The disks are read on the first visit; a later visit keeps the tree and its choice.
        /// </summary>
        public override void ShowStep()
        {
            if (tvDrives.Nodes.Count == 0)
            {
                foreach (PhysicalDrive disk in PhysicalDrive.GetPhysicalDrives())
                {
                    // Node text comes from each drive's ToString. The Tag keeps the object itself
                    // for SelectedDrive.
                    TreeNode diskNode = tvDrives.Nodes.Add(disk.ToString());
                    diskNode.Tag = disk;
                    foreach (PartitionDrive partition in disk.GetPartitionDrives())
                    {
                        TreeNode partitionNode = diskNode.Nodes.Add(partition.ToString());
                        partitionNode.Tag = partition;
                        foreach (LogicalDrive logical in partition.GetLogicalDrives())
                        {
                            // Logical drives are the leaves of the tree.
                            partitionNode.Nodes.Add(logical.ToString()).Tag = logical;
                        }
                    }
                }
                tvDrives.ExpandAll();
            }
            // This runs on every visit, so the buttons match a selection kept from an earlier
            // visit.
            base.BtnsEnableChange(false, SelectedDrive != null);
            base.ShowStep();
        }

        private void InitializeComponent()
        {
            this.lblSelect = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.tvDrives = new CommonLibrary.Components.ucBufferedTreeView();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // lblSelect
            // 
            this.lblSelect.AutoSize = true;
            this.lblSelect.Location = new System.Drawing.Point(104, 50);
            this.lblSelect.Name = "lblSelect";
            this.lblSelect.Text = "Select the disk, partition or drive to scan:";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::FileRecovery.Properties.Resources.data_view;
            this.pictureBox1.Location = new System.Drawing.Point(50, 50);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            this.pictureBox1.TabStop = false;
            // 
            // tvDrives
            // 
            this.tvDrives.HideSelection = false;
            this.tvDrives.Location = new System.Drawing.Point(107, 70);
            this.tvDrives.Name = "tvDrives";
            this.tvDrives.Size = new System.Drawing.Size(420, 300);
            this.tvDrives.TabIndex = 0;
            // 
            // ucSelectDriveStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tvDrives);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblSelect);
            this.Name = "ucSelectDriveStep";
            this.Size = new System.Drawing.Size(591, 509);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
