using Seldevel.Model.Acl;
using Seldevel.Settings;
using Seldevel.Settings.Server;

namespace WebInterface
{
    /// <summary>
    /// Holds the current web server settings, which Update swaps out when they change at
    /// runtime.
    /// </summary>
    class VectorPluginContext
    {
        private WebServerSettings settings;
        public VectorPluginContext(WebServerSettings settings)
        {
            this.settings = settings;
        }

        public WebServerSettings Settings { get { return settings; } }
        public void Update(WebServerSettings settings) { this.settings = settings; }

    }
}
