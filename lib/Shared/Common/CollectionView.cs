using System;
using System.Drawing;
using System.Windows.Forms;
using FTM.Shared;

namespace FTM.UI.Common
{
    /// <summary>
    /// The layout of a collection workspace: a list on the left, the collection in the center
    /// with its button strip below, and the selected item's details on the right, with splitters
    /// between them. The workspace's controller places the views with SetViews. The "View
    /// details" button calls ViewDetails, which the derived view implements.
    /// </summary>
    public abstract class CollectionView : UserControl
    {
        #region Fields

        private readonly Panel leftPanel = new Panel { Dock = DockStyle.Left, Width = 220 };
        private readonly Panel rightPanel = new Panel { Dock = DockStyle.Right, Width = 300 };
        private readonly Panel centerPanel = new Panel { Dock = DockStyle.Fill };
        private readonly Panel buttonsPanel = new Panel { Dock = DockStyle.Bottom, Height = 48 };
        private readonly Button viewDetailsButton = new Button { Dock = DockStyle.Right, AutoSize = true, Text = GlobalStrings.ViewDetails };

        #endregion

        protected CollectionView()
        {
            this.SuspendLayout();
            var center = new Panel { Dock = DockStyle.Fill };
            center.Controls.Add(this.centerPanel);
            center.Controls.Add(this.buttonsPanel);
            this.buttonsPanel.Controls.Add(this.viewDetailsButton);
            this.viewDetailsButton.Click += (sender, e) => this.ViewDetails();
            // Docked controls are laid out from the last added to the first, so the outer panels
            // are added after their splitters and the filling center comes first.
            this.Controls.Add(center);
            this.Controls.Add(new Splitter { Dock = DockStyle.Right });
            this.Controls.Add(this.rightPanel);
            this.Controls.Add(new Splitter { Dock = DockStyle.Left });
            this.Controls.Add(this.leftPanel);
            this.Size = new Size(900, 600);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Places the views, each filling its area; null leaves an area as it is. The buttons
        /// area takes the height of the buttons view.
        /// </summary>
        public void SetViews(Control left, Control center, Control right, Control buttons)
        {
            Place(this.leftPanel, left);
            Place(this.centerPanel, center);
            Place(this.rightPanel, right);
            if (buttons != null)
            {
                this.buttonsPanel.Height = buttons.Height;
                Place(this.buttonsPanel, buttons);
            }
        }

        /// <summary>Shows the details of the selected item.</summary>
        protected virtual void ViewDetails()
        {
        }

        private static void Place(Panel area, Control view)
        {
            if (view == null)
            {
                return;
            }
            // The area's Tag holds the view placed before.
            area.Controls.Remove(area.Tag as Control);
            area.Tag = view;
            view.Dock = DockStyle.Fill;
            area.Controls.Add(view);
            // A filling control must be in front so it gets what the docked ones leave.
            view.BringToFront();
        }
    }
}
