// Stand-in for UnityEngine.Advertisements.Advertisement (Unity Ads): every placement has an ad ready, and a
// shown ad is watched to the end. Test hooks make the next ad not ready or skipped.
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        static readonly List<IUnityAdsListener> s_Listeners = new List<IUnityAdsListener>();
        static bool s_NextNotReady;
        static bool s_NextSkipped;

        public static void Initialize(string gameId, bool testMode)
        {
        }

        public static void AddListener(IUnityAdsListener listener)
        {
            if (!s_Listeners.Contains(listener))
            {
                s_Listeners.Add(listener);
            }
        }

        public static void RemoveListener(IUnityAdsListener listener)
        {
            s_Listeners.Remove(listener);
        }

        public static bool IsReady(string placementId)
        {
            return !s_NextNotReady;
        }

        // Start then finish go to the listeners; an ad that is not ready finishes as Failed at once.
        public static void Show(string placementId)
        {
            bool ready = !s_NextNotReady;
            ShowResult result = !ready ? ShowResult.Failed : s_NextSkipped ? ShowResult.Skipped : ShowResult.Finished;
            s_NextNotReady = false;
            s_NextSkipped = false;
            if (ready)
            {
                foreach (IUnityAdsListener listener in s_Listeners.ToArray())
                {
                    listener.OnUnityAdsDidStart(placementId);
                }
            }
            foreach (IUnityAdsListener listener in s_Listeners.ToArray())
            {
                listener.OnUnityAdsDidFinish(placementId, result);
            }
        }

        // Test hook: no ad is ready until the next Show (which then fails).
        public static void TestNextAdNotReady()
        {
            s_NextNotReady = true;
        }

        // Test hook: the next ad shown is skipped before its end.
        public static void TestNextAdSkipped()
        {
            s_NextSkipped = true;
        }
    }
}
