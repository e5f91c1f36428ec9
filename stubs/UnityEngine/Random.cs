// Stand-in for UnityEngine.Random (Unity's global random numbers): xorshift128, seeded by InitState.
namespace UnityEngine
{
    public static class Random
    {
        private static uint s0, s1, s2, s3;

        // Unity seeds from the clock at start; a fixed seed keeps runs repeatable.
        static Random()
        {
            InitState(0);
        }

        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        private static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // 0..1, both ends included.
        public static float value
        {
            get { return (Next() & 0x7FFFFFu) / 8388607f; }
        }

        // min..max, both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // min..max-1; min when max <= min.
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return (int)(min + Next() % (uint)((long)max - min));
        }
    }
}
