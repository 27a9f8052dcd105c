using System.Windows.Forms;
using FTM.Shared;
using FTM.UI.Common.Services;

namespace FTM.UI.Common.Services
{
    /// <summary>
    /// Shows message boxes for the program; the host registers an implementation as a service.
    /// </summary>
    public interface IFTMMessageBoxService
    {
        DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
    }

    /// <summary>
    /// The plain IFTMMessageBoxService: a standard message box.
    /// </summary>
    public class MessageBoxService : IFTMMessageBoxService
    {
        public DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}

namespace FTM.UI.Common.CustomMessageBoxes
{
    /// <summary>
    /// The program's standard messages about the online service.
    /// </summary>
    public static class AncestryCustomMessageBoxHelper
    {
        /// <summary>Tells the user that there is no network connection. Without a registered service a plain message box is used.</summary>
        public static void ShowNoNetworkAlert(IFTMMessageBoxService messageBoxService)
        {
            (messageBoxService ?? new MessageBoxService()).Show(GlobalStrings.NoNetworkAlertText, GlobalStrings.NoNetworkAlertTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
