namespace SentryDotnetDiagnostics
{
    /// <summary>
    /// Breadcrumb types sent with SentryService.AddBreadcrumb; the name in lower case is the
    /// Sentry breadcrumb type.
    /// </summary>
    public enum BreadcrumbTypes
    {
        DEFAULT,
        ERROR,
    }
}
