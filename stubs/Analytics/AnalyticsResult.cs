// Stand-in for UnityEngine.Analytics.AnalyticsResult (Unity Analytics): the outcome of sending an event.
namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }
}
