// Stand-in for UnityEngine.Analytics.AnalyticsEvent (Unity Analytics): standard events; recorded, never sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class AnalyticsEvent
    {
        // The names of the events sent so far, in order.
        public static readonly List<string> Recorded = new List<string>();

        public static AnalyticsResult GameStart()
        {
            Recorded.Add("game_start");
            return AnalyticsResult.Ok;
        }
    }
}
