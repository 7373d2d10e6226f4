/*
 * Starts and stops the plugin inside the host. The constructor sets up the Serilog logger, the
 * plugin context and the view session, then hands the shared subscriptions stack to Main.Run.
 * Dispose undoes this in reverse: it stops Main, disposes the subscriptions, shuts down the view
 * session and finally flushes the logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Awesome.Iiko.ViewSession;
using Plugin.Extensions;
using Plugin.SailPlay;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Data.Organization;
using Sentry.Serilog;
using Serilog;
using PluginContext = Resto.Front.Api.PluginContext;

namespace Plugin
{
    [PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
    public sealed class EntryPoint : Resto.Front.Api.IFrontPlugin
    {
        /// <summary>
        /// Main.Run fills this stack. Dispose pops it, so subscriptions are disposed in the reverse
        /// of the order they were pushed.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            subscriptions = new Stack<IDisposable>();

            // Any exception is written to the host log and swallowed, so the constructor never
            // throws. The steps after the failing one are skipped.
            try
            {
                // The logger is configured first so that the steps that follow can already log
                // through Serilog.
                InitializeComponents();

                ViewSession.Initialize();

                Main.Run(subscriptions, Consts.ProjectName, Consts.ReleaseType, Consts.ReleaseVersion);

                Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}",
                    Consts.ProjectName, Consts.ReleaseVersion, Consts.ReleaseType);
            }
            catch (Exception e)
            {
                // This writes to the host log directly, because the Serilog logger is not
                // configured if InitializeLogger itself failed.
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();
            SailPlay.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            // Each event is enriched with four release properties and then written to two sinks:
            // Sentry and the host log through IikoSink.
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo.Sentry(options =>
                {
                    options.Dsn = Consts.SentryDsn;
                    options.SendDefaultPii = true;
                    options.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                    options.MaxBreadcrumbs = 200;
                    options.Environment = Consts.ReleaseType;
                    options.Release = Consts.ReleaseVersion;
                    options.MinimumBreadcrumbLevel = Serilog.Events.LogEventLevel.Information;
                    // Information events are kept only as breadcrumbs. Warning and above become
                    // Sentry events, which is why the start message is logged at Warning.
                    options.MinimumEventLevel = Serilog.Events.LogEventLevel.Warning;
                    AddIikoTags(options);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        private static void AddIikoTags(SentrySerilogOptions options)
        {
            // Each host lookup may return null. The ?. operator then gives a null tag value
            // instead of throwing.
            ITerminal terminal = PluginContext.Operations.GetHostTerminal();
            options.DefaultTags.Add("TerminalId", terminal?.Id.ToString());
            options.DefaultTags.Add("TerminalName", terminal?.Name);

            var terminalGroup = PluginContext.Operations.GetHostTerminalsGroup();
            options.DefaultTags.Add("TerminalsGroupId", terminalGroup?.Id.ToString());
            options.DefaultTags.Add("TerminalsGroupName", terminalGroup?.Name);

            var restaurant = PluginContext.Operations.GetHostRestaurant();
            options.DefaultTags.Add("RestaurantName", restaurant?.Name);
            options.DefaultTags.Add("DepartmentCode", restaurant?.DepartmentCode);
            options.DefaultTags.Add("CompanyName", restaurant?.CompanyName);
            options.DefaultTags.Add("DepartmentId", restaurant?.DepartmentId.ToString());
        }

        public void Dispose()
        {
            // Each shutdown step has its own try block, so a failure in one step does not skip the
            // later ones.
            try
            {
                Main.Stop();
            }
            catch (InvalidComObjectException)
            {
                // iikoFront закрывается, выполняется Force ReleaseComObject, ничего не можем сделать
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // A Dispose call that fails is logged and the loop carries on, so every remaining
            // subscription still gets disposed.
            while (subscriptions.Any())
            {
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (InvalidComObjectException)
                {
                    // iikoFront закрывается, выполняется Force ReleaseComObject, ничего не можем сделать
                }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }

            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // This comes after all the other steps so that events they logged are flushed before
            // the plugin unloads.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
