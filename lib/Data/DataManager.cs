using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FTM.Data.NextDB;
using FTM.Data.NextDB.Managers;
using FTM.Data.Sort;
using TaldaTor.Shared;
using TaldaTor.Shared.Data;
using TaldaTor.Shared.Data.Interfaces;
using TaldaTor.Shared.Interfaces;

namespace FTM.Data
{
    /// <summary>
    /// The open family tree, held in memory and read from / saved to one XML tree file. Every
    /// change is committed by saving the whole file.
    /// </summary>
    /// <remarks>
    /// Tree file format (IDs are positive integers, unique per element kind; fact IDs are unique
    /// over people and relationships):
    /// <code>
    /// &lt;tree&gt;
    ///   &lt;watermarks&gt;&lt;watermark id="1" name="Family Archive"/&gt;&lt;/watermarks&gt;
    ///   &lt;categories&gt;&lt;category&gt;Portraits&lt;/category&gt;&lt;/categories&gt;
    ///   &lt;people&gt;
    ///     &lt;person id="1" given="John" family="Smith" sex="Male" colors="Red,#3366CC"&gt;   (sex: Male, Female or Unknown;
    ///       colors: the optional colour codes, names or #RRGGBB, comma-separated)
    ///       &lt;fact id="1" type="Birth" date="3 May 1870" place="Leeds, England"/&gt;
    ///     &lt;/person&gt;
    ///   &lt;/people&gt;
    ///   &lt;relationships&gt;
    ///     &lt;relationship id="1" primary="1" secondary="2"&gt;   (person IDs)
    ///       &lt;child person="3"/&gt;
    ///       &lt;fact id="5" type="Marriage" date="1895" place="Leeds, England"/&gt;
    ///     &lt;/relationship&gt;
    ///   &lt;/relationships&gt;
    ///   &lt;sources&gt;
    ///     &lt;masterSource id="1" title="1911 Census"&gt;
    ///       &lt;citation id="1" detail="Piece 123, page 4" pid="online record ID (optional)"/&gt;
    ///     &lt;/masterSource&gt;
    ///   &lt;/sources&gt;
    ///   &lt;media&gt;
    ///     &lt;item id="1" file="media/john.jpg" caption="John" date="1901" private="false" watermark="1"&gt;
    ///       &lt;description&gt;text&lt;/description&gt;
    ///       &lt;category&gt;Portraits&lt;/category&gt;
    ///       &lt;note type="General"&gt;text&lt;/note&gt;
    ///       &lt;link person="1"/&gt;   (or relationship=, fact=, citation=, masterSource= an ID)
    ///     &lt;/item&gt;
    ///   &lt;/media&gt;
    /// &lt;/tree&gt;
    /// </code>
    /// A file path is relative to the tree file's folder when the file lies below it, else absolute.
    /// Attributes that are empty or false may be left out.
    /// </remarks>
    public class DataManager : IDataService
    {
        #region Fields
        /// <summary>
        /// Guards the media list and links: sorted lists read them on pool threads.
        /// </summary>
        internal readonly object Sync = new object();
        private readonly string folder;
        private readonly List<DbMedia> media = new List<DbMedia>();
        private readonly List<string> categories = new List<string>();
        private readonly EntityList<IPerson> people = new EntityList<IPerson>();
        private readonly EntityList<IRelationship> relationships = new EntityList<IRelationship>();
        private readonly EntityList<IFact> facts = new EntityList<IFact>();
        private readonly EntityList<ICitation> citations = new EntityList<ICitation>();
        private readonly EntityList<IMasterSource> masterSources = new EntityList<IMasterSource>();
        private readonly DbWatermarkManager watermarks = new DbWatermarkManager();
        private int lastNoteId;
        #endregion

        #region Open
        private DataManager(string path)
        {
            this.FilePath = Path.GetFullPath(path);
            this.folder = Path.GetDirectoryName(this.FilePath);
            this.IsReadOnly = (File.GetAttributes(this.FilePath) & FileAttributes.ReadOnly) != 0;
            this.Media = new MediaManager(this, null);
            this.NextDB = new NextDbContext(this.watermarks);
        }

        /// <summary>
        /// Reads a tree file.
        /// </summary>
        public static DataManager Open(string path)
        {
            var db = new DataManager(path);
            db.Load(XDocument.Load(db.FilePath).Root);
            return db;
        }

        private void Load(XElement root)
        {
            foreach (XElement e in Children(root, "watermarks", "watermark"))
            {
                this.watermarks.Items.Add(new KeyValuePair<long, string>((long)e.Attribute("id"), (string)e.Attribute("name")));
            }

            this.categories.AddRange(Children(root, "categories", "category").Select(e => e.Value));

            foreach (XElement e in Children(root, "people", "person"))
            {
                Sex sex;
                Enum.TryParse((string)e.Attribute("sex"), true, out sex);
                var person = new DbPerson(this, (int)e.Attribute("id"), (string)e.Attribute("given"), (string)e.Attribute("family"), sex);
                person.Colors.AddRange(((string)e.Attribute("colors") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(c => ColorTranslator.FromHtml(c.Trim())));
                this.people.Add(person.Id, person);
                this.LoadFacts(e, person, person.FactList);
            }

            foreach (XElement e in Children(root, "relationships", "relationship"))
            {
                var relationship = new DbRelationship(this, (int)e.Attribute("id"), this.people.Get(Int(e, "primary")), this.people.Get(Int(e, "secondary")));
                this.relationships.Add(relationship.Id, relationship);
                foreach (XElement c in e.Elements("child"))
                {
                    relationship.Children.Add(this.people.Get(Int(c, "person")));
                }

                this.LoadFacts(e, relationship, relationship.FactList);
            }

            foreach (XElement e in Children(root, "sources", "masterSource"))
            {
                var masterSource = new DbMasterSource(this, (int)e.Attribute("id"), (string)e.Attribute("title"));
                this.masterSources.Add(masterSource.Id, masterSource);
                foreach (XElement c in e.Elements("citation"))
                {
                    var citation = new DbCitation(this, (int)c.Attribute("id"), masterSource, (string)c.Attribute("detail"), (string)c.Attribute("pid"));
                    this.citations.Add(citation.Id, citation);
                    masterSource.CitationList.Add(citation);
                }
            }

            foreach (XElement e in Children(root, "media", "item"))
            {
                var item = new DbMedia(this, (int)e.Attribute("id"), Path.GetFullPath(Path.Combine(this.folder, (string)e.Attribute("file"))))
                {
                    Caption = (string)e.Attribute("caption") ?? string.Empty,
                    Date = (string)e.Attribute("date") ?? string.Empty,
                    Description = (string)e.Element("description") ?? string.Empty,
                    IsPrivate = (bool?)e.Attribute("private") ?? false,
                    WatermarkId = (long?)e.Attribute("watermark"),
                };
                item.Categories.AddRange(e.Elements("category").Select(c => c.Value));
                foreach (XElement n in e.Elements("note"))
                {
                    NoteType type;
                    Enum.TryParse((string)n.Attribute("type"), true, out type);
                    item.Notes.Items.Add(new DbNote(++this.lastNoteId, type, n.Value));
                }

                foreach (XElement l in e.Elements("link"))
                {
                    XAttribute a = l.Attributes().First();
                    DbContainer target = this.FindLinkTarget(a.Name.LocalName, (int)a);
                    if (target != null)
                    {
                        item.Links.Add(target);
                    }
                }

                this.media.Add(item);
            }
        }

        private void LoadFacts(XElement e, IFactContainer owner, List<IFact> list)
        {
            foreach (XElement f in e.Elements("fact"))
            {
                var fact = new DbFact(this, (int)f.Attribute("id"), (string)f.Attribute("type"), (string)f.Attribute("date"), (string)f.Attribute("place"), owner);
                this.facts.Add(fact.Id, fact);
                list.Add(fact);
            }
        }

        private DbContainer FindLinkTarget(string kind, int id)
        {
            switch (kind)
            {
                case "person": return this.people.Get(id) as DbContainer;
                case "relationship": return this.relationships.Get(id) as DbContainer;
                case "fact": return this.facts.Get(id) as DbContainer;
                case "citation": return this.citations.Get(id) as DbContainer;
                case "masterSource": return this.masterSources.Get(id) as DbContainer;
                default: return null;
            }
        }

        private static IEnumerable<XElement> Children(XElement root, string list, string item)
        {
            return root.Element(list)?.Elements(item) ?? Enumerable.Empty<XElement>();
        }

        private static int Int(XElement e, string name)
        {
            return (int?)e.Attribute(name) ?? 0;
        }
        #endregion

        #region Save
        /// <summary>
        /// Saves the tree file.
        /// </summary>
        public void Commit()
        {
            if (this.IsReadOnly)
            {
                throw new InvalidOperationException("The tree is read-only.");
            }

            lock (this.Sync)
            {
                var root = new XElement("tree",
                    new XElement("watermarks", this.watermarks.Items.Select(w => new XElement("watermark", new XAttribute("id", w.Key), new XAttribute("name", w.Value)))),
                    new XElement("categories", this.categories.Select(c => new XElement("category", c))),
                    new XElement("people", this.people.GetAll().Cast<DbPerson>().Select(p => new XElement("person",
                        new XAttribute("id", p.Id), new XAttribute("given", p.Name.GivenName), new XAttribute("family", p.Name.FamilyName), new XAttribute("sex", p.Sex),
                        Attr("colors", string.Join(",", p.Colors.Select(ColorTranslator.ToHtml))), SaveFacts(p.FactList)))),
                    new XElement("relationships", this.relationships.GetAll().Cast<DbRelationship>().Select(r => new XElement("relationship",
                        new XAttribute("id", r.Id), Attr("primary", r.Primary?.ID), Attr("secondary", r.Secondary?.ID),
                        r.Children.Select(c => new XElement("child", new XAttribute("person", c.ID))),
                        SaveFacts(r.FactList)))),
                    new XElement("sources", this.masterSources.GetAll().Cast<DbMasterSource>().Select(s => new XElement("masterSource",
                        new XAttribute("id", s.Id), new XAttribute("title", s.Title),
                        s.CitationList.Cast<DbCitation>().Select(c => new XElement("citation",
                            new XAttribute("id", c.Id), Attr("detail", c.Detail), Attr("pid", c.PID.Value)))))),
                    new XElement("media", this.media.Select(this.SaveMedia)));
                new XDocument(root).Save(this.FilePath);
            }
        }

        private static IEnumerable<XElement> SaveFacts(IEnumerable<IFact> list)
        {
            return list.Select(f => new XElement("fact", new XAttribute("id", (int)f.ID), new XAttribute("type", f.Type), Attr("date", f.Date), Attr("place", f.Place)));
        }

        private XElement SaveMedia(DbMedia m)
        {
            return new XElement("item",
                new XAttribute("id", (int)m.ID),
                new XAttribute("file", this.RelativePath(m.Filename)),
                Attr("caption", m.Caption),
                Attr("date", m.Date),
                m.IsPrivate ? new XAttribute("private", true) : null,
                Attr("watermark", m.WatermarkId),
                string.IsNullOrEmpty(m.Description) ? null : new XElement("description", m.Description),
                m.Categories.Select(c => new XElement("category", c)),
                m.Notes.Select(n => new XElement("note", new XAttribute("type", n.Type), n.Text)),
                m.Links.Select(l => new XElement("link", new XAttribute(LinkKind(l), l.Id))));
        }

        private static string LinkKind(DbContainer target)
        {
            switch (target)
            {
                case DbPerson _: return "person";
                case DbRelationship _: return "relationship";
                case DbFact _: return "fact";
                case DbCitation _: return "citation";
                default: return "masterSource";
            }
        }

        /// <summary>
        /// An attribute, or null (left out) for an empty value.
        /// </summary>
        private static XAttribute Attr(string name, object value)
        {
            return value == null || value as string == string.Empty ? null : new XAttribute(name, value);
        }

        private string RelativePath(string path)
        {
            string prefix = this.folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? path.Substring(prefix.Length).Replace('\\', '/') : path;
        }
        #endregion

        #region IDataService
        /// <summary>
        /// Full path of the tree file.
        /// </summary>
        public string FilePath { get; }

        /// <summary>
        /// True when the tree file is read-only.
        /// </summary>
        public bool IsReadOnly { get; }

        /// <summary>
        /// Every media of the tree.
        /// </summary>
        public MediaManager Media { get; }

        IMediaManager IMediaContainer.Media
        {
            get { return this.Media; }
        }

        public IEntityList<IPerson> People
        {
            get { return this.people; }
        }

        public IEntityList<IRelationship> Relationships
        {
            get { return this.relationships; }
        }

        public IEntityList<IFact> Facts
        {
            get { return this.facts; }
        }

        public IEntityList<ICitation> Citations
        {
            get { return this.citations; }
        }

        public IEntityList<IMasterSource> MasterSources
        {
            get { return this.masterSources; }
        }

        /// <summary>
        /// The tree's other stores (watermarks).
        /// </summary>
        public NextDbContext NextDB { get; }

        public Predicate<IMedia> FilterMedia_ByCategory(string category)
        {
            if (category == null || category == FTM.Shared.GlobalStrings.CategoryAll)
            {
                return m => true;
            }

            if (category == FTM.Shared.GlobalStrings.MediaListUncategorized)
            {
                return m => m.Categories == null || m.Categories.Count == 0;
            }

            return m => m.Categories != null && m.Categories.Contains(category);
        }
        #endregion

        #region Lists
        /// <summary>
        /// The categories defined in the tree or used by a media, sorted.
        /// </summary>
        public IList<string> Categories
        {
            get
            {
                lock (this.Sync)
                {
                    return this.categories.Concat(this.media.SelectMany(m => m.Categories)).Distinct().OrderBy(c => c, StringComparer.CurrentCultureIgnoreCase).ToList();
                }
            }
        }

        /// <summary>
        /// True when a media carries the category.
        /// </summary>
        public bool IsCategoryUsed(string category)
        {
            lock (this.Sync)
            {
                return this.media.Any(m => m.Categories.Contains(category));
            }
        }

        /// <summary>
        /// The first person of the tree, or null.
        /// </summary>
        public IPerson HomePerson
        {
            get { return this.people.GetAll().FirstOrDefault(); }
        }

        public SortedMasterSourceList GetSortedMasterSources()
        {
            return new SortedMasterSourceList(this.masterSources.GetAll());
        }

        /// <summary>
        /// The person's colour codes, in the order of the tree file; empty when none.
        /// </summary>
        public IEnumerable<Color> GetPersonColors(int personId)
        {
            return (this.people.Get(personId) as DbPerson)?.Colors ?? Enumerable.Empty<Color>();
        }

        /// <summary>
        /// People sorted by family then given name; with linkedToMediaOnly only those with media
        /// linked to them or their facts.
        /// </summary>
        public SortedPersonList GetSortedPeople(bool linkedToMediaOnly)
        {
            return new SortedPersonList(this.people.GetAll()
                .Where(p => !linkedToMediaOnly || p.Media.HasItems)
                .OrderBy(p => p.Name.FamilyName, StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(p => p.Name.GivenName, StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(p => p.ID));
        }

        /// <summary>
        /// The person, then parents, spouses and children.
        /// </summary>
        public SortedPersonList GetImmediateFamily(IPerson person)
        {
            var family = new List<IPerson>();
            if (person != null)
            {
                var all = this.relationships.GetAll().ToList();
                family.Add(person);
                family.AddRange(all.Where(r => r.Children.Contains(person)).SelectMany(r => new[] { r.Primary, r.Secondary }));
                family.AddRange(all.Where(r => r.Primary == person).Select(r => r.Secondary));
                family.AddRange(all.Where(r => r.Secondary == person).Select(r => r.Primary));
                family.AddRange(all.Where(r => r.Primary == person || r.Secondary == person).SelectMany(r => r.Children));
            }

            return new SortedPersonList(family.Where(p => p != null).Distinct());
        }
        #endregion

        #region Changes
        /// <summary>
        /// Adds a media for the file (or takes the media that already has that file) and links it
        /// to the container when that is not the tree itself.
        /// </summary>
        public IMedia AddMedia(string file, IMediaContainer container)
        {
            string path = Path.GetFullPath(file);
            lock (this.Sync)
            {
                DbMedia item = this.media.FirstOrDefault(m => string.Equals(m.Filename, path, StringComparison.OrdinalIgnoreCase));
                if (item == null)
                {
                    item = new DbMedia(this, this.media.Count == 0 ? 1 : this.media.Max(m => (int)m.ID) + 1, path)
                    {
                        Caption = Path.GetFileNameWithoutExtension(path)
                    };
                    this.media.Add(item);
                }

                DbContainer target = this.Resolve(container);
                if (target != null && !item.Links.Contains(target))
                {
                    item.Links.Add(target);
                }

                this.Commit();
                return item;
            }
        }

        /// <summary>
        /// Removes the media from the tree; the file stays on disk. The instance becomes invalid.
        /// </summary>
        public void DeleteMedia(IMedia item)
        {
            var m = this.Own(item);
            lock (this.Sync)
            {
                this.media.Remove(m);
                m.Links.Clear();
                m.IsValid = false;
                this.Commit();
            }
        }

        /// <summary>
        /// Links the media to a person, relationship, fact, citation, master source or link row.
        /// Returns false when it was already linked.
        /// </summary>
        public bool LinkMedia(IMedia item, IMediaContainer container)
        {
            var m = this.Own(item);
            DbContainer target = this.Resolve(container);
            lock (this.Sync)
            {
                if (target == null || m.Links.Contains(target))
                {
                    return false;
                }

                m.Links.Add(target);
                this.Commit();
                return true;
            }
        }

        /// <summary>
        /// Removes the link to the container. Returns false when there was none.
        /// </summary>
        public bool UnlinkMedia(IMedia item, IMediaContainer container)
        {
            var m = this.Own(item);
            DbContainer target = this.Resolve(container);
            lock (this.Sync)
            {
                if (target == null || !m.Links.Remove(target))
                {
                    return false;
                }

                this.Commit();
                return true;
            }
        }

        /// <summary>
        /// Sets the text of the container's note of that type, adding the note when there is
        /// none; empty text deletes it. Returns the note, or null when deleted.
        /// </summary>
        public INote SetNote(INoteContainer container, NoteType type, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                this.DeleteNote(container, type);
                return null;
            }

            var m = this.Own(container as IMedia);
            var note = (DbNote)m.Notes.Find(type);
            if (note == null)
            {
                note = new DbNote(++this.lastNoteId, type, text);
                m.Notes.Items.Add(note);
            }

            note.Text = text;
            this.Commit();
            return note;
        }

        /// <summary>
        /// Deletes the container's note of that type. Returns the deleted note, or null.
        /// </summary>
        public INote DeleteNote(INoteContainer container, NoteType type)
        {
            var m = this.Own(container as IMedia);
            INote note = m.Notes.Find(type);
            if (note != null)
            {
                m.Notes.Items.Remove(note);
                this.Commit();
            }

            return note;
        }

        /// <summary>
        /// Replaces the media's categories; new names are added to the tree's categories.
        /// </summary>
        public void SetCategories(IMedia item, IEnumerable<string> names)
        {
            var m = this.Own(item);
            lock (this.Sync)
            {
                var list = names.Distinct().ToList();
                m.Categories.Clear();
                m.Categories.AddRange(list);
                this.categories.AddRange(list.Except(this.categories).ToList());
                this.Commit();
            }
        }

        public void AddCategory(string name)
        {
            lock (this.Sync)
            {
                if (!this.categories.Contains(name))
                {
                    this.categories.Add(name);
                    this.Commit();
                }
            }
        }

        /// <summary>
        /// Removes the category from the tree and from every media.
        /// </summary>
        public void DeleteCategory(string name)
        {
            lock (this.Sync)
            {
                this.categories.Remove(name);
                this.media.ForEach(m => m.Categories.Remove(name));
                this.Commit();
            }
        }

        /// <summary>
        /// Renames the category in the tree and on every media.
        /// </summary>
        public void RenameCategory(string oldName, string newName)
        {
            lock (this.Sync)
            {
                this.categories.Remove(oldName);
                if (!this.categories.Contains(newName))
                {
                    this.categories.Add(newName);
                }

                foreach (DbMedia m in this.media.Where(m => m.Categories.Remove(oldName)))
                {
                    if (!m.Categories.Contains(newName))
                    {
                        m.Categories.Add(newName);
                    }
                }

                this.Commit();
            }
        }

        public void SetPrivate(IMedia item, bool isPrivate)
        {
            this.Own(item).IsPrivate = isPrivate;
            this.Commit();
        }

        /// <summary>
        /// Null removes the watermark.
        /// </summary>
        public void SetWatermark(IMedia item, long? watermarkId)
        {
            this.Own(item).WatermarkId = watermarkId;
            this.Commit();
        }

        /// <summary>
        /// Points the media at another file (after a rename or when a missing file was found).
        /// </summary>
        public void SetFilename(IMedia item, string filename)
        {
            this.Own(item).Filename = Path.GetFullPath(filename);
            this.Commit();
        }
        #endregion

        #region Helpers
        internal DbMedia FindMedia(MediaID id)
        {
            lock (this.Sync)
            {
                return this.media.FirstOrDefault(m => m.ID == id);
            }
        }

        internal List<IMedia> SelectMedia(Func<DbMedia, bool> match)
        {
            lock (this.Sync)
            {
                return this.media.Where(match).Cast<IMedia>().ToList();
            }
        }

        private DbMedia Own(IMedia item)
        {
            var m = item as DbMedia;
            if (m == null || m.Db != this)
            {
                throw new ArgumentException("The media does not belong to this tree.", nameof(item));
            }

            return m;
        }

        /// <summary>
        /// The object a link is made to; null for the tree itself.
        /// </summary>
        private DbContainer Resolve(IMediaContainer container)
        {
            var target = container is MediaLinkData row ? row.Container as DbContainer : container as DbContainer;
            if (target != null && target.Db != this)
            {
                throw new ArgumentException("The container does not belong to this tree.", nameof(container));
            }

            return target;
        }
        #endregion
    }
}
