namespace sybeTec_BotSvc.Properties
{
    /// <summary>Настройки приложения (App.config)</summary>
    public sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>Папка настроек бота</summary>
        [System.Configuration.ApplicationScopedSetting]
        [System.Configuration.DefaultSettingValue("")]
        public string BotParamsPath => (string)this[nameof(BotParamsPath)];
    }
}
