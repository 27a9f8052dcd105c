/*
 * Tests the media module's editing paths through the running program and through the data layer
 * beneath it. The Jobs tests run the whole program inside Host.Run. They drive the facts and
 * details views with the helpers, then check the window's controls and the item element saved in
 * the tree file through Host.Saved. The Rules tests open DataManager, the edit command, ImageUtils
 * or the watermark view model directly on their own temporary tree files. Tests that replace the
 * static FindMediaHelper.LocateFile delegate restore it in a finally block, so later tests see the
 * original.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Xml.Linq;
using FTM.Data;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Media;
using FTM.Media;
using FTM.Shared;
using FTM.Shared.Controls.WatermarkMediaPanel;
using FTM.Shared.ViewModels;
using FTM.UI.MediaModule;
using Microsoft.Practices.CompositeUI;
using TaldaTor.Shared.Interfaces;
using Xunit;
using Icons = FTM.Shared.Controls.ImageProcessing.ImageUtils;

namespace MediaModule.Tests
{
    public class EditTests
    {
        #region Helpers
        /// <summary>
        /// Sets Selected on every list item, true only where the text matches, so exactly one item
        /// stays selected. It then waits up to five seconds for the caption box to show that
        /// caption, so later steps act on the loaded item. A caption that no item has fails the
        /// assertion.
        /// </summary>
        private static void Select(Host h, string caption)
        {
            foreach (ListViewItem item in h.Find<ListView>("listViewMedia").Items)
                item.Selected = item.Text == caption;
            Assert.True(h.Until(() => h.Find<TextBox>("textBoxCaption").Text == caption));
        }

        /// <summary>
        /// Searches the owner's whole control tree depth first through Host.All. First throws when
        /// no control has that name, so use it only for controls that must exist.
        /// </summary>
        private static T Get<T>(Control owner, string name) where T : Control
        {
            return Host.All<T>(owner).First(c => c.Name == name);
        }

        /// <summary>
        /// Clicks the main window's button found by its text, then pumps 300 ms so the details view
        /// is built. It returns the first such view in the window, or null if none appeared.
        /// </summary>
        private static MediaDetailsEditMediaView Details(Host h)
        {
            Host.All<Button>(h.Form).First(b => b.Text == "View details").PerformClick();
            h.Pump();
            return h.Find<MediaDetailsEditMediaView>();
        }

        // Each box is left by focusing the next one, which is when the views save.
        private static void Edit(Host h, Control view, string caption, string date, string description)
        {
            // Values and box names pair by index: caption, then date, then description.
            var values = new[] { caption, date, description };
            var names = new[] { "textBoxCaption", "textBoxDate", "textBoxDescription" };
            for (int i = 0; i < 3; i++)
            {
                TextBox box = Get<TextBox>(view, names[i]);
                // Focusing box i+1 is what leaves box i, so each value is typed into a box that
                // has focus and is saved on the next pass.
                box.Focus();
                box.Text = values[i];
            }
            // Refocusing the caption box leaves the description box; without it the description
            // would never be saved.
            Get<TextBox>(view, names[0]).Focus();
            // Pumping lets the saves run before callers read the tree file.
            h.Pump();
        }

        private static WatermarkMediaPanelVm Vm(Control view)
        {
            // The WPF panel sits in an ElementHost. Its Child is cast to WatermarkMediaPanel and
            // its DataContext to WatermarkMediaPanelVm, so any other child or context throws
            // InvalidCastException.
            return (WatermarkMediaPanelVm)((WatermarkMediaPanel)Get<ElementHost>(view, "hostWatermarkMediaPanel").Child).DataContext;
        }

        private static string[] ListTexts(Host h)
        {
            // Captions of all media list items, in list order.
            return h.Find<ListView>("listViewMedia").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        private static string TreeFile(bool readOnly = false)
        {
            // Each call makes a uniquely named temp folder with an empty media subfolder and
            // writes Host.Tree to its tree.xml. Unlike Host.Start, it writes no media files, so
            // tests create the ones they need.
            string dir = Path.Combine(Path.GetTempPath(), "mm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "media"));
            string path = Path.Combine(dir, "tree.xml");
            File.WriteAllText(path, Host.Tree);
            if (readOnly)
                File.SetAttributes(path, FileAttributes.ReadOnly);
            return path;
        }

        private static IMedia Media(DataManager data, int id)
        {
            // Wraps the number in MediaID for the lookup; for example, 6 is the Garden item in
            // Host.Tree.
            return data.Media.Get(new MediaID(id));
        }
        #endregion

        #region Jobs
        [Fact]
        public void EditCaptionDateAndDescriptionInFactsTabAndDetailsSavesAndUpdatesOtherViews()
        {
            Host.Run(h =>
            {
                Select(h, "Wedding");
                Edit(h, h.Find<MediaCollectionEditMediaView>(), "The wedding", "1898", "Church steps");
                // Item 2 is Wedding. The caption and date are attributes of the item element,
                // while the description is a child element, so they are read differently.
                var saved = h.Saved(2);
                Assert.Equal(new[] { "The wedding", "1898", "Church steps" }, new[] { (string)saved.Attribute("caption"), (string)saved.Attribute("date"), (string)saved.Element("description") });
                // lblCaption lies outside the facts view, so its text shows the new caption
                // reached a view other than the one edited.
                Assert.Equal("The wedding", h.Find<Label>("lblCaption").Text);
                Assert.Contains("The wedding", ListTexts(h));

                var details = Details(h);
                Assert.Equal("Church steps", Get<TextBox>(details, "textBoxDescription").Text);
                // A change of case alone is a change.
                Edit(h, details, "Wedding day", "June 1898", "church STEPS");
                saved = h.Saved(2);
                Assert.Equal(new[] { "Wedding day", "June 1898", "church STEPS" }, new[] { (string)saved.Attribute("caption"), (string)saved.Attribute("date"), (string)saved.Element("description") });

                // The collection view must show the values saved from details, not the ones it
                // held before.
                h.Execute("Media_ViewCollection");
                var facts = h.Find<MediaCollectionEditMediaView>();
                Assert.Equal("Wedding day", Get<TextBox>(facts, "textBoxCaption").Text);
                Assert.Equal("June 1898", Get<TextBox>(facts, "textBoxDate").Text);
                Assert.Contains("Wedding day", ListTexts(h));

                // Text a box holds is drawn in the text colour; the designers' grey is the empty box's.
                TextBox date = Get<TextBox>(facts, "textBoxDate");
                // The colour follows the Text assignment at once, with no pump in between.
                Assert.Equal(SystemColors.WindowText, date.ForeColor);
                date.Text = string.Empty;
                Assert.Equal(SystemColors.GrayText, date.ForeColor);
            });
        }

        [Fact]
        public void EditCategoriesShowsTheChoiceInTheCategoriesLabel()
        {
            Host.Run(h =>
            {
                Select(h, "Wedding");
                // The answer is queued before the click, because a modal dialog blocks the click
                // until it closes. Host's 50 ms timer finds the visible dialog and runs the queued
                // answer on it.
                h.OnDialog(f =>
                {
                    var list = Get<CheckedListBox>(f, "checkedListBoxCategories");
                    // Wedding's only category is Weddings. This checks Documents, unchecks
                    // Weddings and adds Family, leaving Documents and Family as the assertions
                    // expect.
                    list.SetItemChecked(list.Items.IndexOf("Documents"), true);
                    list.SetItemChecked(list.Items.IndexOf("Weddings"), false);
                    Get<TextBox>(f, "textBoxNewCategory").Text = "Family";
                    Get<Button>(f, "buttonAddCategory").PerformClick();
                    Get<Button>(f, "buttonOK").PerformClick();
                });
                var facts = h.Find<MediaCollectionEditMediaView>();
                Get<Button>(facts, "buttonEditCategories").PerformClick();
                h.Pump();
                // The label joins the names with a comma and a space, and the file holds one
                // category element per name, in the same order.
                Assert.Equal("Documents, Family", Get<Label>(facts, "labelCategoriesList").Text);
                Assert.Equal(new[] { "Documents", "Family" }, h.Saved(2).Elements("category").Select(e => e.Value));

                // The dialog opened from details starts from the saved categories, so unchecking
                // Family leaves only Documents.
                var details = Details(h);
                h.OnDialog(f =>
                {
                    var list = Get<CheckedListBox>(f, "checkedListBoxCategories");
                    list.SetItemChecked(list.Items.IndexOf("Family"), false);
                    Get<Button>(f, "buttonOK").PerformClick();
                });
                Get<Button>(details, "buttonEditCategories").PerformClick();
                h.Pump();
                Assert.Equal("Documents", Get<Label>(details, "labelCategoriesList").Text);
                Assert.Equal(new[] { "Documents" }, h.Saved(2).Elements("category").Select(e => e.Value));
            });
        }

        [Fact]
        public void PrivateAndWatermarkThroughThePanelViewModelAreSaved()
        {
            Host.Run(h =>
            {
                // Loading a private, watermarked item into the panel must not write it back.
                Select(h, "Brown family");
                // Item 4 carries private='true' and watermark='1' in the tree, so the panel shows
                // it as private.
                Assert.True(Vm(h.Find<MediaCollectionEditMediaView>()).IsMediaPrivate);
                Select(h, "Wedding");
                // Leaving item 4 must not save it: the file still equals the written tree text
                // exactly.
                Assert.Equal(Host.Tree, File.ReadAllText(h.TreePath));

                var vm = Vm(h.Find<MediaCollectionEditMediaView>());
                // Each setter saves at once, so the file is read with no pump in between.
                vm.IsMediaPrivate = true;
                vm.SelectedWatermarkName = "Private";
                vm.UseWatermark = true;
                Assert.Equal("true", (string)h.Saved(2).Attribute("private"));
                // After both setters, the watermark attribute holds 2, the id of the watermark
                // named Private in the tree.
                Assert.Equal("2", (string)h.Saved(2).Attribute("watermark"));

                // The details view loads the saved state. Turning both flags off removes the two
                // attributes instead of writing false, and the item in memory follows.
                vm = Vm(Details(h));
                Assert.True(vm.IsMediaPrivate && vm.UseWatermark);
                vm.IsMediaPrivate = false;
                vm.UseWatermark = false;
                Assert.Null(h.Saved(2).Attribute("private"));
                Assert.Null(h.Saved(2).Attribute("watermark"));
                Assert.False(Media(h.Data, 2).IsPrivate);
            });
        }

        [Fact]
        public void MissingFileIsShownNotFoundAndLocatedThroughFindMediaHelper()
        {
            // Kept so the finally block can put the original delegate back even when the test
            // fails.
            Func<IMedia, string> locate = FindMediaHelper.LocateFile;
            try
            {
                Host.Run(h =>
                {
                    Select(h, "Garden");
                    var facts = h.Find<MediaCollectionEditMediaView>();
                    var link = Get<LinkLabel>(facts, "linkLabelFilename");
                    // Host.Start writes no garden.png, so the link starts with the not-found
                    // warning formatted with an empty name, and it is red.
                    Assert.StartsWith(string.Format(GlobalStrings.FileNotFoundWarning, ""), link.Text);
                    Assert.Equal(Color.Red, link.LinkColor);

                    // A real 20x20 PNG under another name stands in for the file the user would
                    // pick; the delegate returns it without asking anyone.
                    string found = Path.Combine(Path.GetDirectoryName(h.TreePath), "media", "garden2.png");
                    using (var bitmap = new Bitmap(20, 20))
                        bitmap.Save(found, ImageFormat.Png);
                    FindMediaHelper.LocateFile = m => found;
                    // OnLinkClicked is protected, so reflection raises LinkClicked as a click on
                    // the first link would.
                    typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
                    h.Pump();

                    // The file attribute is stored relative to the tree's folder with forward
                    // slashes, while Filename in memory is the full path.
                    Assert.Equal("media/garden2.png", (string)h.Saved(6).Attribute("file"));
                    Assert.Equal(found, Media(h.Data, 6).Filename);
                    Assert.Equal("garden2.png", link.Text);
                    Assert.Equal(Color.Blue, link.LinkColor);
                    Assert.Equal(Path.GetDirectoryName(found), Get<LinkLabel>(facts, "labelLocationPath").Text);

                    // The watcher follows the file on disk; details shows the same links, in full at the default size.
                    File.Move(found, found + ".moved");
                    // The view's file watcher turns the link red again; Until waits for the
                    // watcher's event to reach the UI thread.
                    Assert.True(h.Until(() => link.LinkColor == Color.Red));
                    var folder = Get<LinkLabel>(Details(h), "labelLocationPath");
                    Assert.Equal(Path.GetDirectoryName(found), folder.Text);
                    Control pane = h.Find<SplitContainer>().Panel1;
                    // The folder label's rectangle, taken to screen and back into Panel1's client
                    // coordinates, must lie wholly inside that panel.
                    Assert.True(pane.ClientRectangle.Contains(pane.RectangleToClient(folder.RectangleToScreen(folder.ClientRectangle))));

                    // Closing the tree disposes the details view's watcher with the view.
                    var watcher = (FileSystemWatcher)typeof(MediaDetailsEditMediaView).GetField("fileWatcher", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(h.Find<MediaDetailsEditMediaView>());
                    // The Disposed event on the watcher read from the private field shows it was
                    // disposed with the view.
                    bool disposed = false;
                    watcher.Disposed += (s, e) => disposed = true;
                    MediaCommandTests.Record(h).Close();
                    // The pump lets disposal run before the check.
                    h.Pump();
                    Assert.True(disposed);
                });
            }
            finally
            {
                FindMediaHelper.LocateFile = locate;
            }
        }

        [Fact]
        public void ReadOnlyTreeTurnsOffEditingAddDeleteAndTheMenus()
        {
            Host.Run(h =>
            {
                Select(h, "Wedding");
                // These editing controls, including the watermark panel's host and the filename
                // link, are checked in both views.
                var names = new[] { "textBoxCaption", "textBoxDate", "textBoxDescription", "buttonEditCategories", "hostWatermarkMediaPanel", "linkLabelFilename" };
                var facts = h.Find<MediaCollectionEditMediaView>();
                Assert.All(names, n => Assert.False(Get<Control>(facts, n).Enabled, n));
                Assert.False(h.Find<Button>("buttonAdd").Enabled);
                Assert.False(h.Find<Button>("buttonDelete").Enabled);

                var strip = h.Find<PictureBox>("imgMedia").ContextMenuStrip;
                strip.Show(h.Find<PictureBox>("imgMedia"), Point.Empty);
                // The menu is shown directly; on a read-only tree it must not still be visible
                // after 100 ms of pumping.
                h.Pump(100);
                Assert.False(strip.Visible);

                var menu = (ToolStripMenuItem)h.Item("mediaMenu");
                menu.ShowDropDown();
                h.Pump();
                Assert.All(new[] { "menuAddMedia", "menuRenameMedia", "menuCategorizeMedia", "menuPrivatizeMedia", "menuDeleteMedia", "menuPasteMedia", "menuLinkMediaToPerson", "menuLinkMediaToCitation", "menuPrint" },
                    n => Assert.False(menu.DropDownItems[n].Enabled, n));
                // Among the items checked, menuOpenMedia alone stays enabled.
                Assert.True(menu.DropDownItems["menuOpenMedia"].Enabled);
                menu.HideDropDown();

                var details = Details(h);
                Assert.All(names, n => Assert.False(Get<Control>(details, n).Enabled, n));
                // The links' toolbar stays off once the links have loaded.
                var links = h.Find<MediaDetailsPeoplePlaceView>();
                // Waiting for the list to be enabled marks the end of loading, so the toolbar is
                // checked after the links have loaded and not before.
                Assert.True(h.Until(() => Get<ListView>(links, "lstLinks").Enabled));
                Assert.False(Get<ToolStrip>(links, "toolStrip").Enabled);
                // Nothing was written: the file still equals the tree text.
                Assert.Equal(Host.Tree, File.ReadAllText(h.TreePath));
            }, readOnly: true);
        }
        #endregion

        #region Rules
        [Fact]
        public void DataManagerCommitsEditsToTheFileAndRefusesOnAReadOnlyTree()
        {
            // No window is involved here: item 3 and item 6's filename are edited, then a second
            // DataManager rereads the file to show the changes were written.
            string path = TreeFile();
            var data = DataManager.Open(path);
            IMedia media = Media(data, 3);
            media.Caption = "Census";
            // An empty date must survive the round trip as an empty string.
            media.Date = "";
            media.IsPrivate = true;
            data.SetWatermark(media, 2);
            // Census is not yet a tree category; after the save it also appears in the reopened
            // tree's list.
            data.SetCategories(media, new[] { "Documents", "Census" });
            // A path in a subfolder of the tree's folder is stored relative, as media/sub/g.png.
            data.SetFilename(Media(data, 6), Path.Combine(Path.GetDirectoryName(path), "media", "sub", "g.png"));

            var again = DataManager.Open(path);
            IMedia read = Media(again, 3);
            // WatermarkId reads back as a long, hence 2L.
            Assert.Equal(new object[] { "Census", "", true, 2L }, new object[] { read.Caption, read.Date, read.IsPrivate, read.WatermarkId });
            Assert.Equal(new[] { "Documents", "Census" }, read.Categories);
            Assert.Contains("Census", again.Categories);
            Assert.Contains("file=\"media/sub/g.png\"", File.ReadAllText(path));
            // Unrelated data, such as person 1's colors attribute, must come through the save
            // unchanged.
            Assert.Contains("colors=\"Red,#3366CC\"", File.ReadAllText(path));

            string locked = TreeFile(readOnly: true);
            var readOnly = DataManager.Open(locked);
            Assert.True(readOnly.IsReadOnly);
            // On a read-only file both a setter and Commit throw InvalidOperationException, and
            // the file still equals the tree text.
            Assert.Throws<InvalidOperationException>(() => readOnly.SetPrivate(Media(readOnly, 1), true));
            Assert.Throws<InvalidOperationException>(() => readOnly.Commit());
            Assert.Equal(Host.Tree, File.ReadAllText(locked));
        }

        [Fact]
        public void EditCommandCommitsOnDisposeOnlyWhenAnItemChanged()
        {
            string path = TreeFile();
            var data = DataManager.Open(path);
            IMedia one = Media(data, 1), garden = Media(data, 6);
            // Reads an attribute straight from the file, so each check sees only what was
            // committed.
            Func<IMedia, string, string> saved = (m, name) => (string)XDocument.Load(path).Descendants("item").First(e => (int)e.Attribute("id") == (int)m.ID).Attribute(name);

            // Garden is changed but never given to a command, so disposing a command for item 1
            // must not save it.
            garden.Caption = "Unsaved";
            using (MediaCommandCreator.Create<CommandEditMedia>(new List<IMedia> { one }))
            {
            }
            Assert.Equal("Garden", saved(garden, "caption"));

            // With false and true after the list, the caption changed inside the block is not
            // written.
            using (MediaCommandCreator.Create<CommandEditMedia>(new List<IMedia> { one }, null, false, true))
                one.Caption = "Not committed";
            Assert.Equal("John Smith", saved(one, "caption"));

            // With true and false, disposing writes even though nothing changed inside the block,
            // so the caption left over from the previous block is saved.
            using (MediaCommandCreator.Create<CommandEditMedia>(new List<IMedia> { one }, null, true, false))
            {
            }
            Assert.Equal("Not committed", saved(one, "caption"));

            // A command made with no items takes them later through UpdateCommand, and the date
            // set before that call is saved on dispose.
            using (var command = MediaCommandCreator.Create<CommandEditMedia>())
            {
                one.Date = "1901";
                command.UpdateCommand(new[] { one });
            }
            Assert.Equal("1901", saved(one, "date"));

            // The first Dispose commits the description. After the file is deleted, the second
            // must not write again, so the file stays absent.
            var edit = MediaCommandCreator.Create<CommandEditMedia>(new List<IMedia> { one });
            one.Description = "Changed";
            edit.Dispose();
            File.Delete(path);
            edit.Dispose();
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void ImageUtilsTellImagesAndGivePicturesForImagesOtherFilesAndMissingFiles()
        {
            // The checks ignore the case of the extension and look only at the last one; null is
            // not an image.
            Assert.True(ImageUtils.IsImage(@"C:\a\photo.JPG"));
            Assert.False(ImageUtils.IsImage("photo.png.txt"));
            Assert.False(ImageUtils.IsImage(null));
            Assert.True(ImageUtils.IsTap("walk.TAP"));
            Assert.False(ImageUtils.IsTap("walk.png"));

            string path = TreeFile();
            string dir = Path.Combine(Path.GetDirectoryName(path), "media");
            using (var bitmap = new Bitmap(40, 30))
                bitmap.Save(Path.Combine(dir, "john.png"), ImageFormat.Png);
            File.WriteAllText(Path.Combine(dir, "story.txt"), "text");
            File.WriteAllText(Path.Combine(dir, "census.png"), "not an image");
            var data = DataManager.Open(path);

            Assert.Null(Icons.GetMediaImage(null));
            // Item 1 is a real 40x30 PNG. It comes back at its own size, and a second call returns
            // the same cached object.
            Image photo = Icons.GetMediaImage(Media(data, 1));
            Assert.Equal(new Size(40, 30), photo.Size);
            Assert.Same(photo, Icons.GetMediaImage(Media(data, 1)));
            // Item 5 is a text file, item 6 has no file, and item 3 is a .png that holds text.
            // Each gives a 64x64 picture, and the text-file and missing-file pictures differ.
            Image story = Icons.GetMediaImage(Media(data, 5)), missing = Icons.GetMediaImage(Media(data, 6)), broken = Icons.GetMediaImage(Media(data, 3));
            Assert.Equal(new Size(64, 64), story.Size);
            Assert.Equal(new Size(64, 64), missing.Size);
            Assert.NotSame(story, missing);
            Assert.Equal(new Size(64, 64), broken.Size);

            using (var bitmap = new Bitmap(50, 20))
                bitmap.Save(Path.Combine(dir, "john.png"), ImageFormat.Png);
            // john.png is overwritten at 50x20, and RefreshThumbnail returns the new size.
            Assert.Equal(new Size(50, 20), Icons.RefreshThumbnail(Media(data, 1)).Size);
            Icons.ClearIconCache();
            // After ClearIconCache, the missing-file picture is built anew as a different object.
            Assert.NotSame(missing, Icons.GetMediaImage(Media(data, 6)));
        }

        [Fact]
        public void WatermarkPanelViewModelNotifiesRealChangesOnly()
        {
            var data = DataManager.Open(TreeFile());
            // The names come from the tree's watermarks in the tree's order, and the first is
            // selected.
            var vm = new WatermarkMediaPanelVm(data.NextDB.DbWatermarkManager, null, true);
            Assert.Equal(new[] { "Archive", "Private" }, vm.WatermarkNames);
            Assert.Equal("Archive", vm.SelectedWatermarkName);
            var changes = new List<string>();
            vm.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            // Seven setter calls give five notifications: the repeated IsMediaPrivate = true and
            // selecting the already-selected Archive raise nothing.
            vm.IsMediaPrivate = true;
            vm.IsMediaPrivate = true;
            vm.UseWatermark = true;
            vm.SelectedWatermarkName = "Archive";
            vm.SelectedWatermarkName = "Private";
            vm.IsWatermarkEnable = true;
            vm.MediaImagePath = "a.png";
            Assert.Equal(new[] { "IsMediaPrivate", "UseWatermark", "SelectedWatermarkName", "IsWatermarkEnable", "MediaImagePath" }, changes);

            // With no watermark manager, the list is empty and nothing is selected.
            var empty = new WatermarkMediaPanelVm(null, null, false);
            Assert.Empty(empty.WatermarkNames);
            Assert.Null(empty.SelectedWatermarkName);
        }

        [Fact]
        public void FindMediaHelperSavesOnlyAFileTheUserLocated()
        {
            Func<IMedia, string> locate = FindMediaHelper.LocateFile;
            try
            {
                string path = TreeFile();
                var data = DataManager.Open(path);
                var root = new WorkItem();
                // FindMedia finds the DataManager among the work item's services as IDataService.
                root.Services.Add<IDataService>(data);
                string found = Path.Combine(Path.GetDirectoryName(path), "garden.png");
                File.WriteAllText(found, "x");
                int asked = 0;

                // A null answer and a path to a file that does not exist both return false and
                // leave the file as written, yet the delegate is asked both times.
                FindMediaHelper.LocateFile = m => { asked++; return null; };
                Assert.False(FindMediaHelper.FindMedia(root, Media(data, 6)));
                FindMediaHelper.LocateFile = m => { asked++; return found + ".gone"; };
                Assert.False(FindMediaHelper.FindMedia(root, Media(data, 6)));
                Assert.Equal(Host.Tree, File.ReadAllText(path));
                Assert.Equal(2, asked);

                FindMediaHelper.LocateFile = m => { asked++; return found; };
                // A real file is saved, relative to the tree's folder. The next call returns true
                // without asking, and a null item returns false without asking, so the count stays
                // at 3.
                Assert.True(FindMediaHelper.FindMedia(root, Media(data, 6)));
                Assert.Equal(found, Media(data, 6).Filename);
                Assert.Contains("file=\"garden.png\"", File.ReadAllText(path));
                Assert.True(FindMediaHelper.FindMedia(root, Media(data, 6)));
                Assert.False(FindMediaHelper.FindMedia(root, null));
                Assert.Equal(3, asked);

                var locked = DataManager.Open(TreeFile(readOnly: true));
                var lockedRoot = new WorkItem();
                lockedRoot.Services.Add<IDataService>(locked);
                // On a read-only tree, FindMedia returns false without asking the delegate.
                Assert.False(FindMediaHelper.FindMedia(lockedRoot, Media(locked, 6)));
                Assert.Equal(3, asked);
            }
            finally
            {
                FindMediaHelper.LocateFile = locate;
            }
        }
        #endregion
    }
}
