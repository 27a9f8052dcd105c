using System.Collections.Generic;
using System.IO;
using System.Linq;
using FTM.Data.Sort;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.MediaModule
{
    /// <summary>
    /// The module's current media: the sorted list of the active filter, the container it came
    /// from and the selection. ModuleController publishes it and derives the command states from it.
    /// </summary>
    public class MediaCollection
    {
        private IFtmMediaSortedList _sortedList;

        #region Properties
        public IList<IMedia> Selected { get; set; }

        public IMediaContainer Container { get; set; }

        /// <summary>
        /// Holds one counted reference: the new list is AddRef'd before the old one is released,
        /// so callers may dispose their own reference right after assigning.
        /// </summary>
        public IFtmMediaSortedList SortedList
        {
            get { return this._sortedList; }
            set
            {
                value?.AddRef();
                this._sortedList?.Dispose();
                this._sortedList = value;
            }
        }

        public bool HasItems => this.SortedList?.Count > 0;

        public bool HasSelected => this.Selected?.Count > 0;

        public bool HasMultipleSelected => this.Selected?.Count > 1;

        public bool HasMissingItems => this.HasSelected && this.Selected.Any(media => media != null && !File.Exists(media.Filename));

        public bool HasImages => this.SortedList?.HasImages ?? false;

        public bool HasSelectedAwalk => this.HasSelected && this.Selected.Any(media => media != null && FTM.Shared.ImageUtils.IsTap(media.Filename));
        #endregion

        #region Methods
        /// <summary>
        /// Releases the list and forgets the selection and container (the tree is closing).
        /// </summary>
        public void Reset()
        {
            this.SortedList = null;
            this.Selected = null;
            this.Container = null;
        }

        /// <summary>
        /// A copy of the selection, so receivers cannot change it; empty when nothing is selected
        /// (the thumbnail presenter counts it).
        /// </summary>
        public IList<IMedia> CloneSelected()
        {
            return new List<IMedia>(this.Selected ?? new IMedia[0]);
        }

        /// <summary>
        /// One media as a list; an empty list for null.
        /// </summary>
        public static IList<IMedia> MediaToList(IMedia media)
        {
            return media == null ? new List<IMedia>() : new List<IMedia> { media };
        }
        #endregion
    }
}
