// Stand-in for the host's API, Resto.Front.Api: the members that the plugin calls, and the host's
// side of them that FrontHost and the tests share. It grants no licence.
using System;
using System.IO;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>
    /// The host's services, set by the host before it creates the plugin.
    /// </summary>
    public static class PluginContext
    {
        public static HostLog Log { get; set; }

        public static HostOperations Operations { get; set; }

        public static HostNotifications Notifications { get; set; }
    }

    public sealed class HostLog(TextWriter writer)
    {
        public void Info(string message) => writer.WriteLine($"Info {message}");

        public void Warn(string message) => writer.WriteLine($"Warn {message}");

        public void Error(string message, Exception exception) =>
            writer.WriteLine($"Error {message} {exception?.Message}");
    }

    public sealed class HostOperations(Terminal terminal, Restaurant restaurant)
    {
        public Terminal GetHostTerminal() => terminal;

        public Restaurant GetHostRestaurant() => restaurant;
    }

    public sealed record Terminal(Guid Id, string Name);

    public sealed record Restaurant(string Name, string DepartmentCode);

    public sealed record HostNotifications(IObservable<OrderChange> OrderChanged);

    public sealed record Order(int Number);

    public enum EventType
    {
        Created,
        Updated,
        Removed
    }

    public sealed record OrderChange(Order Order, EventType EventType);
}

namespace Resto.Front.Api.Attributes
{
    public sealed class PluginLicenseModuleIdAttribute(int moduleId) : Attribute
    {
        public int ModuleId => moduleId;
    }
}
