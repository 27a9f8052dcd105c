using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Data.Sort;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.MediaModule
{
    /// <summary>
    /// Presenter for the bottom pane of the details workspace. It follows the selected media,
    /// creates the notes and people &amp; places views on first use, and shows the people &amp;
    /// places tab first.
    /// </summary>
    public class MediaDetailsBottomViewPresenter : Presenter<IMediaDetailsBottomView>
    {
        private MediaCollectionEditNotesView _notesView;
        private MediaDetailsPeoplePlaceView _peoplePlaceView;

        #region Properties

        /// <summary>
        /// The media whose notes and links are shown; null when nothing is selected.
        /// </summary>
        internal IMedia Media { get; private set; }

        internal MediaCollectionEditNotesView NotesView
        {
            get
            {
                if (this._notesView == null)
                    this._notesView = this.WorkItem.Items.AddNew<MediaCollectionEditNotesView>();
                return this._notesView;
            }
        }

        internal MediaDetailsPeoplePlaceView PeoplePlaceView
        {
            get
            {
                if (this._peoplePlaceView == null)
                {
                    this._peoplePlaceView = this.WorkItem.Items.AddNew<MediaDetailsPeoplePlaceView>();
                    // The view subscribes to selections only from now on, so it is given the
                    // current media once; the links fill in when the load finishes.
                    this._peoplePlaceView.UpdateMediaAsync(MediaCollection.MediaToList(this.Media)).Forget();
                }
                return this._peoplePlaceView;
            }
        }

        #endregion

        #region Overrides

        public override void OnBuiltUp(string id)
        {
            this.WorkItem.Activated += this.WorkItem_Activated;
            base.OnBuiltUp(id);
        }

        public override void OnTearingDown()
        {
            this.WorkItem.Activated -= this.WorkItem_Activated;
            base.OnTearingDown();
        }

        #endregion

        /// <summary>
        /// Called after every tab click: the keyboard focus moves into the tab just shown.
        /// </summary>
        internal void TabPressed()
        {
            this.View.ReceiveFocus();
        }

        #region Event Subscriptions

        [EventSubscription(EventTopicNames.MediaSelected, ThreadOption.UserInterface)]
        public void OnMediaSelected(object sender, MediaEventArgs args)
        {
            this.SetMedia(args.HasMedia ? args.Media[0] : null);
        }

        [EventSubscription(EventTopicNames.MediaCollectionLoad, ThreadOption.UserInterface)]
        public void OnMediaCollectionLoad(object sender, EventArgs<Tuple<IFtmMediaSortedList, IList<IMedia>, bool>> args)
        {
            if (args.Data == null)
                return;
            this.SetMedia(args.Data.Item2?.FirstOrDefault());
        }

        [EventSubscription(EventTopicNames.MediaDeleted, ThreadOption.UserInterface)]
        public void OnMediaDeleted(object sender, MediaEventArgs args)
        {
            if (this.Media != null && args.HasMedia && args.Media.Any(m => m != null && m.ID == this.Media.ID))
                this.SetMedia(null);
        }

        [EventSubscription("FocusMediaDetailsBottomView", ThreadOption.UserInterface)]
        public void OnFocusMediaDetailsBottomView(object sender, EventArgs args)
        {
            this.EnsureTabShown();
            this.View.ReceiveFocus();
        }

        [EventSubscription(EventTopicNames.ProgramSettingsChanged, ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, EventArgs<ProgramSettingsInfoChanged.SettingsChanged> args)
        {
            this.View.PreferencesChanged(args.Data);
        }

        #endregion

        #region Private methods

        private void WorkItem_Activated(object sender, EventArgs e)
        {
            this.EnsureTabShown();
        }

        /// <summary>
        /// The framework never calls OnViewReady, so the first tab is shown on the first
        /// activation, or on the first selection if that comes earlier.
        /// </summary>
        private void EnsureTabShown()
        {
            if (this.View != null && this.View.ActiveBottomView == ActiveBottomView.None)
                this.View.DisplayPeoplePlacesView();
        }

        private void SetMedia(IMedia media)
        {
            this.Media = media;
            if (this.View == null)
                return;

            this.EnsureTabShown();
            this.View.UpdateNotesTabCount();
            if (this.View.ActiveBottomView == ActiveBottomView.Notes)
                this.NotesView.DisplayNote(this.Media);
        }

        #endregion
    }
}
