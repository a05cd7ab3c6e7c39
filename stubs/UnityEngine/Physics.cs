// Stand-in for UnityEngine's physics: BoxCollider as an oriented box, Rigidbody (gravity, velocity,
// forces, no collision response: a body at rest on a solid collider sleeps until woken), raycasts and sphere casts, and the trigger/collision messages sent
// each fixed step. Own code, no Unity source.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity physics with every collider treated as an oriented box. Each fixed step,
    /// Physics.Step integrates the registered bodies, then sorts the live colliders by the low x of
    /// their world bounds and sweeps them to find overlapping pairs, which it checks with a
    /// separating axis test. It keeps the pairs from one step to the next, so only changes send
    /// enter or exit messages. Ray and sphere casts test the same registered colliders, but they
    /// ignore the layer collision matrix.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    /// <summary>
    /// Empty in this stub. Unity's PhysicMaterial carries friction and bounciness settings, and
    /// nothing in this physics reads a material.
    /// </summary>
    public class PhysicMaterial : Object
    {
    }

    public class Collider : Component
    {
        [NonSerialized] internal readonly int id;
        bool isEnabled = true;
        bool trigger;

        internal Collider()
        {
            id = Physics.Register(this);
        }

        public bool enabled // host hook
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public bool isTrigger // host hook
        {
            get { return trigger; }
            set { trigger = value; }
        }

        /// <summary>World-space axis-aligned bounds of the collider's box.</summary>
        public Bounds bounds // host hook
        {
            get
            {
                OrientedBox box = WorldBox;
                return new Bounds(box.center, box.AabbExtents * 2f);
            }
        }

        /// <summary>Counts for physics: enabled, on a live object.</summary>
        internal bool Live
        {
            get { return !destroyed && isEnabled && owner != null && owner.IsLive; }
        }

        /// <summary>The Rigidbody the collider belongs to: its own or the nearest parent's.</summary>
        internal Rigidbody AttachedBody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentTransform)
                {
                    foreach (Component c in t.gameObject.components)
                    {
                        if (c is Rigidbody rb && !rb.destroyed)
                        {
                            return rb;
                        }
                    }
                }
                return null;
            }
        }

        internal virtual OrientedBox WorldBox
        {
            get { return new OrientedBox(transform, Vector3.zero, Vector3.zero); }
        }

        internal override void OnRemoved()
        {
            Physics.Unregister(this);
        }
    }

    public class BoxCollider : Collider
    {
        Vector3 boxCenter;
        Vector3 boxSize = Vector3.one;
        PhysicMaterial physicMaterial;

        internal BoxCollider()
        {
        }

        public Vector3 center
        {
            get { return boxCenter; }
            set { boxCenter = value; }
        }

        public Vector3 size
        {
            get { return boxSize; }
            set { boxSize = value; }
        }

        public PhysicMaterial material
        {
            get { return physicMaterial; }
            set { physicMaterial = value; }
        }

        internal override OrientedBox WorldBox
        {
            get { return new OrientedBox(transform, boxCenter, boxSize); }
        }
    }

    public class Rigidbody : Component
    {
        Vector3 linearVelocity;
        Vector3 spin;
        float bodyMass = 1f;
        float linearDrag;
        float spinDrag = 0.05f;
        bool kinematic;
        bool gravity = true;
        [NonSerialized] Vector3 pendingForce;

        internal Rigidbody()
        {
            Physics.bodies.Add(this);
        }

        public bool isKinematic
        {
            get { return kinematic; }
            set { kinematic = value; }
        }

        public bool useGravity // host hook
        {
            get { return gravity; }
            set { gravity = value; }
        }

        public Vector3 velocity
        {
            get { return linearVelocity; }
            set { linearVelocity = value; }
        }

        /// <summary>Radians per second about the world axes.</summary>
        public Vector3 angularVelocity
        {
            get { return spin; }
            set { spin = value; }
        }

        public float mass
        {
            get { return bodyMass; }
            set { bodyMass = value; }
        }

        public float drag
        {
            get { return linearDrag; }
            set { linearDrag = value; }
        }

        public float angularDrag
        {
            get { return spinDrag; }
            set { spinDrag = value; }
        }

        /// <summary>A continuous force for the next step (force / mass * dt joins the velocity); no torque.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            // The position is ignored here. Unity adds torque when the point is off the centre of
            // mass, but this stub adds only the linear force.
            pendingForce += force;
        }

        internal void Integrate(float dt)
        {
            Vector3 force = pendingForce;
            pendingForce = Vector3.zero;
            if (destroyed || kinematic || owner == null || !owner.IsLive)
            {
                return;
            }
            if (force == Vector3.zero && linearVelocity == Vector3.zero && Physics.IsSupported(this))
            {
                return;
            }
            if (gravity)
            {
                linearVelocity += Physics.gravity * dt;
            }
            linearVelocity += force * (dt / (bodyMass > 0f ? bodyMass : 1f));
            linearVelocity *= 1f / (1f + Mathf.Max(linearDrag, 0f) * dt);
            transform.position += linearVelocity * dt;
            // Angular speed has no upper limit here. Unity's Rigidbody clamps it to
            // maxAngularVelocity, which is 7 rad/s by default.
            if (spin.sqrMagnitude > 0f)
            {
                spin *= 1f / (1f + Mathf.Max(spinDrag, 0f) * dt);
                transform.rotation = Quaternion.AngleAxis(spin.magnitude * Mathf.Rad2Deg * dt, spin) * transform.rotation;
            }
        }

        internal override void OnRemoved()
        {
            Physics.bodies.Remove(this);
        }
    }

    public struct ContactPoint
    {
        internal Vector3 contactPoint;
        internal Vector3 contactNormal;

        public Vector3 point
        {
            get { return contactPoint; }
        }

        public Vector3 normal // host hook
        {
            get { return contactNormal; }
        }
    }

    /// <summary>What a collider touched, as its scripts see it: the other collider and its body.</summary>
    public class Collision
    {
        readonly Collider other;
        readonly Rigidbody otherBody;
        readonly ContactPoint[] points;

        internal Collision(Collider other, Rigidbody otherBody, ContactPoint[] points)
        {
            this.other = other;
            this.otherBody = otherBody;
            this.points = points;
        }

        public Collider collider
        {
            get { return other; }
        }

        public Rigidbody rigidbody
        {
            get { return otherBody; }
        }

        public ContactPoint[] contacts
        {
            get { return points; }
        }

        public GameObject gameObject // host hook
        {
            get { return other.gameObject; }
        }

        public Transform transform // host hook
        {
            get { return otherBody != null ? otherBody.transform : other.transform; }
        }
    }

    public struct RaycastHit
    {
        internal Vector3 hitPoint;
        internal Vector3 hitNormal;
        internal float hitDistance;
        internal Collider hitCollider;

        public Vector3 point
        {
            get { return hitPoint; }
        }

        public Vector3 normal
        {
            get { return hitNormal; }
        }

        public float distance
        {
            get { return hitDistance; }
        }

        public Collider collider
        {
            get { return hitCollider; }
        }

        public Transform transform // host hook
        {
            get { return hitCollider != null ? hitCollider.transform : null; }
        }

        public Rigidbody rigidbody // host hook
        {
            get { return hitCollider != null ? hitCollider.AttachedBody : null; }
        }
    }

    /// <summary>A world-space box: centre, unit axes (from the rotation) and half extents along them.</summary>
    internal sealed class OrientedBox
    {
        internal readonly Vector3 center;
        internal readonly Vector3[] axes = new Vector3[3];
        internal readonly float[] half = new float[3];

        internal OrientedBox(Transform t, Vector3 localCenter, Vector3 localSize)
        {
            center = t.TransformPoint(localCenter);
            Quaternion r = t.rotation;
            Vector3 s = Vector3.Scale(localSize, t.lossyScale);
            axes[0] = r * Vector3.right;
            axes[1] = r * Vector3.up;
            axes[2] = r * Vector3.forward;
            half[0] = Mathf.Abs(s.x) * 0.5f;
            half[1] = Mathf.Abs(s.y) * 0.5f;
            half[2] = Mathf.Abs(s.z) * 0.5f;
        }

        internal static float Get(Vector3 v, int i)
        {
            return i == 0 ? v.x : i == 1 ? v.y : v.z;
        }

        /// <summary>Half size of the world axis-aligned box around this one.</summary>
        internal Vector3 AabbExtents
        {
            get
            {
                Vector3 e = Vector3.zero;
                for (int i = 0; i < 3; i++)
                {
                    Vector3 a = axes[i];
                    e += new Vector3(Mathf.Abs(a.x), Mathf.Abs(a.y), Mathf.Abs(a.z)) * half[i];
                }
                return e;
            }
        }

        internal Vector3 ToLocal(Vector3 p)
        {
            Vector3 d = p - center;
            return new Vector3(Vector3.Dot(d, axes[0]), Vector3.Dot(d, axes[1]), Vector3.Dot(d, axes[2]));
        }

        internal Vector3 ToWorld(Vector3 local)
        {
            return center + axes[0] * local.x + axes[1] * local.y + axes[2] * local.z;
        }

        /// <summary>The local point clamped into the box.</summary>
        internal Vector3 Clamp(Vector3 local)
        {
            return new Vector3(Mathf.Clamp(local.x, -half[0], half[0]), Mathf.Clamp(local.y, -half[1], half[1]), Mathf.Clamp(local.z, -half[2], half[2]));
        }

        internal Vector3 ClosestPoint(Vector3 world)
        {
            return ToWorld(Clamp(ToLocal(world)));
        }

        /// <summary>Distance from a local point to the box (0 inside).</summary>
        internal float LocalDistance(Vector3 local)
        {
            return (local - Clamp(local)).magnitude;
        }

        /// <summary>Slab test of a ray (unit direction) against the box grown by inflate, in the box's frame.</summary>
        internal bool Slabs(Vector3 origin, Vector3 direction, float inflate, out float enter, out float exit, out int axis)
        {
            Vector3 o = ToLocal(origin);
            Vector3 d = new Vector3(Vector3.Dot(direction, axes[0]), Vector3.Dot(direction, axes[1]), Vector3.Dot(direction, axes[2]));
            enter = float.NegativeInfinity;
            exit = float.PositiveInfinity;
            axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float oi = Get(o, i), di = Get(d, i), h = half[i] + inflate;
                if (Math.Abs(di) < 1e-9f)
                {
                    if (Math.Abs(oi) > h)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-h - oi) / di, t2 = (h - oi) / di;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > enter)
                {
                    enter = t1;
                    axis = i;
                }
                exit = Math.Min(exit, t2);
                if (enter > exit)
                {
                    return false;
                }
            }
            return axis >= 0;
        }

        /// <summary>Separating axis test (15 axes); boxes that only touch do not overlap.</summary>
        internal bool Overlaps(OrientedBox other)
        {
            Vector3 t = other.center - center;
            for (int i = 0; i < 3; i++)
            {
                if (Separates(axes[i], t, other))
                {
                    return false;
                }
                if (Separates(other.axes[i], t, other))
                {
                    return false;
                }
            }
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Vector3 axis = Vector3.Cross(axes[i], other.axes[j]);
                    if (axis.sqrMagnitude > 1e-6f && Separates(axis, t, other))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        bool Separates(Vector3 axis, Vector3 t, OrientedBox other)
        {
            float ra = 0f, rb = 0f;
            for (int k = 0; k < 3; k++)
            {
                ra += half[k] * Math.Abs(Vector3.Dot(axes[k], axis));
                rb += other.half[k] * Math.Abs(Vector3.Dot(other.axes[k], axis));
            }
            return Math.Abs(Vector3.Dot(t, axis)) >= ra + rb;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2); // host hook

        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly uint[] ignoredLayers = new uint[32];
        static Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();
        static int nextId = 1;

        /// <summary>A pair of overlapping colliders, lower registration id first.</summary>
        sealed class Contact
        {
            internal Collider a, b;
            internal Rigidbody bodyA, bodyB;
            internal bool trigger;
        }

        /// <summary>A collider taking part in one step, with its box and world bounds.</summary>
        sealed class Entry
        {
            internal Collider collider;
            internal OrientedBox box;
            internal Vector3 min, max;
            internal Rigidbody body;
        }

        static Physics()
        {
            EngineLoop.OnReset(() =>
            {
                colliders.Clear();
                bodies.Clear();
                contacts.Clear();
                Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
                gravity = new Vector3(0f, -9.81f, 0f);
            });
        }

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f); // host hook

        internal static int Register(Collider c)
        {
            colliders.Add(c);
            return nextId++;
        }

        internal static void Unregister(Collider c)
        {
            colliders.Remove(c);
        }

        /// <summary>Sets two layers apart (or back together) in the layer collision matrix. // host hook</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) // host hook
        {
            if (ignore)
            {
                ignoredLayers[layer1] |= 1u << layer2;
                ignoredLayers[layer2] |= 1u << layer1;
            }
            else
            {
                ignoredLayers[layer1] &= ~(1u << layer2);
                ignoredLayers[layer2] &= ~(1u << layer1);
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) // host hook
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        /// <summary>The nearest hit; a ray starting inside a box does not hit that box.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (RaycastHit hit in RaycastAll(origin, direction, maxDistance, layerMask, queryTriggerInteraction))
            {
                if (!found || hit.hitDistance < hitInfo.hitDistance)
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>Every hit, in collider registration order (not sorted by distance).</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude == 0f)
            {
                return hits.ToArray();
            }
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
            {
                OrientedBox box = c.WorldBox;
                if (box.Slabs(origin, dir, 0f, out float enter, out float exit, out int axis) && enter >= 0f && enter <= maxDistance)
                {
                    float side = Vector3.Dot(dir, box.axes[axis]) > 0f ? -1f : 1f;
                    hits.Add(new RaycastHit { hitPoint = origin + dir * enter, hitNormal = box.axes[axis] * side, hitDistance = enter, hitCollider = c });
                }
            }
            return hits.ToArray();
        }

        /// <summary>
        /// Sweeps a sphere along the ray: distance is how far its centre travels to first touch a box,
        /// point and normal are on the box's surface. Boxes overlapping the sphere at the start give
        /// distance 0, point zero and the normal against the sweep, as Unity.
        /// </summary>
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 origin = ray.origin, dir = ray.direction;
            if (dir.sqrMagnitude == 0f)
            {
                return hits.ToArray();
            }
            radius = Mathf.Max(radius, 0f);
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
            {
                OrientedBox box = c.WorldBox;
                Vector3 localOrigin = box.ToLocal(origin);
                if (box.LocalDistance(localOrigin) <= radius)
                {
                    hits.Add(new RaycastHit { hitPoint = Vector3.zero, hitNormal = -dir, hitDistance = 0f, hitCollider = c });
                    continue;
                }
                if (!box.Slabs(origin, dir, radius, out float enter, out float exit, out int axis) || exit < 0f || enter > maxDistance)
                {
                    continue;
                }
                // The grown box holds the rounded one; march in from its entry by the distance left.
                Vector3 localDir = box.ToLocal(origin + dir) - localOrigin;
                float t = Mathf.Max(enter, 0f);
                bool touched = false;
                for (int step = 0; step < 100 && t <= exit && t <= maxDistance; step++)
                {
                    float gap = box.LocalDistance(localOrigin + localDir * t) - radius;
                    if (gap <= 1e-5f)
                    {
                        touched = true;
                        break;
                    }
                    t += gap;
                }
                if (!touched || t > maxDistance)
                {
                    continue;
                }
                Vector3 sphereCenter = origin + dir * t;
                Vector3 point = box.ClosestPoint(sphereCenter);
                Vector3 normal = (sphereCenter - point).normalized;
                if (normal.sqrMagnitude == 0f)
                {
                    normal = -dir;
                }
                hits.Add(new RaycastHit { hitPoint = point, hitNormal = normal, hitDistance = t, hitCollider = c });
            }
            return hits.ToArray();
        }

        static List<Collider> Candidates(int layerMask, QueryTriggerInteraction query)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in colliders)
            {
                // UseGlobal is treated like Collide here. Unity uses its queriesHitTriggers
                // setting for UseGlobal, and this stub has no such setting.
                if (c.Live && (layerMask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && query == QueryTriggerInteraction.Ignore))
                {
                    found.Add(c);
                }
            }
            return found;
        }

        /// <summary>
        /// No collision response here, so a body at rest that touches a solid collider of another
        /// body or of the static world stays asleep on it until a force or a velocity wakes it.
        /// </summary>
        internal static bool IsSupported(Rigidbody rb)
        {
            foreach (Collider own in colliders)
            {
                if (!own.Live || own.isTrigger || own.AttachedBody != rb)
                {
                    continue;
                }
                OrientedBox box = own.WorldBox;
                for (int k = 0; k < 3; k++)
                {
                    box.half[k] += 0.01f;
                }
                foreach (Collider other in colliders)
                {
                    if (other.Live && !other.isTrigger && other.AttachedBody != rb && box.Overlaps(other.WorldBox))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// One fixed step: moves the bodies, then finds the overlapping pairs (where one side has a
        /// Rigidbody and the layers are not set apart) and sends the enter/exit messages.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in bodies.ToArray())
            {
                rb.Integrate(dt);
            }

            List<Entry> entries = new List<Entry>();
            foreach (Collider c in colliders)
            {
                if (c.Live)
                {
                    OrientedBox box = c.WorldBox;
                    Vector3 e = box.AabbExtents;
                    entries.Add(new Entry { collider = c, box = box, min = box.center - e, max = box.center + e, body = c.AttachedBody });
                }
            }
            entries.Sort((p, q) => p.min.x.CompareTo(q.min.x));

            Dictionary<long, Contact> current = new Dictionary<long, Contact>();
            for (int i = 0; i < entries.Count; i++)
            {
                Entry p = entries[i];
                for (int j = i + 1; j < entries.Count && entries[j].min.x <= p.max.x; j++)
                {
                    Entry q = entries[j];
                    // The only pairs skipped are two colliders with no body and two colliders on
                    // the same body. Unity sends no collision message for a kinematic body against
                    // a static collider, or for two kinematic bodies, unless one side is a
                    // trigger. This stub still sends OnCollisionEnter for those pairs.
                    if (p.body == null && q.body == null || p.body == q.body)
                    {
                        continue;
                    }
                    if (q.min.y > p.max.y || q.max.y < p.min.y || q.min.z > p.max.z || q.max.z < p.min.z)
                    {
                        continue;
                    }
                    if ((ignoredLayers[p.collider.gameObject.layer & 31] & (1u << q.collider.gameObject.layer)) != 0)
                    {
                        continue;
                    }
                    if (!p.box.Overlaps(q.box))
                    {
                        continue;
                    }
                    Entry first = p.collider.id < q.collider.id ? p : q, second = first == p ? q : p;
                    current[Key(first.collider, second.collider)] = new Contact
                    {
                        a = first.collider,
                        b = second.collider,
                        bodyA = first.body,
                        bodyB = second.body,
                        trigger = first.collider.isTrigger || second.collider.isTrigger,
                    };
                }
            }

            // Only enter and exit are detected. Unity also sends OnTriggerStay and OnCollisionStay
            // on every step while a pair stays in contact, and this stub never sends those.
            List<long> exited = new List<long>();
            foreach (long key in contacts.Keys)
            {
                if (!current.ContainsKey(key))
                {
                    exited.Add(key);
                }
            }
            List<long> entered = new List<long>();
            foreach (long key in current.Keys)
            {
                if (!contacts.ContainsKey(key))
                {
                    entered.Add(key);
                }
            }
            exited.Sort();
            entered.Sort();
            Dictionary<long, Contact> previous = contacts;
            contacts = current;

            // A pair that ended because a collider went away (destroyed, disabled, inactive) sends nothing.
            foreach (long key in exited)
            {
                Contact c = previous[key];
                if (c.a.Live && c.b.Live)
                {
                    SendPair(c, c.trigger ? "OnTriggerExit" : "OnCollisionExit");
                }
            }
            foreach (long key in entered)
            {
                Contact c = current[key];
                SendPair(c, c.trigger ? "OnTriggerEnter" : "OnCollisionEnter");
            }
        }

        static long Key(Collider a, Collider b)
        {
            return ((long)a.id << 32) | (uint)b.id;
        }

        static void SendPair(Contact c, string message)
        {
            bool trigger = c.trigger;
            Send(c.a, c.bodyA, message, trigger ? (object)c.b : Describe(c.b, c.bodyB, c.a));
            Send(c.b, c.bodyB, message, trigger ? (object)c.a : Describe(c.a, c.bodyA, c.b));
        }

        /// <summary>The other side of a collision as self sees it, with one contact on the other's box.</summary>
        static Collision Describe(Collider other, Rigidbody otherBody, Collider self)
        {
            OrientedBox otherBox = other.WorldBox, selfBox = self.WorldBox;
            Vector3 point = otherBox.ClosestPoint(selfBox.center);
            Vector3 normal = (selfBox.center - point).normalized;
            if (normal.sqrMagnitude == 0f)
            {
                normal = (selfBox.center - otherBox.center).normalized;
            }
            if (normal.sqrMagnitude == 0f)
            {
                normal = Vector3.up;
            }
            // Each collision here holds exactly one contact, found as the closest point on the
            // other box. Unity may report several contact points for one collision.
            return new Collision(other, otherBody, new[] { new ContactPoint { contactPoint = point, contactNormal = normal } });
        }

        /// <summary>Sends to every behaviour (disabled ones too) on the collider's object and its body's object.</summary>
        static void Send(Collider self, Rigidbody body, string message, object arg)
        {
            GameObject go = self.owner;
            SendToObject(go, message, arg);
            if (body != null && body.owner != go)
            {
                SendToObject(body.owner, message, arg);
            }
        }

        static void SendToObject(GameObject go, string message, object arg)
        {
            if (Object.IsNull(go))
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    Messages.Send(mb, message, arg);
                }
            }
        }
    }
}
