using System;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.SmartClient.Library;

namespace FTM.UI.MediaModule
{
    /// <summary>
    /// Builds the details workspace (the strip of the current list on top, the media's facts above
    /// its links and notes) in its own work item, whose State ModuleController fills before each
    /// activation, and shows it in the host's workspace whenever that work item is activated.
    /// </summary>
    public class MediaDetailsController : WorkItemController
    {
        private UserControl _view;

        #region Run
        public override void Run()
        {
            // Added first, so on Terminate it is disposed after the views it holds.
            this._view = new UserControl();
            this.WorkItem.Items.Add(this._view);

            // The edit pane has no scroll, so it keeps the height of its controls (the lowest, the
            // watermark panel, ends at 386) and the links and notes take the rest.
            var split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal, Size = new System.Drawing.Size(900, 600), SplitterDistance = 390, FixedPanel = FixedPanel.Panel1 };
            Control editView = this.WorkItem.Items.AddNew<MediaDetailsEditMediaView>();
            Control bottomView = this.WorkItem.Items.AddNew<MediaDetailsBottomView>();
            editView.Dock = DockStyle.Fill;
            bottomView.Dock = DockStyle.Fill;
            split.Panel1.Controls.Add(editView);
            split.Panel2.Controls.Add(bottomView);

            Control miniNav = this.WorkItem.Items.AddNew<MediaDetailsMiniNav>();
            miniNav.Dock = DockStyle.Top;
            // Docking is laid out from the last added control, so the strip takes the top first.
            this._view.Controls.Add(split);
            this._view.Controls.Add(miniNav);

            this.WorkItem.Activated += new EventHandler(WorkItem_Activated);
        }
        #endregion

        #region Methods
        private void WorkItem_Activated(object sender, EventArgs args)
        {
            this.WorkItem.Workspaces[MediaCollectionController.MainWorkspace].Show(this._view);
        }
        #endregion
    }
}
