using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using FTM.Shared;

namespace FTM.UI.Common
{
    /// <summary>
    /// A button drawn as a tab. The owner sets State: Pressed for the open tab, Normal for the
    /// others; Hot marks the tab under the mouse.
    /// </summary>
    public class TabButton : Button
    {
        private const int TextPadding = 12;
        private const int TabGap = 1;

        private PushButtonState state = PushButtonState.Normal;
        private bool hot;

        public TabButton()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public PushButtonState State
        {
            get { return this.state; }
            set { this.state = value; this.Invalidate(); }
        }

        /// <summary>The text drawn on the tab.</summary>
        protected virtual string TabText => this.Text;

        /// <summary>
        /// Fits this tab's width to its text, then lines the tabs up side by side in list order,
        /// so a tab that grows moves the ones after it.
        /// </summary>
        public void UpdateTabSize(IEnumerable<TabButton> tabs)
        {
            this.Width = TextRenderer.MeasureText(this.TabText, this.Font).Width + 2 * TextPadding;
            TabButton previous = null;
            foreach (TabButton tab in tabs)
            {
                if (previous != null)
                {
                    tab.Left = previous.Right + TabGap;
                }
                previous = tab;
            }
            this.Invalidate();
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            this.hot = true;
            this.Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            this.hot = false;
            this.Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle r = this.ClientRectangle;
            Color back = this.state == PushButtonState.Pressed ? Settings.Default.ControlLightColor
                : this.state == PushButtonState.Hot || this.hot ? Settings.Default.ControlLightLightColor
                : Settings.Default.ControlColor;
            using (var brush = new SolidBrush(this.Parent?.BackColor ?? this.BackColor))
            {
                e.Graphics.FillRectangle(brush, r);
            }
            using (var brush = new SolidBrush(back))
            using (var pen = new Pen(Settings.Default.ControlDarkColor))
            {
                // The open tab joins the content below it: no bottom line.
                var tab = new Rectangle(r.X, r.Y, r.Width - 1, r.Height - (this.state == PushButtonState.Pressed ? 0 : 1));
                e.Graphics.FillRectangle(brush, tab);
                e.Graphics.DrawLines(pen, new[] { new Point(tab.Left, tab.Bottom), new Point(tab.Left, tab.Top), new Point(tab.Right, tab.Top), new Point(tab.Right, tab.Bottom) });
                if (this.state != PushButtonState.Pressed)
                {
                    e.Graphics.DrawLine(pen, tab.Left, tab.Bottom, tab.Right, tab.Bottom);
                }
            }
            TextRenderer.DrawText(e.Graphics, this.TabText, this.Font, r, this.Enabled ? this.ForeColor : SystemColors.GrayText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
        }
    }

    /// <summary>
    /// A tab that shows a count after its text, e.g. "Notes (2)".
    /// </summary>
    public class TabButtonWithCount : TabButton
    {
        private int count;

        public int Count
        {
            get { return this.count; }
            set { this.count = value; this.Invalidate(); }
        }

        protected override string TabText => this.Text + " (" + this.count + ")";
    }
}
