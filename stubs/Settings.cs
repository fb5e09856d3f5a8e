// Stand-in for the host program, which is not part of this project: its stored settings and the
// display settings of the views.
using Seldevel.Model;
using Seldevel.Settings.Server;

namespace Seldevel.Settings
{
    public class SettingStorage
    {
        readonly ServerSettings serverSettings;

        public SettingStorage(WebServerSettings webServerSettings)
        {
            serverSettings = new ServerSettings(webServerSettings);
        }

        public ServerSettings GetServerSettings()
        {
            return serverSettings;
        }
    }

    public class ServerSettings
    {
        public ServerSettings(WebServerSettings webServerSettings)
        {
            WebServerSettings = webServerSettings;
        }

        public WebServerSettings WebServerSettings { get; }
    }

    /// <summary>
    /// How a view draws its trace: the configuration it was made from, none for the defaults.
    /// </summary>
    public class DisplaySettings
    {
        public DisplaySettings(TraceConfiguration configuration)
        {
            Configuration = configuration;
        }

        public TraceConfiguration Configuration { get; }

        public static DisplaySettings GetDefaults()
        {
            return new DisplaySettings(null);
        }
    }

    public class GeneralSettings
    {
        public static GeneralSettings GetDefaults()
        {
            return new GeneralSettings();
        }
    }

    public interface ISettingsChangedEventArgs
    {
    }

    class SettingsChangedEventArgs : ISettingsChangedEventArgs
    {
    }
}

namespace Seldevel.Settings.Server
{
    public class WebServerSettings
    {
        public int Port { get; set; }
        public bool Authenticate { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
