using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.MediaModule
{
    /// <summary>
    /// Shows the transcript of an album walk (.tap) item below the details editor. The file is
    /// read as text; every non-empty line is one spot of the walk, and its line number is the
    /// spot ID that the details presenter keeps across a global refresh.
    /// </summary>
    [SmartPart]
    [ToolboxItem(false)]
    public class MediaDetailsAlbumWalkTranscriptView : UserControl
    {
        private readonly ListBox listSpots;
        private readonly List<string> _spotIds = new List<string>();
        private IMedia _mediaItem;

        public MediaDetailsAlbumWalkTranscriptView()
        {
            this.listSpots = new ListBox
            {
                Dock = DockStyle.Fill,
                BorderStyle = BorderStyle.None,
                HorizontalScrollbar = true,
                IntegralHeight = false
            };
            this.Controls.Add(this.listSpots);
        }

        #region Properties

        /// <summary>
        /// The album walk item whose transcript is shown; setting it reloads the list.
        /// </summary>
        public IMedia MediaItem
        {
            set
            {
                this._mediaItem = value;
                this.LoadTranscript();
            }
        }

        /// <summary>
        /// The ID of the selected spot, or null when none is selected or the ID is unknown.
        /// </summary>
        public string SelectedSpotId
        {
            get
            {
                int index = this.listSpots.SelectedIndex;
                return index >= 0 && index < this._spotIds.Count ? this._spotIds[index] : null;
            }
            set
            {
                this.listSpots.SelectedIndex = value == null ? -1 : this._spotIds.IndexOf(value);
            }
        }

        #endregion

        private void LoadTranscript()
        {
            this.listSpots.BeginUpdate();
            try
            {
                this.listSpots.Items.Clear();
                this._spotIds.Clear();

                string fileName = this._mediaItem?.Filename;
                if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                    return;

                string[] lines;
                try
                {
                    lines = File.ReadAllLines(fileName);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    // An unreadable file leaves the transcript empty, like a missing one.
                    return;
                }

                for (int i = 0; i < lines.Length; i++)
                {
                    if (string.IsNullOrWhiteSpace(lines[i]))
                        continue;
                    this._spotIds.Add((i + 1).ToString());
                    this.listSpots.Items.Add(lines[i].Trim());
                }
            }
            finally
            {
                this.listSpots.EndUpdate();
            }
        }
    }
}
