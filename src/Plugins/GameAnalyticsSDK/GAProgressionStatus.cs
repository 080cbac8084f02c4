/*
 * Progression event statuses Start, Complete and Fail, with Undefined as the zero value.
 */
namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }
}
