// Stand-in for the DalriVex.Center promo, ads and analytics SDK: no banner or promo is ever showing, no video is ready, and analytics events go to the log.
using System;
using UnityEngine;

namespace DalriVex.Center
{
    public static class SGPromo
    {
        public static bool IsShowingBanner { get { return false; } }
        public static bool IsPromoReady { get { return false; } }
        public static void ShowPromo(Action<bool> callback) { callback(false); }
    }

    public static class SGAds
    {
        public static bool IsVideoReady(bool rewarded) { return false; }
        public static void ShowVideo(bool rewarded, Action<bool> callback) { callback(false); }
    }

    public static class SGAnalytics
    {
        public static void NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus status, string progression)
        {
            Debug.Log("analytics: " + status + " " + progression);
        }
    }
}
