using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FTM.Data.Sort;
using TaldaTor.Shared.Data.Interfaces;
using TaldaTor.Shared.SystemDataInfo;

namespace TaldaTor.Shared.Interfaces
{
    #region Data service and containers
    /// <summary>
    /// The open family tree: its people, relationships, facts, sources and media.
    /// </summary>
    public interface IDataService : IMediaContainer
    {
        /// <summary>
        /// True when the tree cannot be changed; every editing control is disabled then.
        /// </summary>
        bool IsReadOnly { get; }

        IEntityList<IPerson> People { get; }

        IEntityList<IRelationship> Relationships { get; }

        IEntityList<IFact> Facts { get; }

        IEntityList<ICitation> Citations { get; }

        IEntityList<IMasterSource> MasterSources { get; }

        /// <summary>
        /// A match for Media.FindAll: media in the category; GlobalStrings.CategoryAll matches
        /// every media, GlobalStrings.MediaListUncategorized the media without a category.
        /// </summary>
        Predicate<IMedia> FilterMedia_ByCategory(string category);
    }

    /// <summary>
    /// An object media can be linked to.
    /// </summary>
    public interface IMediaContainer
    {
        /// <summary>
        /// The media linked to this object (for the data service: every media).
        /// </summary>
        IMediaManager Media { get; }
    }

    /// <summary>
    /// The media of one container.
    /// </summary>
    public interface IMediaManager
    {
        int Count { get; }

        bool HasItems { get; }

        /// <summary>
        /// Returns the managed instance, or null when the container has no such media.
        /// </summary>
        IMedia Get(MediaID id);

        IEnumerable<IMedia> GetAll();

        IEnumerable<IMedia> FindAll(Predicate<IMedia> match);

        /// <summary>
        /// The container's media as a sorted list (one reference, owned by the caller).
        /// </summary>
        /// <param name="filter">Kind of media files to keep.</param>
        /// <param name="sortByCaption">True sorts by caption, false keeps the tree order.</param>
        /// <param name="includeChildren">True also takes media linked to the container's facts (person,
        /// relationship) or citations (master source).</param>
        Task<IFtmMediaSortedList> GetSortedAssociatedMedia(MediaFileFilter filter, bool sortByCaption, bool includeChildren);

        /// <summary>
        /// Every owner that links to the media, one row per link, sorted by owner title.
        /// </summary>
        /// <param name="sortCriteria">Kept for callers; rows are always sorted by title.</param>
        Task<IMediaLinksSortedByOwnerList> GetReferencesSortedByOwnerTitle(int mediaId, string sortCriteria, CancellationToken cancellationToken);
    }

    /// <summary>
    /// An object that belongs to another one whose media manager holds it.
    /// </summary>
    public interface IOwned
    {
        object Owner { get; }
    }
    #endregion

    #region Media and notes
    /// <summary>
    /// A media file of the tree.
    /// </summary>
    public interface IMedia : INoteContainer
    {
        MediaID ID { get; }

        /// <summary>
        /// Full path; the file may be missing.
        /// </summary>
        string Filename { get; }

        string Caption { get; set; }

        /// <summary>
        /// Free text.
        /// </summary>
        string Date { get; set; }

        string Description { get; set; }

        IList<string> Categories { get; }

        bool IsPrivate { get; set; }

        /// <summary>
        /// Null means no watermark.
        /// </summary>
        long? WatermarkId { get; set; }

        /// <summary>
        /// False once the media was deleted from the tree.
        /// </summary>
        bool IsValid { get; }
    }

    /// <summary>
    /// An object that carries notes.
    /// </summary>
    public interface INoteContainer
    {
        NoteCollection Notes { get; }
    }

    /// <summary>
    /// Kind of note; an object has at most one of each.
    /// </summary>
    public enum NoteType
    {
        General = 0
    }

    /// <summary>
    /// A note of a media.
    /// </summary>
    public interface INote
    {
        int ID { get; }

        NoteType Type { get; }

        /// <summary>
        /// RTF or plain text.
        /// </summary>
        string Text { get; }
    }

    /// <summary>
    /// The notes of one object, at most one per type.
    /// </summary>
    public class NoteCollection : IEnumerable<INote>
    {
        internal readonly List<INote> Items = new List<INote>();

        public int Count
        {
            get { return this.Items.Count; }
        }

        /// <summary>
        /// Returns the note of that type, or null.
        /// </summary>
        public INote Find(NoteType type)
        {
            return this.Items.FirstOrDefault(n => n.Type == type);
        }

        public IEnumerator<INote> GetEnumerator()
        {
            return this.Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
    #endregion

    #region People, facts and sources
    /// <summary>
    /// A person; ToString() gives "Given Family".
    /// </summary>
    public interface IPerson : IMediaContainer, IFactContainer
    {
        int ID { get; }

        PersonName Name { get; }

        Sex Sex { get; }

        string ToString(PersonFormatSpecifier format);
    }

    /// <summary>
    /// A person's given and family names; ToString gives "Given Family".
    /// </summary>
    public class PersonName
    {
        public PersonName(string givenName, string familyName)
        {
            this.GivenName = givenName ?? string.Empty;
            this.FamilyName = familyName ?? string.Empty;
        }

        public string GivenName { get; }

        public string FamilyName { get; }

        public override string ToString()
        {
            return (this.GivenName + " " + this.FamilyName).Trim();
        }
    }

    /// <summary>
    /// A couple and their children.
    /// </summary>
    public interface IRelationship : IMediaContainer, IFactContainer
    {
        RelationshipID ID { get; }

        IPerson Primary { get; }

        IPerson Secondary { get; }

        IList<IPerson> Children { get; }
    }

    /// <summary>
    /// An object that has facts (a person or a relationship).
    /// </summary>
    public interface IFactContainer
    {
        IEnumerable<IFact> Facts { get; }
    }

    /// <summary>
    /// An event of a person or relationship. ToString() gives "date, place"; ToString("lf") the place.
    /// </summary>
    public interface IFact : IMediaContainer
    {
        FactID ID { get; }

        /// <summary>
        /// The fact type's name, e.g. "Birth".
        /// </summary>
        string Type { get; }

        string Date { get; }

        string Place { get; }

        IFactContainer Owner { get; }

        string ToString(string format);
    }

    /// <summary>
    /// A place; the tree keeps places as text on facts, so link rows never have this owner type.
    /// </summary>
    public interface IPlace
    {
        string Name { get; }
    }

    /// <summary>
    /// A source (book, register, census); ToString() gives its title.
    /// </summary>
    public interface IMasterSource : IMediaContainer
    {
        SourceID ID { get; }

        string Title { get; }

        IEnumerable<ICitation> Citations { get; }
    }

    /// <summary>
    /// A citation of a master source. ToString("FRN", CitationFormatInfo) gives the full reference.
    /// </summary>
    public interface ICitation : IMediaContainer, IFormattableEx
    {
        SourceID ID { get; }

        IMasterSource MasterSource { get; }

        /// <summary>
        /// Where in the source, e.g. a page.
        /// </summary>
        string Detail { get; }

        /// <summary>
        /// The online record the citation comes from.
        /// </summary>
        RecordPID PID { get; }
    }

    /// <summary>
    /// ID of an online record; valid when it is set.
    /// </summary>
    public struct RecordPID
    {
        public RecordPID(string value)
        {
            this.Value = value;
        }

        public string Value { get; }

        public bool IsValid
        {
            get { return !string.IsNullOrEmpty(this.Value); }
        }
    }
    #endregion

    #region IDs
    /// <summary>
    /// ID of a media; converts to int.
    /// </summary>
    public struct MediaID : IEquatable<MediaID>
    {
        private readonly int value;

        public MediaID(int value) { this.value = value; }

        public static explicit operator MediaID(int value) { return new MediaID(value); }

        public static implicit operator int(MediaID id) { return id.value; }

        public static bool operator ==(MediaID a, MediaID b) { return a.value == b.value; }

        public static bool operator !=(MediaID a, MediaID b) { return a.value != b.value; }

        public bool Equals(MediaID other) { return this.value == other.value; }

        public override bool Equals(object obj) { return obj is MediaID other && this.Equals(other); }

        public override int GetHashCode() { return this.value; }

        public override string ToString() { return this.value.ToString(); }
    }

    /// <summary>
    /// ID of a fact; converts to int.
    /// </summary>
    public struct FactID : IEquatable<FactID>
    {
        private readonly int value;

        public FactID(int value) { this.value = value; }

        public static explicit operator FactID(int value) { return new FactID(value); }

        public static implicit operator int(FactID id) { return id.value; }

        public static bool operator ==(FactID a, FactID b) { return a.value == b.value; }

        public static bool operator !=(FactID a, FactID b) { return a.value != b.value; }

        public bool Equals(FactID other) { return this.value == other.value; }

        public override bool Equals(object obj) { return obj is FactID other && this.Equals(other); }

        public override int GetHashCode() { return this.value; }

        public override string ToString() { return this.value.ToString(); }
    }

    /// <summary>
    /// ID of a relationship; converts to int.
    /// </summary>
    public struct RelationshipID : IEquatable<RelationshipID>
    {
        private readonly int value;

        public RelationshipID(int value) { this.value = value; }

        public static explicit operator RelationshipID(int value) { return new RelationshipID(value); }

        public static implicit operator int(RelationshipID id) { return id.value; }

        public static bool operator ==(RelationshipID a, RelationshipID b) { return a.value == b.value; }

        public static bool operator !=(RelationshipID a, RelationshipID b) { return a.value != b.value; }

        public bool Equals(RelationshipID other) { return this.value == other.value; }

        public override bool Equals(object obj) { return obj is RelationshipID other && this.Equals(other); }

        public override int GetHashCode() { return this.value; }

        public override string ToString() { return this.value.ToString(); }
    }

    /// <summary>
    /// ID of a citation or of a master source.
    /// </summary>
    public struct SourceID : IEquatable<SourceID>
    {
        private readonly int value;

        public SourceID(int value) { this.value = value; }

        public static explicit operator SourceID(int value) { return new SourceID(value); }

        public static implicit operator int(SourceID id) { return id.value; }

        public static bool operator ==(SourceID a, SourceID b) { return a.value == b.value; }

        public static bool operator !=(SourceID a, SourceID b) { return a.value != b.value; }

        public bool Equals(SourceID other) { return this.value == other.value; }

        public override bool Equals(object obj) { return obj is SourceID other && this.Equals(other); }

        public override int GetHashCode() { return this.value; }

        public override string ToString() { return this.value.ToString(); }
    }

    /// <summary>
    /// Reads the ID of any data object.
    /// </summary>
    public static class ID
    {
        /// <summary>
        /// The object's ID, or 0 for an object that has none.
        /// </summary>
        public static int Get(object item)
        {
            switch (item)
            {
                case IMedia media: return media.ID;
                case IPerson person: return person.ID;
                case IRelationship relationship: return relationship.ID;
                case IFact fact: return fact.ID;
                case ICitation citation: return citation.ID;
                case IMasterSource masterSource: return masterSource.ID;
                case INote note: return note.ID;
                default: return 0;
            }
        }
    }
    #endregion

    #region Link and event payloads
    /// <summary>
    /// One link of a media to an owner, optionally through one of the owner's facts.
    /// </summary>
    public class MediaLink
    {
        public IFact Fact { get; set; }

        public IMedia Media { get; set; }

        public object Owner { get; set; }
    }

    /// <summary>
    /// Links handed to the unlink command.
    /// </summary>
    public class MediaLinkCollection : Collection<MediaLink>
    {
    }

    /// <summary>
    /// Identifies a citation in change events.
    /// </summary>
    public class CitationData
    {
        public CitationData(SourceID id)
        {
            this.ID = id;
        }

        public SourceID ID { get; }
    }

    /// <summary>
    /// Identifies a fact in change events.
    /// </summary>
    public class FactData
    {
        public FactData(FactID id)
        {
            this.ID = id;
        }

        public FactID ID { get; }
    }
    #endregion
}
