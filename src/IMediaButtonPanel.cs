namespace FTM.UI.MediaModule
{
    /// <summary>
    /// The button panel of the collection workspace (add, delete, print, share).
    /// </summary>
    public interface IMediaButtonPanel
    {
        void UpdateButtonState();
        void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info);
    }
}
