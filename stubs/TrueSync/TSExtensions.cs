// Stand-in for TrueSync's TSExtensions (TrueSync): conversions from Unity's Vector3 and Quaternion. In the global namespace, as callers without `using TrueSync;` use it.
using TrueSync;
using UnityEngine;

public static class TSExtensions
{
    public static TSVector ToTSVector(this Vector3 v)
    {
        return new TSVector(v.x, v.y, v.z);
    }

    public static TSQuaternion ToTSQuaternion(this Quaternion q)
    {
        return new TSQuaternion(q.x, q.y, q.z, q.w);
    }
}
