namespace FTM.UI.MediaModule
{
    /// <summary>
    /// The list of people, facts and sources linked to the selected media.
    /// </summary>
    public interface IMediaDetailsPeoplePlaceView
    {
        void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info);
        void RefreshLinksList();
        void SelectListItem(int index);
        void Wait(bool wait);
    }
}
