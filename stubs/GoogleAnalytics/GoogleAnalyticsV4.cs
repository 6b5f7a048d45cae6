// Stand-in for GoogleAnalyticsV4 (Google Analytics v4 plugin for Unity): records sessions and event hits, sends nothing.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    // The hits logged so far, in order.
    public readonly List<EventHitBuilder> events = new List<EventHitBuilder>();

    public int sessionsStarted { get; private set; }

    public void StartSession()
    {
        sessionsStarted++;
    }

    public void LogEvent(EventHitBuilder builder)
    {
        events.Add(builder);
    }
}
