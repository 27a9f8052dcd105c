namespace FTM.UI.MediaModule
{
    /// <summary>
    /// The left pane of the collection workspace: the filter lists (all media, categories, master
    /// sources, people, family, history).
    /// </summary>
    public interface IMediaCollectionListView
    {
        void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info);
        /// <summary>
        /// Shows the list of the filter type viewBy (a MediaListFilterType) and selects row selectedIdx.
        /// </summary>
        void ChangeCategory(int viewBy, int selectedIdx);
        void RepaintMediaList();
        void RefreshMediaList(int index, bool force);
        void ReceiveFocus();
        object[] GetListViewItems();
    }
}
