using System.Configuration;

/// <summary>
/// The program's settings, read once from the settings file beside the program (App.config).
/// </summary>
internal sealed class AppConfig
{
    private static readonly AppConfig s_Config = new AppConfig();

    public ItemSettings m_Item = new ItemSettings();
    public LogSettings LogIni = new LogSettings();

    private AppConfig()
    {
        KeyValueConfigurationCollection settings = ConfigurationManager.OpenExeConfiguration(typeof(AppConfig).Assembly.Location).AppSettings.Settings;
        m_Item.EPOSDeviceXMLPort = settings["EPOSDeviceXMLPort"].Value;
        LogIni.LogDirectoryPath = settings["LogDirectoryPath"].Value;
    }

    public static AppConfig GetConfig()
    {
        return s_Config;
    }

    public sealed class ItemSettings
    {
        /// <summary>
        /// TCP port of the local SDK service, as text.
        /// </summary>
        public string EPOSDeviceXMLPort;
    }

    public sealed class LogSettings
    {
        /// <summary>
        /// Log folder; may hold LogFixed.LOG_INI_ENV_USERPROFILE.
        /// </summary>
        public string LogDirectoryPath;
    }
}
