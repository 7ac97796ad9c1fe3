using Sentry;
using Sentry.Extensibility;
using System.Collections.Generic;

namespace SentryDotnetDiagnostics
{
    /// <summary>
    /// Tags every transaction with the program's state, as DiagnosticsEventProcessor does events.
    /// </summary>
    public class DiagnosticsTransactionProcessor : ISentryTransactionProcessor
    {
        public SentryTransaction Process(SentryTransaction transaction)
        {
            foreach (KeyValuePair<string, string> tag in DiagnosticsEventProcessor.Tags())
            {
                transaction.SetTag(tag.Key, tag.Value);
            }

            return transaction;
        }
    }
}
