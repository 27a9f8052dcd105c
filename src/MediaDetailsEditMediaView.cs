/*
 * Shows and edits one media item's caption, date, description, categories, privacy and watermark
 * through an injected presenter that holds the item and does the saving. UpdateView builds the
 * hosted WPF watermark panel on its first call and then clears and refills every control from the
 * presenter's MediaItem. Edits go back to the presenter when a text box loses focus or when a
 * watched view-model property changes, but only while saveChanges is true; the refill turns it off
 * so the code's own writes are not saved. A FileSystemWatcher on the item's file refreshes the
 * file and folder links, and tap files get an extra transcript view in a deck workspace.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Windows;
using System.Windows.Forms.Integration;

using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.CompositeUI.WinForms;
using Microsoft.Practices.ObjectBuilder;

using FTM.Data.NextDB.Managers;
using FTM.Shared.Controls;
using FTM.Shared.Controls.WatermarkMediaPanel;
using FTM.Shared.ViewModels;
using TaldaTor.Shared.Interfaces;

using FTM.Media.Views;
using FTM.Data;
using FTM.Shared;
using FTM.UI.Common;
using FTM.UI.Common.ProgramSettingsInfoChanged;
using Settings = FTM.Shared.Settings;


namespace FTM.UI.MediaModule
{
	[SmartPart]
	[ToolboxItem(false)]
	public class MediaDetailsEditMediaView : UserControl, IMediaDetailsEditMediaView
	{
		#region Private fields
		
		/// <summary>
		/// Set only through the Presenter property and disposed along with this view.
		/// </summary>
		private MediaDetailsEditMediaViewPresenter viewPresenter;
		
		/// <summary>
		/// Gates every write-back through CanSave; it stays false while ClearControls and
		/// UpdateControls write values into the controls and view model.
		/// </summary>
		private bool saveChanges;

        /// <summary>
        /// Stays null until the first UpdateView, and ClearControls reads it, so UpdateControls
        /// must not run before CreateWatermarkMediaPanel.
        /// </summary>
        private WatermarkMediaPanelVm _watermarkMediaPanelVm;

		private IContainer components;
		private LinkLabel labelLocationPath;
		private LinkLabel linkLabelFilename;
		private Label labelFilename;
		private Label labelCategoriesList;
		private Button buttonEditCategories;
		private Label labelCategories;
		private TextBox textBoxDate;
		private TextBox textBoxDescription;
		private Label labelDescription;
		private Label labelDate;
		private Label labelCaption;
		private CaptionPanel captionPanelMedia;
		private HintTextBox textBoxCaption;
		/// <summary>
		/// Its Filter and Path are pointed at the current item's file in UpdateFileControls.
		/// </summary>
		private FileSystemWatcher fileWatcher;
		private ElementHost hostWatermarkMediaPanel;
		/// <summary>
		/// Collapsed to height 0 unless a tap item's transcript view is shown, when it takes 150
		/// pixels.
		/// </summary>
		private DeckWorkspace albumWalkTranscriptDeckWorkspace;

        #endregion

		#region Public properties

		/// <summary>
		/// The CompositeUI builder creates a new presenter and injects it here, so the setter binds
		/// the view back to it and sets the starting enabled state.
		/// </summary>
		[CreateNew]
		public MediaDetailsEditMediaViewPresenter Presenter
		{
			set
			{
				viewPresenter = value;
				viewPresenter.View = this;

                // Inputs are enabled only when the data service is writable and an item is loaded.
                UpdateControlState(!viewPresenter.DataService.IsReadOnly && viewPresenter.MediaItem != null);
			}
		}
		/// <summary>
		/// True only after a fill has finished and while an item is present.
		/// </summary>
		private bool CanSave
		{
			get
			{
				return saveChanges && viewPresenter.MediaItem != null;
			}
		}
        #endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="MediaDetailsEditMediaView"/> class.
		/// </summary>
		public MediaDetailsEditMediaView()
		{
			InitializeComponent();
			
			SetDisplayColors();
		}

        private void CreateWatermarkMediaPanel()
        {
            // If the data service is not a DataManager, the view model receives a null watermark
            // manager.
            IDbWatermarkManager dbWatermarkManager = (viewPresenter.WorkItem.Services.Get<IDataService>() as DataManager)?.NextDB.DbWatermarkManager;
            _watermarkMediaPanelVm = new WatermarkMediaPanelVm(dbWatermarkManager, viewPresenter.WorkItem, true);  //usedInPopup:true - скроет список водяных знаков пустым текстом
            WatermarkMediaPanel watermarkMediaPanel = new WatermarkMediaPanel() {DataContext = _watermarkMediaPanelVm};
            hostWatermarkMediaPanel.Child = watermarkMediaPanel;
            // Subscribed after the DataContext is set, and removed again in Dispose.
            _watermarkMediaPanelVm.PropertyChanged += _watermarkMediaPanelVm_PropertyChanged;
        }

        private void _watermarkMediaPanelVm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only privacy and the watermark toggle are saved here. When UseWatermark is switched
            // off, null is sent as the watermark name.
            if (e.PropertyName == nameof(_watermarkMediaPanelVm.IsMediaPrivate))
            {
                if (CanSave)
                    viewPresenter.UpdateMediaPrivate(this._watermarkMediaPanelVm.IsMediaPrivate);
            }
            else if (e.PropertyName == nameof(_watermarkMediaPanelVm.UseWatermark))
            {
                if (CanSave)
                    viewPresenter.UpdateWatermark(this._watermarkMediaPanelVm.UseWatermark ? this._watermarkMediaPanelVm.SelectedWatermarkName : null);
            }
        }

		public void PreferencesChanged(SettingsChanged info)
		{
            // SettingsChanged is tested as a flag set, so colours refresh only when the SysColors
            // bit is present among the changes.
            if ((info & SettingsChanged.SysColors) == SettingsChanged.SysColors)
			{
				SetDisplayColors();
			}

            // Re-evaluated on every settings change, because the read-only state of the data
            // service may differ now.
            UpdateControlState(!viewPresenter.DataService.IsReadOnly && viewPresenter.MediaItem != null);
        }

        public void UpdateView()
        {
            // The panel is built here rather than in the constructor because it needs the
            // presenter's WorkItem, which exists only after injection.
            if (_watermarkMediaPanelVm == null)
            {
                CreateWatermarkMediaPanel();
            }

            UpdateControls();
        }

		/// <summary>
		/// Receive Focus
		/// </summary>
		public void ReceiveFocus()
		{
			textBoxCaption.Focus();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (viewPresenter != null)
				{
					viewPresenter.Dispose();
					viewPresenter = null;
				}

				if (components != null)
				{
					components.Dispose();
					components = null;
				}

				if (fileWatcher != null)
				{
					fileWatcher.Dispose();
					fileWatcher = null;
				}

			    // The handler is detached so the view model no longer calls back into a disposed
			    // view; the view model itself is not disposed here.
			    if (_watermarkMediaPanelVm != null)
			    {
                    _watermarkMediaPanelVm.PropertyChanged -= _watermarkMediaPanelVm_PropertyChanged;
                }
			}

			base.Dispose(disposing);
		}
		
		#region Private methods

		private void SetDisplayColors()
		{
			BackColor = Settings.Default.ControlLightColor;
			captionPanelMedia.BackColor = Settings.Default.ControlLightColor;
			captionPanelMedia.BorderColor = Settings.Default.GrayTextColor;
			captionPanelMedia.CaptionGradientBegin = Settings.Default.ControlDarkColor;
			captionPanelMedia.CaptionGradientEnd = Settings.Default.ControlDarkDarkColor;
		}

		private void ClearControls()
		{
			// Cleared first so that resetting IsMediaPrivate and UseWatermark below raises
			// PropertyChanged without saving anything.
			saveChanges = false;
			
			linkLabelFilename.Text = string.Empty;
			labelLocationPath.Text = string.Empty;
			textBoxCaption.Text = string.Empty;
			textBoxDate.Text = string.Empty;
			textBoxDescription.Text = string.Empty;
            _watermarkMediaPanelVm.IsMediaPrivate = false;
            _watermarkMediaPanelVm.UseWatermark = false;
            labelCategoriesList.Text = string.Empty;
		    // The transcript view is dropped on every refresh; UpdateControls adds it back only
		    // for tap files.
		    RemoveAlbumWalkTranscriptView();
		}

        /// <summary>
        /// Remove view with album walk transcript for media
        /// </summary>
        private void RemoveAlbumWalkTranscriptView()
        {
            // Collapsing the workspace lets the caption panel take the control's whole height.
            albumWalkTranscriptDeckWorkspace.Height = 0;
            captionPanelMedia.Height = Height;

            if (albumWalkTranscriptDeckWorkspace.ActiveSmartPart != null)
            {
                // The view is closed in the workspace, removed from the WorkItem and then
                // disposed, so the next AddNew creates a fresh instance.
                Control smartPart = (Control)albumWalkTranscriptDeckWorkspace.ActiveSmartPart;
                albumWalkTranscriptDeckWorkspace.Close(smartPart);
                viewPresenter.WorkItem.Items.Remove(smartPart);

                smartPart.Dispose();
            }
        }

        /// <summary>
        /// Add view with album walk transcript for media
        /// </summary>
        private void AddAlbumWalkTranscriptView()
        {
            if (albumWalkTranscriptDeckWorkspace.ActiveSmartPart == null)
            {
                MediaDetailsAlbumWalkTranscriptView view = viewPresenter.WorkItem.Items.AddNew<MediaDetailsAlbumWalkTranscriptView>("MediaDetailsAlbumWalkTranscriptView");
                view.MediaItem = viewPresenter.MediaItem;
                albumWalkTranscriptDeckWorkspace.Show(view);
            }

            // For example, with a control Height of 500 the workspace gets 150 and the caption
            // panel 350.
            albumWalkTranscriptDeckWorkspace.Height = 150;
            captionPanelMedia.Height = Height - 150;
        }

		private void UpdateControls()
		{
			ClearControls();

            UpdateControlState(!viewPresenter.DataService.IsReadOnly && viewPresenter.MediaItem != null);

            if (viewPresenter.MediaItem != null)
			{
				saveChanges = false;

				textBoxCaption.Text = viewPresenter.MediaItem.Caption;
				textBoxDate.Text = viewPresenter.MediaItem.Date;
				textBoxDescription.Text = viewPresenter.MediaItem.Description;

                // The watermark option is offered only for image files, and UseWatermark is true
                // whenever the item has a WatermarkId.
                _watermarkMediaPanelVm.IsWatermarkEnable = ImageUtils.IsImage(viewPresenter.MediaItem.Filename);
                _watermarkMediaPanelVm.IsMediaPrivate = viewPresenter.MediaItem.IsPrivate;
                _watermarkMediaPanelVm.UseWatermark = viewPresenter.MediaItem.WatermarkId != null;
                _watermarkMediaPanelVm.MediaImagePath = viewPresenter.MediaItem.Filename;

				UpdateFileControls();

                if (ImageUtils.IsTap(viewPresenter.MediaItem.Filename))
                {
                    AddAlbumWalkTranscriptView();
                }

				// Saving is enabled only now that every control shows the item's stored values.
				saveChanges = true;
			}
		}
	
	    private void UpdateFileControls()
		{
		    // Watcher events can still arrive after Dispose has set the presenter to null, so the
		    // method returns early then.
		    if (viewPresenter == null || viewPresenter.MediaItem == null) return;
			// Any exception from the file checks or the watcher settings is caught and ignored, so
			// labels set before the failure keep their new values.
			try
			{
				string fileName = viewPresenter.MediaItem.Filename;
				string directory = string.Empty;
			
				// Get file name.
				if (fileName.IndexOf(Path.DirectorySeparatorChar) > -1)
				{
					// A path without a directory separator keeps the whole string as the name and
					// leaves the directory empty. Directory.Exists then returns false, so the
					// location shows in red.
					fileName = fileName.Substring(fileName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
					// For example, "C:\Photos\a.jpg" gives fileName "a.jpg" and directory
					// "C:\Photos".
					directory = System.IO.Path.GetDirectoryName(viewPresenter.MediaItem.Filename);
				}
			
				// 1. Update filename link.
				if (File.Exists(viewPresenter.MediaItem.Filename))
				{
					linkLabelFilename.Text = fileName;
					linkLabelFilename.LinkColor = Color.Blue;
				}
				else
				{
					// A missing file still shows its name, formatted into the not-found warning
					// and shown in red.
					linkLabelFilename.Text = string.Format(GlobalStrings.FileNotFoundWarning, fileName);
					linkLabelFilename.LinkColor = Color.Red;
				}

				// 2. Update location directory link.
				if (Directory.Exists(directory))
				{
					labelLocationPath.Text = directory;
					labelLocationPath.LinkColor = Color.Blue;
				}
				else
				{
					labelLocationPath.Text = directory;
					labelLocationPath.LinkColor = Color.Red;
				}

				// 3. Update categories list.
				labelCategoriesList.Text = viewPresenter.BuildCategoryList();
			
				// 4. File change monitor.
				fileWatcher.Filter = fileName;
				// Filter is set before Path. When the directory does not exist, the Path setter
				// throws, and the catch below absorbs it.
				fileWatcher.Path = directory;
			}
			catch ( Exception )
			{
			}
		}

        /// <summary>
        /// labelLocationPath is not included here, so the folder link stays clickable even when the
        /// data is read-only.
        /// </summary>
        private void UpdateControlState(bool enabled)
        {
            linkLabelFilename.Enabled = enabled;
            textBoxCaption.Enabled = enabled;
            textBoxDate.Enabled = enabled;
            textBoxDescription.Enabled = enabled;

            hostWatermarkMediaPanel.Enabled = enabled;
            labelCategoriesList.Enabled = enabled;
            buttonEditCategories.Enabled = enabled;
        }
		#endregion
		
		#region Event handlers

		private void linkLabelFilename_LinkClicked(object sender, LinkLabelLinkClickedEventArgs args)
		{
			viewPresenter.OpenMediaItem();
		}

		private void labelLocationPath_LinkClicked(object sender, LinkLabelLinkClickedEventArgs args)
		{
			viewPresenter.OpenMediaDirectory();
		}

		private void buttonEdit_Click(object sender, EventArgs args)
		{
			// The category label is rebuilt after the dialog returns, so it reflects any changes
			// made in it.
			viewPresenter.ShowCategoriesDialog();
			labelCategoriesList.Text = viewPresenter.BuildCategoryList();
		}

		/// <summary>
		/// The caption, description and date are saved when the box loses focus, not on each
		/// keystroke.
		/// </summary>
		private void textBoxCaption_Leave(object sender, EventArgs args)
		{
			if (CanSave)
				viewPresenter.UpdateMediaCaption(textBoxCaption.Text);
		}

		private void textBoxDescription_Leave(object sender, EventArgs args)
		{
			if (CanSave)
				viewPresenter.UpdateMediaDescription(textBoxDescription.Text);
		}

		private void textBoxDate_Leave(object sender, EventArgs args)
		{
			if (CanSave)
				viewPresenter.UpdateMediaDate(textBoxDate.Text);
		}

		/// <summary>
		/// Created and Deleted are routed here as well. SynchronizingObject is the control itself,
		/// so these handlers run on the UI thread.
		/// </summary>
		private void fileWatcher_Changed(object sender, FileSystemEventArgs e)
		{
			UpdateFileControls();
		}

		private void fileWatcher_Renamed(object sender, RenamedEventArgs e)
		{
			UpdateFileControls();
		}
		#endregion

		#region Component Designer generated code

		/// <summary>
		/// The watcher is enabled here with no Path; it only gets one once UpdateFileControls runs
		/// for an item.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MediaDetailsEditMediaView));
			this.labelLocationPath = new LinkLabel();
			this.linkLabelFilename = new LinkLabel();
			this.labelFilename = new Label();
			this.labelCategoriesList = new Label();
			this.buttonEditCategories = new Button();
			this.labelCategories = new Label();
			this.textBoxDate = new TextBox();
			this.textBoxDescription = new TextBox();
			this.labelDescription = new Label();
			this.labelDate = new Label();
			this.labelCaption = new Label();
			this.captionPanelMedia = new CaptionPanel();
			this.hostWatermarkMediaPanel = new ElementHost();
			this.textBoxCaption = new HintTextBox(this.components);
			this.fileWatcher = new FileSystemWatcher();
			this.albumWalkTranscriptDeckWorkspace = new DeckWorkspace();
			this.captionPanelMedia.SuspendLayout();
			((ISupportInitialize)(this.textBoxCaption)).BeginInit();
			((ISupportInitialize)(this.fileWatcher)).BeginInit();
			this.SuspendLayout();
			// 
			// labelLocationPath
			// 
			resources.ApplyResources(this.labelLocationPath, "labelLocationPath");
			this.labelLocationPath.BackColor = Color.Transparent;
			this.labelLocationPath.Name = "labelLocationPath";
			this.labelLocationPath.UseMnemonic = false;
			this.labelLocationPath.LinkClicked += new LinkLabelLinkClickedEventHandler(this.labelLocationPath_LinkClicked);
			// 
			// linkLabelFilename
			// 
			resources.ApplyResources(this.linkLabelFilename, "linkLabelFilename");
			this.linkLabelFilename.BackColor = Color.Transparent;
			this.linkLabelFilename.Name = "linkLabelFilename";
			this.linkLabelFilename.UseMnemonic = false;
			this.linkLabelFilename.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelFilename_LinkClicked);
			// 
			// labelFilename
			// 
			resources.ApplyResources(this.labelFilename, "labelFilename");
			this.labelFilename.Name = "labelFilename";
			// 
			// labelCategoriesList
			// 
			resources.ApplyResources(this.labelCategoriesList, "labelCategoriesList");
			this.labelCategoriesList.AutoEllipsis = true;
			this.labelCategoriesList.BackColor = Color.Transparent;
			this.labelCategoriesList.BorderStyle = BorderStyle.Fixed3D;
			this.labelCategoriesList.Name = "labelCategoriesList";
			this.labelCategoriesList.UseMnemonic = false;
			// 
			// buttonEditCategories
			// 
			resources.ApplyResources(this.buttonEditCategories, "buttonEditCategories");
			this.buttonEditCategories.Name = "buttonEditCategories";
			this.buttonEditCategories.UseVisualStyleBackColor = true;
			this.buttonEditCategories.Click += new EventHandler(this.buttonEdit_Click);
			// 
			// labelCategories
			// 
			resources.ApplyResources(this.labelCategories, "labelCategories");
			this.labelCategories.Name = "labelCategories";
			// 
			// textBoxDate
			// 
			resources.ApplyResources(this.textBoxDate, "textBoxDate");
			this.textBoxDate.Name = "textBoxDate";
			this.textBoxDate.Leave += new EventHandler(this.textBoxDate_Leave);
			// 
			// textBoxDescription
			// 
			resources.ApplyResources(this.textBoxDescription, "textBoxDescription");
			this.textBoxDescription.HideSelection = false;
			this.textBoxDescription.Name = "textBoxDescription";
			this.textBoxDescription.Leave += new EventHandler(this.textBoxDescription_Leave);
			// 
			// labelDescription
			// 
			resources.ApplyResources(this.labelDescription, "labelDescription");
			this.labelDescription.Name = "labelDescription";
			// 
			// labelDate
			// 
			resources.ApplyResources(this.labelDate, "labelDate");
			this.labelDate.Name = "labelDate";
			// 
			// labelCaption
			// 
			resources.ApplyResources(this.labelCaption, "labelCaption");
			this.labelCaption.Name = "labelCaption";
			// 
			// captionPanelMedia
			// 
			resources.ApplyResources(this.captionPanelMedia, "captionPanelMedia");
			this.captionPanelMedia.AnimationEnabled = true;
			this.captionPanelMedia.AnimationHeightStep = 30;
			this.captionPanelMedia.AnimationInterval = 10;
			this.captionPanelMedia.BackColor = Color.FromArgb(242, 245, 249);
			this.captionPanelMedia.BorderColor = Color.FromArgb(158, 178, 201);
			this.captionPanelMedia.BorderRoundedBottom = false;
			this.captionPanelMedia.BorderRoundedTop = true;
			this.captionPanelMedia.CaptionFont = null;
			this.captionPanelMedia.CaptionForeColor = Color.FromArgb(32, 64, 96);
			this.captionPanelMedia.CaptionGradientBegin = Color.FromArgb(158, 178, 201);
			this.captionPanelMedia.CaptionGradientEnd = Color.FromArgb(96, 116, 160);
			this.captionPanelMedia.CaptionGradientPaint = false;
			this.captionPanelMedia.CaptionHeight = 27;
			this.captionPanelMedia.CaptionTextWidth = -1;
			this.captionPanelMedia.CaptionVisible = true;
			this.captionPanelMedia.Controls.Add(this.hostWatermarkMediaPanel);
			this.captionPanelMedia.Controls.Add(this.textBoxCaption);
			this.captionPanelMedia.Controls.Add(this.labelLocationPath);
			this.captionPanelMedia.Controls.Add(this.buttonEditCategories);
			this.captionPanelMedia.Controls.Add(this.linkLabelFilename);
			this.captionPanelMedia.Controls.Add(this.textBoxDescription);
			this.captionPanelMedia.Controls.Add(this.labelFilename);
			this.captionPanelMedia.Controls.Add(this.labelCategoriesList);
			this.captionPanelMedia.Controls.Add(this.textBoxDate);
			this.captionPanelMedia.Controls.Add(this.labelCaption);
			this.captionPanelMedia.Controls.Add(this.labelDate);
			this.captionPanelMedia.Controls.Add(this.labelDescription);
			this.captionPanelMedia.Controls.Add(this.labelCategories);
			this.captionPanelMedia.Exapandable = false;
			this.captionPanelMedia.ExpanderShiftX = -10;
			this.captionPanelMedia.ExpanderShiftY = 4;
			this.captionPanelMedia.ExpanderVisibility = false;
			this.captionPanelMedia.FixResize = false;
			this.captionPanelMedia.IsExpanded = true;
			this.captionPanelMedia.Name = "captionPanelMedia";
			this.captionPanelMedia.PanelGradientPaint = false;
			// 
			// hostWatermarkMediaPanel
			// 
			resources.ApplyResources(this.hostWatermarkMediaPanel, "hostWatermarkMediaPanel");
			this.hostWatermarkMediaPanel.Name = "hostWatermarkMediaPanel";
			this.hostWatermarkMediaPanel.Child = null;
			// 
			// textBoxCaption
			// 
			resources.ApplyResources(this.textBoxCaption, "textBoxCaption");
			this.textBoxCaption.FastFillLetterMinimum = 4;
			this.textBoxCaption.FastFillMode = FastFillMode.None;
			this.textBoxCaption.ForeColor = System.Drawing.SystemColors.GrayText;
			this.textBoxCaption.HintColor = System.Drawing.SystemColors.GrayText;
			this.textBoxCaption.HintText = "";
			this.textBoxCaption.LeaveOnEnter = true;
			this.textBoxCaption.Name = "textBoxCaption";
			this.textBoxCaption.PopupEnabled = true;
			this.textBoxCaption.ReplaceNewLineWithSpaceOnPaste = false;
			this.textBoxCaption.ResetTextOnEscape = true;
			this.textBoxCaption.Leave += new EventHandler(this.textBoxCaption_Leave);
			// 
			// fileWatcher
			// 
			this.fileWatcher.EnableRaisingEvents = true;
			this.fileWatcher.SynchronizingObject = this;
			this.fileWatcher.Changed += new FileSystemEventHandler(this.fileWatcher_Changed);
			this.fileWatcher.Created += new FileSystemEventHandler(this.fileWatcher_Changed);
			this.fileWatcher.Deleted += new FileSystemEventHandler(this.fileWatcher_Changed);
			this.fileWatcher.Renamed += new RenamedEventHandler(this.fileWatcher_Renamed);
			// 
			// albumWalkTranscriptDeckWorkspace
			// 
			resources.ApplyResources(this.albumWalkTranscriptDeckWorkspace, "albumWalkTranscriptDeckWorkspace");
			this.albumWalkTranscriptDeckWorkspace.Name = "albumWalkTranscriptDeckWorkspace";
			// 
			// MediaDetailsEditMediaView
			// 
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.Controls.Add(this.captionPanelMedia);
			this.Controls.Add(this.albumWalkTranscriptDeckWorkspace);
			resources.ApplyResources(this, "$this");
			this.Name = "MediaDetailsEditMediaView";
			this.captionPanelMedia.ResumeLayout(false);
			this.captionPanelMedia.PerformLayout();
			((ISupportInitialize)(this.textBoxCaption)).EndInit();
			((ISupportInitialize)(this.fileWatcher)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
