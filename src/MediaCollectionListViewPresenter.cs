using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.Sort;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.Interfaces;
using TaldaTor.Shared.SystemDataInfo;

namespace FTM.UI.MediaModule
{
    /// <summary>
    /// Presenter for the collection's left pane. It loads the lists the view shows (all media,
    /// categories, master sources, people, immediate family, history) and turns a row selection
    /// into the "MediaFilter*Selected" event that ModuleController loads the media for.
    /// </summary>
    public class MediaCollectionListViewPresenter : Presenter<IMediaCollectionListView>
    {
        private string _currentCategory;
        private IPerson _currentPerson;

        #region Service Dependencies
        [ServiceDependency]
        public IDataService DataService { get; set; }
        #endregion

        #region Event Publications
        [EventPublication("MediaFilterSelected", PublicationScope.Global)]
        public event EventHandler<EventArgs<string>> MediaFilterSelected;

        [EventPublication("MediaFilterCategorySelected", PublicationScope.Global)]
        public event EventHandler<EventArgs<string>> MediaFilterCategorySelected;

        [EventPublication("MediaFilterMasterSourceSelected", PublicationScope.Global)]
        public event EventHandler<EventArgs<IMasterSource>> MediaFilterMasterSourceSelected;

        [EventPublication("MediaFilterPersonSelected", PublicationScope.Global)]
        public event EventHandler<EventArgs<IPerson>> MediaFilterPersonSelected;

        [EventPublication("MediaFilterHistorySelected", PublicationScope.Global)]
        public event EventHandler<EventArgs<IMedia>> MediaFilterHistorySelected;

        [EventPublication(EventTopicNames.MediaSelected, PublicationScope.Global)]
        public event EventHandler<MediaEventArgs> MediaSelected;

        [EventPublication("PersonSelected", PublicationScope.Global)]
        public event EventHandler<EventArgs<Tuple<IPerson, bool>>> PersonSelected;
        #endregion

        #region Lists
        /// <summary>
        /// The all-media entries, sorted: the view finds rows by a binary search on the text.
        /// </summary>
        public IList<string> AllList { get; private set; } = new List<string>();

        /// <summary>
        /// The tree's categories, sorted; the view adds the uncategorized row after them.
        /// </summary>
        public IList<string> CategoryList { get; private set; } = new List<string>();

        public SortedMasterSourceList MasterSourceList { get; private set; }

        public SortedPersonList PersonList { get; private set; }

        /// <summary>
        /// The current person's immediate family, sorted by the shown name for the binary search.
        /// </summary>
        public IList<IPerson> FamilyList { get; private set; } = new List<IPerson>();

        /// <summary>
        /// The media selected in this session, the latest first.
        /// </summary>
        public List<IMedia> historyItems { get; } = new List<IMedia>();

        /// <summary>
        /// Rows built by the view, by row index; cleared whenever the list is reloaded.
        /// </summary>
        public Dictionary<int, ListViewItem> CachedMasterSourceItems { get; } = new Dictionary<int, ListViewItem>();

        public Dictionary<int, ListViewItem> CachedPersonItems { get; } = new Dictionary<int, ListViewItem>();

        public Dictionary<int, ListViewItem> CachedFamilyItems { get; } = new Dictionary<int, ListViewItem>();
        #endregion

        #region State
        /// <summary>
        /// True while the history stack is shown; the history then keeps its order.
        /// </summary>
        public bool HistorySelected { get; set; }

        /// <summary>
        /// Row of the last selected category; the uncategorized row follows the categories.
        /// </summary>
        public int CurrentCategory
        {
            get
            {
                if (this._currentCategory == GlobalStrings.MediaListUncategorized)
                    return this.CategoryList.Count;
                int index = this._currentCategory == null ? -1 : this.CategoryList.IndexOf(this._currentCategory);
                return Math.Max(index, 0);
            }
        }

        private DataManager Data
        {
            get { return this.DataService as DataManager; }
        }
        #endregion

        #region Loading
        public int GetMediaAll(bool forced)
        {
            this.AllList = new[] { GlobalStrings.CategoryAll, GlobalStrings.Photos, GlobalStrings.Stories }
                .OrderBy(s => s.ToUpper(), StringComparer.CurrentCulture).ToList();
            return this.AllList.Count;
        }

        public int GetMediaCategory()
        {
            this.CategoryList = this.Data?.Categories ?? new List<string>();
            return this.CategoryList.Count;
        }

        public bool IsCategoryUsed(string categoryPath)
        {
            return this.Data?.IsCategoryUsed(categoryPath) ?? false;
        }

        public async Task<int> GetMasterSource(bool forced)
        {
            if (forced || this.MasterSourceList == null)
            {
                var data = this.Data;
                var list = data == null ? new SortedMasterSourceList(new IMasterSource[0]) : await Task.Run(() => data.GetSortedMasterSources());
                this.MasterSourceList = list;
                this.CachedMasterSourceItems.Clear();
            }
            return this.MasterSourceList.Count;
        }

        public async Task<int> GetMediaLinkedPerson(bool forced)
        {
            if (forced || this.PersonList == null)
            {
                var data = this.Data;
                var list = data == null ? new SortedPersonList(new IPerson[0]) : await Task.Run(() => data.GetSortedPeople(false));
                this.PersonList = list;
                this.CachedPersonItems.Clear();
            }
            return this.PersonList.Count;
        }

        /// <summary>
        /// The colour column shows when any person of the tree has colour codes.
        /// </summary>
        public bool GetShowColorCodingColumn()
        {
            var data = this.Data;
            return data != null && data.People.GetAll().Any(p => data.GetPersonColors(p.ID).Any());
        }

        public Task<IEnumerable<Color>> GetColorsForPersonAsync(int personId)
        {
            return Task.FromResult(this.Data?.GetPersonColors(personId) ?? Enumerable.Empty<Color>());
        }

        /// <summary>
        /// The family of the person last selected in the program, or of the tree's home person.
        /// </summary>
        public int GetMediaImmediateFamily(bool forced)
        {
            var data = this.Data;
            if (data != null)
            {
                SortedPersonList family = data.GetImmediateFamily(this._currentPerson ?? data.HomePerson);
                var people = new List<IPerson>();
                for (int i = 0; i < family.Count; i++)
                    people.Add(family[i]);
                this.FamilyList = people.OrderBy(p => p.ToString(PersonFormatSpecifier.FirstLast).ToUpper(), StringComparer.CurrentCulture).ToList();
            }
            this.CachedFamilyItems.Clear();
            return this.FamilyList.Count;
        }

        /// <summary>
        /// Starts the history with the current selection.
        /// </summary>
        public void LoadHistoryList()
        {
            var selected = this.WorkItem.RootWorkItem.State["SelectedMedia"] as IList<IMedia>;
            if (selected != null)
                this.AddToHistory(selected);
        }
        #endregion

        #region Tooltips
        public string RetrieveToolTip(MediaID mediaId)
        {
            return this.DataService?.Media.Get(mediaId)?.Filename ?? string.Empty;
        }

        /// <summary>
        /// The name, then the birth and death facts.
        /// </summary>
        public string BuildToolTip(IPerson person)
        {
            var lines = new List<string> { person.ToString(PersonFormatSpecifier.LastFirst) };
            lines.AddRange(person.Facts
                .Where(f => string.Equals(f.Type, "Birth", StringComparison.OrdinalIgnoreCase) || string.Equals(f.Type, "Death", StringComparison.OrdinalIgnoreCase))
                .Select(f => f.Type + ": " + f));
            return string.Join(Environment.NewLine, lines);
        }
        #endregion

        #region Selection
        public void SelectMediaAll(string text)
        {
            this.MediaFilterSelected.Raise(this, new EventArgs<string>(text));
        }

        public void SelectMediaCategory(string category)
        {
            this._currentCategory = category;
            this.MediaFilterCategorySelected.Raise(this, new EventArgs<string>(category));
        }

        public void SelectMasterSource(IMasterSource masterSource)
        {
            this.MediaFilterMasterSourceSelected.Raise(this, new EventArgs<IMasterSource>(masterSource));
        }

        public void SelectMediaLinkedToPerson(IPerson person)
        {
            this.MediaFilterPersonSelected.Raise(this, new EventArgs<IPerson>(person));
        }

        /// <summary>
        /// The media is selected first, so the history filter keeps it selected in the list it loads.
        /// </summary>
        public void SelectMediaInHistoryList(IMedia media)
        {
            if (media != null)
                this.MediaSelected.Raise(this, new MediaEventArgs(MediaCollection.MediaToList(media)));
            this.MediaFilterHistorySelected.Raise(this, new EventArgs<IMedia>(media));
        }
        #endregion

        #region Commands
        public void EditPerson(IPerson person)
        {
            this.PersonSelected.Raise(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(person, false)));
            this.WorkItem.Commands["EditPerson"].Execute();
        }

        public void GotoPerson(IPerson person)
        {
            this.WorkItem.Commands["People_View"].Execute();
            this.PersonSelected.Raise(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(person, false)));
        }
        #endregion

        #region Event Subscriptions
        [EventSubscription(EventTopicNames.MediaCategorySelected, ThreadOption.UserInterface)]
        public void OnMediaCategorySelected(object sender, EventArgs<Tuple<int, int>> args)
        {
            if (args?.Data != null)
                this.View.ChangeCategory(args.Data.Item1, args.Data.Item2);
        }

        [EventSubscription("FocusMediaCollectionListView", ThreadOption.UserInterface)]
        public void OnFocusMediaCollectionListView(object sender, EventArgs args)
        {
            this.View.ReceiveFocus();
        }

        [EventSubscription(EventTopicNames.ProgramSettingsChanged, ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, EventArgs<ProgramSettingsInfoChanged.SettingsChanged> args)
        {
            this.View.PreferencesChanged(args.Data);
        }

        [EventSubscription("PersonSelected", ThreadOption.UserInterface)]
        public void OnPersonSelected(object sender, EventArgs<Tuple<IPerson, bool>> args)
        {
            if (args?.Data?.Item1 != null)
                this._currentPerson = args.Data.Item1;
        }

        [EventSubscription(EventTopicNames.MediaSelected, ThreadOption.UserInterface)]
        public void OnMediaSelected(object sender, MediaEventArgs args)
        {
            // While the history is shown its rows keep their places under the user's pointer.
            if (!this.HistorySelected && args.HasMedia)
                this.AddToHistory(args.Media);
        }

        [EventSubscription(EventTopicNames.MediaAdded, ThreadOption.UserInterface)]
        public void OnMediaAdded(object sender, MediaEventArgs args)
        {
            this.RepaintAfterChange();
        }

        [EventSubscription(EventTopicNames.MediaChanged, ThreadOption.UserInterface)]
        public void OnMediaChanged(object sender, EventArgs<Tuple<MediaEventArgs, bool>> args)
        {
            this.RepaintAfterChange();
        }

        [EventSubscription(EventTopicNames.MediaDeleted, ThreadOption.UserInterface)]
        public void OnMediaDeleted(object sender, MediaEventArgs args)
        {
            int removed = args.HasMedia ? this.historyItems.RemoveAll(h => args.Media.Any(m => m != null && m.ID == h.ID)) : 0;
            if (removed > 0 && this.HistorySelected)
                this.View.RefreshMediaList(0, true);
            else
                this.RepaintAfterChange();
        }
        #endregion

        #region Private methods
        private void AddToHistory(IList<IMedia> media)
        {
            foreach (var item in media.Where(m => m != null).Reverse())
            {
                this.historyItems.RemoveAll(h => h.ID == item.ID);
                this.historyItems.Insert(0, item);
            }
        }

        /// <summary>
        /// Links and categories may have changed, so the cached rows (with their "has media"
        /// icons) are dropped and the visible rows drawn again; the selection stays.
        /// </summary>
        private void RepaintAfterChange()
        {
            this.CachedMasterSourceItems.Clear();
            this.CachedPersonItems.Clear();
            this.CachedFamilyItems.Clear();
            this.View.RepaintMediaList();
        }
        #endregion
    }
}
