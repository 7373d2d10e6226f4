// Replacement for the Sentry.Serilog sink, which no registry here serves: it hands on to the Sentry SDK.
using System;
using Sentry;
using Sentry.Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Sentry.Serilog
{
    public class SentrySerilogOptions : SentryOptions
    {
        public LogEventLevel MinimumBreadcrumbLevel { get; set; }
        public LogEventLevel MinimumEventLevel { get; set; }
    }
}

namespace Serilog
{
    public static class SentrySinkExtensions
    {
        /// <summary>
        /// Initialises the Sentry SDK with the configured options; the SDK closes when the logger is disposed.
        /// </summary>
        public static LoggerConfiguration Sentry(this LoggerSinkConfiguration loggerConfiguration,
            Action<SentrySerilogOptions> configureOptions)
        {
            var options = new SentrySerilogOptions();
            configureOptions(options);
            return loggerConfiguration.Sink(new SentrySink(options, SentrySdk.Init(options)));
        }

        private sealed class SentrySink : ILogEventSink, IDisposable
        {
            private readonly SentrySerilogOptions _options;
            private readonly IDisposable _sdk;

            public SentrySink(SentrySerilogOptions options, IDisposable sdk)
            {
                _options = options;
                _sdk = sdk;
            }

            /// <summary>
            /// Events at or above MinimumEventLevel go to Sentry as events, those at or above
            /// MinimumBreadcrumbLevel as breadcrumbs. The casts rely on the order of the three enums.
            /// </summary>
            public void Emit(LogEvent logEvent)
            {
                var level = (int)logEvent.Level;
                if (logEvent.Level >= _options.MinimumEventLevel)
                {
                    SentrySdk.CaptureEvent(new SentryEvent(logEvent.Exception)
                    {
                        Message = logEvent.RenderMessage(),
                        Level = (SentryLevel)Math.Max(0, level - 1)
                    });
                }
                else if (logEvent.Level >= _options.MinimumBreadcrumbLevel)
                {
                    SentrySdk.AddBreadcrumb(logEvent.RenderMessage(), level: (BreadcrumbLevel)Math.Max(-1, level - 2));
                }
            }

            public void Dispose()
            {
                _sdk.Dispose();
            }
        }
    }
}
