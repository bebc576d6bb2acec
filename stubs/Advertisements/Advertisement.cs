// Stand-in for the Unity Ads plug-in (UnityEngine.Advertisements): no ad is shown. Once initialized, the rewarded
// video placement reports Finished to its callback; any other show reports Failed.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        const string RewardedPlacement = "rewardedVideo";
        static bool initialized;

        public static bool isSupported => true;

        public static void Initialize(string gameId, bool testMode)
        {
            initialized = true;
            Debug.Log("[Ads] Initialized " + gameId + (testMode ? " in test mode" : ""));
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = initialized && placementId == RewardedPlacement ? ShowResult.Finished : ShowResult.Failed;
            Debug.Log("[Ads] Video " + placementId + ": " + result);
            showOptions?.resultCallback?.Invoke(result);
        }
    }
}
