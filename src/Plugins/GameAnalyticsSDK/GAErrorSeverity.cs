/*
 * Error severity levels from Debug up to Critical, with Undefined as the zero value.
 */
namespace GameAnalyticsSDK
{
    public enum GAErrorSeverity
    {
        Undefined,
        Debug,
        Info,
        Warning,
        Error,
        Critical
    }
}
