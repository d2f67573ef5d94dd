using UnityEngine;

namespace SBS.Math
{
    /// <summary>
    /// An affine transform held as its three axis columns and its position column; the bottom
    /// row is taken as (0, 0, 0, 1). A default one is all zero: set its axes before use.
    /// </summary>
    public struct SBSMatrix4x4
    {
        public SBSVector3 xAxis, yAxis, zAxis, position;

        /// <summary>Transforms a point: axes times its coordinates, plus position.</summary>
        public static SBSVector3 operator *(SBSMatrix4x4 m, SBSVector3 v)
        {
            SBSVector3 r = m.MultiplyVector(v);
            return new SBSVector3(r.x + m.position.x, r.y + m.position.y, r.z + m.position.z);
        }

        /// <summary>Transforms a direction: the 3x3 part only.</summary>
        public SBSVector3 MultiplyVector(SBSVector3 v)
        {
            return new SBSVector3(
                xAxis.x * v.x + yAxis.x * v.y + zAxis.x * v.z,
                xAxis.y * v.x + yAxis.y * v.y + zAxis.y * v.z,
                xAxis.z * v.x + yAxis.z * v.y + zAxis.z * v.z);
        }

        /// <summary>The inverse of a rotation and translation: the transposed 3x3 and -R^T t.</summary>
        public SBSMatrix4x4 inverseFast
        {
            get
            {
                SBSMatrix4x4 r = new SBSMatrix4x4();
                r.xAxis = new SBSVector3(xAxis.x, yAxis.x, zAxis.x);
                r.yAxis = new SBSVector3(xAxis.y, yAxis.y, zAxis.y);
                r.zAxis = new SBSVector3(xAxis.z, yAxis.z, zAxis.z);
                SBSVector3 t = r.MultiplyVector(position);
                r.position = new SBSVector3(-t.x, -t.y, -t.z);
                return r;
            }
        }

        /// <summary>The rotation of the axes (taken as orthogonal).</summary>
        public Quaternion rotation
        {
            get { return Quaternion.LookRotation(zAxis, yAxis); }
        }

        public static SBSMatrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            SBSMatrix4x4 m = new SBSMatrix4x4();
            m.xAxis = rotation * Vector3.right * scale.x;
            m.yAxis = rotation * Vector3.up * scale.y;
            m.zAxis = rotation * Vector3.forward * scale.z;
            m.position = position;
            return m;
        }

        public static explicit operator Matrix4x4(SBSMatrix4x4 m)
        {
            Matrix4x4 r = Matrix4x4.identity;
            r.m00 = m.xAxis.x; r.m10 = m.xAxis.y; r.m20 = m.xAxis.z;
            r.m01 = m.yAxis.x; r.m11 = m.yAxis.y; r.m21 = m.yAxis.z;
            r.m02 = m.zAxis.x; r.m12 = m.zAxis.y; r.m22 = m.zAxis.z;
            r.m03 = m.position.x; r.m13 = m.position.y; r.m23 = m.position.z;
            return r;
        }

        /// <summary>Keeps the top three rows; the bottom row is dropped.</summary>
        public static explicit operator SBSMatrix4x4(Matrix4x4 m)
        {
            SBSMatrix4x4 r = new SBSMatrix4x4();
            r.xAxis = new SBSVector3(m.m00, m.m10, m.m20);
            r.yAxis = new SBSVector3(m.m01, m.m11, m.m21);
            r.zAxis = new SBSVector3(m.m02, m.m12, m.m22);
            r.position = new SBSVector3(m.m03, m.m13, m.m23);
            return r;
        }
    }
}
