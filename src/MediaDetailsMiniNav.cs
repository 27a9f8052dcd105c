/*
 * Draws the presenter's sorted media list as a row of fixed-width thumbnail cells, with the
 * selected one highlighted, and moves the selection by click, by the previous / next buttons or
 * through the find dialog. The presenter holds the list and the selection: the view reads both
 * through it, sends choices to it, and is told to refresh through UpdateCollection, SelectMedia
 * and PreferencesChanged. The scroll bar value is a pixel offset into the whole row, and painting,
 * hit-testing, wheel scrolling and scroll-into-view all work from it. The presenter must be set
 * before any of these run.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FTM.Data.Sort;
using FTM.Shared;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using TaldaTor.Shared.Interfaces;
using ImageUtils = FTM.Shared.Controls.ImageProcessing.ImageUtils;

namespace FTM.UI.MediaModule
{
    /// <summary>
    /// The strip at the top of the details workspace: the thumbnails of the current list with the
    /// current media marked, previous / next buttons and the find dialog.
    /// </summary>
    [SmartPart]
    [ToolboxItem(false)]
    public class MediaDetailsMiniNav : UserControl, IMediaDetailsMiniNav
    {
        /// <summary>
        /// Each cell is this many pixels wide, so cell i spans from i * 72 to i * 72 + 72 in row
        /// coordinates and is drawn at that position minus the scroll value.
        /// </summary>
        private const int CellWidth = 72;
        private const int CellPadding = 6;

        private MediaDetailsMiniNavPresenter _presenter;
        private readonly ToolStrip toolStrip;
        private readonly ToolStripButton btnPrevious;
        private readonly ToolStripButton btnNext;
        private readonly ToolStripButton btnFind;
        private readonly ToolStripLabel lblPosition;
        private readonly StripPanel strip;
        private readonly HScrollBar scrollBar;

        /// <summary>
        /// The builder creates the presenter, and the setter hands it this view.
        /// </summary>
        [CreateNew]
        public MediaDetailsMiniNavPresenter Presenter
        {
            set
            {
                this._presenter = value;
                this._presenter.View = this;
            }
        }

        public MediaDetailsMiniNav()
        {
            this.btnPrevious = new ToolStripButton("Previous", GlobalResources.NavStackBackButton) { Name = "btnPrevious" };
            this.btnNext = new ToolStripButton("Next", GlobalResources.NavStackForwardButton) { Name = "btnNext" };
            this.btnFind = new ToolStripButton("Find...") { Name = "btnFind" };
            this.lblPosition = new ToolStripLabel { Name = "lblPosition", Alignment = ToolStripItemAlignment.Right };
            this.btnPrevious.Click += (s, e) => this.Step(-1);
            this.btnNext.Click += (s, e) => this.Step(1);
            this.btnFind.Click += this.btnFind_Click;

            this.toolStrip = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
            this.toolStrip.Items.AddRange(new ToolStripItem[] { this.btnPrevious, this.btnNext, this.btnFind, this.lblPosition });

            this.scrollBar = new HScrollBar { Dock = DockStyle.Bottom, SmallChange = CellWidth };
            // Only a repaint is needed, because the paint handler reads the scroll value as the
            // offset each time it runs.
            this.scrollBar.ValueChanged += (s, e) => this.strip.Invalidate();

            this.strip = new StripPanel { Dock = DockStyle.Fill };
            this.strip.Paint += this.strip_Paint;
            this.strip.MouseClick += this.strip_MouseClick;
            this.strip.MouseWheel += this.strip_MouseWheel;
            this.strip.Resize += (s, e) => this.UpdateScrollBar();

            // Docking is laid out from the last added control, so the tool strip takes the top,
            // the scroll bar the bottom, and the strip fills what is left.
            this.Controls.Add(this.strip);
            this.Controls.Add(this.scrollBar);
            this.Controls.Add(this.toolStrip);
            // Room for the buttons, one row of thumbnails and the scroll bar.
            this.Height = 110;
            // Called after the strip exists, because it also sets the strip's colour.
            this.SetDisplayColors();
        }

        #region IMediaDetailsMiniNav Members

        public void UpdateCollection()
        {
            // The scroll range is resized to the new list first, so scrolling the selection into
            // view works within the right range.
            this.UpdateScrollBar();
            this.SelectMedia(this._presenter.SelectedMedia);
        }

        public void SelectMedia(IMedia media)
        {
            int index = this.IndexOf(media);
            if (index >= 0)
                this.ScrollIntoView(index);

            int count = this.List?.Count ?? 0;
            // A selection not in the list gives index -1: the label reads "0 / count", Previous is
            // off, and Next stays on if the list has items. For 5 items with index 2, the label
            // reads "3 / 5" and both buttons are on.
            this.lblPosition.Text = count == 0 ? string.Empty : string.Format("{0} / {1}", index + 1, count);
            this.btnPrevious.Enabled = index > 0;
            this.btnNext.Enabled = index < count - 1;
            this.strip.Invalidate();
        }

        public void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info)
        {
            this.SetDisplayColors();
            this.strip.Invalidate();
        }

        #endregion

        private IFtmMediaSortedList List
        {
            get { return this._presenter?.SortedMediaList; }
        }

        private int IndexOf(IMedia media)
        {
            // Matches by the media's ID in the sorted list, not by the object reference.
            return media == null || this.List == null ? -1 : this.List.IndexOf((int)media.ID);
        }

        private void SetDisplayColors()
        {
            this.BackColor = Settings.Default.ControlLightColor;
            this.strip.BackColor = Settings.Default.ControlLightColor;
        }

        /// <summary>
        /// Selects through the presenter, which announces the selection, then marks it here.
        /// </summary>
        private void Choose(int index)
        {
            IMedia media = this.List?[index];
            if (media == null)
                return;
            this._presenter.SelectMedia(media, true);
            // Reads the selection back from the presenter, so the mark shows what the presenter
            // actually holds.
            this.SelectMedia(this._presenter.SelectedMedia);
        }

        private void Step(int delta)
        {
            int index = this.IndexOf(this._presenter.SelectedMedia);
            // With nothing selected, "next" starts at the first item.
            this.Choose(index < 0 ? 0 : index + delta);
        }

        private void btnFind_Click(object sender, EventArgs e)
        {
            this._presenter.FindMediaDialog();
        }

        #region Strip

        private void UpdateScrollBar()
        {
            // For example, 10 items make a 720-pixel row. In a 300-pixel strip that gives
            // LargeChange 300 and Maximum 719, so the highest reachable value is 719 - 300 + 1 =
            // 420.
            int total = (this.List?.Count ?? 0) * CellWidth;
            // At least 1, so LargeChange stays positive when the strip is collapsed to zero width.
            int page = Math.Max(1, this.strip.ClientSize.Width);
            this.scrollBar.LargeChange = page;
            this.scrollBar.Maximum = Math.Max(0, total - 1);
            this.scrollBar.Enabled = total > page;
            // The value must stay within the last full page, as a scroll bar never goes past it.
            this.scrollBar.Value = Math.Max(0, Math.Min(this.scrollBar.Value, total - page));
            this.strip.Invalidate();
        }

        private void ScrollIntoView(int index)
        {
            // Scrolls only when the cell is partly hidden. For index 7 (left 504) in a 300-pixel
            // strip at value 0, the value becomes 504 + 72 - 300 = 276.
            int left = index * CellWidth;
            int width = this.strip.ClientSize.Width;
            if (left < this.scrollBar.Value)
                this.scrollBar.Value = left;
            else if (left + CellWidth > this.scrollBar.Value + width)
                this.scrollBar.Value = Math.Max(0, Math.Min(left + CellWidth - width, this.scrollBar.Maximum));
        }

        private void strip_Paint(object sender, PaintEventArgs e)
        {
            var list = this.List;
            if (list == null || list.Count == 0)
                return;

            int offset = this.scrollBar.Value;
            // Only the visible cells are drawn. With offset 100 and width 300, cells 1 to 5 are
            // drawn, and cell 1 starts at -28, so part of it is cut off.
            int first = Math.Max(0, offset / CellWidth);
            int last = Math.Min(list.Count - 1, (offset + this.strip.ClientSize.Width) / CellWidth);
            int current = this.IndexOf(this._presenter.SelectedMedia);
            int height = this.strip.ClientSize.Height;

            for (int i = first; i <= last; i++)
            {
                var cell = new Rectangle(i * CellWidth - offset, 0, CellWidth, height);
                if (i == current)
                {
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, cell);
                }

                Image image = ImageUtils.GetMediaImage(list[i]);
                if (image == null)
                    continue;
                // Fitted into the cell, keeping the picture's proportions.
                int box = Math.Max(1, Math.Min(CellWidth, height) - 2 * CellPadding);
                float scale = Math.Min((float)box / image.Width, (float)box / image.Height);
                int w = Math.Max(1, (int)(image.Width * scale));
                int h = Math.Max(1, (int)(image.Height * scale));
                e.Graphics.DrawImage(image, cell.X + (CellWidth - w) / 2, (height - h) / 2, w, h);
            }
        }

        private void strip_MouseClick(object sender, MouseEventArgs e)
        {
            // Turns the click into a row position. x = 50 at offset 100 gives 150 / 72 = cell 2.
            // Clicks past the last thumbnail are ignored.
            int index = (e.X + this.scrollBar.Value) / CellWidth;
            if (index < (this.List?.Count ?? 0))
                this.Choose(index);
        }

        private void strip_MouseWheel(object sender, MouseEventArgs e)
        {
            // One cell per wheel event in the direction of the delta: a positive delta moves left.
            // The value is held to the same last-page limit as in UpdateScrollBar.
            int value = this.scrollBar.Value - Math.Sign(e.Delta) * CellWidth;
            this.scrollBar.Value = Math.Max(0, Math.Min(value, Math.Max(0, this.scrollBar.Maximum - this.scrollBar.LargeChange + 1)));
        }

        /// <summary>
        /// A panel that paints without flicker and repaints fully when resized.
        /// </summary>
        private class StripPanel : Panel
        {
            public StripPanel()
            {
                this.DoubleBuffered = true;
                this.ResizeRedraw = true;
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Disposing the view also disposes its presenter.
            if (disposing)
                this._presenter?.Dispose();
            base.Dispose(disposing);
        }
    }
}
