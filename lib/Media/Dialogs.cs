using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Media;
using FTM.Media.Views;
using FTM.Shared;
using FTM.Shared.Utils;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.Interfaces;
using TaldaTor.Shared.SystemDataInfo;

namespace FTM.Media.Views
{
    #region MediaLinkToPersonPlaceDialogController
    /// <summary>
    /// Links the selected media to a person or a place, i.e. a fact that has one (State["MediaLinkToPerson"]
    /// true or unset), or to a place only (false). The media come from State["SelectedMedia"] of this work
    /// item or, as the caller leaves them, of its parent. The chosen person or fact is left in
    /// State["SelectedMediaContainer"] of both.
    /// </summary>
    public class MediaLinkToPersonPlaceDialogController : WorkItemController
    {
        [EventPublication("MediaLinkAdded", PublicationScope.Global)]
        public event EventHandler<MediaEventArgs> MediaLinkAdded;

        public override void Run()
        {
            var data = this.WorkItem.Services.Get<IDataService>(true) as DataManager;
            var media = (this.WorkItem.State["SelectedMedia"] ?? this.WorkItem.Parent?.State["SelectedMedia"]) as IList<IMedia>;
            media = media?.Where(m => m != null && m.IsValid).ToList();
            if (data == null || data.IsReadOnly || media == null || media.Count == 0)
            {
                return;
            }

            bool toPerson = !(this.WorkItem.State["MediaLinkToPerson"] is bool person) || person;
            IEnumerable<object> places = data.Facts.GetAll().Where(f => !string.IsNullOrEmpty(f.Place)).OrderBy(f => f.Place, StringComparer.CurrentCultureIgnoreCase);
            Func<object, string> text = o => o is IPerson p ? p.ToString(PersonFormatSpecifier.LastFirst) : PlaceText((IFact)o);
            // A link call offers the people first, then the places.
            PickerForm form = toPerson
                ? new PickerForm(MediaStrings.LinkToPersonTitle, data.People.GetAll().OrderBy(text, StringComparer.CurrentCultureIgnoreCase).Concat(places), text, null)
                : new PickerForm(MediaStrings.LinkToPlaceTitle, places, text, null);
            using (form)
            {
                if (form.ShowDialog() != DialogResult.OK || !(form.SelectedItem is IMediaContainer container))
                {
                    return;
                }

                foreach (IMedia m in media)
                {
                    data.LinkMedia(m, container);
                }
                this.WorkItem.State["SelectedMediaContainer"] = container;
                // The work item that asked for the link reads the new link there to select it.
                if (this.WorkItem.Parent != null)
                {
                    this.WorkItem.Parent.State["SelectedMediaContainer"] = container;
                }
                this.MediaLinkAdded.Raise(this, new MediaEventArgs(media));
            }
        }

        private static string PlaceText(IFact fact)
        {
            return fact.Place + "  (" + string.Format(MediaStrings.PlaceEntry, fact.Type, fact.Owner, fact.Date).Trim() + ")";
        }
    }
    #endregion

    #region FixMediaDialog
    /// <summary>
    /// Lists the citations whose media would be downloaded, with their media counts. Downloading
    /// needs the online service, which this program does not reach.
    /// </summary>
    public class FixMediaDialog : Form
    {
        private readonly ListView list = new ListView { Name = "listViewCitations", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

        public FixMediaDialog()
        {
            this.Text = MediaStrings.FixMediaTitle;
            this.Size = new Size(560, 400);
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;
            this.list.Columns.Add(MediaStrings.ColumnCitation, 330);
            this.list.Columns.Add(MediaStrings.ColumnMedia, 80);
            this.list.Columns.Add(MediaStrings.ColumnMissing, 100);
            var note = new Label { Dock = DockStyle.Top, Height = 36, Text = MediaStrings.FixMediaNotConnected, Padding = new Padding(6) };
            var close = new Button { Name = "buttonClose", Text = MediaStrings.Close, DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            this.Controls.Add(this.list);
            this.Controls.Add(note);
            this.Controls.Add(close);
            this.CancelButton = close;
        }

        /// <summary>
        /// The citations to show.
        /// </summary>
        public List<ICitation> Citations { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            foreach (ICitation citation in this.Citations ?? new List<ICitation>())
            {
                var files = citation.Media.GetAll().Select(m => m.Filename).ToList();
                this.list.Items.Add(new ListViewItem(new[] { citation.ToString(), files.Count.ToString(), files.Count(f => !File.Exists(f)).ToString() }) { Tag = citation });
            }
        }
    }
    #endregion
}

namespace FTM.Sources.Views
{
    /// <summary>
    /// Picks the citation the media (State["SelectedMedia"]) are to be linked to, starting on
    /// State["SelectedCitation"]. Source and Media are the result, both null on cancel; the
    /// citation is also left in State["SelectedMediaContainer"]. The caller links.
    /// </summary>
    public class FindSourceDialogController : WorkItemController
    {
        public ICitation Source { get; private set; }

        public IList<IMedia> Media { get; private set; }

        public override void Run()
        {
            this.Source = null;
            this.Media = null;
            var data = this.WorkItem.Services.Get<IDataService>(true);
            var citations = data.Citations.GetAll().OrderBy(c => c.ToString(), StringComparer.CurrentCultureIgnoreCase);
            using (var form = new PickerForm(MediaStrings.FindSourceTitle, citations, c => c.ToString(), this.WorkItem.State["SelectedCitation"]))
            {
                if (form.ShowDialog() != DialogResult.OK || !(form.SelectedItem is ICitation citation))
                {
                    return;
                }

                this.Source = citation;
                this.Media = this.WorkItem.State["SelectedMedia"] as IList<IMedia>;
                this.WorkItem.State["SelectedMediaContainer"] = citation;
            }
        }
    }
}

namespace FTM.UI.Common
{
    #region NotesDialogController
    /// <summary>
    /// Edits the note of type NoteType of NoteContainer: text added to no note adds one, a changed
    /// text changes it, an emptied text deletes it. Each change is saved and published as
    /// MediaNoteAdded / MediaNoteChanged / MediaNoteDeleted with the note.
    /// </summary>
    public class NotesDialogController : WorkItemController
    {
        public string Title { get; set; }

        public INoteContainer NoteContainer { get; set; }

        public NoteType NoteType { get; set; }

        [EventPublication("MediaNoteAdded", PublicationScope.Global)]
        public event EventHandler<EventArgs<INote>> MediaNoteAdded;

        [EventPublication("MediaNoteChanged", PublicationScope.Global)]
        public event EventHandler<EventArgs<INote>> MediaNoteChanged;

        [EventPublication("MediaNoteDeleted", PublicationScope.Global)]
        public event EventHandler<EventArgs<INote>> MediaNoteDeleted;

        public override void Run()
        {
            var data = this.WorkItem.Services.Get<IDataService>(true) as DataManager;
            if (this.NoteContainer == null || data == null)
            {
                return;
            }

            INote note = this.NoteContainer.Notes?.Find(this.NoteType);
            using (var form = new TextForm(this.Title, note?.Text, true, data.IsReadOnly))
            {
                if (form.ShowDialog() != DialogResult.OK || data.IsReadOnly || !form.Changed)
                {
                    return;
                }

                if (form.PlainText.Trim().Length == 0)
                {
                    INote deleted = data.DeleteNote(this.NoteContainer, this.NoteType);
                    if (deleted != null)
                    {
                        this.MediaNoteDeleted.Raise(this, new EventArgs<INote>(deleted));
                    }
                }
                else
                {
                    INote saved = data.SetNote(this.NoteContainer, this.NoteType, form.Value);
                    (note == null ? this.MediaNoteAdded : this.MediaNoteChanged).Raise(this, new EventArgs<INote>(saved));
                }
            }
        }
    }
    #endregion

    #region ModalBrowserDialog
    /// <summary>
    /// Shows the address of a web page with a link that opens it in the system browser (an
    /// embedded browser does not run on every platform).
    /// </summary>
    public class ModalBrowserDialog : Form
    {
        private readonly TextBox address = new TextBox { Name = "textBoxAddress", Dock = DockStyle.Top, ReadOnly = true };

        public ModalBrowserDialog()
        {
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;
            var open = new LinkLabel { Name = "linkLabelOpen", Text = MediaStrings.OpenInBrowser, Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(0, 6, 0, 0) };
            open.LinkClicked += (s, e) => this.OpenPage();
            var close = new Button { Name = "buttonClose", Text = MediaStrings.Close, DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            this.Controls.Add(open);
            this.Controls.Add(this.address);
            this.Controls.Add(close);
            this.CancelButton = close;
            this.Padding = new Padding(8);
        }

        /// <summary>
        /// The address of the page (hides the form's position).
        /// </summary>
        public new string Location
        {
            get { return this.address.Text; }
            set { this.address.Text = value; }
        }

        private void OpenPage()
        {
            try
            {
                FileUtils.Open(this.Location, false);
            }
            catch (Exception x)
            {
                MessageBox.Show(this, x.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
    #endregion
}
