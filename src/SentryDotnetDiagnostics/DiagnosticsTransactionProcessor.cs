using Sentry;
using Sentry.Extensibility;

namespace SentryDotnetDiagnostics
{
    /// <summary>
    /// The program's transaction processor; it hands every transaction on unchanged.
    /// </summary>
    public class DiagnosticsTransactionProcessor : ISentryTransactionProcessor
    {
        public SentryTransaction Process(SentryTransaction transaction)
        {
            return transaction;
        }
    }
}
