// Stand-in for Unity's physics: colliders as world boxes or spheres, rays, overlaps, trigger events and plain Rigidbody motion.
using System.Collections.Generic;
using System.Linq;
using KinematicCharacterController;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;

        // World centre and half size (rotation ignored); a sphere's radius is h.x.
        internal abstract (bool, Vector3, Vector3) World();
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override (bool, Vector3, Vector3) World() =>
            (false, transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale) * 0.5f);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override (bool, Vector3, Vector3) World()
        {
            var s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Max(s.x, s.y), s.z);
            return (true, transform.TransformPoint(center), new Vector3(r, r, r));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        /// <summary>
        /// The capsule is treated as its axis-aligned bounding box, unlike Unity's rounded capsule
        /// along a chosen axis.
        /// </summary>
        internal override (bool, Vector3, Vector3) World() =>
            (false, transform.TransformPoint(center), Vector3.Scale(new Vector3(radius, height * 0.5f, radius), transform.lossyScale));
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform => collider.transform;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
        internal Vector3 angularVelocity;
        internal bool grounded;

        public Vector3 position { get => transform.position; set => transform.position = value; }

        /// <summary>
        /// Moves at once rather than at the next physics step as Unity does.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;

        /// <summary>
        /// There is no mass, so forces act as on a mass of 1, unlike Unity, which divides by the
        /// body's mass; the change also lands at once rather than on the next physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!isKinematic) velocity += mode == ForceMode.Impulse ? force : force * Time.deltaTime;
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (!isKinematic) angularVelocity += mode == ForceMode.Impulse ? torque : torque * Time.deltaTime;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        // How far a body or character climbs onto (or snaps down to) the ground in one step.
        internal const float StepUp = 0.5f;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Live(int mask = -1) =>
            Engine.All<Collider>().Where(c => c.enabled && (mask >> c.gameObject.layer & 1) != 0);

        /// <summary>
        /// The default mask -1 includes every layer, unlike Unity's default, which leaves out the
        /// Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            hitInfo = RaycastAll(origin, direction, maxDistance, layerMask).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            var d = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (var c in Live(layerMask))
            {
                if (Hit(c.World(), origin, d, out float t) && t <= maxDistance)
                {
                    hits.Add(new RaycastHit { collider = c, point = origin + d * t, distance = t });
                }
            }
            return hits.ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
        {
            int n = 0;
            foreach (var c in Live(layerMask).Where(c => Dist(c.World(), position) < radius).Take(results.Length))
            {
                results[n++] = c;
            }
            return n;
        }

        // Entry distance of the ray (d normalised); a ray starting inside does not hit.
        static bool Hit((bool sphere, Vector3 c, Vector3 h) k, Vector3 o, Vector3 d, out float t)
        {
            var (m, h) = (k.c, k.h);
            if (k.sphere)
            {
                var oc = o - m;
                float b = Vector3.Dot(oc, d), cc = oc.sqrMagnitude - h.x * h.x, disc = b * b - cc;
                t = -b - Mathf.Sqrt(Mathf.Max(disc, 0f));
                return cc > 0f && disc >= 0f && t >= 0f;
            }
            float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
            bool hit = Slab(o.x, d.x, m.x - h.x, m.x + h.x, ref t0, ref t1)
                & Slab(o.y, d.y, m.y - h.y, m.y + h.y, ref t0, ref t1)
                & Slab(o.z, d.z, m.z - h.z, m.z + h.z, ref t0, ref t1);
            t = t0;
            return hit && t0 <= t1 && t0 >= 0f;
        }

        static bool Slab(float o, float d, float lo, float hi, ref float t0, ref float t1)
        {
            if (Mathf.Abs(d) < 1e-8f) return o >= lo && o <= hi;
            float a = (lo - o) / d, b = (hi - o) / d;
            t0 = Mathf.Max(t0, Mathf.Min(a, b));
            t1 = Mathf.Min(t1, Mathf.Max(a, b));
            return true;
        }

        // Distance from a point to a shape (0 inside).
        static float Dist((bool sphere, Vector3 c, Vector3 h) k, Vector3 p)
        {
            var (m, h) = (k.c, k.h);
            if (k.sphere) return Mathf.Max(0f, Vector3.Distance(p, m) - h.x);
            var q = new Vector3(Mathf.Clamp(p.x, m.x - h.x, m.x + h.x), Mathf.Clamp(p.y, m.y - h.y, m.y + h.y), Mathf.Clamp(p.z, m.z - h.z, m.z + h.z));
            return Vector3.Distance(p, q);
        }

        static bool Overlap((bool sphere, Vector3 c, Vector3 h) a, (bool sphere, Vector3 c, Vector3 h) b)
        {
            if (a.sphere) return Dist(b, a.c) < a.h.x;
            if (b.sphere) return Dist(a, b.c) < b.h.x;
            return Mathf.Abs(a.c.x - b.c.x) < a.h.x + b.h.x && Mathf.Abs(a.c.y - b.c.y) < a.h.y + b.h.y && Mathf.Abs(a.c.z - b.c.z) < a.h.z + b.h.z;
        }

        // The shape of the first solid collider in the hierarchy, or the bare position.
        internal static (bool, Vector3 c, Vector3 h) Bounds(Transform root) =>
            root.GetComponentsInChildren<Collider>().FirstOrDefault(k => !k.isTrigger && k.enabled)?.World() ?? (false, root.position, Vector3.zero);

        // Highest top of a solid collider outside root's hierarchy under the footprint (c, h), at most StepUp above bottom.
        internal static float Ground(Transform root, Vector3 c, Vector3 h, float bottom)
        {
            float best = float.NegativeInfinity;
            foreach (var k in Live().Where(k => !k.isTrigger && !Under(k.transform, root)))
            {
                var (_, m, e) = k.World();
                float top = m.y + e.y;
                if (top > best && top <= bottom + StepUp && Mathf.Abs(m.x - c.x) < e.x + h.x && Mathf.Abs(m.z - c.z) < e.z + h.z)
                {
                    best = top;
                }
            }
            return best;
        }

        static bool Under(Transform t, Transform root)
        {
            for (; t != null; t = t.parent)
            {
                if (t == root) return true;
            }
            return false;
        }

        internal static void Step()
        {
            float dt = Time.deltaTime;
            foreach (var rb in Engine.All<Rigidbody>().Where(r => !r.isKinematic))
            {
                rb.velocity += gravity * dt;
                var (_, c, h) = Bounds(rb.transform);
                var move = rb.velocity * dt;
                float bottom = c.y - h.y;
                float g = Ground(rb.transform, c + new Vector3(move.x, 0f, move.z), h, bottom);
                float gap = bottom + move.y - g;
                // Bodies only land on the tops of solid colliders and pass through their sides,
                // and landing zeroes all velocity, unlike Unity's contact resolution.
                rb.grounded = gap <= 0f || rb.grounded && rb.velocity.y <= 0f && gap < StepUp;
                if (rb.grounded)
                {
                    move.y = g - bottom;
                    rb.velocity = rb.angularVelocity = Vector3.zero;
                }
                rb.transform.position += move;
                var w = rb.angularVelocity;
                if (w.sqrMagnitude > 0f)
                {
                    rb.transform.rotation = Quaternion.AngleAxis(w.magnitude * Mathf.Rad2Deg * dt, w.normalized) * rb.transform.rotation;
                }
            }

            foreach (var m in Engine.All<KinematicCharacterMotor>().Where(m => m.enabled && m.CharacterController != null))
            {
                m.Step(dt);
            }

            var cs = Live().ToList();
            var shapes = cs.Select(c => c.World()).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cs.Count; i++)
            {
                for (int j = i + 1; j < cs.Count; j++)
                {
                    Collider a = cs[i], b = cs[j];
                    // Pairs fire even with no Rigidbody on either side, unlike Unity, which needs
                    // one, and only OnTriggerEnter is sent, never OnTriggerStay or OnTriggerExit.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(shapes[i], shapes[j]))
                    {
                        now.Add((a, b));
                        if (!touching.Contains((a, b)) && !touching.Contains((b, a)))
                        {
                            Engine.Send(a.gameObject, "OnTriggerEnter", b);
                            Engine.Send(b.gameObject, "OnTriggerEnter", a);
                        }
                    }
                }
            }
            touching = now;
        }
    }
}
