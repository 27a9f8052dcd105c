using TaldaTor.Shared.Interfaces;

namespace FTM.UI.MediaModule
{
    /// <summary>
    /// The strip of the current list in the details workspace, to step from media to media.
    /// </summary>
    public interface IMediaDetailsMiniNav
    {
        void UpdateCollection();
        void SelectMedia(IMedia media);
        void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info);
    }
}
