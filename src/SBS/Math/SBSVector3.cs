using UnityEngine;

namespace SBS.Math
{
    /// <summary>
    /// A 3D vector of the SBS math library, freely convertible to and from UnityEngine.Vector3.
    /// It has no + or - of its own, so mixed sums with Vector3 resolve to Vector3's.
    /// </summary>
    public struct SBSVector3
    {
        public float x, y, z;

        public SBSVector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static implicit operator Vector3(SBSVector3 v) { return new Vector3(v.x, v.y, v.z); }
        public static implicit operator SBSVector3(Vector3 v) { return new SBSVector3(v.x, v.y, v.z); }

        public float sqrMagnitude { get { return x * x + y * y + z * z; } }

        public void Set(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        /// <summary>Makes this unit length; a (nearly) zero vector becomes zero.</summary>
        public void Normalize()
        {
            float m = (float)System.Math.Sqrt(sqrMagnitude);
            if (m > SBSMath.Epsilon) { x /= m; y /= m; z /= m; }
            else { x = 0f; y = 0f; z = 0f; }
        }

        public static SBSVector3 operator *(SBSVector3 v, float f) { return new SBSVector3(v.x * f, v.y * f, v.z * f); }
        public static SBSVector3 operator *(float f, SBSVector3 v) { return new SBSVector3(v.x * f, v.y * f, v.z * f); }

        public static float Dot(SBSVector3 a, SBSVector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

        public static SBSVector3 Cross(SBSVector3 a, SBSVector3 b)
        {
            return new SBSVector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        /// <summary>Degrees between a and b; NaN when either is zero.</summary>
        public static float Angle(SBSVector3 a, SBSVector3 b)
        {
            double c = Dot(a, b) / System.Math.Sqrt((double)a.sqrMagnitude * b.sqrMagnitude);
            if (c > 1.0) c = 1.0; else if (c < -1.0) c = -1.0;
            return (float)(System.Math.Acos(c) * 180.0 / System.Math.PI);
        }
    }
}
