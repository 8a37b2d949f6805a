using System.Configuration;

namespace GALDANIA.Properties
{
    /// <summary>
    /// User settings, kept by .NET in the user's user.config; CloseALL saves them.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings _default = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return _default; }
        }

        /// <summary>
        /// "Chinese", "English" or "Japan".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Chinese")]
        public string language
        {
            get { return (string)this["language"]; }
            set { this["language"] = value; }
        }
    }
}
