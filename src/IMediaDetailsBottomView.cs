namespace FTM.UI.MediaModule
{
    /// <summary>
    /// The bottom pane of the details workspace: the links and notes tabs.
    /// </summary>
    public interface IMediaDetailsBottomView
    {
        ActiveBottomView ActiveBottomView { get; }
        void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info);
        void ReceiveFocus();
        void DisplayNotesView();
        void DisplayPeoplePlacesView();
        void UpdateNotesTabCount();
    }
}
