/*
 * Tracks the selected media item and drives a tabbed navigation view that shows its facts, links
 * and notes. Broker events on the UI thread update SelectedMedia. When the work item is active,
 * the new selection goes straight to the view; otherwise the refresh waits for the work item's
 * Activated event, which is hooked in OnBuiltUp and unhooked in OnTearingDown. The view calls back
 * here to create each of its three child views once and to run media commands. Those commands get
 * the media as a one-item list under the "SelectedMedia" work item state key. Most handlers wrap
 * their work in empty catch blocks, so errors raised by the view are swallowed.
 */
using System;
using System.Linq;
using FTM.Shared;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using Microsoft.Practices.CompositeUI;
using TaldaTor.Shared;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.MediaModule
{
    public class MediaCollectionEditNavViewPresenter :
        Presenter<IMediaCollectionEditNavView>
    {
        /// <summary>
        /// These child views are created on the first matching Create call and reused after that;
        /// each stays null until the view first asks for it.
        /// </summary>
        MediaCollectionEditMediaView _editMediaView;
        MediaDetailsPeoplePlaceView _linksView;
        MediaCollectionEditNotesView _notesView;
        [ServiceDependency]
        public IDataService DataService { get; set; }

        /// <summary>
        /// This is the media last chosen through MediaSelected. It is null when nothing is selected
        /// or after the selected item is deleted, and only this presenter sets it.
        /// </summary>
        internal IMedia SelectedMedia { get; private set; }


        public MediaCollectionEditNavViewPresenter()
        {
        }
        #region Overrides
        public override void OnBuiltUp(string id)
        {
            // Subscribing here lets the view catch up with selection changes that arrived while
            // the work item was inactive.
            this.WorkItem.Activated += WorkItem_Activated;
        }

        public override void OnTearingDown()
        {
            this.WorkItem.Activated -= WorkItem_Activated;
        }

        [EventSubscription("MediaSelected", ThreadOption.UserInterface)]
        public void MediaSelected(object sender, MediaEventArgs e)
        {
            try
            {
                // Selecting the same item again does nothing. With ID 5 selected, an event whose
                // first media has ID 5 returns before any view refresh, while one starting with ID
                // 7 replaces the selection. Only the first media in the event is looked at.
                if (e.HasMedia && this.SelectedMedia != null)
                {
                    if (this.SelectedMedia.ID == e.Media[0]?.ID)
                        return;
                }

                // The selection is reset first so that an event without media leaves nothing
                // selected.
                this.SelectedMedia = null;

                // While the work item is inactive the view is not updated here; WorkItem_Activated
                // pushes SelectedMedia to it later.
                if (e.HasMedia)
                    this.SelectedMedia = e.Media[0];

                // Call my update routine that will check views to see if they're visible
                if (this.WorkItem.Status == WorkItemStatus.Active)
                    this.View.UpdateMedia(this.SelectedMedia, true);
            }
            catch
            {
            }
        }

        [EventSubscription("MediaDeleted", ThreadOption.UserInterface)]
        public void MediaDeleted(object sender, MediaEventArgs e)
        {
            try
            {
                // Returns when nothing is selected, or when the event names media that do not
                // include the selected item. An event with no media, or a null event, clears the
                // selection. Contains uses the list's default equality, not an ID comparison.
                if (this.SelectedMedia == null || e?.HasMedia == true && !e.Media.Contains(this.SelectedMedia))
                    return;

                // Unlike MediaSelected, this refreshes the view with null even when the work item
                // is inactive.
                this.SelectedMedia = null;

                // Call my update routine that will check views to see if they're visible
                this.View.UpdateMedia(this.SelectedMedia, true);
            }
            catch
            {
            }
        }

        [EventSubscription("MediaChanged", ThreadOption.UserInterface)]
        public void MediaChanged(object sender, EventArgs<System.Tuple<MediaEventArgs, bool>> e)
        {
            // Refreshes only when the work item is active and the event's media list holds an item
            // with the selected ID. The view gets that item from the event, not SelectedMedia,
            // along with the event's Item2 flag; SelectedMedia itself is left unchanged.
            if (this.WorkItem.Status == WorkItemStatus.Active)
            {
                if (e.Data.Item1 != null)
                {
                    if (this.SelectedMedia != null)
                    {
                        if (e.Data.Item1.Media != null)
                        {
                            if (e.Data.Item1.Media.Any(x => x.ID == this.SelectedMedia.ID))
                            {
                                try
                                {
                                    // SingleOrDefault throws if two items share the selected ID;
                                    // the catch drops that along with any view error.
                                    this.View.UpdateMedia(e.Data.Item1.Media.SingleOrDefault(x => x.ID == this.SelectedMedia.ID), e.Data.Item2);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
        }

        [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, EventArgs<ProgramSettingsInfoChanged.SettingsChanged> e)
        {
            // Forward to view
            this.View.PreferencesChanged(e.Data);
        }
        #endregion


        [EventSubscription("FocusMediaCollectionEditView", ThreadOption.UserInterface)]
        public void OnFocusMediaCollectionEditView(object sender, EventArgs eventArgs)
        {
            this.View.ReceiveFocus();
        }

        [EventSubscription("MediaLinksUpdateCompleted", ThreadOption.UserInterface)]
        public void MediaLinksUpdateCompleted(object sender, EventArgs<int> e)
        {
            // The int payload is ignored; only the view's links count on the nav buttons is
            // refreshed.
            try
            {
                // Nav button shenanigans
                this.View.UpdateNavButtonLinksCounts(false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// One handler serves added, changed and deleted notes; each of them refreshes the notes
        /// count on the nav buttons and reads nothing from the event.
        /// </summary>
        [EventSubscription("MediaNoteAdded", ThreadOption.UserInterface)]
        [EventSubscription("MediaNoteChanged", ThreadOption.UserInterface)]
        [EventSubscription("MediaNoteDeleted", ThreadOption.UserInterface)]
        public void OnMediaNotesAddedOrDeleted(object sender, EventArgs e)
        {
            try
            {
                // Nav button shenanigans
                this.View.UpdateNavButtonNotesCounts();
            }
            catch
            {
            }
        }


        /// <summary>
        /// The first call creates the facts view and later calls return the cached instance; Dock
        /// is set to Fill on every call.
        /// </summary>
        internal MediaCollectionEditMediaView CreateEditMediaView()
        {
            if (_editMediaView == null)
                _editMediaView = this.WorkItem.Items.AddNew<MediaCollectionEditMediaView>();

            _editMediaView.Dock = System.Windows.Forms.DockStyle.Fill;

            return (_editMediaView);
        }

        internal MediaDetailsPeoplePlaceView CreateLinksView()
        {
            if (_linksView == null)
                _linksView = this.WorkItem.Items.AddNew<MediaDetailsPeoplePlaceView>();

            _linksView.Dock = System.Windows.Forms.DockStyle.Fill;
            // Each call reloads the links for the current selection as a one-item list. The task
            // is not awaited, so the view can be returned before loading finishes.
            _linksView.UpdateMediaAsync(MediaCollection.MediaToList(this.SelectedMedia)).Forget();

            return _linksView;
        }

        internal MediaCollectionEditNotesView CreateNotesView()
        {
            if (_notesView == null)
                _notesView = this.WorkItem.Items.AddNew<MediaCollectionEditNotesView>();

            _notesView.Dock = System.Windows.Forms.DockStyle.Fill;
            // Reloads the notes view with the current selection every time it is requested, which
            // also records the media in that view's presenter.
            _notesView.DisplayNote(this.SelectedMedia);

            return _notesView;
        }

        internal void ShowFactsView()
        {
            this.View.ShowFactsView();
        }

        internal void ShowLinksView()
        {
            this.View.ShowLinksView();
        }
        internal void ShowNotesView()
        {
            this.View.ShowNotesView();
        }

        /// <summary>
        /// Media commands take their input from WorkItem.State. The media is stored under
        /// "SelectedMedia" as a one-item list before the named command executes.
        /// </summary>
        internal void EditMedia(IMedia media)
        {
            using (new VolatileState(this.WorkItem.State))
            {
                this.WorkItem.State["SelectedMedia"] = MediaCollection.MediaToList(media);
                this.WorkItem.Commands["MediaEditMedia"].Execute();
            }
        }

        internal void OpenMedia(IMedia media)
        {
            using (new VolatileState(this.WorkItem.State))
            {
                this.WorkItem.State["SelectedMedia"] = MediaCollection.MediaToList(media);
                this.WorkItem.Commands["MediaOpenMedia"].Execute();
            }
        }

        /// <summary>
        /// Uses the same state key and command pattern as the other actions, but without a
        /// VolatileState scope.
        /// </summary>
        internal void DeleteMedia(IMedia media)
        {
            this.WorkItem.State["SelectedMedia"] = MediaCollection.MediaToList(media);
            this.WorkItem.Commands["MediaDeleteMedia"].Execute();
        }

        internal void RefreshThumbnail(IMedia media)
        {
            using (new VolatileState(this.WorkItem.State))
            {
                this.WorkItem.State["SelectedMedia"] = MediaCollection.MediaToList(media);
                this.WorkItem.Commands["MediaRefreshThumbnail"].Execute();
            }
        }

        internal void LinkMediaToPersonPlace(IMedia media)
        {
            using (new VolatileState(this.WorkItem.State))
            {
                // An extra state flag is set alongside the selection before MediaLinkToPerson
                // runs.
                this.WorkItem.State["MediaLinkToPerson"] = true;
                this.WorkItem.State["SelectedMedia"] = MediaCollection.MediaToList(media);
                this.WorkItem.Commands["MediaLinkToPerson"].Execute();
            }
        }

        internal void LinkMediaToSource(IMedia media)
        {
            using (new VolatileState(this.WorkItem.State))
            {
                this.WorkItem.State["SelectedMedia"] = MediaCollection.MediaToList(media);
                this.WorkItem.Commands["MediaLinkToSource"].Execute();
            }
        }


        /// <summary>
        /// Pushes SelectedMedia, which may be null, to the view each time the work item becomes
        /// active. This covers selection changes that MediaSelected did not send to the view while
        /// inactive.
        /// </summary>
        void WorkItem_Activated(object sender, EventArgs e)
        {
            try
            {
                this.View.UpdateMedia(this.SelectedMedia, true);
            }
            catch
            {
            }
        }
    }

}
