// Stand-in for TrueSync.TrueSyncManager (TrueSync): the length of a simulation step, Unity's fixed step.
using UnityEngine;

namespace TrueSync
{
    public static class TrueSyncManager
    {
        public static FP DeltaTime => Time.fixedDeltaTime;
    }
}
