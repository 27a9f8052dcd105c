using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>
    /// The data of ThemedListView.DrawListSubItem: one cell to draw, with the colours the theme
    /// gives it.
    /// </summary>
    public class DrawThemedListViewSubItemEventArgs : EventArgs
    {
        public DrawThemedListViewSubItemEventArgs(DrawListViewSubItemEventArgs e, Color backColor, Color foreColor)
        {
            this.Graphics = e.Graphics;
            this.Bounds = e.Bounds;
            this.Item = e.Item;
            this.SubItem = e.SubItem;
            this.ColumnIndex = e.ColumnIndex;
            this.State = e.ItemState;
            this.BackColor = backColor;
            this.ForeColor = foreColor;
        }

        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
        public ListViewItem Item { get; }
        public ListViewItem.ListViewSubItem SubItem { get; }
        public int ColumnIndex { get; }
        public ListViewItemStates State { get; }
        public Color BackColor { get; }
        public Color ForeColor { get; }
    }

    /// <summary>
    /// An owner-drawn details list in the program's colours. Cells are drawn by the
    /// DrawListSubItem handler with DrawImage, FillRectangle and DrawText; without a handler the
    /// cell text is drawn.
    /// </summary>
    public class ThemedListView : ListView
    {
        public ThemedListView()
        {
            this.OwnerDraw = true;
            this.DoubleBuffered = true;
        }

        /// <summary>Selected rows take the settings' colours instead of the system highlight.</summary>
        public bool UseThemedColor { get; set; }

        private VirtualItemCollection items;

        /// <summary>
        /// Mono refuses Items.Clear on a virtual list, which .NET lets pass; the callers clear after
        /// setting VirtualListSize to 0.
        /// </summary>
        public new VirtualItemCollection Items => this.items ?? (this.items = new VirtualItemCollection(this));

        public class VirtualItemCollection : ListViewItemCollection
        {
            private readonly ListView owner;

            public VirtualItemCollection(ListView owner) : base(owner)
            {
                this.owner = owner;
            }

            public new void Clear()
            {
                if (!this.owner.VirtualMode)
                    base.Clear();
            }
        }

        /// <summary>Raised for every cell to be drawn.</summary>
        public event EventHandler<DrawThemedListViewSubItemEventArgs> DrawListSubItem;

        #region Drawing helpers

        /// <summary>Draws an image on the cell background; a selected row's image is lightened.</summary>
        public void DrawImage(Graphics g, Rectangle bounds, Color backColor, Image image, bool selected)
        {
            this.FillRectangle(g, bounds, backColor);
            if (image == null)
            {
                return;
            }
            if (selected)
            {
                ControlPaint.DrawImageDisabled(g, image, bounds.X, bounds.Y, backColor);
            }
            else
            {
                g.DrawImage(image, bounds);
            }
        }

        public void FillRectangle(Graphics g, Rectangle bounds, Color color)
        {
            using (var brush = new SolidBrush(color))
            {
                g.FillRectangle(brush, bounds);
            }
        }

        /// <summary>Draws one line of text, cut with "..." when it does not fit.</summary>
        public void DrawText(Graphics g, Rectangle bounds, Color foreColor, string text)
        {
            TextRenderer.DrawText(g, text, this.Font, bounds, foreColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
        }

        #endregion

        #region Owner drawing

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            // Details rows are drawn cell by cell in OnDrawSubItem.
            e.DrawDefault = this.View != View.Details;
            base.OnDrawItem(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            bool selected = e.Item.Selected;
            Color back = !selected ? this.BackColor : this.UseThemedColor ? Settings.Default.ControlDarkColor : SystemColors.Highlight;
            Color fore = !selected ? this.ForeColor : this.UseThemedColor ? Settings.Default.ControlLightLightColor : SystemColors.HighlightText;
            var args = new DrawThemedListViewSubItemEventArgs(e, back, fore);
            this.OnDrawThemedSubItem(args);
            base.OnDrawSubItem(e);
        }

        /// <summary>Draws one cell: the background, then the handler's drawing or else the cell text.</summary>
        protected virtual void OnDrawThemedSubItem(DrawThemedListViewSubItemEventArgs e)
        {
            // Handlers may skip columns; those cells still get the row's background.
            this.FillRectangle(e.Graphics, e.Bounds, e.BackColor);
            if (this.DrawListSubItem != null)
            {
                this.DrawListSubItem(this, e);
            }
            else
            {
                this.DrawText(e.Graphics, e.Bounds, e.ForeColor, e.SubItem?.Text);
            }
        }

        #endregion
    }

    /// <summary>
    /// A list cell that holds the colours of a person's colour coding.
    /// </summary>
    public class PersonColorSubItem : ListViewItem.ListViewSubItem
    {
        public PersonColorSubItem(int personId)
        {
            this.PersonId = personId;
        }

        public int PersonId { get; }

        /// <summary>The person's colours, drawn side by side; null or empty draws nothing.</summary>
        public List<Color> PersonColors { get; set; }
    }

    /// <summary>
    /// A ThemedListView of people with an optional last column that shows each person's colour
    /// coding (PersonColorSubItem cells). The first column holds the name.
    /// </summary>
    public class ColorCodingListView : ThemedListView
    {
        private const int ColorColumnWidth = 60;
        /// <summary>The column of the names.</summary>
        public int NameColumnIndex => 0;

        private ColumnHeader ColorColumn => this.Columns.Count > 1 ? this.Columns[this.Columns.Count - 1] : null;

        /// <summary>Shows the colour column with the given header.</summary>
        public void UpdateColorColumnHeader(string header)
        {
            ColumnHeader column = this.ColorColumn;
            if (column != null)
            {
                column.Text = header;
                column.Width = ColorColumnWidth;
            }
        }

        public void HideColorColumn()
        {
            ColumnHeader column = this.ColorColumn;
            if (column != null)
            {
                column.Width = 0;
            }
        }

        protected override void OnDrawThemedSubItem(DrawThemedListViewSubItemEventArgs e)
        {
            if (e.SubItem is PersonColorSubItem colors && e.ColumnIndex != this.NameColumnIndex)
            {
                this.FillRectangle(e.Graphics, e.Bounds, e.BackColor);
                if (colors.PersonColors == null)
                {
                    return;
                }
                // One square per colour, left to right, as many as fit.
                int size = Math.Max(1, e.Bounds.Height - 6);
                int x = e.Bounds.X + 3;
                foreach (Color color in colors.PersonColors)
                {
                    if (x + size > e.Bounds.Right)
                    {
                        break;
                    }
                    var square = new Rectangle(x, e.Bounds.Y + 3, size, size);
                    this.FillRectangle(e.Graphics, square, color);
                    e.Graphics.DrawRectangle(SystemPens.ControlDark, square);
                    x += size + 2;
                }
                return;
            }
            base.OnDrawThemedSubItem(e);
        }
    }
}
