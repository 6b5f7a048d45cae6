// Stand-in for UnityEngine.Random (Unity engine): Range with an exclusive int maximum and an inclusive float maximum;
// with the bounds the other way round, an int Range gives a value in (max, min], as Unity's does.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random rng = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive == minInclusive)
            {
                return minInclusive;
            }
            if (maxExclusive < minInclusive)
            {
                lock (rng)
                {
                    return rng.Next(maxExclusive + 1, minInclusive + 1);
                }
            }
            lock (rng)
            {
                return rng.Next(minInclusive, maxExclusive);
            }
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            double t;
            lock (rng)
            {
                t = rng.Next(0, (1 << 24) + 1) / (double)(1 << 24);
            }
            return (float)(minInclusive + (maxInclusive - minInclusive) * t);
        }
    }
}
