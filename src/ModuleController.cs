/*
 * Runs the media workspace. It creates the collection and details child work items when they are
 * first needed and switches between them. It reacts to broker events for selection, adding,
 * removing, filtering and refresh, and it builds and updates the media toolbar and menus. Every
 * filter handler follows the same path: it records the filter in _lastFilter, asks a media manager
 * for a sorted list as a Task, and then, on the UI thread, stores the result in mediaCollection,
 * raises MediaCollectionLoad and disposes the result. Run must come first, because it builds the
 * menu fields that UpdateMenuCommands and MediaSizeChanged later use. Menu clicks copy the current
 * selection and container into the active work item's state and then execute a named command.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Connectivity;
using FTM.Data;
using FTM.Data.Sort;
using FTM.Media;
using FTM.Media.Views;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.Controls.ImageProcessing;
using FTM.Shared.Utils;
using FTM.Sources.Views;
using FTM.UI.Common;
using FTM.UI.MediaModule.Properties;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using Microsoft.Practices.SmartClient.Library.Commands;
using TaldaTor.Shared;
using TaldaTor.Shared.Interfaces;
using Settings = FTM.Shared.Settings;
using ImageUtils = FTM.Shared.Controls.ImageProcessing.ImageUtils;

namespace FTM.UI.MediaModule
{
    /// <summary>
    /// One instance manages the module's own WorkItem. Its fields mediaCollection, _lastFilter,
    /// collectionActive and activeItem hold the state that the command, event and menu handlers
    /// below share.
    /// </summary>
    public class ModuleController : WorkItemController
    {
        /// <summary>
        /// Records which filter handler ran last, so that OnGlobalRefresh can call the same handler
        /// again with the same argument.
        /// </summary>
        private enum LastFilter
        {
            AllMedia = 0
            , Category
            , MasterSourse
            , Person
            , History
        }
        /// <summary>
        /// Null until the first Media_ViewCollection navigation. OnFtmDatabaseClosing terminates it
        /// and sets it back to null, so the next navigation builds a new one.
        /// </summary>
        private ControlledWorkItem<MediaCollectionController> mediaCollectionWorkItem;
        /// <summary>
        /// Follows the same lifecycle as mediaCollectionWorkItem, but ViewDetails creates it.
        /// </summary>
        private ControlledWorkItem<MediaDetailsController> mediaDetailsWorkItem;
        /// <summary>
        /// Holds the designer menu. ExtendMenu takes the first item of its menuMain and uses it as
        /// the media menu.
        /// </summary>
        private ModuleComponent moduleComponent;
        /// <summary>
        /// Holds the module's shared media state: the container, the sorted list and the selected
        /// items. Filter handlers write it, menu handlers read it, and OnMediaCollectionLoad
        /// publishes it.
        /// </summary>
        private MediaCollection mediaCollection;
        /// <summary>
        /// Points to the child that is showing, or is null before the first navigation and after
        /// the database closes. ActivateView uses it to decide which view to open.
        /// </summary>
        private WorkItem activeItem;
        /// <summary>
        /// ExtendToolStrip creates this button. WorkItem_Activated and WorkItem_Deactivated set and
        /// clear its check mark.
        /// </summary>
        private ToolStripButton toolStripButton;
        /// <summary>
        /// The View menu entry that runs Media_View. Its check mark follows activation, just as the
        /// toolbar button's does.
        /// </summary>
        private ToolStripMenuItem viewMenuItem;
        /// <summary>
        /// The top-level media menu, taken from moduleComponent in ExtendMenu. It is null until Run
        /// has been called.
        /// </summary>
        private ToolStripMenuItem mediaMenu;
        /// <summary>
        /// The thumbnail size submenu. MediaSizeChanged looks up its five items by name.
        /// </summary>
        private ToolStripMenuItem thumbnailMenu;
        /// <summary>
        /// The print submenu. UpdateMenuCommands enables it only while the database is writable and
        /// something is selected.
        /// </summary>
        private ToolStripMenuItem printMenu;
        /// <summary>
        /// True while the collection view is current and false after ViewDetails. It decides what
        /// OnGlobalRefresh does, and it is sent as the third item of the MediaCollectionLoad tuple.
        /// </summary>
        private bool collectionActive;
        /// <summary>
        /// The key names the filter kind. The value is that handler's argument: a string, an
        /// IMasterSource, an IPerson, an IMedia or null. It starts as Category with CategoryAll,
        /// which is the value a refresh replays if details are shown before any filter has been
        /// picked.
        /// </summary>
        private KeyValuePair<LastFilter, object> _lastFilter = new KeyValuePair<LastFilter, object>(LastFilter.Category, GlobalStrings.CategoryAll);
        /// <summary>
        /// Holds the most recent person-filter request. Its continuations compare their antecedent
        /// with this field before they touch the collection.
        /// </summary>
        private Task<IFtmMediaSortedList> _sortedTask;
        #region Constructor
        /// <summary>
        /// collectionActive starts true, which matches activeItem being null, so the first
        /// ActivateView opens the collection view.
        /// </summary>
        public ModuleController()
        {
            moduleComponent = new ModuleComponent();
            mediaCollection = new MediaCollection();
            this.collectionActive = true;
        }
        #endregion

        #region Run
        /// <summary>
        /// Hooks activation so the check marks and Media_All follow the module, then adds the
        /// toolbar button and menus. The activation handlers use toolStripButton and viewMenuItem,
        /// which the two Extend calls create here.
        /// </summary>
        public override void Run()
        {
            this.WorkItem.Activated += new EventHandler(WorkItem_Activated);
            this.WorkItem.Deactivated += new EventHandler(WorkItem_Deactivated);
            this.ExtendToolStrip();
            this.ExtendMenu();
        }
        #endregion

        #region Commands
        #region MediaView
        /// <summary>
        /// Records 3 in LastUsedWS and activates the module's work item. It then reopens the child
        /// that was last shown, or the collection when no child has been shown yet.
        /// </summary>
        [CommandHandler("Media_View")]
        public void ActivateView(object sender, EventArgs args)
        {
            Settings.Default.LastUsedWS = 3;
            WorkItem.Activate();
            if ((activeItem == null) || (activeItem == mediaCollectionWorkItem))
                WorkItem.Commands["Media_ViewCollection"].Execute();
            else
                WorkItem.Commands["Media_ViewDetails"].Execute();
        }
        #endregion

        #region MediaLinkToPerson
        /// <summary>
        /// Runs the link dialog as a child of whichever work item is active. It passes in the
        /// MediaLinkToPerson value, which menuLinkMediaToPerson_Click sets to true before it
        /// executes this command.
        /// </summary>
        [CommandHandler("MediaLinkToPerson")]
        public void CommandLinkToPerson(object sender, EventArgs args)
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.LinkToPerson");
            // The active work item can differ from this module's WorkItem. The cast to the
            // concrete WorkItemActivationService throws InvalidCastException if a different
            // IWorkItemActivationService is registered.
            WorkItem workItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            ControlledWorkItem<MediaLinkToPersonPlaceDialogController> mediaLinkToPerson = workItem.WorkItems.AddNew<ControlledWorkItem<MediaLinkToPersonPlaceDialogController>>();
            mediaLinkToPerson.State["MediaLinkToPerson"] = workItem.State["MediaLinkToPerson"];
            mediaLinkToPerson.Run();
            // The chosen container is copied out before Terminate, while the dialog's state is
            // still reachable, to the active work item (not this module's), where callers read it.
            workItem.State["SelectedMediaContainer"] = mediaLinkToPerson.State["SelectedMediaContainer"];
            // The dialog child is terminated on every path, after its result has been copied out.
            mediaLinkToPerson.Terminate();
        }
        #endregion

        #region MediaLinkToSource
        /// <summary>
        /// Runs the find-source dialog, seeded with any citation already in the active item's state
        /// and with the module's current selection.
        /// </summary>
        [CommandHandler("MediaLinkToSource")]
        public void CommandLinktoSource(object sender, EventArgs args)
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.LinkToSource");
            WorkItem workItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            ControlledWorkItem<FindSourceDialogController> linkToSource = workItem.WorkItems.AddNew<ControlledWorkItem<FindSourceDialogController>>();
            linkToSource.State["SelectedCitation"] = workItem.State["SelectedCitation"];
            linkToSource.State["SelectedMedia"] = this.mediaCollection.Selected;
            linkToSource.Run();
            // As for the person link: to the active work item, so the caller selects the new link.
            workItem.State["SelectedMediaContainer"] = linkToSource.State["SelectedMediaContainer"];
            // Source and Media are read from the controller before Terminate, the same way the
            // container is.
            ICitation citation = linkToSource.Controller.Source;
            IList<IMedia> media = linkToSource.Controller.Media;
            linkToSource.Terminate();
            // The link goes ahead only when the dialog returned both a citation and media.
            // SelectedMediaContainer is then overwritten with the citation as a container, which
            // is null if the citation does not implement IMediaContainer, and MediaLinkMedia runs
            // on the active item.
            if ((citation != null) && (media != null))
            {
                workItem.State["SelectedMedia"] = media;
                workItem.State["SelectedMediaContainer"] = citation as IMediaContainer;
                workItem.Commands["MediaLinkMedia"].Execute();
            }
        }
        #endregion

        #region ViewDetails
        /// <summary>
        /// Handles two navigation names. The details child is created and run only once, and each
        /// call hands it the current selection and sorted list through its state.
        /// </summary>
        [NavigationHandler("MediaEditMedia", typeof(Resources))]
        [NavigationHandler("Media_ViewDetails", typeof(Resources))]
        public void ViewDetails(object sender, EventArgs args)
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.NavDetail");
            if (mediaDetailsWorkItem == null)
            {
                mediaDetailsWorkItem = WorkItem.WorkItems.AddNew<ControlledWorkItem<MediaDetailsController>>();
                this.mediaDetailsWorkItem.Run();
            }

            // Deactivating first makes the Activate below a new activation even when details are
            // already showing, so the state set between the two calls is handed over every time.
            mediaDetailsWorkItem.Deactivate();

            // Cleared before Activate, so any MediaCollectionLoad raised later reports that
            // details are current.
            this.collectionActive = false;

            mediaDetailsWorkItem.State["SelectedMedia"] = this.mediaCollection.Selected;
            mediaDetailsWorkItem.State["SortedMediaList"] = this.mediaCollection.SortedList;

            mediaDetailsWorkItem.Activate();

            // The two entries exist only for that single activation, so the details item has to
            // read them while Activate runs.
            mediaDetailsWorkItem.State["SelectedMedia"] = null;
            mediaDetailsWorkItem.State["SortedMediaList"] = null;

            this.activeItem = this.mediaDetailsWorkItem;
        }

        #endregion // ViewDetails

        #region ViewCollection
        /// <summary>
        /// Follows the same create-once, deactivate, activate pattern as ViewDetails, but passes no
        /// state to the collection child.
        /// </summary>
        [NavigationHandler("Media_ViewCollection", typeof(Resources))]
        public void ViewCollection( object sender, EventArgs args )
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.NavCollection");
            // On the first call, or after the database has closed, a new collection child is added
            // and run.
            if ( this.mediaCollectionWorkItem == null )
            {
                this.mediaCollectionWorkItem = this.WorkItem.WorkItems.AddNew<ControlledWorkItem<MediaCollectionController>>();
                this.mediaCollectionWorkItem.Run();
            }

            this.mediaCollectionWorkItem.Deactivate();

            this.collectionActive = true;

            this.mediaCollectionWorkItem.Activate();

            this.activeItem = this.mediaCollectionWorkItem;
        }
        #endregion
        #endregion

        #region Event Subscriptions

        #region OnMediaReveal
        /// <summary>
        /// Shows the collection if it is not already showing, selects the single revealed item, and
        /// tells the collection controller to switch to all media. ViewCollection guarantees that
        /// mediaCollectionWorkItem is non-null before SwitchToMediaAll is called.
        /// </summary>
        [EventSubscription("MediaReveal", ThreadOption.UserInterface)]
        public void OnMediaReveal(object sender, EventArgs<IMedia> args)
        {
            if (this.activeItem != this.mediaCollectionWorkItem)
            {
                this.ViewCollection(this, EventArgs.Empty);
            }

            // A null args.Data is filtered out by UpdateSelectedMedia and leaves an empty
            // selection.
            this.UpdateSelectedMedia(new List<IMedia> { args.Data });
            this.mediaCollectionWorkItem.Controller.SwitchToMediaAll();
        }
        #endregion // OnMediaReveal

        #region MediaSelected
        /// <summary>
        /// Passes the broadcast selection through UpdateSelectedMedia, which removes duplicates and
        /// refreshes the menu states.
        /// </summary>
        [EventSubscription("MediaSelected", ThreadOption.UserInterface)]
        public void MediaSelected(object sender, MediaEventArgs args)
        {
            this.UpdateSelectedMedia(args.Media);
        }
        #endregion

        #region MediaAdd
        /// <summary>
        /// Before any list has loaded, only the selection changes. Otherwise the list is first
        /// brought up to date, and the new items are selected once that finishes.
        /// </summary>
        [EventSubscription("MediaAdded", ThreadOption.UserInterface)]
        public void MediaAdded(object sender, MediaEventArgs args)
        {
            if (this.mediaCollection.SortedList == null)
            {
                this.UpdateSelectedMedia(args.Media);
                return;
            }

            // Only the AllMedia and Category filters store a string, so for the master source,
            // person and history filters this is null and the code takes the Update branch.
            string category = this._lastFilter.Value as string;
            Task task;
            // For a category filter, the new items are added to the filtered IDs instead of
            // re-querying. For example, with filter "Family" and two added items of which only one
            // has "Family" in Categories, the ID list grows by one.
            if (!string.IsNullOrEmpty(category))
            {
                var ids = this.mediaCollection.SortedList.GetFilteredIds();
                ids.AddRange(from media in args.Media where media.Categories.Contains(category) select (int)media.ID);
                task = this.mediaCollection.SortedList.SetFilteredIds(ids);
            }
            else
            {
                task = this.mediaCollection.SortedList.Update();
            }
            // The selection changes only if the continued task runs to completion. The scheduler
            // is captured on the UI thread, where ThreadOption.UserInterface delivers this
            // handler, so the update runs there.
            task.IgnoreExceptions().ContinueWith(t => this.UpdateSelectedMedia(args.Media), CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }
        #endregion

        #region MediaRemove
        /// <summary>
        /// Clears the selection and republishes the arguments as MediaDeleted. When a sorted list
        /// exists, this happens only after Update has completed.
        /// </summary>
        [EventSubscription("MediaRemove", ThreadOption.UserInterface)]
        public void MediaRemove(object sender, MediaEventArgs args)
        {
            if (this.mediaCollection.SortedList == null)
            {
                this.UpdateSelectedMedia(null);
                MediaDeleted.Raise(this, args);
                return;
            }

            var task = this.mediaCollection.SortedList.Update();
            task.IgnoreExceptions().ContinueWith(t =>
                                     {
                                         this.UpdateSelectedMedia(null);
                                         MediaDeleted.Raise(this, args);
                                     }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Raised by MediaRemove after the selection has been cleared, with the same MediaEventArgs
        /// it received.
        /// </summary>
        [EventPublication("MediaDeleted", PublicationScope.Global)]
        public event EventHandler<MediaEventArgs> MediaDeleted;

        #endregion

        #region GlobalRefresh

        /// <summary>
        /// When the collection is current, the refresh only republishes the current list and
        /// selection. Otherwise the last filter handler is called again with its stored argument.
        /// For example, after the person filter ran with person P, it calls
        /// OnMediaFilterPersonSelected(P), which reloads P's media and stores the same pair again.
        /// </summary>
        [EventSubscription("GlobalRefresh", ThreadOption.UserInterface)]
        public void OnGlobalRefresh(object sender, EventArgs args)
        {
            if (this.collectionActive)
            {
                this.OnMediaCollectionLoad();
                return;
            }

            switch (this._lastFilter.Key)
            {
                case LastFilter.AllMedia:
                    // The value is cast back to the argument type that the matching handler
                    // stored.
                    this.OnMediaFilterSelected(this, new EventArgs<string>(this._lastFilter.Value as string));
                    break;
                case LastFilter.Category:
                    this.OnMediaFilterCategorySelected(this, new EventArgs<string>(this._lastFilter.Value as string));
                    break;
                case LastFilter.MasterSourse:
                    this.OnMediaFilterMasterSourceSelected(this, new EventArgs<IMasterSource>(this._lastFilter.Value as IMasterSource));
                    break;
                case LastFilter.Person:
                    this.OnMediaFilterPersonSelected(this, new EventArgs<IPerson>(this._lastFilter.Value as IPerson));
                    break;
                case LastFilter.History:
                    this.OnMediaFilterHistorySelected(this, new EventArgs<IMedia>(this._lastFilter.Value as IMedia));
                    break;
                // Reached only for a key outside the five enum members.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion

        #region Filters
        #region AllMedia
        /// <summary>
        /// The All Media filter. A null argument clears the list and selection. Photos and Stories
        /// have their own queries, and any other string is treated as a category. Busy is set
        /// before the request and cleared when it finishes.
        /// </summary>
        [EventSubscription("MediaFilterSelected", ThreadOption.UserInterface)]
        public void OnMediaFilterSelected(object sender, EventArgs<string> args)
        {
            IDataService dataService = this.WorkItem.Services.Get<IDataService>(true);
            // The earlier selection is captured before the reload so it can be restored
            // afterwards.
            var selectedMedia = this.mediaCollection.Selected;
            this.mediaCollection.Container = dataService;
            this._lastFilter = new KeyValuePair<LastFilter, object>(LastFilter.AllMedia, args.Data);

            // With a null argument, the code publishes an empty state at once and makes no
            // request.
            if (args.Data == null)
            {
                this.mediaCollection.SortedList = null;
                this.mediaCollection.Selected = null;
                this.OnMediaCollectionLoad();
                return;
            }

            IFtmMediaManager manager = dataService.Media as IFtmMediaManager;
            // If the data service's media does not implement IFtmMediaManager, nothing is loaded
            // or published. _lastFilter and Container have already been updated.
            if (manager != null)
            {
                this.OnMediaCollectionBusy(true);

                Task<IFtmMediaSortedList> task;
                if (args.Data == GlobalStrings.Photos)
                {
                    task = manager.GetSortedPhotosMedia(MediaFileFilter.All);
                }
                else if (args.Data == GlobalStrings.Stories)
                {
                    task = manager.GetSortedStoriesMedia(MediaFileFilter.All);
                }
                else
                {
                    task = manager.GetSortedAssociatedMediaFilteredByCategory(args.Data, MediaFileFilter.All);
                }
                // This continuation uses the raw task with TaskContinuationOptions.None, so busy
                // is cleared whether the query succeeds, fails or is cancelled.
                task.ContinueWith(t => this.OnMediaCollectionBusy(false), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

                task
                    .IgnoreExceptions()
                    .ContinueWith(t =>
                    {
                        // The result is published through OnMediaCollectionLoad before it is
                        // disposed.
                        var result = t.Result;
                        this.mediaCollection.SortedList = result;
                        // The whole earlier selection is restored when any one of its items is in
                        // the new list. For example, with IDs 5 and 9 selected and a new list that
                        // contains only 9, both 5 and 9 are set as selected again.
                        if (selectedMedia != null && this.mediaCollection.SortedList != null && this.mediaCollection.SortedList.Count > 0)
                        {
                            foreach (var media in selectedMedia)
                            {
                                if (this.mediaCollection.SortedList.Contains((int)media.ID))
                                {
                                    this.mediaCollection.Selected = selectedMedia;
                                    break;
                                }
                            }
                        }
                        this.OnMediaCollectionLoad();
                        result.Dispose();
                    }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }
        #endregion // AllMedia

        #region Categories
        /// <summary>
        /// Works like OnMediaFilterSelected, except that the MediaListUncategorized string picks
        /// the uncategorized query and every other string is looked up as a category.
        /// </summary>
        [EventSubscription("MediaFilterCategorySelected", ThreadOption.UserInterface)]
        public void OnMediaFilterCategorySelected(object sender, EventArgs<string> args)
        {
            IDataService dataService = this.WorkItem.Services.Get<IDataService>(true);
            var selectedMedia = this.mediaCollection.Selected;
            this.mediaCollection.Container = dataService;
            this._lastFilter = new KeyValuePair<LastFilter, object>(LastFilter.Category, args.Data);

            // A null category publishes an empty list and selection without making a request.
            if (args.Data == null)
            {
                this.mediaCollection.SortedList = null;
                this.mediaCollection.Selected = null;
                this.OnMediaCollectionLoad();
                return;
            }

            IFtmMediaManager manager = dataService.Media as IFtmMediaManager;
            if (manager != null)
            {
                this.OnMediaCollectionBusy(true);

                Task<IFtmMediaSortedList> task = args.Data == GlobalStrings.MediaListUncategorized ?
                                                 manager.GetSortedUncategorizedMedia(MediaFileFilter.All) :
                                                 manager.GetSortedAssociatedMediaFilteredByCategory(args.Data, MediaFileFilter.All);
                // Runs on every outcome of the raw task, so the busy flag does not stay set after
                // a failure.
                task.ContinueWith(t => this.OnMediaCollectionBusy(false), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

                task
                   .IgnoreExceptions()
                   .ContinueWith(t =>
                   {
                       var result = t.Result;
                       this.mediaCollection.SortedList = result;
                       // The selection is restored by the same rule as in the All Media filter: it
                       // is kept if any one of its items is still listed.
                       if (selectedMedia != null && this.mediaCollection.SortedList != null && this.mediaCollection.SortedList.Count > 0)
                       {
                           foreach (var media in selectedMedia)
                           {
                               if (this.mediaCollection.SortedList.Contains((int)media.ID))
                               {
                                   this.mediaCollection.Selected = selectedMedia;
                                   break;
                               }
                           }
                       }
                       this.OnMediaCollectionLoad();
                       result.Dispose();
                   }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }
        #endregion //Categories

        #region MediaHistory
        /// <summary>
        /// The history filter. The IMedia argument is checked only against null, and it is then
        /// kept in _lastFilter. This handler raises no busy events.
        /// </summary>
        [EventSubscription("MediaFilterHistorySelected", ThreadOption.UserInterface)]
        public void OnMediaFilterHistorySelected(object sender, EventArgs<IMedia> args)
        {
            var dataService = this.WorkItem.Services.Get<IDataService>(true);
            var selectedMedia = this.mediaCollection.Selected;
            this.mediaCollection.Container = dataService;
            this._lastFilter = new KeyValuePair<LastFilter, object>(LastFilter.History, args.Data);

            if (args.Data == null)
            {
                this.mediaCollection.SortedList = null;
                this.mediaCollection.Selected = null;
                this.OnMediaCollectionLoad();
                return;
            }

            // This is cast to IMediaManager, not IFtmMediaManager, and the call asks for all
            // associated media with the flags true and false.
            var manager = dataService.Media as IMediaManager;
            if (manager != null)
            {
                manager
                   .GetSortedAssociatedMedia(MediaFileFilter.All, true, false)
                   .IgnoreExceptions()
                   .ContinueWith(task =>
                   {
                       var result = task.Result;
                       this.mediaCollection.SortedList = result;
                       if (selectedMedia != null && this.mediaCollection.SortedList != null && this.mediaCollection.SortedList.Count > 0)
                       {
                           foreach (var media in selectedMedia)
                           {
                               if (this.mediaCollection.SortedList.Contains((int)media.ID))
                               {
                                   this.mediaCollection.Selected = selectedMedia;
                                   break;
                               }
                           }
                       }
                       this.OnMediaCollectionLoad();
                       result.Dispose();
                   }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
                return;
            }

            // When the media is not an IMediaManager, the earlier selection becomes the whole list
            // and stays selected.
            this.mediaCollection.SortedList = new FtmMediaSortedFromList(new MediaList(selectedMedia));
            this.mediaCollection.Selected = selectedMedia;
            this.OnMediaCollectionLoad();
        }
        #endregion //mediahistory

        #region Master Source
        /// <summary>
        /// A non-null master source loads that source's own associated media. A null one loads the
        /// data service's media that is not linked to any master source. Neither path restores the
        /// selection or raises busy.
        /// </summary>
        [EventSubscription("MediaFilterMasterSourceSelected", ThreadOption.UserInterface)]
        public void OnMediaFilterMasterSourceSelected(object sender, EventArgs<IMasterSource> args)
        {
            this._lastFilter = new KeyValuePair<LastFilter, object>(LastFilter.MasterSourse, args.Data);

            if (args.Data != null)
            {
                // If the source is not an IMediaContainer, or its Media is not an IMediaManager,
                // Container is set to the cast result, which may be null, and nothing is loaded or
                // published.
                var container = args.Data as IMediaContainer;
                this.mediaCollection.Container = container;
                if (container != null && container.Media is IMediaManager)
                {
                    (container.Media as IMediaManager)
                       .GetSortedAssociatedMedia(MediaFileFilter.All, true, true)
                       .IgnoreExceptions()
                       .ContinueWith(task =>
                       {
                           var result = task.Result;
                           this.mediaCollection.SortedList = result;
                           this.OnMediaCollectionLoad();
                           result.Dispose();
                       }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
                    // Returns so that a matching container never falls through to the data-service
                    // path.
                    return;
                }
            }
            else
            {
                var dataService = this.WorkItem.Services.Get<IDataService>(true);
                this.mediaCollection.Container = dataService;

                if (dataService.Media is IFtmMediaManager)
                {
                    (dataService.Media as IFtmMediaManager)
                       .GetSortedUnlinkedMasterSourceMedia(MediaFileFilter.All)
                       .IgnoreExceptions()
                       .ContinueWith(task =>
                       {
                           var result = task.Result;
                           this.mediaCollection.SortedList = result;
                           this.OnMediaCollectionLoad();
                           result.Dispose();
                       }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
        }
        #endregion // Master Source

        #region Person
        /// <summary>
        /// A non-null person loads that person's associated media and clears the selection. A null
        /// person loads the media that is not linked to any person and leaves the selection alone.
        /// Each request replaces _sortedTask.
        /// </summary>
        [EventSubscription("MediaFilterPersonSelected", ThreadOption.UserInterface)]
        public void OnMediaFilterPersonSelected(object sender, EventArgs<IPerson> args)
        {
            this._lastFilter = new KeyValuePair<LastFilter, object>(LastFilter.Person, args.Data);

            if (args.Data != null)
            {
                var container = args.Data as IMediaContainer;
                this.mediaCollection.Container = container;
                if (container != null && container.Media is IMediaManager)
                {
                    // Busy is set here and cleared only inside the continuation below, by its
                    // fault path or its success path.
                    this.OnMediaCollectionBusy(true);

                    this._sortedTask = (container.Media as IMediaManager).GetSortedAssociatedMedia(MediaFileFilter.All, true, true);
                    this._sortedTask
                        .IgnoreExceptions()
                        .ContinueWith(task =>
                        {
                            // The continuation goes on only when its antecedent is the same object
                            // as _sortedTask. After a later person selection has replaced the
                            // field, an earlier continuation that reaches this check returns
                            // without changing the collection or the busy flag.
                            if (this._sortedTask != task)
                            {
                                return;
                            }

                            // Because the continuation is attached with
                            // TaskContinuationOptions.None, it also runs after a fault. In that
                            // case it clears busy and leaves the list and selection as they were.
                            if (task.IsFaulted)
                            {
                                this.OnMediaCollectionBusy(false);
                                return;
                            }

                            var result = task.Result;
                            // The selection is cleared before the new list is stored, so a
                            // selection from another person is never carried over.
                            this.mediaCollection.Selected = null;
                            this.mediaCollection.SortedList = result;
                            this.OnMediaCollectionBusy(false);
                            this.OnMediaCollectionLoad();
                            result.Dispose();
                        }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
                    return;
                }
            }
            else
            {
                var dataService = this.WorkItem.Services.Get<IDataService>(true);
                this.mediaCollection.Container = dataService;
                if (dataService.Media is IFtmMediaManager)
                {
                    this.OnMediaCollectionBusy(true);
                    // Uses the same staleness and fault handling as the person branch, and reads
                    // the data service's IFtmMediaManager.
                    this._sortedTask = (dataService.Media as IFtmMediaManager).GetSortedUnlinkedPersonMedia(MediaFileFilter.All);
                    this._sortedTask
                        .IgnoreExceptions()
                        .ContinueWith(task =>
                        {
                            if (this._sortedTask != task)
                            {
                                return;
                            }

                            if (task.IsFaulted)
                            {
                                this.OnMediaCollectionBusy(false);
                                return;
                            }

                            var result = task.Result;
                            this.mediaCollection.SortedList = result;
                            this.OnMediaCollectionBusy(false);
                            this.OnMediaCollectionLoad();
                            result.Dispose();
                        }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
        }
        #endregion
        #endregion

        #region Application Events
        /// <summary>
        /// Subscribed without a ThreadOption. It resets the collection, puts the flags back to
        /// their constructor values and terminates both children. _lastFilter is kept.
        /// </summary>
        [EventSubscription("FtmDatabaseClosing")]
        public void OnFtmDatabaseClosing(object sender, EventArgs args)
        {
            if (this.mediaCollection != null)
            {
                this.mediaCollection.Reset();
            }

            this.collectionActive = true;
            this.activeItem = null;
            try
            {
                if (this.mediaCollectionWorkItem != null)
                {
                    this.mediaCollectionWorkItem.Terminate();
                }

                if (this.mediaDetailsWorkItem != null)
                {
                    this.mediaDetailsWorkItem.Terminate();
                }

            }
            finally
            {
                this.mediaCollectionWorkItem = null;
                this.mediaDetailsWorkItem = null;
            }
        }

        #endregion

        #region Focus
        #region OnFocusMediaCollectionMedia
        /// <summary>
        /// Six focus events, each raised with null arguments by exactly one workspace-focus
        /// subscription below.
        /// </summary>
        [EventPublication("FocusMediaCollectionMediaView", PublicationScope.Global)]
        public event EventHandler<EventArgs> FocusMediaCollectionMediaView;

        [EventPublication("FocusMediaCollectionEditView", PublicationScope.Global)]
        public event EventHandler<EventArgs> FocusMediaCollectionEditView;

        [EventPublication("FocusMediaCollectionListView", PublicationScope.Global)]
        public event EventHandler<EventArgs> FocusMediaCollectionListView;

        [EventPublication("FocusMediaDetailsMediaView", PublicationScope.Global)]
        public event EventHandler<EventArgs> FocusMediaDetailsMediaView;

        [EventPublication("FocusMediaDetailsEditView", PublicationScope.Global)]
        public event EventHandler<EventArgs> FocusMediaDetailsEditView;

        [EventPublication("FocusMediaDetailsBottomView", PublicationScope.Global)]
        public event EventHandler<EventArgs> FocusMediaDetailsBottomView;

        /// <summary>
        /// The centre of the collection workspace maps to the collection's media view.
        /// </summary>
        [EventSubscription("FocusCollectionWorkspaceCenter", ThreadOption.UserInterface)]
        public void OnFocusCollectionWorkspaceCenter(object sender, EventArgs args)
        {
            this.FocusMediaCollectionMediaView.Raise(this, null);
        }

        /// <summary>
        /// The right side of the collection workspace maps to the collection's edit view.
        /// </summary>
        [EventSubscription("FocusCollectionWorkspaceRight", ThreadOption.UserInterface)]
        public void OnFocusCollectionWorkspaceRight(object sender, EventArgs args)
        {
            this.FocusMediaCollectionEditView.Raise(this, null);
        }

        /// <summary>
        /// The left side of the collection workspace maps to the collection's list view.
        /// </summary>
        [EventSubscription("FocusCollectionWorkspaceLeft", ThreadOption.UserInterface)]
        public void OnFocusCollectionWorkspaceLeft(object sender, EventArgs args)
        {
            this.FocusMediaCollectionListView.Raise(this, null);
        }

        /// <summary>
        /// The centre of the details workspace maps to the details media view.
        /// </summary>
        [EventSubscription("FocusDetailsWorkspaceCenter", ThreadOption.UserInterface)]
        public void OnFocusDetailsWorkspaceCenter(object sender, EventArgs args)
        {
            this.FocusMediaDetailsMediaView.Raise(this, null);
        }

        /// <summary>
        /// The right-bottom of the details workspace maps to the details edit view.
        /// </summary>
        [EventSubscription("FocusDetailsWorkspaceRightBottom", ThreadOption.UserInterface)]
        public void OnFocusDetailsWorkspaceRightBottom(object sender, EventArgs args)
        {
            this.FocusMediaDetailsEditView.Raise(this, null);
        }

        /// <summary>
        /// The bottom of the details workspace maps to the details bottom view.
        /// </summary>
        [EventSubscription("FocusDetailsWorkspaceBottom", ThreadOption.UserInterface)]
        public void OnFocusDetailsWorkspaceBottom(object sender, EventArgs args)
        {
            this.FocusMediaDetailsBottomView.Raise(this, null);
        }
        #endregion
        #endregion

        #region Thumbnail Size
        /// <summary>
        /// Ticks the one menu item that matches the new size and unticks the other four. It stores
        /// the size as an int in MediaSizeInTabPanel and clears the icon cache. ExtendMenu also
        /// calls it once at startup, with the stored size.
        /// </summary>
        [EventSubscription("MediaSizeChanged", ThreadOption.UserInterface)]
        public void MediaSizeChanged(object sender, EventArgs<MediaSize> args)
        {
            ((ToolStripMenuItem)thumbnailMenu.DropDownItems["menuThumbnailSizeIcon"]).Checked = args.Data == MediaSize.Icon;
            ((ToolStripMenuItem)thumbnailMenu.DropDownItems["menuThumbnailSizeSmall"]).Checked = args.Data == MediaSize.Small;
            ((ToolStripMenuItem)thumbnailMenu.DropDownItems["menuThumbnailSizeMedium"]).Checked = args.Data == MediaSize.Medium;
            ((ToolStripMenuItem)thumbnailMenu.DropDownItems["menuThumbnailSizeLarge"]).Checked = args.Data == MediaSize.Large;
            ((ToolStripMenuItem)thumbnailMenu.DropDownItems["menuThumbnailSizeExtraLarge"]).Checked = args.Data == MediaSize.ExtraLarge;
            // Stored as the enum's integer value. ExtendMenu casts it back to MediaSize when it
            // restores the tick.
            Settings.Default.MediaSizeInTabPanel = (int)args.Data;
            ImageUtils.ClearIconCache();
        }
        #endregion
        #endregion

        #region Publish
        /// <summary>
        /// Raised with true before a sorted-list request and with false when the request finishes.
        /// </summary>
        [EventPublication("MediaCollectionBusy", PublicationScope.Global)]
        public event EventHandler<EventArgs<bool>> MediaCollectionBusy;

        /// <summary>
        /// Carries three things: the sorted list, a clone of the selection, and whether the
        /// collection view is current.
        /// </summary>
        [EventPublication("MediaCollectionLoad", PublicationScope.Global)]
        public event EventHandler<EventArgs<Tuple<IFtmMediaSortedList, IList<IMedia>, bool>>> MediaCollectionLoad;

        /// <summary>
        /// The tuple pairs the changed items with a flag that asks for their thumbnails to be
        /// redrawn.
        /// </summary>
        [EventPublication("MediaChanged", PublicationScope.Global)]
        public event EventHandler<EventArgs<Tuple<MediaEventArgs, bool>>> MediaChanged;

        /// <summary>
        /// Raised by menuPrintMediaReport_Click with one selected media item.
        /// </summary>
        [EventPublication("Publish_MediaItemReport", PublicationScope.Global)]
        public event EventHandler<EventArgs<TaldaTor.Shared.Interfaces.IMedia>> PublishMediaReport;

        internal void OnMediaCollectionBusy(bool isBusy)
        {
            this.MediaCollectionBusy.Raise(this, new EventArgs<bool>(isBusy));
        }

        /// <summary>
        /// Sends the result of CloneSelected rather than the Selected list itself, together with
        /// the current SortedList and collectionActive.
        /// </summary>
        internal void OnMediaCollectionLoad()
        {
            this.MediaCollectionLoad.Raise(this, new EventArgs<Tuple<IFtmMediaSortedList, IList<IMedia>, bool>>(Tuple.Create(this.mediaCollection.SortedList, this.mediaCollection.CloneSelected(), this.collectionActive)));
        }

        /// <summary>
        /// Wraps a single item into the list that MediaEventArgs expects, using MediaToList.
        /// </summary>
        [Obsolete("It does not using anywhere")]
        internal void OnMediaChanged(IMedia mediaItem, bool refreshThumbnail)
        {
            this.MediaChanged.Raise(this, new EventArgs<Tuple<MediaEventArgs, bool>>(Tuple.Create(new MediaEventArgs(MediaEventArgs.MediaToList(mediaItem)), refreshThumbnail)));
        }
        #endregion

        #region Methods

        /// <summary>
        /// Stores the selection without nulls and with one item per ID, keeping the first. For
        /// example, [A(1), null, B(2), A'(1)] becomes [A, B]. The root state gets the list exactly
        /// as it was passed in. A null list sets both to null. The menus are refreshed afterwards.
        /// </summary>
        private void UpdateSelectedMedia(IList<IMedia> mediaList)
        {
            this.mediaCollection.Selected =
                mediaList != null ? mediaList.Where(c => c != null).GroupBy(c => c.ID).Select(c => c.First()).ToList() : null;

            this.WorkItem.RootWorkItem.State["SelectedMedia"] = mediaList;
            this.UpdateMenuCommands();
        }

        /// <summary>
        /// The button starts enabled or disabled according to Media_View's current status, and a
        /// click runs that command.
        /// </summary>
        private void ExtendToolStrip()
        {
            this.toolStripButton = new ToolStripButton(Resources.Media_ViewToolStripText, GlobalResources.ToolStripArtifact);
            this.toolStripButton.Enabled = this.WorkItem.RootWorkItem.Commands["Media_View"].Status == CommandStatus.Enabled;
            this.toolStripButton.ToolTipText = Resources.Media_ViewTooltip; //tooltip bar text

            this.WorkItem.RootWorkItem.Commands["Media_View"].AddInvoker(this.toolStripButton, "Click");
            this.WorkItem.RootWorkItem.UIExtensionSites["MainToolbar"].Add(this.toolStripButton);
        }

        /// <summary>
        /// The menu items are found by name in the designer menu, so renaming an item there breaks
        /// these lookups. thumbnailMenu must be assigned before MediaSizeChanged runs near the end.
        /// </summary>
        private void ExtendMenu()
        {
            mediaMenu = (ToolStripMenuItem)moduleComponent.menuMain.Items[0];

            printMenu = (ToolStripMenuItem)this.mediaMenu.DropDownItems["menuPrint"];

            thumbnailMenu = (ToolStripMenuItem)this.mediaMenu.DropDownItems["menuThumbnailSize"];

            //view menu
            this.viewMenuItem = new ToolStripMenuItem(Resources.Media_ViewMenuItemText);
            this.viewMenuItem.Enabled = this.WorkItem.RootWorkItem.Commands["Media_View"].Status == CommandStatus.Enabled;
            // Ctrl+4 opens the media view. The display text is built from the localized CtrlPlus
            // prefix followed by "4".
            this.viewMenuItem.ShortcutKeys = Keys.Control | Keys.D4;
            this.viewMenuItem.ShortcutKeyDisplayString = GlobalStrings.CtrlPlus + "4";

            this.WorkItem.RootWorkItem.Commands["Media_View"].AddInvoker(this.viewMenuItem, "Click");
            this.WorkItem.RootWorkItem.UIExtensionSites["ViewMenu"].Add(this.viewMenuItem);


            //media menu
            this.WorkItem.RootWorkItem.Commands["Media_All"].AddInvoker(this.mediaMenu, "Click");
            // The states are recomputed each time the menu opens, so they match the selection at
            // that moment.
            this.mediaMenu.DropDownOpening += new EventHandler(mediaMenu_DropDownOpening);
            this.mediaMenu.DropDownItems["menuAddMedia"].Click += new EventHandler(menuAddMedia_Click);
            this.mediaMenu.DropDownItems["menuCreateStory"].Click += new EventHandler(menuCreateStory_Click);
            this.mediaMenu.DropDownItems["menuScanMedia"].Click += new EventHandler(menuScanMedia_Click);
            this.mediaMenu.DropDownItems["menuCreateSlideshow"].Click += new EventHandler(menuCreateSlideshow_Click);
            this.mediaMenu.DropDownItems["menuOpenMedia"].Click += new EventHandler(menuOpenMedia_Click);
            this.mediaMenu.DropDownItems["menuViewDetails"].Click += new EventHandler(menuViewDetails_Click);
            this.mediaMenu.DropDownItems["menuRenameMedia"].Click += new EventHandler(menuRenameMedia_Click);
            this.mediaMenu.DropDownItems["menuCategorizeMedia"].Click += new EventHandler(menuCategorizeMedia_Click);
            this.mediaMenu.DropDownItems["menuPrivatizeMedia"].Click += new EventHandler(menuPrivatizeMedia_Click);
            this.mediaMenu.DropDownItems["menuImportAlbumWALKFromTV"].Click += new EventHandler(menuImportAlbumWALKFromTV_Click);
            this.mediaMenu.DropDownItems["menuDeleteMedia"].Click += new EventHandler(menuDeleteMedia_Click);
            this.mediaMenu.DropDownItems["menuCopyMedia"].Click += new EventHandler(menuCopyMedia_Click);
            this.mediaMenu.DropDownItems["menuPasteMedia"].Click += new EventHandler(menuPasteMedia_Click);
            this.mediaMenu.DropDownItems["menuLinkMediaToPerson"].Click += new EventHandler(menuLinkMediaToPerson_Click);
            this.mediaMenu.DropDownItems["menuLinkMediaToCitation"].Click += new EventHandler(menuLinkMediaToCitation_Click);
            this.mediaMenu.DropDownItems["menuFindMissingMedia"].Click += new EventHandler(menuFindMissingMedia_Click);
            this.mediaMenu.DropDownItems["menuRefreshThumbnail"].Click += new EventHandler(menuRefreshThumbnail_Click);

            //media print
            this.WorkItem.RootWorkItem.Commands["MediaPrintMenu"].AddInvoker(this.printMenu, "Click");
            this.printMenu.DropDownItems["menuPrintMedia"].Click += new EventHandler(menuPrintMedia_Click);
            this.printMenu.DropDownItems["menuPrintMediaReport"].Click += new EventHandler(menuPrintMediaReport_Click);

            //thumbnail size
            this.WorkItem.RootWorkItem.Commands["MediaThumbnailIcon"].AddInvoker(this.thumbnailMenu.DropDownItems["menuThumbnailSizeIcon"], "Click");
            this.WorkItem.RootWorkItem.Commands["MediaThumbnailSmall"].AddInvoker(this.thumbnailMenu.DropDownItems["menuThumbnailSizeSmall"], "Click");
            this.WorkItem.RootWorkItem.Commands["MediaThumbnailMedium"].AddInvoker(this.thumbnailMenu.DropDownItems["menuThumbnailSizeMedium"], "Click");
            this.WorkItem.RootWorkItem.Commands["MediaThumbnailLarge"].AddInvoker(this.thumbnailMenu.DropDownItems["menuThumbnailSizeLarge"], "Click");
            this.WorkItem.RootWorkItem.Commands["MediaThumbnailExtraLarge"].AddInvoker(this.thumbnailMenu.DropDownItems["menuThumbnailSizeExtraLarge"], "Click");
            // The tick starts on the stored size, as a choice in the menu would set it.
            this.MediaSizeChanged(this, new EventArgs<MediaSize>((MediaSize)Settings.Default.MediaSizeInTabPanel));

            // Stays Unavailable until WorkItem_Activated enables it.
            this.WorkItem.RootWorkItem.Commands["Media_All"].Status = CommandStatus.Unavailable;
            this.WorkItem.RootWorkItem.UIExtensionSites["EndMenu"].Add(this.mediaMenu);
        }

        /// <summary>
        /// MediaCommands.ChangeStatus first recomputes every command's status from the read-only
        /// flag and the collection's facts. Each menu item then copies its command's status, so the
        /// two steps must stay in this order.
        /// </summary>
        private void UpdateMenuCommands()
        {
            // Passing true makes Get throw when no IDataService is registered, rather than
            // returning null.
            bool dbOpenReadOnly = this.WorkItem.Services.Get<IDataService>(true).IsReadOnly;

            // update the whole media command as well
            MediaCommands.ChangeStatus(
                this.WorkItem,
                dbOpenReadOnly,
                this.mediaCollection.HasItems,
                this.mediaCollection.HasSelected,
                this.mediaCollection.HasMultipleSelected,
                this.mediaCollection.HasMissingItems,
                this.mediaCollection.HasImages,
                this.mediaCollection.HasSelectedAwalk,
                this.GetTVStatus() == CommandStatus.Enabled);

            //media menu
            this.mediaMenu.DropDownItems["menuAddMedia"].Enabled = this.WorkItem.RootWorkItem.Commands["MediaNewMedia"].Status == CommandStatus.Enabled;
            this.mediaMenu.DropDownItems["menuCreateStory"].Enabled = this.WorkItem.RootWorkItem.Commands["LaunchStoryDialog"].Status == CommandStatus.Enabled;
            this.mediaMenu.DropDownItems["menuScanMedia"].Enabled = this.WorkItem.RootWorkItem.Commands["MediaScanImage"].Status == CommandStatus.Enabled;
            this.mediaMenu.DropDownItems["menuCreateSlideshow"].Enabled = this.WorkItem.RootWorkItem.Commands["MediaCreateSlideShow"].Status == CommandStatus.Enabled;
            this.mediaMenu.DropDownItems["menuOpenMedia"].Enabled = this.WorkItem.RootWorkItem.Commands["MediaOpenMedia"].Status == CommandStatus.Enabled;
            this.mediaMenu.DropDownItems["menuViewDetails"].Enabled = this.WorkItem.RootWorkItem.Commands["MediaViewDetails"].Status == CommandStatus.Enabled;
            this.mediaMenu.DropDownItems["menuRenameMedia"].Enabled = this.WorkItem.RootWorkItem.Commands["MediaRenameFile"].Status == CommandStatus.Enabled;
            this.mediaMenu.DropDownItems["menuCategorizeMedia"].Enabled = this.WorkItem.RootWorkItem.Commands["MediaCategorizeMedia"].Status == CommandStatus.Enabled;
            // Privatize also requires a selection, on top of its command status.
            this.mediaMenu.DropDownItems["menuPrivatizeMedia"].Enabled = this.mediaCollection.HasSelected && this.WorkItem.RootWorkItem.Commands["MediaPrivatizeMedia"].Status == CommandStatus.Enabled;
            // The album import item is hidden while its command is Unavailable, and shown but
            // greyed out while it is Disabled.
            this.mediaMenu.DropDownItems["menuImportAlbumWALKFromTV"].Visible = this.WorkItem.RootWorkItem.Commands["OpenAlbumWalkGallery"].Status != CommandStatus.Unavailable;
            this.mediaMenu.DropDownItems["menuImportAlbumWALKFromTV"].Enabled = this.WorkItem.RootWorkItem.Commands["OpenAlbumWalkGallery"].Status == CommandStatus.Enabled;
            this.mediaMenu.DropDownItems["menuDeleteMedia"].Enabled = this.WorkItem.RootWorkItem.Commands["MediaDeleteMedia"].Status == CommandStatus.Enabled;
            this.mediaMenu.DropDownItems["menuCopyMedia"].Enabled = this.WorkItem.RootWorkItem.Commands["MediaCopyMedia"].Status == CommandStatus.Enabled;
            this.mediaMenu.DropDownItems["menuPasteMedia"].Enabled = this.WorkItem.RootWorkItem.Commands["MediaPasteMedia"].Status == CommandStatus.Enabled;
            this.mediaMenu.DropDownItems["menuLinkMediaToPerson"].Enabled = this.WorkItem.RootWorkItem.Commands["MediaLinkToPerson"].Status == CommandStatus.Enabled;
            this.mediaMenu.DropDownItems["menuLinkMediaToCitation"].Enabled = this.WorkItem.RootWorkItem.Commands["MediaLinkToSource"].Status == CommandStatus.Enabled;
            this.mediaMenu.DropDownItems["menuFindMissingMedia"].Enabled = this.WorkItem.RootWorkItem.Commands["MediaFindMissingMedia"].Status == CommandStatus.Enabled;
            this.mediaMenu.DropDownItems["menuRefreshThumbnail"].Enabled = this.WorkItem.RootWorkItem.Commands["MediaRefreshThumbnail"].Status == CommandStatus.Enabled;

            //media print menu
            this.printMenu.Enabled = !dbOpenReadOnly && this.mediaCollection.HasSelected;
            // The print items follow their commands, but the parent print menu's own Enabled gate
            // is checked first.
            this.printMenu.DropDownItems["menuPrintMedia"].Enabled = this.WorkItem.RootWorkItem.Commands["MediaPrintMedia"].Status == CommandStatus.Enabled;
            this.printMenu.DropDownItems["menuPrintMediaReport"].Enabled = this.WorkItem.RootWorkItem.Commands["MediaPrintMediaReport"].Status == CommandStatus.Enabled;

            ((ToolStripMenuItem)this.mediaMenu.DropDownItems["menuPrivatizeMedia"]).Checked =
                !dbOpenReadOnly && this.mediaCollection.HasSelected && this.mediaCollection.Selected.All(media => media.IsPrivate);
        }

        /// <summary>
        /// Refreshes the item states just before the drop-down opens.
        /// </summary>
        private void mediaMenu_DropDownOpening(object sender, EventArgs args)
        {
            this.UpdateMenuCommands();
        }

        /// <summary>
        /// Acts only while the module is active. It passes the current container and no preselected
        /// files to MediaNewMedia. The entries are set inside a VolatileState scope, which is
        /// disposed when the block ends, even if Execute throws.
        /// </summary>
        private void menuAddMedia_Click(object sender, EventArgs args)
        {
            if (this.WorkItem.Status == WorkItemStatus.Active)
            {
                InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.Add");
                WorkItem workItem = ((WorkItemActivationService)this.WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
                using (new VolatileState(workItem.State))
                {
                    workItem.State["SelectedMediaContainer"] = this.mediaCollection.Container;
                    workItem.State["SelectedMediaFiles"] = null;
                    workItem.Commands["MediaNewMedia"].Execute();
                }
            }
        }

        /// <summary>
        /// Acts only while the module is active, and passes no state before it opens the gallery.
        /// </summary>
        private void menuImportAlbumWALKFromTV_Click(object sender, EventArgs args)
        {
            if (this.WorkItem.Status == WorkItemStatus.Active)
            {
                WorkItem workItem = ((WorkItemActivationService)this.WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
                using (new VolatileState(workItem.State))
                {
                    workItem.Commands["OpenAlbumWalkGallery"].Execute();
                }
            }
        }

        /// <summary>
        /// A null container starts the story without a preset owner.
        /// </summary>
        private void menuCreateStory_Click(object sender, EventArgs args)
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.NewSmartStory");
            WorkItem workItem = ((WorkItemActivationService)this.WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            using (new VolatileState(workItem.State))
            {
                workItem.State["SelectedMediaContainer"] = null;
                workItem.Commands["LaunchStoryDialog"].Execute();
            }
        }

        /// <summary>
        /// Passes the current container, so the scan command gets the same owner the collection is
        /// showing.
        /// </summary>
        private void menuScanMedia_Click(object sender, EventArgs args)
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.Scan");
            WorkItem workItem = ((WorkItemActivationService)this.WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            using (new VolatileState(workItem.State))
            {
                workItem.State["SelectedMediaContainer"] = this.mediaCollection.Container;
                workItem.Commands["MediaScanImage"].Execute();
            }
        }

        /// <summary>
        /// Passes both the selection and the container to MediaOpenMedia.
        /// </summary>
        private void menuOpenMedia_Click(object sender, EventArgs args)
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.Open");
            WorkItem workItem = ((WorkItemActivationService)this.WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            using (new VolatileState(workItem.State))
            {
                workItem.State["SelectedMedia"] = this.mediaCollection.Selected;
                workItem.State["SelectedMediaContainer"] = this.mediaCollection.Container;
                workItem.Commands["MediaOpenMedia"].Execute();
            }
        }

        /// <summary>
        /// Logs a trace event and then navigates directly, without going through the command
        /// system.
        /// </summary>
        private void menuViewDetails_Click(object sender, EventArgs args)
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.ViewDetails");
            this.ViewDetails(sender, args);
        }

        /// <summary>
        /// Unlike most handlers here, it writes its entries without a VolatileState scope, so they
        /// stay in the active item's state after the command returns.
        /// </summary>
        private void menuDeleteMedia_Click(object sender, EventArgs args)
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.Delete");
            WorkItem workItem = ((WorkItemActivationService)this.WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            workItem.State["SelectedMedia"] = this.mediaCollection.Selected;
            workItem.State["SelectedMediaContainer"] = this.mediaCollection.Container;
            workItem.Commands["MediaDeleteMedia"].Execute();
        }

        /// <summary>
        /// Sets no state of its own before it executes MediaCopyMedia on the active item.
        /// </summary>
        private void menuCopyMedia_Click(object sender, EventArgs args)
        {
            ((WorkItemActivationService)this.WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem.Commands["MediaCopyMedia"].Execute();
        }

        /// <summary>
        /// Hides the root's selection and drag-drop items, and the active container, while
        /// MediaPasteMedia runs. The two root entries are restored afterwards, but the container
        /// entry is left null.
        /// </summary>
        private void menuPasteMedia_Click(object sender, EventArgs args)
        {
            WorkItem workItem = ((WorkItemActivationService)this.WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            object selected = workItem.RootWorkItem.State["SelectedMedia"];
            object dragDropItems = workItem.RootWorkItem.State["MediaDragDropItems"];
            workItem.RootWorkItem.State["MediaDragDropItems"] = null;
            workItem.RootWorkItem.State["SelectedMedia"] = null;
            workItem.State["SelectedMediaContainer"] = null;
            workItem.Commands["MediaPasteMedia"].Execute();
            workItem.RootWorkItem.State["MediaDragDropItems"] = dragDropItems;
            workItem.RootWorkItem.State["SelectedMedia"] = selected;
        }

        /// <summary>
        /// Opens the category editor for the selected items, with CategoryType.NoCategory. The
        /// command name is used exactly as registered.
        /// </summary>
        private void menuCategorizeMedia_Click(object sender, EventArgs args)
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.Categorize");
            WorkItem workItem = ((WorkItemActivationService)this.WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            using (new VolatileState(workItem.State))
            {
                workItem.State["CategoryType"] = CategoryType.NoCategory;
                workItem.State["SelectedMedia"] = this.mediaCollection.Selected;
                workItem.Commands["CategoyEditCategories"].Execute();
            }
        }

        /// <summary>
        /// Passes the selection and container. UpdateMenuCommands ticks this item only when every
        /// selected item is private.
        /// </summary>
        private void menuPrivatizeMedia_Click(object sender, EventArgs args)
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.MarkPrivate");
            WorkItem workItem = ((WorkItemActivationService)this.WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            using (new VolatileState(workItem.State))
            {
                workItem.State["SelectedMedia"] = this.mediaCollection.Selected;
                workItem.State["SelectedMediaContainer"] = this.mediaCollection.Container;
                workItem.Commands["MediaPrivatizeMedia"].Execute();
            }
        }

        /// <summary>
        /// Passes the selection and container to MediaUseWatermark, in the same way the privatize
        /// handler does.
        /// </summary>
        private void menuUseWatermark_Click(object sender, EventArgs args)
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.MarkPrivate");
            WorkItem workItem = ((WorkItemActivationService)this.WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            using (new VolatileState(workItem.State))
            {
                workItem.State["SelectedMedia"] = this.mediaCollection.Selected;
                workItem.State["SelectedMediaContainer"] = this.mediaCollection.Container;
                workItem.Commands["MediaUseWatermark"].Execute();
            }
        }

        /// <summary>
        /// Passes only the selection to MediaFindMissingMedia.
        /// </summary>
        private void menuFindMissingMedia_Click(object sender, EventArgs args)
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.FindMissing");
            WorkItem workItem = ((WorkItemActivationService)this.WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            using (new VolatileState(workItem.State))
            {
                workItem.State["SelectedMedia"] = this.mediaCollection.Selected;
                workItem.Commands["MediaFindMissingMedia"].Execute();
            }
        }

        #region rename media
        /// <summary>
        /// Passes only the selection to MediaRenameFile.
        /// </summary>
        private void menuRenameMedia_Click(object sender, EventArgs args)
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.Rename");
            WorkItem workItem = ((WorkItemActivationService)this.WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            using (new VolatileState(workItem.State))
            {
                workItem.State["SelectedMedia"] = this.mediaCollection.Selected;
                workItem.Commands["MediaRenameFile"].Execute();
            }
        }
        #endregion

        /// <summary>
        /// Like the delete handler, it writes SelectedMedia without a VolatileState scope before
        /// MediaRefreshThumbnail runs.
        /// </summary>
        private void menuRefreshThumbnail_Click(object sender, EventArgs args)
        {
            WorkItem workItem = ((WorkItemActivationService)this.WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            workItem.State["SelectedMedia"] = this.mediaCollection.Selected;
            workItem.Commands["MediaRefreshThumbnail"].Execute();
        }

        #region Media Create Slideshow
        /// <summary>
        /// Clears the root selection while the slideshow command runs. The saved selection is put
        /// back only if the command left that entry null, so a selection the command set itself is
        /// kept.
        /// </summary>
        private void menuCreateSlideshow_Click(object sender, EventArgs args)
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.CreateSlideShow");
            WorkItem workItem = ((WorkItemActivationService)this.WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            var selectedMedia = WorkItem.RootWorkItem.State["SelectedMedia"];
            WorkItem.RootWorkItem.State["SelectedMedia"] = null;

            using (new VolatileState(workItem.State))
            {
                // False tells the slideshow command that this is not the link-to-person flow,
                // which menuLinkMediaToPerson_Click marks with true.
                workItem.State["MediaLinkToPerson"] = false;
                workItem.Commands["MediaCreateSlideShow"].Execute();
            }

            if (WorkItem.RootWorkItem.State["SelectedMedia"] == null)
            {
                WorkItem.RootWorkItem.State["SelectedMedia"] = selectedMedia;
                // The menus are refreshed only on this path, where the saved selection is
                // restored.
                UpdateMenuCommands();
            }
        }
        #endregion

        private void menuLinkMediaToPerson_Click(object sender, EventArgs args)
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.LinkToPerson");
            WorkItem workItem = ((WorkItemActivationService)this.WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            using (new VolatileState(workItem.State))
            {
                workItem.State["SelectedMedia"] = this.mediaCollection.Selected;
                workItem.State["MediaLinkToPerson"] = true;
                workItem.Commands["MediaLinkToPerson"].Execute();
            }
        }

        /// <summary>
        /// Clears any earlier citation, so CommandLinktoSource seeds the dialog with a null
        /// citation.
        /// </summary>
        private void menuLinkMediaToCitation_Click(object sender, EventArgs args)
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.LinkToSource");
            WorkItem workItem = ((WorkItemActivationService)this.WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            using (new VolatileState(workItem.State))
            {
                workItem.State["SelectedCitation"] = null;
                workItem.Commands["MediaLinkToSource"].Execute();
            }
        }

        /// <summary>
        /// Passes the selection to MediaPrintMedia inside a VolatileState scope.
        /// </summary>
        private void menuPrintMedia_Click(object sender, EventArgs args)
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.Print");
            WorkItem workItem = ((WorkItemActivationService)this.WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            using (new VolatileState(workItem.State))
            {
                workItem.State["SelectedMedia"] = this.mediaCollection.Selected;
                workItem.Commands["MediaPrintMedia"].Execute();
            }
        }

        /// <summary>
        /// Reports on the first selected item only. The parent print menu is enabled only while
        /// HasSelected is true.
        /// </summary>
        private void menuPrintMediaReport_Click(object sender, EventArgs args)
        {
            this.PublishMediaReport.Raise(this, new EventArgs<TaldaTor.Shared.Interfaces.IMedia>(this.mediaCollection.Selected[0]));
        }

        /// <summary>
        /// Sets the toolbar and menu check marks and makes the media menu's command available while
        /// the module is active.
        /// </summary>
        private void WorkItem_Activated(object sender, EventArgs args)
        {
            this.toolStripButton.Checked = true;
            this.viewMenuItem.Checked = true;
            this.WorkItem.RootWorkItem.Commands["Media_All"].Status = CommandStatus.Enabled;
        }

        /// <summary>
        /// Reverses WorkItem_Activated: it clears both check marks and makes Media_All Unavailable
        /// again.
        /// </summary>
        private void WorkItem_Deactivated(object sender, EventArgs args)
        {
            this.toolStripButton.Checked = false;
            this.viewMenuItem.Checked = false;
            this.WorkItem.RootWorkItem.Commands["Media_All"].Status = CommandStatus.Unavailable;
        }

        /// <summary>
        /// Returns Enabled only when a connection manager is registered, it reports Connected, and
        /// the cloud sync service is logged in. UpdateMenuCommands turns the result into the last
        /// argument of ChangeStatus.
        /// </summary>
        private CommandStatus GetTVStatus()
        {
            var connectionManager = this.WorkItem.Services.Get<IConnectionManager>();
            if (connectionManager == null || connectionManager.ConnectionState != ConnectionState.Connected)
            {
                return CommandStatus.Disabled;
            }

            var syncService = this.WorkItem.RootWorkItem.Services.Get<ICloudSyncService>();
            if (!syncService.IsLoggedIn)
            {
                return CommandStatus.Disabled;
            }

            return CommandStatus.Enabled;
        }
        #endregion
    }
}
