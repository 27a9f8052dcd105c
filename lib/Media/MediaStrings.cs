namespace FTM.Media
{
    /// <summary>
    /// Texts of the media library's commands and dialogs. Entries marked {0} are format strings.
    /// </summary>
    internal static class MediaStrings
    {
        public static string AddMediaTitle => "Add media";
        public static string MediaFileFilter => "Media files|*.jpg;*.jpeg;*.png;*.gif;*.bmp;*.tif;*.tiff;*.txt;*.rtf;*.doc;*.docx;*.odt;*.pdf;*.tap|All files|*.*";
        /// <summary>{0} = the number of media.</summary>
        public static string DeleteMediaConfirm => "Delete {0} media from the tree? The files stay on disk.";
        public static string RenameFileTitle => "Rename file";
        /// <summary>{0} = the file name.</summary>
        public static string RenameFileExists => "A file named {0} already exists.";
        public static string RenameFileInvalid => "The name is not a valid file name.";
        /// <summary>{0} = the error message.</summary>
        public static string FileError => "The file could not be changed: {0}";
        /// <summary>{0} = the error message.</summary>
        public static string FileOpenError => "The file could not be opened: {0}";
        public static string CategoriesTitle => "Categories";
        public static string FindMediaTitle => "Find media";
        /// <summary>{0} = the media.</summary>
        public static string LocateFileTitle => "Locate the file of {0}";
        public static string LinkToPersonTitle => "Link media to a person or place";
        public static string LinkToPlaceTitle => "Link media to a place";
        /// <summary>{0} = fact type, {1} = person or couple, {2} = date.</summary>
        public static string PlaceEntry => "{0} of {1} {2}";
        public static string FindSourceTitle => "Link media to a source";
        public static string FixMediaTitle => "Citation media";
        public static string FixMediaNotConnected => "Downloading the media of these citations needs the online service, which is not connected.";
        public static string ColumnCitation => "Citation";
        public static string ColumnMedia => "Media";
        public static string ColumnMissing => "Missing files";
        public static string OpenInBrowser => "Open in browser";
        public static string Close => "Close";
    }
}
