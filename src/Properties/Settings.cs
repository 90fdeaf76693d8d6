using System.Configuration;

namespace EvbeRo.Properties
{
    /// <summary>
    /// The program's user settings (user.config): the language its texts are shown in.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string StartupOptions
        {
            get { return (string)this["StartupOptions"]; }
            set { this["StartupOptions"] = value; }
        }
    }
}
