// Stand-in for Unity's physics, kept plain: rigidbodies integrated once a frame with gravity,
// forces, impulses and a ConstantForce; colliders as world-aligned boxes and spheres; sphere
// sweeps; OnCollisionEnter when a moving body first meets a solid collider. No bounce, no
// ground, no spin.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

    public class Rigidbody : Component
    {
        internal Vector3 accumulatedForce;

        public float mass = 1f;
        public float drag;
        public bool useGravity = true;
        public Vector3 velocity;
        public Vector3 inertiaTensor = Vector3.one;
        public RigidbodyConstraints constraints;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (mode == ForceMode.Impulse)
                velocity += force / mass;
            else
                accumulatedForce += force;
        }

        /// <summary>There is no spin here, so the point does not matter.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force, ForceMode.Force); }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { AddForce(force, mode); }
    }

    public class ConstantForce : Behaviour
    {
        public Vector3 force;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        /// <summary>Distance along dir (unit) at which a sphere from origin first touches, or -1.</summary>
        internal abstract float Sweep(Vector3 origin, float radius, Vector3 dir, float maxDistance);

        internal abstract Vector3 ClosestPoint(Vector3 p);
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        internal override float Sweep(Vector3 origin, float r, Vector3 dir, float maxDistance)
        {
            float total = WorldRadius + r;
            Vector3 m = origin - WorldCenter;
            float c = Vector3.Dot(m, m) - total * total;
            if (c <= 0f)
                return 0f;
            float b = Vector3.Dot(m, dir);
            float disc = b * b - c;
            if (b > 0f || disc < 0f)
                return -1f;
            float t = -b - Mathf.Sqrt(disc);
            return t <= maxDistance ? t : -1f;
        }

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 d = p - WorldCenter;
            return d.sqrMagnitude <= WorldRadius * WorldRadius ? p : WorldCenter + d.normalized * WorldRadius;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        Vector3 HalfExtents
        {
            get
            {
                Vector3 s = Vector3.Scale(transform.lossyScale, size) * 0.5f;
                return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            }
        }

        /// <summary>A ray against the box grown by the radius (corners taken as square).</summary>
        internal override float Sweep(Vector3 origin, float r, Vector3 dir, float maxDistance)
        {
            Vector3 c = WorldCenter, h = HalfExtents;
            float tMin = 0f, tMax = maxDistance;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = origin[axis] - c[axis], d = dir[axis], e = h[axis] + r;
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < -e || o > e)
                        return -1f;
                    continue;
                }
                float t1 = (-e - o) / d, t2 = (e - o) / d;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                tMin = Mathf.Max(tMin, t1);
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax)
                    return -1f;
            }
            return tMin;
        }

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 c = WorldCenter, h = HalfExtents;
            return new Vector3(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y), Mathf.Clamp(p.z, c.z - h.z, c.z + h.z));
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
    }

    public static class LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>();

        /// <summary>The project's layers get numbers from 8 up on first use.</summary>
        public static int NameToLayer(string layerName)
        {
            // Any name gets a number this way, even one never defined or a built-in such as
            // "Default": the first name asked for gets 8, the next new one 9. Unity returns -1 for
            // an undefined name and 0 for "Default".
            if (!layers.TryGetValue(layerName, out int layer))
                layers[layerName] = layer = 8 + layers.Count;
            return layer;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Clear() { touching.Clear(); }

        static IEnumerable<Collider> Colliders()
        {
            foreach (GameObject go in Engine.objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is Collider col && col.enabled && !col.destroyed)
                            yield return col;
        }

        /// <summary>Every enabled collider in the mask, triggers included, that the sphere meets on its way.</summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (maxDistance <= 0f || direction.sqrMagnitude == 0f)
                return hits.ToArray();
            Vector3 dir = direction.normalized;
            foreach (Collider col in Colliders())
            {
                if ((layerMask & (1 << col.gameObject.layer)) == 0)
                    continue;
                float t = col.Sweep(origin, radius, dir, maxDistance);
                if (t >= 0f)
                    hits.Add(new RaycastHit { collider = col, distance = t, point = col.ClosestPoint(origin + dir * t) });
            }
            return hits.ToArray();
        }

        internal static void Step(float dt)
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                Rigidbody body = go.rigidbody;
                if (body == null)
                    continue;
                // Only the exact FreezeAll value is looked at; Unity freezes each axis its flags
                // name, but any other value does nothing here.
                if (body.constraints == RigidbodyConstraints.FreezeAll)
                {
                    body.velocity = Vector3.zero;
                    body.accumulatedForce = Vector3.zero;
                    continue;
                }
                ConstantForce constant = go.constantForce;
                Vector3 force = body.accumulatedForce + (constant != null && constant.enabled ? constant.force : Vector3.zero);
                body.accumulatedForce = Vector3.zero;
                body.velocity += (force / body.mass + (body.useGravity ? gravity : Vector3.zero)) * dt;
                body.velocity *= Mathf.Max(0f, 1f - body.drag * dt);
                Vector3 from = body.position;
                body.position = from + body.velocity * dt;
                Collide(go, body, from);
            }
        }

        static void Collide(GameObject go, Rigidbody body, Vector3 from)
        {
            Collider own = go.collider;
            // Only a body whose own collider is a solid, enabled sphere detects contacts here;
            // Unity reports collisions for any collider shape.
            if (!(own is SphereCollider sphere) || !own.enabled || own.isTrigger)
                return;
            Vector3 move = body.position - from;
            // The moving sphere's radius follows only the x scale, while WorldRadius and Unity use
            // the largest absolute axis of the scale.
            float radius = sphere.radius * Mathf.Abs(go.transform.lossyScale.x);
            Vector3 start = from + (sphere.WorldCenter - body.position);
            foreach (Collider other in Colliders())
            {
                if (other == own || other.isTrigger)
                    continue;
                float dist = move.magnitude;
                bool meets = dist > 0f ? other.Sweep(start, radius, move / dist, dist) >= 0f : other.Sweep(start, radius, Vector3.up, 0f) >= 0f;
                if (!meets)
                {
                    touching.Remove((own, other));
                    continue;
                }
                if (touching.Add((own, other)))
                    go.SendMessage("OnCollisionEnter", new Collision { collider = other }, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
