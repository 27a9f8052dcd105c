/*
 * Drives a media button panel by recording the current media selection and filter category from
 * event-broker subscriptions, then turning each button action into either a WorkItem command or a
 * published report event. Every action first requires the WorkItem to be Active. Commands get
 * their inputs through WorkItem.State keys written just before Execute, and most of those writes
 * sit inside a VolatileState scope over that State. Usage reports fall back to every media item in
 * the filter category when nothing is selected and a category is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using FTM.Connectivity;
using FTM.Data.NextDB;
using FTM.Shared;
using FTM.Shared.Utils;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.MediaModule
{
    public class MediaButtonPanelPresenter : Presenter<IMediaButtonPanel>
    {
        /// <summary>
        /// Last category received from MediaFilterCategorySelected; null or empty means no category
        /// fallback for usage reports.
        /// </summary>
        string _selectedCategory;
        #region Event Publications

        [EventPublication("Publish_MediaItemReport")]
        public event EventHandler<EventArgs<IMedia>> Publish_MediaItemReport; 

        [EventPublication("Publish_MediaUsageReport")]
        public event EventHandler<EventArgs<IList<IMedia>>> Publish_MediaUsageReport;

        [EventPublication("Publish_MediaErrorReport")]
        public event EventHandler<EventArgs> Publish_MediaErrorReport; 

        /// <summary>
        /// The Share variants pair their payload with the caller's send flag, passed through
        /// unchanged.
        /// </summary>
        [EventPublication("Publish_Share_MediaItemReport")]
        public event EventHandler<EventArgs<Tuple<IMedia, bool>>> Publish_Share_MediaItemReport;

        [EventPublication("Publish_Share_MediaUsageReport")]
        public event EventHandler<EventArgs<Tuple<IList<IMedia>, bool>>> Publish_Share_MediaUsageReport;

        [EventPublication("Publish_Share_MediaErrorReport")]
        public event EventHandler<EventArgs<bool>> Publish_Share_MediaErrorReport; 
        #endregion

        #region Immediate permanent context item object references

        /// <summary>
        /// Injected by the CompositeUI container; used here only to query media by category for
        /// usage reports.
        /// </summary>
        [ServiceDependency]
        public IDataService DataService { get; set; }

        #endregion

        /// <summary>
        /// Replaced by each MediaSelected or MediaAdded event and may be null; MediaDeleted does
        /// not clear it.
        /// </summary>
        internal IList<IMedia> SelectedMedia { get; private set; }
        /// <summary>
        /// Only the first entry is checked, so a list whose single entry is null counts as no
        /// selection.
        /// </summary>
        internal bool HasSelectedMedia
        {
            get
            {
                bool hasMedia = SelectedMedia != null && SelectedMedia.Count > 0;
                if (hasMedia) hasMedia = SelectedMedia[0] != null;
                return hasMedia;
            }
        }

        public MediaButtonPanelPresenter()
        {
        }

        #region WorkItem events

        /// <summary>
        /// Brings the buttons in line with the current selection before the base presenter handles
        /// readiness.
        /// </summary>
        public override void OnViewReady()
        {
            View.UpdateButtonState();
            base.OnViewReady();
        }

        #endregion

        #region Event subscriptions

        

        /// <summary>
        /// Both events replace the selection even while the WorkItem is inactive, so later actions
        /// see the latest list; only the button refresh waits for an active WorkItem.
        /// </summary>
        [EventSubscription("MediaSelected", ThreadOption.UserInterface)]
        [EventSubscription("MediaAdded", ThreadOption.UserInterface)]
        public void OnMediaSelected(object sender, MediaEventArgs args)
        {
            SelectedMedia = args.Media;

            if (WorkItemStatus.Active == WorkItem.Status)
            {
                View.UpdateButtonState();
            }
        }

        /// <summary>
        /// Only refreshes the buttons; the stored selection is left untouched.
        /// </summary>
        [EventSubscription("MediaDeleted", ThreadOption.UserInterface)]
        public void OnMediaDeleted(object sender, MediaEventArgs args)
        {
            if (WorkItemStatus.Active == WorkItem.Status)
            {
                View.UpdateButtonState();
            }
        }

        [EventSubscription("ProgramSettingsChanged", Thread = ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, FTM.Shared.EventArgs<ProgramSettingsInfoChanged.SettingsChanged> args)
        {
            View.PreferencesChanged(args.Data);
        }

        /// <summary>
        /// Overwrites any earlier category, including with null or empty, which turns the
        /// usage-report fallback off.
        /// </summary>
        [EventSubscription("MediaFilterCategorySelected", ThreadOption.UserInterface)]
        public void OnMediaFilterCategorySelected(object sender, FTM.Shared.EventArgs<string> args)
        {
            _selectedCategory = args.Data;
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Needs an active WorkItem and a non-null first item; the whole selected list goes to the
        /// delete command through State.
        /// </summary>
        internal void DeleteMediaObject()
        {
            if (WorkItemStatus.Active == WorkItem.Status && HasSelectedMedia)
            {
                InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.Delete", null);
                WorkItem.State["SelectedMedia"] = SelectedMedia;
                WorkItem.Commands["MediaDeleteMedia"].Execute();
            }
        }

        /// <summary>
        /// Has no selection check, so the print command can receive a null or empty SelectedMedia.
        /// </summary>
        internal void PrintMediaItem()
        {
            if (WorkItemStatus.Active == WorkItem.Status)
            {
                InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.Print", null);
                using (new VolatileState(WorkItem.State))
                {
                    WorkItem.State["SelectedMedia"] = SelectedMedia;
                    WorkItem.Commands["MediaPrintMedia"].Execute();
                }
            }
        }

        /// <summary>
        /// Publishes only the first selected item, even when several are selected.
        /// </summary>
        internal void PrintMediaItemReport()
        {
            if (WorkItemStatus.Active == WorkItem.Status && HasSelectedMedia)
            {
                Publish_MediaItemReport.Raise(this, new EventArgs<IMedia>(SelectedMedia[0]));
            }
        }

        /// <summary>
        /// With no selection and a category such as "Photos", all media matching that category
        /// filter are copied into a new list and published; otherwise SelectedMedia is published as
        /// is, which may be null when no category is set either.
        /// </summary>
        internal void PrintMediaUsageReport()
        {
            if (WorkItemStatus.Active == WorkItem.Status)
            {
                // HasSelectedMedia is negated here, so a list holding only a null first entry also
                // takes the category path.
                if (!HasSelectedMedia && !string.IsNullOrEmpty(_selectedCategory))
                {
                    IList<IMedia> mediaList = new List<IMedia>();
                    mediaList.AddRange(DataService.Media.FindAll(DataService.FilterMedia_ByCategory(_selectedCategory)));
                    Publish_MediaUsageReport.Raise(this, new EventArgs<IList<IMedia>>(mediaList));
                }
                else
                    Publish_MediaUsageReport.Raise(this, new EventArgs<IList<IMedia>>(SelectedMedia));
            }
        }

        /// <summary>
        /// Same selection rule as PrintMediaItemReport, with the send flag added to the payload.
        /// </summary>
        internal void ShareMediaItemReport(bool send)
        {
            if (WorkItemStatus.Active == WorkItem.Status && HasSelectedMedia)
            {
                Publish_Share_MediaItemReport.Raise(this, new EventArgs<Tuple<IMedia, bool>>(Tuple.Create(SelectedMedia[0], send)));
            }
        }

        /// <summary>
        /// Mirrors PrintMediaUsageReport, including the category fallback, but raises the Share
        /// event with the send flag.
        /// </summary>
        internal void ShareMediaUsageReport(bool send)
        {
            if (WorkItemStatus.Active == WorkItem.Status)
            {
                if (!HasSelectedMedia && !string.IsNullOrEmpty(_selectedCategory))
                {
                    IList<IMedia> mediaList = new List<IMedia>();
                    mediaList.AddRange(DataService.Media.FindAll(DataService.FilterMedia_ByCategory(_selectedCategory)));
                    Publish_Share_MediaUsageReport.Raise(this, new EventArgs<Tuple<IList<IMedia>, bool>>(Tuple.Create(mediaList, send)));
                }
                else
                    Publish_Share_MediaUsageReport.Raise(this, new EventArgs<Tuple<IList<IMedia>, bool>>(Tuple.Create(SelectedMedia, send)));
            }
        }

        /// <summary>
        /// Passes the selection to the upload command without checking that anything is selected.
        /// </summary>
        internal void UploadToAncestry()
        {
            if (WorkItemStatus.Active == WorkItem.Status)
            {
                using (new VolatileState(WorkItem.State))
                {
                    WorkItem.State["SelectedMedia"] = SelectedMedia;
                    WorkItem.Commands["UploadToAncestry"].Execute();
                }
            }
        }

        internal void ShowAddMediaDialog()
        {
            if (WorkItemStatus.Active == WorkItem.Status)
            {
                // Traced before the State writes, so the trace is logged whether or not the
                // command completes.
                InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.Add", null);
                using (new VolatileState(WorkItem.State))
                {
                    WorkItem.State["SelectedMediaFiles"] = null; // forces dlg to ask for files
                    WorkItem.State["SelectedMediaContainer"] = null; // creates new media
                    WorkItem.Commands["MediaNewMedia"].Execute();
                }
            }
        }

        /// <summary>
        /// Runs only when CanDownloadAWALKFromTV passes; if no command is registered under that
        /// name it returns quietly.
        /// </summary>
        internal void ImportAlbumWALKFromTV()
        {
            if (WorkItemStatus.Active == WorkItem.Status && CanDownloadAWALKFromTV())
            {
                using (new VolatileState(WorkItem.State))
                {
                    var command = WorkItem.Commands["OpenAlbumWalkGallery"];
                    if (command == null) 
                        return;

                    // Set to Enabled right before Execute so the command runs even if its status
                    // was disabled.
                    command.Status = CommandStatus.Enabled;
                    command.Execute();
                }
            }
        }

        internal void ShowScanImageDialog()
        {
            if (WorkItemStatus.Active == WorkItem.Status)
            {
                // Unlike add, this leaves SelectedMediaFiles untouched and clears only the
                // container.
                InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.Scan", null);
                using (new VolatileState(WorkItem.State))
                {
                    WorkItem.State["SelectedMediaContainer"] = null; // creates new media
                    WorkItem.Commands["MediaScanImage"].Execute();
                }
            }
        }

        internal void LaunchStoryDialog()
        {
            if (WorkItemStatus.Active == WorkItem.Status)
            {
                // Clears the container the same way as add and scan before launching the story
                // dialog command.
                InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.NewSmartStory", null);
                using (new VolatileState(WorkItem.State))
                {
                    WorkItem.State["SelectedMediaContainer"] = null; // creates new media
                    WorkItem.Commands["LaunchStoryDialog"].Execute();
                }
            }
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Returns false when the connection manager is missing or not Connected, or the cloud sync
        /// service reports no login; true only when both hold.
        /// </summary>
        internal bool CanDownloadAWALKFromTV()
        {
            var connectionMgr = WorkItem.Services.Get<IConnectionManager>();
            if (null == connectionMgr || connectionMgr.ConnectionState != ConnectionState.Connected)
                return false;

            // Fetched from the root WorkItem's services, not this WorkItem's.
            var cloudServices = WorkItem.RootWorkItem.Services.Get<ICloudSyncService>();
            if (!cloudServices.IsLoggedIn)
                return false;

            return true;
        }

        #endregion

        #region Internal methods - Error report

        /// <summary>
        /// Carries no media, so it needs no selection.
        /// </summary>
        internal void PrintMediaErrorReport()
        {
            if (WorkItemStatus.Active == WorkItem.Status)
            {
                Publish_MediaErrorReport.Raise(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised with only the send flag; no media or category is involved.
        /// </summary>
        internal void ShareMediaErrorReport(bool send)
        {
            if (WorkItemStatus.Active == WorkItem.Status)
            {
                Publish_Share_MediaErrorReport.Raise(this, new EventArgs<bool>(send));
            }
        }
        #endregion

    }
}
