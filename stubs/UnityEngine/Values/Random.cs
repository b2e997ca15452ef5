// Stand-in for UnityEngine.Random: a seedable System.Random behind Unity's static calls.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_random = new System.Random();

        public static void InitState(int seed) { s_random = new System.Random(seed); }

        // Max is exclusive for ints (min when they are equal), inclusive for floats.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? s_random.Next(min, max) : s_random.Next(max + 1, min + 1);
        }

        public static float Range(float min, float max) { return min + (float)s_random.NextDouble() * (max - min); }
    }
}
