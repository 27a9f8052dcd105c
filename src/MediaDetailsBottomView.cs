/*
 * Hosts the two tabs, links and notes, beneath the media details and swaps the presenter's
 * matching view into contentPanel. A mouse click, a tab click or a Ctrl+Shift+PageUp/PageDown
 * shortcut leads through Tabs_MouseClick to DisplayNotesView or DisplayPeoplePlacesView. These
 * methods mark the chosen tab as pressed, fill the panel and record the choice in
 * _activeBottomView, and the key handling reads that value. Note and link counts on the tabs are
 * refreshed from broker events. Colours follow the display settings, and the injected presenter
 * gets this control as its view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;
using FTM.Shared;
using Microsoft.Practices.ObjectBuilder;
using FTM.UI.Common;
using FTM.UI.Common.ProgramSettingsInfoChanged;
using System.Windows.Forms.VisualStyles;
using Microsoft.Practices.CompositeUI.EventBroker;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.MediaModule
{
    /// <summary>
    /// UserControl that will be added to the SmartPart
    /// </summary>
    [SmartPart]
    [System.ComponentModel.ToolboxItem(false)]
    class MediaDetailsBottomView : System.Windows.Forms.UserControl, IMediaDetailsBottomView
    {
        public ActiveBottomView ActiveBottomView => _activeBottomView;
        /// <summary>
        /// Stays None until one of the two tabs has been displayed; ProcessCmdKey uses it to decide
        /// how shortcuts behave.
        /// </summary>
        private ActiveBottomView _activeBottomView = ActiveBottomView.None;
        private FTM.UI.Common.TabButton _activeTab;
        /// <summary>
        /// The Windows key-down message ID; only these messages trigger the tab shortcuts.
        /// </summary>
        const int WM_KEYDOWN = 0x0100;
        /// <summary>
        /// Passed to UpdateTabSize so that each tab is sized relative to all of the tabs.
        /// </summary>
        private List<TabButton> _tabButtonsList;

        public MediaDetailsBottomView()
        {
            InitializeComponent();
            // The up image is added first (index 0) and the down image second (index 1).
            this.imageListUpDownButton.Images.Add(GlobalResources.circle_up_btn);
            this.imageListUpDownButton.Images.Add(GlobalResources.circle_down_btn);
            // Built after InitializeComponent because the tab fields are null before that call.
            _tabButtonsList = new List<TabButton>() { tabLinks, tabNotes };
            SetDisplayColors();
            this.FontChanged += OnFontChanged;
        }

        private void OnFontChanged(object sender, EventArgs e)
        {
            foreach (TabButton tab in _tabButtonsList)
            {
                tab.UpdateTabSize(_tabButtonsList);
            }
        }

        void IMediaDetailsBottomView.PreferencesChanged(SettingsChanged info)
        {
            // Tests the DisplayPreferences bit in the flags, so other setting changes leave the
            // colours alone.
            if ((info & SettingsChanged.DisplayPreferences) == SettingsChanged.DisplayPreferences)
                SetDisplayColors();
        }

        private void SetDisplayColors()
        {
            this.BackColor = Settings.Default.ControlLightColor;
            this.contentPanel.BackColor = Settings.Default.ControlLightColor;
            // Repaints both tabs so they pick up the new background colour.
            this.tabLinks.Invalidate();
            this.tabNotes.Invalidate();
        }

        private MediaDetailsBottomViewPresenter _presenter;

        /// <summary>
        /// ObjectBuilder creates a new presenter for this property; the setter links it back to
        /// this control, and Dispose disposes it.
        /// </summary>
        [CreateNew]
        public MediaDetailsBottomViewPresenter Presenter
        {
            set
            {
                _presenter = value;
                _presenter.View = this;
            }
        }

        private void ActivateTab(TabButton activeTab)
        {
            _activeTab = activeTab;

            // Both tabs go to the back and return to Normal, and then only the active one is
            // brought forward and pressed, so exactly one tab looks selected on top.
            this.tabNotes.SendToBack();
            this.tabLinks.SendToBack();

            this.tabNotes.State = PushButtonState.Normal;
            this.tabLinks.State = PushButtonState.Normal;

            _activeTab.BringToFront();
            _activeTab.State = PushButtonState.Pressed;
        }

        private void ActivateView(Control view, bool force)
        {
            // Skips rebuilding the panel when the view is already its only child, unless forced. A
            // null view leaves the panel empty.
            if (!force && view != null && contentPanel.Controls.Count == 1 && contentPanel.Controls[0] == view)
                return;

            contentPanel.Controls.Clear();

            if (view != null)
            {
                contentPanel.Controls.Add(view);

                // Leaves a 3-pixel margin on every side; for example, a 200x100 panel holds a
                // 194x94 view at (3,3).
                view.Size = new Size(contentPanel.Width - 6, contentPanel.Height - 6);
                contentPanel.Controls[0].Location = new Point(3, 3);
            }
        }

        [EventSubscription("MediaNoteAdded", ThreadOption.UserInterface)]
        [EventSubscription("MediaNoteDeleted", ThreadOption.UserInterface)]
        public void MediaNotesChanged(object sender, EventArgs e)
        {
            UpdateNotesTabCount();
        }

        [EventSubscription("MediaLinksUpdateCompleted", ThreadOption.UserInterface)]
        public void MediaLinksUpdateCompleted(object sender, EventArgs<int> e)
        {
            this.tabLinks.Count = e.Data;
            this.tabLinks.UpdateTabSize(_tabButtonsList);
        }

        public void DisplayNotesView()
        {
            ActivateTab(tabNotes);
            // The active tab sits at Top 0 and the other tab one pixel lower.
            tabNotes.Top = 0;
            tabLinks.Top = 1;

            // The view is placed and the count refreshed before the note for the presenter's
            // current media is displayed.
            ActivateView(_presenter.NotesView, false);
            _activeBottomView = ActiveBottomView.Notes;
            UpdateNotesTabCount();
            _presenter.NotesView.DisplayNote(_presenter.Media);
        }

        public void DisplayPeoplePlacesView()
        {
            ActivateTab(tabLinks);
            tabNotes.Top = 1;
            tabLinks.Top = 0;

            ActivateView(_presenter.PeoplePlaceView, false);
            _activeBottomView = ActiveBottomView.PeoplePlaces;
        }

        public void UpdateNotesTabCount()
        {
            int? noteCount = null;
            // Media that is not an INoteContainer, or whose Notes is null, shows a count of 0.
            if (_presenter.Media is INoteContainer)
            {
                noteCount = (_presenter.Media as INoteContainer)?.Notes?.Count;
            }

            tabNotes.Count = noteCount ?? 0;
            tabNotes.UpdateTabSize(_tabButtonsList);
        }

        private void Tabs_MouseClick(object sender, MouseEventArgs e)
        {
            TabButton tab = sender as TabButton;

            if (tab != null)
            {
                if (tab == tabNotes)
                {
                    DisplayNotesView();
                }
                else if (tab == tabLinks)
                {
                    DisplayPeoplePlacesView();
                }
            }

            // TabPressed is called even when the sender is not one of the two known tabs.
            _presenter.TabPressed();
        }

        private void contentPanel_Resize(object sender, EventArgs e)
        {
            // Keeps the 3-pixel margin on resize, but only when the panel holds exactly one
            // control.
            if (contentPanel.Controls.Count == 1)
                contentPanel.Controls[0].Size = new Size(contentPanel.Width - 6, contentPanel.Height - 6);
        }

        private void buttonUpDown_Click(object sender, EventArgs e)
        {
        }

        private void MediaDetailsBottomView_SizeChanged(object sender, EventArgs e)
        {
        }

        private void tab_Click(object sender, EventArgs e)
        {
            // Click is routed through the mouse handler with null arguments; that handler uses
            // only the sender.
            Tabs_MouseClick(sender, null);
        }

        void IMediaDetailsBottomView.ReceiveFocus()
        {
            // Needs a control in contentPanel, which DisplayNotesView or DisplayPeoplePlacesView
            // puts there. Focus moves forward to the next tab stop, searching nested controls and
            // wrapping around.
            SelectNextControl(contentPanel.Controls[0], true, true, true, true);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (msg.Msg == WM_KEYDOWN)
            {
                // Ctrl+Home takes the normal command-key path when a view is active; with no view
                // it goes through ProcessKeyMessage instead.
                if (keyData == (Keys.Home | Keys.Control))
                {
                    if (_activeBottomView != ActiveBottomView.None)
                        return base.ProcessCmdKey(ref msg, keyData);
                    else
                        return base.ProcessKeyMessage(ref msg);
                }
                else
                {
                    switch (keyData)
                    {
                        // Ctrl+Shift+PageUp steps back: notes and none go to links, and links
                        // stays put.
                        case Keys.PageUp | Keys.Control | Keys.Shift:
                            if (_activeBottomView != ActiveBottomView.PeoplePlaces)
                                tab_Click(tabLinks, EventArgs.Empty);
                            break;
                        // Ctrl+Shift+PageDown steps forward through the tabs: none goes to links,
                        // links to notes, and notes stays put.
                        case Keys.PageDown | Keys.Control | Keys.Shift:
                            {
                                switch (_activeBottomView)
                                {
                                    case ActiveBottomView.None:
                                        tab_Click(tabLinks, EventArgs.Empty);
                                        break;
                                    case ActiveBottomView.PeoplePlaces:
                                        tab_Click(tabNotes, EventArgs.Empty);
                                        break;
                                    case ActiveBottomView.Notes:
                                        break;
                                    default:
                                        break;
                                }
                            }
                            break;
                    }
                }
            }

            // The tab shortcuts do not return true after switching tabs, so they, like every other
            // key, still reach base command-key processing.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The presenter is disposed before the designer components, and only on explicit
            // disposal.
            if (disposing)
            {
                if (_presenter != null)
                {
                    _presenter.Dispose();
                }

                if (components != null)
                {
                    components.Dispose();
                }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MediaDetailsBottomView));
            this.buttonUpDown = new System.Windows.Forms.Button();
            this.imageListUpDownButton = new System.Windows.Forms.ImageList(this.components);
            this.contentPanel = new FTM.UI.Common.Panel3D();
            this.tabNotes = new FTM.UI.Common.TabButtonWithCount();
            this.tabLinks = new FTM.UI.Common.TabButtonWithCount();
            this.lblMedia = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonUpDown
            // 
            this.buttonUpDown.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonUpDown.FlatAppearance.BorderSize = 0;
            this.buttonUpDown.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonUpDown.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.buttonUpDown, "buttonUpDown");
            this.buttonUpDown.ImageList = this.imageListUpDownButton;
            this.buttonUpDown.Name = "buttonUpDown";
            this.buttonUpDown.TabStop = false;
            this.buttonUpDown.UseVisualStyleBackColor = true;
            this.buttonUpDown.Click += new System.EventHandler(this.buttonUpDown_Click);
            // 
            // imageListUpDownButton
            // 
            this.imageListUpDownButton.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.imageListUpDownButton, "imageListUpDownButton");
            this.imageListUpDownButton.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // contentPanel
            // 
            resources.ApplyResources(this.contentPanel, "contentPanel");
            this.contentPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(245)))), ((int)(((byte)(249)))));
            this.contentPanel.Draw3D = false;
            this.contentPanel.GradientBegin = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(245)))), ((int)(((byte)(249)))));
            this.contentPanel.GradientEnd = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(220)))), ((int)(((byte)(238)))));
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.TabStop = true;
            this.contentPanel.Resize += new System.EventHandler(this.contentPanel_Resize);
            // 
            // tabNotes
            // 
            this.tabNotes.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.tabNotes, "tabNotes");
            this.tabNotes.Name = "tabNotes";
            this.tabNotes.UseVisualStyleBackColor = false;
            this.tabNotes.Click += new System.EventHandler(this.tab_Click);
            this.tabNotes.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Tabs_MouseClick);
            // 
            // tabLinks
            // 
            this.tabLinks.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.tabLinks, "tabLinks");
            this.tabLinks.Name = "tabLinks";
            this.tabLinks.State = System.Windows.Forms.VisualStyles.PushButtonState.Hot;
            this.tabLinks.UseVisualStyleBackColor = false;
            this.tabLinks.Click += new System.EventHandler(this.tab_Click);
            this.tabLinks.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Tabs_MouseClick);
            // 
            // lblMedia
            // 
            resources.ApplyResources(this.lblMedia, "lblMedia");
            this.lblMedia.Name = "lblMedia";
            // 
            // MediaDetailsBottomView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.tabLinks);
            this.Controls.Add(this.contentPanel);
            this.Controls.Add(this.tabNotes);
            this.Controls.Add(this.lblMedia);
            this.Controls.Add(this.buttonUpDown);
            resources.ApplyResources(this, "$this");
            this.Name = "MediaDetailsBottomView";
            this.SizeChanged += new System.EventHandler(this.MediaDetailsBottomView_SizeChanged);
            this.ResumeLayout(false);

        }
        #endregion

        #region Auto-generated fields, properties, etc.
        private FTM.UI.Common.TabButtonWithCount tabNotes;
        private FTM.UI.Common.TabButtonWithCount tabLinks;
        private Panel3D contentPanel;
        private Button buttonUpDown;
        private System.Windows.Forms.ImageList imageListUpDownButton;
        private System.ComponentModel.IContainer components;
        private Label lblMedia;
        #endregion
    }
}
