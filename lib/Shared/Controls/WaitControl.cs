/*
 * Draws a busy sign: a ring in ControlDarkColor with a 90-degree arc in ControlDarkDarkColor, and
 * the "Please wait..." text centred below it. The timer's Tick turns the arc 30 degrees and
 * invalidates, so OnPaint redraws from the shared angle field. OnVisibleChanged starts and stops
 * the timer, and Dispose releases it. The colours are read from the settings at each paint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>
    /// A busy sign: a turning ring with "Please wait...", animated while the control is visible.
    /// </summary>
    public class WaitControl : UserControl
    {
        /// <summary>
        /// Ticks every 100 ms, so with 30-degree steps the arc makes a full turn in 12 ticks, or
        /// 1.2 seconds.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 100 };
        private int angle;

        public WaitControl()
        {
            this.SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            this.Size = new Size(120, 60);
            this.timer.Tick += (sender, e) =>
            {
                // The modulo keeps the angle within 0 to 330, so it never overflows however long
                // the control runs.
                this.angle = (this.angle + 30) % 360;
                this.Invalidate();
            };
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // The timer runs only while the sign can be seen.
            this.timer.Enabled = this.Visible;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The ring fills the height left above the text, capped at 32 and never under 8
            // pixels; at the default 120 x 60 with a 13-pixel font, 60 - 13 - 8 = 39 is capped to
            // 32.
            int ring = Math.Max(8, Math.Min(this.Height - this.Font.Height - 8, 32));
            var bounds = new Rectangle((this.Width - ring) / 2, 2, ring, ring);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (var track = new Pen(Settings.Default.ControlDarkColor, 4))
            using (var arc = new Pen(Settings.Default.ControlDarkDarkColor, 4))
            {
                e.Graphics.DrawEllipse(track, bounds);
                e.Graphics.DrawArc(arc, bounds, this.angle, 90);
            }
            // The text area starts 4 pixels below the ring and takes the rest of the height.
            var textBounds = new Rectangle(0, bounds.Bottom + 4, this.Width, this.Height - bounds.Bottom - 4);
            TextRenderer.DrawText(e.Graphics, GlobalStrings.PleaseWait, this.Font, textBounds, this.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.Top);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
