using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>How a text box completes typed text from known values.</summary>
    public enum FastFillMode
    {
        /// <summary>No completion: the views that use these boxes offer no value list.</summary>
        None
    }

    /// <summary>
    /// A text box that shows a grey hint while it is empty, moves on with Enter and can undo the
    /// edit with Escape.
    /// </summary>
    public class HintTextBox : TextBox, ISupportInitialize
    {
        #region Fields

        private const int WM_PAINT = 0x000F;
        private const int WM_CONTEXTMENU = 0x007B;

        private string hintText = string.Empty;
        private Color hintColor = SystemColors.GrayText;
        private string textOnEnter;
        private bool initializing;
        private Color emptyForeColor = SystemColors.WindowText;

        #endregion

        public HintTextBox()
        {
        }

        public HintTextBox(IContainer container)
        {
            container?.Add(this);
        }

        #region Properties

        /// <summary>The text shown while the box is empty and has no focus.</summary>
        [Localizable(true)]
        public string HintText
        {
            get { return this.hintText; }
            set { this.hintText = value ?? string.Empty; this.Invalidate(); }
        }

        public Color HintColor
        {
            get { return this.hintColor; }
            set { this.hintColor = value; this.Invalidate(); }
        }

        /// <summary>
        /// The colour set here (the hint's grey in the views' designers) is the empty box's; the
        /// text the box holds is drawn in the window text colour.
        /// </summary>
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set { this.emptyForeColor = value; this.UpdateForeColor(); }
        }

        /// <summary>Completion of typed text.</summary>
        public FastFillMode FastFillMode { get; set; }

        /// <summary>Letters typed before a completion starts.</summary>
        public int FastFillLetterMinimum { get; set; }

        /// <summary>Enter moves the focus to the next control, which ends the edit.</summary>
        public bool LeaveOnEnter { get; set; }

        /// <summary>Whether the right-click menu is offered.</summary>
        public bool PopupEnabled { get; set; } = true;

        /// <summary>Pasted line breaks become spaces.</summary>
        public bool ReplaceNewLineWithSpaceOnPaste { get; set; }

        /// <summary>Escape restores the text the box had when it got the focus.</summary>
        public bool ResetTextOnEscape { get; set; }

        #endregion

        #region ISupportInitialize

        public void BeginInit()
        {
            this.initializing = true;
        }

        public void EndInit()
        {
            this.initializing = false;
            this.Invalidate();
        }

        #endregion

        #region Overrides

        protected override void OnEnter(System.EventArgs e)
        {
            this.textOnEnter = this.Text;
            base.OnEnter(e);
            this.Invalidate();
        }

        protected override void OnLeave(System.EventArgs e)
        {
            // Mono raises Leave on a focused box while it is disposed, after its view let go of
            // the presenter; the view's Leave handler must not run then.
            if (this.Disposing)
                return;
            base.OnLeave(e);
            this.Invalidate();
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            // The hint shows only in an empty box, so it appears or goes with the text.
            this.UpdateForeColor();
            this.Invalidate();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Enter && this.LeaveOnEnter && !this.Multiline)
            {
                this.Parent?.SelectNextControl(this, true, true, true, true);
                return true;
            }
            if (keyData == Keys.Escape && this.ResetTextOnEscape && this.textOnEnter != null)
            {
                this.Text = this.textOnEnter;
                this.SelectAll();
                return true;
            }
            if (this.ReplaceNewLineWithSpaceOnPaste && (keyData == (Keys.Control | Keys.V) || keyData == (Keys.Shift | Keys.Insert)))
            {
                if (Clipboard.ContainsText())
                {
                    this.Paste(Clipboard.GetText().Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' '));
                }
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_CONTEXTMENU && !this.PopupEnabled)
            {
                return;
            }
            base.WndProc(ref m);
            // The box draws itself natively, so the hint goes on top after it has painted.
            if (m.Msg == WM_PAINT && !this.initializing && this.TextLength == 0 && !this.Focused && this.hintText.Length > 0)
            {
                using (Graphics g = this.CreateGraphics())
                {
                    TextRenderer.DrawText(g, this.hintText, this.Font, this.ClientRectangle, this.hintColor, this.BackColor,
                        TextFormatFlags.Left | TextFormatFlags.Top | TextFormatFlags.TextBoxControl | TextFormatFlags.EndEllipsis);
                }
            }
        }

        #endregion

        private void UpdateForeColor()
        {
            base.ForeColor = this.TextLength > 0 ? SystemColors.WindowText : this.emptyForeColor;
        }
    }
}
