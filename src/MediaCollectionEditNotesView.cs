/*
 * Shows the general note of one media item in a read-only rich text box, or a placeholder control
 * when there is no such note. The presenter is injected through the Presenter setter, which links
 * it back to this view. DisplayNote records the media on the presenter and chooses which of the
 * two controls is visible and in front. The toolbar button and a double-click on shown note text
 * both open the note editor through the presenter. The toolbar is disabled while the data service
 * is read-only.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;
using FTM.Shared;
using FTM.UI.Common;
using FTM.Shared.Controls;
using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.MediaModule
{
    [SmartPart]
    [ToolboxItem(false)]
    public partial class MediaCollectionEditNotesView : UserControl, IMediaCollectionEditNotesView
    {
        MediaCollectionEditNotesViewPresenter _presenter;

        [CreateNew]
        public MediaCollectionEditNotesViewPresenter Presenter
        {
            set
            {
                _presenter = value;
                _presenter.View = this;
                // This check runs when the presenter is injected and again in PreferencesChanged,
                // so a change in read-only status takes effect on the next settings event.
                this.toolStrip1.Enabled = !_presenter.DataService.IsReadOnly;
            }
        }

        public MediaCollectionEditNotesView()
        {
            InitializeComponent();

            ToolStripProfessionalRenderer renderer = new ToolStripProfessionalRenderer(new BottomViewProfessionalColorTable());
            renderer.RoundedEdges = false;
            this.toolStrip1.Renderer = renderer;

            this.tsbGeneralNote.Image = GlobalResources.notes_personal_note;
            this.rtb.BackColor = Settings.Default.ControlLightColor;

            ClearNote();
        }

        public void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info)
        {
            this.toolStrip1.Enabled = !_presenter.DataService.IsReadOnly;
        }

        public void ClearNote()
        {
            this.rtb.Text = string.Empty;

            this.rtb.Visible = false;
            this.rtb.SendToBack();

            this.noNote.BringToFront();
            this.noNote.Visible = true;
        }

        public void DisplayNote(IMedia media)
        {
            // The view is reset first, so the placeholder stays when the media has no notes, no
            // general note, or a general note with empty text.
            ClearNote();

            _presenter.Media = media;

            if (media is INoteContainer nc && nc.Notes != null)
            {
                var note = nc.Notes.Find(NoteType.General);
                if (note != null && !string.IsNullOrEmpty(note.Text))
                {
                    this.noNote.SendToBack();
                    this.noNote.Visible = false;
                    this.rtb.Visible = true;
                    this.rtb.BringToFront();

                    _presenter.DisplayedNote = note;
                    try
                    {
                        // The note text is tried as RTF first; if the RichTextBox rejects it, the
                        // text is shown as plain text.
                        this.rtb.Rtf = note.Text;
                    }
                    catch (Exception) // Not a supported rtf, display as text
                    {
                        this.rtb.Text = note.Text;
                    }
                }

                // The button stays enabled for a note container that has no general note, so a
                // note can be added. Media that are not note containers, or whose Notes is null,
                // disable it.
                this.tsbGeneralNote.Enabled = true;
            }
            else
            {
                this.tsbGeneralNote.Enabled = false;
            }
        }

        private void tsbGeneralNote_Click(object sender, EventArgs e)
        {
            _presenter.AddEditMediaNote();
        }

        private void rtb_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A double-click opens the editor only when a note is actually shown.
            if (this.rtb.Visible && !string.IsNullOrEmpty(this.rtb.Text))
                _presenter.AddEditMediaNote();
        }
    }
}
