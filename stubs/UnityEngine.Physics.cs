// Stand-in for the Unity engine's physics (UnityEngine): the simplest physics. Bodies move by their velocity, with
// gravity, and land on top of boxes that have no body; box colliders are axis-aligned at their transform; overlaps
// send the trigger and collision messages. Nothing else collides.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true, isKinematic;
        Vector3? target;

        // With a mass of 1 an impulse and a velocity change are the same.
        public void AddForce(Vector3 force, ForceMode mode) { velocity = velocity + force; }

        // The body is moved there at the next physics step.
        public void MovePosition(Vector3 position) { target = position; }

        internal void Simulate(List<Collider> grounds)
        {
            Vector3 from = target ?? transform.position, to = from;
            target = null;
            if (!isKinematic)
            {
                if (useGravity) { velocity.y += Physics.gravity * Time.deltaTime; }
                to = from + velocity * Time.deltaTime;
                var own = GetComponent<BoxCollider>();
                float half = own == null ? 0 : own.size.y / 2;
                foreach (var ground in grounds)
                {
                    float top = ground.Min.y + ground.size.y;
                    if (velocity.y <= 0 && from.y >= top && to.y - half < top && Math.Abs(to.x - ground.transform.position.x) * 2 < ground.size.x + (own?.size.x ?? 0)
                        && Math.Abs(to.z - ground.transform.position.z) * 2 < ground.size.z + (own?.size.z ?? 0))
                    {
                        to.y = top + half;
                        velocity.y = 0;
                    }
                }
            }
            transform.position = to;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Vector3 size = Vector3.one;

        internal Rigidbody Body
        {
            get
            {
                for (var t = transform; t != null; t = t.parent) { if (t.GetComponent<Rigidbody>() is Rigidbody rb) { return rb; } }
                return null;
            }
        }

        internal Vector3 Min { get { return transform.position - size * 0.5f; } }

        internal bool Overlaps(Collider other)
        {
            Vector3 a = Min, b = other.Min;
            return a.x < b.x + other.size.x && b.x < a.x + size.x && a.y < b.y + other.size.y && b.y < a.y + size.y
                && a.z < b.z + other.size.z && b.z < a.z + size.z;
        }
    }

    public class BoxCollider : Collider { }

    public class Collision
    {
        public GameObject gameObject { get; }
        public Collision(GameObject gameObject) { this.gameObject = gameObject; }
    }

    public static class Physics
    {
        internal const float gravity = -9.81f;
        internal static readonly HashSet<(Collider, Collider)> pairs = new HashSet<(Collider, Collider)>();

        internal static List<Collider> Colliders()
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Collider>()).Where(c => c.enabled).ToList();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            float length = direction.magnitude;
            foreach (var box in Colliders())
            {
                float near = 0, far = maxDistance;
                bool inside = true, hit = true;
                for (int axis = 0; axis < 3 && hit; axis++)
                {
                    float o = Axis(origin, axis), d = Axis(direction, axis) / length, min = Axis(box.Min, axis), max = min + Axis(box.size, axis);
                    inside &= o > min && o < max;
                    if (d == 0) { hit = o >= min && o <= max; continue; }
                    float t1 = (min - o) / d, t2 = (max - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    hit = near <= far;
                }
                if (hit && !inside) { return true; }
            }
            return false;
        }

        static float Axis(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }

        // Moves the bodies, then sends Enter and Exit messages for the pairs that began or stopped overlapping. A pair
        // needs a body on one side and never two colliders of the same body; a switched-off collider drops its pairs.
        internal static void Simulate()
        {
            var colliders = Colliders();
            var grounds = colliders.Where(c => !c.isTrigger && c.Body == null).ToList();
            foreach (var rb in Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Rigidbody>()).ToList()) { rb.Simulate(grounds); }
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Unlike Unity, a solid pair counts here even when its only body is kinematic.
                    // So a kinematic body touching a static box gets OnCollision messages, which
                    // Unity sends only when a non-kinematic body is involved.
                    if ((a.Body != null || b.Body != null) && a.Body != b.Body && a.Overlaps(b)) { now.Add((a, b)); }
                }
            }
            foreach (var (a, b) in now.Except(pairs).ToList()) { Send(a, b, "Enter"); }
            foreach (var (a, b) in pairs.Except(now).Where(p => colliders.Contains(p.Item1) && colliders.Contains(p.Item2)).ToList()) { Send(a, b, "Exit"); }
            pairs.Clear();
            pairs.UnionWith(now);
        }

        static void Send(Collider a, Collider b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            // Two solid colliders that part get no OnCollisionExit here, though Unity sends one.
            // No Stay message is sent for either kind.
            if (!trigger && phase == "Exit") { return; }
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                // Messages go only to the components on the collider's own object, whereas Unity
                // also sends them to the object of the attached Rigidbody when that is a parent.
                foreach (var c in self.gameObject.GetComponents<Component>())
                {
                    if (trigger) { c.Send("OnTrigger" + phase, other); }
                    else { c.Send("OnCollision" + phase, new Collision(other.gameObject)); }
                }
            }
        }
    }
}
