namespace FTM.UI.MediaModule
{
    /// <summary>
    /// Event broker topics, for use in attributes; the values are the topics other files name as text.
    /// </summary>
    public static class EventTopicNames
    {
        public const string MediaSelected = "MediaSelected";
        public const string MediaCategorySelected = "MediaCategorySelected";
        public const string MediaCollectionLoad = "MediaCollectionLoad";
        public const string MediaAdded = "MediaAdded";
        public const string MediaDeleted = "MediaDeleted";
        public const string MediaChanged = "MediaChanged";
        public const string ProgramSettingsChanged = "ProgramSettingsChanged";
    }
}
