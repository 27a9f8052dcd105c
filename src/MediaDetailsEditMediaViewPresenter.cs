/*
 * Keeps one current media item for an edit view in step with global event-broker events
 * (collection load, selection, deletion, changes, privacy, watermark, missing media) and refreshes
 * the view only while its work item is active. Edits coming from the view look up the managed copy
 * of the item in its owning container, change it inside an edit-media command scope and publish
 * MediaChanged with this presenter as the sender, which its own MediaChanged handler then ignores.
 * Category and open commands receive the selection through work item state set inside a
 * VolatileState block. The Activated subscription made in OnBuiltUp, and removed in OnTearingDown,
 * refreshes the view when the work item becomes active again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;

using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.Utils;

using FTM.Shared;
using FTM.Shared.Utils;
using FTM.Data;
using FTM.Data.Sort;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Media;
using FTM.UI.Common;
using FTM.Media;
using FTM.Media.Views;

using TaldaTor.Shared;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.MediaModule
{
    public class MediaDetailsEditMediaViewPresenter : Presenter<IMediaDetailsEditMediaView>
    {
        //  The current item being displayed
        private IMedia currentItem = null;

        /// <summary>
        /// Published globally; the payload pairs the affected media with a flag that is true only
        /// when OpenMediaItem has just located a missing file and false for field edits.
        /// </summary>
        [EventPublication( "MediaChanged", PublicationScope.Global )]
        public event EventHandler<EventArgs<Tuple<MediaEventArgs, bool>>> MediaChanged;

        /// <summary>
        /// Injected by the container; used as the media container when the current item does not
        /// implement IOwned.
        /// </summary>
        [ServiceDependency]
        public IDataService DataService
        {
            get; set;
        }

        /// <summary>
        /// Null whenever no media is selected, the selection was deleted or a load had an empty
        /// list or selection.
        /// </summary>
        public IMedia MediaItem
        {
            get
            {
                return currentItem;
            }
        }

        public MediaDetailsEditMediaViewPresenter()
        {
        }

        public override void OnBuiltUp(string id)
        {
            // Event handlers skip UpdateView while the work item is inactive, so this subscription
            // lets the view catch up once it is activated.
            this.WorkItem.Activated += new EventHandler( WorkItem_Activated );
            base.OnBuiltUp( id );
        }

        public override void OnTearingDown()
        {
            // Removing a newly built delegate works because delegate equality compares target and
            // method, so it matches the one added in OnBuiltUp.
            this.WorkItem.Activated -= new EventHandler( WorkItem_Activated );
            base.OnTearingDown();
        }

        [EventSubscription( "GlobalRefresh", Thread = ThreadOption.UserInterface )]
        public void HandleGlobalRefresh( object sender, EventArgs e )
        {
            if( this.WorkItem.Status == WorkItemStatus.Active )
            {
                // The selected spot is read before UpdateView so it can be put back afterwards; a
                // missing transcript view gives a null spot.
                MediaDetailsAlbumWalkTranscriptView mediaDetailsAlbumWalkTranscriptView = this.WorkItem.Items.Get<MediaDetailsAlbumWalkTranscriptView>( "MediaDetailsAlbumWalkTranscriptView" );
                bool wasWalkTranscriptViewFound = mediaDetailsAlbumWalkTranscriptView != null;
                string selectedSpotId = mediaDetailsAlbumWalkTranscriptView?.SelectedSpotId;
                View.UpdateView();

                if( !wasWalkTranscriptViewFound )
                {
                    return;
                }

                // The transcript view is fetched again after UpdateView instead of reusing the
                // earlier reference, and the spot is restored only if a view is still registered
                // under that name.
                mediaDetailsAlbumWalkTranscriptView = this.WorkItem.Items.Get<MediaDetailsAlbumWalkTranscriptView>( "MediaDetailsAlbumWalkTranscriptView" );
                if( mediaDetailsAlbumWalkTranscriptView != null )
                {
                    mediaDetailsAlbumWalkTranscriptView.SelectedSpotId = selectedSpotId;
                }
            }
        }

        /// <summary>
        /// Takes the first selected item only when both the list and the selection are non-empty;
        /// for example five items with selection [B, C] gives B, while an empty list or empty
        /// selection gives null.
        /// </summary>
        [EventSubscription( "MediaCollectionLoad", ThreadOption.UserInterface )]
        public void OnMediaCollectionLoad( object sender, EventArgs<Tuple<IFtmMediaSortedList, IList<IMedia>, bool>> args )
        {
            if( args.Data == null )
            {
                return;
            }

            IFtmMediaSortedList items = args.Data.Item1;
            IList<IMedia> mediaSelected = args.Data.Item2;

            if( items != null && items.Count > 0 && mediaSelected != null && mediaSelected.Count > 0 )
            {
                currentItem = mediaSelected[0];
            }
            else
            {
                currentItem = null;
            }

            if( this.WorkItem.Status == WorkItemStatus.Active )
            {
                View.UpdateView();
            }
        }

        [EventSubscription( "MediaSelected", ThreadOption.UserInterface )]
        public void OnMediaSelected( object sender, MediaEventArgs args )
        {
            // Cleared first so a selection event without media leaves nothing current.
            currentItem = null;
            if( args.HasMedia ) currentItem = args.Media[0];
            if( this.WorkItem.Status == WorkItemStatus.Active )
            {
                View.UpdateView();
            }
        }

        [EventSubscription( "MediaDeleted", ThreadOption.UserInterface ) ]
        public void OnMediaDeleted( object sender, MediaEventArgs args )
        {
            // Clears the current item whatever media the event names.
            currentItem = null;
            if( this.WorkItem.Status == WorkItemStatus.Active )
            {
                View.UpdateView();
            }
        }

        [EventSubscription( "MediaChanged", ThreadOption.UserInterface )]
        public void OnMediaChanged( object sender, EventArgs<Tuple<MediaEventArgs, bool>> args )
        {
            if( this.WorkItem.Status == WorkItemStatus.Active )
            {
                // Events this presenter raised are skipped because the managed item was already
                // changed here; otherwise it reacts only when the current item's ID is in the
                // payload.
                if( sender != this && currentItem != null && args.Data.Item1 != null && args.Data.Item1.Media.Any( x => x.ID == currentItem.ID ) )
                {
                    // Replaces the held instance with the payload's copy; two payload entries with
                    // the same ID would make SingleOrDefault throw.
                    currentItem = args.Data.Item1.Media.SingleOrDefault( x => x.ID == currentItem.ID );
                    View.UpdateView();
                }
            }
        }

        [EventSubscription( "MediaPrivatized", ThreadOption.UserInterface )]
        public void OnMediaPrivatized( object sender, MediaEventArgs args )
        {
            UpdateView( sender, args );
        }

        [EventSubscription( "MediaWatermarkUsed", ThreadOption.UserInterface )]
        public void OnMediaWatermarkUsed( object sender, MediaEventArgs args )
        {
            UpdateView( sender, args );
        }


        /// <summary>
        /// Shared by the privacy and watermark events; unlike the MediaChanged handler it refreshes
        /// the view even when the current item is not in the payload, swapping in the first
        /// instance with a matching ID if there is one.
        /// </summary>
        private void UpdateView( object sender, MediaEventArgs args )
        {
            if( this.WorkItem.Status == WorkItemStatus.Active )
            {
                if( sender != this && currentItem != null )
                {
                    foreach( IMedia mediaItem in args.Media )
                    {
                        if( mediaItem.ID == currentItem.ID )
                        {
                            currentItem = mediaItem;
                            break;
                        }
                    }
                    View.UpdateView();
                }
            }
        }

        [EventSubscription( "MediaMissing", ThreadOption.UserInterface )]
        public void OnMediaMissing( object sender, EventArgs<IMedia> args )
        {
            // Refreshes whatever item is missing, without checking it against the current item.
            if( this.WorkItem.Status == WorkItemStatus.Active )
            {
                View.UpdateView();
            }
        }

        [EventSubscription( "ProgramSettingsChanged", ThreadOption.UserInterface )]
        public void OnProgramSettingsChanged( object sender, EventArgs<ProgramSettingsInfoChanged.SettingsChanged> args )
        {
            // Forwarded even while the work item is inactive, unlike the media events.
            View.PreferencesChanged( args.Data );
        }

        [EventSubscription( "FocusMediaDetailsEditView", ThreadOption.UserInterface )]
        public void OnFocusMediaDetailsEditView( object sender, System.EventArgs args )
        {
            View.ReceiveFocus();
        }

        /// <summary>
        /// Appends "category, " for each entry and then cuts off the last two characters; for
        /// example ["A", "B"] builds "A, B, " (length 6) and returns the first 4 characters, "A,
        /// B". No item or no categories leaves the length at 0, giving an empty string.
        /// </summary>
        internal string BuildCategoryList()
        {
            StringBuilder sb = new StringBuilder();
            int lengthWithNoTrailingSeparator = 0;
            if( currentItem != null )
            {
                IList<string> categories = currentItem.Categories;
                if( categories != null && categories.Count > 0 )
                {
                    foreach( string category in categories )
                    {
                        sb.AppendFormat( "{0}, ", category );
                    }

                    lengthWithNoTrailingSeparator = sb.Length - 2;
                }
            }

            return sb.ToString( 0, lengthWithNoTrailingSeparator );
        }

        internal void ShowCategoriesDialog()
        {
            InstrumentationTracer.TraceEvent( TraceEventType.Information, (int)InstrumentationId.Media, "Media.Categorize" );

            using( VolatileState volatileState = new VolatileState( this.WorkItem.State ) )
            {
                // currentItem must not be null here, since its Categories are read directly.
                this.WorkItem.State["SelectedCategories"] = currentItem.Categories;
                this.WorkItem.State["CategoryType"] = CategoryType.Image;
                this.WorkItem.State["SelectedMedia"] = this.MediaToList();
                // The state keys are written just before the command that reads them executes, all
                // within the VolatileState block.
                this.WorkItem.Commands["CategoyEditCategories"].Execute();
            }
        }

        internal void OpenMediaItem()
        {
            InstrumentationTracer.TraceEvent( TraceEventType.Information, (int)InstrumentationId.Media, "Media.Open" );

            // If the currently selected media exists
            if( currentItem != null && !string.IsNullOrEmpty( currentItem.Filename ) && File.Exists( currentItem.Filename ) )
            {
                using( var volatileState = new VolatileState( this.WorkItem.State ) )
                {
                    this.WorkItem.State["SelectedMedia"] = MediaToList();
                    this.WorkItem.Commands["MediaOpenMedia"].Execute();
                }
            }
            else if( FindMediaHelper.FindMedia( this.WorkItem.RootWorkItem, currentItem ) )
            {
                this.OnMediaChanged( currentItem, true );
                View.UpdateView();
            }
        }

        internal void OpenMediaDirectory()
        {
            try
            {
                if( currentItem != null && !string.IsNullOrEmpty( currentItem.Filename ) )
                {
                    // Opens the folder that contains the file; any exception from resolving or
                    // opening it is shown as an error dialog instead of propagating.
                    FileUtils.Open( Path.GetDirectoryName( this.currentItem.Filename ), false );
                }
            }
            catch
            {
                MessageBox.Show( GlobalStrings.EditMediaFileErrorText, GlobalStrings.EditMediaFileErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error );
            }
        }

        internal void UpdateMediaCaption( string caption )
        {
            if( currentItem == null )
            {
                return;
            }

            // Null and empty are treated alike, so clearing an already empty caption saves
            // nothing; the comparison is case-sensitive.
            if( string.Compare( currentItem.Caption ?? String.Empty, caption ?? String.Empty, StringComparison.InvariantCulture ) != 0 )
            {
                IMediaContainer ownedBy = DataService;
                if( currentItem is IOwned )
                {
                    // If the owner is not an IMediaContainer, the cast yields null and the
                    // null-conditional lookup below ends the method without saving.
                    ownedBy = ( ( IOwned )currentItem ).Owner as IMediaContainer;
                }

                // The edit is applied to the container's managed copy found by ID, which may be a
                // different instance from currentItem.
                var managedMedia = ownedBy?.Media?.Get( currentItem.ID );
                if( managedMedia == null )
                {
                    return;
                }

                List<IMedia> items = new List<IMedia>();
                items.Add( managedMedia );
                // The property is set inside the edit command's using block, and the change is
                // published before that block ends.
                using( MediaCommandCreator.Create<CommandEditMedia>( items, null, true, true ) )
                {
                    managedMedia.Caption = caption;
                    OnMediaChanged( managedMedia, false );
                }
            }
        }

        internal void UpdateMediaDescription( string description )
        {
            // Case-sensitive, so a change of case alone is saved. currentItem must not be null, and
            // unlike the caption edit, a missing owner or managed item is not checked here.
            if( string.Compare( currentItem.Description, description, StringComparison.InvariantCulture ) != 0 )
            {
                IMediaContainer ownedBy = DataService;
                if( currentItem is IOwned )
                {
                    ownedBy = ( ( IOwned )currentItem ).Owner as IMediaContainer;
                }
                IMedia managedMedia = ownedBy.Media.Get( currentItem.ID );

                List<IMedia> items = new List<IMedia>();
                items.Add( managedMedia );
                using( MediaCommandCreator.Create<CommandEditMedia>( items, null, true, true ) )
                {
                    managedMedia.Description = description;
                    OnMediaChanged( managedMedia, false );
                }
            }
        }

        internal void UpdateMediaPrivate( bool isPrivate )
        {
            // currentItem must not be null, and the same owner lookup as for the description
            // follows without null checks.
            if( currentItem.IsPrivate != isPrivate )
            {
                InstrumentationTracer.TraceEvent( TraceEventType.Information, (int)InstrumentationId.Media, "Media.MarkPrivate" );
                IMediaContainer ownedBy = DataService;
                if( currentItem is IOwned )
                {
                    ownedBy = ( ( IOwned )currentItem ).Owner as IMediaContainer;
                }
                IMedia managedMedia = ownedBy.Media.Get( currentItem.ID );

                List<IMedia> items = new List<IMedia>();
                items.Add( managedMedia );
                using (MediaCommandCreator.Create<CommandEditMedia>( items, null, true, true ))
                {
                    managedMedia.IsPrivate = isPrivate;
                    OnMediaChanged( managedMedia, false );
                }
            }
        }

        internal void UpdateWatermark( string watermarkName )
        {
            // A null name gives a null ID, which clears the watermark; if the data service is not
            // a DataManager the ID is also null, so any name then clears it as well.
            long? watermarkId = watermarkName == null ? null : ( this.WorkItem.Services.Get<IDataService>() as DataManager )?.NextDB.DbWatermarkManager.GetWatermarkIdByName( watermarkName );
            // Nullable comparison: null against null counts as unchanged, so clearing an item that
            // has no watermark does nothing.
            if( currentItem.WatermarkId != watermarkId )
            {
                InstrumentationTracer.TraceEvent( TraceEventType.Information, (int)InstrumentationId.Media, "Media.EditMediaWatermark" );
                IMediaContainer ownedBy = DataService;
                if( currentItem is IOwned )
                {
                    ownedBy = ( ( IOwned )currentItem ).Owner as IMediaContainer;
                }
                IMedia managedMedia = ownedBy.Media.Get( currentItem.ID );

                List<IMedia> items = new List<IMedia>();
                items.Add( managedMedia );
                using (MediaCommandCreator.Create<CommandEditMedia>( items, null, true, true ))
                {
                    managedMedia.WatermarkId = watermarkId;
                    OnMediaChanged( managedMedia, false );
                }
            }
        }

        internal void UpdateMediaDate( string date )
        {
            // Case-insensitive, so changing only the case of a date string, such as "abt 1900" to
            // "ABT 1900", is not saved.
            if( string.Compare( currentItem.Date, date, StringComparison.InvariantCultureIgnoreCase ) != 0 )
            {
                IMediaContainer ownedBy = DataService;
                if( currentItem is IOwned )
                {
                    ownedBy = ( ( IOwned )currentItem ).Owner as IMediaContainer;
                }
                IMedia managedMedia = ownedBy.Media.Get( currentItem.ID );

                List<IMedia> items = new List<IMedia>();
                items.Add( managedMedia );
                using( MediaCommandCreator.Create<CommandEditMedia>( items, null, true, true ) )
                {
                    managedMedia.Date = date;
                    OnMediaChanged( managedMedia, false );
                }
            }
        }

        /// <summary>
        /// Returns zero or one items, giving commands an empty selection when nothing is current.
        /// </summary>
        private IList<IMedia> MediaToList()
        {
            IList<IMedia> mediaList = new List<IMedia>(1);
            if( currentItem != null )
            {
                mediaList.Add( currentItem );
            }
            return mediaList;
        }

        private void OnMediaChanged( IMedia mediaItem, bool refreshThumbnail )
        {
            // Raised only when there are subscribers, with this presenter as sender so its own
            // handler skips the event.
            if( MediaChanged != null )
            {
                var args = new MediaEventArgs( MediaEventArgs.MediaToList( mediaItem ) );
                MediaChanged( this, new EventArgs<Tuple<MediaEventArgs, bool>>( Tuple.Create( args, refreshThumbnail ) ) );
            }
        }

        private void WorkItem_Activated( object sender, System.EventArgs args )
        {
            View.UpdateView();
        }
    }
}
