using System.Configuration;

namespace de.brasavik.qualanor.aldaria.mobile.service.Properties
{
    /// <summary>
    /// Application settings from the applicationSettings section of Web.config.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Seconds every table request waits first; zero or less turns the wait off.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("0")]
        public int ApiTestDelaySeconds => (int)this["ApiTestDelaySeconds"];
    }
}
