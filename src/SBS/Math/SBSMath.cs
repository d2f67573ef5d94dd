namespace SBS.Math
{
    /// <summary>Scalar helpers of the SBS math library.</summary>
    public static class SBSMath
    {
        public const float Epsilon = 1e-6f;

        /// <summary>The fractional part, x - floor(x): always in 0..1.</summary>
        public static float Frac(float x) { return x - (float)System.Math.Floor(x); }
    }
}
