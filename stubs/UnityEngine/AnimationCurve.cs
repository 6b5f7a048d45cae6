// Stand-in for UnityEngine.AnimationCurve (Unity engine): keys sorted by time, evaluated linearly between keys
// (Unity's tangents are not modelled) and held at the end values outside them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationCurve
    {
        private readonly List<Keyframe> list = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            foreach (var k in keys)
            {
                AddKey(k.time, k.value);
            }
        }

        public Keyframe[] keys => list.ToArray();

        public int length => list.Count;

        // Returns the new key's index, or -1 when a key already sits at that time (as Unity does).
        public int AddKey(float time, float value)
        {
            int i = 0;
            while (i < list.Count && list[i].time < time)
            {
                i++;
            }
            if (i < list.Count && list[i].time == time)
            {
                return -1;
            }
            list.Insert(i, new Keyframe(time, value));
            return i;
        }

        public void RemoveKey(int index)
        {
            list.RemoveAt(index);
        }

        public float Evaluate(float time)
        {
            if (list.Count == 0)
            {
                return 0f;
            }
            if (time <= list[0].time)
            {
                return list[0].value;
            }
            for (int i = 1; i < list.Count; i++)
            {
                if (time <= list[i].time)
                {
                    Keyframe a = list[i - 1];
                    Keyframe b = list[i];
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            }
            return list[list.Count - 1].value;
        }
    }
}
