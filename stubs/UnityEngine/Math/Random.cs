// Stand-in for Unity's UnityEngine.Random: the engine's static random source, deterministic here
// (a System.Random seeded with 0 at start, or with InitState's seed).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random(0);

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        // A float in [0, 1], both ends included.
        public static float value => (float)(rng.Next(int.MaxValue) / (double)(int.MaxValue - 1));

        // A float in [minInclusive, maxInclusive].
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        // An int in [minInclusive, maxExclusive); min when both are equal; (max, min] when min > max.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return minInclusive + rng.Next(maxExclusive - minInclusive);
            }
            if (minInclusive > maxExclusive)
            {
                return minInclusive - rng.Next(minInclusive - maxExclusive);
            }
            return minInclusive;
        }

        // A uniformly distributed rotation.
        public static Quaternion rotation
        {
            get
            {
                double u1 = rng.NextDouble();
                double u2 = rng.NextDouble() * 2.0 * System.Math.PI;
                double u3 = rng.NextDouble() * 2.0 * System.Math.PI;
                double a = System.Math.Sqrt(1.0 - u1);
                double b = System.Math.Sqrt(u1);
                return new Quaternion(
                    (float)(a * System.Math.Sin(u2)),
                    (float)(a * System.Math.Cos(u2)),
                    (float)(b * System.Math.Sin(u3)),
                    (float)(b * System.Math.Cos(u3)));
            }
        }
    }
}
