namespace FileRecovery.Components
{
    partial class ucFastScanResultStep
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucFastScanResultStep));
            this.lvSubElements = new CommonLibrary.Components.ucBuferedListView();
            this.clmName = new System.Windows.Forms.ColumnHeader();
            this.clmDrive = new System.Windows.Forms.ColumnHeader();
            this.clmPath = new System.Windows.Forms.ColumnHeader();
            this.clmType = new System.Windows.Forms.ColumnHeader();
            this.clmSize = new System.Windows.Forms.ColumnHeader();
            this.clmLastModify = new System.Windows.Forms.ColumnHeader();
            this.imagesCheckboxes = new System.Windows.Forms.ImageList(this.components);
            this.pnlStatistic = new CommonLibrary.Components.ucBufferedPanel();
            this.lblSearch = new System.Windows.Forms.Label();
            this.tbSerch = new System.Windows.Forms.TextBox();
            this.lblChecked = new System.Windows.Forms.Label();
            this.pbSearch = new System.Windows.Forms.PictureBox();
            this.lblTotalDeleted = new System.Windows.Forms.Label();
            this.pnlFilter = new CommonLibrary.Components.ucBufferedPanel();
            this.tvFilter = new CommonLibrary.Components.ucBufferedTreeView();
            this.imagesFileTypes = new System.Windows.Forms.ImageList(this.components);
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.ddCheck = new System.Windows.Forms.ToolStripDropDownButton();
            this.btnToolCheckAll = new System.Windows.Forms.ToolStripMenuItem();
            this.btnToolCheckSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.ddUncheck = new System.Windows.Forms.ToolStripDropDownButton();
            this.btnToolUncheckAll = new System.Windows.Forms.ToolStripMenuItem();
            this.btnToolUncheckSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnReset = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.ucPreviewPanel = new CommonLibrary.Components.ucBufferedPanel();
            this.lblLoading = new System.Windows.Forms.Label();
            this.lblDimension = new System.Windows.Forms.Label();
            this.ucPicturePanel = new CommonLibrary.Components.ucBufferedPanel();
            this.lblStingPreview = new System.Windows.Forms.Label();
            this.lblPreviewHeader = new System.Windows.Forms.Label();
            this.pnlStatistic.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbSearch)).BeginInit();
            this.pnlFilter.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.ucPreviewPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvSubElements
            // 
            this.lvSubElements.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lvSubElements.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.clmName,
            this.clmDrive,
            this.clmPath,
            this.clmType,
            this.clmSize,
            this.clmLastModify});
            this.lvSubElements.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvSubElements.FullRowSelect = true;
            this.lvSubElements.GridLines = true;
            this.lvSubElements.HideSelection = false;
            this.lvSubElements.Location = new System.Drawing.Point(199, 65);
            this.lvSubElements.Name = "lvSubElements";
            this.lvSubElements.ShowItemToolTips = true;
            this.lvSubElements.Size = new System.Drawing.Size(706, 343);
            this.lvSubElements.StateImageList = this.imagesCheckboxes;
            this.lvSubElements.TabIndex = 2;
            this.lvSubElements.UseCompatibleStateImageBehavior = false;
            this.lvSubElements.View = System.Windows.Forms.View.Details;
            this.lvSubElements.VirtualMode = true;
            this.lvSubElements.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lvSubElements_KeyUp_1);
            // 
            // clmName
            // 
            this.clmName.Text = "Name";
            this.clmName.Width = 179;
            // 
            // clmDrive
            // 
            this.clmDrive.Text = "Drive";
            // 
            // clmPath
            // 
            this.clmPath.Text = "Path";
            this.clmPath.Width = 120;
            // 
            // clmType
            // 
            this.clmType.Text = "Type";
            this.clmType.Width = 100;
            // 
            // clmSize
            // 
            this.clmSize.Text = "Size";
            this.clmSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.clmSize.Width = 105;
            // 
            // clmLastModify
            // 
            this.clmLastModify.Text = "Last Modify";
            this.clmLastModify.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.clmLastModify.Width = 120;
            // 
            // imagesCheckboxes
            // 
            this.imagesCheckboxes.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imagesCheckboxes.ImageStream")));
            this.imagesCheckboxes.TransparentColor = System.Drawing.Color.Transparent;
            this.imagesCheckboxes.Images.SetKeyName(0, "check.bmp");
            this.imagesCheckboxes.Images.SetKeyName(1, "uncheck.bmp");
            // 
            // pnlStatistic
            // 
            this.pnlStatistic.BackgroundImage = FileRecovery.Properties.Resources.bg_black;
            this.pnlStatistic.Controls.Add(this.lblSearch);
            this.pnlStatistic.Controls.Add(this.tbSerch);
            this.pnlStatistic.Controls.Add(this.lblChecked);
            this.pnlStatistic.Controls.Add(this.pbSearch);
            this.pnlStatistic.Controls.Add(this.lblTotalDeleted);
            this.pnlStatistic.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlStatistic.Location = new System.Drawing.Point(10, 10);
            this.pnlStatistic.Name = "pnlStatistic";
            this.pnlStatistic.Padding = new System.Windows.Forms.Padding(5);
            this.pnlStatistic.Size = new System.Drawing.Size(895, 30);
            this.pnlStatistic.TabIndex = 3;
            // 
            // lblSearch
            // 
            this.lblSearch.AutoSize = true;
            this.lblSearch.BackColor = System.Drawing.Color.Transparent;
            this.lblSearch.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblSearch.ForeColor = System.Drawing.Color.Silver;
            this.lblSearch.Location = new System.Drawing.Point(609, 5);
            this.lblSearch.Name = "lblSearch";
            this.lblSearch.Padding = new System.Windows.Forms.Padding(3);
            this.lblSearch.Size = new System.Drawing.Size(93, 19);
            this.lblSearch.TabIndex = 6;
            this.lblSearch.Text = "Search (Next F3)";
            // 
            // tbSerch
            // 
            this.tbSerch.Dock = System.Windows.Forms.DockStyle.Right;
            this.tbSerch.Location = new System.Drawing.Point(702, 5);
            this.tbSerch.Name = "tbSerch";
            this.tbSerch.Size = new System.Drawing.Size(168, 20);
            this.tbSerch.TabIndex = 4;
            // 
            // lblChecked
            // 
            this.lblChecked.AutoSize = true;
            this.lblChecked.BackColor = System.Drawing.Color.Transparent;
            this.lblChecked.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblChecked.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblChecked.ForeColor = System.Drawing.Color.White;
            this.lblChecked.Location = new System.Drawing.Point(21, 5);
            this.lblChecked.Name = "lblChecked";
            this.lblChecked.Padding = new System.Windows.Forms.Padding(3);
            this.lblChecked.Size = new System.Drawing.Size(17, 19);
            this.lblChecked.TabIndex = 3;
            this.lblChecked.Text = "-";
            // 
            // pbSearch
            // 
            this.pbSearch.BackColor = System.Drawing.Color.Transparent;
            this.pbSearch.BackgroundImage = global::FileRecovery.Properties.Resources.view;
            this.pbSearch.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pbSearch.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pbSearch.Dock = System.Windows.Forms.DockStyle.Right;
            this.pbSearch.Location = new System.Drawing.Point(870, 5);
            this.pbSearch.Name = "pbSearch";
            this.pbSearch.Size = new System.Drawing.Size(20, 20);
            this.pbSearch.TabIndex = 5;
            this.pbSearch.TabStop = false;
            // 
            // lblTotalDeleted
            // 
            this.lblTotalDeleted.AutoSize = true;
            this.lblTotalDeleted.BackColor = System.Drawing.Color.Transparent;
            this.lblTotalDeleted.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblTotalDeleted.ForeColor = System.Drawing.Color.White;
            this.lblTotalDeleted.Location = new System.Drawing.Point(5, 5);
            this.lblTotalDeleted.Name = "lblTotalDeleted";
            this.lblTotalDeleted.Padding = new System.Windows.Forms.Padding(3);
            this.lblTotalDeleted.Size = new System.Drawing.Size(16, 19);
            this.lblTotalDeleted.TabIndex = 0;
            this.lblTotalDeleted.Text = "-";
            // 
            // pnlFilter
            // 
            this.pnlFilter.BackColor = System.Drawing.Color.Silver;
            this.pnlFilter.Controls.Add(this.tvFilter);
            this.pnlFilter.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlFilter.Location = new System.Drawing.Point(10, 40);
            this.pnlFilter.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.pnlFilter.Name = "pnlFilter";
            this.pnlFilter.Padding = new System.Windows.Forms.Padding(0, 15, 5, 15);
            this.pnlFilter.Size = new System.Drawing.Size(189, 504);
            this.pnlFilter.TabIndex = 4;
            // 
            // tvFilter
            // 
            this.tvFilter.BackColor = System.Drawing.Color.Silver;
            this.tvFilter.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tvFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvFilter.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tvFilter.FullRowSelect = true;
            this.tvFilter.HideSelection = false;
            this.tvFilter.ImageIndex = 0;
            this.tvFilter.ImageList = this.imagesFileTypes;
            this.tvFilter.Location = new System.Drawing.Point(0, 15);
            this.tvFilter.Name = "tvFilter";
            this.tvFilter.SelectedImageIndex = 0;
            this.tvFilter.Size = new System.Drawing.Size(184, 474);
            this.tvFilter.TabIndex = 0;
            // 
            // imagesFileTypes
            // 
            this.imagesFileTypes.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imagesFileTypes.ImageStream")));
            this.imagesFileTypes.TransparentColor = System.Drawing.Color.Transparent;
            this.imagesFileTypes.Images.SetKeyName(0, "folder_closed_16x16.ico");
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(90, 22);
            this.toolStripButton2.Text = "Uncheck All";
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ddCheck,
            this.ddUncheck,
            this.toolStripSeparator1,
            this.btnReset});
            this.toolStrip1.Location = new System.Drawing.Point(199, 40);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.toolStrip1.Size = new System.Drawing.Size(706, 25);
            this.toolStrip1.TabIndex = 5;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // ddCheck
            // 
            this.ddCheck.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnToolCheckAll,
            this.btnToolCheckSelected});
            this.ddCheck.Image = global::FileRecovery.Properties.Resources.check;
            this.ddCheck.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ddCheck.Name = "ddCheck";
            this.ddCheck.Size = new System.Drawing.Size(95, 22);
            this.ddCheck.Text = "Check Files";
            // 
            // btnToolCheckAll
            // 
            this.btnToolCheckAll.Name = "btnToolCheckAll";
            this.btnToolCheckAll.Size = new System.Drawing.Size(179, 22);
            this.btnToolCheckAll.Text = "Check all Files";
            // 
            // btnToolCheckSelected
            // 
            this.btnToolCheckSelected.Name = "btnToolCheckSelected";
            this.btnToolCheckSelected.Size = new System.Drawing.Size(179, 22);
            this.btnToolCheckSelected.Text = "Check selected Files";
            // 
            // ddUncheck
            // 
            this.ddUncheck.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnToolUncheckAll,
            this.btnToolUncheckSelected});
            this.ddUncheck.Image = global::FileRecovery.Properties.Resources.uncheck;
            this.ddUncheck.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ddUncheck.Name = "ddUncheck";
            this.ddUncheck.Size = new System.Drawing.Size(108, 22);
            this.ddUncheck.Text = "Uncheck Files";
            // 
            // btnToolUncheckAll
            // 
            this.btnToolUncheckAll.Name = "btnToolUncheckAll";
            this.btnToolUncheckAll.Size = new System.Drawing.Size(192, 22);
            this.btnToolUncheckAll.Text = "Uncheck all Files";
            // 
            // btnToolUncheckSelected
            // 
            this.btnToolUncheckSelected.Name = "btnToolUncheckSelected";
            this.btnToolUncheckSelected.Size = new System.Drawing.Size(192, 22);
            this.btnToolUncheckSelected.Text = "Uncheck selected Files";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnReset
            // 
            this.btnReset.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnReset.Image = ((System.Drawing.Image)(resources.GetObject("btnReset.Image")));
            this.btnReset.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(103, 22);
            this.btnReset.Text = "Reset checkboxes";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Image = global::FileRecovery.Properties.Resources.document_ok;
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(77, 22);
            this.toolStripButton1.Text = "Check All";
            // 
            // ucPreviewPanel
            // 
            this.ucPreviewPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.ucPreviewPanel.Controls.Add(this.lblLoading);
            this.ucPreviewPanel.Controls.Add(this.lblDimension);
            this.ucPreviewPanel.Controls.Add(this.ucPicturePanel);
            this.ucPreviewPanel.Controls.Add(this.lblStingPreview);
            this.ucPreviewPanel.Controls.Add(this.lblPreviewHeader);
            this.ucPreviewPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ucPreviewPanel.Location = new System.Drawing.Point(199, 408);
            this.ucPreviewPanel.Name = "ucPreviewPanel";
            this.ucPreviewPanel.Size = new System.Drawing.Size(706, 136);
            this.ucPreviewPanel.TabIndex = 6;
            // 
            // lblLoading
            // 
            this.lblLoading.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lblLoading.Location = new System.Drawing.Point(212, 62);
            this.lblLoading.Name = "lblLoading";
            this.lblLoading.Size = new System.Drawing.Size(288, 23);
            this.lblLoading.TabIndex = 4;
            this.lblLoading.Text = "Loading... please wait.";
            this.lblLoading.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblDimension
            // 
            this.lblDimension.AutoSize = true;
            this.lblDimension.Location = new System.Drawing.Point(212, 16);
            this.lblDimension.Name = "lblDimension";
            this.lblDimension.Size = new System.Drawing.Size(10, 13);
            this.lblDimension.TabIndex = 2;
            this.lblDimension.Text = "-";
            // 
            // ucPicturePanel
            // 
            this.ucPicturePanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.ucPicturePanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ucPicturePanel.Location = new System.Drawing.Point(6, 16);
            this.ucPicturePanel.Name = "ucPicturePanel";
            this.ucPicturePanel.Size = new System.Drawing.Size(200, 117);
            this.ucPicturePanel.TabIndex = 1;
            // 
            // lblStingPreview
            // 
            this.lblStingPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblStingPreview.Location = new System.Drawing.Point(0, 13);
            this.lblStingPreview.Name = "lblStingPreview";
            this.lblStingPreview.Size = new System.Drawing.Size(706, 123);
            this.lblStingPreview.TabIndex = 3;
            // 
            // lblPreviewHeader
            // 
            this.lblPreviewHeader.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.lblPreviewHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblPreviewHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPreviewHeader.ForeColor = System.Drawing.Color.Black;
            this.lblPreviewHeader.Location = new System.Drawing.Point(0, 0);
            this.lblPreviewHeader.Name = "lblPreviewHeader";
            this.lblPreviewHeader.Size = new System.Drawing.Size(706, 13);
            this.lblPreviewHeader.TabIndex = 0;
            this.lblPreviewHeader.Text = "Preview - this is only 1Mb of data, for view full file you will need recovery thi" +
    "s.";
            // 
            // ucFastScanResultStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lvSubElements);
            this.Controls.Add(this.ucPreviewPanel);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.pnlFilter);
            this.Controls.Add(this.pnlStatistic);
            this.Name = "ucFastScanResultStep";
            this.Size = new System.Drawing.Size(915, 549);
            this.pnlStatistic.ResumeLayout(false);
            this.pnlStatistic.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbSearch)).EndInit();
            this.pnlFilter.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ucPreviewPanel.ResumeLayout(false);
            this.ucPreviewPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private CommonLibrary.Components.ucBuferedListView lvSubElements;
        private System.Windows.Forms.ColumnHeader clmName;
        private System.Windows.Forms.ColumnHeader clmSize;
        private CommonLibrary.Components.ucBufferedPanel pnlStatistic;
        private System.Windows.Forms.Label lblTotalDeleted;
        private System.Windows.Forms.ColumnHeader clmLastModify;
        private System.Windows.Forms.ImageList imagesCheckboxes;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ColumnHeader clmPath;
        private System.Windows.Forms.Label lblChecked;
        private System.Windows.Forms.ColumnHeader clmType;
        private System.Windows.Forms.ColumnHeader clmDrive;
        private CommonLibrary.Components.ucBufferedPanel pnlFilter;
        private CommonLibrary.Components.ucBufferedTreeView tvFilter;
        private System.Windows.Forms.ImageList imagesFileTypes;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnReset;
        private System.Windows.Forms.TextBox tbSerch;
        private System.Windows.Forms.PictureBox pbSearch;
        private System.Windows.Forms.Label lblSearch;
        private System.Windows.Forms.ToolStripDropDownButton ddCheck;
        private System.Windows.Forms.ToolStripMenuItem btnToolCheckAll;
        private System.Windows.Forms.ToolStripMenuItem btnToolCheckSelected;
        private System.Windows.Forms.ToolStripDropDownButton ddUncheck;
        private System.Windows.Forms.ToolStripMenuItem btnToolUncheckAll;
        private System.Windows.Forms.ToolStripMenuItem btnToolUncheckSelected;
        private CommonLibrary.Components.ucBufferedPanel ucPreviewPanel;
        private System.Windows.Forms.Label lblPreviewHeader;
        private CommonLibrary.Components.ucBufferedPanel ucPicturePanel;
        private System.Windows.Forms.Label lblDimension;
        private System.Windows.Forms.Label lblStingPreview;
        private System.Windows.Forms.Label lblLoading;
    }
}
