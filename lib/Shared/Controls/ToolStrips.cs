using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>
    /// A tool strip that takes the first click into an inactive window as a click, and can keep
    /// its buttons from lighting up under the mouse while the window is inactive.
    /// </summary>
    public class ToolStripEx : ToolStrip
    {
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_MOUSEACTIVATE = 0x0021;
        private const int MA_ACTIVATE = 1;
        private const int MA_ACTIVATEANDEAT = 2;

        /// <summary>The click that activates the window also clicks the button.</summary>
        public bool ClickThrough { get; set; }

        /// <summary>No hover highlight while the window is not the active one.</summary>
        public bool SuppressHighlighting { get; set; }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_MOUSEMOVE && this.SuppressHighlighting && Form.ActiveForm != this.FindForm())
            {
                return;
            }
            base.WndProc(ref m);
            if (m.Msg == WM_MOUSEACTIVATE && this.ClickThrough && m.Result == (System.IntPtr)MA_ACTIVATEANDEAT)
            {
                m.Result = (System.IntPtr)MA_ACTIVATE;
            }
        }
    }

    /// <summary>
    /// A tool strip button that shows a count beside its image, e.g. the number of notes.
    /// </summary>
    public class ToolStripButtonWithCount : ToolStripButton
    {
        private int count;

        public ToolStripButtonWithCount()
        {
            // The image moves left to leave room for the count.
            this.ImageAlign = ContentAlignment.MiddleLeft;
        }

        /// <summary>The number shown; 0 shows none.</summary>
        public int Count
        {
            get { return this.count; }
            set
            {
                if (this.count != value)
                {
                    this.count = value;
                    this.Owner?.PerformLayout();
                    this.Invalidate();
                }
            }
        }

        private string CountText => this.count > 0 ? this.count.ToString() : string.Empty;

        public override Size GetPreferredSize(Size constrainingSize)
        {
            Size size = base.GetPreferredSize(constrainingSize);
            if (this.count > 0)
            {
                size.Width += TextRenderer.MeasureText(this.CountText, this.Font).Width;
            }
            return size;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (this.count > 0)
            {
                int width = TextRenderer.MeasureText(this.CountText, this.Font).Width;
                var bounds = new Rectangle(this.Width - width - this.Padding.Right, 0, width, this.Height);
                TextRenderer.DrawText(e.Graphics, this.CountText, this.Font, bounds, this.ForeColor, TextFormatFlags.VerticalCenter);
            }
        }
    }

    /// <summary>
    /// Draws a navigation strip in the settings' colours: the checked button looks pressed, the
    /// button under the mouse is lit.
    /// </summary>
    public class NavStripRenderer : ToolStripRenderer
    {
        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            using (var brush = new SolidBrush(e.ToolStrip.BackColor))
            {
                e.Graphics.FillRectangle(brush, e.AffectedBounds);
            }
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            using (var pen = new Pen(Settings.Default.ControlDarkDarkColor))
            {
                Rectangle r = e.ToolStrip.ClientRectangle;
                e.Graphics.DrawLine(pen, r.Left, r.Bottom - 1, r.Right, r.Bottom - 1);
            }
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            var button = e.Item as ToolStripButton;
            bool pressed = button != null && (button.Checked || button.Pressed);
            if (!pressed && !e.Item.Selected)
            {
                return;
            }
            var r = new Rectangle(Point.Empty, e.Item.Size);
            using (var brush = new SolidBrush(pressed ? Settings.Default.ControlDarkColor : Settings.Default.ControlLightLightColor))
            using (var pen = new Pen(Settings.Default.ControlDarkDarkColor))
            {
                e.Graphics.FillRectangle(brush, r);
                e.Graphics.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
            }
        }
    }
}
