/*
 * Declares enums for event recording results, logging verbosity, user gender, platform choice and
 * ad show outcomes, each placed under the namespace its users expect.
 */
namespace Analytics
{
    public enum EventRecordStatus
    {
        Failed,
        Recorded,
        UniqueCountExceeded,
        ParamsCountExceeded,
        LogCountExceeded,
        LoggingDelayed
    }

    public enum LogLevel
    {
        None,
        CriticalOnly,
        Debug,
        All
    }

    public enum UserGender
    {
        None,
        Male,
        Female
    }
}

namespace GameAnalyticsSDK
{
    public enum GAPlatform
    {
        None,
        iOS,
        Android
    }

    /// <summary>
    /// Unlike GAPlatform, this enum has no None member, so its default value is iOS.
    /// </summary>
    public enum GAPlatformSignUp
    {
        iOS,
        Android
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}
