using Resto.Front.Api;

namespace Test
{
    /// <summary>
    /// The host service that the plugin's own work uses, taken once at start.
    /// </summary>
    public static class PluginContext
    {
        public static HostNotifications Notifications { get; private set; }

        public static void Initialize()
        {
            Notifications = Resto.Front.Api.PluginContext.Notifications;
        }
    }
}
