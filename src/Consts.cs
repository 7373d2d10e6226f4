/*
 * Holds compile-time constants: the license module id used by the plugin attribute, and the
 * project, release and source identifiers that tag Serilog events and Sentry reports.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;
        public const string SentryDsn = "https://public-key@sentry.example/0";
        public const string ElkUrl = "https://elk.example";
        public const string ReleaseVersion = "10.12.24";
        public const string ReleaseType = "dev";
        public const string ProjectName = "iiko-sailplay";
        public const string SourceName = "plugin";
        public const string PluginName = "Plugin.SailPlayPlugin";
    }
}
