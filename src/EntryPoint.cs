/*
 * Starts the plugin and tears it down again. The constructor builds a global Serilog logger that
 * writes to Sentry and to the platform sink, then initializes the shared context and the view
 * session. It then starts the plugin's work, which pushes its subscriptions onto a shared stack,
 * and logs startup errors instead of throwing them. Dispose undoes this in reverse: it stops the
 * plugin, disposes the subscriptions, shuts down the view session and flushes the logger. Each
 * teardown step is guarded separately, so one failure does not skip the rest.
 */
using System;
using System.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using System.Collections.Generic;
using Plugin.Extension;
using Awesome.Iiko.ViewSession;

namespace Plugin
{
    /// <summary>
    /// EntryPoint в котором будем подписываться на события
    /// </summary>
    /// <remarks>
    /// На экземпляр класса складывается ссылка внутри платформы, при останове платформы мы должны
    /// отписаться от всех событий. Для этих целей подойдет Stack
    /// </remarks>
    [PluginLicenseModuleId(21016318)]
    public sealed class EntryPoint : IFrontPlugin, IDisposable
    {
        /// <summary>
        /// Filled by Test.Plugin.Run. Popping from it disposes the subscriptions in the reverse of
        /// the order they were added.
        /// </summary>
        readonly Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            // This is created before the try, so Dispose can still drain whatever was pushed if
            // startup throws partway.
            subscriptions = new Stack<IDisposable>();

            try
            {
                // The logger is built here, before the rest of startup, so Serilog calls in the
                // later steps have a configured target.
                InitializeComponents();

                ViewSession.Initialize();

                Test.Plugin.Run(subscriptions);
            
                // This is logged at Warning so it reaches Sentry, whose MinimumEventLevel is
                // Warning; an Information message would only become a breadcrumb.
                Serilog.Log.Warning(
                    "Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}",
                    "%plugin_project_name%",
                    "0.1.80.2",
                    "dev");
            }
            catch (Exception e)
            {
                // Startup errors go to the platform log, which still works if building the Serilog
                // logger is what threw.
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();
            Test.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            // This replaces the static global logger; Dispose later closes it with CloseAndFlush.
            Serilog.Log.Logger = new Serilog.LoggerConfiguration()
                #region Main config (leave as is)

                .Enrich.WithProperty("ProjectName", "%plugin_project_name%", false)
                .Enrich.WithProperty("SourceName", "plugin", false)
                .Enrich.WithProperty("ReleaseVersion", "0.1.80.2", false)
                .Enrich.WithProperty("ReleaseType", "dev", false)
                .WriteTo.Sentry(item =>
                {
                    item.Dsn = "https://public_key@sentry.example/41";
                    item.SendDefaultPii = true;
                    item.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                    item.MaxBreadcrumbs = 300;
                    item.Environment = "dev";
                    item.Release = "0.1.80.2";
                    // Events at Information and above are kept as breadcrumbs, up to 300 of them,
                    // and attached to the next event that is sent.
                    item.MinimumBreadcrumbLevel = Serilog.Events.LogEventLevel.Information;
                    item.MinimumEventLevel = Serilog.Events.LogEventLevel.Warning;
                    item.DefaultTags.Add("ProjectName", "%plugin_project_name%");
                    item.DefaultTags.Add("SourceName", "plugin");
                    item.DefaultTags.Add("ReleaseVersion", "0.1.80.2");
                    item.DefaultTags.Add("ReleaseType", "dev");
                
                    AddIikoTags(item);
                })
                .WriteTo.IikoSink()

                #endregion
                .CreateLogger();
        }

        private static void AddIikoTags(Sentry.Serilog.SentrySerilogOptions item)
        {
            // Terminal and restaurant values are read once, when the logger is built, so the tags
            // stay fixed afterwards. If the host query throws, logger creation fails and the
            // constructor's catch handles it.
            var terminal = PluginContext.Operations.GetHostTerminal();
            item.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            item.DefaultTags.Add("TerminalName", terminal.Name);
            var restaurant = PluginContext.Operations.GetHostRestaurant();
            item.DefaultTags.Add("RestaurantName", restaurant.Name);
            item.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }


        /// <summary>
        /// Метод Dispose очищает ресурсы, если они есть или отписывается от событий
        /// </summary>
        public void Dispose()
        {
            // Отпишемся от событий
            try
            {
                // The plugin is stopped before its subscriptions are disposed.
                // InvalidComObjectException is dropped silently here, while other exceptions are
                // logged.
                Test.Plugin.Stop();
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException)
            {
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
            // и очистим Stack
            while (subscriptions.Any())
            {
                try
                {
                    // Pop removes the item before Dispose runs, so a subscription that throws is
                    // not retried and the loop still ends.
                    subscriptions.Pop().Dispose();
                }
                catch (System.Runtime.InteropServices.InvalidComObjectException)
                {
                }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }

            try
            {
                // The view session is shut down after the subscriptions, the reverse of its
                // Initialize before Run.
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
            
            // This flushes pending Sentry events and resets the global logger, so the final
            // message goes to the platform log instead.
            Serilog.Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
