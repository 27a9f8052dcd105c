using FTM.Shared;

namespace FTM.UI.MediaModule
{
    /// <summary>
    /// The center pane of the collection workspace: the thumbnails of the current list.
    /// </summary>
    public interface IMediaCollectionMediaView
    {
        void UpdateItemCount(int count);
        void UpdateSelectedItemCount(int count);
        void ChangeThumbsize(MediaSize size);
        void UpdateThumbsize();
        void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info);
        void SyncStateChanged();
    }
}
