// Stand-in for UnityEngine's Random: only what the game's scripts call.
namespace UnityEngine
{
    public static class Random
    {
        // Unseeded until InitState: then each run draws differently.
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // 0..1, both ends included.
        public static float value { get { return (float)(rng.Next() / (double)(int.MaxValue - 1)); } }

        // min up to max - 1; min when the range is empty.
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

        // min up to max, both included.
        public static float Range(float min, float max)
        {
            float r = min + (max - min) * value;
            return Mathf.Clamp(r, Mathf.Min(min, max), Mathf.Max(min, max));
        }
    }
}
