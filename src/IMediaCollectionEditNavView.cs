using TaldaTor.Shared.Interfaces;

namespace FTM.UI.MediaModule
{
    /// <summary>
    /// The right pane of the collection workspace: the selected media with its facts, links and
    /// notes tabs.
    /// </summary>
    public interface IMediaCollectionEditNavView
    {
        void UpdateMedia(IMedia media, bool refresh);
        void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info);
        void ReceiveFocus();
        void UpdateNavButtonLinksCounts(bool forceUpdate);
        void UpdateNavButtonNotesCounts();
        void ShowFactsView();
        void ShowLinksView();
        void ShowNotesView();
    }
}
