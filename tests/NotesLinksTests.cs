/*
 * xUnit tests for the media module's notes and links, run in two ways. The UI tests run inside
 * Host.Run, which gives a harness h with the tree data, control lookup, message pumping, polling
 * (Until) and queued dialog answers (OnDialog). The data tests open a DataManager on a temp copy
 * of Host.Tree and call its note and link methods directly. Both kinds check what reached disk by
 * reloading the tree XML through Saved and Links. A dialog answer must be queued before the click
 * that opens the dialog, and results that arrive later are awaited with h.Until rather than read
 * at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using FTM.Data;
using FTM.Data.Sort;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.UI.Common;
using FTM.UI.MediaModule;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using TaldaTor.Shared;
using TaldaTor.Shared.Data;
using TaldaTor.Shared.Interfaces;
using Xunit;

namespace MediaModule.Tests
{
    /// <summary>
    /// Each UI test builds its own harness through Host.Run, and each data test writes its own temp
    /// tree, so no tree state is shared between tests.
    /// </summary>
    public class NotesLinksTests
    {
        #region Helpers
        /// <summary>Stands in for the People and Sources workspaces: records the commands and selections.</summary>
        public class HostCommands
        {
            /// <summary>
            /// Entries are kept in arrival order, so tests can assert the exact sequence of
            /// commands and events that one menu click produced.
            /// </summary>
            public readonly List<string> Calls = new List<string>();

            /// <summary>
            /// Filled in by CompositeUI once the object is added to h.Root.Items; until then it is
            /// null.
            /// </summary>
            [ServiceDependency]
            public IWorkItemActivationService Activation { get; set; }

            /// <summary>
            /// Casts to the concrete WorkItemActivationService to read a value from the active work
            /// item's State, so EditMasterSource and EditSourceCitation find their target there
            /// rather than in the EventArgs.
            /// </summary>
            private object Active(string key) => ((WorkItemActivationService)this.Activation).ActiveWorkItem.State[key];

            [CommandHandler("People_View")]
            public void PeopleView(object s, EventArgs e) => this.Calls.Add("People_View");

            [CommandHandler("People_ViewPerson")]
            public void PeopleViewPerson(object s, EventArgs e) => this.Calls.Add("People_ViewPerson " + ((EventArgs<bool>)e).Data);

            [CommandHandler("EditPerson")]
            public void EditPerson(object s, EventArgs e) => this.Calls.Add("EditPerson");

            [CommandHandler("EditRelationship")]
            public void EditRelationship(object s, EventArgs e) => this.Calls.Add("EditRelationship " + ((EventArgs<IRelationship>)e).Data.ID);

            [CommandHandler("EditMasterSource")]
            public void EditMasterSource(object s, EventArgs e) => this.Calls.Add("EditMasterSource " + this.Active("SelectedMasterSource"));

            [CommandHandler("EditSourceCitation")]
            public void EditSourceCitation(object s, EventArgs e) => this.Calls.Add("EditSourceCitation " + ((ICitation)this.Active("SelectedCitation")).ID);

            [EventSubscription("PersonSelected")]
            public void OnPersonSelected(object s, EventArgs<Tuple<IPerson, bool>> e) => this.Calls.Add("PersonSelected " + e.Data.Item1.ID);

            [EventSubscription("PersonFactSelected")]
            public void OnPersonFactSelected(object s, EventArgs<IFact> e) => this.Calls.Add("PersonFactSelected " + e.Data.ID);
        }

        /// <summary>
        /// Returns the first control of type T whose Name matches exactly among those Host.All
        /// finds under owner; First throws if there is none.
        /// </summary>
        private static T Get<T>(Control owner, string name) where T : Control => Host.All<T>(owner).First(c => c.Name == name);

        private static ToolStripItem Item(Control owner, string name)
        {
            // Searches the top-level items of every ToolStrip under owner plus one level of their
            // drop-down items, so a deeper nested item would not be found.
            return Host.All<ToolStrip>(owner).SelectMany(s => s.Items.Cast<ToolStripItem>().Concat(s.Items.OfType<ToolStripDropDownItem>().SelectMany(d => d.DropDownItems.Cast<ToolStripItem>())))
                .First(i => i.Name == name);
        }

        private static void Select(Host h, string caption)
        {
            var list = h.Find<ListView>("listViewMedia");
            // Waits until all six media of the test tree are listed, so the caption being selected
            // is actually present.
            Assert.True(h.Until(() => list.Items.Count == 6));
            // Sets Selected on every item so only the matching caption stays selected; the wait on
            // lblCaption then confirms that media became current.
            foreach (ListViewItem item in list.Items)
                item.Selected = item.Text == caption;
            Assert.True(h.Until(() => h.Find<Label>("lblCaption").Text == caption));
        }

        private static Control Details(Host h)
        {
            // Finds the button by its text, pumps messages so the details view gets built, then
            // returns that view's bottom part.
            Host.All<Button>(h.Form).First(b => b.Text == "View details").PerformClick();
            h.Pump();
            return h.Find<UserControl>("MediaDetailsBottomView");
        }

        /// <summary>Answers a picker dialog with the first entry that contains the text.</summary>
        private static void Pick(Host h, string text)
        {
            // Queues the answer for the next dialog, so it must be called before the click that
            // opens the picker; it types the filter text and presses OK.
            h.OnDialog(f =>
            {
                Get<TextBox>(f, "textBoxFilter").Text = text;
                Get<Button>(f, "buttonOK").PerformClick();
            });
        }

        private static void Note(Host h, string text)
        {
            // Same pattern for the note editor: the text is typed as plain text into textBoxText
            // and OK is pressed.
            h.OnDialog(f =>
            {
                Get<RichTextBox>(f, "textBoxText").Text = text;
                Get<Button>(f, "buttonOK").PerformClick();
            });
        }

        /// <summary>
        /// lstLinks is a virtual list, so Items[index] yields the item it builds for that index,
        /// carrying the row's MediaLinkData in Tag.
        /// </summary>
        private static MediaLinkData Row(ListView list, int index) => (MediaLinkData)list.Items[index].Tag;

        private static void Choose(MediaDetailsPeoplePlaceView view, ListView list, Func<MediaLinkData, bool> match)
        {
            // Scans indexes 0 to VirtualListSize - 1 and selects the first matching row through
            // the view's own SelectListItem; First throws if no row matches.
            view.SelectListItem(Enumerable.Range(0, list.VirtualListSize).First(i => match(Row(list, i))));
        }

        private static DataManager Open(out string path)
        {
            // A fresh GUID-named file per call gives each data test its own copy of Host.Tree; the
            // DataManager saves back to this path, which Saved then rereads.
            path = Path.Combine(Path.GetTempPath(), "mm-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, Host.Tree);
            return DataManager.Open(path);
        }

        /// <summary>
        /// Reloads the file on every call, so assertions see what was written to disk rather than
        /// in-memory state; the item is matched on its integer id attribute.
        /// </summary>
        private static XElement Saved(string path, int id) => XDocument.Load(path).Descendants("item").First(e => (int)e.Attribute("id") == id);

        /// <summary>
        /// Each link element must carry exactly one attribute (Single throws otherwise); it renders
        /// as name=value, e.g. "person=4", in document order.
        /// </summary>
        private static string[] Links(XElement item) => item.Elements("link").Select(l => l.Attributes().Single().Name + "=" + l.Attributes().Single().Value).ToArray();
        #endregion

        [Fact]
        public void NotesTabShowsTheNoteAndTheDialogAddsChangesAndDeletesIt()
        {
            Host.Run(h =>
            {
                // The RichTextBox renders the RTF, so "Married in {\b Leeds}" shows as the plain
                // text "Married in Leeds".
                h.Data.SetNote((INoteContainer)h.Data.Media.Get((MediaID)2), NoteType.General, @"{\rtf1\ansi Married in {\b Leeds}\par}");
                var tab = (ToolStripButtonWithCount)h.Item("navItemNotes");
                Select(h, "Wedding");
                tab.PerformClick();
                var view = h.Find<MediaCollectionEditNotesView>();
                var rtb = Get<RichTextBox>(view, "rtb");
                Assert.Equal("Married in Leeds", rtb.Text.Trim());

                // Media 1 (John Smith) already carries the note "Album note" in the test tree, so
                // the tab count is 1.
                Select(h, "John Smith");
                Assert.True(h.Until(() => rtb.Text == "Album note"));
                Assert.Equal(1, tab.Count);
                ToolStripItem button = Item(view, "tsbGeneralNote");

                Note(h, "Taken in Leeds");
                button.PerformClick();
                Assert.True(h.Until(() => rtb.Text == "Taken in Leeds"));
                Assert.Equal("Taken in Leeds", (string)h.Saved(1).Element("note"));

                // Whitespace-only text deletes the note: the editor hides, the count drops to 0,
                // the note element leaves the file and the noNote placeholder shows.
                Note(h, "  ");
                button.PerformClick();
                Assert.True(h.Until(() => !rtb.Visible && tab.Count == 0));
                Assert.Null(h.Saved(1).Element("note"));
                Assert.True(Get<Control>(view, "noNote").Visible);

                // A note added after a deletion brings the editor back and is saved with
                // type="General".
                Note(h, "Found again");
                button.PerformClick();
                Assert.True(h.Until(() => rtb.Visible && rtb.Text == "Found again" && tab.Count == 1));
                Assert.Equal("General", (string)h.Saved(1).Element("note").Attribute("type"));
            });
        }

        [Fact]
        public void LinksTabLinksUnlinksAndGoesToTheLinkedObjects()
        {
            Host.Run(h =>
            {
                var calls = new HostCommands();
                // Adding the recorder to the root work item wires up its command handlers, event
                // subscriptions and service dependency.
                h.Root.Items.Add(calls);
                // Media 2 already has links to relationship 1 and fact 7, so these two extra links
                // give four rows and a tab count of 4.
                h.Data.LinkMedia(h.Data.Media.Get((MediaID)2), h.Data.MasterSources.Get(2));
                h.Data.LinkMedia(h.Data.Media.Get((MediaID)2), h.Data.Facts.Get(2));
                var tab = (ToolStripButtonWithCount)h.Item("navItemLinks");
                Select(h, "Wedding");
                tab.PerformClick();
                var view = h.Find<MediaDetailsPeoplePlaceView>();
                var list = Get<ThemedListView>(view, "lstLinks");
                var menu = list.ContextMenuStrip.Items;
                Assert.True(h.Until(() => list.VirtualListSize == 4 && tab.Count == 4));

                // Clears earlier records, clicks the named context-menu item, then pumps so the
                // posted commands and events run before the assert.
                Action<string> go = name => { calls.Calls.Clear(); menu[name].PerformClick(); h.Pump(); };
                Choose(view, list, d => d.OwnerType == typeof(IMasterSource));
                go("menuGoto");
                Assert.Equal(new[] { "EditMasterSource 2" }, calls.Calls);
                Choose(view, list, d => d.FactId == 2);
                go("menuGoto");
                // Fact 2 belongs to person 2, so going to it opens the person view, selects the
                // owner, then selects the fact.
                Assert.Equal(new[] { "People_ViewPerson False", "PersonSelected 2", "PersonFactSelected 2" }, calls.Calls);

                Pick(h, "William");
                Item(view, "linkToPeoplePlaces").PerformClick();
                Assert.True(h.Until(() => list.VirtualListSize == 5 && tab.Count == 5));
                // Picking "William" links person 4, and the new link is saved at once.
                Assert.Contains("person=4", Links(h.Saved(2)));
                Choose(view, list, d => d.OwnerId == 4);
                go("menuGoto");
                Assert.Equal(new[] { "People_View", "PersonSelected 4" }, calls.Calls);
                go("menuEditPerson");
                // Editing a person row selects the person first and only then fires EditPerson.
                Assert.Equal(new[] { "PersonSelected 4", "EditPerson" }, calls.Calls);

                // The same picker lists the places, as the facts that have one; the new fact row is selected.
                Pick(h, "Birth of Robert");
                Item(view, "linkToPeoplePlaces").PerformClick();
                Assert.True(h.Until(() => list.VirtualListSize == 6 && list.SelectedIndices.Count == 1 && Row(list, list.SelectedIndices[0]).FactId == 3));
                // The fact's link is saved as fact=3, not as a link to its place.
                Assert.Contains("fact=3", Links(h.Saved(2)));

                Pick(h, "Baptisms");
                // The sources picker links citation 3, which makes seven rows.
                Item(view, "linkToSources").PerformClick();
                Assert.True(h.Until(() => list.VirtualListSize == 7));
                Choose(view, list, d => d.OwnerType == typeof(ICitation));
                go("menuGoto");
                // The citation id comes from the SelectedCitation state that the goto left on the
                // active work item.
                Assert.Equal(new[] { "EditSourceCitation 3" }, calls.Calls);

                Choose(view, list, d => d.FactId == 7);
                go("menuGoto");
                // Fact 7 belongs to relationship 1; going to it opens the person view with True
                // and selects person 1.
                Assert.Equal(new[] { "People_ViewPerson True", "PersonSelected 1" }, calls.Calls);
                go("menuEditPerson");
                // For a relationship's fact, "Edit person" fires EditRelationship on that
                // relationship instead of EditPerson.
                Assert.Equal(new[] { "EditRelationship 1" }, calls.Calls);

                // Detaches the selected row, fact 7, and only that row.
                Item(view, "tsbDetach").PerformClick();
                Assert.True(h.Until(() => list.VirtualListSize == 6 && tab.Count == 6));
                // The saved links show fact=7 removed, the other links in their original order,
                // and every new link appended after the older ones.
                Assert.Equal(new[] { "relationship=1", "masterSource=2", "fact=2", "person=4", "fact=3", "citation=3" }, Links(h.Saved(2)));
            });
        }

        [Fact]
        public void DetailsMiniNavStepsSelectsAndFindsInTheSortedList()
        {
            Host.Run(h =>
            {
                // John Smith sorts fourth of the six media, so the position label reads "4 / 6".
                Select(h, "John Smith");
                Details(h);
                var nav = h.Find<MediaDetailsMiniNav>();
                ToolStripItem position = Item(nav, "lblPosition"), next = Item(nav, "btnNext"), previous = Item(nav, "btnPrevious");
                var caption = h.Find<MediaDetailsEditMediaView>().Controls.Find("textBoxCaption", true)[0];
                Func<string, string, bool> shows = (pos, text) => h.Until(() => position.Text == pos && caption.Text == text);
                Assert.True(shows("4 / 6", "John Smith"));

                next.PerformClick();
                Assert.True(shows("5 / 6", "Memories"));
                previous.PerformClick();
                previous.PerformClick();
                Assert.True(shows("3 / 6", "Garden"));

                // The strip has one 72-pixel cell per media.
                var strip = Host.All<Panel>(nav).First();
                // OnMouseClick is protected, so it is invoked by reflection; x = 72 + 5 = 77 falls
                // in the second cell, index 1, which is position 2.
                typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(strip, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 72 + 5, 10, 0) });
                Assert.True(shows("2 / 6", "Census page"));

                Pick(h, "Wedding");
                // Find opens the same picker; Wedding sorts last, so Next is disabled and Previous
                // stays enabled.
                Item(nav, "btnFind").PerformClick();
                Assert.True(shows("6 / 6", "Wedding"));
                Assert.False(next.Enabled);
                Assert.True(previous.Enabled);
            });
        }

        [Fact]
        public void DetailsBottomShowsLinksAndNotesTabsWithCounts()
        {
            Host.Run(h =>
            {
                Select(h, "John Smith");
                Control bottom = Details(h);
                var links = Get<TabButtonWithCount>(bottom, "tabLinks");
                var notes = Get<TabButtonWithCount>(bottom, "tabNotes");
                var list = Get<ThemedListView>(bottom, "lstLinks");
                // John Smith has one link, to himself as a person, and one note.
                Assert.True(h.Until(() => links.Count == 1 && list.VirtualListSize == 1));
                Assert.Equal("John Smith", list.Items[0].Text);
                Assert.Equal(1, notes.Count);

                // The notes tab swaps the notes view into the bottom panel in place of the links
                // list.
                notes.PerformClick();
                h.Pump();
                var notesView = Host.All<MediaCollectionEditNotesView>(bottom).Single();
                Assert.True(bottom.Contains(notesView) && !bottom.Contains(list));
                Assert.Equal("Album note", Get<RichTextBox>(notesView, "rtb").Text);
                // Saving empty text deletes the note, which brings the notes count to 0.
                Note(h, "");
                Item(notesView, "tsbGeneralNote").PerformClick();
                Assert.True(h.Until(() => notes.Count == 0));

                links.PerformClick();
                h.Pump();
                Assert.True(bottom.Contains(list) && !bottom.Contains(notesView));
                // The next media, Memories, has one link, to Robert Smith.
                Item(h.Find<MediaDetailsMiniNav>(), "btnNext").PerformClick();
                Assert.True(h.Until(() => list.VirtualListSize == 1 && list.Items[0].Text == "Robert Smith" && links.Count == 1));

                // Nothing selected while the links of the next media still load (the tree held
                // by this thread): the list stays empty.
                var events = MediaCommandTests.Record(h);
                // Holds the DataManager's private Sync lock, taken by reflection, so the next
                // media's links cannot load while Next is clicked and the selection is cleared.
                // After the lock is released, Pump(500) gives the pending load time to finish, and
                // the list must still be empty.
                lock (typeof(DataManager).GetField("Sync", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(h.Data))
                {
                    Item(h.Find<MediaDetailsMiniNav>(), "btnNext").PerformClick();
                    events.Deselect();
                }
                h.Pump(500);
                Assert.Equal(0, list.VirtualListSize);
            });
        }

        [Fact]
        public void NotesAreAddedChangedInPlaceAndDeletedWithUniqueIdsAndSaved()
        {
            DataManager db = Open(out string path);
            var album = (INoteContainer)db.Media.Get((MediaID)1);
            var wedding = (INoteContainer)db.Media.Get((MediaID)2);
            // The new note gets an id different from the album's existing note, so ids are unique
            // across the tree.
            INote added = db.SetNote(wedding, NoteType.General, "one");
            Assert.NotEqual(album.Notes.Find(NoteType.General).ID, added.ID);
            // A second SetNote changes the same note object in place, so the count stays at 1, and
            // the new text is already saved.
            Assert.Same(added, db.SetNote(wedding, NoteType.General, "two"));
            Assert.Equal(1, wedding.Notes.Count);
            Assert.Equal("two", (string)Saved(path, 2).Element("note"));

            // Empty text deletes the note and returns null. DeleteNote then returns null when
            // there is nothing to delete, and returns the removed note when there is one.
            Assert.Null(db.SetNote(wedding, NoteType.General, ""));
            Assert.Equal(0, wedding.Notes.Count);
            Assert.Null(db.DeleteNote(wedding, NoteType.General));
            Assert.Same(album.Notes.Find(NoteType.General), db.DeleteNote(album, NoteType.General));
            Assert.Empty(XDocument.Load(path).Descendants("note"));
            // A container loaded by another DataManager is rejected with ArgumentException, even
            // when it comes from the same file.
            Assert.Throws<ArgumentException>(() => db.SetNote((INoteContainer)DataManager.Open(path).Media.Get((MediaID)1), NoteType.General, "x"));
        }

        [Fact]
        public void NotesDialogSavesNothingOnCancelOrUnchangedTextAndKeepsRtf()
        {
            Host.Run(h =>
            {
                // Collects every media note event published while the dialog is used.
                var events = new NoteEvents();
                h.Root.Items.Add(events);
                var wedding = (INoteContainer)h.Data.Media.Get((MediaID)2);
                INote note = h.Data.SetNote(wedding, NoteType.General, @"{\rtf1\ansi Married}");
                Select(h, "Wedding");
                ((ToolStripButtonWithCount)h.Item("navItemNotes")).PerformClick();
                ToolStripItem button = Item(h.Find<MediaCollectionEditNotesView>(), "tsbGeneralNote");
                // The file timestamp is kept to prove that pressing OK on unchanged text, or
                // Cancel, writes nothing.
                DateTime written = File.GetLastWriteTimeUtc(h.TreePath);

                h.OnDialog(f => Get<Button>(f, "buttonOK").PerformClick());
                button.PerformClick();
                h.OnDialog(f =>
                {
                    Get<RichTextBox>(f, "textBoxText").Text = "Gone";
                    Get<Button>(f, "buttonCancel").PerformClick();
                });
                button.PerformClick();
                Assert.Empty(events.Topics);
                Assert.Equal(written, File.GetLastWriteTimeUtc(h.TreePath));

                Note(h, "Married in Leeds");
                button.PerformClick();
                // Only a real change publishes, and it publishes MediaNoteChanged carrying the
                // existing note's id, not an added note.
                Assert.Equal(new[] { "MediaNoteChanged " + note.ID }, events.Topics);
                // The stored text stays RTF even though the dialog was given plain text.
                Assert.StartsWith(@"{\rtf", note.Text);
                Assert.Contains("Married in Leeds", (string)h.Saved(2).Element("note"));
            });
        }

        /// <summary>
        /// Records each media note event as "topic id", in arrival order.
        /// </summary>
        public class NoteEvents
        {
            public readonly List<string> Topics = new List<string>();

            [EventSubscription("MediaNoteAdded")]
            public void Added(object s, EventArgs<INote> e) => this.Topics.Add("MediaNoteAdded " + e.Data.ID);

            [EventSubscription("MediaNoteChanged")]
            public void Changed(object s, EventArgs<INote> e) => this.Topics.Add("MediaNoteChanged " + e.Data.ID);

            [EventSubscription("MediaNoteDeleted")]
            public void Deleted(object s, EventArgs<INote> e) => this.Topics.Add("MediaNoteDeleted " + e.Data.ID);
        }

        [Fact]
        public void LinkAndUnlinkRefuseDuplicatesAbsentLinksAndOtherTrees()
        {
            DataManager db = Open(out string path);
            IMedia census = db.Media.Get((MediaID)3);
            IPerson mary = db.People.Get(2);
            // LinkMedia returns true for a new link and false for a duplicate or a null target;
            // the new link is appended after citation=1.
            Assert.True(db.LinkMedia(census, mary));
            Assert.False(db.LinkMedia(census, mary));
            Assert.False(db.LinkMedia(census, null));
            Assert.Equal(new[] { "citation=1", "person=2" }, Links(Saved(path, 3)));

            // A row of the links list stands for what the link was made to: the fact, not its owner.
            MediaLinkData row = db.Media.GetReferencesSortedByOwnerTitle(2, "R", CancellationToken.None).Result.GetDataByIndex(1).Value;
            // Media 2's two rows both belong to relationship 1; the row at index 1 is fact 7.
            Assert.Equal(7, row.FactId);
            // Unlinking through that row removes fact=7 and leaves the relationship link in place.
            Assert.True(db.UnlinkMedia(db.Media.Get((MediaID)2), row));
            Assert.Equal(new[] { "relationship=1" }, Links(Saved(path, 2)));
            // Unlinking a person who is not linked returns false and changes nothing.
            Assert.False(db.UnlinkMedia(census, db.People.Get(1)));
            Assert.True(db.UnlinkMedia(census, mary));
            Assert.Equal(new[] { "citation=1" }, Links(Saved(path, 3)));

            DataManager other = DataManager.Open(path);
            // Objects from a second DataManager, in either argument, throw ArgumentException.
            Assert.Throws<ArgumentException>(() => db.LinkMedia(census, other.People.Get(1)));
            Assert.Throws<ArgumentException>(() => db.UnlinkMedia(other.Media.Get((MediaID)3), mary));
        }

        [Fact]
        public void LinksListIsSortedByOwnerFindsRowsAndIsReferenceCounted()
        {
            DataManager db = Open(out string path);
            IMedia wedding = db.Media.Get((MediaID)2);
            db.LinkMedia(wedding, db.Facts.Get(2));
            db.LinkMedia(wedding, db.Citations.Get(1));
            db.LinkMedia(wedding, db.MasterSources.Get(1));
            IMediaLinksSortedByOwnerList list = db.Media.GetReferencesSortedByOwnerTitle(2, "R", CancellationToken.None).Result;

            // With the three added links, media 2 has five rows.
            var rows = Enumerable.Range(0, list.Count).Select(i => list.GetDataByIndex(i).Value).ToList();
            // Rows are ordered by title, so the two relationship rows, the relationship itself and
            // fact 2, sit together.
            Assert.Equal(new[] { "1911 Census", "1911 Census, Leeds, piece 26113", "John Smith & Mary Jones", "John Smith & Mary Jones", "Mary Jones" }, rows.Select(r => r.Title));
            Assert.Equal(new[] { typeof(IMasterSource), typeof(ICitation), typeof(IRelationship), typeof(IRelationship), typeof(IPerson) }, rows.Select(r => r.OwnerType));
            Assert.Equal(new[] { 1, 1, 1, 1, 2 }, rows.Select(r => r.OwnerId));
            Assert.Equal(Sex.Female, rows[4].PersonSex);
            // Each Find method returns the index of the first row for that id, or -1 when there is
            // none; person 2's row is at 4 and fact 7's at 3.
            Assert.Equal(new[] { 4, -1, 3, 4, 1, -1 }, new[] { list.FindFirstPersonIndex(2), list.FindFirstPersonIndex(1), list.FindFirstFactIndex(7), list.FindFirstFactIndex(2), list.FindFirstCitationIndex(1), list.FindFirstCitationIndex(3) });
            // An index outside 0 to Count - 1 gives null rather than throwing.
            Assert.Null(list.GetDataByIndex(-1));
            Assert.Null(list.GetDataByIndex(5));

            // AddRef raises the count of holders to two, so the first Dispose keeps the rows and
            // only the second one empties the list.
            list.AddRef();
            list.Dispose();
            Assert.Equal(5, list.Count);
            list.Dispose();
            Assert.Equal(0, list.Count);
            // An unknown media id gives an empty list, and a token that is already cancelled gives
            // a cancelled task.
            Assert.Equal(0, db.Media.GetReferencesSortedByOwnerTitle(99, "R", CancellationToken.None).Result.Count);
            Assert.True(db.Media.GetReferencesSortedByOwnerTitle(2, "R", new CancellationToken(true)).ContinueWith(t => t.IsCanceled).Result);
        }
    }
}
