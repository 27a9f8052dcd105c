using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TaldaTor.Shared.Interfaces;

namespace FTM.Shared
{
    /// <summary>
    /// Event arguments that carry one value of any type.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T data)
        {
            this.Data = data;
        }

        /// <summary>The value sent with the event.</summary>
        public T Data { get; }
    }

    /// <summary>
    /// Event arguments for the media events: the media the event is about.
    /// </summary>
    public class MediaEventArgs : EventArgs
    {
        public MediaEventArgs(IList<IMedia> media)
        {
            this.Media = media;
        }

        public IList<IMedia> Media { get; }

        /// <summary>True when the list holds at least one entry.</summary>
        public bool HasMedia => this.Media != null && this.Media.Count > 0;

        /// <summary>A list with the one media, or an empty list for null.</summary>
        public static IList<IMedia> MediaToList(IMedia media)
        {
            return media == null ? new List<IMedia>() : new List<IMedia> { media };
        }
    }

    /// <summary>
    /// Event helpers.
    /// </summary>
    public static class EventExtensions
    {
        /// <summary>Raises the event; an event without subscribers is null, so nothing happens then.</summary>
        public static void Raise<T>(this EventHandler<T> handler, object sender, T args)
        {
            handler?.Invoke(sender, args);
        }
    }

    /// <summary>Thumbnail sizes of the media views; stored as an int in the settings.</summary>
    public enum MediaSize
    {
        Icon,
        Small,
        Medium,
        Large,
        ExtraLarge
    }

    /// <summary>What a global refresh has to reload.</summary>
    public enum RefreshType
    {
        All
    }

    /// <summary>Areas of the program, used as event ids of the instrumentation trace.</summary>
    public enum InstrumentationId
    {
        Media = 3
    }

    /// <summary>
    /// The program's trace sources.
    /// </summary>
    public static class TraceSources
    {
        /// <summary>The program's trace source; listeners come from the application's configuration.</summary>
        public static TraceSource Default { get; } = new TraceSource("FTM", SourceLevels.Information);
    }

    /// <summary>
    /// Records which user actions are used (the usage trace).
    /// </summary>
    public static class InstrumentationTracer
    {
        /// <summary>Writes one usage event; data, if any, is appended to the message.</summary>
        public static void TraceEvent(TraceEventType eventType, int id, string message, params object[] data)
        {
            if (data != null && data.Length > 0)
            {
                message += ": " + string.Join(", ", data);
            }
            TraceSources.Default.TraceEvent(eventType, id, message);
        }
    }

    /// <summary>
    /// State shared by the whole program.
    /// </summary>
    public static class GlobalVars
    {
        /// <summary>True while a media download of the tree sync runs.</summary>
        public static bool MediaTransferInProgress { get; set; }
    }

    /// <summary>
    /// File-type tests for media files.
    /// </summary>
    public static class ImageUtils
    {
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif", ".tiff" };

        /// <summary>True for an album-walk file (.tap).</summary>
        public static bool IsTap(string filename)
        {
            return HasExtension(filename, ".tap");
        }

        /// <summary>True for the image file types that can be shown and watermarked.</summary>
        public static bool IsImage(string filename)
        {
            return HasExtension(filename, ImageExtensions);
        }

        private static bool HasExtension(string filename, params string[] extensions)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return false;
            }
            string ext = Path.GetExtension(filename);
            return extensions.Any(e => string.Equals(e, ext, StringComparison.OrdinalIgnoreCase));
        }
    }
}

namespace FTM.Shared.Utils
{
    /// <summary>
    /// Text helpers for display.
    /// </summary>
    public static class StringUtils
    {
        // Longest text shown in a list cell before it is cut.
        private const int MaxDisplayLength = 100;

        /// <summary>Cuts a long text to MaxDisplayLength characters plus "..." and puts line breaks on one line.</summary>
        public static string TruncateDisplayString(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text ?? string.Empty;
            }
            text = text.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
            return text.Length > MaxDisplayLength ? text.Substring(0, MaxDisplayLength) + "..." : text;
        }
    }

    /// <summary>
    /// File helpers.
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// Opens a file or folder with the desktop's opener (the shell on Windows, xdg-open elsewhere).
        /// Failures are thrown to the caller.
        /// </summary>
        public static void Open(string path, bool waitForExit)
        {
            var info = Environment.OSVersion.Platform == PlatformID.Win32NT
                ? new ProcessStartInfo(path) { UseShellExecute = true }
                : new ProcessStartInfo("xdg-open", "\"" + path.Replace("\"", "\\\"") + "\"") { UseShellExecute = false };
            using (Process process = Process.Start(info))
            {
                if (waitForExit)
                {
                    process?.WaitForExit();
                }
            }
        }
    }
}
