using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using TaldaTor.Shared.Interfaces;

namespace FTM.Shared.Controls.ImageProcessing
{
    /// <summary>
    /// Pictures of media files for the views: a thumbnail of an image file, or an icon for any
    /// other file and for a missing one. Both are cached until ClearIconCache.
    /// </summary>
    public static class ImageUtils
    {
        private const int ThumbnailSize = 256;
        private const int IconSize = 64;
        private const string MissingLabel = "?";

        private static readonly Dictionary<string, Image> Thumbnails = new Dictionary<string, Image>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Image> Icons = new Dictionary<string, Image>(StringComparer.OrdinalIgnoreCase);
        private static readonly object Sync = new object();

        /// <summary>The picture of the media's file; null for no media.</summary>
        public static Image GetMediaImage(IMedia media)
        {
            if (media == null)
            {
                return null;
            }
            string path = media.Filename;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return GetIcon(MissingLabel);
            }
            if (global::FTM.Shared.ImageUtils.IsImage(path))
            {
                lock (Sync)
                {
                    if (Thumbnails.TryGetValue(path, out Image cached))
                    {
                        return cached;
                    }
                }
                Image thumbnail = MakeThumbnail(path);
                if (thumbnail != null)
                {
                    lock (Sync)
                    {
                        Thumbnails[path] = thumbnail;
                    }
                    return thumbnail;
                }
            }
            return GetIcon(Path.GetExtension(path).TrimStart('.').ToUpperInvariant());
        }

        /// <summary>Makes the media's picture again from its file, e.g. after the file was edited.</summary>
        public static Image RefreshThumbnail(IMedia media)
        {
            if (media?.Filename != null)
            {
                lock (Sync)
                {
                    Thumbnails.Remove(media.Filename);
                }
            }
            return GetMediaImage(media);
        }

        /// <summary>Forgets every cached thumbnail and icon, e.g. after the thumbnail size changed.</summary>
        public static void ClearIconCache()
        {
            lock (Sync)
            {
                Thumbnails.Clear();
                Icons.Clear();
            }
        }

        #region Helpers

        // Null when the file is not a readable image.
        private static Image MakeThumbnail(string path)
        {
            try
            {
                // Read through a stream that is closed at once, so the file stays free for editing.
                using (var stream = File.OpenRead(path))
                using (Image source = Image.FromStream(stream))
                {
                    double scale = Math.Min(1.0, (double)ThumbnailSize / Math.Max(source.Width, source.Height));
                    var thumbnail = new Bitmap(Math.Max(1, (int)(source.Width * scale)), Math.Max(1, (int)(source.Height * scale)));
                    using (Graphics g = Graphics.FromImage(thumbnail))
                    {
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.DrawImage(source, 0, 0, thumbnail.Width, thumbnail.Height);
                    }
                    return thumbnail;
                }
            }
            catch (Exception x) when (x is ArgumentException || x is IOException || x is OutOfMemoryException || x is UnauthorizedAccessException)
            {
                return null;
            }
        }

        // A page with the file type (or "?" for a missing file) written on it.
        private static Image GetIcon(string label)
        {
            lock (Sync)
            {
                if (!Icons.TryGetValue(label, out Image icon))
                {
                    var bitmap = new Bitmap(IconSize, IconSize);
                    using (Graphics g = Graphics.FromImage(bitmap))
                    using (var font = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold))
                    using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                    {
                        var page = new Rectangle(12, 4, IconSize - 24, IconSize - 8);
                        g.FillRectangle(Brushes.White, page);
                        g.DrawRectangle(Pens.Gray, page);
                        g.DrawString(label, font, Brushes.DimGray, page, format);
                    }
                    icon = bitmap;
                    Icons[label] = icon;
                }
                return icon;
            }
        }

        #endregion
    }
}
