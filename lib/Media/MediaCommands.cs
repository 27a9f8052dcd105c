using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Media.Views;
using FTM.Shared;
using FTM.Shared.Utils;
using FTM.UI.Common.Services;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using TaldaTor.Shared.Interfaces;
using ImageUtils = FTM.Shared.Controls.ImageProcessing.ImageUtils;

namespace FTM.Media
{
    /// <summary>
    /// The media commands of the program. ChangeStatus sets the status of the root commands the
    /// Media menu reads. An instance created on the root work item (root.Items.AddNew) handles
    /// the commands: they run on the root command whichever work item executes them, and read
    /// and write the State of the active work item, where the callers put their values.
    /// Dialogs open in protected virtual methods, so a derived class can answer them.
    /// </summary>
    public class MediaCommands
    {
        #region Fields
        /// <summary>
        /// The files of the last copied media; paste adds them to the open tree.
        /// </summary>
        private static readonly List<string> copiedFiles = new List<string>();
        #endregion

        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        #region Status
        /// <summary>
        /// Sets the status of the root media commands from the state of the media selection.
        /// Commands of other parts of the program (stories, scanning, slideshows, album walks,
        /// printing) get their status here too.
        /// </summary>
        public static void ChangeStatus(WorkItem workItem, bool readOnly, bool hasItems, bool hasSelected, bool hasMultipleSelected,
            bool hasMissingItems, bool hasImages, bool hasSelectedAwalk, bool albumWalkGalleryEnabled)
        {
            bool edit = !readOnly;
            bool one = hasSelected && !hasMultipleSelected;
            var status = new Dictionary<string, bool>
            {
                { "MediaNewMedia", edit },
                { "LaunchStoryDialog", edit },
                { "MediaScanImage", edit },
                { "MediaCreateSlideShow", hasItems && hasImages },
                { "MediaOpenMedia", hasSelected && !hasMissingItems },
                { "MediaViewDetails", hasSelected },
                { "MediaRenameFile", edit && one && !hasMissingItems },
                { "MediaCategorizeMedia", edit && hasSelected },
                { "MediaPrivatizeMedia", edit && hasSelected },
                { "OpenAlbumWalkGallery", edit && albumWalkGalleryEnabled },
                { "MediaDeleteMedia", edit && hasSelected },
                { "MediaCopyMedia", hasSelected },
                { "MediaPasteMedia", edit && copiedFiles.Count > 0 },
                { "MediaLinkToPerson", edit && hasSelected },
                { "MediaLinkToSource", edit && hasSelected },
                { "MediaFindMissingMedia", edit && hasMissingItems },
                { "MediaRefreshThumbnail", hasSelected },
                { "MediaPrintMenu", edit && hasSelected },
                { "MediaPrintMedia", one && !hasSelectedAwalk },
                { "MediaPrintMediaReport", one },
            };
            foreach (var entry in status)
            {
                workItem.RootWorkItem.Commands[entry.Key].Status = entry.Value ? CommandStatus.Enabled : CommandStatus.Disabled;
            }
        }
        #endregion

        #region Publications
        [EventPublication("MediaAdded", PublicationScope.Global)]
        public event EventHandler<MediaEventArgs> MediaAdded;

        [EventPublication("MediaRemove", PublicationScope.Global)]
        public event EventHandler<MediaEventArgs> MediaRemove;

        [EventPublication("MediaChanged", PublicationScope.Global)]
        public event EventHandler<EventArgs<Tuple<MediaEventArgs, bool>>> MediaChanged;

        [EventPublication("MediaPrivatized", PublicationScope.Global)]
        public event EventHandler<MediaEventArgs> MediaPrivatized;

        [EventPublication("MediaLinkAdded", PublicationScope.Global)]
        public event EventHandler<MediaEventArgs> MediaLinkAdded;

        [EventPublication("MediaLinkDeleted", PublicationScope.Global)]
        public event EventHandler<MediaEventArgs> MediaLinkDeleted;

        [EventPublication("MediaSizeChanged", PublicationScope.Global)]
        public event EventHandler<EventArgs<MediaSize>> MediaSizeChanged;
        #endregion

        #region Add and delete
        /// <summary>
        /// Adds the files of State["SelectedMediaFiles"], or those the user picks, as media; they
        /// are linked to State["SelectedMediaContainer"] when that is not the tree itself.
        /// </summary>
        [CommandHandler("MediaNewMedia")]
        public void OnNewMedia(object sender, EventArgs args)
        {
            WorkItem active = this.ActiveWorkItem;
            DataManager data = this.Data;
            if (data == null || data.IsReadOnly)
            {
                return;
            }

            IList<string> files = (active.State["SelectedMediaFiles"] as IEnumerable<string>)?.ToList() ?? this.AskForMediaFiles();
            if (files == null || files.Count == 0)
            {
                return;
            }

            this.AddFiles(data, files, active.State["SelectedMediaContainer"] as IMediaContainer);
        }

        /// <summary>
        /// Deletes the media of State["SelectedMedia"] from the tree once the user confirms, and
        /// publishes MediaRemove.
        /// </summary>
        [CommandHandler("MediaDeleteMedia")]
        public void OnDeleteMedia(object sender, EventArgs args)
        {
            DataManager data = this.Data;
            List<IMedia> media = this.Selected(this.ActiveWorkItem);
            if (data == null || data.IsReadOnly || media.Count == 0 || !this.Confirm(string.Format(MediaStrings.DeleteMediaConfirm, media.Count), GlobalStrings.DeleteMedia))
            {
                return;
            }

            media.ForEach(data.DeleteMedia);
            this.MediaRemove.Raise(this, new MediaEventArgs(media));
        }

        /// <summary>
        /// Remembers the files of the selected media (the root's selection).
        /// </summary>
        [CommandHandler("MediaCopyMedia")]
        public void OnCopyMedia(object sender, EventArgs args)
        {
            // The active work item may still hold an older selection written without a volatile
            // scope; the root's selection is always the current one.
            List<IMedia> media = this.Selected(this.WorkItem.RootWorkItem);
            if (media.Count == 0)
            {
                media = this.Selected(this.ActiveWorkItem);
            }
            if (media.Count > 0)
            {
                copiedFiles.Clear();
                copiedFiles.AddRange(media.Select(m => m.Filename));
            }
        }

        /// <summary>
        /// Adds the copied files as media of the open tree (taking the media that already has the
        /// file), linked to State["SelectedMediaContainer"] when given.
        /// </summary>
        [CommandHandler("MediaPasteMedia")]
        public void OnPasteMedia(object sender, EventArgs args)
        {
            DataManager data = this.Data;
            List<string> files = copiedFiles.Where(File.Exists).ToList();
            if (data != null && !data.IsReadOnly && files.Count > 0)
            {
                this.AddFiles(data, files, this.ActiveWorkItem.State["SelectedMediaContainer"] as IMediaContainer);
            }
        }
        #endregion

        #region Files
        /// <summary>
        /// Opens the existing files of the selected media with the desktop's opener.
        /// </summary>
        [CommandHandler("MediaOpenMedia")]
        public void OnOpenMedia(object sender, EventArgs args)
        {
            foreach (IMedia m in this.Selected(this.ActiveWorkItem).Where(m => File.Exists(m.Filename)))
            {
                try
                {
                    this.OpenFile(m.Filename);
                }
                catch (Exception x)
                {
                    this.ShowError(string.Format(MediaStrings.FileOpenError, x.Message));
                }
            }
        }

        /// <summary>
        /// Renames the file of the first selected media in its folder; a name without extension
        /// keeps the old one.
        /// </summary>
        [CommandHandler("MediaRenameFile")]
        public void OnRenameFile(object sender, EventArgs args)
        {
            DataManager data = this.Data;
            IMedia media = this.Selected(this.ActiveWorkItem).FirstOrDefault();
            if (data == null || data.IsReadOnly || media == null || !File.Exists(media.Filename))
            {
                return;
            }

            string name = this.AskNewFileName(media)?.Trim();
            if (string.IsNullOrEmpty(name) || name == Path.GetFileName(media.Filename))
            {
                return;
            }
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                this.ShowError(MediaStrings.RenameFileInvalid);
                return;
            }
            if (!Path.HasExtension(name))
            {
                name += Path.GetExtension(media.Filename);
            }

            string target = Path.Combine(Path.GetDirectoryName(media.Filename), name);
            if (File.Exists(target))
            {
                this.ShowError(string.Format(MediaStrings.RenameFileExists, name));
                return;
            }
            try
            {
                File.Move(media.Filename, target);
            }
            catch (Exception x) when (x is IOException || x is UnauthorizedAccessException)
            {
                this.ShowError(string.Format(MediaStrings.FileError, x.Message));
                return;
            }
            data.SetFilename(media, target);
            this.OnMediaChanged(new List<IMedia> { media }, true);
        }

        /// <summary>
        /// Lets the user locate the missing files of the selected media.
        /// </summary>
        [CommandHandler("MediaFindMissingMedia")]
        public void OnFindMissingMedia(object sender, EventArgs args)
        {
            List<IMedia> found = this.Selected(this.ActiveWorkItem).Where(m => !File.Exists(m.Filename)).Where(this.FindMissing).ToList();
            if (found.Count > 0)
            {
                this.OnMediaChanged(found, true);
            }
        }

        /// <summary>
        /// Makes the thumbnails of the selected media again from their files.
        /// </summary>
        [CommandHandler("MediaRefreshThumbnail")]
        public void OnRefreshThumbnail(object sender, EventArgs args)
        {
            List<IMedia> media = this.Selected(this.ActiveWorkItem);
            media.ForEach(m => ImageUtils.RefreshThumbnail(m));
            if (media.Count > 0)
            {
                this.OnMediaChanged(media, true);
            }
        }
        #endregion

        #region Properties of the media
        /// <summary>
        /// Opens the category editor for the selected media and saves the categories chosen.
        /// </summary>
        [CommandHandler("CategoyEditCategories")]
        public void OnEditCategories(object sender, EventArgs args)
        {
            DataManager data = this.Data;
            List<IMedia> media = this.Selected(this.ActiveWorkItem);
            if (data == null || data.IsReadOnly || media.Count == 0)
            {
                return;
            }

            Dictionary<string, bool> choice = this.AskCategories(data.Categories, media);
            if (choice == null)
            {
                return;
            }

            foreach (IMedia m in media)
            {
                data.SetCategories(m, (m.Categories ?? new List<string>()).Where(c => !choice.ContainsKey(c)).Concat(choice.Where(c => c.Value).Select(c => c.Key)).ToList());
            }
            // Names added but not given to any media are kept in the tree's list.
            foreach (string name in choice.Where(c => !c.Value).Select(c => c.Key).Except(data.Categories).ToList())
            {
                data.AddCategory(name);
            }
            this.OnMediaChanged(media, false);
        }

        /// <summary>
        /// Makes the selected media private, or public again when all of them are private.
        /// </summary>
        [CommandHandler("MediaPrivatizeMedia")]
        public void OnPrivatizeMedia(object sender, EventArgs args)
        {
            DataManager data = this.Data;
            List<IMedia> media = this.Selected(this.ActiveWorkItem);
            if (data == null || data.IsReadOnly || media.Count == 0)
            {
                return;
            }

            bool makePrivate = !media.All(m => m.IsPrivate);
            media.ForEach(m => data.SetPrivate(m, makePrivate));
            this.MediaPrivatized.Raise(this, new MediaEventArgs(media));
        }
        #endregion

        #region Links
        /// <summary>
        /// Links the media of State["SelectedMedia"] to State["SelectedMediaContainer"].
        /// </summary>
        [CommandHandler("MediaLinkMedia")]
        public void OnLinkMedia(object sender, EventArgs args)
        {
            WorkItem active = this.ActiveWorkItem;
            DataManager data = this.Data;
            List<IMedia> media = this.Selected(active);
            var container = active.State["SelectedMediaContainer"] as IMediaContainer;
            if (data == null || data.IsReadOnly || media.Count == 0 || container == null)
            {
                return;
            }

            media.ForEach(m => data.LinkMedia(m, container));
            this.MediaLinkAdded.Raise(this, new MediaEventArgs(media));
        }

        /// <summary>
        /// Removes the links of State["MediaLinksCollection"] (each to its fact, or else to its
        /// owner); without it, the links of State["SelectedMedia"] to State["SelectedMediaContainer"].
        /// </summary>
        [CommandHandler("MediaUnlinkMedia")]
        public void OnUnlinkMedia(object sender, EventArgs args)
        {
            WorkItem active = this.ActiveWorkItem;
            DataManager data = this.Data;
            if (data == null || data.IsReadOnly)
            {
                return;
            }

            var links = (active.State["MediaLinksCollection"] as MediaLinkCollection)?
                .Select(l => Tuple.Create(l.Media, l.Fact as IMediaContainer ?? l.Owner as IMediaContainer)).ToList()
                ?? this.Selected(active).Select(m => Tuple.Create(m, active.State["SelectedMediaContainer"] as IMediaContainer)).ToList();
            List<IMedia> media = links.Where(l => l.Item1 != null && l.Item2 != null && data.UnlinkMedia(l.Item1, l.Item2)).Select(l => l.Item1).Distinct().ToList();
            if (media.Count > 0)
            {
                this.MediaLinkDeleted.Raise(this, new MediaEventArgs(media));
            }
        }
        #endregion

        #region Find
        /// <summary>
        /// Lets the user pick a media: of State["SelectedPerson"] when set, images only when
        /// State["MediaImagesOnly"] is true. The pick goes to State["SelectedMedia"].
        /// </summary>
        [CommandHandler(FTM.UI.CommandNames.MediaFindMedia)]
        public void OnFindMedia(object sender, EventArgs args)
        {
            WorkItem active = this.ActiveWorkItem;
            IDataService data = this.WorkItem.Services.Get<IDataService>();
            if (data == null)
            {
                return;
            }

            IMediaContainer owner = active.State["SelectedPerson"] as IMediaContainer ?? data;
            bool imagesOnly = active.State["MediaImagesOnly"] is bool images && images;
            List<IMedia> media = owner.Media.GetAll()
                .Where(m => m.IsValid && (!imagesOnly || FTM.Shared.ImageUtils.IsImage(m.Filename)))
                .OrderBy(m => m.ToString(), StringComparer.CurrentCultureIgnoreCase).ToList();
            IMedia chosen = this.AskFindMedia(media);
            if (chosen != null)
            {
                active.State["SelectedMedia"] = new List<IMedia> { chosen };
            }
        }
        #endregion

        #region Thumbnail size
        [CommandHandler("MediaThumbnailIcon")]
        public void OnThumbnailIcon(object sender, EventArgs args)
        {
            this.MediaSizeChanged.Raise(this, new EventArgs<MediaSize>(MediaSize.Icon));
        }

        [CommandHandler("MediaThumbnailSmall")]
        public void OnThumbnailSmall(object sender, EventArgs args)
        {
            this.MediaSizeChanged.Raise(this, new EventArgs<MediaSize>(MediaSize.Small));
        }

        [CommandHandler("MediaThumbnailMedium")]
        public void OnThumbnailMedium(object sender, EventArgs args)
        {
            this.MediaSizeChanged.Raise(this, new EventArgs<MediaSize>(MediaSize.Medium));
        }

        [CommandHandler("MediaThumbnailLarge")]
        public void OnThumbnailLarge(object sender, EventArgs args)
        {
            this.MediaSizeChanged.Raise(this, new EventArgs<MediaSize>(MediaSize.Large));
        }

        [CommandHandler("MediaThumbnailExtraLarge")]
        public void OnThumbnailExtraLarge(object sender, EventArgs args)
        {
            this.MediaSizeChanged.Raise(this, new EventArgs<MediaSize>(MediaSize.ExtraLarge));
        }
        #endregion

        #region Dialogs
        /// <summary>
        /// The media files to add; null when cancelled.
        /// </summary>
        protected virtual IList<string> AskForMediaFiles()
        {
            using (var dialog = new OpenFileDialog { Multiselect = true, Title = MediaStrings.AddMediaTitle, Filter = MediaStrings.MediaFileFilter })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileNames : null;
            }
        }

        /// <summary>
        /// True when the user agrees. Uses the program's message box service when there is one.
        /// </summary>
        protected virtual bool Confirm(string text, string caption)
        {
            var service = this.WorkItem.Services.Get<IFTMMessageBoxService>();
            DialogResult result = service != null
                ? service.Show(text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                : MessageBox.Show(text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            return result == DialogResult.Yes;
        }

        protected virtual void ShowError(string text)
        {
            var service = this.WorkItem.Services.Get<IFTMMessageBoxService>();
            if (service != null)
            {
                service.Show(text, GlobalStrings.EditMediaFileErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                MessageBox.Show(text, GlobalStrings.EditMediaFileErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected virtual void OpenFile(string path)
        {
            FileUtils.Open(path, false);
        }

        /// <summary>
        /// The new file name (with or without extension); null when cancelled.
        /// </summary>
        protected virtual string AskNewFileName(IMedia media)
        {
            using (var form = new TextForm(MediaStrings.RenameFileTitle, Path.GetFileName(media.Filename), false, false))
            {
                return form.ShowDialog() == DialogResult.OK ? form.PlainText : null;
            }
        }

        /// <summary>
        /// Per category: true to give it to every media, false to take it away; categories not
        /// listed stay as they are. Null when cancelled.
        /// </summary>
        protected virtual Dictionary<string, bool> AskCategories(IList<string> categories, IList<IMedia> media)
        {
            using (var form = new CategoryForm(MediaStrings.CategoriesTitle, categories, media))
            {
                return form.ShowDialog() == DialogResult.OK ? form.Choice : null;
            }
        }

        /// <summary>
        /// The media the user picks among the candidates; null when cancelled.
        /// </summary>
        protected virtual IMedia AskFindMedia(IList<IMedia> media)
        {
            using (var form = new PickerForm(MediaStrings.FindMediaTitle, media, m => m + "  (" + Path.GetFileName(((IMedia)m).Filename) + ")", null))
            {
                return form.ShowDialog() == DialogResult.OK ? form.SelectedItem as IMedia : null;
            }
        }

        /// <summary>
        /// True when the media's file was located.
        /// </summary>
        protected virtual bool FindMissing(IMedia media)
        {
            return FindMediaHelper.FindMedia(this.WorkItem, media);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// The work item whose State the caller filled: the active one.
        /// </summary>
        private WorkItem ActiveWorkItem
        {
            get { return (this.WorkItem.Services.Get<IWorkItemActivationService>() as WorkItemActivationService)?.ActiveWorkItem ?? this.WorkItem; }
        }

        private DataManager Data
        {
            get { return this.WorkItem.Services.Get<IDataService>() as DataManager; }
        }

        /// <summary>
        /// The valid media of State["SelectedMedia"], without repeats.
        /// </summary>
        private List<IMedia> Selected(WorkItem workItem)
        {
            return ((workItem.State["SelectedMedia"] as IEnumerable<IMedia>) ?? Enumerable.Empty<IMedia>())
                .Where(m => m != null && m.IsValid).GroupBy(m => m.ID).Select(g => g.First()).ToList();
        }

        private void AddFiles(DataManager data, IEnumerable<string> files, IMediaContainer container)
        {
            List<IMedia> added = files.Select(f => data.AddMedia(f, container)).ToList();
            this.MediaAdded.Raise(this, new MediaEventArgs(added));
        }

        private void OnMediaChanged(IList<IMedia> media, bool refreshThumbnail)
        {
            this.MediaChanged.Raise(this, new EventArgs<Tuple<MediaEventArgs, bool>>(Tuple.Create(new MediaEventArgs(media), refreshThumbnail)));
        }
        #endregion
    }
}
