/*
 * Fixed English texts for the views, each a get-only property that returns a literal. The entries
 * documented with {0} are meant for string.Format with one argument, which replaces the {0}. Most
 * of the others are used as they are.
 */
namespace FTM.Shared
{
    /// <summary>
    /// Texts shared by the program's views. Entries marked {0} are format strings.
    /// </summary>
    public static class GlobalStrings
    {
        #region Media lists and filters

        /// <summary>The filter value that means every category.</summary>
        public static string CategoryAll => "All Media";
        public static string Photos => "Photos";
        public static string Stories => "Stories";
        public static string MediaListUncategorized => "Uncategorized";
        public static string MediaListUnlinked => "Unlinked media";
        public static string ColorColumnHeader => "Color";
        /// <summary>
        /// Ends in "+", so a key name joined straight after it gives a shortcut label; "Ctrl+" and
        /// "P" give "Ctrl+P".
        /// </summary>
        public static string CtrlPlus => "Ctrl+";
        public static string ViewDetails => "View details";

        #endregion

        #region Buttons and menus

        public static string AddMedia => "Add media";
        public static string DeleteMedia => "Delete media";
        public static string Print => "Print";
        public static string Share => "Share";
        public static string Unlink => "Unlink";
        public static string GoTo => "Go to";
        /// <summary>{0} = the linked item.</summary>
        public static string UnlinkMediaFrom => "Unlink media from {0}";
        /// <summary>{0} = the source.</summary>
        public static string OpenCombined => "Open {0}";
        /// <summary>{0} = the linked item.</summary>
        public static string GoToDest => "Go to {0}";
        public static string EditPerson => "Edit person";
        public static string EditRelationship => "Edit relationship";
        public static string MediaNote => "Media note";

        #endregion

        #region Messages

        /// <summary>{0} = the file name.</summary>
        public static string FileNotFoundWarning => "File not found: {0}";
        /// <summary>
        /// This text and the title on the next line belong to the same message about opening a
        /// media file.
        /// </summary>
        public static string EditMediaFileErrorText => "The media file or its folder could not be opened.";
        public static string EditMediaFileErrorTitle => "Open media file";
        public static string MediaIsCurrentlyBeingDownloadedAsResultOfTreeSyncProcess => "Media is being downloaded by the tree sync. Try again when it has finished.";
        public static string MediaIsDownloading => "Media downloading";
        public static string OnlineConnectionRequired => "You must be signed in online to do this.";
        public static string DownloadAncestryCitationMedia => "Download citation media";
        public static string SyncDownloadVeldaniaCitationMediaNoSupported => "Downloading citation media is not available for this tree.";
        /// <summary>
        /// This text and NoNetworkAlertTitle form the message shown when no network is available.
        /// </summary>
        public static string NoNetworkAlertText => "No network connection is available. Check your connection and try again.";
        public static string NoNetworkAlertTitle => "No connection";
        /// <summary>
        /// WaitControl draws this text centred beneath its turning ring.
        /// </summary>
        public static string PleaseWait => "Please wait...";

        #endregion
    }
}
