using System;
using System.IO;
using System.Windows.Forms;
using FTM.Data;
using Microsoft.Practices.CompositeUI;
using TaldaTor.Shared.Interfaces;

namespace FTM.Media
{
    /// <summary>
    /// Finds the file of a media whose file is missing.
    /// </summary>
    public static class FindMediaHelper
    {
        /// <summary>
        /// Asks the user where the media's file is now; null when cancelled. The default shows an
        /// open-file dialog; a test can put its own answer here.
        /// </summary>
        public static Func<IMedia, string> LocateFile { get; set; } = AskForFile;

        /// <summary>
        /// True when the media's file exists, already or after the user located it; the new file
        /// name is then saved with the tree. False when cancelled, or when the tree is read-only.
        /// </summary>
        public static bool FindMedia(WorkItem workItem, IMedia media)
        {
            if (media == null || !media.IsValid)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(media.Filename) && File.Exists(media.Filename))
            {
                return true;
            }

            var data = workItem.Services.Get<IDataService>(true) as DataManager;
            if (data == null || data.IsReadOnly)
            {
                return false;
            }

            string file = LocateFile(media);
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return false;
            }

            data.SetFilename(media, file);
            return true;
        }

        private static string AskForFile(IMedia media)
        {
            string name = Path.GetFileName(media.Filename ?? string.Empty);
            string extension = Path.GetExtension(name);
            using (var dialog = new OpenFileDialog())
            {
                dialog.Title = string.Format(MediaStrings.LocateFileTitle, media);
                dialog.FileName = name;
                // The same kind of file is offered first.
                dialog.Filter = (extension.Length > 0 ? "*" + extension + "|*" + extension + "|" : string.Empty) + "All files|*.*";
                string folder = string.IsNullOrEmpty(media.Filename) ? null : Path.GetDirectoryName(media.Filename);
                if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                {
                    dialog.InitialDirectory = folder;
                }
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
        }
    }
}
