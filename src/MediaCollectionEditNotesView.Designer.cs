namespace FTM.UI.MediaModule
{
    partial class MediaCollectionEditNotesView
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_presenter != null)
                    _presenter.Dispose();

                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MediaCollectionEditNotesView));
            this.toolStrip1 = new FTM.Shared.Controls.ToolStripEx();
            this.tsbGeneralNote = new System.Windows.Forms.ToolStripButton();
            this.rtb = new System.Windows.Forms.RichTextBox();
            this.noNote = new NoNoteControl();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.ClickThrough = true;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbGeneralNote});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.toolStrip1.SuppressHighlighting = false;
            this.toolStrip1.TabStop = true;
            // 
            // tsbGeneralNote
            // 
            this.tsbGeneralNote.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbGeneralNote, "tsbGeneralNote");
            this.tsbGeneralNote.Name = "tsbGeneralNote";
            this.tsbGeneralNote.Click += new System.EventHandler(this.tsbGeneralNote_Click);
            // 
            // rtb
            // 
            resources.ApplyResources(this.rtb, "rtb");
            this.rtb.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtb.Cursor = System.Windows.Forms.Cursors.Hand;
            this.rtb.DetectUrls = false;
            this.rtb.Name = "rtb";
            this.rtb.ReadOnly = true;
            this.rtb.TabStop = false;
            this.rtb.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.rtb_MouseDoubleClick);
            // 
            // noNote
            // 
            resources.ApplyResources(this.noNote, "noNote");
            this.noNote.Name = "noNote";
            // 
            // MediaCollectionEditNotesView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.noNote);
            this.Controls.Add(this.rtb);
            this.Name = "MediaCollectionEditNotesView";
            resources.ApplyResources(this, "$this");
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private FTM.Shared.Controls.ToolStripEx toolStrip1;
        private NoNoteControl noNote;
        private System.Windows.Forms.ToolStripButton tsbGeneralNote;
        internal System.Windows.Forms.RichTextBox rtb;
    }
}
