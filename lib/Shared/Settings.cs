using System.Configuration;
using System.Drawing;

namespace FTM.Shared
{
    /// <summary>
    /// The program's user settings: display colours and view choices, kept per user.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>The one settings instance of the program.</summary>
        public static Settings Default => defaultInstance;

        /// <summary>
        /// Mono writes a setting that still holds its default, or that was never read, as an empty
        /// value, which reads back as Color.Empty or not at all; such settings are given their
        /// default's text first.
        /// </summary>
        public override void Save()
        {
            foreach (SettingsPropertyValue value in this.PropertyValues)
            {
                if (value.UsingDefaultValue || string.IsNullOrEmpty(value.SerializedValue as string))
                {
                    value.SerializedValue = value.Property.DefaultValue;
                }
            }

            base.Save();
        }

        #region Colours

        [UserScopedSetting, DefaultSettingValue("230, 228, 208")]
        public Color BackgroundPanel
        {
            get { return (Color)this[nameof(BackgroundPanel)]; }
            set { this[nameof(BackgroundPanel)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("228, 234, 242")]
        public Color ControlColor
        {
            get { return (Color)this[nameof(ControlColor)]; }
            set { this[nameof(ControlColor)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("158, 178, 201")]
        public Color ControlDarkColor
        {
            get { return (Color)this[nameof(ControlDarkColor)]; }
            set { this[nameof(ControlDarkColor)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("96, 116, 160")]
        public Color ControlDarkDarkColor
        {
            get { return (Color)this[nameof(ControlDarkDarkColor)]; }
            set { this[nameof(ControlDarkDarkColor)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("242, 245, 249")]
        public Color ControlLightColor
        {
            get { return (Color)this[nameof(ControlLightColor)]; }
            set { this[nameof(ControlLightColor)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("255, 255, 255")]
        public Color ControlLightLightColor
        {
            get { return (Color)this[nameof(ControlLightLightColor)]; }
            set { this[nameof(ControlLightLightColor)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("32, 64, 96")]
        public Color ControlTextSoft
        {
            get { return (Color)this[nameof(ControlTextSoft)]; }
            set { this[nameof(ControlTextSoft)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("128, 128, 128")]
        public Color GrayTextColor
        {
            get { return (Color)this[nameof(GrayTextColor)]; }
            set { this[nameof(GrayTextColor)] = value; }
        }

        #endregion

        #region Display and view choices

        /// <summary>True when the user chose large fonts; list rows are then taller.</summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool LargeFonts
        {
            get { return (bool)this[nameof(LargeFonts)]; }
            set { this[nameof(LargeFonts)] = value; }
        }

        /// <summary>The workspace shown last (3 = media).</summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int LastUsedWS
        {
            get { return (int)this[nameof(LastUsedWS)]; }
            set { this[nameof(LastUsedWS)] = value; }
        }

        /// <summary>Thumbnail size of the media views, an (int)MediaSize.</summary>
        [UserScopedSetting, DefaultSettingValue("2")]
        public int MediaSizeInTabPanel
        {
            get { return (int)this[nameof(MediaSizeInTabPanel)]; }
            set { this[nameof(MediaSizeInTabPanel)] = value; }
        }

        /// <summary>True when the synced online tree lets citation media be downloaded.</summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SyncCanDownloadVeldaniaCitationMedia
        {
            get { return (bool)this[nameof(SyncCanDownloadVeldaniaCitationMedia)]; }
            set { this[nameof(SyncCanDownloadVeldaniaCitationMedia)] = value; }
        }

        #endregion
    }
}
