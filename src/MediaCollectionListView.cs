/*
 * Shows a virtual-mode list of media groups and forwards the chosen row to a presenter; the groups
 * are all media paths, categories, master sources, people linked to media, immediate family, or a
 * browsing history. A refresh clears the list and gets a row count from the presenter, either at
 * once or as a task, then sets VirtualListSize in a UI-thread continuation. The list then pulls
 * each row through RetrieveVirtualItem, which reads the presenter's lists and caches. A stack
 * toolbar switches between groups mode, driven by the sort combo, and history mode. A find box,
 * debounced by a timer, and previous/next buttons search row text by prefix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Data;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.UI.Common;
using Microsoft.Practices.ObjectBuilder;
using TaldaTor.Shared;
using TaldaTor.Shared.Interfaces;
using TaldaTor.Shared.SystemDataInfo;
using Color = System.Drawing.Color;
using Timer = System.Windows.Forms.Timer;

namespace FTM.UI.MediaModule
{
    /// <summary>
    /// Kept out of the designer toolbox and marked as a smart part; the presenter arrives through
    /// the Presenter property, and the control disposes it along with itself.
    /// </summary>
    [ToolboxItem(false)]
    [Microsoft.Practices.CompositeUI.SmartParts.SmartPart]
    public class MediaCollectionListView : UserControl, IMediaCollectionListView
    {
        /// <summary>
        /// Index of the groups button in btnStack.Items, and the value of _currentStack while
        /// grouped lists are shown; history uses index 1. Both buttons are looked up by these
        /// positions, so the stack view must hold them in this order.
        /// </summary>
        const int STACKGROUPS = 0;
        const int STACKHISTORY = 1;

        /// <summary>
        /// One-shot debounce for the find box: each non-navigation key restarts it, so the search
        /// runs 500 ms after the last key.
        /// </summary>
        private Timer delayTimer;

        /// <summary>
        /// Filter, as an int, that RetrieveVirtualItem uses to build rows; set only by
        /// UpdateCurrentlySelectedList, while the selection, find and menu handlers read
        /// cbxSort.SelectedIndex directly, so the two must be kept in step.
        /// </summary>
        private int _currentlySelectedListByIndex;
        /// <summary>
        /// Tag of the row last selected; null for the unlinked row and for blank rows.
        /// </summary>
        private object _selectedItem;
        /// <summary>
        /// STACKGROUPS or STACKHISTORY; it starts at 0, so the control opens in groups mode,
        /// matching the groups button checked in InitializeToolStripMenu.
        /// </summary>
        private int _currentStack;
        /// <summary>
        /// Row last selected in groups mode; btnStackGroup_Click reselects it when coming back from
        /// history.
        /// </summary>
        private int _selectedIndex;

        private IContainer components;
        private TextBox txtFind;
        private Label label1;
        private Label label2;
        private ComboBox cbxSort;
        private Button btnFindNext;
        private Button btnFindPrev;
        /// <summary>
        /// Toolbar holding the groups and history buttons at positions STACKGROUPS and
        /// STACKHISTORY.
        /// </summary>
        private MediaCollectionStackView btnStack;
        private ToolStripSeparator toolStripSeparator1;
        public CaptionPanel panelIndex;
        private PictureBox pictLoading;
        private ColorCodingListView lstMedia;
        private ColumnHeader colName;
        /// <summary>
        /// Holds a single icon at index 0; rows set ImageIndex 0 to show it, and DrawListSubItem
        /// draws it only when ImageIndex is 0 or more.
        /// </summary>
        private ImageList imageList;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem editPersonToolStripMenuItem;
        private ToolStripMenuItem goToPersonToolStripMenuItem;
        private PictureBox pictureBox1;
        private ColumnHeader colColor;

        #region IMediaCollectionListView Members

        private MediaCollectionListViewPresenter _presenter;

        /// <summary>
        /// The CreateNew attribute makes the object builder create a fresh presenter for this view;
        /// the setter links it back by assigning View.
        /// </summary>
        [CreateNew]
        public MediaCollectionListViewPresenter Presenter
        {
            set
            {
                _presenter = value;
                _presenter.View = this;
            }
        }

        /// <summary>
        /// True only after a linked-person refresh asks the presenter for it, since each refresh
        /// resets it to false. ResetColumnsWidth shows or hides the color column from it, and
        /// RetrieveVirtualItem fetches person colors only while it is set.
        /// </summary>
        public bool ShowColorCodingColumn { get; set; }

        /// <summary>
        /// Belongs to the newest refresh; RefreshMediaList cancels it before starting another, so a
        /// slower earlier count cannot overwrite the list.
        /// </summary>
        private CancellationTokenSource _refreshMediaListCts = new CancellationTokenSource();

        public MediaCollectionListView()
        {
            InitializeComponent();

            // The loading picture is shown only while a refresh is pending.
            pictureBox1.Hide();

            btnFindPrev.Image = GlobalResources.NavStackBackButton;
            btnFindNext.Image = GlobalResources.NavStackForwardButton;

            // Hooks up the groups and history buttons, so it has to run after InitializeComponent
            // has created btnStack.
            InitializeToolStripMenu();

            delayTimer = new Timer();
            delayTimer.Interval = 500;
            delayTimer.Tick += delayTimer_Tick;

            SizeChanged += MediaCollectionListView_SizeChanged;

            // The icon lands at index 0, the index rows use for their marker; the image size is
            // set to the icon's own size so it is not scaled.
            imageList.Images.Add(GlobalResources.media_small);
            imageList.ImageSize = new Size(GlobalResources.media_small.Size.Width,
              GlobalResources.media_small.Size.Height);
            SetDisplayColors();
        }

        /// <summary>
        /// Keeps the loading picture centered; e.g. a 400 by 300 control with a 32 by 32 picture
        /// places it at 184, 134.
        /// </summary>
        private void MediaCollectionListView_SizeChanged(object sender, EventArgs e)
        {
            if (pictureBox1 != null)
            {
                pictureBox1.Left = Width / 2 - pictureBox1.Width / 2;
                pictureBox1.Top = Height / 2 - pictureBox1.Height / 2;
            }
        }
        /// <summary>
        /// Reapplies theme colors only when the changed settings include the display options flag;
        /// other setting changes are ignored.
        /// </summary>
        void IMediaCollectionListView.PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info)
        {
            if ((info & ProgramSettingsInfoChanged.SettingsChanged.DisplayOptions) !=
          ProgramSettingsInfoChanged.SettingsChanged.NoChanges)
                SetDisplayColors();
        }

        /// <summary>
        /// Shows a given category and row on request. Clicking the groups button first leaves
        /// history, which already starts a refresh. The second refresh, from
        /// UpdateCurrentlySelectedList, cancels that one through the shared token, so only the
        /// requested category and row end up shown. Setting SelectedIndex in code does not raise
        /// SelectionChangeCommitted, which is why the refresh is called explicitly.
        /// </summary>
        void IMediaCollectionListView.ChangeCategory(int viewBy, int selectedIdx)
        {
            if (_currentStack != STACKGROUPS)
                ((ToolStripButton)btnStack.Items[STACKGROUPS]).PerformClick();
            if (_currentStack != STACKHISTORY)
            {
                cbxSort.SelectedIndex = viewBy;
                UpdateCurrentlySelectedList(cbxSort.SelectedIndex, selectedIdx);
            }
        }

        /// <summary>
        /// Only repaints; the row count and selection stay the same.
        /// </summary>
        void IMediaCollectionListView.RepaintMediaList()
        {
            lstMedia.Invalidate();
        }

        /// <summary>
        /// History mode always reloads the history list; otherwise the combo's filter is used.
        /// index is the row selected afterwards, and force is passed on to the presenter's loaders.
        /// </summary>
        void IMediaCollectionListView.RefreshMediaList(int index, bool force)
        {
            if (_currentStack == STACKHISTORY)
                RefreshMediaList(MediaListFilterType.History, index, force);
            else
                RefreshMediaList((MediaListFilterType)cbxSort.SelectedIndex, index, force);
        }

        void IMediaCollectionListView.ReceiveFocus()
        {
            lstMedia.Focus();
        }

        /// <summary>
        /// Walks every row, which in virtual mode builds each one through RetrieveVirtualItem, and
        /// returns the Tags that are not null. The unlinked row and blank rows carry no Tag and are
        /// skipped, while the uncategorized row's string is kept.
        /// </summary>
        object[] IMediaCollectionListView.GetListViewItems()
        {
            if (lstMedia?.Items == null) return null;

            var items = new List<object>();
            for (int index = 0; index < lstMedia.Items.Count; index++)
            {
                ListViewItem item = lstMedia.Items[index];
                if (item.Tag != null)
                    items.Add(item.Tag);
            }
            return items.ToArray();
        }

        #endregion

        /// <summary>
        /// Reads the theme colors from settings; called at construction and when display options
        /// change.
        /// </summary>
        private void SetDisplayColors()
        {
            BackColor = Settings.Default.ControlLightColor;
            panelIndex.BackColor = Settings.Default.ControlColor;
            panelIndex.BorderColor = Settings.Default.GrayTextColor;
            panelIndex.CaptionGradientBegin = Settings.Default.ControlDarkColor;
            panelIndex.CaptionGradientEnd = Settings.Default.ControlDarkDarkColor;
        }

        /// <summary>
        /// Starts in the All filter; UpdateCurrentlySelectedList also records it for
        /// RetrieveVirtualItem and refreshes with row 0 selected.
        /// </summary>
        private void MediaCollectionListView_Load(object sender, EventArgs e)
        {
            cbxSort.SelectedIndex = (int)MediaListFilterType.All;
            UpdateCurrentlySelectedList(cbxSort.SelectedIndex);
        }

        /// <summary>
        /// Column widths are set before base raises SizeChanged, so the name column already fits
        /// when the loading picture is recentered.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            ResetColumnsWidth();
            base.OnSizeChanged(e);
        }

        private void ResetColumnsWidth()
        {
            if (ShowColorCodingColumn)
                lstMedia.UpdateColorColumnHeader(GlobalStrings.ColorColumnHeader);
            else
                lstMedia.HideColorColumn();

            // The name column takes whatever the scroll bar, a 4-pixel margin and the color column
            // leave; e.g. a client width of 300, a 17-pixel scroll bar and a 20-pixel color column
            // give 259.
            colName.Width = ClientRectangle.Width
              - SystemInformation.VerticalScrollBarWidth //take vertical scroll bar width into account
              - 4 // -4 ugly spacing
              - colColor.Width;
        }

        /// <summary>
        /// Only user choices raise this event; code that sets SelectedIndex calls
        /// UpdateCurrentlySelectedList itself.
        /// </summary>
        private void cbxSort_SelectionChangeCommitted(object sender, EventArgs e)
        {
            UpdateCurrentlySelectedList(cbxSort.SelectedIndex);
        }

        /// <summary>
        /// Switches to groups mode if needed, records the filter for RetrieveVirtualItem and forces
        /// a reload that selects sortIndex, which is row 0 by default.
        /// </summary>
        private void UpdateCurrentlySelectedList(int index, int sortIndex = 0)
        {
            if (_currentStack != STACKGROUPS)
                ((ToolStripButton)btnStack.Items[STACKGROUPS]).PerformClick();

            _currentlySelectedListByIndex = index;
            RefreshMediaList((MediaListFilterType)index, sortIndex, true);
        }

        /// <summary>
        /// Rebuilds the list for a filter and selects index once the count is known. The
        /// continuation always adds 1 to the count. All and History subtract 1 here, so they end
        /// with the full count. The category and family counts and the task results are not
        /// reduced, so those lists gain one trailing row, which RetrieveVirtualItem fills with the
        /// uncategorized or unlinked entry.
        /// </summary>
        private void RefreshMediaList(MediaListFilterType selectedOrder, int index, bool bForced)
        {
            // Cancelling the previous source stops its pending continuation, so only the latest
            // refresh sets the size and selection.
            _refreshMediaListCts?.Cancel();
            _refreshMediaListCts = new CancellationTokenSource();
            var ct = _refreshMediaListCts.Token;

            pictureBox1.Show();
            int newListSize = 0;
            // Reset on every refresh; only the linked-person branch can turn it back on.
            ShowColorCodingColumn = false;

            // The combo stays disabled until the count arrives, so the filter cannot change
            // mid-load; clearing the size first drops the rows and selection of the old list.
            cbxSort.Enabled = false;
            lstMedia.VirtualListSize = 0;
            lstMedia.Items.Clear();
            lstMedia.SelectedIndices.Clear();

            Task<int> newCalculation = null;

            try
            {
                // Count-returning branches finish synchronously, while MasterSource and
                // LinkedPerson hand back a task. If a presenter call throws, the exception is
                // swallowed and the count stays 0, so the list shows a single row.
                switch (selectedOrder)
                {
                    case MediaListFilterType.All:
                        // E.g. GetMediaAll returning 12 gives 11 here and 12 rows after the
                        // continuation adds one.
                        newListSize = _presenter.GetMediaAll(bForced) - 1;
                        break;
                    case MediaListFilterType.MediaCategory:
                        newListSize = _presenter.GetMediaCategory();
                        break;
                    case MediaListFilterType.MasterSource:
                        newCalculation = _presenter.GetMasterSource(bForced);
                        break;
                    case MediaListFilterType.LinkedPerson:
                        newCalculation = _presenter.GetMediaLinkedPerson(bForced);
                        ShowColorCodingColumn = _presenter.GetShowColorCodingColumn();
                        break;
                    case MediaListFilterType.History:
                        // The history list is loaded on first use only; later refreshes reuse what
                        // the presenter already holds.
                        if (_presenter.historyItems.Count == 0)
                            _presenter.LoadHistoryList();
                        newListSize = _presenter.historyItems.Count - 1;
                        break;
                    case MediaListFilterType.ImmediateFamily:
                        newListSize = _presenter.GetMediaImmediateFamily(bForced);
                        break;
                }
            }
            catch (Exception)
            {
            }

            // Wraps a synchronous count in a task so both paths share one continuation; if the
            // token is already cancelled, this task does not run to completion and the
            // continuation is skipped.
            if (newCalculation == null)
                newCalculation = Task.Factory.StartNew(() => newListSize, ct, TaskCreationOptions.None, TaskScheduler.Default);

            // Runs on the UI thread captured here, so RefreshMediaList must be called from the UI
            // thread. OnlyOnRanToCompletion skips faulted or cancelled counts, and the token check
            // drops a refresh cancelled while this continuation was queued.
            newCalculation.ContinueWith((task) =>
            {
                // E.g. a task result of 4 for linked people gives 5 rows: RetrieveVirtualItem
                // builds indices 0 to 3 from PersonList and index 4 as the unlinked entry.
                int result = task.Result + 1;
                if (ct.IsCancellationRequested) return;
                pictureBox1.Hide();
                ResetColumnsWidth();
                cbxSort.Enabled = true;
                // Setting the size makes the list start requesting rows through
                // RetrieveVirtualItem.
                lstMedia.VirtualListSize = result;
                SelectListViewItem(index);
                lstMedia.Invalidate();
            }, ct, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Selects and scrolls to a row; -1 clears the selection, and any other out-of-range value
        /// leaves it as it is.
        /// </summary>
        private void SelectListViewItem(int index)
        {
            if (index == -1)
                lstMedia.SelectedIndices.Clear();
            if (lstMedia.VirtualListSize != 0)
            {
                if (index >= 0 && index < lstMedia.VirtualListSize)
                {
                    if (!lstMedia.Focused)
                    {
                        // When the list lacks focus, the row is placed about five rows below the
                        // top, e.g. index 20 puts row 15 at the top; lists of ten rows or fewer,
                        // and the first five rows, scroll to the very top.
                        if (lstMedia.VirtualListSize > 10 && index > 4)
                            lstMedia.TopItem = lstMedia.Items[index - 5];
                        else
                            lstMedia.TopItem = lstMedia.Items[0];
                    }
                    lstMedia.SelectedIndices.Clear();
                    lstMedia.SelectedIndices.Add(index);
                    lstMedia.Items[index].Selected = true;
                    lstMedia.EnsureVisible(index);

                    // Moving the focus rectangle too makes keyboard navigation start from the
                    // selected row once the list gets focus.
                    lstMedia.FocusedItem = lstMedia.Items[index];
                }
            }
            else
            {
                // An empty history list tells the presenter that nothing is selected.
                if ((_currentStack == STACKHISTORY) && (lstMedia.VirtualListSize == 0))
                    _presenter.SelectMediaInHistoryList(null);
            }
        }

        /// <summary>
        /// Forwards the new selection to the presenter. History mode passes only media items.
        /// Groups mode records the row in _selectedIndex and calls the select method for the
        /// combo's filter; when the Tag has another type, as on the unlinked row, that method
        /// receives null.
        /// </summary>
        private void lstMedia_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An empty selection, as after the list is cleared, sends nothing.
            if (lstMedia.SelectedIndices.Count != 0)
            {
                _selectedItem = lstMedia.Items[lstMedia.SelectedIndices[0]].Tag;
                if (_currentStack == STACKHISTORY)
                {
                    if (_selectedItem is IMedia)                         // normal media and attributes
                        _presenter.SelectMediaInHistoryList(_selectedItem as IMedia);
                }
                else
                {
                    _selectedIndex = lstMedia.SelectedIndices[0];

                    switch ((MediaListFilterType)cbxSort.SelectedIndex)
                    {
                        case MediaListFilterType.All:
                            //the string (media path) is enough to handle the newly selected media
                            _presenter.SelectMediaAll(_selectedItem as string);
                            break;
                        case MediaListFilterType.MediaCategory:
                            var mediaCategoryPath = _selectedItem as string;
                            _presenter.SelectMediaCategory(mediaCategoryPath);
                            break;
                        case MediaListFilterType.MasterSource:
                            _presenter.SelectMasterSource(_selectedItem as IMasterSource);
                            break;
                        case MediaListFilterType.LinkedPerson:
                            _presenter.SelectMediaLinkedToPerson(_selectedItem as IPerson);
                            break;
                        // Family rows hold persons too, so they share the linked-person select
                        // call.
                        case MediaListFilterType.ImmediateFamily:
                            _presenter.SelectMediaLinkedToPerson(_selectedItem as IPerson);
                            break;

                    }
                }
            }
        }

        /// <summary>
        /// Builds the row the list asks for. History mode reads the presenter's history; otherwise
        /// _currentlySelectedListByIndex picks the source. Category, master source, linked person
        /// and family lists reserve their last index, VirtualListSize - 1, for an uncategorized or
        /// unlinked entry.
        /// </summary>
        private void lstMedia_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            try
            {
                // History indices past the end of the list still get an item, left blank, plus the
                // empty sub item, so every row has a second cell for the color column.
                if (_currentStack == STACKHISTORY && _presenter.historyItems.Count > 0)
                {
                    e.Item = new ListViewItem();
                    if (e.ItemIndex < lstMedia.VirtualListSize && e.ItemIndex < _presenter.historyItems.Count)
                    {
                        IMedia mediaItem = _presenter.historyItems[e.ItemIndex];
                        if (mediaItem != null)
                        {
                            // Line breaks in the media's text are flattened so it fits on one row.
                            e.Item.Text = mediaItem.ToString().Replace(Environment.NewLine, " ");
                            e.Item.ToolTipText = _presenter.RetrieveToolTip(mediaItem.ID);
                            e.Item.Tag = mediaItem;
                        }
                    }
                    e.Item.SubItems.Add(string.Empty);  //add the empty sub item
                    return;
                }

                // Set by the master source, linked person and family branches when the index is
                // the trailing row; it is handled after the switch.
                var isUnlinked = false;

                switch ((MediaListFilterType)_currentlySelectedListByIndex)
                {
                    case MediaListFilterType.All:
                        // AllList entries serve as both text and Tag, which is the string
                        // SelectMediaAll later receives.
                        if (e.ItemIndex < lstMedia.VirtualListSize)
                        {
                            var item = _presenter.AllList[e.ItemIndex];
                            e.Item = new ListViewItem(item);
                            e.Item.Tag = item;
                            e.Item.SubItems.Add(string.Empty);
                        }
                        break;
                    case MediaListFilterType.MediaCategory:
                        // Indices below the last row read CategoryList, giving a blank row with a
                        // null Tag when past its end. The last row is the uncategorized entry,
                        // tagged with its own caption, so SelectMediaCategory receives that
                        // string.
                        if (e.ItemIndex < lstMedia.VirtualListSize - 1)
                        {
                            if (_presenter.CategoryList.Count <= e.ItemIndex)
                            {
                                e.Item = new ListViewItem { Tag = null };
                            }
                            else
                            {
                                var categoryPath = _presenter.CategoryList[e.ItemIndex];
                                e.Item = new ListViewItem(categoryPath);
                                e.Item.Tag = categoryPath;
                                e.Item.SubItems.Add(string.Empty); //add columncolor subitem
                                                                   //color folder if it has media inside
                                if (_presenter.IsCategoryUsed(categoryPath))
                                    e.Item.ImageIndex = 0;                              // use gold
                            }
                        }
                        else
                        {
                            e.Item = new ListViewItem(GlobalStrings.MediaListUncategorized);
                            e.Item.Tag = GlobalStrings.MediaListUncategorized;
                            e.Item.SubItems.Add(string.Empty);
                        }
                        break;
                    // Built rows are stored in a presenter dictionary keyed by row index and
                    // handed back on later requests, so they stay correct only while each index
                    // still maps to the same source.
                    case MediaListFilterType.MasterSource:
                        //caching
                        if (_presenter.CachedMasterSourceItems.ContainsKey(e.ItemIndex))
                        {
                            e.Item = _presenter.CachedMasterSourceItems[e.ItemIndex];
                            break;
                        }

                        // Every row but the last reads MasterSourceList; the icon marks sources
                        // whose Media collection has items, and a null Media counts as none.
                        if (e.ItemIndex < lstMedia.VirtualListSize - 1)
                        {
                            var source = _presenter.MasterSourceList[e.ItemIndex];

                            var sourceTitle = source.ToString();
                            e.Item = new ListViewItem(sourceTitle);
                            e.Item.Tag = source;
                            e.Item.SubItems.Add(string.Empty);
                            var hasMediaItems = source.Media?.HasItems;
                            if (hasMediaItems.GetValueOrDefault())
                                e.Item.ImageIndex = 0; //use gold
                                                       //cache the item
                            _presenter.CachedMasterSourceItems.Add(e.ItemIndex, e.Item);
                            break;
                        }
                        isUnlinked = true;
                        break;
                    // Uses the same index-keyed caching as master sources, in the presenter's
                    // person dictionary.
                    case MediaListFilterType.LinkedPerson:
                        //caching
                        if (_presenter.CachedPersonItems.ContainsKey(e.ItemIndex))
                        {
                            e.Item = _presenter.CachedPersonItems[e.ItemIndex];
                            break;
                        }

                        if (e.ItemIndex < lstMedia.VirtualListSize - 1)
                        {
                            var person = _presenter.PersonList[e.ItemIndex];
                            e.Item = new ListViewItem(person.ToString(PersonFormatSpecifier.FirstLast));
                            e.Item.Tag = person;
                            e.Item.ToolTipText = _presenter.BuildToolTip(person);

                            // The color sub item is created per row and kept in the cached item,
                            // so colors that arrive later fill in the cached row too.
                            var pcsi = new PersonColorSubItem(person.ID);
                            e.Item.SubItems.Add(pcsi);

                            if (ShowColorCodingColumn)
                            {
                                // Colors may already be available; otherwise a UI-thread
                                // continuation fills them in and repaints only that row's
                                // rectangle.
                                var colorsTask = _presenter.GetColorsForPersonAsync(person.ID);

                                if (!colorsTask.IsCompleted)
                                {
                                    colorsTask.ContinueWith(tsk =>
                                      {
                                          // The list may have shrunk or been disposed before the
                                          // colors arrive, so the row index and its on-screen
                                          // rectangle are checked again before repainting.
                                          if (lstMedia.IsDisposed || e.ItemIndex >= lstMedia.VirtualListSize) return;

                                          var itemBounds = lstMedia.GetItemRect(e.ItemIndex);
                                          if (itemBounds.IsEmpty) return;

                                          var personColors = tsk.Result;
                                          pcsi.PersonColors = personColors.ToList();
                                          lstMedia.Invalidate(itemBounds);
                                      }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion,
                                        TaskScheduler.FromCurrentSynchronizationContext()
                                    );
                                }
                                else
                                {
                                    // A completed task is read at once, so the row is drawn with
                                    // its colors on first paint.
                                    var personColors = colorsTask.Result;
                                    pcsi.PersonColors = personColors.ToList();
                                }
                            }

                            //color the item if has media attached
                            if (person.Media is MediaManager linkedMedia && linkedMedia.Count > 0)
                                e.Item.ImageIndex = 0; //use gold
                                                       //cache the item
                            _presenter.CachedPersonItems.Add(e.ItemIndex, e.Item);
                            break;
                        }
                        isUnlinked = true;
                        break;
                    // Family rows use their own cache and no color lookup; otherwise they are
                    // built like linked-person rows.
                    case MediaListFilterType.ImmediateFamily:
                        //caching
                        if (_presenter.CachedFamilyItems.ContainsKey(e.ItemIndex))
                        {
                            e.Item = _presenter.CachedFamilyItems[e.ItemIndex];
                            break;
                        }

                        if (e.ItemIndex < lstMedia.VirtualListSize - 1)
                        {
                            var person = _presenter.FamilyList[e.ItemIndex];
                            e.Item = new ListViewItem(person.ToString(PersonFormatSpecifier.FirstLast));
                            e.Item.Tag = person;
                            e.Item.SubItems.Add(string.Empty);
                            e.Item.ToolTipText = _presenter.BuildToolTip(person);

                            //color the item if has media attached
                            if (person.Media is MediaManager linkedMedia && linkedMedia.Count > 0)
                                e.Item.ImageIndex = 0; //use gold
                                                       //cache the item
                            _presenter.CachedFamilyItems.Add(e.ItemIndex, e.Item);
                            break;
                        }
                        isUnlinked = true;
                        break;
                }

                // The trailing row of master source, linked person and family lists reads as
                // unlinked and has no Tag, so selecting it sends null and GetListViewItems skips
                // it.
                if (isUnlinked)
                {
                    e.Item = new ListViewItem(GlobalStrings.MediaListUnlinked);
                    e.Item.Tag = null;
                    e.Item.SubItems.Add(string.Empty);
                }
            }
            finally
            {
                // Virtual mode needs an item for every requested index, so any path that built
                // none gets an empty row here, even when an exception is leaving the method.
                if (e.Item == null)
                    e.Item = new ListViewItem(string.Empty);
            }
        }

        /// <summary>
        /// Owner-draws only the name column: first the icon, when the row has one, then the text on
        /// the row's background color.
        /// </summary>
        private void lstMedia_DrawListSubItem(object sender, DrawThemedListViewSubItemEventArgs e)
        {
            if (e.ColumnIndex == lstMedia.NameColumnIndex)
            {
                var imageBounds = e.Bounds;
                imageBounds.Width = lstMedia.SmallImageList.ImageSize.Width;
                imageBounds.Height = lstMedia.SmallImageList.ImageSize.Height;
                imageBounds.X += 4;
                // Large fonts make rows taller, so the icon moves 2 pixels down.
                imageBounds.Y += Settings.Default.LargeFonts ? 2 : 0;

                if (e.Item.ImageIndex >= 0)
                {
                    lstMedia.DrawImage(e.Graphics, imageBounds, e.BackColor, lstMedia.SmallImageList.Images[e.Item.ImageIndex],
                      e.Item.Selected);
                }

                var textBounds = e.Bounds;
                // With the name column at X 0 and a 16-pixel icon, the text starts at 20; its
                // width drops by the scroll bar width plus 3.
                textBounds.X += imageBounds.X + imageBounds.Width;
                textBounds.Width -= SystemInformation.VerticalScrollBarWidth + 3;
                lstMedia.FillRectangle(e.Graphics, textBounds, e.BackColor);
                lstMedia.DrawText(e.Graphics, textBounds, e.ForeColor, e.Item.Text);
            }
        }

        /// <summary>
        /// Up and Down move the selection one row, clear the search text and leave focus in the
        /// find box. Any other key, an arrow pressed at either end of the list, or any key while
        /// nothing is selected restarts the delay timer instead.
        /// </summary>
        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (lstMedia.SelectedIndices.Count > 0)
            {
                var newIndex = lstMedia.SelectedIndices[0];
                var kvHandled = false;
                if (e.KeyValue == (int)Keys.Down && newIndex < lstMedia.VirtualListSize - 1)
                {
                    newIndex++;
                    kvHandled = true;
                }
                else
                {
                    if ((e.KeyValue == (int)Keys.Up) && (newIndex > 0))
                    {
                        newIndex--;
                        kvHandled = true;
                    }
                }
                if (kvHandled)
                {
                    txtFind.Clear();
                    SelectListViewItem(newIndex);
                }
                else
                {
                    // Stopping before starting restarts the interval, so the search waits for a
                    // 500 ms pause in typing.
                    delayTimer.Stop();
                    delayTimer.Start();
                }
            }
            else
            {
                delayTimer.Stop();
                delayTimer.Start();
            }
        }

        /// <summary>
        /// Runs the search once per pause: a binary search on row text for the all, category and
        /// family lists, and the presenter's list searches for master sources and linked persons.
        /// </summary>
        private void delayTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first, so the tick fires once per pause.
            delayTimer.Stop();

            int newIndex = 0;

            switch ((MediaListFilterType)cbxSort.SelectedIndex)
            {
                case MediaListFilterType.All:
                case MediaListFilterType.MediaCategory:
                case MediaListFilterType.ImmediateFamily:
                    newIndex = FindListItemByNameBinary(txtFind.Text, 0, lstMedia.VirtualListSize);
                    break;
                case MediaListFilterType.MasterSource:
                    if (_presenter?.MasterSourceList == null) return;
                    newIndex = _presenter.MasterSourceList.FindFirstIndex(txtFind.Text);
                    break;
                case MediaListFilterType.LinkedPerson:
                    if (_presenter?.PersonList == null) return;
                    newIndex = _presenter.PersonList.FindFirstIndexAmongName(txtFind.Text, true);
                    break;
            }

            // Previous and next are enabled only while there is search text.
            btnFindPrev.Enabled = txtFind.Text.Length > 0;
            btnFindNext.Enabled = txtFind.Text.Length > 0;

            // Out-of-range results, such as -1 from the binary search, leave the selection
            // unchanged.
            if (newIndex >= 0 && newIndex < lstMedia.VirtualListSize)
                SelectListViewItem(newIndex);
            // Focus returns to the find box so typing can continue.
            txtFind.Focus();
        }

        /// <summary>
        /// Searches upward from the row above the selection; a selected row is needed as the
        /// starting point.
        /// </summary>
        private void btnFindPrev_Click(object sender, EventArgs e)
        {
            if (lstMedia.SelectedIndices.Count == 0)
                return;

            var mediaListFilterType = (MediaListFilterType)cbxSort.SelectedIndex;

            switch (mediaListFilterType)
            {
                case MediaListFilterType.All:
                case MediaListFilterType.MediaCategory:
                case MediaListFilterType.ImmediateFamily:
                    FindListItemByName(txtFind.Text, lstMedia.SelectedIndices[0] - 1, true);
                    break;
                case MediaListFilterType.MasterSource:
                    if (_presenter?.MasterSourceList == null) return;
                    int index = _presenter.MasterSourceList.FindPrevIndex(txtFind.Text, lstMedia.SelectedIndices[0] - 1);
                    if (index >= 0 && index < lstMedia.VirtualListSize)
                        SelectListViewItem(index);
                    break;
                case MediaListFilterType.LinkedPerson:
                    if (_presenter?.PersonList == null) return;
                    int idxP = _presenter.PersonList.FindPrevIndexAmongName(txtFind.Text, lstMedia.SelectedIndices[0] - 1, true);
                    if (idxP >= 0 && idxP < lstMedia.VirtualListSize)
                        SelectListViewItem(idxP);
                    break;
            }
        }

        /// <summary>
        /// Works like btnFindPrev_Click, but searches down from the row below the selection.
        /// </summary>
        private void btnFindNext_Click(object sender, EventArgs e)
        {
            if (lstMedia.SelectedIndices.Count == 0)
                return;

            var mediaListFilterType = (MediaListFilterType)cbxSort.SelectedIndex;

            switch (mediaListFilterType)
            {
                case MediaListFilterType.All:
                case MediaListFilterType.MediaCategory:
                case MediaListFilterType.ImmediateFamily:
                    FindListItemByName(txtFind.Text, lstMedia.SelectedIndices[0] + 1, false);
                    break;
                case MediaListFilterType.MasterSource:
                    if (_presenter?.MasterSourceList == null) return;
                    int index = _presenter.MasterSourceList.FindNextIndex(txtFind.Text, lstMedia.SelectedIndices[0] + 1);
                    if (index >= 0 && index < lstMedia.VirtualListSize)
                        SelectListViewItem(index);
                    break;
                case MediaListFilterType.LinkedPerson:
                    if (_presenter?.PersonList == null) return;
                    int idxP = _presenter.PersonList.FindNextIndexAmongName(txtFind.Text, lstMedia.SelectedIndices[0] + 1, true);
                    if (idxP >= 0 && idxP < lstMedia.VirtualListSize)
                        SelectListViewItem(idxP);
                    break;
            }
        }

        /// <summary>
        /// Binary search over rows that must be in ascending text order. It compares each row's
        /// uppercased prefix with the uppercased text, and stops with -1 when the midpoint reaches
        /// either bound without a match. On a hit it walks back to the first row sharing the
        /// prefix. E.g. for rows ANN, BOB, BOBBY, CARL and the text bo, midpoint 2 gives BO, a
        /// match, and the walk back stops at ANN, so the result is 1.
        /// </summary>
        private int FindListItemByNameBinary(string findString, int topIndex, int bottomIndex)
        {
            int result = -1;

            var indexString = "";

            if (!string.IsNullOrEmpty(findString))
            {
                // Each Items access builds the row through RetrieveVirtualItem, so the search sees
                // the same text the list shows, including the trailing uncategorized or unlinked
                // entry.
                var currentIndex = (topIndex + bottomIndex) / 2;

                //for non-consecutive listview items (e.g. no virtual list)
                if (currentIndex >= lstMedia.Items.Count)
                    return result;

                indexString = lstMedia.Items[currentIndex].Text.ToUpper();

                findString = findString.ToUpper();

                // Only the prefix is compared; a row shorter than the text is compared whole, e.g.
                // row BO against text BOB sorts smaller, so the search moves to later rows.
                if (findString.Length < indexString.Length)
                    indexString = indexString.Substring(0, findString.Length);

                // -1 means the row sorts before the text, so the search continues in the later
                // half; 1 means it continues in the earlier half.
                switch (indexString.CompareTo(findString))
                {
                    case -1:
                        if (!(currentIndex == topIndex || currentIndex == bottomIndex))
                            result = FindListItemByNameBinary(findString, currentIndex, bottomIndex);
                        break;
                    case 0:
                        for (var index = currentIndex - 1; index >= 0; index--)
                        {
                            indexString = lstMedia.Items[index].Text.ToUpper();

                            if (findString.Length < indexString.Length)
                                indexString = indexString.Substring(0, findString.Length);

                            if (!indexString.Equals(findString))
                            {
                                currentIndex = index + 1;
                                break;
                            }
                            // A match up to row 0 leaves row 0 as the first.
                            currentIndex = index;
                        }

                        result = currentIndex;
                        break;
                    case 1:
                        if (!(currentIndex == topIndex || currentIndex == bottomIndex))
                            result = FindListItemByNameBinary(findString, topIndex, currentIndex);
                        break;
                    default:
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Linear prefix search from indexStart, stepping back when reverse is set. If no row
        /// matches, the index runs off an end and the selection is left alone. Empty search text
        /// matches the first row checked.
        /// </summary>
        private void FindListItemByName(string findString, int indexStart, bool reverse)
        {
            var currentIndex = indexStart;
            var indexString = "";

            while (currentIndex >= 0 && currentIndex < lstMedia.VirtualListSize)
            {
                indexString = lstMedia.Items[currentIndex].Text.ToUpper();

                findString = findString.ToUpper();

                if (findString.Length < indexString.Length)
                    indexString = indexString.Substring(0, findString.Length);

                if (indexString.Equals(findString))
                    break;

                currentIndex += reverse ? -1 : 1;
            }

            if (currentIndex >= 0 && currentIndex < lstMedia.VirtualListSize)
                SelectListViewItem(currentIndex);
        }

        /// <summary>
        /// Wires up the two stack buttons by position and checks groups, matching the initial
        /// _currentStack of 0.
        /// </summary>
        private void InitializeToolStripMenu()
        {
            ((ToolStripButton)btnStack.Items[STACKGROUPS]).Click += btnStackGroup_Click;
            ((ToolStripButton)btnStack.Items[STACKHISTORY]).Click += btnStackHistory_Click;

            ((ToolStripButton)btnStack.Items[STACKGROUPS]).Checked = true;     //check the groups button on open
        }

        /// <summary>
        /// Switches back to groups mode: re-enables the filter and find controls, then reloads the
        /// current filter with the last groups-mode row selected.
        /// </summary>
        private void btnStackGroup_Click(object sender, EventArgs e)
        {
            if (_currentStack != STACKGROUPS)    //stack groups
            {
                ((ToolStripButton)btnStack.Items[STACKGROUPS]).Checked = true;
                ((ToolStripButton)btnStack.Items[STACKHISTORY]).Checked = false;
                _currentStack = STACKGROUPS;
                _presenter.HistorySelected = false;
                // The button text loses its mnemonic ampersands before it becomes the panel
                // caption.
                panelIndex.CaptionText = ((ToolStripButton)btnStack.Items[STACKGROUPS]).Text.Replace("&", "");
                cbxSort.Enabled = true;
                txtFind.Enabled = true;
                btnFindPrev.Enabled = txtFind.Text.Length > 0;
                btnFindNext.Enabled = txtFind.Text.Length > 0;
                lstMedia.VirtualListSize = 0;                           //to prevent selected items remaining
                // _selectedIndex still holds the row chosen before history was shown.
                var index = _selectedIndex;
                // The category list returns to the presenter's current category instead of the
                // last selected row.
                if ((MediaListFilterType)cbxSort.SelectedIndex == MediaListFilterType.MediaCategory)
                    index = _presenter.CurrentCategory;

                RefreshMediaList((MediaListFilterType)cbxSort.SelectedIndex, index, true);
            }
        }

        /// <summary>
        /// Switches to history mode, disabling the filter and find controls because history has no
        /// sort or search, and loads history with its first row selected.
        /// </summary>
        private void btnStackHistory_Click(object sender, EventArgs e)
        {
            if (_currentStack != STACKHISTORY)  //show history
            {
                ((ToolStripButton)btnStack.Items[STACKHISTORY]).Checked = true;
                ((ToolStripButton)btnStack.Items[STACKGROUPS]).Checked = false;
                _currentStack = STACKHISTORY;
                _presenter.HistorySelected = true;
                panelIndex.CaptionText = ((ToolStripButton)btnStack.Items[STACKHISTORY]).Text.Replace("&", "");
                cbxSort.Enabled = false;
                txtFind.Enabled = false;
                btnFindPrev.Enabled = false;
                btnFindNext.Enabled = false;
                lstMedia.VirtualListSize = 0;                           //to prevent selected items remaining
                RefreshMediaList(MediaListFilterType.History, 0, true);
            }
        }

        /// <summary>
        /// Ctrl+PageUp and Ctrl+PageDown are still passed up through base but always reported as
        /// handled, so the focused child control never receives them.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.Control | Keys.PageUp) || keyData == (Keys.Control | Keys.PageDown))
            {
                base.ProcessCmdKey(ref msg, keyData);
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The context menu opens only with a row selected, which SelectedIndices[0] relies on; the
        /// index check again keeps out the trailing unlinked row.
        /// </summary>
        private void editPersonToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var index = lstMedia.SelectedIndices[0];

            if (index < lstMedia.VirtualListSize - 1)
            {
                // Every other case reads the linked person list, the only other list the menu
                // allows.
                var person = (MediaListFilterType)cbxSort.SelectedIndex == MediaListFilterType.ImmediateFamily ?
                  _presenter.FamilyList[index] : _presenter.PersonList[index];
                if (person != null)
                    _presenter.EditPerson(person);
            }
        }

        /// <summary>
        /// Decides per filter whether the menu opens: never with no selection, on the trailing row,
        /// in history mode or for the All list. The person items show only for the linked-person
        /// and family lists. Filter values without a case return without touching item visibility.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (lstMedia.SelectedIndices.Count > 0)
            {
                if (lstMedia.SelectedIndices[0] < lstMedia.VirtualListSize - 1 && _currentStack != STACKHISTORY)
                    switch ((MediaListFilterType)cbxSort.SelectedIndex)
                    {
                        default: return;
                        case MediaListFilterType.MasterSource:
                            editPersonToolStripMenuItem.Visible = false;
                            goToPersonToolStripMenuItem.Visible = false;
                            break;
                        case MediaListFilterType.MediaCategory:
                            editPersonToolStripMenuItem.Visible = false;
                            goToPersonToolStripMenuItem.Visible = false;
                            break;
                        case MediaListFilterType.LinkedPerson:
                            editPersonToolStripMenuItem.Visible = true;
                            goToPersonToolStripMenuItem.Visible = true;
                            break;
                        case MediaListFilterType.All:
                            e.Cancel = true;
                            break;
                        case MediaListFilterType.ImmediateFamily:
                            editPersonToolStripMenuItem.Visible = true;
                            goToPersonToolStripMenuItem.Visible = true;
                            break;
                    }
                else
                    e.Cancel = true;
            }
            else
                e.Cancel = true;
        }

        /// <summary>
        /// Same row checks as editPersonToolStripMenuItem_Click, but navigates to the person.
        /// </summary>
        private void goToPersonToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var index = lstMedia.SelectedIndices[0];

            if (index < lstMedia.VirtualListSize - 1)
            {
                var person = (MediaListFilterType)cbxSort.SelectedIndex == MediaListFilterType.ImmediateFamily ?
                  _presenter.FamilyList[index] : _presenter.PersonList[index];
                if (person != null)
                    _presenter.GotoPerson(person);
            }
        }

        /// <summary>
        /// Disposes the presenter along with the view, then the debounce timer and the designer
        /// components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _presenter?.Dispose();
                delayTimer.Dispose();

                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the child controls. lstMedia runs in virtual, owner-drawn, single-select detail
        /// mode, so its rows come only from RetrieveVirtualItem and its name column from
        /// DrawListSubItem. cbxSort.SelectedIndex is cast straight to MediaListFilterType across
        /// the control, so the order of its five items must follow the enum's values. The mouse
        /// wheel over the combo is marked handled, so scrolling cannot change the filter.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(MediaCollectionListView));
            toolStripSeparator1 = new ToolStripSeparator();
            pictLoading = new PictureBox();
            lstMedia = new ColorCodingListView();
            colName = new ColumnHeader();
            contextMenuStrip1 = new ContextMenuStrip(components);
            editPersonToolStripMenuItem = new ToolStripMenuItem();
            goToPersonToolStripMenuItem = new ToolStripMenuItem();
            imageList = new ImageList(components);
            panelIndex = new CaptionPanel();
            btnFindPrev = new Button();
            btnFindNext = new Button();
            cbxSort = new ComboBox();
            btnStack = new MediaCollectionStackView();
            txtFind = new TextBox();
            label2 = new Label();
            label1 = new Label();
            pictureBox1 = new PictureBox();
            colColor = new ColumnHeader();
            ((ISupportInitialize)pictLoading).BeginInit();
            contextMenuStrip1.SuspendLayout();
            panelIndex.SuspendLayout();
            ((ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // pictLoading
            // 
            resources.ApplyResources(pictLoading, "pictLoading");
            pictLoading.Name = "pictLoading";
            pictLoading.TabStop = false;
            // 
            // lstMedia
            // 
            resources.ApplyResources(lstMedia, "lstMedia");
            lstMedia.Columns.AddRange(new ColumnHeader[] { colName, colColor });
            lstMedia.ContextMenuStrip = contextMenuStrip1;
            lstMedia.FullRowSelect = true;
            lstMedia.HeaderStyle = ColumnHeaderStyle.None;
            lstMedia.HideSelection = false;
            lstMedia.MultiSelect = false;
            lstMedia.Name = "lstMedia";
            lstMedia.OwnerDraw = true;
            lstMedia.ShowItemToolTips = true;
            lstMedia.SmallImageList = imageList;
            lstMedia.UseCompatibleStateImageBehavior = false;
            lstMedia.UseThemedColor = true;
            lstMedia.View = View.Details;
            lstMedia.VirtualMode = true;
            lstMedia.DrawListSubItem += lstMedia_DrawListSubItem;
            lstMedia.RetrieveVirtualItem += lstMedia_RetrieveVirtualItem;
            lstMedia.SelectedIndexChanged += lstMedia_SelectedIndexChanged;
            // 
            // colName
            // 
            resources.ApplyResources(colName, "colName");
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] { editPersonToolStripMenuItem, goToPersonToolStripMenuItem });
            contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(contextMenuStrip1, "contextMenuStrip1");
            contextMenuStrip1.Opening += contextMenuStrip1_Opening;
            // 
            // editPersonToolStripMenuItem
            // 
            editPersonToolStripMenuItem.Name = "editPersonToolStripMenuItem";
            resources.ApplyResources(editPersonToolStripMenuItem, "editPersonToolStripMenuItem");
            editPersonToolStripMenuItem.Click += editPersonToolStripMenuItem_Click;
            // 
            // goToPersonToolStripMenuItem
            // 
            goToPersonToolStripMenuItem.Name = "goToPersonToolStripMenuItem";
            resources.ApplyResources(goToPersonToolStripMenuItem, "goToPersonToolStripMenuItem");
            goToPersonToolStripMenuItem.Click += goToPersonToolStripMenuItem_Click;
            // 
            // imageList
            // 
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            resources.ApplyResources(imageList, "imageList");
            imageList.TransparentColor = Color.White;
            // 
            // panelIndex
            // 
            panelIndex.BackColor = Color.FromArgb(242, 245, 249);
            panelIndex.BorderColor = Color.FromArgb(158, 178, 201);
            panelIndex.BorderRoundedBottom = false;
            panelIndex.BorderRoundedTop = true;
            panelIndex.BorderStyle = BorderStyle.FixedSingle;
            panelIndex.CaptionFont = null;
            panelIndex.CaptionForeColor = Color.FromArgb(32, 64, 96);
            panelIndex.CaptionGradientBegin = Color.FromArgb(158, 178, 201);
            panelIndex.CaptionGradientEnd = Color.FromArgb(96, 116, 160);
            panelIndex.CaptionGradientPaint = false;
            panelIndex.CaptionHeight = 27;
            resources.ApplyResources(panelIndex, "panelIndex");
            panelIndex.CaptionTextWidth = -1;
            panelIndex.CaptionVisible = true;
            panelIndex.Controls.Add(btnFindPrev);
            panelIndex.Controls.Add(btnFindNext);
            panelIndex.Controls.Add(cbxSort);
            panelIndex.Controls.Add(btnStack);
            panelIndex.Controls.Add(txtFind);
            panelIndex.Controls.Add(label2);
            panelIndex.Controls.Add(label1);
            panelIndex.FixResize = false;
            panelIndex.Name = "panelIndex";
            panelIndex.PanelGradientPaint = false;
            // 
            // btnFindPrev
            // 
            resources.ApplyResources(btnFindPrev, "btnFindPrev");
            btnFindPrev.FlatAppearance.BorderColor = Color.FromArgb(127, 157, 185);
            btnFindPrev.Name = "btnFindPrev";
            btnFindPrev.UseVisualStyleBackColor = true;
            btnFindPrev.Click += btnFindPrev_Click;
            // 
            // btnFindNext
            // 
            resources.ApplyResources(btnFindNext, "btnFindNext");
            btnFindNext.FlatAppearance.BorderColor = Color.FromArgb(127, 157, 185);
            btnFindNext.Name = "btnFindNext";
            btnFindNext.UseVisualStyleBackColor = true;
            btnFindNext.Click += btnFindNext_Click;
            // 
            // cbxSort
            // 
            resources.ApplyResources(cbxSort, "cbxSort");
            cbxSort.DropDownStyle = ComboBoxStyle.DropDownList;
            cbxSort.FormattingEnabled = true;
            cbxSort.Items.AddRange(new object[]
            {
                resources.GetString("cbxSort.Items"),
                resources.GetString("cbxSort.Items1"),
                resources.GetString("cbxSort.Items2"),
                resources.GetString("cbxSort.Items3"),
                resources.GetString("cbxSort.Items4")
            });
            cbxSort.Name = "cbxSort";
            cbxSort.SelectionChangeCommitted += cbxSort_SelectionChangeCommitted;
            cbxSort.MouseWheel += (o, arg) => ((HandledMouseEventArgs)arg).Handled = true;
            // 
            // btnStack
            // 
            resources.ApplyResources(btnStack, "btnStack");
            btnStack.Name = "btnStack";
            // 
            // txtFind
            // 
            resources.ApplyResources(txtFind, "txtFind");
            txtFind.Name = "txtFind";
            txtFind.KeyDown += txtFind_KeyDown;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // pictureBox1
            // 
            pictureBox1.BackColor = Color.White;
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;
            // 
            // colColor
            // 
            resources.ApplyResources(colColor, "colColor");
            // 
            // MediaCollectionListView
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            Controls.Add(pictureBox1);
            Controls.Add(lstMedia);
            Controls.Add(panelIndex);
            Name = "MediaCollectionListView";
            resources.ApplyResources(this, "$this");
            Load += MediaCollectionListView_Load;
            ((ISupportInitialize)pictLoading).EndInit();
            contextMenuStrip1.ResumeLayout(false);
            panelIndex.ResumeLayout(false);
            panelIndex.PerformLayout();
            ((ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
        }
    }
}
