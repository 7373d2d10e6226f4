using Serilog;

namespace Plugin.SailPlay
{
    public static class PluginContext
    {
        public static ILogger Log { get; private set; }

        /// <summary>
        /// Runs once the Serilog logger is built, so that the part logs to both sinks.
        /// </summary>
        public static void Initialize()
        {
            Log = Serilog.Log.ForContext(typeof(PluginContext));
        }
    }
}
