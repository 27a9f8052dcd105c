/*
 * Holds the family tree's objects in memory: people, relationships, facts, master sources,
 * citations, notes and media, with an ID-keyed list for each kind. Each object that media can be
 * linked to derives from DbContainer. DbContainer creates one MediaManager per object when it is
 * first needed, passing the shared DataManager and the object itself. A media records the
 * containers it is linked to. IsLinkedTo checks that list, treating a fact as a child of its owner
 * and a citation as a child of its master source. Display text comes from ToString overloads that
 * leave out empty parts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TaldaTor.Shared;
using TaldaTor.Shared.CustomDataProviders;
using TaldaTor.Shared.Data.Interfaces;
using TaldaTor.Shared.Interfaces;
using TaldaTor.Shared.SystemDataInfo;

namespace FTM.Data
{
    #region Lists
    /// <summary>
    /// The objects of one kind in file order, looked up by ID.
    /// </summary>
    internal class EntityList<T> : IEntityList<T> where T : class
    {
        /// <summary>
        /// items keeps the order in which objects were added, for GetAll; byId is only for lookup
        /// by ID.
        /// </summary>
        private readonly List<T> items = new List<T>();
        private readonly Dictionary<int, T> byId = new Dictionary<int, T>();

        public int Count
        {
            get { return this.items.Count; }
        }

        public void Add(int id, T item)
        {
            this.items.Add(item);
            // The indexer overwrites on a duplicate ID. Both objects stay in items, so Count and
            // GetAll include both, while Get returns the later one.
            this.byId[id] = item;
        }

        public T Get(int id)
        {
            T item;
            // An unknown ID returns null instead of throwing.
            return this.byId.TryGetValue(id, out item) ? item : null;
        }

        public IEnumerable<T> GetAll()
        {
            // Callers receive the internal list itself, so later Add calls show up in it.
            return this.items;
        }
    }
    #endregion

    #region Entities
    /// <summary>
    /// Base of the objects media can be linked to: one media manager per object.
    /// </summary>
    internal abstract class DbContainer : IMediaContainer
    {
        /// <summary>
        /// Stays null until Media is first read.
        /// </summary>
        private MediaManager media;

        protected DbContainer(DataManager db, int id)
        {
            this.Db = db;
            this.Id = id;
        }

        internal DataManager Db { get; }

        internal int Id { get; }

        public IMediaManager Media
        {
            // The manager gets this object as its owner, so its queries keep only media linked to
            // this object or to its facts or citations.
            get { return this.media ?? (this.media = new MediaManager(this.Db, this)); }
        }
    }

    internal sealed class DbPerson : DbContainer, IPerson
    {
        internal readonly List<IFact> FactList = new List<IFact>();

        public DbPerson(DataManager db, int id, string givenName, string familyName, Sex sex) : base(db, id)
        {
            this.Name = new PersonName(givenName, familyName);
            this.Sex = sex;
        }

        public int ID
        {
            get { return this.Id; }
        }

        public PersonName Name { get; }

        public Sex Sex { get; }

        /// <summary>The person's colour codes; empty when none.</summary>
        public List<Color> Colors { get; } = new List<Color>();

        public IEnumerable<IFact> Facts
        {
            get { return this.FactList; }
        }

        public string ToString(PersonFormatSpecifier format)
        {
            // LastFirst applies only when there is a family name. Otherwise the person falls back
            // to the "Given Family" form.
            if (format == PersonFormatSpecifier.LastFirst && this.Name.FamilyName.Length > 0)
            {
                // With family "Smith" and no given name, the text "Smith, " is trimmed to "Smith".
                return (this.Name.FamilyName + ", " + this.Name.GivenName).TrimEnd(' ', ',');
            }

            return this.Name.ToString();
        }

        public override string ToString()
        {
            return this.Name.ToString();
        }
    }

    internal sealed class DbRelationship : DbContainer, IRelationship
    {
        internal readonly List<IFact> FactList = new List<IFact>();

        public DbRelationship(DataManager db, int id, IPerson primary, IPerson secondary) : base(db, id)
        {
            this.Primary = primary;
            this.Secondary = secondary;
        }

        /// <summary>
        /// Each read wraps the int in a new value; the ID structs compare by value, so this does
        /// not affect equality.
        /// </summary>
        public RelationshipID ID
        {
            get { return new RelationshipID(this.Id); }
        }

        public IPerson Primary { get; }

        public IPerson Secondary { get; }

        public IList<IPerson> Children { get; } = new List<IPerson>();

        public IEnumerable<IFact> Facts
        {
            get { return this.FactList; }
        }

        public override string ToString()
        {
            // Missing partners are skipped: only "Ann Lee" gives "Ann Lee", and both partners give
            // "Ann Lee & Bo Lee".
            return string.Join(" & ", new[] { this.Primary, this.Secondary }.Where(p => p != null).Select(p => p.ToString()));
        }
    }

    internal sealed class DbFact : DbContainer, IFact
    {
        public DbFact(DataManager db, int id, string type, string date, string place, IFactContainer owner) : base(db, id)
        {
            // Null strings become empty so the Length checks in ToString cannot throw.
            this.Type = type ?? string.Empty;
            this.Date = date ?? string.Empty;
            this.Place = place ?? string.Empty;
            this.Owner = owner;
        }

        public FactID ID
        {
            get { return new FactID(this.Id); }
        }

        public string Type { get; }

        public string Date { get; }

        public string Place { get; }

        public IFactContainer Owner { get; }

        /// <summary>
        /// "lf" gives the location; any other format the same as ToString().
        /// </summary>
        public string ToString(string format)
        {
            // Any format other than exactly "lf", including null, falls through to "date, place".
            return format == "lf" ? this.Place : this.ToString();
        }

        public override string ToString()
        {
            // Date "1900" with no place gives "1900", and both empty gives an empty string.
            return string.Join(", ", new[] { this.Date, this.Place }.Where(s => s.Length > 0));
        }
    }

    internal sealed class DbMasterSource : DbContainer, IMasterSource
    {
        internal readonly List<ICitation> CitationList = new List<ICitation>();

        public DbMasterSource(DataManager db, int id, string title) : base(db, id)
        {
            this.Title = title ?? string.Empty;
        }

        public SourceID ID
        {
            get { return new SourceID(this.Id); }
        }

        public string Title { get; }

        public IEnumerable<ICitation> Citations
        {
            get { return this.CitationList; }
        }

        public override string ToString()
        {
            return this.Title;
        }
    }

    internal sealed class DbCitation : DbContainer, ICitation
    {
        public DbCitation(DataManager db, int id, IMasterSource masterSource, string detail, string pid) : base(db, id)
        {
            this.MasterSource = masterSource;
            this.Detail = detail ?? string.Empty;
            // A null or empty pid produces a RecordPID whose IsValid is false.
            this.PID = new RecordPID(pid);
        }

        public SourceID ID
        {
            get { return new SourceID(this.Id); }
        }

        public IMasterSource MasterSource { get; }

        public string Detail { get; }

        public RecordPID PID { get; }

        /// <summary>
        /// Any format gives "title, detail"; with IncludeMediaRefsMask set in the provider the
        /// count of linked media follows.
        /// </summary>
        public string ToString(string format, IFormatProvider provider)
        {
            string text = this.ToString();
            // The format argument is not used. A null provider, or one that returns no
            // RtfFormatInfo, leaves the plain text.
            var info = provider?.GetFormat(typeof(RtfFormatInfo)) as RtfFormatInfo;
            // Media.Count runs the manager's whole selection over the tree's media, and it is read
            // twice when the suffix is added.
            if (info != null && (info.Options & RtfFormatInfo.FormatOptions.IncludeMediaRefsMask) != 0 && this.Media.Count > 0)
            {
                text += string.Format(" [{0} media]", this.Media.Count);
            }

            return text;
        }

        public override string ToString()
        {
            // Title "Census" with detail "p. 4" gives "Census, p. 4"; with no detail, the text is
            // just "Census".
            return this.Detail.Length > 0 ? this.MasterSource.Title + ", " + this.Detail : this.MasterSource.Title;
        }
    }

    internal sealed class DbNote : INote
    {
        public DbNote(int id, NoteType type, string text)
        {
            this.ID = id;
            this.Type = type;
            this.Text = text;
        }

        public int ID { get; }

        public NoteType Type { get; }

        /// <summary>
        /// Settable here, although INote only exposes a getter.
        /// </summary>
        public string Text { get; set; }
    }

    /// <summary>
    /// A media of the tree. One instance per record, so the displayed item is the managed one.
    /// </summary>
    internal sealed class DbMedia : IMedia
    {
        /// <summary>
        /// The objects the media is linked to: DbPerson, DbRelationship, DbFact, DbCitation or
        /// DbMasterSource.
        /// </summary>
        internal readonly List<DbContainer> Links = new List<DbContainer>();

        public DbMedia(DataManager db, int id, string filename)
        {
            this.Db = db;
            this.ID = new MediaID(id);
            this.Filename = filename;
            // Starts as valid; the internal setter lets the data layer mark the media as deleted,
            // after which sorted lists drop it.
            this.IsValid = true;
        }

        internal DataManager Db { get; }

        public MediaID ID { get; }

        public string Filename { get; internal set; }

        public string Caption { get; set; } = string.Empty;

        public string Date { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public IList<string> Categories { get; } = new List<string>();

        public bool IsPrivate { get; set; }

        public long? WatermarkId { get; set; }

        public bool IsValid { get; internal set; }

        /// <summary>
        /// Each media owns its own NoteCollection, whose Items list is filled from inside the
        /// assembly.
        /// </summary>
        public NoteCollection Notes { get; } = new NoteCollection();

        /// <summary>
        /// True when the media is linked to the container, or with children also to one of its
        /// facts (person, relationship) or citations (master source).
        /// </summary>
        internal bool IsLinkedTo(DbContainer container, bool children)
        {
            // && binds tighter than ||, so a link matches by identity, or by being the container's
            // child only when children is true.
            return this.Links.Any(l => l == container || children && IsChildOf(l, container));
        }

        internal static bool IsChildOf(DbContainer item, DbContainer container)
        {
            // Covers one level only: a fact's owner, or a citation's master source. A media linked
            // to a person's birth fact is therefore a child of that person.
            return item is DbFact fact && fact.Owner == container
                || item is DbCitation citation && citation.MasterSource == container;
        }

        /// <summary>
        /// The caption on one line, or the file name when there is no caption.
        /// </summary>
        public override string ToString()
        {
            // A blank or whitespace caption falls back to the file name without its directory, and
            // a null file name gives an empty string.
            string text = string.IsNullOrWhiteSpace(this.Caption) ? System.IO.Path.GetFileName(this.Filename ?? string.Empty) : this.Caption;
            // "\r\n" is replaced before the single characters so that a Windows line break becomes
            // one space, not two.
            return text.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
        }
    }
    #endregion
}
