namespace SBS.Math
{
    /// <summary>
    /// Robert Penner's easing equations: t is the elapsed time, b the start value, c the change
    /// and d the duration.
    /// </summary>
    public static class SBSEasing
    {
        public static float EaseNone(float t, float b, float c, float d) { return c * t / d + b; }

        public static float EaseInQuad(float t, float b, float c, float d)
        {
            t /= d;
            return c * t * t + b;
        }

        public static float EaseOutQuad(float t, float b, float c, float d)
        {
            t /= d;
            return -c * t * (t - 2f) + b;
        }

        public static float EaseInOutCubic(float t, float b, float c, float d)
        {
            t /= d / 2f;
            if (t < 1f) return c / 2f * t * t * t + b;
            t -= 2f;
            return c / 2f * (t * t * t + 2f) + b;
        }
    }
}
