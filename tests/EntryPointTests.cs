/*
 * Checks the plug-in's entry point and its Serilog sink against the example host, by reading back
 * what ConsoleLog writes to the console. The constructor sends console output to a fresh
 * StringWriter, so HostLines holds only the lines written during one test. Each entry-point test
 * sets PluginContext.Operations before it creates EntryPoint, as the host would.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Example;
using Plugin;
using Plugin.Extensions;
using Resto.Front.Api;
using Sentry;
using Serilog;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The host context, Serilog's Log and the Sentry SDK are static, so these tests share one class
    /// and run one at a time. The host's side is set up as the example does it.
    /// </summary>
    public class EntryPointTests
    {
        private readonly StringWriter _hostLog = new StringWriter();

        public EntryPointTests()
        {
            Console.SetOut(_hostLog);
            PluginContext.Log = new ConsoleLog();
        }

        /// <summary>
        /// Splits on Environment.NewLine, the separator Console.WriteLine uses, and drops empty
        /// entries so a trailing newline adds no blank line.
        /// </summary>
        private string[] HostLines =>
            _hostLog.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

        [Fact]
        public void StartLogsRunThenWarningAndTagsSentryEventsWithStartupHost()
        {
            // The ids come from Guid.NewGuid, so the tag assertions below read them back through
            // this host's getters instead of using literals.
            var host = new HostOperations("Front1", "Hall", "Cafe", "D01", "Company");
            PluginContext.Operations = host;
            using (new EntryPoint())
            {
                Assert.Equal(new[]
                {
                    "INFO Main runs: \"iiko-sailplay\" \"dev\" \"10.12.24\"",
                    "WARN Start project:\"iiko-sailplay\", version:\"10.12.24\", env:\"dev\""
                }, HostLines);
                var events = new List<SentryEvent>();
                // Returning null from the processor drops each event before Sentry sends it, while
                // the list still records it.
                SentrySdk.ConfigureScope(scope => scope.AddEventProcessor(e =>
                {
                    events.Add(e);
                    return null;
                }));
                // Swapping the host before logging lets the assertions show that the tags keep the
                // first host's values and are not looked up again for each event.
                PluginContext.Operations = new HostOperations("Front2", "Bar", "Other", "D02", "Another");
                Log.Warning("After start");

                var tags = events.Single(e => e.Message.Message == "After start").Tags;
                Assert.Equal(host.GetHostTerminal().Id.ToString(), tags["TerminalId"]);
                Assert.Equal("Front1", tags["TerminalName"]);
                Assert.Equal(host.GetHostTerminalsGroup().Id.ToString(), tags["TerminalsGroupId"]);
                Assert.Equal("Hall", tags["TerminalsGroupName"]);
                Assert.Equal("Cafe", tags["RestaurantName"]);
                Assert.Equal("D01", tags["DepartmentCode"]);
                Assert.Equal("Company", tags["CompanyName"]);
                Assert.Equal(host.GetHostRestaurant().DepartmentId.ToString(), tags["DepartmentId"]);
            }
        }

        [Fact]
        public void StartWithNullHostLookupsStillLogsWarning()
        {
            // With no arguments, every lookup on this host answers null.
            PluginContext.Operations = new HostOperations();
            using (new EntryPoint())
            {
                Assert.Contains(HostLines, l => l.StartsWith("WARN Start project:"));
            }
        }

        [Fact]
        public void FailedStartDoesNotThrowAndLogsError()
        {
            // With no operations service, the test expects start to log an ERROR line carrying the
            // runtime's default NullReferenceException message rather than throw out of the
            // constructor.
            PluginContext.Operations = null;
            using (new EntryPoint())
            {
                Assert.Contains(HostLines, l => l.StartsWith("ERROR ") && l.Contains(new NullReferenceException().Message));
            }
        }

        [Fact]
        public void DisposeLogsStopThenPluginStoppedLast()
        {
            PluginContext.Operations = new HostOperations("Front1");
            new EntryPoint().Dispose();

            var info = HostLines.Where(l => l.StartsWith("INFO ")).ToList();
            // Only the last two INFO lines are compared, so the start-up lines before them do not
            // matter.
            Assert.Equal(new[] { "INFO Main stopped", "INFO Plugin stopped." }, info.Skip(info.Count - 2));
        }

        [Fact]
        public void IikoSinkMapsLevelsAndUsesFormatProvider()
        {
            // The German culture formats 1.5 as "1,5". The sink's lines are read only after the
            // using block disposes the logger.
            using (var logger = new LoggerConfiguration().MinimumLevel.Verbose()
                .WriteTo.IikoSink(CultureInfo.GetCultureInfo("de-DE")).CreateLogger())
            {
                logger.Error(new InvalidOperationException("boom"), "Failed {Value}", 1.5);
                logger.Error("Error {Value}", 2.5);
                logger.Information("Info");
                logger.Warning("Warning");
                logger.Debug("Debug");
                logger.Fatal("Fatal");
            }

            // Debug is expected as WARN and Fatal as ERROR, and the exception adds its type name
            // and message.
            Assert.Equal(new[]
            {
                "ERROR Failed 1,5 InvalidOperationException: boom", "ERROR Error 2,5", "INFO Info", "WARN Warning",
                "WARN Debug", "ERROR Fatal"
            }, HostLines);
        }
    }
}
