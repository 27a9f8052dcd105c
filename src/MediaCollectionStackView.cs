using System.ComponentModel;
using System.Windows.Forms;

namespace FTM.UI.MediaModule
{
    /// <summary>
    /// The strip above the media list that switches between the group lists and the history
    /// list. The list view wires the two buttons itself: Items[0] is Groups, Items[1] is History.
    /// </summary>
    [ToolboxItem(false)]
    public class MediaCollectionStackView : ToolStrip
    {
        public MediaCollectionStackView()
        {
            this.GripStyle = ToolStripGripStyle.Hidden;
            this.RenderMode = ToolStripRenderMode.System;
            // The list view shows the button text without the mnemonic marker as the panel caption.
            this.Items.Add(new ToolStripButton("&Groups") { Name = "btnGroups", DisplayStyle = ToolStripItemDisplayStyle.Text });
            this.Items.Add(new ToolStripButton("&History") { Name = "btnHistory", DisplayStyle = ToolStripItemDisplayStyle.Text });
        }
    }
}
