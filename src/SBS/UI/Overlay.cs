using UnityEngine;

namespace SBS.UI
{
    /// <summary>Helpers for the texture matrices of overlay materials.</summary>
    public static class Overlay
    {
        /// <summary>
        /// The uv matrix that turns by degrees around pivot:
        /// translate(pivot) * rotateZ(degrees) * translate(-pivot).
        /// </summary>
        public static Matrix4x4 RotateAroundPivot(float degrees, Vector2 pivot)
        {
            float a = degrees * Mathf.Deg2Rad, c = Mathf.Cos(a), s = Mathf.Sin(a);
            Matrix4x4 m = Matrix4x4.identity;
            m.m00 = c; m.m01 = -s;
            m.m10 = s; m.m11 = c;
            m.m03 = pivot.x - c * pivot.x + s * pivot.y;
            m.m13 = pivot.y - s * pivot.x - c * pivot.y;
            return m;
        }
    }
}
