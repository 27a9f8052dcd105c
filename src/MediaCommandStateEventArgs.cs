using System;

namespace FTM.UI.MediaModule
{
    /// <summary>
    /// What the media commands can act on, published with "MediaCommandStateChanged".
    /// </summary>
    public class MediaCommandStateEventArgs : EventArgs
    {
        public bool IsReadOnly { get; set; }
        public bool HasMedia { get; set; }
        public bool HasSelected { get; set; }
        public bool HasMultipleSelected { get; set; }
        public bool HasMissingMedia { get; set; }
        public bool HasImages { get; set; }
    }
}
