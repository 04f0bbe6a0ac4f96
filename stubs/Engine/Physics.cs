// Stand-in for the Unity engine's physics, kept simple: each fixed step non-kinematic Rigidbodies
// move by their velocity (plus gravity and forces), colliders are compared as world-space boxes,
// and a pair that begins to overlap gets OnTriggerEnter / OnCollisionEnter. There is no collision
// response: bodies pass through each other and through floors. Also LayerMask and OverlapSphere.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5,
    }

    public struct LayerMask
    {
        private int mask;

        // The engine's built-in layers, then one fixed number for each project layer the game names.
        private static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Defaultless", "colliders",
        };

        public static implicit operator int(LayerMask mask)
        {
            return mask.mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask m;
            m.mask = intVal;
            return m;
        }

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(names, layerName);
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 velocity;

        // Radians per second, as in the engine.
        public Vector3 angularVelocity;

        // Force and Acceleration act over the next fixed step.
        private Vector3 pendingAcceleration;
        private Vector3 pendingAngularAcceleration;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    pendingAcceleration += force * (1f / mass);
                    break;
                case ForceMode.Acceleration:
                    pendingAcceleration += force;
                    break;
                case ForceMode.Impulse:
                    velocity += force * (1f / mass);
                    break;
                default:
                    velocity += force;
                    break;
            }
        }

        // Torque treats the body's inertia as its mass: enough to set it spinning.
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    pendingAngularAcceleration += torque * (1f / mass);
                    break;
                case ForceMode.Acceleration:
                    pendingAngularAcceleration += torque;
                    break;
                case ForceMode.Impulse:
                    angularVelocity += torque * (1f / mass);
                    break;
                default:
                    angularVelocity += torque;
                    break;
            }
        }

        internal void Integrate(float dt)
        {
            if (isKinematic)
            {
                pendingAcceleration = Vector3.zero;
                pendingAngularAcceleration = Vector3.zero;
                return;
            }
            velocity += pendingAcceleration * dt;
            angularVelocity += pendingAngularAcceleration * dt;
            pendingAcceleration = Vector3.zero;
            pendingAngularAcceleration = Vector3.zero;
            if (useGravity)
            {
                velocity += Physics.gravity * dt;
            }
            // Linear drag damps the velocity every step, as the engine's does.
            if (drag > 0f)
            {
                velocity *= 1f / (1f + drag * dt);
            }
            Transform t = transform;
            t.position = t.position + velocity * dt;
            float speed = angularVelocity.magnitude;
            if (speed > 0f)
            {
                t.rotation = Quaternion.AngleAxis(speed * dt * (180f / Mathf.PI), angularVelocity * (1f / speed)) * t.rotation;
            }
        }

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            Rigidbody r = (Rigidbody)source;
            mass = r.mass;
            drag = r.drag;
            useGravity = r.useGravity;
            isKinematic = r.isKinematic;
            velocity = r.velocity;
            angularVelocity = r.angularVelocity;
        }
    }

    public class Collider : Component
    {
        // Switching a collider off sends no messages; it just leaves the overlap tests.
        public bool enabled = true;
        public bool isTrigger;

        // The Rigidbody on this object or the nearest parent.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; !(t is null); t = t.parentRef)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        // The collider's box in its own object's space.
        internal virtual void LocalBox(out Vector3 center, out Vector3 size)
        {
            center = Vector3.zero;
            size = Vector3.zero;
        }

        // The world-space box around the local box's eight corners.
        internal void WorldBounds(out Vector3 min, out Vector3 max)
        {
            LocalBox(out Vector3 center, out Vector3 size);
            Vector3 half = size * 0.5f;
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            Transform t = transform;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                Vector3 w = t.TransformPoint(corner);
                min = new Vector3(Mathf.Min(min.x, w.x), Mathf.Min(min.y, w.y), Mathf.Min(min.z, w.z));
                max = new Vector3(Mathf.Max(max.x, w.x), Mathf.Max(max.y, w.y), Mathf.Max(max.z, w.z));
            }
        }

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            Collider c = (Collider)source;
            enabled = c.enabled;
            isTrigger = c.isTrigger;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override void LocalBox(out Vector3 boxCenter, out Vector3 boxSize)
        {
            boxCenter = center;
            boxSize = size;
        }

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            base.CopyFrom(source, cloner);
            BoxCollider b = (BoxCollider)source;
            center = b.center;
            size = b.size;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        // The axis the capsule runs along: 0 = x, 1 = y, 2 = z.
        public int direction = 1;

        internal override void LocalBox(out Vector3 boxCenter, out Vector3 boxSize)
        {
            float across = 2f * radius;
            float along = Mathf.Max(height, across);
            boxCenter = center;
            boxSize = new Vector3(direction == 0 ? along : across, direction == 1 ? along : across, direction == 2 ? along : across);
        }

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            base.CopyFrom(source, cloner);
            CapsuleCollider c = (CapsuleCollider)source;
            center = c.center;
            radius = c.radius;
            height = c.height;
            direction = c.direction;
        }
    }

    /// <summary>
    /// Unlike Unity's Collision, this one carries only the other collider and its object. It has no
    /// contact points, relative velocity or impulse.
    /// </summary>
    public class Collision
    {
        internal Collision(Collider other)
        {
            collider = other;
        }

        public Collider collider { get; }

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        // Pairs (by collider id) that overlapped in the previous step.
        private static HashSet<(int, int)> overlapping = new HashSet<(int, int)>();

        internal static void Clear()
        {
            overlapping.Clear();
            gravity = new Vector3(0f, -9.81f, 0f);
        }

        // Colliders whose world box meets the sphere, on the layers of the mask (triggers included).
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in ActiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                c.WorldBounds(out Vector3 min, out Vector3 max);
                Vector3 closest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
                if ((closest - position).sqrMagnitude <= radius * radius)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        private static List<Collider> ActiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (Component c in Runtime.Components)
            {
                if (c is Collider col && col.enabled && col.enabledState && col.IsAlive)
                {
                    list.Add(col);
                }
            }
            return list;
        }

        // One fixed step: move the bodies, then find the pairs that began to overlap.
        internal static void Step(float dt)
        {
            foreach (Component c in Runtime.Components.ToArray())
            {
                if (c is Rigidbody rb && rb.enabledState && rb.IsAlive)
                {
                    rb.Integrate(dt);
                }
            }

            List<Collider> colliders = ActiveColliders();
            int n = colliders.Count;
            Vector3[] mins = new Vector3[n];
            Vector3[] maxs = new Vector3[n];
            Rigidbody[] bodies = new Rigidbody[n];
            for (int i = 0; i < n; i++)
            {
                colliders[i].WorldBounds(out mins[i], out maxs[i]);
                bodies[i] = colliders[i].attachedRigidbody;
            }

            HashSet<(int, int)> now = new HashSet<(int, int)>();
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            for (int i = 0; i < n; i++)
            {
                // As in Unity, a pair is tested only when at least one of its colliders has a
                // Rigidbody. Unlike Unity, this stub also sends OnCollisionEnter when a kinematic
                // body touches a static collider or another kinematic body; Unity does not report
                // those pairs by default.
                if (bodies[i] is null)
                {
                    continue;
                }
                for (int j = 0; j < n; j++)
                {
                    // Each pair once; colliders of one body do not meet each other.
                    if (i == j || (!(bodies[j] is null) && j < i) || ReferenceEquals(bodies[i], bodies[j]))
                    {
                        continue;
                    }
                    bool overlap = mins[i].x <= maxs[j].x && maxs[i].x >= mins[j].x
                        && mins[i].y <= maxs[j].y && maxs[i].y >= mins[j].y
                        && mins[i].z <= maxs[j].z && maxs[i].z >= mins[j].z;
                    if (!overlap)
                    {
                        continue;
                    }
                    int a = colliders[i].id;
                    int b = colliders[j].id;
                    (int, int) key = a < b ? (a, b) : (b, a);
                    now.Add(key);
                    if (!overlapping.Contains(key))
                    {
                        entered.Add((colliders[i], colliders[j]));
                    }
                }
            }
            // Pairs that stop overlapping are simply dropped from the set. No OnTriggerExit or
            // OnCollisionExit is ever sent, and no Stay message is sent while a pair keeps
            // overlapping. Unity sends all of these.
            overlapping = now;

            foreach ((Collider a, Collider b) in entered)
            {
                if (a.IsAlive && b.IsAlive)
                {
                    Report(a, b);
                    Report(b, a);
                }
            }
        }

        // Tells the collider's object (and its Rigidbody's object, if that is another) about the other.
        private static void Report(Collider self, Collider other)
        {
            bool trigger = self.isTrigger || other.isTrigger;
            object argument = trigger ? (object)other : new Collision(other);
            Message message = trigger ? Message.OnTriggerEnter : Message.OnCollisionEnter;
            Runtime.SendToObject(self.gameObject, message, argument, false);
            Rigidbody body = self.attachedRigidbody;
            if (!(body is null) && body.gameObject != self.gameObject)
            {
                Runtime.SendToObject(body.gameObject, message, argument, false);
            }
        }
    }
}
