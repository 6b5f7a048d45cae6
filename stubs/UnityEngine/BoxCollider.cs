// Stand-in for UnityEngine.BoxCollider (Unity engine): a box (center, size) in its transform's local space.
// Its world bounds use position, rotation and lossyScale; a rotated box becomes the axis-aligned box around it.
using System;

namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 scale = t.lossyScale;
                Quaternion rot = t.rotation;
                Vector3 c = t.position + rot * Vector3.Scale(center, scale);
                Vector3 ax = rot * new Vector3(size.x * scale.x, 0f, 0f);
                Vector3 ay = rot * new Vector3(0f, size.y * scale.y, 0f);
                Vector3 az = rot * new Vector3(0f, 0f, size.z * scale.z);
                var s = new Vector3(
                    Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                    Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                    Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(c, s);
            }
        }
    }
}
