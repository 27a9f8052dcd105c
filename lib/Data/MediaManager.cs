using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FTM.Data.Sort;
using TaldaTor.Shared;
using TaldaTor.Shared.Data;
using TaldaTor.Shared.Interfaces;
using TaldaTor.Shared.Utils;

namespace FTM.Data
{
    /// <summary>
    /// The media of one container: of the whole tree, or of a person, relationship, fact,
    /// citation or master source. A person's or relationship's media include those linked to
    /// its facts, a master source's those linked to its citations. Sorted lists are built on
    /// a pool thread.
    /// </summary>
    public class MediaManager : IFtmMediaManager
    {
        #region Fields
        private readonly DataManager db;
        /// <summary>
        /// Null for the whole tree.
        /// </summary>
        private readonly DbContainer owner;
        #endregion

        internal MediaManager(DataManager db, DbContainer owner)
        {
            this.db = db;
            this.owner = owner;
        }

        #region IMediaManager
        public int Count
        {
            get { return this.Select(m => true, true).Count; }
        }

        public bool HasItems
        {
            get { return this.Count > 0; }
        }

        public IMedia Get(MediaID id)
        {
            DbMedia media = this.db.FindMedia(id);
            return media != null && (this.owner == null || media.IsLinkedTo(this.owner, true)) ? media : null;
        }

        public IEnumerable<IMedia> GetAll()
        {
            return this.Select(m => true, true);
        }

        public IEnumerable<IMedia> FindAll(Predicate<IMedia> match)
        {
            return this.Select(m => match(m), true);
        }

        public Task<IFtmMediaSortedList> GetSortedAssociatedMedia(MediaFileFilter filter, bool sortByCaption, bool includeChildren)
        {
            return this.Sorted(m => true, filter, sortByCaption, includeChildren);
        }

        public Task<IMediaLinksSortedByOwnerList> GetReferencesSortedByOwnerTitle(int mediaId, string sortCriteria, CancellationToken cancellationToken)
        {
            return Task.Run(() => this.GetReferences(mediaId, cancellationToken), cancellationToken);
        }
        #endregion

        #region IFtmMediaManager
        public Task<IFtmMediaSortedList> GetSortedPhotosMedia(MediaFileFilter filter)
        {
            return this.Sorted(m => MediaFileTypes.IsImage(m.Filename), filter);
        }

        public Task<IFtmMediaSortedList> GetSortedStoriesMedia(MediaFileFilter filter)
        {
            return this.Sorted(m => MediaFileTypes.IsStory(m.Filename), filter);
        }

        public Task<IFtmMediaSortedList> GetSortedAssociatedMediaFilteredByCategory(string category, MediaFileFilter filter)
        {
            Predicate<IMedia> match = this.db.FilterMedia_ByCategory(category);
            return this.Sorted(m => match(m), filter);
        }

        public Task<IFtmMediaSortedList> GetSortedUncategorizedMedia(MediaFileFilter filter)
        {
            return this.Sorted(m => m.Categories.Count == 0, filter);
        }

        public Task<IFtmMediaSortedList> GetSortedUnlinkedMasterSourceMedia(MediaFileFilter filter)
        {
            return this.Sorted(m => !m.Links.Any(l => l is DbMasterSource || l is DbCitation), filter);
        }

        public Task<IFtmMediaSortedList> GetSortedUnlinkedPersonMedia(MediaFileFilter filter)
        {
            return this.Sorted(m => !m.Links.Any(l => l is DbPerson || l is DbFact fact && fact.Owner is DbPerson), filter);
        }
        #endregion

        #region Helpers
        private List<IMedia> Select(Func<DbMedia, bool> match, bool includeChildren)
        {
            return this.db.SelectMedia(m => (this.owner == null || m.IsLinkedTo(this.owner, includeChildren)) && match(m));
        }

        private Task<IFtmMediaSortedList> Sorted(Func<DbMedia, bool> match, MediaFileFilter filter, bool sortByCaption = true, bool includeChildren = true)
        {
            Func<IEnumerable<IMedia>> query = () => this.Select(m => match(m) && FtmMediaSortedList.Matches(m, filter), includeChildren);
            return Task.Run(() => (IFtmMediaSortedList)new FtmMediaSortedList(query, id => this.Get(new MediaID(id)), sortByCaption));
        }

        private IMediaLinksSortedByOwnerList GetReferences(int mediaId, CancellationToken cancellationToken)
        {
            DbContainer[] links;
            lock (this.db.Sync)
            {
                links = this.db.FindMedia(new MediaID(mediaId))?.Links.ToArray() ?? new DbContainer[0];
            }

            var rows = new List<MediaLinkData>();
            foreach (DbContainer link in links)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // A link to a fact is shown as a row of the fact's owner carrying the fact ID.
                var fact = link as DbFact;
                object linkOwner = fact != null ? fact.Owner : (object)link;
                int factId = fact?.Id ?? 0;
                switch (linkOwner)
                {
                    case DbPerson person:
                        rows.Add(new MediaLinkData(typeof(IPerson), person.Id, factId, mediaId, person.ToString(), person.Sex, link));
                        break;
                    case DbRelationship relationship:
                        rows.Add(new MediaLinkData(typeof(IRelationship), relationship.Id, factId, mediaId, relationship.ToString(), Sex.Unknown, link));
                        break;
                    case DbCitation citation:
                        rows.Add(new MediaLinkData(typeof(ICitation), citation.Id, 0, mediaId, citation.ToString(), Sex.Unknown, link));
                        break;
                    case DbMasterSource masterSource:
                        rows.Add(new MediaLinkData(typeof(IMasterSource), masterSource.Id, 0, mediaId, masterSource.Title, Sex.Unknown, link));
                        break;
                }
            }

            return new MediaLinksSortedByOwnerList(rows.OrderBy(r => r.Title, StringComparer.CurrentCultureIgnoreCase).ToList());
        }
        #endregion
    }
}

namespace FTM.Data.Sort
{
    #region Managers
    /// <summary>
    /// Kind of media file a query keeps.
    /// </summary>
    public enum MediaFileFilter
    {
        All = 0,
        Photos,
        Stories
    }

    /// <summary>
    /// The tree-wide media queries.
    /// </summary>
    public interface IFtmMediaManager : IMediaManager
    {
        Task<IFtmMediaSortedList> GetSortedPhotosMedia(MediaFileFilter filter);

        Task<IFtmMediaSortedList> GetSortedStoriesMedia(MediaFileFilter filter);

        /// <summary>
        /// GlobalStrings.CategoryAll gives every media.
        /// </summary>
        Task<IFtmMediaSortedList> GetSortedAssociatedMediaFilteredByCategory(string category, MediaFileFilter filter);

        Task<IFtmMediaSortedList> GetSortedUncategorizedMedia(MediaFileFilter filter);

        Task<IFtmMediaSortedList> GetSortedUnlinkedMasterSourceMedia(MediaFileFilter filter);

        Task<IFtmMediaSortedList> GetSortedUnlinkedPersonMedia(MediaFileFilter filter);
    }
    #endregion

    #region Media lists
    /// <summary>
    /// A sorted list of media, shared by reference count: it comes with one reference, AddRef
    /// adds one, Dispose drops one, and at 0 the list is emptied for good.
    /// </summary>
    public interface IFtmMediaSortedList : IDisposable
    {
        int Count { get; }

        /// <summary>
        /// The media at the index, or null out of range.
        /// </summary>
        IMedia this[int index] { get; }

        /// <summary>
        /// Index of the media with that ID, or -1.
        /// </summary>
        int IndexOf(int mediaId);

        bool Contains(int mediaId);

        /// <summary>
        /// True when at least one item is an image file.
        /// </summary>
        bool HasImages { get; }

        /// <summary>
        /// A copy of the IDs in list order.
        /// </summary>
        List<int> GetFilteredIds();

        /// <summary>
        /// Makes the list hold the media with these IDs, sorted.
        /// </summary>
        Task SetFilteredIds(List<int> ids);

        /// <summary>
        /// Runs the list's query again.
        /// </summary>
        Task Update();

        void AddRef();
    }

    /// <summary>
    /// A sorted list filled by a query that Update runs again.
    /// </summary>
    public class FtmMediaSortedList : IFtmMediaSortedList
    {
        private static readonly IList<IMedia> empty = new IMedia[0];
        private readonly Func<IEnumerable<IMedia>> query;
        private readonly Func<int, IMedia> resolve;
        private readonly bool sortByCaption;
        private int references = 1;
        private volatile IList<IMedia> items;
        // The last change asked for; each change runs after it.
        private Task last = Task.CompletedTask;

        /// <param name="query">Gives the media of the list.</param>
        /// <param name="resolve">Finds a media by ID for SetFilteredIds.</param>
        /// <param name="sortByCaption">False keeps the query's order.</param>
        public FtmMediaSortedList(Func<IEnumerable<IMedia>> query, Func<int, IMedia> resolve, bool sortByCaption)
        {
            this.query = query;
            this.resolve = resolve;
            this.sortByCaption = sortByCaption;
            this.items = this.Arrange(query());
        }

        #region IFtmMediaSortedList
        public int Count
        {
            get { return this.items.Count; }
        }

        public IMedia this[int index]
        {
            get
            {
                IList<IMedia> list = this.items;
                return index >= 0 && index < list.Count ? list[index] : null;
            }
        }

        public int IndexOf(int mediaId)
        {
            IList<IMedia> list = this.items;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].ID == mediaId)
                {
                    return i;
                }
            }

            return -1;
        }

        public bool Contains(int mediaId)
        {
            return this.IndexOf(mediaId) >= 0;
        }

        public bool HasImages
        {
            get { return this.items.Any(m => MediaFileTypes.IsImage(m.Filename)); }
        }

        public List<int> GetFilteredIds()
        {
            return this.items.Select(m => (int)m.ID).ToList();
        }

        public Task SetFilteredIds(List<int> ids)
        {
            return this.Queue(() => ids.Distinct().Select(this.resolve).Where(m => m != null));
        }

        public Task Update()
        {
            return this.Queue(this.query);
        }

        public void AddRef()
        {
            Interlocked.Increment(ref this.references);
        }

        public void Dispose()
        {
            if (Interlocked.Decrement(ref this.references) == 0)
            {
                this.items = empty;
            }
        }
        #endregion

        /// <summary>
        /// True when the media's file is of the filter's kind.
        /// </summary>
        internal static bool Matches(IMedia media, MediaFileFilter filter)
        {
            switch (filter)
            {
                case MediaFileFilter.Photos: return MediaFileTypes.IsImage(media.Filename);
                case MediaFileFilter.Stories: return MediaFileTypes.IsStory(media.Filename);
                default: return true;
            }
        }

        /// <summary>
        /// Runs the change on a pool thread after those asked for before it, so that when several
        /// owners change one list at once the last call's media stay, whichever query is slower.
        /// </summary>
        private Task Queue(Func<IEnumerable<IMedia>> media)
        {
            lock (this.query)
            {
                return this.last = this.last.ContinueWith(t => this.Set(media()), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
            }
        }

        private void Set(IEnumerable<IMedia> media)
        {
            IList<IMedia> list = this.Arrange(media);
            // A freed list stays empty.
            if (Volatile.Read(ref this.references) > 0)
            {
                this.items = list;
            }
        }

        private IList<IMedia> Arrange(IEnumerable<IMedia> media)
        {
            media = media.Where(m => m.IsValid);
            if (this.sortByCaption)
            {
                media = media.OrderBy(m => m.ToString(), StringComparer.CurrentCultureIgnoreCase).ThenBy(m => (int)m.ID);
            }

            return media.ToList();
        }
    }

    /// <summary>
    /// The media a caller picked, in the given order.
    /// </summary>
    public class MediaList : List<IMedia>
    {
        /// <param name="items">May be null.</param>
        public MediaList(IList<IMedia> items) : base(items ?? new IMedia[0])
        {
        }
    }

    /// <summary>
    /// A sorted-list view of a fixed set of media; Update drops deleted ones.
    /// </summary>
    public class FtmMediaSortedFromList : FtmMediaSortedList
    {
        public FtmMediaSortedFromList(MediaList list)
            : base(() => list.ToList(), id => list.FirstOrDefault(m => m.ID == id), false)
        {
        }
    }
    #endregion

    #region Media links
    /// <summary>
    /// The owners linked to one media, one row per link, sorted by title. Reference counted
    /// like IFtmMediaSortedList.
    /// </summary>
    public interface IMediaLinksSortedByOwnerList : IDisposable
    {
        int Count { get; }

        /// <summary>
        /// Null out of range.
        /// </summary>
        MediaLinkData? GetDataByIndex(int index);

        int FindFirstPersonIndex(int personId);

        int FindFirstFactIndex(int factId);

        int FindFirstCitationIndex(int citationId);

        void AddRef();
    }

    internal class MediaLinksSortedByOwnerList : IMediaLinksSortedByOwnerList
    {
        private volatile List<MediaLinkData> rows;
        private int references = 1;

        public MediaLinksSortedByOwnerList(List<MediaLinkData> rows)
        {
            this.rows = rows;
        }

        public int Count
        {
            get { return this.rows.Count; }
        }

        public MediaLinkData? GetDataByIndex(int index)
        {
            List<MediaLinkData> list = this.rows;
            return index >= 0 && index < list.Count ? list[index] : (MediaLinkData?)null;
        }

        public int FindFirstPersonIndex(int personId)
        {
            return this.rows.FindIndex(r => r.OwnerType == typeof(IPerson) && r.OwnerId == personId);
        }

        public int FindFirstFactIndex(int factId)
        {
            return this.rows.FindIndex(r => r.FactId > 0 && r.FactId == factId);
        }

        public int FindFirstCitationIndex(int citationId)
        {
            return this.rows.FindIndex(r => r.OwnerType == typeof(ICitation) && r.OwnerId == citationId);
        }

        public void AddRef()
        {
            Interlocked.Increment(ref this.references);
        }

        public void Dispose()
        {
            if (Interlocked.Decrement(ref this.references) == 0)
            {
                this.rows = new List<MediaLinkData>();
            }
        }
    }
    #endregion

    #region Lists of the collection's list view
    /// <summary>
    /// Master sources sorted by title, searched by text in the title (case ignored).
    /// </summary>
    public class SortedMasterSourceList
    {
        private readonly List<IMasterSource> items;

        public SortedMasterSourceList(IEnumerable<IMasterSource> sources)
        {
            this.items = sources.OrderBy(s => s.Title, StringComparer.CurrentCultureIgnoreCase).ToList();
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        public IMasterSource this[int index]
        {
            get { return this.items[index]; }
        }

        public int FindFirstIndex(string text)
        {
            return this.FindNextIndex(text, 0);
        }

        /// <summary>
        /// The last match at or before start, or -1.
        /// </summary>
        public int FindPrevIndex(string text, int start)
        {
            return Search.Backward(this.items, start, s => Search.Contains(s.Title, text));
        }

        /// <summary>
        /// The first match at or after start, or -1.
        /// </summary>
        public int FindNextIndex(string text, int start)
        {
            return Search.Forward(this.items, start, s => Search.Contains(s.Title, text));
        }
    }

    /// <summary>
    /// People in a given order, searched by the start of the full name or of any name part.
    /// </summary>
    public class SortedPersonList
    {
        private readonly List<IPerson> items;

        public SortedPersonList(IEnumerable<IPerson> people)
        {
            this.items = people.ToList();
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        public IPerson this[int index]
        {
            get { return this.items[index]; }
        }

        public int FindFirstIndexAmongName(string text, bool ignoreCase)
        {
            return this.FindNextIndexAmongName(text, 0, ignoreCase);
        }

        public int FindPrevIndexAmongName(string text, int start, bool ignoreCase)
        {
            return Search.Backward(this.items, start, p => NameStartsWith(p, text, ignoreCase));
        }

        public int FindNextIndexAmongName(string text, int start, bool ignoreCase)
        {
            return Search.Forward(this.items, start, p => NameStartsWith(p, text, ignoreCase));
        }

        private static bool NameStartsWith(IPerson person, string text, bool ignoreCase)
        {
            var comparison = ignoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture;
            string name = person.Name.ToString();
            return !string.IsNullOrEmpty(text)
                && (name.StartsWith(text, comparison) || name.Split(' ').Any(part => part.StartsWith(text, comparison)));
        }
    }

    internal static class Search
    {
        public static int Forward<T>(IList<T> items, int start, Func<T, bool> match)
        {
            for (int i = Math.Max(start, 0); i < items.Count; i++)
            {
                if (match(items[i]))
                {
                    return i;
                }
            }

            return -1;
        }

        public static int Backward<T>(IList<T> items, int start, Func<T, bool> match)
        {
            for (int i = Math.Min(start, items.Count - 1); i >= 0; i--)
            {
                if (match(items[i]))
                {
                    return i;
                }
            }

            return -1;
        }

        public static bool Contains(string value, string text)
        {
            return !string.IsNullOrEmpty(text) && value.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
    #endregion
}
