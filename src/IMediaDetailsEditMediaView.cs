namespace FTM.UI.MediaModule
{
    /// <summary>
    /// The facts editor of the media shown in the details workspace.
    /// </summary>
    public interface IMediaDetailsEditMediaView
    {
        void UpdateView();
        void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info);
        void ReceiveFocus();
    }
}
