using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.UI.Common
{
    /// <summary>
    /// The strip of large image buttons under a collection: add, delete, print and share from the
    /// left, colours at the right. The owner fills imageListButtonPanel and sets each button's
    /// ImageIndex, menu and handlers.
    /// </summary>
    public class ButtonPanel : UserControl
    {
        private const int ButtonSize = 40;
        private const int ButtonWidth = 56;
        private const int Gap = 4;

        private readonly IContainer components = new Container();

        public Button buttonAdd;
        public Button buttonDelete;
        public Button buttonPrint;
        public Button buttonShare;
        public Button buttonColors;
        public ImageList imageListButtonPanel;

        public ButtonPanel()
        {
            this.imageListButtonPanel = new ImageList(this.components) { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(32, 32) };
            this.SuspendLayout();
            this.buttonAdd = this.AddButton("buttonAdd", 0, "Add");
            this.buttonDelete = this.AddButton("buttonDelete", 1, "Delete");
            this.buttonPrint = this.AddButton("buttonPrint", 2, "Print");
            this.buttonShare = this.AddButton("buttonShare", 3, "Share");
            this.buttonColors = this.AddButton("buttonColors", 0, "Colors");
            this.Size = new Size(5 * (ButtonWidth + Gap) + Gap, ButtonSize + 2 * Gap);
            this.buttonColors.Left = this.Width - ButtonWidth - Gap;
            this.buttonColors.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.ResumeLayout(false);
        }

        private Button AddButton(string name, int position, string text)
        {
            // The artwork is blank (GlobalResources), so a flat, borderless button shows only its text.
            var button = new Button
            {
                Name = name,
                Text = text,
                Bounds = new Rectangle(Gap + position * (ButtonWidth + Gap), Gap, ButtonWidth, ButtonSize),
                FlatStyle = FlatStyle.Flat,
                ImageList = this.imageListButtonPanel,
                TabIndex = position
            };
            button.FlatAppearance.BorderSize = 0;
            this.Controls.Add(button);
            return button;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
