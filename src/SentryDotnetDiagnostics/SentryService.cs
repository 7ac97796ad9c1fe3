using Sentry;
using System;
using System.Collections.Generic;

namespace SentryDotnetDiagnostics
{
    /// <summary>
    /// The program's one door to Sentry. Before Init, or when Init was told not to enable it, every
    /// call does nothing; events that cannot be sent are dropped by the SDK.
    /// </summary>
    public class SentryService
    {
        public static SentryService Instance { get; } = new SentryService();

        private SentryService()
        {

        }

        public void Init(Action<SentryOptions> configure, bool isEnabled)
        {
            if (!isEnabled)
            {
                return;
            }

            SentrySdk.Init(configure);
        }

        public void Capture(Exception exception, Dictionary<string, string> extras = null)
        {
            SentrySdk.CaptureException(exception, scope =>
            {
                if (extras != null)
                {
                    foreach (KeyValuePair<string, string> extra in extras)
                    {
                        scope.SetExtra(extra.Key, extra.Value);
                    }
                }
            });
        }

        public void AddBreadcrumb(string message, string category = null, BreadcrumbTypes type = BreadcrumbTypes.DEFAULT,
            BreadcrumbLevel level = BreadcrumbLevel.Info, Dictionary<string, string> data = null)
        {
            SentrySdk.AddBreadcrumb(message, category, type.ToString().ToLower(), data, level);
        }

        /// <summary>
        /// A click of the user on a control, as a "user" breadcrumb in category "ui.click".
        /// </summary>
        public void AddClickBreadcrumb(string message)
        {
            SentrySdk.AddBreadcrumb(message, "ui.click", "user");
        }

        public void SetUserContext(string id, string email, string name)
        {
            SentrySdk.ConfigureScope(scope =>
            {
                scope.User = new SentryUser { Id = id, Email = email, Username = name };
            });
        }

        public ITransactionTracer StartTransaction(string name, string operation)
        {
            return SentrySdk.StartTransaction(name, operation ?? name);
        }
    }
}
