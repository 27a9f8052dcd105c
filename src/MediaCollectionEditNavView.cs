/*
 * A Windows Forms user control that shows the selected media item's thumbnail and caption above a
 * three-button strip, which switches a content panel between facts, links and notes subviews. The
 * injected presenter registers itself as the view's owner, then drives which subview is shown
 * through the interface Show methods. The view records the current subview in _activeView and on
 * the checked button. UpdateMedia refreshes the picture, the caption and the count badges on the
 * links and notes buttons. Context-menu actions pass the presenter's selected media back to the
 * presenter, and the menu is suppressed while the data service is read-only.
 */
#region
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using FTM.Media;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.Controls.ImageProcessing;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using TaldaTor.Shared;
using TaldaTor.Shared.Data.Interfaces;
using TaldaTor.Shared.Interfaces;
using ToolStripEx = FTM.Shared.Controls.ToolStripEx;
using ImageUtils = FTM.Shared.Controls.ImageProcessing.ImageUtils;
#endregion

namespace FTM.UI.MediaModule
{
    [ToolboxItem(false)]
    [SmartPart]
    public class MediaCollectionEditNavView : UserControl, IMediaCollectionEditNavView
    {
        #region [ Constants ]
        /// <summary>
        /// Window message id for key-down; ProcessCmdKey switches views only for messages with this
        /// id.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        #endregion

        #region [ Fields ]
        /// <summary>
        /// Subview currently hosted in contentPanel, with Blank meaning none. HideCurrentView
        /// resets it and SetActiveView sets it. The nav click handlers compare against it so that
        /// clicking the current button does nothing.
        /// </summary>
        private NavViews _activeView;
        /// <summary>
        /// Subtracted from the control's width and height in DoSizeChanged when sizing the hosted
        /// edit view; nothing in this class assigns either offset, so both stay zero.
        /// </summary>
        private int _rightOffset;
        private int _bottomOffset;

        /// <summary>
        /// Subviews are kept once created and re-added on each switch, so their state survives
        /// moving between tabs.
        /// </summary>
        private MediaCollectionEditMediaView _editMediaView;
        private MediaDetailsPeoplePlaceView _linksView;
        private MediaCollectionEditNotesView _notesView;
        /// <summary>
        /// Set only through the Presenter property; most members dereference it without a null
        /// check, so they rely on injection having happened first.
        /// </summary>
        private MediaCollectionEditNavViewPresenter _presenter;

        private IContainer components;
        private Panel contentPanel;
        private ToolStripEx navToolStrip;
        private ToolStripButtonWithCount navItemFacts;
        private ToolStripButtonWithCount navItemNotes;
        private ToolStripButtonWithCount navItemLinks;
        private PictureBox imgMedia;
        private Label lblCaption;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem viewDetailsToolStripMenuItem;
        private ToolStripMenuItem openFileToolStripMenuItem;
        private ToolStripMenuItem deleteMediaToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem linkToPersonToolStripMenuItem;
        private ToolStripMenuItem linkToSourceToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem refreshThumbnailToolStripMenuItem;
        private Panel panelMedia;
        private Label infoBottomBorder;
        #endregion

        #region [ Ctor, Dtor ]

        /// <summary>
        /// _activeView starts as Blank so that the InitializeFactsView call made from the Presenter
        /// setter passes its "not already Facts" check.
        /// </summary>
        public MediaCollectionEditNavView()
        {
            InitializeComponent();
            DoubleBuffered = true;

            _activeView = NavViews.Blank;
            navToolStrip.BackColor = Settings.Default.ControlLightColor;
            navToolStrip.Renderer = new NavStripRenderer();
            navItemFacts.Image = GlobalResources.rpane_facts;
            navItemLinks.Image = GlobalResources.rpane_links;
            navItemNotes.Image = GlobalResources.rpane_notes;

            imgMedia.Image = null;
            lblCaption.Text = "";
            SetDisplayColors();
        }

        /// <summary>
        /// The flag test uses a bitwise AND, so a change that combines ColorScheme with other flags
        /// still repaints.
        /// </summary>
        void IMediaCollectionEditNavView.PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info)
        {
            if ((info & ProgramSettingsInfoChanged.SettingsChanged.ColorScheme) != 0)
            {
                SetDisplayColors();
            }
        }

        /// <summary>
        /// Because this is async void, callers continue without waiting. With forceUpdate the links
        /// view reloads for the selected media before the count is read. Any exception from the
        /// reload is swallowed, so the badge still shows whatever count the view holds.
        /// </summary>
        public async void UpdateNavButtonLinksCounts(bool forceUpdate = false)
        {
            if (_linksView == null) return;

            if (forceUpdate)
            {
                try
                {
                    await _linksView.UpdateMediaAsync(MediaCollection.MediaToList(_presenter.SelectedMedia));
                }
                catch
                {
                }
            }

            navItemLinks.Count = _linksView?.LinksCount ?? 0;
        }

        /// <summary>
        /// The badge counts the notes of the selected media when it implements INoteContainer. A
        /// media item that isn't a note container, or one whose Notes is null, shows 0.
        /// </summary>
        public void UpdateNavButtonNotesCounts()
        {
            if (_notesView == null)
            {
                _notesView = _presenter.CreateNotesView();
            }

            navItemNotes.Count = _presenter.SelectedMedia is INoteContainer noteContainer ? noteContainer.Notes?.Count ?? 0 : 0;
        }

        /// <summary>
        /// The strip is invalidated so that its custom renderer redraws against the new colours.
        /// </summary>
        private void SetDisplayColors()
        {
            infoBottomBorder.BackColor = Settings.Default.ControlDarkDarkColor;
            BackColor = Settings.Default.ControlLightColor;
            panelMedia.BackColor = Settings.Default.ControlDarkColor;
            navToolStrip.Invalidate();
        }
        #endregion
        #region [ Properties ]

        /// <summary>
        /// ObjectBuilder injects a new presenter here. View is assigned first because
        /// InitializeFactsView calls back through the presenter into this view's ShowFactsView.
        /// </summary>
        [CreateNew]
        public MediaCollectionEditNavViewPresenter Presenter
        {
            set
            {
                _presenter = value;
                _presenter.View = this;
                _linksView = _presenter.CreateLinksView();
                InitializeFactsView();
            }
        }
        #endregion

        #region [ Methods ]


        private void OnSizeChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Gives the hosted IEditView the space below contentPanel's top edge; for example, a
        /// height of 450 with the panel at Y 120 leaves 330. It then pins the panel's minimum and
        /// maximum size to the control's size.
        /// </summary>
        private void DoSizeChanged()
        {
            if (contentPanel.Controls.Count > 0)
            {
                if (contentPanel.Controls[0] is IEditView eView)
                {
                    eView.SetContainerSize(Width - _rightOffset, Height - contentPanel.Location.Y - _bottomOffset);
                }
            }
            contentPanel.MinimumSize = new Size(Width, Height);
            contentPanel.MaximumSize = new Size(Width, Height);
        }

        /// <summary>
        /// Controls.Clear detaches the subview without disposing it, so the cached instance can be
        /// added again later.
        /// </summary>
        private void HideCurrentView()
        {
            if (contentPanel.Controls.Count > 0)
            {
                contentPanel.Controls.Clear();
            }

            switch (_activeView)
            {
                case NavViews.Facts:
                    navItemFacts.Checked = false;
                    break;

                case NavViews.Links:
                    navItemLinks.Checked = false;
                    break;

                case NavViews.Notes:
                    navItemNotes.Checked = false;
                    break;
            }
            _activeView = NavViews.Blank;
        }

        /// <summary>
        /// The notes view is hosted with AutoScroll off, while facts and links use it on. The panel
        /// is only touched, and invalidated, when the setting actually changes.
        /// </summary>
        private void SetActiveView(NavViews newView)
        {
            _activeView = newView;

            var autoScroll = true;       // Default option

            switch (_activeView)
            {
                case NavViews.Facts:
                    navItemFacts.Checked = true;
                    break;

                case NavViews.Links:
                    navItemLinks.Checked = true;
                    break;

                case NavViews.Notes:
                    navItemNotes.Checked = true;
                    autoScroll = false;
                    break;
            }
            if (autoScroll != contentPanel.AutoScroll)
            {
                contentPanel.AutoScroll = autoScroll;
                contentPanel.Invalidate();
            }
        }

        /// <summary>
        /// Hiding first leaves the panel with at most one child, which DoSizeChanged and
        /// ReceiveFocus read as Controls[0].
        /// </summary>
        private void NavFactsClicked(object sender, EventArgs e)
        {
            if (_activeView != NavViews.Facts)
            {
                HideCurrentView();
                _presenter.ShowFactsView();
            }
        }

        private void NavLinksClicked(object sender, EventArgs e)
        {
            if (_activeView != NavViews.Links)
            {
                HideCurrentView();
                _presenter.ShowLinksView();
            }
        }

        private void NavNotesClicked(object sender, EventArgs e)
        {
            if (_activeView != NavViews.Notes)
            {
                HideCurrentView();
                _presenter.ShowNotesView();
            }
        }

        /// <summary>
        /// Runs the same path as a Facts click and is used once, when the presenter is injected.
        /// </summary>
        private void InitializeFactsView()
        {
            if (_activeView != NavViews.Facts)
            {
                HideCurrentView();
                _presenter.ShowFactsView();
            }
        }

        /// <summary>
        /// Called by the presenter once the old view is hidden. The view is created on first use
        /// and added docked to fill the panel, unless it is already there.
        /// </summary>
        void IMediaCollectionEditNavView.ShowFactsView()
        {
            if (_editMediaView == null)
            {
                _editMediaView = _presenter.CreateEditMediaView();
            }

            if (!contentPanel.Controls.Contains(_editMediaView))
            {
                contentPanel.Controls.Add(_editMediaView);
                _editMediaView.Location = new Point(0, 0);
                _editMediaView.Dock = DockStyle.Fill;
            }

            SetActiveView(NavViews.Facts);
        }

        void IMediaCollectionEditNavView.ShowLinksView()
        {
            if (_linksView == null)
            {
                _linksView = _presenter.CreateLinksView();
            }

            if (!contentPanel.Controls.Contains(_linksView))
            {
                contentPanel.Controls.Add(_linksView);
                _linksView.Location = new Point(0, 0);
                _linksView.Dock = DockStyle.Fill;
            }

            SetActiveView(NavViews.Links);
        }

        void IMediaCollectionEditNavView.ShowNotesView()
        {
            if (_notesView == null)
            {
                _notesView = _presenter.CreateNotesView();
            }

            if (!contentPanel.Controls.Contains(_notesView))
            {
                contentPanel.Controls.Add(_notesView);
                _notesView.Location = new Point(0, 0);
                _notesView.Dock = DockStyle.Fill;
            }
            // Unlike facts and links, the notes view is reloaded with the current selection each
            // time it is shown.
            _notesView.DisplayNote(_presenter.SelectedMedia);
            SetActiveView(NavViews.Notes);
        }


        void IMediaCollectionEditNavView.ReceiveFocus()
        {
            // Starts tab navigation from the hosted subview, so a subview must be showing; on an
            // empty panel the Controls[0] lookup throws.
            SelectNextControl(contentPanel.Controls[0], true, true, true, true);
        }

        /// <summary>
        /// The thumbnail is reloaded only when none is shown or refresh is true, so repeated
        /// updates keep the current image. The caption is always rewritten. Null or invalid media
        /// clears both, and the count badges update in either case.
        /// </summary>
        void IMediaCollectionEditNavView.UpdateMedia(IMedia media, bool refresh)
        {
            try
            {
                if (media != null && media.IsValid)
                {
                    if (imgMedia.Image == null || refresh)
                    {
                        imgMedia.Image = ImageUtils.GetMediaImage(media);
                    }
                    lblCaption.Text = media.ToString();
                }
                else
                {
                    imgMedia.Image = null;
                    lblCaption.Text = string.Empty;
                }
                UpdateNavButtonLinksCounts(true);
                UpdateNavButtonNotesCounts();
            }
            catch (InvalidOperationException x)
            {
                // Only InvalidOperationException is caught. It is logged as a warning whose event
                // id is the exception's HRESULT; other exceptions propagate.
                TraceSources.Default.TraceEvent(TraceEventType.Warning, Marshal.GetHRForException(x), x.ToString());
            }

        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (msg.Msg == WM_KEYDOWN)
            {
                // Ctrl+Shift+PageUp steps backwards through the cycle Facts, Links, Notes, so
                // Facts goes to Notes. PageDown steps forwards, so Facts goes to Links. With Blank
                // active, nothing switches but the panel still takes focus.
                if (keyData == (Keys.PageUp | Keys.Shift | Keys.Control))
                {
                    switch (_activeView)
                    {
                        case NavViews.Facts:
                            NavNotesClicked(navItemNotes, EventArgs.Empty);
                            break;

                        case NavViews.Links:
                            NavFactsClicked(navItemFacts, EventArgs.Empty);
                            break;

                        case NavViews.Notes:
                            NavLinksClicked(navItemLinks, EventArgs.Empty);
                            break;
                    }
                    contentPanel.Focus();
                }
                else if (keyData == (Keys.PageDown | Keys.Shift | Keys.Control))
                {
                    switch (_activeView)
                    {
                        case NavViews.Facts:
                            NavLinksClicked(navItemLinks, EventArgs.Empty);
                            break;

                        case NavViews.Links:
                            NavNotesClicked(navItemNotes, EventArgs.Empty);
                            break;

                        case NavViews.Notes:
                            NavFactsClicked(navItemFacts, EventArgs.Empty);
                            break;
                    }
                    contentPanel.Focus();
                }
            }
            // Base processing always runs afterwards, so the key is still offered to the rest of
            // the control chain.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Shared by all three nav buttons through the wiring in InitializeComponent.
        /// </summary>
        private void navItemFacts_MouseEnter(object sender, EventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        private void navItemFacts_MouseLeave(object sender, EventArgs e)
        {
            Cursor = Cursors.Default;
        }
        #endregion

        #region [ Event Handlers ]

        /// <summary>
        /// Each menu handler passes the selected media to the presenter, and only when something is
        /// selected.
        /// </summary>
        private void editMediaDetails_Click(object sender, EventArgs e)
        {
            if (_presenter.SelectedMedia != null)
            {
                _presenter.EditMedia(_presenter.SelectedMedia);
            }
        }

        private void editMediaFile_Click(object sender, EventArgs e)
        {
            if (_presenter.SelectedMedia != null)
            {
                _presenter.OpenMedia(_presenter.SelectedMedia);
            }
        }

        private void deleteMedia_Click(object sender, EventArgs e)
        {
            if (_presenter.SelectedMedia != null)
            {
                _presenter.DeleteMedia(_presenter.SelectedMedia);
            }
        }

        private void linkMediaPersonPlace_Click(object sender, EventArgs e)
        {
            if (_presenter.SelectedMedia != null)
            {
                _presenter.LinkMediaToPersonPlace(_presenter.SelectedMedia);
            }
        }

        private void linkMediaSource_Click(object sender, EventArgs e)
        {
            if (_presenter.SelectedMedia != null)
            {
                _presenter.LinkMediaToSource(_presenter.SelectedMedia);
            }
        }

        private void refreshThumbnail_Click(object sender, EventArgs e)
        {
            if (_presenter.SelectedMedia != null)
            {
                // After the presenter refreshes the thumbnail, the picture box reloads it only if
                // FindMediaHelper reports that the media is found in the work item.
                _presenter.RefreshThumbnail(_presenter.SelectedMedia);

                IMedia  media = _presenter.SelectedMedia;
                if (FindMediaHelper.FindMedia(_presenter.WorkItem, media))
                {
                    imgMedia.Image = ImageUtils.RefreshThumbnail(media);
                }
            }
        }
        
        private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Read-only data cancels the menu outright instead of disabling its items.
            e.Cancel = _presenter.DataService.IsReadOnly;
        }

        /// <summary>
        /// Enablement is recomputed each time the menu opens. Opening the file is disabled for
        /// filenames that IsTap matches, and linking to a source needs at least one citation.
        /// </summary>
        private void contextMenuStrip_Opened(object sender, EventArgs e)
        {
            var enabled = _presenter.SelectedMedia != null;

            viewDetailsToolStripMenuItem.Enabled = enabled;
            openFileToolStripMenuItem.Enabled = enabled && !FTM.Shared.ImageUtils.IsTap(_presenter.SelectedMedia?.Filename);
            deleteMediaToolStripMenuItem.Enabled = enabled;
            linkToPersonToolStripMenuItem.Enabled = enabled;
            linkToSourceToolStripMenuItem.Enabled = enabled && _presenter.DataService.Citations.Count > 0;
            refreshThumbnailToolStripMenuItem.Enabled = enabled;
        }
        #endregion
        /// <summary>
        /// The presenter is disposed together with the designer components, so the view ends the
        /// presenter's lifetime.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _presenter?.Dispose();
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region [ Component Designer generated code ]

        /// <summary>
        /// Sizes, positions and texts come from the resource file through ApplyResources. This
        /// method also connects the nav buttons, the menu items and the menu's Opening and Opened
        /// events to the handlers above, and sets the control's minimum size to 150 by 450.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(MediaCollectionEditNavView));
            contentPanel = new Panel();
            navToolStrip = new ToolStripEx();
            navItemFacts = new ToolStripButtonWithCount();
            navItemLinks = new ToolStripButtonWithCount();
            navItemNotes = new ToolStripButtonWithCount();
            imgMedia = new PictureBox();
            contextMenuStrip = new ContextMenuStrip(components);
            viewDetailsToolStripMenuItem = new ToolStripMenuItem();
            openFileToolStripMenuItem = new ToolStripMenuItem();
            deleteMediaToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem1 = new ToolStripSeparator();
            linkToPersonToolStripMenuItem = new ToolStripMenuItem();
            linkToSourceToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem2 = new ToolStripSeparator();
            refreshThumbnailToolStripMenuItem = new ToolStripMenuItem();
            lblCaption = new Label();
            panelMedia = new Panel();
            infoBottomBorder = new Label();
            navToolStrip.SuspendLayout();
            ((ISupportInitialize)imgMedia).BeginInit();
            contextMenuStrip.SuspendLayout();
            panelMedia.SuspendLayout();
            SuspendLayout();
            // 
            // contentPanel
            // 
            resources.ApplyResources(contentPanel, "contentPanel");
            contentPanel.Name = "contentPanel";
            // 
            // navToolStrip
            // 
            resources.ApplyResources(navToolStrip, "navToolStrip");
            navToolStrip.ClickThrough = true;
            navToolStrip.GripStyle = ToolStripGripStyle.Hidden;
            navToolStrip.Items.AddRange(new ToolStripItem[] { navItemFacts, navItemLinks, navItemNotes });
            navToolStrip.Name = "navToolStrip";
            navToolStrip.SuppressHighlighting = false;
            // 
            // navItemFacts
            // 
            navItemFacts.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(navItemFacts, "navItemFacts");
            navItemFacts.Margin = new Padding(2, 1, 0, 2);
            navItemFacts.Name = "navItemFacts";
            navItemFacts.Padding = new Padding(5, 2, 5, 2);
            navItemFacts.Click += NavFactsClicked;
            navItemFacts.MouseEnter += navItemFacts_MouseEnter;
            navItemFacts.MouseLeave += navItemFacts_MouseLeave;
            // 
            // navItemLinks
            // 
            navItemLinks.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(navItemLinks, "navItemLinks");
            navItemLinks.Name = "navItemLinks";
            navItemLinks.Padding = new Padding(5, 2, 5, 2);
            navItemLinks.Click += NavLinksClicked;
            navItemLinks.MouseEnter += navItemFacts_MouseEnter;
            navItemLinks.MouseLeave += navItemFacts_MouseLeave;
            // 
            // navItemNotes
            // 
            navItemNotes.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(navItemNotes, "navItemNotes");
            navItemNotes.Name = "navItemNotes";
            navItemNotes.Padding = new Padding(5, 2, 5, 2);
            navItemNotes.Click += NavNotesClicked;
            navItemNotes.MouseEnter += navItemFacts_MouseEnter;
            navItemNotes.MouseLeave += navItemFacts_MouseLeave;
            // 
            // imgMedia
            // 
            imgMedia.BackColor = Color.Transparent;
            resources.ApplyResources(imgMedia, "imgMedia");
            imgMedia.BorderStyle = BorderStyle.FixedSingle;
            imgMedia.ContextMenuStrip = contextMenuStrip;
            imgMedia.Cursor = Cursors.Default;
            imgMedia.Name = "imgMedia";
            imgMedia.TabStop = false;
            // 
            // contextMenuStrip
            // 
            contextMenuStrip.Items.AddRange(new ToolStripItem[]
            {
                viewDetailsToolStripMenuItem,
                openFileToolStripMenuItem,
                deleteMediaToolStripMenuItem,
                toolStripMenuItem1,
                linkToPersonToolStripMenuItem,
                linkToSourceToolStripMenuItem,
                toolStripMenuItem2,
                refreshThumbnailToolStripMenuItem
            });
            contextMenuStrip.Name = "contextMenuStrip1";
            resources.ApplyResources(contextMenuStrip, "contextMenuStrip");
            contextMenuStrip.Opening += contextMenuStrip_Opening;
            contextMenuStrip.Opened += contextMenuStrip_Opened;
            // 
            // viewDetailsToolStripMenuItem
            // 
            viewDetailsToolStripMenuItem.Name = "viewDetailsToolStripMenuItem";
            resources.ApplyResources(viewDetailsToolStripMenuItem, "viewDetailsToolStripMenuItem");
            viewDetailsToolStripMenuItem.Click += editMediaDetails_Click;
            // 
            // openFileToolStripMenuItem
            // 
            openFileToolStripMenuItem.Name = "openFileToolStripMenuItem";
            resources.ApplyResources(openFileToolStripMenuItem, "openFileToolStripMenuItem");
            openFileToolStripMenuItem.Click += editMediaFile_Click;
            // 
            // deleteMediaToolStripMenuItem
            // 
            deleteMediaToolStripMenuItem.Name = "deleteMediaToolStripMenuItem";
            resources.ApplyResources(deleteMediaToolStripMenuItem, "deleteMediaToolStripMenuItem");
            deleteMediaToolStripMenuItem.Click += deleteMedia_Click;
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // linkToPersonToolStripMenuItem
            // 
            linkToPersonToolStripMenuItem.Name = "linkToPersonToolStripMenuItem";
            resources.ApplyResources(linkToPersonToolStripMenuItem, "linkToPersonToolStripMenuItem");
            linkToPersonToolStripMenuItem.Click += linkMediaPersonPlace_Click;
            // 
            // linkToSourceToolStripMenuItem
            // 
            linkToSourceToolStripMenuItem.Name = "linkToSourceToolStripMenuItem";
            resources.ApplyResources(linkToSourceToolStripMenuItem, "linkToSourceToolStripMenuItem");
            linkToSourceToolStripMenuItem.Click += linkMediaSource_Click;
            // 
            // toolStripMenuItem2
            // 
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // refreshThumbnailToolStripMenuItem
            // 
            refreshThumbnailToolStripMenuItem.Name = "refreshThumbnailToolStripMenuItem";
            resources.ApplyResources(refreshThumbnailToolStripMenuItem, "refreshThumbnailToolStripMenuItem");
            refreshThumbnailToolStripMenuItem.Click += refreshThumbnail_Click;
            // 
            // lblCaption
            // 
            resources.ApplyResources(lblCaption, "lblCaption");
            lblCaption.AutoEllipsis = true;
            lblCaption.ContextMenuStrip = contextMenuStrip;
            lblCaption.ForeColor = SystemColors.ControlText;
            lblCaption.Name = "lblCaption";
            lblCaption.UseMnemonic = false;
            // 
            // panelMedia
            // 
            panelMedia.BackColor = SystemColors.Control;
            panelMedia.Controls.Add(infoBottomBorder);
            panelMedia.Controls.Add(imgMedia);
            panelMedia.Controls.Add(lblCaption);
            resources.ApplyResources(panelMedia, "panelMedia");
            panelMedia.Name = "panelMedia";
            // 
            // infoBottomBorder
            // 
            infoBottomBorder.BackColor = SystemColors.AppWorkspace;
            resources.ApplyResources(infoBottomBorder, "infoBottomBorder");
            infoBottomBorder.Name = "infoBottomBorder";
            // 
            // MediaCollectionEditNavView
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            Controls.Add(contentPanel);
            Controls.Add(navToolStrip);
            Controls.Add(panelMedia);
            DoubleBuffered = true;
            resources.ApplyResources(this, "$this");
            MinimumSize = new Size(150, 450);
            Name = "MediaCollectionEditNavView";
            SizeChanged += OnSizeChanged;
            navToolStrip.ResumeLayout(false);
            navToolStrip.PerformLayout();
            ((ISupportInitialize)imgMedia).EndInit();
            contextMenuStrip.ResumeLayout(false);
            panelMedia.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
