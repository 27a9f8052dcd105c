using System;
using FTM.UI.MediaModule.Views;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.SmartClient.Library;

namespace FTM.UI.MediaModule
{
    /// <summary>
    /// Builds the collection workspace (filter lists, thumbnails, the selected media's pane and
    /// the button panel) in its own work item and shows it in the host's workspace whenever that
    /// work item is activated.
    /// </summary>
    public class MediaCollectionController : WorkItemController
    {
        /// <summary>
        /// The name under which the host registers the DeckWorkspace the workspaces are shown in.
        /// </summary>
        public const string MainWorkspace = "MainWorkspace";

        private MediaCollectionView _view;
        private MediaCollectionListView _listView;

        #region Run
        public override void Run()
        {
            // The frame is added first: a terminating work item disposes its items in reverse
            // order, so the views leave the frame before the frame leaves the host's workspace.
            this._view = this.WorkItem.Items.AddNew<MediaCollectionView>();
            this._listView = this.WorkItem.Items.AddNew<MediaCollectionListView>();
            this._view.SetViews(
                this._listView,
                this.WorkItem.Items.AddNew<MediaCollectionMediaView>(),
                this.WorkItem.Items.AddNew<MediaCollectionEditNavView>(),
                this.WorkItem.Items.AddNew<MediaButtonPanel>());
            this.WorkItem.Activated += new EventHandler(WorkItem_Activated);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shows the all-media list, which selects its first entry and so loads every media.
        /// </summary>
        public void SwitchToMediaAll()
        {
            ((IMediaCollectionListView)this._listView).ChangeCategory((int)MediaListFilterType.All, 0);
        }

        private void WorkItem_Activated(object sender, EventArgs args)
        {
            this.WorkItem.Workspaces[MainWorkspace].Show(this._view);
        }
        #endregion
    }
}
