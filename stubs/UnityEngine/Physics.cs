// Stand-in for UnityEngine.Physics (Unity engine): ray, line and sphere queries over the enabled colliders
// of active objects, tested against each collider's world bounds. As in Unity, a ray does not hit a
// collider that its origin lies inside. The physics step after each FixedUpdate sends OnTriggerEnter(other)
// to both objects when two of those colliders, one of them on a body (a Rigidbody2D on it or a parent) and
// not both on the same one, start to overlap.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        // Pairs (by instance ids) whose boxes overlapped at the last step.
        private static HashSet<(int, int)> s_Touching = new HashSet<(int, int)>();

        private static IEnumerable<Collider> Live()
        {
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (c != null && c.enabled && c.gameObject.activeInHierarchy)
                {
                    yield return c;
                }
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Cast(ray, float.PositiveInfinity, out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            Vector3 d = end - start;
            return Cast(new Ray(start, d), d.magnitude, out hitInfo);
        }

        // Colliders whose bounds come within radius of position, nearest first.
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            var found = new List<KeyValuePair<float, Collider>>();
            foreach (var c in Live())
            {
                Bounds b = c.bounds;
                Vector3 lo = b.min;
                Vector3 hi = b.max;
                var nearest = new Vector3(
                    Math.Clamp(position.x, lo.x, hi.x),
                    Math.Clamp(position.y, lo.y, hi.y),
                    Math.Clamp(position.z, lo.z, hi.z));
                float dist = Vector3.Distance(nearest, position);
                if (dist <= radius)
                {
                    found.Add(new KeyValuePair<float, Collider>(dist, c));
                }
            }
            found.Sort((a, b) => a.Key.CompareTo(b.Key));
            return found.ConvertAll(p => p.Value).ToArray();
        }

        // The trigger part of Unity's physics step (the frame loop runs it after each FixedUpdate).
        internal static void Step()
        {
            var now = new HashSet<(int, int)>();
            if (Object.FindObjectsOfType<Rigidbody2D>().Length > 0)
            {
                var live = new List<Collider>(Live());
                for (int i = 0; i < live.Count; i++)
                {
                    for (int j = i + 1; j < live.Count; j++)
                    {
                        Collider a = live[i];
                        Collider b = live[j];
                        Rigidbody2D ra = a.GetComponentInParent<Rigidbody2D>();
                        Rigidbody2D rb = b.GetComponentInParent<Rigidbody2D>();
                        // Neither on a body (both null), or two parts of one body: no trigger.
                        if ((object)ra == rb || !Overlap(a.bounds, b.bounds))
                        {
                            continue;
                        }
                        int x = a.GetInstanceID();
                        int y = b.GetInstanceID();
                        var pair = x < y ? (x, y) : (y, x);
                        now.Add(pair);
                        if (!s_Touching.Contains(pair))
                        {
                            Lifecycle.SendMessage(a.gameObject, "OnTriggerEnter", b);
                            Lifecycle.SendMessage(b.gameObject, "OnTriggerEnter", a);
                        }
                    }
                }
            }
            s_Touching = now;
        }

        private static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 alo = a.min, ahi = a.max, blo = b.min, bhi = b.max;
            return alo.x <= bhi.x && blo.x <= ahi.x && alo.y <= bhi.y && blo.y <= ahi.y && alo.z <= bhi.z && blo.z <= ahi.z;
        }

        private static bool Cast(Ray ray, float maxDistance, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (var c in Live())
            {
                Bounds b = c.bounds;
                if (b.Contains(ray.origin))
                {
                    continue;
                }
                if (Slab(ray, b, out float t) && t <= maxDistance && t < best)
                {
                    best = t;
                    hitInfo = new RaycastHit { collider = c, point = ray.GetPoint(t), distance = t };
                }
            }
            return hitInfo.collider != null;
        }

        // Entry distance of the ray into the box (slab test), for an origin outside the box.
        private static bool Slab(Ray ray, Bounds b, out float tEnter)
        {
            double tmin = 0.0;
            double tmax = double.PositiveInfinity;
            Vector3 lo = b.min;
            Vector3 hi = b.max;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] l = { lo.x, lo.y, lo.z };
            float[] h = { hi.x, hi.y, hi.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < l[i] || o[i] > h[i])
                    {
                        tEnter = 0f;
                        return false;
                    }
                    continue;
                }
                double t1 = (l[i] - o[i]) / (double)d[i];
                double t2 = (h[i] - o[i]) / (double)d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            tEnter = (float)tmin;
            return tmin <= tmax;
        }
    }
}
