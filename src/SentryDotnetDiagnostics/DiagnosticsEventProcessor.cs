using Agent;
using Sentry;
using Sentry.Extensibility;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SentryDotnetDiagnostics
{
    /// <summary>
    /// Tags every event with the program's state.
    /// </summary>
    public class DiagnosticsEventProcessor : ISentryEventProcessor
    {
        public SentryEvent Process(SentryEvent @event)
        {
            foreach (KeyValuePair<string, string> tag in Tags())
            {
                @event.SetTag(tag.Key, tag.Value);
            }

            return @event;
        }

        /// <summary>
        /// The state of the program that goes with each event and transaction.
        /// </summary>
        internal static Dictionary<string, string> Tags()
        {
            Settings settings = Settings.Instance;
            return new Dictionary<string, string>
            {
                { "app.version", Assembly.GetExecutingAssembly().GetName().Version.ToString() },
                { "app.runtime", Type.GetType("Mono.Runtime") != null ? "mono" : ".net" },
                { "app.language", settings.Language.ToString() },
                { "app.guest", settings.IsGuestLogOn.ToString() },
                { "app.pen-mode", settings.PenMode.ToString() },
                { "app.recorder", settings.IsR100Connected.ToString() },
                { "app.sync-state", settings.SyncState.ToString() },
            };
        }
    }
}
