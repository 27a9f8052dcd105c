/*
 * xUnit tests of the media collection workspace and the data calls behind it. The UI tests run
 * inside Host.Run and drive the shell as a user would: they click menus and buttons, select
 * thumbnails, choose list types in the combo box and type in the find box. They then assert on
 * captions, count labels, menu states and the root work item's "SelectedMedia" state, using
 * h.Until to wait for work that is published later. The data tests open a fresh copy of the test
 * tree through Open and call MediaManager, the sorted lists, MediaCollection and the list-pane
 * presenter directly. Every expected caption, id and index comes from that fixed tree, so changing
 * Host.Tree means changing these numbers too.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.Sort;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.UI.MediaModule;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.WinForms;
using TaldaTor.Shared.Interfaces;
using Xunit;

namespace MediaModule.Tests
{
    public class CollectionTests
    {
        #region Helpers
        /// <summary>
        /// The thumbnails list, "listViewMedia". Captions and Pick read it in display order.
        /// </summary>
        private static ListView Thumbs(Host h) => h.Find<ListView>("listViewMedia");

        /// <summary>
        /// Item texts in display order, so SequenceEqual checks also test the sort.
        /// </summary>
        private static string[] Captions(Host h) => Thumbs(h).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();

        /// <summary>
        /// Takes the first match by Name under parent. First throws when nothing matches, so a
        /// renamed control fails the test instead of giving null.
        /// </summary>
        private static T In<T>(Control parent, string name) where T : Control => Host.All<T>(parent).First(c => c.Name == name);

        /// <summary>
        /// ActiveSmartPart is the part shown last, so this is the view on top of the deck.
        /// </summary>
        private static Control Deck(Host h) => (Control)h.Find<DeckWorkspace>().ActiveSmartPart;

        private static string Text(Host h, string name) => h.Item(name).Text;

        /// <summary>
        /// Calls a non-public instance method such as OnKeyDown by reflection, choosing the
        /// overload whose one parameter type equals e's runtime type. This is how a test raises an
        /// event the way the control itself would.
        /// </summary>
        private static void Raise(object control, string method, EventArgs e)
        {
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        /// <summary>Selects the thumbnails at these places (as a Ctrl-click would) and lets the selection be published.</summary>
        private static void Pick(Host h, params int[] rows)
        {
            // Holds the captions of the wanted rows in row order, whatever order they were passed
            // in. For example, Pick(h, 3, 0) expects the captions of rows 0 and 3.
            ListView thumbs = Thumbs(h);
            string[] picked = rows.OrderBy(r => r).Select(r => thumbs.Items[r].Text).ToArray();
            // Every item is set, so rows not listed are deselected, and Pick(h) with no rows
            // clears the selection.
            foreach (ListViewItem item in thumbs.Items)
                item.Selected = rows.Contains(item.Index);
            // Waits until the published state holds an IList<IMedia> whose ToString values match
            // the captions in order. A missing or differently typed state makes the ?. chain yield
            // null, and the wait goes on.
            Assert.True(h.Until(() => (h.Root.State["SelectedMedia"] as IList<IMedia>)?.Select(m => m.ToString()).SequenceEqual(picked) == true));
        }

        /// <summary>
        /// The list pane's "lstMedia", read through VirtualListSize and Items[i].
        /// </summary>
        private static ListView Rows(Host h) => In<ListView>(h.Find<MediaCollectionListView>(), "lstMedia");

        /// <summary>Chooses the list type in the combo box as the user does, then a row of it.</summary>
        private static void Show(Host h, MediaListFilterType type, int row = 0)
        {
            // The combo index is the enum value, so MediaListFilterType must follow the order of
            // the combo items.
            var combo = In<ComboBox>(h.Find<MediaCollectionListView>(), "cbxSort");
            combo.SelectedIndex = (int)type;
            // Setting SelectedIndex in code does not raise SelectionChangeCommitted in WinForms,
            // so the commit is raised by hand.
            Raise(combo, "OnSelectionChangeCommitted", EventArgs.Empty);
            // Waits for the new list to fill and select a row before choosing the wanted row.
            // Otherwise that choice could be overwritten.
            Assert.True(h.Until(() => Rows(h).VirtualListSize > 0 && Rows(h).SelectedIndices.Count > 0));
            SelectRow(h, row);
        }

        /// <summary>The test tree with one more media, a walk file, opened without the program; only john.png exists.</summary>
        private static DataManager Open()
        {
            // A new folder on each call keeps tests apart, even when they delete media.
            string dir = Path.Combine(Path.GetTempPath(), "mmc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "media"));
            // Only john.png exists on disk, as an empty file. Every other media file of the tree
            // is missing, which drives the HasMissingItems checks.
            File.WriteAllText(Path.Combine(dir, "media", "john.png"), string.Empty);
            // Renames the Garden caption to 'john smith', so two captions differ only in case.
            // Also adds media 7, a walk file, before the closing media tag.
            File.WriteAllText(Path.Combine(dir, "tree.xml"), Host.Tree.Replace("caption='Garden'", "caption='john smith'").Replace("</media>", "<item id='7' file='media/walk.tap' caption='Walk' /></media>"));
            return DataManager.Open(Path.Combine(dir, "tree.xml"));
        }

        /// <summary>
        /// Comma-joined filtered ids in list order; an empty list gives the empty string.
        /// </summary>
        private static string Ids(IFtmMediaSortedList list) => string.Join(",", list.GetFilteredIds());

        /// <summary>
        /// Blocks on the query task's Result.
        /// </summary>
        private static string Ids(System.Threading.Tasks.Task<IFtmMediaSortedList> query) => Ids(query.Result);

        /// <summary>
        /// Reads every row of the list pane, up to VirtualListSize.
        /// </summary>
        private static string[] RowTexts(Host h) => Enumerable.Range(0, Rows(h).VirtualListSize).Select(i => Rows(h).Items[i].Text).ToArray();

        private static void SelectRow(Host h, int row)
        {
            ListView rows = Rows(h);
            // Clearing first leaves exactly one selected row.
            rows.SelectedIndices.Clear();
            rows.SelectedIndices.Add(row);
            // Pump lets the selection handlers run before the caller asserts.
            h.Pump();
        }
        #endregion

        [Fact]
        public void LoadAddsEntriesAndMediaViewOpensTheCollection()
        {
            // Checks that loading the module adds the Media menu, the View entry and the toolbar
            // button, and opens the collection workspace.
            Host.Run(h =>
            {
                MenuStrip menu = h.Form.MainMenuStrip;
                var view = (ToolStripMenuItem)menu.Items[0];
                var viewItem = (ToolStripMenuItem)view.DropDownItems[0];
                var media = (ToolStripMenuItem)h.Item("mediaMenu");
                // The toolbar is the first non-menu ToolStrip placed directly on the form. Single
                // also checks that it has exactly one "Media" button.
                ToolStripButton button = Host.All<ToolStrip>(h.Form).First(s => s.Parent == h.Form && !(s is MenuStrip)).Items.OfType<ToolStripButton>().Single(b => b.Text == "Media");
                Assert.Equal(Keys.Control | Keys.D4, viewItem.ShortcutKeys);
                Assert.Same(media, menu.Items[1]);
                Assert.Same(menu, media.GetCurrentParent());
                // UIExtensionSite.Add takes the item out of the strip that held it first; if it
                // stayed there, Media could be laid out over the first menu item and this bounds
                // check would fail.
                Assert.True(media.Available && media.Bounds.Left >= view.Bounds.Right, "Media is laid out after View");
                Assert.True(button.Checked && viewItem.Checked);
                Assert.NotEmpty(Host.All<MediaCollectionListView>(Deck(h)));
                Assert.Equal(6, Thumbs(h).Items.Count);
                // The test tree has six media, and the label uses the plural form.
                Assert.Equal("6 items", h.Item("lblItemCount").Text);

                // Another workspace takes over, and the toolbar button brings the media one back.
                h.Root.WorkItems.AddNew<WorkItem>().Activate();
                // While another work item is active, the button and View entry are unchecked and
                // the Media menu is hidden.
                Assert.False(button.Checked || viewItem.Checked || media.Available);
                button.PerformClick();
                h.Pump();
                Assert.True(button.Checked && viewItem.Checked && media.Available);
                Assert.NotEmpty(Host.All<MediaCollectionListView>(Deck(h)));
            });
        }

        [Fact]
        public void ViewDetailsOpensOnTheSelectionAndSortedListAndBackForwardAndMediaViewReturn()
        {
            // Position labels count from one, so picking row 3 of six shows "4 / 6".
            Host.Run(h =>
            {
                Func<string> position = () => Text(h, "lblPosition");
                ToolStripItem back = h.Item("navigateBack"), forward = h.Item("navigateForward");
                // One Back click, then a pump so the deck has switched before any assert.
                Action go = () => { back.PerformClick(); h.Pump(); };
                Pick(h, 3);
                Host.All<Button>(h.Form).First(b => b.Text == "View details").PerformClick();
                h.Pump();
                Assert.Equal("4 / 6", position());
                Assert.Equal("John Smith", In<TextBox>(Deck(h), "textBoxCaption").Text);
                // The details view is the newest point, so only Back is enabled; its tooltip names
                // the point it returns to.
                Assert.True(back.Enabled && !forward.Enabled);
                Assert.Equal("Media Collection", back.ToolTipText);

                // Back shows the collection as it was, Forward details again; neither adds a point.
                go();
                Assert.NotEmpty(Host.All<MediaCollectionListView>(Deck(h)));
                // Back restores the thumbnail selection of that point as well as the view.
                Assert.Equal(new[] { 3 }, Thumbs(h).SelectedIndices.Cast<int>());
                Assert.True(forward.Enabled && !back.Enabled);
                Assert.Equal("Media Details", forward.ToolTipText);
                forward.PerformClick();
                h.Pump();
                Assert.Equal("4 / 6", position());
                Assert.True(back.Enabled && !forward.Enabled);

                go();
                // Row 1 of the category list holds two media, so picking its first shows "1 / 2".
                Show(h, MediaListFilterType.MediaCategory, 1);
                Pick(h, 0);
                // The picture box's context menu is another way into details.
                In<PictureBox>(Deck(h), "imgMedia").ContextMenuStrip.Items["viewDetailsToolStripMenuItem"].PerformClick();
                h.Pump();
                Assert.Equal("1 / 2", position());
                Assert.Equal("Garden", In<TextBox>(Deck(h), "textBoxCaption").Text);

                go();
                Pick(h, 1);
                // Enter on the thumbnails also opens details, here on the second of two media.
                Raise(Thumbs(h), "OnKeyDown", new KeyEventArgs(Keys.Enter));
                h.Pump();
                Assert.Equal("2 / 2", position());
                Assert.Equal("John Smith", In<TextBox>(Deck(h), "textBoxCaption").Text);
                Assert.True(back.ToolTipText == "Media Collection" && !forward.Enabled, "A new point drops the one ahead");

                h.Root.WorkItems.AddNew<WorkItem>().Activate();
                // The Media_View command returns to the details view where it was left, not to a
                // new collection view.
                h.Execute("Media_View");
                Assert.Equal("2 / 2", position());
            });
        }

        [Fact]
        public void EachListTypeShowsItsMediaAndCounts()
        {
            Host.Run(h =>
            {
                // Shows a list and row, waits for the thumbnails to match, then checks the count
                // label: "1 item" for one, "N items" otherwise, including zero.
                Action<MediaListFilterType, int, string[]> check = (type, row, captions) =>
                {
                    Show(h, type, row);
                    Assert.True(h.Until(() => Captions(h).SequenceEqual(captions)), type + " " + row + ": " + string.Join(", ", Captions(h)));
                    Assert.Equal(captions.Length + (captions.Length == 1 ? " item" : " items"), Text(h, "lblItemCount"));
                };
                string[] all = { "Brown family", "Census page", "Garden", "John Smith", "Memories", "Wedding" };
                // Rows 0 to 2 of the All list follow AllList (all, photos, stories). Memories is
                // the only story, so it is missing from row 1.
                check(MediaListFilterType.All, 0, all);
                check(MediaListFilterType.All, 1, new[] { "Brown family", "Census page", "Garden", "John Smith", "Wedding" });
                check(MediaListFilterType.All, 2, new[] { "Memories" });
                check(MediaListFilterType.MediaCategory, 1, new[] { "Garden", "John Smith" });
                // John Smith is selected here so the next checks can see which list changes keep
                // the selection.
                Pick(h, 1);
                // The selection is kept through the lists that hold it; a person list starts with none.
                check(MediaListFilterType.MediaCategory, 3, new[] { "Brown family", "Memories" });
                // Category rows follow the tree's categories, with the uncategorized row last.
                Assert.Equal(new[] { "Documents", "Portraits", "Weddings", GlobalStrings.MediaListUncategorized }, RowTexts(h));
                check(MediaListFilterType.MasterSource, 0, new[] { "Census page" });
                check(MediaListFilterType.MasterSource, 2, new[] { "Brown family", "Garden", "John Smith", "Memories", "Wedding" });
                Assert.Equal(new[] { "1911 Census", "Parish Register", GlobalStrings.MediaListUnlinked }, RowTexts(h));
                // John Smith stays selected through the category and source lists, even after the
                // source list no longer showed him.
                Assert.Equal("John Smith", Thumbs(h).SelectedItems.Cast<ListViewItem>().Single().Text);
                Assert.Equal("1 selected", Text(h, "lblSelectedCount"));
                check(MediaListFilterType.LinkedPerson, 3, new[] { "Memories" });
                // After the person list is shown, nothing is selected.
                Assert.Equal("0 selected", Text(h, "lblSelectedCount"));
                check(MediaListFilterType.LinkedPerson, 4, new[] { "Census page", "Garden", "Wedding" });
                // Person rows here are ordered Brown, Jones, Smith, Smith, with the unlinked row
                // last.
                Assert.Equal(new[] { "William Brown", "Mary Jones", "John Smith", "Robert Smith", GlobalStrings.MediaListUnlinked }, RowTexts(h));
                // The tree colour-codes John, so linked people show the colour column with his colours only.
                Func<int, List<Color>> colors = row => ((PersonColorSubItem)Rows(h).Items[row].SubItems[1]).PersonColors;
                // Row 2 is John Smith, with two colours; row 1, Mary Jones, has none.
                Assert.Equal(new[] { Color.Red, ColorTranslator.FromHtml("#3366CC") }, colors(2));
                Assert.Empty(colors(1));
                Assert.True(Rows(h).Columns[1].Width > 0);
                check(MediaListFilterType.ImmediateFamily, 0, new[] { "John Smith" });
                Assert.Equal(new[] { "John Smith", "Mary Jones", "Robert Smith", GlobalStrings.MediaListUnlinked }, RowTexts(h));
                // The immediate family list hides the colour column, with width 0.
                Assert.Equal(0, Rows(h).Columns[1].Width);

                // History: the media selected in this session, latest first; a row selects it in the whole tree.
                check(MediaListFilterType.All, 0, all);
                // The history gets Memories, then Brown family, on top of John Smith from Pick(h,
                // 1) above.
                Pick(h, 4);
                Pick(h, 0);
                In<MediaCollectionStackView>(h.Find<MediaCollectionListView>(), "btnStack").Items["btnHistory"].PerformClick();
                Assert.True(h.Until(() => RowTexts(h).SequenceEqual(new[] { "Brown family", "Memories", "John Smith" })), string.Join(", ", RowTexts(h)));
                SelectRow(h, 1);
                // Choosing the second history row selects Memories in the full thumbnail list. The
                // list is not narrowed to it, as the next assert shows.
                Assert.True(h.Until(() => Thumbs(h).SelectedItems.Count == 1 && Thumbs(h).SelectedItems[0].Text == "Memories"));
                Assert.Equal(all, Captions(h));
                Assert.Equal("1 selected", Text(h, "lblSelectedCount"));
            });
        }

        [Fact]
        public void FindSelectsTypedTextThenNextAndPrevious()
        {
            Host.Run(h =>
            {
                TextBox find = In<TextBox>(h.Find<MediaCollectionListView>(), "txtFind");
                // Sets the text, then raises a key press on the find box, where the search runs.
                Action<string> type = text =>
                {
                    find.Text = text;
                    Raise(find, "OnKeyDown", new KeyEventArgs(Keys.H));
                };
                // Gives -1 unless exactly one row is selected.
                Func<int> row = () => Rows(h).SelectedIndices.Count == 1 ? Rows(h).SelectedIndices[0] : -1;
                // Rows 0 and 1 both start with "d": the first of them is found.
                h.Data.AddCategory("Deeds");
                Show(h, MediaListFilterType.MediaCategory);
                // Finding a row also selects it, so the thumbnails show that category's media.
                type("wed");
                Assert.True(h.Until(() => row() == 3 && Captions(h).SequenceEqual(new[] { "Wedding" })));
                type("d");
                Assert.True(h.Until(() => row() == 0));
                // Case is ignored: "PORT" finds Portraits at row 2.
                type("PORT");
                Assert.True(h.Until(() => row() == 2));

                Show(h, MediaListFilterType.LinkedPerson);
                // "smi" finds John Smith at row 2. Next moves to Robert Smith at row 3.
                type("smi");
                Assert.True(h.Until(() => row() == 2 && Captions(h).SequenceEqual(new[] { "John Smith" })));
                In<Button>(h.Find<MediaCollectionListView>(), "btnFindNext").PerformClick();
                Assert.True(h.Until(() => row() == 3 && Captions(h).SequenceEqual(new[] { "Memories" })));
                // A second Next finds no later match and leaves the selection on row 3.
                In<Button>(h.Find<MediaCollectionListView>(), "btnFindNext").PerformClick();
                h.Pump();
                Assert.Equal(3, row());
                In<Button>(h.Find<MediaCollectionListView>(), "btnFindPrev").PerformClick();
                Assert.True(h.Until(() => row() == 2));
                // Down in the find box moves the list one row and clears the find text.
                Raise(find, "OnKeyDown", new KeyEventArgs(Keys.Down));
                Assert.True(h.Until(() => row() == 3));
                Assert.Equal(string.Empty, find.Text);
            });
        }

        [Fact]
        public void SelectedThumbnailsReachTheEditPaneCountsMenuAndState()
        {
            Host.Run(h =>
            {
                // Menu items are looked up by name through the host.
                Func<string, ToolStripMenuItem> menu = name => (ToolStripMenuItem)h.Item(name);
                TextBox caption = In<TextBox>(Deck(h), "textBoxCaption");
                Pick(h, 0);
                Assert.Equal("Brown family", caption.Text);
                Assert.Equal("1 selected", Text(h, "lblSelectedCount"));
                // With one media selected, its caption fills the edit pane and the single-item
                // commands are on. Brown family is the one shown as private.
                Assert.True(menu("menuPrivatizeMedia").Checked && menu("menuRenameMedia").Enabled && menu("menuViewDetails").Enabled);

                Pick(h, 0, 1);
                Assert.Equal("2 selected", Text(h, "lblSelectedCount"));
                // With two selected, the edit pane keeps the first caption. Rename and the private
                // tick need exactly one; delete and print work on many, while print media stays
                // off.
                Assert.Equal("Brown family", caption.Text);
                Assert.False(menu("menuPrivatizeMedia").Checked || menu("menuRenameMedia").Enabled);
                Assert.True(menu("menuDeleteMedia").Enabled && menu("menuPrint").Enabled && !menu("menuPrintMedia").Enabled);

                Pick(h, 2);
                Assert.Equal("Garden", caption.Text);
                // For Garden alone, Find missing media is enabled and Open media is not.
                Assert.True(menu("menuFindMissingMedia").Enabled && !menu("menuOpenMedia").Enabled);

                // An empty pick clears the caption and turns off every command that needs a
                // selection.
                Pick(h);
                Assert.Equal("0 selected", Text(h, "lblSelectedCount"));
                Assert.Equal(string.Empty, caption.Text);
                Assert.False(menu("menuDeleteMedia").Enabled || menu("menuViewDetails").Enabled || menu("menuPrint").Enabled);
            });
        }

        [Fact]
        public void ThumbnailSizeMenuResizesThumbnailsChecksItAndStoresIt()
        {
            Host.Run(h =>
            {
                // Size items are named "menuThumbnailSize" plus the size name.
                Func<string, ToolStripMenuItem> menu = name => (ToolStripMenuItem)h.Item("menuThumbnailSize" + name);
                Assert.True(menu("Medium").Checked);
                // The default is Medium, with 96-pixel-wide thumbnails.
                Assert.Equal(96, Thumbs(h).LargeImageList.ImageSize.Width);
                menu("Large").PerformClick();
                h.Pump();
                Assert.Equal(128, Thumbs(h).LargeImageList.ImageSize.Width);
                // Exactly one size item is ticked at a time.
                Assert.Equal(new[] { false, false, false, true, false }, new[] { "Icon", "Small", "Medium", "Large", "ExtraLarge" }.Select(n => menu(n).Checked));
                // The setting is stored as the MediaSize value cast to int as soon as it is
                // chosen.
                Assert.Equal((int)MediaSize.Large, FTM.Shared.Settings.Default.MediaSizeInTabPanel);
                menu("Icon").PerformClick();
                h.Pump();
                Assert.Equal(32, Thumbs(h).LargeImageList.ImageSize.Width);
                Assert.True(menu("Icon").Checked && !menu("Large").Checked);
                Assert.Equal((int)MediaSize.Icon, FTM.Shared.Settings.Default.MediaSizeInTabPanel);
                // A new size reloads the image list but keeps all six thumbnails.
                Assert.Equal(6, Thumbs(h).Items.Count);

                // A normal close stores the values as set, and the next start ticks the stored size.
                h.Form.Close();
                // Reload reads what Close saved, so these asserts check the stored values and not
                // the in-memory ones.
                FTM.Shared.Settings.Default.Reload();
                Assert.Equal((int)MediaSize.Icon, FTM.Shared.Settings.Default.MediaSizeInTabPanel);
                Assert.Equal(3, FTM.Shared.Settings.Default.LastUsedWS);
                Assert.Equal(Color.FromArgb(230, 228, 208), FTM.Shared.Settings.Default.BackgroundPanel);
                // A second form on the same tree must take its tick and its 32-pixel thumbnails
                // from the stored size.
                using (var again = new Shell.MainForm(DataManager.Open(h.TreePath)))
                {
                    again.Show();
                    h.Pump();
                    var sizes = (ToolStripMenuItem)((ToolStripMenuItem)again.MainMenuStrip.Items["mediaMenu"]).DropDownItems["menuThumbnailSize"];
                    Assert.Equal(new[] { true, false }, new[] { "Icon", "Medium" }.Select(n => ((ToolStripMenuItem)sizes.DropDownItems["menuThumbnailSize" + n]).Checked));
                    Assert.Equal(32, In<ListView>(again, "listViewMedia").LargeImageList.ImageSize.Width);
                }
            });
        }

        [Fact]
        public void MediaQueriesKeepTheirKindCategoryOrLinksSortedByCaptionThenId()
        {
            DataManager data = Open();
            MediaManager m = data.Media;
            // Lists come sorted by caption, then id. The rename in Open makes two captions equal
            // apart from case, so the id decides their order.
            Assert.Equal("4,3,1,6,5,7,2", Ids(m.GetSortedAssociatedMediaFilteredByCategory(GlobalStrings.CategoryAll, MediaFileFilter.All)));
            // Unsorted here: all seven ids in id order.
            Assert.Equal("1,2,3,4,5,6,7", Ids(m.GetSortedAssociatedMedia(MediaFileFilter.All, false, false)));
            // Photos leave out story 5 and walk 7.
            Assert.Equal("4,3,1,6,2", Ids(m.GetSortedPhotosMedia(MediaFileFilter.All)));
            Assert.Equal("5", Ids(m.GetSortedStoriesMedia(MediaFileFilter.All)));
            Assert.Equal("5", Ids(m.GetSortedAssociatedMediaFilteredByCategory(GlobalStrings.CategoryAll, MediaFileFilter.Stories)));
            Assert.Equal("1,6", Ids(m.GetSortedAssociatedMediaFilteredByCategory("Portraits", MediaFileFilter.All)));
            // Uncategorized media come out the same from their own query and from the category
            // query given MediaListUncategorized.
            Assert.Equal("4,5,7", Ids(m.GetSortedUncategorizedMedia(MediaFileFilter.All)));
            Assert.Equal("4,5,7", Ids(m.GetSortedAssociatedMediaFilteredByCategory(GlobalStrings.MediaListUncategorized, MediaFileFilter.All)));
            Assert.Equal("4,1,6,5,7,2", Ids(m.GetSortedUnlinkedMasterSourceMedia(MediaFileFilter.All)));
            Assert.Equal("3,6,7,2", Ids(m.GetSortedUnlinkedPersonMedia(MediaFileFilter.All)));

            // A container's media include those of its facts or citations only with children.
            Func<IMediaContainer, bool, string> linked = (c, children) => Ids(c.Media.GetSortedAssociatedMedia(MediaFileFilter.All, true, children));
            Assert.Equal("2", linked((IMediaContainer)data.Relationships.Get(1), true));
            Assert.Equal("3", linked((IMediaContainer)data.MasterSources.Get(1), true));
            // Master source 1 has no media of its own: 3 comes only through its children.
            Assert.Equal(string.Empty, linked((IMediaContainer)data.MasterSources.Get(1), false));
            Assert.Equal("5", linked((IMediaContainer)data.People.Get(3), true));
        }

        [Fact]
        public void SortedListCountsReferencesAndTakesFilteredIds()
        {
            DataManager data = Open();
            IFtmMediaSortedList list = data.Media.GetSortedAssociatedMediaFilteredByCategory(GlobalStrings.CategoryAll, MediaFileFilter.All).Result;
            // Clearing the returned id list leaves Count at 7.
            list.GetFilteredIds().Clear();
            Assert.Equal(7, list.Count);
            // Duplicates and the unknown id 99 are dropped, and the rest keep the list's sort
            // order. 5 comes before 2 in 4,3,1,6,5,7,2, so the result is "5,2".
            list.SetFilteredIds(new List<int> { 2, 5, 2, 99 }).Wait();
            Assert.Equal("5,2", Ids(list));
            Assert.True(list.Contains(2) && !list.Contains(1) && list[2] == null && list.IndexOf(99) == -1);
            data.DeleteMedia(data.Media.Get((MediaID)5));
            // Update rebuilds the list without deleted media 5, and the earlier filter no longer
            // applies.
            list.Update().Wait();
            Assert.Equal("4,3,1,6,7,2", Ids(list));

            // The list is reference counted. With an extra reference, the first Dispose keeps the
            // data; the second empties it, and Update does not fill it again.
            list.AddRef();
            list.Dispose();
            Assert.Equal(6, list.Count);
            list.Dispose();
            Assert.Equal(0, list.Count);
            list.Update().Wait();
            Assert.Equal(0, list.Count);

            // The history's fixed list keeps the given order and drops deleted media on update.
            var fixedList = new FtmMediaSortedFromList(new MediaList(new[] { data.Media.Get((MediaID)2), data.Media.Get((MediaID)1) }));
            Assert.Equal("2,1", Ids(fixedList));
            data.DeleteMedia(data.Media.Get((MediaID)2));
            fixedList.Update().Wait();
            Assert.Equal("1", Ids(fixedList));
        }

        [Fact]
        public void MediaCollectionHasRulesAndHoldsOneListReference()
        {
            DataManager data = Open();
            Func<int, IMedia> media = id => data.Media.Get((MediaID)id);
            var collection = new MediaCollection();
            // A new collection has no list and no selection, so every rule is false.
            Assert.False(collection.HasItems || collection.HasSelected || collection.HasImages || collection.HasMissingItems || collection.HasSelectedAwalk);

            IFtmMediaSortedList stories = data.Media.GetSortedStoriesMedia(MediaFileFilter.All).Result;
            collection.SortedList = stories;
            // The caller's reference is released, yet the collection still has items, so the
            // setter holds a reference of its own.
            stories.Dispose();
            Assert.True(collection.HasItems);
            Assert.False(collection.HasImages);
            // Setting the same list again leaves its count at 1.
            collection.SortedList = collection.SortedList;
            Assert.Equal(1, stories.Count);

            collection.Selected = new List<IMedia> { media(1) };
            Assert.True(collection.HasSelected);
            Assert.False(collection.HasMultipleSelected || collection.HasMissingItems || collection.HasSelectedAwalk);
            collection.Selected = new List<IMedia> { media(1), media(6) };
            // Only john.png exists on disk, so media 1 alone is not missing, but adding media 6
            // brings in a missing file.
            Assert.True(collection.HasMultipleSelected && collection.HasMissingItems);
            collection.Selected = new List<IMedia> { media(7) };
            // Media 7 is the walk file added by Open.
            Assert.True(collection.HasSelectedAwalk);
            Assert.NotSame(collection.Selected, collection.CloneSelected());

            collection.SortedList = data.Media.GetSortedPhotosMedia(MediaFileFilter.All).Result;
            Assert.True(collection.HasImages);
            // Replacing the list releases the collection's reference, which empties the stories
            // list.
            Assert.Equal(0, stories.Count);
            collection.Reset();
            Assert.False(collection.HasItems || collection.HasSelected);
            Assert.Empty(collection.CloneSelected());
        }

        [Fact]
        public void ListPaneFindsSourcesAndPeopleAndFollowsTheChosenCategoryAndPerson()
        {
            DataManager data = Open();
            SortedMasterSourceList sources = data.GetSortedMasterSources();
            // Source search ignores case and the start index is inclusive: from row 1, "r" finds
            // row 1 itself.
            Assert.Equal(0, sources.FindFirstIndex("CENSUS"));
            Assert.Equal(1, sources.FindNextIndex("r", 1));
            // Searching back from 5, past the last row, still finds row 0. Searching forward never
            // wraps, so "1911" from row 1 gives -1.
            Assert.Equal(0, sources.FindPrevIndex("1911", 5));
            Assert.Equal(-1, sources.FindNextIndex("1911", 1));
            Assert.Equal(-1, sources.FindFirstIndex(string.Empty));

            SortedPersonList people = data.GetSortedPeople(false);
            Assert.Equal("William Brown", people[0].ToString());
            // With true, "jo" matches Mary Jones at 1 and John Smith at 2. Next from 3 and Prev
            // from 0 find nothing.
            Assert.Equal(1, people.FindFirstIndexAmongName("jo", true));
            Assert.Equal(2, people.FindNextIndexAmongName("jo", 2, true));
            Assert.Equal(-1, people.FindNextIndexAmongName("jo", 3, true));
            Assert.Equal(2, people.FindPrevIndexAmongName("jo", 9, true));
            Assert.Equal(-1, people.FindPrevIndexAmongName("jo", 0, true));
            // With false, "jo" finds nothing, while the full "Robert Sm" finds row 3.
            Assert.Equal(-1, people.FindFirstIndexAmongName("jo", false));
            Assert.Equal(3, people.FindFirstIndexAmongName("Robert Sm", false));

            var presenter = new MediaCollectionListViewPresenter { DataService = data };
            // Category indexes count from 0 over the category rows. An unknown name goes back to
            // 0.
            Assert.Equal(3, presenter.GetMediaCategory());
            presenter.SelectMediaCategory("Weddings");
            Assert.Equal(2, presenter.CurrentCategory);
            presenter.SelectMediaCategory(GlobalStrings.MediaListUncategorized);
            Assert.Equal(3, presenter.CurrentCategory);
            presenter.SelectMediaCategory("Gone");
            Assert.Equal(0, presenter.CurrentCategory);
            Assert.Equal(3, presenter.GetMediaImmediateFamily(true));
            // Choosing person 4 changes GetMediaImmediateFamily from 3 to 1.
            presenter.OnPersonSelected(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(data.People.Get(4), false)));
            Assert.Equal(1, presenter.GetMediaImmediateFamily(true));
            presenter.GetMediaAll(true);
            Assert.Equal(new[] { GlobalStrings.CategoryAll, GlobalStrings.Photos, GlobalStrings.Stories }, presenter.AllList);
        }
    }
}
