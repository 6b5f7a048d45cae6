// Stand-in for TapsellPlusSDK.TapsellPlus (Tapsell Plus Unity SDK): every rewarded-video request gets an ad, and
// a shown ad is watched to the end (opened, rewarded, closed). Test hooks make the next ad not ready or skipped.
using System;
using System.Collections.Generic;

namespace TapsellPlusSDK
{
    public static class TapsellPlus
    {
        static readonly HashSet<string> s_Ready = new HashSet<string>();
        static bool s_NextNotReady;
        static bool s_NextSkipped;

        public static void initialize(string key)
        {
        }

        // On success the callback gets the response id to show the ad with.
        public static void requestRewardedVideo(string zoneId, Action<string> onSuccess, Action<TapsellError> onError)
        {
            if (s_NextNotReady)
            {
                s_NextNotReady = false;
                onError(new TapsellError { message = "No ad available" });
                return;
            }
            string responseId = Guid.NewGuid().ToString();
            s_Ready.Add(responseId);
            onSuccess(responseId);
        }

        // Each requested ad can be shown once; a skipped ad is closed without the reward.
        public static void showAd(string responseId, Action<string> onOpened, Action<string> onClosed, Action<string> onRewarded, Action<TapsellError> onError)
        {
            if (!s_Ready.Remove(responseId ?? ""))
            {
                onError(new TapsellError { message = "No ad was requested for this response id" });
                return;
            }
            bool skipped = s_NextSkipped;
            s_NextSkipped = false;
            onOpened(responseId);
            if (!skipped)
            {
                onRewarded(responseId);
            }
            onClosed(responseId);
        }

        // Test hook: the next rewarded-video request finds no ad.
        public static void TestNextAdNotReady()
        {
            s_NextNotReady = true;
        }

        // Test hook: the next ad shown is closed before its reward.
        public static void TestNextAdSkipped()
        {
            s_NextSkipped = true;
        }
    }
}
