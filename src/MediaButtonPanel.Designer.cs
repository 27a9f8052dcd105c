namespace FTM.UI.MediaModule
{
    partial class MediaButtonPanel
    {
        private System.ComponentModel.IContainer components;
        public FTM.UI.Common.ButtonPanel _MediaButtonPanel;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripPrint;
        private System.Windows.Forms.ToolStripMenuItem printMediaItemReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem printMediaUsageReportToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripShare;
        private System.Windows.Forms.ToolStripMenuItem uploadToAncestrycomToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem exportMediaItemReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportMediaUsageReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem sendMediaItemReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sendMediaUsageReportToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripAdd;
        private System.Windows.Forms.ToolStripMenuItem addMediaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem scanMediaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem printMediaItemToolStripMenuItem;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ToolStripMenuItem typeANewStoryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem printMediaErrorReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sendMediaErrorReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportMediaErrorReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importFromAlbumWALKGalleryToolStripMenuItem;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MediaButtonPanel));
            this._MediaButtonPanel = new FTM.UI.Common.ButtonPanel();
            this.contextMenuStripPrint = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.printMediaItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printMediaItemReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printMediaUsageReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printMediaErrorReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripShare = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.uploadToAncestrycomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.sendMediaItemReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendMediaUsageReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendMediaErrorReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.exportMediaItemReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportMediaUsageReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportMediaErrorReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripAdd = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addMediaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.typeANewStoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.scanMediaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importFromAlbumWALKGalleryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.contextMenuStripPrint.SuspendLayout();
            this.contextMenuStripShare.SuspendLayout();
            this.contextMenuStripAdd.SuspendLayout();
            this.SuspendLayout();
            // 
            // _MediaButtonPanel
            // 
            this._MediaButtonPanel.BackColor = System.Drawing.Color.FromArgb(230, 228, 208);
            resources.ApplyResources(this._MediaButtonPanel, "_MediaButtonPanel");
            this._MediaButtonPanel.Name = "_MediaButtonPanel";
            this._MediaButtonPanel.Load += new System.EventHandler(this._MediaButtonPanel_Load);
            // 
            // contextMenuStripPrint
            // 
            this.contextMenuStripPrint.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.printMediaItemToolStripMenuItem,
            this.printMediaItemReportToolStripMenuItem,
            this.printMediaUsageReportToolStripMenuItem,
            this.printMediaErrorReportToolStripMenuItem});
            this.contextMenuStripPrint.Name = "contextMenuStripPrint";
            resources.ApplyResources(this.contextMenuStripPrint, "contextMenuStripPrint");
            this.contextMenuStripPrint.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            this.contextMenuStripPrint.Opened += new System.EventHandler(this.contextMenuStrip_Opened);
            // 
            // printMediaItemToolStripMenuItem
            // 
            this.printMediaItemToolStripMenuItem.Name = "printMediaItemToolStripMenuItem";
            resources.ApplyResources(this.printMediaItemToolStripMenuItem, "printMediaItemToolStripMenuItem");
            this.printMediaItemToolStripMenuItem.Click += new System.EventHandler(this.printMediaItemToolStripMenuItem_Click);
            // 
            // printMediaItemReportToolStripMenuItem
            // 
            this.printMediaItemReportToolStripMenuItem.Name = "printMediaItemReportToolStripMenuItem";
            resources.ApplyResources(this.printMediaItemReportToolStripMenuItem, "printMediaItemReportToolStripMenuItem");
            this.printMediaItemReportToolStripMenuItem.Click += new System.EventHandler(this.printMediaItemReportToolStripMenuItem_Click);
            // 
            // printMediaUsageReportToolStripMenuItem
            // 
            this.printMediaUsageReportToolStripMenuItem.Name = "printMediaUsageReportToolStripMenuItem";
            resources.ApplyResources(this.printMediaUsageReportToolStripMenuItem, "printMediaUsageReportToolStripMenuItem");
            this.printMediaUsageReportToolStripMenuItem.Click += new System.EventHandler(this.printMediaUsageReportToolStripMenuItem_Click);
            // 
            // printMediaErrorReportToolStripMenuItem
            // 
            this.printMediaErrorReportToolStripMenuItem.Name = "printMediaErrorReportToolStripMenuItem";
            resources.ApplyResources(this.printMediaErrorReportToolStripMenuItem, "printMediaErrorReportToolStripMenuItem");
            this.printMediaErrorReportToolStripMenuItem.Click += new System.EventHandler(this.printMediaErrorReportToolStripMenuItem_Click);
            // 
            // contextMenuStripShare
            // 
            this.contextMenuStripShare.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uploadToAncestrycomToolStripMenuItem,
            this.toolStripMenuItem1,
            this.sendMediaItemReportToolStripMenuItem,
            this.sendMediaUsageReportToolStripMenuItem,
            this.sendMediaErrorReportToolStripMenuItem,
            this.toolStripMenuItem2,
            this.exportMediaItemReportToolStripMenuItem,
            this.exportMediaUsageReportToolStripMenuItem,
            this.exportMediaErrorReportToolStripMenuItem});
            this.contextMenuStripShare.Name = "contextMenuStripShare";
            resources.ApplyResources(this.contextMenuStripShare, "contextMenuStripShare");
            this.contextMenuStripShare.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            this.contextMenuStripShare.Opened += new System.EventHandler(this.contextMenuStrip_Opened);
            // 
            // uploadToAncestrycomToolStripMenuItem
            // 
            this.uploadToAncestrycomToolStripMenuItem.Name = "uploadToAncestrycomToolStripMenuItem";
            resources.ApplyResources(this.uploadToAncestrycomToolStripMenuItem, "uploadToAncestrycomToolStripMenuItem");
            this.uploadToAncestrycomToolStripMenuItem.Click += new System.EventHandler(this.uploadToAncestrycomToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // sendMediaItemReportToolStripMenuItem
            // 
            this.sendMediaItemReportToolStripMenuItem.Name = "sendMediaItemReportToolStripMenuItem";
            resources.ApplyResources(this.sendMediaItemReportToolStripMenuItem, "sendMediaItemReportToolStripMenuItem");
            this.sendMediaItemReportToolStripMenuItem.Click += new System.EventHandler(this.sendMediaItemReportToolStripMenuItem_Click);
            // 
            // sendMediaUsageReportToolStripMenuItem
            // 
            this.sendMediaUsageReportToolStripMenuItem.Name = "sendMediaUsageReportToolStripMenuItem";
            resources.ApplyResources(this.sendMediaUsageReportToolStripMenuItem, "sendMediaUsageReportToolStripMenuItem");
            this.sendMediaUsageReportToolStripMenuItem.Click += new System.EventHandler(this.sendMediaUsageReportToolStripMenuItem_Click);
            // 
            // sendMediaErrorReportToolStripMenuItem
            // 
            this.sendMediaErrorReportToolStripMenuItem.Name = "sendMediaErrorReportToolStripMenuItem";
            resources.ApplyResources(this.sendMediaErrorReportToolStripMenuItem, "sendMediaErrorReportToolStripMenuItem");
            this.sendMediaErrorReportToolStripMenuItem.Click += new System.EventHandler(this.sendMediaErrorReportToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // exportMediaItemReportToolStripMenuItem
            // 
            this.exportMediaItemReportToolStripMenuItem.Name = "exportMediaItemReportToolStripMenuItem";
            resources.ApplyResources(this.exportMediaItemReportToolStripMenuItem, "exportMediaItemReportToolStripMenuItem");
            this.exportMediaItemReportToolStripMenuItem.Click += new System.EventHandler(this.exportMediaItemReportToolStripMenuItem_Click);
            // 
            // exportMediaUsageReportToolStripMenuItem
            // 
            this.exportMediaUsageReportToolStripMenuItem.Name = "exportMediaUsageReportToolStripMenuItem";
            resources.ApplyResources(this.exportMediaUsageReportToolStripMenuItem, "exportMediaUsageReportToolStripMenuItem");
            this.exportMediaUsageReportToolStripMenuItem.Click += new System.EventHandler(this.exportMediaUsageReportToolStripMenuItem_Click);
            // 
            // exportMediaErrorReportToolStripMenuItem
            // 
            this.exportMediaErrorReportToolStripMenuItem.Name = "exportMediaErrorReportToolStripMenuItem";
            resources.ApplyResources(this.exportMediaErrorReportToolStripMenuItem, "exportMediaErrorReportToolStripMenuItem");
            this.exportMediaErrorReportToolStripMenuItem.Click += new System.EventHandler(this.exportMediaErrorReportToolStripMenuItem_Click);
            // 
            // contextMenuStripAdd
            // 
            this.contextMenuStripAdd.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addMediaToolStripMenuItem,
            this.typeANewStoryToolStripMenuItem,
            this.scanMediaToolStripMenuItem,
            this.importFromAlbumWALKGalleryToolStripMenuItem});
            this.contextMenuStripAdd.Name = "contextMenuStripAdd";
            resources.ApplyResources(this.contextMenuStripAdd, "contextMenuStripAdd");
            this.contextMenuStripAdd.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            this.contextMenuStripAdd.Opened += new System.EventHandler(this.contextMenuStrip_Opened);
            // 
            // addMediaToolStripMenuItem
            // 
            this.addMediaToolStripMenuItem.Name = "addMediaToolStripMenuItem";
            resources.ApplyResources(this.addMediaToolStripMenuItem, "addMediaToolStripMenuItem");
            this.addMediaToolStripMenuItem.Click += new System.EventHandler(this.addMediaToolStripMenuItem_Click);
            // 
            // typeANewStoryToolStripMenuItem
            // 
            this.typeANewStoryToolStripMenuItem.Name = "typeANewStoryToolStripMenuItem";
            resources.ApplyResources(this.typeANewStoryToolStripMenuItem, "typeANewStoryToolStripMenuItem");
            this.typeANewStoryToolStripMenuItem.Click += new System.EventHandler(this.typeANewStoryToolStripMenuItem_Click);
            // 
            // scanMediaToolStripMenuItem
            // 
            this.scanMediaToolStripMenuItem.Name = "scanMediaToolStripMenuItem";
            resources.ApplyResources(this.scanMediaToolStripMenuItem, "scanMediaToolStripMenuItem");
            this.scanMediaToolStripMenuItem.Click += new System.EventHandler(this.scanMediaToolStripMenuItem_Click);
            // 
            // importFromAlbumWALKGalleryToolStripMenuItem
            // 
            this.importFromAlbumWALKGalleryToolStripMenuItem.Name = "importFromAlbumWALKGalleryToolStripMenuItem";
            resources.ApplyResources(this.importFromAlbumWALKGalleryToolStripMenuItem, "importFromAlbumWALKGalleryToolStripMenuItem");
            this.importFromAlbumWALKGalleryToolStripMenuItem.Click += new System.EventHandler(this.importFromAlbumWALKGalleryToolStripMenuItem_Click);
            // 
            // toolTip
            // 
            this.toolTip.AutomaticDelay = 1000;
            this.toolTip.AutoPopDelay = 10000;
            this.toolTip.InitialDelay = 1000;
            this.toolTip.ReshowDelay = 500;
            this.toolTip.ShowAlways = true;
            // 
            // MediaButtonPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this._MediaButtonPanel);
            this.Name = "MediaButtonPanel";
            resources.ApplyResources(this, "$this");
            this.VisibleChanged += new System.EventHandler(this.MediaButtonPanel_VisibleChanged);
            this.contextMenuStripPrint.ResumeLayout(false);
            this.contextMenuStripShare.ResumeLayout(false);
            this.contextMenuStripAdd.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
