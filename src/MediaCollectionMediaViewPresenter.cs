/*
 * Keeps a media list view and its surrounding view in step with event-broker events from the rest
 * of the program. Setting MediaView links the list to the injected DataService, and every handler
 * afterwards works through that list. Load, add and delete events refresh the collection
 * asynchronously, then update the item and selection counts in continuations that run on the UI
 * synchronization context. The shared _cts lets a newer load cancel a pending count update from an
 * older one. OnFixMedia checks several conditions before gathering citations for the fix-media
 * dialog and then publishes GlobalRefresh; ShowMediaInfoPanel opens a browser dialog for the
 * current tree.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FTM.Connectivity;
using FTM.Data.Sort;
using FTM.Media.Views;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.UI.Common;
using FTM.UI.Common.CustomMessageBoxes;
using FTM.UI.Common.Services;
using FTM.UI.Common.ProgramSettingsInfoChanged;
using FTM.UI.MediaModule.Views;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.Services;
using Microsoft.Practices.SmartClient.Library;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.MediaModule
{
    public class MediaCollectionMediaViewPresenter : Presenter<IMediaCollectionMediaView>
    {
        [ServiceDependency]
        public IDataService DataService { get; set; }

        /// <summary>
        /// Assigned only through the MediaView setter, and every event handler dereferences it, so
        /// the view must be set before any subscribed event arrives.
        /// </summary>
        private MediaListView mediaView;

        public MediaListView MediaView
        {
            set
            {
                this.mediaView = value;
                // DataService must already be injected when the view is assigned.
                mediaView.MediaContainer = DataService;
                // Adds the list view to the WorkItem's items so it lives in the same CompositeUI
                // container as this presenter.
                WorkItem.Items.Add(mediaView);
            }
        }

        public override void OnBuiltUp(string id)
        {
            // Subscribed here and removed in OnTearingDown, so the WorkItem holds no handler
            // pointing at a presenter that has been torn down.
            WorkItem.Activated += WorkItem_Activated;
            base.OnBuiltUp(id);
        }

        public override void OnTearingDown()
        {
            WorkItem.Activated -= WorkItem_Activated;
            base.OnTearingDown();
        }


        /// <summary>
        /// Holds the token for the pending count update of the latest load, so a new load can
        /// cancel the previous continuation before it writes outdated counts.
        /// </summary>
        private CancellationTokenSource _cts;

        [EventSubscription("MediaCollectionLoad", ThreadOption.UserInterface)]
        public void MediaCollectionLoad(object sender, EventArgs<Tuple<IFtmMediaSortedList, IList<IMedia>, bool>> args)
        {
            if (args.Data == null)
                return;

            // Loads that arrive while the WorkItem is inactive are dropped here; this handler does
            // not queue them for later.
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                var collection = args.Data.Item1;
                var selectedMedia = args.Data.Item2;

                if (collection != null)
                {
                    // Cancelling stops the previous continuation if it has not started yet; the
                    // earlier InitializeView task itself is not cancelled. The source is then
                    // disposed and replaced for this load.
                    _cts?.Cancel();
                    _cts?.Dispose();

                    _cts = new CancellationTokenSource();

                    // The continuation is scheduled on the synchronization context captured here,
                    // which is the UI thread because the subscription uses
                    // ThreadOption.UserInterface. TaskContinuationOptions.None means it also runs
                    // when InitializeView faults.
                    mediaView.InitializeView(collection, selectedMedia)
                        .ContinueWith(t =>
                        {
                            View.UpdateItemCount(mediaView.MediaCollection.Count);
                            View.UpdateSelectedItemCount(selectedMedia.Count);
                        }, _cts.Token, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
                }
                else
                {
                    // A null collection resets the list to empty and sets both counts to zero
                    // synchronously, with no task involved.
                    mediaView.MediaCollection.Clear();
                    mediaView.InitializeMediaControl();
                    View.UpdateItemCount(0);
                    View.UpdateSelectedItemCount(0);
                }

            }
        }

        [EventSubscription("MediaSelected", ThreadOption.UserInterface)]
        public void HandleMediaSelected(object sender, MediaEventArgs args)
        {
            // Events raised by this presenter itself are ignored, so its own publications do not
            // reapply a selection.
            if (sender == this)
                return;

            mediaView.SelectedItems = args.Media;

            // With an empty selection, only SelectedItems is replaced; SelectMediaItems is not
            // called.
            if (args.Media.Any())
            {
                // Publishing is switched off while the incoming selection is applied, so applying
                // it does not raise a new selection event. The finally block restores the previous
                // flag even if SelectMediaItems throws.
                bool oldValue = mediaView.PublishEvents;
                mediaView.PublishEvents = false;
                try
                {
                    mediaView.SelectMediaItems(args.Media);
                }
                finally
                {
                    mediaView.PublishEvents = oldValue;
                }
            }
            View.UpdateItemCount(mediaView.MediaCollection.Count);
            View.UpdateSelectedItemCount(mediaView.SelectedItems.Count);
        }

        [EventSubscription("MediaCollectionBusy", ThreadOption.UserInterface)]
        public void HandleMediaCollectionBusy(object sender, EventArgs<bool> args)
        {
            mediaView.ShowBusy(args.Data);
        }

        [EventSubscription("MediaAdded", ThreadOption.UserInterface)]
        public void HandleMediaAdded(object sender, MediaEventArgs args)
        {
            // Don't refresh if we're the ones who added the media
            if (sender == this)
                return;

            // The busy indicator turns on here and is cleared at the end of the continuation,
            // after the list has been rebuilt and the counts updated.
            mediaView.ShowBusy(true);

            // CancellationToken.None keeps this continuation out of reach of _cts, so a later load
            // does not cancel it. It runs on the UI context captured at this call.
            mediaView.MediaCollection.UpdateCollection(true).ContinueWith(task =>
            {
                mediaView.InitializeMediaControl();
                mediaView.SelectedItems = args.Media;

                if (args.Media.Count > 0)
                {
                    mediaView.SelectMediaItems(args.Media);
                }

                this.mediaView.Focus();
                View.UpdateItemCount(mediaView.MediaCollection.Count);
                View.UpdateSelectedItemCount(mediaView.SelectedItems.Count);
                mediaView.ShowBusy(false);
            },
                          CancellationToken.None,
                          TaskContinuationOptions.None,
                          TaskScheduler.FromCurrentSynchronizationContext()
                         );
        }

        [EventSubscription("MediaDeleted", ThreadOption.UserInterface)]
        public void HandleMediaDeleted(object sender, MediaEventArgs args)
        {
            // Don't refresh if we're the ones who deleted the media
            if (sender == this)
                return;

            // MOB-247 restore the selection to the object that was selected before the delete
            var selectedId = mediaView.SelectedItems.FirstOrDefault()?.ID ?? default(MediaID);

            mediaView.ShowBusy(true);
            // The selection is cleared before the refresh; RestoreSelection in the continuation
            // reapplies it by ID, and the selected count is read after that.
            mediaView.SelectedItems = null;

            mediaView.MediaCollection.UpdateCollection(false).ContinueWith(task =>
            {
                mediaView.InitializeMediaControl();
                mediaView.RestoreSelection((int)selectedId);
                this.mediaView.Focus();
                View.UpdateItemCount(mediaView.MediaCollection.Count);
                View.UpdateSelectedItemCount(mediaView.SelectedItems.Count);
                mediaView.ShowBusy(false);
            },
                          CancellationToken.None,
                          TaskContinuationOptions.None,
                          TaskScheduler.FromCurrentSynchronizationContext()
                         );
        }

        [EventSubscription("MediaSizeChanged", ThreadOption.UserInterface)]
        public void MediaSizeChanged(object sender, EventArgs<MediaSize> args)
        {
            View.ChangeThumbsize(args.Data);
        }

        /// <summary>
        /// Published with global scope; OnFixMedia raises it with RefreshType.All after the fix
        /// dialog closes.
        /// </summary>
        [EventPublication("GlobalRefresh", PublicationScope.Global)]
        public event EventHandler<System.EventArgs> GlobalRefresh;

        [EventSubscription("FocusMediaCollectionMediaView", ThreadOption.UserInterface)]
        public void FocusMediaCollectionMediaView(object sender, System.EventArgs args)
        {
            mediaView.Focus();
        }

        [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
        public void ProgramSettingsChanged(object sender, EventArgs<SettingsChanged> args)
        {
            View.PreferencesChanged(args.Data);
        }

        [EventSubscription("SyncUIComplete", ThreadOption.UserInterface)]
        public void HandleSyncComplete(object sender, EventArgs<FtmSyncState> args)
        {
            // Only Normal and Media sync completions refresh the view's sync state; other task
            // types are ignored.
            if (args.Data.TaskType == SyncType.Normal || args.Data.TaskType == SyncType.Media)
                View.SyncStateChanged();
        }

        [EventSubscription("SyncOnlineChanged", ThreadOption.UserInterface)]
        public void HandleSyncOnlineChanged(object sender, EventArgs e)
        {
            // Changes while the WorkItem is inactive are skipped here; WorkItem_Activated
            // refreshes the sync state on the next activation.
            if (WorkItem.Status == WorkItemStatus.Active)
                View.SyncStateChanged();
        }

        /// <summary>
        /// The guards run in this order: media transfer in progress, login (which prompts if
        /// needed), then the citation-media setting. Any failed guard shows a message box and
        /// returns before the options dialog opens.
        /// </summary>
        internal void OnFixMedia()
        {
            if (GlobalVars.MediaTransferInProgress)
            {
                MessageBox.Show(GlobalStrings.MediaIsCurrentlyBeingDownloadedAsResultOfTreeSyncProcess, GlobalStrings.MediaIsDownloading, MessageBoxButtons.OK);
                return;
            }

            bool downloadAll = false;

            if (!FTMSecurity.IsLoggedIn)
            {
                if (!FTMSecurity.Login(false))
                {
                    MessageBox.Show(GlobalStrings.OnlineConnectionRequired, GlobalStrings.DownloadAncestryCitationMedia, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }

            if (!Shared.Settings.Default.SyncCanDownloadVeldaniaCitationMedia)
            {
                MessageBox.Show(GlobalStrings.SyncDownloadVeldaniaCitationMediaNoSupported, GlobalStrings.DownloadAncestryCitationMedia, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Confirm the downloading of the media.
            using (MediaCollectionMediaView.MediaDownloadOptionsMessageBox dialogDownloadOptions = new MediaCollectionMediaView.MediaDownloadOptionsMessageBox())
            {
                DialogResult dr = dialogDownloadOptions.ShowDialog();

                if (dr == DialogResult.Cancel)
                {
                    // User canceled.
                    return;
                }

                // Only the All option sets downloadAll; any other result that is not Cancel leaves
                // it false, which filters citations below.
                downloadAll = dialogDownloadOptions.OptionChosen == MediaCollectionMediaView.MediaDownloadOptionsMessageBox.DownloadOption.All;
            }


            using (FixMediaDialog fixDlg = WorkItem.Items.AddNew<FixMediaDialog>())
            {
                // Only citations with a valid PID are considered at all.
                var citations = DataService.Citations.GetAll().Where(c => c.PID.IsValid).ToList();

                if (!downloadAll)
                {
                    // Filter citations.
                    for (int i = citations.Count - 1; i >= 0; i--)
                    {
                        // Iterating from the end lets RemoveAt drop entries without shifting the
                        // ones not yet visited.
                        var c = citations[i];
                        bool hasMedia = false;

                        // hasMedia ends true only when a citation has at least one media item and
                        // every file exists. For example, with three media where the second file
                        // is missing, the loop breaks with false and the citation is kept. A
                        // citation with no media also stays in the list.
                        if (c.Media.Count > 0)
                        {
                            foreach (var m in c.Media.GetAll())
                            {
                                if (!File.Exists(m.Filename))
                                {
                                    hasMedia = false;
                                    break;
                                }
                                else
                                {
                                    hasMedia = true;
                                }
                            }
                        }

                        if (hasMedia)
                        {
                            // All associated media for this citation exists, so let's not deal with it.
                            citations.RemoveAt(i);
                        }
                    }
                }

                // The dialog receives a new list built from the filtered citations.
                fixDlg.Citations = new List<ICitation>(citations);
                fixDlg.ShowDialog();

                if (GlobalRefresh != null)
                {
                    // Raised only when there is at least one subscriber, since invoking a null
                    // event would throw.
                    GlobalRefresh(this, new EventArgs<RefreshType>(RefreshType.All));
                }
            }
        }

        void WorkItem_Activated(object sender, System.EventArgs args)
        {
            View.SyncStateChanged();
            View.UpdateThumbsize();
        }

        internal FtmSyncState GetSyncState()
        {
            // Passing true makes a missing sync service an error rather than a null result.
            return WorkItem.RootWorkItem.Services.Get<ISyncService>(true).GetCurrentState();
        }

        internal void ShowMediaInfoPanel()
        {
            if (WorkItem.Services.Get<IConnectionManager>().ConnectionState == ConnectionState.Online)
            {
                // Fetched without the ensure-exists flag, so a missing service comes back as null,
                // which the next check handles.
                var syncService = WorkItem.RootWorkItem.Services.Get<ISyncService>();

                // With no sync service or no current state, the sync-state display is refreshed
                // instead of opening the panel.
                if (syncService == null || syncService.GetCurrentState() == null)
                {
                    View.SyncStateChanged();
                }
                else
                {
                    // The tree ID is passed to the locator as bytes in the machine's byte order
                    // from BitConverter.
                    var endpoint = WorkItem.RootWorkItem.Services.Get<ILocatorService>(true)
                        .GetEndpoint(Location.MobileMediaInfo, BitConverter.GetBytes(syncService.GetCurrentState().TreeId));

                    // The dialog opens only for an endpoint with a non-empty location; otherwise
                    // nothing is shown.
                    if (endpoint != null && !string.IsNullOrEmpty(endpoint.Location))
                    {
                        using (var mediaInfoDialog = new ModalBrowserDialog
                        {
                            Location = endpoint.Location,
                            Width = 600,
                            Height = 500,
                        })
                        {
                            mediaInfoDialog.ShowDialog();
                        }
                    }
                }
            }
            else
                AncestryCustomMessageBoxHelper.ShowNoNetworkAlert(WorkItem.Services.Get<IFTMMessageBoxService>());
        }
    }
}
