// Stands in for WPF, which does not run under Mono: the WinForms host of a WPF element and the
// WPF watermark panel. They show nothing; they only hold what the views give them.
namespace System.Windows.Forms.Integration
{
    /// <summary>
    /// Stand-in for the WPF element host: an empty control that keeps its child.
    /// </summary>
    public class ElementHost : Control
    {
        public object Child { get; set; }
    }
}

namespace FTM.Shared.Controls.WatermarkMediaPanel
{
    /// <summary>
    /// Stand-in for the WPF watermark/private panel: keeps its view model.
    /// </summary>
    public class WatermarkMediaPanel
    {
        public object DataContext { get; set; }
    }
}
