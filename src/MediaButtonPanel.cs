/*
 * Builds the media panel's button strip of Add, Delete, Print and Share, and turns clicks on those
 * buttons and their drop-down menu items into calls on the injected presenter. Add, Print and
 * Share each open a context menu under the button, while Delete calls the presenter directly.
 * UpdateButtonState sets which buttons and menu items are enabled, reading the database's
 * read-only flag, the current selection, command availability and sync state. It runs when the
 * presenter is assigned, when preferences change, after any menu opens and when the panel becomes
 * visible. The presenter must be assigned before any of these paths run, since they all read it.
 */
using FTM.Shared;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.SmartParts;
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.ObjectBuilder;
using System.Windows.Forms;

namespace FTM.UI.MediaModule
{
    [ToolboxItem(false)]
    [SmartPart]
    /// <summary>
    ///   A panel on the main window for controls pertaining to working with media and stories
    /// </summary>
    public partial class MediaButtonPanel : UserControl, IMediaButtonPanel
    {
	    /// <summary>
	    /// Null until the Presenter setter runs; every handler and UpdateButtonState dereference it
	    /// without a check.
	    /// </summary>
	    private MediaButtonPanelPresenter _presenter;

        /// <summary>
        /// Constructor for the button panel.
        /// </summary>
        /// <remarks>
        /// Mostly initializes buttons
        /// </remarks>
	    public MediaButtonPanel()
        {
            // Must run first: it creates _MediaButtonPanel, the three context menus and the
            // tooltip that the rest of the constructor configures.
            InitializeComponent();
            _MediaButtonPanel.buttonAdd.Click += buttonAdd_Click;
            _MediaButtonPanel.buttonDelete.Click += buttonDelete_Click;
            toolTip.SetToolTip(_MediaButtonPanel.buttonAdd, GlobalStrings.AddMedia);
            toolTip.SetToolTip(_MediaButtonPanel.buttonDelete, GlobalStrings.DeleteMedia);
            toolTip.SetToolTip(_MediaButtonPanel.buttonPrint, GlobalStrings.Print);
            toolTip.SetToolTip(_MediaButtonPanel.buttonShare, GlobalStrings.Share);
            // The order of these additions fixes the image indices: 0 add, 1 delete, 2 print, 3
            // share, 4 lpane_index, 5 disabled print, 6 disabled share. _MediaButtonPanel_Load
            // picks by number, so inserting an image here shifts those choices.
            _MediaButtonPanel.imageListButtonPanel.Images.Add(GlobalResources.artifact_add_large);
            _MediaButtonPanel.imageListButtonPanel.Images.Add(GlobalResources.artifact_delete_large);
            _MediaButtonPanel.imageListButtonPanel.Images.Add(GlobalResources.tb_print);
            _MediaButtonPanel.imageListButtonPanel.Images.Add(GlobalResources.tb_share);
            _MediaButtonPanel.imageListButtonPanel.Images.Add(GlobalResources.lpane_index);
            _MediaButtonPanel.imageListButtonPanel.Images.Add(GlobalResources.tb_print_disabled); //5
            _MediaButtonPanel.imageListButtonPanel.Images.Add(GlobalResources.tb_share_disabled); //6

            _MediaButtonPanel.buttonAdd.ImageIndex = 0;
            // The click handlers reach each menu through the button's ContextMenuStrip property.
            // WinForms also opens that menu on a right-click of the button.
            _MediaButtonPanel.buttonAdd.ContextMenuStrip = contextMenuStripAdd;
            _MediaButtonPanel.buttonDelete.ImageIndex = 1;
            _MediaButtonPanel.buttonPrint.ContextMenuStrip = contextMenuStripPrint;
            _MediaButtonPanel.buttonShare.ContextMenuStrip = contextMenuStripShare;
            _MediaButtonPanel.buttonColors.Visible = false;
            SetDisplayColors();
            _MediaButtonPanel.buttonPrint.Click +=buttonPrint_Click;
            _MediaButtonPanel.buttonShare.Click +=buttonShare_Click;
            // The upload item and its separator stay hidden. UpdateButtonState changes only the
            // upload item's Enabled, never its Visible.
            uploadToAncestrycomToolStripMenuItem.Visible = false;
            toolStripMenuItem1.Visible = false;
	    }

        /// <summary>
        /// Handles the generic print button click
        /// Shows the print contextMenuStrip below the button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonPrint_Click(object sender, EventArgs e)
        {
            // The point is the button's bottom-left corner in _MediaButtonPanel coordinates, so
            // the menu drops straight down from the button and extends to the right.
            _MediaButtonPanel.buttonPrint.ContextMenuStrip.Show(_MediaButtonPanel, new System.Drawing.Point(_MediaButtonPanel.buttonPrint.Left, _MediaButtonPanel.buttonPrint.Bottom), ToolStripDropDownDirection.BelowRight);
        }

        /// <summary>
        /// Handles the generic share button click
        /// Shows the share contextMenuStrip below the button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonShare_Click(object sender, EventArgs e)
        {
            _MediaButtonPanel.buttonShare.ContextMenuStrip.Show(_MediaButtonPanel, new System.Drawing.Point(_MediaButtonPanel.buttonShare.Left, _MediaButtonPanel.buttonShare.Bottom), ToolStripDropDownDirection.BelowRight);
        }

        /// <summary>
        /// Colors are reapplied only when info contains the fScreenColors flag. Button state is
        /// refreshed for every change; for example, info equal to None only runs UpdateButtonState.
        /// </summary>
        void IMediaButtonPanel.PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info)
        {
            if ((info & ProgramSettingsInfoChanged.SettingsChanged.fScreenColors) !=
                ProgramSettingsInfoChanged.SettingsChanged.None)
            {
                SetDisplayColors();
            }
            UpdateButtonState();
        }

	    /// <summary>
	    /// Recomputes enablement from scratch each call, so calling it repeatedly is harmless. It
	    /// needs _presenter to be set.
	    /// </summary>
	    public void UpdateButtonState()
	    {
	        contextMenuStripPrint.Enabled = true;
	        // Visibility follows whether the root work item's OpenAlbumWalkGallery command is
	        // available. Enabled comes separately from the presenter, so the item can be visible
	        // yet disabled.
	        importFromAlbumWALKGalleryToolStripMenuItem.Visible = (_presenter.WorkItem.RootWorkItem.Commands["OpenAlbumWalkGallery"].Status != CommandStatus.Unavailable);
	        importFromAlbumWALKGalleryToolStripMenuItem.Enabled = _presenter.CanDownloadAWALKFromTV();
	        // Every share item is re-enabled except the upload item, which is enabled only while
	        // the sync service reports no current state (null).
	        foreach (ToolStripItem toolStripMenuItem in contextMenuStripShare.Items)
	        {
	            if (toolStripMenuItem == uploadToAncestrycomToolStripMenuItem)
	            {
	                var syncService = _presenter.WorkItem.RootWorkItem.Services.Get<Shared.Services.ISyncService>(true);
	                var ftmSyncState = syncService.GetCurrentState();
	                toolStripMenuItem.Enabled = ftmSyncState == null;
	            }
	            else
	                toolStripMenuItem.Enabled = true;
	        }
	        // Add is disabled on a read-only database. Delete also needs a selection, so either
	        // condition alone disables it.
	        _MediaButtonPanel.buttonAdd.Enabled = !_presenter.DataService.IsReadOnly;
	        _MediaButtonPanel.buttonDelete.Enabled = !_presenter.DataService.IsReadOnly && _presenter.HasSelectedMedia;
	    }

        /// <summary>
        /// Apply the current display colors
        /// </summary>
        void SetDisplayColors()
        {
            // All four buttons share the panel background setting. The hidden colors button is
            // left unchanged.
            BackColor = Settings.Default.BackgroundPanel;
            _MediaButtonPanel.BackColor = Settings.Default.BackgroundPanel;
            _MediaButtonPanel.buttonAdd.BackColor = Settings.Default.BackgroundPanel;
            _MediaButtonPanel.buttonDelete.BackColor = Settings.Default.BackgroundPanel;
            _MediaButtonPanel.buttonPrint.BackColor = Settings.Default.BackgroundPanel;
            _MediaButtonPanel.buttonShare.BackColor = Settings.Default.BackgroundPanel;
        }

	    /// <summary>
	    ///   The presenter for this view
	    /// </summary>
	    [CreateNew]
	    public MediaButtonPanelPresenter Presenter
	    {
		    // Write-only. The [CreateNew] attribute has ObjectBuilder create and inject a fresh
		    // presenter. The setter links the presenter back to this view, then refreshes state,
		    // which needs _presenter already stored.
		    set 
		    { 
			    _presenter = value;
			    _presenter.View = this;
	            UpdateButtonState();
		    }
	    }

        /// <summary>
        /// Handles the add media click, shows the add contextMenuStrip below the button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void buttonAdd_Click(object sender, EventArgs e)
        {
            _MediaButtonPanel.buttonAdd.ContextMenuStrip.Show(_MediaButtonPanel, new System.Drawing.Point(_MediaButtonPanel.buttonAdd.Left, _MediaButtonPanel.buttonAdd.Bottom), ToolStripDropDownDirection.BelowRight);
        }

        /// <summary>
        /// Handles the delete media click, asks the presenter to delete media
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void buttonDelete_Click(object sender, EventArgs e)
        {
            // Which media to delete is decided by the presenter; this view passes no selection.
            _presenter.DeleteMediaObject();
        }

        private void _MediaButtonPanel_Load(object sender, EventArgs e)
        {
            // Chooses the normal or disabled image from Enabled at load time. An enabled print
            // button gets 2 and a disabled one gets 5; share likewise gets 3 or 6. This class sets
            // these only here.
            _MediaButtonPanel.buttonPrint.ImageIndex = _MediaButtonPanel.buttonPrint.Enabled ? 2 : 5;
            _MediaButtonPanel.buttonShare.ImageIndex = _MediaButtonPanel.buttonShare.Enabled ? 3 : 6;
        }

        private void printMediaItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _presenter.PrintMediaItem();
        }

        private void printMediaItemReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _presenter.PrintMediaItemReport();
        }

        private void printMediaUsageReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _presenter.PrintMediaUsageReport();
        }

        private void sendMediaItemReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The menu item order in contextMenuStripShare matches these handlers: send items
            // first, then export items after the second separator.
            _presenter.ShareMediaItemReport(true);
        }

        private void sendMediaUsageReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _presenter.ShareMediaUsageReport(true);
        }

        private void exportMediaItemReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _presenter.ShareMediaItemReport(false);
        }

        private void exportMediaUsageReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _presenter.ShareMediaUsageReport(false);
        }

        private void uploadToAncestrycomToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _presenter.UploadToAncestry();
        }

        private void addMediaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _presenter.ShowAddMediaDialog();
        }

        private void scanMediaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _presenter.ShowScanImageDialog();
        }

        private void importFromAlbumWALKGalleryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _presenter.ImportAlbumWALKFromTV();
        }

        /// <summary>
        /// Opening event handler to various context menus
        /// Cancels the add menu when the database is read only and enables the print items by selection
        /// </summary>
        /// <param name="sender">ContextMenuStrip from which this event is firing</param>
        /// <param name="e"></param>
        private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // One handler serves all three menus, and the sender tells them apart. The Share menu
            // passes through unchanged.
            if (ReferenceEquals(sender, contextMenuStripAdd))
            {
                // Cancelling keeps the Add menu from appearing at all while the database is
                // read-only.
                e.Cancel = _presenter.DataService.IsReadOnly;
            }
            else if (ReferenceEquals(sender, contextMenuStripPrint))
            {
                var singleMediaSelected = _presenter.HasSelectedMedia;
                // Counts more than one item as multiple, and a null SelectedMedia counts as zero.
                // For example, with HasSelectedMedia true and 3 items selected,
                // multipleMediaSelected is true and both print items below are disabled.
                var multipleMediaSelected = (singleMediaSelected && 1 < (_presenter.SelectedMedia?.Count ?? 0));
                // A null selection is treated as containing no tap file.
                var containsTap = _presenter.SelectedMedia?.Any(c => ImageUtils.IsTap(c.Filename)) ?? false;

                // Indices follow the AddRange order in InitializeComponent: 0 is print item and 1
                // is the item report. One selected tap file disables 0 but leaves 1 enabled.
                // Reordering the menu would break this mapping.
                contextMenuStripPrint.Items[0].Enabled = singleMediaSelected && !multipleMediaSelected && !containsTap; //Item
                contextMenuStripPrint.Items[1].Enabled = singleMediaSelected && !multipleMediaSelected; //Media Item Report
            }
        }

        private void contextMenuStrip_Opened(object sender, EventArgs e)
        {
            // Opening has already run by now, so this refresh sets the share and album items just
            // as the menu is shown. It does not touch the print items' Enabled set during Opening.
            UpdateButtonState();
        }

        private void typeANewStoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _presenter.LaunchStoryDialog();
        }

        private void MediaButtonPanel_VisibleChanged(object sender, EventArgs e)
        {
            // Refreshes only on becoming visible, not on hiding.
            if (Visible)
                UpdateButtonState();
        }

        private void printMediaErrorReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _presenter.PrintMediaErrorReport();
        }

        private void sendMediaErrorReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Send passes true and export passes false, as the item and usage report handlers do.
            _presenter.ShareMediaErrorReport(true);
        }

        private void exportMediaErrorReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _presenter.ShareMediaErrorReport(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The presenter may never have been injected, hence the null check. The components
                // container owns the three menus and the tooltip, because they were created with
                // it.
                _presenter?.Dispose();
                components?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
