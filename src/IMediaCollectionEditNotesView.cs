using TaldaTor.Shared.Interfaces;

namespace FTM.UI.MediaModule
{
    /// <summary>
    /// Shows the general note of one media.
    /// </summary>
    public interface IMediaCollectionEditNotesView
    {
        void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info);
        void DisplayNote(IMedia media);
    }
}
