// Stand-in for the GameAnalytics SDK's progression type: only the status the game sends.
namespace GameAnalyticsSDK
{
    public class GA_Progression
    {
        public enum GAProgressionStatus { GAProgressionStatusComplete }
    }
}
