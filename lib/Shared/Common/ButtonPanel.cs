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
            this.buttonAdd = this.AddButton("buttonAdd", 0);
            this.buttonDelete = this.AddButton("buttonDelete", 1);
            this.buttonPrint = this.AddButton("buttonPrint", 2);
            this.buttonShare = this.AddButton("buttonShare", 3);
            this.buttonColors = this.AddButton("buttonColors", 0);
            this.Size = new Size(5 * (ButtonSize + Gap) + Gap, ButtonSize + 2 * Gap);
            this.buttonColors.Left = this.Width - ButtonSize - Gap;
            this.buttonColors.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.ResumeLayout(false);
        }

        private Button AddButton(string name, int position)
        {
            var button = new Button
            {
                Name = name,
                Bounds = new Rectangle(Gap + position * (ButtonSize + Gap), Gap, ButtonSize, ButtonSize),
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
