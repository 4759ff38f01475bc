// Stand-in for the point-of-sale host: it loads the plugin as the host does, past the host's
// licence check, which it neither makes nor grants.
using System;
using System.Reactive.Subjects;
using Resto.Front.Api;

namespace FrontHost
{
    static class Program
    {
        /// <summary>
        /// Arguments: restaurant name, department code. Each input line is an updated order's number.
        /// </summary>
        static void Main(string[] args)
        {
            var orders = new Subject<OrderChange>();
            PluginContext.Log = new HostLog(Console.Out);
            PluginContext.Operations = new HostOperations(
                new Terminal(Guid.NewGuid(), Environment.MachineName),
                new Restaurant(args[0], args[1]));
            PluginContext.Notifications = new HostNotifications(orders);

            using (new Plugin.EntryPoint())
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    orders.OnNext(new OrderChange(new Order(int.Parse(line)), EventType.Updated));
                }
            }
        }
    }
}
