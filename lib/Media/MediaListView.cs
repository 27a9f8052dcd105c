using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Data.Sort;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.Interfaces;
using ImageUtils = FTM.Shared.Controls.ImageProcessing.ImageUtils;

namespace FTM.Media.Views
{
    /// <summary>
    /// The thumbnail grid of the media collection. It shows a sorted media list, publishes
    /// MediaSelected when the user selects thumbnails (Ctrl and Shift select more than one), and
    /// opens the details view on a double-click or Enter (command MediaEditMedia); Delete runs
    /// MediaDeleteMedia. Its caller adds it to the work item, which wires its events.
    /// </summary>
    public class MediaListView : UserControl
    {
        #region Fields
        private readonly ListView listView = new ListView { Name = "listViewMedia", Dock = DockStyle.Fill, View = View.LargeIcon, MultiSelect = true, HideSelection = false };
        private readonly ImageList imageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
        private readonly Label busyLabel = new Label { Name = "labelBusy", Dock = DockStyle.Top, Text = GlobalStrings.PleaseWait, TextAlign = ContentAlignment.MiddleCenter, Visible = false };
        private readonly MediaListCollection collection = new MediaListCollection();
        private List<IMedia> selectedItems = new List<IMedia>();
        private MediaSize thumbnailSize;
        // Index of the first selected thumbnail, where a selection goes after a delete.
        private int lastSelectedIndex = -1;
        // Set while the code changes the selection, which is then not published from the list.
        private bool selecting;
        private bool publishPending;
        #endregion

        public MediaListView()
        {
            this.listView.LargeImageList = this.imageList;
            this.Controls.Add(this.listView);
            this.Controls.Add(this.busyLabel);
            this.listView.SelectedIndexChanged += this.ListView_SelectedIndexChanged;
            this.listView.MouseDoubleClick += (s, e) =>
            {
                if (this.listView.GetItemAt(e.X, e.Y) != null)
                {
                    this.ExecuteOnSelection("MediaEditMedia");
                }
            };
            this.listView.KeyDown += this.ListView_KeyDown;
            this.ThumbnailSize = (MediaSize)Settings.Default.MediaSizeInTabPanel;
        }

        #region Properties
        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        /// <summary>
        /// The container whose media are shown; a delete started here names it.
        /// </summary>
        public IMediaContainer MediaContainer { get; set; }

        /// <summary>
        /// The media the grid shows.
        /// </summary>
        public MediaListCollection MediaCollection
        {
            get { return this.collection; }
        }

        /// <summary>
        /// False keeps selections, also the user's, from being published.
        /// </summary>
        public bool PublishEvents { get; set; } = true;

        /// <summary>
        /// The selected media; never null (setting null clears it). Setting it does not change
        /// the grid: SelectMediaItems does.
        /// </summary>
        public IList<IMedia> SelectedItems
        {
            get { return this.selectedItems; }
            set { this.selectedItems = value?.Where(m => m != null).ToList() ?? new List<IMedia>(); }
        }

        /// <summary>
        /// Size of the thumbnails; a change redraws the grid.
        /// </summary>
        public MediaSize ThumbnailSize
        {
            get { return this.thumbnailSize; }
            set
            {
                int pixels = PixelSize(value);
                if (this.imageList.ImageSize.Width == pixels)
                {
                    return;
                }
                this.thumbnailSize = value;
                this.imageList.ImageSize = new Size(pixels, pixels);
                this.InitializeMediaControl();
            }
        }
        #endregion

        #region Publications and subscriptions
        [EventPublication("MediaSelected", PublicationScope.Global)]
        public event EventHandler<MediaEventArgs> MediaSelected;

        /// <summary>
        /// Shows the new caption of changed media, and a new thumbnail when asked to.
        /// </summary>
        [EventSubscription("MediaChanged", ThreadOption.UserInterface)]
        public void OnMediaChanged(object sender, EventArgs<Tuple<MediaEventArgs, bool>> args)
        {
            if (args?.Data?.Item1?.Media == null)
            {
                return;
            }
            foreach (IMedia media in args.Data.Item1.Media.Where(m => m != null))
            {
                ListViewItem item = this.listView.Items.Cast<ListViewItem>().FirstOrDefault(i => ((IMedia)i.Tag).ID == media.ID);
                if (item != null)
                {
                    item.Text = media.ToString();
                    item.Tag = media;
                    if (args.Data.Item2)
                    {
                        this.imageList.Images[item.ImageIndex] = this.Thumbnail(media);
                        this.listView.Invalidate();
                    }
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shows the list and selects the given media, without publishing the selection.
        /// </summary>
        public Task InitializeView(IFtmMediaSortedList list, IList<IMedia> selected)
        {
            this.collection.SetList(list);
            this.SelectedItems = selected;
            this.InitializeMediaControl();
            this.EnsureSelectionVisible();
            return Task.FromResult(true);
        }

        /// <summary>
        /// Rebuilds the grid from MediaCollection and marks SelectedItems again, without publishing.
        /// </summary>
        public void InitializeMediaControl()
        {
            this.selecting = true;
            try
            {
                this.listView.BeginUpdate();
                this.listView.Items.Clear();
                this.imageList.Images.Clear();
                var selectedIds = new HashSet<MediaID>(this.selectedItems.Select(m => m.ID));
                for (int i = 0; i < this.collection.Count; i++)
                {
                    IMedia media = this.collection[i];
                    this.imageList.Images.Add(this.Thumbnail(media));
                    ListViewItem item = this.listView.Items.Add(new ListViewItem(media.ToString(), i) { Tag = media });
                    item.Selected = selectedIds.Contains(media.ID);
                }
                this.listView.EndUpdate();
            }
            finally
            {
                this.selecting = false;
            }
        }

        /// <summary>
        /// Selects the media shown in the grid that are in the list; publishes the selection
        /// when PublishEvents is on.
        /// </summary>
        public void SelectMediaItems(IList<IMedia> media)
        {
            var ids = new HashSet<MediaID>((media ?? new List<IMedia>()).Where(m => m != null).Select(m => m.ID));
            this.selecting = true;
            try
            {
                foreach (ListViewItem item in this.listView.Items)
                {
                    item.Selected = ids.Contains(((IMedia)item.Tag).ID);
                }
            }
            finally
            {
                this.selecting = false;
            }
            this.EnsureSelectionVisible();
            this.PublishSelection();
        }

        /// <summary>
        /// Selects the media with that ID; when it is gone (deleted), the thumbnail now at the
        /// place of the last selection. Publishes like SelectMediaItems.
        /// </summary>
        public void RestoreSelection(int mediaId)
        {
            int index = this.collection.IndexOf(mediaId);
            if (index < 0)
            {
                index = Math.Min(this.lastSelectedIndex, this.collection.Count - 1);
            }
            this.SelectMediaItems(index >= 0 ? new List<IMedia> { this.collection[index] } : null);
        }

        /// <summary>
        /// Shows or hides the wait notice while a list loads.
        /// </summary>
        public void ShowBusy(bool busy)
        {
            this.busyLabel.Visible = busy;
            this.UseWaitCursor = busy;
        }

        /// <summary>
        /// Puts the keyboard focus on the grid.
        /// </summary>
        public new bool Focus()
        {
            return this.listView.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.collection.Clear();
                this.imageList.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Helpers
        private static int PixelSize(MediaSize size)
        {
            switch (size)
            {
                case MediaSize.Icon: return 32;
                case MediaSize.Small: return 64;
                case MediaSize.Large: return 128;
                case MediaSize.ExtraLarge: return 192;
                default: return 96;
            }
        }

        /// <summary>
        /// The media's picture centred on a square of the thumbnail size, so the grid keeps the
        /// picture's proportions.
        /// </summary>
        private Image Thumbnail(IMedia media)
        {
            int size = this.imageList.ImageSize.Width;
            var bitmap = new Bitmap(size, size);
            Image source = ImageUtils.GetMediaImage(media);
            if (source != null)
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    float scale = Math.Min((float)size / source.Width, (float)size / source.Height);
                    int width = Math.Max(1, (int)(source.Width * scale));
                    int height = Math.Max(1, (int)(source.Height * scale));
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(source, (size - width) / 2, (size - height) / 2, width, height);
                }
            }
            return bitmap;
        }

        private void EnsureSelectionVisible()
        {
            if (this.listView.SelectedIndices.Count > 0)
            {
                this.listView.EnsureVisible(this.listView.SelectedIndices[0]);
            }
        }

        private void ListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.selecting)
            {
                return;
            }
            // A Shift-click changes many items one by one; the selection is published once, after
            // the changes.
            if (this.IsHandleCreated)
            {
                if (!this.publishPending)
                {
                    this.publishPending = true;
                    this.BeginInvoke(new Action(this.PublishSelection));
                }
            }
            else
            {
                this.PublishSelection();
            }
        }

        /// <summary>
        /// Takes the grid's selection into SelectedItems and publishes it when PublishEvents is on.
        /// </summary>
        private void PublishSelection()
        {
            this.publishPending = false;
            this.selectedItems = this.listView.SelectedItems.Cast<ListViewItem>().Select(i => (IMedia)i.Tag).ToList();
            if (this.listView.SelectedIndices.Count > 0)
            {
                this.lastSelectedIndex = this.listView.SelectedIndices[0];
            }
            if (this.PublishEvents)
            {
                this.MediaSelected.Raise(this, new MediaEventArgs(this.selectedItems.ToList()));
            }
        }

        private void ListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && this.listView.SelectedItems.Count > 0)
            {
                this.ExecuteOnSelection("MediaEditMedia");
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Delete && this.listView.SelectedItems.Count > 0)
            {
                this.ExecuteOnSelection("MediaDeleteMedia");
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.A && e.Control)
            {
                this.SelectMediaItems(this.collection.ToList());
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs the command on the selection; a selection not yet published is published first,
        /// so the command's handlers see it.
        /// </summary>
        private void ExecuteOnSelection(string command)
        {
            if (this.publishPending)
            {
                this.PublishSelection();
            }
            if (this.WorkItem == null)
            {
                return;
            }
            using (new VolatileState(this.WorkItem.State))
            {
                this.WorkItem.State["SelectedMedia"] = this.selectedItems.ToList();
                this.WorkItem.State["SelectedMediaContainer"] = this.MediaContainer;
                this.WorkItem.Commands[command].Execute();
            }
        }
        #endregion
    }

    /// <summary>
    /// The media a MediaListView shows: a copy of a sorted list, which it holds a reference to
    /// so that UpdateCollection can query it again.
    /// </summary>
    public class MediaListCollection : IEnumerable<IMedia>
    {
        private IFtmMediaSortedList list;
        private List<IMedia> items = new List<IMedia>();

        public int Count
        {
            get { return this.items.Count; }
        }

        public IMedia this[int index]
        {
            get { return this.items[index]; }
        }

        /// <summary>
        /// Index of the media with that ID, or -1.
        /// </summary>
        public int IndexOf(int mediaId)
        {
            return this.items.FindIndex(m => m.ID == mediaId);
        }

        /// <summary>
        /// Empties the collection and lets go of the list.
        /// </summary>
        public void Clear()
        {
            this.SetList(null);
        }

        /// <summary>
        /// Takes the list again after media were added (true) or deleted (false).
        /// </summary>
        public async Task UpdateCollection(bool added)
        {
            IFtmMediaSortedList current = this.list;
            if (current == null)
            {
                return;
            }
            // After a delete the list has already been queried again: its owner does that before
            // publishing MediaDeleted. Added media are only in it once its query runs again.
            if (added)
            {
                await current.Update();
            }
            // A list replaced meanwhile is not taken.
            if (current == this.list)
            {
                this.items = Copy(current);
            }
        }

        public IEnumerator<IMedia> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Takes a reference to the new list and copies it; the old list's reference is released.
        /// </summary>
        internal void SetList(IFtmMediaSortedList newList)
        {
            newList?.AddRef();
            this.list?.Dispose();
            this.list = newList;
            this.items = newList == null ? new List<IMedia>() : Copy(newList);
        }

        private static List<IMedia> Copy(IFtmMediaSortedList source)
        {
            return Enumerable.Range(0, source.Count).Select(i => source[i]).Where(m => m != null && m.IsValid).ToList();
        }
    }
}
