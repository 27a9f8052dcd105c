namespace FTM.UI.Common.ProgramSettingsInfoChanged
{
    /// <summary>
    /// Which program settings changed; sent with the "ProgramSettingsChanged" event. Views test
    /// different colour flags, so a colour change sets all of fScreenColors, UserColors,
    /// ColorScheme, SysColors, Colors, DisplayOptions and DisplayPreferences.
    /// </summary>
    [System.Flags]
    public enum SettingsChanged
    {
        None = 0,
        NoChanges = 0,
        fScreenColors = 1 << 0,
        UserColors = 1 << 1,
        ColorScheme = 1 << 2,
        SysColors = 1 << 3,
        Colors = 1 << 4,
        DisplayOptions = 1 << 5,
        DisplayPreferences = 1 << 6,
        MediaShowPrivate = 1 << 7,
        Language = 1 << 8
    }
}
