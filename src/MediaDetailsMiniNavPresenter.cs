/*
 * Presenter for a compact media navigator that keeps a shared sorted media list and a current
 * selection in step with other views through the CAB event broker. On the first activation with no
 * list held, it reads the list and the first selected media from WorkItem state. After that, it
 * follows published collection-load, selection, add, delete, change and settings topics. Selection
 * changes go through SelectMedia, which can republish MediaSelected, and command availability is
 * built from the list and selection and published as MediaCommandStateChanged. Most view refreshes
 * happen only while the WorkItem is Active.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.WinForms;
using Microsoft.Practices.SmartClient.Library;

using FTM.Shared;
using FTM.Data.Sort;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.MediaModule
{
    public class MediaDetailsMiniNavPresenter : Presenter<IMediaDetailsMiniNav>
    {
        [ServiceDependency]
        public TaldaTor.Shared.Interfaces.IDataService DataService { get; set; }

        #region Properties

        /// <summary>
        /// Holds one reference to the list, taken through AddRef in the setter and given back by
        /// the setter or by Dispose.
        /// </summary>
        private FTM.Data.Sort.IFtmMediaSortedList _sortedMediaList;

        internal FTM.Data.Sort.IFtmMediaSortedList SortedMediaList
        {
            get
            {
                return _sortedMediaList;
            }

            // AddRef runs before the old list is disposed, so assigning the list already held
            // leaves its count unchanged instead of dropping it to zero first. Assigning null
            // releases the old list and holds nothing.
            private set
            {
                if (value != null)
                {
                    value.AddRef();
                }

                if (_sortedMediaList != null)
                {
                    _sortedMediaList.Dispose();
                }

                _sortedMediaList = value;
            }
        }
        internal IMedia SelectedMedia { get; private set; }
        /// <summary>
        /// Starts false and is flipped each time a settings change carries the MediaShowPrivate
        /// flag.
        /// </summary>
        internal Boolean IsPrivateFile { get; private set; }

        #endregion

        #region Constructor

        public MediaDetailsMiniNavPresenter()
        {
        }

        public override void OnBuiltUp(string id)
        {
            // Paired with the removal in OnTearingDown; removing a new delegate works because
            // delegates compare equal by target and method.
            WorkItem.Activated += new EventHandler(WorkItem_Activated);
        }

        public override void OnTearingDown()
        {
            WorkItem.Activated -= new EventHandler(WorkItem_Activated);
        }

        private void WorkItem_Activated(object sender, EventArgs args)
        {
            // Only the first activation without a list reads WorkItem state; later activations
            // just refresh the view.
            if (SortedMediaList == null)
            {
                SortedMediaList = WorkItem.State["SortedMediaList"] as IFtmMediaSortedList;

                // Select this media only if we know about it:
                IMedia media = (WorkItem.State["SelectedMedia"] as IList<IMedia>)?.FirstOrDefault();

                // With a null list the lifted comparison null > 0 is false, so nothing is
                // selected.
                if ((SortedMediaList?.Count > 0) && (media != null))
                {
                    // Publishes the selection, so other views pick up the media chosen before
                    // activation.
                    SelectMedia(media, true);
                }
            }

            View.UpdateCollection();
        }

        #endregion

        #region Events

        [EventPublication(EventTopicNames.MediaSelected)]
        public event EventHandler<MediaEventArgs> MediaSelected;

        [EventPublication("MediaCommandStateChanged")]
        public event EventHandler<FTM.Shared.EventArgs<MediaCommandStateEventArgs>> MediaCommandStateChanged;

        [EventPublication(EventTopicNames.MediaCategorySelected)]
        public event EventHandler<FTM.Shared.EventArgs<Tuple<int, int>>> MediaCategorySelected;

        [EventSubscription(EventTopicNames.MediaCollectionLoad, ThreadOption.UserInterface)]
        public void OnMediaCollectionLoad(object sender, FTM.Shared.EventArgs<Tuple<IFtmMediaSortedList, IList<TaldaTor.Shared.Interfaces.IMedia>, Boolean>> args)
        {
            if (args.Data == null)
            {
                return;
            }

            IFtmMediaSortedList sortedMediaList = args.Data.Item1;
            IList<IMedia> media = args.Data.Item2;
            Boolean clearSelection = args.Data.Item3;

            // Assigned even when null, which releases the previously held list.
            SortedMediaList = sortedMediaList;

            if ((sortedMediaList != null) && (sortedMediaList.Count > 0) &&
                (media != null) && (media.Count > 0))
            {
                IMedia firstMedia = media[0];

                // A changed selection is sent through the event broker, the first time too, so
                // views that did not see it chosen (a revealed media) follow it.
                SelectMedia(firstMedia);
            }
            else if (clearSelection)
            {
                SelectedMedia = null;
            }

            // When inactive the view is not touched; the next activation calls UpdateCollection.
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                View.UpdateCollection();
            }
        }

        [EventSubscription(EventTopicNames.MediaSelected, ThreadOption.UserInterface)]
        public void OnMediaSelected(object sender, MediaEventArgs args)
        {
            Boolean isSelected = false;

            if (args.HasMedia)
            {
                // When this presenter's own MediaSelected comes back through the broker,
                // SelectedMedia already equals the media, so isSelected stays false and nothing
                // republishes.
                if ((0 < args.Media.Count) && (SelectedMedia != args.Media[0]))
                {
                    // Passes false so the selection is not published again.
                    SelectMedia(args.Media[0], false);
                    isSelected = true;
                }
            }
            else
            {
                // Clearing here neither refreshes the view nor recomputes command state.
                SelectedMedia = null;
            }

            if (isSelected && WorkItem.Status == WorkItemStatus.Active)
            {
                OnMediaCommandStateChanged();
                View.SelectMedia(SelectedMedia);
            }
        }

        [EventSubscription(EventTopicNames.MediaAdded, ThreadOption.UserInterface)]
        public async void MediaAdded(object sender, MediaEventArgs args)
        {
            if (args.HasMedia)
            {
                SelectMedia(args.Media[0], true);
            }
            else
            {
                SelectMedia(null, true);
            }

            if (WorkItem.Status == WorkItemStatus.Active)
            {
                await SortedMediaList.Update();
                View.UpdateCollection();
            }
        }

        [EventSubscription(EventTopicNames.MediaDeleted, ThreadOption.UserInterface)]
        public async void OnMediaDeleted(object sender, MediaEventArgs args)
        {
            // The selection is dropped without publishing MediaSelected.
            SelectedMedia = null;

            if (WorkItem.Status == WorkItemStatus.Active)
            {
                await SortedMediaList.Update();
                View.UpdateCollection();
                OnMediaCommandStateChanged();
            }
        }

        [EventSubscription(EventTopicNames.MediaChanged, ThreadOption.UserInterface)]
        public void OnMediaChanged(object sender, FTM.Shared.EventArgs<Tuple<MediaEventArgs, Boolean>> args)
        {
            // Only moves the view's highlight; SelectedMedia and command state are left as they
            // are.
            if ((WorkItem.Status == WorkItemStatus.Active) &&
                (args.Data.Item1 != null) && (args.Data.Item1.Media != null) && (args.Data.Item1.Media.Count > 0))
            {
                View.SelectMedia(args.Data.Item1.Media[0]);
            }
        }

        [EventSubscription(EventTopicNames.ProgramSettingsChanged, ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, FTM.Shared.EventArgs<FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged> args)
        {
            // A flag test on the bitwise AND; the view receives the flags whether or not this bit
            // is set.
            if ((args.Data & FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged.MediaShowPrivate) > 0)
            {
                IsPrivateFile = !IsPrivateFile;
                OnMediaCommandStateChanged();
            }

            View.PreferencesChanged(args.Data);
        }
        #endregion

        #region Protected and Private methods

        internal void FindMediaDialog()
        {
            using (var volatileState = new VolatileState(WorkItem.State))
            {
                // Resets the state the find command reads, so it starts with no selected media or
                // person and with all media types.
                WorkItem.State["SelectedMedia"] = null;
                WorkItem.State["SelectedPerson"] = null;
                WorkItem.State["MediaImagesOnly"] = false;

                Object mediaViewByObject = WorkItem.RootWorkItem.State["MediaViewByObject"];
                Object selectedCategories = WorkItem.RootWorkItem.State["SelectedCategories"];

                // Find a new media asset.
                WorkItem.Commands[FTM.UI.CommandNames.MediaFindMedia].Execute();

                // Read right after Execute, so the command is expected to have written its result
                // into state before returning.
                IList<IMedia> selectedMedia = WorkItem.State["SelectedMedia"] as IList<IMedia>;

                if (selectedMedia != null)
                {
                    Object newMediaViewByObject = WorkItem.RootWorkItem.State["MediaViewByObject"];
                    Object newSelectedCategoriesObject = WorkItem.RootWorkItem.State["SelectedCategories"];

                    // Object != compares references, so a newly stored value counts as a change
                    // even when it is equal, for example a freshly boxed int.
                    if ((mediaViewByObject != newMediaViewByObject) || (selectedCategories != newSelectedCategoriesObject))
                    {
                        OnMediaCategorySelected(newMediaViewByObject, newSelectedCategoriesObject);
                    }

                    // Raised directly rather than through SelectMedia; SelectedMedia is updated
                    // when the broker delivers this back to OnMediaSelected.
                    MediaSelected.Raise(this, new MediaEventArgs(selectedMedia));
                }
            }  // disposes of volatile state
        }

        /// <summary>
        /// Interface == is reference equality, so selecting the instance already held does nothing
        /// and publishes nothing.
        /// </summary>
        internal void SelectMedia(IMedia media, Boolean sendMessage = true)
        {
            if (SelectedMedia != media)
            {
                SelectedMedia = media;

                if (sendMessage)
                {
                    MediaSelected.Raise(this, new MediaEventArgs(MediaCollection.MediaToList(media)));
                }
            }
        }

        private void OnMediaCommandStateChanged()
        {
            // With no subscribers nothing is computed; the File.Exists check is skipped too.
            if (MediaCommandStateChanged != null)
            {
                var state = new MediaCommandStateEventArgs();
                state.IsReadOnly = DataService.IsReadOnly;
                state.HasMedia = (SortedMediaList.Count > 0);
                state.HasSelected = (SelectedMedia != null);
                state.HasMultipleSelected = false;
                // For example, a selected media whose file is no longer at its Filename gives
                // HasSelected true and HasMissingMedia true.
                state.HasMissingMedia = (state.HasSelected) && (SelectedMedia != null) && !File.Exists(SelectedMedia.Filename);
                state.HasImages = SortedMediaList.HasImages;

                MediaCommandStateChanged(this, new FTM.Shared.EventArgs<MediaCommandStateEventArgs>(state));
            }
        }

        private void OnMediaCategorySelected(Object viewBy, Object selectedIndex)
        {
            // Convert.ToInt32 returns 0 for null; viewBy 2 and selectedIndex 5 give the tuple (2,
            // 5).
            MediaCategorySelected.Raise(this, new FTM.Shared.EventArgs<Tuple<int, int>>(Tuple.Create(Convert.ToInt32(viewBy), Convert.ToInt32(selectedIndex))));
        }

        #endregion

        /// <summary>
        /// Releases the held reference directly instead of through the setter and nulls the field,
        /// so a second call does not release it again.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (_sortedMediaList != null)
            {
                _sortedMediaList.Dispose();
                _sortedMediaList = null;
            }

            base.Dispose(disposing);
        }
    }
}
