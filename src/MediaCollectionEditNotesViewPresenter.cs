/*
 * Holds the media whose general note the notes view shows, and keeps that view current as broker
 * events arrive. A selection event stores the first selected media and redraws only while the work
 * item is active; activation redraws from the stored media. Note added and deleted events always
 * redraw, while a change redraws only when it concerns the note on display. AddEditMediaNote opens
 * the notes dialog in a child work item.
 */
using System;
using FTM.Shared;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.MediaModule
{
    public class MediaCollectionEditNotesViewPresenter :
        Presenter<IMediaCollectionEditNotesView>
    {
        [ServiceDependency]
        public IDataService DataService { get; set; }

        /// <summary>
        /// The view sets this when it shows a general note; it is used to filter MediaNoteChanged
        /// events by note ID.
        /// </summary>
        internal INote DisplayedNote { get; set; }
        internal IMedia Media { get; set; }

        #region Constructor/Destructor/Properties

        public MediaCollectionEditNotesViewPresenter()
        {
        }
        #endregion

        #region Overrides
        public override void OnBuiltUp(string id)
        {
            this.WorkItem.Activated += WorkItem_Activated;
        }

        public override void OnTearingDown()
        {
            this.WorkItem.Activated -= WorkItem_Activated;
        }

        [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, EventArgs<ProgramSettingsInfoChanged.SettingsChanged> e)
        {
            // Forward to view
            this.View.PreferencesChanged(e.Data);
        }

        [EventSubscription("MediaSelected", ThreadOption.UserInterface)]
        public void OnMediaSelected(object sender, MediaEventArgs e)
        {
            // Unlike the nav presenter, selecting the same item again still redraws the note.
            this.Media = null;
            if (e.HasMedia)
                this.Media = e.Media[0];

            if (this.WorkItem.Status == WorkItemStatus.Active)
                this.View.DisplayNote(this.Media);
        }

        [EventSubscription("MediaNoteChanged", ThreadOption.UserInterface)]
        public void OnMediaNoteChanged(object sender, EventArgs<INote> e)
        {
            // The comparison is by ID, so a changed note on another media item does not trigger a
            // redraw; while no note is displayed, changes are ignored.
            if (this.DisplayedNote != null && e.Data != null && e.Data.ID == this.DisplayedNote.ID)
                this.View.DisplayNote(this.Media);
        }

        [EventSubscription("MediaNoteAdded", ThreadOption.UserInterface)]
        public void OnMediaNoteAdded(object sender, EventArgs<INote> e)
        {
            this.View.DisplayNote(this.Media);
        }

        [EventSubscription("MediaNoteDeleted", ThreadOption.UserInterface)]
        public void OnMediaNoteDeleted(object sender, EventArgs<INote> e)
        {
            this.View.DisplayNote(this.Media);
        }
        #endregion

        /// <summary>
        /// Add / edit a note for the Media
        /// </summary>
        internal void AddEditMediaNote()
        {
            if (this.Media == null)
                return;

			// The active work item is captured before the dialog work item is added, so it can be
			// activated again once the dialog has run.
			var parentActiveWorkItem = (this.WorkItem.Services.Get<IWorkItemActivationService>() as WorkItemActivationService).ActiveWorkItem;
			var wi = this.WorkItem.WorkItems.AddNew<ControlledWorkItem<NotesDialogController>>();
            wi.Controller.Title = GlobalStrings.MediaNote;
            // Media that do not implement INoteContainer give the dialog a null container.
            wi.Controller.NoteContainer = this.Media as INoteContainer;
            wi.Controller.NoteType = NoteType.General;
            wi.Run();
			parentActiveWorkItem.Activate();
		}

        void WorkItem_Activated(object sender, EventArgs e)
        {
            this.View.DisplayNote(this.Media);
        }
    }
}
