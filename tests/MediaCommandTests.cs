using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using FTM.Data.Sort;
using FTM.Media;
using FTM.Shared;
using FTM.UI.MediaModule;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.Interfaces;
using Xunit;

namespace MediaModule.Tests
{
    /// <summary>
    /// Drives the media module inside a Host over a tree whose six media have ids 1 to 6; each test
    /// relies on that fixture's captions, files and links.
    /// </summary>
    public class MediaCommandTests
    {
        #region Helpers
        /// <summary>Records what the program publishes (topic and payload), and publishes what other parts of the host would.</summary>
        public class Events
        {
            public readonly List<Tuple<string, EventArgs>> All = new List<Tuple<string, EventArgs>>();

            /// <summary>
            /// Returns null when nothing was recorded under the topic, so a missing publication
            /// fails at the caller rather than here.
            /// </summary>
            public T Last<T>(string topic) where T : EventArgs => (T)this.All.LastOrDefault(e => e.Item1 == topic)?.Item2;

            private void Add(string topic, EventArgs e) => this.All.Add(Tuple.Create(topic, e));

            /// <summary>
            /// Each subscription stores its payload under a short topic, and the tests assert on
            /// those names and their order.
            /// </summary>
            [EventSubscription("Publish_MediaItemReport")] public void A(object s, EventArgs e) => this.Add("Item", e);
            [EventSubscription("Publish_MediaUsageReport")] public void B(object s, EventArgs e) => this.Add("Usage", e);
            [EventSubscription("Publish_MediaErrorReport")] public void C(object s, EventArgs e) => this.Add("Error", e);
            [EventSubscription("Publish_Share_MediaItemReport")] public void D(object s, EventArgs e) => this.Add("ShareItem", e);
            [EventSubscription("Publish_Share_MediaUsageReport")] public void E(object s, EventArgs e) => this.Add("ShareUsage", e);
            [EventSubscription("Publish_Share_MediaErrorReport")] public void F(object s, EventArgs e) => this.Add("ShareError", e);
            [EventSubscription("MediaAdded")] public void G(object s, EventArgs e) => this.Add("MediaAdded", e);
            [EventSubscription("MediaRemove")] public void H(object s, EventArgs e) => this.Add("MediaRemove", e);
            [EventSubscription("MediaChanged")] public void I(object s, EventArgs e) => this.Add("MediaChanged", e);
            [EventSubscription("MediaPrivatized")] public void J(object s, EventArgs e) => this.Add("MediaPrivatized", e);
            [EventSubscription("MediaLinkAdded")] public void K(object s, EventArgs e) => this.Add("MediaLinkAdded", e);
            [EventSubscription("MediaLinkDeleted")] public void L(object s, EventArgs e) => this.Add("MediaLinkDeleted", e);
            [EventSubscription("MediaSizeChanged")] public void M(object s, EventArgs e) => this.Add("MediaSizeChanged", e);
            [EventSubscription("GlobalRefresh")] public void N(object s, EventArgs e) => this.Add("GlobalRefresh", e);

            [EventPublication("MediaAdded")] public event EventHandler<MediaEventArgs> Added;
            [EventPublication("MediaRemove")] public event EventHandler<MediaEventArgs> Removed;
            [EventPublication("MediaChanged")] public event EventHandler<EventArgs<Tuple<MediaEventArgs, bool>>> Changed;
            [EventPublication("MediaReveal")] public event EventHandler<EventArgs<IMedia>> Reveal;
            [EventPublication("GlobalRefresh")] public event EventHandler<EventArgs> Refresh;
            [EventPublication("FtmDatabaseClosing")] public event EventHandler<EventArgs> Closing;
            [EventPublication("MediaFilterCategorySelected")] public event EventHandler<EventArgs<string>> Category;
            [EventPublication("MediaSelected")] public event EventHandler<MediaEventArgs> Selected;

            /// <summary>
            /// These raise the events directly, so the instance must have been added through Record
            /// first; otherwise no handler is attached and the call throws.
            /// </summary>
            public void Add(IMedia m) => this.Added(this, new MediaEventArgs(new List<IMedia> { m }));
            public void Remove(IMedia m) => this.Removed(this, new MediaEventArgs(new List<IMedia> { m }));
            public void Change(IMedia m) => this.Changed(this, new EventArgs<Tuple<MediaEventArgs, bool>>(Tuple.Create(new MediaEventArgs(new List<IMedia> { m }), false)));
            public void Show(IMedia m) => this.Reveal(this, new EventArgs<IMedia>(m));
            /// <summary>
            /// The event is declared with plain EventArgs, but subscribers receive an
            /// EventArgs&lt;RefreshType&gt; carrying All.
            /// </summary>
            public void RefreshAll() => this.Refresh(this, new EventArgs<RefreshType>(RefreshType.All));
            public void Close() => this.Closing(this, EventArgs.Empty);
            public void Filter(string category) => this.Category(this, new EventArgs<string>(category));
            public void Deselect() => this.Selected(this, new MediaEventArgs(new List<IMedia>()));
        }

        internal static Events Record(Host h)
        {
            var events = new Events();
            // Adding the recorder to the root work item is what wires its subscriptions, so
            // anything published before Record is not seen.
            h.Root.Items.Add(events);
            return events;
        }

        private static ListView Thumbs(Host h) => h.Find<ListView>("listViewMedia");

        private static string[] Captions(Host h) => Thumbs(h).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();

        private static string[] Selected(Host h) => Thumbs(h).SelectedItems.Cast<ListViewItem>().Select(i => i.Text).ToArray();

        /// <summary>
        /// Throws when no media has that caption, which includes one already deleted or renamed.
        /// </summary>
        private static IMedia Media(Host h, string caption) => h.Data.Media.GetAll().First(m => m.Caption == caption);

        /// <summary>
        /// Media files live in a "media" folder beside the tree file, and the tree stores them
        /// relative to it, for example "media/gamma.png".
        /// </summary>
        private static string Dir(Host h, string name) => Path.Combine(Path.GetDirectoryName(h.TreePath), "media", name);

        /// <summary>Selects the thumbnails as a user would and lets the selection be published.</summary>
        private static void Select(Host h, params string[] captions)
        {
            // Selects exactly the given captions, so calling it with none clears the selection.
            foreach (ListViewItem item in Thumbs(h).Items)
                item.Selected = captions.Contains(item.Text);
            // Pumping lets the selection change reach the handlers that publish it and update the
            // command status.
            h.Pump(100);
        }

        private static string NewFile(Host h, string name)
        {
            // A blank 20 by 20 PNG is enough for a media file, and it replaces any file of the
            // same name.
            using (var bitmap = new System.Drawing.Bitmap(20, 20))
                bitmap.Save(Dir(h, name), System.Drawing.Imaging.ImageFormat.Png);
            return Dir(h, name);
        }

        /// <summary>Answers the next open-file dialog with the files; none cancels it.</summary>
        private static void Pick(Host h, params string[] files)
        {
            // The answer is registered before the click that opens the dialog, because the modal
            // dialog blocks until it is answered.
            h.OnDialog(f =>
            {
                // Mono's dialog hangs when closed while it still fills its file list: wait until the list stays the same.
                int last = -1, same = 0, ticks = 0;
                var wait = new System.Windows.Forms.Timer { Interval = 100 };
                wait.Tick += (s, e) =>
                {
                    // The list counts as stable only after the same positive count on three ticks
                    // in a row, about 300 ms. An empty list never counts, and after 30 ticks,
                    // about 3 s, the dialog is answered anyway.
                    int count = Host.All<ListView>(f).Sum(l => l.Items.Count);
                    same = count == last && count > 0 ? same + 1 : 0;
                    last = count;
                    if (same < 3 && ++ticks < 30)
                        return;
                    wait.Dispose();
                    // Several files go into the name box quoted and separated by spaces, as a
                    // multi-file pick is typed. The exact type check skips controls derived from
                    // ComboBox.
                    if (files.Length > 0)
                        Host.All<ComboBox>(f).First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = files.Length == 1 ? files[0] : string.Join(" ", files.Select(p => "\"" + p + "\""));
                    Host.All<Button>(f).First(b => b.Text == (files.Length > 0 ? "Open" : "Cancel")).PerformClick();
                };
                wait.Start();
            });
        }

        /// <summary>Answers the next dialog; its caption goes to the list.</summary>
        private static void Answer(Host h, DialogResult result, List<string> captions = null, string text = null)
        {
            // Setting DialogResult closes the modal form. The caption is taken first, so one list
            // can record the order of the dialogs.
            h.OnDialog(f =>
            {
                captions?.Add(f.Text);
                if (text != null)
                    Host.All<TextBox>(f).First().Text = text;
                f.DialogResult = result;
            });
        }

        private static void Click(Host h, string item)
        {
            ((ToolStripMenuItem)h.Item("mediaMenu")).ShowDropDown();
            h.Item(item).PerformClick();
            h.Pump(100);
        }

        /// <summary>Runs a command as its callers do: the values in the active work item's State for the call.</summary>
        private static void Run(Host h, string command, params object[] state)
        {
            WorkItem active = ((WorkItemActivationService)h.Root.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            // The values set here are scoped to this one command call by the using block.
            using (new VolatileState(active.State))
            {
                // The state is given as name and value pairs, so an odd count throws.
                for (int i = 0; i < state.Length; i += 2)
                    active.State[(string)state[i]] = state[i + 1];
                active.Commands[command].Execute();
            }
            h.Pump(100);
        }
        #endregion

        #region Jobs
        [Fact]
        public void DeleteMediaFromButtonMenuAndContextMenuRemovesItEverywhere()
        {
            Host.Run(h =>
            {
                Select(h, "Census page");
                // Each delete asks for confirmation, so a Yes is queued before every one of the
                // three paths.
                Answer(h, DialogResult.Yes);
                h.Find<Button>("buttonDelete").PerformClick();
                Assert.True(h.Until(() => !Captions(h).Contains("Census page")));

                Select(h, "Wedding");
                Answer(h, DialogResult.Yes);
                Click(h, "menuDeleteMedia");
                Assert.True(h.Until(() => !Captions(h).Contains("Wedding")));

                Select(h, "Memories");
                Answer(h, DialogResult.Yes);
                h.Find<PictureBox>("imgMedia").ContextMenuStrip.Items["deleteMediaToolStripMenuItem"].PerformClick();
                Assert.True(h.Until(() => !Captions(h).Contains("Memories")));

                Assert.Equal(new[] { "Brown family", "Garden", "John Smith" }, h.Data.Media.GetAll().Select(m => m.Caption).OrderBy(c => c));
                // Deleting the three media leaves ids 1, 4 and 6 of the six in the saved tree.
                Assert.Equal(new[] { 1, 4, 6 }, XDocument.Load(h.TreePath).Descendants("item").Select(e => (int)e.Attribute("id")));
                Assert.Equal(new[] { "Brown family", "Garden", "John Smith" }, Captions(h));
                Assert.Equal("3 items", h.Item("lblItemCount").Text);
                h.Item("menuViewDetails").PerformClick();
                h.Pump();
                Assert.DoesNotContain(Host.All<Control>(h.Form), c => c.Visible && new[] { "Census page", "Wedding", "Memories" }.Contains(c.Text));
            });
        }

        [Fact]
        public void AddMediaFromButtonAndMenuListsAndSelectsTheNewMedia()
        {
            Host.Run(h =>
            {
                string a = NewFile(h, "alpha.png"), b = NewFile(h, "beta.png"), c = NewFile(h, "gamma.png");
                h.Find<Button>("buttonAdd").PerformClick();
                // The dialog opens from the menu item rather than from the button itself, so the
                // pick is queued before the item is clicked.
                Pick(h, a, b);
                h.Find<Button>("buttonAdd").ContextMenuStrip.Items["addMediaToolStripMenuItem"].PerformClick();
                Assert.True(h.Until(() => Captions(h).Contains("alpha") && Captions(h).Contains("beta")));
                Assert.Equal(new[] { "alpha", "beta" }, Selected(h));

                Pick(h, c);
                Click(h, "menuAddMedia");
                Assert.True(h.Until(() => Captions(h).Contains("gamma")));
                Assert.Equal(new[] { "gamma" }, Selected(h));
                // The fixture's six media plus the three added give 9 items.
                Assert.Equal("9 items", h.Item("lblItemCount").Text);
                Assert.Equal("1 selected", h.Item("lblSelectedCount").Text);
                // The three new media got ids 7, 8 and 9, and gamma, added last, got 9.
                Assert.Equal("media/gamma.png", (string)h.Saved(9).Attribute("file"));
            });
        }

        [Fact]
        public void ButtonPanelFollowsReadOnlyAndSelectionAndPublishesTheReports()
        {
            Host.Run(h =>
            {
                Button add = h.Find<Button>("buttonAdd"), delete = h.Find<Button>("buttonDelete");
                Assert.All(new[] { add, delete, h.Find<Button>("buttonPrint"), h.Find<Button>("buttonShare") }, b => Assert.True(b.Visible && b.Text.Length > 0));
                Assert.True(add.Enabled);
                Assert.False(delete.Enabled);
                Select(h, "Wedding", "John Smith");
                Assert.True(delete.Enabled);

                Events events = Record(h);
                ContextMenuStrip print = h.Find<Button>("buttonPrint").ContextMenuStrip, share = h.Find<Button>("buttonShare").ContextMenuStrip;
                foreach (string item in new[] { "printMediaItemReportToolStripMenuItem", "printMediaUsageReportToolStripMenuItem", "printMediaErrorReportToolStripMenuItem" })
                    print.Items[item].PerformClick();
                foreach (string item in new[] { "send", "export" }.SelectMany(s => new[] { s + "MediaItemReportToolStripMenuItem", s + "MediaUsageReportToolStripMenuItem", s + "MediaErrorReportToolStripMenuItem" }))
                    share.Items[item].PerformClick();
                IMedia first = Media(h, "John Smith");
                Assert.Equal(new[] { "Item", "Usage", "Error", "ShareItem", "ShareUsage", "ShareError", "ShareItem", "ShareUsage", "ShareError" }, events.All.Select(e => e.Item1));
                // The item report covers one media only: the first selected in list order, John
                // Smith before Wedding.
                Assert.Same(first, ((EventArgs<IMedia>)events.All[0].Item2).Data);
                Assert.Equal(new[] { "John Smith", "Wedding" }, ((EventArgs<IList<IMedia>>)events.All[1].Item2).Data.Select(m => m.Caption));
                // Send publishes with the flag true and export with false, for the item, usage and
                // error reports alike.
                Assert.Equal(Tuple.Create(first, true), ((EventArgs<Tuple<IMedia, bool>>)events.All[3].Item2).Data);
                Assert.True(((EventArgs<Tuple<IList<IMedia>, bool>>)events.All[4].Item2).Data.Item2);
                Assert.Equal(new[] { true, false }, events.All.Where(e => e.Item1 == "ShareError").Select(e => ((EventArgs<bool>)e.Item2).Data));
                Assert.Equal(Tuple.Create(first, false), ((EventArgs<Tuple<IMedia, bool>>)events.All[6].Item2).Data);
                Assert.False(((EventArgs<Tuple<IList<IMedia>, bool>>)events.All[7].Item2).Data.Item2);

                // Nothing selected, a category chosen: the usage report covers the category.
                Select(h);
                events.Filter("Portraits");
                print.Items["printMediaUsageReportToolStripMenuItem"].PerformClick();
                // With nothing selected, the usage report falls back to the media of the chosen
                // category.
                Assert.Equal(new[] { "Garden", "John Smith" }, events.Last<EventArgs<IList<IMedia>>>("Usage").Data.Select(m => m.Caption).OrderBy(c => c));
            });
            Host.Run(h =>
            {
                Select(h, "Wedding");
                // A read-only tree disables add and delete even with a selection.
                Assert.False(h.Find<Button>("buttonAdd").Enabled || h.Find<Button>("buttonDelete").Enabled);
            }, readOnly: true);
        }

        [Fact]
        public void MediaMenuItemsFollowTheStatusAndRenameCopyPasteFindAndRefresh()
        {
            Host.Run(h =>
            {
                Events events = Record(h);
                var menu = (ToolStripMenuItem)h.Item("mediaMenu");
                // Enabled is read only after the menu is opened and pumped, as the user would see
                // it.
                Func<string, bool> enabled = name => { menu.ShowDropDown(); h.Pump(50); return h.Item(name).Enabled; };
                Assert.True(enabled("menuAddMedia"));
                Assert.False(enabled("menuDeleteMedia") || enabled("menuRenameMedia") || enabled("menuFindMissingMedia"));
                Select(h, "Garden");
                Assert.True(enabled("menuFindMissingMedia") && enabled("menuDeleteMedia"));
                Assert.False(enabled("menuRenameMedia") || enabled("menuOpenMedia"));
                Select(h, "Brown family");
                Assert.True(enabled("menuRenameMedia") && ((ToolStripMenuItem)h.Item("menuPrivatizeMedia")).Checked);
                Select(h, "Brown family", "Wedding");
                Assert.False(enabled("menuRenameMedia") || ((ToolStripMenuItem)h.Item("menuPrivatizeMedia")).Checked);

                Select(h, "John Smith");
                // Typed on the X display as a user does: the box has the focus, its text selected, and Enter accepts.
                h.OnDialog(f => System.Diagnostics.Process.Start("xdotool", "key --delay 20 j o h n n y Return"));
                Click(h, "menuRenameMedia");
                Assert.True(File.Exists(Dir(h, "johnny.png")) && !File.Exists(Dir(h, "john.png")));
                Assert.Equal("media/johnny.png", (string)h.Saved(1).Attribute("file"));
                // Renaming the file keeps the caption, and the change is published as
                // MediaChanged.
                Assert.Equal("John Smith", events.Last<EventArgs<Tuple<MediaEventArgs, bool>>>("MediaChanged").Data.Item1.Media.Single().Caption);

                events.All.Clear();
                Click(h, "menuRefreshThumbnail");
                // A thumbnail refresh publishes MediaChanged with the flag true, while the Change
                // helper publishes it with false.
                Assert.True(events.Last<EventArgs<Tuple<MediaEventArgs, bool>>>("MediaChanged").Data.Item2);

                Select(h, "Garden");
                string found = NewFile(h, "found.png");
                Pick(h, found);
                Click(h, "menuFindMissingMedia");
                // Garden, id 6, is the fixture's missing media. Once it is found, the command
                // turns off for it.
                Assert.Equal("media/found.png", (string)h.Saved(6).Attribute("file"));
                Assert.False(enabled("menuFindMissingMedia"));

                // Copy, delete, paste: the file comes back as a new media.
                Select(h, "Census page");
                Click(h, "menuCopyMedia");
                Answer(h, DialogResult.Yes);
                Click(h, "menuDeleteMedia");
                Assert.True(h.Until(() => !Captions(h).Contains("Census page")));
                Assert.True(enabled("menuPasteMedia"));
                Click(h, "menuPasteMedia");
                // The pasted media takes its caption from the file name, so "Census page" comes
                // back as "census" with the next free id, 7.
                Assert.True(h.Until(() => Captions(h).Contains("census")));
                Assert.Equal(new[] { "census" }, Selected(h));
                Assert.Equal("media/census.png", (string)h.Saved(7).Attribute("file"));
            });
        }

        [Fact]
        public void ViewsFollowMediaChangedElsewhereRevealRefreshAndClosing()
        {
            Host.Run(h =>
            {
                Events events = Record(h);
                // Adding through the data does not update the view; only the MediaAdded event
                // does.
                IMedia added = h.Data.AddMedia(NewFile(h, "scan.png"), null);
                events.Add(added);
                Assert.True(h.Until(() => Captions(h).Contains("scan")));
                Assert.Equal(new[] { "scan" }, Selected(h));

                IMedia wedding = Media(h, "Wedding");
                h.Data.DeleteMedia(wedding);
                events.Remove(wedding);
                Assert.True(h.Until(() => !Captions(h).Contains("Wedding")));
                // Seven media after the scan, minus Wedding, gives 6.
                Assert.Equal("6 items", h.Item("lblItemCount").Text);

                IMedia census = Media(h, "Census page");
                census.Caption = "Census 1911";
                events.Change(census);
                Assert.Contains("Census 1911", Captions(h));

                // Revealed from the details view with a category shown: back to all media, the item selected.
                events.Filter("Weddings");
                // With Wedding deleted, the Weddings category shows nothing.
                Assert.True(h.Until(() => Captions(h).Length == 0));
                Func<string, bool> shown = caption => Selected(h).SequenceEqual(new[] { caption }) && h.Find<MediaCollectionEditMediaView>().Controls.Find("textBoxCaption", true)[0].Text == caption;
                h.Item("menuViewDetails").PerformClick();
                events.Show(census);
                // Revealing a media clears the category, so all six media show again.
                Assert.True(h.Until(() => Captions(h).Length == 6 && shown("Census 1911")));
                Assert.NotNull(h.Find<MediaCollectionListView>());
                // Revealed from details that shows other media: the edit pane follows too.
                h.Item("menuViewDetails").PerformClick();
                h.Pump();
                events.Show(Media(h, "John Smith"));
                Assert.True(h.Until(() => shown("John Smith")));

                // A refresh in the details view runs the filter again: media added without an event count.
                h.Data.AddMedia(NewFile(h, "quiet.png"), null);
                h.Item("menuViewDetails").PerformClick();
                h.Pump();
                Assert.Equal("4 / 6", h.Item("lblPosition").Text);
                events.RefreshAll();
                Assert.True(h.Until(() => h.Item("lblPosition").Text == "4 / 7"));

                // Closing the database removes the view, and Media_View builds it again with all
                // seven media.
                events.Close();
                h.Pump();
                Assert.Null(h.Find<MediaCollectionListView>());
                h.Execute("Media_View");
                Assert.NotNull(h.Find<MediaCollectionListView>());
                Assert.True(h.Until(() => Captions(h).Length == 7));
            });
        }

        [Fact]
        public void OnlineActionsEndInTheirMessagesWithTheStandIns()
        {
            Host.Run(h =>
            {
                Events events = Record(h);
                var captions = new List<string>();
                // PerformClick does nothing on a ToolStripItem that is not available, so the
                // button is made visible first.
                h.Item("btnMediaInfo").Visible = true;
                Answer(h, DialogResult.OK, captions);
                h.Item("btnMediaInfo").PerformClick();
                try
                {
                    GlobalVars.MediaTransferInProgress = true;
                    Answer(h, DialogResult.OK, captions);
                    h.Item("btnDownloadMedia").PerformClick();
                    GlobalVars.MediaTransferInProgress = false;
                    // With downloads allowed, only the refused sign-in stops it.
                    Settings.Default.SyncCanDownloadVeldaniaCitationMedia = true;
                    Answer(h, DialogResult.OK, captions);
                    Answer(h, DialogResult.Cancel, captions);
                    h.Item("btnDownloadMedia").PerformClick();
                }
                finally
                {
                    GlobalVars.MediaTransferInProgress = false;
                    Settings.Default.SyncCanDownloadVeldaniaCitationMedia = false;
                }
                // The second download answers two dialogs, but only the first records its caption,
                // so three captions are expected.
                Assert.Equal(new[] { GlobalStrings.NoNetworkAlertTitle, GlobalStrings.MediaIsDownloading, GlobalStrings.DownloadAncestryCitationMedia }, captions);
                // None of these online actions publishes anything.
                Assert.Empty(events.All);
            });
        }
        #endregion

        #region Rules
        [Fact]
        public void ChangeStatusFollowsReadOnlySelectionMissingAndAlbumWalk()
        {
            var root = new WorkItem();
            Func<string, bool> on = name => root.Commands[name].Status == CommandStatus.Enabled;
            // The eight flags are positional. Setting the first to true turns off every editing
            // command, while copy, details and refresh stay on.
            MediaCommands.ChangeStatus(root, false, true, false, false, false, true, false, false);
            Assert.True(on("MediaNewMedia") && on("MediaCreateSlideShow"));
            Assert.False(on("MediaDeleteMedia") || on("MediaRenameFile") || on("MediaOpenMedia") || on("MediaPrintMenu") || on("OpenAlbumWalkGallery"));
            MediaCommands.ChangeStatus(root, false, true, true, true, false, false, true, true);
            Assert.True(on("MediaDeleteMedia") && on("MediaLinkToPerson") && on("OpenAlbumWalkGallery") && on("MediaPrintMenu"));
            Assert.False(on("MediaRenameFile") || on("MediaPrintMediaReport") || on("MediaCreateSlideShow"));
            MediaCommands.ChangeStatus(root, false, true, true, false, true, true, true, false);
            Assert.True(on("MediaFindMissingMedia") && on("MediaPrintMediaReport"));
            Assert.False(on("MediaOpenMedia") || on("MediaRenameFile") || on("MediaPrintMedia"));
            MediaCommands.ChangeStatus(root, true, true, true, false, true, true, false, true);
            Assert.True(on("MediaCopyMedia") && on("MediaViewDetails") && on("MediaRefreshThumbnail"));
            Assert.False(on("MediaNewMedia") || on("MediaDeleteMedia") || on("MediaPrivatizeMedia") || on("MediaFindMissingMedia") || on("OpenAlbumWalkGallery") || on("MediaPasteMedia"));
        }

        [Fact]
        public void HandlersChangeTheDataSaveItAndPublish()
        {
            Host.Run(h =>
            {
                Events events = Record(h);
                IMedia john = Media(h, "John Smith"), brown = Media(h, "Brown family");
                var both = new List<IMedia> { john, brown };
                IMediaContainer mary = (IMediaContainer)h.Data.People.GetAll().First(p => p.ToString().Contains("Mary"));

                Run(h, "MediaPrivatizeMedia", "SelectedMedia", both);
                Assert.True(john.IsPrivate && brown.IsPrivate && (bool)h.Saved(1).Attribute("private"));
                // Privatizing toggles: run twice, it clears the flag for both media, and the tree
                // then drops the attribute.
                Run(h, "MediaPrivatizeMedia", "SelectedMedia", both);
                Assert.False(john.IsPrivate || brown.IsPrivate);
                Assert.Null(h.Saved(4).Attribute("private"));

                Run(h, "MediaLinkMedia", "SelectedMedia", both, "SelectedMediaContainer", mary);
                // Brown already had one link, so linking it to Mary makes two. John keeps one link
                // after its new one is removed.
                Assert.Equal(2, h.Saved(4).Elements("link").Count());
                Run(h, "MediaUnlinkMedia", "SelectedMedia", new List<IMedia> { john }, "SelectedMediaContainer", mary);
                Assert.Single(h.Saved(1).Elements("link"));

                var errors = new List<string>();
                Answer(h, DialogResult.OK, text: "alias");
                // A name without an extension keeps the file's own extension, so "alias" becomes
                // alias.png.
                Run(h, "MediaRenameFile", "SelectedMedia", new List<IMedia> { brown });
                // Both the name now taken and the name with a slash end in the error dialog and
                // leave john.png as it is.
                Answer(h, DialogResult.OK, text: "alias.png");
                Answer(h, DialogResult.OK, errors);
                Run(h, "MediaRenameFile", "SelectedMedia", new List<IMedia> { john });
                Answer(h, DialogResult.OK, text: "bad/name");
                Answer(h, DialogResult.OK, errors);
                Run(h, "MediaRenameFile", "SelectedMedia", new List<IMedia> { john });
                Assert.Equal(2, errors.Count(c => c == GlobalStrings.EditMediaFileErrorTitle));
                Assert.Equal("media/alias.png", (string)h.Saved(4).Attribute("file"));
                Assert.Equal("media/john.png", (string)h.Saved(1).Attribute("file"));

                Run(h, "MediaThumbnailLarge");
                string file = Dir(h, "new.png");
                NewFile(h, "new.png");
                Run(h, "MediaNewMedia", "SelectedMediaFiles", new[] { file, file }, "SelectedMediaContainer", mary);
                Assert.Equal(7, h.Data.Media.Count);
                Assert.Equal("2", (string)h.Saved(7).Element("link").Attribute("person"));

                // Only the successful rename publishes MediaChanged; the two refused renames
                // publish nothing.
                Assert.Equal(new[] { "MediaPrivatized", "MediaPrivatized", "MediaLinkAdded", "MediaLinkDeleted", "MediaChanged", "MediaSizeChanged", "MediaAdded" },
                    events.All.Select(e => e.Item1));
                Assert.Equal(MediaSize.Large, events.Last<EventArgs<MediaSize>>("MediaSizeChanged").Data);
                Assert.Equal(2, events.Last<MediaEventArgs>("MediaAdded").Media.Count);
            });
        }

        [Fact]
        public void CancelledDialogsChangeNothing()
        {
            Host.Run(h =>
            {
                Events events = Record(h);
                string before = File.ReadAllText(h.TreePath);
                var garden = new List<IMedia> { Media(h, "Garden") };
                var john = new List<IMedia> { Media(h, "John Smith") };
                Answer(h, DialogResult.No);
                Run(h, "MediaDeleteMedia", "SelectedMedia", john);
                Pick(h);
                Run(h, "MediaNewMedia");
                Answer(h, DialogResult.Cancel, text: "other");
                Run(h, "MediaRenameFile", "SelectedMedia", john);
                Answer(h, DialogResult.Cancel);
                Run(h, "CategoyEditCategories", "SelectedMedia", john);
                Pick(h);
                Run(h, "MediaFindMissingMedia", "SelectedMedia", garden);
                Answer(h, DialogResult.Cancel);
                Run(h, FTM.UI.CommandNames.MediaFindMedia, "SelectedMedia", null);
                // Every dialog here is refused or cancelled, so the tree file must stay byte for
                // byte the same.
                Assert.Equal(before, File.ReadAllText(h.TreePath));
                Assert.Empty(events.All);
                Assert.Equal(6, Captions(h).Length);
                Assert.True(File.Exists(Dir(h, "john.png")));
            });
        }

        [Fact]
        public void SortedListChangesApplyInCallOrder()
        {
            List<IMedia> media = Enumerable.Range(1, 3).Select(i => (IMedia)new Fake(i)).ToList();
            var gate = new ManualResetEventSlim();
            // The lookup blocks on the gate for up to 2 s, which keeps the filter, asked first,
            // running after the update has started.
            var list = new FtmMediaSortedList(() => media.ToList(), id => { gate.Wait(2000); return media.FirstOrDefault(m => m.ID == id); }, true);
            Task filter = list.SetFilteredIds(new List<int> { 1, 2 });
            media.Add(new Fake(4));
            Task update = list.Update();
            // The slow filter (asked first) must not overwrite the update's media.
            Task.WhenAny(update, Task.Delay(300)).Wait();
            gate.Set();
            Task.WaitAll(filter, update);
            // The four media come from the update, so the filter finishing late must not cut the
            // list back to its two ids.
            Assert.Equal(4, list.Count);
        }

        /// <summary>
        /// A minimal media for the sorted list. It has no notes, is always valid, and its caption
        /// is null unless set.
        /// </summary>
        private sealed class Fake : IMedia
        {
            public Fake(int id) { this.ID = new MediaID(id); }
            public MediaID ID { get; }
            public string Filename => "f" + this.ID;
            public string Caption { get; set; }
            public string Date { get; set; }
            public string Description { get; set; }
            public IList<string> Categories { get; } = new List<string>();
            public bool IsPrivate { get; set; }
            public long? WatermarkId { get; set; }
            public bool IsValid => true;
            public NoteCollection Notes => null;
            public override string ToString() => this.Filename;
        }
        #endregion
    }
}
