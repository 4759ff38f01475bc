using Resto.Front.Api;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Plugin.Extension
{
    public static class IikoSinkExtensions
    {
        /// <summary>
        /// Writes log events to the host log too, so they are seen beside the host's own lines.
        /// </summary>
        public static LoggerConfiguration IikoSink(this LoggerSinkConfiguration sinkConfiguration)
        {
            return sinkConfiguration.Sink(new IikoSink());
        }
    }

    /// <summary>
    /// Nothing below Information comes here, as the logger keeps Serilog's default minimum level.
    /// </summary>
    sealed class IikoSink : ILogEventSink
    {
        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage();
            if (logEvent.Level >= LogEventLevel.Error)
            {
                PluginContext.Log.Error(message, logEvent.Exception);
            }
            else if (logEvent.Level == LogEventLevel.Warning)
            {
                PluginContext.Log.Warn(message);
            }
            else
            {
                PluginContext.Log.Info(message);
            }
        }
    }
}
