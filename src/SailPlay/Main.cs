using System;
using System.Collections.Generic;

namespace Plugin.SailPlay
{
    public static class Main
    {
        /// <summary>
        /// What the part subscribes to goes onto subscriptions, so that EntryPoint.Dispose releases it.
        /// </summary>
        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType,
            string releaseVersion)
        {
            PluginContext.Log.Information("Main runs: {ProjectName} {ReleaseType} {ReleaseVersion}",
                projectName, releaseType, releaseVersion);
        }

        public static void Stop()
        {
            PluginContext.Log.Information("Main stopped");
        }
    }
}
