using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.Services;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FTM.UI.Common;
using FTM.Shared;
using TaldaTor.Shared;
using FTM.Shared.Utils;



namespace FTM.UI.MediaModule
{

    public class MediaCollectionEditMediaViewPresenter : Presenter<IMediaCollectionEditMediaView>
    {

 
        [EventPublication("MediaChanged")]
        public event EventHandler<FTM.Shared.EventArgs < Tuple<MediaEventArgs, bool>>> MediaChanged;

        private IMedia mediaItem;

        [ServiceDependency]
        public IDataService DataService { get; set; }

        public IMedia MediaItem
        {
            get
            {
                // Returns null for an item that is no longer valid while the field still holds it,
                // so callers never see a stale item.
                if (this.mediaItem == null || !this.mediaItem.IsValid)
                {
                    return null;
                }

                return this.mediaItem;
            }
        }

        #region Construction

        /// <summary>
        /// Default constructor.
        /// </summary>
        public MediaCollectionEditMediaViewPresenter()
        {
        }

        #endregion

        #region Presenter Methods

        /// <summary>
        /// Called to setup the presenter.
        /// </summary>
        /// <param name="id">Id assigned at casting time.</param>
        public override void OnBuiltUp(string id)
        {
            // Subscribed here and removed in OnTearingDown so the view refreshes each time the
            // work item becomes active, catching changes skipped while inactive.
            this.WorkItem.Activated += WorkItem_Activated;

            base.OnBuiltUp(id);
        }


        /// <summary>
        /// Called to destroy the presenter.
        /// </summary>
        public override void OnTearingDown()
        {
            this.WorkItem.Activated -= WorkItem_Activated;

            base.OnTearingDown();
        }

        /// <summary>
        /// We need to refresh since categories or watermarks may have changed
        /// </summary>
        [EventSubscription("GlobalRefresh", ThreadOption.UserInterface)]
        public void HandleGlobalRefresh(object sender, EventArgs e)
        {
            View.UpdateView();
            
        }

        /// <summary>
        /// Reads the media item from the workitem's state.  This will be the result
        /// of the last selected item.
        /// </summary>
        /// <param name="sender">Sender of the event, almost always the Command that causes this event</param>
        /// <param name="args">Arguments</param>
        [EventSubscription("MediaSelected", ThreadOption.UserInterface)]
        public void OnMediaSelected(object sender, MediaEventArgs args)
        {
            // don't update the view if its the same media selected
            if (args.HasMedia && this.mediaItem != null)
            {
                // Media[0] may be null; the null-conditional makes the comparison fail, so a null
                // first entry clears the selection below instead of throwing.
                if (this.mediaItem.ID == args.Media[0]?.ID)
                {
                    return ;
                }
            }

            // Cleared first so an event without media leaves nothing selected rather than the
            // previous item.
            this.mediaItem = null;
            if (args.HasMedia)
            {
                this.mediaItem = args.Media[0];
            }

            // An inactive work item skips the refresh; WorkItem_Activated redraws when it becomes
            // active again, so the selection is never lost, only deferred.
            if (this.WorkItem.Status == Microsoft.Practices.CompositeUI.WorkItemStatus.Active)
            {
                this.View.UpdateView();
            }
        }

        /// <summary>
        /// If the selected media item was deleted, clear it and refresh the view
        /// </summary>
        /// <param name="sender">COmmand executing the event</param>
        /// <param name="args">ARgs</param>
        [EventSubscription("MediaDeleted", ThreadOption.UserInterface)]
        public void OnMediaDeleted(object sender, MediaEventArgs args)
        {
            // not loaded, or info wasn't provided
            if (this.mediaItem == null || (args?.HasMedia == true && !args.Media.Contains(this.mediaItem)))
            {
                // Returns when nothing is loaded or when the event lists media that does not
                // include the current item. A null args or one with no media falls through and
                // clears the current item.
                return;
            }

            this.mediaItem = null;

            if (this.WorkItem.Status == Microsoft.Practices.CompositeUI.WorkItemStatus.Active)
            {
                this.View.UpdateView();
            }
        }

        [EventSubscription("MediaChanged", ThreadOption.UserInterface)]
        public void OnMediaChanged(object sender, FTM.Shared.EventArgs<Tuple<MediaEventArgs, bool>> args)
        {
            // don't update ourselves
            if (this.WorkItem.Status == Microsoft.Practices.CompositeUI.WorkItemStatus.Active && sender != this && this.mediaItem != null && args.Data != null)
            {
                // Matches by ID rather than reference because the event can carry a different
                // instance of the same record; the incoming instance replaces ours so later edits
                // go to the newest copy.
                if (args.Data.Item1.HasMedia && args.Data.Item1.Media.Any(x => x.ID == this.mediaItem.ID))
                {
                    // SingleOrDefault throws if the event carries two items with the same ID; the
                    // Any check above guarantees at least one match.
                    this.mediaItem = args.Data.Item1.Media.SingleOrDefault(x => x.ID == this.mediaItem.ID);
                    this.View.UpdateView();
                   
                }
            }
        }

        [EventSubscription("MediaPrivatized", ThreadOption.UserInterface)]
        public void OnMediaPrivatized(object sender, MediaEventArgs args)
        {
            UpdateView(sender, args);
        }

        [EventSubscription("MediaWatermarkUsed", ThreadOption.UserInterface)]
        public void OnMediaWatermarkUsed(object sender, MediaEventArgs args)
        {
            UpdateView(sender, args);
        }

        /// <summary>
        /// Shared by privacy and watermark events. Events raised by this presenter are ignored so a
        /// save does not redraw the view under the user's edit.
        /// </summary>
        private void UpdateView(object sender, MediaEventArgs args)
        {
            // don't update ourselves
            if (this.WorkItem.Status == Microsoft.Practices.CompositeUI.WorkItemStatus.Active && sender != this && this.mediaItem != null)
            {
                foreach (var item in args.Media)
                {
                    if (item.ID == this.mediaItem.ID)
                    {
                        this.mediaItem = item;
                        break;
                    }
                }

                // The view refreshes even when no item in the event matched the current one.
                this.View.UpdateView();
            }
        }

        /// <summary>
        /// Handles any setting changes that the form cares about
        /// </summary>
        [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, FTM.Shared.EventArgs<ProgramSettingsInfoChanged.SettingsChanged> args)
        {
            View.PreferencesChanged(args.Data);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Build us a list of categories separted by ','
        /// </summary>
        internal string BuildCategoryList()
        {
            StringBuilder list = new StringBuilder();

            int length = 0;
            if (this.mediaItem != null)
            {
                var categories = this.mediaItem.Categories;
                if (categories != null && categories.Count > 0)
                {
                    foreach (var category in categories)
                    {
                        list.AppendFormat("{0}, ", category);
                    }

                    // remove last ', '
                    length = list.Length - 2;
                }
            }

            // For three categories "A", "B", "C" the builder holds "A, B, C, " (9 chars); taking 7
            // drops the trailing separator. With no item or no categories the length stays 0, so
            // the result is an empty string.
            return list.ToString(0, length);
        }

        /// <summary>
        /// Shows the category edit dialog
        /// </summary>
        internal void ShowCategoriesDialog()
        {
            if (this.mediaItem != null)
            {
                // VolatileState scopes the keys written below to this call, so the dialog command
                // sees them only while it runs.
                using (new VolatileState(this.WorkItem.State))
                {
                    this.WorkItem.State["SelectedCategories"] = this.mediaItem.Categories;
                    // CategoryType.NONE is passed with the selection so the category command acts
                    // on the media rather than on a category type.
                    this.WorkItem.State["CategoryType"] = CategoryType.NONE;
                    this.WorkItem.State["SelectedMedia"]    = MediaToList();
                    this.WorkItem.Commands["CategoyEditCategories"].Execute();
                }
            }
        }

        /// <summary>
        /// Opens the media file in the viewer.
        /// Send this to the command.  This is a volitile operation, so
        /// add to the workitem state and then remove after execution
        /// </summary>
        internal void OpenMediaItem()
        {
            // Opens only when a file name is set and the file exists on disk; otherwise the user
            // is offered a way to locate the media.
            if (this.mediaItem != null && !string.IsNullOrEmpty(this.mediaItem.Filename) && System.IO.File.Exists(this.mediaItem.Filename))
            {
                using (new VolatileState(this.WorkItem.State))
                {
                    this.WorkItem.State["SelectedMedia"]    = MediaToList();
                    this.WorkItem.Commands["MediaOpenMedia"].Execute();
                    
                }
            }
            else
            {
                // When the file is found, the item's file name has changed, so the thumbnail
                // refresh flag is set to true, unlike the text edits below.
                if (Media.FindMediaHelper.FindMedia(this.WorkItem.RootWorkItem, this.mediaItem))
                {
                    OnMediaChanged(this.mediaItem, true);
                    View.UpdateView();
                }
            }
        }

        /// <summary>
        /// Opens the file-system directory that this file exists in
        /// within Windows Explorer.
        /// </summary>
        internal void OpenMediaDirectory()
        {

            // Any failure opening the folder, including a malformed path from GetDirectoryName, is
            // reported with a message box instead of propagating.
            try
            {
                if (this.mediaItem != null && !string.IsNullOrEmpty(this.mediaItem.Filename))
                {
                    FileUtils.Open(Path.GetDirectoryName(this.mediaItem.Filename), false);
                }
            }
            catch
            {
                MessageBox.Show(GlobalStrings.EditMediaFileErrorText, GlobalStrings.EditMediaFileErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Edits the view's media item
        /// </summary>
        /// <param name="caption"></param>
        internal void UpdateMediaCaption(string caption)
        {
            // A null caption is ignored. An item whose current caption is null is also never
            // updated, since the comparison requires a non-null caption.
            if (caption != null)
            {
                // check for changes before updating
                if (this.mediaItem?.Caption != null && String.Compare(this.mediaItem.Caption, caption, StringComparison.InvariantCulture) != 0)
                {
                    // Find the media item within the correct container

                    IMediaContainer container = this.DataService;

                    if (this.mediaItem is IOwned)
                    {
                        // If the owner is not a media container the cast yields null and the
                        // null-conditionals below skip the edit.
                        container = ((IOwned)this.mediaItem).Owner as IMediaContainer;
                    }

                    var foundMediaItem = container?.Media?.Get(this.mediaItem.ID);

                    if(foundMediaItem != null)
                    {
                        // The command is created before the property is set and disposed after the
                        // change event, so the edit is recorded between creation and disposal.
                        using (var commandExec = FTM.Data.Commands.CommandCreators.MediaCommandCreator.Create<FTM.Data.Commands.Media.CommandEditMedia>() as FTM.Data.Commands.Media.IMediaCommandPostUpdate)
                        {
                            foundMediaItem.Caption = caption;

                            // The item's value is already changed before UpdateCommand is called.
                            commandExec.UpdateCommand(new List<TaldaTor.Shared.Interfaces.IMedia> { foundMediaItem });
                            OnMediaChanged(foundMediaItem, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Edits the view's media item
        /// </summary>
        /// <param name="description"></param>
        internal void UpdateMediaDescription(string description)
        {   
            // check for changes before updating
            if (String.Compare(this.mediaItem.Description, description, StringComparison.InvariantCulture) != 0)
            {
                // Find the media item within the correct container

                IMediaContainer container = this.DataService;

                if (this.mediaItem is IOwned)
                {
                    container = ((IOwned)this.mediaItem).Owner as IMediaContainer;
                }

                var foundMediaItem = container.Media.Get(this.mediaItem.ID);

                List<IMedia> mediaItems = new List<IMedia>();
                mediaItems.Add(foundMediaItem);

                // The command is created from the list so it captures the item before the
                // description is set inside the using block.
                using (var commandExec = FTM.Data.Commands.CommandCreators.MediaCommandCreator.Create<FTM.Data.Commands.Media.CommandEditMedia>(mediaItems) as FTM.Data.Commands.Media.IMediaCommandPostUpdate)
                {
                    if (foundMediaItem != null)
                    {
                        foundMediaItem.Description = description;
                        OnMediaChanged(foundMediaItem, false);
                    }
                }
            }
        }

        /// <summary>
        /// Saves an edited date string. Comparison ignores case, so a change only in letter case is
        /// not saved.
        /// </summary>
        internal void UpdateMediaDate(string date)
        {
            // check for changes before updating
            if (String.Compare(this.mediaItem.Date, date, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                List<IMedia> mediaItems = new List<IMedia>();
                // The command is built from the selected item, while the change is applied to the
                // instance found in its container.
                mediaItems.Add(this.mediaItem);

                using (var commandExec = FTM.Data.Commands.CommandCreators.MediaCommandCreator.Create<FTM.Data.Commands.Media.CommandEditMedia>(mediaItems) as FTM.Data.Commands.Media.IMediaCommandPostUpdate)
                {
                    // Find the media item within the correct container

                    IMediaContainer container = this.DataService;

                    if (this.mediaItem is IOwned)
                    {
                        container = ((IOwned)this.mediaItem).Owner as IMediaContainer;
                    }

                    var foundMediaItem = container.Media.Get(this.mediaItem.ID);
                    if (foundMediaItem != null)
                    {
                        foundMediaItem.Date = date;
                        OnMediaChanged(foundMediaItem, false);
                    }
                }
            }
        }

        /// <summary>
        /// Mark the media private
        /// </summary>
        /// <param name="isPrivate"></param>
        internal void UpdateMediaPrivate(bool isPrivate)
        {
            // check for changes before updating
            if (this.mediaItem.IsPrivate != isPrivate)
            {
                InstrumentationTracer.TraceEvent(System.Diagnostics.TraceEventType.Information, (int)InstrumentationId.Media, "Media.MarkPrivate", null);

                List<IMedia> mediaItems = new List<IMedia>();
                mediaItems.Add(this.mediaItem);

                using (var commandExec = FTM.Data.Commands.CommandCreators.MediaCommandCreator.Create<FTM.Data.Commands.Media.CommandEditMedia>(mediaItems) as FTM.Data.Commands.Media.IMediaCommandPostUpdate)
                {
                    // Find the media item within the correct container

                    IMediaContainer container = this.DataService;

                    if (this.mediaItem is IOwned)
                    {
                        container = ((IOwned)this.mediaItem).Owner as IMediaContainer;
                    }

                    var foundMediaItem = container.Media.Get(this.mediaItem.ID);
                    if (foundMediaItem != null)
                    {
                        foundMediaItem.IsPrivate = isPrivate;
                        OnMediaChanged(foundMediaItem, false);
                    }
                }
            }
        }

        /// <summary>
        /// Set the watermark for this media
        /// </summary>
        /// <param name="watermarkName"></param>
        internal void UpdateWatermark(string watermarkName)
        {
            // no watermark?
            long? watermarkId = null;
            // A null name means no watermark, leaving the ID null so an existing watermark is
            // removed.
            if (watermarkName != null)
            {
                // find the id for the selected one
                var watermarkController = this.WorkItem.Services.Get<IDataService>() as FTM.Data.DataManager;
                // If the data service is not a DataManager the ID stays null, which is treated the
                // same as choosing no watermark.
                watermarkId = watermarkController?.NextDB.DbWatermarkManager.GetWatermarkIdByName(watermarkName);
            }

            // check for changes before updating
            if (this.mediaItem.WatermarkId != watermarkId)
            {
                InstrumentationTracer.TraceEvent(System.Diagnostics.TraceEventType.Information, (int)InstrumentationId.Media, "Media.EditMediaWatermark", null);

                List<IMedia> mediaItems = new List<IMedia>();
                mediaItems.Add(this.mediaItem);

                using (var commandExec = FTM.Data.Commands.CommandCreators.MediaCommandCreator.Create<FTM.Data.Commands.Media.CommandEditMedia>(mediaItems) as FTM.Data.Commands.Media.IMediaCommandPostUpdate)
                {
                    // Find the media item within the correct container

                    IMediaContainer container = this.DataService;

                    if (this.mediaItem is IOwned)
                    {
                        container = ((IOwned)this.mediaItem).Owner as IMediaContainer;
                    }

                    var foundMediaItem = container.Media.Get(this.mediaItem.ID);
                    // Unlike the other edits there is no null check on the found item.
                    foundMediaItem.WatermarkId = watermarkId;
                    OnMediaChanged(foundMediaItem, false);
                }
            }
        }

        /// <summary>
        /// Raises the appropriate changed event for media
        /// </summary>
        /// <param name="mediaItem">Media item to fire this event for</param>
        /// <param name="refreshThumbnail">Whether the thumbnail should be refreshed</param>
        private void OnMediaChanged(IMedia mediaItem, bool refreshThumbnail)
        {
            // No event is raised, and nothing is traced, when there are no subscribers.
            if (MediaChanged != null)
            {
                InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationId.Media, "Media.Edit", null);

                MediaEventArgs args = new MediaEventArgs(MediaEventArgs.MediaToList(mediaItem));
                // The sender is this presenter so its own handlers recognise and skip the echo.
                this.MediaChanged(this, new FTM.Shared.EventArgs < Tuple<MediaEventArgs, bool>>(Tuple.Create(args, refreshThumbnail)));
            }
        }

        /// <summary>
        /// Converts the single mediaItem instance into a List of IMedia
        /// </summary>
        /// <returns>List with possibly 1 media item.  May be empty if not set</returns>
        private IList<IMedia> MediaToList()
        {
            // Capacity 1 because at most the single current item is added; an empty list is
            // returned when nothing is selected.
            IList<IMedia> list = new List<IMedia>(1);
            if (this.mediaItem != null)
            {
                list.Add(this.mediaItem);
            }

            return list;
        }

        #endregion


        #region Event Handling

        /// <summary>
        /// Handles the refreshing of the view when the workitem is activated.
        /// </summary>
        /// <param name="sender">WorkItem</param>
        /// <param name="args">Args</param>
        private void WorkItem_Activated(object sender, EventArgs args)
        {
            this.View.UpdateView();
        }
        #endregion
    }
}
