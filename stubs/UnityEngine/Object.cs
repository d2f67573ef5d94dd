// Stand-in for UnityEngine's Object: names, Instantiate and Destroy, and Unity's rule that a
// destroyed object compares equal to null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>A copy of the GameObject, its children and components.</summary>
        public static Object Instantiate(Object original)
        {
            return ((GameObject)original).Clone(null);
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        /// <summary>Destroys now, or after t seconds of game time; Destroy(null) does nothing.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (obj == null)
                return;
            if (t > 0f)
                Engine.DestroyLater(obj, Time.time + t);
            else
                obj.DestroyNow();
        }

        internal virtual void DestroyNow() { destroyed = true; }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }
}
