using Sentry;
using Sentry.Extensibility;

namespace SentryDotnetDiagnostics
{
    /// <summary>
    /// The program's event processor; it hands every event on unchanged.
    /// </summary>
    public class DiagnosticsEventProcessor : ISentryEventProcessor
    {
        public SentryEvent Process(SentryEvent @event)
        {
            return @event;
        }
    }
}
