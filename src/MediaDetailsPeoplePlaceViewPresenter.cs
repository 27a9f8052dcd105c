/*
 * Keeps a view's list of the owners linked to the first selected media item up to date, and turns
 * actions on its rows into WorkItem commands and broker events. Broker events such as media
 * selection, link changes, deletions and language changes start an asynchronous reload. The reload
 * asks DataService.Media for that media's references, swaps the result into SortedMediaLinksList
 * and repaints the view. Each new reload cancels the previous reload's token, and _lastRefreshTask
 * lets a row selection wait until the running reload has shown its list. ItemToStringComparer
 * orders tuples by a person's family-then-given name, or by ToString for other items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.UIElements;
using Microsoft.Practices.CompositeUI.WinForms;
using Microsoft.Practices.CompositeUI.Utility;
using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.SmartClient.Library;
using Microsoft.Practices.SmartClient.Library.Commands;
using FTM.Shared;
using FTM.UI.Common;
using FTM.Data.NextDB;
using TaldaTor.Shared;
using TaldaTor.Shared.Data;
using TaldaTor.Shared.CustomDataProviders;
using TaldaTor.Shared.Interfaces;
using WorkItemStatus = Microsoft.Practices.CompositeUI.WorkItemStatus;
using FTM.Data.Sort;
using System.Threading;
using System.Threading.Tasks;

namespace FTM.UI.MediaModule
{
    /// <summary>
    /// Contains logic for the view listing the people, facts and sources linked to the selected media
    /// </summary>
    public class MediaDetailsPeoplePlaceViewPresenter : Presenter<IMediaDetailsPeoplePlaceView>
    {
        #region Attributes
        /// <summary>
        /// Current selection as last received from MediaSelected or MediaCollectionLoad; only the
        /// element at index 0 is ever read, and null, empty or a null first element means there is
        /// nothing to show.
        /// </summary>
        internal IList<IMedia> _selectedMedia;
        /// <summary>
        /// List currently shown by the view; replace it only through SortedMediaLinksList or
        /// DetachSortedMediaLinksList so that AddRef and Dispose calls stay paired.
        /// </summary>
        private IMediaLinksSortedByOwnerList _sortedMediaLinksList;
        /// <summary>
        /// Token of the newest reload; cancelling it makes an older reload that is still awaiting
        /// its sort drop its result instead of showing it.
        /// </summary>
        private CancellationTokenSource _lastTaskCancelToken;
        /// <summary>
        /// Token of the pending deferred row selection, cancelled whenever a newer selection
        /// request replaces it.
        /// </summary>
        private CancellationTokenSource _lastUpdateSelectedItemToken;
        private Task<IMediaLinksSortedByOwnerList> _lastSortingTask;
        /// <summary>
        /// Most recent task from StartRefreshLinksListAsync, which UpdateSelectListItem checks and
        /// waits on.
        /// </summary>
        private Task _lastRefreshTask;
        #endregion
        #region Service Dependencies
        [ServiceDependency]
        public IDataService DataService { get; set; }
        #endregion
        #region Events
        [EventPublication("PersonSelected", PublicationScope.Global)]
        public event EventHandler<EventArgs<Tuple<IPerson, bool>>> PersonSelected;
        [EventPublication("PersonFactSelected", PublicationScope.Global)]
        public event EventHandler<EventArgs<IFact>> PersonFactSelected;
        #endregion
        #region Properties
        /// <summary>
        /// LinkMediaToPersonPlace, LinkMediaToSource and the reload read _selectedMedia[0]
        /// directly, so they depend on this check being true.
        /// </summary>
        internal bool HasMedia
        {
            get
            {
                return (_selectedMedia != null && _selectedMedia.Count > 0 && _selectedMedia[0] != null);
            }
        }
        public IMediaLinksSortedByOwnerList SortedMediaLinksList
        {
            get
            {
                return _sortedMediaLinksList;
            }
            // Calls AddRef on the incoming list before disposing the one it replaces; assigning
            // null simply disposes and clears the current list.
            private set
            {
                if (value != null)
                    value.AddRef();

                _sortedMediaLinksList?.Dispose();

                _sortedMediaLinksList = value;
            }
        }

        /// <summary>
        /// Hands the current list to the caller without disposing it, leaving the field null so the
        /// setter's next assignment has nothing to dispose; the caller then owns the disposal of
        /// that list.
        /// </summary>
        private IMediaLinksSortedByOwnerList DetachSortedMediaLinksList()
        {
            var result = _sortedMediaLinksList;
            _sortedMediaLinksList = null;
            return result;
        }

        #endregion
        #region Public Methods
        public override void OnBuiltUp(string id)
        {
            // Reloading on activation lets the list catch up on changes whose broker handlers
            // skipped the reload while the work item was inactive.
            WorkItem.Activated += new EventHandler(WorkItem_Activated);
        }

        public override void OnTearingDown()
        {
            // A new delegate instance still removes the handler, because delegates with the same
            // target and method compare equal.
            WorkItem.Activated -= new EventHandler(WorkItem_Activated);
        }
        #endregion
        #region Event Handlers
        internal Task ForcedRefresh()
        {
            return StartRefreshLinksListAsync();
        }
        /// <summary>
        /// Requires HasMedia, since _selectedMedia[0] is read directly; people is stored under
        /// MediaLinkToPerson, the command is enabled and run, and afterwards the row for
        /// SelectedMediaContainer is reselected.
        /// </summary>
        internal void LinkMediaToPersonPlace(bool people)
        {
            using (new VolatileState(WorkItem.State))
            {
                WorkItem.State["SelectedMedia"] = new List<IMedia>() { _selectedMedia[0] };
                WorkItem.State["MediaLinkToPerson"] = people;
                WorkItem.Commands["MediaLinkToPerson"].Status = CommandStatus.Enabled;
                WorkItem.Commands["MediaLinkToPerson"].Execute();
                UpdateSelectListItem(WorkItem.State["SelectedMediaContainer"]);
            }
        }
        /// <summary>
        /// Same flow as LinkMediaToPersonPlace, but without the MediaLinkToPerson flag.
        /// </summary>
        internal void LinkMediaToSource()
        {
            using (new VolatileState(WorkItem.State))
            {
                WorkItem.State["SelectedMedia"] = new List<IMedia>() { _selectedMedia[0] };
                WorkItem.Commands["MediaLinkToSource"].Status = CommandStatus.Enabled;
                WorkItem.Commands["MediaLinkToSource"].Execute();
                UpdateSelectListItem(WorkItem.State["SelectedMediaContainer"]);
            }
        }
        /// <summary>
        /// Finds the first row matching a fact or citation by ID, or a person by ID, and selects it
        /// in the view; null, other types and IDs not found leave the selection unchanged.
        /// </summary>
        private void UpdateSelectListItem(object item)
        {
            var updateTask = new Action(() =>
            {
                if (item != null)
                {
                    if (item is IFact)
                    {
                        var fact = item as IFact;
                        int idx = SortedMediaLinksList.FindFirstFactIndex((int)fact.ID);
                        if (idx >= 0)
                        {
                            View.SelectListItem(idx);
                            return;
                        }
                    }
                    else if (item is ICitation)
                    {
                        var citation = item as ICitation;
                        int idx = SortedMediaLinksList.FindFirstCitationIndex((int)citation.ID);
                        if (idx >= 0)
                        {
                            View.SelectListItem(idx);
                            return;
                        }
                    }
                    else
                    {
                        var person = item as IPerson;
                        if (person != null)
                        {
                            int idx = SortedMediaLinksList.FindFirstPersonIndex(person.ID);
                            if (idx >= 0)
                            {
                                View.SelectListItem(idx);
                            }
                        }
                    }
                }
            });

            // If no refresh is running, the list is current, so the selection is applied at once;
            // otherwise it waits until the refresh has shown the new list (a finished sort may not
            // be applied yet).
            if (_lastRefreshTask?.IsCompleted ?? true)
            {
                updateTask();
            }
            else
            {
                // Only the latest deferred selection may run: cancelling the earlier token keeps
                // an older request from overriding a newer one.
                _lastUpdateSelectedItemToken?.Cancel();
                _lastUpdateSelectedItemToken = new CancellationTokenSource();
                var cancelToken = _lastUpdateSelectedItemToken.Token;

                try
                {
                    // The continuation runs on the current UI context once the refresh task ends,
                    // whether it completed, faulted or was cancelled, because
                    // TaskContinuationOptions.None places no condition on it.
                    _lastRefreshTask.ContinueWith((t) =>
                    {
                        updateTask();
                        cancelToken.ThrowIfCancellationRequested();
                    },
                    cancelToken,
                    TaskContinuationOptions.None,
                    TaskScheduler.FromCurrentSynchronizationContext());
                }
                catch (OperationCanceledException)
                {
                }
            }
        }
        /// <summary>
        /// Builds a one-item MediaLinkCollection from the row's fact, media and owner, stores it
        /// with the media and container in WorkItem.State, and runs MediaUnlinkMedia.
        /// </summary>
        internal void DetachMediaLink(MediaLinkData item)
        {
            using (new VolatileState(WorkItem.State))
            {
                var linkedObject = GetLinkedObject(item);
                // A FactId of zero or less means the row has no fact, so fact stays null and the
                // row itself is tried as the container; if it is not an IMediaContainer, the as
                // cast gives null.
                var fact = (item.FactId > 0) ? DataService.Facts.Get((FactID)item.FactId) : null;
                var fcontainer = (fact != null) ? fact as IMediaContainer : item as IMediaContainer;
                var media = GetMediaObject(item);
                MediaLinkCollection mlcol = new MediaLinkCollection();

                mlcol.Add(new MediaLink() { Fact = fact, Media = media, Owner = linkedObject });

                WorkItem.State["SelectedMedia"] = MediaCollection.MediaToList(media);
                WorkItem.State["SelectedMediaContainer"] = fcontainer;
                WorkItem.State["MediaLinksCollection"] = mlcol;
                WorkItem.Commands["MediaUnlinkMedia"].Execute();
            }
        }
        /// <summary>
        /// With a fact, People_ViewPerson runs with false and the fact is raised after the person;
        /// without one, People_View runs and only the person is raised.
        /// </summary>
        internal void GotoLinkedPerson(IPerson person, IFact fact)
        {
            if (fact != null)
            {
                ((MyCommand)this.WorkItem.RootWorkItem.Commands["People_ViewPerson"]).Execute(new EventArgs<bool>(false));
                PersonSelected.Raise(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(person, false)));
                PersonFactSelected.Raise(this, new EventArgs<IFact>(fact));
            }
            else
            {
                this.WorkItem.Commands["People_View"].Execute();
                PersonSelected.Raise(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(person, false)));
            }
        }
        /// <summary>
        /// Like GotoLinkedPerson, but People_ViewPerson gets true when a relationship is given, and
        /// no fact event follows.
        /// </summary>
        internal void GotoLinkedRelationship(IPerson person, IRelationship relationship)
        {
            if (relationship != null)
            {
                ((MyCommand)this.WorkItem.RootWorkItem.Commands["People_ViewPerson"]).Execute(new EventArgs<bool>(true));
                PersonSelected.Raise(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(person, false)));
            }
            else
            {
                this.WorkItem.Commands["People_View"].Execute();
                PersonSelected.Raise(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(person, false)));
            }

        }
        internal void EditPerson(IPerson person)
        {
            PersonSelected.Raise(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(person, false)));
            WorkItem.Commands["EditPerson"].Execute();
        }
        internal void EditRelationship(IRelationship relationship)
        {
            var cmd = (MyCommand)this.WorkItem.Commands["EditRelationship"];
            cmd.DisplayName = "EditRelationship";
            cmd.Execute(new EventArgs<IRelationship>(relationship));
        }
        internal void GotoLinkedMasterSource(IMasterSource masterSource)
        {
            using (new VolatileState(WorkItem.State))
            {
                WorkItem.State["SelectedMasterSource"] = ID.Get(masterSource);
                WorkItem.Commands["EditMasterSource"].Execute();
            }
        }
        internal void GotoLinkedSourceCitation(ICitation citation)
        {
            using (new VolatileState(WorkItem.State))
            {
                WorkItem.State["SelectedCitation"] = citation;
                WorkItem.Commands["EditSourceCitation"].Execute();
            }
        }

        /// <summary>
        /// Records the task so UpdateSelectListItem can tell whether a reload is still pending; the
        /// field is set only after RefreshLinksListAsync has run up to its first await, and the
        /// no-media path has already finished by then.
        /// </summary>
        private Task StartRefreshLinksListAsync()
        {
            Task task = RefreshLinksListAsync();
            _lastRefreshTask = task;
            return task;
        }

        internal async Task RefreshLinksListAsync()
        {
            // With no media selected, a pending refresh is cancelled, the list is cleared and the
            // view is emptied without any call to the data service.
            if (!HasMedia)
            {
                _lastTaskCancelToken?.Cancel();
                SortedMediaLinksList = null;
                View.RefreshLinksList();
                return;
            }

            // The outer try ignores OperationCanceledException and AggregateException from the
            // sort; this token is cancelled only by a later reload, the no-media branch or
            // Dispose.
            try
            {
                // Cancelling the previous token first means that if media A's reload is still
                // awaiting its sort when media B is selected, A's result is found cancelled on
                // return, disposed and never shown.
                _lastTaskCancelToken?.Cancel();
                _lastTaskCancelToken = new CancellationTokenSource();
                var cancelToken = _lastTaskCancelToken.Token;

                string sortCriteriaText = "R";
                // Wait(true) is paired with Wait(false) in the finally block, so the wait state
                // ends even if the sort throws.
                View.Wait(true);
                try
                {
                    _lastSortingTask = DataService.Media.GetReferencesSortedByOwnerTitle(
                        (int)_selectedMedia[0].ID,
                        sortCriteriaText,
                        cancelToken);

                    IMediaLinksSortedByOwnerList newList = await _lastSortingTask;

                    if (!cancelToken.IsCancellationRequested)
                    {
                        // Detaching the previous list keeps the setter from disposing it on the UI
                        // thread; the setter calls AddRef on newList, and the following Dispose
                        // call releases this method's own hold on it.
                        IMediaLinksSortedByOwnerList prevList = DetachSortedMediaLinksList();
                        SortedMediaLinksList = newList;
                        newList.Dispose();
                        if (prevList != null)
                        {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                            Task.Run(() => prevList.Dispose(), CancellationToken.None);    // dispose in another thread
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                        }
                    }
                    else
                    {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                        // A cancelled reload's list is never shown and is disposed off the UI
                        // thread.
                        Task.Run(() => newList.Dispose(), CancellationToken.None);   // dispose in another thread
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                    }
                }
                finally
                {
                    View.Wait(false);
                }

                // A reload overtaken by a newer one skips repainting and leaves the view to the
                // newer reload.
                if (!cancelToken.IsCancellationRequested)
                {
                    View.RefreshLinksList();
                }
            }
            catch (OperationCanceledException)
            {
                // expected behaviour
            }
            catch (AggregateException)
            {
                // expected behaviour
            }
        }
        #endregion
        #region Media EventBroker Subscriptions
        [EventSubscription("MediaCollectionLoad", ThreadOption.UserInterface)]
        public void OnMediaCollectionLoad(object sender, EventArgs<Tuple<IFtmMediaSortedList, IList<IMedia>, bool>> args)
        {
            // A null payload is ignored; when Item3 is true the current selection is kept and only
            // a reload starts, otherwise Item2 becomes the selection.
            if (args.Data == null) return;

            IList<IMedia> selectedMedia = args.Data.Item2;
            bool added = args.Data.Item3;

            if (added == false)
            {
                _selectedMedia = selectedMedia;

            }
            // Like the other media handlers, the reload is skipped while the work item is
            // inactive, and WorkItem_Activated catches up later.
            if (WorkItemStatus.Active == WorkItem.Status)
            {
                StartRefreshLinksListAsync().Forget();
            }
        }
        [EventSubscription("MediaSelected", ThreadOption.UserInterface)]
        public void OnMediaSelected(object sender, MediaEventArgs e)
        {
            _selectedMedia = e.Media;

            if (WorkItemStatus.Active == WorkItem.Status)
            {
                StartRefreshLinksListAsync().Forget();
            }
        }
        [EventSubscription("MediaLinkAdded", ThreadOption.UserInterface)]
        public void OnMediaLinkAdded(object sender, MediaEventArgs e)
        {
            if (WorkItemStatus.Active == WorkItem.Status)
            {
                StartRefreshLinksListAsync().Forget();
            }
        }


        [EventSubscription("MediaLinkDeleted", ThreadOption.UserInterface)]
        public void OnMediaLinkDeleted(object sender, MediaEventArgs e)
        {
            if (WorkItemStatus.Active == WorkItem.Status)
            {
                StartRefreshLinksListAsync().Forget();
            }
        }

        [EventSubscription("MediaDeleted", ThreadOption.UserInterface)]
        public void OnMediaDeleted(object sender, MediaEventArgs args)
        {
            // Clearing the selection sends the reload into its no-media branch, which empties the
            // view.
            _selectedMedia = null;
            if (WorkItemStatus.Active == WorkItem.Status)
            {
                StartRefreshLinksListAsync().Forget();
            }
        }


        [EventSubscription("GlobalRefresh", ThreadOption.UserInterface)]
        public void OnGlobalRefresh(object sender, EventArgs e)
        {
            // Unlike the other handlers, this one reloads even while the work item is inactive.
            StartRefreshLinksListAsync().Forget();
        }


        [EventSubscription("SourceCitationDeleted", ThreadOption.UserInterface)]
        public void HandleCitationDeleted(object sender, EventArgs<CitationData[]> e)
        {
            if (WorkItemStatus.Active == WorkItem.Status)
            {
                StartRefreshLinksListAsync().Forget();
            }
        }


        [EventSubscription("FactChanged", ThreadOption.UserInterface)]
        public void OnPersonFactChanged(object sender, EventArgs<IFact> e)
        {
            // Only repaints the current rows, without asking the data service again, and only when
            // the changed fact's ID appears in the list; a missing list or payload gives false.
            bool refreshList = false;

            if (SortedMediaLinksList != null && e.Data != null)
            {
                refreshList = SortedMediaLinksList?.FindFirstFactIndex((int)e.Data.ID) >= 0;
            }

            if (WorkItemStatus.Active == WorkItem.Status
                && refreshList)
            {
                View.RefreshLinksList();
            }


        }
       
        [EventSubscription("PersonFactDeleted", ThreadOption.UserInterface)]
        public void OnPersonFactDeleted(object sender, EventArgs<Tuple<FactData, IFactContainer, bool>> e)
        {
            // Same check as OnPersonFactChanged, using the deleted fact's ID from Item1.
            bool refreshList = false;

            if (SortedMediaLinksList != null && e.Data !=null)
            {
                refreshList = SortedMediaLinksList?.FindFirstFactIndex((int)e.Data.Item1.ID) >= 0;
            }

            if (WorkItemStatus.Active == WorkItem.Status
                && refreshList)
            {
                View.RefreshLinksList();
            }
        }
        [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, EventArgs<ProgramSettingsInfoChanged.SettingsChanged> e)
        {
            View.PreferencesChanged(e.Data);
            // Every settings change reaches the view, but only a change whose flags include
            // Language reloads the list.
            if ((e.Data & ProgramSettingsInfoChanged.SettingsChanged.Language) != 0)
            {
                StartRefreshLinksListAsync().Forget();
            }
        }
        #region UI and Basic Event Handlers
        private void WorkItem_Activated(object sender, EventArgs e)
        {
            ForcedRefresh().Forget();
        }
        #endregion
        #endregion

        #region utility methods
        /// <summary>
        /// Loads the owner chosen by the row's OwnerType and OwnerId; any owner type other than
        /// person, relationship, citation or master source gives null.
        /// </summary>
        internal object GetLinkedObject(MediaLinkData item)
        {
            object linkedObject = null;

            if (item.OwnerType == typeof(IPerson))
            {
                linkedObject = DataService.People.Get(item.OwnerId);
            }
            else if (item.OwnerType == typeof(IRelationship))
            {
                linkedObject = DataService.Relationships.Get((RelationshipID)item.OwnerId);
            }
            else if (item.OwnerType == typeof(ICitation))
            {
                linkedObject = DataService.Citations.Get((SourceID)item.OwnerId);
            }
            else if (item.OwnerType == typeof(IMasterSource))
            {
                linkedObject = DataService.MasterSources.Get((SourceID)item.OwnerId);
            }

            return linkedObject;
        }
        internal IMedia GetMediaObject(MediaLinkData item)
        {
            return DataService.Media.Get((MediaID)item.MediaFileId);
        }

        internal IFact GetFactObject(MediaLinkData item)
        {
            return DataService.Facts.Get((FactID)item.FactId);
        }
        #endregion

        #region IDisposable
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Cancelling both tokens makes a pending reload discard its list and keeps a
                // pending selection continuation from starting; assigning null through the setter
                // disposes the shown list.
                if (_lastTaskCancelToken != null)
                {
                    _lastTaskCancelToken.Cancel();
                    _lastTaskCancelToken = null;
                }

                _lastUpdateSelectedItemToken?.Cancel();
                _lastUpdateSelectedItemToken = null;

                if (SortedMediaLinksList != null)
                {
                    SortedMediaLinksList = null;
                }
            }

            base.Dispose(disposing);
        }
        #endregion
    }

    /// <summary>
    /// IComparer implementation for Tuple<object, IFact, IMedia>. Compares object names.
    /// </summary>
    public class ItemToStringComparer : IComparer<Tuple<object, IFact, IMedia>>
    {
        /// <summary>
        /// x.Item1 is IPerson => use GetPersonName(x.Item1), y.Item1 is IPerson => use GetPersonName(y.Item1),
        /// else => x.Item1.ToString().CompareTo(y.Item1.ToString())
        /// </summary>
        public int Compare(Tuple<object, IFact, IMedia> x, Tuple<object, IFact, IMedia> y)
        {
            // Strings are compared with string.CompareTo, which uses the current culture; for
            // example, a person with FamilyName Smith and GivenName Ann is compared as "Smith Ann"
            // against the other item's text.
            string xstr = x.Item1.ToString();
            string ystr = y.Item1.ToString();
            if (x.Item1 is IPerson) xstr = GetPersonName(x.Item1 as IPerson);
            if (y.Item1 is IPerson) ystr = GetPersonName(y.Item1 as IPerson);
            return xstr.CompareTo(ystr);
        }


        private string GetPersonName(IPerson person)
        {
            // Name.ToString() is the fallback when FamilyName is empty, so a given name is never
            // used alone; FamilyName "Lee" with no GivenName gives "Lee".
            string personString = person.Name.ToString();
            if (!string.IsNullOrEmpty(person.Name.FamilyName))
            {
                personString = person.Name.FamilyName;
                if (!string.IsNullOrEmpty(person.Name.GivenName))
                {
                    personString += " " + person.Name.GivenName;
                }
            }

            return personString;
        }
    }
}
