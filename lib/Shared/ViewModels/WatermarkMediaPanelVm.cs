using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using FTM.Data.NextDB.Managers;
using Microsoft.Practices.CompositeUI;

namespace FTM.Shared.ViewModels
{
    /// <summary>
    /// The state of the media panel's privacy and watermark choices. The views save a change when
    /// they see its PropertyChanged, which is raised for every real change, also one made in code.
    /// </summary>
    public class WatermarkMediaPanelVm : INotifyPropertyChanged
    {
        #region Fields

        private bool isMediaPrivate;
        private bool useWatermark;
        private bool isWatermarkEnable;
        private string selectedWatermarkName;
        private string mediaImagePath;

        #endregion

        /// <param name="watermarkManager">Source of the watermark names; null gives an empty list.</param>
        /// <param name="workItem">The work item of the view that shows the panel.</param>
        /// <param name="usedInPopup">True when the panel sits in a small area, where the list shows no text.</param>
        public WatermarkMediaPanelVm(IDbWatermarkManager watermarkManager, WorkItem workItem, bool usedInPopup)
        {
            this.WorkItem = workItem;
            this.UsedInPopup = usedInPopup;
            this.WatermarkNames = watermarkManager?.GetWatermarkNames()?.ToList() ?? new List<string>();
            // A watermark switched on uses the first one unless the user picks another.
            this.selectedWatermarkName = this.WatermarkNames.FirstOrDefault();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties

        public WorkItem WorkItem { get; }

        public bool UsedInPopup { get; }

        /// <summary>The names of the tree's watermarks.</summary>
        public IList<string> WatermarkNames { get; }

        public bool IsMediaPrivate
        {
            get { return this.isMediaPrivate; }
            set { this.Set(ref this.isMediaPrivate, value); }
        }

        public bool UseWatermark
        {
            get { return this.useWatermark; }
            set { this.Set(ref this.useWatermark, value); }
        }

        /// <summary>The watermark used when UseWatermark is on.</summary>
        public string SelectedWatermarkName
        {
            get { return this.selectedWatermarkName; }
            set { this.Set(ref this.selectedWatermarkName, value); }
        }

        /// <summary>Only images can be watermarked; false disables the watermark choice.</summary>
        public bool IsWatermarkEnable
        {
            get { return this.isWatermarkEnable; }
            set { this.Set(ref this.isWatermarkEnable, value); }
        }

        /// <summary>The media's file, for the panel's preview.</summary>
        public string MediaImagePath
        {
            get { return this.mediaImagePath; }
            set { this.Set(ref this.mediaImagePath, value); }
        }

        #endregion

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
