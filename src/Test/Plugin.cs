using System;
using System.Collections.Generic;

namespace Test
{
    /// <summary>
    /// The plugin's own work: it logs each order change that the host reports.
    /// </summary>
    public static class Plugin
    {
        public static void Run(Stack<IDisposable> subscriptions)
        {
            subscriptions.Push(PluginContext.Notifications.OrderChanged.Subscribe(change =>
                Serilog.Log.Information("Order {OrderNumber} {EventType}", change.Order.Number, change.EventType)));
        }

        public static void Stop()
        {
            Serilog.Log.Information("Plugin stops.");
        }
    }
}
