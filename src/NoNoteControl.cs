using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.UI.MediaModule
{
    /// <summary>
    /// Placeholder shown by the notes view when the media has no note.
    /// </summary>
    [ToolboxItem(false)]
    public class NoNoteControl : UserControl
    {
        public NoNoteControl()
        {
            var label = new Label
            {
                Text = "No note",
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = SystemColors.GrayText,
                BackColor = Color.Transparent
            };
            this.Controls.Add(label);
            // Same background as the note text it stands in for.
            this.BackColor = FTM.Shared.Settings.Default.ControlLightColor;
        }
    }
}
