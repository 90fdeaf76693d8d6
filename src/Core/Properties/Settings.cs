/*
 * Exposes three application-scoped defaults through one shared instance, Default. Each getter
 * casts the stored value, so the defaults are true, true and 0 unless the application
 * configuration overrides them.
 */
using System.Configuration;

namespace Core.Properties
{
    /// <summary>
    /// Defaults for a new configuration (Configuracion's constructor).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("True")]
        public bool HabTeclado
        {
            get { return (bool)this["HabTeclado"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("True")]
        public bool HabMIDI
        {
            get { return (bool)this["HabMIDI"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("0")]
        public int NumeroControladores
        {
            get { return (int)this["NumeroControladores"]; }
        }
    }
}
