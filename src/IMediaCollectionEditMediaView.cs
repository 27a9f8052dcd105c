namespace FTM.UI.MediaModule
{
    /// <summary>
    /// The facts editor of the selected media in the collection workspace.
    /// </summary>
    public interface IMediaCollectionEditMediaView
    {
        void UpdateView();
        void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info);
    }
}
