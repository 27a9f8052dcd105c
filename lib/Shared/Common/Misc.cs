using System.Drawing;
using System.Windows.Forms;
using FTM.Shared;

namespace FTM.UI.Common
{
    /// <summary>
    /// A child view that sizes itself to the container it is shown in.
    /// </summary>
    public interface IEditView
    {
        void SetContainerSize(int width, int height);
    }

    /// <summary>
    /// Tool strip colours of the bottom and side views, taken from the settings.
    /// </summary>
    public class BottomViewProfessionalColorTable : ProfessionalColorTable
    {
        public override Color ToolStripGradientBegin => Settings.Default.ControlLightColor;
        public override Color ToolStripGradientMiddle => Settings.Default.ControlLightColor;
        public override Color ToolStripGradientEnd => Settings.Default.ControlLightColor;
        public override Color ToolStripBorder => Settings.Default.ControlDarkColor;
        public override Color ButtonSelectedHighlight => Settings.Default.ControlLightLightColor;
        public override Color ButtonSelectedGradientBegin => Settings.Default.ControlLightLightColor;
        public override Color ButtonSelectedGradientMiddle => Settings.Default.ControlLightLightColor;
        public override Color ButtonSelectedGradientEnd => Settings.Default.ControlLightLightColor;
        public override Color ButtonSelectedBorder => Settings.Default.ControlDarkColor;
        public override Color ButtonPressedGradientBegin => Settings.Default.ControlDarkColor;
        public override Color ButtonPressedGradientMiddle => Settings.Default.ControlDarkColor;
        public override Color ButtonPressedGradientEnd => Settings.Default.ControlDarkColor;
        public override Color ButtonCheckedGradientBegin => Settings.Default.ControlDarkColor;
        public override Color ButtonCheckedGradientMiddle => Settings.Default.ControlDarkColor;
        public override Color ButtonCheckedGradientEnd => Settings.Default.ControlDarkColor;
    }
}

namespace FTM.UI
{
    /// <summary>
    /// Names of commands shared between modules.
    /// </summary>
    public static class CommandNames
    {
        /// <summary>Opens the find-media dialog; the choice is written to State["SelectedMedia"].</summary>
        public const string MediaFindMedia = "MediaFindMedia";
    }
}
