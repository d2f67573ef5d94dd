namespace SBS.Math
{
    /// <summary>A rotation quaternion of the SBS math library (unit length, degrees in, Unity's axes).</summary>
    public struct SBSQuaternion
    {
        public float x, y, z, w;

        public SBSQuaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        /// <summary>Turns by degrees about axis; a zero axis gives no turn.</summary>
        public static SBSQuaternion AngleAxis(float degrees, SBSVector3 axis)
        {
            axis.Normalize();
            double half = degrees * System.Math.PI / 360.0;
            float s = (float)System.Math.Sin(half);
            return new SBSQuaternion(axis.x * s, axis.y * s, axis.z * s, (float)System.Math.Cos(half));
        }

        /// <summary>Rotates v: v + 2w(u x v) + 2u x (u x v), with u the vector part.</summary>
        public static SBSVector3 operator *(SBSQuaternion q, SBSVector3 v)
        {
            SBSVector3 u = new SBSVector3(q.x, q.y, q.z);
            SBSVector3 t = SBSVector3.Cross(u, v) * 2f;
            SBSVector3 c = SBSVector3.Cross(u, t);
            return new SBSVector3(v.x + q.w * t.x + c.x, v.y + q.w * t.y + c.y, v.z + q.w * t.z + c.z);
        }
    }
}
