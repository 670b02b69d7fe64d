// Stands in for the Unity engine: UnityEngine.Random (seedable pseudo-random numbers).
namespace UnityEngine
{
    public static class Random
    {
        private static int s_seed = System.Environment.TickCount;
        private static System.Random s_random = new System.Random(s_seed);

        public static int seed
        {
            get { return s_seed; }
            set { InitState(value); }
        }

        public static void InitState(int seed)
        {
            s_seed = seed;
            s_random = new System.Random(seed);
        }

        // A float in [0, 1], both ends included.
        public static float value
        {
            get { return (float)(s_random.Next(0, 16777217) / 16777216.0); }
        }

        // Upper bound excluded; when max <= min, min is returned.
        public static int Range(int min, int max)
        {
            if (max <= min) { return min; }
            return s_random.Next(min, max);
        }

        // Both bounds included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = s_random.NextDouble() * System.Math.PI * 2.0;
                double radius = System.Math.Sqrt(s_random.NextDouble());
                return new Vector2((float)(System.Math.Cos(angle) * radius), (float)(System.Math.Sin(angle) * radius));
            }
        }
    }
}
