// Stand-in for Unity's global Random. It hands on to System.Random, whose seeded sequence is the
// same on every machine. It is not the engine's generator.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);

        // The upper bound is exclusive.
        public static int Range(int minInclusive, int maxExclusive) => generator.Next(minInclusive, maxExclusive);
    }
}
