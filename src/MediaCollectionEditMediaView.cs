/*
 * Edits one media item's caption, date, description, categories, privacy flag and watermark, with
 * the presenter supplying the item and doing every save. UpdateView reads the item into the
 * controls, creating the hosted WPF watermark panel on its first call, and must run before the
 * clearing and filling steps because they touch that panel's view model. Edits go back through the
 * presenter when a text box loses focus or when the watermark view model reports a change, but
 * only while the saveChanges flag is set. A file watcher on the item's folder refreshes the file
 * and folder links whenever that file changes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;
using System.Diagnostics;
using FTM.Shared;
using FTM.Shared.Utils;
using Microsoft.Practices.ObjectBuilder;
using FTM.UI.Common.ProgramSettingsInfoChanged;
using TaldaTor.Shared.Data;
using FTM.Shared.ViewModels;
using TaldaTor.Shared.Interfaces;
using FTM.Data;
using FTM.Data.NextDB.Managers;
using System.ComponentModel;
using FTM.Shared.Controls.WatermarkMediaPanel;

namespace FTM.UI.MediaModule
{
    [SmartPart, ToolboxItem(false)]
    public partial class MediaCollectionEditMediaView : UserControl, IMediaCollectionEditMediaView
    {
        private MediaCollectionEditMediaViewPresenter viewPresenter;
        /// <summary>
        /// Kept false while the code fills the controls itself, so the resulting Leave and
        /// PropertyChanged events do not write the loaded values back to the item.
        /// </summary>
        private bool saveChanges = false;
        private WatermarkMediaPanelVm _watermarkMediaPanelVm = null;

        /// <summary>
        /// A save needs all three: saving allowed, a presenter, and a selected media item.
        /// </summary>
        private bool CanSave => saveChanges && viewPresenter != null && viewPresenter.MediaItem != null;

        [CreateNew]
        public MediaCollectionEditMediaViewPresenter Presenter
        {
            set
            {
                viewPresenter = value;
                // The presenter is linked back to this view before the enabled state is worked out
                // from its read-only flag and current item.
                viewPresenter.View = this;

                UpdateControlState(!viewPresenter.DataService.IsReadOnly && viewPresenter.MediaItem != null);
            }
        }

        public MediaCollectionEditMediaView()
        {
            InitializeComponent();

            SetDisplayColors();
        }

        private void CreateWatermarkMediaPanel()
        {
            // The ?. leaves wmDb null when the registered data service is not a DataManager.
            IDbWatermarkManager wmDb = (viewPresenter.WorkItem.Services.Get<IDataService>() as DataManager)?.NextDB.DbWatermarkManager;

            _watermarkMediaPanelVm = new WatermarkMediaPanelVm(wmDb, viewPresenter.WorkItem, true);

            var wmControl = new WatermarkMediaPanel { DataContext = _watermarkMediaPanelVm };
            hostWatermarkMediaPanel.Child = wmControl;

            // Subscribed after the panel is built, so setting up the view model raises nothing
            // here.
            _watermarkMediaPanelVm.PropertyChanged += _watermarkMediaPanelVm_PropertyChanged;
        }

        private void _watermarkMediaPanelVm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two property names lead to a save; changes to any other property are
            // ignored.
            switch (e.PropertyName)
            {
                case nameof(_watermarkMediaPanelVm.IsMediaPrivate):
                    if (CanSave)
                        viewPresenter.UpdateMediaPrivate(_watermarkMediaPanelVm.IsMediaPrivate);

                    break;
                case nameof(_watermarkMediaPanelVm.UseWatermark):
                    if (CanSave)
                        viewPresenter.UpdateWatermark(_watermarkMediaPanelVm.UseWatermark ? _watermarkMediaPanelVm.SelectedWatermarkName : null);

                    break;
            }
        }

        public void PreferencesChanged(SettingsChanged info)
        {
            // SettingsChanged is tested as a bit flag, so colours are reset only when the
            // UserColors bit is among the changed settings.
            if ((info & SettingsChanged.UserColors) != 0)
            {
                SetDisplayColors();
            }

            // The enabled state is worked out again on every settings change, not only colour
            // changes.
            UpdateControlState(!viewPresenter.DataService.IsReadOnly && viewPresenter.MediaItem != null);
        }

        public void UpdateView()
        {
            // Created on first use rather than in the constructor because it needs the presenter's
            // WorkItem, which arrives through the Presenter setter.
            if (_watermarkMediaPanelVm == null)
                CreateWatermarkMediaPanel();

            UpdateControls();
        }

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
                if(_watermarkMediaPanelVm != null)
                {
                    // Detaches the handler so later changes from the view model no longer reach
                    // this view, whose presenter has just been set to null.
                    _watermarkMediaPanelVm.PropertyChanged -= _watermarkMediaPanelVm_PropertyChanged;
                }
            }
            base.Dispose(disposing);
        }

        private void SetDisplayColors()
        {
            BackColor = Settings.Default.ControlLightColor;
        }

        private void ClearControls()
        {
            // Without this, resetting IsMediaPrivate and UseWatermark to false would save false
            // onto the current item.
            saveChanges = false;

            linkLabelFilename.Text = string.Empty;
            labelLocationPath.Text = string.Empty;
            textBoxCaption.Text = string.Empty;
            textBoxDate.Text = string.Empty;
            textBoxDescription.Text = string.Empty;
            _watermarkMediaPanelVm.IsMediaPrivate = false;
            _watermarkMediaPanelVm.UseWatermark = false;
            labelCategoriesList.Text = string.Empty;

            saveChanges = true;
        }

        private void UpdateControls()
        {
            // Clearing first means that with no item selected every field is left empty and the
            // controls disabled.
            ClearControls();

            UpdateControlState(!viewPresenter.DataService.IsReadOnly && viewPresenter.MediaItem != null);

            if (viewPresenter.MediaItem != null)
            {
                // Saving is switched off again while the item's own values are copied in, then
                // back on once all are set.
                saveChanges = false;

                textBoxCaption.Text = viewPresenter.MediaItem.Caption;
                textBoxDate.Text = viewPresenter.MediaItem.Date;
                textBoxDescription.Text = viewPresenter.MediaItem.Description;
                // The watermark option is enabled only when ImageUtils treats the file as an
                // image.
                _watermarkMediaPanelVm.IsWatermarkEnable = ImageUtils.IsImage(viewPresenter.MediaItem.Filename);
                _watermarkMediaPanelVm.IsMediaPrivate = viewPresenter.MediaItem.IsPrivate;
                // UseWatermark is true exactly when the item has a WatermarkId.
                _watermarkMediaPanelVm.UseWatermark = viewPresenter.MediaItem.WatermarkId.HasValue;
                _watermarkMediaPanelVm.MediaImagePath = viewPresenter.MediaItem.Filename;
                

                UpdateFileControls();

                saveChanges = true;
            }
        }

        private void UpdateFileControls()
        {
            // Also called from the watcher handlers, so the item may have been cleared since the
            // watcher was set.
            if (viewPresenter != null && viewPresenter.MediaItem != null)
            {
                string filename = viewPresenter.MediaItem.Filename;
                string path = string.Empty;

                // The name is split at the last directory separator, so "C:\Photos\a.jpg" shows
                // "a.jpg" with the folder "C:\Photos". A name with no separator keeps an empty
                // folder, and the watcher is then turned off.
                if (filename.IndexOf(Path.DirectorySeparatorChar) > -1)
                {
                    filename = filename.Substring(filename.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    path = Path.GetDirectoryName(viewPresenter.MediaItem.Filename);
                }

                // The existence check uses the full stored path; a missing file shows the
                // formatted warning text in red instead of the bare name.
                if (File.Exists(viewPresenter.MediaItem.Filename))
                {
                    linkLabelFilename.Text = filename;
                    linkLabelFilename.LinkColor = System.Drawing.Color.Blue;
                }
                else
                {
                    linkLabelFilename.Text = String.Format(GlobalStrings.FileNotFoundWarning, filename);
                    linkLabelFilename.LinkColor = System.Drawing.Color.Red;
                }

                labelLocationPath.Text = path;
                labelCategoriesList.Text = viewPresenter.BuildCategoryList();

                try
                {
                    // The filter is set to the bare file name, so only that one file in the folder
                    // raises events; with no folder, or a folder that no longer exists, the
                    // watcher is switched off.
                    if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                    {
                        fileWatcher.Path = path;
                        fileWatcher.Filter = filename;
                        fileWatcher.EnableRaisingEvents = true;
                    }
                    else
                    {
                        fileWatcher.EnableRaisingEvents = false;
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// The caption labels stay enabled; only the editable and clickable controls follow the
        /// flag.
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

        private void buttonEdit_Click(object sender, EventArgs args)
        {
            InstrumentationTracer.TraceEvent(
                TraceEventType.Information,
                (int)InstrumentationId.Media,
                "Media.Categorize",
                null
            );

            viewPresenter.ShowCategoriesDialog();
            // The list is rebuilt after the dialog returns so it shows any category changes made
            // there.
            labelCategoriesList.Text = viewPresenter.BuildCategoryList();
        }

        private void linkLabelFilename_LinkClicked(object sender, LinkLabelLinkClickedEventArgs args)
        {
            viewPresenter.OpenMediaItem();
        }

        private void labelLocationPath_LinkClicked(object sender, LinkLabelLinkClickedEventArgs args)
        {
            viewPresenter.OpenMediaDirectory();
        }

        private void textBoxCaption_Leave(object sender, EventArgs args)
        {
            // Each text field is saved when it loses focus, not on every keystroke.
            if (CanSave) viewPresenter.UpdateMediaCaption(textBoxCaption.Text);
        }

        private void textBoxDescription_Leave(object sender, EventArgs args)
        {
            if (CanSave) viewPresenter.UpdateMediaDescription(textBoxDescription.Text);
        }

        private void textBoxDate_Leave(object sender, EventArgs args)
        {
            if (CanSave) viewPresenter.UpdateMediaDate(textBoxDate.Text);
        }

        /// <summary>
        /// Changed, Created and Deleted events all come here; the designer sets SynchronizingObject
        /// to this control, so the handler runs on the UI thread.
        /// </summary>
        private void fileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            UpdateFileControls();
        }

        private void fileWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            // A rename of the watched file refreshes the links the same way, reading the item's
            // stored filename again.
            UpdateFileControls();
        }
    }
}
