/*
 * Builds a thumbnail list that fills the pane and, below it, a tool strip with the item and
 * selection counts, a citation-media download button and a media info button that starts hidden.
 * The presenter arrives through the Presenter setter and receives the list; the two buttons call
 * back into it. The IMediaCollectionMediaView methods update the labels, the thumbnail size, the
 * colours and the buttons' states. Whether the buttons are usable depends on the data service's
 * read-only flag and on whether the presenter returns a sync state. A nested dialog offers a
 * choice between downloading every online citation's media or only the missing files.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FTM.Media.Views;
using FTM.Shared;
using FTM.Shared.Services;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;

namespace FTM.UI.MediaModule
{
    /// <summary>
    /// The center of the media collection: the thumbnails of the current list, with the item and
    /// selection counts and the citation media download and media info actions below them.
    /// </summary>
    [SmartPart]
    [ToolboxItem(false)]
    public class MediaCollectionMediaView : UserControl, IMediaCollectionMediaView
    {
        private MediaCollectionMediaViewPresenter _presenter;
        private readonly MediaListView mediaListView;
        private readonly ToolStrip statusStrip;
        private readonly ToolStripLabel lblItemCount;
        private readonly ToolStripLabel lblSelectedCount;
        private readonly ToolStripButton btnDownloadMedia;
        private readonly ToolStripButton btnMediaInfo;

        [CreateNew]
        public MediaCollectionMediaViewPresenter Presenter
        {
            set
            {
                this._presenter = value;
                this._presenter.View = this;
                // The presenter adds the list to the work item, which wires its events.
                this._presenter.MediaView = this.mediaListView;
                // A read-only tree cannot take downloaded files, so the button is disabled;
                // SyncStateChanged checks the flag again later.
                this.btnDownloadMedia.Enabled = !this._presenter.DataService.IsReadOnly;
            }
        }

        public MediaCollectionMediaView()
        {
            // Added to Controls before the strip, so WinForms docks the strip first and the list
            // fills only what remains.
            this.mediaListView = new MediaListView { Name = "mediaListView", Dock = DockStyle.Fill };

            this.lblItemCount = new ToolStripLabel { Name = "lblItemCount" };
            this.lblSelectedCount = new ToolStripLabel { Name = "lblSelectedCount" };
            this.btnDownloadMedia = new ToolStripButton(GlobalStrings.DownloadAncestryCitationMedia)
            {
                Name = "btnDownloadMedia",
                Alignment = ToolStripItemAlignment.Right
            };
            this.btnMediaInfo = new ToolStripButton("Media info")
            {
                Name = "btnMediaInfo",
                Alignment = ToolStripItemAlignment.Right,
                Visible = false
            };
            // The handlers read _presenter when clicked, not when attached, so they use whatever
            // presenter the setter assigned.
            this.btnDownloadMedia.Click += (s, e) => this._presenter.OnFixMedia();
            this.btnMediaInfo.Click += (s, e) => this._presenter.ShowMediaInfoPanel();

            this.statusStrip = new ToolStrip
            {
                Name = "statusStrip",
                Dock = DockStyle.Bottom,
                GripStyle = ToolStripGripStyle.Hidden,
                RenderMode = ToolStripRenderMode.System
            };
            this.statusStrip.Items.AddRange(new ToolStripItem[]
            {
                this.lblItemCount, new ToolStripSeparator(), this.lblSelectedCount, this.btnDownloadMedia, this.btnMediaInfo
            });

            this.Controls.Add(this.mediaListView);
            // Docking works from the last added control backwards; adding the strip before the
            // list would let the list cover the whole area under the strip.
            this.Controls.Add(this.statusStrip);

            // The labels show "0 items" and "0 selected" until the first list is loaded.
            this.UpdateItemCount(0);
            this.UpdateSelectedItemCount(0);
            this.SetDisplayColors();
        }

        #region IMediaCollectionMediaView Members

        public void UpdateItemCount(int count)
        {
            // Singular only for exactly one: 1 gives "1 item", while 0 and 5 give "0 items" and "5
            // items".
            this.lblItemCount.Text = string.Format(count == 1 ? "{0} item" : "{0} items", count);
        }

        public void UpdateSelectedItemCount(int count)
        {
            this.lblSelectedCount.Text = string.Format("{0} selected", count);
        }

        public void ChangeThumbsize(MediaSize size)
        {
            this.mediaListView.ThumbnailSize = size;
        }

        public void UpdateThumbsize()
        {
            // The setting is stored as a number and cast back to MediaSize, which resets any size
            // set by ChangeThumbsize.
            this.mediaListView.ThumbnailSize = (MediaSize)Settings.Default.MediaSizeInTabPanel;
        }

        public void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info)
        {
            this.SetDisplayColors();
        }

        /// <summary>
        /// Media info needs the tree's online sync state; the download asks for sign-in itself.
        /// </summary>
        public void SyncStateChanged()
        {
            FtmSyncState state;
            try
            {
                state = this._presenter.GetSyncState();
            }
            catch (InvalidOperationException)
            {
                // No sync service is registered: the tree has no online state.
                state = null;
            }
            // Any non-null state shows the button; null, from the presenter or from the missing
            // service, hides it.
            this.btnMediaInfo.Visible = state != null;
            // Reading the flag again here passes a change of the tree's read-only state on to the
            // button.
            this.btnDownloadMedia.Enabled = !this._presenter.DataService.IsReadOnly;
        }

        #endregion

        private void SetDisplayColors()
        {
            this.BackColor = Settings.Default.ControlLightColor;
            this.statusStrip.BackColor = Settings.Default.ControlColor;
        }

        protected override void Dispose(bool disposing)
        {
            // The presenter is disposed only on an explicit Dispose, not from the finalizer.
            if (disposing)
                this._presenter?.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Asks whether to download the media of every online citation or only the media whose
        /// files are missing. Cancel stops the download.
        /// </summary>
        public class MediaDownloadOptionsMessageBox : Form
        {
            /// <summary>
            /// Which citations' media are downloaded.
            /// </summary>
            public enum DownloadOption
            {
                All,
                MissingOnly
            }

            private readonly RadioButton rbAll;

            public MediaDownloadOptionsMessageBox()
            {
                this.Text = GlobalStrings.DownloadAncestryCitationMedia;
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                this.StartPosition = FormStartPosition.CenterParent;
                this.MinimizeBox = false;
                this.MaximizeBox = false;
                this.ShowInTaskbar = false;
                this.AutoSize = true;
                this.AutoSizeMode = AutoSizeMode.GrowAndShrink;

                // Missing-only starts checked, so accepting the dialog at once downloads only the
                // missing files.
                var rbMissing = new RadioButton { Name = "rbMissingOnly", Text = "Only media whose files are missing", AutoSize = true, Checked = true };
                this.rbAll = new RadioButton { Name = "rbAll", Text = "The media of every online citation", AutoSize = true };
                var btnOk = new Button { Name = "btnOk", Text = "OK", DialogResult = DialogResult.OK };
                var btnCancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };

                // With right-to-left flow, Cancel, added first, sits at the right edge and OK sits
                // to its left.
                var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
                buttons.Controls.Add(btnCancel);
                buttons.Controls.Add(btnOk);

                var layout = new FlowLayoutPanel
                {
                    FlowDirection = FlowDirection.TopDown,
                    AutoSize = true,
                    Padding = new Padding(12),
                    WrapContents = false
                };
                layout.Controls.Add(new Label { Text = "Which media do you want to download?", AutoSize = true });
                layout.Controls.Add(rbMissing);
                layout.Controls.Add(this.rbAll);
                layout.Controls.Add(buttons);
                this.Controls.Add(layout);

                // Enter presses OK and Esc presses Cancel; each button's DialogResult closes a
                // modal dialog with that result.
                this.AcceptButton = btnOk;
                this.CancelButton = btnCancel;
            }

            public DownloadOption OptionChosen
            {
                // Both radio buttons share one panel, so checking one clears the other; any state
                // other than rbAll checked counts as MissingOnly.
                get { return this.rbAll.Checked ? DownloadOption.All : DownloadOption.MissingOnly; }
            }
        }
    }
}
